// Stand-in for the host's database connection base, which plug-ins derive their connections from.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.ObjectSearch;
using Quest.Toad.Common.Debugger;

namespace Quest.Toad.Db
{
	/// <summary>
	/// A connection to one server. The plug-in's subclass creates, opens and closes the
	/// IDbConnections (CreateConnection, OpenConnection, CloseConnection) and finishes the
	/// connect in DoAfterConnect; this base hands them out, runs commands and queries on them
	/// with parameters, and reads results into FastTables.
	/// </summary>
	public abstract partial class Connection : RowReaderBase, IConnection, IFastConversion
	{
		/// <summary>Keys of ConnectOptions.ExtraParameters the host reads.</summary>
		public const string IsCMSConnectionsInitialized = "IsCMSConnectionsInitialized";
		public const string NodeDescription = "NodeDescription";

		private static readonly Regex MacroRegex = new Regex(@"\{\{(\w+)\(([^)]*)\)\}\}", RegexOptions.Compiled);

		private readonly object sync = new object();
		private readonly Dictionary<IDbConnection, object> syncObjects = new Dictionary<IDbConnection, object>();
		private readonly Dictionary<IDbConnection, object> transactions = new Dictionary<IDbConnection, object>();
		private readonly HashSet<IDbConnection> suppressedRestart = new HashSet<IDbConnection>();
		private readonly List<string> startupScripts = new List<string>();
		private IDbConnection main;
		private TrlScheme scheme;
		private string lastSchema;

		protected Connection() { }

		protected Connection(ConnectionProvider provider)
		{
			Provider = provider;
		}

		protected Connection(ConnectionProvider provider, Quest.Toad.ConnectionManager.ConnectMediator mediator)
		{
			Provider = provider;
			ConnectOptions = mediator;
			if (provider != null && mediator != null) ConnectString = provider.ConnectString(mediator);
		}

		/// <summary>The options the connection was made from (server, login, database...).</summary>
		public Quest.Toad.ConnectionManager.ConnectMediator ConnectOptions { get; protected set; }

		public ConnectionProvider Provider { get; protected set; }
		public int ID { get; set; }
		public virtual string Name { get { return ConnectOptions != null ? ConnectOptions.Name : ToString(); } }
		public virtual string Description { get { return Name; } }
		public virtual string Hint { get { return Description; } }
		public virtual string Type { get { return Provider != null ? Provider.Type : GetType().Name; } }
		public virtual int ImageIndex { get { return -1; } }
		public bool Connected { get { return main != null && main.State == ConnectionState.Open; } }
		public string LastSchema { get { return lastSchema ?? DefaultSchema; } }
		public virtual string DefaultSchema { get { return null; } }
		public virtual bool SpecifiedDefault { get { return false; } }
		public virtual string ParameterMarker { get { return ":"; } }
		public virtual string StatementTerminator { get; set; } = ";";
		public virtual string BatchTerminator { get; set; }
		public virtual bool BatchSupported { get { return false; } }
		public virtual bool BatchDebugSupported { get { return false; } }
		public virtual bool CanChangePassword { get { return false; } }
		public virtual bool ChangePassword() { return false; }
		public virtual ConnectionCapabilities Capabilities { get { return new ConnectionCapabilities(); } }
		public virtual Quest.Toad.Parser.IParser Parser { get { return null; } }
		public virtual bool AutoCommit { get; set; } = true;
		public IList<string> StartupScripts { get { return startupScripts; } }

		/// <summary>The scheme the provider hands the host; the plug-in's provider sets it.</summary>
		public virtual TrlScheme Scheme { get { return scheme ?? (Provider != null ? Provider.Scheme : null); } set { scheme = value; } }

		public virtual ITrl TypeTrl { get { return null; } }
		public virtual ITrl SchemaTrl { get { return null; } }
		public string TypeTrlPath { get { ITrl t = TypeTrl; return t == null ? TypeTrlPathParser.Trl : t.Location; } }

		public DatabaseVersion Version
		{
			get { return DatabaseVersion() ?? new DatabaseVersion(0, 0); }
		}

		/// <summary>A parser positioned at the connection's type list, for building locations.</summary>
		public TrlParser GetParser() { return new TrlParser(TypeTrlPath); }

		/// <summary>A parser for the connection's base location.</summary>
		protected TrlParser TypeTrlPathParser
		{
			get
			{
				TrlParser p = new TrlParser();
				p.BaseTrl = Type + "://" + TrlParser.Encode(Name) + "/";
				return p;
			}
		}

		/// <summary>The connect string the connection opens with.</summary>
		public string ConnectString { get; set; }

		/// <summary>Actual execution plans collected from results.</summary>
		public List<Quest.Toad.ExplainPlan.ActualPlanData> PlanDataList { get; } = new List<Quest.Toad.ExplainPlan.ActualPlanData>();

