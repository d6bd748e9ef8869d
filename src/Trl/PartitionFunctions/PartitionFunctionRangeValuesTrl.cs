/*
 * Loads the boundary values of a range partition function and returns them as plain objects. The
 * constructor passes the locator's schema segment as @DatabaseName and its object segment as
 * @FunctionName. Init registers a single query text, keyed to version 9.0. The locator is the
 * partition function's own locator plus a fixed segment. GetTrl builds a new instance from that
 * locator without invalidating the cache.
 */
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{
    /// <summary>
    /// Gets range values for current RANGE-based partition function
    /// </summary>
    public class PartitionFunctionRangeValuesTrl : SqlTrl
    {
        public PartitionFunctionRangeValuesTrl(string trl, IConnection conn) : base(trl, conn)
        {
            var parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), new SqlParameter("@FunctionName", Parser.DatabaseObject) };
            Parameters = parameters;
            Sql = sqlQuery;
        }

        private static Sql sqlQuery = new Sql(typeof(PartitionFunctionRangeValuesTrl), "PartitionFunctionRangeValuesTrl",
                                              "Partition function range values");

        public static void Init()
        {
            sqlQuery.Add(Query.PartitionFunctions.PartitionFunctionRangeValues2005, "SqlServer", "9.0");
        }

        public List<object> RangeValues
        {
            get
            {
                List<object> result = new List<object>();
                foreach (FastRow rangeParameterRow in FastTable.Rows)
                {
                    // Each raw "value" cell goes through DoeUtils.GetValue before being added, and
                    // the list keeps one entry per row in load order.
                    object value = DoeUtils.GetValue(rangeParameterRow["value"]);
                    result.Add(value);
                }
                return result;
            }
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName, string functionName)
        {
            // Building on PartitionFunctionTrl's locator addresses this object as a child of that
            // function.
            return string.Format("{0}/PARTITIONFUNCTIONRANGEVALUES", PartitionFunctionTrl.GetTrlLocator(iconnection, databaseName, functionName));
        }

        public static PartitionFunctionRangeValuesTrl GetTrl(IConnection iconnection, string databaseName, string functionName)
        {
            string location = GetTrlLocator(iconnection, databaseName, functionName);
            PartitionFunctionRangeValuesTrl result = new PartitionFunctionRangeValuesTrl(location, iconnection);
            return result;
        }
    }
}
