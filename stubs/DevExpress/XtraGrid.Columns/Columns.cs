// Stand-in for DevExpress.XtraGrid.Columns: grid columns, their options and filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>Per-column behaviour options.</summary>
	public class OptionsColumn
	{
		internal event EventHandler Changed;
		bool allowEdit = true, readOnly;
		public bool AllowEdit { get { return allowEdit; } set { if (allowEdit == value) return; allowEdit = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool ReadOnly { get { return readOnly; } set { if (readOnly == value) return; readOnly = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool AllowFocus { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowMerge { get; set; } = DefaultBoolean.Default;
		public bool AllowMove { get; set; } = true;
		public bool FixedWidth { get; set; }
		public bool ShowCaption { get; set; } = true;
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
	}

	/// <summary>Per-column filter options.</summary>
	public class OptionsColumnFilter
	{
		public bool AllowFilter { get; set; } = true;
		public bool AllowAutoFilter { get; set; } = true;
	}

	public enum FixedStyle { None, Left, Right }

	/// <summary>A grid column: the field it shows, its caption, position and editor.</summary>
	public class GridColumn : Component
	{
		string fieldName = "", caption = "";
		int visibleIndex = -1, width = 75;
		bool visible;
		RepositoryItem columnEdit;
		ColumnSortOrder sortOrder;
		internal event EventHandler Changed;
		public GridColumn()
		{
			OptionsColumn.Changed += (s, e) => { if (View == null || !View.UpdateReadOnly(this)) OnChanged(); };
			AppearanceCell.Changed += (s, e) => OnChanged();
			AppearanceHeader.Changed += (s, e) => OnChanged();
		}
		/// <summary>The view that holds the column.</summary>
		public ColumnView View { get; internal set; }
		public string Name { get; set; } = "";
		public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; OnChanged(); } }
		/// <summary>The header text: the caption, or the field name when none is set.</summary>
		public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
		public string GetCaption() { return caption.Length > 0 ? caption : fieldName; }
		public string ToolTip { get; set; } = "";
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value) return;
				visible = value;
				if (value && visibleIndex < 0) visibleIndex = View != null ? View.VisibleColumns.Count : 0;
				if (!value) visibleIndex = -1;
				OnChanged();
			}
		}
		public int VisibleIndex
		{
			get { return visibleIndex; }
			// Here a negative value becomes -1 and hides the column, and any other value is stored
			// as given. The other columns' visible indexes are not shifted, so two columns can
			// share an index or leave gaps. DevExpress instead keeps visible indexes consecutive
			// by moving the other columns.
			set { visibleIndex = value < 0 ? -1 : value; visible = value >= 0; OnChanged(); }
		}
		public int Width { get { return width; } set { width = value; OnChanged(); } }
		public int MinWidth { get; set; } = 20;
		public int MaxWidth { get; set; }
		public FixedStyle Fixed { get; set; }
		public int GroupIndex { get; set; } = -1;
		public int SortIndex { get; set; } = -1;
		public ColumnSortOrder SortOrder
		{
			get { return sortOrder; }
			set { sortOrder = value; if (value != ColumnSortOrder.None && SortIndex < 0) SortIndex = 0; OnChanged(); View?.ApplySort(this); }
		}
		public UnboundColumnType UnboundType { get; set; }
		public Type ColumnType { get { return View == null ? typeof(object) : View.GetColumnType(this); } }
		/// <summary>
		/// While ColumnEdit stays null, RealColumnEdit in this stub is null too. DevExpress instead
		/// returns the view's default editor for the column.
		/// </summary>
		public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; OnChanged(); } }
		/// <summary>The column's editor: ColumnEdit, or none for the default text editing.</summary>
		public RepositoryItem RealColumnEdit { get { return columnEdit; } }
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public ColumnFilterInfo FilterInfo { get; set; } = ColumnFilterInfo.Empty;
		public object Tag { get; set; }
		public int ImageIndex { get; set; } = -1;
		/// <summary>Position of the column in the view's column collection.</summary>
		public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } set { if (View != null) View.Columns.Move(this, value); } }
		public int ColumnHandle { get { return AbsoluteIndex; } }
		public void BestFit() { View?.BestFitColumn(this); }
		/// <summary>A copy of the column for another view (SynchronizeData): its field, caption, place, width, editor, options, appearance, sorting and filter.</summary>
		internal GridColumn Copy()
		{
			var c = new GridColumn { Name = Name, fieldName = fieldName, caption = caption, ToolTip = ToolTip, visibleIndex = visibleIndex, visible = visible, width = width, MinWidth = MinWidth, MaxWidth = MaxWidth, Fixed = Fixed,
				GroupIndex = GroupIndex, SortIndex = SortIndex, sortOrder = sortOrder, UnboundType = UnboundType, columnEdit = columnEdit, FilterInfo = FilterInfo, Tag = Tag, ImageIndex = ImageIndex };
			c.AppearanceCell.Assign(AppearanceCell); c.AppearanceHeader.Assign(AppearanceHeader);
			foreach (var pair in new[] { Tuple.Create<object, object>(OptionsColumn, c.OptionsColumn), Tuple.Create<object, object>(OptionsFilter, c.OptionsFilter), Tuple.Create<object, object>(AppearanceCell.Options, c.AppearanceCell.Options), Tuple.Create<object, object>(AppearanceHeader.Options, c.AppearanceHeader.Options) })
				foreach (var p in pair.Item1.GetType().GetProperties()) if (p.CanWrite) p.SetValue(pair.Item2, p.GetValue(pair.Item1));
			return c;
		}
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		public override string ToString() { return GetCaption(); }
	}

	/// <summary>A column's filter: a filter text in the data view's row-filter syntax, with its display text.</summary>
	public class ColumnFilterInfo
	{
		public static readonly ColumnFilterInfo Empty = new ColumnFilterInfo();
		public ColumnFilterInfo() : this("", "") { }
		public ColumnFilterInfo(string filterString, string displayText) { FilterString = filterString ?? ""; DisplayText = displayText ?? ""; }
		public ColumnFilterInfo(string filterString) : this(filterString, filterString) { }
		public string FilterString { get; }
		public string DisplayText { get; }
		public object Value { get; set; }
		/// <summary>The condition applied: the filter string, or the display text when only that is set.</summary>
		public string FilterText { get { return FilterString.Length > 0 ? FilterString : DisplayText; } }
		public bool IsEmpty { get { return FilterText.Length == 0; } }
	}

	/// <summary>The columns of a view.</summary>
	public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
	{
		readonly ColumnView view;
		public GridColumnCollection(ColumnView view) { this.view = view; }
		public event CollectionChangeEventHandler CollectionChanged;
		public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
		/// <summary>The column bound to a field (or, failing that, with that name).</summary>
		public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); } }
		public GridColumn ColumnByFieldName(string fieldName)
		{
			foreach (GridColumn c in List) if (string.Equals(c.FieldName, fieldName, StringComparison.Ordinal)) return c;
			foreach (GridColumn c in List) if (string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return c;
			return null;
		}
		public GridColumn ColumnByName(string name) { foreach (GridColumn c in List) if (c.Name == name) return c; return null; }
		public int Add(GridColumn column) { return List.Contains(column) ? List.IndexOf(column) : List.Add(column); }
		public GridColumn Add() { var c = new GridColumn(); Add(c); return c; }
		public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
		public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName }; Add(c); return c; }
		public GridColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
		public GridColumn AddVisible(string fieldName, string caption) { var c = AddVisible(fieldName); c.Caption = caption; return c; }
		public void Insert(int index, GridColumn column) { List.Insert(index, column); }
		public void Remove(GridColumn column) { List.Remove(column); }
		public bool Contains(GridColumn column) { return List.Contains(column); }
		public int IndexOf(GridColumn column) { return List.IndexOf(column); }
		internal void Move(GridColumn column, int index)
		{
			if (!List.Contains(column)) return;
			InnerList.Remove(column);
			InnerList.Insert(Math.Max(0, Math.Min(index, InnerList.Count)), column);
			Raise(CollectionChangeAction.Refresh, column);
		}
		IEnumerator<GridColumn> IEnumerable<GridColumn>.GetEnumerator() { foreach (GridColumn c in List) yield return c; }
		protected override void OnInsertComplete(int index, object value)
		{
			var c = (GridColumn)value;
			c.View = view;
			c.Changed += ColumnChanged;
			if (c.Visible && c.VisibleIndex < 0) c.VisibleIndex = index;
			Raise(CollectionChangeAction.Add, value);
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			var c = (GridColumn)value;
			c.Changed -= ColumnChanged;
			c.View = null;
			Raise(CollectionChangeAction.Remove, value);
		}
		protected override void OnClear() { foreach (GridColumn c in List) { c.Changed -= ColumnChanged; c.View = null; } }
		protected override void OnClearComplete() { Raise(CollectionChangeAction.Refresh, null); }
		void ColumnChanged(object sender, EventArgs e) { Raise(CollectionChangeAction.Refresh, sender); }
		void Raise(CollectionChangeAction action, object element) { CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, element)); }
	}

	/// <summary>A column and its sort direction.</summary>
	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridColumn Column { get; }
		public ColumnSortOrder SortOrder { get; }
	}

	/// <summary>The sorting of a view.</summary>
	public class GridColumnSortInfoCollection : CollectionBase
	{
		readonly ColumnView view;
		public GridColumnSortInfoCollection(ColumnView view) { this.view = view; }
		public GridColumnSortInfo this[int index] { get { return (GridColumnSortInfo)List[index]; } }
		public void ClearAndAddRange(GridColumnSortInfo[] infos)
		{
			InnerList.Clear();
			foreach (var i in infos) InnerList.Add(i);
			view.ApplySortInfo();
		}
		public int Add(GridColumnSortInfo info) { int i = List.Add(info); view.ApplySortInfo(); return i; }
		public new void Clear() { InnerList.Clear(); view.ApplySortInfo(); }
	}
}
