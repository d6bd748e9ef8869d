using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// This trl returns eligible columns list for select view from the current server
    /// </summary>
    public sealed class FullTextCatalogViewEligibleColumnsListTrl : SqlTrl
    {
        #region Instantiation

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="uri">Selector for current instance</param>
        /// <param name="conn">IConnection object</param>
        public FullTextCatalogViewEligibleColumnsListTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            // create instance of the structure that holds Sql statement for Sql 2005
            Sql = sqlStatement;

            // The query takes only the database name, which is read from the schema part of the
            // trl path.
            SqlParameter schemaName = new SqlParameter("@DatabaseName", Parser.Schema);

            Parameters = new object[] { schemaName };
        }

        #endregion

        /// <summary>
        /// Initializes SQL queries for Sql 2005
        /// </summary>
        public static void Init()
        {
            //When making changes in queries, please don't forget to change them in trl and doe layer
            sqlStatement.Add(Quest.Toad.SqlServer.Query.FullTextCatalogs.FullTextCatalogViewEligibleColumnsList2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Returns encapsulated data in the CacheableTrl or a subclass
        /// <para/>Default is to wrap data in DefaultReturnClass
        /// </summary>
        /// <param name="data">Data to be encapsulated</param>
        /// <returns></returns>
        protected override object EncapsulateData(object data)
        {
            // The data is wrapped in a live cache tied to this trl, so InvalidateCache can force
            // it to reload.
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// List of eligible columns for select view
        /// </summary>
        public List<EligibleColumnsProperies> ListEligibleColumns
        {
            get
            {
                List<EligibleColumnsProperies> listUpdate = new List<EligibleColumnsProperies>();
                // One entry is built per row. An empty result gives an empty list rather than
                // null.
                foreach (FastData.FastRow oneDbObjectRow in FastTable.Rows)
                {
                    listUpdate.Add(new EligibleColumnsProperies(
                        DoeUtils.ReadSqlInt32Field(oneDbObjectRow, "ID"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "ViewName"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "Schema"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "Type"),
                        DoeUtils.ReadSqlInt32Field(oneDbObjectRow, "Length"),
                        DoeUtils.ReadSqlBooleanField(oneDbObjectRow, "IsFullTextIndexed"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "Name"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "Language"),
                        DoeUtils.ReadSqlStringField(oneDbObjectRow, "TypeColumnName")
                        ));
                }
                return listUpdate;
            }
        }

        /// <summary>
        /// Create trl instance
        /// </summary>
        /// <param name="trl">The full text catalog trl that contains this instance</param>
        /// <returns>Created trl</returns>
        public static FullTextCatalogViewEligibleColumnsListTrl GetFullTextCatalogViewEligibleColumnsListTrl(FullTextCatalogTrl trl)
        {
            // A new instance is created on every call, under the catalog's trl path.
            FullTextCatalogViewEligibleColumnsListTrl c = new FullTextCatalogViewEligibleColumnsListTrl(trl.Location +
                "/FULLTEXTCATALOGVIEWELIGIBLECOLUMNSLIST", trl.Connection);
            // The cache is invalidated right away so the first read queries the server and never
            // returns stale column data.
            c.InvalidateCache();
            return c;
        }

        // create instance of the structure that holds widest sql statement for Sql 2005
        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogViewEligibleColumnsListTrl),
            "DescribeListInfoEligibleColumnsView", "Describe list info eligible columns for view");
    }
}
