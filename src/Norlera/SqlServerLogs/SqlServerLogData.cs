/*
 * Shows the contents of one SQL Server log in a grid, with a side panel for the focused row's
 * date, source and message and for the log's name and row count. Setting the Trl detaches the old
 * data source and subscribes TrlUpdated. That handler either fills a FastTable in the background
 * through a data adapter and binds it in SetupGrid, or starts ReadData on its own thread for full
 * reads. A script engine holding the database connection is kept in connectionEngine while a read
 * runs and is guarded by engineLock; readDataCounter, changed by Cancel and ReadData, lets a
 * finished read tell whether it was superseded. The global filter for the Trl is mirrored into the
 * grid and card views as a first-column filter, and a find dialog searches the loaded rows.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Collections;

using DevExpress.XtraGrid;

using Quest.Toad.Controls;
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Trl;
using Quest.Toad.ActionManagement;
using Quest.Toad.Settings;
using Quest.Toad.Notification;
using Quest.Toad.Exceptions;
using Quest.Toad.Filter;
using Quest.Toad.Processing;
using Quest.Toad.Util;
using Quest.Toad.Plugin;
using Quest.Toad.Editor;
using Quest.Toad.Gui;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using Quest.FastData;
using DevExpress.XtraGrid.Views.Base;

using DevExpress.XtraBars;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.SqlServerLogs;
using Quest.Toad.Map;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
	/// <summary>
	/// Control registered with the Norlera framework; as a background task it reports indeterminate
	/// progress and can always be cancelled, and ConnectionChanged handlers are kept in the
	/// component's Events list.
	/// </summary>
	public sealed class SqlServerLogData : BaseUserControl, INorlera, IBackgroundTask, IConnectionControl, IExtendedSimpleExtensible, ISimpleExtensible, IHasConnection
	{
        #region All private members
		/// <summary>
		/// SQL text of the command run by ReadData, returned by Description.
		/// </summary>
		private string description = string.Empty;
		private ToadGridControl grid;
		/// <summary>
		/// Set when a live adapter is cancelled by TrlUpdated or ReadAllRows, so the next such call
		/// does not cancel again; any call that finds nothing to cancel resets it.
		/// </summary>
		private bool ignoreNextupdate;
		private SqlServerLogDataTrl _trl;
		private ScriptEngineManager scriptManager;
		private ToadDataAdapter adapter;
		private FastTable table;
		/// <summary>
		/// Engine whose DbConnection serves the current read; non-null means a read is in progress,
		/// and it is read or changed under engineLock.
		/// </summary>
		private ScriptEngine connectionEngine;
		private object engineLock = new object();
		/// <summary>
		/// Read generation number: ReadData takes the next value as its id, and Cancel bumps it, so
		/// a read whose id is below the counter has been cancelled.
		/// </summary>
		private int readDataCounter;
	    /// <summary>
	    /// Set when a view filter holds an entry other than the empty-text first-column entry that
	    /// mirrors the global filter; cleared in grid_ColumnsPopulated.
	    /// </summary>
	    private bool otherFilter;
	    /// <summary>
	    /// True when the global filter context holds a FilterInfo for this Trl that is not
	    /// unfiltered; also chooses the filter button glyph.
	    /// </summary>
	    private bool hasFilter;
        /// <summary>
        /// Maps a Trl location to the data source last bound for it; written in SetupGrid.
        /// </summary>
        private Hashtable _hashtableTrlDataSources;
	    /// <summary>
	    /// Holds the three preset columns that firstInitGrid copies into the main view.
	    /// </summary>
	    private GridView _templateGridView;
        private GridColumn _gcProcessInfo;
        private GridColumn _gcDate;
        private GridColumn _gcMessage;
        private DevExpress.XtraEditors.PanelControl panel2;
        private BaseSplitterControl baseSplitterControl1;
        private DevExpress.XtraEditors.LabelControl totalRows;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl logMessage;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl logSource;
        private DevExpress.XtraEditors.LabelControl logDate;
        private DevExpress.XtraEditors.LabelControl logName;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelTitle;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private System.ComponentModel.IContainer components;
	    /// <summary>
	    /// Kept for the control's lifetime so the find dialog reopens with the last search text and
	    /// options.
	    /// </summary>
	    private SearchProperties _searchProperties = new SearchProperties();
		/// <summary>
		/// Key for the ConnectionChanged handlers in the Events list.
		/// </summary>
		private static readonly object connectionChangedEvent = new object();
        #endregion All private members

        #region Ctr's & Init

        /// <summary>
        /// InitializeComponent must run first because it creates grid, which every later step
        /// configures.
        /// </summary>
        public SqlServerLogData()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            _hashtableTrlDataSources = new Hashtable();
            
			// Toolbar should appear right after control is created to avoid multiple repaint
			grid.AllowFilter = SettingOverride.Yes;
			grid.AllowFooter = SettingOverride.Yes;
			grid.ShowBatchPanel = SettingOverride.Yes;
			grid.AllowGroup = SettingOverride.Yes;
			grid.AllowSort = SettingOverride.Yes;
			grid.AutoBestFit = SettingOverride.Yes;
			grid.ColumnHints = true;

			// create this here so that the engine is created on this thread
			scriptManager = new ScriptEngineManager(this);

		    // Unsubscribed in Dispose; lets a filter change made elsewhere cancel the current
		    // read.
		    Global.Settings.FilterContext.ContextChanged += FilterContext_ContextChanged;
            // A view switch creates new view columns, so the global filter is applied again to
            // them.
            grid.GridControl.DefaultViewChanged += grid_DefaultViewchanged;
            
            // In a read-only application the navigator panel is hidden.
            if(MapValidation.IsAppReadOnly())
            {
                grid.ShowNavigatorPanel = SettingOverride.No;                
            }
            else
            {
                grid.ShowNavigatorPanel = SettingOverride.Default;
            }
            
            // Runs last so the view options set here override the grid settings made above.
            firstInitGrid();
		}

        /// <summary>
        /// Builds a template GridView with the Date, Message and hidden ProcessInfo columns and
        /// copies it into the main view with SynchronizeData. AutoPopulateColumns is turned off so
        /// binding a table does not add columns beyond these.
        /// </summary>
        private void firstInitGrid()
        {
            // A main view is created if the designer left none, since every later step reads
            // CurrentGridView.
            if (grid.GridControl.MainView == null)
                grid.GridControl.MainView = new GridView(grid.GridControl);

            //Create template views 
            _templateGridView = new GridView(grid.GridControl);
            _gcProcessInfo = new GridColumn();
            _gcDate = new GridColumn();
            _gcMessage = new GridColumn();
            _templateGridView.Columns.Add(_gcProcessInfo);
            _templateGridView.Columns.Add(_gcDate);
            _templateGridView.Columns.Add(_gcMessage);

            _gcProcessInfo.FieldName = "ProcessInfo";
            // ProcessInfo is kept as a column but not shown; its value appears in the detail
            // panel, read from the row.
            _gcProcessInfo.VisibleIndex = -1;

            _gcDate.FieldName = "LogDate";
            _gcDate.Caption = Global.GetString(typeof(SqlServerLogData), "Date");
            setColumnOptions(_gcDate);
            _gcDate.VisibleIndex = 0;
            _gcDate.OptionsColumn.FixedWidth = true;
            // Fixed 140-pixel date column; setGridColumns keeps it at least that wide after
            // rebinding.
            _gcDate.Width = 140;

            _gcMessage.FieldName = "Text";
            _gcMessage.Caption = Global.GetString(typeof(SqlServerLogData), "Message");
            setColumnOptions(_gcMessage);
            _gcMessage.VisibleIndex = 1;

            setViewOptions(grid);

            //Copy templates
            CurrentGridView.SynchronizeData(_templateGridView);

            // Each focus change refreshes the detail panel from the newly focused row.
            CurrentGridView.FocusedRowChanged += CurrentGridView_FocusedRowChanged;

            CurrentGridView.OptionsBehavior.AutoPopulateColumns = false;
        }

        /// <summary>
        /// Reapplies view and column options after binding, matching columns by field name against
        /// the template columns. Example: a Date column bound at width 100 is widened to 140, while
        /// one at 200 keeps its width.
        /// </summary>
        private void setGridColumns()
        {
            setViewOptions(grid);

            foreach (GridColumn gc in CurrentGridView.Columns)
            {
                setColumnOptions(gc);

                if (gc.FieldName == _gcProcessInfo.FieldName)
                {
                    gc.VisibleIndex = -1;
                }
                else if (gc.FieldName == _gcDate.FieldName)
                {
                    gc.Caption = Global.GetString(typeof (SqlServerLogData), "Date");
                    gc.VisibleIndex = 0;
                    gc.OptionsColumn.FixedWidth = true;
                        if (gc.Width < 140)
                            gc.Width = 140;
                }
                else if (gc.FieldName == _gcMessage.FieldName)
                {
                    gc.Caption = Global.GetString(typeof(SqlServerLogData), "Message");
                    gc.VisibleIndex = 1;
                }
            }
        }

        private void CurrentGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            showDetailCurrentRow();
        }

        /// <summary>
        /// Clears the panel first, so with no rows, no main GridView or a focused row that is not a
        /// FastRow the panel stays empty.
        /// </summary>
        private void showDetailCurrentRow()
        {
            logDate.Text = string.Empty;
            logSource.Text = string.Empty;
            logMessage.Text = string.Empty;
            totalRows.Text = string.Empty;

            if (CurrentGridView != null && CurrentGridView.RowCount > 0)
            {
                totalRows.Text = CurrentGridView.RowCount.ToString();

                // The "as" cast yields null when the focused handle has no FastRow, so the fields
                // stay blank.
                FastRow currentRow = CurrentGridView.GetRow(CurrentGridView.FocusedRowHandle) as FastRow;
                if (currentRow != null)
                {
                    // A LogDate that cannot be converted falls back to DateTime.MinValue, which is
                    // shown as an empty date.
                    DateTime logDateVal = DoeUtils.ConvertToDateTime(currentRow["LogDate"], DateTime.MinValue);
                    if (logDateVal == DateTime.MinValue)
                        logDate.Text = "";
                    else
                        logDate.Text = logDateVal.ToString("G");
                    logSource.Text = currentRow["ProcessInfo"].ToString();
                    logMessage.Text = currentRow["Text"].ToString();
                }
            }
        }

        /// <summary>
        /// Shows the row count and the name of the log being viewed; with no rows it clears the
        /// detail fields but leaves logName as it was.
        /// </summary>
        private void showCommonInfo()
        {
            if (CurrentGridView != null && CurrentGridView.RowCount > 0)
            {
                totalRows.Text = CurrentGridView.RowCount.ToString();

                // The parser's Schema part holds the log number; a value that does not convert
                // gives -1.
                int logIndex = DoeUtils.ConvertToInt(_trl.Parser.Schema, -1);
                // A log made from its location has no date: the log list's own log has it.
                SqlServerLogTrl currentTrl = (SqlServerLogTrl)SqlServerLogListTrl.GetSqlServerLogListTrl(_trl.Connection).GetTrls().Find(t => ((SqlServerLogTrl)t).LogNo == logIndex)
                    ?? SqlServerLogTrl.GetSqlServerLogTrl(_trl.Connection, logIndex);
                                
                logName.Text = currentTrl.Name;
            }
            else
            {
                logDate.Text = string.Empty;
                logSource.Text = string.Empty;
                logMessage.Text = string.Empty;
                totalRows.Text = string.Empty;
            }
        }

        /// <summary>
        /// Null when the main view is not a GridView, for example a card view; callers check for
        /// that.
        /// </summary>
        private GridView CurrentGridView
        {
            get
            {
                return grid.GridControl.MainView as GridView;
            }
        }

        /// <summary>
        /// Makes a column read-only and sortable, with grouping, merging and filtering turned off.
        /// </summary>
        private static void setColumnOptions(GridColumn gc)
        {
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            gc.OptionsColumn.ReadOnly = true;
            gc.OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// Accepts any object and does nothing unless it is a ToadGridControl; the view settings
        /// apply only when its main view is a GridView.
        /// </summary>
        private static void setViewOptions(object toadGridControl)
        {
            ToadGridControl tgc = toadGridControl as ToadGridControl;
            if (tgc != null)
            {
                tgc.AllowGroup = SettingOverride.No;
                tgc.AllowCardView = false;
                tgc.ShowNavigatorPanel = SettingOverride.No;
                tgc.Editable = false;

                GridView gridView = tgc.GridControl.MainView as GridView;
                {
                    if (gridView != null)
                    {
                        gridView.OptionsMenu.EnableColumnMenu = false;
                        gridView.OptionsMenu.EnableFooterMenu = false;
                        gridView.OptionsMenu.EnableGroupPanelMenu = false;
                        gridView.OptionsBehavior.AutoSelectAllInEditor = true;
                        gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
                        gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
                        gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
                        gridView.OptionsView.ShowFooter = false;
                        gridView.OptionsCustomization.AllowFilter = false;
                        gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                        gridView.OptionsSelection.MultiSelect = false;
                        gridView.OptionsNavigation.UseTabKey = true;
                        gridView.OptionsCustomization.AllowColumnMoving = false;
                        gridView.OptionsCustomization.AllowColumnResizing = true;
                        gridView.OptionsView.ColumnAutoWidth = true;
                    }
                }
            }
        }

		/// <summary>
		/// Detaches the old Trl before attaching the new one: its Updated handler is removed, its
		/// read cancelled and its engine committed, when autocommit is on, and released. Setting
		/// null, as Dispose does, only detaches.
		/// </summary>
		private SqlServerLogDataTrl Trl
		{
			set
			{
				
				IConnection oldConnection = null;

				if(_trl != null)
				{
					oldConnection = _trl.Connection;
					_trl.Updated -= TrlUpdated;
					// The running adapter is cancelled before its engine is released below.
					Cancel();

					lock(engineLock)
					{
						if(connectionEngine != null)
						{
							if(Db.Connection.AutoCommitEnabled(connectionEngine.DbConnection))
							{
								Db.Connection.CommitConnection(connectionEngine.DbConnection);
							}
							scriptManager.ReleaseEngine(connectionEngine);
							connectionEngine = null;
						}
					}
				}

				_trl = value;

				if(_trl != null)
				{
					// ConnectionChanged is raised only when the new Trl's connection differs from
					// the old one.
					ConnectionChangedEventHandler ccHandler = (ConnectionChangedEventHandler)Events[connectionChangedEvent];

					if(_trl.Connection != oldConnection && ccHandler != null)
					{
						ccHandler(this, new ConnectionEventArgs(_trl.Connection));
					}

					// Takes the current filter state for the new Trl, so the filter glyph is right
					// before any filter event arrives.
					FilterInfo info = Global.Settings.FilterContext[_trl];

					hasFilter = info != null && !info.Unfiltered;

					_trl.Updated += TrlUpdated;
				}
			}
		}

		ITrl INorlera.Trl
		{
			get
			{
				return _trl;
			}
		}

		#region Filter Events

		/// <summary>
		/// Reacts when the change targets all Trls (null Trl) or one with the same location: it
		/// records whether a filter is now active and cancels the current read.
		/// </summary>
		private void FilterContext_ContextChanged(object sender, TrlContextCollection.TrlContextChangedArgs args)
		{
			if (_trl != null)
			{
				if (args.Trl == null || _trl.Location == args.Trl.Location)
				{
					FilterInfo fi = (FilterInfo)args.NewContext;

					hasFilter = fi != null && !fi.Unfiltered;

					Cancel();
				}
			}
		}

		#endregion Filter Events

		#region Databse Events

		/// <summary>
		/// Reloads the log. It refuses to start while an engine is still held, unbinds the grid,
		/// cancels a live adapter and allocates a new engine. A limited read (ReadRows zero or
		/// more) on a connection without an exclusive read lock fills in the background; anything
		/// else reads on a separate thread through ReadData.
		/// </summary>
		private void TrlUpdated(object sender, EventArgs e)
		{
			// The grid's connection is cleared during the reload; SetupGrid sets it again.
			if (grid.Connection != null)
			{
				grid.Connection = null;
			}

			lock (engineLock)
			{
				if (connectionEngine != null)
				{
					// An engine still held means an earlier read has not released it yet, so this
					// reload is refused.
					throw new InformationException(Global.GetString(typeof(SqlServerLogData), "Already busy fetching data"));
				}
			}

            // The filter handlers are detached before the data source is cleared;
            // grid_ColumnsPopulated attaches them again.
            grid.GridView.ActiveFilter.Changed -= GridActiveFilter_Changed;
            grid.CardView.ActiveFilter.Changed -= CardActiveFilter_Changed;
            grid.DataSource = null;

			if (!ignoreNextupdate && adapter != null && adapter.IsAlive)
			{
				ignoreNextupdate = true;
				//cancel previous data adapter
			    adapter.Cancel();
				adapter.Dispose();
				grid.Adapter = adapter = null;
			}
			else
			{
				ignoreNextupdate = false;
			}

			if (!_trl.Disposed)
			{
				// Create connection engine to provide connection pool with connections				
				AllocConnectionEngine();

			    // A limited read fetches at least as many rows as the grid can show; for example
			    // ReadRows 100 with ObservableRows 250 becomes 250. A negative value means read
			    // all and is left as it is.
			    if (_trl.ReadRows >= 0)
			        _trl.ReadRows = Math.Max(_trl.ReadRows, grid.ObservableRows);

			    // A new table is used for each reload.
			    table = new FastTable();

				// Same lock as Cancel, so Cancel never sees an adapter that is half replaced.
				lock (this)
				{
				    // Background path: SchemaReady binds the table through SetupGrid, and Done
				    // releases the engine.
				    if (_trl.ReadRows >= 0 && !_trl.Connection.Capabilities.ExclusiveReadLock)
					{
						adapter = (ToadDataAdapter)_trl.CreateAdapter(connectionEngine.DbConnection);
					    adapter.ReadRows = _trl.ReadRows;
					    adapter.Done += adapter_Done;
						//Callback to handle schema event from adapter.Fill below
						adapter.SchemaReady += adapter_SchemaReady;

						adapter.FillBackground(table);
					}
					else
					{
						// Thread path: ReadData creates its own adapter on the engine allocated
						// above.
						adapter = null;
						logName.Text = string.Empty;
						Plugin.Plugin.CreateThread(ReadData).Start();
					}
				}
			}
			
			//Show common info (for selected log type)
			showCommonInfo();

		}

		/// <summary>
		/// Binds the grid once the adapter reports the table's schema, while rows may still be
		/// arriving.
		/// </summary>
		private void adapter_SchemaReady(object sender, FastTableArgs args)
		{
			SetupGrid();
		}

		/// <summary>
		/// Overwrites connectionEngine; its callers first make sure no engine is held. Cancelling
		/// the engine cancels the control's read.
		/// </summary>
		private void AllocConnectionEngine()
		{
			//allocate a connection for the life of the control

			connectionEngine = scriptManager.CreateScriptEngine();
			connectionEngine.Cancelled += Cancel;
		}

		/// <summary>
		/// When the adapter was cancelled, ForceReadAll is set on the grid. The engine is committed
		/// and released only if the sender is still the current adapter; a superseded adapter's
		/// engine is handed back by ReadAllRows' Done handler.
		/// </summary>
		private void adapter_Done(object sender, EventArgs e)
		{
            ToadDataAdapter adapterl = sender as ToadDataAdapter;
            if (adapterl != null && adapterl.Cancelled)
				grid.ForceReadAll = true;

			lock(engineLock)
			{
				if(adapter == adapterl && connectionEngine != null)
				{
					if(Db.Connection.AutoCommitEnabled(connectionEngine.DbConnection) && _trl != null)
					{
						Db.Connection.CommitConnection(connectionEngine.DbConnection);
					}
					scriptManager.ReleaseEngine(connectionEngine);
					connectionEngine = null;
				}
			}
		}

		/// <summary>
		/// Handles the grid's request to read all rows, only after a limited read (ReadRows above
		/// 0). It cancels a live background adapter, sets ReadRows to -1 and runs ReadData on a new
		/// thread with a new engine.
		/// </summary>
		private void ReadAllRows(object sender, CancelEventArgs args)
		{
			if (_trl != null && _trl.ReadRows > 0)
			{
				lock(this)
				{
					if(!ignoreNextupdate && adapter != null && adapter.IsAlive)
					{
						ignoreNextupdate = true;
						// The cancelled adapter's engine is given back when that adapter is done
						// with it: adapter_Done no longer matches it, and a new engine is taken below.
						ScriptEngine cancelledEngine;
						// The old engine is detached under engineLock so that the busy check below
						// passes and adapter_Done does not release it twice.
						lock(engineLock) { cancelledEngine = connectionEngine; connectionEngine = null; }
						adapter.Done += delegate { if (cancelledEngine != null) scriptManager.ReleaseEngine(cancelledEngine); };
						adapter.Cancel();
						adapter.Dispose();
						adapter = null;
					}
					else
					{
						ignoreNextupdate = false;
					}
					// An engine still held here belongs to a read that was not cancelled above
					// (ReadData); as in TrlUpdated, a second read is refused rather than run beside it.
					lock (engineLock)
					{
						if (connectionEngine != null)
						{
							throw new InformationException(Global.GetString(typeof(SqlServerLogData), "Already busy fetching data"));
						}
					}
					// -1 makes ReadData's adapter fetch every row.
					_trl.ReadRows = -1;
					AllocConnectionEngine();
					adapter = (ToadDataAdapter)_trl.CreateAdapter(connectionEngine.DbConnection);
					adapter.ReadRows = -1;
					logName.Text = string.Empty;
					Plugin.Plugin.CreateThread(ReadData).Start();
				}
			}
		}
        #endregion Database Events

        #endregion Ctr's & Init

		/// <summary>
		/// Both overloads return the log data Trl for the uri and connection.
		/// </summary>
		public static ITrl CreateTrl(string uri, Db.Connection conn, string helpFile, string helpTopic)
		{
			return SqlServerLogDataTrl.GetSqlServerLogDataTrl(uri, conn);
		}

		public static ITrl CreateTrl(string uri, Db.Connection conn)
		{
			return SqlServerLogDataTrl.GetSqlServerLogDataTrl(uri, conn);
		}

		/// <summary>
		/// Create the Control that wraps this Trl.
		/// </summary>
		/// <param name="trl">
		/// The trl instance that the control is should wrap.
		/// </param>
		/// <returns>
		/// The control instance.
		/// </returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// Reuses the previous control when it is already a SqlServerLogData, so switching logs
			// keeps the same grid.
			SqlServerLogData control = oldControl as SqlServerLogData;

			if(control == null)
			{
				control = new SqlServerLogData();
			}

			// Marks the Trl for background processing before it is attached.
			trl.BackgroundProcessing = true;
			control.Trl = (SqlServerLogDataTrl)trl;
			control.grid.Connection = (Db.Connection)trl.Connection;
            
            // Starts the first load directly; TrlUpdated does not read its sender, so the value
            // passed here has no effect.
            control.TrlUpdated(EnumBoolTriplicate.True, null);

			return control;
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer layout; the constructor and firstInitGrid override several of the grid settings
		/// made here.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerLogData));
            this.grid = new Quest.Toad.Grid.ToadGridControl();
            this.panel2 = new DevExpress.XtraEditors.PanelControl();
            this.totalRows = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.logMessage = new DevExpress.XtraEditors.LabelControl();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.logSource = new DevExpress.XtraEditors.LabelControl();
            this.logDate = new DevExpress.XtraEditors.LabelControl();
            this.logName = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelTitle = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.baseSplitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.panel2)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowCardView = true;
            this.grid.AllowDeleteRow = true;
            this.grid.AllowFilter = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.AllowFooter = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.AllowGridView = false;
            this.grid.AllowGroup = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.AllowInsertRow = true;
            this.grid.AllowOpenAsChart = true;
            this.grid.AllowOpenInPivotGrid = true;
            this.grid.AllowOpenInReportDesigner = true;
            this.grid.AllowOpenInTableBrowser = true;
            this.grid.AllowPreview = true;
            this.grid.AllowSaveToXSD = true;
            this.grid.AllowSort = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.AutoBestFit = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.AutoPopulateColumns = true;
            this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grid.ColumnAutoWidth = false;
            this.grid.ColumnHints = false;
            this.grid.Connection = null;
            this.grid.DataSource = null;
            this.grid.DefaultSchema = null;
            this.grid.DisposeOldSource = true;
            resources.ApplyResources(this.grid, "grid");
            this.grid.Editable = false;
            this.grid.ForceReadAll = false;
            this.grid.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.SeparateCardView = true;
            this.grid.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.No;
            this.grid.ShowLineNumbers = false;
            this.grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Yes;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.ShowPreview = false;
            this.toolTip.SetSuperTip(this.grid, null);
            this.grid.UseEmbeddedNavigator = true;
            this.grid.ColumnsPopulated += new System.EventHandler(this.grid_ColumnsPopulated);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.totalRows);
            this.panel2.Controls.Add(this.labelControl5);
            this.panel2.Controls.Add(this.logMessage);
            this.panel2.Controls.Add(this.labelControl7);
            this.panel2.Controls.Add(this.logSource);
            this.panel2.Controls.Add(this.logDate);
            this.panel2.Controls.Add(this.logName);
            this.panel2.Controls.Add(this.labelControl1);
            this.panel2.Controls.Add(this.labelTitle);
            this.panel2.Controls.Add(this.labelControl3);
            this.panel2.Controls.Add(this.labelControl2);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            this.toolTip.SetSuperTip(this.panel2, null);
            // 
            // totalRows
            // 
            this.totalRows.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.totalRows, "");
            this.helpTopicProvider.SetHelpTopic(this.totalRows, "");
            resources.ApplyResources(this.totalRows, "totalRows");
            this.totalRows.Name = "totalRows";
            // 
            // labelControl5
            // 
            this.labelControl5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelControl5, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl5, "");
            resources.ApplyResources(this.labelControl5, "labelControl5");
            this.labelControl5.Name = "labelControl5";
            // 
            // logMessage
            // 
            resources.ApplyResources(this.logMessage, "logMessage");
            this.logMessage.Appearance.Options.UseTextOptions = true;
            this.logMessage.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.logMessage.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.logMessage.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.logMessage, "");
            this.helpTopicProvider.SetHelpTopic(this.logMessage, "");
            this.logMessage.Name = "logMessage";
            // 
            // labelControl7
            // 
            this.labelControl7.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelControl7, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl7, "");
            resources.ApplyResources(this.labelControl7, "labelControl7");
            this.labelControl7.Name = "labelControl7";
            // 
            // logSource
            // 
            this.logSource.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.logSource, "");
            this.helpTopicProvider.SetHelpTopic(this.logSource, "");
            resources.ApplyResources(this.logSource, "logSource");
            this.logSource.Name = "logSource";
            // 
            // logDate
            // 
            this.logDate.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.logDate, "");
            this.helpTopicProvider.SetHelpTopic(this.logDate, "");
            resources.ApplyResources(this.logDate, "logDate");
            this.logDate.Name = "logDate";
            // 
            // logName
            // 
            this.logName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.logName, "");
            this.helpTopicProvider.SetHelpTopic(this.logName, "");
            resources.ApplyResources(this.logName, "logName");
            this.logName.Name = "logName";
            // 
            // labelControl1
            // 
            this.labelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // labelTitle
            // 
            this.labelTitle.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelTitle, "");
            this.helpTopicProvider.SetHelpTopic(this.labelTitle, "");
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelControl3
            // 
            this.labelControl3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelControl3, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl3, "");
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // labelControl2
            // 
            this.labelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this.labelControl2, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl2, "");
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // baseSplitterControl1
            // 
            this.baseSplitterControl1.AnimationDelay = 20;
            this.baseSplitterControl1.AnimationStep = 20;
            this.baseSplitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Etched;
            this.baseSplitterControl1.CollapseEnabled = true;
            this.baseSplitterControl1.Control1 = null;
            this.baseSplitterControl1.Control2 = this.panel2;
            this.baseSplitterControl1.ControlHost = this;
            this.baseSplitterControl1.ControlToHide = this.panel2;
            resources.ApplyResources(this.baseSplitterControl1, "baseSplitterControl1");
            this.baseSplitterControl1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl1, "");
            this.baseSplitterControl1.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterControl1.Name = "baseSplitterControl1";
            this.toolTip.SetSuperTip(this.baseSplitterControl1, null);
            this.baseSplitterControl1.TabStop = false;
            this.baseSplitterControl1.UseAnimations = false;
            this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.NativeWMP;
            // 
            // SqlServerLogData
            // 
            this.Controls.Add(this.grid);
            this.Controls.Add(this.baseSplitterControl1);
            this.Controls.Add(this.panel2);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SqlServerLogData";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

        /// <summary>
        /// Mirrors the global filter SQL as a filter entry with empty display text on the first
        /// column of both the grid and card views, unless such an entry is already there. The
        /// Changed handlers are detached while the entries are added, so adding them does not count
        /// as a user change.
        /// </summary>
        private void grid_ColumnsPopulated(object sender, EventArgs e)
        {
            if (_trl == null)
                return;

            FilterInfo filter = Global.Settings.FilterContext[_trl];

            if (filter != null)
            {
                if (grid.GridView.Columns.Count > 0 || grid.CardView.Columns.Count > 0)
                {
                    grid.GridView.ActiveFilter.Changed -= GridActiveFilter_Changed;
                    grid.CardView.ActiveFilter.Changed -= CardActiveFilter_Changed;

                    // Whitespace in the filter SQL is simplified before it becomes the column
                    // filter.
                    string filterSql = Global.SimplifyWhitespace(filter.GetSql());
                    otherFilter = false;
                    if (grid.GridView.Columns.Count > 0 && !HasFilter(grid.GridView.ActiveFilter, grid.GridView.Columns[0]))
                    {
                        ViewColumnFilterInfo f = new ViewColumnFilterInfo(grid.GridView.Columns[0], new ColumnFilterInfo("", filterSql));
                        grid.GridView.ActiveFilter.Add(f);
                    }
                    if (grid.CardView.Columns.Count > 0 && !HasFilter(grid.CardView.ActiveFilter, grid.CardView.Columns[0]))
                    {
                        ViewColumnFilterInfo f = new ViewColumnFilterInfo(grid.CardView.Columns[0], new ColumnFilterInfo("", filterSql));
                        grid.CardView.ActiveFilter.Add(f);
                    }

                    grid.GridView.ActiveFilter.Changed += GridActiveFilter_Changed;
                    grid.CardView.ActiveFilter.Changed += CardActiveFilter_Changed;
                }
            }
        }

        /// <summary>
        /// Deferred through Global.BeginInvoke rather than run inside the view-change event.
        /// </summary>
        private void grid_DefaultViewchanged(object sender, EventArgs e)
        {
            Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), sender, e);
        }

        /// <summary>
        /// Any entry on another column, or with display text, marks otherFilter. When the mirrored
        /// filter is active and the view's filter list becomes empty, the global filter is put back
        /// if other filters were involved; otherwise the user removed it, so the Trl's filter
        /// context is cleared.
        /// </summary>
        private void GridActiveFilter_Changed(object sender, EventArgs e)
        {
            for (int i = 0; i < grid.GridView.ActiveFilter.Count; i++)
            {
                ColumnFilterInfo info = grid.GridView.ActiveFilter[i].Filter;
                if (grid.GridView.ActiveFilter[i].Column != grid.GridView.Columns[0] || !string.IsNullOrEmpty(info.FilterString))
                {
                    otherFilter = true;
                }
            }

            if (_trl != null && hasFilter)
            {
                if (grid.GridView.ActiveFilter.Count == 0)
                {
                    if (otherFilter)
                        Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), null, null);
                    else
                        Global.Settings.FilterContext[_trl] = null;
                }
            }
        }

        /// <summary>
        /// Card-view counterpart of GridActiveFilter_Changed, with the same rules.
        /// </summary>
        private void CardActiveFilter_Changed(object sender, EventArgs e)
        {
        
            for (int i = 0; i < grid.CardView.ActiveFilter.Count; i++)
            {
                ColumnFilterInfo info = grid.CardView.ActiveFilter[i].Filter;
                if (grid.CardView.ActiveFilter[i].Column != grid.CardView.Columns[0] || !string.IsNullOrEmpty(info.FilterString))
                {
                    otherFilter = true;
                }
            }

            if (_trl != null && hasFilter)
            {
                if (grid.CardView.ActiveFilter.Count == 0)
                {
                    if (otherFilter)
                        Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), null, null);
                    else
                        Global.Settings.FilterContext[_trl] = null;
                }
            }
        }

        /// <summary>
        /// Finds the entry added by grid_ColumnsPopulated: one on the first column with an empty
        /// FilterString. A first-column entry with visible text does not count.
        /// </summary>
        private bool HasFilter(ViewFilter filter, GridColumn firstColumn)
        {
            for (int i = 0; i < filter.Count; i++)
            {
                ColumnFilterInfo info = filter[i].Filter;
                if (filter[i].Column == firstColumn && string.IsNullOrEmpty(info.FilterString))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Trl = null runs even when disposing is false, so the read is cancelled and the engine
        /// released in both cases.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			Trl = null;

			if( disposing )
			{
                Global.Settings.FilterContext.ContextChanged -= FilterContext_ContextChanged;
                grid.ReadAllRows -= ReadAllRows;

				if(components != null) 
				{
					components.Dispose();
				}

				// A read still running is cancelled before the script manager that owns its engine
				// is disposed.
				if (adapter != null && adapter.IsAlive)
				{
					adapter.Cancel();
					adapter.Dispose();
				}

				if(connectionEngine != null)
				{
					scriptManager.ReleaseEngine(connectionEngine);
				}
				scriptManager.Dispose();

                if (_templateGridView != null)
                {
                    _templateGridView.Dispose();
                }
            }

            base.Dispose( disposing );
		}

		/// <summary>
		/// Releasing locks here means cancelling the current adapter, if any.
		/// </summary>
		public void ReleaseLocks()
		{
			if(_trl != null && adapter != null)
			{
				adapter.Cancel();
			}
		}

		#region IBackgroundTask Members

		/// <summary>
		/// Holds the SQL text of the last ReadData command, or empty before any read.
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
		}

		public bool CanCancel
		{
			get
			{
				return true;
			}
		}

		public int TotalSteps
		{
			get
			{
				return -1; //indeterminite
			}
		}

		public bool Processing
		{
			get
			{
				return true;
			}
		}

		public int FinishedSteps
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Bumps the read generation under lock(this), so a running ReadData with an older id
		/// treats its failure as a cancellation and skips binding. Only a live adapter is
		/// cancelled.
		/// </summary>
		public void Cancel()
		{
			lock (this)
			{
				readDataCounter++;
				if (adapter != null && adapter.IsAlive)
				{
					adapter.Cancel();
				}
			}
		}

		/// <summary>
		/// Signature matching the engine's Cancelled event.
		/// </summary>
		private void Cancel(object sender, EventArgs args)
		{
			Cancel();
		}

		#endregion

		#region IConnectionControl Members

		/// <summary>
		/// The setter ignores its value; the connection always comes from the Trl.
		/// </summary>
		public IConnection Connection
		{
			get
			{
				if (_trl == null)
				{
					return null;
				}
				return _trl.Connection;
			}
			set
			{
			}
		}

		/// <summary>
		/// Handlers passed to ConnectionChanging are not stored, so none are ever called.
		/// </summary>
		public event ConnectionChangingEventHandler ConnectionChanging
		{
			add
			{
			}
			remove
			{
			}
		}

		/// <summary>
		/// Stored under connectionChangedEvent and raised by the Trl setter.
		/// </summary>
		public event ConnectionChangedEventHandler ConnectionChanged
		{
			add
			{
				Events.AddHandler(connectionChangedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(connectionChangedEvent, value);
			}
		}

		#endregion

		#region IExtendedSimpleExtensible Members

		/// <summary>
		/// No toolbar of its own; the menu and bar manager come from the grid.
		/// </summary>
		public Bar Toolbar
		{
			get
			{
				return null;
			}
		}

		public PopupMenu PopupMenu
		{
			get
			{
				return grid.PopupMenu;
			}
		}

		public BarManager BarManager
		{
			get
			{
				return grid.BarManager;
			}
		}

		/// <summary>
		/// Name under which actions for this view are looked up.
		/// </summary>
		public string InvocationPoint
		{
			get
			{
				return "SQLSERVERLOGCONTENTS";
			}
		}

		public string ModuleName
		{
			get
			{
				return "DatabaseBrowser";
			}
		}

		#endregion

		/// <summary>
		/// This is the function (method) that reads the data from Db.
		/// </summary>
		private void ReadData()
		{
			// Runs on a thread from Plugin.CreateThread. Its id is the counter after increment, so
			// any later Cancel raises the counter above the id.
			BackgroundProcess process = null;
			int readDataId = ++readDataCounter;
			try
			{
				lock (this)
				{
					// Under lock(this), like Cancel, so a cancel either sees this adapter or bumps
					// the counter first.
					adapter = (ToadDataAdapter)_trl.CreateAdapter(connectionEngine.DbConnection);
					adapter.ReadRows = _trl.ReadRows;
				}

				try
				{
					description = adapter.DbDataAdapter.SelectCommand.CommandText;
					process = new BackgroundProcess(this);
					// The table is emptied so rows from an earlier fill are not kept.
					table.Clear();

					adapter.Fill(table);
				}
				catch
				{
					// A fill error after a cancel (id below the counter) is turned into an
					// IgnoredException; any other error is rethrown. Both reach
					// NotificationManager below.
					if (readDataId < readDataCounter)
					{
						//process was cancelled
						throw new IgnoredException(Global.GetString(typeof(SqlServerLogData), "Command cancelled by user"));
					}
					else
					{
						throw;
					}
				}
				finally
				{
					// Runs whether the fill succeeded or failed: the engine is committed, when
					// autocommit is on, and released.
					lock (engineLock)
					{
						if (connectionEngine != null)
						{
							if (Db.Connection.AutoCommitEnabled(connectionEngine.DbConnection))
							{
								Db.Connection.CommitConnection(connectionEngine.DbConnection);
							}
							scriptManager.ReleaseEngine(connectionEngine);
							connectionEngine = null;
						}
					}
				}

				// Only the newest read binds the grid. Example: read id 3, then Cancel raises the
				// counter to 4, so this read does not call SetupGrid.
				if (readDataId == readDataCounter)
				{
					// SetupGrid is posted through Global.BeginInvoke rather than called from the
					// worker thread.
					Global.BeginInvoke(new ThreadStart(SetupGrid));
				}

			}
			catch (Exception ex)
			{
				NotificationManager.Exception(this, ex);
			}
			finally
			{
				if (process != null)
				{
					process.Dispose();
				}
			}
		}

		/// <summary>
		/// Binds the filled table to the grid. Column descriptors come from the parent Trl, whose
		/// location is the current one cut at its last slash: "a/b/c" gives "a/b". It also renames
		/// captions, sets ForceReadAll, restores multi-select and row focus, and reattaches the
		/// connection.
		/// </summary>
		private void SetupGrid()
        {
            ITrl parent = TrlScheme.CreateTrl(_trl.Location.Substring(0, _trl.Location.LastIndexOf('/')), _trl.Connection);
            ITrlColumnList columnParent = parent as ITrlColumnList;

			if (columnParent != null)
			{
				grid.ColumnDescriptors = columnParent.GetColumnTrls();
			}
			else
			{
				grid.ColumnDescriptors = null;
			}


            // The ErrorLevel caption becomes a blank so that column shows no header text.
            FastUtil.RenameCaption(table, "ErrorLevel", " ");
			FastUtil.RenameCaption(table, "LogDate", Global.GetString(typeof(SqlServerLogData), "Date"));
			FastUtil.RenameCaption(table, "Text", Global.GetString(typeof(SqlServerLogData), "Message"));

			grid.DataSource = table;
			grid.Adapter = adapter;

			// Removing before adding keeps exactly one ReadAllRows subscription across repeated
			// binds.
			grid.ReadAllRows -= ReadAllRows;
			// ForceReadAll is set when a finished read returned exactly ReadRows rows, so more may
			// exist; for example 250 rows with ReadRows 250 sets it, while 120 rows does not.
			grid.ForceReadAll = table.Rows.Count == _trl.ReadRows && !adapter.IsAlive;
			grid.ReadAllRows += ReadAllRows;

            if (_trl != null)
            {
                if (_hashtableTrlDataSources.ContainsKey(_trl.Location))
                    _hashtableTrlDataSources[_trl.Location] = grid.DataSource;
                else
                    _hashtableTrlDataSources.Add(_trl.Location, grid.DataSource);               
            }

            setGridColumns();
            showCommonInfo();
            showDetailCurrentRow();

            GridView gv = (GridView)grid.GridControl.MainView;
            // Turns back on the multi-select and focus settings that setViewOptions, called from
            // setGridColumns, turned off.
            gv.OptionsSelection.MultiSelect = true;
            gv.OptionsSelection.EnableAppearanceFocusedCell = true;
            gv.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
                       
            grid.Connection = _trl.Connection;
            grid.Editable = false;

            foreach (GridColumn gc in gv.Columns)
            {
                gc.OptionsColumn.AllowEdit = false;
                gc.OptionsColumn.ReadOnly = true;
            }
        }

        /// <summary>
        /// This gets called by the Norlera framework to determine what the current selection
        /// will enable/disable menu item behaviors.
        /// </summary>
        public int GetSelCount()
		{
			// Reports no selection.
			return 0;
		}
		/// <summary>
		/// This gets called by the Norlera framework if this class needs to determine what Trl
		/// should be used for a Hidden tab when a user asks to get the SQL of an object.
		/// </summary>
		public ITrl[] GetDataTrls()
		{
			// No Trls are supplied for hidden tabs.
			return new ITrl[] {} ;
		}

		public Control MainControl
		{
			get
			{
				return grid;
			}
		}

		/// <summary>
		/// Return the Trl that is associated with each SqlServerLogData instance.
		/// </summary>
		public ShowTrl GetTrl
		{
			get
			{
				return _trl;
			}
		}

		#region Filter

		/// <summary>
		/// The bar item's form has this control as its parent; the item shows one of two image-list
		/// glyphs depending on hasFilter, and is disabled elsewhere.
		/// </summary>
		public static void DefineFilterIdle(BarItem item)
		{
			Control c = item.Manager.Form;
			SqlServerLogData norlera = c.Parent as SqlServerLogData;

			if(norlera != null)
			{
				item.Enabled = true;
				item.Glyph = Global.ImageList.Images[norlera.hasFilter ? 344 : 139];
			}
			else
			{
				item.Enabled = false;
			}
		}

		/// <summary>
		/// Opens the filter editor for this control's Trl.
		/// </summary>
		public static void DefineFilter(object sender, ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			if (entry != null)
			{                
				SqlServerLogData norlera = (SqlServerLogData)entry.Instance;
				FilterEditor.ShowDialog(norlera._trl);
			}
		}

		#endregion Filter

		#region Refresh

		/// <summary>
		/// Finds this control through the bar item's form and invalidates its Trl's cache.
		/// </summary>
		public static void RefreshRHS(BarItem item)
		{
			Control c = item.Manager.Form;
			SqlServerLogData norlera = c.Parent as SqlServerLogData;

			if(norlera != null)
			{
				norlera._trl.InvalidateCache();
			}
		}

		/// <summary>
		/// Same as the BarItem overload, but finds the control through the action entry.
		/// </summary>
		public static void RefreshRHS(object sender, ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			if (entry != null)
			{
				SqlServerLogData norlera = entry.Instance as SqlServerLogData;
				if (norlera != null)
				{
					norlera._trl.InvalidateCache();
				}
			}
		}

		#endregion Refresh

		#region CycleLog

		/// <summary>
        /// Bar on table (Right Hand Side)
		/// </summary>
		public static void CycleLogIdleDelegateRHS(BarItem item)
		{

			// Both cycle-log idle handlers enable and show their item unconditionally.
			item.Enabled = true;
			item.Visibility = BarItemVisibility.Always;
		}

        /// <summary>
        /// Bar on table (Left Hand Side)
        /// </summary>
        public static void CycleLogIdleDelegateLHS(BarItem item)
        {
            item.Enabled = true;
            item.Visibility = BarItemVisibility.Always;
        }

        #endregion CycleLog

        #region Find Record
        /// <summary>
        /// Opens the search dialog only when the grid has a data source; the dialog runs
        /// ExecuteSearch through the delegate, and it is disposed even if ShowDialog throws.
        /// </summary>
        public static void FindRecord(object sender, ItemClickEventArgs e)
        {
            SearchRecordForm f = null;
            try
            {
                UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
                if (entry != null)
                {
                    SqlServerLogData norlera = entry.Instance as SqlServerLogData;
                    if (norlera != null && norlera.grid.DataSource != null)
                    {
                        f = new SearchRecordForm(norlera._searchProperties, new ExecuteSearchDelegate(norlera.ExecuteSearch));
                        f.ShowDialog();
                    }
                }
            }
            finally
            {
                if (f != null)
                    f.Dispose();
            }
        }

        /// <summary>
        /// Searches from the row after the focused one to the end, then again from row 0. Example:
        /// 10 rows, focus on 7, match only on row 2: rows 8 and 9 fail, then the second pass finds
        /// 2 and focuses it. A match only on the focused row is found by the second pass.
        /// </summary>
        public void ExecuteSearch()
        {
            bool foundFind = false;
            if (grid.DataSource != null && CurrentGridView != null && CurrentGridView.RowCount > 0)
            {
                //Search from FocusedRowHandle
                int foundRow = findRecord(CurrentGridView.FocusedRowHandle + 1);
                if (foundRow >= 0)
                {
                    foundFind = true;
                    CurrentGridView.FocusedRowHandle = foundRow;
                }
                else
                {
                    //Search all rows
                    foundRow = findRecord(0);
                    if (foundRow >= 0)
                    {
                        foundFind = true;
                        CurrentGridView.FocusedRowHandle = foundRow;
                    }
                }

                if (!foundFind)
                {
                    ConfirmationForm.Show(Global.GetString(typeof(SqlServerLogData), "The search item was not found."));
                }
            }
            else
            {
                ConfirmationForm.Show(Global.GetString(typeof(SqlServerLogData), "Search is impossible because the data set is empty."));
            }
            
        }

        /// <summary>
        /// Linear scan over row handles from startRowHandle; the date is checked before the
        /// message, and -1 means no match.
        /// </summary>
        private int findRecord(int startRowHandle)
        {
            for (int i = startRowHandle; i < CurrentGridView.RowCount; i++)
            {
                FastRow row = CurrentGridView.GetRow(i) as FastRow;

                if (row != null)
                {
                    if (_searchProperties.EnumColumn == EnumColumnSearch.Date || _searchProperties.EnumColumn == EnumColumnSearch.All)
                    {
                        if (strContains(row["LogDate"].ToString(), _searchProperties.SearchStr, _searchProperties.EnumCase))
                            return i;
                    }
                    if (_searchProperties.EnumColumn == EnumColumnSearch.Message || _searchProperties.EnumColumn == EnumColumnSearch.All)
                    {
                        if (strContains(row["Text"].ToString(), _searchProperties.SearchStr, _searchProperties.EnumCase))
                            return i;
                    }
                }
            }

            return -1;                
        }

        /// <summary>
        /// Null text on either side gives false. Ignore uses an ordinal case-insensitive IndexOf;
        /// any other value uses case-sensitive Contains. An empty search string matches every row,
        /// since both return a match for "".
        /// </summary>
        private bool strContains(string mainStr, string subStr, EnumCaseIgnoreOrMatch caseIgnore)
        {
            bool result = false;
            if (mainStr == null || subStr == null)
                return result;

            if (caseIgnore == EnumCaseIgnoreOrMatch.Ignore)
            {
                if (mainStr.IndexOf(subStr, StringComparison.OrdinalIgnoreCase) >= 0)
                    result = true;
            }
            else
            {
                result = mainStr.Contains(subStr);
            }
            return result;
        }
        #endregion Find Record
    }
}
