/*
 * Lists the events of a SQL Server trace in a master-detail grid, where picking an event shows its
 * columns. The constructor binds the trace ID from Parser.Schema and hooks QueryDone, whose
 * handler hides ID columns and localizes captions once results arrive. CreateControl wires
 * CreateChildTrl into the grid, and DetailTrl supplies the columns view for a selected row.
 */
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
	sealed internal class TraceEventsTrl : ShowTrl, ITrlDetail
	{
		public TraceEventsTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			this.HelpFile = "Toad.chm";
			this.HelpTopic = "Database_Browser\\Object_Explorer.htm";
			this.Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Events");

            Sql = traceEventsSql;
            Parameters = new object[] { new SqlParameter("@TraceID", Parser.Schema) };

			QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ftbl = FastTable;
			// The tidy-up is skipped when the query produced no table or no columns; otherwise the
			// column edits are bracketed by BeginLoadData and EndLoadData.
			if (ftbl != null && ftbl.Columns.Count > 0)
			{
				ftbl.BeginLoadData();
				// Category columns are hidden or renamed only for major version 9 and later.
				if (Connection.Version.Major >= 9)
				{
					FastUtil.HideColumn(ftbl, "TraceCategoryType");
					FastUtil.RenameCaption(ftbl, "TraceCategoryName", Global.GetString(typeof(TraceEventsTrl), "Category Name"));
				}
				FastUtil.HideColumn(ftbl, "TraceEventID");
				FastUtil.RenameCaption(ftbl, "TraceEventName", Global.GetString(typeof(TraceEventsTrl), "Event"));
				ftbl.EndLoadData();
			}
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			MasterDetailGridViewControl control = MasterDetailGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));
			control.DetailsCaption = Global.GetString(typeof(TraceEventsTrl), "Event Columns:");
			((NorleraUserControl)control).Trl = trl;

			return control;
		}

		public static ITrl CreateChildTrl(ITrl parent, FastRow row)
		{
			return new BaseTrl(new TrlParser(parent) { Type = "TRACE-EVENT", DatabaseObject = (string)row["TraceEventName"] }.Trl, parent.Connection);
		}

		public static void Init()
		{
            // Registers the 2005 query under version 9.0, then adds the older query under 8.0.
            traceEventsSql = new Sql(typeof(TraceEventsTrl), "TraceEvents", "List Table Events Information", Quest.Toad.SqlServer.Query.Traces.TraceEvents2005, "SqlServer", "9.0");
            traceEventsSql.Add(Quest.Toad.SqlServer.Query.Traces.TraceEvents2K, "SqlServer", "8.0");
		}

		public ITrl DetailTrl(FastRow row)
		{
			// Each selection builds a fresh columns locator under this trace from the row's event
			// name, and its cache is cleared so the columns are queried again.
			TraceEventColumnsTrl trl = new TraceEventColumnsTrl(new TrlParser(Location) { Type = "TRACE-EVENT-COLUMNS", DatabaseObject = (string)row["TraceEventName"] }.ToString(), Connection);
			((CachedTrl)trl).InvalidateCache();

			return trl;
		}

		private static Sql traceEventsSql;
	}
}
