/*
 * Lets the user edit a Service Broker service's database, schema, name, queue and contracts,
 * writing each change straight into the ServiceProperties object passed to Init. Init must run
 * before any handler or CheckForErrors, since they all dereference _properties. The grid lists
 * every contract the database offers, pre-checks those matching the properties by name and owner,
 * and the checkbox, Select All and Clear All handlers keep each row's IsSelected and
 * _properties.Contracts in step. CheckForErrors flags a missing name or queue on the controls and
 * appends script errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Doe.Components;
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Services
{
    public class EditServiceControl : BaseUserControl
    {
        private TrlComboBoxEditWithImages cbQueues;
        private PanelControl panelControl1;
        private ToadGridControl gcContracts;
        private ObjectNameControl objectNameControl;
        private SimpleButton btnSelectAll;
        private SimpleButton btnClearAll;

        /// <summary>
        /// Raised with the new service name after it has been stored in _properties.
        /// </summary>
        public event Action<string> ObjectNameChanged;
        /// <summary>
        /// The caller's object, set by Init and changed in place by every handler, so the caller
        /// sees edits through its own reference.
        /// </summary>
        private ServiceProperties _properties;
        private ErrorProvider _errorProvider;
        /// <summary>
        /// Filled by AddControlToHeader in Init; the control the queue error icon is attached to.
        /// </summary>
        private Control _cbQueueErrorPlace;

        public EditServiceControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because gcContracts is created there.
            InitGridColumns();

            _errorProvider = new ErrorProvider();
        }

        private GridView ContractsView
        {
            get { return (GridView) gcContracts.GridView; }
        }

        private void InitGridColumns()
        {
            // A check editor replaces the default so that each toggle goes through
            // SelectedCheckEditCheckedChanged.
            var column = GridControlHelper.AddColumn(ContractsView, "IsSelected", " ", true);
            var editor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            editor.CheckedChanged += SelectedCheckEditCheckedChanged;
            column.ColumnEdit = editor;

            GridControlHelper.AddColumn(ContractsView, "ContractName", "Contract Name", false);
            GridControlHelper.AddColumn(ContractsView, "OwnerName", "Owner", false);
        }

        /// <summary>
        /// Flips the focused row's flag itself rather than reading the editor value, then adds or
        /// removes the contract in _properties.Contracts, matched by name and owner. Checking a row
        /// whose name and owner are already listed adds nothing.
        /// </summary>
        private void SelectedCheckEditCheckedChanged(object sender, EventArgs e)
        {
            var contract = ContractsView.GetFocusedRow() as Contract;
            if (contract != null)
            {
                contract.IsSelected = !contract.IsSelected;
                if (contract.IsSelected)
                {
                    var foundContract = _properties.Contracts.Find(c => c.ContractName == contract.ContractName && c.OwnerName == contract.OwnerName);
                    if (foundContract == null)
                        _properties.Contracts.Add(contract);
                }
                else
                {
                    // The removed item is the listed instance, which may be a different object
                    // from the grid row.
                    var foundContract = _properties.Contracts.Find(c => c.ContractName == contract.ContractName && c.OwnerName == contract.OwnerName);
                    if (foundContract != null)
                        _properties.Contracts.Remove(foundContract);
                }
                                
                // Closing the editor and refreshing the row makes the grid show the flipped value.
                ContractsView.CloseEditor();
                ContractsView.RefreshRow(ContractsView.FocusedRowHandle);
            }
        } 

        private void InitializeComponent()
        {
            this.objectNameControl = new ObjectNameControl();
            this.cbQueues = new TrlComboBoxEditWithImages();
            this.panelControl1 = new PanelControl();
            this.btnClearAll = new SimpleButton();
            this.btnSelectAll = new SimpleButton();
            this.gcContracts = new ToadGridControl();
            ((ISupportInitialize)(this.cbQueues.Properties)).BeginInit();
            ((ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // objectNameControl
            // 
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = false;
            this.objectNameControl.DatabaseName = "";
            this.objectNameControl.Dock = DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
            this.objectNameControl.Location = new Point(0, 0);
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            this.objectNameControl.Size = new Size(544, 26);
            this.objectNameControl.TabIndex = 0;
            // 
            // cbQueues
            // 
            this.cbQueues.DisplayType = TrlDisplayType.Default;
            this.helpTopicProvider.SetHelpFile(this.cbQueues, "");
            this.helpTopicProvider.SetHelpTopic(this.cbQueues, "");
            this.cbQueues.IsPreExistedSelect = true;
            this.cbQueues.LocalFilterinfo = null;
            this.cbQueues.Location = new Point(0, 32);
            this.cbQueues.Name = "cbQueues";
            this.cbQueues.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.cbQueues.ShowRestrict = false;
            this.cbQueues.Size = new Size(100, 20);
            this.cbQueues.TabIndex = 1;
            this.cbQueues.EditValueChanged += new EventHandler(this.QueuesEditValueChanged);
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = Color.Transparent;
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.btnClearAll);
            this.panelControl1.Controls.Add(this.btnSelectAll);
            this.panelControl1.Controls.Add(this.gcContracts);
            this.panelControl1.Dock = DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.panelControl1, "");
            this.panelControl1.Location = new Point(0, 26);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(544, 420);
            this.panelControl1.TabIndex = 2;
            // 
            // btnClearAll
            // 
            this.btnClearAll.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.helpTopicProvider.SetHelpFile(this.btnClearAll, "");
            this.helpTopicProvider.SetHelpTopic(this.btnClearAll, "");
            this.btnClearAll.Location = new Point(82, 394);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new Size(75, 23);
            this.btnClearAll.TabIndex = 2;
            this.btnClearAll.Text = "Clear All";
            this.btnClearAll.Click += new EventHandler(this.ClearAllClick);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.helpTopicProvider.SetHelpFile(this.btnSelectAll, "");
            this.helpTopicProvider.SetHelpTopic(this.btnSelectAll, "");
            this.btnSelectAll.Location = new Point(1, 394);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new Size(75, 23);
            this.btnSelectAll.TabIndex = 1;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.Click += new EventHandler(this.SelectAllClick);
            // 
            // gcContracts
            // 
            this.gcContracts.AllowCardView = false;
            this.gcContracts.AllowDataHistogram = false;
            this.gcContracts.AllowDeleteRow = false;
            this.gcContracts.AllowFilter = SettingOverride.False;
            this.gcContracts.AllowFooter = SettingOverride.False;
            this.gcContracts.AllowGroup = SettingOverride.False;
            this.gcContracts.AllowInsertRow = false;
            this.gcContracts.AllowPublishing = false;
            this.gcContracts.AllowSendToLocalStorage = true;
            this.gcContracts.AllowSendToVisualization = false;
            this.gcContracts.AllowTransformAndCleanse = false;
            this.gcContracts.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.gcContracts.AutoPopulateColumns = false;
            this.gcContracts.AutoValidate = AutoValidate.Disable;
            this.gcContracts.ConfirmationRowDeletion = true;
            this.helpTopicProvider.SetHelpFile(this.gcContracts, "");
            this.helpTopicProvider.SetHelpTopic(this.gcContracts, "");
            this.gcContracts.Location = new Point(0, 0);
            this.gcContracts.Name = "gcContracts";
            this.gcContracts.ShowContextMenu = false;
            this.gcContracts.ShowNavigatorPanelEditButtons = true;
            this.gcContracts.Size = new Size(544, 388);
            this.gcContracts.TabIndex = 0;
            this.gcContracts.UseEmbeddedNavigator = false;
            // 
            // EditServiceControl
            // 
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.cbQueues);
            this.Controls.Add(this.objectNameControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "EditServiceControl";
            this.Size = new Size(544, 446);
            ((ISupportInitialize)(this.cbQueues.Properties)).EndInit();
            ((ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public void Init(ITrl trl,EnumActionType actionType,ServiceProperties properties)
        {
            _properties = properties;
            // Read before the handlers are attached and ActivateControl runs, so the original
            // values are passed even if those handlers then update _properties.
            var databaseName = properties.DatabaseName;
            var ownerName = properties.OwnerName;
            var objectName = properties.ServiceName;
            
            objectNameControl.DataBaseNameChanged += (sender, e) => _properties.DatabaseName = objectNameControl.DatabaseName;
            objectNameControl.SchemaNameChanged += (sender, e) => _properties.OwnerName = objectNameControl.SchemaName;
            objectNameControl.ObjectNameChanged += (sender, e) =>
                                                       {
                                                           _properties.ServiceName = objectNameControl.ObjectName;
                                                           if (ObjectNameChanged != null)
                                                               ObjectNameChanged(_properties.ServiceName);
                                                       };

            objectNameControl.ActivateControl(databaseName, ownerName, objectName, trl, actionType, false);

            objectNameControl.AddControlToHeader(Global.GetString(GetType(), "Queue:"), cbQueues,out _cbQueueErrorPlace);
            // The queue list uses the database name from Init; it is not reloaded if the database
            // name changes later.
            cbQueues.Trl = ServiceBrokerQueueListTrl.GetTrl(trl.Connection, databaseName);
            if (!string.IsNullOrEmpty(properties.QueueName))
                cbQueues.Text = properties.QueueName;

            // Makes _properties carry the schema the control ends up showing, unless that is
            // empty.
            if(!string.IsNullOrEmpty(objectNameControl.SchemaName))
                _properties.OwnerName = objectNameControl.SchemaName;

            // Grid rows are separate objects from the list source; the inner loop stops at the
            // first match for each selected contract.
            var serviceTrl = ServiceBrokerContractListTrl.GetTrl(trl.Connection, databaseName);
            var all = serviceTrl.GetContractsForServices();
            foreach (var selectedContract in properties.Contracts)
                foreach (var contract in all)
                {
                    if (selectedContract.ContractName == contract.ContractName && selectedContract.OwnerName == contract.OwnerName)
                    {
                        contract.IsSelected = true;
                        break;
                    }
                }
            // SelectAllClick and ClearAllClick cast this source back to List<Contract>.
            gcContracts.DataSource = all;
            gcContracts.Editable = true;
        }

        /// <summary>
        /// Returns true only when scriptInfo holds no errors at all, including any added before
        /// this call. The name is read from the control, the queue from _properties.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Removes earlier error icons so only current problems are shown.
            _errorProvider.Clear();

            if (string.IsNullOrEmpty(objectNameControl.ObjectName))
            {
                // Parent is cast through object to DoePageControl, which throws
                // InvalidCastException if the parent is another type.
                var desc = new ScriptError(Global.GetString(GetType(), "Missing Name"), Global.GetString(GetType(), "You must specify a name"), (DoePageControl)(object)Parent, objectNameControl.MissingNameExceptionPlace, null);
                _errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, desc.Description);
                scriptInfo.Errors.Add(desc);
            }

            if (string.IsNullOrEmpty(_properties.QueueName))
            {
                var desc = new ScriptError(Global.GetString(GetType(), "Missing Queue"), Global.GetString(GetType(), "You must specify a queue"), (DoePageControl)(object)Parent, _cbQueueErrorPlace, null);
                _errorProvider.SetError(_cbQueueErrorPlace, desc.Description);
                scriptInfo.Errors.Add(desc);
            }

            return scriptInfo.Errors.Count == 0;
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            foreach (Contract contract in (List<Contract>)gcContracts.DataSource)
            {
                contract.IsSelected = true;
                // Matches by name and owner, as in the checkbox handler, so an equal contract
                // held as a different object is not added a second time.
                if (_properties.Contracts.Find(c => c.ContractName == contract.ContractName && c.OwnerName == contract.OwnerName) == null)
                    _properties.Contracts.Add(contract);
            } 

            gcContracts.GridView.RefreshData();
        }

        private void ClearAllClick(object sender, EventArgs e)
        {
            foreach (Contract contract in (List<Contract>)gcContracts.DataSource)
                contract.IsSelected = false;
            // Empties the whole list, including any contracts not shown in the grid.
            _properties.Contracts.Clear();

            gcContracts.GridView.RefreshData();
        }

        private void QueuesEditValueChanged(object sender, EventArgs e)
        {
            // An empty combo stores empty text, which CheckForErrors then reports as a missing
            // queue.
            _properties.QueueName = cbQueues.Text;
        }
    }
}
