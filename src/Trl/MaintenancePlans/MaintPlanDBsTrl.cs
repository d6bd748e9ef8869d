/*
 * Shows in a grid the databases that belong to one maintenance plan. The plan id is taken from the
 * locator's schema slot and bound as @PlanID. After the query, the DBName column gets a localized
 * caption, and NameList copies that column into a new list on each read. Init supplies only a
 * SqlServer 8.0 query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
    internal sealed class MaintPlanDBsTrl : ShowTrl
    {
        static private Sql maintPlanDBsSql;

        public MaintPlanDBsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";
            this.Name = Strings.GetLocalizedName("Databases");
            this.Sql = maintPlanDBsSql;
            this.Parameters = new object[] { new SqlParameter("@PlanID", Parser.Schema) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable t = base.FastTable;
            if (t != null && t.Columns.Count > 0)
            {
                // Only the caption changes; the column keeps the name DBName, which NameList
                // relies on.
                FastUtil.RenameCaption(t, "DBName", Global.GetString(typeof(MaintPlanDBsTrl), "Name"));
            }
        }

        public List<string> NameList
        {
            get
            {
                var names = new List<string>();
                foreach (FastRow r in FastTable.Rows)
                {
                    // The cast assumes DBName holds a non-null string; an empty result gives an
                    // empty list.
                    names.Add((string)r["DBName"]);
                }
                return names;
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            var C = Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl);
            C.Trl = trl;
            return C;
        }

        public static void Init()
        {
            // Must run before construction, because the constructor copies this static statement.
            maintPlanDBsSql = new Sql(typeof(MaintPlanDBsTrl), "MaintPlanDBs", "List Maintenance Plan Databases", Query.MaintenancePlans.MaintPlanDBs2K, "SqlServer", "8.0");
        }
    }
}
