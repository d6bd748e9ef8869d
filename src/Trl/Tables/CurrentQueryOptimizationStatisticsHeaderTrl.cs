/*
 * Fetches the STAT_HEADER view of one statistic on a table and keeps it current through a live
 * cache that listens to the table. Init builds the shared Sql object from 2005 and 2K query texts,
 * each with its "{{ShowOpton}}" placeholder replaced by "STAT_HEADER". GetLocation builds a
 * "TABLE-STATISTICS" location; the constructor reads it back for its parameters. Extra[1] is the
 * owner, Extra[2] the owner used in the quoted name and Extra[3] the table. When the query returns
 * no columns, a placeholder column is added. The cache then starts listening on the table's
 * location.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	internal class CurrentQueryOptimizationStatisticsHeaderTrl : SqlTrlWithListener
	{
        /// <summary>
        /// Null until Init assigns it; the constructor copies whatever it holds at that moment.
        /// </summary>
        static Sql tableStatisticsInfoSql;

		public CurrentQueryOptimizationStatisticsHeaderTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = tableStatisticsInfoSql;
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema), 
				new SqlParameter("@ObjectOwner", Parser.Extra[1]), 
				new SqlParameter("@TableName", Parser.Extra[3]),
				new SqlParameter("@OwnerTableName", string.Format("[{0}].[{1}]", Parser.Extra[2].Replace("]", "]]"), Parser.Extra[3].Replace("]", "]]"))),
				new SqlParameter("@StatisticName", Parser.DatabaseObject)
			};
		}

		public static void Init()
		{
			tableStatisticsInfoSql = new Sql(typeof(CurrentQueryOptimizationStatisticsHeaderTrl), "CurrentQueryOptimizationStatisticsDensityTrl", @"Table Statistics: STAT_HEADER"
				, Query.Tables.CurrentQueryOptimizationStatistics2005.Replace("{{ShowOpton}}", "STAT_HEADER"), "SqlServer", "9.0");
			tableStatisticsInfoSql.Add(Query.Tables.CurrentQueryOptimizationStatistics2k.Replace("{{ShowOpton}}", "STAT_HEADER"), "SqlServer", "8.0");
		}

		public static string GetLocation(Toad.Db.IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			var parser = new TrlParser(conn.TypeTrl);
			parser.Type = "TABLE-STATISTICS";
			parser.Schema = databaseName;
			parser.DatabaseObject = statisticName;
			// The owner fills both Extra[1] and Extra[2], matching the constructor, which reads
			// the first as the owner parameter and the second for the quoted name.
			parser.Extra = new[] { string.Empty, ownerName, ownerName, tableName, "STATISTICOPTIMIZATIONHEADER"};
			return parser.Trl;
		}

		public static CurrentQueryOptimizationStatisticsHeaderTrl GetTrl(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			string location = GetLocation(conn, databaseName, ownerName, tableName, statisticName);
			return new CurrentQueryOptimizationStatisticsHeaderTrl(location, conn);
		}

		public static CurrentQueryOptimizationStatisticsHeaderTrl GetTrl(ITrl baseTrl)
		{
			var parser = new TrlParser(baseTrl);
			// The base location must carry the table in DatabaseObject and the statistic name in
			// Extra[3]. They are moved into the statistics layout here.
			string location = GetLocation(baseTrl.Connection, parser.Schema, parser.Extra[1], parser.DatabaseObject, parser.Extra[3]);
			return new CurrentQueryOptimizationStatisticsHeaderTrl(location, baseTrl.Connection);
		}

		protected override object EncapsulateData(object data)
		{
			// Wrapping the data in a listener cache lets QueryDone find it through GetLiveCache
			// and start listening.
			return new DBObjectLiveCacheWithListener(this, data);
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			var table = FastTable;
			// Only a result without columns gets the "NoStatistics" column. The base handler runs
			// only in that case, inside the load-data bracket.
			if (table != null && table.Columns.Count == 0)
			{
				table.BeginLoadData();
				table.Columns.Add(new FastColumn("NoStatistics", typeof(string)));
				base.QueryDone_EventHandler(sender, e);
				table.EndLoadData();
			}
			var liveCacheWithListener = GetLiveCache() as DBObjectLiveCacheWithListener;
			if (liveCacheWithListener != null)
			{
				// The cache ties this node's location to the owning table's location, built from
				// the database, owner and table parts.
				liveCacheWithListener.StartListen(TableTrl.GetTableTrlLocation(Connection,
					Parser.Schema, Parser.Extra[1], Parser.Extra[3]), Location);
			}
		}
	}
}
