/*
 * Builds and queries the missed-indexes health check for one database. GetTrlLocator encodes the
 * database name into a locator string, and GetTrl wraps that locator in an instance. The
 * constructor parses the locator back and passes the name as the sole query parameter. Init must
 * run first, because the constructor copies the static query.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
    public class DatabaseHCMissedIndexesTrl : SqlTrl
    {
        private static Sql sqlQuery;

        public DatabaseHCMissedIndexesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            TrlParser parser = new TrlParser(trl);
            Sql = sqlQuery;
            // Schema carries the database name that GetTrlLocator placed there; for example,
            // "Sales" becomes the only parameter value.
            Parameters = new string[] { parser.Schema }; 
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser parser = new TrlParser(iconnection.TypeTrl)
            {
                Type = "DATABASE",
                Schema = databaseName,
                DatabaseObject = string.Empty,
                Extra = new string[] { string.Empty, "DATABASEHCMISSEDINDEXES" }
            };

            return parser.Trl;

        }

        public static DatabaseHCMissedIndexesTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocator = GetTrlLocator(iconnection, databaseName);
            DatabaseHCMissedIndexesTrl trl = new DatabaseHCMissedIndexesTrl(trlLocator, iconnection);
            return trl;
        }

        public static void Init()
        {
            sqlQuery = new Sql(typeof(DatabaseHCMissedIndexesTrl),
                "DatabaseHCMissedIndexesTrl",
                "Database health check missed indexes",
                Query.Databases.DatabaseHCMissedIndexes2005,
                "SqlServer",
                "9.0");
        }
    }
}
