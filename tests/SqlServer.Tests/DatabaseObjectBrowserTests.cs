/*
 * Checks the SQL Server object browser against canned server answers. Each test starts a
 * TestServer with its answers, connects to Sales, and opens an object with BrowserTabs.At using a
 * path made of the kind, the database, the name and, after a double slash, the schema. GetTrls
 * then gives the object's tabs, and the test checks their names, the cells each tab shows
 * (BrowserTabs.Shown) and the script text (BrowserTabs.Script, or ITrlSource.Source on the
 * object). Each answer string is a pattern with regex-escaped brackets and dots, a blank line, a
 * tab-separated header of column names and types, and then the rows. The settings tests change the
 * shared SqlServerSettings.Instance and put the old values back in finally blocks.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// An extended stored procedure's tabs (of master) and its script: the procedure added back from its library.
	public class ExtendedStoredProcBrowserTests
	{
		/// <summary>
		/// The properties row gives the procedure the negative ID -101 and the library xpx.dll in
		/// DllLocation. BrowserTabs.Grants is the shared answer for the Permissions tab, and the
		/// last answer matches the extended-property call made with N'SCHEMA' and N'PROCEDURE'
		/// levels.
		/// </summary>
		static readonly string[] Answers = { "AS \\[ProcID\\].*extended_procedures\n\nProcID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tIsSystemObject nvarchar\tDllLocation nvarchar\n-101\txp_x\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\txpx.dll\n", BrowserTabs.Grants, "fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.PROCEDURE.\n\nName nvarchar\tValue nvarchar\nMS_Description\tWrites the log\n" };

		/// <summary>
		/// The procedure's tabs come in a fixed order, so each tab is checked by its index.
		/// </summary>
		[Fact]
		public void TabsShowTheProcedureItsGrantsAndExtendedProperties()
		{
			// The server and connection are both disposed when the test ends, even if an assertion
			// fails.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The path names master as the database while the connection is to Sales, so the
				// browser must look the procedure up in master.
				TrlCollection tabs = BrowserTabs.At(connection, "EXSTOREDPROC/master/xp_x//dbo").GetTrls();
				// An extended stored procedure has no Dependencies tab, unlike the assembly,
				// collection and type kinds below.
				Assert.Equal(new[] { "Properties", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// xpx.dll comes from the DllLocation column of the properties answer.
				Assert.Contains("xpx.dll", BrowserTabs.Shown(tabs[0]));
				// The first seven shown cells are skipped. The next seven are the first
				// Permissions row as the tab shows it: grantee and type, then the privilege as a
				// word (Execute) and three True/False flags.
				Assert.Equal(new[] { "dbo", "clerk", "S", "Execute", "True", "False", "False" }, BrowserTabs.Shown(tabs[1]).Skip(7).Take(7));
				// The description text comes from the MS_Description row of the extended-property
				// answer.
				Assert.Contains("Writes the log", BrowserTabs.Shown(tabs[2]));
			}
		}

		/// <summary>
		/// The script is the last tab; its expected ending is checked below.
		/// </summary>
		[Fact]
		public void ScriptAddsTheProcedureFromItsLibrary()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl procedure = BrowserTabs.At(connection, "EXSTOREDPROC/master/xp_x//dbo");
				Assert.EndsWith("******/\nUSE [master];\nGO\nEXEC sp_addextendedproc N'xp_x', N'xpx.dll';\nGO\n", BrowserTabs.Script(procedure.GetTrls().Last()));
			}
		}
	}

	// An assembly's tabs: its properties, what uses it (procedures and types made from it), grants, extended properties.
	public class AssemblyBrowserTests
	{
		/// <summary>
		/// Five answers, in tab order: the properties row, the objects that depend on a1 (a
		/// procedure of ObjectType 4 and a type of 103), BrowserTabs.UsesNothing, the shared
		/// grants, and the extended property. In the properties row, SecurityLevel 1, Owner dbo and
		/// Content 0x4D5A9000 feed the script.
		/// </summary>
		static readonly string[] Answers = { "AS \\[AssemblyID\\]\n\nAssemblyID int\tName nvarchar\tOwner nvarchar\tCLRName nvarchar\tSecurityLevel int\tVisible nvarchar\tDateCreated datetime\tDateModified datetime\tCultureInfo nvarchar\tMvID uniqueidentifier\tSimpleName nvarchar\tArchitecture nvarchar\tPublicKey varbinary\tVersionMajor int\tVersionMinor int\tVersionBuild int\tVersionRevision int\tFilename nvarchar\tContent varbinary\n65536\ta1\tdbo\ta1, version=1.2.0.0, culture=neutral, publickeytoken=null, processorarchitecture=msil\t1\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tneutral\t0b8f7b1e-6c5d-4d8e-9f00-123456789abc\ta1\tMSIL\tNULL\t1\t2\t0\t0\ta1.dll\t0x4D5A9000\n", "@deps TABLE.*@ObjectType = 1000\\n@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n4\t\tusp_clr\tdbo\n103\t\tPoint\tdbo\n", BrowserTabs.UsesNothing, BrowserTabs.Grants, "fn_listextendedproperty\\(NULL, N.ASSEMBLY., @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tGeometry helpers\n" };

		[Fact]
		public void TabsShowTheAssemblyAndWhatUsesIt()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The assembly is opened by its name and schema in Sales.
				TrlCollection tabs = BrowserTabs.At(connection, "ASSEMBLY/Sales/a1//dbo").GetTrls();
				// An assembly has a Dependencies tab but no Columns or Parameters tab.
				Assert.Equal(new[] { "Properties", "Dependencies", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				string[] properties = BrowserTabs.Shown(tabs[0]);
				// SecurityLevel 1 in the answer is shown as the words Safe Access, not as the
				// number.
				Assert.Equal(new[] { "Security level", "Safe Access" }, properties.SkipWhile(p => p != "Security level").Take(2));
				// The CLRName column of the answer is read but not shown as a property label.
				Assert.DoesNotContain("CLRName", properties);
				// The two dependents from the @DependencyType = 1 answer come first, then (none).
				Assert.Equal(new[] { "usp_clr", "Point", "(none)" }, BrowserTabs.Shown(tabs[1]));
				// View Definition is a privilege shown from the shared grants answer.
				Assert.Contains("View Definition", BrowserTabs.Shown(tabs[2]));
				Assert.Contains("Geometry helpers", BrowserTabs.Shown(tabs[3]));
			}
		}

		/// <summary>
		/// The script is checked both on the Script tab and on the assembly's own Source.
		/// </summary>
		[Fact]
		public void ScriptCreatesTheAssemblyFromItsBits()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl assembly = BrowserTabs.At(connection, "ASSEMBLY/Sales/a1//dbo");
				// AUTHORIZATION takes the Owner column and PERMISSION_SET = SAFE follows from
				// SecurityLevel 1. The Content bytes are written after FROM as hex with lower-case
				// letters (0x4D5A9000 becomes 0x4d5a9000).
				const string create = "USE [Sales];\nGO\nCREATE ASSEMBLY [a1]\nAUTHORIZATION [dbo]\nFROM 0x4d5a9000\nWITH PERMISSION_SET = SAFE\nGO\n";
				// The tab's script must end with exactly these lines.
				Assert.EndsWith(create, BrowserTabs.Script(assembly.GetTrls().Last()));
				// The object's own Source must end with the same lines as the Script tab, so both
				// paths build the same CREATE ASSEMBLY text.
				Assert.EndsWith(create, ((ITrlSource)assembly).Source);
			}
		}
	}

	// An XML schema collection's tabs: properties, its namespaces, grants and what uses it.
	public class XmlSchemaCollectionBrowserTests
	{
		/// <summary>
		/// Internal because the settings tests below reuse these answers. The XML column holds the
		/// whole schema text that the script writes back. The Namespaces answer has two rows, and
		/// the dependency answer names one table, Orders.
		/// </summary>
		internal static readonly string[] Answers = { "AS \\[XMLSchemaCollID\\]\n\nXMLSchemaCollID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tXML nvarchar\n65537\tx1\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t<xsd:schema xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:orders\"><xsd:element name=\"order\" type=\"xsd:string\"/></xsd:schema>\n", "AS \\[Namespace\\]\n\nNamespace nvarchar\tComponents int\nurn:orders\t1\nurn:items\t3\n", "@deps TABLE.*@ObjectType = 102\\n@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tOrders\tdbo\n", BrowserTabs.UsesNothing, BrowserTabs.Grants };

		[Fact]
		public void TabsShowTheCollectionItsNamespacesAndUsers()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The path follows the same kind/database/name//schema form as the other objects.
				TrlCollection tabs = BrowserTabs.At(connection, "XMLSCHEMACOLLECTION/Sales/x1//dbo").GetTrls();
				// The order of the tabs differs from the assembly's: Dependencies comes after
				// Permissions here.
				Assert.Equal(new[] { "Properties", "Namespaces", "Permissions", "Dependencies", "Script" }, tabs.Select(t => t.Name));
				// 65537 is the XMLSchemaCollID of the properties row, shown as one of the
				// properties.
				Assert.Contains("65537", BrowserTabs.Shown(tabs[0]));
				// The Namespaces tab shows its header cells and then both rows cell by cell, with
				// the component counts kept as text.
				Assert.Equal(new[] { "Namespace", "Components", "urn:orders", "1", "urn:items", "3" }, BrowserTabs.Shown(tabs[1]));
				Assert.Contains("Execute", BrowserTabs.Shown(tabs[2]));
				// The one dependent table from the dependency answer, then (none).
				Assert.Equal(new[] { "Orders", "(none)" }, BrowserTabs.Shown(tabs[3]));
			}
		}

		[Fact]
		public void ScriptCreatesTheCollectionFromItsSchemas()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl collection = BrowserTabs.At(connection, "XMLSCHEMACOLLECTION/Sales/x1//dbo");
				// The XML text from the answer is written inside N'...' right after AS, on a line
				// of its own.
				Assert.EndsWith("CREATE XML SCHEMA COLLECTION [dbo].[x1] AS\nN'<xsd:schema xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:orders\"><xsd:element name=\"order\" type=\"xsd:string\"/></xsd:schema>'\n",
					BrowserTabs.Script(collection.GetTrls().Last()));
			}
		}
	}

	// The collection's script with the settings of its script tab: existence checked, names not schema-qualified.
	[Collection(TestSettings.Collection)]
	public class XmlSchemaCollectionScriptSettingsTests
	{
		/// <summary>
		/// Turns on existence checking and turns off schema qualification, then checks how the
		/// script names the collection.
		/// </summary>
		[Fact]
		public void ExistenceIsCheckedByTheQualifiedName()
		{
			// GetScriptSettings returns the settings object for XML schema collections. The
			// changes below are made on it in place, so they must be undone in the finally block.
			ScriptSettings.BaseScriptSettings settings = SqlServerSettings.Instance.GetScriptSettings(Db.ToadObjectType.XMLSchemaCollection);
			// Both values are saved before anything changes, so that the finally block can restore
			// them.
			bool existence = settings.ScriptExistence, qualify = settings.ScriptOwnerQualify;
			try
			{
				// Turns on the existence check before the server is created, so the script tab
				// reads the new value when it builds the script.
				settings.ScriptExistence = true;
				settings.ScriptOwnerQualify = false;
				using (var server = new TestServer(XmlSchemaCollectionBrowserTests.Answers))
				using (SqlServerConnection connection = server.Connect("Sales"))
				{
					// The script comes from the last tab, the Script tab.
					string script = BrowserTabs.Script(BrowserTabs.At(connection, "XMLSCHEMACOLLECTION/Sales/x1//dbo").GetTrls().Last());
					// Even with qualification off, the existence check compares quotename(schema)
					// + '.' + quotename(name) with the full [dbo].[x1], while the CREATE line that
					// follows names only [x1].
					Assert.Contains("(quotename(s.name) + '.' + quotename(c.name)) = N'[dbo].[x1]')\nCREATE XML SCHEMA COLLECTION [x1] AS\n", script);
				}
			}
			finally
			{
				// Restores the shared settings so that later tests in the collection see the
				// values they had before.
				settings.ScriptExistence = existence;
				settings.ScriptOwnerQualify = qualify;
			}
		}

		// A server role's script tab given the collection's view by the host: it scripts with the role's settings, not the collection's.
		[Fact]
		public void ServerRoleScriptTabShownNextTakesTheRolesSettings()
		{
			// Two settings objects are changed: the collection's existence check is turned on and
			// the server role's is turned off.
			ScriptSettings.BaseScriptSettings settings = SqlServerSettings.Instance.GetScriptSettings(Db.ToadObjectType.XMLSchemaCollection);
			ScriptSettings.BaseScriptSettings role = SqlServerSettings.Instance.GetScriptSettings(Db.ToadObjectType.ServerRole);
			// Each setting's value is kept so the finally block can put it back.
			bool existence = settings.ScriptExistence, roleExistence = role.ScriptExistence;
			try
			{
				settings.ScriptExistence = true;
				role.ScriptExistence = false;
				// The answers for both objects are concatenated, because the collection's tab and
				// the role's tab are both opened on one connection.
				using (var server = new TestServer(XmlSchemaCollectionBrowserTests.Answers.Concat(ServerRoleBrowserTests.Answers).ToArray()))
				using (SqlServerConnection connection = server.Connect("Sales"))
				using (Control previous = ((ITrlShow)BrowserTabs.At(connection, "XMLSCHEMACOLLECTION/Sales/x1//dbo").GetTrls().Last()).Show(null))
				{
					// The role's Script tab is given the collection's view as the one shown before
					// it. The script must still follow the role's own settings.
					string script = BrowserTabs.Script(BrowserTabs.At(connection, "SERVERROLE/sysadmin").GetTrls().Last(), previous);
					// With the role's existence check off, CREATE SERVER ROLE comes right after
					// USE [master] with nothing in between. The role is scripted in master even
					// though the connection is to Sales.
					Assert.EndsWith("USE [master];\nGO\nCREATE SERVER ROLE [sysadmin] AUTHORIZATION [sa];\nGO\nALTER SERVER ROLE [sysadmin] ADD MEMBER [l1];\nGO\n", script);
				}
			}
			finally
			{
				// Both settings go back to their saved values, whether or not the assertion
				// passed.
				settings.ScriptExistence = existence;
				role.ScriptExistence = roleExistence;
			}
		}

		// With the batch separator setting off (its box unchecked), the script tab's script has no GO lines.
		[Fact]
		public void ScriptWithoutBatchSeparatorHasNoGoLines()
		{
			// Only the collection's ScriptBatchSeparator is changed. It is saved here and restored
			// at the end.
			ScriptSettings.BaseScriptSettings settings = SqlServerSettings.Instance.GetScriptSettings(Db.ToadObjectType.XMLSchemaCollection);
			bool separator = settings.ScriptBatchSeparator;
			try
			{
				// With the separator off, the script must contain no line that is just GO.
				settings.ScriptBatchSeparator = false;
				// No block is needed: a single assertion runs inside both usings.
				using (var server = new TestServer(XmlSchemaCollectionBrowserTests.Answers))
				using (SqlServerConnection connection = server.Connect("Sales"))
					Assert.DoesNotContain("\nGO\n", BrowserTabs.Script(BrowserTabs.At(connection, "XMLSCHEMACOLLECTION/Sales/x1//dbo").GetTrls().Last()));
			}
			finally
			{
				settings.ScriptBatchSeparator = separator;
			}
		}
	}

	// A user-defined (alias) type's tabs: general and CLR properties, what uses it, grants, extended properties.
	public class UddtBrowserTests
	{
		/// <summary>
		/// The first answer says what kind of type t1 is: CLRType 0, TableType 0, base type int, so
		/// an alias type. The properties row gives ID 257, type int of length 4, NotNull 1, default
		/// d1 and rule r1 both in dbo, and empty assembly columns. The last answer is the shared
		/// database properties answer.
		/// </summary>
		static readonly string[] Answers = { "AS \\[CLRType\\].*AS \\[TableType\\].*AS \\[BaseType\\]\\s+FROM sys\\.types t\\s+WHERE\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tint\n", "AS \\[TypeID\\].*@UddtName\n\nTypeID int\tName nvarchar\tSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tMaxLength int\tNotNull nvarchar\tAssemblyType nvarchar\tTableType nvarchar\tAllowIdentity nvarchar\tVariableLength nvarchar\tDefault nvarchar\tDefaultSchema nvarchar\tRule nvarchar\tRuleSchema nvarchar\tCollation nvarchar\tAssemblyName nvarchar\tAssemblyClass nvarchar\tBinaryOrdered nvarchar\tFixedLength nvarchar\tProgID nvarchar\tAssemblyQualifiedName nvarchar\tSysTableObjectName nvarchar\tSysTableObjectSchema nvarchar\n257\tt1\tdbo\tint\t4\t10\t0\t4\t1\t0\t0\t1\t0\td1\tdbo\tr1\tdbo\t\t\t\t\t\t\t\t\t\n", "@deps TABLE.*@ObjectType = 101\\n@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tOrders\tdbo\n", BrowserTabs.UsesNothing, BrowserTabs.Grants, "fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.TYPE., @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tCount of items\n", BrowserTabs.DatabaseProperties };

		[Fact]
		public void TabsShowTheTypeWithItsBindings()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// An alias type shows five tabs. The table type below adds Columns, Check
				// Constraints and Constraints.
				TrlCollection tabs = BrowserTabs.At(connection, "UDDT/Sales/t1//dbo").GetTrls();
				Assert.Equal(new[] { "Properties", "Dependencies", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				string[] properties = BrowserTabs.Shown(tabs[0]);
				// The first two shown cells are skipped. The General group label comes next, then
				// the ID label and 257.
				Assert.Equal(new[] { "General", "ID", "257" }, properties.Skip(2).Take(3));
				// The default and the rule are each shown as schema.name, built from two columns:
				// Default d1 with DefaultSchema dbo gives dbo.d1.
				Assert.Equal(new[] { "Default", "dbo.d1", "Rule", "dbo.r1" }, properties.SkipWhile(p => p != "Default").Take(4));
				// AssemblyName is empty for an alias type, so the CLR specific group shows N/A
				// instead of a blank.
				Assert.Equal(new[] { "CLR specific", "Assembly name", "N/A" }, properties.SkipWhile(p => p != "CLR specific").Take(3));
				// The one dependent from the dependency answer, then (none).
				Assert.Equal(new[] { "Orders", "(none)" }, BrowserTabs.Shown(tabs[1]));
				Assert.Contains("Count of items", BrowserTabs.Shown(tabs[3]));
			}
		}

		/// <summary>
		/// The Script tab and the object's Source are both checked; the Source has no header
		/// comment.
		/// </summary>
		[Fact]
		public void ScriptCreatesTheTypeFromItsBaseType()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl type = BrowserTabs.At(connection, "UDDT/Sales/t1//dbo");
				// NotNull 1 in the properties row becomes NOT NULL after the base type int.
				Assert.EndsWith("******/\nUSE [Sales];\nGO\nCREATE TYPE [dbo].[t1] FROM int NOT NULL;\nGO\n", BrowserTabs.Script(type.GetTrls().Last()));
				Assert.EndsWith("CREATE TYPE [dbo].[t1] FROM int NOT NULL;\nGO\n", ((ITrlSource)type).Source);
			}
		}

		// A datetime2(3) type shows, and is scripted with, its fractional digits (the catalog's scale), not its size in bytes (7).
		[Fact]
		public void PropertiesAndScriptGiveADatetime2TypesDigits()
		{
			// Index 2 because each answer's text is the pattern, a blank line and then the header,
			// split on line breaks.
			string properties = Answers[1].Split('\n')[2] + "\n"; // the columns of the type's properties
			// {0} fills the Length column. NumericPrecision is 23, NumericScale 3 and MaxLength 7,
			// so the test can tell which of them the browser used.
			const string stamp = "258\tStamp\tdbo\tdatetime2\t{0}\t23\t3\t7\t1\t0\t0\t0\t0\t\t\t\t\t\t\t\t\t\t\t\t\t\n";
			// The answer with Length 3 matches only a query that contains the scale expression,
			// and it is listed before the plain answer with 7. Both come before the shared
			// answers. If the query took the length in bytes, it would get 7 and the checks below
			// would fail.
			using (var server = new TestServer(new[] { "AS \\[CLRType\\].*AS \\[TableType\\].*AS \\[BaseType\\]\\s+FROM sys\\.types t\\s+WHERE\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tdatetime2\n",
				"THEN t\\.scale ELSE t\\.max_length.*@UddtName\n\n" + properties + string.Format(stamp, 3), "AS \\[TypeID\\].*@UddtName\n\n" + properties + string.Format(stamp, 7) }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Stamp is opened by name, so only the answers above that carry its row are used
				// for its properties.
				TrlCollection tabs = BrowserTabs.At(connection, "UDDT/Sales/Stamp//dbo").GetTrls();
				// The Type property shows the base type with its digits, datetime2(3).
				Assert.Equal(new[] { "Type", "datetime2(3)" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Type").Take(2));
				// The script uses the same precision: datetime2(3), not datetime2(7).
				Assert.EndsWith("CREATE TYPE [dbo].[Stamp] FROM datetime2(3) NOT NULL;\nGO\n", BrowserTabs.Script(tabs.Last()));
			}
		}

		// On SQL Server 2000 the type's recreate script adds it with sp_addtype of dbo (2000 has no sys schema).
		[Fact]
		public void RecreateSourceOn2000AddsTheTypeThroughDbo()
		{
			// The ProductVersion answer 8.0.2039.0 makes the connection a 2000 server. The other
			// answers match queries against systypes, not sys.types, and their header lacks the
			// assembly and table-type columns of the newer layout.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039.0\t3\n", "AS \\[CLRType\\].*FROM systypes t\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tint\n",
				"AS \\[TypeID\\].*FROM systypes t\n\nTypeID int\tName nvarchar\tSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tMaxLength int\tNotNull nvarchar\tAllowIdentity nvarchar\tVariableLength nvarchar\tDefault nvarchar\tDefaultSchema nvarchar\tRule nvarchar\tRuleSchema nvarchar\tCollation nvarchar\n257\tt1\tdbo\tint\t4\t10\t0\t4\t1\t1\t0\t\t\t\t\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// RecreateSource must call sp_addtype through [dbo] and name the owner, the base
				// type and NOT NULL. The leading \n makes sure EXEC starts a line.
				Assert.Contains("\nEXEC [dbo].[sp_addtype] @typename = N't1', @phystype = N'int', @nulltype = N'NOT NULL', @owner = N'dbo';\nGO\n", ((ITrlSource)BrowserTabs.At(connection, "UDDT/Sales/t1//dbo")).RecreateSource);
			}
		}

		// The server sizes an nvarchar type in bytes (max_length 40 for an nvarchar(20)); the script gives its length in characters.
		[Fact]
		public void ScriptGivesAnNvarcharTypesLengthInCharacters()
		{
			// The header of the shared properties answer is used again for the Phone rows.
			string properties = Answers[1].Split('\n')[2] + "\n"; // the columns of the type's properties
			// The Length 20 answer matches only a query that halves max_length for nchar and
			// nvarchar, and it is listed before the Length 40 answer. A query that does not halve
			// it would get 40, which the script would write as nvarchar(40).
			using (var server = new TestServer(new[] { "AS \\[CLRType\\].*AS \\[TableType\\].*AS \\[BaseType\\]\\s+FROM sys\\.types t\\s+WHERE\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tnvarchar\n",
				"WHEN TYPE_NAME\\(t\\.system_type_id\\) IN \\(N'nchar', N'nvarchar'\\) AND t\\.max_length > 0 THEN t\\.max_length / 2.*@UddtName\n\n" + properties + "258\tPhone\tdbo\tnvarchar\t20\t0\t0\t40\t1\t0\t0\t0\t1\t\t\t\t\t\t\t\t\t\t\t\t\t\n",
				"CAST\\(t\\.max_length AS int\\) AS \\[Length\\].*@UddtName\n\n" + properties + "258\tPhone\tdbo\tnvarchar\t40\t0\t0\t40\t1\t0\t0\t0\t1\t\t\t\t\t\t\t\t\t\t\t\t\t\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// nvarchar(20) shows that the length in characters, not in bytes, reaches the
				// CREATE TYPE line.
				Assert.EndsWith("CREATE TYPE [dbo].[Phone] FROM nvarchar(20) NOT NULL;\nGO\n", BrowserTabs.Script(BrowserTabs.At(connection, "UDDT/Sales/Phone//dbo").GetTrls().Last()));
			}
		}

		/// <summary>
		/// TableType 1 with an empty BaseType marks Lines as a table type. The table-type tests
		/// below put this answer first.
		/// </summary>
		const string TableTypeKind = "AS \\[CLRType\\].*AS \\[TableType\\].*AS \\[BaseType\\]\\s+FROM sys\\.types t\\s+WHERE\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t1\t\n";
		/// <summary>
		/// The header of the columns answer that the table-type tests share. The rows they add must
		/// keep to these 27 columns.
		/// </summary>
		const string TableTypeColumns = "ColumnID int\tColumn Name nvarchar\tTypeSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tPrimaryKey bit\tPosInPKey int\tOrderInPKey nvarchar\tNot Null bit\tIdentity bit\tSeed bigint\tIncrement bigint\tRowGuidCol bit\tComputed bit\tComputedText nvarchar\tCollation nvarchar\tDefaultCnstr nvarchar\tDescription nvarchar\tUsesDatabaseCollation bit\tPersisted bit\tXmlSchemaNamespaceSchema nvarchar\tXmlSchemaNamespace nvarchar\tXmlDocumentConstraint int\tUserType nvarchar\n";

		[Fact]
		public void TableTypeTabsShowItsColumnsChecksAndKeys()
		{
			// Two columns are given: LineNo, an identity with seed 1 and increment 1 and a
			// description, and Qty, of user type dbo.Quantity based on int with default ((1)).
			// Then one check on ops.Lines and two key rows, a clustered primary key and a unique
			// constraint.
			using (var server = new TestServer(new[] { TableTypeKind,
				"WHERE c\\.object_id = \\(SELECT tt\\.type_table_object_id\n\n" + TableTypeColumns + "1\tLineNo\tsys\tint\t4\t10\t0\t\t1\t1\tA\t1\t1\t1\t1\t0\t0\t\t\t\tLine number\t1\t0\t\t\t0\t\n2\tQty\tdbo\tQuantity\t4\t10\t0\tint\t0\t0\t\t0\t0\tNULL\tNULL\t0\t0\t\t\t((1))\t\t1\t0\t\t\t0\tQuantity\n",
				"FROM sys\\.check_constraints cc\n\nID int\tSchema nvarchar\tName nvarchar\tDefinition nvarchar\n1001\tops\tLines\t([Qty]>(0))\n",
				"AS \\[UniqueConstr\\]\n\nID int\tName nvarchar\tClustered bit\tIgnoreDupKey bit\tPrimaryKey bit\tUniqueConstr bit\n1\tPK__Lines__1\t1\t0\t1\t0\n2\tUQ__Lines__2\t0\t0\t0\t1\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The table type is in schema ops, and its rows name ops as well.
				TrlCollection tabs = BrowserTabs.At(connection, "UDDT/Sales/Lines//ops").GetTrls();
				// A table type has eight tabs. Columns, Check Constraints and Constraints sit
				// between Permissions and Extended Properties.
				Assert.Equal(new[] { "Properties", "Dependencies", "Permissions", "Columns", "Check Constraints", "Constraints", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// Identity is shown as (seed, increment), so 1 and 1 give (1, 1). Qty's user type
				// is shown as dbo.Quantity followed by its base type int. The list has no cell for
				// LineNo's empty default or for Qty's empty identity and description.
				Assert.Equal(new[] { "LineNo", "int", "True", "True", "(1, 1)", "Line number", "Qty", "dbo.Quantity", "int", "False", "False", "((1))", "Quantity" },
					BrowserTabs.Shown(tabs[3]).SkipWhile(s => s != "LineNo"));
				// The check's owner is shown as schema.name, ops.Lines, next to its definition.
				Assert.Equal(new[] { "Type", "Definition", "ops.Lines", "([Qty]>(0))" }, BrowserTabs.Shown(tabs[4]));
				// The unique constraint's row: its ID, its name, then Clustered, IgnoreDupKey and
				// PrimaryKey as False and UniqueConstr as True.
				Assert.Equal(new[] { "2", "UQ__Lines__2", "False", "False", "False", "True" }, BrowserTabs.Shown(tabs[5]).SkipWhile(s => s != "2"));
			}
		}

		// The server sizes an nvarchar column in bytes (max_length 40 for an nvarchar(20)); a table type's columns show its length in characters.
		[Fact]
		public void TableTypesColumnsGiveAnNvarcharLengthInCharacters()
		{
			// {0} is the Length column of the Label row.
			const string label = "1\tLabel\tsys\tnvarchar\t{0}\t0\t0\t\t0\t0\t\t0\t0\tNULL\tNULL\t0\t0\t\t\t\t\t1\t0\t\t\t0\t\n";
			// As for the alias type, the answer with 20 needs a query that halves c.max_length and
			// is listed first. A query without it falls through to the 40 row.
			using (var server = new TestServer(new[] { TableTypeKind,
				"c\\.max_length / 2.*WHERE c\\.object_id = \\(SELECT tt\\.type_table_object_id\n\n" + TableTypeColumns + string.Format(label, 20),
				"WHERE c\\.object_id = \\(SELECT tt\\.type_table_object_id\n\n" + TableTypeColumns + string.Format(label, 40) }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The tab is looked up by name rather than by index, since only the Columns tab
				// matters here.
				ITrl columns = BrowserTabs.At(connection, "UDDT/Sales/Lines//ops").GetTrls().Single(t => t.Name == "Columns");
				// The column's type is shown with its length in characters.
				Assert.Equal(new[] { "Label", "nvarchar(20)" }, BrowserTabs.Shown(columns).SkipWhile(s => s != "Label").Take(2));
			}
		}

		// A table type's script keeps its primary key and check: their rows hang on the type's table (an object of type TT, not in sys.tables).
		[Fact]
		public void TableTypeScriptKeepsItsKeyAndCheck()
		{
			// The properties header for the 2008-or-later layout. The row below has TableType 1
			// and names the type's table TT_Lines_1 in schema ops (its last two columns).
			const string properties = "TypeID int\tName nvarchar\tSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tMaxLength int\tNotNull nvarchar\tAssemblyType nvarchar\tTableType nvarchar\tAllowIdentity nvarchar\tVariableLength nvarchar\tDefault nvarchar\tDefaultSchema nvarchar\tRule nvarchar\tRuleSchema nvarchar\tCollation nvarchar\tAssemblyName nvarchar\tAssemblyClass nvarchar\tBinaryOrdered nvarchar\tFixedLength nvarchar\tProgID nvarchar\tAssemblyQualifiedName nvarchar\tSysTableObjectName nvarchar\tSysTableObjectSchema nvarchar\n";
			// The header of the index answer that describes the type table's primary key index.
			const string indexes = "IndexID int\tPK bit\tName nvarchar\tCreateDate datetime\tModifyDate datetime\tUnique bit\tIsUniqueConstraint bit\tType int\tColumnList nvarchar\tPadIndex bit\tFillFactor int\tIgnoreDuplKeys bit\tStatsNorecompute bit\tAllowPageLocks bit\tAllowRowLocks bit\tIndexType int\tSpatialType int\tObjectType nvarchar\tDataspaceType nvarchar\tStorageType nvarchar\tStorageName nvarchar\tDescription nvarchar\tPartitionColumn nvarchar\tPartitionFunction nvarchar\tPartitionBoundary nvarchar\tDisabled bit\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\tFilterDefinition nvarchar\n";
			// Every constraint answer starts with this join, so it matches only a query that finds
			// the owner through sys.objects.
			const string onTypeTable = "sys\\.objects t ON t\\.object_id = ";
			// Each query about the type's table is answered for the name TT_Lines_1 from the
			// properties row. The columns answer takes its header from
			// IndexBrowserTests.Answers[2]. The constraints answer through sys.objects lists the
			// key and the check, while the one by @table_name is empty, so the key and check
			// appear only if the browser takes the sys.objects path.
			using (var server = new TestServer(new[] { TableTypeKind, "AS \\[TypeID\\].*@UddtName = N'Lines'\n\n" + properties + "259\tLines\tops\tLines\t-1\t0\t0\t-1\t1\t0\t1\t0\t0\t\t\t\t\t\t\t\t\t\t\t\tTT_Lines_1\tops\n",
				"AS \\[IdentityIsNotForReplication\\].*@ObjectName = N'TT_Lines_1'\n\n" + IndexBrowserTests.Answers[2].Split('\n')[2] + "\n1\tLineNo\tsys\tint\t0\t0\t4\t10\t0\t\t1\t1\tA\t0\t0\t1\t0\tNULL\tNULL\t0\t0\t0\t\t0\t\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n2\tQty\tsys\tint\t0\t0\t4\t10\t0\t\t0\t0\t\t0\t0\t0\t0\tNULL\tNULL\t0\t0\t0\t\t0\t\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n",
				"AS \\[FilterDefinition\\].*@TableName = N'TT_Lines_1'\n\n" + indexes + "1\t1\tPK__Lines__1\t2024-05-01 10:30:00.000\t2024-05-01 10:30:00.000\t1\t0\t1\t[LineNo]\t0\t0\t0\t0\t1\t1\t1\t0\tTT\t\tFG\t\t\t\t\t\t0\t\t\t\n",
				onTypeTable + "o\\.parent_object_id\\s+WHERE o\\.type IN\n\nName nvarchar\tType nvarchar\tID int\nPK__Lines__1\tPK\t11\nCK__Lines__2\tC\t12\n",
				"WHERE o\\.type IN \\('PK', 'UQ', 'C', 'F', 'D'\\) AND t\\.name = @table_name\n\nName nvarchar\tType nvarchar\tID int\n",
				onTypeTable + "kc\\.parent_object_id\\s+INNER JOIN sys\\.index_columns\n\nConstraintName nvarchar\tColumnName nvarchar\tkey_ordinal int\tis_descending_key int\nPK__Lines__1\tLineNo\t1\t0\n",
				onTypeTable + "kc\\.parent_object_id\\s+INNER JOIN sys\\.indexes\n\nConstraintName nvarchar\tFILEGROUP nvarchar\tTYPE int\tPAD_INDEX int\tFILL_FACTOR int\tIGNORE_DUP_KEY int\tSTATISTICS_NORECOMPUTE int\tALLOW_ROW_LOCKS int\tALLOW_PAGE_LOCKS int\tis_descending_key int\nPK__Lines__1\t\t1\t0\t0\t0\t0\t1\t1\t0\n",
				onTypeTable + "cc\\.parent_object_id\n\nName nvarchar\tEnabled bit\tText nvarchar\tNotForReplication int\twithnocheck bit\nCK__Lines__2\t1\t([Qty]>(0))\t0\t0\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The last tab is cast so GetScript can be called with chosen options.
				var script = (Quest.Toad.SqlServer.Trl.BaseObjectScriptTrl)BrowserTabs.At(connection, "UDDT/Sales/Lines//ops").GetTrls().Last();
				// Only primary keys and checks are turned on. The script must put them inside AS
				// TABLE after the columns, and \r\n is turned into \n first so the comparison does
				// not depend on line endings.
				Assert.Contains("CREATE TYPE [ops].[Lines]\nAS TABLE (\n[LineNo] int NOT NULL,\n[Qty] int NULL,\nPRIMARY KEY CLUSTERED ([LineNo] ASC)\nWITH ( IGNORE_DUP_KEY = OFF ),\nCHECK ( ([Qty]>(0)) \n)\n);\n",
					script.GetScript(new Quest.Toad.SqlServer.Doe.Base.ScriptOptions { PrimaryKeysEnabled = true, ChecksEnabled = true }).Replace("\r\n", "\n"));
			}
		}

		// A table type's datetime2(3) column shows its fractional digits (the catalog's scale), not its size in bytes (7), on
		// the Columns tab and among its key's columns.
		[Fact]
		public void TableTypesColumnsShowADatetime2sDigits()
		{
			// {0} is the Length column of the Placed row, an nvarchar-free datetime2 column with
			// precision 23 and scale 3.
			const string placed = "1\tPlaced\tsys\tdatetime2\t{0}\t23\t3\t\t1\t1\tA\t1\t0\tNULL\tNULL\t0\t0\t\t\t\t\t1\t0\t\t\t0\t\n";
			// The key-column answer is matched by its @UDTTIndexName pattern, and {0} fills its
			// Length column.
			const string keyColumn = "AS \\[OrderInKey\\].*@UDTTIndexName\n\nName nvarchar\tColumnID int\tTypeSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tUserType nvarchar\tPosInKey int\tOrderInKey nvarchar\nPlaced\t1\tsys\tdatetime2\t{0}\t23\t3\t\t1\tA\n";
			// Both the columns answer and the key-column answer come in pairs: the one with 3
			// needs the scale expression in the query and is listed first, and the one with 7
			// matches any query. The last answer gives a single primary key.
			using (var server = new TestServer(new[] { TableTypeKind,
				"THEN c\\.scale ELSE c\\.max_length.*WHERE c\\.object_id = \\(SELECT tt\\.type_table_object_id\n\n" + TableTypeColumns + string.Format(placed, 3),
				"WHERE c\\.object_id = \\(SELECT tt\\.type_table_object_id\n\n" + TableTypeColumns + string.Format(placed, 7),
				"THEN c\\.scale ELSE c\\.max_length.*" + string.Format(keyColumn, 3), string.Format(keyColumn, 7),
				"AS \\[UniqueConstr\\]\n\nID int\tName nvarchar\tClustered bit\tIgnoreDupKey bit\tPrimaryKey bit\tUniqueConstr bit\n1\tPK__Lines__1\t1\t0\t1\t0\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Tab 3 is Columns and tab 5 is Constraints, in the order checked by the test
				// above.
				TrlCollection tabs = BrowserTabs.At(connection, "UDDT/Sales/Lines//ops").GetTrls();
				// The Columns tab must give datetime2(3).
				Assert.Equal(new[] { "Placed", "datetime2(3)" }, BrowserTabs.Shown(tabs[3]).SkipWhile(s => s != "Placed").Take(2));
				// The key's columns on the Constraints tab must also give datetime2(3), from the
				// same scale rule.
				Assert.Equal(new[] { "Placed", "datetime2(3)" }, BrowserTabs.Shown(tabs[5]).SkipWhile(s => s != "Placed").Take(2));
			}
		}

		// The type's script with its rule and bindings: the rule is bound to the type after the type is created, not before.
		[Fact]
		public void ScriptWithItsRuleBindsTheRuleAfterTheType()
		{
			// The rule r1's own answer, the types bound to it (t1 on int) and the list of user
			// types are put before the shared answers so the binding queries are matched.
			using (var server = new TestServer(new[] { "AS \\[RuleID\\]\n\nRuleID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tText nvarchar\n7\tr1\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tCREATE RULE dbo.r1 AS @v > 0\n",
				"AS \\[TypeName\\].*rule_object_id\n\nTypeName nvarchar\tSchemaName nvarchar\tBaseType nvarchar\nt1\tdbo\tint\n",
				"FROM sys\\.types obj\\s+WHERE obj\\.is_user_defined = 1\n\nName nvarchar\tSchema nvarchar\tCLRType bit\tTableType bit\tBaseType nvarchar\tLength int\tPrecision int\tScale int\nt1\tdbo\t0\t0\tint\t4\t10\t0\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl type = BrowserTabs.At(connection, "UDDT/Sales/t1//dbo");
				// The options start from those for the type's source, and bindings and rules are
				// then turned on.
				Doe.Base.ScriptOptions options = Doe.Base.ScriptOptions.GetScriptOptionsForSource(type);
				options.ScriptRulesEnabled = options.BindingsEnabled = true;
				string script = ((Trl.BaseObjectScriptTrl)type.GetTrls().Last()).GetScript(options);
				// sp_bindrule must occur between the CREATE TYPE line and the end of the script.
				// If it were missing, IndexOf would return -1 and fall outside the range, so the
				// assertion also requires that it is there.
				Assert.InRange(script.IndexOf("sp_bindrule"), script.IndexOf("CREATE TYPE [dbo].[t1]"), script.Length);
			}
		}
	}

	// A default's tabs: properties, the columns and types bound to it (rows that know their column and type), extended
	// properties; its script takes the value out of the default's text.
	public class DefaultBrowserTests
	{
		/// <summary>
		/// Internal so the settings test below can use it. The answers give d1's text CREATE
		/// DEFAULT dbo.d1 AS 0, two bound columns (dbo.Orders.Qty and Sales.Items.Stock), one bound
		/// type t1, a description, and two answers read by the bindings script. In the last answer,
		/// the Zip type has a NULL default and so is not bound to d1.
		/// </summary>
		internal static readonly string[] Answers = { "AS \\[DefaultID\\]\n\nName nvarchar\tOwner nvarchar\tVersion int\tObject Id int\tCreated datetime\tAlternate Owner bit\tModified datetime\tSchema ID int\tFunction Return int\tSystem BLOB Columns int\tParent nvarchar\tObject Type nvarchar\tDefaultID int\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tText nvarchar\nd1\tdbo\t0\t9\t2024-05-01 10:30:00.000\t0\t2024-05-02 11:00:00.000\t1\t0\t0\tNULL\tD \t9\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tCREATE DEFAULT dbo.d1 AS 0\n", "c\\.default_object_id = so\\.object_id\n\nName nvarchar\tOwner nvarchar\tVersion int\tObject Id int\tCreated datetime\tAlternate Owner bit\tModified datetime\tSchema ID int\tFunction Return int\tSystem BLOB Columns int\tParent nvarchar\tObject Type nvarchar\tSchema nvarchar\tTableSchema nvarchar\tTableName nvarchar\tColumnName nvarchar\tUser Type nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\nd1\tdbo\t0\t9\t2024-05-01 10:30:00.000\t0\t2024-05-02 11:00:00.000\t1\t0\t0\tNULL\tD \tdbo\tdbo\tOrders\tQty\tint\tint\t4\t10\t0\nd1\tdbo\t0\t9\t2024-05-01 10:30:00.000\t0\t2024-05-02 11:00:00.000\t1\t0\t0\tNULL\tD \tdbo\tSales\tItems\tStock\tint\tint\t4\t10\t0\n", "d\\.object_id = t\\.default_object_id\n\nName nvarchar\tOwner nvarchar\tSchema nvarchar\tUserTypeSchema nvarchar\tType nvarchar\tBaseType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\nd1\tdbo\tdbo\tdbo\tt1\tint\t4\t10\t0\n", "fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.DEFAULT., @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tZero when missing\n", "AS \\[Bound Default\\].*c\\.default_object_id\n\nObject Name nvarchar\tColumn Name nvarchar\tBound Schema nvarchar\tBound Default nvarchar\tBound Rule nvarchar\tSQL Data Type nvarchar\tLength int\tPrecision tinyint\tScale tinyint\tCollation nvarchar\tView Order int\tTable_Owner nvarchar\tTable_Name nvarchar\tColumn_Name nvarchar\nOrders\tQty\tdbo\td1\tNULL\tINT\t4\t10\t0\tNULL\t3\tdbo\tOrders\tQty\n", "AS \\[Type_Owner\\].*is_table_type = 0\n\nName nvarchar\tOwner nvarchar\tDefault nvarchar\tRule nvarchar\tData Type nvarchar\tLength int\tPrecision tinyint\tScale tinyint\tCollation nvarchar\tType_Name nvarchar\tType_Owner nvarchar\tBase_Type_Name nvarchar\nd1\tdbo\td1\tNULL\tINT\t4\t10\t0\tNULL\tt1\tdbo\tint\nNULL\tNULL\tNULL\tNULL\tNVARCHAR\t20\t0\t0\tSQL_Latin1_General_CP1_CI_AS\tZip\tdbo\tnvarchar\n" };

		[Fact]
		public void TabsShowTheDefaultAndWhatIsBoundToIt()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The default is opened by name and schema in Sales.
				TrlCollection tabs = BrowserTabs.At(connection, "DEFAULT/Sales/d1//dbo").GetTrls();
				// A default has no Permissions tab but has Bound Columns and Bound Data Types.
				Assert.Equal(new[] { "Properties", "Bound Columns", "Bound Data Types", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// The Text property shows what follows AS in the default's text, with its leading
				// space: AS 0 gives " 0".
				Assert.Equal(new[] { "Text", " 0" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Text").Take(2));
				Assert.Contains("Stock", BrowserTabs.Shown(tabs[1]));
				// The Bound Columns tab's children are DefaultColumnChildTrl rows that carry their
				// table and column, in the answer's order.
				Assert.Equal(new[] { "Orders.Qty", "Items.Stock" }, tabs[1].GetTrls().Cast<DefaultColumnChildTrl>().Select(c => c.TableName + "." + c.ColumnName));
				// The Bound Data Types tab's children carry the user type's name, here t1.
				Assert.Equal(new[] { "t1" }, tabs[2].GetTrls().Cast<DefaultTypeChildTrl>().Select(c => c.UserType));
				Assert.Contains("Zero when missing", BrowserTabs.Shown(tabs[3]));
			}
		}

		[Fact]
		public void ScriptCreatesTheDefaultWithItsValue()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// @default is written with @ because default is a C# keyword.
				ITrl @default = BrowserTabs.At(connection, "DEFAULT/Sales/d1//dbo");
				// The value 0 is taken out of the default's text into a CREATE DEFAULT with the
				// bracketed schema and name.
				Assert.EndsWith("CREATE DEFAULT [dbo].[d1] AS 0\nGO\n", BrowserTabs.Script(@default.GetTrls().Last()));
				// The Source starts with USE [Sales] and SET QUOTED_IDENTIFIER ON, each ended by
				// GO.
				Assert.EndsWith("USE [Sales];\nGO\nSET QUOTED_IDENTIFIER ON;\nGO\nCREATE DEFAULT [dbo].[d1] AS 0\nGO\n", ((ITrlSource)@default).Source);
			}
		}

		// The script tab docked in a window, as the host shows a tab: its text is in sight below the options.
		[Fact]
		public void ScriptTabShowsItsTextInTheWindow()
		{
			// The form is disposed along with the server and the connection.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (Form window = new Form { Size = new Size(800, 600) })
			{
				window.Show(); // the host's view window is open when it takes a tab's view
				// The view is taken from the Script tab with no earlier view.
				Control view = ((ITrlShow)BrowserTabs.At(connection, "DEFAULT/Sales/d1//dbo").GetTrls().Last()).Show(null);
				// Filling the window gives the view the whole client area, so how much of it the
				// text box covers can be measured.
				view.Dock = DockStyle.Fill;
				window.Controls.Add(view);
				// Lets the window run its pending layout and painting before the sizes are read.
				Application.DoEvents();
				// Exactly one text box in the view must hold the script text.
				TextBox text = Views.Find<TextBox>(view).Single(t => t.Text.Contains("CREATE DEFAULT [dbo].[d1] AS 0"));
				// Maps the text box's area into the view's coordinates and clips it to the view's
				// client area, which gives the part of the text box that is in sight.
				Rectangle shown = Rectangle.Intersect(view.ClientRectangle, view.RectangleToClient(text.RectangleToScreen(text.ClientRectangle)));
				// The visible part of the text box must be at least half of the view's height.
				Assert.InRange(shown.Height, view.ClientSize.Height / 2, view.ClientSize.Height);
			}
		}
	}

	// The default's script with the Bindings setting of its script tab: the default bound again to its column and type.
	[Collection(TestSettings.Collection)]
	public class DefaultScriptSettingsTests
	{
		[Fact]
		public void BindingsBindTheDefaultToItsColumnAndType()
		{
			// The Default settings object is shared, so ScriptBindings is saved and restored
			// around the test.
			ScriptSettings.BaseScriptSettings settings = SqlServerSettings.Instance.GetScriptSettings(Db.ToadObjectType.Default);
			bool bindings = settings.ScriptBindings;
			try
			{
				// With bindings on, the script must add the default's sp_bindefault calls.
				settings.ScriptBindings = true;
				using (var server = new TestServer(DefaultBrowserTests.Answers))
				using (SqlServerConnection connection = server.Connect("Sales"))
				{
					// The cast gives access to Source, which builds the script.
					ITrlSource @default = (ITrlSource)BrowserTabs.At(connection, "DEFAULT/Sales/d1//dbo");
					// Read apart, so a script that never ends fails the test instead of holding the run.
					System.Threading.Tasks.Task<string> source = System.Threading.Tasks.Task.Run(() => @default.Source);
					// Wait returns false if the script has not been built after 30 seconds, which
					// fails the assertion.
					Assert.True(source.Wait(30000));
					// Each sp_bindefault names the default as [dbo].[d1]. The column binding names
					// [dbo].[Orders].[Qty] and the type binding names [dbo].[t1], both from the
					// last two answers. The Items.Stock column is not in the Bound Default answer,
					// so it gets no binding.
					Assert.EndsWith("CREATE DEFAULT [dbo].[d1] AS 0\nGO\nEXEC [dbo].[sp_bindefault] @defname = N'[dbo].[d1]', @objname = N'[dbo].[Orders].[Qty]'\nGO\n"
						+ "EXEC [dbo].[sp_bindefault] @defname = N'[dbo].[d1]', @objname = N'[dbo].[t1]'\nGO\n", source.Result);
				}
			}
			finally
			{
				settings.ScriptBindings = bindings;
			}
		}
	}

	// A sequence's tab: its general and detail properties; its script gives the same range.
	public class SequenceBrowserTests
	{
		/// <summary>
		/// The row gives start 1000, increment 5, minimum 1, maximum 999999, current value 1040, no
		/// cycling, and a cache of 50, all for a bigint sequence.
		/// </summary>
		static readonly string[] Answers = { "FROM \\[Sales\\]\\.sys\\.sequences obj\n\nName nvarchar\tSchema nvarchar\tID int\tDateCreated datetime\tDateModified datetime\tSystemObject nvarchar\tstart_value bigint\tincrement bigint\tminimum_value bigint\tmaximum_value bigint\tcurrent_value bigint\tis_cycling nvarchar\tis_cached nvarchar\tcache_size int\tsystem_type_id tinyint\tsystem_type_name nvarchar\tuser_type_id int\tuser_type_name nvarchar\tuser_type_schema nvarchar\tis_based_on_system_type nvarchar\tprecision tinyint\tscale tinyint\tis_exhausted bit\ns1\tdbo\t1205\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t1000\t5\t1\t999999\t1040\t0\t1\t50\t127\tbigint\t127\tbigint\tsys\t1\t19\t0\t0\n" };

		[Fact]
		public void PropertiesShowTheSequencesRange()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A sequence has only two tabs.
				TrlCollection tabs = BrowserTabs.At(connection, "SEQUENCE/Sales/s1//dbo").GetTrls();
				Assert.Equal(new[] { "Properties", "Script" }, tabs.Select(t => t.Name));
				string[] properties = BrowserTabs.Shown(tabs[0]);
				// The Base type property comes from system_type_name.
				Assert.Equal(new[] { "Base type", "bigint" }, properties.SkipWhile(p => p != "Base type").Take(2));
				// The Details group lists the current value first, then the start value and the
				// increment.
				Assert.Equal(new[] { "Details", "Current value", "1040", "Start value", "1000", "Increment", "5" }, properties.SkipWhile(p => p != "Details").Take(7));
			}
		}

		[Fact]
		public void ScriptCreatesTheSequence()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl sequence = BrowserTabs.At(connection, "SEQUENCE/Sales/s1//dbo");
				// is_cached 1 with cache_size 50 gives CACHE 50, and is_cycling 0 gives NO CYCLE.
				// Each clause is on its own line, indented by a tab.
				const string create = "CREATE SEQUENCE [dbo].[s1]\n\tAS bigint\n\tSTART WITH 1000\n\tINCREMENT BY 5\n\tMINVALUE 1\n\tMAXVALUE 999999\n\tCACHE 50\n\tNO CYCLE\nGO\n";
				Assert.EndsWith(create, BrowserTabs.Script(sequence.GetTrls().Last()));
				// The object's Source must end the same way as the Script tab.
				Assert.EndsWith(create, ((ITrlSource)sequence).Source);
			}
		}

		// Two schemas hold a sequence of one name: the script takes the rows of its own schema's sequence.
		[Fact]
		public void ScriptTakesTheSequenceOfItsSchema()
		{
			// The header line of the shared sequence answer, with no rows.
			string header = Answers[0].Split('\n')[2];
			// The dbo sequence Ticket is an int from 1 to 999.
			const string dbo = "Ticket\tdbo\t1206\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t1\t1\t1\t999\t1\t0\t1\t10\t56\tint\t56\tint\tsys\t1\t10\t0\t0\n";
			// The ops sequence Ticket counts down by -2 from -10, between -100 and 0. It cycles,
			// is not cached and has a NULL cache size.
			const string ops = "Ticket\tops\t1207\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t-10\t-2\t-100\t0\t-10\t1\t0\tNULL\t56\tint\t56\tint\tsys\t1\t10\t0\t0\n";
			// The first answer matches only a query filtered by @Schema = N'ops' and returns the
			// ops row alone. The second answer matches any sequence query and lists the dbo row
			// first, so a query without the filter would give the dbo values.
			using (var server = new TestServer("FROM \\[Sales\\]\\.sys\\.sequences obj.*@Schema = N'ops'\n\n" + header + "\n" + ops, "FROM \\[Sales\\]\\.sys\\.sequences obj\n\n" + header + "\n" + dbo + ops))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl sequence = BrowserTabs.At(connection, "SEQUENCE/Sales/Ticket//ops");
				// The ops values show through: the negative start, increment, minimum and maximum,
				// is_cached 0 as NO CACHE and is_cycling 1 as CYCLE.
				Assert.EndsWith("CREATE SEQUENCE [ops].[Ticket]\n\tAS int\n\tSTART WITH -10\n\tINCREMENT BY -2\n\tMINVALUE -100\n\tMAXVALUE 0\n\tNO CACHE\n\tCYCLE\nGO\n", BrowserTabs.Script(sequence.GetTrls().Last()));
			}
		}

		// A decimal(38,0) sequence whose start and maximum are beyond bigint: the script keeps them.
		[Fact]
		public void ScriptKeepsADecimalSequencesValuesBeyondBigint()
		{
			// The replacement changes start_value, minimum_value, maximum_value and current_value
			// to decimal(38,0). increment has no _value suffix, so it stays bigint.
			string header = Answers[0].Split('\n')[2].Replace("_value bigint", "_value decimal(38,0)");
			// Start 100000000000000000000 and maximum 999999999999999999999 are larger than the
			// largest bigint, 9223372036854775807.
			const string big = "Big\tdbo\t1208\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t100000000000000000000\t1\t1\t999999999999999999999\t1\t0\t0\tNULL\t108\tnumeric\t108\tnumeric\tsys\t1\t38\t0\t0\n";
			using (var server = new TestServer("FROM \\[Sales\\]\\.sys\\.sequences obj\n\n" + header + "\n" + big))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				string script = BrowserTabs.Script(BrowserTabs.At(connection, "SEQUENCE/Sales/Big//dbo").GetTrls().Last());
				// Both values must reach the script digit for digit.
				Assert.Contains("\tSTART WITH 100000000000000000000\n", script);
				Assert.Contains("\tMAXVALUE 999999999999999999999\n", script);
			}
		}
	}

	// A system data type's one tab: its properties.
	public class SystemDataTypeBrowserTests
	{
		[Fact]
		public void PropertiesShowTheTypesSize()
		{
			// A single answer gives int with max length 4, precision 10 and scale 0.
			using (var server = new TestServer("AS \\[MaxLength\\].*t\\.is_user_defined = 0\n\nName nvarchar\tMaxLength smallint\tPrecision tinyint\tScale tinyint\tNotNull nvarchar\tCollation nvarchar\tIsCLR nvarchar\nint\t4\t10\t0\t0\tNULL\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Assert.Single fails unless the type has exactly one tab.
				ITrl tab = Assert.Single(BrowserTabs.At(connection, "SYSDATATYPE/Sales/int").GetTrls());
				// Past the first two cells, the tab shows label and value pairs: Name, Max length
				// and Precision.
				Assert.Equal(new[] { "Name", "int", "Max length", "4", "Precision", "10" }, BrowserTabs.Shown(tab).Skip(2).Take(6));
			}
		}
	}

	// A synonym's tabs: what it stands for, grants, extended properties.
	public class SynonymBrowserTests
	{
		/// <summary>
		/// The synonym's Server column is empty, its Database is Archive, and it points at
		/// dbo.Orders2019. Then come the shared grants and the description.
		/// </summary>
		static readonly string[] Answers = { "AS \\[SynonymID\\]\n\nSynonymID int\tName nvarchar\tSynonymSchema nvarchar\tDateCreated datetime\tDateModified datetime\tServer nvarchar\tDatabase nvarchar\tSchema nvarchar\tObject nvarchar\n1301\ts1\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t\tArchive\tdbo\tOrders2019\n", BrowserTabs.Grants, "fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.SYNONYM., @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tOld orders\n" };

		[Fact]
		public void TabsShowWhatTheSynonymStandsFor()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				TrlCollection tabs = BrowserTabs.At(connection, "SYNONYM/Sales/s1//dbo").GetTrls();
				Assert.Equal(new[] { "Properties", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// Database, Schema and Object are shown as label and value pairs, in that order.
				Assert.Equal(new[] { "Database", "Archive", "Schema", "dbo", "Object", "Orders2019" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Database").Take(6));
				// clerk comes from the shared grants answer.
				Assert.Contains("clerk", BrowserTabs.Shown(tabs[1]));
				Assert.Contains("Old orders", BrowserTabs.Shown(tabs[2]));
			}
		}

		[Fact]
		public void ScriptCreatesTheSynonymForItsObject()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl synonym = BrowserTabs.At(connection, "SYNONYM/Sales/s1//dbo");
				// With no server given, the synonym is created for a three-part name: database,
				// schema, object.
				const string create = "CREATE SYNONYM [dbo].[s1] FOR [Archive].[dbo].[Orders2019];\nGO\n";
				Assert.EndsWith(create, BrowserTabs.Script(synonym.GetTrls().Last()));
				Assert.EndsWith(create, ((ITrlSource)synonym).Source);
			}
		}
	}

	// A user's tabs: properties, roles, schemas owned, securables, grants, extended properties; its script makes the user,
	// gives it its schema and adds it to its roles.
	public class UserBrowserTests
	{
		/// <summary>
		/// The user u1 maps to login l1 with default schema Ops and UserType S. The answers then
		/// give its two roles, the schema Ops it owns, and its rights on dbo.Orders and schema Ops.
		/// The last three answers give the current database Sales, the schema list (where u1 owns
		/// Ops) and the roles of the database.
		/// </summary>
		static readonly string[] Answers = { "AS \\[UserID\\].*WHERE u\\.name = @UserName\n\nUserID int\tName nvarchar\tLogin nvarchar\tLoginSID varbinary\tCertificate nvarchar\tAsymmetricKey nvarchar\tDefaultSchema nvarchar\tDefaultLanguage nvarchar\tDefaultLanguageLCID int\tHasDBAccess nvarchar\tDateCreated datetime\tDateModified datetime\tUserType nvarchar\tAuthType int\n5\tu1\tl1\t0x0105\t\t\tOps\t\tNULL\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tS\t1\n", "AS \\[RoleName\\].*WHERE u\\.name = @UserName\n\nRoleName nvarchar\ndb_datareader\nclerks\n", "FROM sys\\.schemas s\\s+INNER JOIN sys\\.database_principals u .*@UserName\n\nName nvarchar\nOps\n", "@ServerOrDb = N'D'\n\nObjectType nvarchar\tSchemaName nvarchar\tObjectName nvarchar\tColumnName nvarchar\tGrantor nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nU\tdbo\tOrders\t\tdbo\tSL\tG\nSCM\t\tOps\t\tdbo\tAL\tW\n", BrowserTabs.Grants, "fn_listextendedproperty\\(NULL, N.USER., @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tReport reader\n", "AS \\[CurrentDatabase\\].*AS \\[VIEWDATABASESTATE\\]\n\nCurrentDatabase nvarchar\tVIEWDATABASESTATE bit\tVIEWSERVERSTATE bit\nSales\t1\t1\n", "FROM \\[Sales\\]\\.sys\\.schemas obj\n\nName nvarchar\tOwner nvarchar\tID int\ndbo\tdbo\t1\nOps\tu1\t5\n", "AS \\[IsAppRole\\].*FROM \\[Sales\\]\\.sys\\.database_principals\\) obj\n\nName nvarchar\tIsFixedRole bit\tIsAppRole bit\tOwner nvarchar\tDateCreated datetime\ndb_datareader\t1\t0\tdbo\t2024-01-02 09:00:00.000\nclerks\t0\t0\tdbo\t2024-03-01 09:00:00.000\nr1\t0\t0\tdbo\t2024-05-01 10:30:00.000\n" };

		[Fact]
		public void TabsShowTheUserItsRolesAndPermissions()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A user has eight tabs. The last is named after the user itself, after Script.
				TrlCollection tabs = BrowserTabs.At(connection, "USER/Sales/u1").GetTrls();
				Assert.Equal(new[] { "Properties", "Roles", "Schemas Owned", "Securables", "Permissions", "Extended Properties", "Script", "u1" }, tabs.Select(t => t.Name));
				// UserType S is shown as Associated with Sql login. The database name Sales comes
				// from the CurrentDatabase answer.
				Assert.Equal(new[] { "Security type", "Associated with Sql login", "Database name", "Sales", "Login", "l1" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Security type").Take(6));
				// The Roles tab shows a Database Role header and then the two role names in the
				// answer's order.
				Assert.Equal(new[] { "Database Role", "db_datareader", "clerks" }, BrowserTabs.Shown(tabs[1]));
				Assert.Equal(new[] { "Name", "Ops" }, BrowserTabs.Shown(tabs[2]));
				// The securables row U, dbo, Orders, dbo, SL, G is shown with U as Table and SL as
				// Select. The state G becomes True followed by False and False.
				Assert.Equal(new[] { "Table", "dbo", "Orders", "dbo", "Select", "True", "False", "False" }, BrowserTabs.Shown(tabs[3]).SkipWhile(p => p != "Table").Take(8));
				Assert.Contains("Report reader", BrowserTabs.Shown(tabs[5]));
			}
		}

		[Fact]
		public void ScriptCreatesTheUserForItsLogin()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl user = BrowserTabs.At(connection, "USER/Sales/u1");
				const string create = "USE [Sales];\nGO\nCREATE USER [u1]\nFOR LOGIN [l1] WITH \nDEFAULT_SCHEMA=[Ops];\nGO\nALTER AUTHORIZATION ON SCHEMA::[Ops] TO [u1];\nGO\n"
					+ "EXEC sp_addrolemember N'db_datareader', N'u1';\nGO\nEXEC sp_addrolemember N'clerks', N'u1';\nGO\n";
				// The Script tab is at index 6, not last, because the tab named u1 follows it.
				Assert.Contains(create, BrowserTabs.Script(user.GetTrls()[6]));
				// The user's own Source contains the same text: CREATE USER for login l1 with
				// default schema Ops, the Ops schema's owner set to u1, and sp_addrolemember once
				// for each role.
				Assert.Contains(create, ((ITrlSource)user).Source);
			}
		}
	}

	// A database role's tabs: properties, members, schemas owned, securables, grants, extended properties.
	public class DatabaseRoleBrowserTests
	{
		/// <summary>
		/// The first answer says r1 is neither an application role nor a fixed role. The others
		/// give its properties (Type 1, owner dbo), two members (user u1 and role clerks), the
		/// schema Reports it owns, its rights, the shared grants and a description. The last four
		/// answers give the users, the current database, the schemas and the roles.
		/// </summary>
		static readonly string[] Answers = { "AS \\[IsFixedRole\\]\\s+FROM sys\\.database_principals r\\s+WHERE\n\nIsAppRole bit\tIsFixedRole bit\n0\t0\n", "AS \\[RoleID\\].*AS \\[FixedRole\\]\n\nRoleID int\tName nvarchar\tType nvarchar\tFixedRole nvarchar\tOwner nvarchar\tDefaultSchema nvarchar\tDateCreated datetime\tDateModified datetime\n9\tr1\t1\t0\tdbo\tN/A\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n", "FROM sys\\.database_role_members rm.*WHERE r\\.name = @RoleName\n\nName nvarchar\tType nvarchar\nu1\tS\nclerks\tR\n", "FROM sys\\.schemas s\\s+INNER JOIN sys\\.database_principals r .*@RoleName\n\nName nvarchar\nReports\n", "@ServerOrDb = N'D'\n\nObjectType nvarchar\tSchemaName nvarchar\tObjectName nvarchar\tColumnName nvarchar\tGrantor nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\nU\tdbo\tOrders\t\tdbo\tSL\tG\nSCM\t\tOps\t\tdbo\tAL\tW\n", BrowserTabs.Grants, "FROM sys\\.extended_properties ep.*sys\\.database_principals r\n\nName nvarchar\tValue nvarchar\nMS_Description\tReport writers\n", "FROM sys\\.database_principals\\) obj.*WHERE obj\\.type IN \\('S', 'U'\n\nName nvarchar\tUserID int\tLogin nvarchar\tLoginSID varbinary\tDefaultSchema nvarchar\tHasDBAccess bit\tType nvarchar\tCreated datetime\tModified datetime\nu1\t5\tl1\t0x0105\tOps\t1\tSQL_USER\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n", "AS \\[CurrentDatabase\\].*AS \\[VIEWDATABASESTATE\\]\n\nCurrentDatabase nvarchar\tVIEWDATABASESTATE bit\tVIEWSERVERSTATE bit\nSales\t1\t1\n", "FROM \\[Sales\\]\\.sys\\.schemas obj\n\nName nvarchar\tOwner nvarchar\tID int\ndbo\tdbo\t1\nOps\tu1\t5\n", "AS \\[IsAppRole\\].*FROM \\[Sales\\]\\.sys\\.database_principals\\) obj\n\nName nvarchar\tIsFixedRole bit\tIsAppRole bit\tOwner nvarchar\tDateCreated datetime\ndb_datareader\t1\t0\tdbo\t2024-01-02 09:00:00.000\nclerks\t0\t0\tdbo\t2024-03-01 09:00:00.000\nr1\t0\t0\tdbo\t2024-05-01 10:30:00.000\n" };

		[Fact]
		public void TabsShowTheRoleAndItsMembers()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A database role's path has no schema part.
				TrlCollection tabs = BrowserTabs.At(connection, "ROLE/Sales/r1").GetTrls();
				Assert.Equal(new[] { "Properties", "Role Members", "Schemas Owned", "Securables", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// Type 1 is shown as Database Role, and FixedRole 0 as False.
				Assert.Equal(new[] { "Type", "Database Role", "Fixed role", "False" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Type").Take(4));
				// The Role Members tab shows its header, then each member's name and type code as
				// given.
				Assert.Equal(new[] { "Name", "Type", "u1", "S", "clerks", "R" }, BrowserTabs.Shown(tabs[1]));
				Assert.Equal(new[] { "Name", "Reports" }, BrowserTabs.Shown(tabs[2]));
				// Alter is a privilege shown on the Securables tab.
				Assert.Contains("Alter", BrowserTabs.Shown(tabs[3]));
				Assert.Contains("Report writers", BrowserTabs.Shown(tabs[5]));
			}
		}

		// A fixed role's Privileges tab lists the permissions the server builds into it, which no grant gives a fixed role.
		[Fact]
		public void PrivilegesTabListsAFixedRolesPermissions()
		{
			// The two answers before the shared ones match only queries for db_datareader. The
			// first makes it a fixed role, and the second lists its built-in permission from
			// sp_dbfixedrolepermission.
			using (var server = new TestServer(new[] { "AS \\[IsFixedRole\\]\\s+FROM sys\\.database_principals r\\s+WHERE.*N'db_datareader'\n\nIsAppRole bit\tIsFixedRole bit\n0\t1\n", "EXEC sp_dbfixedrolepermission @rolename = @RoleName.*@RoleName = N'db_datareader'\n\nPrivilege nvarchar\nSELECT permission on any object\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The Privileges tab is found by name, as only a fixed role is checked for it
				// here.
				ITrl privileges = BrowserTabs.At(connection, "ROLE/Sales/db_datareader").GetTrls().Single(t => t.Name == "Privileges");
				// The tab shows the Privilege header and the one row from the answer.
				Assert.Equal(new[] { "Privilege", "SELECT permission on any object" }, BrowserTabs.Shown(privileges));
			}
		}

		[Fact]
		public void ScriptCreatesTheRoleAndAddsItsMembers()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl role = BrowserTabs.At(connection, "ROLE/Sales/r1");
				// CREATE ROLE names the owner dbo. A blank line follows its GO, and then
				// sp_addrolemember is called for each member, u1 and then clerks.
				const string create = "USE [Sales];\nGO\nCREATE ROLE [r1] AUTHORIZATION [dbo];\nGO\n\nEXEC sp_addrolemember N'r1', N'u1';\nGO\nEXEC sp_addrolemember N'r1', N'clerks';\nGO\n";
				Assert.Contains(create, BrowserTabs.Script(role.GetTrls().Last()));
				Assert.Contains(create, ((ITrlSource)role).Source);
			}
		}

		[Fact]
		public void ScriptWithObjectPermissionsHasThePermissionsOnTheRole()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var script = (Quest.Toad.SqlServer.Trl.BaseObjectScriptTrl)BrowserTabs.At(connection, "ROLE/Sales/r1").GetTrls().Last();
				// With ObjectPermissionsEnabled, the script adds the permissions held on the role
				// itself, written as a DENY of VIEW DEFINITION ON ROLE::[r1] to [auditors].
				Assert.Contains("DENY VIEW DEFINITION ON ROLE::[r1] TO [auditors];", script.GetScript(new Quest.Toad.SqlServer.Doe.Base.ScriptOptions { ObjectPermissionsEnabled = true }));
			}
		}

		// On SQL Server 2000 a role's owner isn't read (its properties give N/A): the role is added without naming one.
		[Fact]
		public void ScriptOn2000AddsTheRoleWithoutAnOwner()
		{
			// Version 8.0.2039.0 selects the 2000 queries against sysusers. The role row gives N/A
			// as its owner and default schema.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039.0\t3\n", "AS \\[IsFixedRole\\]\\s+FROM sysusers r\n\nIsAppRole bit\tIsFixedRole bit\n0\t0\n",
				"AS \\[RoleID\\].*FROM sysusers r\n\nRoleID int\tName nvarchar\tType nvarchar\tFixedRole nvarchar\tOwner nvarchar\tDefaultSchema nvarchar\tDateCreated datetime\tDateModified datetime\n16400\tr1\t1\t0\tN/A\tN/A\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// TrimEnd('\n') plus a single \n makes the comparison independent of how many
				// blank lines end the script. sp_addrole is called with only the role name.
				Assert.EndsWith("USE [Sales];\nGO\nEXEC dbo.sp_addrole @rolename = N'r1';\nGO\n", BrowserTabs.Script(BrowserTabs.At(connection, "ROLE/Sales/r1").GetTrls().Last()).TrimEnd('\n') + "\n");
			}
		}
	}

	// A schema's tabs: properties, grants, extended properties.
	public class SchemaBrowserTests
	{
		/// <summary>
		/// The schema s1 is owned by u1 and is not a system object. Then come the shared grants and
		/// a description.
		/// </summary>
		static readonly string[] Answers = { "AS \\[SystemObject\\]\\s+FROM sys\\.schemas s\\s+WHERE s\\.name = @Name\n\nID int\tName nvarchar\tOwner nvarchar\tSystemObject nvarchar\n5\ts1\tu1\t0\n", BrowserTabs.Grants, "FROM sys\\.extended_properties ep\\s+INNER JOIN sys\\.schemas s\n\nName nvarchar\tValue nvarchar\nMS_Description\tReporting objects\n" };

		[Fact]
		public void TabsShowTheSchemasOwner()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				TrlCollection tabs = BrowserTabs.At(connection, "SCHEMA/Sales/s1").GetTrls();
				Assert.Equal(new[] { "Properties", "Permissions", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// Owner comes before the Built-in schema property, and SystemObject 0 is shown as
				// False.
				Assert.Equal(new[] { "Owner", "u1", "Built-in schema", "False" }, BrowserTabs.Shown(tabs[0]).SkipWhile(p => p != "Owner").Take(4));
				// auditors comes from the shared grants answer.
				Assert.Contains("auditors", BrowserTabs.Shown(tabs[1]));
				Assert.Contains("Reporting objects", BrowserTabs.Shown(tabs[2]));
			}
		}

		[Fact]
		public void ScriptCreatesTheSchemaForItsOwner()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl schema = BrowserTabs.At(connection, "SCHEMA/Sales/s1");
				// AUTHORIZATION names the Owner column's u1. This CREATE SCHEMA line ends with no
				// semicolon before GO.
				Assert.EndsWith("******/\nUSE [Sales];\nGO\nCREATE SCHEMA [s1] AUTHORIZATION [u1]\nGO\n", BrowserTabs.Script(schema.GetTrls().Last()));
			}
		}
	}

	// Keys and certificates: properties and grants (a symmetric key also what encrypts it); the scripts make new keys of
	// the same kind.
	public class KeyBrowserTests
	{
		/// <summary>
		/// Answers for three objects: asymmetric key k1 (RSA_2048, encrypted by the master key),
		/// certificate c1 (subject Sales signing, InitiatesDialogs 1), symmetric key k1 (AES_256),
		/// what encrypts the symmetric key (certificate c1), and the shared grants. Both keys are
		/// named k1; the path's kind decides which table is queried.
		/// </summary>
		static readonly string[] Answers = { "AS \\[KeyID\\].*FROM sys\\.asymmetric_keys k\n\nKeyID int\tName nvarchar\tOwner nvarchar\tEncryptionType nvarchar\tEncryptionTypeDescr nvarchar\tAlgorithm nvarchar\tAlgorithmDescr nvarchar\tKeyLength int\tLoginSID nvarchar\n256\tk1\tdbo\tMK\tENCRYPTED_BY_MASTER_KEY\t3R\tRSA_2048\t2048\t0x0106\n", "AS \\[CertID\\]\n\nCertID int\tName nvarchar\tOwner nvarchar\tEncryptionType nvarchar\tEncryptionTypeDescr nvarchar\tInitiatesDialogs nvarchar\tIssuerName nvarchar\tSerial# nvarchar\tLoginSID nvarchar\tSubject nvarchar\tBecomesValid datetime\tExpires datetime\n257\tc1\tdbo\tMK\tENCRYPTED_BY_MASTER_KEY\t1\tSales CA\t5c 1a 2b\t0x0107\tSales signing\t2024-01-01 00:00:00.000\t2026-01-01 00:00:00.000\n", "AS \\[KeyID\\].*FROM sys\\.symmetric_keys k\n\nKeyID int\tName nvarchar\tOwner nvarchar\tAlgorithm nvarchar\tAlgorithmDescr nvarchar\tKeyLength int\tGUID nvarchar\tDateCreated datetime\tDateModified datetime\n258\tk1\tdbo\tA3\tAES_256\t256\t5E1D8C2A-4B3F-4F10-9C2E-0A1B2C3D4E5F\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n", "FROM sys\\.key_encryptions e\n\nEncryptionType nvarchar\tEncryptionTypeDescr nvarchar\tEncrypted By nvarchar\nEPUC\tENCRYPTION BY CERTIFICATE\tc1\n", BrowserTabs.Grants };

		[Fact]
		public void TabsShowEachKeysAlgorithmAndGrants()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// An asymmetric key shows Properties, Permissions and Script.
				TrlCollection asymmetric = BrowserTabs.At(connection, "ASYMMETRICKEY/Sales/k1").GetTrls();
				Assert.Equal(new[] { "Properties", "Permissions", "Script" }, asymmetric.Select(t => t.Name));
				// The algorithm description is shown as given, RSA_2048.
				Assert.Equal(new[] { "Algorithm description", "RSA_2048" }, BrowserTabs.Shown(asymmetric[0]).SkipWhile(p => p != "Algorithm description").Take(2));
				Assert.Contains("clerk", BrowserTabs.Shown(asymmetric[1]));
				// A certificate has the same three tabs as an asymmetric key.
				TrlCollection certificate = BrowserTabs.At(connection, "CERTIFICATE/Sales/c1").GetTrls();
				Assert.Equal(new[] { "Properties", "Permissions", "Script" }, certificate.Select(t => t.Name));
				Assert.Equal(new[] { "Subject", "Sales signing" }, BrowserTabs.Shown(certificate[0]).SkipWhile(p => p != "Subject").Take(2));
				TrlCollection symmetric = BrowserTabs.At(connection, "SYMMETRICKEY/Sales/k1").GetTrls();
				// Only the symmetric key has an Encryptions tab, placed second.
				Assert.Equal(new[] { "Properties", "Encryptions", "Permissions", "Script" }, symmetric.Select(t => t.Name));
				// The Encryptions tab shows two header cells, EncryptionTypeDescr and Encrypted
				// By, then the one row from the key_encryptions answer. The EncryptionType code
				// column is not shown.
				Assert.Equal(new[] { "EncryptionTypeDescr", "Encrypted By", "ENCRYPTION BY CERTIFICATE", "c1" }, BrowserTabs.Shown(symmetric[1]));
			}
		}

		[Fact]
		public void ScriptsCreateKeysOfTheSameKind()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl asymmetric = BrowserTabs.At(connection, "ASYMMETRICKEY/Sales/k1");
				// The algorithm comes from AlgorithmDescr, and the owner from Owner.
				Assert.EndsWith("USE [Sales];\nGO\nCREATE ASYMMETRIC KEY [k1] AUTHORIZATION [dbo]\nWITH ALGORITHM =RSA_2048;\nGO\n", BrowserTabs.Script(asymmetric.GetTrls().Last()));
				ITrl certificate = BrowserTabs.At(connection, "CERTIFICATE/Sales/c1");
				string certificateScript = BrowserTabs.Script(certificate.GetTrls().Last());
				// The subject is written as an N'' string, and InitiatesDialogs 1 gives ACTIVE FOR
				// BEGIN_DIALOG = ON.
				Assert.EndsWith("******/\nUSE [Sales];\nGO\nCREATE CERTIFICATE [c1] AUTHORIZATION [dbo]\nWITH SUBJECT = N'Sales signing'\nACTIVE FOR BEGIN_DIALOG = ON;\nGO\n", certificateScript);
				ITrl symmetric = BrowserTabs.At(connection, "SYMMETRICKEY/Sales/k1");
				// After ENCRYPTION BY CERTIFICATE the Source writes < Encrypted >, not the name c1
				// that the Encryptions tab shows.
				Assert.EndsWith("CREATE SYMMETRIC KEY [k1] AUTHORIZATION [dbo]\nWITH ALGORITHM = AES_256\nENCRYPTION BY CERTIFICATE < Encrypted >\nGO\n", ((ITrlSource)symmetric).Source);
			}
		}
	}

	// Partitioning: a scheme's properties and the tables on it, a function's properties and parameter; their scripts map
	// the function's ranges to the scheme's filegroups.
	public class PartitionBrowserTests
	{
		/// <summary>
		/// Scheme ps1 uses function pf1, and one table, Orders, depends on it. Its destinations 1
		/// to 3 are FG2023, FG2024 and PRIMARY. Function pf1 creates 3 partitions on an int
		/// parameter with RANGE RIGHT, and its boundaries are 100 and 200.
		/// </summary>
		static readonly string[] Answers = { "AS \\[SchemeName\\]\n\nID int\tSchemeName nvarchar\tIsDefault nvarchar\tFunctionID int\tFunctionName nvarchar\n65601\tps1\t0\t65536\tpf1\n", "@deps TABLE.*@ObjectType = 201\\n@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tOrders\tdbo\n", BrowserTabs.UsesNothing, "FROM \\[Sales\\]\\.sys\\.partition_schemes\\) obj\n\nName nvarchar\tID int\tFunctionName nvarchar\tIsDefault bit\nps1\t65601\tpf1\t0\n", "AS \\[DestinationID\\]\n\nDestinationID int\tFilegroup nvarchar\n1\tFG2023\n2\tFG2024\n3\tPRIMARY\n", "FROM sys\\.data_spaces ds\\s+LEFT JOIN sys\\.filegroups fg\n\nID int\tName nvarchar\tIsDefault bit\tIsReadOnly bit\tIsFileStream bit\tFiles int\n1\tPRIMARY\t1\t0\t0\t1\n2\tFG2023\t0\t0\t0\t1\n3\tFG2024\t0\t0\t0\t1\n", "AS \\[NOfPrtsCreated\\]\n\nID int\tName nvarchar\tNOfPrtsCreated int\tBoundaryValueOnRight nvarchar\tDateCreated datetime\tDateModified datetime\tBaseType nvarchar\tLength int\tNumericPrecision tinyint\tNumericScale tinyint\tCollation nvarchar\n65536\tpf1\t3\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tint\t4\t10\t0\t\n", "AS \\[id_exAlter\\]\n\nid_exAlter int\ttype_id_exAlter int\tlength_exAlter int\tprecision_exAlter int\tscale_exAlter int\tcollation_exAlter nvarchar\ttype_name_exAlter nvarchar\n1\t56\t4\t10\t0\t\tint\n", "FROM sys\\.partition_range_values rv\n\nboundary_id int\tvalue int\n1\t100\n2\t200\n", BrowserTabs.DatabaseProperties };

		[Fact]
		public void TabsShowTheSchemeAndFunction()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The partition scheme's path gives only the database and the name.
				TrlCollection scheme = BrowserTabs.At(connection, "PARTITIONSCHEME/Sales/ps1").GetTrls();
				Assert.Equal(new[] { "Properties", "Dependencies", "Script" }, scheme.Select(t => t.Name));
				// Skip(8) leaves exactly the last label and value: the function used by the
				// scheme.
				Assert.Equal(new[] { "Partition function used in the scheme", "pf1" }, BrowserTabs.Shown(scheme[0]).Skip(8));
				// The table on the scheme, then (none).
				Assert.Equal(new[] { "Orders", "(none)" }, BrowserTabs.Shown(scheme[1]));
				TrlCollection function = BrowserTabs.At(connection, "PARTITIONFUNCTION/Sales/pf1").GetTrls();
				Assert.Equal(new[] { "Properties", "Parameters", "Script" }, function.Select(t => t.Name));
				// The seventh and eighth cells are the number of partitions, 3 from
				// NOfPrtsCreated.
				Assert.Equal(new[] { "Number of partitions created by the function", "3" }, BrowserTabs.Shown(function[0]).Skip(6).Take(2));
				// Skip(13) leaves the last header cell and the one value, the parameter's type
				// name.
				Assert.Equal(new[] { "type_name_exAlter", "int" }, BrowserTabs.Shown(function[1]).Skip(13));
			}
		}

		[Fact]
		public void ScriptsMapTheRangesToFilegroups()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl function = BrowserTabs.At(connection, "PARTITIONFUNCTION/Sales/pf1");
				// BoundaryValueOnRight 1 gives RANGE RIGHT. The boundary values are listed in
				// boundary_id order, 100 and then 200.
				Assert.EndsWith("CREATE PARTITION FUNCTION [pf1] ( int )\nAS RANGE RIGHT\nFOR VALUES ( 100, 200 );\n", BrowserTabs.Script(function.GetTrls().Last()));
				ITrl scheme = BrowserTabs.At(connection, "PARTITIONSCHEME/Sales/ps1");
				// Two boundaries make three partitions, so the scheme maps them to three
				// filegroups in DestinationID order, one per line.
				Assert.EndsWith("CREATE PARTITION SCHEME [ps1]\nAS PARTITION [pf1] TO ( [FG2023],\n[FG2024],\n[PRIMARY] );\n", BrowserTabs.Script(scheme.GetTrls().Last()));
			}
		}
	}
}
