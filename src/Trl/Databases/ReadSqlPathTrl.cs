using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Connection = Quest.Toad.Db.IConnection;
using Sql = Quest.Toad.Db.Sql;

using ITrl = Quest.Toad.Trl.ITrl;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// This trl is used by The SqlServer editor to determine the database of the current query the user has writting.
    /// </summary>
    public sealed class ReadSqlPathTrl : SqlTrl
    {
        static Sql sqlStatement = new Sql(typeof (ReadSqlPathTrl), "ReadSqlPath", "Read sql path");

        /// <summary>
        /// ReadSqlPathTrl constructor.
        /// </summary>
        /// <param name="uri">url</param>
        /// <param name="conn">connection</param>
        public ReadSqlPathTrl(string uri, Connection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;
        }

        /// <summary>
        /// Static Initializer
        /// </summary>
        public static void Init()
        {
            // This query is registered only for SQL Server 9.0 and later.
            sqlStatement.Add(Query.Databases.ReadDatabaseSqlPath, "SqlServer", "9.0");
        }

        //---------------------------------------------------------------------
        // These are required to allow the Caching mechanism to work for this TRL
        /// <summary>
        /// Override to use LiveCacheObject
        /// </summary>
        /// <param name="data">Table data</param>
        /// <returns>LiveCache</returns>
        protected override object EncapsulateData(object data)
        {
#pragma warning disable 612,618
            // The cached data is wrapped in a DBObjectLiveCache, which the caching mechanism needs
            // for this trl. The obsolete-member warnings are turned off only around this line.
            return new DBObjectLiveCache(this, data);
#pragma warning restore 612,618
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Return the path string that should be used by all databases in the current query.
        /// </summary>
        public string Patch
        {
            get
            {
                string path = string.Empty;
                // Load the table if it's not been loaded yet
                if (FastTable.Rows.Count > 0)
                    path = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "Data");

                return path;
            }
        }

        /// <summary>
        /// Refresh and return the current value of the database SQL path.
        /// </summary>
        /// <param name="trl">The database trl</param>
        /// <returns>Updated Trl</returns>
        public static ReadSqlPathTrl GetReadSqlPathTrl(ITrl trl)
        {
            // The cache is cleared straight away, so the first read of Patch loads the current
            // value from the server and not an older cached one.
            ReadSqlPathTrl readSqlPathTrl = new ReadSqlPathTrl(trl + "/SQLPATH", trl.Connection);
            readSqlPathTrl.InvalidateCache();

            return readSqlPathTrl;
        }
    }
}
