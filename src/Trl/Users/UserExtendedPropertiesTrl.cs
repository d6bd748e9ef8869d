/*
 * Extended-properties loader for users. Init must run before any instance is created, because the
 * constructor copies the shared Sql object. That object holds query text for server versions 9.0
 * and 8.0.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Users
{
	public sealed class UserExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		#region private static fields
		private static Sql extendedPropertiesSql;
		#endregion

		#region constructor/destructor
		public UserExtendedPropertiesTrl(String trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Users\\Define_User_Properties.htm";
			Sql = extendedPropertiesSql;
		}
		#endregion

		#region public static methods
		public static void Init()
		{
			extendedPropertiesSql = new Sql(typeof(UserExtendedPropertiesTrl), "UserExtendedProperties", "List User Extended Properties", Query.Users.UserExtProperties2005, "SqlServer", "9.0");
			extendedPropertiesSql.Add(Query.Users.UserExtProperties2K, "SqlServer", "8.0");
		}
		#endregion
	}
}
