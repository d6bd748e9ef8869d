/*
 * Loads subsystem names and descriptions through a registered query and returns them as
 * SubsystemProperties objects. The static Sql is created when the type loads, but it has no query
 * text until Init adds one for SqlServer "8.0". GetSubSystemsListTrl builds the location from a
 * LOGIN-typed parser. Fetched data is wrapped in a SqlServerListCache, and the SubSystemList
 * property reads its rows.
 */
using System;
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    sealed class SubSystemsListTrl : SqlTrl
    {
        private static Sql sqlStatement =
            new Sql(typeof(SubSystemsListTrl), "SubSystemsListTrl", "Loads subsystems list.");

        public SubSystemsListTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            base.Sql = sqlStatement;
        }

        public static void Init()
        {
            // SqlServer 2000 and above
            sqlStatement.Add(Query.Jobs.SubSystemsList, "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// Returns list of subsystems.
        /// </summary>
        public List<SubsystemProperties> SubSystemList
        {
            get
            {
                // Sized to the row count, because each row yields exactly one entry.
                List<SubsystemProperties> result = new List<SubsystemProperties>(FastTable.Rows.Count);
                foreach (FastRow row in FastTable)
                {
                    result.Add(
                        new SubsystemProperties(
                            DoeUtils.ReadSqlStringField(row, "subsystem"),
                            DoeUtils.ReadSqlStringField(row, "description")));
                }
                return result;
            }
        }

        public static SubSystemsListTrl GetSubSystemsListTrl(IConnection connection)
        {
            TrlParser trlParser = TrlHelper.GetParser(connection);
            trlParser.Type = "LOGIN";
            // The parser's string gets a fixed "/SubSystemsListTrl" suffix appended to form this
            // list's location.
            SubSystemsListTrl subSystemsListTrl = new SubSystemsListTrl(trlParser.ToString() + "/SubSystemsListTrl", connection);
            return subSystemsListTrl;
        }
    }
}
