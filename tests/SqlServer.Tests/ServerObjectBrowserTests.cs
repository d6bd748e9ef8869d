/*
 * Tests the object browser's views of server-level SQL Server objects against a scripted
 * TestServer that replies to statements with canned result sets. Each test builds a TestServer
 * from answer strings, connects to the Sales database, and reaches an object by a location string
 * through BrowserTabs.At (BrowserTabs.Tab for a single database tab). The object's child Trls are
 * its tabs: tests check their names, the strings BrowserTabs.Shown reads from a tab, or the script
 * text from BrowserTabs.Script and the ITrlSource Source and RecreateSource. Each answer is a
 * statement pattern with regex escapes, a blank line, a tab-separated header of column names with
 * SQL types, then tab-separated rows. Tests search server.Statements to check which queries were
 * or were not issued.
 */
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// A login's tabs: properties, credentials, server and database roles, user mapping (rows of the browser's own type),
	// securables and grants. Its script creates the login, its memberships and its users in the databases.
	public class LoginBrowserTests
	{
		/// <summary>
		/// Canned replies for a login with SQL authentication named l1: its properties row, one
		/// credential, two fixed server role memberships, per-database roles and users, its server
		/// securables and grants, and the server-wide lists its tabs read (configuration,
		/// languages, logins, roles, databases, credentials, Sales schemas and principals). Both
		/// login tests share this array, so a change to one row can move what either expects.
		/// </summary>
		static readonly string[] Answers = { "xp_msver \\[WindowsVersion\\]\n\nIndex int\tName nvarchar\tInternal_Value int\tCharacter_Value nvarchar\n15\tWindowsVersion\t393216\t6.3 (17763)\n", "AS \\[DenyWindowsLogin\\].*WHERE p\\.name = @LoginName\n\nSID varbinary\tName nvarchar\tLanguage nvarchar\tLanguageName nvarchar\tDefaultDatabase nvarchar\tDenyWindowsLogin nvarchar\tWindowsLoginAccessType int\tHasAccess nvarchar\tDateCreated datetime\tDateModified datetime\tLoginType nvarchar\tEnabled nvarchar\tIsSystemObject nvarchar\tPasswordHash varbinary\tPasswordPolicyEnforced nvarchar\tPasswordExpirationEnabled nvarchar\tIsLocked nvarchar\tIsExpired nvarchar\tMustChangePassword nvarchar\tCredential nvarchar\tCertificate nvarchar\tCertificateOwner nvarchar\tAsymmetricKey nvarchar\tAsymmetricKeyOwner nvarchar\n0x0105\tl1\tus_english\tEnglish\tSales\t0\t1\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tS\t1\t0\t0x0200AABB\t1\t0\t0\t0\t0\tNULL\t\t\t\t\n", "AS \\[CredentialName\\].*@LoginName\n\nCredentialName nvarchar\tProviderName nvarchar\nBackupCred\t\n", "FROM sys\\.server_role_members m.*WHERE l\\.name = @LoginName\n\nName nvarchar\tIsFixedRole int\nsysadmin\t1\ndbcreator\t1\n", "#LoginRoles\n\nDBName nvarchar\tRoleName nvarchar\nSales\tdb_datareader\nSales\tclerks\n", "#LoginUsers\n\nDBName nvarchar\tUserName nvarchar\tDefaultSchema nvarchar\nmaster\t\t\nSales\tu1\tOps\n", "@ServerOrDb = N'S'\n\nObjectType nvarchar\tSchemaName nvarchar\tObjectName nvarchar\tColumnName nvarchar\tGrantor nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nSR\t\tSRV1\t\tsa\tVWSS\tG\nE\t\tTSQL Default TCP\t\tsa\tCO\tG\n", "FROM sys\\.server_permissions p\\s+INNER JOIN sys\\.server_principals gee ON gee\\.principal_id = p\\.grantee_principal_id\\s+WHERE p\\.class = 100\n\nGrantor nvarchar\tGrantee nvarchar\tGranteeType nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nsa\tl1\tSQL_LOGIN\tVWSS\tG\nsa\tl1\tSQL_LOGIN\tCOSQ\tG\n", "AS \\[RunValue\\].*FROM sys\\.configurations c\n\nName nvarchar\tMinimum int\tMaximum int\tConfigValue int\tRunValue int\tDescription nvarchar\tIsDynamic bit\tIsAdvanced bit\ndefault language\t0\t9999\t0\t0\tdefault language\t1\t0\nmax degree of parallelism\t0\t32767\t0\t0\tmaximum degree of parallelism\t1\t1\n", "AS \\[Lcid\\].*FROM master\\.dbo\\.syslanguages l\\s+ORDER BY\n\nLcid smallint\tName nvarchar\tAlias nvarchar\n0\tus_english\tEnglish\n2\tDeutsch\tGerman\n",
			"AS \\[IsSA\\].*type IN \\('S', 'U', 'G', 'C', 'K'\\)\n\nName nvarchar\tType nvarchar\tIsSA bit\tLoginSID varbinary\tDenyWindowsLogin bit\tHasAccess bit\tEnabled bit\tIsLocked bit\tIsExpired bit\tDefaultDatabase nvarchar\tDateCreated datetime\nl1\tS\t0\t0x0105\t0\t1\t1\t0\t0\tSales\t2024-05-01 10:30:00.000\nsa\tS\t1\t0x01\t0\t1\t1\t0\t0\tmaster\t2009-04-13 12:59:06.000\n", "FROM \\(SELECT \\*, CAST\\(NULL AS int\\) AS schema_id FROM sys\\.server_principals WHERE type = 'R'\\) obj\n\nName nvarchar\tIsFixedRole int\tID int\ndbcreator\t1\t9\nsysadmin\t1\t3\n", "AS \\[PermissionName\\].*FROM sys\\.server_permissions p\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\nVWSS\tVIEW SERVER STATE\tG\n", "AS \\[IsSystemDatabase\\].*FROM sys\\.databases sd\n\nName nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tLastBackupDate datetime\tSourceDbId int\tContainment tinyint\tIsBrokerEnabled bit\tDatabaseId int\tcreate_date datetime\tCompatibilityLevel tinyint\tRecoveryModel nvarchar\tCollation nvarchar\nSales\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t0\t5\t2024-01-02 09:00:00.000\t150\tFULL\tSQL_Latin1_General_CP1_CI_AS\n", "AS \\[CredentialIdentity\\].*FROM sys\\.credentials\\) obj\n\nName nvarchar\tCredentialID int\tCredentialIdentity nvarchar\tProviderName nvarchar\tcreate_date datetime\tmodify_date datetime\nBackupCred\t65536\tDOMAIN\\\\backup\t\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n", "AS \\[PrincipalName\\].*FROM sys\\.server_principals p\n\nPrincipalName nvarchar\tCredentialName nvarchar\tProviderName nvarchar\nl1\tBackupCred\t\n", "AS \\[UserID\\].*WHERE u\\.name = @UserName\n\nUserID int\tName nvarchar\tLogin nvarchar\tLoginSID varbinary\tCertificate nvarchar\tAsymmetricKey nvarchar\tDefaultSchema nvarchar\tDefaultLanguage nvarchar\tDefaultLanguageLCID int\tHasDBAccess nvarchar\tDateCreated datetime\tDateModified datetime\tUserType nvarchar\tAuthType int\n5\tu1\tl1\t0x0105\t\t\tOps\t\tNULL\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tS\t1\n", "AS \\[RoleName\\].*WHERE u\\.name = @UserName\n\nRoleName nvarchar\ndb_datareader\nclerks\n", "FROM sys\\.schemas s\\s+INNER JOIN sys\\.database_principals u .*@UserName\n\nName nvarchar\nOps\n", "AS \\[CurrentDatabase\\].*AS \\[VIEWDATABASESTATE\\]\n\nCurrentDatabase nvarchar\tVIEWDATABASESTATE bit\tVIEWSERVERSTATE bit\nSales\t1\t1\n", "FROM \\[Sales\\]\\.sys\\.schemas obj\n\nName nvarchar\tOwner nvarchar\tID int\ndbo\tdbo\t1\nOps\tu1\t5\n", "AS \\[IsAppRole\\].*FROM \\[Sales\\]\\.sys\\.database_principals\\) obj\n\nName nvarchar\tIsFixedRole bit\tIsAppRole bit\tOwner nvarchar\tDateCreated datetime\ndb_datareader\t1\t0\tdbo\t2024-01-02 09:00:00.000\nclerks\t0\t0\tdbo\t2024-03-01 09:00:00.000\nr1\t0\t0\tdbo\t2024-05-01 10:30:00.000\n", "AS \\[Expires\\]\\s+FROM .*sys\\.certificates\\) obj\n\nName nvarchar\tOwner nvarchar\tCertID int\tSubject nvarchar\tExpires datetime\n" };

		/// <summary>
		/// Walks every tab of login l1 and checks one telling slice of each, reading each tab's
		/// shown strings as caption and value pairs.
		/// </summary>
		[Fact]
		public void TabsShowTheLoginItsRolesAndMapping()
		{
			// Disposing the server and connection in nested using blocks ends each test with both
			// closed, even when an assertion throws.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The location is the object kind and its name; the login's child Trls are its
				// tabs, in display order.
				TrlCollection tabs = BrowserTabs.At(connection, "LOGIN/l1").GetTrls();
				// The tab order is asserted exactly, because the following assertions reach tabs
				// by index.
				Assert.Equal(new[] { "Properties", "Mapped Credentials", "Server Roles", "DB Roles", "User Mapping", "Securables", "Permissions", "Script" }, tabs.Select(t => t.Name));
				// SkipWhile finds the caption, and Take(2) keeps it with its value; the row's
				// LoginType S is expected to show as Standard.
				Assert.Equal(new[] { "Authentication Type", "Standard" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Authentication Type").Take(2));
				// The credential tab shows its two column captions and then the one credential;
				// the row's empty provider adds no string.
				Assert.Equal(new[] { "Credential", "Provider", "BackupCred" }, BrowserTabs.Shown(tabs[1]));
				// The tab also shows other text, so only names ending in these suffixes are kept;
				// their order is asserted as well.
				Assert.Equal(new[] { "sysadmin", "dbcreator" }, BrowserTabs.Shown(tabs[2]).Where(t => t.EndsWith("admin") || t.EndsWith("creator")));
				// Both #LoginRoles rows belong to Sales, so they merge into one line: Sales with
				// "db_datareader, clerks" joined by a comma and a space.
				Assert.Equal(new[] { "Database", "DB Roles", "Sales", "db_datareader, clerks" }, BrowserTabs.Shown(tabs[3]));
				// The master row has no user, so it shows as not mapped (False) with no user or
				// schema strings; the Sales row shows as mapped with u1 and its default schema
				// Ops.
				Assert.Equal(new[] { "Map", "Database", "User", "Default Schema", "False", "master", "True", "Sales", "u1", "Ops" }, BrowserTabs.Shown(tabs[4]));
				// The mapping tab has a child Trl for each database row of #LoginUsers, mapped or
				// not, so two here.
				Assert.Equal(2, tabs[4].GetTrls().Count);
				// After the first seven shown strings comes the first securable row: its SR type
				// shown as Server, the object SRV1, grantor sa, and privilege VWSS spelled out as
				// View Server State.
				Assert.Equal(new[] { "Server", "SRV1", "sa", "View Server State" }, BrowserTabs.Shown(tabs[5]).Skip(7).Take(4));
				// The COSQ grant in the permissions answer is expected to show as Connect Sql.
				Assert.Contains("Connect Sql", BrowserTabs.Shown(tabs[6]));
				// The server's objects are never read in a database named after the login.
				Assert.DoesNotContain("use [l1]", server.Statements);
			}
		}

		// A login's securables are read for the login the location names, not for its database.
		[Fact]
		public void SecurablesAreThoseOfTheLogin()
		{
			// Header shared by both securables answers: name, schema, type and class of each
			// securable.
			const string securables = "ObjectName nvarchar\tObjectSchema nvarchar\tObjectType nvarchar\tObjectClass int\n";
			// Only a query whose text binds the login name to l1 matches the first answer and gets
			// SRV1; a query binding any other value, the database name Sales for instance, matches
			// only the second answer, whose result has no rows and would leave the list empty.
			using (var server = new TestServer("WHERE gee\\.name = @login_name.*@login_name = N'l1'\n\n" + securables + "SRV1\tNULL\tNULL\t100\n", "WHERE gee\\.name = @login_name\n\n" + securables))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The list is built directly, with its location under the connection's type path
				// ending in the database and then the login.
				var list = new Trl.SecurablesProperties.SecurablesLoginListTrl(connection.TypeTrlPath + "SECURABLESLOGINLIST/Sales/l1", connection);
				// A single SRV1 proves the query asked for l1.
				Assert.Equal(new[] { "SRV1" }, list.GetSecurables.Select(s => s.Name));
			}
		}

		// A SQL Server 2000 server, and the columns of its login properties.
		const string On2000 = "SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039.0\t3\n";
		/// <summary>
		/// Columns of a login's properties as the syslogins query returns them: it ends at
		/// PasswordHash and lacks the policy, expiration, lock, credential and certificate columns
		/// of the later servers' header in LoginBrowserTabs' answers.
		/// </summary>
		const string Properties2000 = "SID varbinary\tName nvarchar\tLanguage nvarchar\tLanguageName nvarchar\tDefaultDatabase nvarchar\tDenyWindowsLogin nvarchar\tWindowsLoginAccessType int\tHasAccess nvarchar\tDateCreated datetime\tDateModified datetime\tLoginType nvarchar\tEnabled nvarchar\tIsSystemObject nvarchar\tPasswordHash nvarchar\n";

		// SQL Server 2000 has no password policy, credentials or certificate logins: the properties neither ask for nor show them.
		[Fact]
		public void PropertiesOn2000HaveNoLaterServersOptions()
		{
			// The version answer makes the connection see an older server, and the second answer
			// replies only to a query on syslogins filtered by the login name.
			using (var server = new TestServer(On2000,
				"FROM master\\.dbo\\.syslogins l\\s+WHERE l\\.name = @LoginName\n\n" + Properties2000
				+ "0x0105\tl1\tus_english\tEnglish\tSales\t0\t1\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tS\t1\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The first tab of login l1 is its properties.
				string[] shown = BrowserTabs.Shown(BrowserTabs.At(connection, "LOGIN/l1").GetTrls()[0]);
				// With no Take, the whole tail from Authentication Type is compared, so nothing
				// may follow System login: no policy, expiration or credential lines appear.
				Assert.Equal(new[] { "Authentication Type", "Standard", "Enabled", "True", "System login", "False" }, shown.SkipWhile(p => p != "Authentication Type"));
				// Proof on the query side: no syslogins statement asks for the password policy
				// column.
				Assert.DoesNotContain(server.Statements, s => s.Contains("syslogins") && s.Contains("[PasswordPolicyEnforced]"));
			}
		}

		// On SQL Server 2000 a denied Windows login's properties say it is not enabled, as its list does. The server answers the
		// query as its text asks: Enabled from denylogin, else the constant it gives.
		[Fact]
		public void DeniedWindowsLoginOn2000IsNotEnabled()
		{
			// A denied Windows login row up to LoginType U, with DenyWindowsLogin 1; each answer
			// appends its own Enabled value and the remaining fields.
			const string login = "0x0105\tCORP\\joe\tus_english\tEnglish\tSales\t1\t2\t0\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tU\t";
			// The first answer, listed first, matches only a query that computes Enabled from
			// denylogin and gives Enabled 0; any other syslogins query by name matches the second
			// and gets 1, so a shown False ties the result to the denylogin form.
			using (var server = new TestServer(On2000,
				"1 - l\\.denylogin AS varchar\\(1\\)\\) AS \\[Enabled\\].*FROM master\\.dbo\\.syslogins l\\s+WHERE l\\.name = @LoginName\n\n" + Properties2000 + login + "0\t0\t\n",
				"FROM master\\.dbo\\.syslogins l\\s+WHERE l\\.name = @LoginName\n\n" + Properties2000 + login + "1\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The location carries the domain login's backslash as part of the name.
				string[] shown = BrowserTabs.Shown(BrowserTabs.At(connection, "LOGIN/CORP\\joe").GetTrls()[0]);
				// Enabled and its value are read as a caption and value pair.
				Assert.Equal(new[] { "Enabled", "False" }, shown.SkipWhile(p => p != "Enabled").Take(2));
			}
		}

		/// <summary>
		/// Checks the script tab and the login's own source against the rows in Answers.
		/// </summary>
		[Fact]
		public void ScriptCreatesTheLoginWithItsRolesAndUsers()
		{
			// Same answers as the tab test, so the script is built from the same login,
			// memberships and users.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The login node is kept because both its script tab and its own Source are read.
				ITrl login = BrowserTabs.At(connection, "LOGIN/l1");
				// The script tab is the last child Trl.
				string script = BrowserTabs.Script(login.GetTrls().Last());
				// Row values traced into the script: the password stays a placeholder,
				// PasswordExpirationEnabled 0 gives CHECK_EXPIRATION OFF, PasswordPolicyEnforced 1
				// gives CHECK_POLICY ON, and Sales and us_english become the defaults; the
				// credential line is followed directly by the dbcreator membership.
				Assert.Contains("USE [master];\nGO\nCREATE LOGIN [l1] WITH\nPASSWORD = <pwd>,\nCHECK_EXPIRATION = OFF,\nCHECK_POLICY = ON,\nDEFAULT_DATABASE = [Sales],\nDEFAULT_LANGUAGE = [us_english];\nGO\n"
					+ "ALTER LOGIN [l1] ADD CREDENTIAL [BackupCred]\nGO\nEXEC sys.sp_addsrvrolemember @loginame = N'l1', @rolename = N'dbcreator';\nGO\n", script);
				// The Sales user row becomes a CREATE USER in that database, bound to the login
				// and given schema Ops.
				Assert.Contains("USE [Sales];\nGO\nCREATE USER [u1]\nFOR LOGIN [l1] WITH \nDEFAULT_SCHEMA=[Ops];\nGO\n", script);
				// The login's own Source ends with the CONNECT SQL grant from the COSQ row, issued
				// in master.
				Assert.EndsWith("USE [master];\nGO\nGRANT CONNECT SQL TO [l1];\nGO\n\n", ((ITrlSource)login).Source);
			}
		}
	}

	// A server role's tabs: properties, members, securables, grants; its script makes the role and adds its members.
	public class ServerRoleBrowserTests
	{
		/// <summary>
		/// Canned replies for the fixed role sysadmin owned by sa: its properties row, two members
		/// (sa, l1), an empty list of roles it belongs to, its securables and grants, and the
		/// server's logins and roles.
		/// </summary>
		internal static readonly string[] Answers = { "AS \\[OwnerType\\].*r\\.type = .R. AND r\\.name = @Name\n\nID int\tName nvarchar\tSID varbinary\tDateCreated datetime\tDateModified datetime\tOwner nvarchar\tOwnerType nvarchar\tIsFixedRole int\n3\tsysadmin\t0x03\t2009-04-13 12:59:06.000\t2009-04-13 12:59:06.000\tsa\tS\t1\n", "FROM sys\\.server_role_members rm.*WHERE r\\.name = @Name\n\nName nvarchar\tType nvarchar\nsa\tS\nl1\tS\n", "FROM sys\\.server_role_members rm.*WHERE m\\.name = @Name\n\nName nvarchar\tType nvarchar\n", "@ServerOrDb = N'S'\n\nObjectType nvarchar\tSchemaName nvarchar\tObjectName nvarchar\tColumnName nvarchar\tGrantor nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nSR\t\tSRV1\t\tsa\tVWSS\tG\nE\t\tTSQL Default TCP\t\tsa\tCO\tG\n", "FROM sys\\.server_permissions p\\s+INNER JOIN sys\\.server_principals gee ON gee\\.principal_id = p\\.grantee_principal_id\\s+WHERE p\\.class = 100\n\nGrantor nvarchar\tGrantee nvarchar\tGranteeType nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nsa\tl1\tSQL_LOGIN\tVWSS\tG\nsa\tl1\tSQL_LOGIN\tCOSQ\tG\n", "AS \\[IsSA\\].*type IN \\('S', 'U', 'G', 'C', 'K'\\)\n\nName nvarchar\tType nvarchar\tIsSA bit\tLoginSID varbinary\tDenyWindowsLogin bit\tHasAccess bit\tEnabled bit\tIsLocked bit\tIsExpired bit\tDefaultDatabase nvarchar\tDateCreated datetime\nl1\tS\t0\t0x0105\t0\t1\t1\t0\t0\tSales\t2024-05-01 10:30:00.000\nsa\tS\t1\t0x01\t0\t1\t1\t0\t0\tmaster\t2009-04-13 12:59:06.000\n", "FROM \\(SELECT \\*, CAST\\(NULL AS int\\) AS schema_id FROM sys\\.server_principals WHERE type = 'R'\\) obj\n\nName nvarchar\tIsFixedRole int\tID int\ndbcreator\t1\t9\nsysadmin\t1\t3\n" };

		/// <summary>
		/// Walks the role's tabs and checks one slice of each.
		/// </summary>
		[Fact]
		public void TabsShowTheRoleAndItsMembers()
		{
			// Answers is the class's shared array.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The role is reached by kind and name.
				TrlCollection tabs = BrowserTabs.At(connection, "SERVERROLE/sysadmin").GetTrls();
				// Order is asserted because later lines index the tabs.
				Assert.Equal(new[] { "Properties", "Members", "Securables", "Permissions", "Script" }, tabs.Select(t => t.Name));
				// After the first twelve shown strings only the owner pair remains, so the
				// properties end with Owner and sa.
				Assert.Equal(new[] { "Owner", "sa" }, BrowserTabs.Shown(tabs[0]).Skip(12));
				// The empty member-of list shows as (none), and the members list shows sa and l1
				// in answer order.
				Assert.Equal(new[] { "(none)", "sa", "l1" }, BrowserTabs.Shown(tabs[1]));
				// The securable row of type E is expected to show as Endpoint.
				Assert.Contains("Endpoint", BrowserTabs.Shown(tabs[2]));
				// VWSS in the grants answer is spelled out as View Server State.
				Assert.Contains("View Server State", BrowserTabs.Shown(tabs[3]));
			}
		}

		// The Members tab captions its two lists as a role's members and the roles it is a member of, not as objects used.
		[Fact]
		public void MembersTabCaptionsTheMembersAndTheRolesItIsAMemberOf()
		{
			// Show(null) builds the Members tab's control, which the using block disposes.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (Control view = ((ITrlShow)BrowserTabs.At(connection, "SERVERROLE/sysadmin").GetTrls()[1]).Show(null))
			{
				// Goes through each panel inside the view's first control, keeps the texts of its
				// DevExpress labels, and sorts them so the check does not rest on layout order.
				string[] captions = view.Controls[0].Controls.Cast<Control>().SelectMany(panel => panel.Controls.OfType<DevExpress.XtraEditors.LabelControl>()).Select(label => label.Text).OrderBy(text => text).ToArray();
				// Exactly two captions, one per list.
				Assert.Equal(new[] { "Members", "Members Of" }, captions);
			}
		}

		// A member's lookup that fails is reported in both lists (the members list stayed empty, the other on "Loading...").
		[Fact]
		public void MembersTabReportsAFailedMemberLookup()
		{
			// The server's deadlock message text, which each list is expected to report.
			const string Deadlock = "Transaction (Process ID 57) was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.";
			// An error reply to the per-member lookup by login name is placed before the shared
			// answers, so that lookup fails while every other query still gets its normal reply.
			using (var server = new TestServer(new[] { "AS \\[IsSA\\].*WHERE p\\.name = @LoginName\n\nerror 1205 13 " + Deadlock + "\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Each list gives the server's message (SqlClient under Mono repeats it on a second line).
				string[] shown = BrowserTabs.Shown(BrowserTabs.At(connection, "SERVERROLE/sysadmin").GetTrls()[1]);
				// One string per list: the error takes the place of each list's content.
				Assert.Equal(2, shown.Length);
				// StartsWith rather than Equal, since a platform may append a second copy of the
				// message.
				Assert.All(shown, text => Assert.StartsWith(Deadlock, text));
			}
		}

		/// <summary>
		/// Checks the role's script and the drop half of its recreate source.
		/// </summary>
		[Fact]
		public void ScriptCreatesTheRoleWithItsMembers()
		{
			// Shared answers: owner sa, members sa and l1.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The role node gives the script tab as its last child.
				ITrl role = BrowserTabs.At(connection, "SERVERROLE/sysadmin");
				// The script ends with CREATE SERVER ROLE owned by sa and directly after it one
				// ADD MEMBER for l1; no ADD MEMBER for sa follows the CREATE.
				Assert.EndsWith("USE [master];\nGO\nCREATE SERVER ROLE [sysadmin] AUTHORIZATION [sa];\nGO\nALTER SERVER ROLE [sysadmin] ADD MEMBER [l1];\nGO\n", BrowserTabs.Script(role.GetTrls().Last()));
				// Its drop, guarded by its existence, stays inside one batch.
				Assert.Contains("DROP SERVER ROLE [sysadmin];\nEND\nGO\n", ((ITrlSource)role.GetTrls().Last()).RecreateSource);
			}
		}
	}

	// A linked server's tabs: properties and its objects (the catalogs read through the linked server).
	public class LinkedServerBrowserTests
	{
		/// <summary>
		/// Canned replies for linked server ls1: its sys.servers row, two catalogs from
		/// sp_catalogs, and two linked logins, one with a NULL local login using its own
		/// credentials and one mapping l1 to a remote user.
		/// </summary>
		static readonly string[] Answers = { "AS \\[ServerID\\].*FROM sys\\.servers s\n\nServerID int\tName nvarchar\tProductName nvarchar\tProviderName nvarchar\tDataSource nvarchar\tProviderString nvarchar\tLocation nvarchar\tCatalog nvarchar\tIsCollationCompatible nvarchar\tIsDataAccessEnabled nvarchar\tIsRemoteLoginEnabled nvarchar\tIsRpcOutEnabled nvarchar\tUseRemoteCollation nvarchar\tCollationName nvarchar\tConnectTimeout int\tQueryTimeout int\tIsDistributor nvarchar\tIsPublisher nvarchar\tIsSubscriber nvarchar\tLazySchemaValidation nvarchar\tIsRemProcTransactionPromotionEnabled nvarchar\tModifyDate datetime\n1\tls1\tSQL Server\tSQLNCLI11\tbranch01\t\t\tArchive\t0\t1\t0\t1\t1\t\t0\t0\t0\t0\t0\t0\t1\t2024-05-02 11:00:00.000\n", "exec master\\.dbo\\.sp_catalogs\n\nCATALOG_NAME nvarchar\tDESCRIPTION nvarchar\nArchive\tNULL\nmaster\tNULL\n", "FROM sys\\.linked_logins ll\n\nName nvarchar\tRemoteName nvarchar\tUsesSelfCredential bit\tModifyDate datetime\nNULL\tNULL\t1\t2024-05-02 11:00:00.000\nl1\treport\t0\t2024-05-02 11:00:00.000\n" };

		/// <summary>
		/// Checks the linked server's tabs, a property, the objects grid and the catalog query's
		/// parameter.
		/// </summary>
		[Fact]
		public void TabsShowTheServerAndItsObjects()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The linked server is reached by kind and name.
				TrlCollection tabs = BrowserTabs.At(connection, "LINKEDSERVER/ls1").GetTrls();
				// Three tabs, in this order.
				Assert.Equal(new[] { "Properties", "Objects", "Script" }, tabs.Select(t => t.Name));
				// The DataSource column is shown under the caption Data source.
				Assert.Equal(new[] { "Data source", "branch01" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Data source").Take(2));
				// After the first five shown strings the objects tab ends with these three
				// captions.
				Assert.Equal(new[] { "Database", "Owner", "Name" }, BrowserTabs.Shown(tabs[1]).Skip(5));
				// The statement text is followed on its own line by the bound parameter, so this
				// checks both the call and that ls1 is passed by parameter.
				Assert.Contains(server.Statements, s => s.StartsWith("EXEC master.dbo.sp_catalogs @server_name = @LinkedServerName\n@LinkedServerName = N'ls1'"));
			}
		}

		/// <summary>
		/// Checks the linked server's own Source from its row and its linked logins.
		/// </summary>
		[Fact]
		public void ScriptAddsTheServerItsOptionsAndLogins()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The node itself, cast to ITrlSource, gives the script.
				ITrl linked = BrowserTabs.At(connection, "LINKEDSERVER/ls1");
				// Order traced from the rows: the server with its product, then the rpc out option
				// (IsRpcOutEnabled 1) as True, then l1 mapped to report with a password
				// placeholder, then the NULL local login with useself TRUE; l1 comes before the
				// NULL row though the answer lists the NULL row first.
				Assert.EndsWith("EXEC [msdb].[dbo].[sp_addlinkedserver] @server = N'ls1',\n@srvproduct = N'SQL Server';\nGO\nEXEC [msdb].[dbo].[sp_serveroption] @server = N'ls1',\n@optname = N'rpc out', @optvalue = N'True';\nGO\n"
					+ "EXEC [msdb].[dbo].[sp_addlinkedsrvlogin] @rmtsrvname = N'ls1',\n@locallogin = N'l1', @useself = 'FALSE', @rmtuser = N'report', @rmtpassword = <pwd>;\nGO\n"
					+ "EXEC [msdb].[dbo].[sp_addlinkedsrvlogin] @rmtsrvname = N'ls1',\n@locallogin = NULL, @useself = 'TRUE';\nGO\n", ((ITrlSource)linked).Source);
			}
		}
	}

	// Maintenance plans: a legacy plan's tabs (properties, history, databases, jobs) and a newer plan's (properties and
	// the history the maintenance plan library reads).
	public class MaintenancePlanBrowserTests
	{
		/// <summary>
		/// Checks a legacy plan's four tabs and a newer plan's two, from one set of answers.
		/// </summary>
		[Fact]
		public void TabsOfLegacyAndNewerPlans()
		{
			// The first Legacy answer matches only the legacy plan's ID and returns 1, and any
			// other ID gets the second answer and 0; the other answers give the legacy plan's row,
			// history, databases and job, the job's details, the newer plan's row and log, and an
			// empty result for a statement matched exactly by the anchored pattern.
			using (var server = new TestServer("AS \\[Legacy\\].*@PlanID = N'11111111-1111-1111-1111-111111111111'\n\nLegacy bit\n1\n", "AS \\[Legacy\\]\n\nLegacy bit\n0\n", "AS \\[LogShipStat\\]\\s+FROM msdb\\.dbo\\.sysdbmaintplans T\n\nMaintenance Plan nvarchar\tPlan Type nvarchar\tPlanID uniqueidentifier\tName nvarchar\tOwner nvarchar\tDateCreated datetime\tMaxHistRows int\tRemHistServer nvarchar\tMaxRemHistRows int\tUserDefined1 int\tUserDefined2 nvarchar\tUserDefined3 datetime\tUserDefined4 nvarchar\tLogShipStat nvarchar\nLegacy\tLegacy\t11111111-1111-1111-1111-111111111111\tLegacy\tsa\t2019-01-02 09:00:00.000\t1000\t\t0\t0\t\t2019-01-02 09:00:00.000\t\t0\n", "AS \\[SrvrName\\].*FROM msdb\\.dbo\\.sysdbmaintplan_history\n\nSequence int\tSrvrName nvarchar\tDBName nvarchar\tActivity nvarchar\tDuration int\tStartTime datetime\tEndTime datetime\tSucceeded bit\tMessage nvarchar\tErrorNumber int\n7\tSRV1\tSales\tBackup database\t600\t2024-05-01 02:00:00.000\t2024-05-01 02:10:00.000\t1\tBackup done\t0\n", "SELECT d\\.database_name AS \\[DBName\\]\\s+FROM msdb\\.dbo\\.sysdbmaintplan_databases AS d\n\nDBName nvarchar\nSales\nArchive\n", "FROM msdb\\.dbo\\.sysdbmaintplan_jobs mj\n\nJobID uniqueidentifier\tOriginatingSrvr nvarchar\tName nvarchar\tEnabled tinyint\tDescription nvarchar\tCategory nvarchar\tOwner nvarchar\tCreateDate datetime\tModifyDate datetime\tlast_run_date int\tlast_run_time int\tnext_run_date int\tnext_run_time int\tCurExecStat int\tCurExecStep nvarchar\tCurRetryAttempt int\n33333333-3333-3333-3333-333333333333\tSRV1\tDB Backup Job for Legacy\t1\t\tDatabase Maintenance\tsa\t2019-01-02 09:00:00.000\t2019-01-02 09:00:00.000\t20240501\t21000\t0\t0\tNULL\tNULL\tNULL\n", "sp_help_job.*(job_aspect = 'JOB'|@JobAspect = N'JOB')\n\njob_id uniqueidentifier\toriginating_server nvarchar\tname nvarchar\tenabled tinyint\tdescription nvarchar\tstart_step_id int\tcategory nvarchar\towner nvarchar\tnotify_level_eventlog int\tnotify_level_email int\tnotify_level_netsend int\tnotify_level_page int\tnotify_email_operator nvarchar\tnotify_netsend_operator nvarchar\tnotify_page_operator nvarchar\tdelete_level int\tdate_created datetime\tdate_modified datetime\tversion_number int\tlast_run_date int\tlast_run_time int\tlast_run_outcome int\tnext_run_date int\tnext_run_time int\tnext_run_schedule_id int\tcurrent_execution_status int\tcurrent_execution_step nvarchar\tcurrent_retry_attempt int\thas_step int\thas_schedule int\thas_target int\ttype int\n33333333-3333-3333-3333-333333333333\tSRV1\tDB Backup Job for Legacy\t1\tBacks up Sales\t1\tDatabase Maintenance\tsa\t2\t0\t0\t0\t(unknown)\t(unknown)\t(unknown)\t0\t2019-01-02 09:00:00.000\t2024-03-04 10:00:00.000\t3\t20240501\t21000\t1\t20240502\t21000\t8\t4\t0 (unknown)\t0\t1\t1\t1\t1\n", "AS \\[Associated SQLServer Agent Job\\]\n\nMaintenance Plan nvarchar\tDescription nvarchar\tAssociated SQLServer Agent Job uniqueidentifier\tOwner nvarchar\tPlanID uniqueidentifier\tName nvarchar\tDateCreated datetime\tVersionMajor int\tVersionMinor int\tVersionBuild int\tVersionComments nvarchar\tMaxHistRows int\tRemHistServer nvarchar\tMaxRemHistRows int\tUserDefined1 int\tUserDefined2 nvarchar\tUserDefined3 datetime\tUserDefined4 nvarchar\tLogShipStat nvarchar\nNightly\tNightly checks\t44444444-4444-4444-4444-444444444444\tsa\t22222222-2222-2222-2222-222222222222\tNightly\t2024-02-01 09:00:00.000\t1\t0\t5\t\t-1\t\t-1\t0\t\t2024-02-01 09:00:00.000\t\t0\n", "^SELECT '' WHERE 2<1$\n\n nvarchar\n", "FROM msdb\\.dbo\\.sysmaintplan_plans ORDER BY name\n\nid uniqueidentifier\tname nvarchar\tdescription nvarchar\towner nvarchar\tcreate_date datetime\n22222222-2222-2222-2222-222222222222\tNightly\tNightly checks\tsa\t2024-02-01 09:00:00.000\n", "FROM msdb\\.dbo\\.sysmaintplan_logdetail ld\n\nserver_name nvarchar\tname nvarchar\tsubplan_name nvarchar\tstart_time datetime\tend_time datetime\tsucceeded bit\terror_number int\terror_message nvarchar\nSRV1\tNightly\tSubplan_1\t2024-05-01 01:00:00.000\t2024-05-01 01:02:30.000\t1\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The location holds the plan's ID and then its name.
				TrlCollection legacy = BrowserTabs.At(connection, "MAINTPLAN/11111111-1111-1111-1111-111111111111/Legacy").GetTrls();
				// A plan flagged legacy has these four tabs.
				Assert.Equal(new[] { "Properties", "History", "Databases", "Jobs" }, legacy.Select(t => t.Name));
				// MaxHistRows 1000 is shown under its caption.
				Assert.Equal(new[] { "Max history rows", "1000" }, BrowserTabs.Shown(legacy[0]).SkipWhile(p => p != "Max history rows").Take(2));
				// History strings are kept to check both the header and a row's message.
				string[] history = BrowserTabs.Shown(legacy[1]);
				// The first five shown strings are the column captions; Duration is given in
				// seconds.
				Assert.Equal(new[] { "Sequence", "Server", "Database", "Activity", "Duration (sec)" }, history.Take(5));
				// The row's Message column is shown.
				Assert.Contains("Backup done", history);
				// The databases tab shows one caption and then each database in answer order.
				Assert.Equal(new[] { "Name", "Sales", "Archive" }, BrowserTabs.Shown(legacy[2]));
				// Past the first fourteen shown strings come the job's ID, originating server and
				// name.
				Assert.Equal(new[] { "33333333-3333-3333-3333-333333333333", "SRV1", "DB Backup Job for Legacy" }, BrowserTabs.Shown(legacy[3]).Skip(14).Take(3));
				// The second plan's ID gets Legacy 0.
				TrlCollection nightly = BrowserTabs.At(connection, "MAINTPLAN/22222222-2222-2222-2222-222222222222/Nightly").GetTrls();
				// A plan not flagged legacy has only properties and history.
				Assert.Equal(new[] { "Properties", "History" }, nightly.Select(t => t.Name));
				// Past the first four shown strings, the description is shown under its caption.
				Assert.Equal(new[] { "Description", "Nightly checks" }, BrowserTabs.Shown(nightly[0]).Skip(4).Take(2));
				// Duration is derived from the log row: start 01:00:00 to end 01:02:30 gives
				// 00:02:30.
				Assert.Equal(new[] { "SRV1", "Nightly", "Subplan_1", "00:02:30" }, BrowserTabs.Shown(nightly[1]).Skip(9).Take(4));
			}
		}

		// A plan's job deleted before its details are read: the Jobs tab still lists it, as the plan's query gave it.
		[Fact]
		public void JobGoneBeforeItsDetailsIsListed()
		{
			// The job list query still returns the job, while sp_help_job replies with a header
			// and no rows, as when the job is gone; Legacy 1 answers for any plan ID.
			using (var server = new TestServer("AS \\[Legacy\\]\n\nLegacy bit\n1\n", "sp_help_job\n\njob_id uniqueidentifier\n", "FROM msdb\\.dbo\\.sysdbmaintplan_jobs mj\n\nJobID uniqueidentifier\tOriginatingSrvr nvarchar\tName nvarchar\tEnabled tinyint\tDescription nvarchar\tCategory nvarchar\tOwner nvarchar\tCreateDate datetime\tModifyDate datetime\n" +
				"33333333-3333-3333-3333-333333333333\tSRV1\tOld Backup\t1\t\t\tsa\t2019-01-02 09:00:00.000\t2019-01-02 09:00:00.000\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Index 3 is the Jobs tab of a legacy plan.
				ITrl jobs = BrowserTabs.At(connection, "MAINTPLAN/11111111-1111-1111-1111-111111111111/Legacy").GetTrls()[3];
				// The name comes from the plan's job list row, so it shows though the job's
				// details are empty.
				Assert.Contains("Old Backup", BrowserTabs.Shown(jobs));
			}
		}
	}

	// A trace's tabs: properties, the events it records and, for a file trace, the data in its file.
	public class TraceBrowserTests
	{
		/// <summary>
		/// Checks a file trace's tabs: properties, events, and a data tab for its file.
		/// </summary>
		[Fact]
		public void TabsShowTheTraceItsEventsAndData()
		{
			// Canned replies for trace 1: running with a file, its details row, the columns of one
			// event, its two events, and two rows read from its file.
			using (var server = new TestServer("AS \\[IsShutdown\\].*FROM sys\\.traces t\n\nIsRunning bit\tTraceFile nvarchar\tIsShutdown bit\tIsDefault bit\n1\t/var/opt/mssql/log/log_12.trc\t0\t1\n", "AS \\[TraceReaderSessionID\\]\n\nTraceID int\tIsDefault nvarchar\tIsRunning nvarchar\tStopTime datetime\tIsRowset nvarchar\tIsRollover nvarchar\tIsShutdownEnabled nvarchar\tProducesBlackbox nvarchar\tTraceFile nvarchar\tTraceFileLimit bigint\tMaxFiles int\tBufferCount int\tBufferSize int\tStartTime datetime\tLastEventTime datetime\tTotalEventCount bigint\tDroppedEventCount int\tLastTraceFilePosition bigint\tTraceReaderSessionID smallint\n1\t1\t1\t1899-12-31 00:00:00.000\t0\t1\t0\t0\t/var/opt/mssql/log/log_12.trc\t20\t5\t2\t128\t2024-05-01 08:00:00.000\t2024-05-01 10:29:00.000\t3250\t0\t2048\t-1\n", "FROM sys\\.fn_trace_geteventinfo\\(@TraceID\\) ei.*@EventName = N'Object:Created'\n\nTraceColumnID int\tTraceColumnName nvarchar\n1\tTextData\n", "FROM sys\\.fn_trace_geteventinfo\\(@TraceID\\) ei\n\nTraceEventID smallint\tTraceEventName nvarchar\tTraceCategoryType int\tTraceCategoryName nvarchar\n46\tObject:Created\t1\tObjects\n47\tObject:Deleted\t1\tObjects\n", "FROM ::fn_trace_gettable\\(@TraceFileSpec, -1\\)\n\nTextData nvarchar\tDatabaseName nvarchar\tLoginName nvarchar\tStartTime datetime\tEventClass int\tObjectName nvarchar\nNULL\tSales\tsa\t2024-05-01 10:20:00.000\t46\tOrders2\nNULL\tSales\tsa\t2024-05-01 10:21:00.000\t47\tOrders2\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The location is the kind and the trace ID.
				TrlCollection tabs = BrowserTabs.At(connection, "TRACE/1").GetTrls();
				// The third tab is named by the trace's file path.
				Assert.Equal(new[] { "Properties", "Events", "/var/opt/mssql/log/log_12.trc" }, tabs.Select(t => t.Name));
				// IsRunning 1 is expected to show as Running.
				Assert.Equal(new[] { "Trace status", "Running" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Trace status").Take(2));
				// Each event is shown with its category name.
				Assert.Equal(new[] { "Object:Created", "Objects", "Object:Deleted", "Objects" }, BrowserTabs.Shown(tabs[1]).SkipWhile(s => s != "Object:Created").Take(4));
				// Past the first six shown strings come the first file row's database and login.
				Assert.Equal(new[] { "Sales", "sa" }, BrowserTabs.Shown(tabs[2]).Skip(6).Take(2));
			}
		}

		// A SQL Server 2000 trace without a file (its rows go to a reader) has no data tab.
		[Fact]
		public void TraceWithoutAFileHasNoDataTab()
		{
			// The version answer marks an older server, and the trace row has an empty TraceFile.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039\t3\n", "AS \\[IsShutdown\\].*fn_trace_getinfo\n\nIsRunning bit\tTraceFile nvarchar\tIsShutdown bit\tIsDefault bit\n1\t\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// With no file there are only two tabs.
				Assert.Equal(new[] { "Properties", "Events" }, BrowserTabs.At(connection, "TRACE/1").GetTrls().Select(t => t.Name));
			}
		}
	}

	// A resource pool's tabs: properties and its workload groups (rows of their own); its script creates both.
	public class ResourcePoolBrowserTests
	{
		/// <summary>
		/// Canned replies for pool p1 with its CPU and memory limits, and two workload groups in
		/// it, reports and batch.
		/// </summary>
		static readonly string[] Answers = { "AS \\[EffectiveMAXCPU\\]\n\nname nvarchar\tpool_id int\tmin_cpu_percent int\tmax_cpu_percent int\tmin_memory_percent int\tmax_memory_percent int\tEffectiveMAXCPU int\tSharedCPU int\tEffectiveMAXMemory int\tSharedMemory int\tIsSystem nvarchar\np1\t256\t10\t60\t5\t50\t60\t50\t50\t45\t0\n", "FROM sys\\.resource_governor_workload_groups g\n\nname nvarchar\tgroup_id int\timportance nvarchar\tmax_dop int\trequest_max_cpu_time_sec int\trequest_max_memory_grant_percent int\trequest_memory_grant_timeout_sec int\tgroup_max_requests int\tPoolName nvarchar\nreports\t256\tMedium\t2\t0\t25\t0\t0\tp1\nbatch\t257\tLow\t1\t0\t25\t0\t0\tp1\n" };

		/// <summary>
		/// Checks the pool's tabs, a property and its workload rows.
		/// </summary>
		[Fact]
		public void TabsShowThePoolAndItsWorkloadGroups()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The pool is reached by kind and name.
				TrlCollection tabs = BrowserTabs.At(connection, "RESOURCEPOOL/p1").GetTrls();
				// Three tabs, in this order.
				Assert.Equal(new[] { "Properties", "Workloads", "Script" }, tabs.Select(t => t.Name));
				// max_cpu_percent 60 is shown as Maximum CPU %.
				Assert.Equal(new[] { "Maximum CPU %", "60" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Maximum CPU %").Take(2));
				// The workloads tab has a child Trl per group row, in answer order.
				Assert.Equal(new[] { "reports", "batch" }, tabs[1].GetTrls().Select(t => t.Name));
				// The reports group's importance is shown in the grid.
				Assert.Contains("Medium", BrowserTabs.Shown(tabs[1]));
			}
		}

		/// <summary>
		/// Checks the pool script and the guard around each group in the recreate source.
		/// </summary>
		[Fact]
		public void ScriptCreatesThePoolAndItsGroups()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The pool node gives the script tab as its last child.
				ITrl pool = BrowserTabs.At(connection, "RESOURCEPOOL/p1");
				string script = BrowserTabs.Script(pool.GetTrls().Last());
				// The row's min and max CPU (10, 60) and memory (5, 50) percentages are written in
				// that order.
				Assert.Contains("CREATE RESOURCE POOL [p1] WITH \n( \nmin_cpu_percent = 10,\nmax_cpu_percent = 60,\nmin_memory_percent = 5,\nmax_memory_percent = 50\n) \nGO\n", script);
				// The batch row's group_max_requests 0 and importance Low open its option list.
				Assert.Contains("CREATE WORKLOAD GROUP [batch] WITH \n( \ngroup_max_requests = 0,\nimportance = Low,", script);
				// The script closes with the last group's pool binding and a governor reconfigure.
				Assert.EndsWith("USING [p1]\nGO\nALTER RESOURCE GOVERNOR RECONFIGURE;\nGO\n", script);
				// Checked for existence, each group is made when it is missing.
				Assert.Contains("IF NOT EXISTS (SELECT name FROM sys.resource_governor_workload_groups WHERE name = N'batch')\nBEGIN\nCREATE WORKLOAD GROUP [batch]", ((ITrlSource)pool.GetTrls().Last()).RecreateSource);
			}
		}
	}

	// Agent alerts and operators: each one's properties; the scripts add them with their notifications.
	public class AlertOperatorBrowserTests
	{
		/// <summary>
		/// Canned replies for alert a1 with severity 17 and a message, an operator o1 with e-mail
		/// and pager settings, and a notification of o1 for a1 by method 1.
		/// </summary>
		static readonly string[] Answers = { "AS \\[AlertID\\]\n\nAlertID int\tName nvarchar\tEventSource nvarchar\tMessageNumber int\tSeverityLevel int\tEnabled nvarchar\tDelayBetweenResponses int\tLastOccurrenceDate int\tLastOccurrenceTime int\tLastResponseDate int\tLastResponseTime int\tNotificationMessage nvarchar\tIncludeEventDescription tinyint\tDatabaseName nvarchar\tEventDescriptionKeyword nvarchar\tOccurrenceCount int\tCountResetDate int\tCountResetTime int\tJobID uniqueidentifier\tJobName nvarchar\tHasNotification int\tPerformanceCondition nvarchar\tCategoryName nvarchar\tWmiNamespace nvarchar\tWmiQuery nvarchar\tAlertType int\n1\ta1\tMSSQLSERVER\t0\t17\t1\t60\t20240501\t93000\t20240501\t93005\tDisk trouble\t1\tSales\t\t3\t0\t0\t00000000-0000-0000-0000-000000000000\tNULL\t1\t\t[Uncategorized]\tNULL\tNULL\t3\n", "exec msdb\\.dbo\\.sp_help_notification\n\noperator_id int\toperator_name nvarchar\tuse_default_mail_address int\tuse_email int\tuse_pager int\tuse_netsend int\thas_email int\thas_pager int\thas_netsend int\n1\to1\t0\t1\t0\t0\t1\t0\t0\n", "AS \\[Alert_Name\\]\n\nAlert_Name nvarchar\tName nvarchar\tnotification_method tinyint\tAlert_Id int\tOperator_Id int\na1\to1\t1\t1\t1\n", "AS \\[OperatorID\\]\n\nOperatorID int\tName nvarchar\tCategory nvarchar\tEnabled nvarchar\tEmailAddress nvarchar\tLastEmailDate int\tLastEmailTime int\tPagerAddress nvarchar\tLastPagerDate int\tLastPagerTime int\tNetSendAddress nvarchar\tLastNetSendDate int\tLastNetSendTime int\tPagerDays tinyint\tPagerOnDutyMon nvarchar\tPagerOnDutyTue nvarchar\tPagerOnDutyWed nvarchar\tPagerOnDutyThu nvarchar\tPagerOnDutyFri nvarchar\tPagerOnDutySat nvarchar\tPagerOnDutySun nvarchar\tWeekdayPagerStartTime int\tWeekdayPagerEndTime int\tSatPagerStartTime int\tSatPagerEndTime int\tSunPagerStartTime int\tSunPagerEndTime int\n1\to1\t[Uncategorized]\t1\tdba@example.com\t20240501\t93005\t\t0\t0\t\t0\t0\t62\t1\t1\t1\t1\t1\t0\t0\t80000\t180000\t0\t0\t0\t0\n" };

		/// <summary>
		/// Checks a property of the alert and the operator's tabs and e-mail.
		/// </summary>
		[Fact]
		public void PropertiesShowTheAlertAndOperator()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Take(1) with Single asserts the alert has at least one tab and keeps its first,
				// the properties.
				ITrl alert = Assert.Single(BrowserTabs.At(connection, "ALERT/a1").GetTrls().Take(1));
				// The NotificationMessage column is shown under its caption.
				Assert.Equal(new[] { "Notification message", "Disk trouble" }, BrowserTabs.Shown(alert).SkipWhile(p => p != "Notification message").Take(2));
				// The operator is reached by kind and name.
				TrlCollection @operator = BrowserTabs.At(connection, "OPERATOR/o1").GetTrls();
				// An operator has two tabs.
				Assert.Equal(new[] { "Properties", "Script" }, @operator.Select(t => t.Name));
				// The address is read as a caption and value pair.
				Assert.Equal(new[] { "Email", "dba@example.com" }, BrowserTabs.Shown(@operator[0]).SkipWhile(p => p != "Email").Take(2));
			}
		}

		/// <summary>
		/// Checks the alert and operator scripts and the notifications each adds.
		/// </summary>
		[Fact]
		public void ScriptsAddTheAlertAndOperatorWithTheirNotifications()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The alert node gives both its script tab and its own Source.
				ITrl alert = BrowserTabs.At(connection, "ALERT/a1");
				// SeverityLevel 17, MessageNumber 0 and Enabled 1 from the row are passed to
				// sp_add_alert.
				Assert.Contains("EXEC msdb.dbo.sp_add_alert @name = N'a1',\n@severity = 17,\n@message_id = 0,\n@enabled = 1,", BrowserTabs.Script(alert.GetTrls().Last()));
				// The alert's Source ends with the notification row's operator and method.
				Assert.EndsWith("EXEC msdb.dbo.sp_add_notification\n@alert_name = N'a1',\n@operator_name = N'o1',\n@notification_method = 1;\nGO\n", ((ITrlSource)alert).Source);
				// The operator node gives the script tab as its last child.
				ITrl @operator = BrowserTabs.At(connection, "OPERATOR/o1");
				// Script text is kept for three checks.
				string script = BrowserTabs.Script(@operator.GetTrls().Last());
				// WeekdayPagerStartTime 80000 follows the name.
				Assert.Contains("EXEC [msdb].[dbo].[sp_add_operator] @name = N'o1', @weekday_pager_start_time = 80000,", script);
				// EmailAddress is written as a Unicode string.
				Assert.Contains("@email_address = N'dba@example.com'", script);
				// The operator's script ends with the notification of the alert it is bound to.
				Assert.EndsWith("EXEC [msdb].[dbo].[sp_add_notification] N'a1', @operator_name=N'o1', @notification_method=1;\nGO\n", script);
			}
		}
	}

	// A job's tabs: properties, steps (with the step's command), schedules, alerts and history; its script adds the job
	// with its steps, server and schedule.
	public class JobBrowserTests
	{
		/// <summary>
		/// Canned replies for one job: its details (the pattern accepts both forms of the JOB
		/// aspect), two steps, a daily schedule, two alerts, two history rows, and the categories,
		/// subsystems, proxies, target servers, job servers, logins, operators, permissions,
		/// databases and users its tabs and script read.
		/// </summary>
		static readonly string[] Answers = { "sp_help_job.*(job_aspect = 'JOB'|@JobAspect = N'JOB')\n\njob_id uniqueidentifier\toriginating_server nvarchar\tname nvarchar\tenabled tinyint\tdescription nvarchar\tstart_step_id int\tcategory nvarchar\towner nvarchar\tnotify_level_eventlog int\tnotify_level_email int\tnotify_level_netsend int\tnotify_level_page int\tnotify_email_operator nvarchar\tnotify_netsend_operator nvarchar\tnotify_page_operator nvarchar\tdelete_level int\tdate_created datetime\tdate_modified datetime\tversion_number int\tlast_run_date int\tlast_run_time int\tlast_run_outcome int\tnext_run_date int\tnext_run_time int\tnext_run_schedule_id int\tcurrent_execution_status int\tcurrent_execution_step nvarchar\tcurrent_retry_attempt int\thas_step int\thas_schedule int\thas_target int\ttype int\n33333333-3333-3333-3333-333333333333\tSRV1\tDB Backup Job for Legacy\t1\tBacks up Sales\t1\tDatabase Maintenance\tsa\t2\t0\t0\t0\t(unknown)\t(unknown)\t(unknown)\t0\t2019-01-02 09:00:00.000\t2024-03-04 10:00:00.000\t3\t20240501\t21000\t1\t20240502\t21000\t8\t4\t0 (unknown)\t0\t1\t1\t1\t1\n", "sp_help_job.*@JobAspect = N'STEPS'\n\nstep_id int\tstep_name nvarchar\tsubsystem nvarchar\tcommand nvarchar\tflags nvarchar\tcmdexec_success_code int\ton_success_action nvarchar\ton_success_step_id int\ton_fail_action nvarchar\ton_fail_step_id int\tserver nvarchar\tdatabase_name nvarchar\tdatabase_user_name nvarchar\tretry_attempts int\tretry_interval int\tos_run_priority nvarchar\toutput_file_name nvarchar\tlast_run_outcome int\tlast_run_duration int\tlast_retry_attempts int\tlast_run_date int\tlast_run_time int\tproxy_id int\n1\tBackup Sales\tTSQL\tBACKUP DATABASE [Sales] TO DISK = N'/backup/Sales.bak'\t0 ((normal))\t0\t3 (goto next step)\t0\t2 (quit with failure)\t0\tNULL\tmaster\tNULL\t0\t0\t0 (normal)\tNULL\t1\t12\t0\t20240501\t21000\tNULL\n2\tShrink log\tTSQL\tDBCC SHRINKFILE (2)\t0 ((normal))\t0\t1 (quit with success)\t0\t2 (quit with failure)\t0\tNULL\tSales\tNULL\t0\t0\t0 (normal)\tNULL\t1\t3\t0\t20240501\t21012\tNULL\n", "sp_help_job.*@JobAspect = N'SCHEDULES'\n\nschedule_id int\tschedule_name nvarchar\tenabled int\tfreq_type int\tfreq_interval int\tfreq_subday_type int\tfreq_subday_interval int\tfreq_relative_interval int\tfreq_recurrence_factor int\tactive_start_date int\tactive_end_date int\tactive_start_time int\tactive_end_time int\tdate_created datetime\tschedule_description nvarchar\tnext_run_date int\tnext_run_time int\tschedule_uid uniqueidentifier\tjob_count int\n8\tNightly\t1\t4\t1\t1\t0\t0\t0\t20190102\t99991231\t21000\t235959\t2019-01-02 09:00:00.000\t\t20240502\t21000\t55555555-5555-5555-5555-555555555555\t1\n", "a\\.event_id = 8 THEN 4.*FROM msdb\\.dbo\\.sysalerts a\\s+WHERE a\\.job_id\n\nName nvarchar\tEnabled bit\tTypeInt int\na1\t1\t1\na2\t1\t4\n", "FROM msdb\\.dbo\\.sysjobhistory h\n\nInstanceID int\tJobID uniqueidentifier\tJobName nvarchar\tStepID int\tStepName nvarchar\tSqlMessageID int\tSqlSeverity int\tMessage nvarchar\tRunStatus int\tRunDate int\tRunTime int\tRunDuration int\tOperatorEmailed nvarchar\tOperatorNetsent nvarchar\tOperatorPaged nvarchar\tRetriesAttempted int\tServer nvarchar\tLocalJob bit\n102\t33333333-3333-3333-3333-333333333333\tDB Backup Job for Legacy\t0\t(Job outcome)\t0\t0\tThe job succeeded.\t1\t20240501\t21000\t15\t\t\t\t0\tSRV1\t1\n101\t33333333-3333-3333-3333-333333333333\tDB Backup Job for Legacy\t1\tBackup Sales\t0\t0\tProcessed 400 pages.\t1\t20240501\t21000\t12\t\t\t\t0\tSRV1\t1\n", "FROM msdb\\.dbo\\.syscategories c\\s+WHERE c\\.category_class\n\ncategory_id int\tName nvarchar\tcategory_class int\tcategory_type tinyint\n0\t[Uncategorized (Local)]\t1\t1\n3\tDatabase Maintenance\t1\t1\n", "exec msdb\\.dbo\\.sp_enum_sqlagent_subsystems\n\nsubsystem nvarchar\tdescription nvarchar\tsubsystem_dll nvarchar\tagent_exe nvarchar\tstart_entry_point nvarchar\tevent_entry_point nvarchar\tstop_entry_point nvarchar\tmax_worker_threads int\tsubsystem_id int\nTSQL\tTransact-SQL Subsystem\t[Internal]\tNULL\tNULL\tNULL\tNULL\t20\t1\nCmdExec\tCommand-Line Subsystem\tSQLCMDSS.DLL\tNULL\tCmdExecStart\tCmdEvent\tCmdExecStop\t10\t3\n", "FROM msdb\\.dbo\\.sysproxies p\\s+ORDER BY p\\.name\n\nproxy_id int\tname nvarchar\tenabled bit\tdescription nvarchar\n", "FROM msdb\\.dbo\\.systargetservers ts\n\nserver_id int\tserver_name nvarchar\tlocation nvarchar\tstatus int\n", "FROM msdb\\.dbo\\.sysjobservers s\\s+LEFT JOIN\n\nServerID int\tName nvarchar\n0\tSRV1\n", "AS \\[IsSA\\].*type IN \\('S', 'U', 'G', 'C', 'K'\\)\n\nName nvarchar\tType nvarchar\tIsSA bit\tLoginSID varbinary\tDenyWindowsLogin bit\tHasAccess bit\tEnabled bit\tIsLocked bit\tIsExpired bit\tDefaultDatabase nvarchar\tDateCreated datetime\nl1\tS\t0\t0x0105\t0\t1\t1\t0\t0\tSales\t2024-05-01 10:30:00.000\nsa\tS\t1\t0x01\t0\t1\t1\t0\t0\tmaster\t2009-04-13 12:59:06.000\n", "FROM msdb\\.dbo\\.sysoperators\\) obj\n\nName nvarchar\tEnabled bit\tOperatorID int\tEmailAddress nvarchar\tPagerAddress nvarchar\tNetSendAddress nvarchar\no1\t1\t1\tdba@example.com\tNULL\tNULL\n", "AS \\[PermissionName\\].*FROM sys\\.server_permissions p\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\nVWSS\tVIEW SERVER STATE\tG\n", "AS \\[IsSystemDatabase\\].*FROM sys\\.databases sd\n\nName nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tLastBackupDate datetime\tSourceDbId int\tContainment tinyint\tIsBrokerEnabled bit\tDatabaseId int\tcreate_date datetime\tCompatibilityLevel tinyint\tRecoveryModel nvarchar\tCollation nvarchar\nSales\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t0\t5\t2024-01-02 09:00:00.000\t150\tFULL\tSQL_Latin1_General_CP1_CI_AS\n", "FROM sys\\.database_principals\\) obj.*WHERE obj\\.type IN \\('S', 'U'\n\nName nvarchar\tUserID int\tLogin nvarchar\tLoginSID varbinary\tDefaultSchema nvarchar\tHasDBAccess bit\tType nvarchar\tCreated datetime\tModified datetime\nu1\t5\tl1\t0x0105\tOps\t1\tSQL_USER\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n" };

		/// <summary>
		/// Walks the job's tabs and checks a slice of each.
		/// </summary>
		[Fact]
		public void TabsShowTheJobItsStepsSchedulesAndHistory()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The location holds the job's ID and then the name Backup.
				TrlCollection tabs = BrowserTabs.At(connection, "JOB/33333333-3333-3333-3333-333333333333/Backup").GetTrls();
				// Six tabs, in this order.
				Assert.Equal(new[] { "Properties", "Steps", "Schedules", "Alerts", "History", "Script" }, tabs.Select(t => t.Name));
				// The job's description is shown under its caption.
				Assert.Equal(new[] { "Description", "Backs up Sales" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Description").Take(2));
				// Step strings are kept for three checks.
				string[] steps = BrowserTabs.Shown(tabs[1]);
				// Past the first six shown strings the first step shows its ID and name, TSQL as
				// Transact-SQL Script (T-SQL), and on_success_action 3 as Go to the next step.
				Assert.Equal(new[] { "1", "Backup Sales", "Transact-SQL Script (T-SQL)", "Go to the next step" }, steps.Skip(6).Take(4));
				// The step's command text is shown in full.
				Assert.Contains("BACKUP DATABASE [Sales] TO DISK = N'/backup/Sales.bak'", steps);
				// The steps tab has a child Trl per step, in step order.
				Assert.Equal(new[] { "Backup Sales", "Shrink log" }, tabs[1].GetTrls().Select(t => t.Name));
				// freq_type 4 with freq_interval 1 reads as every 1 day(s); active_start_time
				// 21000, read as HHMMSS, gives 02:10:00; the start date is formatted with the
				// current culture so the check holds under any culture.
				Assert.Contains("Occurs every 1 day(s), at 02:10:00. Schedule will be used starting on " + new System.DateTime(2019, 1, 2).ToShortDateString() + ".", BrowserTabs.Shown(tabs[2]));
				// Past the three captions, TypeInt 1 shows as SQL Server event alert and 4 as WMI
				// event alert.
				Assert.Equal(new[] { "a1", "True", "SQL Server event alert", "a2", "True", "WMI event alert" }, BrowserTabs.Shown(tabs[3]).Skip(3));
				// A history row's message is shown.
				Assert.Contains("The job succeeded.", BrowserTabs.Shown(tabs[4]));
			}
		}

		/// <summary>
		/// Checks the job's own Source for the job, a step and the schedule.
		/// </summary>
		[Fact]
		public void ScriptAddsTheJobWithItsStepsAndSchedule()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The same location as the tab test.
				ITrl job = BrowserTabs.At(connection, "JOB/33333333-3333-3333-3333-333333333333/Backup");
				// The node itself, cast to ITrlSource, gives the script.
				string script = ((ITrlSource)job).Source;
				// The job name comes from the location, Backup, not from the details row's name.
				Assert.Contains("EXECUTE msdb.dbo.sp_add_job @job_id = @JobID OUTPUT, @job_name = N'Backup',\n   @enabled = 1,\n   @owner_login_name = N'sa',\n   @description = N'Backs up Sales',", script);
				// Step 2 carries its command and its database Sales.
				Assert.Contains("EXECUTE msdb.dbo.sp_add_jobstep @job_id = @JobID, @step_id = 2, @step_name = N'Shrink log',\n   @command = N'DBCC SHRINKFILE (2)',\n   @database_name = N'Sales',", script);
				// The schedule Nightly is added with freq_type 4.
				Assert.Contains("EXECUTE msdb.dbo.sp_add_jobschedule @job_id = @JobID, @name = N'Nightly',\n   @enabled = 1,\n   @freq_type = 4,", script);
			}
		}
	}

	// Off-tree objects the host reaches by location: a credential, a full-text catalog and a job schedule.
	public class OffTreeBrowserTests
	{
		/// <summary>
		/// Canned replies for credential BackupCred, full-text catalog c1 with its languages and
		/// permissions, schedule 8 named Nightly, the schedule list and the filegroups;
		/// BrowserTabs.Grants is included as one of the answers.
		/// </summary>
		static readonly string[] Answers = { "AS \\[CredentialID\\].*WHERE c\\.name = @Name\n\nCredentialID int\tName nvarchar\tCredentialIdentity nvarchar\tDateCreated datetime\tDateModified datetime\tProviderName nvarchar\n65536\tBackupCred\tDOMAIN\\\\backup\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tNULL\n", "AS \\[CatID\\]\n\nCatID int\tName nvarchar\tRootPath nvarchar\tLastPopulationDate datetime\tPopulateStatus int\tIndexSize int\tItemCount int\tUniqueKeyCount int\tLogSize int\tHasFullTextIndexedTables nvarchar\tOwner nvarchar\tAccentSensitivity nvarchar\tDefault nvarchar\tFilegroup nvarchar\n5\tc1\tNULL\t2024-05-01 03:00:00.000\t0\t2\t1200\t3400\t0\t1\tdbo\t1\t1\tPRIMARY\n", "FROM sys\\.fulltext_languages l\n\nName nvarchar\tID int\nEnglish\t1033\nGerman\t1031\n", BrowserTabs.Grants, "AS \\[ScheduleUniqueID\\].*WHERE s\\.schedule_id = @ScheduleID\n\nScheduleID int\tScheduleUniqueID varbinary\tName nvarchar\tOwner nvarchar\tEnabled bit\tFrequencyType int\tFrequencyInterval int\tFrequencySubdayType int\tFrequencySubdayInterval int\tFrequencyRelativeInterval int\tFrequencyRecurrenceFactor int\tActiveStartDate int\tActiveEndDate int\tActiveStartTime int\tActiveEndTime int\tDateCreated datetime\tDateModified datetime\tVersionNumber int\n8\t0x55555555555555555555555555555555\tNightly\tsa\t1\t4\t1\t1\t0\t0\t0\t20190102\t99991231\t21000\t235959\t2019-01-02 09:00:00.000\t2019-01-02 09:00:00.000\t1\n", "AS \\[job_count\\]\\s+FROM msdb\\.dbo\\.sysschedules s\\s+ORDER BY\n\nschedule_id int\tschedule_name nvarchar\towner nvarchar\tEnabled int\tfreq_type int\tfreq_interval int\tfreq_subday_type int\tfreq_subday_interval int\tfreq_relative_interval int\tfreq_recurrence_factor int\tactive_start_date int\tactive_end_date int\tactive_start_time int\tactive_end_time int\tdate_created datetime\tjob_count int\n8\tNightly\tsa\t1\t4\t1\t1\t0\t0\t0\t20190102\t99991231\t21000\t235959\t2019-01-02 09:00:00.000\t1\n", "FROM sys\\.data_spaces ds\\s+LEFT JOIN sys\\.filegroups fg\n\nID int\tName nvarchar\tIsDefault bit\tIsReadOnly bit\tIsFileStream bit\tFiles int\n1\tPRIMARY\t1\t0\t0\t1\n2\tFG2023\t0\t0\t0\t1\n3\tFG2024\t0\t0\t0\t1\n" };

		/// <summary>
		/// Checks each off-tree object's tabs and a slice of its properties.
		/// </summary>
		[Fact]
		public void TabsShowTheCredentialCatalogAndSchedule()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The credential is reached by kind and name.
				TrlCollection credential = BrowserTabs.At(connection, "CREDENTIAL/BackupCred").GetTrls();
				// A credential has two tabs.
				Assert.Equal(new[] { "Properties", "Script" }, credential.Select(t => t.Name));
				// The answer's value doubles the backslash, and the shown identity has a single
				// one.
				Assert.Equal(new[] { "Identity", "DOMAIN\\backup" }, BrowserTabs.Shown(credential[0]).Skip(6).Take(2));
				// The catalog's location holds its database and then its name.
				TrlCollection catalog = BrowserTabs.At(connection, "FULLTEXTCATALOG/Sales/c1").GetTrls();
				// A catalog has three tabs.
				Assert.Equal(new[] { "Properties", "Permissions", "Script" }, catalog.Select(t => t.Name));
				// PopulateStatus 0 is expected as Idle and IndexSize 2 as 2 MB.
				Assert.Equal(new[] { "Population status", "Idle", "Catalog size", "2 MB" }, BrowserTabs.Shown(catalog[0]).SkipWhile(p => p != "Population status").Take(4));
				// No other answer holds clerk, so this checks the catalog's permissions are read
				// from BrowserTabs.Grants.
				Assert.Contains("clerk", BrowserTabs.Shown(catalog[1]));
				// The schedule is reached through a location with several segments ending in its
				// name.
				TrlCollection schedule = BrowserTabs.At(connection, "SCHEDULE/8/8//Nightly").GetTrls();
				// A schedule has two tabs.
				Assert.Equal(new[] { "Properties", "Script" }, schedule.Select(t => t.Name));
				// Past the first six shown strings come the name and owner pairs.
				Assert.Equal(new[] { "Name", "Nightly", "Owner", "sa" }, BrowserTabs.Shown(schedule[0]).Skip(6).Take(4));
			}
		}

		/// <summary>
		/// Checks the scripts of the credential, the catalog and the schedule.
		/// </summary>
		[Fact]
		public void ScriptsCreateTheCredentialCatalogAndSchedule()
		{
			// Shared answers for the class.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The credential node gives the script tab as its last child.
				ITrl credential = BrowserTabs.At(connection, "CREDENTIAL/BackupCred");
				// The secret stays a placeholder, and the identity keeps one backslash.
				Assert.EndsWith("USE [master];\nGO\nCREATE CREDENTIAL [BackupCred] WITH IDENTITY = N'DOMAIN\\backup', SECRET = <pwd>;\nGO\n", BrowserTabs.Script(credential.GetTrls().Last()));
				// The catalog's own Source is read.
				ITrl catalog = BrowserTabs.At(connection, "FULLTEXTCATALOG/Sales/c1");
				// AccentSensitivity 1 gives ACCENT_SENSITIVITY ON, Default 1 gives AS DEFAULT, and
				// the owner dbo gives the AUTHORIZATION.
				Assert.EndsWith("USE [Sales];\nGO\nCREATE FULLTEXT CATALOG [c1] \nWITH ACCENT_SENSITIVITY = ON\nAS DEFAULT\nAUTHORIZATION [dbo];\nGO\n", ((ITrlSource)catalog).Source);
				// A daily schedule (the server's type 4) is scripted as daily.
				ITrl schedule = BrowserTabs.At(connection, "SCHEDULE/8/8//Nightly");
				// FrequencyType 4 and FrequencyInterval 1 from the schedule row are written as the
				// schedule's frequency.
				Assert.Contains("EXECUTE msdb.dbo.sp_add_schedule @schedule_name = N'Nightly',\n   @enabled = 1,\n   @freq_type = 4,\n   @freq_interval = 1,", BrowserTabs.Script(schedule.GetTrls().Last()));
				// The host's recreate script is the stored schedule's, not a new one's defaults.
				Assert.Contains("@freq_type = 4,\n   @freq_interval = 1,\n   @freq_subday_type = 1,\n   @freq_subday_interval = 0,\n   @freq_relative_interval = 0,\n   @freq_recurrence_factor = 0,\n   @active_start_date = 20190102,", ((ITrlSource)schedule).RecreateSource);
			}
		}
	}

	// A database's tabs, each made as the database's node makes it (the node's child list holds the script Trl), and the
	// server's SQL Server Agent view.
	public class DatabaseBrowserTests
	{
		/// <summary>
		/// Checks the database properties and the options, filegroups, files, grants and extended
		/// properties tabs.
		/// </summary>
		[Fact]
		public void TabsShowTheDatabaseItsOptionsFilesGrantsAndDescription()
		{
			// BrowserTabs.DatabaseProperties answers the properties; the others give the options
			// row, two filegroups, a data and a log file, two database grants, and one description
			// property.
			using (var server = new TestServer(BrowserTabs.DatabaseProperties, "AS \\[VardecimalStorageFormatEnabled\\]\n\nName nvarchar\tAutoClose nvarchar\tAutoCreateStats nvarchar\tAutoShrink nvarchar\tAutoUpdateStats nvarchar\tAutoUpdateStatsAsyn nvarchar\tCloseCursorOnCommitEnabled nvarchar\tDefaultCursor nvarchar\tAnsiNullDefault nvarchar\tAnsiNullsEnabled nvarchar\tAnsiPaddingEnabled nvarchar\tAnsiWarningsEnabled nvarchar\tArithAbortEnabled nvarchar\tConcatNullYieldsNull nvarchar\tCrossDBOwnershipChainingEnabled nvarchar\tDateCorrelationOptEnabled nvarchar\tNumericRoundAbort nvarchar\tParameterization nvarchar\tQuotedIdentifiersEnabled nvarchar\tRecursiveTriggersEnabled nvarchar\tTrustworthy nvarchar\tRecoveryModel int\tPageVerify int\tReadOnly nvarchar\tState int\tStateDesc nvarchar\tInStandBy nvarchar\tUserAccess int\tUserAccessDesc nvarchar\tComparisonStyle int\tSnapshotIsolationState int\tReadCommittedSnapshot nvarchar\tBrokerEnabled nvarchar\tVardecimalStorageFormatEnabled nvarchar\nSales\t0\t1\t0\t1\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t1\t2\t0\t0\tONLINE\t0\t0\tMULTI_USER\t196609\t1\t1\t0\t0\n",
				"AS \\[IsFileStream\\]\n\nID int\tName nvarchar\tIsDefault bit\tIsReadOnly bit\tIsFileStream bit\tFiles int\n1\tPRIMARY\t1\t0\t0\t1\n2\tARCHIVE\t0\t1\t0\t2\n",
				"AS \\[IsPrimaryFile\\]\n\nName nvarchar\tFileName nvarchar\tFileType int\tFilegroup nvarchar\tFilegroupID int\tSize float\tUsedSpace float\tMaxSize float\tGrowth float\tGrowthType int\tIsPercentGrowth bit\tIsPrimaryFile bit\tFileID int\nSales\t/var/opt/mssql/data/Sales.mdf\t0\tPRIMARY\t1\t8192\t4096\t-1\t65536\t1\t0\t1\t1\nSales_log\t/var/opt/mssql/data/Sales_log.ldf\t1\t\t0\t2048\t512\t2097152\t10\t2\t1\t0\t2\n",
				"AS \\[Grantor\\].*WHERE p\\.class = 0\n\nGrantor nvarchar\tGrantee nvarchar\tGranteeType nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\ndbo\tclerk\tS\tCRTB\tG\ndbo\tauditors\tR\tBADB\tW\n",
				"fn_listextendedproperty\\(NULL, NULL, NULL\n\nName nvarchar\tValue nvarchar\nMS_Description\tOrders and customers\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Compatibility 150 is shown as the bare number.
				Assert.Equal(new[] { "Collation", "SQL_Latin1_General_CP1_CI_AS", "Compatibility", "150", "Recovery model", "FULL" },
					BrowserTabs.Shown(BrowserTabs.At(connection, "DATABASE/Sales/PROPERTIES")).SkipWhile(s => s != "Collation").Take(6));
				// BrowserTabs.Tab builds a tab from a type name under Databases and a location.
				string[] options = BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DatabaseOptionsTrl", "DATABASE/Sales/OPTIONS"));
				// AutoClose 0 shows as False and AutoCreateStats 1 as True.
				Assert.Equal(new[] { "Auto close", "False", "Auto create statistics", "True" }, options.SkipWhile(s => s != "Auto close").Take(4));
				// Parameterization 0 is expected as Simple.
				Assert.Equal(new[] { "Parameterization", "Simple" }, options.SkipWhile(s => s != "Parameterization").Take(2));
				// The ARCHIVE row's flags read default False, read-only True, filestream False,
				// and it holds two files.
				Assert.Equal(new[] { "ARCHIVE", "False", "True", "False", "2" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DBFilegroupsTrl", "DATABASE/Sales/FILEGROUPS")).SkipWhile(s => s != "ARCHIVE"));
				// The files tab is kept to check its grid and its children.
				ITrl files = BrowserTabs.Tab(connection, "Databases.DBFilesTrl", "DATABASE/Sales/FILES");
				// The path is split into folder and file name; FileType 0 shows as Data, Size 8192
				// as 8.00 MB, UsedSpace 4096 as 4.00 MB, and Growth 65536 with MaxSize -1 as
				// growth by 65536 KB, unrestricted.
				Assert.Equal(new[] { "Sales", "/var/opt/mssql/data", "Sales.mdf", "Data", "PRIMARY", "8.00 MB", "4.00 MB", "By 65536 KB, unrestricted growth" },
					BrowserTabs.Shown(files).SkipWhile(s => s != "Sales").Take(8));
				// The files tab has a child Trl per file, in answer order.
				Assert.Equal(new[] { "Sales", "Sales_log" }, files.GetTrls().Select(f => f.Name));
				// Past the first twelve shown strings comes the second grant: auditors' BADB as
				// Backup Database, its state W shown as True, True, False.
				Assert.Equal(new[] { "dbo", "auditors", "Backup Database", "True", "True", "False" },
					BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DatabaseGrantsTrl", "DATABASE/Sales/GRANTS")).Skip(12));
				// The MS_Description value is shown.
				Assert.Contains("Orders and customers", BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DatabaseExtendedPropertiesTrl", "DATABASE/Sales/EXTENDEDPROPERTIES")));
			}
		}

		// Containment (default languages, nested triggers, noise words) comes with SQL Server 2012: older servers' properties
		// neither ask for nor show it.
		[Theory]
		[InlineData("8.0.2039.0")]
		[InlineData("10.0.1600.22")]
		public void PropertiesBefore2012HaveNoContainmentSettings(string version)
		{
			// The theory's version feeds the version answer, and the properties pattern accepts
			// either the older or the newer database catalog.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n",
				"(master\\.dbo\\.sysdatabases|sys\\.databases) d\\s+WHERE d\\.name = @DatabaseName\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tLogSize float\tDataSize float\tIndexSize float\tUnusedSize float\tUnallocatedSpace float"
				+ "\tLastFullBackupDate datetime\tLastDiffBackupDate datetime\tLastLogBackupDate datetime\tDefaultFileGroup nvarchar\tFullTextEnabled nvarchar\tIsBrokerEnabled nvarchar\tIsDbChainingOn nvarchar\tIsTrustworthyOn nvarchar\tLoginSID varbinary\tOwner nvarchar\tOriginalDbName nvarchar\tPrimaryFilePath nvarchar\tSystemObject nvarchar\tFederationMember bit\n"
				+ "Sales\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t80\tFULL\t24\t8\t10\t2\t1\t3\tNULL\tNULL\tNULL\tPRIMARY\t1\t0\t0\t0\t0x01\tsa\t\t/data/Sales.mdf\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// On these versions compatibility 80 is expected as SQL Server 2000 (80).
				Assert.Equal(new[] { "Collation", "SQL_Latin1_General_CP1_CI_AS", "Compatibility", "SQL Server 2000 (80)", "Recovery model", "FULL" },
					BrowserTabs.Shown(BrowserTabs.At(connection, "DATABASE/Sales/PROPERTIES")).SkipWhile(s => s != "Collation").Take(6));
				// No statement naming the database also asks for a default language.
				Assert.DoesNotContain(server.Statements, s => s.Contains("@DatabaseName") && s.Contains("[DefaultLanguageName]"));
			}
		}

		/// <summary>
		/// Checks that the owner is read and shown when the server answers it.
		/// </summary>
		[Fact]
		public void PropertiesShowTheDatabasesOwner()
		{
			// Answered only when the properties ask for the owner.
			string properties = BrowserTabs.DatabaseProperties.Replace("\\].*FROM", "\\].*AS \\[Owner\\].*FROM").Replace("NonTransactedDirectoryName nvarchar\n", "NonTransactedDirectoryName nvarchar\tOwner nvarchar\n").TrimEnd('\n') + "\tsa\n";
			// The server has only the altered properties answer.
			using (var server = new TestServer(properties))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The owner sa is shown under its caption.
				Assert.Equal(new[] { "Owner", "sa" }, BrowserTabs.Shown(BrowserTabs.At(connection, "DATABASE/Sales/PROPERTIES")).SkipWhile(s => s != "Owner").Take(2));
			}
		}

		// The options' Recovery model and Page verify lines show the server's names for them, as the database list does.
		[Theory]
		[InlineData("8.0.2039.0")]
		[InlineData("10.0.1600.22")]
		public void OptionsShowTheRecoveryModelAndPageVerify(string version)
		{
			// The options row carries both the numeric and the text forms of the recovery model
			// and page verify.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n", "AS \\[RecoveryModelDesc\\].*AS \\[PageVerifyDesc\\]\n\nName nvarchar\tAutoClose nvarchar\tAutoCreateStats nvarchar\tAutoShrink nvarchar\tAutoUpdateStats nvarchar\tAutoUpdateStatsAsyn nvarchar\tCloseCursorOnCommitEnabled nvarchar\tDefaultCursor nvarchar\tAnsiNullDefault nvarchar\tAnsiNullsEnabled nvarchar\tAnsiPaddingEnabled nvarchar\tAnsiWarningsEnabled nvarchar\tArithAbortEnabled nvarchar\tConcatNullYieldsNull nvarchar\tCrossDBOwnershipChainingEnabled nvarchar\tDateCorrelationOptEnabled nvarchar\tNumericRoundAbort nvarchar\tParameterization nvarchar\tQuotedIdentifiersEnabled nvarchar\tRecursiveTriggersEnabled nvarchar\tTrustworthy nvarchar\tRecoveryModel int\tRecoveryModelDesc nvarchar\tPageVerify int\tPageVerifyDesc nvarchar\tReadOnly nvarchar\tState int\tStateDesc nvarchar\tInStandBy nvarchar\tUserAccess int\tUserAccessDesc nvarchar\tComparisonStyle int\tSnapshotIsolationState int\tReadCommittedSnapshot nvarchar\tBrokerEnabled nvarchar\tVardecimalStorageFormatEnabled nvarchar\nSales\t0\t1\t0\t1\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t1\tFULL\t1\tTORN_PAGE_DETECTION\t0\t0\tONLINE\t0\t0\tMULTI_USER\t196609\t1\t1\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The options tab is built as in the first database test.
				string[] options = BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DatabaseOptionsTrl", "DATABASE/Sales/OPTIONS"));
				// The text columns are shown, FULL and TORN_PAGE_DETECTION, rather than their
				// numbers.
				Assert.Equal(new[] { "Recovery model", "FULL", "Page verify", "TORN_PAGE_DETECTION" }, options.SkipWhile(s => s != "Recovery model").Take(4));
			}
		}

		/// <summary>
		/// Checks the Agent view reached from the connection's type Trl.
		/// </summary>
		[Fact]
		public void AgentViewShowsTheAgentsStateAndSettings()
		{
			// One Agent settings row: status 4, AutoStart 1, a service account with a doubled
			// backslash, and JobShutdownTimeout 15.
			using (var server = new TestServer("AS \\[AlertReplaceTokens\\]\n\nAgentStatus int\tAutoStart int\tMSXServerName nvarchar\tAgentType int\tStartupAccount nvarchar\tAutoRestart nvarchar\tMaxJobHistLogSize int\tMaxJobHistRows int\tErrorlogFile nvarchar\tErrorloggingLevel int\tErrorRecipient nvarchar\tAgentAutoRestart nvarchar\tLocalHostServer nvarchar\tJobShutdownTimeout int\tCmdExecAccount varbinary\tRegularConnections nvarchar\tHostLoginName nvarchar\tHostLoginPwd varbinary\tLoginTimeout int\tIdleCPUPercent int\tIdleCPUDuration int\tOEMErrorlog nvarchar\tEmailProfile nvarchar\tSaveInSentFolder nvarchar\tCPUPollerEnabled nvarchar\tAlertReplaceTokens nvarchar\n4\t1\tNULL\t2\tNT SERVICE\\\\SQLAgent\t1\t1000\t100\t/var/opt/mssql/log/sqlagent.out\t3\tNULL\t1\tNULL\t15\tNULL\t0\tNULL\tNULL\t30\t10\t600\t0\tNULL\t1\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The view is found by name among the connection's type Trl children; Single fails
				// on none or on duplicates.
				ITrl agent = connection.TypeTrl.GetTrls().Single(t => t.Name == "SQL Server Agent");
				// Shown strings are kept for three checks.
				string[] shown = BrowserTabs.Shown(agent);
				// The status and startup values are expected as Running and Automatic.
				Assert.Equal(new[] { "Service state", "Running", "Startup type", "Automatic" }, shown.SkipWhile(s => s != "Service state").Take(4));
				// The doubled backslash in the answer is shown as one.
				Assert.Equal(new[] { "Startup account", "NT SERVICE\\SQLAgent" }, shown.SkipWhile(s => s != "Startup account").Take(2));
				// JobShutdownTimeout 15 is shown with its unit, as 15 seconds.
				Assert.Equal(new[] { "Shutdown time-out interval", "15 seconds" }, shown.SkipWhile(s => s != "Shutdown time-out interval").Take(2));
			}
		}
	}
}
