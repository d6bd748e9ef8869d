/*
 * Shows a partition function's type and range direction in a property grid, and its boundaries in
 * a grid bound to RangeValuesList, with buttons to add, remove and pick a date. ActivateControl
 * must run before the buttons or ScrollTo are used. It stores the properties object, binds both
 * grids and subscribes to DataTypeChanged, a subscription that Dispose removes. UpdateButtons runs
 * after every add, remove, focus change or type change. The calendar writes the chosen day into
 * the focused boundary as text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.PartitionFunctions
{
	/// <summary>
	/// General page of the partition function editor: the function's type and range direction in a
	/// property grid, and its boundary values in a list that can be added to and removed from.
	/// Boundaries of date types can be picked from a calendar.
	/// </summary>
	public sealed class PartitionFunctionControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
	{
		private System.ComponentModel.IContainer components = null;
		private BasePropertyGrid _basePropertyGrid;
		private DevExpress.XtraEditors.LabelControl _labelBoundaries;
		private DevExpress.XtraGrid.GridControl _grid;
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
		private DevExpress.XtraGrid.Columns.GridColumn _colValue;
		private DevExpress.XtraEditors.PanelControl _panelButtons;
		private DevExpress.XtraEditors.SimpleButton _btnAdd;
		private DevExpress.XtraEditors.SimpleButton _btnRemove;
		private DevExpress.XtraEditors.SimpleButton _btnCalendar;
		private MonthCalendar _calendar;

		private PartitionFunctionProperties _partitionFunctionProperties;

		public PartitionFunctionControl()
		{
			InitializeComponent();

			// Captions are set only after InitializeComponent has created the controls.
			_labelBoundaries.Text = Global.GetString(typeof(PartitionFunctionControl), "Boundary values:");
			_colValue.Caption = Global.GetString(typeof(PartitionFunctionControl), "Boundary value");
			_btnAdd.Text = Global.GetString(typeof(PartitionFunctionControl), "&Add");
			_btnRemove.Text = Global.GetString(typeof(PartitionFunctionControl), "&Remove");
			_btnCalendar.Text = Global.GetString(typeof(PartitionFunctionControl), "&Calendar...");
		}

		#region Public members

		/// <summary>
		/// Binds the page to the partition function properties.
		/// </summary>
		public void ActivateControl(PartitionFunctionProperties partitionFunctionProperties)
		{
			_partitionFunctionProperties = partitionFunctionProperties;
			_basePropertyGrid.SelectedObject = _partitionFunctionProperties;
			_partitionFunctionProperties.DataTypeChanged += OnDataTypeChanged;
			// The grid works on the list itself, so Add and Remove below change RangeValuesList
			// directly.
			_grid.DataSource = _partitionFunctionProperties.RangeValuesList;
			// With an empty list, no row is focused, so Remove and Calendar start disabled.
			UpdateButtons();
		}

		/// <summary>
		/// The boundary list title, where a boundary error is shown.
		/// </summary>
		public Control LabelControl
		{
			get { return _labelBoundaries; }
		}

		/// <summary>
		/// Whether the calendar for a date boundary is open.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CalendarVisible
		{
			get { return _calendar.Visible; }
			set { _calendar.Visible = value; }
		}

		/// <summary>
		/// Focuses the boundary with the given Id.
		/// </summary>
		public void ScrollTo(string id)
		{
			// This is a linear search by Id, and the first match wins. If no Id matches, focus
			// stays where it was.
			for (int i = 0; i < _partitionFunctionProperties.RangeValuesList.Count; i++)
			{
				if (_partitionFunctionProperties.RangeValuesList[i].Id == id)
				{
					_gridView.FocusedRowHandle = _gridView.GetRowHandle(i);
					break;
				}
			}
		}

		#endregion

		private RangeValue FocusedRangeValue
		{
			// This is null when no row is focused, for example when the list is empty.
			get { return _gridView.GetRow(_gridView.FocusedRowHandle) as RangeValue; }
		}

		private bool IsDateType
		{
			get
			{
				// The null checks make this false before ActivateControl has run or while no type
				// is set.
				return _partitionFunctionProperties != null && _partitionFunctionProperties.PartFuncType != null
					&& _partitionFunctionProperties.PartFuncType.IsDateTypeIndicator;
			}
		}

		private void UpdateButtons()
		{
			_btnRemove.Enabled = FocusedRangeValue != null;
			_btnCalendar.Enabled = FocusedRangeValue != null && IsDateType;
			// The calendar is hidden whenever it could no longer target a date boundary, such as
			// after a switch to a non-date type.
			if (!_btnCalendar.Enabled)
				CalendarVisible = false;
		}

		private void OnDataTypeChanged(object sender, EventArgs e)
		{
			// Values are shown in the format of the new type.
			_grid.RefreshDataSource();
			UpdateButtons();
		}

		private void _btnAdd_Click(object sender, EventArgs e)
		{
			// Closing the editor writes any pending cell edit to its row before the rows change.
			_gridView.CloseEditor();
			_partitionFunctionProperties.RangeValuesList.Add(new RangeValue(_partitionFunctionProperties));
			_grid.RefreshDataSource();
			// The new boundary is appended, so its index is Count - 1. With three existing
			// boundaries, index 3 gets the focus.
			_gridView.FocusedRowHandle = _gridView.GetRowHandle(_partitionFunctionProperties.RangeValuesList.Count - 1);
			UpdateButtons();
		}

		private void _btnRemove_Click(object sender, EventArgs e)
		{
			RangeValue rangeValue = FocusedRangeValue;
			if (rangeValue == null)
				return;
			_gridView.CloseEditor();
			_partitionFunctionProperties.RangeValuesList.Remove(rangeValue);
			_grid.RefreshDataSource();
			UpdateButtons();
		}

		private void _btnCalendar_Click(object sender, EventArgs e)
		{
			RangeValue rangeValue = FocusedRangeValue;
			if (rangeValue == null)
				return;
			// The calendar opens on the boundary's current day when the boundary holds a DateTime,
			// or a DateTimeOffset with its offset dropped. Otherwise it keeps its previous date.
			if (rangeValue.RValue is DateTime)
				_calendar.SetDate((DateTime)rangeValue.RValue);
			else if (rangeValue.RValue is DateTimeOffset)
				_calendar.SetDate(((DateTimeOffset)rangeValue.RValue).DateTime);
			// The button toggles the calendar, so a second click closes it without changing the
			// boundary.
			CalendarVisible = !CalendarVisible;
			if (CalendarVisible)
				_calendar.BringToFront();
		}

		/// <summary>
		/// The chosen day becomes the focused boundary, in the format of the function's type.
		/// </summary>
		private void _calendar_DateSelected(object sender, DateRangeEventArgs e)
		{
			RangeValue rangeValue = FocusedRangeValue;
			if (rangeValue != null)
			{
				string format = rangeValue.DateTimeFormat;
				// The text goes through RangeValueBrowsable, the property the grid column shows.
				// Invariant culture keeps the text independent of the user's locale, and with no
				// format the default invariant form is used.
				rangeValue.RangeValueBrowsable = string.IsNullOrEmpty(format)
					? e.Start.ToString(CultureInfo.InvariantCulture)
					: e.Start.ToString(format, CultureInfo.InvariantCulture);
				_grid.RefreshDataSource();
			}
			// The calendar closes even when no row was focused and nothing was written.
			CalendarVisible = false;
		}

		private void _gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			UpdateButtons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing stops the properties object from calling into this disposed page.
				if (_partitionFunctionProperties != null)
					_partitionFunctionProperties.DataTypeChanged -= OnDataTypeChanged;
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// _colValue is bound to RangeValueBrowsable. Sorting and filtering are off, so row order
		/// follows list order, which the index-based focusing in ScrollTo and Add depends on.
		/// </summary>
		private void InitializeComponent()
		{
			this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this._labelBoundaries = new DevExpress.XtraEditors.LabelControl();
			this._grid = new DevExpress.XtraGrid.GridControl();
			this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this._colValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this._panelButtons = new DevExpress.XtraEditors.PanelControl();
			this._btnAdd = new DevExpress.XtraEditors.SimpleButton();
			this._btnRemove = new DevExpress.XtraEditors.SimpleButton();
			this._btnCalendar = new DevExpress.XtraEditors.SimpleButton();
			this._calendar = new System.Windows.Forms.MonthCalendar();
			((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _basePropertyGrid
			// 
			this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
			this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Top;
			this._basePropertyGrid.Name = "_basePropertyGrid";
			this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this._basePropertyGrid.Size = new System.Drawing.Size(450, 110);
			this._basePropertyGrid.ToolbarVisible = false;
			// 
			// _labelBoundaries
			// 
			this._labelBoundaries.Dock = System.Windows.Forms.DockStyle.Top;
			this._labelBoundaries.Name = "_labelBoundaries";
			this._labelBoundaries.Size = new System.Drawing.Size(450, 18);
			// 
			// _calendar
			// 
			this._calendar.Location = new System.Drawing.Point(120, 200);
			this._calendar.MaxSelectionCount = 1;
			this._calendar.Name = "_calendar";
			this._calendar.Visible = false;
			this._calendar.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this._calendar_DateSelected);
			// 
			// _panelButtons
			// 
			this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._panelButtons.Controls.Add(this._btnCalendar);
			this._panelButtons.Controls.Add(this._btnRemove);
			this._panelButtons.Controls.Add(this._btnAdd);
			this._panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this._panelButtons.Name = "_panelButtons";
			this._panelButtons.Size = new System.Drawing.Size(96, 200);
			// 
			// _btnAdd
			// 
			this._btnAdd.Location = new System.Drawing.Point(8, 4);
			this._btnAdd.Name = "_btnAdd";
			this._btnAdd.Size = new System.Drawing.Size(82, 23);
			this._btnAdd.TabIndex = 1;
			this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
			// 
			// _btnRemove
			// 
			this._btnRemove.Location = new System.Drawing.Point(8, 33);
			this._btnRemove.Name = "_btnRemove";
			this._btnRemove.Size = new System.Drawing.Size(82, 23);
			this._btnRemove.TabIndex = 2;
			this._btnRemove.Click += new System.EventHandler(this._btnRemove_Click);
			// 
			// _btnCalendar
			// 
			this._btnCalendar.Location = new System.Drawing.Point(8, 62);
			this._btnCalendar.Name = "_btnCalendar";
			this._btnCalendar.Size = new System.Drawing.Size(82, 23);
			this._btnCalendar.TabIndex = 3;
			this._btnCalendar.Click += new System.EventHandler(this._btnCalendar_Click);
			// 
			// _grid
			// 
			this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._grid.MainView = this._gridView;
			this._grid.Name = "_grid";
			this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this._gridView});
			// 
			// _gridView
			// 
			this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
			this._colValue});
			this._gridView.GridControl = this._grid;
			this._gridView.Name = "_gridView";
			this._gridView.OptionsCustomization.AllowFilter = false;
			this._gridView.OptionsCustomization.AllowSort = false;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridView_FocusedRowChanged);
			// 
			// _colValue
			// 
			this._colValue.FieldName = "RangeValueBrowsable";
			this._colValue.Name = "_colValue";
			this._colValue.VisibleIndex = 0;
			// 
			// PartitionFunctionControl
			// 
			this.Controls.Add(this._calendar);
			this.Controls.Add(this._grid);
			this.Controls.Add(this._panelButtons);
			this.Controls.Add(this._labelBoundaries);
			this.Controls.Add(this._basePropertyGrid);
			this.Name = "PartitionFunctionControl";
			this.Size = new System.Drawing.Size(450, 420);
			((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
