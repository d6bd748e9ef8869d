using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Traces
{
	/// <summary>
	/// The data columns a trace collects for one of its events; the detail grid of the trace's
	/// events. The TraceID comes from the locator's Schema part and the event name from
	/// DatabaseObject.
	/// </summary>
	sealed internal class TraceEventColumnsTrl : ShowTrl
	{
		public TraceEventColumnsTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			this.HelpFile = "Toad.chm";
			this.HelpTopic = "Database_Browser\\Object_Explorer.htm";
			this.Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Event Columns");

			Sql = traceEventColumnsSql;
			Parameters = new object[]
				{
					new SqlParameter("@TraceID", Parser.Schema),
					new SqlParameter("@EventName", Parser.DatabaseObject)
				};

			QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		/// <summary>
		/// Hides the id column and renames the column name caption once the query completes.
		/// </summary>
		void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ftbl = FastTable;
			if (ftbl != null && ftbl.Columns.Count > 0)
			{
				ftbl.BeginLoadData();
				FastUtil.HideColumn(ftbl, "TraceColumnID");
				FastUtil.RenameCaption(ftbl, "TraceColumnName", Global.GetString(typeof(TraceEventColumnsTrl), "Column"));
				ftbl.EndLoadData();
			}
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;
			return control;
		}

		/// <summary>
		/// Version 9.0 and later use the 2005 query, and 8.0 uses the 2K query.
		/// </summary>
		public static void Init()
		{
			traceEventColumnsSql = new Sql(typeof(TraceEventColumnsTrl), "TraceEventColumns", "List Trace Event Columns", Quest.Toad.SqlServer.Query.Traces.TraceEventColumns2005, "SqlServer", "9.0");
			traceEventColumnsSql.Add(Quest.Toad.SqlServer.Query.Traces.TraceEventColumns2K, "SqlServer", "8.0");
		}

		private static Sql traceEventColumnsSql;
	}
}
