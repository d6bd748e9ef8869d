/*
 * Loads the server roles that a given role belongs to and turns each result row into a child node.
 * The constructor binds the role name from the path to the query and hooks a handler that, once
 * the query is done, relabels the Name column and hides Type. CreateChildTrl stores each row's
 * Type in the child path. GetDependences reads that Type back to choose between a role node and a
 * login node. Init must run before any instance is built, because the constructor takes the shared
 * query it sets.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Roles {
    /// <summary>
    /// Lists the server roles that one server role belongs to. The role name is carried in the path's
    /// Schema part.
    /// </summary>
    public sealed class ServerRoleMembershipsTrl : ShowListTrl {
        /// <summary>
        /// Shared by every instance and assigned only in Init; it stays null until Init runs.
        /// </summary>
        static Sql serverRoleMembershipsSql;

        public ServerRoleMembershipsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl) {
            HelpFile = "TS20.chm";
            HelpTopic = "2051";

            Name = Strings.GetLocalizedName("Role Memberships");

            Sql = serverRoleMembershipsSql;

            // GetTrlLocation puts the role name into Schema, and this binds it to @Name.
            Parameters = new object[] { new SqlParameter("@Name", Parser.Schema) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        void QueryDone_EventHandler(object sender, EventArgs e) {
            FastTable fastTable = FastTable;
            // Skips the reshaping when nothing came back or the table has no columns yet.
            if ((fastTable != null) && (fastTable.Columns.Count > 0)) {
                fastTable.BeginLoadData();

                FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(ServerRoleMembershipsTrl), "Name"));

                // Type is hidden rather than removed, because CreateChildTrl still reads
                // row["Type"] for each child.
                FastUtil.HideColumn(fastTable, "Type");
                fastTable.EndLoadData();
            }
        }

        new public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl) {
            Toad.Norlera.BaseGridViewControl control = Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row) {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "SERVERROLE";
            // The child keeps the parent's Schema, the role whose memberships are listed, while
            // DatabaseObject names the containing role.
            parser.Schema = parent.Parser.Schema;
            parser.DatabaseObject = (string)row["Name"];
            // The containing role's type is stored in Extra[2], where GetDependences and the role
            // editor read it back.
            parser.Extra = new string[] { string.Empty, "SERVERROLE-MEMBERSHIP", (string)row["Type"] };
            // The node's display name is the containing role's name.
            return new BaseTrl(parser.Trl, parent.Connection) { Name = parser.DatabaseObject };
        }

        public static void Init() {
            serverRoleMembershipsSql = new Sql(typeof(ServerRoleMembershipsTrl), "ServerRoleMemberships",
                                           "List Server Role Memberships", Query.Roles.ServerRoleMemberships2005, "SqlServer", "9.0");
            serverRoleMembershipsSql.Add(Query.Roles.ServerRoleMemberships2K, "SqlServer", "8.0");
        }

        public TrlCollection GetDependences() {
            TrlCollection trls = new TrlCollection();
            foreach (ITrl trl in GetTrls()) {
                string type = trl.Parser.Extra[2];
                string member = trl.Parser.DatabaseObject;
                // A type code of "R" (case and padding ignored) marks a server role; a role can
                // only belong to roles, but the type is checked the same way as for members.
                if (type.Trim().ToUpper() == "R") {
                    trls.Add(ServerRoleTrl.GetTrl(Connection, member));
                } else {
                    // Any other code, empty included, resolves to a login of that name.
                    trls.Add(Logins.LoginTrl.GetTrl(Connection, member));
                }
            }
            return trls;
        }


        public static string GetTrlLocation(IConnection connection, string roleName) {
            // For example, role "sysadmin" gives the SERVERROLE path with Schema "sysadmin",
            // followed by "/SERVERROLE-MEMBERSHIP".
            string path = new TrlParser(connection.TypeTrl) { Type = "SERVERROLE", Schema = roleName }.Trl;
            return path + "/" + "SERVERROLE-MEMBERSHIP";
        }

        public static ServerRoleMembershipsTrl GetTrl(IConnection connection, string roleName) {
            return new ServerRoleMembershipsTrl(GetTrlLocation(connection, roleName), connection);
        }
    }
}
