/*
 * Shows the server-level permissions of one login in a grid. After the query completes, the
 * handler relabels columns and hides the raw Privilege and PermissionState codes. It then inserts
 * readable columns beside them: PrivilegeStr after Privilege, and Grant, With Grant and Deny after
 * PermissionState, filling each row from those codes. The data is wrapped in a listener-capable
 * live cache told to watch the login list, server role list, server and database list locators.
 * Init supplies only a SqlServer 9.0 query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    internal sealed class LoginGrantsTrl : ShowTrl
    {
        static private Sql loginGrantsSql;

        public LoginGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Logins\Define_Login_Properties.htm";
            this.Name = Strings.GetLocalizedName("Permissions");
            this.Sql = loginGrantsSql;
            // The login name is taken from the locator's schema slot.
            this.Parameters = new object[] { new SqlParameter("@Name", Parser.Schema) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }


        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable t = base.FastTable;
            if (t != null && t.Columns.Count > 0)
            {
                t.BeginLoadData();
                FastUtil.RenameCaption(t, "Grantor", Global.GetString(typeof(LoginGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(t, "Grantee", Global.GetString(typeof(LoginGrantsTrl), "Grantee"));
                FastUtil.HideColumn(t, "GranteeType");
                FastUtil.HideColumn(t, "Privilege");
                // Each new column goes at the source column's index plus one; for example,
                // Privilege at index 3 places PrivilegeStr at 4.
                int columnPosition = t.Columns.IndexOf("Privilege");
                t.Columns.Insert(++columnPosition, new FastColumn("PrivilegeStr", typeof(System.String)));
                FastUtil.RenameCaption(t, "PrivilegeStr", Global.GetString(typeof(LoginGrantsTrl), "Privilege"));
                FastUtil.HideColumn(t, "PermissionState");
                columnPosition = t.Columns.IndexOf("PermissionState");
                t.Columns.Insert(++columnPosition, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(t, "Grant", Global.GetString(typeof(LoginGrantsTrl), "Grant"));
                // columnPosition keeps increasing, so With Grant follows Grant and Deny follows
                // With Grant, all after PermissionState.
                t.Columns.Insert(++columnPosition, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(t, "With Grant", Global.GetString(typeof(LoginGrantsTrl), "With Grant"));
                t.Columns.Insert(++columnPosition, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(t, "Deny", Global.GetString(typeof(LoginGrantsTrl), "Deny"));
                foreach (FastRow r in t.Rows)
                {
                    // The casts assume Privilege and PermissionState hold non-null strings in
                    // every row.
                    r["PrivilegeStr"] = Utils.GetPermissionName((string)r["Privilege"], this);
                    r["Grant"] = Utils.GetGrantState((string)r["PermissionState"]);
                    r["With Grant"] = Utils.GetWithGrantState((string)r["PermissionState"]);
                    r["Deny"] = Utils.GetDenyState((string)r["PermissionState"]);
                }

                // The cast gives null if the cache is not the listener type created by
                // EncapsulateData; in that case no dependencies are registered.
                var live = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (live != null)
                {
                    var loginDependencyTrls = new System.Collections.Generic.List<string>();
                    loginDependencyTrls.Add(LoginListTrl.GetLoginListTrlLocation(Connection));
                    loginDependencyTrls.Add(Roles.ServerRoleListTrl.GetTrlLocation(Connection));
                    loginDependencyTrls.Add(ServerProperties.ServerTrl.GetTrlLocation(Connection));
                    loginDependencyTrls.Add(Databases.DatabaseListTrl.GetDatabaseListTrlLocation(Connection));
                    // The four dependency locators are registered against this locator's Location.
                    live.StartListen(loginDependencyTrls.ToArray(), Location);
                }
                
                // BeginLoadData and EndLoadData bracket all column and row changes, including the
                // listener setup in between.
                t.EndLoadData();
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The old control is passed to CheckControl, and the grid it returns is pointed at
            // this locator.
            var C = BaseGridViewControl.CheckControl(trl, oldControl);
            C.Trl = trl;
            return C;
        }

        public static void Init()
        {
            loginGrantsSql = new Sql(typeof(LoginGrantsTrl), "LoginGrants", "List Login Grants", Query.Logins.LoginGrants2005, "SqlServer", "9.0");
        }
    }
}
