/*
 * Shows the members of one server role in a grid and also returns them as names or as trls of the
 * logins and roles they refer to. GetTrlLocation carries the role name in the Schema segment, and
 * the query receives it as @Name. After the query completes, the Name column caption is localized
 * and the Type column is hidden. CreateChildTrl keeps each row's Type in the child's Extra
 * segment, and GetDependences reads it back there to choose between ServerRoleTrl and LoginTrl.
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
    public sealed class ServerRoleMembersTrl : ShowListTrl {
        static Sql serverRoleMembersSql;

        public ServerRoleMembersTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl) {
            HelpFile = "TS20.chm";
            HelpTopic = "2051";

            Name = Strings.GetLocalizedName("Role Members");

            Sql = serverRoleMembersSql;

            // Parser.Schema holds the role name that GetTrlLocation put there.
            Parameters = new object[] { new SqlParameter("@Name", Parser.Schema) };
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        void QueryDone_EventHandler(object sender, EventArgs e) {
            FastTable fastTable = FastTable;
            // Skips a null table and a table without columns, so the caption and hide calls never
            // run against an empty result.
            if ((fastTable != null) && (fastTable.Columns.Count > 0)) {
                fastTable.BeginLoadData();

                FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(ServerRoleMembersTrl), "Name"));

                // Type is only hidden from the grid and stays in the row, where CreateChildTrl
                // reads it.
                FastUtil.HideColumn(fastTable, "Type");
                fastTable.EndLoadData();
            }
        }

        new public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl) {
            Toad.Norlera.BaseGridViewControl control = Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, null);
            ((Toad.Norlera.NorleraUserControl)control).Trl = trl;
            return control;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row) {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "SERVERROLE";
            parser.Schema = parent.Parser.Schema;
            parser.DatabaseObject = (string)row["Name"];
            // Extra[2] keeps the row's Type code for GetDependences, and the child's Name is the
            // member name.
            parser.Extra = new string[] { string.Empty, "SERVERROLE-MEMBER", (string)row["Type"] };
            return new BaseTrl(parser.Trl, parent.Connection) { Name = parser.DatabaseObject };
        }

        /// <summary>
        /// Registers the 9.0 query and adds a separate query text for 8.0.
        /// </summary>
        public static void Init() {
            serverRoleMembersSql = new Sql(typeof(ServerRoleMembersTrl), "ServerRoleMembers",
                                           "List Server Role Members", Query.Roles.ServerRoleMembers2005, "SqlServer", "9.0");
            serverRoleMembersSql.Add(Query.Roles.ServerRoleMembers2K, "SqlServer", "8.0");
        }

        /// <summary>
        /// This list is built from each child's Parser.DatabaseObject, which CreateChildTrl sets to
        /// the member name.
        /// </summary>
        public List<string> RoleMembersList {
            get {
                List<string> list = new List<string>();
                foreach (ITrl trl in GetTrls()) {
                    list.Add(trl.Parser.DatabaseObject);
                }
                return list;
            }
        }

        public TrlCollection GetDependences() {
            TrlCollection trls = new TrlCollection();
            foreach (ITrl trl in GetTrls()) {
                string type = trl.Parser.Extra[2];
                string member = trl.Parser.DatabaseObject;
                // Trims and upper-cases the code, so " r " counts as a role. Every other code, an
                // empty one included, is resolved as a login.
                if (type.Trim().ToUpper() == "R") {
                    ServerRoleTrl t = ServerRoleTrl.GetTrl(Connection, member);
                    trls.Add(t);
                } else {
                    Logins.LoginTrl t = Logins.LoginTrl.GetTrl(Connection, member);
                    trls.Add(t);
                }
            }
            return trls;
        }


        public static string GetTrlLocation(IConnection connection, string roleName) {
            string path = new TrlParser(connection.TypeTrl) { Type = "SERVERROLE", Schema = roleName }.Trl;
            // Example: role sysadmin gives the SERVERROLE trl with Schema sysadmin, followed by
            // /SERVERROLE-MEMBER.
            return path + "/" + "SERVERROLE-MEMBER";
        }

        public static ServerRoleMembersTrl GetTrl(IConnection connection, string roleName) {
            string trlPath = GetTrlLocation(connection, roleName);
            ServerRoleMembersTrl trl = new ServerRoleMembersTrl(trlPath, connection);
            return trl;
        }
    }
}
