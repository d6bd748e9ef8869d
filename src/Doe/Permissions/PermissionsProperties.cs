/*
 * Builds an editable model of the permissions on one database object, login or role, keyed by
 * principal name. The main constructor takes the object name, owner and database from the parser
 * according to its type. It then reads the grantees and permission rows from the object's child
 * Trl whose location ends in "/GRANTS". For each principal, the built-in permission set for the
 * object type, server version and principal kind is overlaid with the grant, grant-with-option or
 * deny state, plus column states where the row flags them. Copy gives an independent copy, and the
 * static helpers list grantees or database users and roles.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using CommonUtils = Quest.Toad.SqlServer.Common.Utils;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
	public sealed class PermissionsProperties
	{
		private string object_name;
		private string owner;
		private string database;
		private ITrl object_trl;
		/// <summary>
		/// Read by GetBuiltinPermissions to drop EX from table-valued functions and SL from the
		/// other functions.
		/// </summary>
		private bool _isFunction;
		private bool _isTableTypeFunction;
		private List<PrincipalProperties> _principalList;
		/// <summary>
		/// Keys are principal names; each value is a List&lt;PermissionObjectProperties&gt;.
		/// </summary>
		private Hashtable _permissionsList;
		private List<string> permissions_columns;

		public PermissionsProperties( ITrl trl, List<string> permissions_columns )
		{
			this.object_trl = trl;
			this.permissions_columns = permissions_columns;
			// For a UDF, the function's UdfTrl is needed to learn whether it returns a table.
			if( object_trl != null && object_trl.Parser.Type == "UDF" ) {
				_isFunction = true;
				UdfTrl udfTrl = object_trl as UdfTrl;
				// if it isn't a UdfTrl instance, get the UdfTrl for this function
				if( udfTrl == null ) {
					udfTrl = UdfTrl.GetTrl( object_trl.Connection, object_trl.Parser.Schema, object_trl.Parser.Extra[1], object_trl.Parser.DatabaseObject );
				}
				_isTableTypeFunction = ( udfTrl.FunctionType == UdfType.Table );
			}

			// For a login, the name comes from Parser.Schema and the database is master.
			if( trl.Parser.Type == "LOGIN" ) {
				object_name = trl.Parser.Schema;
				owner = "";
				database = "master";
			} else if( trl.Parser.Type == "ROLE" ) {
				object_name = trl.Parser.DatabaseObject;
				owner = "";
				database = trl.Parser.Schema;
			} else {
				object_name = trl.Parser.DatabaseObject;
				// Extra[1] is used as the owner only when Extra has at least two entries.
				if( trl.Parser.Extra != null && trl.Parser.Extra.Length > 1 )
					owner = trl.Parser.Extra[1];
				else
					owner = "";
				database = trl.Parser.Schema;
			}

			// The order matters, because LoadPermissions walks the PrincipalList that
			// LoadPrincipalList fills.
			LoadPrincipalList();
			LoadPermissions();
		}

		/// <summary>
		/// Constructor for copying
		/// </summary>
		public PermissionsProperties()
		{
			// Leaves the object fields unset; Copy sets those GetBuiltinPermissions reads and
			// fills the two collections.
			this._principalList = new List<PrincipalProperties>();
			this._permissionsList = new Hashtable();
		}

		public List<PrincipalProperties> PrincipalList
		{
			get { return _principalList; }
		}

		public Hashtable PermissionsList
		{
			get { return _permissionsList; }
		}

		public List<PermissionObjectProperties> GetPermissions( string principal_name )
		{
			// Returns null for a principal with no entry.
			return _permissionsList[principal_name] as List<PermissionObjectProperties>;
		}

		public void CreatePermissions( PrincipalProperties principal )
		{
			// Only a principal without an entry gets the fresh built-in list; existing entries are
			// kept.
			if( !_permissionsList.Contains( principal.PrincipalName ) ) {
				List<PermissionObjectProperties> list = new List<PermissionObjectProperties>( GetBuiltinPermissions( principal.IsRole ) );
				_permissionsList.Add( principal.PrincipalName, list );
			}
		}

		/// <summary>
		/// Copy principal and permissions to new object
		/// </summary>
		public PermissionsProperties Copy()
		{
			PermissionsProperties copy = new PermissionsProperties();
			// The Trl reference is shared, not copied.
			copy.object_trl = this.object_trl;
			copy.database = this.database;
			copy._isFunction = this._isFunction;
			copy._isTableTypeFunction = this._isTableTypeFunction;

			foreach( PrincipalProperties item in this.PrincipalList ) {
				// Only the name, type and server flag are carried over; the last argument is null.
				copy.PrincipalList.Add( new PrincipalProperties( item.PrincipalName, item.PrincipalType, item.IsServerPrincipal, null ) );
			}

			foreach( string principalName in this.PermissionsList.Keys ) {
				List<PermissionObjectProperties> objects = new List<PermissionObjectProperties>();
				List<PermissionObjectProperties> sourceObjects = this.GetPermissions( principalName );

				foreach( PermissionObjectProperties sourceObject in sourceObjects ) {
					PermissionObjectProperties targetObject = new PermissionObjectProperties();
					targetObject.PermissionName = sourceObject.PermissionName;
					targetObject.PermissionType = sourceObject.PermissionType;
					targetObject.SetValue( sourceObject.Grant, sourceObject.With_Grant, sourceObject.Deny );

					// A null column list stays null in the copy.
					if( sourceObject.Columns != null ) {
						targetObject.Columns = new List<ColumnProperties>();
						foreach( ColumnProperties sourceColumn in sourceObject.Columns ) {
							ColumnProperties targetColumn = new ColumnProperties();
							targetColumn.ColumnName = sourceColumn.ColumnName;
							targetColumn.Grant = sourceColumn.Grant;
							targetColumn.With_Grant = sourceColumn.With_Grant;
							targetColumn.Deny = sourceColumn.Deny;
							targetColumn.Grantor = sourceColumn.Grantor;
							targetColumn.PermissionName = sourceColumn.PermissionName;
							targetColumn.PermissionType = sourceColumn.PermissionType;
							targetColumn.PrincipalName = sourceColumn.PrincipalName;
							targetColumn.TableName = sourceColumn.TableName;
							targetObject.Columns.Add( targetColumn );
						}
					}

					objects.Add( targetObject );
				}


				copy.PermissionsList.Add( principalName, objects );
			}

			return copy;
		}

		private void LoadPrincipalList()
		{
			ITrlType trlType = this.object_trl as ITrlType;
			// Principals count as server-level only when the Trl is an ITrlType outside a schema.
			bool isServerPrincipal = trlType != null && !trlType.InSchema;
			_principalList = GetGranteeList( object_trl, isServerPrincipal );
		}

		private void LoadPermissions()
		{
			_permissionsList = new Hashtable();

			ShowTrl trl = GetPermissionTrl( object_trl ) as ShowTrl;
			// With no "/GRANTS" Trl, the permission table stays empty.
			if( trl == null )
				return;

			FastTable table = trl.FastTable;

			foreach( PrincipalProperties principal in this.PrincipalList ) {
				// Each principal starts from its own fresh built-in list, a role's list if it is a
				// role.
				List<PermissionObjectProperties> list = new List<PermissionObjectProperties>( GetBuiltinPermissions( principal.IsRole ) );

				foreach( FastRow row in table.Rows ) {
					string grantee_name = (string)row["Grantee"];
					if( grantee_name != principal.PrincipalName ) continue;
					string permission_type = (string)row[ConstStrings.SqlTrlColumnName_Privilege];
					string grantor = (string)row["Grantor"];
					bool columnsFound = false;
					// The ColumnPermissions column is optional; a value above 0 marks column-level
					// grants.
					if( table.Columns.Contains( "ColumnPermissions" ) )
						columnsFound = DoeUtils.ReadBoolOrIntField( row, "ColumnPermissions", 0 ) > 0;

					foreach( PermissionObjectProperties prop in list ) {
						// A privilege missing from the built-in list is ignored.
						if( prop.PermissionType == permission_type ) {
							// G sets grant, W sets grant with grant option and D sets deny. Any
							// other state leaves the flags as they are, but the grantor and
							// columns are still set.
							switch( row["PermissionState"].ToString() ) {
								case "G":
									prop.SetValue( true, false, false );
									break;
								case "W":
									prop.SetValue( true, true, false );
									break;
								case "D":
									prop.SetValue( false, false, true );
									break;
							}
							prop.PermissionGrantor = grantor;
							LoadColumnsPermissions( prop, object_trl, grantor, (string)row["Grantee"], (string)row[ConstStrings.SqlTrlColumnName_Privilege], columnsFound );
						}
					}
				}

				_permissionsList.Add( principal.PrincipalName, list );
			}
		}

		private void LoadColumnsPermissions( PermissionObjectProperties prop, ITrl object_trl, string grantor, string grantee,
			string permission_type, bool columnsFound )
		{
			if( !columnsFound ) return;

			if( prop.Columns == null ) prop.Columns = new List<ColumnProperties>();
			// Clearing first means a later row for the same permission replaces the column
			// entries.
			prop.Columns.Clear();

			// Every column of the object gets an entry, including columns that have no matching
			// column-grant row.
			foreach( string column_name in DoeUtils.GetColumns( object_trl ) ) {
				ColumnProperties col = new ColumnProperties();
				col.ColumnName = column_name;
				col.PermissionType = permission_type;
				col.PrincipalName = grantee;
				col.Grantor = grantor;

				// get column data
				ColumnGrantsTrl columnGrantsTrl = ColumnGrantsTrl.GetTrl( object_trl, grantor, grantee, permission_type );
				foreach( FastRow row in columnGrantsTrl.FastTable.Rows ) {
					string colName = (string)row["ColumnName"];
					if( colName == column_name ) {
						switch( (string)row["PermissionState"] ) {
							case "G":
								col.SetValue( true, false, false );
								break;
							case "W":
								col.SetValue( true, true, false );
								break;
							case "D":
								col.SetValue( false, false, true );
								break;
						}
						// Only the first row for the column is applied.
						break;
					}
				}

				prop.Columns.Add( col );
			}
		}

		private List<PermissionObjectProperties> BuiltinPermissions
		{
			// The built-in set for a principal that is not a role.
			get { return GetBuiltinPermissions( false ); }
		}

		private List<PermissionObjectProperties> GetBuiltinPermissions( bool forRole )
		{
			List<PermissionObjectProperties> list = new List<PermissionObjectProperties>();

			string[] permissions = new string[0];
			// The set depends on the object's Toad type, the server version and whether the
			// principal is a role.
			permissions = BultinPermissions.GetObjectPermissions( CommonUtils.TrlTypeNameToToadObjectType( object_trl ), object_trl.Connection.Version, forRole );

			if( permissions != null ) {
				foreach( string perm in permissions ) {
					// CRDB is kept only off Azure and when Parser.Schema is "master"; for an
					// object in database "sales" it is skipped.
					if( ( string.Compare( perm, "CRDB", true ) == 0 ) && ( CommonUtils.IsAzure( object_trl.Connection ) || object_trl.Parser.Schema != "master" ) ) continue;

					// UDF: EXECUTE is not supported on table-valued functions
					if( _isFunction && _isTableTypeFunction && string.Compare( perm, "EX", true ) == 0 ) continue;
					// UDF: SELECT is not supported on function return scalar
					if( _isFunction && !_isTableTypeFunction && string.Compare( perm, "SL", true ) == 0 ) continue;

					PermissionObjectProperties prop = new PermissionObjectProperties();
					prop.PermissionType = perm;
					// Holds the display name for the permission code.
					prop.PermissionName = CommonUtils.GetPermissionName( perm, object_trl );
					list.Add( prop );
				}
			}

			return list;
		}

		public static ITrl GetPermissionTrl( ITrl mainTrl )
		{
			ITrl result = null;
			LhsObjectTrl lhsTrl = mainTrl as LhsObjectTrl;
			if( lhsTrl == null ) return null;

			foreach( ITrl trl in lhsTrl.GetTrls() ) {
				// Takes the first child whose Location ends with "/GRANTS"; a Trl that is not an
				// LhsObjectTrl yields null.
				if( trl.Location.EndsWith( "/GRANTS" ) ) { result = trl; break; }
			}

			return result;
		}

		public static List<PrincipalProperties> GetGranteeList( ITrl mainTrl, bool isServerPrincipal )
		{
			List<PrincipalProperties> result = new List<PrincipalProperties>();

			ShowTrl trl = GetPermissionTrl( mainTrl ) as ShowTrl;
			if( trl == null ) return result;

			List<string> principalList = new List<string>();

			foreach( FastRow row in trl.FastTable ) {
				string grantee = (string)row["Grantee"];
				string type = (string)row["GranteeType"];
				// Each grantee appears once, in order of first appearance, with the GranteeType of
				// its first row.
				if( principalList.Contains( grantee ) ) continue;
				principalList.Add( grantee );
				PrincipalProperties principal = new PrincipalProperties( grantee, type, isServerPrincipal, null );
				result.Add( principal );
			}

			return result;
		}

		public static List<PrincipalProperties> GetDatabasePrincipals( IConnection connection, string database )
		{
			List<string> silencers = new List<string>();

			// hardcoded database prinipal silencers
			silencers.Add( "dbo" );
			silencers.Add( "db_accessadmin" );
			silencers.Add( "db_backupoperator" );
			silencers.Add( "db_datareader" );
			silencers.Add( "db_datawriter" );
			silencers.Add( "db_ddladmin" );
			silencers.Add( "db_denydatareader" );
			silencers.Add( "db_denydatawriter" );
			silencers.Add( "db_owner" );
			silencers.Add( "db_securityadmin" );

			List<PrincipalProperties> result = new List<PrincipalProperties>();

			// first add users
			UserListTrl users = UserListTrl.GetUserListTrl( connection, database );
			foreach( ITrl u in users.GetTrls() ) {
				// Each user's name and type are read from its "/PROPERTIES" Trl.
				UserPropertiesTrl properties = new UserPropertiesTrl( u.Location + "/PROPERTIES", connection );
				if( silencers.Contains( properties.UserName ) ) continue;

				PrincipalProperties prop = new PrincipalProperties( properties.UserName, properties.UserType, false, null );
				result.Add( prop );
			}

			RoleListTrl roles = RoleListTrl.GetRoleListTrl( connection, database );
			foreach( RoleTrl r in roles.GetTrls() ) {
				if( silencers.Contains( r.Name ) ) continue;
				// Application roles get type "A"; all other roles get "R".
				string type = r.AppRole ? "A" : "R";
				PrincipalProperties prop = new PrincipalProperties( r.Name, type, false, null );
				result.Add( prop );
			}
			return result;
		}
	}
}
