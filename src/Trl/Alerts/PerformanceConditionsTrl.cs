using System;
using System.Collections;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
    /// <summary>
    /// Summary description for PerformanceConditionsTrl.
    /// </summary>
    public sealed class PerformanceConditionsTrl : SqlTrl
    {
        public PerformanceConditionsTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            // All instances share one static Sql, so Init must run before the query text is picked
            // for a server version.
            Sql = sqlStatement;
        }

        // static declarations
        private static Sql sqlStatement = new Sql(typeof(PerformanceConditionsTrl), "PerformanceConditions", "Returns a row per performance counter maintained by the server");

        public static void Init()
        {
            // Two query variants keyed by server version, "8.0" and "9.0"; picking one for a given
            // server is done by the Sql class.
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Alerts.PerformanceConditions2k, "SqlServer", "8.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Alerts.PerformanceConditions2005, "SqlServer", "9.0");
        }

        public override bool InSchema { get { return false; } }

        protected override object EncapsulateData(object data)
        {
            // The rows are wrapped in a live cache, so FastTable reads go through it and are not
            // fetched anew each time.
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Retrieves a list of the distinct performance objects that are maintained in this server.
        /// </summary>
        /// <returns>an ArrayList of <c>System.String</c> containing all performance objects for this server</returns>
        public ArrayList GetPerformanceObjectsList()
        {
            // Hashtable is used only as a set for removing duplicates; its values are unused.
            Hashtable objectNames = new Hashtable();
            string sObjName = string.Empty;
            foreach (FastRow row in FastTable.Rows)
            {
                sObjName = DoeUtils.ReadSqlStringField(row, "ObjectName");
                if (!objectNames.ContainsKey(sObjName))
                    objectNames.Add(sObjName, string.Empty);
            }
            // Hashtable key order is arbitrary, so the list is sorted to give a stable
            // alphabetical order.
            ArrayList result = new ArrayList(objectNames.Keys);
            result.Sort();
            return result;
        }

        /// <summary>
        /// Retrieves a list of the distinct performance counters that are maintained under the specified object name.
        /// </summary>
        /// <param name="objectName">An object name as retrieved from GetPerformanceObjectsList().</param>
        /// <returns>An ArrayList of System.String containing all performance counters for the specified object.</returns>
        public ArrayList GetPerformanceCountersList(string objectName)
        {
            // The name goes into the filter unescaped, so a name holding a single quote yields a
            // broken filter expression.
            string expression = string.Format("ObjectName = '{0}'", objectName);

            string sCounterName = string.Empty;
            FastView fv = new FastView(FastTable, new FastViewExpression(expression));

            Hashtable counterNames = new Hashtable(fv.Rows.Count);
            foreach (FastRow row in fv.Rows)
            {
                sCounterName = DoeUtils.ReadSqlStringField(row, "CounterName");
                if (!counterNames.ContainsKey(sCounterName))
                    counterNames.Add(sCounterName, string.Empty);
            }
            ArrayList result = new ArrayList(counterNames.Keys);
            result.Sort();
            return result;
        }

        /// <summary>
        /// Retrieves a list of the distinct instances that maintain the specified object named <c>objectName</c>
        /// and its counter <c>counterName</c>.
        /// </summary>
        /// <param name="objectName">An object name that is used in GetPerformanceObjectsList()</param>
        /// <param name="counterName">A counter name that is used in GetPerformanceCountersList()</param>
        /// <returns>An ArrayList of <c>System.String</c> containing all instance names of the
        /// specified objectName and counterName</returns>
        public ArrayList GetPerformanceInstancesList(string objectName, string counterName)
        {
            // Both names are put into the filter as they are, with the same quoting as the counter
            // list.
            string expression = String.Format("ObjectName = '{0}' AND CounterName = '{1}'", objectName, counterName);

            FastView fv = new FastView(FastTable, new FastViewExpression(expression));
            ArrayList list = new ArrayList(fv.Rows.Count);

            string instanceName = null;
            foreach (FastRow row in fv.Rows)
            {
                instanceName = DoeUtils.ReadSqlStringField(row, "InstanceName");
                // Counters with no instance return a null or empty name, which is skipped, so the
                // list may be empty.
                if (!string.IsNullOrEmpty(instanceName))
                    list.Add(instanceName);
            }
            // Duplicates are kept here, unlike the object and counter lists, which remove them.
            list.Sort();

            return list;
        }

        public static PerformanceConditionsTrl GetPerformanceConditionsTrl(IConnection connection, string trl)
        {
            // Child path of the given TRL; each call makes a new instance over the shared query.
            return new PerformanceConditionsTrl(trl + "/PERFORMANCECONDITIONS", connection);
        }
    }
}
