// Stand-in for the host IDE's data grid: a grid (with a card view) over a table, with the host's grid options, editors for enum columns, the image column drawn and layout keeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using Quest.FastData;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.Grid
{
	/// <summary>Gives grid columns editors by the column's data type: registered editors, or image combo boxes for enums.</summary>
	public class RepositoryGenerator
	{
		private readonly object _owner;
		private readonly Dictionary<Type, RepositoryItem> _editors = new Dictionary<Type, RepositoryItem>();
		private string _cellNullText = string.Empty;

		public RepositoryGenerator(object owner)
		{
			_owner = owner;
		}

		/// <summary>The text shown for null cells.</summary>
		public string CellNullText
		{
			get { return _cellNullText; }
			set { _cellNullText = value; }
		}

		/// <summary>The editor registered for the type, or null.</summary>
		public RepositoryItem GetCustomEditor(Type type)
		{
			RepositoryItem editor;
			return type != null && _editors.TryGetValue(type, out editor) ? editor : null;
		}

		/// <summary>Removes the editor registered for the type; true when there was one.</summary>
		public bool UnregisterCustomEditor(Type type)
		{
			return type != null && _editors.Remove(type);
		}

		/// <summary>Applies the null text to the generated editors.</summary>
		public void UpdateSettings()
		{
			foreach (RepositoryItem editor in _editors.Values)
			{
				editor.NullText = _cellNullText;
			}
		}

		public void Dispose()
		{
			_editors.Clear();
		}

		/// <summary>Uses this editor for every column of the type; the editor in use for the type afterwards (the earlier one when it is kept).</summary>
		public RepositoryItem RegisterCustomEditor(Type type, RepositoryItem editor, bool replaceExisting)
		{
			if (type == null || editor == null) return GetCustomEditor(type);
			RepositoryItem existing;
			if (!replaceExisting && _editors.TryGetValue(type, out existing)) return existing;
			_editors[type] = editor;
			return editor;
		}

		/// <summary>The editor for a column of the type: the registered one, or an image combo box of an enum's values; null when the default editor does.</summary>
		public RepositoryItem RepositoryItem(Type type)
		{
			return RepositoryItem(type, true, null);
		}

		/// <summary>The editor for a column of the type: the registered one, or an image combo box of an enum's values
		/// (items as GenerateImageItemsForEnum gives them for withImages) showing nullText for null cells, a check box for booleans; null when the default editor does.</summary>
		public RepositoryItem RepositoryItem(Type type, bool? withImages, string nullText)
		{
			if (type == null) return null;
			RepositoryItem editor;
			if (_editors.TryGetValue(type, out editor)) return editor;
			Type underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (underlying.IsEnum)
			{
				RepositoryItemImageComboBox combo = new RepositoryItemImageComboBox();
				combo.Items.AddRange(GenerateImageItemsForEnum(underlying, withImages, false));
				combo.SmallImages = GlobalImageListManager.ImageList;
				combo.NullText = nullText ?? _cellNullText;
				_editors[type] = combo;
				return combo;
			}
			if (underlying == typeof(bool))
			{
				editor = new RepositoryItemCheckEdit();
				_editors[type] = editor;
				return editor;
			}
			return null;
		}

		public static ICollection GenerateImageItemsForEnum(Type enumType, bool withImages)
		{
			return GenerateImageItemsForEnum(enumType, withImages, false);
		}

		/// <summary>The combo box items of an enum's values: the globalized name as text, and the IconIndex image when images are asked for;
		/// withImages null gives the image alone (no text).</summary>
		public static ICollection GenerateImageItemsForEnum(Type enumType, bool? withImages, bool withNullItem)
		{
			List<ImageComboBoxItem> items = new List<ImageComboBoxItem>();
			if (withNullItem)
			{
				items.Add(new ImageComboBoxItem(string.Empty, null, -1));
			}
			foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				object value = field.GetValue(null);
				GlobalizedNameAttribute name = (GlobalizedNameAttribute)Attribute.GetCustomAttribute(field, typeof(GlobalizedNameAttribute));
				IconIndexAttribute icon = (IconIndexAttribute)Attribute.GetCustomAttribute(field, typeof(IconIndexAttribute));
				string text = name == null || name.Value == null ? field.Name : Quest.Toad.Util.Global.GetString(enumType, name.Value);
				items.Add(new ImageComboBoxItem(withImages == null ? string.Empty : text, value, withImages != false && icon != null ? icon.Index : -1));
			}
			return items;
		}
	}

	/// <summary>Keeps a grid view's focused row (by key columns) across a refresh of its data.</summary>
	public class GridControlRefreshHelper
	{
		private readonly GridView _view;
		private readonly string[] _keyColumns;
		private object[] _focusedKey;
		private int _focusedRowHandle;

		public GridControlRefreshHelper(GridView view, string[] keyColumns)
		{
			_view = view;
			_keyColumns = keyColumns ?? new string[0];
		}

		public void SaveViewInfo()
		{
			_focusedKey = null;
			int handle = _view.FocusedRowHandle;
			if (!_view.IsValidRowHandle(handle)) return;
			_focusedKey = new object[_keyColumns.Length];
			for (int i = 0; i < _keyColumns.Length; i++)
			{
				_focusedKey[i] = _view.GetRowCellValue(handle, _keyColumns[i]);
			}
			_focusedRowHandle = handle;
		}

		public void LoadViewInfo()
		{
			if (_focusedKey == null) return;
			for (int handle = 0; handle < _view.RowCount; handle++)
			{
				bool match = true;
				for (int i = 0; i < _keyColumns.Length && match; i++)
				{
					match = Equals(_view.GetRowCellValue(handle, _keyColumns[i]), _focusedKey[i]);
				}
				if (match)
				{
					_view.FocusedRowHandle = handle;
					return;
				}
			}
			if (_view.RowCount > 0)
			{
				_view.FocusedRowHandle = Math.Min(_focusedRowHandle, _view.RowCount - 1);
			}
		}
	}

	/// <summary>A grid's saved column layout (order, width), and the methods that save and restore it.</summary>
	[Serializable]
	public class ToadGridCustomization
	{
		/// <summary>The layout as "field:visibleIndex:width;..."</summary>
		public string Layout { get; set; }

		public static void SaveCustomization(ToadGridControl grid, ToadGridCustomization layout)
		{
			if (grid == null || layout == null) return;
			layout.Layout = SaveLayout(grid);
		}

		public static void ReadCustomization(ToadGridControl grid, ToadGridCustomization layout)
		{
			if (grid == null || layout == null) return;
			LoadLayout(grid, layout.Layout);
		}

		/// <summary>The layout as "field:visibleIndex:width;..."</summary>
		public static string SaveLayout(ToadGridControl grid)
		{
			List<string> parts = new List<string>();
			foreach (GridColumn column in grid.GridView.Columns)
			{
				parts.Add(column.FieldName + ":" + column.VisibleIndex + ":" + column.Width);
			}
			return string.Join(";", parts.ToArray());
		}

		public static void LoadLayout(ToadGridControl grid, string layout)
		{
			if (string.IsNullOrEmpty(layout)) return;
			foreach (string part in layout.Split(';'))
			{
				string[] values = part.Split(':');
				if (values.Length != 3) continue;
				GridColumn column = grid.GridView.Columns.ColumnByFieldName(values[0]);
				int index, width;
				if (column == null) continue;
				if (int.TryParse(values[1], out index)) column.VisibleIndex = index;
				if (int.TryParse(values[2], out width)) column.Width = width;
			}
		}
	}

	/// <summary>The host's data grid: a grid view (and optional card view) over a table, with the host's grid options.</summary>
	public class ToadGridControl : DevExpress.XtraEditors.XtraUserControl, ISupportInitialize
	{
		private readonly GridControl _grid;
		private readonly GridView _gridView;
		private readonly CardView _cardView;
		private readonly RepositoryGenerator _repositoryGenerator;
		private object _dataSource;
		private bool _editable = true;
		private bool _autoPopulateColumns = true;
		private bool _allowCardView;
		private bool _showContextMenu = true;
		private bool _showNavigatorPanelEditButtons;
		private SettingOverride _allowFilter, _allowFooter, _allowGroup, _allowSort, _autoBestFit, _showBatchPanel, _showNavigatorPanel, _commitButtonBatchPanel;
		private IConnection _connection;
		private TrlCollection _columnDescriptors;

		/// <summary>What a double-click on the grid passes.</summary>
		public class GridDoubleClickArgs : EventArgs
		{
			public GridDoubleClickArgs(int rowHandle)
			{
				RowHandle = rowHandle;
			}

			public int RowHandle { get; private set; }
		}

		public delegate void GridDoubleClickHandler(object sender, GridDoubleClickArgs args);

		/// <summary>What is passed when edited cells are posted.</summary>
		public class CustomPostChangesEventArgs : EventArgs
		{
			public CustomPostChangesEventArgs(object dataSource)
			{
				DataSource = dataSource;
			}

			public object DataSource { get; private set; }

			/// <summary>Set by a handler that wrote the changes itself.</summary>
			public bool Handled { get; set; }
		}

		public delegate void CustomPostChangesHandler(object sender, CustomPostChangesEventArgs args);

		/// <summary>Raised when the user double-clicks a row.</summary>
		public event GridDoubleClickHandler GridDoubleClick;

		/// <summary>Raised after an edited cell was posted, so the owner can write the change.</summary>
		public event CustomPostChangesHandler CustomPostChanges;

		/// <summary>Tells the owner the edits were posted.</summary>
		public void PostChanges()
		{
			if (CustomPostChanges != null) CustomPostChanges(this, new CustomPostChangesEventArgs(_dataSource));
		}

		/// <summary>Raised after the columns were built from the data source.</summary>
		public event EventHandler ColumnsPopulated;

		/// <summary>Raised when the grid's feature settings (the SettingOverride properties) change.</summary>
		public event EventHandler SettingsChanging;

		private int _initCount;

		/// <summary>Defers layout work until EndInit.</summary>
		public void BeginInit()
		{
			_initCount++;
			_grid.BeginInit();
		}

		public void EndInit()
		{
			if (_initCount > 0) _initCount--;
			_grid.EndInit();
		}

		private void OnSettingsChanging()
		{
			if (SettingsChanging != null) SettingsChanging(this, EventArgs.Empty);
		}

		/// <summary>Raised when the user asks for all rows (not only those read so far); Cancel stops it.</summary>
		public event CancelEventHandler ReadAllRows;

		public ToadGridControl()
		{
			_grid = new GridControl();
			_grid.Dock = DockStyle.Fill;
			_gridView = new GridView(_grid);
			_cardView = new CardView(_grid);
			_grid.MainView = _gridView;
			_grid.ViewCollection.AddRange(new BaseView[] { _gridView, _cardView });
			_repositoryGenerator = new RepositoryGenerator(this);
			_gridView.DoubleClick += delegate
			{
				if (GridDoubleClick != null) GridDoubleClick(this, new GridDoubleClickArgs(_gridView.FocusedRowHandle));
			};
			_gridView.CellValueChanged += delegate
			{
				// The owner is told once the grid has ended the cell's edit; the grid then shows the rows the owner left (it may take the edited one out).
				if (CustomPostChanges == null) return;
				if (IsHandleCreated) BeginInvoke((MethodInvoker)delegate { PostChanges(); RefreshDataSource(); });
				else PostChanges();
			};
			// The columns, with their editors, are there before the owner hears of the new data source.
			_grid.DataSourceChanged += delegate { if (_autoPopulateColumns) PopulateColumns(); };
			Controls.Add(_grid);
			BarManager = new BarManager { Form = this };
			PopupMenu = new PopupMenu(BarManager);
			BarManager.SetPopupContextMenu(_grid, PopupMenu);
		}

		public GridControl GridControl
		{
			get { return _grid; }
		}

		/// <summary>The table view.</summary>
		public GridView GridView
		{
			get { return _gridView; }
		}

		/// <summary>The card view.</summary>
		public CardView CardView
		{
			get { return _cardView; }
		}

		/// <summary>The view shown.</summary>
		public ColumnView CurrentView
		{
			get { return (ColumnView)_grid.MainView; }
		}

		public RepositoryGenerator RepositoryGenerator
		{
			get { return _repositoryGenerator; }
		}

		/// <summary>The FastRow of a view's row, or null.</summary>
		public static FastRow GetFastRow(ColumnView view, int rowHandle)
		{
			return view == null ? null : view.GetRow(rowHandle) as FastRow;
		}

		/// <summary>Focuses a row of a view (when the handle is valid).</summary>
		public static void SetFocusedHandle(ColumnView view, int rowHandle)
		{
			if (view != null && view.IsValidRowHandle(rowHandle)) view.FocusedRowHandle = rowHandle;
		}

		/// <summary>The data shown: a FastTable, a DataTable or a list.</summary>
		[DefaultValue(null)]
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				object old = _dataSource;
				_dataSource = value;
				_grid.DataSource = value;
				if (DisposeOldSource && old != null && !ReferenceEquals(old, value))
				{
					IDisposable disposable = old as IDisposable;
					if (disposable != null) disposable.Dispose();
				}
			}
		}

		/// <summary>Rebuilds the columns from the data source, giving enum and boolean columns their editors.</summary>
		public void PopulateColumns()
		{
			_gridView.PopulateColumns();
			foreach (GridColumn column in _gridView.Columns)
			{
				RepositoryItem editor = _repositoryGenerator.RepositoryItem(column.ColumnType);
				if (editor != null) column.ColumnEdit = editor;
				column.OptionsColumn.AllowEdit = _editable;
				if (column.FieldName == ImageIndexColumn) { _gridView.CustomDrawCell -= DrawImageIndexCell; _gridView.CustomDrawCell += DrawImageIndexCell; }
			}
			if (_autoBestFit == SettingOverride.Enable) _gridView.BestFitColumns();
			if (ColumnsPopulated != null) ColumnsPopulated(this, EventArgs.Empty);
		}

		/// <summary>The host's image column (" " as its caption): its cells hold indexes in the global image list.</summary>
		private const string ImageIndexColumn = "SpecialImageIndexColumn";

		/// <summary>A cell of the image column shows its image, not its number.</summary>
		private static void DrawImageIndexCell(object sender, RowCellCustomDrawEventArgs e)
		{
			if (e.Column.FieldName != ImageIndexColumn) return;
			ImageList images = GlobalImageListManager.ImageList;
			if (e.CellValue is int && (int)e.CellValue >= 0 && (int)e.CellValue < images.Images.Count) e.Graphics.DrawImage(images.Images[(int)e.CellValue], e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);
			e.DisplayText = string.Empty;
		}

		public void RefreshDataSource()
		{
			_grid.RefreshDataSource();
		}

		/// <summary>Asks the owner to read all rows.</summary>
		public bool RequestReadAllRows()
		{
			CancelEventArgs args = new CancelEventArgs();
			if (ReadAllRows != null) ReadAllRows(this, args);
			return !args.Cancel;
		}

		/// <summary>How many rows the grid can show at once.</summary>
		[Browsable(false)]
		public int ObservableRows
		{
			get
			{
				int rowHeight = Math.Max(Font.Height + 4, 1);
				return Math.Max(1, ClientSize.Height / rowHeight);
			}
		}

		[DefaultValue(true)]
		public bool Editable
		{
			get { return _editable; }
			set
			{
				_editable = value;
				_gridView.OptionsBehavior.Editable = value;
				foreach (GridColumn column in _gridView.Columns) column.OptionsColumn.AllowEdit = value;
			}
		}

		[DefaultValue(true)]
		public bool AutoPopulateColumns
		{
			get { return _autoPopulateColumns; }
			set { _autoPopulateColumns = value; }
		}

		public bool AllowCardView
		{
			get { return _allowCardView; }
			set { _allowCardView = value; }
		}

		public bool AllowGridView { get; set; }
		public bool SeparateCardView { get; set; }

		/// <summary>Shows the card view (true) or the table view.</summary>
		public bool ShowCardView
		{
			get { return _grid.MainView == _cardView; }
			set { _grid.MainView = value && _allowCardView ? _cardView : _gridView; }
		}

		/// <summary>The connection the data comes from.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}

		/// <summary>The adapter still reading the data, if any.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToadDataAdapter Adapter { get; set; }

		/// <summary>The column Trls that describe the columns (their names and types).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TrlCollection ColumnDescriptors
		{
			get { return _columnDescriptors; }
			set { _columnDescriptors = value; }
		}

		/// <summary>The help file and topic shown on F1.</summary>
		[DefaultValue(null)]
		public string HelpFile { get; set; }

		[DefaultValue(null)]
		public string HelpTopic { get; set; }

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (!string.IsNullOrEmpty(HelpFile))
			{
				if (string.IsNullOrEmpty(HelpTopic)) System.Windows.Forms.Help.ShowHelp(this, HelpFile);
				else System.Windows.Forms.Help.ShowHelp(this, HelpFile, HelpNavigator.Topic, HelpTopic);
				hevent.Handled = true;
				return;
			}
			base.OnHelpRequested(hevent);
		}

		/// <summary>The schema names in the data are relative to.</summary>
		public string DefaultSchema { get; set; }

		public SettingOverride AllowFilter
		{
			get { return _allowFilter; }
			set { _allowFilter = value; OnSettingsChanging(); _gridView.OptionsCustomization.AllowFilter = value != SettingOverride.Disable; }
		}

		public SettingOverride AllowFooter
		{
			get { return _allowFooter; }
			set { _allowFooter = value; OnSettingsChanging(); _gridView.OptionsView.ShowFooter = value == SettingOverride.Enable; }
		}

		public SettingOverride AllowGroup
		{
			get { return _allowGroup; }
			set { _allowGroup = value; OnSettingsChanging(); _gridView.OptionsCustomization.AllowGroup = value != SettingOverride.Disable; _gridView.OptionsView.ShowGroupPanel = value == SettingOverride.Enable; }
		}

		public SettingOverride AllowSort
		{
			get { return _allowSort; }
			set { _allowSort = value; OnSettingsChanging(); _gridView.OptionsCustomization.AllowSort = value != SettingOverride.Disable; }
		}

		public SettingOverride AutoBestFit
		{
			get { return _autoBestFit; }
			set { _autoBestFit = value; OnSettingsChanging(); if (value == SettingOverride.Enable) _gridView.BestFitColumns(); }
		}

		public SettingOverride ShowBatchPanel
		{
			get { return _showBatchPanel; }
			set { _showBatchPanel = value; OnSettingsChanging(); }
		}

		public SettingOverride CommitButtonBatchPanel
		{
			get { return _commitButtonBatchPanel; }
			set { _commitButtonBatchPanel = value; OnSettingsChanging(); }
		}

		public SettingOverride ShowNavigatorPanel
		{
			get { return _showNavigatorPanel; }
			set { _showNavigatorPanel = value; OnSettingsChanging(); _grid.UseEmbeddedNavigator = value == SettingOverride.Enable; }
		}

		public bool UseEmbeddedNavigator
		{
			get { return _grid.UseEmbeddedNavigator; }
			set { _grid.UseEmbeddedNavigator = value; }
		}

		public bool ShowNavigatorPanelEditButtons
		{
			get { return _showNavigatorPanelEditButtons; }
			set
			{
				_showNavigatorPanelEditButtons = value;
				NavigatorButtons buttons = _grid.EmbeddedNavigator.Buttons;
				buttons.Append.Visible = buttons.Remove.Visible = buttons.Edit.Visible = buttons.EndEdit.Visible = buttons.CancelEdit.Visible = value;
			}
		}

		public bool ShowContextMenu
		{
			get { return _showContextMenu; }
			set { _showContextMenu = value; BarManager.SetPopupContextMenu(_grid, value ? PopupMenu : null); }
		}

		public bool ColumnAutoWidth
		{
			get { return _gridView.OptionsView.ColumnAutoWidth; }
			set { _gridView.OptionsView.ColumnAutoWidth = value; }
		}

		/// <summary>Whether the user may delete rows (and is asked first when ConfirmationRowDeletion is set).</summary>
		public bool AllowDeleteRow { get; set; }

		/// <summary>Whether rows can be compared with each other from the grid's menu.</summary>
		public bool AllowCompare { get; set; }

		/// <summary>Whether not-null columns are marked in their headers.</summary>
		public bool ShowNotNullIndicator { get; set; }

		/// <summary>Whether each row shows its state (new, changed) in the indicator.</summary>
		public bool ShowRowState { get; set; }
		public bool AllowInsertRow { get; set; }
		public bool ConfirmationRowDeletion { get; set; }
		public bool ForceReadAll { get; set; }
		public bool ForceSingleClickEditing { get; set; }
		public bool ColumnHints { get; set; }
		public bool ShowLineNumbers { get; set; }
		public bool ShowPreview { get; set; }
		public bool DisposeOldSource { get; set; }
		public bool AllowCustomEditorsForNonFastTableDataSource { get; set; }

		// Commands of the grid's context menu; each keeps whether it is offered.
		public bool AllowTransformAndCleanse { get; set; }
		public bool AllowSendToLocalStorage { get; set; }
		public bool AllowSendToVisualization { get; set; }
		public bool AllowOpenAsChart { get; set; }
		public bool AllowOpenInPivotGrid { get; set; }
		public bool AllowOpenInReportDesigner { get; set; }
		public bool AllowOpenInTableBrowser { get; set; }
		public bool AllowPreview { get; set; }
		public bool AllowDataHistogram { get; set; }
		public bool AllowPublishing { get; set; }
		public bool AllowSaveToXSD { get; set; }

		/// <summary>The menu shown on right click in the grid (while ShowContextMenu), and the bar manager it belongs to.</summary>
		[DefaultValue(null)]
		public PopupMenu PopupMenu { get; set; }

		[DefaultValue(null)]
		public BarManager BarManager { get; set; }
	}
}

