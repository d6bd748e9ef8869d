// Stand-in for the host IDE's object views (the right-hand panes of its database browser): grid, property and master-detail views over a Trl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;

namespace Quest.Toad.Norlera
{
	/// <summary>An object view: shows one Trl.</summary>
	public interface INorlera
	{
		ITrl Trl { get; }
		void ReleaseLocks();
	}

	/// <summary>A view that can move to another connection, if the connection suits it.</summary>
	public interface IChangeConnection
	{
		bool TestAcceptabilityConnection(IConnection connection, bool withShowErrorMessage);
	}

	/// <summary>A view's layout settings the user changed, saved between sessions.</summary>
	[Serializable]
	public class UserNorleraCustomization
	{
	}

	/// <summary>
	/// The base of object views: holds the Trl shown and reacts when its data is updated; told that objects of its Trl
	/// changed (a notification about the Trl's location or one below it), it reads its Trl again.
	/// </summary>
	public class NorleraUserControl : BaseUserControl, INorlera, Quest.Toad.Notification.IDBObjectEventSink
	{
		private ITrl _shownTrl;

		/// <summary>The Trl shown. Setting it takes its connection, subscribes to its updates and shows its data.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual ITrl Trl
		{
			get { return _shownTrl; }
			set
			{
				BaseTrl old = _shownTrl as BaseTrl;
				if (old != null) old.Updated -= OnShownTrlUpdated;
				_shownTrl = value;
				if (value != null) Connection = value.Connection; // the view works on its Trl's connection
				BaseTrl now = value as BaseTrl;
				if (now != null) now.Updated += OnShownTrlUpdated;
				if (now != null) Quest.Toad.Notification.NotificationManager.AddSubscriber(this);
				if (value != null) TrlUpdated(value, EventArgs.Empty);
			}
		}

		/// <summary>A change to the objects the view shows (at its Trl's location or below it): the Trl is read again.</summary>
		private void ShownObjectsChanged(Quest.Toad.Notification.DBObjectEventArgs args)
		{
			BaseTrl shown = _shownTrl as BaseTrl;
			if (shown == null || args.Trl == null || !IsNotDisposingOrDisposed() || !Quest.Toad.Cache.LiveCache.IsLocationInPaths(args.Trl.Location, new[] { shown.Location })) return;
			if (InvokeRequired) BeginInvoke((MethodInvoker)delegate { if (_shownTrl == shown) shown.InvalidateCache(); });
			else shown.InvalidateCache();
		}

		void Quest.Toad.Notification.IDBObjectEventSink.DBObjectCreateNotification(object sender, Quest.Toad.Notification.DBObjectEventArgs args) { ShownObjectsChanged(args); }
		void Quest.Toad.Notification.IDBObjectEventSink.DBObjectAlterNotification(object sender, Quest.Toad.Notification.DBObjectEventArgs args) { ShownObjectsChanged(args); }
		void Quest.Toad.Notification.IDBObjectEventSink.DBObjectDropNotification(object sender, Quest.Toad.Notification.DBObjectEventArgs args) { ShownObjectsChanged(args); }
		object[] Quest.Toad.Notification.IDBObjectEventSink.GetListenPaths() { return _shownTrl == null ? new object[0] : new object[] { _shownTrl.Location }; }

		/// <summary>The control that has the view's data (for focus and printing).</summary>
		[Browsable(false)]
		public virtual Control MainControl
		{
			get { return this; }
		}

