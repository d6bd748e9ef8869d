// Stand-in for DevExpress.XtraGrid.Views.Grid: the table view of a grid, its options, appearances, events and hit info.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
	public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
	public enum NewItemRowPosition { None, Top, Bottom }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

	/// <summary>View options of a table view.</summary>
	public class GridOptionsView : ColumnViewOptionsView
	{
		bool showIndicator = true, showColumnHeaders = true, columnAutoWidth = true, showHorz = true, showVert = true;
		NewItemRowPosition newItemRowPosition;
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; OnChanged(); } }
		public bool ShowColumnHeaders { get { return showColumnHeaders; } set { showColumnHeaders = value; OnChanged(); } }
		public bool ColumnAutoWidth { get { return columnAutoWidth; } set { columnAutoWidth = value; OnChanged(); } }
		public bool ShowHorizontalLines { get { return showHorz; } set { showHorz = value; OnChanged(); } }
		public bool ShowVerticalLines { get { return showVert; } set { showVert = value; OnChanged(); } }
		public bool ShowHorzLines { get { return ShowHorizontalLines; } set { ShowHorizontalLines = value; } }
		public bool ShowVertLines { get { return ShowVerticalLines; } set { ShowVerticalLines = value; } }
		public bool ShowFooter { get; set; }
		public bool ShowAutoFilterRow { get; set; }
		public bool ShowDetailButtons { get; set; } = true;
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
		public bool RowAutoHeight { get; set; }
		public GroupFooterShowMode GroupFooterShowMode { get; set; }
		public NewItemRowPosition NewItemRowPosition { get { return newItemRowPosition; } set { newItemRowPosition = value; OnChanged(); } }
	}

	/// <summary>Selection options of a table view.</summary>
	public class GridOptionsSelection : ColumnViewOptionsSelection
	{
		public GridMultiSelectMode MultiSelectMode { get; set; }
	}

	public class GridOptionsCustomization
	{
		public bool AllowFilter { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowGroup { get; set; } = true;
		public bool AllowColumnMoving { get; set; } = true;
		public bool AllowColumnResizing { get; set; } = true;
		public bool AllowRowSizing { get; set; }
	}

	public class GridOptionsMenu
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
		public bool EnableGroupPanelMenu { get; set; } = true;
	}

	public class GridOptionsNavigation
	{
		public bool UseTabKey { get; set; } = true;
		public bool AutoMoveRowFocus { get; set; } = true;
		public bool EnterMoveNextColumn { get; set; }
	}

	public class GridOptionsDetail
	{
		public bool EnableMasterViewMode { get; set; } = true;
		public bool SmartDetailExpand { get; set; } = true;
		public bool EnableDetailToolTip { get; set; }
		public bool ShowDetailTabs { get; set; } = true;
		public bool AllowZoomDetail { get; set; } = true;
		public DefaultBoolean SmartDetailExpandButtonMode { get; set; }
	}

	public class GridOptionsFilter : ColumnViewOptionsFilter
	{
	}

	/// <summary>Appearances of a table view's parts.</summary>
	public class GridViewAppearances
	{
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject GroupRow { get; } = new AppearanceObject();
		public AppearanceObject FooterPanel { get; } = new AppearanceObject();
	}

	public class InitNewRowEventArgs : EventArgs
	{
		public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
	}
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

	/// <summary>Lets the handler change the appearance of a whole row.</summary>
	public class RowStyleEventArgs : EventArgs
	{
		public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
		public int RowHandle { get; }
		public AppearanceObject Appearance { get; }
		public bool HighPriority { get; set; }
	}
	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

	public enum GridMenuType { User, Column, Group, Summary, Row }

	/// <summary>Raised on a right click before the context menu would show.</summary>
	public class PopupMenuShowingEventArgs : EventArgs
	{
		public PopupMenuShowingEventArgs(GridMenuType menuType, GridHitInfo hitInfo, Point point) { MenuType = menuType; HitInfo = hitInfo; Point = point; }
		public GridMenuType MenuType { get; }
		public GridHitInfo HitInfo { get; }
		public Point Point { get; }
		public bool Allow { get; set; } = true;
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	/// <summary>The table view: rows and columns, one row per data item.</summary>
	public class GridView : ColumnView
	{
		public GridView()
		{
			OptionsView.Changed += (s, e) => { if (Grid != null) ApplyViewOptions(Grid); };
		}
		public GridView(GridControl ownerGrid) : this() { GridControl = ownerGrid; }
		public new GridOptionsView OptionsView { get; } = new GridOptionsView();
		public new GridOptionsSelection OptionsSelection { get { return (GridOptionsSelection)base.OptionsSelection; } }
		protected override ColumnViewOptionsSelection CreateOptionsSelection() { return new GridOptionsSelection(); }
		protected override ColumnViewOptionsFilter CreateOptionsFilter() { return new GridOptionsFilter(); }
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
		public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
		public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
		public new GridOptionsFilter OptionsFilter { get { return (GridOptionsFilter)base.OptionsFilter; } }
		public GridViewAppearances Appearance { get; } = new GridViewAppearances();
		public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
		public string GroupPanelText { get; set; } = "";
		public int RowHeight { get; set; } = -1;
		public int IndicatorWidth { get; set; } = -1;
		public int ColumnPanelRowHeight { get; set; } = -1;
		public event InitNewRowEventHandler InitNewRow;
		public event RowStyleEventHandler RowStyle;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event RowCellCustomDrawEventHandler CustomDrawRowIndicator;
		protected override void OnInitNewRow(int rowHandle) { InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowHandle)); }
		protected override AppearanceObject RowStyleAppearance(int rowHandle, GridColumn column)
		{
			var a = base.RowStyleAppearance(rowHandle, column);
			if (RowStyle == null) return a;
			var r = new AppearanceObject();
			if (a != null) r.Assign(a);
			RowStyle(this, new RowStyleEventArgs(rowHandle, r));
			return r;
		}
		protected override void ApplyViewOptions(DataGridView g)
		{
			base.ApplyViewOptions(g);
			g.MultiSelect = OptionsSelection.MultiSelect;
			g.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
			g.RowHeadersVisible = OptionsView.ShowIndicator;
			if (IndicatorWidth > 4) g.RowHeadersWidth = IndicatorWidth;
			g.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
			g.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
			g.CellBorderStyle = OptionsView.ShowHorizontalLines && OptionsView.ShowVerticalLines ? DataGridViewCellBorderStyle.Single
				: OptionsView.ShowHorizontalLines ? DataGridViewCellBorderStyle.SingleHorizontal
				: OptionsView.ShowVerticalLines ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
			g.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
			g.AllowUserToResizeColumns = OptionsCustomization.AllowColumnResizing;
			g.AllowUserToResizeRows = OptionsCustomization.AllowRowSizing;
			g.AllowUserToAddRows = OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
			g.StandardTab = !OptionsNavigation.UseTabKey;
			if (RowHeight > 0) g.RowTemplate.Height = RowHeight;
			if (OptionsView.RowAutoHeight) g.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			ApplyAppearance(Appearance.Row, g.DefaultCellStyle);
			ApplyAppearance(Appearance.HeaderPanel, g.ColumnHeadersDefaultCellStyle);
			if (Appearance.SelectedRow.Options.UseBackColor) g.DefaultCellStyle.SelectionBackColor = Appearance.SelectedRow.BackColor;
			if (Appearance.SelectedRow.Options.UseForeColor) g.DefaultCellStyle.SelectionForeColor = Appearance.SelectedRow.ForeColor;
			if (Appearance.FocusedRow.Options.UseBackColor) g.DefaultCellStyle.SelectionBackColor = Appearance.FocusedRow.BackColor;
			if (Appearance.FocusedRow.Options.UseForeColor) g.DefaultCellStyle.SelectionForeColor = Appearance.FocusedRow.ForeColor;
			if (OptionsView.EnableAppearanceOddRow || OptionsView.EnableAppearanceEvenRow) ApplyAppearance(OptionsView.EnableAppearanceOddRow ? Appearance.OddRow : Appearance.EvenRow, g.AlternatingRowsDefaultCellStyle);
			if (Appearance.Empty.Options.UseBackColor) g.BackgroundColor = Appearance.Empty.BackColor;
			g.MouseUp -= OnRightClick;
			g.MouseUp += OnRightClick;
		}
		void OnRightClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || PopupMenuShowing == null || Grid == null) return;
			var hit = CalcHitInfo(e.Location);
			var type = hit.InColumnPanel ? GridMenuType.Column : hit.InRow ? GridMenuType.Row : GridMenuType.User;
			PopupMenuShowing(this, new PopupMenuShowingEventArgs(type, hit, e.Location));
		}
		/// <summary>What is at a point of the grid control.</summary>
		public GridHitInfo CalcHitInfo(Point pt)
		{
			var info = new GridHitInfo { View = this, HitPoint = pt };
			var g = Grid;
			if (g == null) return info;
			var p = GridControl != null ? g.PointToClient(GridControl.PointToScreen(pt)) : pt;
			var h = g.HitTest(p.X, p.Y);
			GridColumn column = h.ColumnIndex >= 0 && h.ColumnIndex < g.Columns.Count ? g.Columns[h.ColumnIndex].Tag as GridColumn : null;
			info.Column = column;
			switch (h.Type)
			{
				case DataGridViewHitTestType.Cell: info.RowHandle = h.RowIndex; info.HitTest = GridHitTest.RowCell; break;
				case DataGridViewHitTestType.RowHeader: info.RowHandle = h.RowIndex; info.HitTest = GridHitTest.RowIndicator; break;
				case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; break;
				case DataGridViewHitTestType.TopLeftHeader: info.HitTest = GridHitTest.ColumnPanel; break;
				case DataGridViewHitTestType.HorizontalScrollBar: info.HitTest = GridHitTest.HScrollBar; break;
				case DataGridViewHitTestType.VerticalScrollBar: info.HitTest = GridHitTest.VScrollBar; break;
				default: info.HitTest = GridHitTest.EmptyRow; break;
			}
			return info;
		}
		public GridHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }
		public bool IsGroupRow(int rowHandle) { return false; }
		public int GetDataRowHandleByGroupRowHandle(int groupRowHandle) { return groupRowHandle; }
		public void ExpandAllGroups() { }
		public void CollapseAllGroups() { }
		public void ShowCustomization() { }
		public void HideCustomization() { }
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public enum GridHitTest { None, Column, ColumnEdge, ColumnFilterButton, ColumnPanel, RowCell, RowIndicator, RowGroupButton, Row, RowPreview, GroupPanel, GroupPanelColumn, Footer, EmptyRow, HScrollBar, VScrollBar, MasterTabPageHeader, FilterPanel }

	/// <summary>What is at a point of a table view.</summary>
	public class GridHitInfo
	{
		public GridView View { get; internal set; }
		public Point HitPoint { get; internal set; }
		public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
		public GridColumn Column { get; internal set; }
		public GridHitTest HitTest { get; internal set; }
		public bool IsValid { get { return HitTest != GridHitTest.None; } }
		public bool InRow { get { return HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator || HitTest == GridHitTest.Row; } }
		public bool InRowCell { get { return HitTest == GridHitTest.RowCell; } }
		public bool InDataRow { get { return InRow && RowHandle >= 0; } }
		public bool InGroupRow { get { return false; } }
		public bool InColumn { get { return HitTest == GridHitTest.Column; } }
		public bool InColumnPanel { get { return HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnPanel; } }
		public bool InFooter { get { return HitTest == GridHitTest.Footer; } }
		public bool InGroupPanel { get { return HitTest == GridHitTest.GroupPanel; } }
	}
}
