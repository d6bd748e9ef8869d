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

namespace Quest.Toad.Db
{
	public enum ConnectionType
	{
		Default, Select, Read, Worksheet, Plan, Normal, Metadata, Write, ThreadSafe, Stats, SqlServer, SqlClient,
		Readonly, Object, NonPlugin, NewPrimary, Main, ExecuteSql, ExecuteRead, Execute, Debug, ConcurrentReaderSetup,
		Command, Background
	}

	public enum EnumDbConnectionCloseBehaviour { None, Force, ReturnToPool }

	/// <summary>What a connection's platform can do.</summary>
	public class ConnectionCapabilities
	{
		private readonly bool[] flags;

		public ConnectionCapabilities(params bool[] flags) { this.flags = flags ?? new bool[0]; }

		private bool Flag(int i) { return i < flags.Length && flags[i]; }

		/// <summary>A connection serves one open reader at a time.</summary>
		public bool ExclusiveReadLock { get { return Flag(0); } }
		public bool ReadOnly { get { return flags.Length > 0 && flags[flags.Length - 1]; } }
	}

	/// <summary>A server version, parsed from the text the server reports ("10.50.1600.1").</summary>
	public class DatabaseVersion : IComparable<DatabaseVersion>
	{
		public DatabaseVersion(string version)
		{
			Text = version;
			int[] parts = (version ?? string.Empty).Split('.').Select(p => { int n; int.TryParse(new string(p.TakeWhile(char.IsDigit).ToArray()), out n); return n; }).ToArray();
			Major = parts.Length > 0 ? parts[0] : 0;
			Minor = parts.Length > 1 ? parts[1] : 0;
			Build = parts.Length > 2 ? parts[2] : 0;
			Revision = parts.Length > 3 ? parts[3] : 0;
		}

		public DatabaseVersion(int major, int minor) { Major = major; Minor = minor; Text = major + "." + minor; }

		public DatabaseVersion(Version version) : this(version == null ? "0.0" : version.ToString()) { }

		public int Major { get; private set; }
		public int Minor { get; private set; }
		public int Build { get; private set; }
		public int Revision { get; private set; }
		public string Text { get; private set; }

		public Version Version { get { return new Version(Major, Minor, Build, Revision); } }

		public int CompareTo(DatabaseVersion other) { return ReferenceEquals(other, null) ? 1 : Version.CompareTo(other.Version); }
		public override string ToString() { return Text; }

		public override bool Equals(object obj)
		{
			DatabaseVersion o = obj as DatabaseVersion;
			return !ReferenceEquals(o, null) && o.Major == Major && o.Minor == Minor && o.Build == Build && o.Revision == Revision;
		}

		public override int GetHashCode() { return Version.GetHashCode(); }

		public static implicit operator Version(DatabaseVersion v) { return ReferenceEquals(v, null) ? null : v.Version; }

		public static bool operator ==(DatabaseVersion a, DatabaseVersion b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(DatabaseVersion a, DatabaseVersion b) { return !(a == b); }
		public static bool operator <(DatabaseVersion a, DatabaseVersion b) { return Compare(a, b) < 0; }
		public static bool operator >(DatabaseVersion a, DatabaseVersion b) { return Compare(a, b) > 0; }
		public static bool operator <=(DatabaseVersion a, DatabaseVersion b) { return Compare(a, b) <= 0; }
		public static bool operator >=(DatabaseVersion a, DatabaseVersion b) { return Compare(a, b) >= 0; }

		private static int Compare(DatabaseVersion a, DatabaseVersion b)
		{
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) ? 0 : -1;
			return a.CompareTo(b);
		}
	}

	/// <summary>The outcome of running a statement: rows affected, messages and errors.</summary>
	public class CommandResult
	{
		public CommandResult(IConnection connection) { Connection = connection; Messages = new List<string>(); Exceptions = new List<Exception>(); }
		public CommandResult(IConnection connection, ToadDataAdapter adapter) : this(connection) { Adapter = adapter; }

