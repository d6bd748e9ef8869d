/*
 * Shows and edits one role: a name box, a property grid on the role properties, and two check-box
 * grids bound to the role's schema and member lists. ActivateControl must run first; it binds
 * everything and subscribes to the RoleTypeChanged and PropertiesUpdated events of the properties,
 * which Dispose later removes. A role-type change hides or shows the members group. Every
 * visibility change or panel resize recomputes how the two lists split the height. Before binding,
 * the members group stays visible.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Roles
{
    /// <summary>
    /// General page of the role editor: the role name, the role's settings in a property grid,
    /// the schemas the role owns and, for a database role, its members. The lists edit the
    /// records of the bound RoleProperties directly.
    /// </summary>
    public sealed class RoleEditControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl _panelName;
        private DevExpress.XtraEditors.LabelControl _labelName;
        private DevExpress.XtraEditors.TextEdit _textEditName;
        private BasePropertyGrid _lpg;
        private DevExpress.XtraEditors.PanelControl _panelLists;
        private DevExpress.XtraEditors.GroupControl _groupSchemas;
        private DevExpress.XtraGrid.GridControl _gridSchemas;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewSchemas;
        private DevExpress.XtraGrid.Columns.GridColumn _colSchemaOwned;
        private DevExpress.XtraGrid.Columns.GridColumn _colSchemaName;
        private DevExpress.XtraEditors.GroupControl _groupMembers;
        private DevExpress.XtraGrid.GridControl _gridMembers;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewMembers;
        private DevExpress.XtraGrid.Columns.GridColumn _colMemberChecked;
        private DevExpress.XtraGrid.Columns.GridColumn _colMemberName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;

        /// <summary>
        /// Null until ActivateControl runs; UpdateMembersVisible and Dispose both allow for that.
        /// </summary>
        private RoleProperties _roleProperties;
        /// <summary>
        /// Defaults to true, so SelectAndFocus moves the focus until a caller turns it off.
        /// </summary>
        private bool _canGiveFocus = true;

        public RoleEditControl()
        {
            InitializeComponent();

            _labelName.Text = Global.GetString(typeof(RoleEditControl), "&Name:");
            _groupSchemas.Text = Global.GetString(typeof(RoleEditControl), "Owned schemas");
            _groupMembers.Text = Global.GetString(typeof(RoleEditControl), "Role members");
            _colSchemaOwned.Caption = Global.GetString(typeof(RoleEditControl), "Owned");
            _colSchemaName.Caption = Global.GetString(typeof(RoleEditControl), "Schema");
            _colMemberChecked.Caption = Global.GetString(typeof(RoleEditControl), "Member");
            _colMemberName.Caption = Global.GetString(typeof(RoleEditControl), "Name");
        }

        #region Public members

        /// <summary>
        /// Binds the page to the role properties and shows them.
        /// </summary>
        public void ActivateControl(RoleProperties roleProperties)
        {
            // The events are hooked after the property grid is set, and UpdateMembersVisible runs
            // last, so the split is computed with the members group already shown or hidden for
            // the bound role type.
            _roleProperties = roleProperties;
            _textEditName.Text = _roleProperties.RoleName;
            _lpg.SelectedObject = _roleProperties;
            _roleProperties.RoleTypeChanged += OnRoleTypeChanged;
            _roleProperties.PropertiesUpdated += OnPropertiesUpdated;
            _gridSchemas.DataSource = _roleProperties.SchemasList;
            _gridMembers.DataSource = _roleProperties.MembersList;
            UpdateMembersVisible();
        }

        /// <summary>
        /// The name field; its TextChanged carries the name to the properties.
        /// </summary>
        public Control RoleNameControl
        {
            get { return _textEditName; }
        }

        public Control MissingNameExceptionPlace
        {
            // Same control as RoleNameControl.
            get { return _textEditName; }
        }

        public BasePropertyGrid Lpg
        {
            get { return _lpg; }
        }

        /// <summary>
        /// Whether SelectAndFocus may move the focus to the name field.
        /// </summary>
        public bool CanGiveFocus
        {
            get { return _canGiveFocus; }
            set { _canGiveFocus = value; }
        }

        public void SelectAndFocus()
        {
            if (!_canGiveFocus)
                return;
            _textEditName.Focus();
            // SelectAll follows Focus so that typing replaces the whole name.
            _textEditName.SelectAll();
        }

        /// <summary>
        /// Shows the properties again, for example after they were reloaded.
        /// </summary>
        public void RefreshData()
        {
            _lpg.Refresh();
            _gridSchemas.RefreshDataSource();
            _gridMembers.RefreshDataSource();
            // Runs again because reloaded properties may carry a different role type.
            UpdateMembersVisible();
        }

        /// <summary>
        /// Gives the schema and member lists the same height.
        /// </summary>
        public void SetEqualPanelsHeight()
        {
            // The members group is docked Fill, so it takes whatever the schemas group leaves.
            // With 301 pixels the schemas get 301 / 2 = 150 and the members 151; with the members
            // hidden, the schemas take all 301.
            int height = _panelLists.ClientSize.Height;
            if (_groupMembers.Visible)
                _groupSchemas.Height = height / 2;
            else
                _groupSchemas.Height = height;
        }

        #endregion

        private void UpdateMembersVisible()
        {
            // Only a database role has members.
            _groupMembers.Visible = _roleProperties == null || _roleProperties.RoleType == EnumRoleType.DatabaseRole;
            // Visibility changes the split, so the heights are recomputed each time.
            SetEqualPanelsHeight();
        }

        private void OnRoleTypeChanged(object sender, EventArgs e)
        {
            UpdateMembersVisible();
            _lpg.Refresh();
        }

        private void OnPropertiesUpdated(object sender, EventArgs e)
        {
            // A new database gives new schema and member lists.
            _gridSchemas.RefreshDataSource();
            _gridMembers.RefreshDataSource();
        }

        private void _panelLists_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the split when the page is resized.
            SetEqualPanelsHeight();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_roleProperties != null)
                {
                    // Removing the handlers stops the properties object from holding a reference
                    // to this control after disposal.
                    _roleProperties.RoleTypeChanged -= OnRoleTypeChanged;
                    _roleProperties.PropertiesUpdated -= OnPropertiesUpdated;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Configures a two-column list: a fixed 60-pixel check-box column bound to the record's
        /// Label field and a read-only column bound to Text, so only the check box can be edited.
        /// Both grids get the same RepositoryItemCheckEdit instance.
        /// </summary>
        private static void SetUpListView(DevExpress.XtraGrid.GridControl grid, DevExpress.XtraGrid.Views.Grid.GridView view,
            DevExpress.XtraGrid.Columns.GridColumn colChecked, DevExpress.XtraGrid.Columns.GridColumn colName,
            DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit)
        {
            grid.Dock = System.Windows.Forms.DockStyle.Fill;
            grid.MainView = view;
            grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { checkEdit });
            grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { view });
            view.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colChecked, colName });
            view.GridControl = grid;
            view.OptionsCustomization.AllowFilter = false;
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsView.ShowIndicator = false;
            colChecked.ColumnEdit = checkEdit;
            colChecked.FieldName = "Label";
            colChecked.OptionsColumn.FixedWidth = true;
            colChecked.VisibleIndex = 0;
            colChecked.Width = 60;
            colName.FieldName = "Text";
            colName.OptionsColumn.AllowEdit = false;
            colName.OptionsColumn.ReadOnly = true;
            colName.VisibleIndex = 1;
        }

        #region Component Designer generated code
        /// <summary>
        /// Docking is laid out from the last added control back. _panelName takes the top 30
        /// pixels, _lpg the next 150, and _panelLists fills the rest. Inside _panelLists,
        /// _groupSchemas is docked to the top and _groupMembers fills what is left, which
        /// SetEqualPanelsHeight relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this._panelName = new DevExpress.XtraEditors.PanelControl();
            this._labelName = new DevExpress.XtraEditors.LabelControl();
            this._textEditName = new DevExpress.XtraEditors.TextEdit();
            this._lpg = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._panelLists = new DevExpress.XtraEditors.PanelControl();
            this._groupSchemas = new DevExpress.XtraEditors.GroupControl();
            this._gridSchemas = new DevExpress.XtraGrid.GridControl();
            this._gridViewSchemas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colSchemaOwned = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colSchemaName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._groupMembers = new DevExpress.XtraEditors.GroupControl();
            this._gridMembers = new DevExpress.XtraGrid.GridControl();
            this._gridViewMembers = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colMemberChecked = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colMemberName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this._gridSchemas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewSchemas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridMembers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewMembers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _panelName
            // 
            this._panelName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelName.Controls.Add(this._textEditName);
            this._panelName.Controls.Add(this._labelName);
            this._panelName.Dock = System.Windows.Forms.DockStyle.Top;
            this._panelName.Name = "_panelName";
            this._panelName.Size = new System.Drawing.Size(450, 30);
            // 
            // _labelName
            // 
            this._labelName.Location = new System.Drawing.Point(4, 8);
            this._labelName.Name = "_labelName";
            this._labelName.Size = new System.Drawing.Size(60, 13);
            // 
            // _textEditName
            // 
            this._textEditName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._textEditName.Location = new System.Drawing.Point(70, 5);
            this._textEditName.Name = "_textEditName";
            this._textEditName.Size = new System.Drawing.Size(376, 20);
            this._textEditName.TabIndex = 0;
            // 
            // _lpg
            // 
            this._lpg.BackColor = System.Drawing.Color.Transparent;
            this._lpg.Dock = System.Windows.Forms.DockStyle.Top;
            this._lpg.Name = "_lpg";
            this._lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._lpg.Size = new System.Drawing.Size(450, 150);
            this._lpg.TabIndex = 1;
            this._lpg.ToolbarVisible = false;
            // 
            // _panelLists
            // 
            this._panelLists.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelLists.Controls.Add(this._groupMembers);
            this._panelLists.Controls.Add(this._groupSchemas);
            this._panelLists.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelLists.Name = "_panelLists";
            this._panelLists.SizeChanged += new System.EventHandler(this._panelLists_SizeChanged);
            // 
            // _groupSchemas
            // 
            this._groupSchemas.Controls.Add(this._gridSchemas);
            this._groupSchemas.Dock = System.Windows.Forms.DockStyle.Top;
            this._groupSchemas.Name = "_groupSchemas";
            this._groupSchemas.Size = new System.Drawing.Size(450, 120);
            // 
            // _gridSchemas
            // 
            this._gridSchemas.Name = "_gridSchemas";
            this._gridViewSchemas.Name = "_gridViewSchemas";
            this._colSchemaOwned.Name = "_colSchemaOwned";
            this._colSchemaName.Name = "_colSchemaName";
            SetUpListView(this._gridSchemas, this._gridViewSchemas, this._colSchemaOwned, this._colSchemaName, this._checkEdit);
            // 
            // _groupMembers
            // 
            this._groupMembers.Controls.Add(this._gridMembers);
            this._groupMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this._groupMembers.Name = "_groupMembers";
            // 
            // _gridMembers
            // 
            this._gridMembers.Name = "_gridMembers";
            this._gridViewMembers.Name = "_gridViewMembers";
            this._colMemberChecked.Name = "_colMemberChecked";
            this._colMemberName.Name = "_colMemberName";
            SetUpListView(this._gridMembers, this._gridViewMembers, this._colMemberChecked, this._colMemberName, this._checkEdit);
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // RoleEditControl
            // 
            this.Controls.Add(this._panelLists);
            this.Controls.Add(this._lpg);
            this.Controls.Add(this._panelName);
            this.Name = "RoleEditControl";
            this.Size = new System.Drawing.Size(450, 450);
            ((System.ComponentModel.ISupportInitialize)(this._gridSchemas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewSchemas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridMembers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewMembers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
