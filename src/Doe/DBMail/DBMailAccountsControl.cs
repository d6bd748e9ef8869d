/*
 * Edits the Database Mail accounts in a DataTable the caller owns, and shows the settings object
 * of the focused row in a property grid. Activate must run first. It stores the table and the
 * id-keyed settings dictionary and binds the grid, and every later step reads them. Adding appends
 * a row with a fresh negative id and default settings under that id, while removing marks the row
 * deleted. Each focus change reloads the property grid and the button states through
 * ShowFocusedAccount. Adds, removes and name edits raise AnyDataChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
    /// <summary>
    /// Accounts page of the Database Mail editor: the list of mail accounts, and the SMTP settings
    /// of the focused account. Accounts are added and removed in the list; removed rows stay in the
    /// table as deleted rows so the script can drop them.
    /// </summary>
    public sealed class DBMailAccountsControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl _labelAccounts;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colName;
        private DevExpress.XtraGrid.Columns.GridColumn _colEmail;
        private DevExpress.XtraGrid.Columns.GridColumn _colDescription;
        private DevExpress.XtraEditors.PanelControl _panelButtons;
        private DevExpress.XtraEditors.SimpleButton _btnAdd;
        private DevExpress.XtraEditors.SimpleButton _btnRemove;
        private DevExpress.XtraEditors.LabelControl _labelSettings;
        private BasePropertyGrid _basePropertyGrid;

        /// <summary>
        /// The caller's table, edited in place. It is null until Activate runs.
        /// </summary>
        private DataTable _accounts;
        /// <summary>
        /// Settings per account id, shared with the caller. New accounts get an entry here under
        /// their negative id.
        /// </summary>
        private Dictionary<int, DBMailAccountData> _accountsData;

        /// <summary>
        /// Raised when an account is added, removed or renamed.
        /// </summary>
        public event EventHandler AnyDataChanged;

        public DBMailAccountsControl()
        {
            InitializeComponent();

            _labelAccounts.Text = Global.GetString(typeof(DBMailAccountsControl), "Accounts:");
            _labelSettings.Text = Global.GetString(typeof(DBMailAccountsControl), "Account settings:");
            _colName.Caption = Global.GetString(typeof(DBMailAccountsControl), "Name");
            _colEmail.Caption = Global.GetString(typeof(DBMailAccountsControl), "E-mail address");
            _colDescription.Caption = Global.GetString(typeof(DBMailAccountsControl), "Description");
            _btnAdd.Text = Global.GetString(typeof(DBMailAccountsControl), "&Add");
            _btnRemove.Text = Global.GetString(typeof(DBMailAccountsControl), "&Remove");
        }

        /// <summary>
        /// Shows the accounts table, which the list edits in place, and the settings of each
        /// account, keyed by account id.
        /// </summary>
        public void Activate(DataTable accounts, Dictionary<int, DBMailAccountData> accountsData)
        {
            _accounts = accounts;
            _accountsData = accountsData;
            // The columns are named as the account list names them.
            _colName.FieldName = ConstStrings.SqlTrlColumnName_Name;
            // The e-mail column is not renamed here, so it stays bound to the Email field set in
            // the designer.
            _colDescription.FieldName = ConstStrings.SqlTrlColumnName_Description;
            _grid.DataSource = _accounts;
            // Loads the property grid and button states for the row the grid focuses after
            // binding.
            ShowFocusedAccount();
        }

        #region Accounts

        private int ColumnIndex(string columnName)
        {
            // Returns -1 when the table has no column of that name.
            return _accounts.Columns.IndexOf(columnName);
        }

        private static int ReadId(object value)
        {
            // Ids may be stored as SqlInt32 or as a plain numeric type, and both give an int:
            // SqlInt32 5 and a boxed 5 both read as 5.
            if (value is SqlInt32)
                return ((SqlInt32)value).Value;
            return Convert.ToInt32(value);
        }

        private DataRow FocusedRow
        {
            get
            {
                // A handle with no row, or a row that is not a DataRowView, gives null. Callers
                // treat null as no focused account.
                DataRowView dataRowView = _gridView.GetRow(_gridView.FocusedRowHandle) as DataRowView;
                return dataRowView != null ? dataRowView.Row : null;
            }
        }

        private void ShowFocusedAccount()
        {
            DataRow row = FocusedRow;
            DBMailAccountData data = null;
            // With no focused row, no dictionary, or no entry for the id, data stays null and the
            // property grid is cleared.
            if (row != null && _accountsData != null)
                _accountsData.TryGetValue(ReadId(row[ColumnIndex(ConstStrings.SqlTrlColumnName_Id)]), out data);
            _basePropertyGrid.SelectedObject = data;
            // Remove needs a focused row and Add needs a table, so both buttons are off before
            // Activate.
            _btnRemove.Enabled = row != null;
            _btnAdd.Enabled = _accounts != null;
        }

        private void OnAnyDataChanged()
        {
            if (AnyDataChanged != null)
                AnyDataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new account gets an id below every id in use (negative ids are never the server's)
        /// and a name not in use yet.
        /// </summary>
        private void _btnAdd_Click(object sender, EventArgs e)
        {
            // Closing the editor commits the cell being typed in, so a name still in the editor is
            // counted among the names in use.
            _gridView.CloseEditor();
            int nColId = ColumnIndex(ConstStrings.SqlTrlColumnName_Id);
            int nColName = ColumnIndex(ConstStrings.SqlTrlColumnName_Name);
            int nColEmail = ColumnIndex("Email");

            int newId = -1;
            List<string> names = new List<string>();
            foreach (DataRow dataRow in _accounts.Rows)
            {
                // Deleted rows have no current version, so their original values are read, and
                // their ids and names stay taken.
                DataRowVersion version = dataRow.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                // newId ends one below the smallest id present and never above -1. Ids 3, 7 and -2
                // give -3, and an empty table gives -1.
                newId = Math.Min(newId, ReadId(dataRow[nColId, version]) - 1);
                names.Add(Convert.ToString(dataRow[nColName, version]));
            }
            string name;
            // Tries the localized prefix followed by 1, 2 and so on until the name is unused. If
            // Account1 and Account2 exist, Account3 is chosen.
            int accountNumber = 1;
            do
            {
                name = string.Format("{0}{1}", Global.GetString(typeof(DBMailAccountsControl), "Account"), accountNumber++);
            }
            while (names.Contains(name));

            DataRow row = _accounts.NewRow();
            // The id is stored as SqlInt32 when the column holds that type, and as a plain int
            // otherwise.
            row[nColId] = (_accounts.Columns[nColId].DataType == typeof(SqlInt32)) ? (object)new SqlInt32(newId) : newId;
            row[nColName] = name;
            // The e-mail cell is set to an empty string only when the table has a column named
            // Email.
            if (nColEmail >= 0)
                row[nColEmail] = string.Empty;
            _accounts.Rows.Add(row);
            // Assigned through the indexer, so an existing entry under the same id would be
            // replaced.
            _accountsData[newId] = DBMailAccountData.Default;

            _grid.RefreshDataSource();
            // Focuses the last data row of the view. ShowFocusedAccount is then called explicitly,
            // so the property grid and buttons update whether or not the focus changed.
            _gridView.FocusedRowHandle = _gridView.GetRowHandle(_gridView.DataRowCount - 1);
            ShowFocusedAccount();
            OnAnyDataChanged();
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            DataRow row = FocusedRow;
            // Does nothing without a focused row.
            if (row == null)
                return;
            _gridView.CloseEditor();
            // Delete takes a row added since loading out of the table, and only marks a loaded row
            // as deleted. Its settings entry is not removed here.
            row.Delete();
            _grid.RefreshDataSource();
            ShowFocusedAccount();
            OnAnyDataChanged();
        }

        private void _gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ShowFocusedAccount();
        }

        private void _gridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Only renames raise AnyDataChanged; edits to the e-mail or description do not.
            if (e.Column == _colName)
                OnAnyDataChanged();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this._labelAccounts = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colEmail = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this._panelButtons = new DevExpress.XtraEditors.PanelControl();
            this._btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this._btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this._labelSettings = new DevExpress.XtraEditors.LabelControl();
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _labelAccounts
            // 
            this._labelAccounts.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelAccounts.Name = "_labelAccounts";
            this._labelAccounts.Size = new System.Drawing.Size(498, 18);
            // 
            // _grid
            // 
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.MainView = this._gridView;
            this._grid.Name = "_grid";
            this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
            // 
            // _gridView
            // 
            this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colName,
            this._colEmail,
            this._colDescription});
            this._gridView.GridControl = this._grid;
            this._gridView.Name = "_gridView";
            this._gridView.OptionsCustomization.AllowFilter = false;
            this._gridView.OptionsView.ShowGroupPanel = false;
            this._gridView.OptionsView.ShowIndicator = false;
            this._gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridView_FocusedRowChanged);
            this._gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this._gridView_CellValueChanged);
            // 
            // _colName
            // 
            this._colName.FieldName = "Name";
            this._colName.Name = "_colName";
            this._colName.VisibleIndex = 0;
            // 
            // _colEmail
            // 
            this._colEmail.FieldName = "Email";
            this._colEmail.Name = "_colEmail";
            this._colEmail.VisibleIndex = 1;
            // 
            // _colDescription
            // 
            this._colDescription.FieldName = "Description";
            this._colDescription.Name = "_colDescription";
            this._colDescription.VisibleIndex = 2;
            // 
            // _panelButtons
            // 
            this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelButtons.Controls.Add(this._btnRemove);
            this._panelButtons.Controls.Add(this._btnAdd);
            this._panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this._panelButtons.Name = "_panelButtons";
            this._panelButtons.Size = new System.Drawing.Size(90, 200);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(8, 4);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(75, 23);
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnRemove
            // 
            this._btnRemove.Location = new System.Drawing.Point(8, 33);
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.Size = new System.Drawing.Size(75, 23);
            this._btnRemove.Click += new System.EventHandler(this._btnRemove_Click);
            // 
            // _labelSettings
            // 
            this._labelSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._labelSettings.Name = "_labelSettings";
            this._labelSettings.Size = new System.Drawing.Size(498, 18);
            // 
            // _basePropertyGrid
            // 
            this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._basePropertyGrid.Name = "_basePropertyGrid";
            this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGrid.Size = new System.Drawing.Size(498, 220);
            this._basePropertyGrid.ToolbarVisible = false;
            // 
            // DBMailAccountsControl
            // 
            this.Controls.Add(this._grid);
            this.Controls.Add(this._panelButtons);
            this.Controls.Add(this._labelAccounts);
            this.Controls.Add(this._labelSettings);
            this.Controls.Add(this._basePropertyGrid);
            this.Name = "DBMailAccountsControl";
            this.Size = new System.Drawing.Size(498, 434);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
