/*
 * Shows the columns of a view next to their aliases in one editable grid. LoadAlias binds the
 * given list of ViewColumnProperties to the grid, or clears the grid when the list is empty. It
 * then calls ActivationAliasGrid, which builds a fresh two-column template GridView and copies its
 * layout onto the grid's main view. The read-only "ColumnName" column and the editable "AliasName"
 * column get their options from SetColumnOptions. The current template is kept in a field between
 * loads and is disposed with the control.
 */
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.Util;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.Views
{
    public partial class ViewAliasEditControl : BaseControl
    {
        #region Fields

        /// <summary>
        /// Main view of gridAlias, fetched again on each ActivationAliasGrid call.
        /// </summary>
        private GridView _gridAiles;
        /// <summary>
        /// Template view whose columns are copied onto the main view; it stays null until the first
        /// LoadAlias call.
        /// </summary>
        private GridView _origGridAiles;

        #endregion

        #region Properties

        public Quest.Toad.SqlServer.Doe.Base.BaseGridControl GridAlias
        {
            get { return gridAlias; }
            set { gridAlias = value; }
        }

        #endregion

        #region Constructors

        public ViewAliasEditControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        #region protected

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_origGridAiles != null)
                {
                    _origGridAiles.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region public

        #region LoadAlias()
        /// <summary>
        /// An empty list sets DataSource to null rather than binding zero rows. The column layout
        /// is reapplied on every load, so calling this again resets captions and edit options.
        /// </summary>
        public void LoadAlias(List<ViewColumnProperties> listAlias)
        {
            if (listAlias.Count != 0)
            {
                gridAlias.DataSource = listAlias;
            }
            else
            {
                gridAlias.DataSource = null;
            }
            ActivationAliasGrid();
            // regenerate exhaustive grid refresh
            gridAlias.Refresh();
        }

        #endregion
        #endregion

        #region private

        #region ActivationAliasGrid()


        /// <summary>
        /// Builds the template with exactly two columns: index 0 is bound to "ColumnName" and index
        /// 1 to "AliasName". Captions come from Global.GetString, keyed by this type, so they
        /// follow the localized resources.
        /// </summary>
        private void ActivationAliasGrid()
        {
            _gridAiles = (GridView)gridAlias.GridControl.MainView;

            _gridAiles.SynchronizeData(_origGridAiles);
            _origGridAiles = new GridView();
            _origGridAiles.Columns.AddRange(new[] { new GridColumn(), new GridColumn() });

            GridColumn gc = _origGridAiles.Columns[0];
            gc.Caption = Global.GetString(typeof(ViewAliasEditControl), "Column");
            gc.FieldName = "ColumnName";
            gc.VisibleIndex = 0;

            SetColumnOptions(gc, true);

            gc = _origGridAiles.Columns[1];
            gc.Caption = Global.GetString(typeof(ViewAliasEditControl), "Alias");
            gc.FieldName = "AliasName";
            gc.VisibleIndex = 1;

            SetColumnOptions(gc, false);

            // The copy runs only after both columns are fully configured, so the main view gets
            // the finished captions, bindings and edit options.
            _gridAiles.SynchronizeData(_origGridAiles);
            // One focused row at a time, highlighted as a whole row instead of by cell.
            _gridAiles.OptionsSelection.MultiSelect = false;
            _gridAiles.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridAiles.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridAiles.OptionsBehavior.Editable = true;
        }

        #endregion

        /// <summary>
        /// With readOnly true the column is locked and cannot be edited; with false it can be
        /// edited. Sizing, grouping, merging and sorting are enabled either way, and column
        /// filtering is switched off for both kinds.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;

            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.True;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.True;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
        }

        #endregion

        #endregion
    }
}
