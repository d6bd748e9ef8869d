/*
 * Data tab for a trace file, whose rows are read through fn_trace_gettable and shown in a
 * read-only grid. Init must run before any adapter is created, because it sets the two static
 * queries that CreateAdapter expands. GetTrl builds the location from the trace id and file spec,
 * and the file spec later reaches the query as the @TraceFileSpec parameter.
 */
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Traces
{
	public sealed class TraceDataTrl : DataTabShowTrl
	{
		private static Sql s_sqlTraceData;
		private static Sql s_sqlTraceDataLimited;

		public TraceDataTrl(string trl, IConnection conn)
			: base(trl, conn, "Toad.chm", @"Database_Browser\Object_Explorer.htm")
		{
		}

		public override System.Windows.Forms.Control Show(System.Windows.Forms.Control previous)
		{
			// Only a TableDataViewControl is forced read-only; other controls are returned
			// unchanged.
			System.Windows.Forms.Control ctrl = base.Show(previous);
			var tableDataCtrl = ctrl as TableDataViewControl;
			if (tableDataCtrl != null)
				tableDataCtrl.SetReadOnlyGridForce();
			return ctrl;
		}

		protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
		{
			object[] parms = null;
			var filter = filterInfo as DataFilterInfo;
			string sqlString = null;
			// A filtered request runs the filter's own SQL. Otherwise the limited query is used
			// when ReadRows is 0 or more, and the full query when it is not. In either case the
			// trace table function replaces the {{FromClause}} placeholder.
			if (filter != null && !filter.Unfiltered)
				sqlString = filter.Sql;
			else if (ReadRows >= 0)
				sqlString = s_sqlTraceDataLimited.String(Connection).Replace("{{FromClause}}", "::fn_trace_gettable(:TraceFileSpec, -1)");
			else
				sqlString = s_sqlTraceData.String(Connection).Replace("{{FromClause}}", "::fn_trace_gettable(:TraceFileSpec, -1)");

			if (filter == null || filter.Unfiltered)
			{
				// Only the unfiltered limited query takes the row limit, passed as a string ahead
				// of the file spec: ReadRows 500 gives the parameters "500" and @TraceFileSpec.
				if (ReadRows >= 0)
					parms = new object[] { ReadRows.ToString(), new System.Data.SqlClient.SqlParameter("@TraceFileSpec", Parser.DatabaseObject) };
				else
					parms = new object[] { new System.Data.SqlClient.SqlParameter("@TraceFileSpec", Parser.DatabaseObject) };
			}
			else
				parms = new object[] { new System.Data.SqlClient.SqlParameter("@TraceFileSpec", Parser.DatabaseObject) };

			var adapter = (ToadDataAdapter)Connection.Adapter(connection, sqlString, parms);
			adapter.OriginalSql = null;
			adapter.SpoolResults = true;
			return adapter;
		}

		public override System.Type FilterInfoType
		{
			get { return typeof(TraceDataFilterInfo); }
		}

		// ***** Static methods *****

		public static void Init()
		{
			s_sqlTraceData = new Sql(typeof(TraceDataTrl), "TraceData", "Trace Data", Quest.Toad.SqlServer.Query.Traces.TraceTraceData2K, "SqlServer", "8.0");
			s_sqlTraceDataLimited = new Sql(typeof(TraceDataTrl), "TraceTraceDataLimited",
				"Trace Data Limited", Quest.Toad.SqlServer.Query.Traces.TraceTraceDataLimited2K, "SqlServer", "8.0");
		}

		public static string GetTrlLocation(IConnection conn, string sTraceId, string sTraceFileSpec)
		{
			// The trace id goes into the schema slot and the file spec into the object slot, with
			// DATA as the single extra part.
			var trlParts = new TrlParser(conn.TypeTrl)
			{
				Type = "TRACE",
				Schema = sTraceId,
				DatabaseObject = sTraceFileSpec,
				Extra = new[] { "DATA" },
			};

			return trlParts.Trl;
		}

		public static TraceDataTrl GetTrl(IConnection conn, string sTraceId, string sTraceFileSpec)
		{
			return new TraceDataTrl(GetTrlLocation(conn, sTraceId, sTraceFileSpec), conn);
		}
	}
}
