// Stand-in for the host's query-backed Trls: they run their Sql on the connection into a FastTable and build child Trls from its rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;

namespace Quest.Toad.Trl
{
	/// <summary>A Trl whose data is made once and kept until the cache is invalidated.</summary>
	public class CachedTrl : BaseTrl, ITrlData
	{
		private object data;
		private bool hasData;
		private readonly object dataLock = new object();

		public CachedTrl(string trl, IConnection conn) : base(trl, conn) { }

		/// <summary>Makes the raw data; called once per cache fill.</summary>
		protected virtual object GenerateData { get { return null; } }

		/// <summary>Wraps raw data into what Data returns.</summary>
		protected virtual object EncapsulateData(object data) { return data; }

		/// <summary>Called when the live cache of this Trl's data is dropped (what it holds changed), before Updated.</summary>
		protected virtual void CacheDropped() { }

		/// <summary>The live cache this Trl's data sits in, if EncapsulateData made one.</summary>
		public Quest.Toad.Cache.ILiveCache GetLiveCache()
		{
			object d = Data;
			lock (dataLock) return data as Quest.Toad.Cache.ILiveCache;
		}

		/// <summary>Keeps data made elsewhere as this Trl's data, as if GenerateData had made it.</summary>
		protected void CacheData(object data)
		{
			lock (dataLock)
			{
				this.data = EncapsulateData(data);
				hasData = true;
				Quest.Toad.Cache.LiveCache cache = this.data as Quest.Toad.Cache.LiveCache;
				if (cache != null)
				{
					Quest.Toad.Cache.LiveCache.Register(cache);
					cache.Updated += (s, e) => { CacheDropped(); OnUpdated(); };
				}
			}
		}

		public override object Data
		{
			get
			{
				lock (dataLock)
				{
					Quest.Toad.Cache.LiveCache cache = hasData ? data as Quest.Toad.Cache.LiveCache : null;
					if (!hasData || (cache != null && !cache.Valid))
					{
						data = EncapsulateData(GenerateData);
						hasData = true;
						cache = data as Quest.Toad.Cache.LiveCache;
						if (cache != null)
						{
							Quest.Toad.Cache.LiveCache.Register(cache);
							cache.Updated += (s, e) => { CacheDropped(); OnUpdated(); };
						}
					}
					return cache != null ? cache.Data : data;
				}
			}
		}

		public override void InvalidateCache()
		{
			lock (dataLock) { hasData = false; data = null; }
			Quest.Toad.Cache.LiveCache.InvalidateCache(Location, false);
			base.InvalidateCache();
		}
	}

	/// <summary>A cached Trl whose data is made on a worker thread; Data waits for it.</summary>
	public class BackgroundCachedTrl : CachedTrl
	{
		public BackgroundCachedTrl(string trl, IConnection conn) : base(trl, conn) { }

		/// <summary>The data made in the background.</summary>
		protected virtual object BackgroundData { get { return null; } }

		protected override object GenerateData
		{
			get
			{
				object result = null;
				Exception error = null;
				Thread thread = new Thread(() => { try { result = BackgroundData; } catch (Exception ex) { error = ex; } });
				thread.IsBackground = true;
				thread.Start();
				thread.Join();
				if (error != null) throw error;
				return result;
			}
		}
	}

	/// <summary>
	/// A Trl backed by a query: its Sql (for the connection's platform and version) runs with its
	/// Parameters into FastTable; QueryDone fires when the table is filled.
	/// </summary>
	public class BaseSqlTrl : CachedTrl, ITrlUpdate
	{
		private static readonly Regex CountMacro = new Regex(@"\{\{Count\((\w*)\)\}\}", RegexOptions.Compiled);
		private FastTable fastTable;
		private FilterInfo filterInfo;
		private volatile bool processing;
		private bool waited;
		private IDbConnection fixedConnection;

		public BaseSqlTrl(string trl, IConnection conn) : base(trl, conn)
		{
			ReadRows = -1;
			QueryDone += QueryDone_EventHandler;
		}

