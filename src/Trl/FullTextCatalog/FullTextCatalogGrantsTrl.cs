/*
 * Builds the Permissions grid for a full-text catalog. The constructor binds the shared grants
 * query to the catalog's database and name, taken from the parsed trl. When the query completes,
 * QueryDone_EventHandler hides the raw Privilege and PermissionState columns and adds a readable
 * privilege name plus Grant, With Grant and Deny check columns computed per row. It then starts
 * live-cache listening when the data was wrapped by EncapsulateData. Init must run before any
 * instance is constructed, because the constructor copies the static query.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    /// <summary>
    /// Show-style trl whose display control is produced by CreateControl and whose rows are
    /// post-processed after each query completes.
    /// </summary>
    internal sealed class FullTextCatalogGrantsTrl : ShowTrl
    {
        #region Static members

        /// <summary>
        /// Shared query definition filled by Init; every instance reads this one object, so it
        /// stays null until Init runs.
        /// </summary>
        private static Sql fullTextCatalogGrantsSql;
        #endregion

        #region Constructors

        /// <summary>
        /// The database name comes from Parser.Schema and the catalog name from
        /// Parser.DatabaseObject, so the trl string must carry both parts.
        /// </summary>
        public FullTextCatalogGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Full_Text_Catalog\Full_text_catalog.htm";
            Name = Strings.GetLocalizedName("Permissions");

            Sql = fullTextCatalogGrantsSql;

            Parameters = new object[] {
                                          new SqlParameter("@DatabaseName", Parser.Schema),
                                          new SqlParameter("@Name", Parser.DatabaseObject)
                                      };
            // Handler subscription makes column reshaping happen after every completed query, not
            // just the first.
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }
        #endregion

        /// <summary>
        /// Does nothing when no table or no columns came back, so an empty result skips both
        /// reshaping and live-cache listening.
        /// </summary>
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable ft = FastTable;

            if (ft != null && ft.Columns.Count > 0)
            {
                FastUtil.RenameCaption(ft, "Grantor", Global.GetString(typeof(FullTextCatalogGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(ft, "Grantee", Global.GetString(typeof(FullTextCatalogGrantsTrl), "Grantee"));

                // Raw codes are hidden but kept, because the loop below still reads Privilege and
                // PermissionState from each row.
                FastUtil.HideColumn(ft, "GranteeType");
                FastUtil.HideColumn(ft, "Privilege");

                // Insert at IndexOf + 1 places the new column right after the hidden one; e.g.
                // Privilege at 3 puts PrivilegeStr at 4.
                int index = ft.Columns.IndexOf("Privilege");
                //Adding columns                
                ft.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(ft, "PrivilegeStr", Global.GetString(typeof(FullTextCatalogGrantsTrl), "Privilege"));
                FastUtil.HideColumn(ft, "PermissionState");
                // Index is looked up again because the PrivilegeStr insertion has shifted every
                // later column by one.
                index = ft.Columns.IndexOf("PermissionState");

                // Each pre-increment moves past the column just added, so Grant, With Grant and
                // Deny follow PermissionState in that order.
                ft.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(ft, "Grant", Global.GetString(typeof(FullTextCatalogGrantsTrl), "Grant"));
                ft.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(ft, "With Grant", Global.GetString(typeof(FullTextCatalogGrantsTrl), "With Grant"));
                ft.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(ft, "Deny", Global.GetString(typeof(FullTextCatalogGrantsTrl), "Deny"));

                // All three check columns are derived from the same PermissionState string, so one
                // stored state fills Grant, With Grant and Deny together.
                foreach (FastRow row in ft.Rows)
                {
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }

                // Listening starts only when the cached data is the listener type that
                // EncapsulateData creates; any other cache type is left alone.
                DBObjectLiveCacheWithListener liveCache = GetLiveCache() as DBObjectLiveCacheWithListener;

                if (liveCache != null)
                {
                    List<string> listenPaths = Utils.CommonListenPaths(Connection);

                    liveCache.StartListen(listenPaths.ToArray(), Location);
                }
            }
        }

        /// <summary>
        /// Wraps raw query data in a listener-capable cache object, which is what the query-done
        /// handler casts to.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }

        /// <summary>
        /// Reuses or creates the grid through CheckControl, then points it at this trl so the grid
        /// shows its data.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl grgv = BaseGridViewControl.CheckControl(trl, oldControl, null);
            grgv.Trl = trl;
            return grgv;
        }

        /// <summary>
        /// Initialization of static members
        /// </summary>
        public static void Init()
        {
            // Only a 9.0 SqlServer variant of the grants query is registered here.
            fullTextCatalogGrantsSql = new Quest.Toad.Db.Sql(typeof(FullTextCatalogGrantsTrl), "FullTextCatalogGrants", "List Full Text Catalog Grants", FullTextCatalogs.FullTextCatalogGrants2005, "SqlServer", "9.0");
        }
    }
}
