/*
 * Lists the objects of one database by running a version-specific query, with the database name
 * bound as @DatabaseName, and wraps the results in a list cache. Init builds the shared query and
 * must run before any instance is created, because the constructor copies that static reference.
 * When no filter is in force and settings hide system objects, a fixed filter that excludes them
 * is substituted, in its major-version-9 form or its older-server form.
 */
namespace Quest.Toad.SqlServer.Trl.Synonyms
{
	using System.Data;

	using Quest.Toad.Db;
	using Quest.Toad.SqlServer.LiveCache;
	using Quest.Toad.Trl;
	using Quest.Toad.Filter;
	using Quest.Toad.SqlServer.Query;
	using Quest.Toad.SqlServer.Filter;
	using System.Data.SqlClient;

	public sealed class DBObjectListTrl : FilteredSqlTrl
	{
		private static Sql dBObjectListSql;

		public DBObjectListTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.Sql = dBObjectListSql;
			// Parser.Schema holds the database name, as GetDBObjectListTrl sets it.
			this.Parameters = new object[]{
				new SqlParameter("@DatabaseName", Parser.Schema)
				};
		}

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override string FilterString
		{
			get
			{
				return "WHERE";
			}
		}

		protected override ToadDataAdapter  CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
		{
			// Null or unfiltered info is replaced only when system objects are hidden; a filter
			// the user has set passes through unchanged.
			if (filterInfo == null || filterInfo.Unfiltered)
			{
				if (!SqlServerSettings.Instance.ShowSystemObjects)
				{
					if (Connection.Version.Major >= 9)
					{
						filterInfo = new FixedFilterInfo(new SysObject2005FilterInfo() { ShowSystemObjects = false });
					}
					else
					{
						filterInfo = new FixedFilterInfo(new SysObject2KFilterInfo() { ShowSystemObjects = false });
					}
				}
			}

			return base.CreateAdapter(connection, filterInfo, countOnly);
		}

		public override System.Type FilterInfoType
		{
			get
			{
				// Major version 9 and later use the 2005 object-type filter; older servers use the
				// 2K system-object filter.
				if (Connection.Version.Major >= 9)
				{
					return typeof(DBObjectType2005FilterInfo);
				}

				return typeof(SysObject2KFilterInfo);
			}
		}
		#region Static functions
		public static void Init()
		{
			// Query variants are registered per connection type and minimum version: SqlServer 9.0
			// and 8.0, and SqlAzure 10.25.
			dBObjectListSql = new Sql(typeof(DBObjectListTrl), "DBObjectList", "List Database Objects", Synonyms.DBObjectList2005, "SqlServer", "9.0");
			dBObjectListSql.Add(Synonyms.DBObjectList2K, "SqlServer", "8.0");
			dBObjectListSql.Add(Synonyms.AzureDBObjectList1_0, "SqlAzure", "10.25");
		}

		/// <summary>
		/// Gets <see cref="DBObjectListTrl"/> of connection by name of database
		/// </summary>
		/// <param name="connection">Connection</param>
		/// <param name="databaseName">Name of database</param>
		/// <returns></returns>
		public static DBObjectListTrl GetDBObjectListTrl(IConnection connection, string databaseName)
		{
			// The location is built from the connection's TRL type, with type DBOBJECT and the
			// database name as the schema.
			return new DBObjectListTrl(new TrlParser(connection.TypeTrl) { Type = "DBOBJECT", Schema = databaseName }.Trl, connection);
		}
		#endregion
	}
}
