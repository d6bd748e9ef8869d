/*
 * Lists the views of one database together with their full-text catalog settings, as
 * FullTextCatalogObjectProperties items. As with the language list, the constructor sends the
 * locator's schema segment as @DatabaseName and points Sql at a shared static query whose
 * per-version texts Init registers. ListViews maps each loaded row to a new object on every read.
 * The factory builds the locator from a catalog locator and invalidates the cache before handing
 * the object back.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;
using System.Data.SqlClient;


namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// Gets list the views of the current database which have unique indexes.
    /// </summary>
    public sealed class FullTextCatalogViewsListTrl : SqlTrl
    {
        /// <summary>
        /// Construct a FullTextCatalogViewsListTrl and attach it to a server.
        /// Parameter:
        ///  conn - Connection to the server.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="conn"></param>
        public FullTextCatalogViewsListTrl(string uri, IConnection conn) : base(uri, conn)
        {
            SqlParameter databaseName = new SqlParameter("@DatabaseName", Parser.Schema);
            Sql = sqlStatement;
            Parameters = new object[] { databaseName };
        }

        #region init
        /// <summary>
        /// Shared by all instances; Init attaches the 8.0 and 9.0 statement texts to it.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogViewsListTrl), "DescribeListViewsWithUniqueIndex",
                "Describe list views with unique index");

        static public void Init()
        {
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogViewsList2K, "SqlServer", "8.0");
            sqlStatement.Add(FullTextCatalogs.FullTextCatalogViewsList2005, "SqlServer", "9.0");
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
        /// Returns list of views fo current database with its parameters.
        /// </summary>
        public List<FullTextCatalogObjectProperties> ListViews
        {
            get
            {
                List<FullTextCatalogObjectProperties> listViewsOfFullTextCatalog =
                    new List<FullTextCatalogObjectProperties>();
                // A new list and new item objects are built on each read, so edits to the returned
                // items are not seen by later reads.
                foreach (FastRow row in FastTable.Rows)
                {
                    FullTextCatalogObjectProperties view = new FullTextCatalogObjectProperties();
                    view.ObjectId = DoeUtils.ReadSqlInt32Field(row, "ID");
                    view.Name = DoeUtils.ReadSqlStringField(row, "Name");
                    view.Owner = DoeUtils.ReadSqlStringField(row, "Schema");
                    // Type is set to View for every row rather than read from the result set.
                    view.Type = ToadObjectType.View;

                    view.CatalogName = DoeUtils.ReadSqlStringField(row, "CatalogName");
                    view.IsEnabled = DoeUtils.ReadSqlBooleanField(row, "IsEnabled");
                    // ChangeTracking is read as an int and cast straight to EnumTrackChanges; C#
                    // enum casts do not range-check, so a number with no matching member still
                    // converts.
                    view.TrackChanges = (Doe.Common.Enums.EnumTrackChanges)DoeUtils.ReadSqlInt32Field(row, "ChangeTracking");
                    view.CurrentUniqueIndex = DoeUtils.ReadSqlStringField(row, "UniqueIndexName");
                    view.IsHaveFullTextCatalog = DoeUtils.ReadSqlBooleanField(row, "IsHaveFullTextCatalog");
                    listViewsOfFullTextCatalog.Add(view);
                }
                return listViewsOfFullTextCatalog;
            }
        }

        /// <summary>
        /// Return FullTextCatalogViewsListTrl
        /// </summary>
        /// <param name="trl"></param>
        /// <returns></returns>
        public static FullTextCatalogViewsListTrl GetFullTextCatalogViewsListTrl(FullTextCatalogTrl trl)
        {
            // The locator is the catalog's Location plus a fixed segment, on the catalog's
            // connection, and the cache is invalidated before the object is returned.
            FullTextCatalogViewsListTrl result = new FullTextCatalogViewsListTrl(trl.Location + "/FULLTEXTCATALOGVIEWSLIST", trl.Connection);
            result.InvalidateCache();
            return result;
        }
    }
}
