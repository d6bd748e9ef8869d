// Stand-in for DevExpress.XtraGrid: the grid control, which shows its MainView (rows of DataSource) in a DataGridView.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	/// <summary>The views a grid control owns.</summary>
	public class ViewRepositoryCollection : CollectionBase
	{
		public BaseView this[int index] { get { return (BaseView)List[index]; } }
		public int Add(BaseView view) { return List.Contains(view) ? List.IndexOf(view) : List.Add(view); }
		public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
		public void Remove(BaseView view) { List.Remove(view); }
		public bool Contains(BaseView view) { return List.Contains(view); }
	}

	/// <summary>A grid: shows the rows of DataSource through its MainView.</summary>
	public class GridControl : Control, ISupportInitialize
	{
		public const int InvalidRowHandle = int.MinValue;
		public const int NewItemRowHandle = int.MinValue + 1;
		readonly DataGridView grid;
		BaseView mainView;
		object dataSource;
		string dataMember = "";
		int initLock;
		UserLookAndFeel lookAndFeel;
		ToolTipController toolTipController;
		public GridControl()
		{
			grid = new RowsGrid
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				RowHeadersWidth = 24,
				BackgroundColor = System.Drawing.SystemColors.Window,
				BorderStyle = BorderStyle.None,
				AutoGenerateColumns = false,
				EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
			};
			grid.RowTemplate.Height = grid.Font.Height + 6; // rows as high as the grid's, its text and a margin (a DataGridView's are higher)
			grid.KeyDown += (s, e) => { ProcessGridKey?.Invoke(this, e); if (!e.Handled) OnKeyDown(e); };
			grid.MouseDown += (s, e) => OnMouseDown(e);
			grid.MouseUp += (s, e) => OnMouseUp(e);
			grid.MouseMove += (s, e) => OnMouseMove(e);
			grid.Click += (s, e) => OnClick(e);
			grid.DoubleClick += (s, e) => OnDoubleClick(e);
			grid.PreviewKeyDown += (s, e) => OnPreviewKeyDown(e);
			Controls.Add(grid);
			Size = new System.Drawing.Size(400, 200);
		}
		public GridControl(BaseView mainView) : this() { MainView = mainView; }
		public event EventHandler DataSourceChanged;
		public event ViewOperationEventHandler DefaultViewChanged;
		public event KeyEventHandler ProcessGridKey;
		/// <summary>The DataGridView that shows the rows.</summary>
		protected internal DataGridView InnerGrid { get { return grid; } }
		public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		ToolStrip navigatorStrip;
		GridControlNavigator navigator;
		bool useEmbeddedNavigator;
		/// <summary>The record navigator shown at the bottom when UseEmbeddedNavigator is set.</summary>
		public GridControlNavigator EmbeddedNavigator { get { return navigator ?? (navigator = new GridControlNavigator(this)); } }
		public bool UseEmbeddedNavigator { get { return useEmbeddedNavigator; } set { useEmbeddedNavigator = value; UpdateNavigator(); } }
		internal void UpdateNavigator()
		{
			if (!useEmbeddedNavigator) { if (navigatorStrip != null) navigatorStrip.Visible = false; return; }
			if (navigatorStrip == null) { navigatorStrip = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden }; Controls.Add(navigatorStrip); }
			navigatorStrip.Items.Clear();
			var view = mainView as ColumnView;
			var buttons = EmbeddedNavigator.Buttons;
			Add(buttons.First, "|<", () => view?.MoveFirst());
			Add(buttons.Prev, "<", () => view?.MovePrev());
			Add(buttons.Next, ">", () => view?.MoveNext());
			Add(buttons.Last, ">|", () => view?.MoveLast());
			Add(buttons.Append, "+", () => view?.AddNewRow());
			Add(buttons.Remove, "-", () => { if (view != null) view.DeleteRow(view.FocusedRowHandle); });
			Add(buttons.Edit, "Edit", () => view?.ShowEditor());
			Add(buttons.EndEdit, "OK", () => view?.CloseEditor());
			Add(buttons.CancelEdit, "Cancel", () => view?.HideEditor());
			navigatorStrip.Visible = true;
		}
		void Add(NavigatorButton button, string text, Action action)
		{
			if (!button.Visible) return;
			var item = new ToolStripButton(text) { Enabled = button.Enabled, ToolTipText = button.Hint };
			item.Click += (s, e) => { var ev = new NavigatorButtonClickEventArgs(button); EmbeddedNavigator.RaiseButtonClick(ev); if (!ev.Handled) action(); };
			navigatorStrip.Items.Add(item);
		}
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel ?? (lookAndFeel = new UserLookAndFeel(this)); } }
		public ToolTipController ToolTipController { get { return toolTipController; } set { toolTipController = value; value?.Attach(grid, this); } }
		/// <summary>The view shown.</summary>
		public BaseView MainView
		{
			get { return mainView; }
			set
			{
				if (mainView == value) return;
				var old = mainView;
				if (old != null) old.Detach(grid);
				mainView = value;
				if (value != null)
				{
					ViewCollection.Add(value);
					if (value.GridControl != this) value.GridControl = this;
					value.Attach(grid);
				}
				DefaultViewChanged?.Invoke(this, new ViewOperationEventArgs(value));
			}
		}
		public BaseView DefaultView { get { return mainView; } }
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				if (ReferenceEquals(dataSource, value)) return;
				dataSource = value;
				Bind();
			}
		}
		public string DataMember { get { return dataMember; } set { dataMember = value ?? ""; Bind(); } }
		/// <summary>The rows shown: the source's list (a table's view, the list itself, or the rows of an enumerable source).</summary>
		internal IList BoundList { get; private set; }
		void Bind()
		{
			if (initLock > 0) return;
			mainView?.HideEditor();
			BoundList = Data.DataSourceHelper.GetList(dataSource, dataMember);
			bool direct = dataSource is IList || dataSource is IListSource;
			try { grid.DataSource = null; grid.DataMember = direct ? dataMember : ""; grid.DataSource = direct ? dataSource : BoundList; }
			catch (ArgumentException) { grid.DataSource = null; }
			mainView?.OnDataSourceChanged();
			DataSourceChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>Re-reads the rows of DataSource.</summary>
		public void RefreshDataSource()
		{
			if (((RowsGrid)grid).Keying) { BeginInvoke(RefreshDataSource); return; } // read once the grid's key has moved its current cell: Mono's grid fails on rows reset under that move
			if (dataSource != null && !(dataSource is IList || dataSource is IListSource)) { Bind(); return; }
			if (dataSource != null && BindingContext != null)
			{
				try { (BindingContext[dataSource, dataMember] as CurrencyManager)?.Refresh(); } catch (ArgumentException) { }
			}
			mainView?.RefreshData();
			grid.Invalidate();
		}
		public void ForceInitialize() { if (initLock > 0) { initLock = 0; Bind(); } }
		public void BeginInit() { initLock++; }
		public void EndInit() { if (initLock > 0 && --initLock == 0) { Bind(); mainView?.LayoutChanged(); } }
		public void BeginUpdate() { grid.SuspendLayout(); }
		public void EndUpdate() { grid.ResumeLayout(); grid.Invalidate(); }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); grid.Focus(); }
		/// <summary>
		/// The rows' grid. When an empty list gets an item, Mono's grid moves to the list's new position before it adds the
		/// item's row, so it enters its new-item row as if the user did and adds an item of its own (then fails to find its
		/// row): the new-item row adds an item only when the list has one item fewer than the grid has rows. Grown so that
		/// all its rows fit, it shows them from the first (Mono's grid kept them scrolled, the first ones out of reach).
		/// </summary>
		class RowsGrid : DataGridView
		{
			internal bool Keying { get; private set; }
			protected override bool ProcessDataGridViewKey(KeyEventArgs e)
			{
				bool was = Keying;
				Keying = true;
				try { return base.ProcessDataGridViewKey(e); }
				finally { Keying = was; }
			}
			// An error raised as a key is handled (a handler of the value it posts, of the focus it moves) goes to the thread's handler:
			// Mono's message loop lets an error of a key's pre-processing escape and end the program.
			protected override bool ProcessDialogKey(Keys keyData)
			{
				try { return base.ProcessDialogKey(keyData); }
				catch (Exception ex) { new ErrorWindow().Raise(ex); return true; }
			}
			// Hands an error to the thread's handler (Application.ThreadException) as an error in a window's message reaches it: Mono's NativeWindow.OnThreadException raises it.
			class ErrorWindow : NativeWindow { internal void Raise(Exception e) { OnThreadException(e); } }
			bool leavingNewRow; // as the new-item row is left, Mono's grid takes back its item and moves the current cell through that row again: no item is added then
			protected override void OnUserAddedRow(DataGridViewRowEventArgs e) { if (!leavingNewRow && (DataSource == null || BindingContext[DataSource, DataMember].Count < Rows.Count)) base.OnUserAddedRow(e); }
			// The current cell is left only once the view's editor in it is closed: a value its check refuses keeps the focus in that cell.
			protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
			{
				var view = (Parent as GridControl)?.MainView;
				if (view != null && CurrentCellAddress != new System.Drawing.Point(columnIndex, rowIndex))
				{
					view.CloseEditor();
					if (view.ActiveEditor != null) { BeginInvoke(KeepSelection); return false; } // the cell kept stays selected (a click selects the row clicked, a key none)
				}
				bool was = leavingNewRow;
				leavingNewRow |= CurrentCellAddress.Y == NewRowIndex && rowIndex != NewRowIndex;
				try { return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick); }
				finally { leavingNewRow = was; }
			}
			void KeepSelection()
			{
				if (CurrentCell == null) return;
				ClearSelection();
				if (SelectionMode == DataGridViewSelectionMode.FullRowSelect) CurrentCell.OwningRow.Selected = true; else CurrentCell.Selected = true;
			}
			protected override void OnResize(EventArgs e)
			{
				if (Rows.GetRowsHeight(DataGridViewElementStates.Visible) <= ClientSize.Height - (ColumnHeadersVisible ? ColumnHeadersHeight : 0)) VerticalScrollBar.Value = 0;
				base.OnResize(e);
				PerformLayout(); // Mono's resize fills the columns again after its layout: they are fitted beside the scroll bar once more
			}
			// Fitted to the width (no horizontal scroll bar), the columns take the room beside the vertical scroll bar when it shows: where their
			// minimum widths exceed it they give way (Mono's fill keeps them, and the bar lay over the last column), as nothing could scroll to it.
			// Mono's fill rounds each column's share to the nearest pixel, so the columns could overrun the room by a few (a click on the last
			// one scrolled the grid to show it whole): the last columns give the excess back.
			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				if (AutoSizeColumnsMode != DataGridViewAutoSizeColumnsMode.Fill || (ScrollBars & ScrollBars.Horizontal) != 0) return;
				var shown = Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
				var fill = shown.Where(c => c.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.Fill).ToList();
				int room = ClientSize.Width - (RowHeadersVisible ? RowHeadersWidth : 0) - (VerticalScrollBar.Visible ? VerticalScrollBar.Width : 0) - shown.Except(fill).Sum(c => c.Width), floors = fill.Sum(c => c.MinimumWidth);
				if (fill.Count == 0) return;
				if (floors > room && floors > 2 * fill.Count)
				{
					foreach (var c in fill) c.MinimumWidth = Math.Max(2, c.MinimumWidth * room / floors);
					PerformLayout();
				}
				for (int i = fill.Count - 1, over = fill.Sum(c => c.Width) - room; i >= 0 && over > 0; i--)
				{
					int cut = Math.Min(over, fill[i].Width - fill[i].MinimumWidth);
					fill[i].Width -= cut;
					over -= cut;
				}
			}
		}
	}

	/// <summary>A button of a record navigator.</summary>
	public class NavigatorButton
	{
		readonly GridControl owner;
		bool visible = true, enabled = true;
		internal NavigatorButton(GridControl owner) { this.owner = owner; }
		public bool Visible { get { return visible; } set { visible = value; owner.UpdateNavigator(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; owner.UpdateNavigator(); } }
		public string Hint { get; set; } = "";
	}
	public class NavigatorButtons
	{
		internal NavigatorButtons(GridControl owner)
		{
			First = new NavigatorButton(owner); Prev = new NavigatorButton(owner); Next = new NavigatorButton(owner); Last = new NavigatorButton(owner);
			Append = new NavigatorButton(owner); Remove = new NavigatorButton(owner); Edit = new NavigatorButton(owner); EndEdit = new NavigatorButton(owner); CancelEdit = new NavigatorButton(owner);
		}
		public NavigatorButton First { get; }
		public NavigatorButton Prev { get; }
		public NavigatorButton Next { get; }
		public NavigatorButton Last { get; }
		public NavigatorButton Append { get; }
		public NavigatorButton Remove { get; }
		public NavigatorButton Edit { get; }
		public NavigatorButton EndEdit { get; }
		public NavigatorButton CancelEdit { get; }
	}
	public class NavigatorButtonClickEventArgs : EventArgs
	{
		public NavigatorButtonClickEventArgs(NavigatorButton button) { Button = button; }
		public NavigatorButton Button { get; }
		public bool Handled { get; set; }
	}
	public delegate void NavigatorButtonClickEventHandler(object sender, NavigatorButtonClickEventArgs e);
	/// <summary>The record navigator of a grid control.</summary>
	public class GridControlNavigator
	{
		internal GridControlNavigator(GridControl owner) { Buttons = new NavigatorButtons(owner); }
		public string Name { get; set; } = "";
		public NavigatorButtons Buttons { get; }
		public event NavigatorButtonClickEventHandler ButtonClick;
		internal void RaiseButtonClick(NavigatorButtonClickEventArgs e) { ButtonClick?.Invoke(this, e); }
	}

	public class ViewOperationEventArgs : EventArgs
	{
		public ViewOperationEventArgs(BaseView view) { View = view; }
		public BaseView View { get; }
	}
	public delegate void ViewOperationEventHandler(object sender, ViewOperationEventArgs e);
}
