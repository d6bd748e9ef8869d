/*
 * Lists the columns of a trace table for a given trace path. GetTrl builds a location through
 * GetTrlLocation with the path stored in Schema, and the constructor reads it back as @TracePath;
 * Init must run first to create the shared query.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Util;
using static Quest.Toad.SqlServer.Query.Traces;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Grid;

namespace Quest.Toad.SqlServer.Trl.Traces
{
	public class TraceTableColumnsTrl : SqlTrl
	{
		private static Sql _traceTableColumnsTrl = null;

		public TraceTableColumnsTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			Sql = _traceTableColumnsTrl;
			Parameters = new object[] 
			{
				new SqlParameter("@TracePath", Parser.Schema)
			};
		}

		public static void Init()
		{
			// Only one query text is registered, for SqlServer "8.0".
			_traceTableColumnsTrl = new Sql(typeof(TraceTableColumnsTrl), "TraceTableColumns", "List Trace Table Columns Information", TraceTableColumns2K, "SqlServer", "8.0");
		}

		public static string GetTrlLocation(IConnection conn, string sTracePath)
		{
			// Puts the path into Schema, which the constructor's Parser.Schema later reads back.
			return new TrlParser(conn.TypeTrl)
			{
				Type = "TRACE-TABLE-COLUMNS",
				Schema = sTracePath
			}.Trl;
		}

		public static TraceTableColumnsTrl GetTrl(IConnection conn, string sTracePath)
		{
			return
				new TraceTableColumnsTrl(GetTrlLocation(conn, sTracePath), conn);
		}
	}
}
