/*
 * Lists the tables that carry a full-text index in a named full-text catalog by running a
 * version-specific query and turning each result row into a properties object. Init registers the
 * query text per server version. The constructor binds the database from the parsed locator and
 * the catalog name as parameters. ListTables maps the cached result rows, and the static factory
 * builds the locator and invalidates the cache before handing the instance out.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    public sealed class FullTextCatalogTablesListHasFullTextIndexedTrl : SqlTrl
    {
        #region sql query

        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogTablesListHasFullTextIndexedTrl), "DescribeTablesListHasFullTextIndexed", "Describe list tables has full text indexed");

        public static void Init()
        {
            // Init has to run before any instance queries, since the constructor only points at
            // this shared statement; each Add pairs a query text with a platform and a version.
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogTablesListHasFullTextIndexedTrl2K, "SqlServer", "8.0");
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogTablesListHasFullTextIndexedTrl2005, "SqlServer", "9.0");
        }

        #endregion query

        public FullTextCatalogTablesListHasFullTextIndexedTrl(string uri, IConnection conn, string fullTextCatalogName)
            : base(uri, conn)
        {
			// The database name comes from the schema part of the parsed locator, while the
			// catalog name given by the caller is bound as @ObjectName.
			SqlParameter db = new SqlParameter("@DatabaseName", this.Parser.Schema);
			SqlParameter owner = new SqlParameter("@ObjectName", fullTextCatalogName);

            this.Sql = sqlStatement;
            this.Parameters = new object[] { db, owner };
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public List<FullTextCatalogObjectProperties> ListTables
        {
            get
            {
               List<FullTextCatalogObjectProperties> list = new List<FullTextCatalogObjectProperties>();
				
				// Each get rebuilds the list from the current FastTable rows, so an empty result
				// gives an empty list.
				foreach (FastRow row in this.FastTable.Rows)
				{
                    FullTextCatalogObjectProperties fullTextCatalogObjectProperties = new FullTextCatalogObjectProperties();
                    fullTextCatalogObjectProperties.Name = DoeUtils.ReadSqlStringField(row, "Name");
                    fullTextCatalogObjectProperties.Owner = DoeUtils.ReadSqlStringField(row, "Schema");
                    // Type is set to Table for every row, whatever the row holds.
                    fullTextCatalogObjectProperties.Type = ToadObjectType.Table;

                    list.Add(fullTextCatalogObjectProperties);
				}

                return list;
            }
        }

        public static FullTextCatalogTablesListHasFullTextIndexedTrl GetFullTextCatalogTablesListHasFullTextIndexedTrl(string uri, IConnection conn, string nameFullTextCatalog)
        {
            FullTextCatalogTablesListHasFullTextIndexedTrl fullTextCatalogTablesListHasFullTextIndexedTrl = new FullTextCatalogTablesListHasFullTextIndexedTrl(uri + "/" + "FULLTEXTCATALOGTABLELISTHASFULLTEXTINDEXED", conn, nameFullTextCatalog);
            // Invalidating right after construction keeps a result cached earlier at the same
            // locator from being reused.
            fullTextCatalogTablesListHasFullTextIndexedTrl.InvalidateCache();

            return fullTextCatalogTablesListHasFullTextIndexedTrl;
        }
    }

}