		public BaseSqlTrl(string trl, IConnection conn, IDbConnection idbConnection) : this(trl, conn)
		{
			fixedConnection = idbConnection;
		}

		public Sql Sql { get; set; }
		public object Parameters { get; set; }
		/// <summary>The connection the query runs on, when the Trl is given one of its own.</summary>
		public IDbConnection DbConnection { get { return fixedConnection; } set { fixedConnection = value; } }
		/// <summary>The kind of connection the query runs on.</summary>
		public ConnectionType ConnectionType { get; set; } = ConnectionType.Metadata;
		/// <summary>The statement text for this connection, as the query runs it (without filter).</summary>
		public string Statement { get { return Sql == null ? null : PrepareSql(null, false); } }
		/// <summary>The filter the query takes: the one set on the Trl, else the one the user set for its location (the filter context).</summary>
		public FilterInfo FilterInfo
		{
			get { return filterInfo ?? Quest.Toad.Util.Global.Settings.FilterContext[this]; }
			set { filterInfo = value; }
		}
		/// <summary>Rows to read; negative reads all.</summary>
		public int ReadRows { get; set; }
		public bool BackgroundProcessing { get; set; }
		/// <summary>Whether the results are kept in memory only (never spooled to disk).</summary>
		public bool OnlyMemory { get; set; }
		/// <summary>Whether the list can be read a range of rows at a time.</summary>
		public bool SupportRangeAvailable { get; set; } = true;
		public bool Processing { get { return processing; } }

		private volatile ToadDataAdapter runningAdapter;
		/// <summary>The adapter of the load now running, or null when no load runs.</summary>
		public ToadDataAdapter Adapter { get { return runningAdapter; } }
		/// <summary>The error of the last query, if it failed.</summary>
		public Exception LastFetchException { get; protected set; }

		/// <summary>Raised when the query fails; with a handler attached the error is handed to it instead of thrown.</summary>
		public event FetchExceptionHandler FetchException;

		public event EventHandler QueryDone;

		/// <summary>
		/// The result table, filled on first use. With BackgroundProcessing the query starts on a
		/// worker thread and an empty table is given until it is done; Updated fires then.
		/// </summary>
		public FastTable FastTable
		{
			get
			{
				// Execute makes the table (a Trl that makes it otherwise than by its query overrides Execute).
				if (fastTable == null && !processing && !TakeShown())
				{
					// A load in the background that failed gives its error to the reader, as a load it waits for does, unless a handler took it.
					if (BackgroundProcessing && LastFetchException != null && FetchException == null) throw LastFetchException;
					Execute();
				}
				return fastTable ?? new FastTable(Name);
			}
			protected set { fastTable = value; }
		}

		/// <summary>Gives the table when it is filled; otherwise starts the load (on a worker thread with BackgroundProcessing) and gives whether it is filled now.</summary>
		public bool TryGetFastTableFilled(out FastTable table)
		{
			if (fastTable == null && !processing && LastFetchException == null && !TakeShown()) Execute();
			table = fastTable;
			return table != null && !processing;
		}

		/// <summary>The rows of the result table that pass the filter; the filter runs here, not in the query.</summary>
		public IEnumerable<FastRow> GetFastTableFilteredOnClient(Func<FastRow, bool> filter)
		{
			FastTable table = FastTable;
			if (table == null) return new FastRow[0];
			return filter == null ? table.Rows.ToList() : table.Rows.Where(filter).ToList();
		}

		public FastTable GetFastTable(bool filtered, FilterInfo filter)
		{
			FilterInfo old = FilterInfo;
			if (filtered) FilterInfo = filter;
			try
			{
				return RunQuery();
			}
			finally
			{
				FilterInfo = old;
			}
		}

		/// <summary>The keyword a filter's condition follows in {{Filter}}.</summary>
		protected virtual string FilterString { get { return " AND "; } }

