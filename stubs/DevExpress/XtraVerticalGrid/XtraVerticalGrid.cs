// Stand-in for DevExpress.XtraVerticalGrid: a vertical grid (one column per record, one row per field), shown in a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
	/// <summary>An action run on each row.</summary>
	public abstract class RowOperation
	{
		public abstract void Execute(BaseRow row);
		public virtual bool NeedsVisitChildren(BaseRow row) { return true; }
	}

	public class VGridRowsIterator
	{
		readonly VGridControl owner;
		internal VGridRowsIterator(VGridControl owner) { this.owner = owner; }
		public void DoOperation(RowOperation operation) { Visit(owner.Rows, operation); }
		static void Visit(VGridRows rows, RowOperation op) { foreach (BaseRow r in rows) { op.Execute(r); if (op.NeedsVisitChildren(r)) Visit(r.ChildRows, op); } }
	}

	public class VGridOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool ResizeHeaderPanel { get; set; } = true;
		public bool ResizeRowHeaders { get; set; } = true;
		public bool ResizeRowValues { get; set; } = true;
		public bool AutoSelectAllInEditor { get; set; } = true;
	}
	public class VGridOptionsView
	{
		public bool ShowFocusedFrame { get; set; } = true;
	}

	/// <summary>A vertical grid: each record of DataSource is a column, each row a field.</summary>
	public class VGridControl : Control, ISupportInitialize
	{
		readonly DataGridView grid;
		object dataSource;
		int recordWidth = 100, rowHeaderWidth = 100, updateLock;
		public VGridControl()
		{
			// The grid is always read-only in this stub, so OptionsBehavior.Editable has no
			// effect. In DevExpress an editable grid lets the user change cell values.
			grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, ColumnHeadersVisible = false, BackgroundColor = System.Drawing.SystemColors.Window, BorderStyle = BorderStyle.None, SelectionMode = DataGridViewSelectionMode.CellSelect };
			grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			grid.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			grid.CellFormatting += OnCellFormatting;
			Controls.Add(grid);
			Rows = new VGridRows(this);
			RowsIterator = new VGridRowsIterator(this);
		}
		public VGridRows Rows { get; }
		public VGridRowsIterator RowsIterator { get; }
		public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();
		public VGridOptionsView OptionsView { get; } = new VGridOptionsView();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public object ImageList { get; set; }
		public event CustomDataEventHandler CustomUnboundData;
		/// <summary>
		/// This stub never raises this event, while DevExpress raises it when it paints separators.
		/// </summary>
		public event CustomDrawSeparatorEventHandler CustomDrawSeparator;
		public int RecordWidth { get { return recordWidth; } set { recordWidth = value; RefreshGrid(); } }
		public int RowHeaderWidth { get { return rowHeaderWidth; } set { rowHeaderWidth = value; RefreshGrid(); } }
		public object DataSource { get { return dataSource; } set { dataSource = value; RefreshGrid(); } }
		IList Records { get { return dataSource == null ? null : DataSourceHelper.GetList(dataSource, null); } }
		public int RecordCount { get { return Records?.Count ?? 0; } }
		public object GetRecordObject(int recordIndex) { var l = Records; return l != null && recordIndex >= 0 && recordIndex < l.Count ? l[recordIndex] : null; }
		public void BeginInit() { updateLock++; }
		public void EndInit() { if (updateLock > 0 && --updateLock == 0) RefreshGrid(); }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }
		/// <summary>A cell value: the record's field, or what CustomUnboundData gives for unbound fields.</summary>
		public object GetCellValue(RowProperties props, int recordIndex)
		{
			var record = GetRecordObject(recordIndex);
			object value = null;
			// In this stub, a bound field that the record lacks, or a record index with no record,
			// also falls through to CustomUnboundData. DevExpress raises that event only for
			// unbound rows.
			if (props.UnboundType == UnboundColumnType.Bound && record != null && !string.IsNullOrEmpty(props.FieldName))
			{
				var p = TypeDescriptor.GetProperties(record).Find(props.FieldName, true);
				if (p != null) return p.GetValue(record);
			}
			var e = new CustomDataEventArgs(props.Row, props, recordIndex, value, true);
			CustomUnboundData?.Invoke(this, e);
			return e.Value;
		}
		readonly List<RowProperties> shownRows = new List<RowProperties>();
		internal void RefreshGrid()
		{
			if (updateLock > 0) return;
			grid.SuspendLayout();
			grid.Rows.Clear();
			grid.Columns.Clear();
			shownRows.Clear();
			grid.Columns.Add(new DataGridViewTextBoxColumn { Width = rowHeaderWidth, ReadOnly = true, DefaultCellStyle = { BackColor = System.Drawing.SystemColors.Control } });
			for (int i = 0; i < RecordCount; i++) grid.Columns.Add(new DataGridViewTextBoxColumn { Width = recordWidth });
			foreach (BaseRow row in Rows)
			{
				if (!row.Visible) continue;
				foreach (var props in row.AllProperties)
				{
					shownRows.Add(props);
					grid.Rows.Add();
					grid.Rows[grid.Rows.Count - 1].Cells[0].Value = props.Caption;
				}
			}
			grid.ResumeLayout();
		}
		void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.ColumnIndex < 1 || e.RowIndex < 0 || e.RowIndex >= shownRows.Count) return;
			var props = shownRows[e.RowIndex];
			var v = GetCellValue(props, e.ColumnIndex - 1);
			e.Value = props.RowEdit != null ? props.RowEdit.GetDisplayText(v) : v == null ? "" : v.ToString();
			e.FormattingApplied = true;
		}
	}
}
