/*
 * Reads server properties for the restore feature and exposes the processor count. The factory
 * appends "/RESTOREDATABASESERVERINFO" to a locator supplied by the caller and invalidates the
 * cache. Init must add the query text first, and the query takes no parameters.
 */
using System;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public sealed class RestoreDatabaseServerInfoTrl : SqlTrl
    {
        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseServerInfo, "SqlServer", "8.0");
        }

        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseServerInfoTrl), "RestoreDatabaseServerInfo", "Load info about server");

        public RestoreDatabaseServerInfoTrl(string uri, IConnection conn) : base(uri, conn)
        {
            Sql = sqlStatement;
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
        /// Return count Processors in server
        /// </summary>
        public int CountProcessors
        {
            get
            {
                var nResult = 0;
                // Scans the rows for the one named "ProcessorCount" and returns its
                // Internal_Value. The first match wins, and 0 is returned if no row matches.
                foreach (FastRow row in FastTable.Rows)
                {
                    if (DoeUtils.CompareOrdinalStrings(DoeUtils.ReadSqlStringField(row, "Name"), "ProcessorCount", false) == 0)
                    {
                        nResult = DoeUtils.ReadSqlInt32Field(row, "Internal_Value");
                        break;
                    }
                }
                return nResult;
            }
        }

        public static RestoreDatabaseServerInfoTrl GetRestoreDatabaseServerInfoTrl(string location, IConnection conn)
        {
            // Unlike the other restore loaders, this one takes its base location from the caller
            // instead of deriving it from the connection.
            var trl = new RestoreDatabaseServerInfoTrl(location + "/RESTOREDATABASESERVERINFO", conn);
            trl.InvalidateCache();
            return trl;
        }
    }
}
