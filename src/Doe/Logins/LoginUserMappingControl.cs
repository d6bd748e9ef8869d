/*
 * Shows the databases a login is mapped to, in a grid bound to LoginProperties.DatabasesList, and
 * a second grid with the roles of the focused mapping. ActivateControl must run before
 * ScrollUserMappingGrid, because that method dereferences _loginProperties. The roles grid follows
 * both focus changes and Map checkbox changes through ShowRolesOfFocusedDatabase. Each mapping
 * reads its roles once through ReadRoles and keeps them in RolesList for later visits. Both grids
 * edit the bound objects in place.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    /// <summary>
    /// User mapping page of the login editor: the databases the login is mapped to, with the user
    /// name in each, and the database roles of that user in the focused database.
    /// </summary>
    public class LoginUserMappingControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl _labelDatabases;
        private DevExpress.XtraGrid.GridControl _gridDatabases;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewDatabases;
        private DevExpress.XtraGrid.Columns.GridColumn _colMap;
        private DevExpress.XtraGrid.Columns.GridColumn _colDatabase;
        private DevExpress.XtraGrid.Columns.GridColumn _colUser;
        private DevExpress.XtraEditors.LabelControl _labelRoles;
        private DevExpress.XtraGrid.GridControl _gridRoles;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewRoles;
        private DevExpress.XtraGrid.Columns.GridColumn _colRoleChecked;
        private DevExpress.XtraGrid.Columns.GridColumn _colRoleName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;

        /// <summary>
        /// Null until ActivateControl runs.
        /// </summary>
        private LoginProperties _loginProperties;

        public LoginUserMappingControl()
        {
            InitializeComponent();

            _labelDatabases.Text = Global.GetString(typeof(LoginUserMappingControl), "Users mapped to this login:");
            _colMap.Caption = Global.GetString(typeof(LoginUserMappingControl), "Map");
            _colDatabase.Caption = Global.GetString(typeof(LoginUserMappingControl), "Database");
            _colUser.Caption = Global.GetString(typeof(LoginUserMappingControl), "User");
            _labelRoles.Text = Global.GetString(typeof(LoginUserMappingControl), "Database role membership:");
            _colRoleChecked.Caption = Global.GetString(typeof(LoginUserMappingControl), "Member");
            _colRoleName.Caption = Global.GetString(typeof(LoginUserMappingControl), "Role");
        }

        #region Public members

        /// <summary>
        /// Binds the page to the login properties; the grids edit its mappings in place.
        /// </summary>
        public void ActivateControl(LoginProperties loginProperties)
        {
            _loginProperties = loginProperties;
            // The grid is bound to the login's own list, so checking Map or typing a user name
            // changes LoginProperties directly.
            _gridDatabases.DataSource = _loginProperties.DatabasesList;
            ShowRolesOfFocusedDatabase();
        }

        /// <summary>
        /// Where an error of the mapping list is shown.
        /// </summary>
        public Control UserMappingGrigPosition
        {
            // Returns the label above the mapping grid, which serves as the anchor for showing an
            // error.
            get { return _labelDatabases; }
        }

        /// <summary>
        /// Focuses the mapping of the named database.
        /// </summary>
        public void ScrollUserMappingGrid(string databaseName)
        {
            // Searches the list by index. The first database whose name matches, ignoring case,
            // wins. With no match, the focus stays where it was.
            for (int i = 0; i < _loginProperties.DatabasesList.Count; i++)
            {
                if (string.Compare(_loginProperties.DatabasesList[i].DatabaseName, databaseName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The list index is turned into a row handle, because the grid may show rows
                    // in a different order.
                    _gridViewDatabases.FocusedRowHandle = _gridViewDatabases.GetRowHandle(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the mappings again after they were reloaded.
        /// </summary>
        public void RefreshData()
        {
            // The grid re-reads the list, and the roles grid is rebuilt for whatever row is
            // focused now.
            _gridDatabases.RefreshDataSource();
            ShowRolesOfFocusedDatabase();
        }

        #endregion

        private UserMapClass FocusedMapping
        {
            // Null when no row is focused, for example when the list is empty.
            get { return _gridViewDatabases.GetRow(_gridViewDatabases.FocusedRowHandle) as UserMapClass; }
        }

        /// <summary>
        /// Roles are listed only for a database the login is mapped to; they are read the first
        /// time they are needed.
        /// </summary>
        private void ShowRolesOfFocusedDatabase()
        {
            UserMapClass mapping = FocusedMapping;
            // Roles are shown only for a checked mapping. Unchecking clears the roles grid, but
            // any RolesList already read stays on the mapping.
            if (mapping != null && mapping.Checked)
            {
                // Read once per mapping. Later visits show the cached list, including role checks
                // the user already changed.
                if (mapping.RolesList == null)
                    mapping.ReadRoles();
                _gridRoles.DataSource = mapping.RolesList;
                _gridViewRoles.OptionsBehavior.Editable = true;
            }
            else
            {
                _gridRoles.DataSource = null;
            }
            _gridRoles.RefreshDataSource();
        }

        private void _gridViewDatabases_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ShowRolesOfFocusedDatabase();
        }

        /// <summary>
        /// Only the Map column changes which roles are shown. Typing a user name leaves the roles
        /// grid alone. Ticking Map on the focused row reads and shows its roles.
        /// </summary>
        private void _gridViewDatabases_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column == _colMap)
            {
                _gridDatabases.RefreshDataSource();
                ShowRolesOfFocusedDatabase();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The roles grid and its label dock at the bottom, the databases label docks at the top,
        /// and the databases grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelDatabases = new DevExpress.XtraEditors.LabelControl();
            this._gridDatabases = new DevExpress.XtraGrid.GridControl();
            this._gridViewDatabases = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colMap = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colDatabase = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colUser = new DevExpress.XtraGrid.Columns.GridColumn();
            this._labelRoles = new DevExpress.XtraEditors.LabelControl();
            this._gridRoles = new DevExpress.XtraGrid.GridControl();
            this._gridViewRoles = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colRoleChecked = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colRoleName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this._gridDatabases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewDatabases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridRoles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewRoles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _labelDatabases
            // 
            this._labelDatabases.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelDatabases.Name = "_labelDatabases";
            this._labelDatabases.Size = new System.Drawing.Size(450, 18);
            // 
            // _gridDatabases
            // 
            this._gridDatabases.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gridDatabases.MainView = this._gridViewDatabases;
            this._gridDatabases.Name = "_gridDatabases";
            this._gridDatabases.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._checkEdit});
            this._gridDatabases.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridViewDatabases});
            // 
            // _gridViewDatabases
            // 
            this._gridViewDatabases.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colMap,
            this._colDatabase,
            this._colUser});
            this._gridViewDatabases.GridControl = this._gridDatabases;
            this._gridViewDatabases.Name = "_gridViewDatabases";
            this._gridViewDatabases.OptionsCustomization.AllowFilter = false;
            this._gridViewDatabases.OptionsView.ShowGroupPanel = false;
            this._gridViewDatabases.OptionsView.ShowIndicator = false;
            this._gridViewDatabases.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridViewDatabases_FocusedRowChanged);
            this._gridViewDatabases.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this._gridViewDatabases_CellValueChanged);
            // 
            // _colMap
            // 
            this._colMap.ColumnEdit = this._checkEdit;
            this._colMap.FieldName = "Checked";
            this._colMap.Name = "_colMap";
            this._colMap.OptionsColumn.FixedWidth = true;
            this._colMap.VisibleIndex = 0;
            this._colMap.Width = 50;
            // 
            // _colDatabase
            // 
            this._colDatabase.FieldName = "DatabaseName";
            this._colDatabase.Name = "_colDatabase";
            this._colDatabase.OptionsColumn.AllowEdit = false;
            this._colDatabase.OptionsColumn.ReadOnly = true;
            this._colDatabase.VisibleIndex = 1;
            // 
            // _colUser
            // 
            this._colUser.FieldName = "Name";
            this._colUser.Name = "_colUser";
            this._colUser.VisibleIndex = 2;
            // 
            // _labelRoles
            // 
            this._labelRoles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._labelRoles.Name = "_labelRoles";
            this._labelRoles.Size = new System.Drawing.Size(450, 18);
            // 
            // _gridRoles
            // 
            this._gridRoles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._gridRoles.MainView = this._gridViewRoles;
            this._gridRoles.Name = "_gridRoles";
            this._gridRoles.Size = new System.Drawing.Size(450, 180);
            this._gridRoles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridViewRoles});
            // 
            // _gridViewRoles
            // 
            this._gridViewRoles.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colRoleChecked,
            this._colRoleName});
            this._gridViewRoles.GridControl = this._gridRoles;
            this._gridViewRoles.Name = "_gridViewRoles";
            this._gridViewRoles.OptionsCustomization.AllowFilter = false;
            this._gridViewRoles.OptionsView.ShowGroupPanel = false;
            this._gridViewRoles.OptionsView.ShowIndicator = false;
            // 
            // _colRoleChecked
            // 
            this._colRoleChecked.ColumnEdit = this._checkEdit;
            this._colRoleChecked.FieldName = "Checked";
            this._colRoleChecked.Name = "_colRoleChecked";
            this._colRoleChecked.OptionsColumn.FixedWidth = true;
            this._colRoleChecked.VisibleIndex = 0;
            this._colRoleChecked.Width = 60;
            // 
            // _colRoleName
            // 
            this._colRoleName.FieldName = "Name";
            this._colRoleName.Name = "_colRoleName";
            this._colRoleName.OptionsColumn.AllowEdit = false;
            this._colRoleName.OptionsColumn.ReadOnly = true;
            this._colRoleName.VisibleIndex = 1;
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // LoginUserMappingControl
            // 
            this.Controls.Add(this._gridDatabases);
            this.Controls.Add(this._labelDatabases);
            this.Controls.Add(this._labelRoles);
            this.Controls.Add(this._gridRoles);
            this.Name = "LoginUserMappingControl";
            this.Size = new System.Drawing.Size(450, 450);
            ((System.ComponentModel.ISupportInitialize)(this._gridDatabases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewDatabases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridRoles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewRoles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