namespace Quest.Toad.Grid
{
	/// <summary>A control whose grid cells are edited through repository editors it manages.</summary>
	public interface IRepositoryHolder
	{
		RepositoryGenerator RepositoryGenerator { get; }
		DevExpress.XtraEditors.Repository.PersistentRepository Repositories { get; }
		FastRow GetCurrentRow();
		void ReadLobs();
		void ReplaceCurrentEditor(DevExpress.XtraEditors.Repository.RepositoryItem newRepository, bool editing);
		void SetNewEditValue(object newValue);
	}
}

namespace Quest.Toad.Grid
{
	/// <summary>Helpers to build grid views in code.</summary>
	public static class GridControlHelper
	{
		/// <summary>Adds a visible column bound to a field; editable decides whether its cells can be edited.</summary>
		public static GridColumn AddColumn(ColumnView view, string fieldName, string caption, bool editable)
		{
			GridColumn column = view.Columns.AddField(fieldName);
			column.Caption = caption;
			column.Visible = true;
			column.OptionsColumn.AllowEdit = editable;
			return column;
		}
	}
}

namespace Quest.Toad.Grid
{
	/// <summary>A drop-down editor of a date and time: a month calendar, a time box and OK/Cancel.</summary>
	public class DateTimeEditControl : UserControl
	{
		protected MonthCalendar monthCalendar = new MonthCalendar();
		protected DateTimePicker timeEdit = new DateTimePicker();
		protected Button btnOk = new Button();
		protected Button btnCancel = new Button();
		private object _editValue;

