/*
 * Represents one server role as a tree object. The role name is the schema part of the location
 * and doubles as the display name. Child nodes depend on server version, and whether the role is
 * fixed is either given at construction or looked up once from its properties node and then kept.
 * The drop script removes every member before dropping the role. Dependencies in each direction
 * come from the members and memberships child nodes.
 */
namespace Quest.Toad.SqlServer.Trl.Roles {
	using System;
    using System.Text;
    using Quest.Toad.Cache;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Represents a server role.
    /// </summary>
    public sealed class ServerRoleTrl : LhsObjectTrl, ITrlDrop, ICloneable, ITrlDependencies
    {
        #region Private Fields
        /// <summary>
        /// Null until known; it is set by the three-argument constructor or by the first read of
        /// IsFixedRole.
        /// </summary>
        private bool? _isFixedRole;
        #endregion

        #region Constructors
        public ServerRoleTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Name = this.Parser.Schema;
        }

        public ServerRoleTrl(string trl, IConnection conn, bool isFixedRole)
            : this(trl, conn)
        {
            _isFixedRole = isFixedRole;
        }
        #endregion

        #region Abstract Members Implementation
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();

            // Only the major version is compared. For example, a 10.x server outside Azure gets
            // properties, dependencies, object permissions and grants, but no script node, which
            // needs 11.
            if (Connection.Version.Major >= 9)
                list.Add(new ServerRolePropertiesTrl(this.Location + "/PROPERTIES", Connection));

            list.Add(new ServerRoleDependencyTrl(this.Location + "/FULLDEPENDENCES", Connection));

            if (Connection.Version.Major >= 9 && !Utils.IsAzure(Connection)) {
                list.Add(new ObjectPermissionsTrl(this.Location + "/OBJPERMISSIONS", Connection, string.Empty, string.Empty));
                list.Add(new ServerRoleGrantsTrl(this.Location + "/GRANTS", Connection));
            }

            if (Connection.Version.Major >= 11)
                list.Add(new ServerRoleObjectScriptTrl(this.Location + "/SCRIPT", Connection));

            return list;
        }
        protected override int GetImageIndex()
        {
            // Reading IsFixedRole here can trigger the properties lookup when the value was not
            // supplied at construction.
            return this.IsFixedRole ? 104 : 775;
        }

        public override bool InSchema {
            get { return false; }
        }

        protected override object EncapsulateData(object data) { return new ServerRoleCache(this, data); }
        public override string Description
        {
            get
            {
                return Strings.GetLocalizedName("{0} {1}",
                    Strings.GetLocalizedName("Server Role"),
                    Name);
            }
            set { }
        }

        public bool IsFixedRole
        {
            get
            {
                if (!this._isFixedRole.HasValue)
                {
                    // The location is rebuilt from the role name rather than reusing
                    // this.Location, and the properties node is read once. The result is stored,
                    // so later reads skip the lookup.
                    string location = GetTrlLocation(Parser.Schema, Connection);
                    ServerRolePropertiesTrl trl = new ServerRolePropertiesTrl(location + "/PROPERTIES", Connection);
                    this._isFixedRole = trl.IsFixedRole;
                }

                return _isFixedRole.Value;
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Passing the known flag along spares the clone its own properties lookup; an unknown flag
        /// stays unknown in the clone.
        /// </summary>
        object ICloneable.Clone()
        {
            if (!this._isFixedRole.HasValue)
            {
                return new ServerRoleTrl(this.Location, this.Connection);
            }
            else
            {
                return new ServerRoleTrl(this.Location, this.Connection, this._isFixedRole.Value);
            }
        }
        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder newBuilder = new StringBuilder();

            //drop all the members first
            newBuilder.Append(
            @"USE [master];
DECLARE @RoleName sysname
SET @RoleName = N'");

            // Single quotes are doubled so the name fits inside the N'...' literal; for example, a
            // role named a'b becomes a''b.
            newBuilder.Append(this.Parser.Schema.Replace("'", "''"));
            newBuilder.AppendLine("'");

            // The member loop runs only when the role is neither public nor fixed. Each member is
            // removed by a dynamic ALTER SERVER ROLE built with QUOTENAME, because a server role
            // cannot be dropped while it still has members.
            newBuilder.AppendLine(
@"IF @RoleName <> N'public' and (select is_fixed_role from sys.server_principals where name = @RoleName) = 0
BEGIN
	DECLARE @RoleMemberName sysname;
	DECLARE Member_Cursor CURSOR FOR
	select [name]
	from sys.server_principals
	where principal_id in ( 
		select member_principal_id 
		from sys.server_role_members 
		where role_principal_id in (
			select principal_id
			FROM sys.server_principals where [name] = @RoleName  AND type = 'R' ))

	OPEN Member_Cursor;

	FETCH NEXT FROM Member_Cursor
	into @RoleMemberName

    DECLARE @SQL NVARCHAR(4000);
		
	WHILE @@FETCH_STATUS = 0
	BEGIN
		
		SET @SQL = 'ALTER SERVER ROLE '+ QUOTENAME(@RoleName,'[') +' DROP MEMBER '+ QUOTENAME(@RoleMemberName,'[')
		EXEC(@SQL)
		
		FETCH NEXT FROM Member_Cursor
		into @RoleMemberName
	END;

	CLOSE Member_Cursor;
	DEALLOCATE Member_Cursor;
END;");

            // This statement is appended unconditionally after the guarded block. Closing brackets
            // are doubled to keep the bracketed identifier intact, so a]b becomes [a]]b].
            newBuilder.AppendFormat("DROP SERVER ROLE [{0}];", this.Parser.Schema.Replace("]", "]]"));
            return newBuilder.ToString();
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Null tells the caller that nothing besides this role is dropped.
            return null;  //No extra trls need to be dropped for this trl
        }

        #endregion

        #region ITrlDependencies Members

        public TrlCollection GetDependUses()
        {            
            // Uses are the role's members, while GetDependUsedBy returns the roles this one
            // belongs to; each list is read from a child node built at call time.
            return this.MembersTrl.GetDependences();
        }

        public TrlCollection GetDependUsedBy()
        {
            return this.MembershipsTrl.GetDependences();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Member object trl accessor.
        /// </summary>
        public ServerRoleMembersTrl MembersTrl
        {
            get
            {
                // A new child trl is built on every access, located under this role's path.
                return new ServerRoleMembersTrl(this.Location + "/" + "SERVERROLE-MEMBER", this.Connection);
            }
        }

        /// <summary>
        /// Membership object trl accessor.
        /// </summary>
        public ServerRoleMembershipsTrl MembershipsTrl
        {
            get
            {
                return new ServerRoleMembershipsTrl(this.Location + "/" + "SERVERROLE-MEMBERSHIP", this.Connection);
            }
        }
        #endregion

        #region Public Static Members
        public static string GetTrlLocation(string roleName, IConnection connection)
        {
            TrlParser parser = new TrlParser(connection.TypeTrl) { Type = "SERVERROLE", Schema = roleName };
            return parser.Trl;
        }

        public static ServerRoleTrl GetTrl(IConnection connection, string roleName)
        {
            return new ServerRoleTrl(GetTrlLocation(roleName, connection), connection);
        }

        
        #endregion
    }
}