		public IConnection Connection { get; private set; }
		public ToadDataAdapter Adapter { get; private set; }
		public int RowsAffected { get; set; }
		public List<string> Messages { get; private set; }
		public List<Exception> Exceptions { get; private set; }
		public string Sql { get; set; }
		/// <summary>The statement text that was run.</summary>
		public string Command { get; set; }
		/// <summary>What the statement returned (a FastTable, a DataSet...).</summary>
		public object Result { get; set; }
		/// <summary>The error the statement raised, if any.</summary>
		public Exception Exception { get; set; }
		public IDataParameter[] OutputParameters { get; set; }
		public Guid ScriptGuid { get; set; }
	}

	/// <summary>Creates a platform's connections and builds its connect strings.</summary>
	public abstract class ConnectionProvider
	{
		public abstract string Type { get; }
		public virtual string ConnectionIDName { get { return Type; } }

		/// <summary>The connect string the options make.</summary>
		public abstract string ConnectString(Quest.Toad.ConnectionManager.ConnectMediator options);

		/// <summary>The scheme the platform's connections use; the provider gives it to the host.</summary>
		public virtual TrlScheme Scheme { get; protected set; }
	}

	public interface IHasConnection
	{
		IConnection Connection { get; }
	}

	public interface IConnection : IDisposable
	{
		string Name { get; }
		string Type { get; }
		Quest.Toad.ConnectionManager.ConnectMediator ConnectOptions { get; }
		string Description { get; }
		DatabaseVersion Version { get; }
		int ImageIndex { get; }
		ConnectionProvider Provider { get; }
		TrlParser GetParser();
		bool Connected { get; }
		int ID { get; set; }
		ITrl TypeTrl { get; }
		string TypeTrlPath { get; }
		ITrl SchemaTrl { get; }
		TrlScheme Scheme { get; }
		ConnectionCapabilities Capabilities { get; }
		string DefaultSchema { get; }
		string LastSchema { get; }
		string ParameterMarker { get; }

		void Connect();
		IDbConnection Db();
		IDbConnection Db(ConnectionType type);
		IDbConnection DbWithoutTransaction();
		void Release(IDbConnection connection);
		void ChangeSchema(IDbConnection connection, string schema);
		string CurrentSchema(IDbConnection connection);
		void CommitConnection(IDbConnection connection);
		void RollbackConnection(IDbConnection connection);
		bool AutoCommitEnabled(IDbConnection connection);
		void EnableAdvancedErrorHandling(IDbConnection connection);
		void DisableAdvancedErrorHandling(IDbConnection connection);

		IDbCommand CreateCommand();
		IDbCommand CreateCommand(string sql);
		IDbCommand CreateCommand(IDbConnection connection, string sql);
		IDataParameter CreateParameter(string datatype, string other);

		ProxyDataReader Query(string sql, params object[] args);
		ProxyDataReader Query(IDbConnection connection, string sql, params object[] args);
		ProxyDataReader Query(ConnectionType type, string sql, params object[] args);
		ProxyDataReader Query(ConnectionType type, Sql sql, params object[] args);
		ProxyDataReader Query(Sql sql, params object[] args);
		int Execute(string sql, params object[] args);
		int Execute(ConnectionType type, string sql, params object[] args);
		int ExecuteWithoutTransaction(ConnectionType type, string sql, params object[] args);
		ToadDataAdapter Adapter(string sql, params object[] args);
		ToadDataAdapter Adapter(ConnectionType type, string sql, params object[] args);
		ToadDataAdapter Adapter(IDbConnection connection, string sql, params object[] args);
		ToadDataAdapter Adapter(IDbConnection connection, Sql sql, params object[] args);

		FastTable CreateTable(IDataReader reader, FastReadOptions options);
		void ReadRow(IDataReader reader, FastTable datatable, FastReadOptions options);
		ToadObjectType GetToadObjectType(string trlType);
	}

	/// <summary>
	/// A data reader over a command's reader; disposing it also disposes the command and gives the
	/// connection back when the reader took one.
	/// </summary>
	public class ProxyDataReader : IDataReader
	{
		private readonly IDbCommand command;
		private readonly Action release;

		public ProxyDataReader(IDataReader reader, IDbCommand command, Action release)
		{
			DataReader = reader;
			this.command = command;
			this.release = release;
		}

