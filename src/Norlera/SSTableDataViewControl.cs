/*
 * Shows SQL Server table data in a grid tab. The factory reuses the previous control when it is
 * already this type, and otherwise creates one, then attaches the trl. After the grid is set up,
 * columns whose definitions carry a formula are made read-only, before the base setup step runs.
 */
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera
{
	public class SSTableDataViewControl : TableDataViewControl
	{
		public static Control CreateSSTableDataViewControl(ShowTrl trl, Control oldControl)
		{
			SSTableDataViewControl ctl = oldControl as SSTableDataViewControl;
			if (ctl == null)
				ctl = new SSTableDataViewControl();

			trl.BackgroundProcessing = true;
			// The cast throws InvalidCastException when the trl is not a DataTabShowTrl.
			ctl.Trl = (DataTabShowTrl)trl;
			return ctl;
		}

		protected override void OnAfterSetupGrid()
		{
			List<String> lstComputedColumns = new List<string>();
			// Column definitions come from the same schema, Extra[1] and object that identify this
			// table.
			var trlColumnTrl = TableColumnTrl.GetTrl(Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.DatabaseObject);
			foreach (Quest.Toad.SqlServer.Trl.ColumnTrl trlColumn in trlColumnTrl.GetTrls())
			{
				if (!String.IsNullOrEmpty(trlColumn.Formula))
				{
					lstComputedColumns.Add(trlColumn.ColumnName);
				}
			}

			var view = (DevExpress.XtraGrid.Views.Grid.GridView)Grid.GridControl.MainView;

			foreach (DevExpress.XtraGrid.Columns.GridColumn column in view.Columns)
			{
				// Matching uses exact string equality between the grid field name and the column
				// name.
				if (lstComputedColumns.Contains(column.FieldName))
				{
					column.OptionsColumn.AllowEdit = false;
					column.OptionsColumn.ReadOnly = true;
				}
			}

			// The base runs after the read-only flags are set.
			base.OnAfterSetupGrid();
		}
	}
}
