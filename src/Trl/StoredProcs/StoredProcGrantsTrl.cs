/*
 * Lists the permissions granted on one stored procedure and reshapes the raw result into a table
 * that is easy to read in a grid. Init stores the query text for each server platform and version
 * in a static Sql shared by every instance, so Init has to run before the constructor copies that
 * Sql and binds the database, procedure and owner taken from the parsed location. When the query
 * finishes, the handler hides the coded Privilege and PermissionState columns, adds readable text
 * and checkbox columns beside them, and fills those columns row by row. It then starts the live
 * cache listening. CreateControl supplies the grid that shows the result.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using System.Data.SqlClient;
using Quest.Toad.Util;
using Quest.FastData;


namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    #region << StoredProcGrantsTrl class >>

    /// <summary>
    /// Encapsulates a list of stored proc grants.
    /// </summary>
    internal sealed class StoredProcGrantsTrl : SSShowTrl
    {
        /// <summary>
        /// Stays null until Init runs, and every instance reads the same value.
        /// </summary>
        private static Sql storedProcGrantsSql;

        public StoredProcGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Stored_Procedures\\Stored_Procs.htm";

            Name = Strings.GetLocalizedName("Permissions");

            // set the SQL statement and parameters
            Sql = storedProcGrantsSql;

            // All three values come from the parsed location, with Schema used as the database
            // name. Extra must hold at least two entries, because index 1 is read as the owner.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), 
										new SqlParameter("@Name", Parser.DatabaseObject), 
										new SqlParameter("@Owner", Parser.Extra[1]) };

            // assign Query Done event handler
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // A missing table or one with no columns skips every caption change, column insert and
            // listener start below.
            if (table != null && table.Columns.Count > 0)
            {
                FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(StoredProcGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(StoredProcGrantsTrl), "Grantee"));
                FastUtil.HideColumn(table, "GranteeType");

                // make Privilege readable
                FastUtil.HideColumn(table, "Privilege");
                int index = table.Columns.IndexOf("Privilege");
                // The pre-increment places the new column right after Privilege, so if Privilege
                // sits at index 3, PrivilegeStr goes to index 4.
                table.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(StoredProcGrantsTrl), "Privilege"));

                // make GrantState readable, default hide the existing column
                FastUtil.HideColumn(table, "PermissionState");

                // add grant, with grant, and deny columns
                index = table.Columns.IndexOf("PermissionState");
                // Index is advanced before each insert so the three flags follow PermissionState
                // in order. With PermissionState at 6, Grant lands at 7, With Grant at 8 and Deny
                // at 9.
                table.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(StoredProcGrantsTrl), "Grant"));

                table.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(StoredProcGrantsTrl), "With Grant"));

                table.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(StoredProcGrantsTrl), "Deny"));

                // fill interpreted data
                foreach (FastRow row in table.Rows)
                {
                    // Each derived cell is computed from a hidden source cell in the same row. The
                    // casts expect Privilege and PermissionState to hold strings.
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }

                // register all connections
                if (GetLiveCache() is DBObjectLiveCacheWithListener)
                {
                    var cacheListener = GetLiveCache() as DBObjectLiveCacheWithListener;
                    cacheListener.StartListen(Utils.CommonListenPaths(Connection).ToArray(), Location);
                }
            }
        }

        protected override object EncapsulateData(object data)
        {
            // Wraps each query result in a listener cache bound to this node, which the QueryDone
            // handler later checks for and tells to listen.
            return new DBObjectLiveCacheWithListener(this, data);
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl EEshowGridView = BaseGridViewControl.CheckControl(trl, oldControl, null);
            EEshowGridView.Trl = trl;
            return EEshowGridView;
        }

        public static void Init()
        {
            // The SqlServer 8.0 query goes in first. The Add calls then register separate queries
            // for SqlServer 9.0 and SqlAzure 10.25.
            storedProcGrantsSql = new Sql(typeof(StoredProcGrantsTrl),
                        "StoredProcGrants", "List Stored Procedure Grants", Query.StoredProcs.StoredProcGrants2K, "SqlServer", "8.0");
            storedProcGrantsSql.Add(Query.StoredProcs.StoredProcGrants2005, "SqlServer", "9.0");
            storedProcGrantsSql.Add(Query.StoredProcs.AzureStoredProcGrants1_0, "SqlAzure", "10.25");
        }

    }

    #endregion

}
