/*
 * Provides an editor page where the user picks database or server principals and sets grant,
 * with-grant and deny flags on each permission of one object, then turns them into script text.
 * Initialize builds the shared _mainPermissionsProperties from the trl. It then binds the
 * principal list to UsersGrid and the focused principal's permissions to PermissionsGrid. Moving
 * focus in UsersGrid reloads PermissionsGrid. Editing a check cell refreshes the three header
 * checkboxes through SetMultiChecks, and toggling a header checkbox writes that flag to every
 * permission row. GetScript appends nothing until Initialize has run, and it needs
 * ObjectId.ObjectName set for any action other than ALTER.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Quest.Toad.Grid;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Views.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraEditors.Repository;
using Quest.Toad.SqlServer.Doe.Permissions;

#region Namespace
namespace Quest.Toad.SqlServer.Doe.Common.DoePages
{
    #region PermissionsPageControl
    /// <summary>
    /// Holds only UI state itself; principals, permissions and column names all live in
    /// _mainPermissionsProperties, which stays null until Initialize is called.
    /// </summary>
    public class PermissionsPageControl : Quest.Toad.Doe.Base.DoePageControl
    {
        #region Constructors/Destructors
        /// <summary>
        /// InitializeComponent must run first because InitializeComponentOwn reads label1.Text and
        /// subscribes to the checkboxes that the designer code creates.
        /// </summary>
        public PermissionsPageControl() : base()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }
        #endregion Constructors/Destructors

        #region InitializeComponent
        /// <summary>
        /// Builds a splitter between panel1 (principal list with Add/Remove buttons) and panel2
        /// (permission grid with the three header checkboxes and the Columns button); texts, sizes
        /// and positions come from the resource file, both grids start read-only with filtering,
        /// grouping and footers off, and the checkboxes allow the grayed third state so they can
        /// show mixed row values.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PermissionsPageControl));
            this.panel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.UsersGrid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.lblUsersLabel = new DevExpress.XtraEditors.LabelControl();
            this.AddButton = new DevExpress.XtraEditors.SimpleButton();
            this.RemoveButton = new DevExpress.XtraEditors.SimpleButton();
            this.baseSplitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.checkEditDeny = new DevExpress.XtraEditors.CheckEdit();
            this.labelMultiSelect = new DevExpress.XtraEditors.LabelControl();
            this.checkEditWithGrant = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditGrant = new DevExpress.XtraEditors.CheckEdit();
            this.ColumnsButton = new DevExpress.XtraEditors.SimpleButton();
            this.label1 = new System.Windows.Forms.Label();
            this.PermissionsGrid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.panel.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UsersGrid)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditDeny.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditWithGrant.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGrant.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PermissionsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.Color.Transparent;
            this.panel.Controls.Add(this.panel1);
            this.panel.Controls.Add(this.baseSplitterControl1);
            this.panel.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.UsersGrid);
            this.panel1.Controls.Add(this.lblUsersLabel);
            this.panel1.Controls.Add(this.AddButton);
            this.panel1.Controls.Add(this.RemoveButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // UsersGrid
            // 
            this.UsersGrid.AllowCardView = false;
            this.UsersGrid.AllowDeleteRow = false;
            this.UsersGrid.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
            this.UsersGrid.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.UsersGrid.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.UsersGrid.AllowInsertRow = false;
            resources.ApplyResources(this.UsersGrid, "UsersGrid");
            this.UsersGrid.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("UsersGrid.Appearance.BackColor")));
            this.UsersGrid.Appearance.Options.UseBackColor = true;
            this.UsersGrid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.UsersGrid.ConfirmationRowDeletion = false;
            this.UsersGrid.Connection = null;
            this.UsersGrid.Editable = false;
            this.UsersGrid.Name = "UsersGrid";
            this.UsersGrid.ShowContextMenu = false;
            this.UsersGrid.ShowNavigatorPanelEditButtons = true;
            this.UsersGrid.UseEmbeddedNavigator = false;
            // 
            // lblUsersLabel
            // 
            this.lblUsersLabel.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("lblUsersLabel.Appearance.BackColor")));
            resources.ApplyResources(this.lblUsersLabel, "lblUsersLabel");
            this.lblUsersLabel.Name = "lblUsersLabel";
            // 
            // AddButton
            // 
            resources.ApplyResources(this.AddButton, "AddButton");
            this.AddButton.Name = "AddButton";
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // RemoveButton
            // 
            resources.ApplyResources(this.RemoveButton, "RemoveButton");
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // baseSplitterControl1
            // 
            this.baseSplitterControl1.AnimationDelay = 20;
            this.baseSplitterControl1.AnimationStep = 20;
            this.baseSplitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.RaisedOuter;
            this.baseSplitterControl1.CollapseEnabled = true;
            this.baseSplitterControl1.Control1 = this.panel1;
            this.baseSplitterControl1.Control2 = this.panel2;
            this.baseSplitterControl1.ControlHost = this.panel;
            this.baseSplitterControl1.ControlToHide = null;
            resources.ApplyResources(this.baseSplitterControl1, "baseSplitterControl1");
            this.baseSplitterControl1.ExpandParentForm = false;
            this.baseSplitterControl1.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterControl1.Name = "baseSplitterControl1";
            this.baseSplitterControl1.TabStop = false;
            this.baseSplitterControl1.UseAnimations = false;
            this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.Default;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.PermissionsGrid);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.checkEditDeny);
            this.panel3.Controls.Add(this.labelMultiSelect);
            this.panel3.Controls.Add(this.checkEditWithGrant);
            this.panel3.Controls.Add(this.checkEditGrant);
            this.panel3.Controls.Add(this.ColumnsButton);
            this.panel3.Name = "panel3";
            // 
            // checkEditDeny
            // 
            resources.ApplyResources(this.checkEditDeny, "checkEditDeny");
            this.checkEditDeny.EditValue = null;
            this.checkEditDeny.Name = "checkEditDeny";
            this.checkEditDeny.Properties.AllowGrayed = true;
            this.checkEditDeny.Properties.Caption = resources.GetString("checkEditDeny.Properties.Caption");
            // 
            // labelMultiSelect
            // 
            resources.ApplyResources(this.labelMultiSelect, "labelMultiSelect");
            this.labelMultiSelect.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelMultiSelect.Appearance.BackColor")));
            this.labelMultiSelect.Name = "labelMultiSelect";
            // 
            // checkEditWithGrant
            // 
            resources.ApplyResources(this.checkEditWithGrant, "checkEditWithGrant");
            this.checkEditWithGrant.EditValue = null;
            this.checkEditWithGrant.Name = "checkEditWithGrant";
            this.checkEditWithGrant.Properties.AllowGrayed = true;
            this.checkEditWithGrant.Properties.Caption = resources.GetString("checkEditWithGrant.Properties.Caption");
            // 
            // checkEditGrant
            // 
            resources.ApplyResources(this.checkEditGrant, "checkEditGrant");
            this.checkEditGrant.EditValue = null;
            this.checkEditGrant.Name = "checkEditGrant";
            this.checkEditGrant.Properties.AllowGrayed = true;
            this.checkEditGrant.Properties.Caption = resources.GetString("checkEditGrant.Properties.Caption");
            // 
            // ColumnsButton
            // 
            resources.ApplyResources(this.ColumnsButton, "ColumnsButton");
            this.ColumnsButton.Name = "ColumnsButton";
            this.ColumnsButton.Click += new System.EventHandler(this.ColumnsButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            this.label1.TabStop = true;
            // 
            // PermissionsGrid
            // 
            this.PermissionsGrid.AllowCardView = false;
            this.PermissionsGrid.AllowDeleteRow = false;
            this.PermissionsGrid.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
            this.PermissionsGrid.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.PermissionsGrid.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.PermissionsGrid.AllowInsertRow = false;
            resources.ApplyResources(this.PermissionsGrid, "PermissionsGrid");
            this.PermissionsGrid.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("PermissionsGrid.Appearance.BackColor")));
            this.PermissionsGrid.Appearance.Options.UseBackColor = true;
            this.PermissionsGrid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.PermissionsGrid.ConfirmationRowDeletion = false;
            this.PermissionsGrid.Connection = null;
            this.PermissionsGrid.Editable = false;
            this.PermissionsGrid.Name = "PermissionsGrid";
            this.PermissionsGrid.ShowContextMenu = false;
            this.PermissionsGrid.ShowNavigatorPanelEditButtons = true;
            this.PermissionsGrid.UseEmbeddedNavigator = false;
            // 
            // PermissionsPageControl
            // 
            this.Controls.Add(this.panel);
            this.ImageIndex = 44;
            resources.ApplyResources(this, "$this");
            this.Name = "PermissionsPageControl";
            this.ShowLabel = false;
            this.ShowPage = true;
            this.panel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UsersGrid)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditDeny.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditWithGrant.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGrant.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PermissionsGrid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion 	//InitializeComponent

        #region UI Designer fields
        /// <summary>
        /// UsersGrid lists the principals being edited; PermissionsGrid lists the permissions of
        /// whichever principal is focused in UsersGrid.
        /// </summary>
        private BaseGridControl UsersGrid;
        private BaseGridControl PermissionsGrid;
        private SimpleButton RemoveButton;
        private SimpleButton AddButton;
        private SimpleButton ColumnsButton;
        private LabelControl lblUsersLabel;
        private Panel panel;
        private Panel panel2;
        private Panel panel1;
        private BaseSplitterControl baseSplitterControl1;
        private Label label1;
        private Panel panel3;
        /// <summary>
        /// These three checkboxes act on every row of PermissionsGrid at once; SetMultiChecks sets
        /// them Indeterminate when the rows disagree.
        /// </summary>
        private CheckEdit checkEditDeny;
        private LabelControl labelMultiSelect;
        private CheckEdit checkEditWithGrant;
        private CheckEdit checkEditGrant;
        #endregion UI Designer fields

        #region Fields
        /// <summary>
        /// Field names bound to the three editable check columns of PermissionsGrid; they must
        /// match property names on the permission row objects or the columns stay empty.
        /// </summary>
        private readonly String _grantFieldName = "SubGrant";
        private readonly String _withGrantFieldName = "Sub_With_Grant";
        private readonly String _denyFieldName = "SubDeny";
        /// <summary>
        /// Captures the design-time text of label1 so each principal change can rebuild the label
        /// as pattern plus name instead of appending to the previous name.
        /// </summary>
        private String labelPattern = String.Empty;
        /// <summary>
        /// Shared state for the whole page; IsInitialized, ObjectId and the private accessors all
        /// read through it, so calling them before Initialize dereferences null.
        /// </summary>
        private MainPermissionsProperties _mainPermissionsProperties = null;
        #endregion Fields
        #region Properties

        /// <summary>
        /// Becomes true only after Initialize has created the shared properties; GetScript uses it
        /// to skip scripting on a page that was never set up.
        /// </summary>
        public bool IsInitialized
        {
            get { return _mainPermissionsProperties != null; }
        }

        /// <summary>
        /// Pass-through to the shared object id; when the action is not ALTER, Initialize clears
        /// the object name and callers must assign it here before GetScript.
        /// </summary>
        public DBObjectIDStruct ObjectId
        {
            get { return _mainPermissionsProperties.ObjectId; }
            set { _mainPermissionsProperties.ObjectId = value; }
        }
        #endregion Properties

        #region Event handlers		
        /// <summary>
        /// Stores the label pattern before any principal name is written into label1, then hooks
        /// the header checkboxes; SetMultiChecks later detaches and reattaches these same handlers.
        /// </summary>
        private void InitializeComponentOwn()
        {
            labelPattern = label1.Text;
            checkEditDeny.CheckStateChanged += new EventHandler(CheckEditDeny_CheckedChanged);
            checkEditWithGrant.CheckStateChanged += new EventHandler(CheckEditWithGrant_CheckedChanged);
            checkEditGrant.CheckStateChanged += new EventHandler(CheckEditGrant_CheckedChanged);
        }
        
        /// <summary>
        /// Resolves the object id from the trl, builds the shared properties, then binds both
        /// grids; the properties must exist first because the grid setup reads the principal list
        /// and platform flags from them.
        /// </summary>
        public void Initialize(Quest.Toad.Trl.ITrl trl, EnumActionType actionType)
        {
            DBObjectIDStruct objId = DatabaseObjectsLoader.GetDatabaseObject(trl);
            // For create-style actions the object has no final name yet, so the name is cleared
            // and GetScript will throw until a caller supplies one through ObjectId.
            if(actionType != EnumActionType.ALTER)
            {
                objId.ObjectName = null;
            }
            _mainPermissionsProperties = new MainPermissionsProperties(trl,	objId, actionType);
            // The users grid must be bound before LoadPermissionsGrid, which reads the focused
            // principal row from it.
            SetUpUsersGrid();
            LoadPermissionsGrid();
        }

        /// <summary>
        /// Hooks focus changes of the users grid once the control has a handle, so selecting a
        /// different principal reloads the permission grid.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.UsersGrid.GridView.FocusedRowChanged += new FocusedRowChangedEventHandler(GridView_FocusedRowChanged);
        }

        /// <summary>
        /// Shows the Columns button only for tables and views, and enables it only when the focused
        /// permission's type appears in the column-level permission list for the server version;
        /// for example a stored procedure gives hidden and disabled, while a table whose focused
        /// permission type is in ColumnPermissions gives visible and enabled.
        /// </summary>
        private void CheckColumnsVisibility()
        {
            bool visible = false;
            bool enabled = false;
            if ((this.ObjectId.ObjectType == Quest.Toad.Db.ToadObjectType.Table) ||
                (this.ObjectId.ObjectType == Quest.Toad.Db.ToadObjectType.View))
            {
                visible = true;
                // A focused column is required before reading the row; GetRow can still return
                // null, for example when there is no focused row, which leaves the button
                // disabled.
                if (PermissionsGrid.GridView.FocusedColumn != null)
                {
                    PermissionObjectProperties permission = PermissionsGrid.GridView.GetRow(PermissionsGrid.GridView.FocusedRowHandle) as PermissionObjectProperties;
                    if (permission != null)
                    {
                        // SQL Server 2005 or later and Azure use ColumnPermissions; older servers
                        // use the ColumnPermissions2000 list.
                        if (_mainPermissionsProperties.SSPlatforms.Is2005OrLater || _mainPermissionsProperties.SSPlatforms.IsAzure)
                        {
                            foreach (String permissionName in BultinPermissions.ColumnPermissions)
                            {
                                if (permission.PermissionType == permissionName)
                                {
                                    enabled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (String permissionName in BultinPermissions.ColumnPermissions2000)
                            {
                                if (permission.PermissionType == permissionName)
                                {
                                    enabled = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            ColumnsButton.Visible = visible;
            ColumnsButton.Enabled = enabled;
        }

        /// <summary>
        /// Rebuilds the permission grid for the principal focused in UsersGrid; the Columns button
        /// state is refreshed even if the focused row is not a principal.
        /// </summary>
        private void LoadPermissionsGrid()
        {
            if (UsersGrid.GridView.FocusedColumn != null)
            {
                PrincipalProperties principal = UsersGrid.GridView.GetRow(UsersGrid.GridView.FocusedRowHandle) as PrincipalProperties;
                if (principal != null)
                {
                    SetUpPermissionsGrid(principal.PrincipalName);
                }
                CheckColumnsVisibility();
            }
        }

        /// <summary>
        /// Creates a new five-column view (name and grantor read-only, grant, with-grant and deny
        /// as check editors), copies it into the grid's main view, binds the principal's permission
        /// list and refreshes the header checkboxes.
        /// </summary>
        private void SetUpPermissionsGrid(String principal_name)
        {
            // The designer leaves this grid non-editable, so editing is switched on before the
            // check columns can be used.
            PermissionsGrid.Editable = true;
            GridView gridView = new GridView();
            gridView.Columns.AddRange(new GridColumn[] {
                new GridColumn(),
                new GridColumn(),
                new GridColumn(),
                new GridColumn(),
                new GridColumn()});

            GridColumn gc0 = gridView.Columns[0];
            gc0.FieldName = "PermissionName";
            gc0.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Permission");
            gc0.VisibleIndex = 0;
            // Column options first, then MinWidth: SetColumnOptions sets MinWidth to 80, so the
            // 160 assigned after it is what remains.
            SetColumnOptions(gc0, true);
            gc0.MinWidth = 160;

            GridColumn gc1 = gridView.Columns[1];
            gc1.FieldName = "PermissionGrantor";
            gc1.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Grantor");
            gc1.VisibleIndex = 1;
            SetColumnOptions(gc1, true);

            GridColumn gc2 = gridView.Columns[2];
            gc2.AppearanceHeader.Options.UseTextOptions = true;
            gc2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc2.FieldName = _grantFieldName;
            gc2.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Grant");
            gc2.VisibleIndex = 2;
            // Each check editor maps its three states to EnumCheckEditValue values, and its
            // EditValueChanged handler commits the edit and resynchronizes the header checkboxes.
            RepositoryItemCheckEdit repositoryItemCheckEdit0 = new RepositoryItemCheckEdit();
            repositoryItemCheckEdit0.EditValueChanged += new EventHandler(Editor_EditValueChanged);
            repositoryItemCheckEdit0.ValueGrayed = EnumCheckEditValue.Grayed;
            repositoryItemCheckEdit0.ValueChecked = EnumCheckEditValue.Checked;
            repositoryItemCheckEdit0.ValueUnchecked = EnumCheckEditValue.Unchecked;
            gc2.ColumnEdit = repositoryItemCheckEdit0;
            SetColumnOptions(gc2, false);

            GridColumn gc3 = gridView.Columns[3];
            gc3.AppearanceHeader.Options.UseTextOptions = true;
            gc3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc3.FieldName = _withGrantFieldName;
            gc3.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "With Grant");
            // With Grant is hidden (VisibleIndex -1) only for stored procedures on SQL Server 2000
            // or earlier; a procedure on 2005 or a table on 2000 gets position 3.
            gc3.VisibleIndex = (_mainPermissionsProperties.ObjectId.ObjectType == Quest.Toad.Db.ToadObjectType.StoredProcedure && _mainPermissionsProperties.SSPlatforms.Is2000OrEarlier) ? -1 : 3;
            RepositoryItemCheckEdit repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            repositoryItemCheckEdit1.EditValueChanged += new EventHandler(Editor_EditValueChanged);
            repositoryItemCheckEdit1.ValueGrayed = EnumCheckEditValue.Grayed;
            repositoryItemCheckEdit1.ValueChecked = EnumCheckEditValue.Checked;
            repositoryItemCheckEdit1.ValueUnchecked = EnumCheckEditValue.Unchecked;
            gc3.ColumnEdit = repositoryItemCheckEdit1;
            SetColumnOptions(gc3, false);

            GridColumn gc4 = gridView.Columns[4];
            gc4.AppearanceHeader.Options.UseTextOptions = true;
            gc4.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc4.FieldName = _denyFieldName;
            gc4.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Deny");
            gc4.VisibleIndex = 4;
            RepositoryItemCheckEdit repositoryItemCheckEdit2 = new RepositoryItemCheckEdit();
            repositoryItemCheckEdit2.EditValueChanged += new EventHandler(Editor_EditValueChanged);
            repositoryItemCheckEdit2.ValueGrayed = EnumCheckEditValue.Grayed;
            repositoryItemCheckEdit2.ValueChecked = EnumCheckEditValue.Checked;
            repositoryItemCheckEdit2.ValueUnchecked = EnumCheckEditValue.Unchecked;
            gc4.ColumnEdit = repositoryItemCheckEdit2;
            SetColumnOptions(gc4, false);

            // Built from the saved pattern each time so the label never accumulates earlier
            // principal names.
            label1.Text = labelPattern + " " + principal_name;

            // SetMultiChecks and the header handlers cast DataSource to
            // List<PermissionObjectProperties>; any other type makes them treat the list as empty.
            PermissionsGrid.DataSource = Permissions.GetPermissions(principal_name);
            GridViewPermissionsGrid.SynchronizeData(gridView);
            GridViewPermissionsGrid.VertScrollVisibility = ScrollVisibility.Always;
            GridViewPermissionsGrid.OptionsSelection.MultiSelect = false;
            GridViewPermissionsGrid.OptionsSelection.EnableAppearanceFocusedCell = false;
            GridViewPermissionsGrid.OptionsSelection.EnableAppearanceFocusedRow = true;
            GridViewPermissionsGrid.OptionsBehavior.Editable = true;
            GridViewPermissionsGrid.OptionsView.ColumnAutoWidth = true;
            // Keeps the Columns button in step with the focused permission row.
            this.PermissionsGrid.GridView.FocusedRowChanged += new FocusedRowChangedEventHandler(PermissionGridView_FocusedRowChanged);

            // Brings the header checkboxes in line with the newly bound rows.
            SetMultiChecks();
        }
       
        /// <summary>
        /// Binds the principal list with read-only Name and Type columns and enables row
        /// multi-selection via the indicator, which RemoveButton_Click relies on for bulk removal;
        /// called again after every add or remove to show the changed list.
        /// </summary>
        private void SetUpUsersGrid()
        {
            GridView gridView = new GridView();
            gridView.Columns.AddRange(new GridColumn[] {
                new GridColumn(),
                new GridColumn()});

            GridColumn gc0 = gridView.Columns[0];
            gc0.FieldName = "PrincipalName";
            gc0.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Name");
            gc0.VisibleIndex = 0;
            SetColumnOptions(gc0, true);

            GridColumn gc1 = gridView.Columns[1];
            gc1.FieldName = "PrincipalTypeDesc";
            gc1.Caption = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Type");
            gc1.VisibleIndex = 1;
            SetColumnOptions(gc1, true);

            UsersGrid.DataSource = Permisions_principals;
            GridViewUsersGrid.SynchronizeData(gridView);
            GridViewUsersGrid.VertScrollVisibility = ScrollVisibility.Always;
            GridViewUsersGrid.OptionsSelection.MultiSelect = true;
            GridViewUsersGrid.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            GridViewUsersGrid.OptionsSelection.UseIndicatorForSelection = true;
            GridViewUsersGrid.OptionsSelection.EnableAppearanceFocusedCell = false;
            GridViewUsersGrid.OptionsSelection.EnableAppearanceFocusedRow = true;
            GridViewUsersGrid.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            // The Remove button is enabled only while the principal list has entries.
            CheckRemoveButtonStatus();
        }
        
        /// <summary>
        /// A read-only column gets ReadOnly set and editing disallowed, an editable one the
        /// opposite; every column is resizable and sortable, cannot be grouped, merged or filtered,
        /// and gets a minimum width of 80.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, Boolean readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
            gc.MinWidth = 80;
        }
       
        /// <summary>
        /// CloseEditor pushes the in-cell value to the row object first; without it SetMultiChecks
        /// would read the value from before the click.
        /// </summary>
        private void Editor_EditValueChanged(object sender, EventArgs e)
        {
            this.PermissionsGrid.GridView.CloseEditor();
            SetMultiChecks();
        }

        /// <summary>
        /// Summarizes all permission rows in the header checkboxes: a flag whose value differs from
        /// the first row on any row becomes Indeterminate, otherwise it takes the first row's
        /// value; Grant values true, false, true give Indeterminate, true, true give Checked, and a
        /// null or empty list unchecks all three.
        /// </summary>
        private void SetMultiChecks()
        {
            // Handlers are detached so the states set here do not run the header handlers, which
            // would write those states back into every row.
            this.checkEditDeny.CheckStateChanged -= new EventHandler(CheckEditDeny_CheckedChanged);
            this.checkEditWithGrant.CheckStateChanged -= new EventHandler(CheckEditWithGrant_CheckedChanged);
            this.checkEditGrant.CheckStateChanged -= new EventHandler(CheckEditGrant_CheckedChanged);
            
            List<PermissionObjectProperties> permissions = PermissionsGrid.DataSource as List<PermissionObjectProperties>;
            if (permissions == null || permissions.Count < 1)
            {
                checkEditGrant.CheckState = CheckState.Unchecked;
                checkEditWithGrant.CheckState = CheckState.Unchecked;
                checkEditDeny.CheckState = CheckState.Unchecked;
            }
            else
            {
                bool check_grant = false;
                bool check_with_grant = false;
                bool check_deny = false;
                
                foreach (PermissionObjectProperties po in permissions)
                {
                    // Every row is compared with the first row; the first row compared with itself
                    // never sets a flag.
                    if (po.Grant != permissions[0].Grant)
                    {
                        check_grant = true;
                    }
                    if (po.With_Grant != permissions[0].With_Grant)
                    {
                        check_with_grant = true;
                    }
                    if (po.Deny != permissions[0].Deny)
                    {
                        check_deny = true;
                    }
                }
                if (check_grant)
                {
                    checkEditGrant.CheckState = CheckState.Indeterminate;
                }
                else
                {
                    if (permissions[0].Grant)
                    {
                        checkEditGrant.CheckState = CheckState.Checked;
                    }
                    else
                    {
                        checkEditGrant.CheckState = CheckState.Unchecked;
                    }
                }
                if (check_with_grant)
                {
                    checkEditWithGrant.CheckState = CheckState.Indeterminate;
                }
                else
                {
                    if (permissions[0].With_Grant)
                    {
                        checkEditWithGrant.CheckState = CheckState.Checked;
                    }
                    else
                    {
                        checkEditWithGrant.CheckState = CheckState.Unchecked;
                    }
                }
                if (check_deny)
                {
                    checkEditDeny.CheckState = CheckState.Indeterminate;
                }
                else
                {
                    if (permissions[0].Deny)
                    {
                        checkEditDeny.CheckState = CheckState.Checked;
                    }
                    else
                    {
                        checkEditDeny.CheckState = CheckState.Unchecked;
                    }
                }
            }
            // Reattached only after all three states are set, so a user click afterwards again
            // applies to the rows.
            this.checkEditDeny.CheckStateChanged += new EventHandler(CheckEditDeny_CheckedChanged);
            this.checkEditWithGrant.CheckStateChanged += new EventHandler(CheckEditWithGrant_CheckedChanged);
            this.checkEditGrant.CheckStateChanged += new EventHandler(CheckEditGrant_CheckedChanged);
        }
        
        /// <summary>
        /// The user cannot apply a mixed state, so a click that lands on Indeterminate is turned
        /// into Unchecked with the handler detached to avoid re-entry; checking Deny then unchecks
        /// Grant and With Grant, whose handlers run on the change and clear those flags on every
        /// row, before Deny is written to all rows.
        /// </summary>
        private void CheckEditDeny_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEditDeny.CheckState == CheckState.Indeterminate)
            {
                checkEditDeny.CheckStateChanged -= new EventHandler(CheckEditDeny_CheckedChanged);
                checkEditDeny.CheckState = CheckState.Unchecked;
                checkEditDeny.CheckStateChanged += new EventHandler(CheckEditDeny_CheckedChanged);
            }
            List<PermissionObjectProperties> permissions = PermissionsGrid.DataSource as List<PermissionObjectProperties>;
            Boolean check_deny = (checkEditDeny.CheckState == CheckState.Checked);
            if(check_deny)
            {
                checkEditGrant.CheckState = CheckState.Unchecked;
                checkEditWithGrant.CheckState = CheckState.Unchecked;
            }
            // With the mixed state already replaced, this writes the same Deny value to every row
            // of the bound list.
            if (permissions != null && permissions.Count > 0 && checkEditDeny.CheckState != CheckState.Indeterminate)
            {
                foreach (PermissionObjectProperties po in permissions)
                {
                    po.Deny = check_deny;
                }
            }
            // The row objects were changed directly, so the grid must be refreshed to show the new
            // values.
            PermissionsGrid.RefreshDataSource();
        }

        /// <summary>
        /// Checking With Grant also checks Grant and unchecks Deny, whose handlers update those
        /// flags on every row; unchecking it clears only With_Grant on all rows, leaving Grant as
        /// it is.
        /// </summary>
        private void CheckEditWithGrant_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEditWithGrant.CheckState == CheckState.Indeterminate)
            {
                checkEditWithGrant.CheckStateChanged -= new EventHandler(CheckEditWithGrant_CheckedChanged);
                checkEditWithGrant.CheckState = CheckState.Unchecked;
                checkEditWithGrant.CheckStateChanged += new EventHandler(CheckEditWithGrant_CheckedChanged);
            }
            List<PermissionObjectProperties> permissions = PermissionsGrid.DataSource as List<PermissionObjectProperties>;
            Boolean check_with_grant = (checkEditWithGrant.CheckState == CheckState.Checked);
            if (check_with_grant)
            {
                checkEditGrant.CheckState = CheckState.Checked;
                checkEditDeny.CheckState = CheckState.Unchecked;
            }
            if (permissions != null && permissions.Count > 0 && checkEditWithGrant.CheckState != CheckState.Indeterminate)
            {
                foreach (PermissionObjectProperties po in permissions)
                {
                    po.With_Grant = check_with_grant;
                }
            }
            PermissionsGrid.RefreshDataSource();
        }

        /// <summary>
        /// Unchecking Grant also unchecks With Grant and clears With_Grant on each row, since a
        /// with-grant without a grant is not kept; checking Grant unchecks Deny, whose handler
        /// clears Deny on all rows.
        /// </summary>
        private void CheckEditGrant_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEditGrant.CheckState == CheckState.Indeterminate)
            {
                checkEditGrant.CheckStateChanged -= new EventHandler(CheckEditGrant_CheckedChanged);
                checkEditGrant.CheckState = CheckState.Unchecked;
                checkEditGrant.CheckStateChanged += new EventHandler(CheckEditGrant_CheckedChanged);
            }
            List<PermissionObjectProperties> permissions = PermissionsGrid.DataSource as List<PermissionObjectProperties>;
            Boolean check_grant = (checkEditGrant.CheckState == CheckState.Checked);
            if (!check_grant)
            {
                checkEditWithGrant.CheckState = CheckState.Unchecked;
            }
            if (check_grant)
            {
                checkEditDeny.CheckState = CheckState.Unchecked;
            }
            if (permissions != null && permissions.Count > 0 && checkEditGrant.CheckState != CheckState.Indeterminate)
            {
                foreach (PermissionObjectProperties po in permissions)
                {
                    if(!check_grant)
                    {
                        po.With_Grant = check_grant;
                    }
                    po.Grant = check_grant;
                }
            }
            PermissionsGrid.RefreshDataSource();
        }

        /// <summary>
        /// Re-evaluates whether column-level permissions apply to the newly focused permission.
        /// </summary>
        private void PermissionGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            CheckColumnsVisibility();
        }
        #endregion Event handlers

        #region Private methods
        /// <summary>
        /// Returns null when the grid's main view is not a GridView.
        /// </summary>
        private GridView GridViewPermissionsGrid
        {
            get
            {
                return this.PermissionsGrid.GridControl.MainView as GridView;
            }
        }

        private GridView GridViewUsersGrid
        {
            get
            {
                return this.UsersGrid.GridControl.MainView as GridView;
            }
        }

        /// <summary>
        /// Mirrors the principal count: zero entries disable Remove, one or more enable it.
        /// </summary>
        private void CheckRemoveButtonStatus()
        {
            if (Permisions_principals.Count == 0)
            {
                RemoveButton.Enabled =  false;
            }
            else
            {
                RemoveButton.Enabled = true;
            }
        }

        /// <summary>
        /// Focusing another principal rebuilds the permission grid for that principal.
        /// </summary>
        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            LoadPermissionsGrid();
        }

        /// <summary>
        /// Offers server principals for objects outside a schema (logins, plus public and
        /// user-defined server roles on 2005 or later except Azure) and database users or roles of
        /// the object's database otherwise; principals marked selected in the dialog and not yet
        /// listed by name are appended with a fresh permission set, then both grids are rebound and
        /// focus moves to the added ones.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            using (SelectPrincipalDialog dlg = new SelectPrincipalDialog())
            {
                PrincipalProperties focusedprincipal = null;
                if(UsersGrid.GridView.FocusedRowHandle >= 0)
                {
                        focusedprincipal = UsersGrid.GridView.GetRow(UsersGrid.GridView.FocusedRowHandle) as PrincipalProperties;
                }
                List<PrincipalProperties> new_prinsipals = new List<PrincipalProperties>();
                List<PrincipalProperties> selected_prinsipals = new List<PrincipalProperties>();

                List<PrincipalProperties> all_principals = new List<PrincipalProperties>();
                if (_mainPermissionsProperties.Trl is Quest.Toad.Trl.ITrlType && !((Quest.Toad.Trl.ITrlType)_mainPermissionsProperties.Trl).InSchema)
                {
                    dlg.Text = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Select Server Principals");
                    Quest.Toad.SqlServer.Trl.Logins.LoginListTrl trl1 = Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.GetLoginListTrl(_mainPermissionsProperties.Trl.Connection);
                    foreach (Quest.Toad.SqlServer.Trl.Logins.LoginTrl lt in trl1.GetTrls())
                    {
                        // Logins flagged IsSA are excluded from the choices.
                        if (!lt.IsSA)
                        {
                            all_principals.Add(new PrincipalProperties(lt.Name, lt.LoginType, true, lt));
                        }
                    }
                    if (_mainPermissionsProperties.SSPlatforms.Is2005OrLater && !_mainPermissionsProperties.SSPlatforms.IsAzure)
                    {
                        Quest.Toad.SqlServer.Trl.Roles.ServerRoleListTrl trl = Quest.Toad.SqlServer.Trl.Roles.ServerRoleListTrl.GetTrl(_mainPermissionsProperties.Trl.Connection);
                        foreach (Quest.Toad.SqlServer.Trl.Roles.ServerRoleTrl st in trl.GetTrls())
                        {
                            // The case-insensitive check keeps public even though it would
                            // otherwise be filtered as a fixed role; all other fixed server roles
                            // are left out.
                            if (String.Compare(st.Name, "public", true) == 0 || !st.IsFixedRole)
                            {
                                all_principals.Add(new PrincipalProperties(st.Name, "R", true, st));
                            }
                        }
                    }
                }
                else
                {
                    dlg.Text = Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Select Users or Roles");
                    all_principals = PermissionsProperties.GetDatabasePrincipals(_mainPermissionsProperties.Trl.Connection, _mainPermissionsProperties.ObjectId.DatabaseName);
                }

                dlg.LoadPrincipals(all_principals);
                dlg.MainForm = this;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    foreach (PrincipalProperties principal in all_principals)
                    {
                        if (principal.IsSelected)
                        {
                            Boolean new_one = true;
                            selected_prinsipals.Add(principal);
                            // Matching is by PrincipalName, so re-selecting an existing principal
                            // keeps its current permissions instead of creating new ones.
                            foreach (PrincipalProperties p in Permisions_principals)
                            {
                                if (p.PrincipalName == principal.PrincipalName)
                                {
                                    new_one = false;
                                }
                            }
                            if (new_one)
                            {
                                Permisions_principals.Add(principal);
                                Permissions.CreatePermissions(principal);
                                new_prinsipals.Add(principal);
                            }
                        }
                    }
                    // Both grids are rebound because the principal list changed in place.
                    this.SetUpUsersGrid();
                    this.LoadPermissionsGrid();
                    // Focus preference is the new principals, then the selected existing ones,
                    // then the previously focused row; the last of the range is focused before the
                    // first so the range is scrolled toward and focus ends on its first entry.
                    if (new_prinsipals.Count > 0)
                    {
                        this.ScrollTo(new_prinsipals[new_prinsipals.Count - 1]);
                        this.ScrollTo(new_prinsipals[0]);
                    }
                    else if (selected_prinsipals.Count > 0)
                    {
                        this.ScrollTo(selected_prinsipals[selected_prinsipals.Count - 1]);
                        this.ScrollTo(selected_prinsipals[0]);
                    }
                    else if (focusedprincipal != null)
                    {
                        this.ScrollTo(focusedprincipal);
                    }
                }
            }
        }

        /// <summary>
        /// More than one selected row asks for confirmation showing the count and removes all
        /// selected principals; otherwise the focused principal is removed without asking;
        /// afterwards the users grid is rebound and the permission grid is reloaded, or cleared
        /// with its label when no principals remain.
        /// </summary>
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            Int32 count_removed = 0;
            DialogResult res = DialogResult.No;
            if (UsersGrid.GridView.SelectedRowsCount > 1)
            {
                res = Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(Quest.Toad.Gui.Confirmations.ConfirmationButtons.YesNo, Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Confirm"), Quest.Toad.Util.Global.GetString(typeof(PermissionsPageControl), "Do you want to remove {0} rows?", UsersGrid.GridView.SelectedRowsCount));
                if (res == DialogResult.OK || res == DialogResult.Yes)
                {
                    // Rows are collected before any removal because removing from the bound list
                    // would change which row each handle refers to.
                    List<PrincipalProperties> props = new List<PrincipalProperties>();
                    int[] selectedRows = UsersGrid.GridView.GetSelectedRows();
                    foreach (int selectedRow in selectedRows)
                    {
                        PrincipalProperties property = UsersGrid.GridView.GetRow(selectedRow) as PrincipalProperties;
                        if (property != null)
                        {
                            props.Add(property);
                        }
                    }
                    foreach (PrincipalProperties element in props)
                    {
                        Permisions_principals.Remove(element);
                        count_removed++;
                    }
                }
            }
            else
            {
                PrincipalProperties principal = UsersGrid.GridView.GetRow(UsersGrid.GridView.FocusedRowHandle) as PrincipalProperties;
                if (principal != null)
                {
                    Permisions_principals.Remove(principal);
                    count_removed++;
                    // Moves focus to the previous row so a neighbouring principal is focused once
                    // the grid is rebound.
                    UsersGrid.GridView.MovePrev();
                }
            }
            if (count_removed > 0)
            {
                SetUpUsersGrid();
                if (UsersGrid.GridView.RowCount != 0)
                {
                    LoadPermissionsGrid();
                }
                else
                {
                    PermissionsGrid.DataSource = null;
                    label1.Text = String.Empty;
                }
            }
        }

        /// <summary>
        /// Builds one entry per column of the object, prefilled from the focused permission's
        /// column settings by matching name, and shows the column dialog; only OK replaces the
        /// permission's Columns, and the focus of both grids is restored afterwards.
        /// </summary>
        private void ColumnsButton_Click(object sender, EventArgs e)
        {
            using (ColumnPermissions cp = new ColumnPermissions())
            {
                Int32 up_handle = UsersGrid.GridView.FocusedRowHandle;
                Int32 left_handle = PermissionsGrid.GridView.FocusedRowHandle;
                PrincipalProperties principal = UsersGrid.GridView.GetRow(UsersGrid.GridView.FocusedRowHandle) as PrincipalProperties;
                PermissionObjectProperties permission = PermissionsGrid.GridView.GetRow(PermissionsGrid.GridView.FocusedRowHandle) as PermissionObjectProperties;

                List<ColumnProperties> columns_prop = new List<ColumnProperties>();
                foreach (String columnName in Permissions_columns)
                {
                    ColumnProperties column = new ColumnProperties();
                    column.ColumnName = columnName;

                    // The permission is dereferenced without a null check; the button is enabled
                    // only by CheckColumnsVisibility when a permission row is focused.
                    if (permission.Columns != null)
                    {
                        foreach (ColumnProperties cp1 in permission.Columns)
                        {
                            if (cp1.ColumnName == columnName)
                            {
                                // If Columns holds the same name twice, the later entry's values
                                // are the ones kept.
                                column.SetValue(cp1.Grant, cp1.With_Grant, cp1.Deny);
                                column.Grantor = cp1.Grantor;
                            }
                        }
                    }
                    columns_prop.Add(column);
                }
                cp.LoadColumns(columns_prop);
                cp.PermissionName = permission.PermissionName;

                if (cp.ShowDialog() == DialogResult.OK)
                {
                    permission.Columns = columns_prop;
                }

                // LoadPermissionsGrid rebuilds the permission view, so the focused handles saved
                // before the dialog are put back after it.
                LoadPermissionsGrid();
                if (up_handle >= 0)
                {
                    UsersGrid.GridView.FocusedRowHandle = up_handle;
                }
                if (left_handle >= 0)
                {
                    PermissionsGrid.GridView.FocusedRowHandle = left_handle;
                }
            }
        }

        /// <summary>
        /// These accessors read from the shared properties and throw a NullReferenceException if
        /// used before Initialize.
        /// </summary>
        private List<PrincipalProperties> Permisions_principals
        {
            get
            {
                return _mainPermissionsProperties.Permisions_principals;
            }
        }

        private PermissionsProperties Permissions
        {
            get
            {
                return _mainPermissionsProperties.Permissions;
            }
        }

        private List<String> Permissions_columns
        {
            get
            {
                return _mainPermissionsProperties.Permissions_columns;
            }
        }

        /// <summary>
        /// Searches rows from the last to the first and focuses the first match by PrincipalName
        /// found from the bottom; with no match the focus stays where it was.
        /// </summary>
        private void ScrollTo(PrincipalProperties element)
        {
            for (Int32 i = UsersGrid.GridView.RowCount - 1; i >= 0; i--)
            {
                PrincipalProperties property = UsersGrid.GridView.GetRow(i) as PrincipalProperties;
                if (property != null)
                {
                    if (property.PrincipalName == element.PrincipalName)
                    {
                        UsersGrid.GridView.FocusedRowHandle = i;
                        return;
                    }
                }
            }
        }
        #endregion Private methods

        #region Public methods
        /// <summary>
        /// Returns the builder unchanged when the page was never initialized, throws if the object
        /// name is still null (a non-ALTER action without an assigned ObjectId), and otherwise
        /// appends the permissions script and returns the same builder for chaining.
        /// </summary>
        public System.Text.StringBuilder GetScript(System.Text.StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            if (IsInitialized)
            {
                if (_mainPermissionsProperties.ObjectId.ObjectName == null)
                {
                    throw new InvalidOperationException("Property ObjectId.ObjectName must be assigned directly if action type is not \'Alter\'");
                }
                sbScript.Append(_mainPermissionsProperties.GetPermissionsScript());
            }
            return sbScript;
        }
        #endregion Public methods

    } 
    #endregion PermissionsPageControl
}
#endregion Namespace
