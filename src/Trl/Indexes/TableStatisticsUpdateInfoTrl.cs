/*
 * Describes one statistics object of a table and reports when it was last updated. The constructor
 * takes the database, owner, table and statistic name from the location and binds them as query
 * parameters. Init registers query texts for two server versions on the shared static query.
 * GetStatisticsUpdasteInfoTrl derives an instance from any parent, and StatisticsUpdateTime reads
 * the first result row.
 */
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    using CommonUtil = Quest.Toad.SqlServer.Common.Utils;
    public sealed class TableStatisticsUpdateInfoTrl : SqlTrl
    {
        private static Sql sqlStatement = new Sql(typeof(TableStatisticsUpdateInfoTrl), "StatisticsUpdate",
                                                          "Describe statistics columns");
        public TableStatisticsUpdateInfoTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = CommonSql.DescribeIndexColumns;
            var parser = new TrlParser(uri);
            // Extra[1] is read as the owner and Extra[3] as the table name, so the location must
            // carry at least four extra segments.
            var schema = new SqlParameter("@DatabaseName", parser.Schema);

            var owner = new SqlParameter("@ObjectOwner", parser.Extra[1]);
            var TableName = new SqlParameter("@TableName", parser.Extra[3]);
            var objName = new SqlParameter("@StatisticName", parser.DatabaseObject);

            Sql = sqlStatement;
            Parameters = new object[] { schema, owner, TableName, objName };
        }


        public static void Init()
        {
            // Adds two query texts to the statically created query, both for connection type
            // SqlServer, one under version key "9.0" and one under "8.0".
            sqlStatement.Add(Query.Tables.TableStatisticsUpdate2005, "SqlServer", "9.0");
            sqlStatement.Add(Query.Tables.TableStatisticsUpdate2000, "SqlServer", "8.0");
        }
        protected override object EncapsulateData(object data)
        {
            var cache = new DBObjectLiveCache(this, data);
            return cache;
        }
        public string StatisticsUpdateTime
        {
            get
            {
                string _sData = string.Empty;
                // With no rows the property returns an empty string rather than null.
                if (FastTable.Rows.Count > 0)
                {

                    _sData = DoeUtils.ReadField(FastTable.Rows[0], "LastUpdated").ToString();
                }

                return _sData;
            }
        }

        public static TableStatisticsUpdateInfoTrl GetStatisticsUpdasteInfoTrl(ITrl baseTrl)
        {
            // The location is the parent's location plus a fixed segment, and the parent's
            // connection is reused.
            var location = baseTrl.Location + "/STATISTICUPDATEINFO";
            return new TableStatisticsUpdateInfoTrl(location, baseTrl.Connection);
        }

    }

}
