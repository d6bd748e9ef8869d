/*
 * Represents one database user. Its locator's Schema part is the database and DatabaseObject is
 * the user name, and the constructor copies these into DbName and UserName. GetListOfTrls chooses
 * child nodes by connection type, server version and whether the user is guest or dbo, and
 * GetDropSql picks a statement form by version. Source and RecreateSource delegate to a script
 * trail built on the same locator.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Users
{
	public sealed class UserTrl : LhsObjectTrl, ITrlDrop, ITrlSource
	{
		private string userName;
		private string dbName;

		public string UserName
		{
			get { return this.userName; }
		}

		public string DbName
		{
			get {
				return this.dbName;
			}
		}
		
		public UserTrl(string trl, IConnection conn): base(trl, conn)
		{
			this.Name = this.userName = Parser.DatabaseObject;
			dbName = Parser.Schema;
		}

		protected override TrlCollection GetListOfTrls()
		{
			// The built-in check ignores case, so names such as 'DBO' or 'Guest' also count.
			bool isBuiltInUser = String.Compare(Parser.DatabaseObject, "guest", true) == 0 || String.Compare(Parser.DatabaseObject, "dbo", true) == 0;
			string helpFile = "TS20.chm";
			string helpTopic = "Users\\Define_User_Properties.htm";
			
			TrlCollection trlList = new TrlCollection();

			trlList.Add(new UserPropertiesTrl(Location + "/PROPERTIES", Connection));
			trlList.Add(new UserRolesTrl(Location + "/ROLES", Connection));
			if(Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9 )) //Schemas were first introduced in SQL Server 2005. The dbo schema has been part of the database since the first version of SQL Server.
			{
				trlList.Add(new UserSchemasOwnedTrl(Location + "/USERSCHEMASOWNED", Connection));
			}
			trlList.Add(new ObjectPermissionsTrl(Location + "/OBJPERMISSIONS", Connection, helpFile, helpTopic));
			if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9 ))
			{
				trlList.Add(new PrincipalGrantsTrl(Location + "/GRANTS", Connection, helpFile, helpTopic));
			}
			// Extended properties are added only on SqlServer and only for users other than guest
			// and dbo. For example, user dbo on SqlServer 9 gets PROPERTIES, ROLES,
			// USERSCHEMASOWNED, OBJPERMISSIONS, GRANTS, SCRIPT and USERWPROPERTIESLIST.
			if (Connection.Type == "SqlServer" && isBuiltInUser==false)
			{
				trlList.Add(new UserExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
			}
			trlList.Add(new UserObjectScriptTrl(Location + "/SCRIPT", Connection));
			trlList.Add(new UserWPropertiesListTrl(Location + "/" + "USERWPROPERTIESLIST", Connection));
			return trlList;
		}
		
		protected override int GetImageIndex()
		{
			return 114;
		}

		protected override object EncapsulateData(object data)
		{
			return new Quest.Toad.SqlServer.LiveCache.UserCache(this, data);
		}
		
		#region IDescribable Members
		public override string Description
		{
			get
			{
				return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("User"), Parser.Schema, Parser.DatabaseObject);
			}
			set
			{
			}
		}
		#endregion
		
		#region ITrlDrop Members

		string ITrlDrop.GetDropSql(object options)
		{
			// Version 9 and later use DROP USER with ] doubled: name a]b gives DROP USER [a]]b];.
			// Every form returned here ends with a newline.
			if (Connection.Version.Major >= 9)
			{
				return "DROP USER [" + Parser.DatabaseObject.Replace("]", "]]") + "];\n";
			}
				
			else
			{
				// Older versions use sp_revokedbaccess. Guest, matched ignoring case, gets the
				// bare fixed form. Other users get an N'' literal with ' doubled, so name a'b
				// gives @name_in_db = N'a''b'.
				if (String.Compare(Parser.DatabaseObject, "guest", true) == 0)
					return "EXEC sp_revokedbaccess guest;\n";
				else
					return "EXEC sp_revokedbaccess @name_in_db = N'" + Parser.DatabaseObject.Replace("'", "''") + "';\n";
			}
		}
		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}

		#endregion

		public static string GetUserTrlLocation(IConnection connection, string database, string userName)
		{
			// Only Type, Schema and DatabaseObject are set; unlike UddtTrl, no owner entry is put
			// in Extra.
			TrlParser p = new TrlParser(connection.TypeTrl);
			p.Type = "USER";
			p.Schema = database;
			p.DatabaseObject = userName;
			return p.Trl;
		}

		public static UserTrl GetUserTrl(IConnection connection, string database, string userName)
		{
			string trl = GetUserTrlLocation(connection, database, userName);
			return new UserTrl(trl, connection);
		}

		/// <summary>
		/// Returns the definition (source) of the current user
		/// </summary>
		public string Source
		{
			get
			{
				// Source takes options derived from this user, while RecreateSource uses the
				// shared static recreate options rather than options built from the connection.
				UserObjectScriptTrl userScript = UserObjectScriptTrl.GetUserObjectScriptTrl(this.Location, this.Connection);
				return userScript.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				UserObjectScriptTrl userScript = UserObjectScriptTrl.GetUserObjectScriptTrl(this.Location, this.Connection);
				return userScript.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}
	}
}
