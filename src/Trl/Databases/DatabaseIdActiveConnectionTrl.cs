/*
 * Gets the IDs of the active connections to one database, for SQL Server 8.0 and 9.0. One
 * constructor takes the database name from the TRL's Schema part, and the other takes it
 * explicitly. Both bind the name to @DatabaseName. The static factory derives the location from an
 * existing TRL and invalidates the cache so the IDs are read again.
 */
using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using System.Collections.Generic;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    public sealed class DatabaseIdActiveConnectionTrl : SqlTrl
    {
        private static Quest.Toad.Db.Sql sqlStatement = new Quest.Toad.Db.Sql(typeof(DatabaseIdActiveConnectionTrl), "DatabaseIDActiveConnection", "Get all active connections");

        public DatabaseIdActiveConnectionTrl(string uri, IConnection conn) : base(uri, conn)
		{
			Sql = sqlStatement;
			Parameters = new object[]{new SqlParameter("@DatabaseName", Parser.Schema)};
        }

        public DatabaseIdActiveConnectionTrl(string databaseName, string uri, IConnection conn): base(uri, conn)
        {
            Sql = sqlStatement;
            Parameters = new object[]{new SqlParameter("@DatabaseName", databaseName)};
        }

        public static void Init()
        {
            sqlStatement.Add(Query.Databases.DatabaseIdActiveConnection2000, "SqlServer", "8.0");
            sqlStatement.Add(Query.Databases.DatabaseIdActiveConnection2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Each row's integer "Id_Connection" is returned as a string, in row order.
        /// </summary>
        public List<string> AllActiveConnection
        {
            get
            {
                List<string> res = new List<string>(FastTable.Rows.Count);
                for (int i = 0; i < FastTable.Rows.Count; i++ )
                {
                    res.Add(DoeUtils.ReadSqlInt32Field(FastTable.Rows[i], "Id_Connection").ToString());
                }
                return res;
            }
        }

        /// <summary>
        /// Appends "/DATABASEIDACTIVECONNECTION" to the given TRL and reuses its connection. The
        /// database name is then read from Parser.Schema of that new location.
        /// </summary>
        public static DatabaseIdActiveConnectionTrl GetDatabaseIdActiveConnection(ITrl trl)
        {
            DatabaseIdActiveConnectionTrl res =
                new DatabaseIdActiveConnectionTrl(trl.ToString() + "/DATABASEIDACTIVECONNECTION", trl.Connection);
            res.InvalidateCache();
            return res;
        }        
    } // DatabaseIdActiveConnectionTrl
}