		/// <summary>Whether the statement has a {{Count(...)}} part for counting rows.</summary>
		protected virtual bool HasCount { get { return false; } }

		/// <summary>Makes the counting form of the statement.</summary>
		protected virtual string ReplaceCount(string currentSql)
		{
			return CountMacro.Replace(currentSql, string.Empty);
		}

		/// <summary>The statement text with the filter and count parts filled in.</summary>
		protected string PrepareSql(FilterInfo filterInfo, bool countOnly)
		{
			string sql = Sql.String(Connection);
			string condition = filterInfo == null ? null : filterInfo.GetSql();
			sql = sql.Replace("{{Filter}}", string.IsNullOrEmpty(condition) ? string.Empty : " " + FilterString + " " + condition + " ");
			if (countOnly && HasCount) sql = ReplaceCount(sql);
			else sql = CountMacro.Replace(sql, string.Empty);
			return sql;
		}

		protected virtual ToadDataAdapter CreateAdapter(IDbConnection dBConn, FilterInfo filterInfo, bool countOnly)
		{
			object[] args = Parameters as object[] ?? (Parameters == null ? new object[0] : new object[] { Parameters });
			ToadDataAdapter adapter = ((Connection)Connection).Adapter(dBConn, PrepareSql(filterInfo, countOnly), args);
			adapter.ReadRows = ReadRows;
			if (OnlyMemory) adapter.SpoolResults = false;
			adapter.UpdatableColumnsSql = this as IUpdatableColumnsSql;
			return adapter;
		}

		public ToadDataAdapter CreateAdapter(IDbConnection dBConn)
		{
			return CreateAdapter(dBConn, FilterInfo, false);
		}

		private FastTable RunQuery()
		{
			IDbConnection dbConnection = fixedConnection ?? Connection.Db(ConnectionType);
			try
			{
				FastTable table = new FastTable(Name);
				// The Trls that load in the background share connections: one query at a time runs on each.
				lock (((Connection)Connection).SyncObject(dbConnection))
				{
					// A Trl in a database runs its query in that database, and the connection goes back to the database it
					// was in; one whose schema part names no database (an availability group's id, say) runs where the
					// connection is.
					string previous = null;
					if (fixedConnection == null && InSchema && SchemaIsDatabase(this))
					{
						previous = dbConnection.Database;
						try { Connection.ChangeSchema(dbConnection, Parser.Schema); }
						catch (System.Data.Common.DbException) { }
					}
					try
					{
						using (ToadDataAdapter adapter = CreateAdapter(dbConnection, FilterInfo, false))
						{
							runningAdapter = adapter;
							adapter.Fill(table);
						}
					}
					finally
					{
						((Connection)Connection).ReturnToSchema(dbConnection, previous);
					}
				}
				return table;
			}
			finally
			{
				runningAdapter = null;
				if (fixedConnection == null) Connection.Release(dbConnection);
			}
		}

		private static readonly Dictionary<string, bool> schemaIsDatabase = new Dictionary<string, bool>();

		/// <summary>
		/// Whether a location's schema part names a database: on the database type's own locations, and on those of a type
		/// whose list (the scheme's Trl of the type alone) declares its objects in a database (ITrlType.InSchema); a server
		/// object's name there (a login's, a job's) is none, nor the server's own part. Worked out once a platform and type.
		/// </summary>
		internal static bool SchemaIsDatabase(ITrl trl)
		{
			string key = trl.Parser.Scheme + ":" + trl.Parser.Type;
			bool inDatabase;
			lock (schemaIsDatabase)
				if (schemaIsDatabase.TryGetValue(key, out inDatabase)) return inDatabase;
			ITrlType list = null;
			try
			{
				if (trl.Parser.Type != trl.Connection.Scheme.ResolveTrlName(trl.Connection, ToadObjectType.Database))
					list = trl.Connection.Scheme.ImplementTrl(new TrlParser { BaseTrl = trl.Parser.BaseTrl, Type = trl.Parser.Type }.Trl, trl.Connection) as ITrlType;
			}
			catch (Exception)
			{
				// a type whose list can't be made without its parts keeps its schema as a database
			}
			bool server; // the server's own locations (its name, a tab of it) name no database
			try { server = trl.Connection.GetToadObjectType(trl.Parser.Type) == ToadObjectType.Server; }
			catch (Exception) { server = false; }
			inDatabase = !server && (list == null || list.InSchema);
			lock (schemaIsDatabase) schemaIsDatabase[key] = inDatabase;
			return inDatabase;
		}

