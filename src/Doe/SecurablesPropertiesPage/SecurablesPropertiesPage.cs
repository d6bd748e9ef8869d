/*
 * Shows a principal's securables in an upper grid and the explicit permissions on the focused one
 * in a lower grid, both bound to one SecurablesProperties object. Initialize must be called before
 * the page does any work. Until then the Add button is disabled and the script methods return
 * empty strings. Focusing another securable, or adding or removing one, swaps the lower grid's
 * data source and updates the buttons. The Effective button opens a dialog for the focused
 * securable. Each script call first commits any check box still being edited, so the last click is
 * part of the script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// Securables page of the user, role and permissions editors: the objects (securables) on
    /// which the principal has permissions, and the permissions it is granted or denied on the
    /// focused one. The page edits a SecurablesProperties, which builds the GRANT, DENY and REVOKE
    /// script.
    /// </summary>
    public class SecurablesPropertiesPage : DoePageControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl _labelSecurables;
        private DevExpress.XtraGrid.GridControl _gridSecurables;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewSecurables;
        private DevExpress.XtraGrid.Columns.GridColumn _colSecurableName;
        private DevExpress.XtraGrid.Columns.GridColumn _colSecurableType;
        private DevExpress.XtraEditors.PanelControl _panelButtons;
        private DevExpress.XtraEditors.SimpleButton _btnAdd;
        private DevExpress.XtraEditors.SimpleButton _btnRemove;
        private DevExpress.XtraEditors.SimpleButton _btnEffective;
        private DevExpress.XtraEditors.LabelControl _labelPermissions;
        private DevExpress.XtraGrid.GridControl _gridPermissions;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewPermissions;
        private DevExpress.XtraGrid.Columns.GridColumn _colPermissionName;
        private DevExpress.XtraGrid.Columns.GridColumn _colGrant;
        private DevExpress.XtraGrid.Columns.GridColumn _colWithGrant;
        private DevExpress.XtraGrid.Columns.GridColumn _colDeny;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;

        /// <summary>
        /// Kept for the add and effective-permissions dialogs, which are opened on the same object.
        /// </summary>
        private ITrl _trl;
        /// <summary>
        /// Null until Initialize; the script methods return empty strings while it is null.
        /// </summary>
        private SecurablesProperties _securablesProperties;

        public SecurablesPropertiesPage()
        {
            InitializeComponent();

            this.Text = Global.GetString(typeof(SecurablesPropertiesPage), "Securables");
            _labelSecurables.Text = Global.GetString(typeof(SecurablesPropertiesPage), "Securables:");
            _labelPermissions.Text = Global.GetString(typeof(SecurablesPropertiesPage), "Explicit permissions:");
            _colSecurableName.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "Name");
            _colSecurableType.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "Type");
            _colPermissionName.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "Permission");
            _colGrant.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "Grant");
            _colWithGrant.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "With Grant");
            _colDeny.Caption = Global.GetString(typeof(SecurablesPropertiesPage), "Deny");
            _btnAdd.Text = Global.GetString(typeof(SecurablesPropertiesPage), "&Add...");
            _btnRemove.Text = Global.GetString(typeof(SecurablesPropertiesPage), "&Remove");
            _btnEffective.Text = Global.GetString(typeof(SecurablesPropertiesPage), "&Effective...");
            // With no properties and no rows yet, all three buttons start disabled.
            UpdateButtons();
        }

        #region Public members

        /// <summary>
        /// Loads the securables of the principal the editor is opened on. An altered principal
        /// keeps its loaded permissions as the baseline the script is compared with.
        /// </summary>
        public void Initialize(ITrl trl, EnumActionType actionType)
        {
            _trl = trl;
            // Alter is passed on as Edit; other action types pass through unchanged.
            EnumActionType securablesActionType = (actionType == EnumActionType.Alter) ? EnumActionType.Edit : actionType;
            _securablesProperties = new SecurablesProperties(trl, securablesActionType);
            // Binds the upper grid to the properties' list, so securables added or removed through
            // the properties show after a refresh.
            _gridSecurables.DataSource = _securablesProperties.SecurablesList;
            _gridSecurables.RefreshDataSource();
            // Fills the lower grid for whichever row the new data focuses, or clears it when the
            // list is empty.
            ShowPermissionsOfFocusedSecurable();
        }

        [Browsable(false)]
        public SecurablesProperties SecurablesProperties
        {
            get { return _securablesProperties; }
        }

        /// <summary>
        /// The permission changes of the principal the editor is opened on.
        /// </summary>
        public string GenerateScript()
        {
            if (_securablesProperties == null)
                return string.Empty;
            // Posts a check box still in edit to its row; without this, the last change would be
            // missing from the script.
            _gridViewPermissions.CloseEditor();
            return _securablesProperties.GetPermissionsScript();
        }

        /// <summary>
        /// The permission changes for the principal under the given name (it may have been
        /// renamed in the editor).
        /// </summary>
        public string GenerateScript(string schema, string objectName, string databaseName)
        {
            if (_securablesProperties == null)
                return string.Empty;
            _gridViewPermissions.CloseEditor();
            // Example: after a user is renamed in its editor, the caller passes the new name, so
            // the statements use it instead of the loaded one.
            return _securablesProperties.GetPermissionsScript(schema, objectName, databaseName);
        }

        /// <summary>
        /// The USE statement for the database the permissions are scripted in.
        /// </summary>
        public string GetUseScript()
        {
            // Empty before Initialize, like the script methods.
            return _securablesProperties != null ? _securablesProperties.GetUseScript() : string.Empty;
        }

        #endregion

        private SecurableObjectProperties FocusedSecurable
        {
            // Null when no row is focused or the focused row is not a securable.
            get { return _gridViewSecurables.GetRow(_gridViewSecurables.FocusedRowHandle) as SecurableObjectProperties; }
        }

        private void ShowPermissionsOfFocusedSecurable()
        {
            SecurableObjectProperties securable = FocusedSecurable;
            // A null data source clears the permissions grid when nothing is focused.
            List<PermissionObjectProperties> permissions = (securable != null && _securablesProperties != null)
                ? _securablesProperties.GetPermissions(securable)
                : null;
            _gridPermissions.DataSource = permissions;
            _gridPermissions.RefreshDataSource();
            // Remove and Effective depend on the focused row, so the buttons are refreshed each
            // time the row changes.
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            _btnAdd.Enabled = _securablesProperties != null;
            _btnRemove.Enabled = FocusedSecurable != null;
            _btnEffective.Enabled = FocusedSecurable != null;
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            SecurablesAddObjectEditFrom frm = null;
            try
            {
                // The dialog offers securables for the principal's object type.
                frm = new SecurablesAddObjectEditFrom(_trl, _securablesProperties.ObjectType);
                // Cancel, or OK with no selection, changes nothing.
                if (frm.ShowDialog() == DialogResult.OK && frm.SecurablesObjects != null)
                {
                    Cursor oldCursor = Cursor.Current;
                    // The finally restores the previous cursor even if AddSecurables throws; the
                    // outer catch then reports the error.
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        _securablesProperties.AddSecurables(frm.SecurablesObjects, null);
                    }
                    finally
                    {
                        Cursor.Current = oldCursor;
                    }
                    // The list changed under the grid, so it is redrawn and the lower grid follows
                    // the row that now has focus.
                    _gridSecurables.RefreshDataSource();
                    ShowPermissionsOfFocusedSecurable();
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                // The dialog is disposed on every path, including when it failed to open.
                if (frm != null)
                    frm.Dispose();
            }
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            SecurableObjectProperties securable = FocusedSecurable;
            if (securable == null)
                return;
            // Commits a pending check-box edit before its securable leaves the list.
            _gridViewPermissions.CloseEditor();
            _securablesProperties.RemoveSecurables(securable);
            _gridSecurables.RefreshDataSource();
            // After removal another row, or none, has focus; the lower grid and the buttons follow
            // it.
            ShowPermissionsOfFocusedSecurable();
        }

        private void _btnEffective_Click(object sender, EventArgs e)
        {
            SecurableObjectProperties securable = FocusedSecurable;
            if (securable == null)
                return;
            SecurablesEffectivePermissionsEditForm frm = null;
            try
            {
                frm = new SecurablesEffectivePermissionsEditForm(_trl, securable);
                // The dialog result is ignored; nothing from the dialog is read back.
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (frm != null)
                    frm.Dispose();
            }
        }

        private void _gridViewSecurables_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // The open editor still belongs to the previous securable's permissions. Closing it
            // before the data source changes writes the value into that securable's list, not into
            // the new one.
            _gridViewPermissions.CloseEditor();
            ShowPermissionsOfFocusedSecurable();
        }

        private void _gridViewPermissions_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Grant, with-grant and deny exclude one another; the row shows what the permission
            // settled on.
            _gridPermissions.RefreshDataSource();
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
        /// Column field names bind to row properties: SecurableName and TypeObjectBrowsable in the
        /// upper grid, PermissionName, Grant, With_Grant and Deny in the lower one. The three check
        /// columns share one check editor. The securables grid is not editable, and the permission
        /// name column is read only.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelSecurables = new DevExpress.XtraEditors.LabelControl();
            this._gridSecurables = new DevExpress.XtraGrid.GridControl();
            this._gridViewSecurables = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colSecurableName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colSecurableType = new DevExpress.XtraGrid.Columns.GridColumn();
            this._panelButtons = new DevExpress.XtraEditors.PanelControl();
            this._btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this._btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this._btnEffective = new DevExpress.XtraEditors.SimpleButton();
            this._labelPermissions = new DevExpress.XtraEditors.LabelControl();
            this._gridPermissions = new DevExpress.XtraGrid.GridControl();
            this._gridViewPermissions = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colPermissionName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colGrant = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colWithGrant = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colDeny = new DevExpress.XtraGrid.Columns.GridColumn();
            this._checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this._gridSecurables)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewSecurables)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridPermissions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewPermissions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _labelSecurables
            // 
            this._labelSecurables.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelSecurables.Name = "_labelSecurables";
            this._labelSecurables.Size = new System.Drawing.Size(500, 18);
            // 
            // _gridSecurables
            // 
            this._gridSecurables.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gridSecurables.MainView = this._gridViewSecurables;
            this._gridSecurables.Name = "_gridSecurables";
            this._gridSecurables.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridViewSecurables});
            // 
            // _gridViewSecurables
            // 
            this._gridViewSecurables.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colSecurableName,
            this._colSecurableType});
            this._gridViewSecurables.GridControl = this._gridSecurables;
            this._gridViewSecurables.Name = "_gridViewSecurables";
            this._gridViewSecurables.OptionsBehavior.Editable = false;
            this._gridViewSecurables.OptionsView.ShowGroupPanel = false;
            this._gridViewSecurables.OptionsView.ShowIndicator = false;
            this._gridViewSecurables.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridViewSecurables_FocusedRowChanged);
            // 
            // _colSecurableName
            // 
            this._colSecurableName.FieldName = "SecurableName";
            this._colSecurableName.Name = "_colSecurableName";
            this._colSecurableName.VisibleIndex = 0;
            // 
            // _colSecurableType
            // 
            this._colSecurableType.FieldName = "TypeObjectBrowsable";
            this._colSecurableType.Name = "_colSecurableType";
            this._colSecurableType.VisibleIndex = 1;
            // 
            // _panelButtons
            // 
            this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelButtons.Controls.Add(this._btnEffective);
            this._panelButtons.Controls.Add(this._btnRemove);
            this._panelButtons.Controls.Add(this._btnAdd);
            this._panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this._panelButtons.Name = "_panelButtons";
            this._panelButtons.Size = new System.Drawing.Size(96, 160);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(8, 4);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(82, 23);
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnRemove
            // 
            this._btnRemove.Location = new System.Drawing.Point(8, 33);
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.Size = new System.Drawing.Size(82, 23);
            this._btnRemove.Click += new System.EventHandler(this._btnRemove_Click);
            // 
            // _btnEffective
            // 
            this._btnEffective.Location = new System.Drawing.Point(8, 62);
            this._btnEffective.Name = "_btnEffective";
            this._btnEffective.Size = new System.Drawing.Size(82, 23);
            this._btnEffective.Click += new System.EventHandler(this._btnEffective_Click);
            // 
            // _labelPermissions
            // 
            this._labelPermissions.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._labelPermissions.Name = "_labelPermissions";
            this._labelPermissions.Size = new System.Drawing.Size(500, 18);
            // 
            // _gridPermissions
            // 
            this._gridPermissions.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._gridPermissions.MainView = this._gridViewPermissions;
            this._gridPermissions.Name = "_gridPermissions";
            this._gridPermissions.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._checkEdit});
            this._gridPermissions.Size = new System.Drawing.Size(500, 200);
            this._gridPermissions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridViewPermissions});
            // 
            // _gridViewPermissions
            // 
            this._gridViewPermissions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colPermissionName,
            this._colGrant,
            this._colWithGrant,
            this._colDeny});
            this._gridViewPermissions.GridControl = this._gridPermissions;
            this._gridViewPermissions.Name = "_gridViewPermissions";
            this._gridViewPermissions.OptionsView.ShowGroupPanel = false;
            this._gridViewPermissions.OptionsView.ShowIndicator = false;
            this._gridViewPermissions.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this._gridViewPermissions_CellValueChanged);
            // 
            // _colPermissionName
            // 
            this._colPermissionName.FieldName = "PermissionName";
            this._colPermissionName.Name = "_colPermissionName";
            this._colPermissionName.OptionsColumn.AllowEdit = false;
            this._colPermissionName.OptionsColumn.ReadOnly = true;
            this._colPermissionName.VisibleIndex = 0;
            // 
            // _colGrant
            // 
            this._colGrant.ColumnEdit = this._checkEdit;
            this._colGrant.FieldName = "Grant";
            this._colGrant.Name = "_colGrant";
            this._colGrant.VisibleIndex = 1;
            this._colGrant.Width = 70;
            // 
            // _colWithGrant
            // 
            this._colWithGrant.ColumnEdit = this._checkEdit;
            this._colWithGrant.FieldName = "With_Grant";
            this._colWithGrant.Name = "_colWithGrant";
            this._colWithGrant.VisibleIndex = 2;
            this._colWithGrant.Width = 70;
            // 
            // _colDeny
            // 
            this._colDeny.ColumnEdit = this._checkEdit;
            this._colDeny.FieldName = "Deny";
            this._colDeny.Name = "_colDeny";
            this._colDeny.VisibleIndex = 3;
            this._colDeny.Width = 70;
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // SecurablesPropertiesPage
            // 
            this.Controls.Add(this._gridSecurables);
            this.Controls.Add(this._panelButtons);
            this.Controls.Add(this._labelSecurables);
            this.Controls.Add(this._labelPermissions);
            this.Controls.Add(this._gridPermissions);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "SecurablesPropertiesPage";
            this.ShowPage = true;
            ((System.ComponentModel.ISupportInitialize)(this._gridSecurables)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewSecurables)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridPermissions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewPermissions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
