/*
 * Reads the hierarchy of DDL event types available to server triggers. For a given level and
 * parent name, it returns the distinct child names found at the next level. The query is
 * registered for SqlServer 10.0 and SqlAzure 10.25. The locator is fixed to type SERVER-TRIGGER
 * with DDLTRIGGEREVENTTYPES in both the schema and object slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query.ServerTriggers;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{
    public class ServerTriggerEventTypesTrl : SqlTrl
    {
        static private Sql sqlQuery = new Sql(typeof(ServerTriggerEventTypesTrl),
                "ServerTriggerEventTypesTrl", "Event types");

        public ServerTriggerEventTypesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = sqlQuery;
        }

        public static void Init()
        {
            sqlQuery.Add(Quest.Toad.SqlServer.Query.ServerTriggers.ServerTriggers.ServerTriggerEventTypes2008, "SqlServer", "10.0");
            sqlQuery.Add(Quest.Toad.SqlServer.Query.ServerTriggers.ServerTriggers.ServerTriggerEventTypes2008, "SqlAzure", "10.25");                                                
        }

        public List<string> EventTypes(int parentLevel, string parentKey)
        {
            List<string> eventArray = new List<string>();
            
            // Below major version 10 an empty list comes back without touching FastTable, since
            // the SqlServer query is registered only from 10.0.
            if (base.Connection.Version.Major < 10)            
                return eventArray;

            // For example, parentLevel 2 matches parentKey against event_level_2 and collects
            // values from event_level_3.
            string parentKeyName = "event_level_" + parentLevel.ToString();
            string childKeyName = "event_level_" + (parentLevel + 1).ToString();

            foreach (FastRow row in FastTable.Rows)
            {
                string parent = (string)row[parentKeyName];
                string child = (string)row[childKeyName];
                // Parent names match ignoring case; rows with a null or empty child are skipped.
                if (String.Compare(parentKey, parent, true) == 0 && !String.IsNullOrEmpty(child))
                {
                    eventArray.Add(child);
                }
            }
            
            // Many rows share one child when only their deeper levels differ, so duplicates are
            // removed before returning.
            var uniqueValues = from word in eventArray.ToArray()
                               select word;

            var uniqueList = new List<string>();
            foreach (string value in uniqueValues.Distinct())
                uniqueList.Add(value);

            return uniqueList;
        }

        public static string GetTrlLocator(IConnection iconnection)
        {
            TrlParser builder = new TrlParser(iconnection.TypeTrl);
            builder.Type = "SERVER-TRIGGER";
            builder.Schema = "DDLTRIGGEREVENTTYPES";
            builder.DatabaseObject = "DDLTRIGGEREVENTTYPES";
            return builder.Trl;
        }

        /// <summary>
        /// Builds a node on the fixed locator from GetTrlLocator.
        /// </summary>
        public static ServerTriggerEventTypesTrl GetTrl(IConnection iconnection)
        {
            string trl = ServerTriggerEventTypesTrl.GetTrlLocator(iconnection);
            ServerTriggerEventTypesTrl serverTrigger = new ServerTriggerEventTypesTrl(trl, iconnection);
            return serverTrigger;
        }
    }
}
