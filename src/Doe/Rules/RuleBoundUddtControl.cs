/*
 * Shows the user-defined data types bound to a rule in a four-column grid: name, data type, and
 * two editable checkboxes, Bind and Future Only. ActivateControl must be called before the grid is
 * used. It stores the RuleProperties, defines the columns on a template view and binds BoundUddts
 * as the data source. It then customizes the Toad grid through initGridView and copies the
 * template's columns into the main view. setColumnOptions makes every column read-only by default,
 * so the two checkbox columns turn editing back on afterwards.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Controls;
using Quest.Toad.Util;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.Rules
{
    /// <summary>
    /// Lists the user-defined data types bound to a rule.
    /// </summary>
    public partial class RuleBoundUddtControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        /// <summary>
        /// Set in ActivateControl. Its BoundUddts collection is the grid's data source.
        /// </summary>
        private RuleProperties _ruleProperties;
        /// <summary>
        /// Template view holding the four column definitions. The main view receives them through
        /// SynchronizeData, and Dispose releases the template.
        /// </summary>
        private GridView _gridViewTemplate;
        /// <summary>
        /// Both editors are created in the constructor, so they exist before ActivateControl.
        /// _checkEditor1 edits Bind and _checkEditor2 edits Future Only.
        /// </summary>
        private RepositoryItemCheckEdit _checkEditor1;
        private RepositoryItemCheckEdit _checkEditor2;
        private GridColumn _gcName;
        private GridColumn _gcDataType;
        private GridColumn _gcBind;
        private GridColumn _gcFutureOnly;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RuleBoundUddtControl()
        {
            InitializeComponent();

            //Repository item (checkbox)
            this._checkEditor1 = new RepositoryItemCheckEdit();
            this._checkEditor1.Name = "_checkEditor1";

            //Repository item (checkbox)
            this._checkEditor2 = new RepositoryItemCheckEdit();
            this._checkEditor2.Name = "_checkEditor2";
        }

        /// <summary>
        /// Controls activation. Required to fill in.
        /// </summary>
        /// <param name="ruleProperties"></param>
        public void ActivateControl(RuleProperties ruleProperties)
        {
            // Each call replaces the template and its columns with new ones.
            _ruleProperties = ruleProperties;

            //Create the grid columns
            this._gridViewTemplate = new GridView();
            this._gcName = new GridColumn();
            this._gcDataType = new GridColumn();
            this._gcBind = new GridColumn();
            this._gcFutureOnly = new GridColumn();
            //Add the created columns to the grid 
            this._gridViewTemplate.Columns.Add(this._gcName);
            this._gridViewTemplate.Columns.Add(this._gcDataType);
            this._gridViewTemplate.Columns.Add(this._gcBind);
            this._gridViewTemplate.Columns.Add(this._gcFutureOnly);

            // Field names must match members of the BoundUddts items. Note that the Data Type
            // column reads the field "ColumnName".
            this._gcName.FieldName = "FullName";
            this._gcName.Caption = Global.GetString(typeof(RuleBoundUddtControl), "Name");
            setColumnOptions(_gcName);
            this._gcName.VisibleIndex = 0;

            this._gcDataType.FieldName = "ColumnName";
            this._gcDataType.Caption = Global.GetString(typeof(RuleBoundUddtControl), "Data Type");
            setColumnOptions(_gcDataType);
            this._gcDataType.VisibleIndex = 1;

            this._gcBind.FieldName = "Checked";
            this._gcBind.Caption = Global.GetString(typeof(RuleBoundUddtControl), "Bind");
            // setColumnOptions runs before the lines below because it sets ReadOnly true and
            // AllowSize true. The later assignments override those values to make Bind editable,
            // fixed at 60 wide and not resizable. Moving the call after them would make the column
            // read-only again.
            setColumnOptions(_gcBind);
            this._gcBind.ColumnEdit = this._checkEditor1;
            this._gcBind.OptionsColumn.FixedWidth = true;
            this._gcBind.OptionsColumn.AllowSize = false;
            this._gcBind.Width = 60;
            this._gcBind.OptionsColumn.ReadOnly = false;
            this._gcBind.OptionsColumn.AllowEdit = true;
            this._gcBind.VisibleIndex = 2;

            this._gcFutureOnly.FieldName = "FutureOnly";
            this._gcFutureOnly.Caption = Global.GetString(typeof(RuleBoundUddtControl), "Future Only");
            // Same pattern as Bind: baseline options first, then editable, fixed at 80 wide and
            // not resizable.
            setColumnOptions(_gcFutureOnly);
            this._gcFutureOnly.ColumnEdit = this._checkEditor2;
            this._gcFutureOnly.OptionsColumn.FixedWidth = true;
            this._gcFutureOnly.OptionsColumn.AllowSize = false;
            this._gcFutureOnly.Width = 80;
            this._gcFutureOnly.OptionsColumn.ReadOnly = false;
            this._gcFutureOnly.OptionsColumn.AllowEdit = true;
            this._gcFutureOnly.VisibleIndex = 3;

            // The data is bound before the grid is customized and before the template's columns
            // are copied into the main view.
            this.grid.DataSource = _ruleProperties.BoundUddts;
            this.initGridView(this.grid);

            // Copy the entire view appearence and formatting from the control's view to others
            this.currentView.SynchronizeData(_gridViewTemplate);
        }

        /// <summary>
        /// Returns the current view
        /// </summary>
        private GridView currentView
        {
            get
            {
                // This is an explicit cast, so it throws if the main view is not a GridView,
                // unlike the `as` check in initGridView.
                return (GridView)(this.grid.GridControl.MainView);
            }
        }

        /// <summary>
        /// Baseline for every column: resizable and read-only, with grouping, merging, filtering
        /// and sorting off. Callers override single settings after calling this.
        /// </summary>
        private static void setColumnOptions(GridColumn gc)
        {
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.ReadOnly = true;
            gc.OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// To customize the toad's grid
        /// </summary>
        private void initGridView(object toadGridControl)
        {
            // The parameter is typed as object, so nothing is changed when it is not a
            // ToadGridControl. The view settings further down are applied only when the main view
            // is a GridView.
            Quest.Toad.Grid.ToadGridControl grid = toadGridControl as Quest.Toad.Grid.ToadGridControl;
            if (grid != null)
            {
                // These override the designer values: AllowGroup goes from Disable to Enable,
                // AllowCardView from true to false, and Editable from false to true. Editable must
                // be true for the Bind and Future Only checkboxes to accept input.
                grid.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
                grid.AllowCardView = false;
                grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Enable;
                grid.Editable = true;

                GridView view = grid.GridControl.MainView as GridView;
                if (view != null)
                {
                    view.OptionsMenu.EnableColumnMenu = false;
                    view.OptionsMenu.EnableFooterMenu = false;
                    view.OptionsMenu.EnableGroupPanelMenu = false;
                    view.OptionsBehavior.AutoSelectAllInEditor = true;
                    view.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
                    view.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
                    view.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
                    view.OptionsView.ShowFooter = false;
                    view.OptionsCustomization.AllowFilter = false;
                    view.OptionsSelection.EnableAppearanceFocusedCell = false;
                    view.OptionsSelection.MultiSelect = false;
                    // Tab moves between cells. Columns can be resized but not reordered, and the
                    // column, footer and group-panel menus are switched off.
                    view.OptionsNavigation.UseTabKey = true;
                    view.OptionsCustomization.AllowColumnMoving = false;
                    view.OptionsCustomization.AllowColumnResizing = true;
                }
            }
        }
    }
}
