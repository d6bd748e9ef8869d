/*
 * Fetches the density vector of a table statistic. Init must run first, because it builds the
 * shared SQL by putting DENSITY_VECTOR into the statistics query's placeholder. GetLocation
 * encodes the database, owner, table and statistic into a Trl path, and the constructor reads
 * those slots back as query parameters. After a query completes, the live cache starts listening
 * on the owning table's Trl.
 */
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	public class CurrentQueryOptimizationStatisticsDensityTrl: SqlTrlWithListener
	{
		private static Sql tableStatisticsInfoSql;
		public CurrentQueryOptimizationStatisticsDensityTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.Sql = CurrentQueryOptimizationStatisticsDensityTrl.tableStatisticsInfoSql;
			// Extra[1] is the owner and Extra[3] is the table, as laid out by GetLocation.
			// OwnerTableName wraps owner and table in brackets and doubles any closing bracket so
			// the name stays quoted. For example, owner dbo and table a]b give [dbo].[a]]b].
			this.Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema), new SqlParameter("@ObjectOwner", this.Parser.Extra[1]), new SqlParameter("@TableName", this.Parser.Extra[3]), new SqlParameter("@OwnerTableName", string.Format("[{0}].[{1}]", this.Parser.Extra[2].Replace("]", "]]"), this.Parser.Extra[3].Replace("]", "]]"))), new SqlParameter("@StatisticName", this.Parser.DatabaseObject) };
		}

		#region Static stuff

		/// <summary>
		/// Registers the sql statements to be used for this trl.
		/// </summary>
		public static void Init()
		{
			// The 9.0 text is the initial entry and the 8.0 text is added as a second variant,
			// each registered under its own server type and version.
			tableStatisticsInfoSql = new Sql(typeof(CurrentQueryOptimizationStatisticsDensityTrl), "CurrentQueryOptimizationStatisticsDensityTrl", "Table Statistics: DENSITY_VECTOR", Query.Tables.CurrentQueryOptimizationStatistics2005.Replace("{{ShowOpton}}", "DENSITY_VECTOR"), "SqlServer", "9.0");
			tableStatisticsInfoSql.Add(Query.Tables.CurrentQueryOptimizationStatistics2k.Replace("{{ShowOpton}}", "DENSITY_VECTOR"), "SqlServer", "8.0");
		}

		public static string GetLocation(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			// Slot 0 of Extra is empty, slots 1 and 2 both hold the owner, slot 3 holds the table
			// and slot 4 holds a fixed marker.
			string retval = (new Quest.Toad.Trl.TrlParser(conn.TypeTrl)
			{
				Type = "TABLE-STATISTICS",
				Schema = databaseName,
				DatabaseObject = statisticName,
				Extra = new string[] { string.Empty, ownerName, ownerName, tableName, "STATISTICOPTIMIZATIONDENSITY" }
			}).Trl;
			return retval;
		}

		/// <summary>
		/// Create a CurrentQueryOptimizationStatisticsDensityTrl.
		/// </summary>
		public static CurrentQueryOptimizationStatisticsDensityTrl GetTrl(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
		{
			string location = CurrentQueryOptimizationStatisticsDensityTrl.GetLocation(conn, databaseName, ownerName, tableName, statisticName);

			return new CurrentQueryOptimizationStatisticsDensityTrl(location, conn);
		}

		public static CurrentQueryOptimizationStatisticsDensityTrl GetTrl(Quest.Toad.Trl.ITrl baseTrl)
		{
			TrlParser tp = new TrlParser(baseTrl);
			string location = CurrentQueryOptimizationStatisticsDensityTrl.GetLocation(baseTrl.Connection, tp.Schema, tp.Extra[1], tp.DatabaseObject, tp.Extra[3]);
			return new CurrentQueryOptimizationStatisticsDensityTrl(location, baseTrl.Connection);
		}
		#endregion

		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCacheWithListener(this, data);
		}

		protected override void QueryDone_EventHandler(object sender, System.EventArgs e)
		{
			FastTable temp = FastTable;

			//// in case if the statistics has nothing to show we add some column because the base class checks for a null table
			if(temp != null && temp.Columns.Count == 0)
			{
				temp.BeginLoadData();
				temp.Columns.Add(new FastColumn("NoStatistics", typeof(string)));
				// The base handler runs here, inside the load-data bracket, only after the
				// placeholder column has been added.
				base.QueryDone_EventHandler(sender, e);
				temp.EndLoadData();
			}

			DBObjectLiveCacheWithListener liveCache = (GetLiveCache() as DBObjectLiveCacheWithListener);
			// Only a live cache of the listener kind can register. The table's Trl location is
			// built from the same Extra slots that feed the query parameters.
			if (liveCache != null)
			{
				//// listen for table dropped
				liveCache.StartListen(TableTrl.GetTableTrlLocation(this.Connection, this.Parser.Schema, Parser.Extra[1], Parser.Extra[3]), this.Location);
			}
		}
	}
}
