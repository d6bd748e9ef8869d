// Stand-in for DevExpress.XtraGrid.Views.Grid: the table view of a grid, its options, appearances and events.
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
	[Flags] public enum GridRowCellState { Default = 0, Dirty = 1, Focused = 2, Selected = 4, Pressed = 8, GridFocused = 16, FocusedCell = 32, FocusedAndGridFocused = 18, Even = 64, Odd = 128 }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

	/// <summary>View options of a table view.</summary>
	public class GridOptionsView : ColumnViewOptionsView
	{
		bool showIndicator = true, showColumnHeaders = true, columnAutoWidth = true;
		DefaultBoolean showHorz = DefaultBoolean.Default, showVert = DefaultBoolean.Default;
		NewItemRowPosition newItemRowPosition;
		/// <summary>
		/// ShowGroupPanel, ShowFooter and GroupFooterShowMode are only stored. Nothing here draws a
		/// group panel or footers, which DevExpress shows once these are on, the group panel by
		/// default.
		/// </summary>
		public bool ShowGroupPanel { get; set; } = true;
		public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; OnChanged(); } }
		public bool ShowColumnHeaders { get { return showColumnHeaders; } set { showColumnHeaders = value; OnChanged(); } }
		public bool ColumnAutoWidth { get { return columnAutoWidth; } set { columnAutoWidth = value; OnChanged(); } }
		public DefaultBoolean ShowHorizontalLines { get { return showHorz; } set { showHorz = value; OnChanged(); } }
		public DefaultBoolean ShowVerticalLines { get { return showVert; } set { showVert = value; OnChanged(); } }
		public bool ShowFooter { get; set; }
		/// <summary>
		/// These plain setters raise no change, unlike the backed options above. A new value
		/// reaches the grid only the next time the options are applied, while in DevExpress any
		/// view option change updates the view.
		/// </summary>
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
	}

	public enum DetailExpandButtonMode { Default, AlwaysEnabled, CheckDefaultDetail, CheckAllDetails }

	public class GridOptionsDetail
	{
		public bool EnableMasterViewMode { get; set; } = true;
		public bool SmartDetailExpand { get; set; } = true;
		public bool EnableDetailToolTip { get; set; }
		public bool ShowDetailTabs { get; set; } = true;
		public bool AllowZoomDetail { get; set; } = true;
		/// <summary>How a master row's expand button is enabled: by its details' contents.</summary>
		public DetailExpandButtonMode SmartDetailExpandButtonMode { get; set; }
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
		public RowStyleEventArgs(int rowHandle, AppearanceObject appearance, GridRowCellState state) { RowHandle = rowHandle; Appearance = appearance; State = state; }
		public GridRowCellState State { get; }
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
		public int RowHeight { get; set; } = -1;
		public int IndicatorWidth { get; set; } = -1;
		public event RowStyleEventHandler RowStyle;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
		public event RowAllowEventHandler GroupRowExpanding;
		public event RowAllowEventHandler GroupRowCollapsing;
		public ScrollStyleFlags ScrollStyle { get; set; } = ScrollStyleFlags.LiveVertScroll | ScrollStyleFlags.LiveHorzScroll;
		/// <summary>Whether a group row is expanded; there are no group rows here, so none is.</summary>
		public bool GetRowExpanded(int rowHandle) { return false; }
		protected override AppearanceObject RowStyleAppearance(int rowHandle, GridColumn column)
		{
			var cellAppearance = base.RowStyleAppearance(rowHandle, column);
			if (RowStyle == null) return cellAppearance;
			var rowAppearance = new AppearanceObject();
			if (cellAppearance != null) rowAppearance.Assign(cellAppearance);
			var state = GridRowCellState.Default;
			if (rowHandle == FocusedRowHandle) state |= GridRowCellState.Focused;
			if (IsRowSelected(rowHandle)) state |= GridRowCellState.Selected;
			if (GridControl != null && GridControl.ContainsFocus) state |= GridRowCellState.GridFocused;
			if (rowHandle % 2 == 0) state |= GridRowCellState.Even; else state |= GridRowCellState.Odd;
			// HighPriority is never read after the handler returns. In DevExpress it lets the row
			// style win over the focused and selected row appearances.
			RowStyle(this, new RowStyleEventArgs(rowHandle, rowAppearance, state));
			return rowAppearance;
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
			bool horz = OptionsView.ShowHorizontalLines != DefaultBoolean.False, vert = OptionsView.ShowVerticalLines != DefaultBoolean.False;
			g.CellBorderStyle = horz && vert ? DataGridViewCellBorderStyle.Single
				: horz ? DataGridViewCellBorderStyle.SingleHorizontal
				: vert ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
			bool noHorz = HorzScrollVisibility == ScrollVisibility.Never || OptionsView.ColumnAutoWidth; // columns fitted to the width scroll no further (the fill's rounding could overflow it)
			g.ScrollBars = VertScrollVisibility == ScrollVisibility.Never ? (noHorz ? ScrollBars.None : ScrollBars.Horizontal) : (noHorz ? ScrollBars.Vertical : ScrollBars.Both);
			g.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
			g.AllowUserToResizeColumns = OptionsCustomization.AllowColumnResizing;
			g.AllowUserToResizeRows = OptionsCustomization.AllowRowSizing;
			g.AllowUserToAddRows = OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
			g.StandardTab = !OptionsNavigation.UseTabKey;
			if (RowHeight > 0) g.RowTemplate.Height = RowHeight;
			if (OptionsView.RowAutoHeight) g.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			ApplyAppearance(Appearance.Row, g.DefaultCellStyle);
			ApplyAppearance(Appearance.HeaderPanel, g.ColumnHeadersDefaultCellStyle);
			// Selected and focused rows share the grid's one selection colour here, and FocusedRow
			// wins where both set it. DevExpress paints the two apart.
			if (Appearance.SelectedRow.Options.UseBackColor) g.DefaultCellStyle.SelectionBackColor = Appearance.SelectedRow.BackColor;
			if (Appearance.SelectedRow.Options.UseForeColor) g.DefaultCellStyle.SelectionForeColor = Appearance.SelectedRow.ForeColor;
			if (Appearance.FocusedRow.Options.UseBackColor) g.DefaultCellStyle.SelectionBackColor = Appearance.FocusedRow.BackColor;
			if (Appearance.FocusedRow.Options.UseForeColor) g.DefaultCellStyle.SelectionForeColor = Appearance.FocusedRow.ForeColor;
			// When both even and odd appearances are enabled, only OddRow is applied, to the
			// grid's alternating rows. DevExpress styles even and odd rows each with its own
			// appearance.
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
			// Allow is never read after the handler and no menu is shown here. DevExpress goes on
			// to show its built-in menu for the clicked part, where it has one, unless a handler
			// clears Allow.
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
				// The group panel, footer, filter panel, column edges and filter buttons are never
				// reported here, unlike DevExpress, which tells them apart.
				default: info.HitTest = GridHitTest.EmptyRow; break;
			}
			return info;
		}
		public GridHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }
		/// <summary>
		/// IsGroupRow is always false and ExpandAllGroups and CollapseAllGroups do nothing here. In
		/// DevExpress a grouped view has group rows that these find, expand and collapse.
		/// GroupRowExpanding, GroupRowCollapsing and CustomDrawGroupRow are never raised by this
		/// class.
		/// </summary>
		public bool IsGroupRow(int rowHandle) { return false; }
		public void ExpandAllGroups() { }
		public void CollapseAllGroups() { }
	}
}
