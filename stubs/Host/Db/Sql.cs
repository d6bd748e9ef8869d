// Stand-in for the host's SQL text registry: one SQL text per platform and version.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.Toad.Db
{
	/// <summary>Names of the platforms SQL texts are registered for.</summary>
	public static class WellKnown
	{
		public const string SqlServer = "SqlServer";
		public const string SqlAzure = "SqlAzure";
	}

	/// <summary>
	/// A named SQL statement with one text per platform and minimum version. String(connection)
	/// gives the text registered for the connection's platform with the highest version not above
	/// the connection's version.
	/// </summary>
	public class Sql
	{
		public class SqlVersion
		{
			public SqlVersion(string sql, string platform, string version)
			{
				OriginalSql = sql;
				Sql = sql;
				Platform = platform;
				VersionText = version;
				Version = new DatabaseVersion(ParseVersion(version));
			}

			/// <summary>The platform the text is for (a connection's Type).</summary>
			public string Database { get { return Platform; } }

			public string Sql { get; set; }
			/// <summary>The text as registered; callers may change it to rework Sql from.</summary>
			public string OriginalSql { get; set; }
			public string Platform { get; private set; }
			public string VersionText { get; private set; }
			public DatabaseVersion Version { get; private set; }
		}

		private static readonly List<Sql> registry = new List<Sql>();
		private readonly List<SqlVersion> versions = new List<SqlVersion>();

		public Sql(Type owner, string name, string description)
		{
			Owner = owner;
			Name = name;
			Description = description;
			lock (registry) registry.Add(this);
		}

		public Sql(Type owner, string name, string description, string sql, string platform, string version)
			: this(owner, name, description)
		{
			Add(sql, platform, version);
		}

		public Type Owner { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public List<SqlVersion> Versions { get { return versions; } }

		/// <summary>All statements created so far.</summary>
		public static IList<Sql> All { get { lock (registry) return registry.ToArray(); } }

		public Sql Add(string sql, string platform, string version)
		{
			SqlVersion existing = versions.FirstOrDefault(v => v.Platform == platform && v.VersionText == version);
			if (existing != null) versions.Remove(existing);
			versions.Add(new SqlVersion(sql, platform, version));
			return this;
		}

		internal static Version ParseVersion(string version)
		{
			Version v;
			if (string.IsNullOrEmpty(version)) return new Version(0, 0);
			if (!version.Contains(".")) version += ".0";
			return System.Version.TryParse(version, out v) ? v : new Version(0, 0);
		}

		/// <summary>The registered version that fits the platform and server version, or null.</summary>
		public SqlVersion Find(string platform, Version serverVersion)
		{
			SqlVersion best = null;
			foreach (SqlVersion v in versions)
			{
				if (!string.Equals(v.Platform, platform, StringComparison.OrdinalIgnoreCase)) continue;
				if (serverVersion != null && v.Version.Version > serverVersion) continue;
				if (best == null || v.Version > best.Version) best = v;
			}
			if (best == null)
			{
				// A server older than every registered text gets the oldest text of its platform.
				best = versions.Where(v => string.Equals(v.Platform, platform, StringComparison.OrdinalIgnoreCase)).OrderBy(v => v.Version.Version).FirstOrDefault();
			}
			return best;
		}

		public string String(IConnection connection)
		{
			if (connection == null)
				return versions.Count > 0 ? versions[0].Sql : null;
			SqlVersion v = Find(connection.Type, (Version)connection.Version);
			if (v == null)
				throw new InvalidOperationException(string.Format("No SQL '{0}' ({1}) for platform {2} version {3}.", Name, Description, connection.Type, connection.Version));
			return v.Sql;
		}

		public string String(string platform, Version version)
		{
			SqlVersion v = Find(platform, version);
			return v == null ? null : v.Sql;
		}

		public bool Supported(IConnection connection)
		{
			return connection != null && versions.Any(v => string.Equals(v.Platform, connection.Type, StringComparison.OrdinalIgnoreCase));
		}

		public override string ToString() { return Name; }
	}

	/// <summary>Statements the host itself runs, filled per platform by the plug-ins.</summary>
	public static class CommonSql
	{
		public static readonly Sql ChangeCurrentDatabase = new Sql(typeof(CommonSql), "ChangeCurrentDatabase", "Change the current database");
		public static readonly Sql ObjectExists = new Sql(typeof(CommonSql), "ObjectExists", "Check that an object exists");
		public static readonly Sql SearchObjectWithSource = new Sql(typeof(CommonSql), "SearchObjectWithSource", "Search objects by source");
		public static readonly Sql SearchObjectWithColumn = new Sql(typeof(CommonSql), "SearchObjectWithColumn", "Search objects by column");
		public static readonly Sql ColumnHistogramTop = new Sql(typeof(CommonSql), "ColumnHistogramTop", "Most frequent column values");
		public static readonly Sql ColumnHistogramBottom = new Sql(typeof(CommonSql), "ColumnHistogramBottom", "Least frequent column values");
		public static readonly Sql CreateToadDatabaseSql = new Sql(typeof(CommonSql), "CreateToadDatabaseSql", "Create the tool database");
		public static readonly Sql DescribeIndexColumns = new Sql(typeof(CommonSql), "DescribeIndexColumns", "Describe index columns");
		public static readonly Sql DescribeTableColumns = new Sql(typeof(CommonSql), "DescribeTableColumns", "Describe table columns");
		public static readonly Sql DescribeTableIndexes = new Sql(typeof(CommonSql), "DescribeTableIndexes", "Describe table indexes");
		public static readonly Sql GrantToadDatabaseAccess = new Sql(typeof(CommonSql), "GrantToadDatabaseAccess", "Grant access to the tool database");
		public static readonly Sql ListDatabases = new Sql(typeof(CommonSql), "ListDatabases", "List databases");
		public static readonly Sql ListFunctions = new Sql(typeof(CommonSql), "ListFunctions", "List functions");
		public static readonly Sql ListGrantees = new Sql(typeof(CommonSql), "ListGrantees", "List grantees");
		public static readonly Sql ListIndexes = new Sql(typeof(CommonSql), "ListIndexes", "List indexes");
		public static readonly Sql ListProcedures = new Sql(typeof(CommonSql), "ListProcedures", "List procedures");
		public static readonly Sql ListSchemas = new Sql(typeof(CommonSql), "ListSchemas", "List schemas");
		public static readonly Sql ListSequences = new Sql(typeof(CommonSql), "ListSequences", "List sequences");
		public static readonly Sql ListSessions = new Sql(typeof(CommonSql), "ListSessions", "List sessions");
		public static readonly Sql ListTables = new Sql(typeof(CommonSql), "ListTables", "List tables");
		public static readonly Sql ListUsers = new Sql(typeof(CommonSql), "ListUsers", "List users");
		public static readonly Sql ListViews = new Sql(typeof(CommonSql), "ListViews", "List views");
		public static readonly Sql QueryRowCount = new Sql(typeof(CommonSql), "QueryRowCount", "Count the rows of a query");
		public static readonly Sql SelectTableData = new Sql(typeof(CommonSql), "SelectTableData", "Select table data");
		public static readonly Sql SelectTableDataLimited = new Sql(typeof(CommonSql), "SelectTableDataLimited", "Select limited table data");
		public static readonly Sql TableRowCount = new Sql(typeof(CommonSql), "TableRowCount", "Count table rows");
		public static readonly Sql TruncateTable = new Sql(typeof(CommonSql), "TruncateTable", "Truncate a table");
	}
}
