/*
 * Represents a database role. It loads app-role and fixed-role flags with a version-specific
 * query, picks its child nodes from those flags and the connection type and version, and writes
 * drop statements. Init must run before GenerateData is used, because it creates the shared
 * roleSql with statements for SqlServer 8.0 and 9.0 and for SqlAzure 10.25. GenerateData fills a
 * RoleTrlData and EncapsulateData wraps it in a RoleCache. AppRole and FixedRole read the flags
 * back through InternalData, and GetListOfTrls and GetDropSql depend on them. Clone copies the
 * cached data when a locked cache holds some.
 */
using System;
using System.Data;
using System.Data.Common;

using Quest.Toad.Processing;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Filter;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    public sealed class RoleTrl : LhsObjectTrl, ICloneable, ITrlDrop, ITrlSource
    {
        #region Internally generated data properties
        /// <summary>
        /// Stays null until Init runs, and is shared by all role nodes.
        /// </summary>
        private static Sql roleSql;

        public RoleTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }

        /// <summary>
        /// Seeds the cache with data that is already loaded, which is how Clone carries the flags
        /// over.
        /// </summary>
        public RoleTrl(string trl, IConnection conn, RoleTrlData data)
            : this(trl, conn)
        {
            CacheData(data);
        }

        #endregion

        #region Live Tree Node: ITrl members

        protected override TrlCollection GetListOfTrls()
        {
            // The same help file and keyword pair goes to both the object permissions node and the
            // grants node.
            string helpFile = "TS20.chm";
            string helpKeyWord = "2051";

            TrlCollection list = new TrlCollection();

            list.Add(new RolePropertiesTrl(Location + "/PROPERTIES", Connection));
            // Application roles get no members node.
            if (!AppRole)
            {
                list.Add(new RoleMembersTrl(Location + "/ROLEMEMBERS", Connection));
            }
            // Schemas-owned and grants nodes appear for SqlAzure connections, or for SqlServer at
            // major version 9 and up. Privileges appear only for SqlServer fixed roles, and
            // extended properties only for SqlServer 9 and up.
            if ((Connection.Type == "SqlAzure") ||
                ((Connection.Type == "SqlServer") && (Connection.Version.Major >= 9)))
            {
                list.Add(new RoleSchemasOwnedTrl(Location + "/ROLESCHEMASOWNED", Connection));
            }
            if ((Connection.Type == "SqlServer") && FixedRole)
            {
                list.Add(new RolePrivilegesTrl(Location + "/PRIVILEGES", Connection));
            }

            list.Add(new ObjectPermissionsTrl(Location + "/OBJPERMISSIONS", Connection, helpFile, helpKeyWord));
            
            if ((Connection.Type == "SqlAzure") ||
                ((Connection.Type == "SqlServer") && (Connection.Version.Major >= 9)))
            {
                // SQL Server 2000 doesn't have sys.database_principal_permissions for us to grab from
                list.Add(new PrincipalGrantsTrl(Location + "/GRANTS", Connection, helpFile, helpKeyWord));
            }

            if ((Connection.Type == "SqlServer") && (Connection.Version.Major >= 9)) // SQL 2005 or above
            {
                // Extended property support added in SQL Server 2005 
                list.Add(new RoleExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
            }
            
            list.Add(new RoleObjectScriptTrl(Location + "/SCRIPT", Connection));
            return list;
        }

        protected override int GetImageIndex()
        {
            return 104;
        }

        protected override object EncapsulateData(object data)
        {
            return new RoleCache(this, data);
        }

        protected override object GenerateData
        {
            get
            {
                // Busy is disposed when the block ends, also when the query throws.
                using (Busy busy = new Busy())
                {
                    RoleTrlData data = new RoleTrlData(Connection);

                    if (Connection.Type == "SqlAzure")
                    {
                        // On SqlAzure the query runs on an explicitly acquired connection that is
                        // first switched to the role's database. The lock spans both the switch
                        // and the query, and the finally block releases the connection even if
                        // either step throws.
                        IDbConnection conn = Connection.Db();
                        try
                        {
                            lock (((Connection)Connection).SyncObject(conn))
                            {
                                Connection.ChangeSchema(conn, Parser.Schema);
                                using (IDataReader reader = Connection.Query(conn, roleSql.String(Connection), Name))
                                {
                                    if (reader.Read())
                                    {
                                        // On this path, column 0 holds the fixed-role flag.
                                        data.IsFixedRole = (bool)reader.GetValue(0);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Connection.Release(conn);
                        }
                    }
                    else // Not AzureSQL so must be SQl Server
                    {
                        // Other connections pass the database and role name as parameters; column
                        // 0 is the app-role flag and column 1 the fixed-role flag. If no row comes
                        // back, both flags keep RoleTrlData's initial values.
                        using (IDataReader reader = Connection.Query(roleSql.String(Connection), Parser.Schema, Name))
                        {
                            if (reader.Read())
                            {
                                data.IsAppRole = (bool)reader.GetValue(0);
                                data.IsFixedRole = (bool)reader.GetValue(1);
                            }
                        }
                    }
                    return data;
                }
            }
        }

        /// <summary>
        /// Casts the base Data to RoleTrlData; AppRole and FixedRole read through this cast.
        /// </summary>
        private RoleTrlData InternalData { get { return (RoleTrlData)Data; } }

        public override string Description
        {
            get
            {
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}", 
                    Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("DB Role"), 
                    Parser.Schema, 
                    Parser.DatabaseObject);
            }
            // Assignments are ignored, so the text is always rebuilt from the locator.
            set { }
        }

        public bool AppRole { get { return InternalData.IsAppRole; } }
        public bool FixedRole { get { return InternalData.IsFixedRole; } }

        #endregion

        #region Implementation of ICloneable

        object ICloneable.Clone()
        {
            RoleTrl trlClone = null;
            // The cache stays locked while its data is cloned and is released in the finally
            // block. Without a cache, or without data in it, a fresh node with no preloaded data
            // is returned.
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (cache != null)
            {
                try
                {
                    if (cache.Data != null)
                    {
                        RoleTrlData data = InternalData.Clone() as RoleTrlData;
                        trlClone = new RoleTrl(Parser.Trl, Connection, data);
                    }
                }
                finally
                {
                    cache.Release();
                }
            }
            if (trlClone == null)
            {
                return new RoleTrl(Location, Connection);
            }
            return trlClone;
        }

        #endregion

        #region Implementation of ITrlDrop

        string ITrlDrop.GetDropSql(object options)
        {
            if(Connection.Version.Major >= 9)
            {
                // An app role named a]b on major version 10 gives DROP APPLICATION ROLE [a]]b];.
                // The closing bracket is doubled so the name stays inside the brackets.
                return string.Format("DROP {0}ROLE [{1}];\n", 
                    (AppRole ? "APPLICATION " : string.Empty), 
                    (Parser.DatabaseObject.Replace("]", "]]")));     
            }
            else
            {
                // An ordinary role named r'1 on version 8 gives EXEC sp_droprole @rolename =
                // N'r''1';. The quote is doubled so the name stays inside the N'' literal.
                return string.Format("EXEC sp_drop{0}role @rolename = N'{1}';\n",
                    (AppRole ? "app" : string.Empty),    
                    (Parser.DatabaseObject.Replace("'", "''")));
            }
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region Public TRL creator

        public static void Init()
        {
            // The first statement goes in through the Sql constructor, and Add registers the
            // others against their connection type and version.
            roleSql = new Sql(typeof(RoleTrl), "RoleSql", "Get additional information about role", Quest.Toad.SqlServer.Query.Roles.Role2K, "SqlServer", "8.0");
            roleSql.Add(Quest.Toad.SqlServer.Query.Roles.Role2005, "SqlServer", "9.0");
            roleSql.Add(Quest.Toad.SqlServer.Query.Roles.AzureRole1_0, "SqlAzure", "10.25");
        }

        public static string GetRoleTrlLocation(IConnection connection, string database,
            string roleName)
        {
            // Uses the connection's TypeTrl as the base, then sets the ROLE type, the database and
            // the role name.
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "ROLE";
            parser.Schema = database;
            parser.DatabaseObject = roleName;
            return parser.Trl;
        }

        public static RoleTrl GetRoleTrl(IConnection connection, string database,
            string roleName)
        {
            return new RoleTrl(GetRoleTrlLocation(connection, database, roleName), connection);
        }
        
        #endregion
        #region ITrlSource Members

        public string Source
        {
            get
            {
                // Both Source and RecreateSource come from the role's script node at this
                // location. Source uses options derived from this node, and RecreateSource uses
                // the shared recreate options.
                RoleObjectScriptTrl trl = RoleObjectScriptTrl.GetRoleObjectScriptTrl(Location, Connection);
                return trl.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

		public string RecreateSource
		{
			get
			{
                RoleObjectScriptTrl trl = RoleObjectScriptTrl.GetRoleObjectScriptTrl(Location, Connection);
                return trl.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}

		#endregion
    }
}
