/*
 * Lists the unique indexes on views in the current database, for use by full-text catalog code.
 * Only a SQL Server 9.0 query is registered. The constructor binds just the database taken from
 * the parsed locator. ListUniqueIndex maps each cached row to a FullTextCatalogUniqueIndex. The
 * static factory derives the locator and connection from a FullTextCatalogTrl and invalidates the
 * cache first.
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
    public sealed class FullTextCatalogViewUniqueIndexListTrl : SqlTrl
    {
        #region sql query

        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogViewUniqueIndexListTrl), "DescribeListUniqueIndexView", "Describe list unique index for current view");

        public static void Init()
        {

            // No 8.0 query text is added here, so only the 9.0 statement is registered for this
            // query.
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogViewUniqueIndexList2005, "SqlServer", "9.0");
        }

        #endregion query

        public FullTextCatalogViewUniqueIndexListTrl(string uri, IConnection conn) : base(uri, conn)
        {
			SqlParameter db = new SqlParameter("@DatabaseName", this.Parser.Schema);
            this.Sql = sqlStatement;
            this.Parameters = new object[] { db };
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public List<FullTextCatalogUniqueIndex> ListUniqueIndex
        {
            get
            {
                List<FullTextCatalogUniqueIndex> list = new List<FullTextCatalogUniqueIndex>();
				
				foreach (FastRow row in this.FastTable.Rows)
				{
					// The arguments go in the order view name, schema, index name, read from the
					// ViewName, Schema and Name columns.
					list.Add(new FullTextCatalogUniqueIndex(DoeUtils.ReadSqlStringField(row, "ViewName"), DoeUtils.ReadSqlStringField(row, "Schema"), DoeUtils.ReadSqlStringField(row, "Name")));
				}

                return list;
            }
        }

        public static FullTextCatalogViewUniqueIndexListTrl GetFullTextCatalogViewUniqueIndexListTrl(FullTextCatalogTrl trl)
        {
            // The locator is the catalog's locator plus a fixed segment, and the catalog's
            // connection is reused; the catalog name itself is not bound as a parameter.
            FullTextCatalogViewUniqueIndexListTrl FullTextCatalogViewUniqueIndexListTrl = new FullTextCatalogViewUniqueIndexListTrl(trl.Location + "/" + "FULLTEXTCATALOGVIEWUNIQUEINDEXLIST", trl.Connection);
            FullTextCatalogViewUniqueIndexListTrl.InvalidateCache();
            return FullTextCatalogViewUniqueIndexListTrl;

        }
    }

}