		protected virtual DatabaseVersion DatabaseVersion() { return null; }

		protected bool DefaultReadOnly() { return false; }

		public void AddStartupScript(string script)
		{
			if (!string.IsNullOrEmpty(script)) startupScripts.Add(script);
		}

		#region opening and closing

		protected abstract IDbConnection CreateConnection();

		protected virtual void OpenConnection(IDbConnection connection)
		{
			connection.Open();
		}

		protected virtual void CloseConnection(IDbConnection connection, EnumDbConnectionCloseBehaviour enumDbConnectionCloseBehaviour = EnumDbConnectionCloseBehaviour.None)
		{
			lock (sync)
			{
				transactions.Remove(connection);
				syncObjects.Remove(connection);
			}
			lock (owners) owners.Remove(connection);
			if (connection.State != ConnectionState.Closed) connection.Close();
			connection.Dispose();
		}

		protected virtual void DoAfterConnect() { }

		protected virtual void SetupForegroundConnection(IDbConnection connection) { }

		protected virtual void EnsureOpenConnection(IDbConnection connection, bool transaction)
		{
			lock (SyncObject(connection)) // a connection shared by several threads is opened once
			{
				if (connection.State != ConnectionState.Open)
				{
					OpenConnection(connection);
					RunStartupScripts(connection);
				}
			}
			if (transaction && !AutoCommitEnabled(connection))
			{
				lock (sync)
					if (!transactions.ContainsKey(connection))
						transactions[connection] = BeginTransaction(connection);
			}
		}

