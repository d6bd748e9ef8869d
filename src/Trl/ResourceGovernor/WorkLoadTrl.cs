/*
 * Lists the workload groups of the resource pool named by the location's schema, bound to
 * @PoolName. Init must build the shared query first, because the constructor copies it. After the
 * query, WorkLoadTrl_QueryDone localizes the captions and hides the id columns. The grid created
 * by CreateControl uses CreateChildTrl to turn a row into a WorkLoadChildTrl carrying that row's
 * settings. The class also reports the editor language by server version and builds a drop script.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
	public sealed class WorkLoadTrl : ShowListTrl, ITrlCode, ITrlDrop
	{
		/// <summary>
		/// Built only by Init and shared by every instance.
		/// </summary>
		internal static Sql listWorkLoadsSql;

		public WorkLoadTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl, CreateChildTrl) {
			HelpFile = "TS20.chm";
			HelpTopic = "Resource_Governor/Define_General_Resource_Pool_Prop.htm";

			Name = Strings.GetLocalizedName("Workloads");
			Sql = listWorkLoadsSql;
			Parameters = new object[] { new SqlParameter("@PoolName", Parser.Schema) };
			QueryDone += new EventHandler(WorkLoadTrl_QueryDone);
		}

		void WorkLoadTrl_QueryDone(object sender, EventArgs e)
		{
			FastTable t = FastTable;
			// The id and PoolName columns are hidden rather than removed, so CreateChildTrl can
			// still read PoolName from the row.
			if (t != null)
			{
				t.BeginLoadData();
				FastUtil.RenameCaption(t, "name", Global.GetString(typeof(WorkLoadTrl), "Name"));
				FastUtil.RenameCaption(t, "importance", Global.GetString(typeof(WorkLoadTrl), "Importance"));
				FastUtil.RenameCaption(t, "request_max_memory_grant_percent", Global.GetString(typeof(WorkLoadTrl), "Memory Grant %"));
				FastUtil.RenameCaption(t, "request_max_cpu_time_sec", Global.GetString(typeof(WorkLoadTrl), "CPU Time (sec)"));
				FastUtil.RenameCaption(t, "request_memory_grant_timeout_sec", Global.GetString(typeof(WorkLoadTrl), "Grant Time-out (sec)"));
				FastUtil.RenameCaption(t, "max_dop", Global.GetString(typeof(WorkLoadTrl), "Degree of Parallelism"));
				FastUtil.RenameCaption(t, "group_max_requests", Global.GetString(typeof(WorkLoadTrl), "Maximum Requests"));
				FastUtil.HideColumn(t, "group_id");
				FastUtil.HideColumn(t, "pool_id");
				FastUtil.HideColumn(t, "PoolName");
				
				t.EndLoadData();
			}
		}

		#region Controls

		public static System.Windows.Forms.Control CreateControl(ShowTrl trl, Control oldControl) {
			BaseGridViewControl c = BaseGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
			c.Trl = trl;
			return c;
		}

		public static ITrl CreateChildTrl(ITrl parent, FastRow row)
		{
			// The child location starts from the parent's and has type WORKLOAD. The parent's
			// DatabaseObject is carried in the fourth Extra slot, with empty owner and type
			// entries before it.
			TrlParser parser = new TrlParser(parent);
			parser.Type = "WORKLOAD";

			string s1 = parent.Parser.DatabaseObject;
			string owner = System.String.Empty;
			string typeTrl = System.String.Empty;

			parser.DatabaseObject = (string)row["Name"];
			parser.Extra = new string[] { System.String.Empty, owner, typeTrl, s1 };

			ITrl trl = new WorkLoadChildTrl(parser.Trl, parent.Connection);

			// Copies the row's settings onto the child. The last argument of each ReadIntField
			// call is the fallback value: 0 for max_dop and CPU time, and -1 for memory grant
			// percent, grant time-out and max requests.
			if (trl != null)
			{
				trl.Description = Utils.GetDbObjectDescription(trl.Parser);
				((WorkLoadChildTrl)trl).WorkloadName = (string)row["name"];
				((WorkLoadChildTrl)trl).Importance = (string)row["importance"];
				((WorkLoadChildTrl)trl).Max_dop = DoeUtils.ReadIntField(row, "max_dop", 0);
				((WorkLoadChildTrl)trl).Request_max_cpu_time_sec = DoeUtils.ReadIntField(row, "request_max_cpu_time_sec", 0);
				((WorkLoadChildTrl)trl).Request_max_memory_grant_percent = DoeUtils.ReadIntField(row, "request_max_memory_grant_percent", -1);
				((WorkLoadChildTrl)trl).Request_memory_grant_timeout_sec = DoeUtils.ReadIntField(row, "request_memory_grant_timeout_sec", -1);
				((WorkLoadChildTrl)trl).Group_max_requests = DoeUtils.ReadIntField(row, "group_max_requests", -1);
				((WorkLoadChildTrl)trl).PoolName = (string)row["PoolName"];
			}

			return trl;
		}

		#endregion

		#region ITrlCode

		public string Language
		{
			get {
				// Major version 10 or higher gets TSQL2008; for example, version 9 gets plain
				// TSQL.
				if (Connection.Version.Major >= 10) //SQL 2008
                {
                    return "TSQL2008";
                }
                else
                {
                    return "TSQL";
                }
			}
		}

        public bool CanDebugInformation()
        {
            return true;
        }

		public string TextFromServer
		{
			get {	
				// The cast throws if the connection is an IConnection that is not a Connection.
				return Quest.Toad.Db.Connection.GetEditorDebugText((Connection)this.Connection, (ITrl)this); 
			}
		}

		#endregion

		public static void Init()
		{
			listWorkLoadsSql		= new Sql(typeof(WorkLoadTrl), "ListWorkLoads", "List Workloads", Query.ResourceGovernor.ResourceGovernorWorkLoadGroups, "SqlServer", "9.0");
		}

		#region ITrlDrop

		string ITrlDrop.GetDropSql(object options)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			// The name is wrapped in square brackets, and the statement ends with a line break and
			// the configured batch separator, so it can be joined with other scripts.
			s.AppendFormat("DROP WORKLOAD GROUP {0}", DoeUtils.EncloseInSquareBrackets(new string[] { this.Parser.Schema }));
			s.AppendLine();
			s.AppendLine(SqlServerSettings.Instance.BatchSeparator);

			return s.ToString();
		}

		/// <summary>
		/// Nothing else needs dropping along with the workload group.
		/// </summary>
		public ITrl[] GetDropExtraTrls(object options) {
			return null;
		}
		#endregion
	}
}
