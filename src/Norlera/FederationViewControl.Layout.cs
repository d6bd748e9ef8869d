/*
 * Wires the federation list grid supplied by the base control and the lower details grid to their
 * event handlers, and resolves rows of the lower grid to database objects. A single right-click
 * builds the popup menu from the database objects of the selected rows and the focused row, while
 * a double-click follows the link of the focused row. Both paths go through GetDatabaseTrlByRow,
 * which reads the row's "federation_db_name" field and looks that name up on the current
 * Connection.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
    public partial class FederationViewControl
    {
        public FederationViewControl(ITrl trl, CreateTrlCallback createTrl)
            : base(createTrl)
        {
            InitializeComponent();
            Grid.GridView.FocusedRowChanged += grid_FocusedRowChanged;
            Grid.GridView.SelectionChanged += grid_SelectionChanged;
            toadGridControl1.GridView.MouseUp += GridViewOnMouseUp;
            toadGridControl1.GridView.DoubleClick += GridViewOnDoubleClick;
            // The designer creates the popup menu without a manager, so it is given the control's
            // bar manager here before any right-click can render into it.
            popupMenu.Manager = BarManager;
        }

        private void GridViewOnMouseUp(object sender, MouseEventArgs e)
        {
            // Only a single right-click opens the menu. A double right-click is ignored.
            if (e.Button == MouseButtons.Right && e.Clicks == 1)
            {
                var grid = (GridView)toadGridControl1.GridControl.MainView;
                var selectedRows = grid.GetSelectedRows();
                var databaseTrls = new List<DatabaseTrl>();
                bool found = false;

                foreach (var item in selectedRows)
                {
                    DatabaseTrl databaseTrl = GetDatabaseTrlByRow(item);
                    if (databaseTrl != null)
                    {
                        databaseTrls.Add(databaseTrl);
                    }
                    // The focused row may lie outside the selection. If it does, it is added after
                    // the loop. For example, if rows 2 and 5 are selected and row 3 is focused,
                    // the menu covers three databases.
                    if (item == grid.FocusedRowHandle)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    var databaseTrl = GetDatabaseTrlByRow(grid.FocusedRowHandle);
                    if (databaseTrl != null)
                    {
                        databaseTrls.Add(databaseTrl);
                    }
                }
                // The menu only appears when at least one row resolved to a database. Rows without
                // a database name produce no menu.
                if (databaseTrls.Count > 0)
                {
                    TrlActions.RenderTrls(this, popupMenu, databaseTrls.ToArray(), false);
                    popupMenu.ShowPopup(toadGridControl1.PointToScreen(e.Location));
                }
            }
        }

        private DatabaseTrl GetDatabaseTrlByRow(int rowHandle)
        {
            var grid = (GridView)toadGridControl1.GridControl.MainView;
            // Invalid handles and rows that are not FastRow give null here, and the method then
            // returns null.
            var fastRow = grid.GetRow(rowHandle) as FastRow;

            if (fastRow != null)
            {
                string databaseName = DoeUtils.ReadSqlStringField(fastRow, "federation_db_name");
                if (!string.IsNullOrEmpty(databaseName))
                {
                    var databaseTrl = DatabaseTrl.GetDatabaseTrl(Connection, databaseName);
                    if (databaseTrl != null)
                    {
                        return databaseTrl;
                    }
                }
            }
            return null;
        }
    }
}
