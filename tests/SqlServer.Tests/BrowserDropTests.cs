/*
 * Drives the SQL Server provider's Drop action end to end against a TestServer that answers
 * statements from canned result sets and records every statement sent to it. Each test finds
 * browser nodes through Browser and looks up the one Drop action that applies to them with DropOf.
 * It then opens SqlServerDropEditForm2 through the action's invoker and presses OK with Execute;
 * Drop wraps these steps and returns only the statements sent from then on. Tests look for the
 * expected DDL in that tail, and some first change the dialog's per-object options or check that a
 * list reads its rows again. Util.Global.CurrentConnection is process-wide state, so the tests
 * that set it clear it in finally.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.SqlServer.ActionHandler;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// Drop: the node menu's Drop opens the drop dialog on a node of a list; OK sends the object's DROP statement to the
	// server, and the list reads its rows again.
	public class BrowserDropTests
	{
		// What the drops read: objects that use the dropped one (none), a database's snapshots (none), a pool's workload
		// groups, the classifier function, the maintenance plans of the server.
		static readonly string[] DropAnswers =
		{
			"@DependencyType\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n",
			"d\\.database_id = s\\.source_database_id\n\nName nvarchar\n",
			Browser.Answer("FROM sys\\.resource_governor_workload_groups", "name nvarchar\timportance nvarchar\tPoolName nvarchar", "Nightly\tLOW\tReports"),
			Browser.Answer("AS \\[ClassifierFunction\\]", "IsEnabled bit\tFunctionName nvarchar\tOwner nvarchar", "1\tClassify\tdbo"),
			Browser.Answer("FROM msdb\\.dbo\\.sysmaintplan_plans ORDER BY name", "id uniqueidentifier\tname nvarchar\tdescription nvarchar\towner nvarchar\tcreate_date datetime", "2a1c0e55-5b6e-4a8c-9d8e-0f1a2b3c4d5e\tNightly\t\tsa\t2024-05-01 10:30:00.000"),
		};

		/// <summary>Opens the drop dialog on the nodes as the node menu does, and presses OK; the statements the server got then.</summary>
		// The nodes' Drop: the dialog's action whose definition takes them (some types have one of their own).
		static ActionEntry DropOf(params ITrl[] nodes)
		{
			// Actions are loaded from the provider's assembly on every call. Single then demands
			// exactly one action whose invoker is a SqlServerDropEditForm2 method named Alter or
			// TraceDrop and which applies to every node; no match, or two, throws and fails the
			// test.
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			return ActionManager.Actions.Single(a => a.Invoker.ActionType == typeof(SqlServerDropEditForm2) && (a.Invoker.MethodName == "Alter" || a.Invoker.MethodName == "TraceDrop") && nodes.All(a.AppliesTo));
		}

		internal static string[] Drop(TestServer server, params ITrl[] nodes)
		{
			ActionEntry entry = DropOf(nodes);
			// The count is taken before Invoke, so the returned tail holds whatever opening the
			// dialog sends as well as what Execute sends.
			int before = server.Statements.Length;
			Assert.True(entry.Invoker.Invoke(entry, nodes));
			// This takes the dialog Invoke just opened, relying on it being last in OpenForms; the
			// using disposes it after Execute, so no dialog stays open for the next test.
			using (SqlServerDropEditForm2 dialog = Application.OpenForms.OfType<SqlServerDropEditForm2>().Last())
			{
				// Execute stands for pressing OK; true means the drop went ahead.
				Assert.True(dialog.Execute());
			}
			return server.Statements.Skip(before).ToArray();
		}

		/// <summary>
		/// Each row gives a list path, the name of the row to drop (null drops from the list node
		/// itself), and a piece of the expected statement. Names holding ] show the bracket
		/// quoting: a schema o]ps and the name Zip]Code come out as [o]]ps].[Zip]]Code], with each
		/// ] doubled. For pool Reports, the Nightly group from DropAnswers, whose PoolName is
		/// Reports, is dropped before the pool. The MAINTPLAN plan id comes from the maintenance
		/// plan answer there. TRACE 2 sets status 0, which stops the trace, before status 2, which
		/// closes it.
		/// </summary>
		[Theory]
		[InlineData("TABLE", "Parts", "DROP TABLE [ops].[Parts]")]
		[InlineData("VIEW/Sales2", "Stock", "DROP VIEW [ops].[Stock]")]
		[InlineData("INDEX/Sales2", "IX_Stock", "DROP INDEX [IX_Stock] \nON [ops].[Stock]")]
		[InlineData("DATABASE", "Sales", "DROP DATABASE [Sales]")]
		[InlineData("STOREDPROC", "Ship", "DROP PROCEDURE [ops].[Ship]")]
		[InlineData("EXSTOREDPROC", "xp_one", "USE [master];\nEXEC sp_dropextendedproc N'xp_one'")]
		[InlineData("UDF/Sales2", "Tax", "DROP FUNCTION [dbo].[Tax]")]
		[InlineData("ASSEMBLY", "Geo", "DROP ASSEMBLY [Geo]")]
		[InlineData("XMLSCHEMACOLLECTION/Sales2", "Order", "DROP XML SCHEMA COLLECTION [ops].[Order]")]
		[InlineData("DATABASE-TRIGGER", "AuditDdl", "DROP TRIGGER [AuditDdl] ON DATABASE")]
		[InlineData("UDDT/Sales2", "Phone", "DROP TYPE [dbo].[Phone]")]
		[InlineData("RULE", "Zip]Code", "DROP RULE [o]]ps].[Zip]]Code]")]
		[InlineData("DEFAULT/Sales2", "Ze]ro", "DROP DEFAULT [o]]ps].[Ze]]ro]")]
		[InlineData("SEQUENCE", "Order]No", "DROP SEQUENCE [o]]ps].[Order]]No]")]
		[InlineData("SYNONYM", "Go]ods", "DROP SYNONYM [o]]ps].[Go]]ods]")]
		[InlineData("USER/Sales2", "clerk", "DROP USER [clerk]")]
		[InlineData("ROLE", "Auditors", "DROP APPLICATION ROLE [Auditors]")]
		[InlineData("SCHEMA/Sales2", "o]ps", "DROP SCHEMA [o]]ps]")]
		[InlineData("ASYMMETRICKEY", "PayKey", "DROP ASYMMETRIC KEY [PayKey]")]
		[InlineData("CERTIFICATE/Sales2", "Signer", "DROP CERTIFICATE [Signer]")]
		[InlineData("SYMMETRICKEY", "CardKey", "DROP SYMMETRIC KEY [CardKey]")]
		[InlineData("FULLTEXTCATALOG/Sales2", "Docs", "DROP FULLTEXT CATALOG [Docs]")]
		[InlineData("PARTITIONSCHEME", "ByYear", "DROP PARTITION SCHEME [ByYear]")]
		[InlineData("PARTITIONFUNCTION/Sales2", "YearFn", "DROP PARTITION FUNCTION [YearFn]")]
		[InlineData("LOGIN", "DOMAIN\\ops", "DROP LOGIN [DOMAIN\\ops]")]
		[InlineData("SERVERROLE", "Auditors", "DROP SERVER ROLE [Auditors]")]
		[InlineData("CREDENTIAL", "Proxy", "USE [master];\nDROP CREDENTIAL [Proxy]")]
		[InlineData("SERVER-TRIGGER", "LogonAudit", "DROP TRIGGER [LogonAudit] ON ALL SERVER")]
		[InlineData("LINKEDSERVER", "Remote", "EXEC master.dbo.sp_dropserver @server = N'Remote', @droplogins = 'droplogins'")]
		[InlineData("MAINTPLAN", "Nightly", "EXEC msdb.dbo.sp_maintplan_delete_plan @plan_id = @plan_id\n@plan_id = '2a1c0e55-5b6e-4a8c-9d8e-0f1a2b3c4d5e'")]
		[InlineData("TRACE", "2", "EXEC master.sys.sp_trace_setstatus 2, 0;\nEXEC master.sys.sp_trace_setstatus 2, 2")]
		[InlineData("RESOURCEPOOL", "Reports", "DROP WORKLOAD GROUP [Nightly]\nEND\nDROP RESOURCE POOL [Reports]")]
		[InlineData("RESOURCEPOOL", null, "ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = null)")]
		[InlineData("ALERT", "Log Full", "EXEC msdb.dbo.sp_delete_alert @name = N'Log Full'")]
		[InlineData("OPERATOR", "On Call", "EXEC msdb.dbo.sp_delete_operator @name = N'On Call'")]
		[InlineData("JOB", "Purge", "EXEC msdb..sp_delete_job @job_id = N'2f1e5c4d-3b2a-4a9f-9e8d-7c6b5a493827', @delete_history = 1")]
		public void DropSendsTheStatementAndTheListReadsItsRowsAgain(string path, string name, string statement)
		{
			// path.Split('/')[0] turns VIEW/Sales2 into VIEW, the key of that type's list answer
			// in Browser.Lists.
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Lists[path.Split('/')[0]], Browser.Sales2, Browser.Permissions }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl list = Browser.List(connection, path);
				TrlCollection rows = Browser.Rows(list);
				ITrl node = name == null ? list : rows.Single(t => t.Name == name); // the resource pools' node detaches the classifier
				// Records whether the drop raised the list's Updated event; this is checked after
				// the drop.
				bool updated = false;
				((BaseTrl)list).Updated += delegate { updated = true; };
				string[] sent = Drop(server, node);
				Assert.Contains(sent, s => s.Contains(statement));
				Assert.True(updated);
				// The first line of a list answer is its regular expression (DropAnswers shows the
				// shape: pattern, empty line, tab-separated header, rows). It is reused here to
				// count the list's queries.
				string expression = Browser.Lists[path.Split('/')[0]].Split('\n')[0];
				// IgnoreCase and Singleline let the pattern match whatever the statement's case
				// and across its line breaks.
				Func<int> queries = () => server.Statements.Count(s => Regex.IsMatch(s, expression, RegexOptions.IgnoreCase | RegexOptions.Singleline));
				int before = queries();
				Browser.Rows(list);
				// Exactly one more list query shows that Rows read from the server again rather
				// than returning the rows it already had.
				Assert.Equal(before + 1, queries());
			}
		}

		// A row of an object's tab is dropped from the tab. (A table's tabs are made as the table makes them: under Mono a
		// table node can't list its tabs, for its script Trl.)
		[Theory]
		[InlineData("RESOURCEPOOL/Reports", "Quest.Toad.SqlServer.Trl.ResourceGovernor.WorkLoadTrl", "/WORKLOAD", null, "Nightly", "DROP WORKLOAD GROUP [Nightly]")]
		[InlineData("TABLE/Sales2/Orders//dbo", "Quest.Toad.SqlServer.Trl.Tables.TableConstraintsTrl", "/CONSTRAINTS", "o\\.type IN \\('PK', 'UQ'\n\nEnumConstraintType int\tName nvarchar\tEnabled bit\tRelativeTableSchema nvarchar\tRelativeTableName nvarchar\tUpdateRule int\tDeleteRule int\n4\tPK_Orders\t1\t\t\t-1\t-1\n8\tFK_Parts\t1\tdbo\tParts\t0\t1\n", "FK_Parts", "ALTER TABLE [dbo].[Orders] \nDROP CONSTRAINT [FK_Parts]")]
		[InlineData("TABLE/Sales2/Orders//dbo", "Quest.Toad.SqlServer.Trl.Tables.TableStatisticsTrl", "/STATISTICS", "FROM sys\\.stats s\n\nName nvarchar\tIsFiltered bit\tFilter nvarchar\nST_Date\t0\t\nST_Open\t1\t([Closed]=(0))\n", "ST_Open", "DROP STATISTICS [dbo].[Orders].[ST_Open]")]
		[InlineData("TABLE/Sales2/Orders//dbo", "Quest.Toad.SqlServer.Trl.Tables.TableTriggersTrl", "/TRIGGERS", "FROM sys\\.triggers tr\n\nName nvarchar\tEnabled bit\tType nvarchar\tInsert bit\tUpdate bit\tDelete bit\tParentType nvarchar\tNotForReplication bit\tIsEncrypted bit\tDefinition nvarchar\tTriggerType nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tAnsiNullsStatus bit\tQuotedIdentifierStatus bit\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\n" +
			"AuditOrders\t1\tAFTER\t1\t1\t0\tU \t0\t0\tCREATE TRIGGER AuditOrders\tTR\t1\tNULL\t1\t1\t\t\t\nStamp\t0\tAFTER\t0\t1\t0\tU \t0\t0\tCREATE TRIGGER Stamp\tTR\t1\tNULL\t1\t1\t\t\t\n", "Stamp", "DROP TRIGGER [dbo].[Stamp]")]
		public void DropOfATabsRowSendsItsStatement(string objectPath, string tabClass, string tab, string answer, string name, string statement)
		{
			// The resource pool row adds no tab answer, because the workload groups answer in
			// DropAnswers already lists the Nightly group of pool Reports.
			using (var server = new TestServer(DropAnswers.Concat(answer == null ? new string[0] : new[] { answer }).Concat(new[] { Browser.Lists["RESOURCEPOOL"] }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Util.Global.CurrentConnection = connection; // the host's current connection, which a constraint row takes
				try
				{
					// ImplementTrl turns the type path plus objectPath into the object's node. Its
					// Location plus the tab suffix, such as /CONSTRAINTS, is where the tab lives.
					string location = StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + objectPath, connection).Location + tab;
					// GetType with true throws if the class name is wrong; CreateInstance calls
					// the tab's constructor that takes the location and the connection.
					ITrl tabTrl = (ITrl)Activator.CreateInstance(typeof(SqlServerProvider).Assembly.GetType(tabClass, true), location, connection);
					// Single fails unless exactly one row of the tab has the name, e.g. FK_Parts
					// among PK_Orders and FK_Parts.
					string[] sent = Drop(server, Browser.Rows(tabTrl).Single(t => t.Name == name));
					Assert.Contains(sent, s => s.Contains(statement));
					Assert.DoesNotContain(sent, s => s.Contains("USE [Reports]")); // a pool's name is no database
				}
				finally
				{
					// CurrentConnection is static, so it is cleared even when an assert throws,
					// and later tests never see this connection.
					Util.Global.CurrentConnection = null;
				}
			}
		}

		// A system table is not dropped: the dialog says so (a message the timer closes) and stops, and nothing is sent.
		[Fact]
		public void SystemTableIsNotDropped()
		{
			// The rows of one answer are split by |: Orders in dbo of type U, and
			// trace_xe_event_map in sys of type S, the system table dropped below.
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Answer("FROM sys\\.tables", "Name nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\tPartitioned bit", "Orders\tdbo\tU\t0\t0|trace_xe_event_map\tsys\tS\t0\t0") }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (Timer close = new Timer { Interval = 500 })
			{
				ITrl table = Browser.Rows(Browser.List(connection, "TABLE")).Single(t => t.Name == "trace_xe_event_map");
				// ToArray copies the forms first, since closing one changes OpenForms during the
				// loop.
				close.Tick += delegate { foreach (Form form in Application.OpenForms.OfType<Quest.Toad.Gui.Confirmations.ConfirmationForm>().ToArray()) form.Close(); };
				close.Start();
				ActionEntry entry = DropOf(table);
				Assert.True(entry.Invoker.Invoke(entry, new[] { table }));
				// Counted after Invoke, so only what Execute sends is checked.
				int before = server.Statements.Length;
				using (SqlServerDropEditForm2 dialog = Application.OpenForms.OfType<SqlServerDropEditForm2>().Last())
				{
					// False means the dialog stopped without dropping.
					Assert.False(dialog.Execute());
				}
				Assert.DoesNotContain(server.Statements.Skip(before), s => s.Contains("DROP"));
			}
		}

		// One dialog drops several objects, each with the options the user set on it in the dialog's grid.
		[Fact]
		public void EachObjectIsDroppedWithItsOwnOptions()
		{
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Lists["DATABASE"], Browser.Permissions }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				TrlCollection databases = Browser.Rows(Browser.List(connection, "DATABASE"));
				ActionEntry entry = DropOf(databases.ToArray());
				Assert.True(entry.Invoker.Invoke(entry, databases.ToArray()));
				int before = server.Statements.Length;
				using (SqlServerDropEditForm2 dialog = Application.OpenForms.OfType<SqlServerDropEditForm2>().Last())
				{
					// The lambda calls itself through all, so all is declared null first; it
					// yields a control and then all its descendants, depth first.
					Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
					all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
					// The dialog's list of objects is the image list box whose first item is a
					// DropListItem; any other list box in the dialog is passed over.
					var list = all(dialog).OfType<DevExpress.XtraEditors.ImageListBoxControl>().Single(l => l.ItemCount > 0 && l.GetItem(0) is Quest.Toad.Doe.DropListItem);
					var grid = all(dialog).OfType<Quest.Toad.GlobalizedProperties.LivePropertyGrid>().Single();
					// Selecting the second object, Sales as the asserts show, puts its options in
					// the grid, so CloseConnections is set on Sales alone.
					list.SelectedIndex = 1;
					((Trl.Databases.DatabaseDropOptions)grid.SelectedObject).CloseConnections = true;
					Assert.True(dialog.Execute());
				}
				// The statements are joined, so one expected piece may span several of them.
				string script = string.Join("\n", server.Statements.Skip(before));
				Assert.Contains("DROP DATABASE [Archive];", script);
				// SINGLE_USER WITH ROLLBACK IMMEDIATE ends other sessions on Sales, and USE
				// [master] leaves the database before it is dropped.
				Assert.Contains("ALTER DATABASE [Sales] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\nUSE [master];\nDROP DATABASE [Sales];", script);
				Assert.DoesNotContain("ALTER DATABASE [Archive]", script);
			}
		}

		// The dialog on several objects of a database names their type, not the first of them with an empty database.
		[Fact]
		public void SeveralObjectsOfADatabaseAreNamedByTheirType()
		{
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Lists["CERTIFICATE"] }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// CERTIFICATE/Sales2 gives every certificate of database Sales2, and the dialog
				// opens on all of them.
				ITrl[] certificates = Browser.Rows(Browser.List(connection, "CERTIFICATE/Sales2")).ToArray();
				ActionEntry entry = DropOf(certificates);
				Assert.True(entry.Invoker.Invoke(entry, certificates));
				using (SqlServerDropEditForm2 dialog = Application.OpenForms.OfType<SqlServerDropEditForm2>().Last())
				{
					Assert.Equal("Drop Certificates", dialog.Text);
				}
			}
		}

		// A table that other tables reference is dropped after their foreign keys: the objects that use it (which the
		// server gives with the tables whose foreign keys reference it) name the referencing table, and the script drops
		// its key first.
		[Fact]
		public void ReferencedTableIsDroppedAfterTheForeignKeysOnIt()
		{
			// These answers come ahead of DropAnswers, whose first pattern, @DependencyType,
			// matches every statement this dependency pattern matches. The dependency row names
			// table Parts in ops, and the key answer gives its FK_Parts.
			using (var server = new TestServer(new[] {
				"@DependencyType.*sys\\.foreign_keys fk WHERE fk\\.referenced_object_id = @id\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tParts\tops\n",
				Browser.Answer("select distinct rfs\\.\\[name\\], rf\\.\\[name\\], fo\\.\\[name\\]", "Schema nvarchar\tTable nvarchar\tName nvarchar", "ops\tParts\tFK_Parts") }
				.Concat(DropAnswers).Concat(new[] { Browser.Lists["TABLE"] }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl table = Browser.Rows(Browser.List(connection, "TABLE")).Single(t => t.Name == "Orders");
				// One string checks the order: the ALTER on ops.Parts that drops FK_Parts must
				// come right before DROP TABLE.
				string script = string.Join("\n", Drop(server, table));
				Assert.Contains("ALTER TABLE [ops].[Parts] \n    DROP CONSTRAINT [FK_Parts];\nDROP TABLE [dbo].[Orders];", script);
			}
		}

		// Detaching the classifier function and dropping it: the function is dropped in master, where it lives.
		[Fact]
		public void ClassifierFunctionIsDroppedInMaster()
		{
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Lists["RESOURCEPOOL"] }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The list node itself, not a row, is what the classifier drop applies to, as in
				// the theory's RESOURCEPOOL row with no name.
				ITrl pools = Browser.List(connection, "RESOURCEPOOL");
				ActionEntry entry = DropOf(pools);
				Assert.True(entry.Invoker.Invoke(entry, new[] { pools }));
				int before = server.Statements.Length;
				using (SqlServerDropEditForm2 dialog = Application.OpenForms.OfType<SqlServerDropEditForm2>().Last())
				{
					Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
					all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));
					((Trl.ResourceGovernor.ClassifierFunctionDropOptions)all(dialog).OfType<Quest.Toad.GlobalizedProperties.LivePropertyGrid>().Single().SelectedObject).DropFunction = true;
					Assert.True(dialog.Execute());
				}
				string[] sent = server.Statements.Skip(before).ToArray();
				// FindIndex gives -1 when the DROP FUNCTION is missing. drop > 0 also leaves room
				// for the statement before it, which must switch to master.
				int drop = Array.FindIndex(sent, s => s.Contains("DROP FUNCTION [dbo].[Classify]"));
				// On failure, the message shows every statement sent, separated by dashes.
				Assert.True(drop > 0 && sent[drop - 1].Contains("USE [master]"), string.Join("\n----\n", sent));
			}
		}

		// Objects off the browser's tree (schedules, Service Broker objects), in lists the host reaches by their locations.
		[Theory]
		[InlineData("SCHEDULE", "FROM msdb\\.dbo\\.sysschedules s", "schedule_id int\tschedule_name nvarchar\towner nvarchar", "7\tNightly\tsa|9\tHourly\tclerk", "clerk", "EXEC msdb..sp_delete_schedule @schedule_id = 9;")]
		[InlineData("SERVICEBROKERMESSAGETYPE/Sales2", "FROM sys\\.service_message_types", "Message Type Name nvarchar\tOwner nvarchar\tValidation nvarchar", "//Sales/Order\tdbo\tNONE|//Sales/Reply\tdbo\tEMPTY", "//Sales/Reply", "DROP MESSAGE TYPE [//Sales/Reply]")]
		[InlineData("SERVICEBROKERCONTRACTS/Sales2", "FROM sys\\.service_contracts", "Id int\tContract Name nvarchar\tOwner nvarchar\tMessageType nvarchar\tIsInitiator bit\tIsTarget bit", "65536\t//Sales/Deal\tdbo\t//Sales/Order\t1\t0|65537\t//Sales/Ask\tdbo\t//Sales/Reply\t0\t1", "//Sales/Ask", "DROP CONTRACT [//Sales/Ask]")]
		[InlineData("SERVICEBROKERQUEUES/Sales2", "FROM sys\\.service_queues", "Schema nvarchar\tQueue Name nvarchar\tIsActivationEnabled bit\tIsEnqueueEnabled bit\tIsRetentionEnabled bit\tProcedure Name nvarchar\tUser nvarchar\tMax Queue Readers int\tFilegroup Name nvarchar", "dbo\tOrders\t0\t1\t0\t\t\t0\tPRIMARY|dbo\tReplies\t0\t1\t0\t\t\t0\tPRIMARY", "Replies", "DROP QUEUE [dbo].[Replies]")]
		[InlineData("SERVICEBROKERSERVICES/Sales2", "FROM sys\\.services", "Id int\tService Name nvarchar\tSchema nvarchar\tQueue Name nvarchar\tContract Name nvarchar\tContract owner nvarchar", "65536\tOrderService\tdbo\tOrders\t//Sales/Deal\tdbo|65537\tReplyService\tdbo\tReplies\t//Sales/Ask\tdbo", "ReplyService", "DROP SERVICE [ReplyService]")]
		[InlineData("SERVICEBROKERROUTES/Sales2", "FROM sys\\.routes", "Route Name nvarchar\tOwner nvarchar\tService Name nvarchar\tGuid Service Broker nvarchar\tLifetime datetime\tAddress nvarchar\tMirror address nvarchar", "AutoCreatedLocal\tdbo\t\t\tNULL\tLOCAL\t|ToBranch\tdbo\tBranchService\t\tNULL\tTCP://branch:4022\t", "ToBranch", "DROP ROUTE [ToBranch]")]
		[InlineData("SERVICEBROKERPRIORITIES/Sales2", "FROM sys\\.conversation_priorities", "Priority Name nvarchar\tPriority tinyint\tService Name nvarchar\tService Owner nvarchar\tContract Name nvarchar\tContract Owner nvarchar\tRemote Service Name nvarchar", "Low\t1\t\t\t\t\t|Urgent\t9\t\t\t\t\t", "Urgent", "DROP BROKER PRIORITY [Urgent]")]
		[InlineData("SERVICEBROKEREVENTNOTIFICATIONS/Sales2", "FROM sys\\.event_notifications", "ObjectID int\tEvent Notification Name nvarchar\tOwner nvarchar\tService Name nvarchar\tBroker Instance nvarchar\tSchema nvarchar\tQueue Name nvarchar\tParentClassDesc nvarchar\tEventName nvarchar", "1\tOnDdl\tdbo\tAuditService\tcurrent database\t\t\tDATABASE\tDDL_DATABASE_LEVEL_EVENTS|2\tOnQueue\tdbo\tAuditService\tcurrent database\tdbo\tOrders\tOBJECT_OR_COLUMN\tQUEUE_ACTIVATION", "OnQueue", "DROP EVENT NOTIFICATION [OnQueue] ON QUEUE [dbo].[Orders]")]
		[InlineData("SERVICEBROKERSERVEREVENTNOTIFICATIONS", "FROM master\\.sys\\.server_event_notifications", "ObjectID int\tEvent Notification Name nvarchar\tOwner nvarchar\tService Name nvarchar\tBroker Instance nvarchar\tEventName nvarchar", "1\tOnLogin\tsa\tAuditService\tcurrent database\tAUDIT_LOGIN|2\tOnLogout\tsa\tAuditService\tcurrent database\tAUDIT_LOGOUT", "OnLogout", "DROP EVENT NOTIFICATION [OnLogout] ON SERVER")]
		[InlineData("SERVICEBROKERREMOTESERVUCEBINDINGS/Sales2", "FROM sys\\.remote_service_bindings", "Remote Service Binding Name nvarchar\tOwner nvarchar\tService Name nvarchar\tContract nvarchar\tUser nvarchar\tis_anonymous_on bit", "ToBranch\tdbo\tBranchService\t\tclerk\t0|ToHq\tdbo\tHqService\t\tclerk\t1", "ToHq", "DROP REMOTE SERVICE BINDING [ToHq]")]
		[InlineData("SERVICEBROKERCONVERSATIONS/Sales2", "FROM sys\\.conversation_endpoints ce", "conversation_id uniqueidentifier\tconversation_handle uniqueidentifier\tconversation_group_id uniqueidentifier\tContract nvarchar\tService nvarchar\tlifetime datetime", "11111111-1111-1111-1111-111111111111\t21111111-1111-1111-1111-111111111111\t31111111-1111-1111-1111-111111111111\t//Sales/Deal\tOrderService\t2030-01-01 00:00:00.000|12222222-2222-2222-2222-222222222222\t22222222-2222-2222-2222-222222222222\t32222222-2222-2222-2222-222222222222\t//Sales/Ask\tReplyService\t2030-01-01 00:00:00.000", "22222222-2222-2222-2222-222222222222", "END CONVERSATION '22222222-2222-2222-2222-222222222222'")]
		[InlineData("SERVICEBROKERENDPOINT", "FROM master\\.sys\\.service_broker_endpoints", "PointName nvarchar\tPointOwner nvarchar\tTcpPort int\tPointState int\tPointEncrypt int\tPointAutent int", "BrokerPoint\tsa\t4022\t0\t0\t0", null, "DROP ENDPOINT [BrokerPoint];")]
		public void DropOfAnObjectOffTheTreeSendsItsStatement(string path, string expression, string header, string rows, string name, string statement)
		{
			// Each object type's answer holds its rows joined by |. The endpoint row has one
			// endpoint and a null name, so its list node is what gets dropped.
			using (var server = new TestServer(DropAnswers.Concat(new[] { Browser.Answer(expression, header, rows) }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl list = Browser.List(connection, path);
				ITrl node = name == null ? list : Browser.Rows(list).Single(t => t.Name == name);
				string[] sent = Drop(server, node);
				Assert.Contains(sent, s => s.Contains(statement));
				Assert.DoesNotContain(sent, s => s.StartsWith("USE [9]")); // a schedule's id is no database
			}
		}

		// A key's drop checked for existence asks for the key in its table's schema, not in the user's default one.
		[Fact]
		public void KeyDropCheckedForExistenceLooksInTheTablesSchema()
		{
			// One constraint row, PK_Orders, so Single below finds it.
			using (var server = new TestServer(DropAnswers.Concat(new[] { "o\\.type IN \\('PK', 'UQ'\n\nEnumConstraintType int\tName nvarchar\tEnabled bit\tRelativeTableSchema nvarchar\tRelativeTableName nvarchar\tUpdateRule int\tDeleteRule int\n4\tPK_Orders\t1\t\t\t-1\t-1\n" }).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Util.Global.CurrentConnection = connection;
				try
				{
					// The object path ends in ops, the table's schema, which the expected
					// OBJECT_ID must carry instead of the user's default schema.
					string location = StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + "TABLE/Sales2/Orders//ops", connection).Location + "/CONSTRAINTS";
					ITrl key = Browser.Rows(new Trl.Tables.TableConstraintsTrl(location, connection)).Single();
					((Trl.Tables.TableConstraintDropOptions)((ITrlDropOption)key).DropOptions).ScriptCheckIfExists = true;
					Assert.Contains(Drop(server, key), s => s.Contains("IF (OBJECT_ID('[ops].[PK_Orders]') IS NOT NULL)\nALTER TABLE [ops].[Orders]"));
				}
				finally
				{
					// Cleared even when an assert throws, since CurrentConnection is shared by all
					// tests.
					Util.Global.CurrentConnection = null;
				}
			}
		}
	}
}
