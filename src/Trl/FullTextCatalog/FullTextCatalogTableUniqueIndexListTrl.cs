using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
	/// Class for FullTextCatalogTableUniqueIndexListTrl TrlSql
	/// </summary>
	public sealed class FullTextCatalogTableUniqueIndexListTrl : SqlTrl
	{
        /// <summary>
		/// SQL statement definition
		/// </summary>
		private static Sql sqlStatement =
		new Sql( typeof(FullTextCatalogTableUniqueIndexListTrl), "DescribeListUniqueIndexTable",
				"Describe list unique index for current table");

        /// <summary>
		/// Standard Construcor
		/// </summary>
		/// <param name="uri">trl object</param>
		/// <param name="conn">connection object</param>
		public FullTextCatalogTableUniqueIndexListTrl(string uri, IConnection conn)
            : base(uri, conn)
		{
			// Only the database name is passed, so the query lists unique indexes for the whole
			// database rather than one table.
			SqlParameter parameter = new SqlParameter("@DatabaseName", Parser.Schema);
		   
			Sql = sqlStatement;
			Parameters = new object[] { parameter };

		}

        /// <summary>
        /// Init method
        /// </summary>
        public static void Init()
        {
            // Init adds the version queries to the static Sql; calling it twice would register the
            // same versions again.
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogTableUniqueIndexList2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogTableUniqueIndexList2005, "SqlServer", "9.0");
        }

		#region "Data Persistence Code"

		/// <summary>
		/// Convert data into cache
		/// </summary>
		/// <param name="data">filtered result set converted to FastTable type</param>
		/// <returns>converted result set</returns>
		protected override object EncapsulateData(object data)
		{
			return new Cache.DBObjectLiveCache(this, data);
		}

		#endregion

		/// <summary>
		/// Get Full Text Catalog
		/// </summary>
		public List<FullTextCatalogUniqueIndex> ListUniqueIndex
		{
			// Each read builds a new list from the current rows, so callers get a fresh copy and
			// changes to it do not reach the table.
			get
			{
				List<FullTextCatalogUniqueIndex> listUniqueIndex = new List<FullTextCatalogUniqueIndex>();
               
				foreach (FastRow row in FastTable.Rows)
				{
					listUniqueIndex.Add(new FullTextCatalogUniqueIndex(DoeUtils.ReadSqlStringField( row, "TableName" ),
						DoeUtils.ReadSqlStringField(row, "Schema" ), DoeUtils.ReadSqlStringField( row, "Name" ) ) );
				}

				return listUniqueIndex;
			}
		}

		/// <summary>
		/// Get trl for full text catalog table unique index listing
		/// </summary>
		/// <param name="trl">full text catalog trl</param>
		/// <returns>a new trl with an invalidated cache</returns>
		public static FullTextCatalogTableUniqueIndexListTrl GetFullTextCatalogTableUniqueIndexListTrl(FullTextCatalogTrl trl)
		{
		   // The location extends the catalog's trl, so the list follows the same database and
		   // connection.
		   FullTextCatalogTableUniqueIndexListTrl fullTextCatalogTableUniqueIndexListTrl = new FullTextCatalogTableUniqueIndexListTrl(trl.Location + "/FULLTEXTCATALOGTABLEUNIQUEINDEXLIST", trl.Connection);
			// The cache is invalidated so the next read queries the server instead of reusing
			// stale index data.
			fullTextCatalogTableUniqueIndexListTrl.InvalidateCache();
			return fullTextCatalogTableUniqueIndexListTrl;
		}
	}
}