		public IDataReader DataReader { get; private set; }

		public object this[int i] { get { return DataReader[i]; } }
		public object this[string name] { get { return DataReader[name]; } }
		public int Depth { get { return DataReader.Depth; } }
		public bool IsClosed { get { return DataReader.IsClosed; } }
		public int RecordsAffected { get { return DataReader.RecordsAffected; } }
		public int FieldCount { get { return DataReader.FieldCount; } }

		public void Close() { DataReader.Close(); }
		public void Dispose()
		{
			try { DataReader.Dispose(); if (command != null) command.Dispose(); }
			finally { if (release != null) release(); }
		}
		public bool GetBoolean(int i) { return DataReader.GetBoolean(i); }
		public byte GetByte(int i) { return DataReader.GetByte(i); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return DataReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
		public char GetChar(int i) { return DataReader.GetChar(i); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return DataReader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
		public IDataReader GetData(int i) { return DataReader.GetData(i); }
		public string GetDataTypeName(int i) { return DataReader.GetDataTypeName(i); }
		public DateTime GetDateTime(int i) { return DataReader.GetDateTime(i); }
		public decimal GetDecimal(int i) { return DataReader.GetDecimal(i); }
		public double GetDouble(int i) { return DataReader.GetDouble(i); }
		public Type GetFieldType(int i) { return DataReader.GetFieldType(i); }
		public float GetFloat(int i) { return DataReader.GetFloat(i); }
		public Guid GetGuid(int i) { return DataReader.GetGuid(i); }
		public short GetInt16(int i) { return DataReader.GetInt16(i); }
		public int GetInt32(int i) { return DataReader.GetInt32(i); }
		public long GetInt64(int i) { return DataReader.GetInt64(i); }
		public string GetName(int i) { return DataReader.GetName(i); }
		public int GetOrdinal(string name) { return DataReader.GetOrdinal(name); }
		public DataTable GetSchemaTable() { return DataReader.GetSchemaTable(); }
		public string GetString(int i) { return DataReader.GetString(i); }
		public object GetValue(int i) { return DataReader.GetValue(i); }
		public int GetValues(object[] values) { return DataReader.GetValues(values); }
		public bool IsDBNull(int i) { return DataReader.IsDBNull(i); }
		public bool NextResult() { return DataReader.NextResult(); }
		public bool Read() { return DataReader.Read(); }
	}
}

namespace Quest.Toad.Db
{
	/// <summary>The open connections of the application.</summary>
	public class ConnectionCollection : System.Collections.Generic.List<IConnection>
	{
	}
}

namespace Quest.Toad.Db
{
	/// <summary>A column value the server makes (identity, computed), read after a row is written.</summary>
	public interface IGeneratedValue
	{
		object ActualValue(IConnection connection, System.Data.IDbConnection dbConnection, Quest.FastData.IFastRow postedRow);
	}
}

namespace Quest.Toad.Db
{
	/// <summary>The log of what the connections did (opened, changed database, ran...).</summary>
	public static class ConnectionTrace
	{
		public class Entry
		{
			public DateTime Time { get; internal set; }
			public object Connection { get; internal set; }
			public System.Data.IDbConnection DbConnection { get; internal set; }
			public string Text { get; internal set; }
			public object Data { get; internal set; }
		}

		private static readonly System.Collections.Generic.List<Entry> entries = new System.Collections.Generic.List<Entry>();

		public static event EventHandler EntryAdded;

		public static void AddEntry(object connection, System.Data.IDbConnection dbConnection, string text, object data)
		{
			Entry e = new Entry { Time = DateTime.Now, Connection = connection, DbConnection = dbConnection, Text = text, Data = data };
			lock (entries) entries.Add(e);
			System.Diagnostics.Trace.WriteLine(text);
			EntryAdded?.Invoke(e, EventArgs.Empty);
		}

		public static Entry[] Entries { get { lock (entries) return entries.ToArray(); } }
	}
}

namespace Quest.Toad.Db
{
	/// <summary>Parameters given to a report or script before it runs, by name.</summary>
	public class PredefinedParameterCollection : System.Collections.Generic.Dictionary<string, System.Data.IDataParameter>
	{
	}
}
