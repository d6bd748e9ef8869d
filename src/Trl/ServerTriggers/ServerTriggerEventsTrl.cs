/*
 * Shows the events a server trigger fires on as a grid, using a query Init registers for SqlServer
 * 9.0 and later. The trigger name comes from the locator's schema part. Once the query is done,
 * the EventType column gets a localized caption. TriggerEventsList and TriggerEventsEnum expose
 * the loaded event names as a list and as a comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Common;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.LinkedServers;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query.ServerTriggers;


namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{
    public sealed class ServerTriggerEventsTrl : ShowTrl
    {
        /// <summary>
        /// Shared by every instance and null until Init runs; the constructor copies whatever it
        /// holds at that moment.
        /// </summary>
        static private Sql serverTriggerEventsSql;

        public ServerTriggerEventsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser\\Object_Explorer.htm";
            Name = Strings.GetLocalizedName("Events");
            Sql = serverTriggerEventsSql;
            this.Parameters = new object[] { new SqlParameter("@TriggerName", Parser.Schema) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0)
            {
                // The caption change is wrapped between BeginLoadData and EndLoadData.
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "EventType", Global.GetString(typeof(ServerTriggerEventsTrl), "Event"));
                table.EndLoadData();
            }
        }

        public List<string> TriggerEventsList
        {
            get
            {
                List<string> eventList = new List<string>();
                // Reads FastTable directly, so the query must already have loaded.
                foreach (FastRow row in FastTable.Rows)
                    eventList.Add((string)row["EventType"]);

                return eventList;
            }
        }

        public string TriggerEventsEnum
        {
            get
            {
                StringBuilder eventEnum = new StringBuilder();
                foreach (string EventValue in TriggerEventsList)
                    eventEnum.Append("," + EventValue);

                // Each name gets a leading comma and the first comma is then removed, so A and B
                // give ",A,B", which becomes "A,B". At least one event row is required, because
                // Remove on an empty string throws ArgumentOutOfRangeException.
                return (eventEnum.ToString().Remove(0,1));
            }
        }

        /// <summary>
        /// CheckControl reuses or replaces the old grid, which is then pointed at this node.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl ctrl = BaseGridViewControl.CheckControl(trl, oldControl);
            ctrl.Trl = trl;
            return ctrl;
        }

        /// <summary>
        /// Creates the shared statement with the query for SqlServer from version 9.0.
        /// </summary>
        public static void Init()
        {
            serverTriggerEventsSql = new Sql(typeof(ServerTriggerEventsTrl), "ListServerTriggerEvents", "List server trigger events",
                Quest.Toad.SqlServer.Query.ServerTriggers.ServerTriggers.ServerTriggerEvents2005, "SqlServer", "9.0");
        }
    }
}
