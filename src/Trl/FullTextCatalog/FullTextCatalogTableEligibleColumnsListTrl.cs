using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// Refreshes FullText Catalog eligible columns list
    /// </summary>
    public sealed class FullTextCatalogTableEligibleColumnsListTrl : SqlTrl
    {
		/// <summary>
		/// Created when the class is first used but holds no statements until Init adds them.
		/// </summary>
		private static Sql sqlStatement = new Sql(typeof(FullTextCatalogTableEligibleColumnsListTrl), "DescribeListInfoEligibleColumnsTable", "Describe list info eligible columns");

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uri">the uri of the trl that contain the name of the database objects.</param>
		/// <param name="conn">the database connection</param>
		public FullTextCatalogTableEligibleColumnsListTrl(string uri, IConnection conn)
			: base(uri, conn)
        {
            SqlParameter pDatabase = new SqlParameter("@DatabaseName", Parser.Schema);

            this.Sql = sqlStatement;
            // Only the database name is passed, so the query lists eligible columns across the
            // whole database.
            this.Parameters = new object[] { pDatabase };
        }

        /// <summary>
        /// Register the sql statements to be used for this Trl.
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogTableEligibleColumnsList2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogTableEligibleColumnsList2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

		public List<EligibleColumnsProperies> ListEligibleColumns
		{
			get
			{
				// A new list is built on every read; this requires FastTable to be loaded,
				// otherwise Rows cannot be enumerated.
				List<EligibleColumnsProperies> listEligibleColumns = new List<EligibleColumnsProperies>();
				
				foreach (FastRow row in this.FastTable.Rows)
				{
					 listEligibleColumns.Add(new EligibleColumnsProperies(DoeUtils.ReadSqlInt32Field(row,"ID"), 
						DoeUtils.ReadSqlStringField(row,"TableName"), DoeUtils.ReadSqlStringField(row,"Schema"), 
						DoeUtils.ReadSqlStringField(row,"Type"), DoeUtils.ReadSqlInt32Field(row,"Length"), 
						DoeUtils.ReadSqlBooleanField(row,"IsFullTextIndexed"), DoeUtils.ReadSqlStringField(row,"Name"), 
						DoeUtils.ReadSqlStringField(row,"Language"), DoeUtils.ReadSqlStringField(row,"TypeColumnName")));
				}

				return listEligibleColumns;
			}
		}

		/// <summary>
		/// Create the eligible columns list Trl for a FullTextCatalogTrl.
		/// </summary>
		/// <param name="trl">The FullTextCatalogTrl</param>
		/// <returns></returns>
		public static FullTextCatalogTableEligibleColumnsListTrl GetFullTextCatalogEligibleColumnsListTrl(FullTextCatalogTrl trl)
		{
			FullTextCatalogTableEligibleColumnsListTrl retval = new FullTextCatalogTableEligibleColumnsListTrl(trl.Location + "/FULLTEXTCATALOGTABLEELIGIBLECOLUMNSLIST", trl.Connection);
			// The cache is invalidated right away so that the first read fetches fresh data rather
			// than a cached result.
			retval.InvalidateCache();

			return retval;
		}
    }
}
