// Stand-in for DevExpress.XtraGrid.Views.Base: the views of a grid control. A view shows its grid's DataSource rows and its visible columns in a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>Base of the views: a component that a grid control shows.</summary>
	public class BaseView : Component, ISupportInitialize
	{
		GridControl gridControl;
		int updateLock;
		public string Name { get; set; } = "";
		public object Tag { get; set; }
		/// <summary>The grid control that shows this view.</summary>
		public GridControl GridControl
		{
			get { return gridControl; }
			set
			{
				if (gridControl == value) return;
				gridControl = value;
				if (value != null && value.MainView == null) value.MainView = this;
			}
		}
		/// <summary>The list the view shows: a table's DataView, or the grid's list itself.</summary>
		public object DataSource { get { return gridControl == null ? null : gridControl.BoundList; } }
		public bool IsLoading { get { return updateLock > 0; } }
		public virtual void BeginInit() { updateLock++; }
		public virtual void EndInit() { if (updateLock > 0 && --updateLock == 0) LayoutChanged(); }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }
		public void CancelUpdate() { if (updateLock > 0) updateLock--; }
		public void BeginDataUpdate() { BeginInit(); }
		public void EndDataUpdate() { EndInit(); RefreshData(); }
		/// <summary>
		/// BeginSelection and EndSelection do nothing in this stub, so each selection change raises
		/// SelectionChanged at once. In DevExpress the pair batches selection changes, and
		/// SelectionChanged is raised once, at EndSelection.
		/// </summary>
		public void BeginSelection() { }
		public void EndSelection() { }
		/// <summary>Rebuilds the shown columns from the view's settings.</summary>
		public virtual void LayoutChanged() { }
		public virtual void RefreshData() { }
		/// <summary>Takes the column layout and the data settings (sorting and filtering) of another view.</summary>
		public virtual void SynchronizeData(BaseView view) { }
		public virtual void Invalidate() { gridControl?.Invalidate(true); }
		public virtual bool IsEditing { get { return false; } }
		public virtual BaseEdit ActiveEditor { get { return null; } }
		public virtual void ShowEditor() { }
		public virtual void HideEditor() { }
		public virtual void CloseEditor() { }
		public virtual bool PostEditor() { return true; }
		public virtual bool UpdateCurrentRow() { return PostEditor(); }
		public virtual void CancelUpdateCurrentRow() { HideEditor(); }
		public void Focus() { gridControl?.Focus(); }
		/// <summary>Called when a grid control starts or stops showing this view.</summary>
		protected internal virtual void Attach(DataGridView grid) { }
		protected internal virtual void Detach(DataGridView grid) { }
		protected internal virtual void OnDataSourceChanged() { }
		public event EventHandler Click;
		public event EventHandler DoubleClick;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;
		public event MouseEventHandler MouseMove;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;
		public event KeyPressEventHandler KeyPress;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		public event EventHandler DataSourceChanged;
		protected void RaiseClick(EventArgs e) { Click?.Invoke(this, e); }
		protected void RaiseDoubleClick(EventArgs e) { DoubleClick?.Invoke(this, e); }
		protected void RaiseMouseDown(MouseEventArgs e) { MouseDown?.Invoke(this, e); }
		protected void RaiseMouseUp(MouseEventArgs e) { MouseUp?.Invoke(this, e); }
		protected void RaiseMouseMove(MouseEventArgs e) { MouseMove?.Invoke(this, e); }
		protected void RaiseKeyDown(KeyEventArgs e) { KeyDown?.Invoke(this, e); }
		protected void RaiseKeyUp(KeyEventArgs e) { KeyUp?.Invoke(this, e); }
		protected void RaiseKeyPress(KeyPressEventArgs e) { KeyPress?.Invoke(this, e); }
		protected void RaiseGotFocus(EventArgs e) { GotFocus?.Invoke(this, e); }
		protected void RaiseLostFocus(EventArgs e) { LostFocus?.Invoke(this, e); }
		protected void RaiseDataSourceChanged(EventArgs e) { DataSourceChanged?.Invoke(this, e); }
	}

	/// <summary>Behaviour options of a column view.</summary>
	public class ColumnViewOptionsBehavior
	{
		internal event EventHandler Changed;
		bool editable = true, readOnly;
		public bool Editable { get { return editable; } set { if (editable == value) return; editable = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool AutoPopulateColumns { get; set; } = true;
		public bool AutoSelectAllInEditor { get; set; } = true;
		public bool ImmediateUpdateRowPosition { get; set; } = true;
		public bool FocusLeaveOnTab { get; set; }
		public bool AllowIncrementalSearch { get; set; }
	}

	/// <summary>Selection options of a column view.</summary>
	public class ColumnViewOptionsSelection
	{
		internal event EventHandler Changed;
		bool multiSelect;
		public bool MultiSelect { get { return multiSelect; } set { multiSelect = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool EnableAppearanceHideSelection { get; set; } = true;
		public bool UseIndicatorForSelection { get; set; } = true;
	}

	/// <summary>View options of a column view.</summary>
	public class ColumnViewOptionsView
	{
		internal event EventHandler Changed;
		ShowButtonModeEnum showButtonMode;
		ShowFilterPanelMode showFilterPanelMode;
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		public ShowButtonModeEnum ShowButtonMode { get { return showButtonMode; } set { showButtonMode = value; OnChanged(); } }
		public ShowFilterPanelMode ShowFilterPanelMode { get { return showFilterPanelMode; } set { showFilterPanelMode = value; OnChanged(); } }
	}

	public class ColumnViewOptionsFilter
	{
		public bool AllowFilterEditor { get; set; } = true;
		public bool AllowMRUFilterList { get; set; } = true;
		public bool AllowColumnMRUFilterList { get; set; } = true;
	}

	public class ColumnViewOptionsPrint
	{
		public bool UsePrintStyles { get; set; }
	}

	/// <summary>A view with columns: rows of its grid's DataSource, editing, focus and selection.</summary>
	public class ColumnView : BaseView
	{
		public const int InvalidRowHandle = GridControl.InvalidRowHandle;
		DataGridView grid;
		int focusedRowHandle = InvalidRowHandle;
		GridColumn focusedColumn;
		BaseEdit activeEditor;
		int editorRow = InvalidRowHandle;
		GridColumn editorColumn;
		bool editorAsked, refusing;
		bool building, suppressFocusEvents, raisingValueChanged;
		object newRow; // the item (a table's row) of a row AddNewRow added that no value was posted to yet
		readonly Dictionary<Tuple<object, GridColumn>, object> unboundValues = new Dictionary<Tuple<object, GridColumn>, object>();

		public ColumnView()
		{
			OptionsSelection = CreateOptionsSelection();
			OptionsFilter = CreateOptionsFilter();
			Columns = new GridColumnCollection(this);
			SortInfo = new GridColumnSortInfoCollection(this);
			Columns.CollectionChanged += (s, e) => { if (!building) LayoutChanged(); };
			OptionsBehavior.Changed += (s, e) => LayoutChanged();
			OptionsSelection.Changed += (s, e) => LayoutChanged();
			ActiveFilter.Changed += (s, e) => ApplyFilter();
		}
		public ColumnView(GridControl ownerGrid) : this() { GridControl = ownerGrid; }

		public GridColumnCollection Columns { get; }
		public GridColumnSortInfoCollection SortInfo { get; }
		public ViewFilter ActiveFilter { get; } = new ViewFilter();
		public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
		public ColumnViewOptionsSelection OptionsSelection { get; }
		public ColumnViewOptionsFilter OptionsFilter { get; }
		protected virtual ColumnViewOptionsSelection CreateOptionsSelection() { return new ColumnViewOptionsSelection(); }
		protected virtual ColumnViewOptionsFilter CreateOptionsFilter() { return new ColumnViewOptionsFilter(); }
		public ColumnViewOptionsPrint OptionsPrint { get; } = new ColumnViewOptionsPrint();
		public bool ActiveFilterEnabled { get; set; } = true;
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public ScrollVisibility VertScrollVisibility { get; set; } = ScrollVisibility.Auto;
		public ScrollVisibility HorzScrollVisibility { get; set; } = ScrollVisibility.Auto;
		/// <summary>The columns the rows are sorted by, in sort order.</summary>
		public List<GridColumn> SortedColumns { get { return Columns.Cast<GridColumn>().Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex).ToList(); } }
		/// <summary>Validates the active editor's value; false when ValidatingEditor rejects it.</summary>
		public bool ValidateEditor()
		{
			if (activeEditor == null) return true;
			var e = new BaseContainerValidateEditorEventArgs(activeEditor.EditValue);
			ValidatingEditor?.Invoke(this, e);
			if (!e.Valid) activeEditor.ErrorText = e.ErrorText;
			return e.Valid;
		}
		string activeFilterString = "";
		/// <summary>A filter in row-filter syntax, applied with ActiveFilter.</summary>

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event FocusedColumnChangedEventHandler FocusedColumnChanged;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event RowCellStyleEventHandler RowCellStyle;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;
		public event BaseContainerValidateEditorEventHandler ValidatingEditor;
		public event CustomRowCellEditEventHandler CustomRowCellEdit;
		public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event CustomColumnDataEventHandler CustomUnboundColumnData;
		public event SelectionChangedEventHandler SelectionChanged;
		public event Grid.InitNewRowEventHandler InitNewRow;
		public event EventHandler ColumnFilterChanged;
		public event EventHandler RowCountChanged;

		/// <summary>The rows: the grid's DataSource as a list.</summary>
		protected IList DataList
		{
			get
			{
				var gc = GridControl;
				if (gc == null || gc.DataSource == null) return null;
				return gc.BoundList;
			}
		}
		PropertyDescriptorCollection ItemProperties
		{
			get
			{
				return DataSourceHelper.GetItemProperties(DataList);
			}
		}
		PropertyDescriptor FindProperty(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName)) return null;
			var props = ItemProperties;
			return props.Find(fieldName, false) ?? props.Find(fieldName, true);
		}
		protected internal Type GetColumnType(GridColumn column)
		{
			var p = FindProperty(column.FieldName);
			if (p != null) return p.PropertyType;
			switch (column.UnboundType)
			{
				case UnboundColumnType.Boolean: return typeof(bool);
				case UnboundColumnType.DateTime: return typeof(DateTime);
				case UnboundColumnType.Decimal: return typeof(decimal);
				case UnboundColumnType.Integer: return typeof(int);
				case UnboundColumnType.String: return typeof(string);
				default: return typeof(object);
			}
		}

		#region Rows and values
		/// <summary>
		/// In this stub RowCount and DataRowCount are both the list's item count. In a grouped
		/// DevExpress grid view, RowCount also counts group rows and DataRowCount leaves them out.
		/// </summary>
		public int RowCount { get { var l = DataList; return l == null ? 0 : l.Count; } }
		public int DataRowCount { get { return RowCount; } }
		/// <summary>
		/// Only handles from 0 to RowCount - 1 are valid in this stub. In DevExpress, negative
		/// handles are valid too: group rows have them, and so does the new item row
		/// (GridControl.NewItemRowHandle).
		/// </summary>
		public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < RowCount; }
		public int GetRowHandle(int listSourceRowIndex) { return MapRow(listSourceRowIndex, true); }
		public int GetDataSourceRowIndex(int rowHandle) { return IsValidRowHandle(rowHandle) ? MapRow(rowHandle, false) : -1; }
		/// <summary>A row's index in the other order: the view sorts the DataView it shows (ApplySortInfo), and the data source's order is that of the same rows unsorted.</summary>
		int MapRow(int index, bool toHandle)
		{
			var dv = DataList as DataView;
			if (dv == null || dv.Sort.Length == 0) return IsValidRowHandle(index) ? index : InvalidRowHandle;
			using (var source = new DataView(dv.Table, dv.RowFilter, "", dv.RowStateFilter))
			{
				DataView from = toHandle ? source : dv, to = toHandle ? dv : source;
				if (index < 0 || index >= from.Count) return InvalidRowHandle;
				for (int i = 0; i < to.Count; i++) if (to[i].Row == from[index].Row) return i;
				return InvalidRowHandle;
			}
		}
		/// <summary>The data object of a row (a DataRowView for table sources).</summary>
		public object GetRow(int rowHandle) { var l = DataList; return l != null && rowHandle >= 0 && rowHandle < l.Count ? l[rowHandle] : null; }
		public DataRow GetDataRow(int rowHandle) { var r = GetRow(rowHandle); return r is DataRowView v ? v.Row : r as DataRow; }
		public object GetFocusedRow() { return GetRow(FocusedRowHandle); }
		public object GetRowCellValue(int rowHandle, string fieldName) { var c = Columns.ColumnByFieldName(fieldName); return c != null ? GetRowCellValue(rowHandle, c) : GetFieldValue(GetRow(rowHandle), fieldName); }
		/// <summary>A cell value: the row's field, or for unbound columns the value kept or given by CustomUnboundColumnData.</summary>
		public object GetRowCellValue(int rowHandle, GridColumn column)
		{
			var row = GetRow(rowHandle);
			if (row == null || column == null) return null;
			if (FindProperty(column.FieldName) != null) return GetFieldValue(row, column.FieldName);
			// Values written to a column whose field the rows lack are kept here by item and
			// column until the data source changes, and CustomUnboundColumnData may then replace
			// them. DevExpress keeps no unbound values: it reads them only from
			// CustomUnboundColumnData. It also raises that event only for columns whose
			// UnboundType is not Bound, while this stub raises it for any column whose field is
			// missing.
			object kept;
			unboundValues.TryGetValue(Tuple.Create(row, column), out kept);
			if (CustomUnboundColumnData != null)
			{
				var e = new CustomColumnDataEventArgs(column, rowHandle, row, kept, true);
				CustomUnboundColumnData(this, e);
				return e.Value;
			}
			return kept;
		}
		object GetFieldValue(object row, string fieldName)
		{
			if (row == null || string.IsNullOrEmpty(fieldName)) return null;
			var p = FindProperty(fieldName) ?? TypeDescriptor.GetProperties(row).Find(fieldName, true);
			return p == null ? null : p.GetValue(row);
		}
		public void SetRowCellValue(int rowHandle, string fieldName, object value) { var c = Columns.ColumnByFieldName(fieldName); if (c != null) SetRowCellValue(rowHandle, c, value); else SetFieldValue(rowHandle, fieldName, value); }
		/// <summary>Writes a cell value to the row and raises CellValueChanged.</summary>
		public void SetRowCellValue(int rowHandle, GridColumn column, object value)
		{
			var row = GetRow(rowHandle);
			if (row == null || column == null) return;
			if (FindProperty(column.FieldName) != null) SetFieldValue(rowHandle, column.FieldName, value);
			else
			{
				unboundValues[Tuple.Create(row, column)] = value;
				CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, rowHandle, row, value, false));
			}
			RefreshRow(rowHandle);
			OnCellValueChanged(new CellValueChangedEventArgs(rowHandle, column, value));
		}
		void SetFieldValue(int rowHandle, string fieldName, object value)
		{
			var row = GetRow(rowHandle);
			var p = FindProperty(fieldName);
			if (row == null || p == null || p.IsReadOnly) return;
			if (value == null && row is DataRowView) value = DBNull.Value;
			var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
			if (value != null && value != DBNull.Value && !t.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
			{
				try { value = Convert.ChangeType(value, t); } catch (FormatException) { } catch (InvalidCastException) { }
			}
			p.SetValue(row, value);
			if (row is DataRowView drv && drv.IsEdit) drv.EndEdit();
		}
		protected virtual void OnCellValueChanged(CellValueChangedEventArgs e) { CellValueChanged?.Invoke(this, e); }
		public object GetFocusedRowCellValue(GridColumn column) { return GetRowCellValue(FocusedRowHandle, column); }
		public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(FocusedRowHandle, fieldName); }
		public void SetFocusedRowCellValue(GridColumn column, object value) { SetRowCellValue(FocusedRowHandle, column, value); }
		public void SetFocusedRowCellValue(string fieldName, object value) { SetRowCellValue(FocusedRowHandle, fieldName, value); }
		public object GetFocusedValue() { return activeEditor != null ? activeEditor.EditValue : GetRowCellValue(FocusedRowHandle, FocusedColumn); }
		public void SetFocusedValue(object value)
		{
			if (activeEditor != null) activeEditor.EditValue = value;
			else SetRowCellValue(FocusedRowHandle, FocusedColumn, value);
		}
		/// <summary>The text a cell shows: its editor's text for the value, as CustomColumnDisplayText leaves it.</summary>
		public string GetRowCellDisplayText(int rowHandle, GridColumn column)
		{
			if (column == null) return "";
			var value = GetRowCellValue(rowHandle, column);
			var edit = GetRowCellRepositoryItem(rowHandle, column);
			string text = edit != null ? edit.GetDisplayText(value) : (value == null || value == DBNull.Value ? "" : value.ToString());
			if (CustomColumnDisplayText != null)
			{
				var e = new CustomColumnDisplayTextEventArgs(rowHandle, column, value, text);
				CustomColumnDisplayText(this, e);
				text = e.DisplayText;
			}
			return text ?? "";
		}
		public string GetRowCellDisplayText(int rowHandle, string fieldName) { return GetRowCellDisplayText(rowHandle, Columns.ColumnByFieldName(fieldName)); }
		public string GetFocusedRowCellDisplayText(GridColumn column) { return GetRowCellDisplayText(FocusedRowHandle, column); }
		public string GetFocusedRowCellDisplayText(string fieldName) { return GetRowCellDisplayText(FocusedRowHandle, fieldName); }
		public string GetFocusedDisplayText() { return GetRowCellDisplayText(FocusedRowHandle, FocusedColumn); }
		/// <summary>The editor settings of a cell: the column's, or what CustomRowCellEdit gives.</summary>
		public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
		{
			var item = column.ColumnEdit;
			if (CustomRowCellEdit != null)
			{
				var e = new CustomRowCellEditEventArgs(rowHandle, column, item);
				CustomRowCellEdit(this, e);
				item = e.RepositoryItem;
			}
			return item;
		}
		public void PopulateColumns()
		{
			building = true;
			try
			{
				Columns.Clear();
				int i = 0;
				foreach (PropertyDescriptor p in ItemProperties)
				{
					if (typeof(IList).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(byte[])) continue;
					Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.DisplayName, Name = "col" + p.Name, VisibleIndex = p.IsBrowsable ? i++ : -1 });
				}
			}
			finally { building = false; }
			if (Columns.Count > 0) LayoutChanged(); // items with no properties to show give no columns to lay out (nor to populate again)
		}
		public void AddNewRow()
		{
			var l = DataList as IBindingList;
			if (l == null || !l.AllowNew) return;
			// The item is added to the list and ended at once, so the added row gets an ordinary
			// list index as its handle. In DevExpress, the row AddNewRow adds has the handle
			// GridControl.NewItemRowHandle until it is posted, for example with UpdateCurrentRow.
			var item = l.AddNew();
			int handle = l.IndexOf(item);
			if (handle < 0) handle = l.Count - 1;
			OnInitNewRow(handle);
			if (item is IEditableObject eo) eo.EndEdit();
			if (grid != null && grid.Rows.Count > l.Count + (grid.AllowUserToAddRows ? 1 : 0)) RefreshData(); // Mono's table view tells its ended new row as added once more: the grid showed it twice
			newRow = ItemOf(GetRow(handle));
			FocusedRowHandle = handle;
		}
		protected virtual void OnInitNewRow(int rowHandle) { InitNewRow?.Invoke(this, new Grid.InitNewRowEventArgs(rowHandle)); }
		public void DeleteRow(int rowHandle)
		{
			var l = DataList;
			if (l == null || !IsValidRowHandle(rowHandle)) return;
			var row = l[rowHandle];
			if (row is DataRowView drv) drv.Delete(); else l.RemoveAt(rowHandle);
			if (focusedRowHandle >= RowCount) FocusedRowHandle = RowCount - 1; // the focus goes to a row that is left
			RowCountChanged?.Invoke(this, EventArgs.Empty);
		}
		public void DeleteSelectedRows() { foreach (int h in GetSelectedRows().OrderByDescending(h => h)) DeleteRow(h); }
		public virtual void RefreshRow(int rowHandle) { if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count) grid.InvalidateRow(rowHandle); }
		public override void RefreshData()
		{
			var gc = GridControl;
			if (gc != null && gc.DataSource != null && gc.BindingContext != null)
			{
				try { (gc.BindingContext[gc.DataSource, gc.DataMember] as CurrencyManager)?.Refresh(); } catch (ArgumentException) { }
			}
			grid?.Invalidate();
		}
		#endregion

		#region Focus and selection
		public int FocusedRowHandle
		{
			get { return focusedRowHandle; }
			set
			{
				if (!IsValidRowHandle(value)) value = RowCount > 0 && value != InvalidRowHandle ? Math.Max(0, Math.Min(value, RowCount - 1)) : InvalidRowHandle;
				if (grid != null && value >= 0 && value < grid.Rows.Count)
				{
					var col = focusedColumn != null ? FindGridColumn(focusedColumn) : null;
					var cell = col != null ? grid.Rows[value].Cells[col.Index] : grid.Rows[value].Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
					if (cell != null) { try { grid.CurrentCell = cell; } catch (InvalidOperationException) { } }
					if (!OptionsSelection.MultiSelect) { grid.ClearSelection(); grid.Rows[value].Selected = true; }
				}
				SetFocusedRow(value);
			}
		}
		void SetFocusedRow(int value)
		{
			if (value == focusedRowHandle) return;
			int prev = focusedRowHandle;
			focusedRowHandle = value;
			if (!suppressFocusEvents) OnFocusedRowChanged(new FocusedRowChangedEventArgs(prev, value));
		}
		protected virtual void OnFocusedRowChanged(FocusedRowChangedEventArgs e) { FocusedRowChanged?.Invoke(this, e); }
		public GridColumn FocusedColumn
		{
			get { return focusedColumn ?? (IsValidRowHandle(focusedRowHandle) ? VisibleColumns.FirstOrDefault() : null); } // a focused row's cell is in the first column until another is focused
			set
			{
				if (value != null && grid != null && focusedRowHandle >= 0 && focusedRowHandle < grid.Rows.Count)
				{
					var col = FindGridColumn(value);
					if (col != null) { try { grid.CurrentCell = grid.Rows[focusedRowHandle].Cells[col.Index]; } catch (InvalidOperationException) { } }
				}
				SetFocusedColumn(value);
			}
		}
		void SetFocusedColumn(GridColumn value)
		{
			if (value == focusedColumn) return;
			var prev = focusedColumn;
			focusedColumn = value;
			FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, value));
		}
		public void MoveFirst() { FocusedRowHandle = 0; }
		public void MoveLast() { FocusedRowHandle = RowCount - 1; }
		public void MoveNext() { if (focusedRowHandle < RowCount - 1) FocusedRowHandle = focusedRowHandle + 1; }
		public void MovePrev() { if (focusedRowHandle > 0) FocusedRowHandle = focusedRowHandle - 1; }
		/// <summary>The selected rows; the focused row when none is selected.</summary>
		public int[] GetSelectedRows()
		{
			if (grid != null && grid.SelectedRows.Count > 0)
				return grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(IsValidRowHandle).OrderBy(i => i).ToArray();
			if (grid != null && grid.SelectedCells.Count > 0)
				return grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Where(IsValidRowHandle).Distinct().OrderBy(i => i).ToArray();
			return IsValidRowHandle(focusedRowHandle) ? new[] { focusedRowHandle } : new int[0];
		}
		public int SelectedRowsCount { get { return GetSelectedRows().Length; } }
		public bool IsRowSelected(int rowHandle) { return GetSelectedRows().Contains(rowHandle); }
		public void SelectRow(int rowHandle) { if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count) grid.Rows[rowHandle].Selected = true; }
		public void UnselectRow(int rowHandle) { if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count) grid.Rows[rowHandle].Selected = false; }
		public void ClearSelection() { grid?.ClearSelection(); }
		public void SelectAll() { if (OptionsSelection.MultiSelect) grid?.SelectAll(); }
		public int TopRowIndex
		{
			get { return grid == null ? 0 : Math.Max(0, grid.FirstDisplayedScrollingRowIndex); }
			set { if (grid != null && value >= 0 && value < grid.Rows.Count) grid.FirstDisplayedScrollingRowIndex = value; }
		}
		public void MakeRowVisible(int rowHandle) { if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count && !grid.Rows[rowHandle].Displayed) grid.FirstDisplayedScrollingRowIndex = rowHandle; }
		/// <summary>
		/// The invalidate argument is ignored in this stub. In DevExpress it tells whether the view
		/// is redrawn after the row is scrolled into view.
		/// </summary>
		public void MakeRowVisible(int rowHandle, bool invalidate) { MakeRowVisible(rowHandle); }
		#endregion

		#region Sorting and filtering
		public void ClearSorting()
		{
			foreach (GridColumn c in Columns) { c.SortIndex = -1; }
			var l = DataList;
			if (l is DataView dv) dv.Sort = "";
			else if (l is IBindingList bl && bl.SupportsSorting) bl.RemoveSort();
		}
		protected internal void ApplySort(GridColumn column)
		{
			// The column argument is ignored. Every call applies the whole sort list again, from
			// SortInfo or from the columns' SortIndex.
			if (IsLoading) return;
			ApplySortInfo();
		}
		protected internal void ApplySortInfo()
		{
			var l = DataList;
			var keys = new List<Tuple<string, ColumnSortOrder>>();
			if (SortInfo.Count > 0) foreach (GridColumnSortInfo s in SortInfo) keys.Add(Tuple.Create(s.Column.FieldName, s.SortOrder));
			else foreach (GridColumn c in Columns.Cast<GridColumn>().Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex)) keys.Add(Tuple.Create(c.FieldName, c.SortOrder));
			keys.RemoveAll(k => FindProperty(k.Item1) == null);
			// Sorting here writes the Sort of the DataView that the grid is bound to, so the
			// source's own row order changes with the view, and row handles are indexes in that
			// sorted order (MapRow converts between the two orders). DevExpress sorts in its own
			// data layer and leaves the DataView's Sort unchanged.
			if (l is DataView dv)
			{
				dv.Sort = string.Join(", ", keys.Select(k => "[" + k.Item1.Replace("]", "\\]") + "]" + (k.Item2 == ColumnSortOrder.Descending ? " DESC" : " ASC")));
			}
			else if (l is IBindingList bl && bl.SupportsSorting && keys.Count > 0)
			{
				// A list that is not a DataView is sorted by the first key only, because
				// IBindingList.ApplySort takes one property. DevExpress sorts any list by all of
				// its sorted columns.
				bl.ApplySort(FindProperty(keys[0].Item1), keys[0].Item2 == ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
			}
		}
		void ApplyFilter()
		{
			string expr = ActiveFilter.Expression;
			if (activeFilterString.Length > 0) expr = expr.Length > 0 ? "(" + expr + ") AND (" + activeFilterString + ")" : activeFilterString;
			if (!ActiveFilterEnabled) expr = "";
			var l = DataList;
			try
			{
				// The filter is written to the DataView's RowFilter or to the list's Filter, so it
				// must be in DataTable expression syntax, and an expression the list rejects
				// raises no error. DevExpress filters in its own data layer with criteria
				// operators and leaves the source's RowFilter unchanged.
				if (l is DataView dv) dv.RowFilter = expr;
				else if (l is IBindingListView blv && blv.SupportsFiltering) { if (expr.Length > 0) blv.Filter = expr; else blv.RemoveFilter(); }
			}
			catch (EvaluateException) { }
			catch (SyntaxErrorException) { }
			ColumnFilterChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>Takes the column layout (copies of its columns, with their editors and options) and the data settings (sorting and filtering) of another view.</summary>
		public override void SynchronizeData(BaseView view)
		{
			var source = view as ColumnView;
			if (source == null || source == this) return;
			BeginUpdate();
			try
			{
				Columns.Clear();
				foreach (GridColumn s in source.Columns) Columns.Add(s.Copy());
				if (focusedColumn != null && !Columns.Contains(focusedColumn)) focusedColumn = null;
				ActiveFilter.Clear();
				foreach (ViewColumnFilterInfo f in source.ActiveFilter)
				{
					var c = Columns.ColumnByFieldName(f.Column.FieldName);
					if (c != null) ActiveFilter.Add(new ViewColumnFilterInfo(c, f.Filter));
				}
				ActiveFilterEnabled = source.ActiveFilterEnabled;
				activeFilterString = source.activeFilterString;
			}
			finally { EndUpdate(); }
			ApplySortInfo();
			ApplyFilter();
		}
		#endregion

		#region Editing
		public override bool IsEditing { get { return activeEditor != null || (grid != null && grid.IsCurrentCellInEditMode); } }
		public override BaseEdit ActiveEditor { get { return activeEditor; } }
		bool CanEdit(GridColumn column)
		{
			return OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
		}
		bool IsReadOnly(GridColumn c, DataGridViewColumn col) { return !CanEdit(c) || (FindProperty(c.FieldName) == null && c.UnboundType == UnboundColumnType.Bound && !(col is DataGridViewCheckBoxColumn)); }
		/// <summary>Applies a column's changed edit options to the column shown, as the suite's: a new layout would lose the grid's current cell.</summary>
		internal bool UpdateReadOnly(GridColumn column)
		{
			var col = building ? null : FindGridColumn(column);
			if (col != null) col.ReadOnly = IsReadOnly(column, col);
			return col != null;
		}
		public override void ShowEditor()
		{
			if (grid == null || grid.CurrentCell == null) return;
			editorAsked = true; // the editor opens at once, as the suite's: the caller goes on to its ActiveEditor
			try { grid.BeginEdit(true); } finally { editorAsked = false; }
		}
		/// <summary>Opens an editor over the focused cell, made from the cell's repository item.</summary>
		bool OpenEditor(int rowHandle, GridColumn column)
		{
			if (activeEditor != null && editorRow == rowHandle && editorColumn == column) return true; // already open: a typed key's down and its character both begin the edit
			CloseEditor();
			SetFocusedColumn(column); // the cell edited is the focused one, whose column the editor's checks read
			var showing = new CancelEventArgs();
			ShowingEditor?.Invoke(this, showing);
			if (showing.Cancel) return false;
			var item = GetRowCellRepositoryItem(rowHandle, column);
			if (CustomRowCellEditForEditing != null)
			{
				var e = new CustomRowCellEditEventArgs(rowHandle, column, item);
				CustomRowCellEditForEditing(this, e);
				item = e.RepositoryItem;
			}
			var edit = item != null ? item.CreateEditor() : new TextEdit();
			if (item != null && edit.Properties != item) edit.Properties.Assign(item);
			var dgvCol = FindGridColumn(column);
			if (dgvCol == null) return false;
			var r = grid.GetCellDisplayRectangle(dgvCol.Index, rowHandle, false);
			edit.Properties.BorderStyle = BorderStyles.NoBorder;
			edit.Bounds = r;
			edit.EditValue = GetRowCellValue(rowHandle, column);
			edit.IsModified = false;
			editorRow = rowHandle; editorColumn = column; activeEditor = edit;
			edit.EditValueChanged += (s, e) => { if (activeEditor == edit) CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, edit.EditValue)); };
			edit.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter && !(edit is MemoEdit)) { CloseEditor(); grid.Focus(); e.Handled = true; }
				else if (e.KeyCode == Keys.Escape) { CancelUpdateCurrentRow(); grid.Focus(); e.Handled = true; }
			};
			foreach (Control c in edit.Controls) c.PreviewKeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) e.IsInputKey = true; }; // Escape is the cell's, not the form's Cancel
			edit.Leave += (s, e) => { if (activeEditor == edit) CloseEditor(); };
			grid.Controls.Add(edit);
			edit.Focus();
			if (OptionsBehavior.AutoSelectAllInEditor) edit.SelectAll();
			ShownEditor?.Invoke(this, EventArgs.Empty);
			return true;
		}
		/// <summary>Posts the editor's value (if valid) and closes it.</summary>
		public override void CloseEditor() { if (PostEditor()) HideEditor(); }
		public override bool PostEditor()
		{
			if (grid != null && grid.IsCurrentCellInEditMode) return grid.EndEdit();
			var edit = activeEditor;
			if (edit == null) return true;
			if (refusing) return false; // the value was refused in this input (a click moves the focus, then the cell): nothing is posted, nor told again
			var value = edit.EditValue;
			var e = new BaseContainerValidateEditorEventArgs(value);
			ValidatingEditor?.Invoke(this, e);
			if (!e.Valid)
			{
				edit.ErrorText = e.ErrorText;
				refusing = true;
				MessageBox.Show(grid.FindForm(), e.ErrorText, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); // the grid tells the check's message and keeps the cell in edit to correct it
				edit.Focus();
				grid.BeginInvoke((Action)(() => refusing = false));
				return false;
			}
			if (newRow != null && ItemOf(GetRow(editorRow)) == newRow) newRow = null;
			if (!Equals(e.Value, GetRowCellValue(editorRow, editorColumn)))
				SetRowCellValue(editorRow, editorColumn, e.Value);
			if (grid.AllowUserToAddRows && editorRow == grid.NewRowIndex && RowCount == grid.Rows.Count)
			{
				// the row is the item Mono's grid added to the list as its new-item row was entered, which it ends only at an edit of its own
				// cell: the item is kept, and a fresh new-item row shows under it
				(DataList as ICancelAddNew)?.EndNew(editorRow);
				grid.AllowUserToAddRows = false;
				grid.AllowUserToAddRows = true;
			}
			return true;
		}
		/// <summary>Closes the editor unposted; a row added that got no value goes again.</summary>
		public override void CancelUpdateCurrentRow()
		{
			int row = editorRow != InvalidRowHandle ? editorRow : FocusedRowHandle;
			HideEditor();
			if (newRow != null && ItemOf(GetRow(row)) == newRow) { newRow = null; DeleteRow(row); }
		}
		public override void HideEditor()
		{
			if (grid != null && grid.IsCurrentCellInEditMode) grid.CancelEdit();
			var edit = activeEditor;
			if (edit == null) return;
			activeEditor = null; editorColumn = null; editorRow = InvalidRowHandle;
			bool focused = edit.ContainsFocus;
			grid?.Controls.Remove(edit);
			edit.Dispose();
			if (focused) grid?.Focus(); // the grid keeps the focus its editor had
			HiddenEditor?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Display in the grid
		protected DataGridView Grid { get { return grid; } }
		DataGridViewColumn FindGridColumn(GridColumn column)
		{
			if (grid == null) return null;
			foreach (DataGridViewColumn c in grid.Columns) if (c.Tag == column) return c;
			return null;
		}
		GridColumn ColumnOf(int dgvColumnIndex) { return grid != null && dgvColumnIndex >= 0 && dgvColumnIndex < grid.Columns.Count ? grid.Columns[dgvColumnIndex].Tag as GridColumn : null; }
		public List<GridColumn> VisibleColumns { get { return Columns.Cast<GridColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }
		protected internal override void Attach(DataGridView g)
		{
			grid = g;
			g.CellFormatting += OnCellFormatting;
			g.CellPainting += OnCellPainting;
			g.CellBeginEdit += OnCellBeginEdit;
			g.CellValueChanged += OnGridCellValueChanged;
			g.CurrentCellDirtyStateChanged += OnDirtyStateChanged;
			g.CellContentClick += OnDirtyStateChanged; // Mono's grid tells no ticked check box dirty: it is committed as it is ticked
			g.CurrentCellChanged += OnCurrentCellChanged;
			g.SelectionChanged += OnGridSelectionChanged;
			g.DataError += OnDataError;
			g.DataBindingComplete += OnDataBindingComplete;
			g.Scroll += (s, e) => CloseEditor();
			g.CellLeave += (s, e) => CloseEditor(); // the editor's value is posted before the grid moves to another cell
			g.ColumnWidthChanged += OnColumnWidthChanged;
			g.Click += OnGridClick;
			g.DoubleClick += OnGridDoubleClick;
			g.MouseDown += OnGridMouseDown;
			g.MouseUp += OnGridMouseUp;
			g.MouseMove += OnGridMouseMove;
			g.KeyDown += OnGridKeyDown;
			g.KeyUp += OnGridKeyUp;
			g.KeyPress += OnGridKeyPress;
			g.GotFocus += OnGridGotFocus;
			g.LostFocus += OnGridLostFocus;
			g.DefaultValuesNeeded += OnDefaultValuesNeeded;
			g.RowLeave += OnGridRowLeave;
			g.Leave += OnGridLeave;
			LayoutChanged();
			OnDataSourceChanged();
		}
		protected internal override void Detach(DataGridView g)
		{
			HideEditor();
			g.CellFormatting -= OnCellFormatting;
			g.CellPainting -= OnCellPainting;
			g.CellBeginEdit -= OnCellBeginEdit;
			g.CellValueChanged -= OnGridCellValueChanged;
			g.CurrentCellDirtyStateChanged -= OnDirtyStateChanged;
			g.CellContentClick -= OnDirtyStateChanged;
			g.CurrentCellChanged -= OnCurrentCellChanged;
			g.SelectionChanged -= OnGridSelectionChanged;
			g.DataError -= OnDataError;
			g.DataBindingComplete -= OnDataBindingComplete;
			g.ColumnWidthChanged -= OnColumnWidthChanged;
			g.Click -= OnGridClick;
			g.DoubleClick -= OnGridDoubleClick;
			g.MouseDown -= OnGridMouseDown;
			g.MouseUp -= OnGridMouseUp;
			g.MouseMove -= OnGridMouseMove;
			g.KeyDown -= OnGridKeyDown;
			g.KeyUp -= OnGridKeyUp;
			g.KeyPress -= OnGridKeyPress;
			g.GotFocus -= OnGridGotFocus;
			g.LostFocus -= OnGridLostFocus;
			g.DefaultValuesNeeded -= OnDefaultValuesNeeded;
			g.RowLeave -= OnGridRowLeave;
			g.Leave -= OnGridLeave;
			g.Columns.Clear();
			grid = null;
		}
		void OnGridClick(object s, EventArgs e) { RaiseClick(e); }
		void OnGridDoubleClick(object s, EventArgs e) { RaiseDoubleClick(e); }
		void OnGridMouseDown(object s, MouseEventArgs e) { RaiseMouseDown(e); }
		void OnGridMouseUp(object s, MouseEventArgs e) { RaiseMouseUp(e); }
		void OnGridMouseMove(object s, MouseEventArgs e) { RaiseMouseMove(e); }
		void OnGridKeyDown(object s, KeyEventArgs e) { RaiseKeyDown(e); }
		void OnGridKeyUp(object s, KeyEventArgs e) { RaiseKeyUp(e); }
		void OnGridKeyPress(object s, KeyPressEventArgs e)
		{
			RaiseKeyPress(e);
			if (!e.Handled && !char.IsControl(e.KeyChar) && grid.IsHandleCreated) grid.BeginInvoke(() => { if (activeEditor is TextEdit edit) edit.SelectedText = e.KeyChar.ToString(); }); // the key typed on a cell is the first of its editor's text
		}
		void OnGridGotFocus(object s, EventArgs e) { RaiseGotFocus(e); }
		void OnGridLostFocus(object s, EventArgs e) { RaiseLostFocus(e); }
		void OnDefaultValuesNeeded(object s, DataGridViewRowEventArgs e) { OnInitNewRow(e.Row.Index); }
		// Mono's grid adds an item to the list as its new-item row is entered, and keeps it as the row or the grid is left. An item still in
		// the new-item row got no value (PostEditor ends it): it is taken back, and the new-item row shows again.
		void OnGridRowLeave(object s, DataGridViewCellEventArgs e) { CancelNewItem(e.RowIndex); }
		void OnGridLeave(object s, EventArgs e) { if (activeEditor == null && grid.CurrentCell != null) CancelNewItem(grid.CurrentCell.RowIndex); }
		void CancelNewItem(int rowHandle)
		{
			if (!grid.AllowUserToAddRows || rowHandle != grid.NewRowIndex || !IsValidRowHandle(rowHandle)) return;
			(DataList as ICancelAddNew)?.CancelNew(rowHandle);
			grid.AllowUserToAddRows = false;
			grid.AllowUserToAddRows = true;
		}
		static object ItemOf(object row) { return row is DataRowView v ? v.Row : row; }
		void OnDataError(object sender, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; }
		void OnColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) { var c = e.Column.Tag as GridColumn; if (c != null && !building) { building = true; try { c.Width = e.Column.Width; } finally { building = false; } } }
		/// <summary>Applies the view's settings to the DataGridView.</summary>
		protected virtual void ApplyViewOptions(DataGridView g)
		{
			g.MultiSelect = OptionsSelection.MultiSelect;
			g.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			g.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
		}
		public override void LayoutChanged()
		{
			if (grid == null || IsLoading || building) return;
			HideEditor();
			building = true;
			suppressFocusEvents = true;
			try
			{
				grid.SuspendLayout();
				grid.AutoGenerateColumns = false;
				if (grid.CurrentCell != null) grid.CurrentCell = null; // no current cell is left at a column that goes
				grid.Columns.Clear();
				grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None; // columns are filled once all are added (Mono's fill fails on a half-built set)
				foreach (var c in VisibleColumns)
				{
					var type = GetColumnType(c);
					var item = c.ColumnEdit;
					DataGridViewColumn col;
					if (item is RepositoryItemCheckEdit ce || (item == null && (type == typeof(bool) || type == typeof(bool?))))
					{
						var cc = new DataGridViewCheckBoxColumn();
						var chk = item as RepositoryItemCheckEdit;
						if (chk != null) { cc.CellTemplate = new CheckEditCell(); cc.TrueValue = chk.ValueChecked; cc.FalseValue = chk.ValueUnchecked; cc.IndeterminateValue = chk.ValueGrayed; cc.ThreeState = chk.AllowGrayed; }
						col = cc;
					}
					else if (item is RepositoryItemPictureEdit || (item == null && typeof(Image).IsAssignableFrom(type)))
						col = new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Zoom };
					else col = new DataGridViewTextBoxColumn();
					var prop = FindProperty(c.FieldName); // a column whose field name names a field of the rows is bound, whatever its UnboundType, as the suite's
					if (prop != null && prop.IsBrowsable) col.DataPropertyName = prop.Name; // the grid binds browsable fields only: the view reads and writes the others
					col.Name = string.IsNullOrEmpty(c.Name) ? c.FieldName : c.Name;
					col.HeaderText = c.OptionsColumn.ShowCaption ? c.GetCaption() : "";
					col.Width = Math.Max(c.Width, c.OptionsColumn.FixedWidth ? c.MinWidth : 5); // a fixed-width column is no narrower than its MinWidth, as the suite's
					col.MinimumWidth = Math.Max(2, Math.Min(c.MinWidth, col.Width));
					col.ReadOnly = IsReadOnly(c, col);
					col.SortMode = c.OptionsColumn.AllowSort != DefaultBoolean.False && col.DataPropertyName.Length > 0 ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
					col.Resizable = c.OptionsColumn.AllowSize && !c.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
					col.Frozen = c.Fixed == FixedStyle.Left;
					if (col.Frozen || c.OptionsColumn.FixedWidth) col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None; // a fixed or fixed-width column keeps its width under the view's auto width
					col.ToolTipText = c.ToolTip;
					ApplyAppearance(c.AppearanceCell, col.DefaultCellStyle);
					ApplyAppearance(c.AppearanceHeader, col.HeaderCell.Style);
					col.Tag = c;
					grid.Columns.Add(col);
				}
				ApplyViewOptions(grid);
				grid.ResumeLayout();
			}
			finally { building = false; suppressFocusEvents = false; }
		}
		protected static void ApplyAppearance(AppearanceObject a, DataGridViewCellStyle style)
		{
			if (a.Options.UseBackColor) style.BackColor = a.BackColor;
			if (a.Options.UseForeColor) style.ForeColor = a.ForeColor;
			if (a.Options.UseFont) style.Font = a.Font;
			switch (a.TextOptions.HAlignment)
			{
				case HorzAlignment.Center: style.Alignment = DataGridViewContentAlignment.MiddleCenter; break;
				case HorzAlignment.Far: style.Alignment = DataGridViewContentAlignment.MiddleRight; break;
				case HorzAlignment.Near: style.Alignment = DataGridViewContentAlignment.MiddleLeft; break;
			}
			if (a.TextOptions.WordWrap == WordWrap.Wrap) style.WrapMode = DataGridViewTriState.True;
		}
		protected internal override void OnDataSourceChanged()
		{
			unboundValues.Clear();
			HideEditor();
			if (grid != null && Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns && GridControl?.DataSource != null) PopulateColumns(); // a view with no columns of its own shows the source's fields
			else if (grid != null) LayoutChanged();
			ApplySortInfo();
			ApplyFilter();
			SetFocusedRow(grid != null && grid.CurrentCell != null ? grid.CurrentCell.RowIndex : (RowCount > 0 ? 0 : InvalidRowHandle));
			RaiseDataSourceChanged(EventArgs.Empty);
		}
		void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			if (!OptionsSelection.MultiSelect && grid.CurrentCell != null) { grid.ClearSelection(); grid.Rows[grid.CurrentCell.RowIndex].Selected = true; }
			SetFocusedRow(grid.CurrentCell != null ? grid.CurrentCell.RowIndex : (RowCount > 0 ? Math.Min(Math.Max(focusedRowHandle, 0), RowCount - 1) : InvalidRowHandle));
			RowCountChanged?.Invoke(this, EventArgs.Empty);
		}
		void OnCurrentCellChanged(object sender, EventArgs e)
		{
			if (building) return;
			var cell = grid.CurrentCell;
			if (cell == null) return;
			SetFocusedRow(cell.RowIndex);
			SetFocusedColumn(ColumnOf(cell.ColumnIndex));
		}
		// the row the selection moved to is the grid's current row
		void OnGridSelectionChanged(object sender, EventArgs e) { if (!building) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, grid.CurrentCell != null ? grid.CurrentCell.RowIndex : InvalidRowHandle)); }
		void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			var column = ColumnOf(e.ColumnIndex);
			if (column == null || e.RowIndex < 0) return;
			int row = e.RowIndex;
			var dataPropertyName = grid.Columns[e.ColumnIndex].DataPropertyName;
			object value = string.IsNullOrEmpty(dataPropertyName) ? GetRowCellValue(row, column) : e.Value;
			if (grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn || grid.Columns[e.ColumnIndex] is DataGridViewImageColumn)
			{
				if (string.IsNullOrEmpty(dataPropertyName)) { e.Value = value; e.FormattingApplied = true; }
			}
			else
			{
				e.Value = GetRowCellDisplayText(row, column);
				e.FormattingApplied = true;
			}
			var appearance = RowStyleAppearance(row, column);
			if (appearance != null) ApplyAppearance(appearance, e.CellStyle);
		}
		/// <summary>Appearance given by the RowStyle/RowCellStyle handlers, or null.</summary>
		protected virtual AppearanceObject RowStyleAppearance(int rowHandle, GridColumn column)
		{
			if (RowCellStyle == null) return null;
			var appearance = new AppearanceObject();
			RowCellStyle(this, new RowCellStyleEventArgs(rowHandle, column, appearance));
			return appearance;
		}
		void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (CustomDrawCell == null || e.RowIndex < 0) return;
			var column = ColumnOf(e.ColumnIndex);
			if (column == null) return;
			var appearance = new AppearanceObject();
			appearance.BackColor = e.CellStyle.BackColor; appearance.ForeColor = e.CellStyle.ForeColor; appearance.Font = e.CellStyle.Font;
			appearance.Options.UseBackColor = false; appearance.Options.UseForeColor = false; appearance.Options.UseFont = false;
			const DataGridViewPaintParts background = DataGridViewPaintParts.Background | DataGridViewPaintParts.SelectionBackground | DataGridViewPaintParts.Border;
			e.Paint(e.ClipBounds, e.PaintParts & background); // the background before the handler, the content after it: what the handler draws stays
			e.Handled = true;
			using (var cache = new GraphicsCache(e.Graphics))
			{
				var args = new RowCellCustomDrawEventArgs(cache, e.CellBounds, appearance, e.RowIndex, column, GetRowCellValue(e.RowIndex, column), GetRowCellDisplayText(e.RowIndex, column));
				CustomDrawCell(this, args);
				if (args.Handled) return;
				if (appearance.Options.UseBackColor) { e.CellStyle.BackColor = appearance.BackColor; e.Paint(e.ClipBounds, e.PaintParts & (DataGridViewPaintParts.Background | DataGridViewPaintParts.Border)); }
				if (appearance.Options.UseForeColor) e.CellStyle.ForeColor = appearance.ForeColor;
				if (appearance.Options.UseFont) e.CellStyle.Font = appearance.Font;
				// the text is the handler's DisplayText: a blanked one draws nothing
				new DataGridViewCellPaintingEventArgs(grid, e.Graphics, e.ClipBounds, e.CellBounds, e.RowIndex, e.ColumnIndex, e.State, e.Value, e.FormattedValue is string ? args.DisplayText : e.FormattedValue, e.ErrorText, e.CellStyle, e.AdvancedBorderStyle, e.PaintParts).Paint(e.ClipBounds, e.PaintParts & ~background);
			}
		}
		void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			var column = ColumnOf(e.ColumnIndex);
			if (column == null) return;
			if (grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
			{
				var showing = new CancelEventArgs();
				ShowingEditor?.Invoke(this, showing);
				e.Cancel = showing.Cancel;
				return;
			}
			e.Cancel = true;
			var row = e.RowIndex;
			if (editorAsked) OpenEditor(row, column);
			else if (grid.IsHandleCreated) grid.BeginInvoke((Action)(() => OpenEditor(row, column))); // a grid not yet shown opens no editor
		}
		void OnDirtyStateChanged(object sender, EventArgs e)
		{
			var cell = grid.CurrentCell;
			if (cell == null || !(grid.IsCurrentCellDirty || grid.IsCurrentCellInEditMode) || !(cell.OwningColumn is DataGridViewCheckBoxColumn)) return;
			var column = ColumnOf(cell.ColumnIndex);
			CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(cell.RowIndex, column, cell.EditedFormattedValue));
			var item = GetRowCellRepositoryItem(cell.RowIndex, column) as RepositoryItemCheckEdit;
			if (item != null) // the check edit toggled in the cell raises its item's CheckedChanged, with itself as the sender
				using (var edit = new CheckEdit())
				{
					var state = cell.EditedFormattedValue is CheckState ? (CheckState)cell.EditedFormattedValue : Equals(cell.EditedFormattedValue, true) ? CheckState.Checked : CheckState.Unchecked;
					edit.Checked = state != CheckState.Checked; // it starts at the other state (its item not yet assigned, so unheard): an untick is a change too
					edit.Properties.Assign(item);
					edit.CheckState = state;
				}
			grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}
		void OnGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (building || raisingValueChanged || e.RowIndex < 0) return; // a refresh in a CellValueChanged handler ends the cell's edit, and Mono's grid commits its value again: no new change
			var column = ColumnOf(e.ColumnIndex);
			if (column == null) return;
			var dgvCol = grid.Columns[e.ColumnIndex];
			object value = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (string.IsNullOrEmpty(dgvCol.DataPropertyName) && FindProperty(column.FieldName) != null) SetFieldValue(e.RowIndex, column.FieldName, value);
			else if (string.IsNullOrEmpty(dgvCol.DataPropertyName))
			{
				var row = GetRow(e.RowIndex);
				if (row != null) unboundValues[Tuple.Create(row, column)] = value;
			}
			else
			{
				var drv = GetRow(e.RowIndex) as DataRowView;
				if (drv != null && drv.IsEdit) drv.EndEdit();
			}
			raisingValueChanged = true;
			try { OnCellValueChanged(new CellValueChangedEventArgs(e.RowIndex, column, value)); }
			finally { raisingValueChanged = false; }
		}
		protected internal void BestFitColumn(GridColumn column)
		{
			var c = FindGridColumn(column);
			if (c != null) { c.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells; int w = c.Width; c.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet; c.Width = w; }
		}
		public void BestFitColumns() { foreach (var c in VisibleColumns) BestFitColumn(c); }
		#endregion
	}

	/// <summary>
	/// The check box cell of a check edit's column. Mono's check box cell shows and gives only booleans and check states, not
	/// the check edit's values: the row's ValueChecked, ValueUnchecked or ValueGrayed is shown as such, and a tick is given back as one.
	/// </summary>
	class CheckEditCell : DataGridViewCheckBoxCell
	{
		protected override object GetValue(int rowIndex)
		{
			var column = OwningColumn?.Tag as GridColumn;
			bool viewField = column != null && DataGridView != null && OwningColumn.DataPropertyName.Length == 0 && column.UnboundType == UnboundColumnType.Bound && column.View != null;
			object value = viewField ? column.View.GetRowCellValue(rowIndex, column) : base.GetValue(rowIndex); // a field the grid doesn't bind (not browsable) is the view's to read: Mono's check box cell shows its value as it is, unformatted
			if (Equals(value, TrueValue)) return ThreeState ? CheckState.Checked : true;
			if (Equals(value, FalseValue)) return ThreeState ? CheckState.Unchecked : false;
			return ThreeState && Equals(value, IndeterminateValue) ? CheckState.Indeterminate : value;
		}

		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			CheckState state = formattedValue is CheckState ? (CheckState)formattedValue : Equals(formattedValue, true) ? CheckState.Checked : CheckState.Unchecked;
			return state == CheckState.Checked ? TrueValue : state == CheckState.Unchecked ? FalseValue : IndeterminateValue;
		}
	}
}
