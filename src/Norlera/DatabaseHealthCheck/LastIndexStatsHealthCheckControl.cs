/*
 * Health-check grid page that lists index statistics from DatabaseHCIndexLastStatsTrl for one
 * database and builds a context menu of index actions for the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.FastData;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    internal class LastIndexStatsHealthCheckControl : BaseGridHealthCheckControl
    {
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return DatabaseHCIndexLastStatsTrl.GetTrl(connection, databaseName);
        }

        /// <summary>
        /// Builds a menu only when the cursor is over a row cell. Each selected FastRow supplies
        /// its Index Name, Table Name and Schema Name columns, plus the Schema of the page trl's
        /// parser, to create an IndexTrl for TrlActions.RenderTrls. If the cursor is elsewhere or
        /// no trl results, the menu is cancelled.
        /// </summary>
        protected override void FillPopupMenu(CancelEventArgs e)
        {
            Point p = Cursor.Position;
            // Cursor.Position is in screen coordinates, so it is converted to grid-control
            // coordinates before hit testing.
            GridHitInfo hTest = this.Grid.GridView.CalcHitInfo(this.Grid.GridControl.PointToClient(p));
            if (hTest != null && hTest.InRowCell)
            {
                string schema = ((DatabaseHCIndexLastStatsTrl)this.sqlTrl).Parser.Schema;
                // The menu covers all selected rows, not only the row under the cursor.
                int[] selectedRows = this.Grid.GridView.GetSelectedRows();

                List<ITrl> trls = new List<ITrl>();
                foreach (int rowHandle in selectedRows)
                {
                    FastRow fastRow = this.Grid.GridView.GetRow(rowHandle) as FastRow;
                    if (fastRow != null)
                    {
                        string statisticName = (string)fastRow["Index Name"];
                        string tableName = (string)fastRow["Table Name"];
                        string schemaName = (string)fastRow["Schema Name"];

                        trls.Add(IndexTrl.GetTrl(this.mainHealthCheckTrl.Connection, schema, schemaName, tableName, statisticName));
                    }
                }

                if (trls.Count > 0)
                {
                    TrlActions.RenderTrls(this, this.Grid.PopupMenu, trls.ToArray(), false);
                    return;
                }
            }
            e.Cancel = true;
        }
    }
}
