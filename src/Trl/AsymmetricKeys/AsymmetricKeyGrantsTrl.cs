/*
 * Shows the permissions granted on one asymmetric key as a grid. The constructor binds the shared
 * statement, which Init prepares, to the database and key names taken from the locator. When the
 * query finishes, the handler reshapes the table: it relabels the grantor and grantee columns and
 * hides the raw GranteeType, Privilege and PermissionState columns. It also adds a readable
 * privilege column and three check-box columns derived from the permission state. The fetched data
 * is wrapped in a listener-capable live cache, which then starts listening on common paths, so
 * Init must run before any instance is built.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using System.Data.SqlClient;
using Quest.FastData;

using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;
using System.Collections.Generic;
using Quest.Toad.Cache;

using Quest.Toad.Norlera;

namespace Quest.Toad.SqlServer.Trl.AsymmetricKeys
{
    internal sealed class AsymmetricKeyGrantsTrl : ShowTrl
    {
        /// <summary>
        /// Shared by every instance and null until Init runs; the constructor copies whatever it
        /// holds at that moment.
        /// </summary>
        static private Sql asymmetricKeyGrantsSql;

        public AsymmetricKeyGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Asymmetric_Keys\\Asymmetric_Keys.htm";
            Name = Strings.GetLocalizedName("Permissions");
            Sql = asymmetricKeyGrantsSql;
            // The locator's schema part supplies the database name and its object part supplies
            // the key name.
            this.Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), 
                new SqlParameter("@Name", Parser.DatabaseObject) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // Reshaping runs only when a result with columns exists, so the column lookups below
            // never run against an empty table.
            if (table != null && table.Columns.Count > 0)
            {
                FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "Grantee"));
                FastUtil.HideColumn(table, "GranteeType");
                FastUtil.HideColumn(table, "Privilege");
                // The readable column goes right after the hidden Privilege column: if Privilege
                // sits at index 3, the pre-increment inserts PrivilegeStr at 4.
                int idIndex = table.Columns.IndexOf("Privilege");
                table.Columns.Insert(++idIndex, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "Privilege"));

                FastUtil.HideColumn(table, "PermissionState");
                // Each insert pre-increments idIndex, so Grant, With Grant and Deny land in that
                // order right after PermissionState, for example at 6, 7 and 8 when
                // PermissionState is at 5.
                idIndex = table.Columns.IndexOf("PermissionState");
                table.Columns.Insert(++idIndex, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "Grant"));
                table.Columns.Insert(++idIndex, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "With Grant"));
                table.Columns.Insert(++idIndex, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(AsymmetricKeyGrantsTrl), "Deny"));

                // Fills the added columns from the hidden raw values, which are cast to string.
                foreach (FastRow row in table.Rows)
                {
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"],this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }

                // The cast yields the listener type only when EncapsulateData wrapped the data;
                // otherwise it is null and listening is skipped.
                DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (cache != null)
                {
                    List<string> paths = Utils.CommonListenPaths(Connection);
                    cache.StartListen(paths.ToArray(), Location);
                }
            }
        }

        /// <summary>
        /// Wraps fetched data in the listener-capable cache that the query-done handler looks for.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }

        /// <summary>
        /// CheckControl reuses or replaces the old grid, which is then pointed at this node.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl ctrl = BaseGridViewControl.CheckControl(trl, oldControl);
            ctrl.Trl = trl;
            return ctrl;
        }

        /// <summary>
        /// Registers the query for SqlServer from version 9.0.
        /// </summary>
        public static void Init()
        {
            asymmetricKeyGrantsSql = new Sql(typeof(AsymmetricKeyGrantsTrl), "AsymmetricKeyGrants", "List Asymmetric Key Grants",
                Quest.Toad.SqlServer.Query.AsymmetricKeys.AsymmetricKeyGrants2005, "SqlServer", "9.0");
        }
    }
}