		private void OnShownTrlUpdated(object sender, EventArgs e)
		{
			if (!IsNotDisposingOrDisposed()) return;
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)delegate { if (IsNotDisposingOrDisposed()) TrlUpdated(sender, e); });
			}
			else
			{
				TrlUpdated(sender, e);
			}
		}

		/// <summary>Called (on the UI thread) when the Trl's data changes.</summary>
		protected virtual void TrlUpdated(object sender, EventArgs eventArgs)
		{
		}

		/// <summary>The data of a Trl: its table, when it has one (the table its Data makes, when it makes its own); none while it loads in the background.</summary>
		protected object GetDataObject(ITrl trl)
		{
			BaseSqlTrl sqlTrl = trl as BaseSqlTrl;
			if (sqlTrl == null) return null;
			FastTable table = sqlTrl.FastTable; // starts the load when it hasn't run
			// Rows still read on another thread aren't bound (the grid would read the table while they are added):
			// the view is told again once they are in.
			if (sqlTrl.Processing && sqlTrl.BackgroundProcessing) return null;
			return (sqlTrl.Processing ? null : sqlTrl.Data as FastTable) ?? table;
		}

		public virtual void ReleaseLocks()
		{
		}

		public virtual UserNorleraCustomization CreateUserNorleraObject()
		{
			return new UserNorleraCustomization();
		}

		public virtual void SaveUserNorleraCustomization(UserNorleraCustomization customization)
		{
		}

		public virtual void ReadUserNorleraCustomization(UserNorleraCustomization customization)
		{
		}

		/// <summary>The view's toolbar, context menu and bar manager (none by default).</summary>
		[Browsable(false)]
		public virtual Bar Toolbar
		{
			get { return null; }
		}

		[Browsable(false)]
		public virtual PopupMenu PopupMenu
		{
			get { return null; }
		}

		/// <summary>
		/// The view's bar manager, made when first asked for, with the view's toolbar (its first bar): a button per action
		/// defined for the shown Trl's type, named by its handler method, that runs on the view's selected Trls.
		/// </summary>
		[Browsable(false)]
		public virtual BarManager BarManager
		{
			get
			{
				if (_barManager != null) return _barManager;
				_barManager = new BarManager();
				Bar toolbar = new Bar(_barManager, "Toolbar");
				foreach (ActionEntry action in ActionManager.Actions)
				{
					if (_shownTrl == null || !action.AppliesTo(_shownTrl)) continue;
					BarButtonItem item = new BarButtonItem(_barManager, action.Caption, action.ImageIndex) { Name = action.Invoker.MethodName };
					_barManager.Items.Add(item);
					new UIActionEntry(action, this, GetSelectedTrls, () => Connection).Bind(item);
					toolbar.AddItem(item);
				}
				BarDockControl top = new BarDockControl { Dock = DockStyle.Top };
				_barManager.DockControls.Add(top);
				Controls.Add(top);
				top.SendToBack(); // docked first, above the view
				_barManager.Form = this;
				return _barManager;
			}
		}

		private BarManager _barManager;

		/// <summary>The Trls the view's actions run on: the Trl shown.</summary>
		protected virtual ITrl[] GetSelectedTrls()
		{
			return _shownTrl == null ? null : new ITrl[] { _shownTrl };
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

		/// <summary>Where the view's actions are invoked from (the name its menus are defined under).</summary>
		public string InvocationPoint { get; set; }

		/// <summary>The connection of the Trl shown.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection { get; set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				BaseTrl old = _shownTrl as BaseTrl;
				if (old != null) old.Updated -= OnShownTrlUpdated;
				_shownTrl = null;
				Quest.Toad.Notification.NotificationManager.RemoveSubscriber(this);
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A view that shows a Trl's rows in a grid; double-clicking a row opens the child Trl the callback creates.</summary>
	public class BaseGridViewControl : NorleraUserControl
	{
		protected ToadGridControl grid;
		private CreateTrlCallback _createChild;

		/// <summary>Raised when the user opens a row's child Trl.</summary>
		public event EventHandler<ChildTrlEventArgs> ChildTrlOpened;

		public BaseGridViewControl()
			: this(null)
		{
		}

		public BaseGridViewControl(CreateTrlCallback createTrlCallback)
		{
			_createChild = createTrlCallback;
			grid = new ToadGridControl();
			grid.Dock = DockStyle.Fill;
			grid.Editable = false;
			grid.GridView.DoubleClick += delegate { OpenFocusedChild(); };
			Controls.Add(grid);
		}

		/// <summary>The grid.</summary>
		[Browsable(false)]
		public ToadGridControl Grid
		{
			get { return grid; }
		}

		public override Control MainControl
		{
			get { return grid; }
		}

		/// <summary>Creates the child Trl of a row.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CreateTrlCallback CreateTrlCallback
		{
			get { return _createChild; }
			set { _createChild = value; }
		}

		public static BaseGridViewControl CheckControl(ITrl trl, Control oldControl)
		{
			return CheckControl(trl, oldControl, null);
		}

		/// <summary>The old control if it is a plain grid view (it is reused), else a new grid view.</summary>
		public static BaseGridViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createChild)
		{
			BaseGridViewControl control = oldControl != null && oldControl.GetType() == typeof(BaseGridViewControl) ? (BaseGridViewControl)oldControl : new BaseGridViewControl();
			control.CreateTrlCallback = createChild;
			if (trl != null) control.Connection = trl.Connection;
			return control;
		}

		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
			base.TrlUpdated(sender, eventArgs);
			grid.Connection = Trl == null ? null : Trl.Connection;
			grid.DataSource = GetDataObject(Trl);
		}

		/// <summary>Opens the Trl (as a child of the view).</summary>
		protected void FollowLink(ITrl trl)
		{
			if (trl != null && ChildTrlOpened != null) ChildTrlOpened(this, new ChildTrlEventArgs(trl));
		}

		/// <summary>The child Trls of the selected rows; the Trl shown when no row is selected.</summary>
		protected override ITrl[] GetSelectedTrls()
		{
			List<ITrl> trls = new List<ITrl>();
			foreach (int handle in grid.CurrentView.GetSelectedRows())
			{
				FastRow row = grid.CurrentView.GetRow(handle) as FastRow;
				ITrl child = row == null || _createChild == null ? null : _createChild(Trl, row);
				if (child != null) trls.Add(child);
			}
			return trls.Count > 0 ? trls.ToArray() : base.GetSelectedTrls();
		}

		private void OpenFocusedChild()
		{
			if (_createChild == null || Trl == null) return;
			FastRow row = grid.CurrentView.GetRow(grid.CurrentView.FocusedRowHandle) as FastRow;
			if (row == null) return;
			ITrl child = _createChild(Trl, row);
			if (child != null && ChildTrlOpened != null) ChildTrlOpened(this, new ChildTrlEventArgs(child));
		}
	}

	/// <summary>A grid view of an object's statistics; opening a row shows the statistic the callback creates.</summary>
	public class BaseStatisticsViewControl : BaseGridViewControl
	{
		/// <summary>The old control if it is a statistics view (it is reused), else a new one.</summary>
		public static new BaseStatisticsViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createChild)
		{
			BaseStatisticsViewControl control = oldControl as BaseStatisticsViewControl ?? new BaseStatisticsViewControl();
			control.CreateTrlCallback = createChild;
			if (trl != null) control.Connection = trl.Connection;
			return control;
		}
	}

	public class ChildTrlEventArgs : EventArgs
	{
		public ChildTrlEventArgs(ITrl trl)
		{
			Trl = trl;
		}

		public ITrl Trl { get; private set; }
	}

	/// <summary>
	/// A grid view with a detail pane: the rows of the focused row's detail Trl (its Trl's ITrlDetail), beside the focused
	/// row's properties and description.
	/// </summary>
	public class MasterDetailGridViewControl : BaseGridViewControl
	{
		public delegate FastTable FocusedRowGetPropertiesDelegate(FastRow row);
		public delegate string FocusedRowGetDescriptionDelegate(FastRow row);

		private readonly SplitContainer _split = new SplitContainer();
		private readonly SplitContainer _detailSplit = new SplitContainer();
		private readonly BaseGridViewControl _detail = new BaseGridViewControl();
		private FastRow _detailRow;
		private readonly Label _propertiesCaption = new Label();
		private readonly ToadVerticalGrid _properties = new ToadVerticalGrid();
		private readonly Label _detailsCaption = new Label();
		private readonly TextBox _description = new TextBox();

		public MasterDetailGridViewControl()
		{
			Controls.Remove(grid);
			_split.Dock = DockStyle.Fill;
			_split.Orientation = Orientation.Horizontal;
			_split.Panel1.Controls.Add(grid);
			_detailSplit.Dock = DockStyle.Fill;
			_detail.Dock = DockStyle.Fill;
			_propertiesCaption.Dock = DockStyle.Top;
			_properties.Dock = DockStyle.Fill;
			_detailsCaption.Dock = DockStyle.Top;
			_description.Dock = DockStyle.Bottom;
			_description.Multiline = true;
			_description.ReadOnly = true;
			_description.Height = 60;
			_detailSplit.Panel1.Controls.Add(_detail);
			_detailSplit.Panel1.Controls.Add(_detailsCaption);
			_detailSplit.Panel2.Controls.Add(_properties);
			_detailSplit.Panel2.Controls.Add(_propertiesCaption);
			_detailSplit.Panel2.Controls.Add(_description);
			_split.Panel2.Controls.Add(_detailSplit);
			Controls.Add(_split);
			grid.GridView.FocusedRowChanged += delegate { ShowFocusedRow(); };
		}

		public string DetailsCaption
		{
			get { return _detailsCaption.Text; }
			set { _detailsCaption.Text = value; }
		}

		public string PropertiesCaption
		{
			get { return _propertiesCaption.Text; }
			set { _propertiesCaption.Text = value; }
		}

		public FocusedRowGetPropertiesDelegate FocusedRowPropertiesDelegate { get; set; }

		public FocusedRowGetDescriptionDelegate FocusedRowDescriptionDelegate { get; set; }

		public new static MasterDetailGridViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createChild)
		{
			MasterDetailGridViewControl control = oldControl as MasterDetailGridViewControl ?? new MasterDetailGridViewControl();
			control.CreateTrlCallback = createChild;
			if (trl != null) control.Connection = trl.Connection;
			return control;
		}

		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
			base.TrlUpdated(sender, eventArgs);
			ShowFocusedRow();
		}

		private void ShowFocusedRow()
		{
			FastRow row = grid.CurrentView.GetRow(grid.CurrentView.FocusedRowHandle) as FastRow;
			if (row != _detailRow) // a row's detail is read once (the row is told of on its focus and again with its Trl's data)
			{
				ITrlDetail master = Trl as ITrlDetail;
				_detailRow = row;
				_detail.Trl = row != null && master != null ? master.DetailTrl(row) : null;
				if (_detail.Trl == null) _detail.Grid.DataSource = null;
			}
			_properties.DataSource = row != null && FocusedRowPropertiesDelegate != null ? FocusedRowPropertiesDelegate(row) : null;
			_description.Text = row != null && FocusedRowDescriptionDelegate != null ? FocusedRowDescriptionDelegate(row) : string.Empty;
		}
	}

	/// <summary>A view that shows the first row of a Trl's data as a list of named fields grouped in categories.</summary>
	public class BasePropertyViewControl : NorleraUserControl
	{
		private readonly ToadVerticalGrid _verticalGrid = new ToadVerticalGrid();

		public BasePropertyViewControl()
		{
			_verticalGrid.Dock = DockStyle.Fill;
			Controls.Add(_verticalGrid);
		}

		[Browsable(false)]
		public ToadVerticalGrid VerticalGrid
		{
			get { return _verticalGrid; }
		}

		public override Control MainControl
		{
			get { return _verticalGrid; }
		}

		[Browsable(false)]
		public VerticalGridCategoryCollection Categories
		{
			get { return _verticalGrid.Categories; }
		}

		[Browsable(false)]
		public VerticalGridFieldCollection Fields
		{
			get { return _verticalGrid.Fields; }
		}

		/// <summary>The category of fields added without one.</summary>
		[DefaultValue(null)]
		public VerticalGridCategory DefaultCategory
		{
			get { return _verticalGrid.DefaultCategory; }
			set { _verticalGrid.DefaultCategory = value; }
		}

		/// <summary>The old control if it is a plain property view (it is reused), else a new one.</summary>
		public static BasePropertyViewControl CheckControl(ITrl trl, Control oldControl)
		{
			BasePropertyViewControl control = oldControl != null && oldControl.GetType() == typeof(BasePropertyViewControl) ? (BasePropertyViewControl)oldControl : new BasePropertyViewControl();
			if (trl != null) control.Connection = trl.Connection;
			return control;
		}

		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
			base.TrlUpdated(sender, eventArgs);
			_verticalGrid.DataSource = GetDataObject(Trl);
		}
	}

	/// <summary>A property view of an object with extended properties.</summary>
	public class ExtendedPropertyViewControl : BasePropertyViewControl
	{
		public new static ExtendedPropertyViewControl CheckControl(ITrl trl, Control oldControl)
		{
			ExtendedPropertyViewControl control = oldControl as ExtendedPropertyViewControl ?? new ExtendedPropertyViewControl();
			if (trl != null) control.Connection = trl.Connection;
			return control;
		}
	}

	/// <summary>A view of a table's data rows.</summary>
	public class TableDataViewControl : BaseGridViewControl
	{
		private bool _readOnlyForced;

		/// <summary>Makes the grid read-only whatever the data allows.</summary>
		public void SetReadOnlyGridForce()
		{
			_readOnlyForced = true;
			grid.Editable = false;
		}

		/// <summary>Called after the grid's columns were set up for the data.</summary>
		protected virtual void OnAfterSetupGrid()
		{
		}

		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
			base.TrlUpdated(sender, eventArgs);
			if (_readOnlyForced) grid.Editable = false;
			OnAfterSetupGrid();
		}

		public TableDataViewControl()
		{
			grid.Editable = true;
			grid.CustomPostChanges += WriteChanges;
		}

		public TableDataViewControl(CreateTrlCallback createTrlCallback)
			: base(createTrlCallback)
		{
			grid.Editable = true;
			grid.CustomPostChanges += WriteChanges;
		}

		/// <summary>Writes the rows edited in the grid back to the table, through the data Trl's adapter.</summary>
		private void WriteChanges(object sender, ToadGridControl.CustomPostChangesEventArgs e)
		{
			FastTable table = e.DataSource as FastTable;
			BaseSqlTrl data = Trl as BaseSqlTrl;
			if (e.Handled || table == null || data == null) return;
			try
			{
				using (ToadDataAdapter adapter = data.CreateAdapter(((Connection)Trl.Connection).Db()))
				{
					adapter.Update(table);
				}
				table.AcceptChanges();
			}
			catch (Exception ex)
			{
				Quest.Toad.Notification.NotificationManager.Exception(this, ex);
			}
			e.Handled = true;
		}
	}

	/// <summary>A grid view of a Trl's data table.</summary>
	public class BaseDataTableViewControl : BaseGridViewControl
	{
		public BaseDataTableViewControl(ITrl trl, CreateTrlCallback createTrlCallback)
			: base(createTrlCallback)
		{
			Trl = trl;
		}
	}

	/// <summary>A host control that holds one view control of a type at a time.</summary>
	public class NorleraCollectionControl : UserControl
	{
		/// <summary>The old control if it is a collection control, else a new one.</summary>
		public static NorleraCollectionControl CheckControl(Control oldControl)
		{
			return oldControl as NorleraCollectionControl ?? new NorleraCollectionControl();
		}

		/// <summary>The held control of the type, or null.</summary>
		public Control FindControl(Type controlType)
		{
			foreach (Control control in Controls)
			{
				if (controlType.IsInstanceOfType(control)) return control;
			}
			return null;
		}

		/// <summary>Shows the control instead of the held control of its type.</summary>
		public void ReplaceControl(Control control, IConnection connection)
		{
			if (control == null) return;
			NorleraUserControl view = control as NorleraUserControl;
			if (view != null) view.Connection = connection; // the view works on the connection it is held for
			Control old = FindControl(control.GetType());
			if (old == control) return;
			SuspendLayout();
			if (old != null)
			{
				Controls.Remove(old);
				old.Dispose();
			}
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			ResumeLayout(true);
		}
	}

	/// <summary>Builds a pie chart's values (AddValue), title and legend from a Trl.</summary>
	public abstract class TrlChartController
	{
		private readonly List<KeyValuePair<string, double>> _values = new List<KeyValuePair<string, double>>();

		public IList<KeyValuePair<string, double>> Values
		{
			get { return _values; }
		}

		protected abstract string GetTitle();

		protected virtual string GetShowLegendText(DevExpress.XtraCharts.Series series)
		{
			return series.Name;
		}

		protected abstract void FillValues();

		protected void AddValue(string name, double value)
		{
			_values.Add(new KeyValuePair<string, double>(name, value));
		}

		/// <summary>Refills the values; returns the title.</summary>
		public string Refresh()
		{
			_values.Clear();
			FillValues();
			return GetTitle();
		}

		/// <summary>The legend text of a series.</summary>
		public string LegendText(DevExpress.XtraCharts.Series series)
		{
			return GetShowLegendText(series);
		}
	}

	/// <summary>A Trl whose view shows a chart.</summary>
	public interface ITrlPropertyChart
	{
		TrlChartController GetController();
	}

	/// <summary>A view that shows the chart of a Trl's chart controller.</summary>
	public class BaseNorleraChartControl : NorleraUserControl
	{
		private readonly DevExpress.XtraCharts.ChartControl _chart = new DevExpress.XtraCharts.ChartControl();
		private readonly Label _title = new Label();

		public BaseNorleraChartControl()
		{
			_chart.Dock = DockStyle.Fill;
			_title.Dock = DockStyle.Top;
			Controls.Add(_chart);
			Controls.Add(_title);
		}

		public DevExpress.XtraCharts.ChartControl Chart
		{
			get { return _chart; }
		}

		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
			base.TrlUpdated(sender, eventArgs);
			ITrlPropertyChart chartTrl = Trl as ITrlPropertyChart;
			if (chartTrl == null) return;
			TrlChartController controller = chartTrl.GetController();
			_title.Text = controller.Refresh();
			DataTable table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Value", typeof(double));
			foreach (KeyValuePair<string, double> value in controller.Values) table.Rows.Add(value.Key, value.Value);
			_chart.DataSource = table;
		}
	}
}
