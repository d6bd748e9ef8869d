/*
 * Shows the permissions granted on a user-defined data type as a grid that refreshes from the live
 * cache. Init must run before any instance is built, because the constructor copies the static
 * query that Init registers. When the query completes, the raw privilege and permission-state
 * columns are hidden, and readable text and checkbox columns are added and filled row by row.
 * After that, the wrapped result starts listening for changes.
 */
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    internal sealed class UddtGrantsTrl : SSShowTrl
    {
        /// <summary>
        /// Shared by every instance, and null until Init runs.
        /// </summary>
        static Quest.Toad.Db.Sql uddtGrantsSql;

        public UddtGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"UDDTs\UDDTs.htm";

            this.Name = Strings.GetLocalizedName("Permissions");
            // init SQL
            this.Sql = uddtGrantsSql;

            // The query parameters come from the parsed trl: @DatabaseName from Parser.Schema,
            // @Name from Parser.DatabaseObject and @Owner from the second Extra entry.
            this.Parameters = new Object[] {  new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                                                new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject),
                                                new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1])};
            this.QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        void QueryDone_EventHandler(object sender, EventArgs e)
        {


            FastTable table = FastTable;
            // A missing or column-less result is left untouched, and no listening starts.
            if (table != null && table.Columns.Count > 0)
            {
                FastUtil.RenameCaption(table, "Grantor", Util.Global.GetString(typeof(UddtGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(table, "Grantee", Util.Global.GetString(typeof(UddtGrantsTrl), "Grantee"));

                FastUtil.HideColumn(table, "GranteeType");
                FastUtil.HideColumn(table, "Privilege");
                // Each new column is inserted right after the hidden column it is derived from;
                // for example, with PermissionState at index 5, Grant lands at 6, With Grant at 7
                // and Deny at 8.
                int nPrivilegeIndex = table.Columns.IndexOf("Privilege");
                nPrivilegeIndex++;
                table.Columns.Insert(nPrivilegeIndex, new FastData.FastColumn("PrivilegeStr", typeof(System.String)));
                FastUtil.RenameCaption(table, "PrivilegeStr", Util.Global.GetString(typeof(UddtGrantsTrl), "Privilege"));

                FastUtil.HideColumn(table, "PermissionState");
                nPrivilegeIndex = table.Columns.IndexOf("PermissionState");
                nPrivilegeIndex++;
                table.Columns.Insert(nPrivilegeIndex, new FastData.FastColumn("Grant", typeof(System.Boolean)));
                FastUtil.RenameCaption(table, "Grant", Util.Global.GetString(typeof(UddtGrantsTrl), "Grant"));
                nPrivilegeIndex++;
                table.Columns.Insert(nPrivilegeIndex, new FastData.FastColumn("With Grant", typeof(System.Boolean)));
                FastUtil.RenameCaption(table, "With Grant", Util.Global.GetString(typeof(UddtGrantsTrl), "With Grant"));
                nPrivilegeIndex++;
                table.Columns.Insert(nPrivilegeIndex, new FastData.FastColumn("Deny", typeof(System.Boolean)));
                FastUtil.RenameCaption(table, "Deny", Util.Global.GetString(typeof(UddtGrantsTrl), "Deny"));

                foreach (FastData.FastRow row in table.Rows)
                {
                    // Display values are converted from the hidden raw columns, which the casts
                    // require to hold strings.
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }

                // Only data wrapped by EncapsulateData as DBObjectLiveCacheWithListener can
                // listen; it listens on the connection's common paths for this trl's location.
                DBObjectLiveCacheWithListener livecacheRefresh = this.GetLiveCache() as DBObjectLiveCacheWithListener;
                if (livecacheRefresh != null)
                {
                    List<string> filteredPaths = Utils.CommonListenPaths(this.Connection);
                    livecacheRefresh.StartListen(filteredPaths.ToArray(), this.Location);
                }
            }
        }

        protected override Object EncapsulateData(Object data)
        {
            // Wraps every query result so that QueryDone can find the listener-capable cache.
            return new DBObjectLiveCacheWithListener(this, data);
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Reuses or creates the grid through BaseGridViewControl.CheckControl and binds it to
            // the trl.
            BaseGridViewControl gridControl = BaseGridViewControl.CheckControl(trl, oldControl, null);
            gridControl.Trl = trl;
            return gridControl;
        }

        public static void Init()
        {
            // Registers the SQL Server query together with an Azure variant, under the platform
            // and version keys shown.
            uddtGrantsSql = new Quest.Toad.Db.Sql(typeof(UddtGrantsTrl), "UddtGrants", "List Uddt Grants", Query.Uddts.UddtGrants2005, "SqlServer", "9.0");
            uddtGrantsSql.Add(Query.Uddts.AzureUddtGrants1_0, "SqlAzure", "10.25");
        }
    }
}
