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

namespace DevExpress.XtraVerticalGrid.Rows
{
	public class VGridOptionsRow
	{
		public bool AllowMove { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public void BeginUpdate() { }
		public void EndUpdate() { }
	}

	/// <summary>The field a row shows, its caption and editor.</summary>
	public class RowProperties
	{
		public string Caption { get; set; } = "";
		public string FieldName { get; set; } = "";
		public RepositoryItem RowEdit { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public int ImageIndex { get; set; } = -1;
		public bool ReadOnly { get; set; }
		public object Value { get; set; }
		public BaseRow Row { get; internal set; }
	}
	public class MultiEditorRowProperties : RowProperties
	{
		public int CellWidth { get; set; } = 20;
		public int Width { get; set; } = 20;
	}
	public class MultiEditorRowPropertiesCollection : CollectionBase
	{
		readonly BaseRow owner;
		internal MultiEditorRowPropertiesCollection(BaseRow owner) { this.owner = owner; }
		public MultiEditorRowProperties this[int index] { get { return (MultiEditorRowProperties)List[index]; } }
		public int Add(MultiEditorRowProperties p) { p.Row = owner; return List.Add(p); }
		public void AddRange(MultiEditorRowProperties[] props) { foreach (var p in props) Add(p); }
	}

	/// <summary>A row of a vertical grid.</summary>
	public abstract class BaseRow
	{
		public string Name { get; set; } = "";
		public object Tag { get; set; }
		public bool Visible { get; set; } = true;
		public int Height { get; set; } = -1;
		public VGridOptionsRow OptionsRow { get; } = new VGridOptionsRow();
		public VGridRows ChildRows { get; } = new VGridRows(null);
		/// <summary>The field settings the row shows, one per cell of a record.</summary>
		internal abstract IEnumerable<RowProperties> AllProperties { get; }
	}
	public class EditorRow : BaseRow
	{
		public EditorRow() { Properties = new RowProperties { Row = this }; }
		public EditorRow(string fieldName) : this() { Properties.FieldName = fieldName; }
		public RowProperties Properties { get; }
		internal override IEnumerable<RowProperties> AllProperties { get { yield return Properties; } }
	}
	public class CategoryRow : BaseRow
	{
		public CategoryRow() { Properties = new RowProperties { Row = this }; }
		public CategoryRow(string caption) : this() { Properties.Caption = caption; }
		public RowProperties Properties { get; }
		internal override IEnumerable<RowProperties> AllProperties { get { yield break; } }
	}
	public class MultiEditorRow : BaseRow
	{
		public MultiEditorRow() { PropertiesCollection = new MultiEditorRowPropertiesCollection(this); }
		public MultiEditorRowPropertiesCollection PropertiesCollection { get; }
		internal override IEnumerable<RowProperties> AllProperties { get { return PropertiesCollection.Cast<RowProperties>(); } }
	}

	/// <summary>Rows of a vertical grid.</summary>
	public class VGridRows : CollectionBase
	{
		readonly VGridControl owner;
		internal VGridRows(VGridControl owner) { this.owner = owner; }
		public BaseRow this[int index] { get { return (BaseRow)List[index]; } }
		public BaseRow this[string name] { get { foreach (BaseRow r in List) if (r.Name == name) return r; return null; } }
		public int Add(BaseRow row) { return List.Add(row); }
		public void AddRange(BaseRow[] rows) { foreach (var r in rows) List.Add(r); }
		public void Remove(BaseRow row) { List.Remove(row); }
		protected override void OnInsertComplete(int index, object value) { owner?.RefreshGrid(); }
		protected override void OnRemoveComplete(int index, object value) { owner?.RefreshGrid(); }
		protected override void OnClearComplete() { owner?.RefreshGrid(); }
	}
}

namespace DevExpress.XtraVerticalGrid.Events
{
	/// <summary>Asks for (IsGetData) or hands over (IsSetData) the value of an unbound cell.</summary>
	public class CustomDataEventArgs : EventArgs
	{
		public CustomDataEventArgs(BaseRow row, RowProperties rowProperties, int listSourceRowIndex, object value, bool isGetData)
		{ Row = row; RowProperties = rowProperties; ListSourceRowIndex = listSourceRowIndex; Value = value; IsGetData = isGetData; }
		public BaseRow Row { get; }
		public RowProperties RowProperties { get; }
		public int ListSourceRowIndex { get; }
		public object Value { get; set; }
		public bool IsGetData { get; }
		public bool IsSetData { get { return !IsGetData; } }
	}
	public delegate void CustomDataEventHandler(object sender, CustomDataEventArgs e);
}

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
	}
	public class VGridOptionsView
	{
		public bool ShowFocusedFrame { get; set; } = true;
		public bool ShowRows { get; set; } = true;
	}

	/// <summary>A vertical grid: each record of DataSource is a column, each row a field.</summary>
	public class VGridControl : Control, ISupportInitialize
	{
		readonly DataGridView grid;
		object dataSource;
		int recordWidth = 100, rowHeaderWidth = 100, updateLock;
		public VGridControl()
		{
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
		public int RecordWidth { get { return recordWidth; } set { recordWidth = value; RefreshGrid(); } }
		public int RowHeaderWidth { get { return rowHeaderWidth; } set { rowHeaderWidth = value; RefreshGrid(); } }
		public object DataSource { get { return dataSource; } set { dataSource = value; RefreshGrid(); } }
		IList Records { get { return dataSource == null ? null : ListBindingHelper.GetList(dataSource) as IList; } }
		public int RecordCount { get { return Records?.Count ?? 0; } }
		public object GetRecordObject(int recordIndex) { var l = Records; return l != null && recordIndex >= 0 && recordIndex < l.Count ? l[recordIndex] : null; }
		public int FocusedRecord { get { return grid.CurrentCell == null ? -1 : grid.CurrentCell.ColumnIndex - 1; } }
		public void BeginInit() { updateLock++; }
		public void EndInit() { if (updateLock > 0 && --updateLock == 0) RefreshGrid(); }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }
		/// <summary>A cell value: the record's field, or what CustomUnboundData gives for unbound fields.</summary>
		public object GetCellValue(RowProperties props, int recordIndex)
		{
			var record = GetRecordObject(recordIndex);
			object value = null;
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
