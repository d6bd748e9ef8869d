/*
 * Queries the last backup of one database as a health-check node. GetTrlLocator builds a DATABASE
 * locator whose Schema is the database name and whose second Extra entry is
 * "DATABASEHCLASTBACKUP". The constructor parses that locator back and passes its Schema as the
 * only query parameter. Init must run before construction, or the shared query field is still
 * null.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
    public class DatabaseHCLastBackupTrl : SqlTrl
    {
        private static Sql sqlQuery;

        public DatabaseHCLastBackupTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            TrlParser parser = new TrlParser(trl);
            this.Sql = sqlQuery;
            // The database name taken from the locator is the single query parameter.
            this.Parameters = new string[] { parser.Schema};
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser trlParser = new TrlParser(iconnection.TypeTrl)
			{
				Type = "DATABASE",
				Schema =databaseName,
				DatabaseObject = string.Empty,
				Extra = new string[] { string.Empty, "DATABASEHCLASTBACKUP"}
			};
            return trlParser.Trl;
        }

        /// <summary>
        /// Get object that describes the last backup of a database
        /// </summary>
        /// <param name="iconnection">IConnection</param>
        /// <param name="databaseName">Database name</param>
        /// <returns>DatabaseHCLastBackupTrl</returns>
        public static DatabaseHCLastBackupTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocation = GetTrlLocator(iconnection, databaseName);
            DatabaseHCLastBackupTrl trlProps = new DatabaseHCLastBackupTrl(trlLocation, iconnection);
            return trlProps;
        }

        public static void Init()
        {
            // Registers the DatabaseHCLastBackup2005 query text for SqlServer 9.0.
            sqlQuery = new Sql(typeof(DatabaseHCLastBackupTrl), "DatabaseHCLastBackupTrl", "Database health check last backup ", Quest.Toad.SqlServer.Query.Databases.DatabaseHCLastBackup2005, "SqlServer", "9.0");
        }
    }
}
