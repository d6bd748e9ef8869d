/*
 * Modal dialog in which the user picks the marked transaction where a log restore stops, and
 * whether that transaction itself is included. The caller passes the list of marked transactions
 * and the initial include flag. The grid binds directly to that list, so checking rows changes the
 * caller's objects in place; after the dialog closes, the caller reads ListMarkedTransactions and
 * Include. The column layout is built on a separate template view and copied into the grid's main
 * view. Checking a row includes it and every row above it and excludes the rest; unchecking a row
 * excludes it and every row below it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public class RestoreDatabaseSelectMarkedTranEditForm : BaseFormModal
    {
        private IContainer components = null;
        private BaseGridControl gridTransactios;
        private SimpleButton btnOK;
        private SimpleButton btnCancel;
        private CheckEdit chkEditInclude;
        private LabelControl lblCaption;
        private LabelControl lblSelectTransaction;
        /// <summary>
        /// Written by the checkbox handler and the Include setter, and read only through Include.
        /// </summary>
        private bool _include;
        /// <summary>
        /// _gridTransactions is the control's live main view. _origGridTransactions is a template
        /// view owned by this form that only carries column settings; Dispose releases it.
        /// </summary>
        private GridView _gridTransactions;
        private GridView _origGridTransactions;
        private List<RestoreDatabaseTransactionProperties> _listMarkedTransactions;

        public RestoreDatabaseSelectMarkedTranEditForm(List<RestoreDatabaseTransactionProperties> listMarkedTransactions, bool include)
        {
            InitializeComponent();

            lblCaption.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "You can stop the transaction log recovery at a marked transaction.");
            lblSelectTransaction.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Select the marked transaction to stop the restore at:"); ;
            btnOK.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "&Cancel");
            this.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Select Marked Transaction");
            chkEditInclude.Text = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Include marked transaction");
            KeyEscapePressed += RestoreDatabaseSelectMarkedTranEditForm_KeyEscapePressed;
            KeyPress += RestoreDatabaseSelectMarkedTranEditForm_KeyPress;
            _listMarkedTransactions = listMarkedTransactions;
            // chkEditInclude_CheckedChanged copies the checkbox state into _include.
            chkEditInclude.Checked = include;
            // Must run after _listMarkedTransactions is assigned, because it binds the grid to
            // that list.
            ActivationGridTransactionsList();
        }

        public List<RestoreDatabaseTransactionProperties> ListMarkedTransactions
        {
            get { return _listMarkedTransactions; }
            set { _listMarkedTransactions = value; }
        }
        
        public bool Include
        {
            get { return _include; }
            set { _include = value; }
        }

        #region private methods

        /// <summary>
        /// Setting DialogResult before Close lets a ShowDialog caller tell OK apart from Cancel.
        /// </summary>
        private void PressOk()
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void PressCancel()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Builds seven columns on the template view, binds the list to the grid, then copies the
        /// template's columns into the live view with SynchronizeData.
        /// </summary>
        private void ActivationGridTransactionsList()
        {
            _gridTransactions = (GridView)gridTransactios.GridControl.MainView;
            _gridTransactions.SynchronizeData(_origGridTransactions);
            
            _origGridTransactions = new GridView();
            
            _origGridTransactions.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });

            // Column 0 is the editable Include checkbox, with no caption and a fixed width of 16;
            // its CheckedChanged event drives restore_CheckedChanged.
            GridColumn column = _origGridTransactions.Columns[0];
            column.FieldName = "Include";         
            RepositoryItemCheckEdit repositoryItemCheckEdit = new RepositoryItemCheckEdit();
            repositoryItemCheckEdit.CheckedChanged += restore_CheckedChanged;
            column.ColumnEdit = repositoryItemCheckEdit;
            column.OptionsColumn.ShowCaption = false;
            column.VisibleIndex = 0;

            // SetColumnOptions sets AllowSize to true, so the fixed-size settings must come after
            // it or that call would overwrite them.
            SetColumnOptions(column, false);
            column.OptionsColumn.AllowSize = false;
            column.OptionsColumn.FixedWidth = true;
            column.Width = 16;

            // The other six columns are read-only and bind by FieldName to properties of the row
            // objects.
            column = _origGridTransactions.Columns[1];
            column.FieldName = "MarkName";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Transaction Marked");
            column.VisibleIndex = 1;
            SetColumnOptions(column, true);

            column = _origGridTransactions.Columns[2];
            column.FieldName = "Description";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Description");
            column.VisibleIndex = 2;
            SetColumnOptions(column, true);

            column = _origGridTransactions.Columns[3];
            column.FieldName = "StartDate";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Date");
            column.VisibleIndex = 3;
            SetColumnOptions(column, true);

            column = _origGridTransactions.Columns[4];
            column.FieldName = "Lsn";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "LSN");
            column.VisibleIndex = 4;
            SetColumnOptions(column, true);

            column = _origGridTransactions.Columns[5];
            column.FieldName = "Database";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "Database");
            column.VisibleIndex = 5;
            SetColumnOptions(column, true);

            column = _origGridTransactions.Columns[6];
            column.FieldName = "UserName";
            column.Caption = Global.GetString(typeof(RestoreDatabaseSelectMarkedTranEditForm), "User Name");
            column.VisibleIndex = 6;
            SetColumnOptions(column, true);

            // The grid is bound to the caller's own list, so edits to rows change those objects
            // directly.
            gridTransactios.DataSource = _listMarkedTransactions;

            // This call is the only way the template's columns reach the visible view.
            _gridTransactions.SynchronizeData(_origGridTransactions);

            // The grid allows a single selection and highlights the focused row. Editing stays
            // enabled so the Include checkbox can be toggled; the read-only columns still refuse
            // edits.
            _gridTransactions.OptionsSelection.MultiSelect = false;
            _gridTransactions.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridTransactions.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridTransactions.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// When readOnly is true, editing the column is blocked; when false, it is allowed. Every
        /// column allows sizing, grouping, merging and sorting, and has filtering turned off.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
        }

        #endregion

        #region event handling

        private void RestoreDatabaseSelectMarkedTranEditForm_KeyEscapePressed(object source, EventArgs arg)
        {
            PressCancel();
        }

        /// <summary>
        /// Enter pressed on the form closes it with OK.
        /// </summary>
        private void RestoreDatabaseSelectMarkedTranEditForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
                PressOk();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            PressOk();
        }

        /// <summary>
        /// The type check guards the cast; the handler ignores senders that are not a CheckEdit.
        /// </summary>
        private void chkEditInclude_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is CheckEdit)
                _include = ((CheckEdit)sender).Checked;
        }

        #endregion

        #region event handling

        /// <summary>
        /// Treats the focused row's current Include value as the old state and its negation as the
        /// new one. Example with four rows: clicking unchecked row 1 includes rows 0 and 1 and
        /// excludes rows 2 and 3. Clicking checked row 2 afterwards excludes rows 2 and 3 and
        /// leaves rows 0 and 1 unchanged.
        /// </summary>
        private void restore_CheckedChanged(object sender, EventArgs e)
        {
            RestoreDatabaseTransactionProperties transactionProperties = gridTransactios.GridView.GetRow(gridTransactios.GridView.FocusedRowHandle) as RestoreDatabaseTransactionProperties;

            bool isSelected = !transactionProperties.Include;

            // The list position serves as the row order; the loops compare list indices, not grid
            // row handles.
            int rowHandle = _listMarkedTransactions.IndexOf(transactionProperties);

            if (isSelected)
            {
                for (int i = _listMarkedTransactions.Count - 1; i >= 0; i--)
                {
                    if (i > rowHandle)
                        _listMarkedTransactions[i].Include = false;
                    else
                        _listMarkedTransactions[i].Include = true;
                }
            }
            else
            {
                for (int i = _listMarkedTransactions.Count - 1; i >= rowHandle; i--)
                {
                    _listMarkedTransactions[i].Include = false;
                }
            }

            // Refreshes the grid so it shows the flags that were changed directly on the list
            // objects.
            gridTransactios.RefreshDataSource();
        }

        #endregion

        #region Sys

        /// <summary>
        /// Also disposes the template view, which is not part of components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (_origGridTransactions != null)
                    _origGridTransactions.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreDatabaseSelectMarkedTranEditForm));
            this.gridTransactios = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.chkEditInclude = new DevExpress.XtraEditors.CheckEdit();
            this.lblCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblSelectTransaction = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditInclude.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gridTransactios
            // 
            this.gridTransactios.AllowCardView = true;
            this.gridTransactios.AllowDeleteRow = true;
            this.gridTransactios.AllowFilter = Quest.Toad.Grid.SettingOverride.True;
            this.gridTransactios.AllowFooter = Quest.Toad.Grid.SettingOverride.True;
            this.gridTransactios.AllowGridView = true;
            this.gridTransactios.AllowGroup = Quest.Toad.Grid.SettingOverride.Default;
            this.gridTransactios.AllowInsertRow = true;
            this.gridTransactios.AllowOpenAsChart = false;
            this.gridTransactios.AllowOpenInPivotGrid = false;
            this.gridTransactios.AllowOpenInReportDesigner = false;
            this.gridTransactios.AllowOpenInTableBrowser = false;
            this.gridTransactios.AllowPreview = false;
            this.gridTransactios.AllowSaveToXSD = true;
            this.gridTransactios.AllowSort = Quest.Toad.Grid.SettingOverride.True;
            resources.ApplyResources(this.gridTransactios, "gridTransactios");
            this.gridTransactios.AutoBestFit = Quest.Toad.Grid.SettingOverride.True;
            this.gridTransactios.AutoPopulateColumns = true;
            this.gridTransactios.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridTransactios.ColumnAutoWidth = true;
            this.gridTransactios.ColumnHints = false;
            this.gridTransactios.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.Default;
            this.gridTransactios.Connection = null;
            this.gridTransactios.DataSource = null;
            this.gridTransactios.DisposeOldSource = false;
            this.gridTransactios.Editable = true;
            this.gridTransactios.ForceReadAll = false;
            this.gridTransactios.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.gridTransactios, "");
            this.helpTopicProvider.SetHelpTopic(this.gridTransactios, "");
            this.gridTransactios.Name = "gridTransactios";
            this.gridTransactios.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Default;
            this.gridTransactios.ShowContextMenu = false;
            this.gridTransactios.ShowLineNumbers = false;
            this.gridTransactios.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Default;
            this.gridTransactios.ShowNavigatorPanelEditButtons = true;
            this.gridTransactios.ShowPreview = false;
            this.toolTip.SetSuperTip(this.gridTransactios, null);
            this.gridTransactios.UseEmbeddedNavigator = false;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.helpTopicProvider.SetHelpFile(this.btnOK, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // chkEditInclude
            // 
            resources.ApplyResources(this.chkEditInclude, "chkEditInclude");
            this.helpTopicProvider.SetHelpFile(this.chkEditInclude, "");
            this.helpTopicProvider.SetHelpTopic(this.chkEditInclude, "");
            this.chkEditInclude.Name = "chkEditInclude";
            this.chkEditInclude.Properties.Caption = resources.GetString("chkEditInclude.Properties.Caption");
            this.chkEditInclude.CheckedChanged += new System.EventHandler(this.chkEditInclude_CheckedChanged);
            // 
            // lblCaption
            // 
            this.helpTopicProvider.SetHelpFile(this.lblCaption, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCaption, "");
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.Name = "lblCaption";
            // 
            // lblSelectTransaction
            // 
            this.helpTopicProvider.SetHelpFile(this.lblSelectTransaction, "");
            this.helpTopicProvider.SetHelpTopic(this.lblSelectTransaction, "");
            resources.ApplyResources(this.lblSelectTransaction, "lblSelectTransaction");
            this.lblSelectTransaction.Name = "lblSelectTransaction";
            // 
            // RestoreDatabaseSelectMarkedTranEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblSelectTransaction);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.chkEditInclude);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gridTransactios);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseSelectMarkedTranEditForm";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.chkEditInclude.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #endregion
    }
}
