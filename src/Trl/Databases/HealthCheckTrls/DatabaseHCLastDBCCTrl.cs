using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
    /// <summary>
    /// Database health check last DBCC information
    /// </summary> 
    public class DatabaseHCLastDBCCTrl : SqlTrl
    {
        /// <summary>
        /// Stays null until Init runs; instances built earlier get no query.
        /// </summary>
        private static Sql sqlQuery;

        /// <summary>
        /// Initialize the sql for database health check last DBCC information
        /// </summary>
        public static void Init()
        {
            sqlQuery = new Sql( typeof( DatabaseHCLastDBCCTrl ),
                                    "DatabaseHCLastDBCCTrl",
                                    "Database health check last DBCC ",
                                    Quest.Toad.SqlServer.Query.Databases.DatabaseHCLastDBCC2005,
                                    "SqlServer",
                                    "9.0"
                                  );
        }


        /// <summary>
        /// Creates a new DatabaseHCLastDBCCTrl
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public DatabaseHCLastDBCCTrl( string trl, IConnection conn )
            : base( trl, conn )
        {
            // The database name is read from the Schema part of the given TRL, which GetTrlLocator
            // sets.
            TrlParser parser = new TrlParser( trl );

            Sql = sqlQuery;
            Parameters = new string[] { parser.Schema };
        }

        /// <summary>
        /// Gets the string for a database health check last DBCC trl locator
        /// </summary>
        /// <param name="iconnection">The connection</param>
        /// <param name="databaseName">The database</param>
        /// <returns>The TRL string</returns>
        public static string GetTrlLocator( IConnection iconnection, string databaseName )
        {
            TrlParser parser = new TrlParser( iconnection.TypeTrl );

            parser.Type = "DATABASE";
            parser.Schema = databaseName;
            parser.DatabaseObject = string.Empty;
            // The first extra part is left empty and the second marks this as the last DBCC health
            // check node.
            parser.Extra = new string[] { string.Empty, "DATABASEHCLASTDBCC" };

            return parser.Trl;
        }

        /// <summary>
        /// Gets a trl for a database health check last DBCC 
        /// </summary>
        /// <param name="iconnection">The connection.</param>
        /// <param name="databaseName">The database name.</param>
        /// <returns>the database health check last DBCC trl</returns>
        public static DatabaseHCLastDBCCTrl GetTrl( IConnection iconnection, string databaseName )
        {
            string lastDBCCTrl = GetTrlLocator( iconnection, databaseName );

            DatabaseHCLastDBCCTrl lastDBCC = new DatabaseHCLastDBCCTrl( lastDBCCTrl, iconnection );

            return lastDBCC;
        }
    }
}
