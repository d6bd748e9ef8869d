/*
 * Loads the tables of one database that relate to full-text catalogs and turns each result row
 * into a FullTextCatalogObjectProperties. Init must run first, because it registers the
 * version-keyed query texts on the shared static Sql object. The constructor binds that Sql and a
 * @DatabaseName parameter taken from the parsed location. GetFullTextCatalogTableListTrl builds an
 * instance under a catalog TRL's location and invalidates its cache before returning it.
 * ListTables then reads the loaded FastTable.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    public sealed class FullTextCatalogTableListTrl : SqlTrl
    {
        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogTableListTrl), "DescribeListTableWithUniqueIndex", "Describe list table with unique index");

        public FullTextCatalogTableListTrl(string uri, IConnection conn) : base(uri, conn) 
        {
            // The Schema part of the parsed location is passed as the database name.
            SqlParameter sqlParameter = new SqlParameter("@DatabaseName", Parser.Schema);

            Sql = sqlStatement;

            Parameters = new object[] { sqlParameter };
        }

        public static void Init()
        {
            // Each text is keyed by server type and version string, and only 8.0 and 9.0 are
            // registered here. Init must therefore run before any instance is constructed, since
            // every instance shares this static object.
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogTableList2K, "SqlServer", "8.0");
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogTableList2005, "SqlServer", "9.0");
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
                FullTextCatalogObjectProperties fullTextCatalogObjectProperties;

                // Each call walks the whole loaded FastTable and builds a new list, so edits to
                // the returned objects are not kept between calls.
                foreach (FastRow row in FastTable.Rows)
                    {
                        fullTextCatalogObjectProperties = new FullTextCatalogObjectProperties();
                        fullTextCatalogObjectProperties.ObjectId = DoeUtils.ReadSqlInt32Field(row, "ID");
                        fullTextCatalogObjectProperties.Name = DoeUtils.ReadSqlStringField(row, "Name");
                        fullTextCatalogObjectProperties.Owner = DoeUtils.ReadSqlStringField(row, "Schema");
                        // Type is fixed to Table rather than read from the row.
                        fullTextCatalogObjectProperties.Type = ToadObjectType.Table;
                        fullTextCatalogObjectProperties.CatalogName = DoeUtils.ReadSqlStringField(row, "CatalogName");
                        fullTextCatalogObjectProperties.IsEnabled = DoeUtils.ReadSqlBooleanField(row, "IsEnabled");
                        // ChangeTracking is read as an integer and cast straight to
                        // EnumTrackChanges, so the query's values must follow that enum's
                        // numbering.
                        fullTextCatalogObjectProperties.TrackChanges = (Doe.Common.Enums.EnumTrackChanges)DoeUtils.ReadSqlInt32Field(row, "ChangeTracking");
                        fullTextCatalogObjectProperties.CurrentUniqueIndex = DoeUtils.ReadSqlStringField(row, "UniqueIndexName");
                        fullTextCatalogObjectProperties.IsHaveFullTextCatalog = DoeUtils.ReadSqlBooleanField(row, "IsHaveFullTextCatalog");
                        list.Add(fullTextCatalogObjectProperties);
                    }
                
                return list;
            }
        }

        #region Static Methods

        public static FullTextCatalogTableListTrl GetFullTextCatalogTableListTrl(FullTextCatalogTrl trl)
        {
            // The child location is the catalog's location plus "/FULLTEXTCATALOGTABLELIST", and
            // it uses the same connection.
            FullTextCatalogTableListTrl fullTextCatalogTableListTrl = new FullTextCatalogTableListTrl(trl.Location + "/" + "FULLTEXTCATALOGTABLELIST", trl.Connection);
            fullTextCatalogTableListTrl.InvalidateCache();

            return fullTextCatalogTableListTrl;
        }

        #endregion
    }
}
