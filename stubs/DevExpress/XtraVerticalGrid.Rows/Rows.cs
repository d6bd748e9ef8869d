// Stand-in for DevExpress.XtraVerticalGrid.Rows: the rows of a vertical grid and their field settings.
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
		/// <summary>
		/// Empty in this stub, so nothing is batched. DevExpress options hold back their change
		/// notifications between BeginUpdate and EndUpdate.
		/// </summary>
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
		/// <summary>
		/// Built with no owner, so changing these rows never refreshes the grid, and the grid shows
		/// only top-level rows. DevExpress shows child rows beneath their parent row.
		/// </summary>
		public VGridRows ChildRows { get; } = new VGridRows(null);
		/// <summary>The field settings the row shows, one per cell of a record.</summary>
		internal abstract IEnumerable<RowProperties> AllProperties { get; }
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
