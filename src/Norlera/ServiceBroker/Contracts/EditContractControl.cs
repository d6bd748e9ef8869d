/*
 * Edits a Service Broker contract: its database, schema and name, and the message types it uses,
 * each with a Send By value. Name edits are written straight into the shared ContractProperties,
 * and the grid lists the message types read from the database. Checkbox, Send By, Select All and
 * Clear All handlers keep properties.MessageTypes in step with the grid, matching entries by
 * message type name. Init must run before any handler fires, because the handlers and
 * CheckForErrors all use _properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts
{
    public class EditContractControl : UserControl
    {
        /// <summary>
        /// Raised with the new contract name after the name control changes it and _properties has
        /// already been updated.
        /// </summary>
        public event Action<string> ObjectNameChanged;

        #region Fields

        /// <summary>
        /// Owned by the caller. This control changes its names and its MessageTypes list directly
        /// rather than working on a copy.
        /// </summary>
        private ContractProperties _properties;
        private ErrorProvider _errorProvider;

        private IContainer components;
        private PanelControl panelGrid;
        private SimpleButton btnClearAll;
        private SimpleButton btnSelectAll;
        private ToadGridControl gcMessageTypes;
        private ObjectNameControl objectNameControl;

        #endregion

        public EditContractControl()
        {
            InitializeComponent();
            InitGrid();
            this._errorProvider = new ErrorProvider();
        }

        #region Properties

        /// <summary>
        /// The cast yields null if the grid's view is not a GridView.
        /// </summary>
        private GridView MessageTypesView
        {
            get { return gcMessageTypes.GridView as GridView; }
        }

        #endregion

        #region Methods

        public void Init(ITrl trl, EnumActionType actionType, ContractProperties properties)
        {
            _properties = properties;

            string databaseName = properties.DatabaseName;
            string ownerName = properties.OwnerName;
            string correctContractName = properties.ContractName;

            objectNameControl.DataBaseNameChanged += (sender, e) => _properties.DatabaseName = objectNameControl.DatabaseName;
            objectNameControl.SchemaNameChanged += (sender, e) => _properties.OwnerName = objectNameControl.SchemaName;
            objectNameControl.ObjectNameChanged += (sender, e) =>
                                                        {
                                                            _properties.ContractName = objectNameControl.ObjectName;
                                                            if(ObjectNameChanged != null)
                                                            {
                                                                ObjectNameChanged(_properties.ContractName);
                                                            }
                                                        };

            objectNameControl.ActivateControl(databaseName, ownerName, correctContractName, trl, actionType, false);
            // A contract with no owner takes whatever schema the name control shows after
            // activation.
            if (string.IsNullOrEmpty(properties.OwnerName))
            {
                properties.OwnerName = objectNameControl.SchemaName;
            }

            // This list becomes the grid's data source, so its objects are the ones the Select All
            // and checkbox handlers add to properties.
            ServiceBrokerMessageTypesListTrl currentTrl = ServiceBrokerMessageTypesListTrl.GetTrl(trl.Connection, databaseName);
            List<MessageType> listMessageTypes = currentTrl.GetMessageTypesForContracts();

            // When altering, each existing message type is matched by name and its Send By value
            // is copied to the grid row. The grid rows are separate objects from the entries in
            // properties.MessageTypes. Existing types with no matching name in the database list
            // stay in properties but show as unselected.
            if (actionType == EnumActionType.Alter)
            {
                foreach (MessageType xmlType in properties.MessageTypes)
                {
                    foreach (MessageType messageType in listMessageTypes)
                    {
                        if (xmlType.MessageTypeName == messageType.MessageTypeName)
                        {
                            messageType.IsSelected = true;
                            messageType.SendBy = xmlType.SendBy;
                            break;
                        }
                    }
                }
            }

            gcMessageTypes.DataSource = listMessageTypes;
            gcMessageTypes.Editable = true;
        }

        /// <summary>
        /// Builds three columns: a checkbox bound to IsSelected, the message type name, and a Send
        /// By combo box listing every MessageSendBy value. Both editors have change handlers that
        /// update the data by hand.
        /// </summary>
        private void InitGrid()
        {
            GridColumn col = GridControlHelper.AddColumn(MessageTypesView, "IsSelected", "...", true);
            var checkEdit = new RepositoryItemCheckEdit();
            checkEdit.CheckedChanged += SelectedCheckEditCheckedChanged;
            col.ColumnEdit = checkEdit;

            GridControlHelper.AddColumn(MessageTypesView, "MessageTypeName", "Message Type Name", false);

            col = GridControlHelper.AddColumn(MessageTypesView, "SendBy", "Send By", true);
            var edit = new RepositoryItemComboBox();
            foreach (MessageSendBy sendBy in Enum.GetValues(typeof(MessageSendBy)))
            {
                edit.Items.Add(new DevExpress.XtraEditors.Controls.ComboBoxItem(sendBy));
            }
            edit.SelectedValueChanged += SenBySelectedValueChanged;
            col.ColumnEdit = edit;
        }

        private void SenBySelectedValueChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBoxEdit;
            if (combo != null)
            {
                var messType = MessageTypesView.GetFocusedRow() as MessageType;
                // The combo's text is parsed back to the enum case-sensitively, and a value that
                // does not parse leaves the row's SendBy unchanged.
                string sendBy = combo.EditValue.ToString();

                if (messType != null)
                {
                    MessageSendBy tSendBy;
                    if (Enum.TryParse(sendBy, false, out tSendBy))
                    {
                        messType.SendBy = tSendBy;
                    }

                    // In Alter mode the property entry is a different object from the grid row, so
                    // it is updated separately by name.
                    if (_properties.MessageTypes.Count > 0)
                    {
                        MessageType property = _properties.MessageTypes.Find(t => t.MessageTypeName == messType.MessageTypeName);
                        if (property != null)
                        {
                            property.SendBy = tSendBy;
                        }
                    }

                    // Closing the editor and refreshing the row makes the grid show the value just
                    // written to the row object.
                    MessageTypesView.CloseEditor();
                    MessageTypesView.RefreshRow(MessageTypesView.FocusedRowHandle);
                }
            }
        }

        private void SelectedCheckEditCheckedChanged(object sender, EventArgs e)
        {
            var messType = MessageTypesView.GetFocusedRow() as MessageType;
            if (messType != null)
            {
                // The flag is flipped by hand rather than read from the editor. Each click
                // therefore toggles the row's current state once.
                messType.IsSelected = !messType.IsSelected;

                // Selecting adds the grid row object only if no entry with that name exists, which
                // prevents duplicates. Deselecting removes the entry with that name, which in
                // Alter mode may be the original property object.
                if (messType.IsSelected)
                {
                    MessageType mt = _properties.MessageTypes.Find(mts => mts.MessageTypeName == messType.MessageTypeName);
                    if (mt == null)
                    {
                        _properties.MessageTypes.Add(messType);
                    }
                }
                else
                {
                    MessageType mt = _properties.MessageTypes.Find(mts => mts.MessageTypeName == messType.MessageTypeName);
                    if (mt != null)
                    {
                        _properties.MessageTypes.Remove(mt);
                    }
                }

                MessageTypesView.CloseEditor();
                MessageTypesView.RefreshRow(MessageTypesView.FocusedRowHandle);
            }
        }

        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Clears marks left by an earlier check before validating again.
            _errorProvider.Clear();
            ScriptError error;
            if (string.IsNullOrEmpty(objectNameControl.ObjectName))
            {
                // The casts require this control's parent to be a DoePageControl, so the error can
                // lead back to its page.
                error = new ScriptError(Global.GetString(GetType(), "Missing Name"), Global.GetString(GetType(), "You must specify a name"), (DoePageControl)Parent, objectNameControl.MissingNameExceptionPlace, null);

                _errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            // Selection is judged from properties.MessageTypes, not from the grid, so an empty
            // list is reported as an error.
            if (_properties.MessageTypes.Find(ms => ms.IsSelected) == null)
            {
                error = new ScriptError(Global.GetString(GetType(), "No message type"), Global.GetString(GetType(), "You must selected a message type"), (DoePageControl)Parent, gcMessageTypes, null);
                _errorProvider.SetError(gcMessageTypes, error.Description);
                scriptInfo.Errors.Add(error);
            }

            // Returns false if scriptInfo already held errors from other pages before this call.
            return scriptInfo.Errors.Count == 0;
        }

        #endregion

        #region Events

        private void SelectAllClick(object sender, EventArgs e)
        {
            foreach (MessageType messageType in (List<MessageType>)gcMessageTypes.DataSource)
            {
                messageType.IsSelected = true;

                // Entries are matched by name, so rows already present (including original Alter
                // entries) are not added twice.
                if (_properties.MessageTypes.Find(mts => mts.MessageTypeName == messageType.MessageTypeName) == null)
                {
                    _properties.MessageTypes.Add(messageType);
                }
            }

            gcMessageTypes.GridView.RefreshData();
        }

        private void ClearAllClick(object sender, EventArgs e)
        {
            foreach (MessageType messageType in (List<MessageType>)gcMessageTypes.DataSource)
            {
                messageType.IsSelected = false;
            }

            // Empties the whole properties list, including entries that had no row in the grid.
            _properties.MessageTypes.Clear();
            gcMessageTypes.GridView.RefreshData();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelGrid = new PanelControl();
            this.gcMessageTypes = new ToadGridControl();
            this.btnClearAll = new SimpleButton();
            this.btnSelectAll = new SimpleButton();
            this.objectNameControl = new ObjectNameControl();
            ((ISupportInitialize)this.panelGrid).BeginInit();
            this.panelGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelGrid
            // 
            this.panelGrid.Appearance.BackColor = Color.Transparent;
            this.panelGrid.Appearance.Options.UseBackColor = true;
            this.panelGrid.BorderStyle = BorderStyles.NoBorder;
            this.panelGrid.Controls.Add(this.gcMessageTypes);
            this.panelGrid.Controls.Add(this.btnClearAll);
            this.panelGrid.Controls.Add(this.btnSelectAll);
            this.panelGrid.Dock = DockStyle.Fill;
            this.panelGrid.Location = new Point(0, 47);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new Size(620, 384);
            this.panelGrid.TabIndex = 1;
            // 
            // gcMessageTypes
            // 
            this.gcMessageTypes.AllowCardView = false;
            this.gcMessageTypes.AllowDataHistogram = false;
            this.gcMessageTypes.AllowDeleteRow = false;
            this.gcMessageTypes.AllowFilter = SettingOverride.False;
            this.gcMessageTypes.AllowFooter = SettingOverride.False;
            this.gcMessageTypes.AllowGroup = SettingOverride.False;
            this.gcMessageTypes.AllowInsertRow = false;
            this.gcMessageTypes.AllowPublishing = false;
            this.gcMessageTypes.AllowSendToLocalStorage = true;
            this.gcMessageTypes.AllowSendToVisualization = false;
            this.gcMessageTypes.AllowTransformAndCleanse = false;
            this.gcMessageTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gcMessageTypes.AutoPopulateColumns = false;
            this.gcMessageTypes.AutoValidate = AutoValidate.Disable;
            this.gcMessageTypes.ConfirmationRowDeletion = true;
            this.gcMessageTypes.Location = new Point(0, 0);
            this.gcMessageTypes.Name = "gcMessageTypes";
            this.gcMessageTypes.ShowContextMenu = false;
            this.gcMessageTypes.ShowNavigatorPanelEditButtons = true;
            this.gcMessageTypes.Size = new Size(620, 348);
            this.gcMessageTypes.TabIndex = 0;
            this.gcMessageTypes.UseEmbeddedNavigator = false;
            // 
            // btnClearAll
            // 
            this.btnClearAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnClearAll.Location = new Point(82, 354);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new Size(75, 23);
            this.btnClearAll.TabIndex = 2;
            this.btnClearAll.Text = "Clear All";
            this.btnClearAll.Click += new EventHandler(this.ClearAllClick);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnSelectAll.Location = new Point(1, 354);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new Size(75, 23);
            this.btnSelectAll.TabIndex = 1;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.Click += new EventHandler(this.SelectAllClick);
            // 
            // objectNameControl
            // 
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = false;
            this.objectNameControl.DatabaseName = "";
            this.objectNameControl.Dock = DockStyle.Top;
            this.objectNameControl.Location = new Point(0, 0);
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            this.objectNameControl.Size = new Size(620, 47);
            this.objectNameControl.TabIndex = 5;
            // 
            // EditContractControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.panelGrid);
            this.Controls.Add(this.objectNameControl);
            this.Name = "EditContractControl";
            this.Size = new Size(620, 431);
            ((ISupportInitialize)this.panelGrid).EndInit();
            this.panelGrid.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
