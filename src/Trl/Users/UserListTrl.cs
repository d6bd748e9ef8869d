/*
 * Lists the users of one database and creates a UserTrl for each result row. The constructor binds
 * the shared CommonSql.ListUsers query and passes the path's Schema part as @DatabaseName. Init
 * fills that query and CommonSql.ListGrantees with variants for SqlServer 8.0, 9.0 and SqlAzure
 * 10.25. Static helpers build the path for a database's list, the list itself, and a list of user
 * names from its children. The extra columns offered depend on the server's major version, and the
 * remaining members supply image, help and folder metadata.
 */
using System;
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Users
{
	public sealed class UserListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
	{
		public UserListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			// The query object is shared through CommonSql and only holds variants once Init has
			// run.
			Sql = CommonSql.ListUsers;

			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		public override string Name
		{
			get { return Toad.SqlServer.Common.Strings.GetLocalizedName("Users"); }
		}

		public override string Description
		{
			get
			{
				// Without a database name the base description is kept; otherwise it is the
				// localized name followed by the database name.
				return Parser.Schema == null
					? base.Description
					: Global.GetString(typeof(UserListTrl), "{0} {1}", Name, Parser.Schema);
			}
			set
			{
				base.Description = value;
			}
		}

		#region Public methods

		#region Initialization

		public static void Init()
		{
			// Each Add registers one variant keyed by server type and version.
			CommonSql.ListUsers.Add(Toad.SqlServer.Query.Users.UserList2K, "SqlServer", "8.0");
			CommonSql.ListUsers.Add(Toad.SqlServer.Query.Users.UserList2005, "SqlServer", "9.0");
			CommonSql.ListUsers.Add(Toad.SqlServer.Query.Users.AzureUserList1_0, "SqlAzure", "10.25");
			CommonSql.ListGrantees.Add(Toad.SqlServer.Query.Users.GranteeList2K, "SqlServer", "8.0");
			CommonSql.ListGrantees.Add(Toad.SqlServer.Query.Users.GranteeList2005, "SqlServer", "9.0");
			CommonSql.ListGrantees.Add(Toad.SqlServer.Query.Users.AzureGranteeList1_0, "SqlAzure", "10.25");
		}

		#endregion

		#region Static helper methods

		/// <summary>
		/// Gets the trl for the UserListTrl node for the specified database.
		/// </summary>
		/// <param name="conn">Connection to use.</param>
		/// <param name="database">Database for which to get the UserListTrl node.</param>
		/// <returns>The Trl.</returns>
		public static string GetUserListTrlLocation(IConnection conn, String database)
		{
			// Path: the connection's type path with type USER and the database as schema.
			return new TrlParser(conn.TypeTrl) { Type = "USER", Schema = database }.Trl;
		}

		/// <summary>
		/// Returns the UserListTrl node for the supplied database and connection.
		/// </summary>
		/// <param name="conn">Connection to use.</param>
		/// <param name="database">Database for which to get the UserListTrl node.</param>
		/// <returns>The UserListTrl</returns>
		public static UserListTrl GetUserListTrl(IConnection conn, String database)
		{
			return new UserListTrl(GetUserListTrlLocation(conn, database), conn);
		}

		/// <summary>
		/// Gets a list of existing users on the database.
		/// </summary>
		/// <param name="conn">Connection to use.</param>
		/// <param name="database">Database for which to get the UserListTrl node.</param>
		/// <returns>List of users names on the database.</returns>
		public static List<String> GetUserNameList(IConnection conn, String database)
		{
			UserListTrl userListTrl = GetUserListTrl(conn, database);
			List<String> userNames = new List<String>();
			// Each child's object part, set from the row's Name in CreateTrl, becomes one user
			// name, in child order.
			TrlCollection userTrls = userListTrl.GetTrls() as TrlCollection;
			foreach (ITrl userTrl in userTrls)
			{
				userNames.Add(userTrl.Parser.DatabaseObject);
			}
			return userNames;
		}
		#endregion

		#endregion

		#region Core Components

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// The child path is this list's path with the row's Name as its object part.
			TrlParser parser = new TrlParser(this) {DatabaseObject = (string) row["Name"]};
			return new UserTrl(parser.Trl, Connection);
		}

		#endregion

		// ITrlExtraColumnsAvailable implementations
		#region ITrlExtraColumnsAvailable

		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get
			{
				List<TrlExtraColumn> cols = new List<TrlExtraColumn>();
				// Major version 9 and later use create_date and modify_date, while older servers
				// use createdate and updatedate; e.g. major 10 takes the first branch and 8 the
				// second.
				if (Connection.Version.Major >= 9)
				{
					cols.Add(new SimpleExtraColumn(Global.GetString(typeof(UserListTrl), "Creation Date"), "create_date"));
					cols.Add(new SimpleExtraColumn(Global.GetString(typeof(UserListTrl), "Modification Date"), "modify_date"));
				}
				else
				{
					cols.Add(new SimpleExtraColumn(Global.GetString(typeof(UserListTrl), "Creation Date"), "createdate"));
					cols.Add(new SimpleExtraColumn(Global.GetString(typeof(UserListTrl), "Modification Date"), "updatedate"));
				}
				return cols;
			}
		}

		#endregion

		#region ITrlImages Members
		public int ImageIndex
		{
			get { return (int)SqlServerImageListIndex.USER; }
		}

		public int SelectedImageIndex
		{
			get { return ImageIndex; }
		}

		public int StateImageIndex
		{
			// -1 means no state image.
			get { return -1; }
		}

		#endregion

		#region ITrlType Members

		public bool InSchema
		{
			get { return true; }
		}
		#endregion

		#region ITrlDescriptorClasses Members

		public string ParentDescription
		{
			get { return "Security"; }
		}

		public string SubFolder
		{
			get { return null; }
		}

		#endregion

		#region ITrlHelpTopic Members

		public string HelpTopic
		{
			get { return @"Users\Define_User_Properties.htm"; }
		}

		public string HelpFile
		{
			get { return "TS20.chm"; }
		}

		#endregion
	}
}
