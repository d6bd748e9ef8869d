/*
 * Defines two tree nodes for the database health check, each with static helpers that first build
 * its location and then the node. DatabaseHCTrl shows HealthCheckMainControl, and its location
 * leaves the database and object parts empty. DatabaseHCIndexLastStatsTrl runs a query for one
 * database, whose name it reads back from its own location as the only parameter. Init must run
 * before that second type is constructed, because its constructor copies the static query.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
	/// <summary>
	///  trl to show the database health check cntrl
	/// </summary>
	internal class DatabaseHCTrl : ShowTrl
	{
		public DatabaseHCTrl(string trl, IConnection conn)
			: base(trl, conn, new ShowTrlCallback(CreateControl))
        {
			Name = Global.GetString(typeof(DatabaseHCTrl), "Database Health Check");
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// A new control is built on every call; oldControl is not reused.
			return new HealthCheckMainControl(trl);
		}

		public static string GetTrlLocator(IConnection iconnection)
		{
			return new TrlParser(iconnection.TypeTrl)
			{
				Schema = string.Empty,
				DatabaseObject = string.Empty,
				Type = "DATABASE",
				Extra = new string[2] {string.Empty, "DATABASEHCTRL" }
			}.Trl;
		}

		public static DatabaseHCTrl GetTrl(IConnection iconnection)
		{
			string location = GetTrlLocator(iconnection);
			DatabaseHCTrl htrl = new DatabaseHCTrl(location, iconnection);
			return htrl;
		}
	}



	internal class DatabaseHCIndexLastStatsTrl : Quest.Toad.Trl.SqlTrl
	{
		private static Quest.Toad.Db.Sql sqlQuery;

		public DatabaseHCIndexLastStatsTrl(string trl, Quest.Toad.Db.IConnection conn)
			: base(trl, conn)
		{
			TrlParser parser = new TrlParser(trl);
			Sql = sqlQuery;
			// The database name goes in as a single positional string, not as a named
			// SqlParameter.
			Parameters = new string[1] { parser.Schema };
		}

		public static string GetTrlLocator(IConnection iconnection, string databaseName)
		{
			TrlParser parser = new TrlParser(iconnection.TypeTrl)
			{
				Type = "DATABASE",
				Schema = databaseName,
				DatabaseObject = string.Empty,
				Extra = new string[2] { string.Empty, "DATABASEHCINDEXESLASTSTATS" }
			};
			string location = parser.Trl;
			return location;
		}

		public static DatabaseHCIndexLastStatsTrl GetTrl(IConnection iconnection, string databaseName)
		{
			string location = GetTrlLocator(iconnection, databaseName);
			DatabaseHCIndexLastStatsTrl htrl = new DatabaseHCIndexLastStatsTrl(location, iconnection);
			return htrl;
		}

		public static void Init()
		{
			// Only one query is registered, for SQL Server 9.0 and later.
			sqlQuery = new Quest.Toad.Db.Sql(typeof(Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls.DatabaseHCIndexLastStatsTrl),
				"DatabaseHCIndexLastStatsTrl", "Database health check last index statistics refresh", Quest.Toad.SqlServer.Query.Databases.DatabaseHCIndexLastStats2005, "SqlServer", "9.0");
		}
	}

}
