// Stand-in for DevExpress.XtraGrid.Views.Base: view event arguments, filters and enums.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	public enum ShowFilterPanelMode { Default, ShowAlways, Never }
	public enum ScrollVisibility { Never, Always, Auto }
	[Flags] public enum ScrollStyleFlags { None = 0, LiveVertScroll = 1, LiveHorzScroll = 2 }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class FocusedColumnChangedEventArgs : EventArgs
	{
		public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn) { PrevFocusedColumn = prevFocusedColumn; FocusedColumn = focusedColumn; }
		public GridColumn PrevFocusedColumn { get; }
		public GridColumn FocusedColumn { get; }
	}
	public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

	/// <summary>A cell value and where it is.</summary>
	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	/// <summary>Paint arguments of an object; Handled means the handler painted it.</summary>
	public class CustomDrawEventArgs : EventArgs
	{
		public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) { Cache = cache; Bounds = bounds; Appearance = appearance; }
		public GraphicsCache Cache { get; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public Rectangle Bounds { get; }
		public AppearanceObject Appearance { get; }
		public bool Handled { get; set; }
	}

	public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
	{
		public RowObjectCustomDrawEventArgs(GraphicsCache cache, int rowHandle, Rectangle bounds, AppearanceObject appearance) : base(cache, bounds, appearance) { RowHandle = rowHandle; }
		public int RowHandle { get; }
	}
	public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

	/// <summary>Paint arguments of a cell.</summary>
	public class RowCellCustomDrawEventArgs : RowObjectCustomDrawEventArgs
	{
		public RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
			: base(cache, rowHandle, bounds, appearance) { Column = column; CellValue = cellValue; DisplayText = displayText; }
		public GridColumn Column { get; }
		public object CellValue { get; }
		public string DisplayText { get; set; }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

	/// <summary>Lets the handler change the appearance of a cell.</summary>
	public class RowCellStyleEventArgs : EventArgs
	{
		public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public AppearanceObject Appearance { get; }
	}
	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	/// <summary>Lets the handler pick the editor of one cell.</summary>
	public class CustomRowCellEditEventArgs : EventArgs
	{
		public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem) { RowHandle = rowHandle; Column = column; RepositoryItem = repositoryItem; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	/// <summary>Lets the handler allow or forbid something for a row.</summary>
	public class RowAllowEventArgs : EventArgs
	{
		public RowAllowEventArgs(int rowHandle, bool allow) { RowHandle = rowHandle; Allow = allow; }
		public int RowHandle { get; }
		public bool Allow { get; set; }
	}
	public delegate void RowAllowEventHandler(object sender, RowAllowEventArgs e);

	/// <summary>Lets the handler change the text a cell shows.</summary>
	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		public CustomColumnDisplayTextEventArgs(int rowHandle, GridColumn column, object value, string displayText) { RowHandle = rowHandle; Column = column; Value = value; DisplayText = displayText; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
		public string DisplayText { get; set; }
	}
	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

	/// <summary>Asks for (IsGetData) or hands over (IsSetData) the value of an unbound cell.</summary>
	public class CustomColumnDataEventArgs : EventArgs
	{
		public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, object value, bool isGetAction)
		{ Column = column; ListSourceRowIndex = listSourceRowIndex; Row = row; Value = value; IsGetData = isGetAction; }
		public GridColumn Column { get; }
		public int ListSourceRowIndex { get; }
		public object Row { get; }
		public object Value { get; set; }
		public bool IsGetData { get; }
		public bool IsSetData { get { return !IsGetData; } }
	}
	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

	/// <summary>A column filter held in a view's ActiveFilter.</summary>
	public class ViewColumnFilterInfo
	{
		public ViewColumnFilterInfo(GridColumn column, ColumnFilterInfo filter) { Column = column; Filter = filter ?? ColumnFilterInfo.Empty; }
		public GridColumn Column { get; }
		public ColumnFilterInfo Filter { get; }
	}

	/// <summary>The filters of a view; a change re-filters the rows.</summary>
	public class ViewFilter : CollectionBase
	{
		public event EventHandler Changed;
		public ViewColumnFilterInfo this[int index] { get { return (ViewColumnFilterInfo)List[index]; } }
		public ViewColumnFilterInfo this[GridColumn column] { get { foreach (ViewColumnFilterInfo info in List) if (info.Column == column) return info; return null; } }
		public int Add(ViewColumnFilterInfo info) { return List.Add(info); }
		public void Add(GridColumn column, ColumnFilterInfo filter) { List.Add(new ViewColumnFilterInfo(column, filter)); }
		public void Remove(ViewColumnFilterInfo info) { List.Remove(info); }
		public void Remove(GridColumn column) { var info = this[column]; if (info != null) List.Remove(info); }
		public bool IsEmpty { get { return Count == 0; } }
		/// <summary>The conditions joined with AND, in row-filter syntax.</summary>
		public string Expression
		{
			get
			{
				var parts = new System.Collections.Generic.List<string>();
				foreach (ViewColumnFilterInfo i in List) if (!i.Filter.IsEmpty) parts.Add("(" + i.Filter.FilterText + ")");
				return string.Join(" AND ", parts);
			}
		}
		protected override void OnInsertComplete(int index, object value) { Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnRemoveComplete(int index, object value) { Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnClearComplete() { Changed?.Invoke(this, EventArgs.Empty); }
	}
}
