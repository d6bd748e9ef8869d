/*
 * Queries health-check data for one database and exposes the last consistency check and last
 * backup times from the first result row. The locator follows the same DATABASE pattern as the
 * last-backup node, with "DATABASEHCMAIN" as its marker, and the database name becomes the only
 * query parameter. Init must assign the shared query before any instance is constructed. Both
 * getters return null when there is no table, no columns, or no usable value.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using System;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
    class DatabaseHCMainTrl : SqlTrl
    {
        private static Sql sqlQuery;

        public DatabaseHCMainTrl(string trl, IConnection conn) : base(trl, conn) 
        {
			this.Sql = sqlQuery;
			// Reads the database name from the base class parser instead of building a new
			// TrlParser.
			this.Parameters = new string[] { this.Parser.Schema };
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser trlParser =new TrlParser(iconnection.TypeTrl)
				{
					Type = "DATABASE",
					Schema =databaseName,
					DatabaseObject = string.Empty,
					Extra = new string[] { string.Empty, "DATABASEHCMAIN"}
				};

            return trlParser.Trl;
        }

        /// <summary>
        /// Get object that describes the health check of a database
        /// </summary>
        /// <param name="iconnection">IConnection</param>
        /// <param name="databaseName">Database name</param>
        /// <returns>DatabaseHCMainTrl</returns>
        public static DatabaseHCMainTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocation = GetTrlLocator(iconnection, databaseName);
            DatabaseHCMainTrl trlProps = new DatabaseHCMainTrl(trlLocation, iconnection);
            return trlProps;
        }

        public DateTime? GetLastCheck()
        {
            // A missing table, or a table with no columns, gives null rather than an error.
            if (this.FastTable != null && this.FastTable.Columns.Count > 0)
            {
                DateTime lastChecked;
                // The "Last checked" cell is read as a string and parsed, unlike "Last backup",
                // which is read as a DateTime.
                string sTemp = (string)this.FastTable.Rows[0]["Last checked"];
                if (DateTime.TryParse(sTemp, out lastChecked))
                {
                    // A year of 1900 means no check was recorded. For example, "1900-01-01" gives
                    // null, and text that fails to parse also gives null.
                    if (lastChecked.Year == 1900)
                    {
                        return null;
                    }
                    else
                    {
                        return lastChecked;
                    }
                }
            }
            return null;
        }

        public DateTime? GetLastBackup()
        {
            // A DB null in "Last backup" gives null, and any other value is cast straight to
            // DateTime.
            if (this.FastTable != null && this.FastTable.Columns.Count > 0 && !DoeUtils.ValueIsNull(this.FastTable.Rows[0]["Last backup"]))
            {
                return (DateTime)this.FastTable.Rows[0]["Last backup"];
            }
            return null;
        }

        public static void Init()
        {
            sqlQuery = new Sql(typeof(DatabaseHCMainTrl), "DatabaseHCMainTrl", "Database health check", Quest.Toad.SqlServer.Query.Databases.DatabaseHCMain2005, "SqlServer", "9.0");
        }
    }
}
