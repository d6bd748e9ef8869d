/*
 * Lists the roles of one database and turns each row into a child RoleTrl flagged as fixed or
 * application role. The database name sits in the Schema part of the location, which
 * GetRoleListTrlLocation fills. The constructor then passes it to the query as @DatabaseName. Init
 * must run before any instance is made, because the constructor copies the static query set. The
 * static helpers first check database access with DatabaseAccessVerifyTrl. When access is denied
 * they return an empty result without running a query. Otherwise they enumerate the children, all
 * roles or only database or application roles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    public sealed class RoleListTrl : SSFilteredSqlTrl,
                                      ITrlImages,
                                      ITrlHelpTopic,
                                      ITrlType,
                                      ITrlExtraColumnsAvailable
    {
        /// <summary>
        /// Filled only by Init and shared by all instances; null until Init runs.
        /// </summary>
        internal static Sql roleListSql;

        /// <summary>
        /// Constructs an object representing the list of roles of a database.
        /// </summary>
        public RoleListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Sql = roleListSql;

            // Parser.Schema holds the database name, so a location built without a database sends
            // a null parameter.
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)
            };
        }

        public override string Name
        {
            get { return Common.Strings.GetLocalizedName("Roles"); }
        }

        public override string Description
        {
            get
            {
                // With no database in the location, the base description is used. Otherwise it is
                // the list name followed by the database, for example "Roles Sales".
                if (Parser.Schema == null)
                {
                    return base.Description;
                }

                return Global.GetString(typeof(RoleListTrl), "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            // Unlike logins, the role name goes into DatabaseObject, because Schema already holds
            // the database name; GetRoleNameList reads it back from there.
            parser.DatabaseObject = (string)row["Name"];

            RoleTrlData roleData = new RoleTrlData(this.Connection);
            roleData.IsFixedRole = (bool)row["IsFixedRole"];

            // IsAppRole is read only on "SqlServer" connections. On other types such as SqlAzure
            // it keeps whatever value RoleTrlData starts with.
            if (this.Connection.Type == "SqlServer")
            {
                roleData.IsAppRole = (bool)row["IsAppRole"];
            }

            return new RoleTrl(parser.Trl, Connection, roleData);
        }

        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> columns = new List<TrlExtraColumn>();

                // Only the major version decides the columns: 9 and later use
                // create_date/modify_date, earlier versions createdate/updatedate.
                if (Connection.Version.Major >= 9)
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(RoleListTrl), "Creation Date"), "create_date", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(RoleListTrl), "Modification Date"), "modify_date", false));
                }
                else
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(RoleListTrl), "Creation Date"), "createdate", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(RoleListTrl), "Modification Date"), "updatedate", false));
                }

                return columns;
            }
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

        public bool InSchema
        {
            // Roles belong to a database, so the node is placed inside the database's "Security"
            // folder.
            get { return true; }
        }

        public string ParentDescription
        {
            get { return Global.GetString(typeof(RoleListTrl), "Security"); }
        }

        public string SubFolder
        {
            get { return null; }
        }

        public string HelpTopic
        {
            get { return "2051"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        /// <summary>
        /// Registers the SQL Server "8.0" and "9.0" queries and the SqlAzure "10.25" query that the
        /// shared Sql object chooses from.
        /// </summary>
        public static void Init()
        {
            roleListSql = new Sql(typeof(RoleListTrl),
                                          "ListRoles", "List Roles",
                                          Query.Roles.RoleList2K, "SqlServer", "8.0");

            roleListSql.Add(Query.Roles.RoleList2005, "SqlServer", "9.0");

            roleListSql.Add(Query.Roles.AzureRoleList1_0, "SqlAzure", "10.25");
        }

        public static string GetRoleListTrlLocation(IConnection conn, string database)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "ROLE";
            // The database name is stored as the location's Schema, which the constructor later
            // reads for @DatabaseName.
            parser.Schema = database;
            return parser.Trl;
        }

        public static RoleListTrl GetRoleListTrl(IConnection conn, string database)
        {
            return new RoleListTrl(GetRoleListTrlLocation(conn, database), conn);
        }

        /// <summary>
        /// Returns the role list from the specified database
        /// </summary>
        public static List<string> GetRoleNameList(IConnection conn, string database)
        {
            List<string> l = new List<string>();
            // If the connection cannot reach the database, no query runs and an empty list is
            // returned.
            if (DatabaseAccessVerifyTrl.VerifyAccess(conn, database))
            {
                RoleListTrl t = new RoleListTrl(GetRoleListTrlLocation(conn, database), conn);

                foreach (ITrl trl in t.GetTrls())
                {
                    l.Add(trl.Parser.DatabaseObject);
                }
            }

            return l;
        }

        /// <summary>
        /// Get the list of the roles defined for this connection database
        /// </summary>
        /// <param name="conn">Toad connection</param>
        /// <param name="database">Database to collect the roles from</param>
        public static TrlCollection GetDBRoleList(IConnection conn, string database)
        {
            TrlCollection trlCol = new TrlCollection();
            if (DatabaseAccessVerifyTrl.VerifyAccess(conn, database))
            {
                RoleListTrl t = new RoleListTrl(GetRoleListTrlLocation(conn, database), conn);

                // The foreach casts each child to RoleTrl, which holds because CreateTrl makes
                // only RoleTrl objects.
                foreach (RoleTrl trl in t.GetTrls())
                {
                    // Keeps only roles that are not application roles; GetAppRoleList keeps the
                    // rest. Together the two split the full list with no overlap.
                    if (trl.AppRole == false)
                    {
                        trlCol.Add(trl);
                    }
                }
            }
            return trlCol;
        }

        public static TrlCollection GetAppRoleList(IConnection conn, string database)
        {
            TrlCollection trlCol = new TrlCollection();
            if (DatabaseAccessVerifyTrl.VerifyAccess(conn, database))
            {
                RoleListTrl t = new RoleListTrl(GetRoleListTrlLocation(conn, database), conn);

                foreach (RoleTrl trl in t.GetTrls())
                {
                    if (trl.AppRole)
                    {
                        trlCol.Add(trl);
                    }
                }
            }
            return trlCol;
        }
    }
}
