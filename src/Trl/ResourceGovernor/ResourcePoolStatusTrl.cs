/*
 * Reads the resource governor status of a server as one row and exposes its fields as properties.
 * The locator is the connection's parser with type RESOURCEPOOLSTATUS. GetResourcePoolStatusTrl
 * returns null for a null connection. UpdateCache invalidates the cached result under that same
 * locator, so the next read runs the query again. Fetched data is wrapped in a DBObjectLiveCache.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
    public sealed class ResourcePoolStatusTrl : SqlTrl
    {
        /// <summary>
        /// Set only by Init, which must run before an instance is constructed.
        /// </summary>
        private static Sql sqlStr;

        public ResourcePoolStatusTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.QueryDone += ResourcePoolStatusTrl_QueryDone;
            this.Sql = sqlStr;
            // The query takes no parameters, so an empty array is set.
            this.Parameters = new object[] { };
        }

        void ResourcePoolStatusTrl_QueryDone(object sender, EventArgs e)
        {
            string s = sender.ToString();
        }

        public static void Init()
        {
            sqlStr = new Sql(typeof(ResourcePoolStatusTrl), "ResourcePoolStatus", "Resource Pool Status", Query.ResourceGovernor.ResourceGovernorStatus, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public bool IsEnabled
        {
            get
            {
                // Reads the first row, so the query must have returned at least one row or
                // indexing Rows[0] fails. The three properties below follow the same rule.
                return DoeUtils.ReadSqlBooleanField(FastTable.Rows[0], "IsEnabled");
            }
        }

        public string FunctionName
        {
            get
            {
                return DoeUtils.ReadSqlStringField(FastTable.Rows[0], "FunctionName");
            }
        }

        public string FunctionOwner
        {
            get
            {
                return DoeUtils.ReadSqlStringField(FastTable.Rows[0], "Owner");
            }
        }

        public string ClassifierFunction
        {
            get
            {
                return DoeUtils.ReadSqlStringField(FastTable.Rows[0], "ClassifierFunction");
            }
        }

        public static ResourcePoolStatusTrl GetResourcePoolStatusTrl(IConnection connection)
        {
            var trl = GetResourcePoolStatusTrlLocation(connection);
            ResourcePoolStatusTrl ret = null;

            // Returns null when the connection is null or the locator comes back empty.
            if (!String.IsNullOrEmpty(trl) && connection != null)
            {
                ret = new ResourcePoolStatusTrl(trl, connection);
            }

            return ret;
        }

        public static String GetResourcePoolStatusTrlLocation(IConnection connection)
        {
            // Returning an empty string here is what makes the factory return null.
            if (connection == null)
                return String.Empty;

            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "RESOURCEPOOLSTATUS";

            return parser.Trl;
        }

        public static void UpdateCache(IConnection connection)
        {
            String trl = GetResourcePoolStatusTrlLocation(connection);
            Quest.Toad.Cache.LiveCache.InvalidateCache(trl, true);
        }
    }
}
