/*
 * Shows a maintenance plan's history in a grid. Init must build the shared query before any
 * instance exists, since the constructor copies it. The constructor binds the plan id taken from
 * the location's schema to @PlanID. When the query finishes, QueryDone_EventHandler replaces the
 * raw column names with localized captions. CreateControl reuses or creates the grid control and
 * points it at the Trl.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
	internal sealed class MaintPlanHistTrl : ShowTrl
	{
		private static Sql maintPlanHistSql;

		public MaintPlanHistTrl(string trl, IConnection conn)
			: base(trl, conn, MaintPlanHistTrl.CreateControl)
		{
			HelpFile = "Toad.chm";
			HelpTopic = "Database_Browser\\Object_Explorer.htm";
			Name = Strings.GetLocalizedName("History");
			Sql = maintPlanHistSql;

			// The schema part of the location carries the plan id, passed as a string.
			Parameters = new object[] { new SqlParameter("@PlanID", Parser.Schema) };
			QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable t = FastTable;
			// Skipped when no table was loaded or it has no columns. Captions are renamed between
			// BeginLoadData and EndLoadData.
			if (t != null && t.Columns.Count > 0)
			{
				t.BeginLoadData();
				FastUtil.RenameCaption(t, "Sequence", Global.GetString(typeof(MaintPlanHistTrl), "Sequence"));
				FastUtil.RenameCaption(t, "SrvrName", Global.GetString(typeof(MaintPlanHistTrl), "Server"));
				FastUtil.RenameCaption(t, "DBName", Global.GetString(typeof(MaintPlanHistTrl), "Database"));
				FastUtil.RenameCaption(t, "Activity", Global.GetString(typeof(MaintPlanHistTrl), "Activity"));
				FastUtil.RenameCaption(t, "Duration", Global.GetString(typeof(MaintPlanHistTrl), "Duration (sec)"));
				FastUtil.RenameCaption(t, "StartTime", Global.GetString(typeof(MaintPlanHistTrl), "Start Time"));
				FastUtil.RenameCaption(t, "EndTime", Global.GetString(typeof(MaintPlanHistTrl), "Stop Time"));
				FastUtil.RenameCaption(t, "Succeeded", Global.GetString(typeof(MaintPlanHistTrl), "Succeeded"));
				FastUtil.RenameCaption(t, "Message", Global.GetString(typeof(MaintPlanHistTrl), "Message"));
                FastUtil.RenameCaption(t, "ErrorNumber", Global.GetString(typeof(MaintPlanHistTrl), "Error Number"));
				t.EndLoadData();
			}
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// Passes null where grids that open child nodes pass a child-Trl factory.
			BaseGridViewControl c = BaseGridViewControl.CheckControl(trl, oldControl, null);
			c.Trl = trl;
			return c;
		}

		public static void Init()
		{
			maintPlanHistSql = new Sql(typeof(MaintPlanHistTrl), "MaintPlanHist", "Show Maintenance Plan History", Query.MaintenancePlans.MaintPlanHist2K, "SqlServer", "8.0");
		}
	}
}
