/*
 * Registers the SQL Server text for the security store: creating its database, granting access,
 * creating the ToadSecurity table, and reading, deleting and inserting its rows. Every statement
 * is added for the "SqlServer" provider at "6.0". Init has to run before those shared statement
 * lists are used.
 */
using Quest.Toad.Db;
using Quest.Toad.Security;

namespace Quest.Toad.SqlServer
{
	/// <summary>
	/// Summary description for SqlServerSecuritySql.
	/// </summary>
	public sealed class SqlServerSecuritySql
	{
		public static void Init() 
		{
			CommonSql.CreateToadDatabaseSql.Add("CREATE DATABASE QuestSoftware\nGO", "SqlServer", "6.0");
			CommonSql.GrantToadDatabaseAccess.Add("USE QuestSoftware \nEXEC sp_grantdbaccess ?", "SqlServer", "6.0");
            
			// The primary key covers all four columns, so an identical permission row cannot be
			// stored twice. SELECT is granted to PUBLIC so every user can read the table.
			SecurityProviders.CreateSecurityTableSql.Add(
				"USE QuestSoftware\nCREATE TABLE ToadSecurity (\n" +
				"  usertype CHAR(1) NOT NULL,\n" +
				"  username VARCHAR(255) NOT NULL,\n" +
				"  type VARCHAR(30) NOT NULL,\n" +
				"  name VARCHAR(255) NOT NULL,\n" +
				"  PRIMARY KEY(usertype, username, type, name)\n" +
				")\n"+"GRANT SELECT ON ToadSecurity TO PUBLIC", "SqlServer", "6.0");

			SecurityProviders.FetchSecurityTableSql.Add(
				"SELECT type, name FROM QuestSoftware..ToadSecurity WHERE usertype = ? AND username = ?", "SqlServer", "6.0");
			// A role is marked by a row whose username equals its name and whose type is 'Role'.
			RoleSecurityClasses.FetchRoleSql.Add(
				"SELECT username FROM QuestSoftware..ToadSecurity WHERE usertype = 'R' AND username = name AND type = 'Role'", "SqlServer", "6.0");
			SecurityProviders.DeleteSecurityTableSql.Add(
				"DELETE FROM QuestSoftware..ToadSecurity WHERE usertype = ? AND username = ?", "SqlServer", "6.0");
			SecurityProviders.InsertSecurityTableSql.Add(
				"INSERT INTO QuestSoftware..ToadSecurity (usertype, username, type, name) VALUES (?,?,?,?)", "SqlServer", "6.0");

		}
	}
}
