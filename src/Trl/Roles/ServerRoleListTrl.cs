using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    /// <summary>
    /// Lists the server's roles, fixed and user-defined. Each row gives a ServerRoleTrl whose Schema
    /// holds the role name; the IsFixedRole column (1 or 0) is passed on so the role does not query
    /// it again.
    /// </summary>
    public sealed class ServerRoleListTrl : SSFilteredSqlTrl,
                                            ITrlImages,
                                            ITrlHelpTopic,
                                            ITrlType
    {
        internal static Sql serverRoleListSql;

        public ServerRoleListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Sql = serverRoleListSql;
        }

        public override string Name
        {
            get { return Common.Strings.GetLocalizedName("Server Roles"); }
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            return CreateTrl(row, Connection);
        }

        /// <summary>
        /// The filter text begins with WHERE.
        /// </summary>
        protected override string FilterString
        {
            get { return "WHERE"; }
        }

        public int ImageIndex
        {
            get { return 104; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        public string HelpTopic
        {
            get { return "2051"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            get { return Common.Strings.GetLocalizedName("Server Security"); }
        }

        public string SubFolder
        {
            get { return null; }
        }

        /// <summary>
        /// The 2000 query serves 8.0, the 2005 query 9.0 and the 2012 query, which also lists
        /// user-defined server roles, 11.0.
        /// </summary>
        public static void Init()
        {
            serverRoleListSql = new Sql(typeof(ServerRoleListTrl), "ServerRoleList",
                "Display Server Role List",
                Query.Roles.ServerRoleList2K, "SqlServer", "8.0");
            serverRoleListSql.Add(Query.Roles.ServerRoleList2005, "SqlServer", "9.0");
            serverRoleListSql.Add(Query.Roles.ServerRoleList2012, "SqlServer", "11.0");
        }

        /// <summary>
        /// Builds the ServerRoleTrl of one row of the list: the Name column is the role name and
        /// IsFixedRole (1 for a fixed role) is handed to the role.
        /// </summary>
        public static ITrl CreateTrl(FastRow row, IConnection conn)
        {
            string roleName = (string)row[ConstStrings.SqlTrlColumnName_Name];
            string location = ServerRoleTrl.GetTrlLocation(roleName, conn);
            object isFixedRole = row["IsFixedRole"];
            if (isFixedRole == null || isFixedRole is DBNull)
            {
                return new ServerRoleTrl(location, conn);
            }
            return new ServerRoleTrl(location, conn, Convert.ToInt32(isFixedRole) == 1);
        }

        public static string GetTrlLocation(IConnection conn)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "SERVERROLE";
            return parser.Trl;
        }

        public static ServerRoleListTrl GetTrl(IConnection conn)
        {
            return new ServerRoleListTrl(GetTrlLocation(conn), conn);
        }
    }
}
