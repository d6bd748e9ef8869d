using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Controls;
using Quest.Toad.Filter;
using Quest.Toad.Grid;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
  public partial class ServerRoleMembersControl : BaseContainerControl
  {
    /// <summary>
    /// The column object for the Check Box column in the Members or Memberships data grid
    /// </summary>
    private GridColumn _gcLabel;

    /// <summary>
    /// The column object for the Type Icon column in the Members or Memberships data grid
    /// </summary>
    private GridColumn _gcMemberIcon;

    /// <summary>
    /// The column object for the Name column in the Members or Memberships data grid
    /// </summary>
    private GridColumn _gcMemberName;

    /// <summary>
    /// The instance object for the GridView definition for the Members or Memberships data grid
    /// </summary>
    private GridView _baseView;
    /// <summary>
    /// The current active GridView instance on the control
    /// </summary>
    private GridView _currentView;
    /// <summary>
    /// Set by ActivateControl; handlers and RefreshData dereference it, so ActivateControl must run
    /// before any button click or refresh.
    /// </summary>
    private ServerRoleProperties _serverRoleProperties;

    private System.Windows.Forms.Control _errorControlName;
    private System.Windows.Forms.Control _errorControlOwner;

    private bool _isMembers;

    public ServerRoleMembersControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// This method initializes the control with information from the ServerRole TRL and properties.
    /// </summary>
    /// <param name="serverRoleProperties">The ServerRoleProperties of the server role being edited or the server role being created</param>
    /// <param name="mainPage">Indicates whether this control is running as the Members tab (true) or as the Memberships tab (false)</param>
    public void ActivateControl(ServerRoleProperties serverRoleProperties, bool mainPage)
    {
      _serverRoleProperties = serverRoleProperties;

      if (mainPage == true)
      {
        // We are the Members tab
        _isMembers = true;
        headerControl.Add(Util.Global.GetString(typeof(ServerRoleMembersControl), "Name:"), comboBoxRoleName, out _errorControlName);
        // Defaults the owner error target to the name header, so ErrorControlOwner is never null
        // on the Members tab even when no owner row is added (major version below 11).
        _errorControlOwner = _errorControlName;
        if (_serverRoleProperties.Trl.Connection.Version.Major >= 11)
        {
          headerControl.Add(Util.Global.GetString(typeof(ServerRoleMembersControl), "Owner:"), comboBoxOwner, out _errorControlOwner);
          // Role owner editing is only offered when the server's major version is 11 or higher;
          // fixed roles keep their owner read-only when being recreated.
          if (_serverRoleProperties.ActionType == EnumActionType.DropCreate && ((ServerRoleTrl)_serverRoleProperties.Trl).IsFixedRole)
          {
            comboBoxOwner.Properties.ReadOnly = true;
          }
        }
        else
          comboBoxOwner.Visible = false;

        comboBoxRoleName.Text = _serverRoleProperties.RoleName;
        // The name can only be typed for a new role; altering an existing role keeps its name
        // fixed.
        comboBoxRoleName.Properties.ReadOnly = (_serverRoleProperties.ActionType == EnumActionType.Alter);

        // Hooked after the initial Text assignment so loading the existing name does not write
        // back into the properties.
        comboBoxRoleName.TextChanged += new EventHandler(comboBoxRoleName_TextChanged);

        if (_serverRoleProperties.Trl.Connection.Version.Major >= 11)
        {
          ServerRoleListTrl roleTrlList = ServerRoleListTrl.GetTrl(_serverRoleProperties.Trl.Connection);
          LoginListTrl loginTrlList = LoginListTrl.GetLoginListTrl(_serverRoleProperties.Trl.Connection);
          TrlCollection trlCollection;
          // When creating, the owner list holds only server roles and logins; for alter an extra
          // virtual list is placed first.
          if (_serverRoleProperties.ActionType == EnumActionType.DropCreate)
            trlCollection = new TrlCollection(new ITrl[] { roleTrlList, loginTrlList });
          else
            trlCollection = new TrlCollection(new ITrl[] { new VirtualListTrl(_serverRoleProperties.Trl.Connection), roleTrlList, loginTrlList });
          comboBoxOwner.Trls = trlCollection;
          comboBoxOwner.SelectedTrl = _serverRoleProperties.RoleOwnerTrl;
          // Subscribed after SelectedTrl is set so the initial selection does not overwrite
          // RoleOwnerTrl.
          comboBoxOwner.EditValueChanged += new EventHandler(comboBoxOwner_EditValueChanged);
          comboBoxOwner.Properties.DropDownRows = 20;
        }
      }
      else
      {
        // We are the Memberships tab
        _isMembers = false;
        headerControl.Visible = false;
        comboBoxRoleName.Visible = false;
        comboBoxOwner.Visible = false;
      }

      // Disposed in Dispose; the grid copies its column layout through SynchronizeData, so column
      // settings must be made before that call.
      _baseView = new GridView();
      _baseView.Columns.AddRange(new GridColumn[] {
                                                    new GridColumn(),
                                                    new GridColumn(),
                                                    new GridColumn()
                                                  });

      _gcLabel = _baseView.Columns[0];
      initGridColumn(_gcLabel);
      _gcLabel.OptionsColumn.FixedWidth = true;
      // Fixed 25-pixel width fits the checkbox; the icon column uses the same width for a 16x16
      // image.
      _gcLabel.Width = 25;
      _gcLabel.VisibleIndex = 0;
      _gcLabel.OptionsColumn.AllowEdit = true;
      _gcLabel.OptionsColumn.ReadOnly = false;
      // Field names must match the properties of the bound MembersList or MembershipsList items.
      _gcLabel.FieldName = "CheckBox";
      _gcLabel.Caption = " ";

      _gcMemberIcon = _baseView.Columns[1];
      initGridColumn(_gcMemberIcon);
      _gcMemberIcon.OptionsColumn.FixedWidth = true;
      _gcMemberIcon.Width = 25;
      _gcMemberIcon.VisibleIndex = 1;
      _gcMemberIcon.FieldName = "ImageIndex";
      _gcMemberIcon.Caption = " ";

      _gcMemberName = _baseView.Columns[2];
      initGridColumn(_gcMemberName);
      _gcMemberName.VisibleIndex = 2;
      _gcMemberName.FieldName = "MemberName";
      if (_isMembers == true)
        _gcMemberName.Caption = Util.Global.GetString(typeof(ServerRoleMembersControl), "Role Members");
      else
        _gcMemberName.Caption = Util.Global.GetString(typeof(ServerRoleMembersControl), "Member Of");

      grid.DataSource = DataSource;
      grid.GridView.SynchronizeData(_baseView);

      // Runs after SynchronizeData so these view options are not replaced by the copied layout.
      initGridView(grid);
      _currentView = (GridView)grid.GridControl.MainView;
      _currentView.CustomDrawCell += new RowCellCustomDrawEventHandler(_currentView_CustomDrawCell);
    }

    /// <summary>
    /// Members tab binds MembersList, Memberships tab binds MembershipsList; null before
    /// ActivateControl.
    /// </summary>
    private object DataSource
    {
      get
      {
        if (_serverRoleProperties == null)
          return null;
        if (_isMembers)
          return _serverRoleProperties.MembersList;
        else
          return _serverRoleProperties.MembershipsList;
      }
    }

    private void comboBoxRoleName_TextChanged(object sender, EventArgs e) {
      if (_serverRoleProperties != null)
        _serverRoleProperties.RoleName = comboBoxRoleName.Text;
    }

    private void _currentView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e) {
      if (e.Column.FieldName == _gcMemberIcon.FieldName) {
        // The cell value is cast to int, so every row's ImageIndex must be an int; indexes
        // outside the global image list draw no icon.
        int imageIndex = (int)e.CellValue;
        Rectangle ir, r = e.Bounds;
        // Draws at the cell's top-left at fixed 16x16, then blanks the text so the number is not
        // shown beside the icon.
        ir = new Rectangle(r.X, (e.Bounds.Y), 16, 16);
        if (imageIndex >= 0 && imageIndex < GlobalImageListManager.ImageList.Images.Count)
          e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[imageIndex], ir);
        e.DisplayText = "";
      }
    }

    private void comboBoxOwner_EditValueChanged(object sender, EventArgs e)
    {
      if (_serverRoleProperties != null)
        _serverRoleProperties.RoleOwnerTrl = comboBoxOwner.SelectedTrl;
    }

    /// <summary>
    /// Returns the control used to report errors on the role name.
    /// </summary>
    public System.Windows.Forms.Control ErrorControlName
    {
      get { return _errorControlName; }
    }

    /// <summary>
    /// Returns the control used to report errors on the role owner.
    /// </summary>
    public System.Windows.Forms.Control ErrorControlOwner
    {
      get { return _errorControlOwner; }
    }


    public void RefreshData()
    {
      // Closes any open cell editor first so a pending checkbox edit is committed before the data
      // is reloaded.
      _currentView.CloseEditor();
      _serverRoleProperties.RefreshData();

      // Rebinds because RefreshData may replace the lists; the layout is re-synchronized since
      // rebinding can reset columns.
      grid.DataSource = DataSource;
      grid.GridView.SynchronizeData(_baseView);

      grid.RefreshDataSource();
    }

    private static void initGridColumn(GridColumn gc)
    {
      gc.OptionsColumn.AllowSize = true;
      gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
      gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
      gc.OptionsFilter.AllowAutoFilter = false;
      gc.OptionsFilter.AllowFilter = false;
      gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
      gc.OptionsColumn.AllowEdit = false;
      gc.OptionsColumn.ReadOnly = true;
    }

    /// <summary>
    /// Takes object and casts to ToadGridControl; passing any other type throws
    /// InvalidCastException.
    /// </summary>
    private static void initGridView(object toadGridControl)
    {
      ToadGridControl grid = (ToadGridControl)toadGridControl;
      GridView view = (GridView)grid.GridControl.MainView;
      grid.AllowGroup = SettingOverride.False;
      grid.AllowFooter = SettingOverride.False;
      grid.AllowCardView = false;
      grid.ShowNavigatorPanel = SettingOverride.False;

      // Made editable so the checkbox column accepts clicks; other columns stay read-only through
      // initGridColumn.
      grid.Editable = true;

      view.FocusRectStyle = DrawFocusRectStyle.RowFocus;
      view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleIfExpanded;
      view.OptionsBehavior.AutoSelectAllInEditor = true;

      view.OptionsBehavior.ReadOnly = false;
      view.OptionsBehavior.Editable = true;



      // allow only column resizing among the column customizing operations
      view.OptionsCustomization.AllowColumnMoving = false;
      view.OptionsCustomization.AllowColumnResizing = true;
      view.OptionsCustomization.AllowFilter = false;
      view.OptionsCustomization.AllowGroup = false;

      // disable detail tooltip at master view (hint for this detail)
      view.OptionsDetail.EnableDetailToolTip = false;
      // disable master view mode for detail grid within card view mode
      view.OptionsDetail.EnableMasterViewMode = false;
      view.OptionsDetail.SmartDetailExpand = false;

      view.OptionsMenu.EnableColumnMenu = false;
      view.OptionsMenu.EnableFooterMenu = false;
      view.OptionsMenu.EnableGroupPanelMenu = false;

      view.OptionsNavigation.UseTabKey = true;
      view.OptionsSelection.EnableAppearanceFocusedCell = false;
      view.OptionsSelection.MultiSelect = false;

      view.OptionsView.ColumnAutoWidth = true;
      view.OptionsView.ShowFooter = false;
      view.OptionsView.ShowGroupPanel = false;
      view.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
      view.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;

    }

    private void buttonSetAll_Click(object sender, EventArgs e)
    {
      // Acts on the list of the current tab; RefreshDataSource repaints the grid since items
      // change in place.
      _serverRoleProperties.MembersSetAll(true, _isMembers);
      grid.RefreshDataSource();
    }

    private void buttonDropAll_Click(object sender, EventArgs e)
    {
      _serverRoleProperties.MembersSetAll(false, _isMembers);
      grid.RefreshDataSource();
    }

    private void buttonRestoreOriginal_Click(object sender, EventArgs e)
    {
      if (_isMembers)
        _serverRoleProperties.MembersRestoreOriginal();
      else
        _serverRoleProperties.MembershipsRestoreOriginal();
      grid.RefreshDataSource();
    }
  }
}
