/*
 * Pairs a database name with a user name.
 */
namespace Quest.Toad.SqlServer.Trl.Logins
{
	public struct MappedUser
	{
		public string DBName;

		public string UserName;
	}
}
