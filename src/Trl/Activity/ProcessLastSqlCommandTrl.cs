/*
 * Builds a parameterized query that reads the last command of one server session, identified by
 * its process ID. Init must run before any instance is built, because the constructor copies the
 * shared Sql that Init fills with one query text for server version 8.0 and another for 9.0.
 * GetTrlLocation writes the process ID into a locator string. GetTrl passes that locator to the
 * constructor, whose parser reads the ID back out.
 */
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Activity
{
	public sealed class ProcessLastSqlCommandTrl : UpdateDataTrl
	{
		static Sql _sqlStatement;

		public ProcessLastSqlCommandTrl(string trl, IConnection connection, IDbConnection idbConnection)
			: base(trl, connection, idbConnection)
		{
			Sql = _sqlStatement;

			// The ID is read back from the parsed locator as text and cast to short, so
			// SqlParameter infers a small-integer type for @ProcessID; text that is not an integer
			// makes int.Parse throw here.
			Parameters = new object[] { new SqlParameter("@ProcessID", (short)int.Parse(Parser.DatabaseObject)) };
		}

		public static void Init()
		{
			_sqlStatement = new Sql(typeof (ProcessLastSqlCommandTrl),
									"ProcessLastSqlCommandTrl",
									"Process last TSQL command",
									Query.Activity.ProcessLastSqlCommand2K,
									"SqlServer", "8.0");

			_sqlStatement.Add(Query.Activity.ProcessLastSqlCommand2005, "SqlServer", "9.0");
		}

		public static string GetTrlLocation(IConnection connection, int nProcId)
		{
			TrlParser parser = new TrlParser(connection.TypeTrl);

			parser.Type = "SESSION";
            parser.Schema = "PROCESSES";
            // Invariant culture keeps the digits plain, so int.Parse in the constructor can read
            // them back.
            parser.DatabaseObject = nProcId.ToString(CultureInfo.InvariantCulture);
            parser.Extra = new string[] { "SCRIPT" };

			return parser.Trl;
		}

        public static ProcessLastSqlCommandTrl GetTrl(IConnection conn, int nProcId, IDbConnection idbConnection)
		{
            return new ProcessLastSqlCommandTrl(GetTrlLocation(conn, nProcId), conn, idbConnection);
		}
	}
}
