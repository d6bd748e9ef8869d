/*
 * Runs the SQL Server 9.0 table-statistics query with its show option set to HISTOGRAM and exposes
 * the result for one statistic. Init must run before any instance is built, because the
 * constructor copies the static Sql. GetLocation and both GetTrl overloads build a location whose
 * Extra array carries the owner at [1] and [2] and the table at [3], and the constructor reads
 * these back into query parameters. When the query finishes, the handler gives an empty result a
 * placeholder column and starts listening on the owning table's location.
 */
using System;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	internal class CurrentQueryOptimizationStatisticsHistogramTrl : SqlTrlWithListener
	{

		static Sql tableStatisticsInfoSql;
		public CurrentQueryOptimizationStatisticsHistogramTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			Sql = tableStatisticsInfoSql;
            // @OwnerTableName doubles each ']' before bracketing, so owner dbo and table a]b
            // become [dbo].[a]]b].
            Parameters = new object[] {  new SqlParameter("@DatabaseName", Parser.Schema)
												, new SqlParameter("@ObjectOwner", Parser.Extra[1])
												, new SqlParameter("@TableName", Parser.Extra[3]) 
												, new SqlParameter("@OwnerTableName", string.Format("[{0}].[{1}]", Parser.Extra[2].Replace("]", "]]"), Parser.Extra[3].Replace("]", "]]")))
												, new SqlParameter("@StatisticName", Parser.DatabaseObject) };
		}

		public static void Init()
		{
			tableStatisticsInfoSql = new Sql(typeof(CurrentQueryOptimizationStatisticsHistogramTrl),"CurrentQueryOptimizationStatisticsDensityTrl", "Table Statistics: HISTOGRAM",
				Query.Tables.CurrentQueryOptimizationStatistics2005.Replace("{{ShowOpton}}", "HISTOGRAM"), "SqlServer", "9.0");
		}

		/// <summary>
		/// Gets location from params
		/// </summary>
		public static string GetLocation(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			TrlParser parser = new TrlParser(conn.TypeTrl);
			parser.Type = "TABLE-STATISTICS";
			parser.Schema = databaseName;
			parser.DatabaseObject = statisticName;
			parser.Extra = new string[]{string.Empty, ownerName,  ownerName, tableName, "STATISTICOPTIMIZATIONHISTOGRAM"};
			return parser.Trl;
		}

		/// <summary>
		/// Get statistic control trl from params
		/// </summary>
		/// <param name="conn">Connection</param>
		public static CurrentQueryOptimizationStatisticsHistogramTrl GetTrl(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			string location = GetLocation(conn, databaseName, ownerName, tableName, statisticName);
			return new CurrentQueryOptimizationStatisticsHistogramTrl(location, conn);
		}

		/// <summary>
		/// Get statistic control trl from params
		/// </summary>
		/// <param name="baseTrl">From trl</param>
		public static CurrentQueryOptimizationStatisticsHistogramTrl GetTrl(ITrl baseTrl)
		{
			TrlParser parser = new TrlParser(baseTrl);
			// The base TRL is expected to hold the table as its object and the statistic name in
			// Extra[3]; GetLocation swaps them, so the new location has the statistic as its
			// object and the table in Extra[3].
			string location = GetLocation(baseTrl.Connection, parser.Schema, parser.Extra[1], parser.DatabaseObject, parser.Extra[3]);
			return new CurrentQueryOptimizationStatisticsHistogramTrl(location, baseTrl.Connection);
		}

		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCacheWithListener(this, data);
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable table = FastTable;
			// A result with no columns gets a single NoStatistics string column, and only in that
			// case is the base handler called, inside the load bracket.
			if (table != null && table.Columns.Count == 0)
			{
				table.BeginLoadData();
				table.Columns.Add(new FastColumn("NoStatistics", typeof(string)));
				base.QueryDone_EventHandler(sender, e);
				table.EndLoadData();
			}
			DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
			if (cache != null)
			{
				cache.StartListen(TableTrl.GetTableTrlLocation(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3]), Location);
			}
		}
	}
}