		/// <summary>Runs the query and keeps its table, then calls Done.</summary>
		protected virtual void ExecuteQuery()
		{
			processing = true;
			try
			{
				LastFetchException = null;
				fastTable = RunQuery();
			}
			catch (Exception ex)
			{
				LastFetchException = ex;
				fastTable = null;
				processing = false;
				FetchExceptionHandler handler = FetchException;
				if (handler == null) throw;
				handler(this, new FetchExceptionArgs(ex));
				return;
			}
			Done(this, EventArgs.Empty);
		}

		/// <summary>Runs the query, on a worker thread when BackgroundProcessing is set.</summary>
		protected virtual void Execute()
		{
			if (!BackgroundProcessing)
			{
				waited = true;
				try { ExecuteQuery(); }
				finally { waited = false; }
				return;
			}
			processing = true;
			Thread thread = new Thread(() =>
			{
				try { ExecuteQuery(); }
				catch (Exception ex) { LastFetchException = ex; CompletelyDone(); }
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>The table's columns are known: the table is given out while its rows are still read.</summary>
		protected void SchemaReady(object sender, FastTableArgs args)
		{
			if (args != null && args.Table != null) fastTable = args.Table;
		}

		/// <summary>The query has finished; a Trl that reworks the table overrides this and calls CompletelyDone when done.</summary>
		protected virtual void Done(object sender, EventArgs args)
		{
			CompletelyDone();
		}

		/// <summary>Ends the processing: raises QueryDone, and Updated unless the load was one its reader waited for.</summary>
		protected void CompletelyDone()
		{
			processing = false;
			QueryDone?.Invoke(this, EventArgs.Empty);
			// The reader that waited for the rows has them: the listeners hear of loads in the background and of dropped caches.
			if (waited) return;
			// A load done on a worker thread is told on the main window's thread, where the views that listen change their controls.
			if (Quest.Toad.Util.Global.InvokeRequired) Quest.Toad.Util.Global.BeginInvoke(new Action(OnUpdated));
			else OnUpdated();
		}

		protected virtual void QueryDone_EventHandler(object sender, EventArgs e) { }

		protected override object GenerateData { get { return FastTable; } }

		public override void InvalidateCache()
		{
			if (processing) return; // the load under way brings the new rows, and its end tells the listeners
			fastTable = null;
			LastFetchException = null;
			base.InvalidateCache();
		}

		/// <summary>The result the dropped cache held is dropped too: the next read runs the query again.</summary>
		protected override void CacheDropped() { DropSqlCache(); }

		/// <summary>Runs the query now when its result is not at hand (not read yet, or dropped).</summary>
		protected void ReadData()
		{
			if (fastTable == null && !processing) ExecuteQuery();
		}

		/// <summary>Forgets the result of the statement used before, so the next read runs the current Sql.</summary>
		protected void DropSqlCache()
		{
			if (!processing) fastTable = null;
		}

		// The host keeps the list a view shows: a list Trl made again for its location and connection (to find a row of the
		// view) that reads its rows at once gets the shown list's filled table, with what the view set in it, while the view is open.
		private static readonly List<BaseSqlTrl> shown = new List<BaseSqlTrl>();

		/// <summary>Keeps this list as the one its view shows, until the view is disposed.</summary>
		protected void KeepShown(Control view)
		{
			lock (shown) { shown.RemoveAll(t => SameList(t, this)); shown.Add(this); }
			view.Disposed += (s, e) => { lock (shown) shown.Remove(this); };
		}

		private static bool SameList(BaseSqlTrl a, BaseSqlTrl b)
		{
			return a.GetType() == b.GetType() && a.Connection == b.Connection && a.Location == b.Location;
		}

		private bool TakeShown()
		{
			if (BackgroundProcessing || FilterInfo != null || !(this is ShowListTrl)) return false;
			lock (shown)
			{
				BaseSqlTrl shownList = shown.FirstOrDefault(t => t != this && SameList(t, this));
				fastTable = shownList == null || shownList.processing ? null : shownList.fastTable;
			}
			return fastTable != null;
		}

	}

	public delegate void FetchExceptionHandler(object sender, FetchExceptionArgs args);

	/// <summary>The error a Trl's query raised.</summary>
	public class FetchExceptionArgs : EventArgs
	{
		public FetchExceptionArgs(Exception exception) { Exception = exception; }
		public Exception Exception { get; private set; }
	}

	/// <summary>A query-backed list: each row of its table becomes a child Trl through CreateTrl.</summary>
	public class SqlTrl : BaseSqlTrl, ITrlList
	{
		public SqlTrl(string trl, IConnection conn) : base(trl, conn) { }
		public SqlTrl(string trl, IConnection conn, IDbConnection idbConnection) : base(trl, conn, idbConnection) { }

		/// <summary>
		/// The child Trl for a row, or null to leave the row out: the scheme's Trl of this list's
		/// location with the row's Name in the slot the list leaves open (the schema, else the
		/// object; a list of a database's objects leaves the object open, in the current database
		/// too). A shown Trl's rows are its view's data, not children, and so are the rows of a Trl that reads one object's
		/// details (rows without a Name).
		/// </summary>
		protected virtual ITrl CreateTrl(FastRow row)
		{
			if (this is ITrlShow || !row.Table.Columns.Contains("Name")) return null;
			TrlParser parser = new TrlParser(this);
			if (string.IsNullOrEmpty(parser.Schema) && !this.InSchema()) parser.Schema = row["Name"].ToString();
			else if (string.IsNullOrEmpty(parser.DatabaseObject)) parser.DatabaseObject = row["Name"].ToString();
			else return null;
			return TrlScheme.CreateTrl(parser.Trl, Connection);
		}

		protected virtual TrlCollection GetListOfTrls()
		{
			TrlCollection trls = new TrlCollection();
			FastTable table = FastTable;
			GetLiveCache(); // the list's rows in its live cache, which a change to an object of the list drops
			if (table == null) return trls;
			// A filter that gives the query no condition (one on the nodes, such as a name pattern) is applied to the nodes.
			FilterInfo filter = FilterInfo;
			bool onNodes = filter != null && !filter.Unfiltered && string.IsNullOrEmpty(filter.GetSql());
			foreach (FastRow row in table.Rows.ToList())
			{
				ITrl t = CreateTrl(row);
				if (t != null && (!onNodes || filter.IncludeTrl(t))) trls.Add(t);
			}
			if (SortedTrls) trls.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
			return trls;
		}

		/// <summary>Whether the children are listed sorted by name (else in the query's order).</summary>
		public bool SortedTrls { get; set; }

		public override TrlCollection GetTrls() { return GetListOfTrls(); }

		/// <summary>The filter type the list takes; null when it takes none.</summary>
		public virtual Type FilterInfoType { get { return null; } }

		/// <summary>The children that pass the filter, by running the query with it.</summary>
		public virtual TrlCollection GetFilteredTrls(FilterInfo info)
		{
			FilterInfo old = FilterInfo;
			FilterInfo = info;
			try
			{
				FastTable = null;
				return GetListOfTrls();
			}
			finally
			{
				FilterInfo = old;
				FastTable = null;
			}
		}

		public TrlCollection GetFilteredTrls(FilterInfo info, int offset, int maxCount)
		{
			return new TrlCollection(GetFilteredTrls(info).Skip(offset).Take(maxCount));
		}

		public int GetFilteredTrlCount(FilterInfo info) { return GetFilteredTrls(info).Count; }
	}

	/// <summary>A list whose query takes a user filter.</summary>
	public class FilteredSqlTrl : SqlTrl, ITrlFilter, ITrlExtraColumnsAvailable
	{
		/// <summary>The extra columns the user chose to show, read when the query is made.</summary>
		protected List<TrlExtraColumn> extraColumns;

		public FilteredSqlTrl(string trl, IConnection conn) : base(trl, conn) { }

		/// <summary>A filtered list's rows sit in a filtered list's cache, which changes to objects below the list drop.</summary>
		protected override object EncapsulateData(object data) { return new Quest.Toad.Cache.FilterLiveCache(this, data); }

		public virtual List<TrlExtraColumn> ExtraColumnsAvailable { get { return new List<TrlExtraColumn>(); } }
	}

	/// <summary>A query-backed Trl the browser shows in a view made by its ShowTrlCallback.</summary>
	public class ShowTrl : SqlTrl, ITrlShow, ITrlHelpTopic
	{
		private ShowTrlCallback showCallback;

		public ShowTrl(string trl, IConnection conn) : base(trl, conn) { }

		public ShowTrl(string trl, IConnection conn, ShowTrlCallback showCallback) : base(trl, conn)
		{
			this.showCallback = showCallback;
		}

		/// <summary>Makes the view of this Trl.</summary>
		protected ShowTrlCallback ShowCallback
		{
			get { return showCallback; }
			set { showCallback = value; }
		}

		/// <summary>The view for this Trl; the previous view may be reused. A new extensible view gets the actions of its invocation point.</summary>
		public virtual Control Show(Control previous = null)
		{
			Control view = showCallback == null ? previous : showCallback(this, previous);
			if (view is ContainerControl && view is Quest.Toad.ActionManagement.ISimpleExtensible && view != previous)
				new Quest.Toad.ActionManagement.SimpleExtensible((ContainerControl)view, Connection);
			if (view != null && this is ShowListTrl) KeepShown(view);
			return view;
		}
	}

	/// <summary>A shown list: the view comes from the ShowTrlCallback, the children from the CreateTrlCallback.</summary>
	public class ShowListTrl : ShowTrl
	{
		private readonly CreateTrlCallback createCallback;

		public ShowListTrl(string trl, IConnection conn, ShowTrlCallback showCallback, CreateTrlCallback createCallback)
			: base(trl, conn, showCallback)
		{
			this.createCallback = createCallback;
		}

		public CreateTrlCallback CreateCallback { get { return createCallback; } }

		protected override ITrl CreateTrl(FastRow row)
		{
			return createCallback == null ? null : createCallback(this, row);
		}
	}

	/// <summary>A shown Trl for a data tab, with its help file and topic.</summary>
	public class DataTabShowTrl : ShowTrl, ITrlFilter
	{
		public DataTabShowTrl(string trl, IConnection conn, string helpFile, string helpTopic) : base(trl, conn, ShowData)
		{
			HelpFile = helpFile;
			HelpTopic = helpTopic;
		}

		/// <summary>The data tab's view unless the Trl gives its own: a data grid of its rows.</summary>
		private static Control ShowData(ShowTrl trl, Control oldControl)
		{
			Quest.Toad.Norlera.TableDataViewControl view = oldControl != null && oldControl.GetType() == typeof(Quest.Toad.Norlera.TableDataViewControl)
				? (Quest.Toad.Norlera.TableDataViewControl)oldControl : new Quest.Toad.Norlera.TableDataViewControl();
			view.Trl = trl;
			return view;
		}

		/// <summary>The statement that counts the rows of a select (countOnly), or the select itself.</summary>
		protected string PrepareCountAndExtraColumns(string sql, bool countOnly)
		{
			if (!countOnly || string.IsNullOrEmpty(sql)) return sql;
			string select = sql.TrimEnd().TrimEnd(';');
			string template = CommonSql.QueryRowCount.Supported(Connection) ? CommonSql.QueryRowCount.String(Connection) : "SELECT COUNT(*) FROM ({0}) COUNTED";
			return string.Format(template, select);
		}
	}

	/// <summary>A Trl that writes changed rows back through the given connection.</summary>
	public class UpdateDataTrl : SqlTrl
	{
		public UpdateDataTrl(string trl, IConnection connection, IDbConnection idbConnection) : base(trl, connection, idbConnection) { }
	}

	/// <summary>A database object in the browser, whose details come from a query.</summary>
	public class ObjectTrl : SqlTrl, ITrlType, ITrlImages, ITrlObject
	{
		/// <summary>The name the object is shown and filtered by.</summary>
		public virtual string DisplayName { get { return Name; } }
		public virtual string FilterName { get { return Name; } }

		/// <summary>The folder name system objects are grouped under.</summary>
		public const string SystemFolderString = "System";

		public ObjectTrl(string trl, IConnection conn) : base(trl, conn) { }
		public ObjectTrl(ITrlParser parser, IConnection conn) : base(parser.Trl, conn) { }

		private string cachedComment;
		private TrlRelation[] cachedReferedTo;
		private TrlRelation[] cachedReferedBy;

		public virtual string ParentDescription { get { return null; } }

		/// <summary>An object lives in a database (the location's, or the connection's current one when it leaves it empty); a server object's type says it doesn't.</summary>
		public override bool InSchema { get { return true; } }

		/// <summary>The folder system objects of this kind are shown under.</summary>
		public string SystemFolder { get; set; } = SystemFolderString;

		private string subFolder;
		private bool subFolderSet;

		/// <summary>The folder the object is shown under: its system folder when it is a system object, unless set.</summary>
		public virtual string SubFolder
		{
			get { return subFolderSet ? subFolder : (SystemObject ? SystemFolder : null); }
			set { subFolder = value; subFolderSet = true; }
		}

		/// <summary>A comment worked out once and kept until the cache is invalidated.</summary>
		protected string CachedComment { get { return cachedComment; } set { cachedComment = value; HasCachedComment = true; } }
		protected bool HasCachedComment { get; private set; }

		/// <summary>The relations to other objects, kept once worked out.</summary>
		protected TrlRelation[] CachedReferedTo { get { return cachedReferedTo; } set { cachedReferedTo = value; HasCachedReferedTo = true; } }
		protected bool HasCachedReferedTo { get; private set; }
		protected TrlRelation[] CachedReferedBy { get { return cachedReferedBy; } set { cachedReferedBy = value; HasCachedReferedBy = true; } }
		protected bool HasCachedReferedBy { get; private set; }

		public override void InvalidateCache()
		{
			HasCachedComment = HasCachedReferedTo = HasCachedReferedBy = false;
			cachedComment = null;
			cachedReferedTo = cachedReferedBy = null;
			base.InvalidateCache();
		}
		public virtual IEnumerable<string> DescriptionMemoLines { get { return new string[0]; } }
		public virtual int StateImageIndex { get { return -1; } }
	}

	/// <summary>An object shown in the object palette of a schema.</summary>
	public class LhsObjectInSchemaTrl : ObjectTrl, ITrlSource
	{
		private ITrlSourceAsynchronous source;

		/// <summary>The object's owner (schema) from its location.</summary>
		protected string owner;

		public LhsObjectInSchemaTrl(string trl, IConnection conn) : base(trl, conn) { owner = OwnerOf(Parser); }
		public LhsObjectInSchemaTrl(ITrlParser parser, IConnection conn) : base(parser, conn) { owner = OwnerOf(Parser); }

		/// <summary>Whether the object is implemented in a CLR assembly.</summary>
		public virtual bool IsCLRType { get; set; }

		protected virtual string GetSchema() { return Parser.Schema; }

		/// <summary>Makes the object that prepares this Trl's source text.</summary>
		protected virtual ITrlSourceAsynchronous CreateTrlSource() { return null; }

		private ITrlSourceAsynchronous TrlSource { get { return source ?? (source = CreateTrlSource()); } }

		public virtual string Source { get { ITrlSourceAsynchronous s = TrlSource; return s == null ? null : s.Source; } }
		public virtual string RecreateSource { get { ITrlSourceAsynchronous s = TrlSource; return s == null ? null : s.RecreateSource; } }
	}

	/// <summary>A view of what an object uses and what uses it, the object's Dependencies tab.</summary>
	public class DependencyTrl : BaseTrl, ITrlShow, ITrlDependencies
	{
		public DependencyTrl(string trl, IConnection conn) : base(trl, conn) { Name = "Dependencies"; }
		public DependencyTrl(ITrlParser parser, IConnection conn) : base(parser, conn) { Name = "Dependencies"; }
		public DependencyTrl(ITrlParser parser) : base(parser) { Name = "Dependencies"; }
		public DependencyTrl(string trl) : base(trl) { Name = "Dependencies"; }

		protected virtual TrlCollection GenerateDependUses() { return new TrlCollection(); }
		protected virtual TrlCollection GenerateDependUsedBy() { return new TrlCollection(); }

		public TrlCollection GetDependUses() { return GenerateDependUses(); }
		public TrlCollection GetDependUsedBy() { return GenerateDependUsedBy(); }

		/// <summary>Shows the dependencies in a dependency view (the previous one when it is one).</summary>
		public virtual Control Show(Control previous = null)
		{
			Quest.Toad.Norlera.DependencyControl control = previous as Quest.Toad.Norlera.DependencyControl ?? new Quest.Toad.Norlera.DependencyControl();
			control.Trl = this;
			return control;
		}
	}

	/// <summary>A declared variable or parameter of a code object, named by the last part of its location.</summary>
	public class DeclarationTrl : BaseTrl
	{
		public DeclarationTrl(string location, IConnection connection, string type, string description)
			: base(location, connection)
		{
			Name = TrlParser.Decode(location.Substring(location.LastIndexOf('/') + 1));
			Datatype = type;
			Description = description;
		}

		public DeclarationTrl(string location, IConnection connection, string type, string description, ParameterDirection direction)
			: this(location, connection, type, description)
		{
			Direction = direction;
		}

		public string Datatype { get; set; }
		public ParameterDirection Direction { get; protected set; }
	}

	/// <summary>An extra column a list may show: its caption, whether it shows by default, and how its value is read.</summary>
	public class TrlExtraColumn
	{
		public TrlExtraColumn(string caption, bool showByDefault)
		{
			Caption = caption;
			ShowByDefault = showByDefault;
		}

		public string Caption { get; private set; }
		public bool ShowByDefault { get; set; }

		/// <summary>The select-list expression the column adds to the list's query; null adds none.</summary>
		public virtual string GetSqlColumn() { return null; }

		/// <summary>How many columns the expression adds to the result.</summary>
		public virtual int NumberOfColumns { get { return GetSqlColumn() == null ? 0 : 1; } }

		/// <summary>The value shown for a row; by default the result column at the given index.</summary>
		public virtual object GetColumnValue(ITrl trl, FastRow row, int currentExtraColumnIndex)
		{
			return currentExtraColumnIndex >= 0 && currentExtraColumnIndex < row.Table.Columns.Count ? row[currentExtraColumnIndex] : null;
		}

		public override string ToString() { return Caption; }
	}

	/// <summary>An extra column read from one select-list expression.</summary>
	public class SimpleExtraColumn : TrlExtraColumn
	{
		private readonly string sqlColumn;

		public SimpleExtraColumn(string caption, string sqlColumn) : this(caption, sqlColumn, false) { }

		public SimpleExtraColumn(string caption, string sqlColumn, bool showByDefault) : base(caption, showByDefault)
		{
			this.sqlColumn = sqlColumn;
		}

		public override string GetSqlColumn() { return sqlColumn; }
	}
}
