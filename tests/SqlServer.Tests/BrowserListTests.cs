using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Quest.Toad.Filter;
using Quest.Toad.Map;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The browser: the server's node and the lists below it, as the host walks them.
	static class Browser
	{
		/// <summary>The login's server permissions (the databases list reads them).</summary>
		public const string Permissions = "FROM sys\\.server_permissions p\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\nVWSS\tVIEW SERVER STATE\tG\n";
		/// <summary>The databases list's answer: Sales2, a user database the login can open.</summary>
		public const string Sales2 = "FROM sys\\.databases sd\n\nName nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\t" +
			"IsSystemDatabase bit\tLastBackupDate datetime\tSourceDbId int\tContainment tinyint\tIsBrokerEnabled bit\tDatabaseId int\n" +
			"Sales2\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t0\t5\n";

		/// <summary>
		/// A list as the host reaches it: "TYPE" the server node's list of that type (Types/...), or by its location through
		/// the scheme when the server node has none; "TYPE/db" the list of the type in a database (Databases/db/...) by its
		/// location, since under Mono a database node can't list its children (they include its script Trl, whose class
		/// holds a WPF object).
		/// </summary>
		public static ITrl List(SqlServerConnection connection, string path)
		{
			string[] parts = path.Split('/');
			if (parts.Length == 1 && connection.TypeTrl.GetTrls().Any(t => t.Parser.Type == path)) return connection.TypeTrl.GetTrls().Single(t => t.Parser.Type == path);
			return StartTests.Provider.Scheme.ImplementTrl(new TrlParser(connection.TypeTrlPath) { Type = parts[0], Schema = parts.Length > 1 ? parts[1] : null }.Trl, connection);
		}

		/// <summary>The nodes a list shows; a list read in the background shows them when it tells it is updated.</summary>
		public static TrlCollection Rows(ITrl list)
		{
			using (var updated = new ManualResetEventSlim())
			{
				((BaseTrl)list).Updated += (s, e) => updated.Set();
				TrlCollection rows = list.GetTrls();
				if (!(list is BaseSqlTrl) || !((BaseSqlTrl)list).BackgroundProcessing) return rows;
				Tasks.Wait(() => updated.IsSet); // told on this thread, when it pumps
				return list.GetTrls();
			}
		}

		/// <summary>The answer to each list's query, by the list's type: two rows of objects of the type.</summary>
		public static readonly Dictionary<string, string> Lists = new Dictionary<string, string>
		{
			{ "TABLE", Answer("FROM sys\\.tables", "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\tPartitioned bit", "Orders\tdbo\tU\t0\t0|Parts\tops\tU\t0\t1") },
			{ "VIEW", Answer("FROM sys\\.all_views", "Name nvarchar\tSchema nvarchar\tIsSystemObject bit\tIsEncrypted bit\tSchemaBinding nvarchar", "Big Orders\tdbo\t0\t0\t0|Stock\tops\t0\t1\t1") },
			// An index in no data space (one of a memory-optimized table) is given as on a filegroup.
			{ "INDEX", Answer("ISNULL\\(RTRIM\\(ds\\.type\\), 'FG'\\).*FROM .*sys\\.indexes", "SchemaName nvarchar\tObjectName nvarchar\tIndexName nvarchar\tIndexType int\tObjectType nvarchar\tDataspaceType nvarchar\tSpatialType int\tEnabled bit", "dbo\tOrders\tPK_Orders\t1\tU\tFG\t0\t1|ops\tStock\tIX_Stock\t2\tV\tFG\t0\t0") },
			// Archive's owner has no login (a database restored from another server): the server names none.
			{ "DATABASE", Answer("ISNULL\\(SUSER_SNAME\\(sd\\.owner_sid\\), N''\\).*FROM sys\\.databases sd", "Name nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tLastBackupDate datetime\tSourceDbId int\tContainment tinyint\tIsBrokerEnabled bit\tDatabaseId int", "Archive\t\t1\tOFFLINE\t0\tMULTI_USER\t1\t0\t2024-05-01 10:30:00.000\tNULL\t0\t0\t6|Sales\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t1\t5") },
			{ "STOREDPROC", Answer("obj\\.type IN \\('P'", "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsSystemObject bit\tIsEncrypted bit", "AddOrder\tdbo\tP\t0\t0|Ship\tops\tPC\t0\t0") },
			{ "EXSTOREDPROC", Answer("obj\\.type = 'X'", "Name nvarchar\tOwner nvarchar\tIsSystemObject bit", "xp_one\tdbo\t0|xp_two\tsys\t1") },
			{ "UDF", Answer("obj\\.type IN \\('FN'", "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsSystemObject bit\tIsEncrypted bit\tSchemaBinding nvarchar", "Split\tops\tTF\t0\t0\t0|Tax\tdbo\tFN\t0\t0\t1") },
			{ "ASSEMBLY", Answer("FROM sys\\.assemblies", "Name nvarchar\tOwner nvarchar", "Geo\tdbo|Text\tdbo") },
			{ "XMLSCHEMACOLLECTION", Answer("FROM sys\\.xml_schema_collections", "Name nvarchar\tSchema nvarchar", "Invoice\tdbo|Order\tops") },
			{ "DATABASE-TRIGGER", Answer("FROM sys\\.triggers\\) obj", "Name nvarchar\tTriggerType nvarchar", "AuditDdl\tTR|ClrDdl\tTA") },
			{ "UDDT", Answer("is_user_defined = 1", "Name nvarchar\tSchema nvarchar\tCLRType bit\tTableType bit\tBaseType nvarchar", "Lines\tops\t0\t1\t|Phone\tdbo\t0\t0\tnvarchar") },
			{ "RULE", Answer("obj\\.type = 'R'", "Name nvarchar\tOwner nvarchar", "Positive\tdbo|Zip]Code\to]ps") },
			// A default whose owner was changed is still listed in its schema (su).
			{ "DEFAULT", Answer("su\\.name AS \"Owner\".*so\\.type = 'D'", "Name nvarchar\tOwner nvarchar", "Today\tdbo|Ze]ro\to]ps") },
			{ "SEQUENCE", Answer("FROM .*sys\\.sequences obj", "Name nvarchar\tSchema nvarchar", "InvoiceNo\tdbo|Order]No\to]ps") },
			{ "SYSDATATYPE", Answer("is_user_defined = 0", "Name nvarchar\tOwner nvarchar", "int\tsys|nvarchar\tsys") },
			{ "SYNONYM", Answer("FROM sys\\.synonyms", "Name nvarchar\tSchema nvarchar\tBaseObjectDatabase nvarchar\tBaseObjectSchema nvarchar\tBaseObjectObject nvarchar", "Clients\tdbo\tCrm\tdbo\tCustomers|Go]ods\to]ps\t\tdbo\tParts") },
			{ "USER", Answer("FROM sys\\.database_principals\\) obj\\s+LEFT JOIN sys\\.server_principals", "Name nvarchar", "clerk|guest") },
			{ "ROLE", Answer("obj\\.type IN \\('R', 'A'\\)", "Name nvarchar\tIsFixedRole bit\tIsAppRole bit", "Auditors\t0\t1|db_owner\t1\t0") },
			{ "SCHEMA", Answer("FROM .*sys\\.schemas obj", "Name nvarchar", "dbo|o]ps") },
			{ "ASYMMETRICKEY", Answer("FROM sys\\.asymmetric_keys", "Name nvarchar", "PayKey|ShipKey") },
			{ "CERTIFICATE", Answer("FROM sys\\.certificates", "Name nvarchar", "Backup Cert|Signer") },
			{ "SYMMETRICKEY", Answer("FROM sys\\.symmetric_keys", "Name nvarchar", "CardKey|SsnKey") },
			{ "FULLTEXTCATALOG", Answer("FROM .*sys\\.fulltext_catalogs", "Name nvarchar", "Docs|Notes") },
			{ "PARTITIONSCHEME", Answer("FROM .*sys\\.partition_schemes\\) obj", "Name nvarchar", "ByMonth|ByYear") },
			{ "PARTITIONFUNCTION", Answer("FROM .*sys\\.partition_functions\\) obj", "Name nvarchar", "MonthFn|YearFn") },
			{ "LOGIN", Answer("sys\\.server_principals WHERE type IN", "Name nvarchar\tType nvarchar\tIsSA bit\tHasAccess bit\tEnabled bit", "clerk\tS\t0\t1\t1|DOMAIN\\\\ops\tU\t0\t1\t0") },
			{ "SERVERROLE", Answer("WHERE type = 'R'\\) obj", "Name nvarchar\tIsFixedRole int", "Auditors\t0|sysadmin\t1") },
			{ "CREDENTIAL", Answer("FROM sys\\.credentials", "Name nvarchar", "Backup|Proxy") },
			{ "SERVER-TRIGGER", Answer("FROM sys\\.server_triggers", "Name nvarchar\tTriggerType nvarchar", "LogonAudit\tTR|LogonClr\tTA") },
			{ "LINKEDSERVER", Answer("obj\\.is_linked = 1", "Name nvarchar", "Archive|Remote") },
			{ "MAINTPLAN", Answer("sysdbmaintplans", "PlanID nvarchar\tName nvarchar\tLegacy bit", "2a1c0e55-5b6e-4a8c-9d8e-0f1a2b3c4d5e\tNightly\t0|3b2d1f66-6c7f-4b9d-8e9f-1a2b3c4d5e6f\tWeekly\t1") },
			{ "SQLSERVERERRORLOG", Answer("master\\.sys\\.xp_enumerrorlogs", "Name nvarchar\tArchiveNo int\tCreateDate datetime\tLogSize int", "Current\t0\t2024-05-02 08:00:00.000\t2048|Archive #1\t1\t2024-05-01 08:00:00.000\t4096") },
			{ "TRACE", Answer("FROM sys\\.traces", "TraceID int\tIsRunning bit\tTraceFile nvarchar\tIsShutdown bit\tIsDefault bit", "1\t1\tC:\\\\log\\\\log.trc\t0\t1|2\t0\t\t0\t0") },
			{ "RESOURCEPOOL", Answer("AS \\[IsSystem\\]", "name nvarchar\tIsSystem bit\tIsEnabled bit", "default\t1\t1|Reports\t0\t1") },
			{ "ALERT", Answer("msdb\\.dbo\\.sysalerts", "Name nvarchar\tEnabled bit", "Disk Full\t1|Log Full\t0") },
			{ "OPERATOR", Answer("msdb\\.dbo\\.sysoperators", "Name nvarchar\tEnabled bit", "Night Shift\t1|On Call\t0") },
			{ "JOB", Answer("FROM msdb\\.dbo\\.sysjobs\\) obj", "JobID uniqueidentifier\tName nvarchar\tIsEnabled bit\tJobType nvarchar\tStatus int\tMessage nvarchar\tcurrent_execution_status int", "1e0d4b3c-2a19-4f8e-8d7c-6b5a49382716\tBackup\t1\tL\t1\tdone\t4|2f1e5c4d-3b2a-4a9f-9e8d-7c6b5a493827\tPurge\t0\tM\t0\tfailed\t4") },
			{ "AGENTERRORLOG", Answer("xp_enumerrorlogs 2", "ArchiveNo int\tCreateDate datetime\tSize int", "0\t2024-05-02 08:00:00.000\t100|1\t2024-05-01 08:00:00.000\t200") },
		};

		/// <summary>An answer: the expression, then one result set of the header and rows ('|' between rows).</summary>
		public static string Answer(string expression, string header, string rows)
		{
			return expression + "\n\n" + header + "\n" + rows.Replace("|", "\n") + "\n";
		}
	}

	// Each list reached from the server's node shows its rows as nodes: the server-level list (Types/...) and the one in a
	// database (Databases/<db>/...) are one class and one path; the rows below take one or the other.
	public class BrowserListTests
	{
		[Theory]
		[InlineData("TABLE", "Orders,Parts")]
		[InlineData("VIEW/Sales2", "Big Orders,Stock")]
		[InlineData("INDEX", "IX_Stock,PK_Orders")]
		[InlineData("DATABASE", "Archive,Sales")]
		[InlineData("STOREDPROC/Sales2", "AddOrder,Ship")]
		[InlineData("EXSTOREDPROC", "xp_one,xp_two")]
		[InlineData("UDF", "Split,Tax")]
		[InlineData("ASSEMBLY/Sales2", "Geo,Text")]
		[InlineData("XMLSCHEMACOLLECTION", "Invoice,Order")]
		[InlineData("DATABASE-TRIGGER/Sales2", "AuditDdl,ClrDdl")]
		[InlineData("UDDT", "Lines,Phone")]
		[InlineData("RULE/Sales2", "Positive,Zip]Code")]
		[InlineData("DEFAULT", "Today,Ze]ro")]
		[InlineData("SEQUENCE/Sales2", "InvoiceNo,Order]No")]
		[InlineData("SYSDATATYPE", "int,nvarchar")]
		[InlineData("SYNONYM/Sales2", "Clients,Go]ods")]
		[InlineData("USER", "clerk,guest")]
		[InlineData("ROLE/Sales2", "Auditors,db_owner")]
		[InlineData("SCHEMA", "dbo,o]ps")]
		[InlineData("ASYMMETRICKEY/Sales2", "PayKey,ShipKey")]
		[InlineData("CERTIFICATE", "Backup Cert,Signer")]
		[InlineData("SYMMETRICKEY/Sales2", "CardKey,SsnKey")]
		[InlineData("FULLTEXTCATALOG", "Docs,Notes")]
		[InlineData("PARTITIONSCHEME/Sales2", "ByMonth,ByYear")]
		[InlineData("PARTITIONFUNCTION", "MonthFn,YearFn")]
		[InlineData("LOGIN", "clerk,DOMAIN\\ops")]
		[InlineData("SERVERROLE", "Auditors,sysadmin")]
		[InlineData("CREDENTIAL", "Backup,Proxy")]
		[InlineData("SERVER-TRIGGER", "LogonAudit,LogonClr")]
		[InlineData("LINKEDSERVER", "Archive,Remote")]
		[InlineData("MAINTPLAN", "Nightly,Weekly")]
		[InlineData("SQLSERVERERRORLOG", "Current - 05/02/2024 08:00:00,Archive #1 - 05/01/2024 08:00:00")]
		[InlineData("TRACE", "1,2")]
		[InlineData("RESOURCEPOOL", "default,Reports")]
		[InlineData("ALERT", "Disk Full,Log Full")]
		[InlineData("OPERATOR", "Night Shift,On Call")]
		[InlineData("JOB", "Backup,Purge")]
		[InlineData("AGENTERRORLOG", "Current - 05/02/2024 08:00:00,Archive #1 - 05/01/2024 08:00:00")]
		public void ListShowsItsRowsAsNodes(string path, string expected)
		{
			using (var server = new TestServer(Browser.Lists[path.Split('/')[0]], Browser.Sales2, Browser.Permissions))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.Equal(expected.Split(','), Browser.Rows(Browser.List(connection, path)).Select(t => t.Name));
				if (path.Contains("/")) Assert.Contains(server.Statements, s => s.Contains("Sales2")); // a database's list runs there
			}
		}

		// A list that names no database runs in the connection's, also after the databases list read the server's
		// permissions (a location of the server, whose part names none) and after a list of another database was read.
		[Fact]
		public void ServerNodeListRunsInTheConnectionsDatabase()
		{
			using (var server = new TestServer(Browser.Lists["TABLE"], Browser.Sales2, Browser.Permissions))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Browser.Rows(Browser.List(connection, "DATABASE"));
				Browser.Rows(Browser.List(connection, "TABLE/Sales2"));
				Assert.Equal(new[] { "Orders", "Parts" }, Browser.Rows(Browser.List(connection, "TABLE")).Select(t => t.Name));
				Assert.Contains(server.Statements, s => s.StartsWith("USE [Sales];") && s.Contains("FROM sys.tables"));
			}
		}

		// The server's node opens the lists of a database's objects in the connection's database, as the host's browser does:
		// their rows are that database's objects, whose scripts run there, also after a list of another database was read.
		[Fact]
		public void ServerNodeListsTheConnectionsDatabase()
		{
			using (var server = new TestServer(DefaultBrowserTests.Answers.Concat(new[] { Browser.Answer("so\\.type = 'D'", "Name nvarchar\tOwner nvarchar", "d1\tdbo"), Browser.Lists["TABLE"] }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Browser.Rows(Browser.List(connection, "TABLE/Shop"));
				ITrl @default = Assert.Single(Browser.Rows(TrlScheme.GetTypeTrls(connection).Single(t => t.Parser.Type == "DEFAULT")));
				Assert.Equal("Default Sales.dbo.d1", @default.Description);
				Assert.EndsWith("USE [Sales];\nGO\nSET QUOTED_IDENTIFIER ON;\nGO\nCREATE DEFAULT [dbo].[d1] AS 0\nGO\n", BrowserTabs.Script(@default.GetTrls().Last()));
			}
		}

		// On SQL Server 2000 the indexes list hides only the system tables' indexes: those of a user table whose name begins
		// with "sys" are listed.
		[Fact]
		public void IndexesListOn2000KeepsUserTablesNamedSys()
		{
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039.0\t3\n",
				Browser.Answer("\\.\\.sysindexes i.*\\) obj\\s+WHERE 1 = 1.*OBJECTPROPERTY\\(obj\\.id, N'IsMSShipped'\\) = 1", "SchemaName nvarchar\tObjectName nvarchar\tIndexName nvarchar\tIndexType int\tObjectType nvarchar\tDataspaceType nvarchar\tSpatialType int\tEnabled bit",
					"dbo\tOrders\tPK_Orders\t1\tU\tFG\t0\t1|dbo\tSystemLog\tIX_SystemLog\t2\tU\tFG\t0\t1")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.Equal(new[] { "IX_SystemLog", "PK_Orders" }, Browser.Rows(Browser.List(connection, "INDEX/Sales2")).Select(t => t.Name));
			}
		}

		// The server's node lists the categories of its version and edition: full-text search only on 9, resource pools from
		// 10, sequences from 11, no Agent on Express. Full-text search, SQL Mail and Database Mail are nodes without rows.
		[Theory]
		[InlineData("9.0.5000.0\t3", "FULLTEXTSEARCH,SQLMAIL,DBMAIL,JOB", "RESOURCEPOOL,SEQUENCE")]
		[InlineData("15.0.2000.5\t4", "SQLMAIL,DBMAIL,RESOURCEPOOL,SEQUENCE", "FULLTEXTSEARCH,JOB")]
		public void ServerNodeListsTheCategoriesOfItsVersion(string version, string shown, string hidden)
		{
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				TrlCollection categories = connection.TypeTrl.GetTrls();
				Assert.Subset(new HashSet<string>(categories.Select(t => t.Parser.Type)), new HashSet<string>(shown.Split(',')));
				Assert.Empty(categories.Where(t => hidden.Split(',').Contains(t.Parser.Type)));
				Assert.Empty(categories.Where(t => t.Parser.Type.EndsWith("MAIL") || t.Parser.Type == "FULLTEXTSEARCH").SelectMany(t => t.GetTrls()));
			}
		}
	}

	// A list's filter, as the host applies it (GetFilteredTrls with the list's filter type): its condition reaches the server
	// in the list's query, and the list shows the rows the server gives for it.
	public class BrowserFilterTests
	{
		const string Header = "Name nvarchar\tOwner nvarchar";

		// A name pattern and an owner: only the rows of both; a copied filter keeps an owner of its own.
		[Fact]
		public void NameAndOwnerGiveOnlyTheirRows()
		{
			using (var server = new TestServer(
				Browser.Answer(Regex.Escape("(LOWER(obj.name) LIKE N'zip%') AND (LOWER(SCHEMA_NAME(obj.schema_id)) LIKE N'sales')"), Header, "Zip\tsales|ZipCode\tsales"),
				Browser.Answer(Regex.Escape("(LOWER(SCHEMA_NAME(obj.schema_id)) LIKE N'ops')"), Header, "Zip\tops"),
				Browser.Answer("so\\.type = 'D'", Header, "Today\tdbo|Zip\tops|Zip\tsales|ZipCode\tsales")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (SqlTrl)Browser.List(connection, "DEFAULT/Sales2");
				var filter = (SqlServer2005FilterInfo)Activator.CreateInstance(list.FilterInfoType);
				filter.Criteria = "Zip*";
				filter.SchemaName.Criteria = "Sales";
				var copy = (SqlServer2005FilterInfo)filter.Clone();
				copy.SchemaName.Criteria = "ops";
				Assert.Equal(new[] { "sales.Zip", "sales.ZipCode" }, list.GetFilteredTrls(filter).Select(t => ((BaseTrl)t).ObjectOwner + "." + t.Name));
				Assert.Equal(new[] { "ops.Zip" }, list.GetFilteredTrls(copy).Select(t => ((BaseTrl)t).ObjectOwner + "." + t.Name));
				Assert.Equal(4, list.GetTrls().Count);
			}
		}

		// A copied messages filter still keeps only the user-defined messages.
		[Fact]
		public void CopiedMessagesFilterKeepsOnlyUserDefinedMessages()
		{
			var filter = new SystemMessagesFilterInfo { IsUserDefinedMessage = true };
			var copy = (SystemMessagesFilterInfo)filter.Clone();
			Assert.False(copy.Unfiltered);
			Assert.Contains("(sm.message_id > 50000)", copy.GetSql());
		}

		// The pattern's * and ? are the user's wildcards; LIKE's own (_, %, [) match only themselves.
		[Theory]
		[InlineData("emp_?", "(LOWER(obj.name) LIKE N'%emp[_]_%')", "emp_1")]
		[InlineData("100%", "(LOWER(obj.name) LIKE N'%100[%]%')", "100%")]
		[InlineData("[x]", "(LOWER(obj.name) LIKE N'%[[]x]%')", "[x]")]
		public void LikeWildcardsInAPatternMatchThemselves(string criteria, string condition, string row)
		{
			using (var server = new TestServer(Browser.Answer(Regex.Escape(condition), Header, row + "\tdbo"),
				Browser.Answer("so\\.type = 'D'", Header, "100%\tdbo|1000\tdbo|[x]\tdbo|emp_1\tdbo|empx1\tdbo|x\tdbo")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (SqlTrl)Browser.List(connection, "DEFAULT");
				var filter = (SqlServer2005FilterInfo)Activator.CreateInstance(list.FilterInfoType);
				filter.Criteria = criteria;
				Assert.Equal(new[] { row }, list.GetFilteredTrls(filter).Select(t => t.Name));
			}
		}

		// The Synonyms list's filter adds its condition to the query's own WHERE 1 = 1: the query has one WHERE.
		[Fact]
		public void SynonymsFilterAddsToTheQuerysWhere()
		{
			using (var server = new TestServer(Browser.Lists["SYNONYM"]))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (SqlTrl)Browser.List(connection, "SYNONYM/Sales");
				var filter = (SqlServer2005FilterInfo)Activator.CreateInstance(list.FilterInfoType);
				filter.Criteria = "cust";
				list.GetFilteredTrls(filter);
				string sent = Assert.Single(server.Statements, s => s.Contains("FROM sys.synonyms obj") && s.Contains("(LOWER(obj.name) LIKE N'%cust%')"));
				Assert.Matches("FROM sys\\.synonyms obj\\s+WHERE 1 = 1\\s+AND\\s+\\(LOWER\\(obj\\.name\\) LIKE N'%cust%'\\)\\s+ORDER BY", sent);
			}
		}

		// A list whose filter gives its query no condition (the error logs': a name pattern) keeps the rows whose nodes pass it.
		[Fact]
		public void FilterWithoutConditionKeepsTheRowsThatPassIt()
		{
			using (var server = new TestServer(Browser.Lists["SQLSERVERERRORLOG"]))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (SqlTrl)Browser.List(connection, "SQLSERVERERRORLOG");
				var filter = (SimpleFilterInfo)Activator.CreateInstance(list.FilterInfoType);
				filter.Criteria = "archive";
				Assert.Equal(new[] { "Archive #1 - 05/01/2024 08:00:00" }, list.GetFilteredTrls(filter).Select(t => t.Name));
			}
		}

		// The filters of lists that can hide system objects add the condition that hides them (tables: not shipped with
		// the server; databases: not the four system databases).
		[Theory]
		[InlineData("TABLE", "(LOWER(obj.name) LIKE N'ord%') AND (obj.is_ms_shipped = 0)", "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\tPartitioned bit", "Orders\tdbo\tU\t0\t0")]
		[InlineData("DATABASE", "(LOWER(obj.name) LIKE N'ord%') AND (obj.database_id > 4)", "Name nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tLastBackupDate datetime\tSourceDbId int", "Orders\tsa\t1\tONLINE\t0\tMULTI_USER\tNULL\tNULL")]
		public void SystemObjectsAreHiddenByTheFilter(string path, string condition, string header, string row)
		{
			using (var server = new TestServer(Browser.Answer(Regex.Escape(condition), header, row), Browser.Permissions))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (SqlTrl)Browser.List(connection, path);
				var filter = (SimpleFilterInfo)Activator.CreateInstance(list.FilterInfoType);
				filter.Criteria = "Ord*";
				filter.ShowSystemObjects = false;
				Assert.Equal(new[] { "Orders" }, list.GetFilteredTrls(filter).Select(t => t.Name));
			}
		}

		// The host's Filter... on a list, as the example host's menu runs it (the filter dialog, then the list read again): the
		// list shows the rows of the condition given in the dialog, whose owner field shows its pattern.
		[Fact]
		public void FilterDialogFiltersTheList()
		{
			const string Tables = "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\tPartitioned bit";
			using (var server = new TestServer(Browser.Answer(Regex.Escape("(LOWER(obj.name) LIKE N'%inv%') AND (LOWER(SCHEMA_NAME(obj.schema_id)) LIKE N'dbo')"), Tables, "Invoices\tdbo\tU\t0\t0"),
				Browser.Answer("FROM sys\\.tables", Tables, "Invoices\tdbo\tU\t0\t0|Orders\tdbo\tU\t0\t0"), Browser.Permissions))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var list = (BaseTrl)Browser.List(connection, "TABLE");
				Assert.Equal(2, list.GetTrls().Count);
				string owner = null;
				EditorHost.Reply<System.Windows.Forms.Form>(() => Assert.Equal(System.Windows.Forms.DialogResult.OK, FilterEditor.ShowDialog(list)), dialog =>
				{
					var grid = Views.Find<System.Windows.Forms.PropertyGrid>(dialog).Single();
					var filter = (SqlServer2005FilterInfo)grid.SelectedObject;
					filter.Criteria = "inv";
					filter.SchemaName.Criteria = "dbo";
					var schema = System.ComponentModel.TypeDescriptor.GetProperties(filter)["SchemaName"];
					owner = schema.Converter.ConvertToString(schema.GetValue(filter));
					((System.Windows.Forms.Button)dialog.AcceptButton).PerformClick();
				}, "Form"); // the filter dialog, not an editor another test left open
				list.InvalidateCache();
				try
				{
					Assert.Equal(new[] { "Invoices" }, list.GetTrls().Select(t => t.Name));
					Assert.Equal("dbo", owner);
				}
				finally
				{
					Quest.Toad.Util.Global.Settings.FilterContext[list] = null;
				}
			}
		}
	}

	// Azure lists and tabs: the test takes the edition that may connect to Azure, apart from the other tests.
	[Collection(EditionCollection.Name)]
	public class AzureListTests
	{
		// An Azure server (version 12, edition 5) with the answers given, and a connection to its database Sales2: an unpaid copy
		// may not connect to Azure, so the test's copy counts as paid while it runs.
		private static void OnAzure(Action<TestServer, SqlServerConnection> test, params string[] answers)
		{
			MapValidation.AppFreeware = false;
			try
			{
				using (var server = new TestServer(answers.Concat(new[] { "SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n12.0.2000.8\t5\n" }).ToArray()))
				using (SqlServerConnection connection = server.Connect("Sales2"))
					test(server, connection);
			}
			finally
			{
				MapValidation.AppFreeware = true;
			}
		}

		// On Azure the server's node has the firewall, whose tab lists its rules (each dropped from there, in master), and a database
		// has its federations (a tab).
		[Theory]
		[InlineData("FIREWALL", "FROM sys\\.firewall_rules", "id int\tName nvarchar\tstart_ip_address nvarchar\tend_ip_address nvarchar", "1\tOffice\t10.0.0.1\t10.0.0.9|2\tVpn\t10.8.0.1\t10.8.0.1", "Office,Vpn")]
		[InlineData("FEDERATION/Sales2", "FROM sys\\.federations", "federation_id int\tfederation_name nvarchar\tdistribution_name nvarchar\ttype_name nvarchar\ttype_length int", "1\tByCustomer\tcid\tbigint\t8|2\tByRegion\trid\tint\t4", "ByCustomer,ByRegion")]
		public void AzureListShowsItsRows(string path, string expression, string header, string rows, string expected)
		{
			OnAzure((server, connection) =>
			{
				ITrl list = Browser.List(connection, path);
				if (path == "FIREWALL") list = list.GetTrls().Single();
				TrlCollection nodes = Browser.Rows(list);
				Assert.Equal(expected.Split(','), nodes.Select(t => t.Name));
				if (path == "FIREWALL")
				{
					string[] sent = BrowserDropTests.Drop(server, nodes.ToArray()); // rules, in no database, are dropped together
					Assert.Contains(sent, s => s.Contains("exec sp_delete_firewall_rule @name = [Office];"));
					Assert.Contains(sent, s => s.Contains("exec sp_delete_firewall_rule @name = [Vpn];"));
					Assert.DoesNotContain(") to Vpn", server.Log); // in master, not in a database named after the rule
				}
			}, Browser.Answer(expression, header, rows));
		}

		// An Azure database's federations tab: its members' grid gives each member's database, size, limit and capacity, as the
		// tab reads them from the member, among the columns of the federation's query.
		[Fact]
		public void AzureFederationsTabShowsItsMembers()
		{
			// The server gives the columns asked for: the member's database and size columns only when the query asks for them.
			const string members = "federation_id int\tfederation_name nvarchar\tdistribution_name nvarchar\tdistribution_type nvarchar\ttype_name nvarchar\ttype_length int\ttype_precision int\ttype_scale int\tmember_id int\tfed_member_number bigint\tfederation_range_low bigint\tfederation_range_high bigint\tfederation_member_create_date datetime{0}\n1\tByCustomer\tcid\tRANGE\tbigint\t8\t19\t0\t65536\t1\t0\t1000\tNULL{1}\n";
			OnAzure((server, connection) =>
			{
				string[] shown = BrowserTabs.Shown(Browser.List(connection, "FEDERATION/Sales2"));
				Assert.Equal(new[] { "Federation Member", "Size", "Size Limit", "Capacity", "Member ID", "#", "Low Range", "High Range", "Creation Date",
					"ByCustomer_m1", "10 MB", "1 GB", "0.98%", "65536", "1", "0", "1000", "Federation ID" }, shown.Take(18));
			}, "AS federation_db_name.*WHERE f\\.name = @FederationName\n\n" + string.Format(members, "\tfederation_db_name nvarchar\tfederation_db_size decimal\tfederation_db_sizeStr nvarchar\tfederation_db_max_size bigint\tfederation_db_max_sizeStr nvarchar\tfederation_db_capacity decimal\tfederation_db_capacityStr nvarchar", "\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL"),
				"FROM sys\\.federations f.*WHERE f\\.name = @FederationName\n\n" + string.Format(members, "", ""),
				Browser.Answer("FROM sys\\.federations f", "federation_id int\tfederation_name nvarchar\tdistribution_name nvarchar\tdistribution_type nvarchar\ttype_name nvarchar\ttype_length int\ttype_precision int\ttype_scale int", "1\tByCustomer\tcid\tRANGE\tbigint\t8\t19\t0|2\tByRegion\trid\tRANGE\tint\t4\t10\t0"),
				"DM_DB_PARTITION_STATS\n\n nvarchar\t decimal\t bigint\nByCustomer_m1\t10485760\t1073741824\n");
		}

		// An Azure database's properties give its size and limit; the on-premise space rows (log, data, index, unused,
		// unallocated) are not among them.
		[Fact]
		public void AzureDatabasePropertiesShowNoOnPremiseSpaceRows()
		{
			// The server gives the columns asked for: the space rows only when the query asks for them.
			OnAzure((server, connection) =>
			{
				string[] shown = BrowserTabs.Shown(BrowserTabs.Tab(connection, "Databases.DatabasePropertiesTrl", "DATABASE/Sales2/PROPERTIES"));
				Assert.Equal(new[] { "Owner", "N/A", "System database", "False" }, shown.SkipWhile(s => s != "Owner").Take(4));
				Assert.Equal(new[] { "Size limit", "250 GB", "Space Usage", "Size", "24 MB" }, shown.SkipWhile(s => s != "Size limit").Take(5));
			}, "AS \\[UnallocatedSpace\\].*AS \\[MaxSize\\].*FROM sys\\.databases d\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tLogSize float\tDataSize float\tIndexSize float\tUnusedSize float\tUnallocatedSpace float\tFederationMember bit\tSystemObject nvarchar\tFullTextEnabled nvarchar\tEdition int\tMaxSize int\tLoginSID varbinary\nSales2\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t150\tFULL\t24\t8\t10\t2\t1\t0\t0\t0\t0\t1\t250\t0x01\n",
				"AS \\[MaxSize\\].*FROM sys\\.databases d\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tFederationMember bit\tSystemObject nvarchar\tFullTextEnabled nvarchar\tEdition int\tMaxSize int\tLoginSID varbinary\nSales2\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t150\tFULL\t24\t0\t0\t0\t1\t250\t0x01\n");
		}

		// An Azure role's properties have no role type (every Azure role is a database role).
		[Fact]
		public void AzureRolePropertiesShowNoType()
		{
			// The server gives the columns asked for: a Type only when the query asks for it.
			OnAzure((server, connection) =>
			{
				string[] shown = BrowserTabs.Shown(BrowserTabs.At(connection, "ROLE/Sales2/r1").GetTrls()[0]);
				Assert.Equal(new[] { "Name", "r1", "Fixed role", "False", "Owner", "dbo" }, shown.SkipWhile(s => s != "Name").Skip(2).SkipWhile(s => s != "Name").Take(6));
			}, "AS \\[Type\\].*AS \\[FixedRole\\]\n\nRoleID int\tName nvarchar\tType nvarchar\tFixedRole nvarchar\tOwner nvarchar\tDefaultSchema nvarchar\tDateCreated datetime\tDateModified datetime\n9\tr1\t1\t0\tdbo\tN/A\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n",
				"AS \\[RoleID\\].*AS \\[FixedRole\\]\n\nRoleID int\tName nvarchar\tFixedRole nvarchar\tOwner nvarchar\tDefaultSchema nvarchar\tDateCreated datetime\tDateModified datetime\n9\tr1\t0\tdbo\tN/A\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n");
		}
	
		// An Azure user's script makes the user for its login, gives it its schema and adds it to its role.
		[Fact]
		public void AzureUserScriptCreatesTheUser()
		{
			// The server gives the columns asked for: the default language only when the query asks for it.
			const string user = "UserID int\tName nvarchar\tLoginSID varbinary\tCertificate nvarchar\tAsymmetricKey nvarchar\tDefaultSchema nvarchar\t{0}HasDBAccess nvarchar\tDateCreated datetime\tDateModified datetime\tUserType nvarchar\tAuthType int\n5\tu1\t0x0105\t\t\tOps\t{1}1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tS\t1\n";
			OnAzure((server, connection) =>
			{
				string script = BrowserTabs.Script(BrowserTabs.At(connection, "USER/Sales2/u1").GetTrls().Single(t => t.Name == "Script"));
				Assert.Contains("CREATE USER [u1]\nFOR LOGIN [l1] WITH \nDEFAULT_SCHEMA=[Ops];\nGO\nALTER AUTHORIZATION ON SCHEMA::[Ops] TO [u1];\nGO\nEXEC sp_addrolemember N'db_datareader', N'u1';\nGO\n", script);
			}, "AS \\[DefaultLanguageLCID\\].*WHERE u\\.name = @UserName\n\n" + string.Format(user, "DefaultLanguage nvarchar\tDefaultLanguageLCID int\t", "\tNULL\t"),
				"AS \\[UserID\\].*WHERE u\\.name = @UserName\n\n" + string.Format(user, "", ""),
				"AS \\[RoleName\\].*WHERE u\\.name = @UserName\n\nRoleName nvarchar\ndb_datareader\n", "FROM sys\\.schemas s\\s+INNER JOIN sys\\.database_principals u .*@UserName\n\nName nvarchar\nOps\n",
				"FROM sys\\.schemas obj\n\nName nvarchar\tOwner nvarchar\tID int\ndbo\tdbo\t1\nOps\tu1\t5\n",
				"AS \\[IsAppRole\\].*FROM sys\\.database_principals\\) obj\n\nName nvarchar\tIsFixedRole bit\tIsAppRole bit\tOwner nvarchar\tDateCreated datetime\ndb_datareader\t1\t0\tdbo\t2024-01-02 09:00:00.000\n",
				"AS \\[IsSA\\].*FROM sys\\.sql_logins\\) obj\n\nName nvarchar\tType nvarchar\tIsSA bit\tLoginSID varbinary\tDenyWindowsLogin bit\tHasAccess bit\tEnabled bit\tIsLocked bit\tIsExpired bit\tDateCreated datetime\nl1\tS\t0\t0x0105\t0\t1\t1\t0\t0\t2024-05-01 10:30:00.000\n",
				"AS \\[CurrentDatabase\\].*AS \\[VIEWDATABASESTATE\\]\n\nCurrentDatabase nvarchar\tVIEWDATABASESTATE bit\tVIEWSERVERSTATE bit\nSales2\t1\t0\n");
		}

		// A federation whose query gives no members gets an empty chart.
		[Fact]
		public void AzureFederationWithoutMembersIsCharted()
		{
			using (var chart = new Quest.Toad.SqlServer.Norlera.FederationChartControl())
				chart.Init(new Quest.FastData.FastTable());
		}

		// A federation's members, as the federation's query gives them (the rows given after the header), and its federation.
		const string FederationMembers = "FROM sys\\.federations f.*WHERE f\\.name = @FederationName\n\nfederation_id int\tfederation_name nvarchar\tdistribution_name nvarchar\tdistribution_type nvarchar\ttype_name nvarchar\ttype_length int\ttype_precision int\ttype_scale int\tmember_id int\tfed_member_number bigint\tfederation_range_low bigint\tfederation_range_high bigint\tfederation_member_create_date datetime\n";
		const string Federations = "FROM sys\\.federations f\n\nfederation_id int\tfederation_name nvarchar\tdistribution_name nvarchar\tdistribution_type nvarchar\ttype_name nvarchar\ttype_length int\ttype_precision int\ttype_scale int\n1\tByCustomer\tcid\tRANGE\tbigint\t8\t19\t0\n";

		// A member whose range lies below zero is read in itself, not in the member that holds zero.
		[Fact]
		public void AzureFederationMemberBelowZeroIsReadInItself()
		{
			OnAzure((server, connection) =>
			{
				BrowserTabs.Shown(Browser.List(connection, "FEDERATION/Sales2"));
				Assert.Contains(server.Statements, s => s.Contains("USE FEDERATION [ByCustomer]([cid]=-1000)"));
			}, FederationMembers + "1\tByCustomer\tcid\tRANGE\tbigint\t8\t19\t0\t65536\t1\t-1000\t0\tNULL\n", Federations);
		}
	}
}
