using System;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// TRL provides a way to specify database connection locations that may be subject to change, and it manages the details of database connections. The TRL-locations are like
    /// an alternative to a list of databases where a given schema applies.
    /// </summary>
    /// <remarks>
    /// Tables lists Snapshots of a Database.
    /// </remarks>
    public class DatabaseSnapshotsTrl : SqlTrl
    {
        /// <summary>
        /// Stays null until Init runs; instances built earlier carry a null statement.
        /// </summary>
        private static Sql _dbSnapshotsTrl = null;

        public DatabaseSnapshotsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            base.Sql = _dbSnapshotsTrl;
            // The database name comes from the schema part of the parsed location, so the location
            // must carry one.
            base.Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema) };
        }

        /// <summary>
        /// Replaces any previously registered statement; only version 9.0 and above is registered.
        /// </summary>
        public static void Init()
        {
            // Support 2005 and above
            _dbSnapshotsTrl = new Sql(typeof(DatabaseSnapshotsTrl), "DatabaseSnapshots", "Database Snapshots for a Database", Query.Databases.DbSnapshots2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Builds a DATABASE location with the given name as schema and DBSNAPSHOT as the object
        /// kind; the constructor later reads the name back from it.
        /// </summary>
        public static string GetTrlLocation(IConnection conn, string sDatabaseName)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "DATABASE";
            parser.Schema = sDatabaseName;
            parser.DatabaseObject = "DBSNAPSHOT";

            return parser.Trl;
        }

        public static DatabaseSnapshotsTrl GetTrl(IConnection conn, string sDatabaseName)
        {
            string sLocation = GetTrlLocation(conn, sDatabaseName);
            return new DatabaseSnapshotsTrl(sLocation, conn);
        }
    }
}