		/// <summary>Runs each startup script, a file of SQL (%APPDATADIR% standing for the settings folder), batch by batch.</summary>
		private void RunStartupScripts(IDbConnection connection)
		{
			string terminator = @"^\s*" + Regex.Escape(string.IsNullOrEmpty(BatchTerminator) ? "GO" : BatchTerminator) + @"\s*$";
			foreach (string script in startupScripts)
			{
				string path = script.Replace("%APPDATADIR%", Quest.Toad.Util.Global.ApplicationDataDirectory.TrimEnd('/', '\\'));
				foreach (string batch in Regex.Split(System.IO.File.ReadAllText(path), terminator, RegexOptions.Multiline | RegexOptions.IgnoreCase))
				{
					if (batch.Trim().Length == 0) continue;
					using (IDbCommand cmd = connection.CreateCommand())
					{
						cmd.CommandText = batch.Trim();
						cmd.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>Opens the main connection and lets the plug-in finish the connect.</summary>
		public virtual void Connect()
		{
			lock (sync)
			{
				if (main == null) main = NewConnection();
			}
			EnsureOpenConnection(main, false);
			SetupForegroundConnection(main);
			DoAfterConnect();
			TrlScheme.RegisterConnection(this);
			Quest.Toad.ConnectionManager.ConnectionHierarchy.Instance.AddConnection(this, ConnectOptions);
			lock (Quest.Toad.Util.Global.Connections)
				if (!Quest.Toad.Util.Global.Connections.Contains(this)) Quest.Toad.Util.Global.Connections.Add(this);
			AfterConnect?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler AfterConnect;
		public event EventHandler Closed;

		public void Close()
		{
			IDbConnection c;
			lock (sync) { c = main; main = null; }
			if (c != null) CloseConnection(c);
			TrlScheme.UnregisterConnection(this);
			Quest.Toad.ConnectionManager.ConnectionHierarchy.Instance.RemoveConnection(this);
			lock (Quest.Toad.Util.Global.Connections) Quest.Toad.Util.Global.Connections.Remove(this);
			Closed?.Invoke(this, EventArgs.Empty);
		}

		public virtual void ForceClose()
		{
			IDbConnection c;
			lock (sync) { c = main; main = null; }
			if (c != null) CloseConnection(c, EnumDbConnectionCloseBehaviour.Force);
			Closed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>The main connection, opened on first use.</summary>
		public IDbConnection Db()
		{
			lock (sync)
			{
				if (main == null) main = NewConnection();
			}
			EnsureOpenConnection(main, true);
			return main;
		}

		/// <summary>
		/// Readers and commands of the main kinds share the main connection; thread-safe,
		/// background, debug and non-plug-in work gets a connection of its own, closed on Release.
		/// </summary>
		public IDbConnection Db(ConnectionType type)
		{
			switch (type)
			{
				case ConnectionType.ThreadSafe:
				case ConnectionType.Background:
				case ConnectionType.Debug:
				case ConnectionType.NonPlugin:
				case ConnectionType.NewPrimary:
				case ConnectionType.ConcurrentReaderSetup:
					IDbConnection c = NewConnection();
					EnsureOpenConnection(c, false);
					return c;
				default:
					return Db();
			}
		}

		public IDbConnection DbWithoutTransaction()
		{
			lock (sync)
			{
				if (main == null) main = NewConnection();
			}
			EnsureOpenConnection(main, false);
			return main;
		}

		public void Release(IDbConnection connection)
		{
			if (connection == null || connection == main) return;
			CloseConnection(connection);
		}

		public void ReleaseConnectionAsync(IDbConnection connection)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(_ => Release(connection));
		}

		public void SuppressRestartOnConnectionLost(IDbConnection connection) { lock (sync) suppressedRestart.Add(connection); }
		public void UnsuppressRestartOnConnectionLost(IDbConnection connection) { lock (sync) suppressedRestart.Remove(connection); }

		/// <summary>The object to lock while a connection is used from several threads.</summary>
		public object SyncObject(IDbConnection connection)
		{
			lock (sync)
			{
				object o;
				if (!syncObjects.TryGetValue(connection, out o)) syncObjects[connection] = o = new object();
				return o;
			}
		}

		public virtual string ConnectionIdentifier(IDbConnection dbConnection) { return null; }

		public virtual void ChangeSchema(IDbConnection conn, string database)
		{
			if (string.IsNullOrEmpty(database)) return;
			conn.ChangeDatabase(database);
			lastSchema = database;
		}

		/// <summary>Takes a session a run moved back to the database it was in (none: where it is); a database that can't be
		/// used any more leaves it where it is.</summary>
		public void ReturnToSchema(IDbConnection conn, string previous)
		{
			if (string.IsNullOrEmpty(previous) || conn.State != ConnectionState.Open || conn.Database == previous) return;
			try { ChangeSchema(conn, previous); }
			catch (System.Data.Common.DbException) { }
		}

		public virtual string CurrentSchema(IDbConnection connection) { return connection.Database; }

		#endregion

		#region transactions

		protected virtual object BeginTransaction(IDbConnection connection) { return connection.BeginTransaction(); }

		protected virtual void CommitTransaction(IDbConnection connection, object transaction, bool explicitOrigin)
		{
			IDbTransaction t = transaction as IDbTransaction;
			if (t != null) t.Commit();
		}

		protected virtual void RollbackTransaction(IDbConnection connection, object transaction, bool explicitOrigin)
		{
			IDbTransaction t = transaction as IDbTransaction;
			if (t != null) t.Rollback();
		}

		public virtual bool HasExistingTransaction(IDbConnection connection)
		{
			lock (sync) return transactions.ContainsKey(connection);
		}

		public bool AutoCommitEnabled(IDbConnection connection) { return AutoCommit; }

		/// <summary>Whether the connection that made the IDbConnection commits on its own (true when unknown).</summary>
		public static bool AutoCommitEnabled(IDbConnection connection, bool lookUpOwner = true)
		{
			Connection owner = OwnerOf(connection);
			return owner == null || owner.AutoCommit;
		}

		/// <summary>Commits on the IDbConnection through the connection that made it.</summary>
		public static void CommitConnection(IDbConnection connection, bool lookUpOwner = true)
		{
			Connection owner = OwnerOf(connection);
			if (owner != null) owner.CommitConnection(connection);
		}

		private static readonly Dictionary<IDbConnection, WeakReference> owners = new Dictionary<IDbConnection, WeakReference>();

		private void Own(IDbConnection connection)
		{
			lock (owners) owners[connection] = new WeakReference(this);
		}

		private static Connection OwnerOf(IDbConnection connection)
		{
			if (connection == null) return null;
			lock (owners)
			{
				WeakReference w;
				return owners.TryGetValue(connection, out w) ? w.Target as Connection : null;
			}
		}

		private IDbConnection NewConnection()
		{
			IDbConnection c = CreateConnection();
			Own(c);
			return c;
		}

		public void CommitConnection(IDbConnection connection)
		{
			object t;
			lock (sync) { transactions.TryGetValue(connection, out t); transactions.Remove(connection); }
			CommitTransaction(connection, t, true);
		}

		public void RollbackConnection(IDbConnection connection)
		{
			object t;
			lock (sync) { transactions.TryGetValue(connection, out t); transactions.Remove(connection); }
			RollbackTransaction(connection, t, true);
		}

		private IDbTransaction CurrentTransaction(IDbConnection connection)
		{
			object t;
			lock (sync) transactions.TryGetValue(connection, out t);
			return t as IDbTransaction;
		}

		#endregion

		#region error handling

		public virtual void EnableAdvancedErrorHandling(IDbConnection connection) { }
		public virtual void DisableAdvancedErrorHandling(IDbConnection connection) { }
		public virtual List<Exception> GetQueuedExceptions(IDbConnection connection, CommandResult result) { return new List<Exception>(); }

		public virtual string EnhanceDbErrorMessage(Exception exception, out string link)
		{
			link = null;
			return exception == null ? null : exception.Message;
		}

		#endregion

		#region commands and parameters

		public IDbCommand CreateCommand() { return CreateCommand(Db(), null); }
		public IDbCommand CreateCommand(string sql) { return CreateCommand(Db(), sql); }

		public IDbCommand CreateCommand(IDbConnection connection, string sql)
		{
			IDbCommand cmd = connection.CreateCommand();
			cmd.Transaction = CurrentTransaction(connection);
			if (sql != null) cmd.CommandText = sql;
			return cmd;
		}

		public virtual IDataParameter CreateParameter(string datatype, string other)
		{
			using (IDbCommand cmd = CreateCommand())
			{
				IDataParameter p = cmd.CreateParameter();
				AssignParameterType(p, datatype, other);
				return p;
			}
		}

		public virtual IDataParameter CreateParameterEx(ITrl trl, DataRow row) { return CreateParameter(null, null); }
		public virtual void AssignParameterType(IDataParameter par, string datatype, string other) { }
		public virtual void AssignParameterValue(IDataParameter param, object val) { param.Value = val ?? DBNull.Value; }
		public virtual string[] GetDataTypeNames() { return new string[0]; }
		public virtual string GetDataTypeName(IDataParameter parameter) { return parameter.DbType.ToString(); }
		public virtual string GetOtherInformation(IDataParameter parameter) { return string.Empty; }
		public virtual int GetRowCount(IDbCommand command, int rowscount) { return rowscount; }

		/// <summary>Adds the parameter to the command; false when another command still holds it.</summary>
		private static bool TryAdd(IDbCommand cmd, IDataParameter p)
		{
			try
			{
				cmd.Parameters.Add(p);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// Fills a command from the host's SQL dialect: {{Quote(x)}} and {{Unquote(x)}} are
		/// replaced with the argument's text, and each named marker (:Name, or ? for the next
		/// argument) becomes a parameter. Plain arguments go to the markers in the order the
		/// markers first appear; IDataParameter arguments are added as they are.
		/// </summary>
		protected internal void PrepareCommand(IDbCommand cmd, string sql, object[] args)
		{
			List<object> values = new List<object>();
			if (args != null)
			{
				foreach (object argument in args)
				{
					IDataParameter p = argument as IDataParameter;
					if (p == null) values.Add(argument);
					else if (!TryAdd(cmd, p)) cmd.Parameters.Add(((ICloneable)p).Clone()); // one still held by an earlier query goes as a copy
				}
			}

			Dictionary<string, object> byName = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (IDataParameter p in cmd.Parameters)
				byName[p.ParameterName.TrimStart('@', ':', '?')] = p.Value;
			int next = 0;
			Func<string, object> valueFor = name =>
			{
				object v;
				if (name != "?" && byName.TryGetValue(name, out v)) return v;
				v = next < values.Count ? values[next++] : null;
				if (name != "?") byName[name] = v;
				return v;
			};

			// Macros first; their markers take arguments in the order they appear.
			StringBuilder text = new StringBuilder();
			int pos = 0;
			foreach (Match m in MacroRegex.Matches(sql ?? string.Empty))
			{
				text.Append(ReplaceMarkers(sql.Substring(pos, m.Index - pos), cmd, valueFor));
				string arg = m.Groups[2].Value.Trim();
				object v = arg == "?" || arg.StartsWith(":") ? valueFor(arg == "?" ? "?" : arg.Substring(1)) : arg;
				string name = Convert.ToString(v, CultureInfo.InvariantCulture) ?? string.Empty;
				switch (m.Groups[1].Value)
				{
					case "Quote":
						// A name left out or empty (a list of the current database has none) names the connection's current database.
						if (name.Length == 0 && cmd.Connection != null) name = cmd.Connection.Database;
						text.Append(Scheme != null ? Scheme.Quote(this, name, true) : name);
						break;
					default:
						text.Append(name);
						break;
				}
				pos = m.Index + m.Length;
			}
			text.Append(ReplaceMarkers((sql ?? string.Empty).Substring(pos), cmd, valueFor));
			cmd.CommandText = text.ToString();
			// Only the parameters the text still names are sent (those only a macro took are not): a text that names none goes as a plain batch.
			foreach (IDataParameter p in cmd.Parameters.Cast<IDataParameter>().ToList())
				if (!Regex.IsMatch(cmd.CommandText, Regex.Escape(ParameterMarker + p.ParameterName.TrimStart('@', ':', '?')) + @"\b", RegexOptions.IgnoreCase)) cmd.Parameters.Remove(p);
		}

		/// <summary>Expands the {{...}} macros only, leaving parameter markers as they are.</summary>
		public void PrepareMacros(IDbCommand cmd, string sql)
		{
			cmd.CommandText = MacroRegex.Replace(sql ?? string.Empty, m =>
			{
				string arg = m.Groups[2].Value.Trim();
				return m.Groups[1].Value == "Quote" && Scheme != null && !arg.StartsWith(":") && arg != "?" ? Scheme.Quote(this, arg, true) : m.Value;
			});
		}

		private string ReplaceMarkers(string sql, IDbCommand cmd, Func<string, object> valueFor)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			int unnamed = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == '\'' || c == '"' || c == '[')
				{
					char close = c == '[' ? ']' : c;
					int end = sql.IndexOf(close, i + 1);
					while (end >= 0 && end + 1 < sql.Length && sql[end + 1] == close && close != ']') end = sql.IndexOf(close, end + 2);
					if (end < 0) end = sql.Length - 1;
					sb.Append(sql, i, end - i + 1);
					i = end + 1;
					continue;
				}
				if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					int end = sql.IndexOf('\n', i);
					if (end < 0) end = sql.Length - 1;
					sb.Append(sql, i, end - i + 1);
					i = end + 1;
					continue;
				}
				bool colon = c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_')
					&& (i == 0 || (sql[i - 1] != ':' && !char.IsLetterOrDigit(sql[i - 1])));
				if (colon)
				{
					int j = i + 1;
					while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_')) j++;
					string name = sql.Substring(i + 1, j - i - 1);
					AddParameter(cmd, name, valueFor(name));
					sb.Append(ParameterMarker).Append(name);
					i = j;
					continue;
				}
				if (c == '?')
				{
					string name = "p" + (++unnamed);
					while (ParameterExists(cmd, name)) name = "p" + (++unnamed);
					AddParameter(cmd, name, valueFor("?"));
					sb.Append(ParameterMarker).Append(name);
					i++;
					continue;
				}
				sb.Append(c);
				i++;
			}
			return sb.ToString();
		}

		private bool ParameterExists(IDbCommand cmd, string name)
		{
			foreach (IDataParameter p in cmd.Parameters)
				if (string.Equals(p.ParameterName.TrimStart('@', ':'), name, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		private void AddParameter(IDbCommand cmd, string name, object value)
		{
			if (ParameterExists(cmd, name)) return;
			IDbDataParameter p = cmd.CreateParameter();
			p.ParameterName = ParameterMarker == ":" ? name : ParameterMarker + name;
			AssignParameterValue(p, value);
			cmd.Parameters.Add(p);
		}

		#endregion

		#region queries

		public ProxyDataReader Query(string sql, params object[] args) { return Query(ConnectionType.Default, sql, args); }

		public ProxyDataReader Query(ConnectionType type, string sql, params object[] args)
		{
			IDbConnection c = Db(type);
			try
			{
				return Query(c, sql, args, () => Release(c));
			}
			catch
			{
				Release(c);
				throw;
			}
		}

		public ProxyDataReader Query(ConnectionType type, Sql sql, params object[] args) { return Query(type, sql.String(this), args); }

		public ProxyDataReader Query(Sql sql, params object[] args) { return Query(ConnectionType.Default, sql.String(this), args); }

		public ProxyDataReader Query(IDbConnection connection, string sql, params object[] args) { return Query(connection, sql, args, null); }

		private ProxyDataReader Query(IDbConnection connection, string sql, object[] args, Action release)
		{
			EnsureOpenConnection(connection, true);
			IDbCommand cmd = CreateCommand(connection, null);
			PrepareCommand(cmd, sql, args);
			return new ProxyDataReader(cmd.ExecuteReader(), cmd, release);
		}

		public int Execute(string sql, params object[] args) { return Execute(ConnectionType.Default, sql, args); }

		public int Execute(ConnectionType type, string sql, params object[] args)
		{
			IDbConnection c = Db(type);
			try
			{
				return Execute(c, sql, args);
			}
			finally
			{
				Release(c);
			}
		}

		public int Execute(Sql sql, params object[] args) { return Execute(ConnectionType.Default, sql.String(this), args); }

		public int Execute(IDbConnection connection, string sql, params object[] args)
		{
			EnsureOpenConnection(connection, true);
			using (IDbCommand cmd = CreateCommand(connection, null))
			{
				PrepareCommand(cmd, sql, args);
				lock (running) running.Add(cmd);
				try
				{
					return cmd.ExecuteNonQuery();
				}
				finally
				{
					lock (running) running.Remove(cmd);
				}
			}
		}

		public int ExecuteWithoutTransaction(ConnectionType type, string sql, params object[] args)
		{
			IDbConnection c = Db(type == ConnectionType.Default ? ConnectionType.ThreadSafe : type);
			try
			{
				using (IDbCommand cmd = c.CreateCommand())
				{
					PrepareCommand(cmd, sql, args);
					return cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				Release(c);
			}
		}

		#endregion

		#region adapters

		/// <summary>The platform's IDbDataAdapter, made by the plug-in.</summary>
		protected abstract IDbDataAdapter Adapter();

		protected virtual object CommandBuilder(IDbDataAdapter adapter) { return null; }

		public ToadDataAdapter Adapter(string sql, params object[] args) { return Adapter(ConnectionType.Default, sql, args); }

		public ToadDataAdapter Adapter(ConnectionType type, string sql, params object[] args)
		{
			ToadDataAdapter adapter = Adapter(Db(type), sql, args);
			adapter.OwnsConnection = true;
			return adapter;
		}

		public ToadDataAdapter Adapter(IDbConnection connection, Sql sql, params object[] args)
		{
			if (args != null && args.Length == 1 && args[0] is object[]) args = (object[])args[0]; // a Trl's Parameters handed on as they are
			return Adapter(connection, sql.String(this), args);
		}

		public ToadDataAdapter Adapter(IDbConnection connection, string sql, params object[] args)
		{
			EnsureOpenConnection(connection, true);
			IDbDataAdapter adapter = Adapter();
			IDbCommand cmd = CreateCommand(connection, null);
			PrepareCommand(cmd, sql, args);
			adapter.SelectCommand = cmd;
			return new ToadDataAdapter(this, adapter, sql);
		}

		public object CreateCommandBuilder(IDbDataAdapter adapter) { return CommandBuilder(adapter); }

		protected virtual IDbCommand GetFullInsertCommand(object commandBuilder) { return null; }

		public virtual IDbCommand GetInsertCommand(ToadDataAdapter toadAdapter, object commandBuilder, DataRow row, string[] fields)
		{
			return GetInsertCommand(toadAdapter.DbDataAdapter, commandBuilder, row, fields);
		}

		public virtual IDbCommand GetInsertCommand(IDbDataAdapter adapter, object commandBuilder, DataRow row, string[] fields)
		{
			return GetFullInsertCommand(commandBuilder);
		}

		public virtual IDbCommand GetDeleteCommand(DataTable changes, object commandBuilder) { return null; }
		public virtual IDbCommand GetUpdateCommand(DataTable changes, object commandBuilder) { return null; }
		public virtual IDbCommand GetUpdateCommand(ToadDataAdapter toadAdapter, DataTable table, object commandBuilder) { return GetUpdateCommand(table, commandBuilder); }

		#endregion

		#region reading results

		public FastTable CreateTable(IDataReader reader, FastReadOptions options)
		{
			FastTable table = new FastTable();
			ReadSchema(reader, table, options);
			table.BeginLoadData();
			int count = 0;
			while ((options == null || options.MaxRows < 0 || count < options.MaxRows) && reader.Read())
			{
				ReadRow(reader, table, options);
				count++;
			}
			RowsReadingFinished(reader, table, options, null);
			table.EndLoadData();
			return table;
		}

		/// <summary>Adds the reader's columns to the table through CreateTableColumn.</summary>
		public void ReadSchema(IDataReader reader, FastTable table, FastReadOptions options)
		{
			DataTable schema = reader.GetSchemaTable();
			for (int i = 0; i < reader.FieldCount; i++)
			{
				FastColumn col = schema != null && i < schema.Rows.Count
					? CreateTableColumn(reader, schema.Rows[i], i, options ?? new FastReadOptions())
					: new FastColumn(reader.GetName(i), reader.GetFieldType(i));
				string name = col.ColumnName;
				if (string.IsNullOrEmpty(name)) name = "Column" + (i + 1);
				string unique = name;
				int n = 1;
				while (table.Columns.Contains(unique)) unique = name + (n++);
				col.ColumnName = unique;
				table.Columns.Add(col);
			}
		}

		protected virtual FastColumn CreateTableColumn(IDataReader reader, DataRow schemaRow, int columnIndex, FastReadOptions options)
		{
			return new FastColumn(reader.GetName(columnIndex), reader.GetFieldType(columnIndex));
		}

		protected virtual bool ReadDataColumn(FastColumn column, FastReadOptions options) { return true; }

		public void ReadRow(IDataReader reader, FastTable datatable, FastReadOptions options)
		{
			ReadRow(reader, datatable, options ?? new FastReadOptions(), null);
		}

		public virtual void ReadRow(IDataReader reader, FastTable datatable, FastReadOptions options, ToadDataAdapter.PrePostProcessHandler prePostProcessHandler)
		{
			object[] values = new object[datatable.Columns.Count];
			for (int i = 0; i < reader.FieldCount && i < values.Length; i++)
				values[i] = ReadDataColumn(datatable.Columns[i], options) ? reader.GetValue(i) : DBNull.Value;
			if (prePostProcessHandler != null)
			{
				PrePostProcessArgs args = new PrePostProcessArgs(values, datatable);
				prePostProcessHandler(datatable, args);
				if (args.Data == null) return;
				values = args.Data;
			}
			datatable.AddRowAccepted(values);
		}

		public virtual void RowsReadingFinished(IDataReader reader, FastTable datatable, FastReadOptions options, PrePostProcessHandler prePostProcessHandler) { }

		public virtual DataTable CreateDataTable(FastTable table) { return table.GetDataTable(); }

		public virtual DataRow LoadDataRow(DataTable table, FastTable fastTable, object[] originalArray, object[] newArray)
		{
			DataRow row = table.LoadDataRow(originalArray, true);
			if (newArray != null) row.ItemArray = newArray;
			return row;
		}

		#endregion

		#region import

		protected virtual bool ImportDataAllowedInternal { get { return false; } }
		public bool ImportDataAllowed { get { return ImportDataAllowedInternal; } }

		protected virtual void ImportDataInternal(IDbConnection dbConnection, string tableName, FastTable fastTable, int[] columnMapping, ref long imported) { }

		/// <summary>Writes the table's rows into the server table through the platform's import; gives the count written.</summary>
		public long Import(string tableName, FastTable fastTable, int[] columnMapping)
		{
			long imported = 0;
			ImportDataInternal(Db(), tableName, fastTable, columnMapping, ref imported);
			return imported;
		}

		/// <summary>
		/// The SQL literal of a value: NULL, numbers and bits as they are, dates and texts to be
		/// quoted, binary as 0x... False when the value's type has no literal form here.
		/// </summary>
		protected static bool ValueToSQLLiteral(object obj, out bool needsQuotes, out string value, bool unicode)
		{
			needsQuotes = false;
			value = null;
			if (obj == null || obj is DBNull || (obj is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)obj).IsNull)) return true;
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (obj is System.Data.SqlTypes.SqlBoolean) obj = ((System.Data.SqlTypes.SqlBoolean)obj).Value;
			if (obj is System.Data.SqlTypes.SqlDateTime) obj = ((System.Data.SqlTypes.SqlDateTime)obj).Value;
			if (obj is System.Data.SqlTypes.SqlBinary) obj = ((System.Data.SqlTypes.SqlBinary)obj).Value;
			if (obj is System.Data.SqlTypes.SqlString) obj = ((System.Data.SqlTypes.SqlString)obj).Value;
			switch (obj)
			{
				case bool b: value = b ? "1" : "0"; return true;
				case byte _: case short _: case int _: case long _: case decimal _: case double _: case float _:
					value = Convert.ToString(obj, inv); return true;
				case System.Data.SqlTypes.SqlInt16 _: case System.Data.SqlTypes.SqlInt32 _: case System.Data.SqlTypes.SqlInt64 _:
				case System.Data.SqlTypes.SqlByte _: case System.Data.SqlTypes.SqlDecimal _: case System.Data.SqlTypes.SqlDouble _:
				case System.Data.SqlTypes.SqlMoney _: case System.Data.SqlTypes.SqlSingle _:
					value = obj.ToString(); return true;
				case DateTime d: value = d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv); needsQuotes = true; return true;
				case Guid g: value = g.ToString(); needsQuotes = true; return true;
				case byte[] bytes:
					StringBuilder sb = new StringBuilder("0x", 2 + bytes.Length * 2);
					foreach (byte x in bytes) sb.Append(x.ToString("X2", inv));
					value = sb.ToString();
					return true;
				case string str: value = str; needsQuotes = true; return true;
				default: return false;
			}
		}

		private readonly HashSet<IDbCommand> running = new HashSet<IDbCommand>();

		/// <summary>Cancels the commands running on the connection.</summary>
		public void Cancel()
		{
			IDbCommand[] cmds;
			lock (running) cmds = running.ToArray();
			foreach (IDbCommand c in cmds)
			{
				try { c.Cancel(); } catch (Exception) { }
			}
		}

		/// <summary>
		/// When the error left the IDbConnection broken or closed (the server dropped it), opens it
		/// again and gives true, so the caller may retry; otherwise false. Connections whose restart
		/// is suppressed are not reopened.
		/// </summary>
		protected bool CheckRestartConnectionException(bool silent, Exception exception, IDbConnection connection)
		{
			if (connection == null) return false;
			lock (sync) if (suppressedRestart.Contains(connection)) return false;
			if (connection.State != ConnectionState.Broken && connection.State != ConnectionState.Closed) return false;
			try
			{
				if (connection.State == ConnectionState.Broken) connection.Close();
				EnsureOpenConnection(connection, false);
				return true;
			}
			catch (Exception ex)
			{
				if (!silent) Quest.Toad.Notification.NotificationManager.Exception(this, ex);
				return false;
			}
		}

		/// <summary>Whether object search can look for columns in objects of the type.</summary>
		protected virtual bool SearchColumnQuerySupported(string trlType) { return true; }

		#endregion

		#region platform texts and objects

		public virtual string GetSimpleStringDatatype(int size) { return "varchar(" + size + ")"; }
		public virtual string GetDateDatatype() { return "date"; }
		public virtual string GetTimeDatatype() { return "time"; }
		public virtual string GetBooleanDatatype() { return "bit"; }
		public virtual string GetDbObjectType(params string[] names) { return null; }
		public virtual ToadObjectType GetToadObjectType(string trlType) { return ToadObjectType.Unknown; }

		/// <summary>The object kind of a Trl, as its connection names it.</summary>
		public static ToadObjectType GetToadObjectType(ITrl trl) { return trl == null || trl.Connection == null ? ToadObjectType.Unknown : trl.Connection.GetToadObjectType(trl.Parser.Type); }
		public virtual ITrl GetOwnerList(string database) { return null; }
		public virtual string GetDefaultOwner(ITrl trl) { return null; }
		public virtual RunParameterInfo[] GetRunParameters(ITrl trlLocation) { return new RunParameterInfo[0]; }
		public virtual string GetRunBlock(ITrl procedure, IDataParameter[] parameters) { return null; }
		public virtual TrlCollection SearchColumnQuery(SearchCriteria searchCriteria, ref List<ObjectSearchResultItem> list, params object[] args) { return new TrlCollection(); }

		/// <summary>The text of an object for the editor and debugger.</summary>
		protected virtual string GetEditorDebugText(ITrl trl)
		{
			ITrlSource source = trl as ITrlSource;
			return source == null ? null : source.Source;
		}

		public static string GetEditorDebugText(Connection connection, ITrl trl) { return connection.GetEditorDebugText(trl); }

		/// <summary>A Trl for the connection's context: its current schema.</summary>
		public static ITrl CreateContextTrl(IConnection connection) { return connection.SchemaTrl; }

		protected virtual Quest.Toad.VersionControl.IVersionControlExtension CreateVersionControlExtension() { return null; }

		private Quest.Toad.VersionControl.IVersionControlExtension versionControl;
		public Quest.Toad.VersionControl.IVersionControlExtension VersionControlExtension
		{
			get { return versionControl ?? (versionControl = CreateVersionControlExtension()); }
		}

		#endregion

		#region services

		private static readonly Dictionary<Type, object> globalServices = new Dictionary<Type, object>();
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		/// <summary>The service of the type kept for this connection (or for all, when global), or null.</summary>
		public T GetService<T>(bool global) where T : class
		{
			Dictionary<Type, object> d = global ? globalServices : services;
			lock (d)
			{
				object o;
				return d.TryGetValue(typeof(T), out o) ? (T)o : null;
			}
		}

		/// <summary>Keeps a service for this connection (or for all, when global).</summary>
		public void AddService<T>(T service, bool global) where T : class
		{
			Dictionary<Type, object> d = global ? globalServices : services;
			lock (d) d[typeof(T)] = service;
		}

		#endregion

		#region explain plan

		public virtual bool CanExplain() { return false; }
		public virtual string ExplainPlan { get { return null; } }
		public virtual DataTable ExplainPlanDataSet { get { return null; } }
		public virtual string ExplainPlanColDefs { get { return null; } }
		public virtual string ExplainPlanMetaData { get { return null; } }
		public virtual double TotalCost { get { return 0; } }
		public virtual string GenerateExplainPlan(string aSql, string currentSchema, object[] parameters) { return null; }
		public virtual void SaveExplainPlan(string FileName) { }
		public virtual void LoadExplainPlan(string plan) { }
		public virtual string IncludeActualExecutionPlan(string sql) { return sql; }
		public virtual bool AddActualExecutionPlan(CommandResult result, bool checkOnly) { return false; }

		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool inDispose)
		{
			if (inDispose) Close();
		}

		public override string ToString() { return GetType().Name; }
	}

	/// <summary>Holds the row handler type shared by connections and adapters.</summary>
	public abstract class RowReaderBase
	{
		public delegate void PrePostProcessHandler(object sender, PrePostProcessArgs args);
	}

	/// <summary>A row's values before it is added; a handler may replace them, or drop the row by setting Data to null.</summary>
	public class PrePostProcessArgs : EventArgs
	{
		public PrePostProcessArgs(object[] data, FastTable table) { Data = data; Table = table; }
		public object[] Data { get; set; }
		public FastTable Table { get; private set; }
	}
}
