using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// This trl returns data for the given full text catalog job
    /// </summary>
    public sealed class FullTextCatalogJobInfoTrl : SqlTrl
    {
        #region Instantiation

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="uri">Selector for current instance</param>
        /// <param name="conn">IConnection object</param>
        /// <param name="nameJob">Job name</param>
        public FullTextCatalogJobInfoTrl(string uri, IConnection conn, string nameJob)
            : base(uri, conn)
        {
            // create instance of the structure that holds Sql statement for Sql 2000
            Sql = sqlStatement;

            SqlParameter schemaName = new SqlParameter("@DatabaseName", Parser.Schema);
            // The job name is passed as @ObjectName, next to the database name taken from the trl
            // path.
            SqlParameter jobName = new SqlParameter("@ObjectName", nameJob);

            Parameters = new object[] { schemaName, jobName };
        }

        #endregion

        /// <summary>
        /// Initializes SQL queries for Sql 2000 and Sql 2005
        /// </summary>
        public static void Init()
        {
            //When making changes in queries, please don't forget to change them in trl and doe layer
            sqlStatement.Add(Quest.Toad.SqlServer.Query.FullTextCatalogs.FullTextCatalogJobInfo, "SqlServer", "6.0");
        }

        /// <summary>
        /// Returns encapsulated data in the CacheableTrl or a subclass
        /// <para/>Default is to wrap data in DefaultReturnClass
        /// </summary>
        /// <param name="data">Data to be encapsulated</param>
        /// <returns></returns>
        protected override object EncapsulateData(object data)
        {
            // The data is wrapped in a live cache so that InvalidateCache can force it to be
            // fetched again.
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Create trl instance
        /// </summary>
        /// <param name="trl">The full text catalog trl that contains this instance</param>
        /// <param name="nameJob">Job name</param>
        /// <returns>Created trl</returns>
        public static FullTextCatalogJobInfoTrl GetFullTextCatalogJobInfoTrl(FullTextCatalogTrl trl, string nameJob)
        {
            FullTextCatalogJobInfoTrl c = new FullTextCatalogJobInfoTrl(trl.Location + "/FULLTEXTCATALOGJOBINFO", trl.Connection, nameJob);
            // The cache is invalidated so that job details are always read fresh for the given job
            // name.
            c.InvalidateCache();
            return c;
        }

        // create instance of the structure that holds widest sql statement for Sql 2005
        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogJobInfoTrl),
            "DescribeFullTextCatalogJobInfo", "Load data for current job");
    }
}
