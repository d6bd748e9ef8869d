/*
 * Shows the rows of an agent log in a read-only grid, with a side panel giving the focused row's
 * details and the row count. CreateControl hands the control a log TRL. The Trl setter subscribes
 * to the TRL's Updated event, and TrlUpdated then starts a read, either as a background fill
 * through a data adapter or on a worker thread in ReadData. Both paths end in SetupGrid, which
 * binds the filled table, lays out the error-level, date and message columns and refreshes the
 * panel. Each read holds one script engine, guarded by engineLock, that is committed and released
 * when the read ends; Cancel bumps readDataCounter so that a superseded ReadData neither reports
 * its failure as such nor binds its result. The static members serve as toolbar and menu actions
 * for filter, refresh, search and version-dependent item visibility.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Processing;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Editor;
using Quest.Toad.Exceptions;
using Quest.Toad.Filter;
using Quest.Toad.Grid;
using Quest.Toad.Gui;
using Quest.Toad.Notification;
using Quest.Toad.Plugin;
using Quest.Toad.Settings;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.AgentLogs;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
	/// <summary>
	/// Handles display of a table row set.
	/// </summary>
	public sealed class AgentLogData : BaseUserControl, INorlera, IBackgroundTask, IConnectionControl, IExtendedSimpleExtensible, ISimpleExtensible, IHasConnection
	{
		/// <summary>
		/// SQL text of the command ReadData runs; returned by Description while the read is shown
		/// as a background process.
		/// </summary>
		private string description = string.Empty;
		/// <summary>
		/// Guards connectionEngine: the paths that commit and release the engine do so under this
		/// lock and then set the field to null, so a later path finds nothing left to release.
		/// </summary>
		private object engineLock = new object();
		/// <summary>
		/// Search settings kept across Find dialogs; the dialog edits them and findRecord reads
		/// them.
		/// </summary>
		private SearchProperties _searchProperties = new SearchProperties();

		private ToadGridControl grid;
		/// <summary>
		/// Alternates between calls to TrlUpdated and ReadAllRows: a call that cancels a live
		/// adapter sets it, and the next call finds it set, leaves the adapter alone and clears it.
		/// </summary>
		private bool ignoreNextupdate;
		private AgentLogDataTrl _trl;
		private ScriptEngineManager scriptManager;
		private ToadDataAdapter adapter;
		/// <summary>
		/// Table the current read fills; TrlUpdated replaces it for each new read and SetupGrid
		/// binds it to the grid.
		/// </summary>
		private FastTable table;
		/// <summary>
		/// Engine whose database connection the current read uses; null when no read holds one.
		/// TrlUpdated and ReadAllRows refuse to start a read while it is set.
		/// </summary>
		private ScriptEngine connectionEngine;
		/// <summary>
		/// Read generation: Cancel and each ReadData call increment it, and ReadData compares its
		/// own value with the current one to tell whether it was superseded.
		/// </summary>
		private int readDataCounter;
		/// <summary>
		/// Key for the ConnectionChanged handlers stored in the control's Events list.
		/// </summary>
		private static readonly object connectionChangedEvent = new object();
		/// <summary>
		/// Set when a view holds a filter entry other than the one this control adds for the saved
		/// filter; cleared when grid_ColumnsPopulated re-adds that entry.
		/// </summary>
		private bool otherFilter;
		/// <summary>
		/// True when the TRL's saved filter context exists and is not marked unfiltered; it also
		/// picks the glyph in DefineFilterIdle.
		/// </summary>
		private bool hasFilter;
		/// <summary>
		/// Maps a TRL location to the data source SetupGrid last bound for it.
		/// </summary>
		private System.Collections.Hashtable _hashtableTrlDataSources = null;
		/// <summary>
		/// Template view whose three columns firstInitGrid copies into the main view; the field
		/// names of those columns are also the keys that setGridColumns and the cell drawing match
		/// on.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _templateGridView = null;
		private DevExpress.XtraGrid.Columns.GridColumn _gcType = null;
		private DevExpress.XtraGrid.Columns.GridColumn _gcDate = null;
		private DevExpress.XtraGrid.Columns.GridColumn _gcMessage = null;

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
		private Container components = null;
		/// <summary>
		/// Switching TRLs first detaches the old one: its Updated handler is removed, the running
		/// read is cancelled, and its engine is committed when auto-commit is on and then released.
		/// The new TRL raises ConnectionChanged if its connection differs from the old one, has its
		/// filter state read, and gets its Updated event hooked. Setting null only does the detach.
		/// </summary>
		private AgentLogDataTrl Trl
		{
			set
			{
				IConnection oldConnection = null;
				if (_trl != null)
				{
					oldConnection = _trl.Connection;
					_trl.Updated -= new EventHandler(TrlUpdated);
					Cancel();
					lock(engineLock)
					{
						if (connectionEngine != null)
						{
							if (Connection.AutoCommitEnabled(connectionEngine.DbConnection))
							{
								Connection.CommitConnection(connectionEngine.DbConnection);
							}
							scriptManager.ReleaseEngine(connectionEngine);
							connectionEngine = null;
						}
					}
				}

				_trl = value;

				if (_trl != null)
				{
					ConnectionChangedEventHandler handler = (ConnectionChangedEventHandler)Events[connectionChangedEvent];
					if (_trl.Connection != oldConnection && handler != null)
					{
						handler(this, new ConnectionEventArgs(_trl.Connection));
					}

					// FilterContext is indexed by TRL; a missing entry or one marked unfiltered
					// leaves hasFilter false.
					FilterInfo info = Global.Settings.FilterContext[_trl];
					hasFilter = info != null && !info.Unfiltered;

					_trl.Updated += new EventHandler(TrlUpdated);
				}
			}
		}

		ITrl INorlera.Trl
		{
			get { return _trl; }
		}

		/// <summary>
		/// Reacts to saved-filter changes for this TRL's location, or for all TRLs when args.Trl is
		/// null: hasFilter is recomputed from the new context and the running read is cancelled.
		/// </summary>
		void FilterContext_ContextChanged(object sender, TrlContextCollection.TrlContextChangedArgs args)
		{
			if (_trl != null)
			{
				if (args.Trl == null || _trl.Location == args.Trl.Location)
				{
					FilterInfo info = (FilterInfo)args.NewContext;
					hasFilter = info != null && !info.Unfiltered;
					Cancel();
				}
			}
		}

		/// <summary>
		/// Starts a fresh read each time the TRL reports an update. It throws InformationException
		/// while another read still holds an engine. It unbinds the grid and its filter handlers
		/// and, subject to ignoreNextupdate, cancels and disposes a live adapter. A limited read
		/// (ReadRows &gt;= 0) on a connection without an exclusive read lock is filled in the
		/// background by an adapter, which calls SetupGrid once the schema is ready and
		/// adapter_Done when it finishes; every other case runs ReadData on a new thread.
		/// </summary>
		void TrlUpdated(object sender, EventArgs e)
		{
			// The grid's connection stays cleared during the read; SetupGrid sets it again once
			// the table is bound.
			if (grid.Connection != null)
				grid.Connection = null;

			lock (engineLock) if (connectionEngine != null)
				throw new InformationException(Global.GetString(typeof(AgentLogData), "Already busy fetching data"));

			// These stay unhooked until grid_ColumnsPopulated applies the saved filter and hooks
			// them again.
			grid.GridView.ActiveFilter.Changed -= new EventHandler(GridActiveFilter_Changed);
			grid.CardView.ActiveFilter.Changed -= new EventHandler(CardActiveFilter_Changed);
			
			grid.DataSource = null;

			if (!ignoreNextupdate && adapter != null && adapter.IsAlive)
			{
				ignoreNextupdate = true;
				adapter.Cancel();
				adapter.Dispose();
				grid.Adapter = adapter = null;
			}
			else
			{
				ignoreNextupdate = false;
			}

			// A disposed TRL gets no new read; only the info panel is refreshed.
			if (!_trl.Disposed)
			{
				AllocConnectionEngine();

				// A non-negative ReadRows is a row limit and is raised to at least the grid's
				// ObservableRows; for example, a limit of 50 with 80 observable rows reads 80. A
				// negative ReadRows means read all and is left as it is.
				if (_trl.ReadRows >= 0)
				{
					_trl.ReadRows = Math.Max(_trl.ReadRows, grid.ObservableRows);
				}

				table = new FastTable();

				// lock(this) serialises adapter creation with ReadAllRows, ReadData and Cancel.
				lock(this) if (_trl.ReadRows >= 0 && !_trl.Connection.Capabilities.ExclusiveReadLock)
				{
					adapter = _trl.CreateAdapter(connectionEngine.DbConnection);
					adapter.ReadRows = _trl.ReadRows;
					adapter.Done += new EventHandler(adapter_Done);
					adapter.SchemaReady += new FastTableHandler(adapter_SchemaReady);
					adapter.FillBackground(table);
				}
				else
				{
					adapter = null;
					// adapter stays null here; ReadData creates it under the same lock on the
					// worker thread.
					Plugin.Plugin.CreateThread(new System.Threading.ThreadStart(ReadData)).Start();
				}
			}

			showCommonInfo();
		}

		/// <summary>
		/// Lets the grid bind and lay out its columns as soon as the adapter knows the table
		/// schema, before all rows have arrived.
		/// </summary>
		private void adapter_SchemaReady(object sender, FastTableArgs args)
		{
			SetupGrid();
		}

		/// <summary>
		/// Takes an engine for the next read and wires its Cancelled event to Cancel, so cancelling
		/// through the engine stops the read.
		/// </summary>
		private void AllocConnectionEngine()
		{
			connectionEngine = scriptManager.CreateScriptEngine();
			connectionEngine.Cancelled += new EventHandler(Cancel);
		}

		/// <summary>
		/// A cancelled adapter leaves a partial table, so ForceReadAll is set. The engine is
		/// committed and released only if the finished adapter is still the current one; an adapter
		/// that a newer read has replaced leaves that read's engine in place.
		/// </summary>
		private void adapter_Done(object sender, EventArgs e)
		{
			ToadDataAdapter adapter = sender as ToadDataAdapter;
			if (adapter != null && adapter.Cancelled)
			{
				grid.ForceReadAll = true;
			}
			lock (engineLock) if (this.adapter == adapter && connectionEngine != null)
			{
				if (Connection.AutoCommitEnabled(connectionEngine.DbConnection) && _trl != null)
				{
					Connection.CommitConnection(connectionEngine.DbConnection);
				}
				scriptManager.ReleaseEngine(connectionEngine);
				connectionEngine = null;
			}
		}

		/// <summary>
		/// Handles the grid's request to read every row. It returns at once when there is no TRL or
		/// when ReadRows is zero or already negative. Otherwise it removes the row limit, takes a
		/// fresh engine and runs ReadData on a new thread.
		/// </summary>
		private void ReadAllRows(object sender, System.ComponentModel.CancelEventArgs args)
		{
			if (_trl == null || _trl.ReadRows <= 0)
				return;

			lock(this)
			{
				if (!ignoreNextupdate && adapter != null && adapter.IsAlive)
				{
					ignoreNextupdate = true;
					// The cancelled adapter's engine is given back when that adapter is done with it:
					// adapter_Done no longer matches it, and a new engine is taken below.
					ScriptEngine cancelledEngine;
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

				// An engine still held here belongs to a read that was not cancelled above (ReadData);
				// as in TrlUpdated, a second read is refused rather than run beside it.
				lock (engineLock) if (connectionEngine != null)
					throw new InformationException(Global.GetString(typeof(AgentLogData), "Already busy fetching data"));

				// A value of -1 removes the row limit for this read and for later reads of this
				// TRL, because TrlUpdated only raises non-negative limits.
				_trl.ReadRows = -1;

				AllocConnectionEngine();
				adapter = _trl.CreateAdapter(connectionEngine.DbConnection);
				adapter.ReadRows = -1;

				Plugin.Plugin.CreateThread(new System.Threading.ThreadStart(ReadData)).Start();
			}
		}

		/// <summary>
		/// Runs on a worker thread. It builds an adapter on the current engine and fills the table
		/// synchronously while a BackgroundProcess entry is shown, then commits and releases the
		/// engine. The result is bound only if no Cancel or newer ReadData has happened in the
		/// meantime; failures go to NotificationManager.
		/// </summary>
		private void ReadData()
		{
			BackgroundProcess process = null;
			// Example: this call takes 4; if Cancel runs during Fill the counter becomes 5, so a
			// failure is reported as a cancellation and SetupGrid is not scheduled.
			int counter = ++readDataCounter;
			try
			{
				lock(this)
				{
					adapter = _trl.CreateAdapter(connectionEngine.DbConnection);
					adapter.ReadRows = _trl.ReadRows;
				}
				try
				{
					description = adapter.DbDataAdapter.SelectCommand.CommandText;
					process = new BackgroundProcess(this);
          
					// The table may still hold rows from an earlier read, since ReadAllRows reuses
					// it, so it is emptied before filling.
					table.Clear();
					Exception exception = null;
					try
					{
						adapter.Fill(table);
					}
					catch (Exception e)
					{
						exception = e;
					}
					// On a server with major version 9 or higher, a failed fill is followed by
					// TestReadLogFile on the log's schema before the original exception is
					// rethrown; if that call throws, its own exception propagates instead.
					if (exception != null && _trl.Connection.Version.Major >= 9)
					{
						AgentLogDataTestOemFileTrl.TestReadLogFile(_trl.Connection, _trl.Parser.Schema);
						throw exception;
					}
          
					if (exception != null)
					{
						throw exception;
					}
				}
				catch
				{
					// Any failure after a Cancel becomes an IgnoredException worded as a user
					// cancellation; otherwise the original exception is rethrown unchanged.
					if (counter < readDataCounter)
					{
						throw new IgnoredException(Global.GetString(typeof(AgentLogData), "Command cancelled by user"));
					}
					else
					{
						throw;
					}
				}
				finally
				{
					// Runs on both success and failure, so the engine is released whether or not
					// the fill succeeded.
					lock(engineLock) if (connectionEngine != null)
					{
						if (Connection.AutoCommitEnabled(connectionEngine.DbConnection))
						{
							Connection.CommitConnection(connectionEngine.DbConnection);
						}
						scriptManager.ReleaseEngine(connectionEngine);
						connectionEngine = null;
					}
				}
				if (counter == readDataCounter)
				{
					// SetupGrid is queued through Global.BeginInvoke rather than called on this
					// worker thread.
					Global.BeginInvoke(new System.Threading.ThreadStart(SetupGrid));				
				}
			}
			catch (Exception e)
			{
				NotificationManager.Exception(this, e);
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
		/// Binds the filled table to the grid and finishes its layout. Column descriptors come from
		/// a column-list TRL created for the parent location, the part of Location before the last
		/// '/', so "a/b/c" gives "a/b"; if none is created, the descriptors are cleared. Captions
		/// are then renamed, the adapter and the ReadAllRows handler are attached, the columns and
		/// panels are refreshed, and the view is switched to read-only multi-row selection.
		/// </summary>
		private void SetupGrid()
		{
			ITrlColumnList trl = TrlScheme.CreateTrl(_trl.Location.Substring(0, _trl.Location.LastIndexOf('/')), _trl.Connection) as ITrlColumnList;
      
			if (trl != null)
			{
				grid.ColumnDescriptors = trl.GetColumnTrls();
			}
			else
			{
				grid.ColumnDescriptors = null;
			}

			// We don't want the column names to be defined by the field-names in the data-base.
			FastUtil.RenameCaption(table, "ErrorLevel", " "); // blank space as 2nd parameter is deliberate
			FastUtil.RenameCaption(table, "LogDate", Global.GetString(typeof(AgentLogData), "Date"));
			FastUtil.RenameCaption(table, "Text", Global.GetString(typeof(AgentLogData), "Message"));			

			grid.DataSource = table;

			grid.Adapter = adapter;
			// Removing before adding keeps exactly one ReadAllRows subscription, however often
			// SetupGrid runs.
			grid.ReadAllRows -= new System.ComponentModel.CancelEventHandler(ReadAllRows);
			// True when the finished read stopped exactly at its limit, which means more rows may
			// exist: ReadRows 500 with 500 rows read and the adapter done gives true, while 320
			// rows gives false.
			grid.ForceReadAll = _trl.ReadRows == table.Rows.Count && !adapter.IsAlive;
			grid.ReadAllRows += new System.ComponentModel.CancelEventHandler(ReadAllRows);

			// We save the datasource which belongs to a location not to do the same job twice.
			if (this._trl != null)
			{
				if (_hashtableTrlDataSources.ContainsKey(this._trl.Location))
				{
					_hashtableTrlDataSources[this._trl.Location] = grid.DataSource;
				}
				else
				{
					_hashtableTrlDataSources.Add(this._trl.Location, grid.DataSource);
				}
			}
			setGridColumns();

			// Rowcount and name
			showCommonInfo();

			// Details for selected row.
			showDetailCurrentRow();

			// These settings come after setGridColumns, whose setViewOptions call turns
			// multi-select off and sets the focus rectangle to none, so they override it.
			DevExpress.XtraGrid.Views.Grid.GridView gv = (DevExpress.XtraGrid.Views.Grid.GridView)this.grid.GridControl.MainView;
			gv.OptionsSelection.MultiSelect = true;
			gv.OptionsSelection.EnableAppearanceFocusedCell = true;
			gv.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			grid.Connection = this._trl.Connection;
			grid.Editable = false;
			foreach (DevExpress.XtraGrid.Columns.GridColumn gc in gv.Columns)
			{
				gc.OptionsColumn.AllowEdit = false;
				gc.OptionsColumn.ReadOnly = true;
			}

		}

		/// <summary>
		/// Watches filter edits in the grid view. Any entry on another column, or with a non-empty
		/// filter string, sets otherFilter. When the user clears all entries while a saved filter
		/// exists, the saved entry is queued to be re-added if other filters had been used;
		/// otherwise the saved filter context is removed.
		/// </summary>
		private void GridActiveFilter_Changed(object sender, System.EventArgs e)
		{
			for(int i=0; i<grid.GridView.ActiveFilter.Count; i++)
			{
				DevExpress.XtraGrid.Columns.ColumnFilterInfo fInfo = grid.GridView.ActiveFilter[i].Filter;
				
				if (grid.GridView.ActiveFilter[i].Column != grid.GridView.Columns[0] || !String.IsNullOrEmpty(fInfo.FilterString))
				{
					otherFilter = true;
				}
			}				
			
			if (_trl != null && hasFilter && grid.GridView.ActiveFilter.Count == 0)
			{
				if (otherFilter)
				{
					Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), new object[2]);
				}
				else
				{								
					Global.Settings.FilterContext[_trl] = null;				
				}
			}
		}

		/// <summary>
		/// Same rules as GridActiveFilter_Changed, applied to the card view.
		/// </summary>
		private void CardActiveFilter_Changed(object sender, System.EventArgs e)
		{
			for(int i=0; i<grid.CardView.ActiveFilter.Count; i++)
			{
				DevExpress.XtraGrid.Columns.ColumnFilterInfo fInfo = grid.CardView.ActiveFilter[i].Filter;
				
				if (grid.CardView.ActiveFilter[i].Column != grid.CardView.Columns[0] || !String.IsNullOrEmpty(fInfo.FilterString))
				{
					otherFilter = true;
				}
			}				
			
			if (_trl != null && hasFilter && grid.CardView.ActiveFilter.Count == 0)
			{
				if (otherFilter)
				{
					Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), new object[2]);
				}
				else
				{								
					Global.Settings.FilterContext[_trl] = null;				
				}
			}
		}

		/// <summary>
		/// Detects the entry that grid_ColumnsPopulated adds for the saved filter: one on the first
		/// column with an empty filter string.
		/// </summary>
		private bool HasFilter(DevExpress.XtraGrid.Views.Base.ViewFilter filter,
			DevExpress.XtraGrid.Columns.GridColumn firstColumn)
		{
			for(int i=0; i<filter.Count; i++)
			{
				DevExpress.XtraGrid.Columns.ColumnFilterInfo fInfo = filter[i].Filter;
				
				if (filter[i].Column == firstColumn && String.IsNullOrEmpty(fInfo.FilterString))
				{
					return true;
				}
			}
			return false;
		}

		#region Grid modification
		/// <summary>
		/// Shows the TRL's saved filter as an entry on the first column of the grid and card views,
		/// adding it only where HasFilter finds none. The change handlers are unhooked while adding
		/// so the additions do not trigger them, and otherFilter is reset. The entry carries the
		/// filter's SQL with its whitespace simplified. Nothing happens without a TRL, without a
		/// saved filter, or before any view has columns.
		/// </summary>
		private void grid_ColumnsPopulated(object sender, EventArgs e)
		{
			if (_trl == null)
			{
				return;
			}

			FilterInfo info = Global.Settings.FilterContext[_trl];
			if (info != null)
			{
				// Must be checked because view initialized during setup of columns
				if (grid.GridView.Columns.Count > 0 || grid.CardView.Columns.Count > 0)
				{
					grid.GridView.ActiveFilter.Changed -= new EventHandler(GridActiveFilter_Changed);
					grid.CardView.ActiveFilter.Changed -= new EventHandler(CardActiveFilter_Changed);

					string queryWhere = Global.SimplifyWhitespace(info.GetSql());

					otherFilter = false;

					// Check if a filter was initialised for the error column.
					if (grid.GridView.Columns.Count > 0 && !HasFilter(grid.GridView.ActiveFilter, grid.GridView.Columns[0]))
					{
						DevExpress.XtraGrid.Columns.ColumnFilterInfo fInfo = new DevExpress.XtraGrid.Columns.ColumnFilterInfo("", queryWhere);
						DevExpress.XtraGrid.Views.Base.ViewColumnFilterInfo viewFilterInfo = new DevExpress.XtraGrid.Views.Base.ViewColumnFilterInfo(grid.GridView.Columns[0], fInfo);
						grid.GridView.ActiveFilter.Add(viewFilterInfo);
					}
					if (grid.CardView.Columns.Count > 0 && !HasFilter(grid.CardView.ActiveFilter, grid.CardView.Columns[0]))
					{
						DevExpress.XtraGrid.Columns.ColumnFilterInfo fInfo = new DevExpress.XtraGrid.Columns.ColumnFilterInfo("", queryWhere);
						DevExpress.XtraGrid.Views.Base.ViewColumnFilterInfo viewFilterInfo = new DevExpress.XtraGrid.Views.Base.ViewColumnFilterInfo(grid.CardView.Columns[0], fInfo);
						grid.CardView.ActiveFilter.Add(viewFilterInfo);
					}

					grid.GridView.ActiveFilter.Changed += new EventHandler(GridActiveFilter_Changed);
					grid.CardView.ActiveFilter.Changed += new EventHandler(CardActiveFilter_Changed);
				}
			}
		}

		/// <summary>
		/// Reapplies the saved filter to the new view, queued through Global.BeginInvoke rather
		/// than run inside the view-change event.
		/// </summary>
		private void grid_DefaultViewchanged(object sender, System.EventArgs e)
		{		
			Global.BeginInvoke(new EventHandler(grid_ColumnsPopulated), new object[]{sender,e});
		}
		#endregion

		#region Initialize controls
		/// <summary>
		/// Builds the child controls, sets grid defaults and creates the script-engine manager from
		/// which every read draws its engine. It subscribes to filter-context changes, which
		/// Dispose undoes, and lays out the log columns through firstInitGrid.
		/// </summary>
		public AgentLogData()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize variables
			_hashtableTrlDataSources = new System.Collections.Hashtable();

			// Set default grid properties
			grid.AllowFilter = SettingOverride.Undefined;
			grid.AllowFooter = SettingOverride.Undefined;
			grid.ShowBatchPanel = SettingOverride.Undefined;
			grid.AllowGroup = SettingOverride.Undefined;
			grid.AllowSort = SettingOverride.Undefined;
			grid.AutoBestFit  = SettingOverride.Undefined;
			grid.ColumnHints = true;

			// Allocate script engine
			scriptManager = new ScriptEngineManager(this);

			// Register events
			Global.Settings.FilterContext.ContextChanged += new TrlContextCollection.TrlContextChangedHandler(FilterContext_ContextChanged);

			#region Modifies grid to behave like a log viewer					
			grid.GridControl.DefaultViewChanged += grid_DefaultViewchanged;
			// The navigator panel is hidden when IsAppReadOnly reports true.
			if (Quest.Toad.Map.MapValidation.IsAppReadOnly())
			{
				grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.No;
			}
			else
			{
				grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Yes;
			}

			this.firstInitGrid();
			#endregion

		}

		/// <summary>
		/// Ensures the grid has a main view, builds a template view with the error-level, date and
		/// message columns, and copies it into the main view with SynchronizeData. Turning
		/// AutoPopulateColumns off keeps the grid from generating columns from the data source in
		/// place of these. The focused-row and cell-draw handlers are hooked here once.
		/// </summary>
		private void firstInitGrid()
		{
			#region initialization for data-display methods
			if (grid.GridControl.MainView == null)
			{
				grid.GridControl.MainView = new DevExpress.XtraGrid.Views.Grid.GridView(this.grid.GridControl);
			}

			this._templateGridView = new DevExpress.XtraGrid.Views.Grid.GridView(this.grid.GridControl);
			this._gcType = new DevExpress.XtraGrid.Columns.GridColumn();
			this._gcDate = new DevExpress.XtraGrid.Columns.GridColumn();
			this._gcMessage = new DevExpress.XtraGrid.Columns.GridColumn();

			this._templateGridView.Columns.Add(this._gcType);
			this._templateGridView.Columns.Add(this._gcDate);
			this._templateGridView.Columns.Add(this._gcMessage);
			#endregion

			#region Initialize error icons
			this._gcType.FieldName = "ErrorLevel";			
			this._gcType.Caption = string.Empty;
			AgentLogData.setColumnOptions(this._gcType);
			this._gcType.OptionsColumn.AllowSize = false;
			this._gcType.VisibleIndex = 0;
			this._gcType.OptionsColumn.FixedWidth = true;
			// Width 20 fits the 16-pixel icon that CurrentGridView_CustomDrawCell draws.
			this._gcType.Width = 20;

			#endregion

			#region Initialize date
			this._gcDate.FieldName = "LogDate";			
			this._gcDate.Caption = Global.GetString(typeof(AgentLogData), "Date");
			AgentLogData.setColumnOptions(this._gcDate);
			this._gcDate.VisibleIndex = 1;
			this._gcDate.OptionsColumn.FixedWidth = true;
			this._gcDate.Width = 140;
			#endregion

			#region Initialize message
			this._gcMessage.FieldName = "Text";
			this._gcMessage.Caption = Global.GetString(typeof(AgentLogData), "Message");
			AgentLogData.setColumnOptions(this._gcMessage);
			this._gcMessage.VisibleIndex = 2;
			#endregion

			AgentLogData.setViewOptions(grid);
			this.CurrentGridView.SynchronizeData(_templateGridView);

			this.CurrentGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(CurrentGridView_FocusedRowChanged);			

			this.CurrentGridView.OptionsBehavior.AutoPopulateColumns = false;
			this.CurrentGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(CurrentGridView_CustomDrawCell);
		}

		/// <summary>
		/// Re-applies the column layout after each bind, matching columns by field name, since the
		/// columns present may differ from the template. The date column is widened to 140 only if
		/// it is narrower, so a wider width is kept; columns with other names get only the shared
		/// options.
		/// </summary>
		private void setGridColumns()
		{			
			AgentLogData.setViewOptions(grid);
			foreach(DevExpress.XtraGrid.Columns.GridColumn gc in CurrentGridView.Columns)
			{
				AgentLogData.setColumnOptions(gc);

				if (gc.FieldName == this._gcType.FieldName)
				{
					gc.Caption = string.Empty;
					gc.VisibleIndex = 0;
					gc.OptionsColumn.AllowSize = false;
					gc.OptionsColumn.FixedWidth = true;
					gc.Width = 20;
				}
				else if (gc.FieldName == this._gcDate.FieldName)
				{
					gc.Caption = Global.GetString(typeof(AgentLogData), "Date");
					gc.VisibleIndex = 1;
					gc.OptionsColumn.FixedWidth = true;
					if (gc.Width < 140)
					{
						gc.Width = 140;
					}
				}
				else if (gc.FieldName == this._gcMessage.FieldName)
				{
					gc.Caption = Global.GetString(typeof(AgentLogData), "Message");
					gc.VisibleIndex = 2;
				}
			}
		}

		#endregion

		#region Display detailed information about each row in the log viewer.
		private void CurrentGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			this.showDetailCurrentRow();
		}

		/// <summary>
		/// Clears the detail labels, then fills them from the focused row. A LogDate that cannot be
		/// converted falls back to DateTime.MinValue and is shown blank. ErrorLevel is read with a
		/// default of 1, which convertIntToRecordType maps to Error.
		/// </summary>
		private void showDetailCurrentRow()
		{
			this.logDate.Text = string.Empty;
			this.logSource.Text = string.Empty;
			this.logMessage.Text = string.Empty;
			this.totalRows.Text = string.Empty;

			if (this.CurrentGridView != null && this.CurrentGridView.RowCount > 0)
			{
				this.totalRows.Text = this.CurrentGridView.RowCount.ToString();
				FastRow fr = this.CurrentGridView.GetRow(this.CurrentGridView.FocusedRowHandle) as FastRow;
				if (fr != null)
				{
					DateTime dt = DoeUtils.ConvertToDateTime(fr["LogDate"],DateTime.MinValue);
					if (dt == DateTime.MinValue)
					{
						this.logDate.Text = "";
					}
					else
					{
						this.logDate.Text = dt.ToString("G");
					}

					EnumAgentLogMessageType entryType
						= convertIntToRecordType(DoeUtils.ReadIntField(fr,"ErrorLevel",1));

					this.logSource.Text = DoeUtils.GetGlobalizedName(entryType);
					this.logMessage.Text = fr["Text"].ToString();
				}
			}
		}

		/// <summary>
		/// Shows the row count and the log's name, looked up on the TRL's connection by the schema
		/// converted to an int with -1 as the default. With no rows the detail labels are cleared,
		/// but logName keeps its previous text.
		/// </summary>
		private void showCommonInfo()
		{
			// Display common properties of log file
			if (this.CurrentGridView != null && this.CurrentGridView.RowCount > 0)
			{
				this.totalRows.Text = this.CurrentGridView.RowCount.ToString();
				int schemaStr = DoeUtils.ConvertToInt(this._trl.Parser.Schema,-1);
				AgentLogTrl trl = AgentLogTrl.GetAgentLogTrl(this._trl.Connection,schemaStr);
				this.logName.Text = trl.Name;
			}
			else
			{
				this.logDate.Text = string.Empty;
				this.logSource.Text = string.Empty;
				this.logMessage.Text = string.Empty;
				this.totalRows.Text = string.Empty;
			}
		}
		#endregion

		#region Draw error icon

		/// <summary>
		/// Replaces the error-level cell's text with a 16×16 icon at the cell's top-left corner,
		/// chosen by the row's message type; rows that resolve to a FastRow also get a transparent
		/// background.
		/// </summary>
		private void CurrentGridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e != null && e.Column != null
				&& e.Column.FieldName == this._gcType.FieldName)
			{
				Rectangle iconRect = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);
				e.DisplayText = "";
				FastRow fr = this.CurrentGridView.GetRow(e.RowHandle) as FastRow;
				if (fr != null)
				{
					EnumAgentLogMessageType logMessageType
						= convertIntToRecordType(DoeUtils.ReadIntField(fr,"ErrorLevel",1));

					if (logMessageType == EnumAgentLogMessageType.Error)
					{
						e.Graphics.DrawImage(Global.ImageList.Images[330], iconRect);
					}
					else if (logMessageType == EnumAgentLogMessageType.Warning)
					{
						e.Graphics.DrawImage(Global.ImageList.Images[199], iconRect);
					}
					else if (logMessageType == EnumAgentLogMessageType.Message)
					{
						e.Graphics.DrawImage(Global.ImageList.Images[331], iconRect);
					}

					e.Appearance.BackColor = Color.Transparent;
				}
			}
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Maps ErrorLevel codes: 2 gives Warning, 3 gives Message, and every other value,
		/// including 1, 0 or a negative, gives Error.
		/// </summary>
		private EnumAgentLogMessageType convertIntToRecordType(int logMessageType)
		{
			EnumAgentLogMessageType recordType = EnumAgentLogMessageType.Error;

			if (logMessageType == 2)
			{
				recordType = EnumAgentLogMessageType.Warning;
			}
			else if (logMessageType == 3)
			{
				recordType = EnumAgentLogMessageType.Message;
			}

			return recordType;
		}

		/// <summary>
		/// Null when the main view is not a GridView, for example a card view.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView CurrentGridView
		{
			get
			{
				return this.grid.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
			}
		}
		#endregion

		#region Grid settings
		/// <summary>
		/// Options shared by every log column: sortable, but not groupable, mergeable, filterable
		/// from the header or editable.
		/// </summary>
		private static void setColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc)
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
		/// Applies view-wide options to a ToadGridControl and ignores any other object; the
		/// GridView settings are skipped when the main view is not a GridView.
		/// </summary>
		private static void setViewOptions(object toadGridControl)
		{
			ToadGridControl tge = toadGridControl as ToadGridControl;
			if (tge != null)
			{
				tge.AllowGroup = SettingOverride.No;
				tge.AllowCardView = false;
				tge.ShowNavigatorPanel = SettingOverride.No;
				tge.Editable = false;
				DevExpress.XtraGrid.Views.Grid.GridView gv
					= tge.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
				if (gv != null)
				{
					gv.OptionsMenu.EnableColumnMenu = false;
					gv.OptionsMenu.EnableFooterMenu = false;
					gv.OptionsMenu.EnableGroupPanelMenu = false;
					gv.OptionsBehavior.AutoSelectAllInEditor = true;
					gv.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
					gv.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
					gv.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
					gv.OptionsView.ShowFooter = false;
					gv.OptionsCustomization.AllowFilter = false;
					gv.OptionsSelection.EnableAppearanceFocusedCell = false;
					gv.OptionsSelection.MultiSelect = false;
					gv.OptionsNavigation.UseTabKey = true;
					gv.OptionsCustomization.AllowColumnMoving = false;
					gv.OptionsCustomization.AllowColumnResizing = true;
					gv.OptionsView.ColumnAutoWidth = true;
				}
			}

		}
		#endregion

		/// <summary>
		/// Setting Trl to null first unhooks the TRL's Updated event, cancels the read, and commits
		/// and releases its engine; the managed parts are released only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Needed because the TRL might receive updates after it was disposed.
			this.Trl = null;

			if (disposing)
			{
				Global.Settings.FilterContext.ContextChanged -= new TrlContextCollection.TrlContextChangedHandler(FilterContext_ContextChanged);
				grid.ReadAllRows -= new System.ComponentModel.CancelEventHandler(ReadAllRows);
				if (components != null)
				{
					components.Dispose();
				}
				if (adapter != null && adapter.IsAlive)
				{
					adapter.Cancel();
					adapter.Dispose();
				}
				// An engine still held at this point is released before the manager that issued it
				// is disposed.
				if (connectionEngine != null)
				{
					scriptManager.ReleaseEngine(connectionEngine);
				}
				scriptManager.Dispose();
				if (_templateGridView != null)
				{
					this._templateGridView.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The help file and topic arguments are ignored; both overloads resolve the TRL through
		/// AgentLogDataTrl.GetAgentLogDataTrl.
		/// </summary>
		public static ITrl CreateTrl(string uri, Connection conn, string helpFile
			, string helpTopic)
		{
			return AgentLogDataTrl.GetAgentLogDataTrl(uri,conn);
		}

		public static ITrl CreateTrl(string uri, Connection conn)
		{
			return AgentLogDataTrl.GetAgentLogDataTrl(uri,conn);
		}

		/// <summary>
		/// Reuses oldControl when it is already an AgentLogData, otherwise builds a new one. The
		/// TRL is switched to background processing and assigned, and TrlUpdated is called directly
		/// so the first read starts without waiting for an Updated event. The cast throws if the
		/// TRL is not an AgentLogDataTrl.
		/// </summary>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			AgentLogData norlera = oldControl as AgentLogData;

			if (norlera == null)
			{
				norlera = new AgentLogData();
			}

			trl.BackgroundProcessing = true;
			norlera.Trl = (AgentLogDataTrl)trl;
			norlera.grid.Connection = (Connection)trl.Connection;
			norlera.TrlUpdated(EnumBoolTriplicate.True, null);

			return norlera;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AgentLogData));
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
			this.grid.AllowGridView = false;
			this.grid.AllowOpenAsChart = true;
			this.grid.AllowOpenInPivotGrid = true;
			this.grid.AllowOpenInReportDesigner = true;
			this.grid.AllowOpenInTableBrowser = true;
			this.grid.AllowPreview = true;
			this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.grid.ColumnAutoWidth = false;
			this.grid.ConfirmationRowDeletion = true;
			this.grid.Connection = null;
			this.grid.DisposeOldSource = true;
			resources.ApplyResources(this.grid, "grid");
			this.grid.Editable = false;
			this.helpTopicProvider.SetHelpFile(this.grid, "");
			this.helpTopicProvider.SetHelpTopic(this.grid, "");
			this.grid.Name = "grid";
			this.grid.SeparateCardView = true;
			this.grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Undefined;
			this.grid.ShowNavigatorPanelEditButtons = true;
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
			this.logMessage.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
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
			this.baseSplitterControl1.TabStop = false;
			this.baseSplitterControl1.UseAnimations = false;
			this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.Office2003;
			// 
			// AgentLogData
			// 
			this.Controls.Add(this.grid);
			this.Controls.Add(this.baseSplitterControl1);
			this.Controls.Add(this.panel2);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "AgentLogData";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region IBackgroundTask Members
		/// <summary>
		/// Cancels the current adapter; unlike Cancel, it leaves readDataCounter unchanged.
		/// </summary>
		public void ReleaseLocks()
		{
			if (_trl != null && adapter != null)
			{
				adapter.Cancel();
			}
		}

		/// <summary>
		/// SQL text of the last command ReadData started; empty until then.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
		}

		public bool CanCancel
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// These are fixed values: -1 total steps, 0 finished and Processing true, whatever the
		/// state of the read.
		/// </summary>
		public int TotalSteps
		{
			get
			{
				return -1;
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
		/// Cancels the running read: the counter increment marks any running ReadData as
		/// superseded, and a live adapter is told to stop. The Trl setter, filter-context changes
		/// and the engine's Cancelled event all call it.
		/// </summary>
		public void Cancel()
		{
			lock(this)
			{
				readDataCounter++;
				if (adapter != null && adapter.IsAlive)
				{
					adapter.Cancel();
				}
			}
		}

		/// <summary>
		/// EventHandler-shaped wrapper that lets the engine's Cancelled event call Cancel.
		/// </summary>
		private void Cancel(object sender, EventArgs args)
		{
			Cancel();
		}
		#endregion

		#region IConnectionControl Members
		/// <summary>
		/// Returns the TRL's connection; the setter ignores assignments because the connection
		/// comes from the TRL.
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
		/// Subscriptions are accepted and discarded, so no handler is ever called.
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
		/// Handlers go into the Events list under connectionChangedEvent, where the Trl setter
		/// looks them up.
		/// </summary>
		public event ConnectionChangedEventHandler ConnectionChanged
		{
			add
			{
				Events.AddHandler(connectionChangedEvent,value);
			}
			remove
			{
				Events.RemoveHandler(connectionChangedEvent,value);
			}
		}
		#endregion

		#region IExtendedSimpleExtensible Members
		public DevExpress.XtraBars.Bar Toolbar
		{
			get
			{
				return null;
			}
		}

		public DevExpress.XtraBars.PopupMenu PopupMenu
		{
			get
			{
				return grid.PopupMenu;
			}
		}

		public DevExpress.XtraBars.BarManager BarManager
		{
			get
			{
				return grid.BarManager;
			}
		}

		/// <summary>
		/// Fixed key returned as the invocation point; ModuleName below is likewise fixed.
		/// </summary>
		public string InvocationPoint
		{
			get
			{
				return "AGENTLOGCONTENTS";
			}
		}

		public string ModuleName
		{
			get 
			{ 
				return "DatabaseBrowser";
			}
		}

		/// <summary>
		/// No selection count and no data TRLs are reported.
		/// </summary>
		public int GetSelCount()
		{
			return 0;
		}

		public ITrl[] GetDataTrls()
		{
			return new ITrl[0];
		}

		public Control MainControl
		{
			get
			{
				return grid;
			}
		}

		public ShowTrl GetTrl
		{
			get
			{
				return _trl;
			}
		}
		#endregion

		#region Interface INorlera implementation
		/// <summary>
		/// Idle handler for the filter button: it is enabled only when the bar manager's form sits
		/// directly inside an AgentLogData, with the glyph chosen by hasFilter.
		/// </summary>
		public static void DefineFilterIdle(DevExpress.XtraBars.BarItem item)
		{
			Control item_ctrl = item.Manager.Form;
			AgentLogData ald = item_ctrl.Parent as AgentLogData;
			if (ald != null)
			{
				item.Enabled = true;
				item.Glyph = Global.ImageList.Images[ald.hasFilter ? 344 : 139];
			}
			else
			{
				item.Enabled = false;
			}
		}
		/// <summary>
		/// Opens the filter editor for the clicked instance's TRL; the cast throws if the action
		/// instance is not an AgentLogData.
		/// </summary>
		public static void DefineFilter(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Quest.Toad.ActionManagement.UIActionEntry uiAction
				= Quest.Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);

			if (uiAction != null)
			{
				AgentLogData ald = (AgentLogData)uiAction.Instance;
				FilterEditor.ShowDialog(ald._trl);
			}
		}		
		/// <summary>
		/// Invalidates the TRL's cache for the clicked instance; instances of other types are
		/// ignored.
		/// </summary>
		public static void RefreshRHS(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Quest.Toad.ActionManagement.UIActionEntry uiAction
				= Quest.Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);

			if (uiAction != null)
			{
				AgentLogData ald = uiAction.Instance as AgentLogData;
				if (ald != null)
				{
					ald._trl.InvalidateCache();
				}
			}
		}
		/// <summary>
		/// Shows and enables the item only for an AgentLogData host on a server with major version
		/// 9 or higher; nothing changes until the form's handle exists.
		/// </summary>
		public static void CycleLogIdleDelegateRHS(DevExpress.XtraBars.BarItem item)
		{
			Control item_ctrl = item.Manager.Form;
			if (item_ctrl.IsHandleCreated)
			{
				AgentLogData ald = item_ctrl.Parent as AgentLogData;
				if (ald != null && ald._trl.Connection.Version.Major >= 9)
				{
					item.Enabled = true;
					item.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
				}
				else
				{
					item.Enabled = false;
					item.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
				}
			}
		}
		/// <summary>
		/// Same version rule as CycleLogIdleDelegateRHS, with the TRL taken from the item's data or
		/// context.
		/// </summary>
		public static void CycleLogIdleDelegateLHS(DevExpress.XtraBars.BarItem item)
		{
			ITrl trl = DoeUtils.GetDataOrContextTrl(item);
			if (trl.Connection.Version.Major >= 9)
			{
				item.Enabled = true;
				item.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
			}
			else
			{
				item.Enabled = false;
				item.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			}
		}
		/// <summary>
		/// Opens the modal search dialog, with the instance's search settings and ExecuteSearch as
		/// its callback, only when a data source is bound; the dialog is disposed even if it
		/// throws.
		/// </summary>
		public static void FindRecord(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SearchRecordForm formSrf = null;
			try
			{
				Quest.Toad.ActionManagement.UIActionEntry uiAction =
					Quest.Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);

				if (uiAction != null)
				{
					AgentLogData ald = uiAction.Instance as AgentLogData;
					if (ald != null && ald.grid.DataSource != null)
					{
						formSrf = new SearchRecordForm(ald._searchProperties, ald.ExecuteSearch);
						formSrf.ShowDialog();
					}
				}
			}
			finally
			{
				if (formSrf != null)
				{
					formSrf.Dispose();
				}
			}
		}

		/// <summary>
		/// Searches forward from the row after the focused one and wraps to the top if nothing
		/// follows. Example: with 10 rows, focus on 7 and a match only at 2, findRecord(8) checks
		/// rows 8 and 9 and returns -1, then findRecord(0) finds row 2. A message is shown when
		/// nothing matches or the grid is empty.
		/// </summary>
		public void ExecuteSearch()
		{
			bool found = false;
			if (this.grid.DataSource != null && this.CurrentGridView != null
				&& this.CurrentGridView.RowCount > 0)
			{
				int rowHandle = findRecord(this.CurrentGridView.FocusedRowHandle + 1);
				if (rowHandle >= 0)
				{
					this.CurrentGridView.FocusedRowHandle = rowHandle;
					found = true;
				}
				else
				{
					rowHandle = findRecord(0);
					if (rowHandle >= 0)
					{
						this.CurrentGridView.FocusedRowHandle = rowHandle;
						found = true;
					}
				}

				if (!found)
				{
					Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(Global.GetString(typeof(AgentLogData), "The search item was not found."));
				}
			}
			else
			{
				Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(Global.GetString(typeof(AgentLogData), "Search is impossible because the data set is empty."));
			}
		}

		/// <summary>
		/// Returns the first row handle from startRowHandle onward whose date text or message text,
		/// as chosen by EnumColumn, contains the search string, or -1 when none does. With All, the
		/// date is tested before the message.
		/// </summary>
		private int findRecord(int startRowHandle)
		{
			for(int rowHandle = startRowHandle; rowHandle < this.CurrentGridView.RowCount; rowHandle++)
			{
				FastRow fr = this.CurrentGridView.GetRow(rowHandle) as FastRow;
				if (fr != null)
				{
					if (_searchProperties.EnumColumn == EnumColumnSearch.Date
						|| _searchProperties.EnumColumn == EnumColumnSearch.All)
					{
						if (strContains(fr["LogDate"].ToString(),
							_searchProperties.SearchStr, _searchProperties.EnumCase))
						{
							return rowHandle;
						}
					}

					if (_searchProperties.EnumColumn == EnumColumnSearch.Message
						|| _searchProperties.EnumColumn == EnumColumnSearch.All)
					{
						if (strContains(fr["Text"].ToString(),
							_searchProperties.SearchStr, _searchProperties.EnumCase))
						{
							return rowHandle;
						}
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns false when either string is null. The other branch uses String.Contains, which
		/// compares ordinally and so is case-sensitive.
		/// </summary>
		private bool strContains(string mainStr, string subStr, EnumCaseIgnoreOrMatch caseIgnore)
		{
			bool retVal = false;

			if (mainStr == null || subStr == null)
			{
				return retVal;
			}

			// Without the case-sensitive option the match ignores case, as in the server log's view.
			if (caseIgnore == EnumCaseIgnoreOrMatch.Ignore)
			{
				if (mainStr.IndexOf(subStr, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					retVal = true;
				}
			}
			else
			{
				retVal = mainStr.Contains(subStr);
			}

			return retVal;
		}
		#endregion
	}
}
