/*
 * Shows federations in the upper grid and the ranges of the focused federation in a lower grid and
 * chart. Each upper row index selects the child object at the same position in the SSShowListTrl
 * list, and its FastTable is bound to both lower views. Focus and selection changes can fire while
 * a display is already running. Such calls are not run nested: the latest one is stored and
 * replayed once the current display finishes. CheckControl decides whether an existing control can
 * be reused for a new object or a fresh one must be built.
 */
using System;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.FastData;
using Quest.Toad.Controls;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
    public sealed partial class FederationViewControl : BaseGridViewControl
    {
        /// <summary>
        /// Set while DisplayFederationRanges runs. The two fields below hold the one request that
        /// arrived during that run and is still waiting.
        /// </summary>
        private bool _bIsInside_DisplayFederationRanges_Already;
        private int? _nnDisplayFederation_RowIndex = null;
        private ITrl _itrlDisplayFederationDetails_ToCheck;

        private void DisplayFederationRanges(int rowIndex, ITrl trlToCheck)
        {
            if (_bIsInside_DisplayFederationRanges_Already == true)
            {
                // A later pending request overwrites an earlier one. If calls for rows 2 and then
                // 4 arrive during a run, only row 4 is replayed.
                _nnDisplayFederation_RowIndex = rowIndex;
                _itrlDisplayFederationDetails_ToCheck = trlToCheck;
                return;
            } // if (_bIsInside_DisplayFederationRanges_Already)

            _bIsInside_DisplayFederationRanges_Already = true;
            int? nnDisplayFederation_RowIndex = null;
            ITrl itrlDisplayFederationDetails_ToCheck = null;
            try
            {
                // A negative row handle, or a view that is not a GridView, takes the else branch,
                // which hides the chart and clears the lower grid.
                if (rowIndex >= 0 && Grid.GridView is GridView)
                {
                    GridView oGridView = Grid.GridControl.DefaultView as GridView;
                    // With more than one row selected, the lower panel keeps whatever it showed
                    // before.
                    if (oGridView.RowCount > 0 && (oGridView.SelectedRowsCount == 0 || oGridView.SelectedRowsCount == 1))
                    {
                        SSShowListTrl oShowListTrl = Trl as SSShowListTrl;
                        if (oShowListTrl != null)
                        {
                            var oRowTrls = oShowListTrl.GetTrls();
                            // The grid row index is used directly as a list index, so the grid row
                            // order must match the order of the child objects.
                            if ((oRowTrls.Count > 0) && rowIndex < oRowTrls.Count)
                            {
                                var oThisTrl = (BaseSqlTrl)oRowTrls[rowIndex];
                                // If the same table is already bound, nothing is rebound and the
                                // chart is not reinitialised.
                                if (oThisTrl != null && toadGridControl1.DataSource != oThisTrl.FastTable)
                                {
                                    panelBottom.SuspendLayout();
                                    toadGridControl1.DataSource = oThisTrl.FastTable;

                                    federationChartControl.Init(oThisTrl.FastTable);
                                    federationChartControl.Visible = true;
                                    panelBottom.ResumeLayout();
                                }
                            }
                        }
                    }
                }
                else
                {
                    panelBottom.SuspendLayout();
                    federationChartControl.Visible = false;
                    toadGridControl1.DataSource = null;
                    panelBottom.ResumeLayout();
                }
            }
            finally
            {
                // The guard is cleared in finally, so an exception does not block later calls. The
                // pending request is copied into locals and the fields are reset before the
                // replay.
                _bIsInside_DisplayFederationRanges_Already = false;
                if (_nnDisplayFederation_RowIndex != null)
                {
                    nnDisplayFederation_RowIndex = _nnDisplayFederation_RowIndex;
                    _nnDisplayFederation_RowIndex = null;
                    itrlDisplayFederationDetails_ToCheck = _itrlDisplayFederationDetails_ToCheck;
                    _itrlDisplayFederationDetails_ToCheck = null;
                }
            }

            if (nnDisplayFederation_RowIndex != null)
            {
                // The replay runs after the guard is cleared, so it executes normally and can
                // itself collect a new pending request.
                DisplayFederationRanges((int)nnDisplayFederation_RowIndex, itrlDisplayFederationDetails_ToCheck);
            }
        }

        /// <summary>
        /// Makes the lower grid read-only at the control, view and column levels, then fits the
        /// column widths once. Only columns that exist at the time of the call are affected.
        /// </summary>
        public void AdjustLayout()
        {
            toadGridControl1.AutoBestFit = SettingOverride.No;
            toadGridControl1.Editable = false;

            var oGridView = (GridView)toadGridControl1.GridControl.MainView;
            oGridView.OptionsBehavior.Editable = false;

            foreach (GridColumn column in oGridView.Columns)
            {
                column.OptionsColumn.AllowEdit = false;
                column.OptionsColumn.ReadOnly = true;
            }

            oGridView.BestFitColumns();
        }

        private void grid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DisplayFederationRanges(e.FocusedRowHandle, null);
        }
        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The controller row is the row whose selection change raised the event.
            DisplayFederationRanges(e.ControllerRow, null);
        }

        /// <summary>
        /// Returns oldControl when it can show trl, otherwise a new control. Either way, the ranges
        /// of row 0 are displayed before the control is returned.
        /// </summary>
        public static FederationViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
        {
            FederationViewControl control = oldControl as FederationViewControl;
            if (control != null)
            {
                var sqlTrl = control.Trl as BaseSqlTrl;
                var trlSqlTrl = trl as BaseSqlTrl;
                if (sqlTrl == null && trlSqlTrl == null)
                {
                    // Reuse is allowed only when neither trl is a BaseSqlTrl, the types match, and
                    // the callback is the same. The current Trl is redisplayed, not trl.
                    if ((control.Trl != null) && (trl.GetType() == control.Trl.GetType()) && (control.CreateTrlCallback == createTrlCallback))
                    {
                        control.DisplayFederationRanges(0, control.Trl);
                        return control;
                    }
                }
                else if ((sqlTrl != null) && (trlSqlTrl != null) && (sqlTrl.GetType() == trlSqlTrl.GetType()) && (sqlTrl.Statement == trlSqlTrl.Statement) && (control.CreateTrlCallback == createTrlCallback))
                {
                    control.DisplayFederationRanges(0, trlSqlTrl);
                    return control;
                }
            }
            // Reached when oldControl is not a FederationViewControl or fails the reuse checks.
            control = new FederationViewControl(trl, createTrlCallback);
            control.DisplayFederationRanges(0, trl);
            return control;
        }

        private void GridViewOnDoubleClick(object sender, EventArgs eventArgs)
        {
            // The handler only acts when the sender is a GridView. It follows the database link of
            // the focused row when that row resolves to a database.
            var grid = sender as GridView;
            if(grid != null)
            {
                var trl = GetDatabaseTrlByRow(grid.FocusedRowHandle);
                if (trl != null)
                {
                    FollowLink(trl);
                }
            }
        }
    }
}