		/// <summary>Raised when OK or Cancel is clicked.</summary>
		public event EventHandler Closed;

		public DateTimeEditControl()
		{
			monthCalendar.MaxSelectionCount = 1;
			monthCalendar.Location = new Point(0, 0);
			timeEdit.Format = DateTimePickerFormat.Time;
			timeEdit.ShowUpDown = true;
			btnOk.Text = "OK";
			btnCancel.Text = "Cancel";
			Panel bottom = new Panel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 30;
			timeEdit.SetBounds(2, 4, 90, 22);
			btnOk.SetBounds(96, 3, 60, 24);
			btnCancel.SetBounds(160, 3, 60, 24);
			bottom.Controls.AddRange(new Control[] { timeEdit, btnOk, btnCancel });
			Controls.Add(monthCalendar);
			Controls.Add(bottom);
			Size = new Size(Math.Max(monthCalendar.SingleMonthSize.Width, 224), monthCalendar.SingleMonthSize.Height + 32);
			monthCalendar.KeyDown += monthCalendar_or_timeEdit_KeyDown;
			timeEdit.KeyDown += monthCalendar_or_timeEdit_KeyDown;
			btnOk.Click += btnOk_Click;
			btnCancel.Click += btnCancel_Click;
		}

		/// <summary>The date and time edited (a DateTime, or null).</summary>
		public object EditValue
		{
			get { return _editValue; }
			set
			{
				_editValue = value;
				if (value is DateTime)
				{
					DateTime date = (DateTime)value;
					if (date >= monthCalendar.MinDate && date <= monthCalendar.MaxDate) monthCalendar.SetDate(date);
					if (date >= timeEdit.MinDate && date <= timeEdit.MaxDate) timeEdit.Value = date;
				}
			}
		}

		protected virtual void monthCalendar_or_timeEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return) btnOk_Click(sender, EventArgs.Empty);
			else if (e.KeyCode == Keys.Escape) btnCancel_Click(sender, EventArgs.Empty);
		}

		protected virtual void btnOk_Click(object sender, EventArgs e)
		{
			_editValue = monthCalendar.SelectionStart.Date + timeEdit.Value.TimeOfDay;
			if (Closed != null) Closed(this, EventArgs.Empty);
		}

		protected virtual void btnCancel_Click(object sender, EventArgs e)
		{
			if (Closed != null) Closed(this, EventArgs.Empty);
		}
	}
}
