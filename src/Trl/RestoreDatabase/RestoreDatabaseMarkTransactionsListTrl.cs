/*
 * Lists the marked transactions of one database between two log sequence numbers and turns each
 * result row into a RestoreDatabaseTransactionProperties object. The factory builds the
 * database-level locator, binds @DatabaseName, @FirstLSN and @LastLSN, and invalidates the cache
 * before returning the instance. Init must have added the query text beforehand. The database name
 * is kept in a field because each built item records it.
 */
using System;
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public class RestoreDatabaseMarkTransactionsListTrl : SqlTrl
    {
        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseMarkTransactions, "SqlServer", "8.0");
        }

        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseMarkTransactionsListTrl), "RestoreDatabaseMarkTransactionsList", "Load list mark transaction for database");

        /// <summary>
        /// Kept from the constructor so that ListMarkTransactions can stamp each item with the
        /// database name.
        /// </summary>
        private string _databaseName;

        public RestoreDatabaseMarkTransactionsListTrl(string databaseName, decimal firstLSN, decimal lastLSN, string uri, IConnection conn) : base(uri, conn)
        {
            _databaseName = databaseName;
            // All three values are bound as SqlParameters in the order the parameter array lists
            // them.
            var databaseNameParameter = new SqlParameter("@DatabaseName", databaseName);
            var firstLSNParameter = new SqlParameter("@FirstLSN", firstLSN);
            var lastLSNParameter = new SqlParameter("@LastLSN", lastLSN);

            Sql = sqlStatement;
            Parameters = new Object[] { databaseNameParameter, firstLSNParameter, lastLSNParameter };
        }

        #region Object maintentance
        /// <summary>
        /// Build a cache from this object if necessary
        /// </summary>
        protected override object EncapsulateData(Object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion Object maintentance

        /// <summary>
        /// Return list of strings - mark transaction for database
        /// </summary>
        public List<RestoreDatabaseTransactionProperties> ListMarkTransactions
        {
            get
            {
                var lstResult = new List<RestoreDatabaseTransactionProperties>();
                // A new list is built on every read of the property, and an empty result gives an
                // empty list.
                foreach (FastRow row in FastTable.Rows)
                {
                     RestoreDatabaseTransactionProperties mtp = new RestoreDatabaseTransactionProperties();
                     // Every mark starts with Include set to false.
                     mtp.Include = false;
                     mtp.MarkName = DoeUtils.ReadSqlStringField(row, "MarkName");

                     // NOTE: we need as DateTime object and fixed text representation
                     mtp.Date = (DateTime)DoeUtils.ReadField(row, "MArkTime");
                     mtp.ServerDate = DoeUtils.ReadSqlStringField(row, "MArkTime");

                     mtp.Description = DoeUtils.ReadSqlStringField(row, "Description");
                     // LSN arrives as text and is parsed with decimal.Parse, which throws if the
                     // text is not a number, so one bad row stops the whole list.
                     mtp.LSN = decimal.Parse(DoeUtils.ReadSqlStringField(row, "LSN"));
                     mtp.UserName = DoeUtils.ReadSqlStringField(row, "UserName");
                     // Database is taken from the constructor argument, not from the row.
                     mtp.Database = _databaseName;
                     lstResult.Add(mtp);
                }
                return lstResult;
            }
        }

        public static RestoreDatabaseMarkTransactionsListTrl GetRestoreDatabaseMarkTransactionsListTrl(string databaseName, decimal firstLSN, decimal lastLSN, IConnection conn)
        {
            var trl = new RestoreDatabaseMarkTransactionsListTrl(databaseName, firstLSN, lastLSN, GetRestoreDatabaseMarkTransactionsListTrlLocation(conn), conn);
            trl.InvalidateCache();
            return trl;
        }

        /// <summary>
        /// Provides support for getting the locator of the mark transactions list.
        /// </summary>
        public static string GetRestoreDatabaseMarkTransactionsListTrlLocation(IConnection conn)
        {
            var parser = TrlHelper.GetParser(conn);
            parser.Type = "DATABASE";
            // Appends the mark-transactions segment to the database-level locator built from the
            // connection.
            return parser.Trl + "/RESTOREDATABASEMARKTRANSACTIONSLIST";
        }
    }
}
