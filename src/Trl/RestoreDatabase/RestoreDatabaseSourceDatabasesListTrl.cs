/*
 * Lists the database names offered as restore sources. Init fills the static query for SQL Server
 * 8.0. The factory places the instance at the connection's DATABASE location plus a fixed suffix
 * and invalidates its cache before returning it. DatabasesList reads the DatabaseName column of
 * each fetched row.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase {
    public class RestoreDatabaseSourceDatabasesListTrl : SqlTrl {
        /// <summary>
        /// Holds no query text until Init adds one.
        /// </summary>
        private static Sql sqlStatement
                                        = new Sql(typeof(RestoreDatabaseSourceDatabasesListTrl),
                                                  "RestoreDatabaseSourceDatabasesList",
                                                  "Load source list databases");

        public RestoreDatabaseSourceDatabasesListTrl(string uri, IConnection conn)
            : base(uri, conn) {
            Sql = sqlStatement;
        }

        public static void Init() {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseSourceDatabasesList, "SqlServer", "8.0");
        }


        protected override object EncapsulateData(object data) {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Keeps the rows' order and reads each DatabaseName with ReadSqlStringField.
        /// </summary>
        public List<string> DatabasesList {
            get {
                List<string> list = new List<string>();

                foreach (FastRow row in FastTable.Rows) {
                    list.Add(DoeUtils.ReadSqlStringField(row, "DatabaseName"));
                }

                return list;
            }
        }

        /// <summary>
        /// The cache is invalidated on each new instance before the instance is handed out.
        /// </summary>
        public static RestoreDatabaseSourceDatabasesListTrl GetRestoreDatabaseSourceDatabasesListTrl(IConnection conn) {
            RestoreDatabaseSourceDatabasesListTrl fTrl = new
                RestoreDatabaseSourceDatabasesListTrl(GetRestoreDatabaseSourceDatabasesListTrlLocation(conn), conn);
            ((CachedTrl)fTrl).InvalidateCache();
            return fTrl;
        }

        public static string GetRestoreDatabaseSourceDatabasesListTrlLocation(IConnection conn) {
            TrlParser parser = TrlHelper.GetParser(conn);
            parser.Type = "DATABASE";

            return parser.Trl + "/" + "RESTOREDATABASESOURCEDATABASESLIST";
        }

    }
}
