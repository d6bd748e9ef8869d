/*
 * Builds a lookup of full-text catalog languages for one database, keyed by language name with the
 * integer ID as the value. The constructor sends the schema segment of the parsed locator as
 * @DatabaseName and points Sql at a shared static query. Init adds that query's text for each
 * server version. The Languages property walks the loaded rows again on every read. The factory
 * derives this object's locator from a catalog locator and invalidates the cache before returning
 * the object.
 */
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using System.Collections;
using Quest.FastData;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// Get languages
    /// </summary>
    public sealed class FullTextCatalogLanguageListTrl : SqlTrl
    {
        /// <summary>
        /// Construct a FullTextCatalogLanguageListTrl and attach it to the server.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="conn"></param>
        public FullTextCatalogLanguageListTrl(string uri, IConnection conn) : base(uri, conn)
        {
            // The schema segment of this object's locator is what the query receives as
            // @DatabaseName.
            SqlParameter databaseName = new SqlParameter("@DatabaseName", Parser.Schema);
            Sql = sqlStatement;
            Parameters = new object[] { databaseName };
        }

        #region init
        /// <summary>
        /// One Sql object is shared by every instance; constructors assign it to Sql, and Init
        /// attaches the statement texts to it.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogLanguageListTrl), "DescribeLanguageListTrl",
                "Describe list language");

        /// <summary>
        /// Init
        /// </summary>
        public static void Init()
        {
            // Two texts are registered on the shared query, one keyed to version 8.0 and one to
            // 9.0.
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogLanguage2K, "SqlServer", "8.0");
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogLanguage2005, "SqlServer", "9.0");

        }
        #endregion

        /// <summary>
        /// Encapsulated data in the kernel.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encapsulated data</returns>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Return list language
        /// </summary>
        public Hashtable Languages
        {
            get
            {
                Hashtable languages =
                    new Hashtable();
                foreach (FastRow row in FastTable.Rows)
                {
                    // Name is the key and ID the value; Hashtable.Add throws on a repeated key, so
                    // a result set with the same Name twice makes this getter fail.
                    languages.Add(DoeUtils.ReadSqlStringField(row, "Name"), DoeUtils.ReadSqlInt32Field(row, "ID"));
                }
                return languages;
            }
        }

        /// <summary>
        /// Return FullTextCatalogLanguageListTrl
        /// </summary>
        /// <param name="trl"></param>
        /// <returns></returns>
        public static FullTextCatalogLanguageListTrl GetFullTextCatalogLanguageListTrl(FullTextCatalogTrl trl)
        {
            // The child locator is the catalog's Location plus a fixed segment, and it reuses the
            // catalog's connection; InvalidateCache runs on every call to this factory.
            FullTextCatalogLanguageListTrl result = new FullTextCatalogLanguageListTrl(trl.Location + "/FULLTEXTCATALOGLANGUAGELIST", trl.Connection);
            result.InvalidateCache();
            return result;
        }
    }
}
