using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.CannedReports;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The plug-in's actions as the host uses them: loaded from the plug-in, offered on a node when they apply to its
	// Trl, their idle rule run for the node's menu item, their invoker run on the node.
	static class Actions
	{
		static Actions()
		{
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
		}

		// A connection with the details a server of the version and edition gives it (FillConnectionDetails keeps them).
		public static SqlServerConnection Server(string version, EnumEngineEdition edition)
		{
			SqlServerConnection connection = StartTests.NewConnection();
			typeof(SqlServerConnection).GetField("databaseVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connection, new Db.DatabaseVersion(version));
			typeof(SqlServerConnection).GetField("engineEdition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connection, edition);
			return connection;
		}

		// "INDEX/name" an index of Sales.dbo.Orders, "INDEX/name/SCRIPT" its Script tab; "path>Name" the node's child of that name.
		public static ITrl Node(SqlServerConnection connection, string path)
		{
			int child = path.LastIndexOf('>');
			if (child >= 0) return Node(connection, path.Substring(0, child)).GetTrls().Cast<ITrl>().Single(t => t.Name == path.Substring(child + 1));
			if (path.StartsWith("INDEX/") && path.EndsWith("/SCRIPT")) return new IndexObjectScriptTrl(Node(connection, path.Substring(0, path.Length - 7)).Location + "/SCRIPT", connection);
			return path.StartsWith("INDEX/") ? IndexTrl.GetTrl(connection, "Sales", "dbo", "Orders", path.Substring(6))
				: StartTests.Provider.Scheme.ImplementTrl("SqlServer://srv/" + path, connection);
		}

		public static ActionEntry Named(string name)
		{
			return ActionManager.GetActionByName(name.StartsWith("SqlServer.") || !name.Contains(".") ? name : "Quest.Toad.SqlServer." + name);
		}

		// The menu item of the action on the node, after its idle rule ran; a rule that can't judge leaves it off.
		public static BarItem Item(ActionEntry action, ITrl node, object invoker = null)
		{
			ClickStubActionControlItem item = new ClickStubActionControlItem(invoker, action, new[] { node });
			try
			{
				if (action.Idle != null) action.Idle(item);
			}
			catch (Exception)
			{
				item.Enabled = false;
			}
			return item;
		}

		// Those of the actions the node's menu shows.
		public static ActionEntry[] Shown(ITrl node, Func<ActionEntry, bool> which)
		{
			return ActionManager.Actions.Where(a => which(a) && a.AppliesTo(node) && Item(a, node).Visibility != BarItemVisibility.Never).ToArray();
		}
	}

	public class ActionDefinitionTests
	{
		// A node is offered the actions whose handler takes it: a view's columns make a table, database triggers are
		// edited by the server (DDL) trigger editor, a trace is created for sessions, not for traces, permissions are edited on
		// a principal, not on a list of them, a sequence is reset on its row, not on the list; a default is bound and a table's
		// columns and constraints edited from their object's tabs (in the object's context), not from its row (in its list's), and
		// an index created from the Indexes list, not on a table's row (whose Alter creates it); an object is altered or copied
		// on its row (and a job's history viewed there), not on its list, where it is created; a missing index of a plan is created from the plan, not on a table's
		// row; the classifier function is chosen on the Resource Governor node, not on a pool's tabs; the actions whose name the code tests (a snapshot's rules, the session browser's settings button) are there.
		[Theory]
		[InlineData("VIEW/Sales/Orders//dbo", "Doe.Tables.TableEditForm.CreateTableWithColumns", true)]
		[InlineData("TABLE/Sales/Orders//dbo", "Doe.Tables.TableEditForm.CreateTableWithColumns", false)]
		[InlineData("DATABASE-TRIGGER/Sales/trg", "Doe.Triggers.TriggerEditForm.Alter", false)]
		[InlineData("TRACE/1", "Doe.Action.ActionEditForm.TraceCreateAndStart", false)]
		[InlineData("FULLTEXTCATALOG/Sales/c", "Doe.Action.ActionEditForm.FullTextIndexingEnable", true)]
		[InlineData("ALERT/a", "Doe.Job.JobEditForm.Alter", false)]
		[InlineData("DATABASE/Sales", "CreateSnapshot", true)]
		[InlineData("SESSION/PROCESSES/55", "SetProcessesSetings", true)]
		[InlineData("RESOURCEPOOL/p1>Workloads", "ActionHandler.SqlServerDropEditForm2.Alter", false)]
		[InlineData("RESOURCEPOOL/p1>Workloads", "Doe.ResourceGovernor.SelectClassifierFunctionForm.Alter", false)]
		[InlineData("ROLE/Sales/Clerks", "Doe.Permissions.PermissionsEditForm.Alter", true)]
		[InlineData("ROLE/Sales", "Doe.Permissions.PermissionsEditForm.Alter", false)]
		[InlineData("SEQUENCE/Sales", "Doe.Action.ActionEditForm.ResetSequence", false)]
		[InlineData("DEFAULT/Sales/Zero//dbo", "Doe.Defaults.DefaultEditForm.BindDefaultToColumn", false)]
		[InlineData("DEFAULT/Sales/Zero//dbo", "Doe.Defaults.DefaultEditForm.BindDefaultToUDDT", false)]
		[InlineData("TABLE/Sales/Orders//dbo", "Doe.Tables.TableEditForm.EditTableColumns", false)]
		[InlineData("TABLE/Sales/Orders//dbo/COLUMNS", "Doe.Tables.TableEditForm.EditTableColumns", true)]
		[InlineData("TABLE/Sales/Orders//dbo/CONSTRAINTS", "Doe.Tables.TableEditForm.EditTableConstraints", true)]
		[InlineData("TABLE/Sales/Orders//dbo", "Doe.Indexes.IndexEditBaseForm.Create", false)]
		[InlineData("JOB", "Doe.Job.JobEditForm.Alter", false)]
		[InlineData("JOB/1e0d4b3c-2a19-4f8e-8d7c-6b5a49382716/Backup", "Doe.Job.JobEditForm.Alter", true)]
		[InlineData("JOB", "Doe.Job.JobEditForm.Create", true)]
		[InlineData("JOB", "Doe.Job.JobEditForm.ViewJobHistory", false)]
		[InlineData("JOB/1e0d4b3c-2a19-4f8e-8d7c-6b5a49382716/Backup", "Doe.Job.JobEditForm.ViewJobHistory", true)]
		[InlineData("USER/Sales", "Doe.Users.UserEditForm.CreateLike", false)]
		[InlineData("USER/Sales/bob", "Doe.Users.UserEditForm.CreateLike", true)]
		[InlineData("TABLE/Sales/Orders//dbo", "Doe.Indexes.IndexEditBaseForm.CreateIndexOnColumns", false)]
		public void ActionIsOfferedOnTheNodesItsHandlerTakes(string path, string action, bool offered)
		{
			ITrl node = Actions.Node(Actions.Server("12.0", EnumEngineEdition.Enterprise), path);
			Assert.Equal(offered, Actions.Named(action).AppliesTo(node));
		}

		// A full-text catalog is offered its editor's items, and no item whose handler does nothing (starting or stopping its
		// population has none).
		[Fact]
		public void FullTextCatalogIsOfferedNoItemThatDoesNothing()
		{
			ITrl catalog = Actions.Node(Actions.Server("12.0", EnumEngineEdition.Enterprise), "FULLTEXTCATALOG/Sales/c");
			Assert.Equal(new[] { "Create", "Alter", "CreateLike" }, ActionManager.Actions.Where(a => a.Invoker.ActionType == typeof(Doe.FullTextCatalog.FullTextCatalogEditForm) && a.AppliesTo(catalog)).Select(a => a.Invoker.MethodName));
		}

		// One definition a purpose: of the actions offered on a node under these captions, one is left.
		[Theory]
		[InlineData("DATABASE-TRIGGER/Sales/trg", "Create Trigger|Create Server Trigger", "Doe.ServerTriggers.ServerTriggerEditForm.Create")]
		[InlineData("DATABASE-TRIGGER/Sales/trg", "Alter In Editor", "Doe.ServerTriggers.ServerTriggerEditForm.AlterInEditor")]
		[InlineData("TRACE/1", "Drop|Trace Drop", "ActionHandler.SqlServerDropEditForm2.TraceDrop")]
		[InlineData("USER/Sales/bob", "Drop", "SqlServer.DropUser")]
		[InlineData("TABLE/Sales/Orders//dbo", "Table Truncate", "ActionHandler.Tables.TableTruncate")]
		[InlineData("", "Server Properties|Open Server Properies|Open Server Properies General", "Doe.ServerProperties.ServerPropertiesEditForm.Alter")]
		[InlineData("INDEX/IX_Orders/SCRIPT", "Send Script To Editor", "Norlera.BaseObjectScriptViewControl.SendScriptToEditor")]
		public void NodeGetsOneActionOfAPurpose(string path, string captions, string action)
		{
			ITrl node = Actions.Node(Actions.Server("12.0", EnumEngineEdition.Enterprise), path);
			Assert.Equal(new[] { Actions.Named(action) }, ActionManager.Actions.Where(a => captions.Split('|').Contains(a.Caption) && a.AppliesTo(node)));
		}

		// The Azure and on-premise database and index editors (and their send-script actions) each show on their own
		// platform only.
		[Theory]
		[InlineData(EnumEngineEdition.SQLAzure, "DatabaseEditFormAzure", "IndexEditFormAzure")]
		[InlineData(EnumEngineEdition.Standard, "DatabaseEditForm", "IndexEditBaseForm")]
		public void EachPlatformIsOfferedItsOwnEditors(EnumEngineEdition edition, string databaseEditor, string indexEditor)
		{
			SqlServerConnection server = Actions.Server("12.0", edition);
			string[] editors = { "DatabaseEditForm", "DatabaseEditFormAzure", "IndexEditBaseForm", "IndexEditFormAzure" };
			foreach (string path in new[] { "DATABASE/Sales", "INDEX/IX_Orders" })
			{
				string[] shown = Actions.Shown(Actions.Node(server, path), a => editors.Contains(a.Invoker.ActionType.Name)).Select(a => a.Invoker.ActionType.Name).Distinct().ToArray();
				Assert.Equal(new[] { path.StartsWith("INDEX") ? indexEditor : databaseEditor }, shown);
			}
		}

		// The idle rules the definitions name decide their action's state on a node of a server of that version.
		[Theory]
		[InlineData("12.0", "USER/Sales/dbo", "SqlServer.DropUser", false, true)]
		[InlineData("12.0", "SERVERROLE/public", "Doe.ServerRoles.ServerRolesEditForm.Alter", false, true)]
		[InlineData("10.50", "SERVERROLE/sysadmin", "Doe.ServerRoles.ServerRolesEditForm.Create", false, false)]
		[InlineData("10.0", "MAINTPLAN/p", "SqlServer.DropMaintenancePlan", false, true)]
		[InlineData("8.0", "AGENTERRORLOG/0", "Norlera.SqlServerLogs.CycleLogForm.Alter", false, false)]
		[InlineData("9.0", "TABLE/Sales/Orders//dbo", "ActionHandler.Tables.TableMergeSql.GenerateMergeStatementToEditor", true, false)]
		[InlineData("8.0", "TABLE/Sales/Orders//dbo", "Doe.Tables.TableEditForm.CleanupPartitionWizard", false, false)]
		[InlineData("8.0", "USER/Sales/bob", "Doe.Users.UserChangeLoginForm.Alter", false, false)]
		[InlineData("8.0", "LOGIN/bob", "Doe.Permissions.PermissionsEditForm.Alter", false, false)]
		public void NamedIdleRuleDecidesTheActionsState(string version, string path, string action, bool enabled, bool visible)
		{
			BarItem item = Actions.Item(Actions.Named(action), Actions.Node(Actions.Server(version, EnumEngineEdition.Enterprise), path));
			Assert.Equal(enabled, item.Enabled);
			Assert.Equal(visible, item.Visibility != BarItemVisibility.Never);
		}

		// Shrink on a database row shrinks the database: offered on an online one, greyed on an offline one.
		[Theory]
		[InlineData("Sales", true)]
		[InlineData("Archive", false)]
		public void DatabaseShrinkIsOfferedOnAnOnlineDatabase(string database, bool enabled)
		{
			using (Session session = new Session("15.0.2000.5"))
				Assert.Equal(enabled, Actions.Item(Actions.Named("Doe.Databases.Shrink.ShrinkEditForm.Alter"), session.Node("DATABASE/" + database)).Enabled);
		}

		// The item that enables or disables the server's SQL Mail is captioned by what it does; the mail profile editor keeps its own caption.
		[Fact]
		public void SqlMailToggleIsCaptionedByWhatItDoes()
		{
			using (Session session = new Session("15.0.2000.5", Catalog.SqlMail(1)))
			{
				ITrl node = session.Node("SQLMAIL");
				Assert.Equal("&Disable SQL Mail...", Actions.Item(Actions.Named("Doe.Action.ActionEditForm.SQLMailEnableAndDisable"), node).Caption);
				Assert.Equal("SQL Mail", Actions.Item(Actions.Named("Doe.SQLMail.SQLMailEditForm.Alter"), node).Caption);
			}
		}

		// Child connections of a central management server are shown from the connection manager, whose control is the
		// action's invoker; from any other window the action stays off.
		[Fact]
		public void ChildConnectionsAreOfferedFromTheConnectionManager()
		{
			SqlServerConnection server = Actions.Server("12.0", EnumEngineEdition.Enterprise);
			ActionEntry action = Actions.Named("ConnectionManager.SSConnectionUIUtils.ShowChildConnections");
			using (ConnectionControl manager = new ConnectionControl { Connection = server })
			using (MainWindow main = new MainWindow())
			{
				Assert.True(Actions.Item(action, server.TypeTrl, manager).Enabled);
				Assert.False(Actions.Item(action, server.TypeTrl, main).Enabled);
			}
		}

		// The report action opens the template the plug-in ships, in the host's reports window, filled with the database.
		[Theory]
		[InlineData("DATABASE/Sales", "Database Settings.tdr", "Sales")]
		[InlineData("", "Server Configuration.tdr", null)]
		public void ReportActionOpensItsTemplateFilledWithTheDatabase(string path, string template, string database)
		{
			SqlServerConnection server = Actions.Server("12.0", EnumEngineEdition.Enterprise);
			string data = Global.ApplicationDataDirectory;
			Global.ApplicationDataDirectory = Global.ApplicationDirectory + Path.DirectorySeparatorChar;
			using (MainWindow main = new MainWindow())
			try
			{
				Global.MainForm = main;
				ReportsManagerControl reports = ReportsManagerControl.Install(main);
				OpenFileEventArgs opened = null;
				main.FileOpening += delegate(object sender, OpenFileEventArgs e) { opened = e; };
				ActionEntry action = Actions.Named("ActionHandler.Databases.DatabaseActionHandler.GenerateDatabaseReport");
				action.Invoker.Invoke(action, Actions.Node(server, path));

				Assert.Equal(template, Path.GetFileName(opened.FileName.Replace('\\', '/')));
				XmlDocument report = new XmlDocument();
				report.Load(opened.FileName);
				var parameters = (IDictionary<string, IDataParameter>)opened.Parameters;
				Assert.Equal(database, parameters == null ? null : (string)parameters["DatabaseName"].Value);
				Assert.Equal(database != null, report.DocumentElement["Query"].InnerText.Contains("@DatabaseName"));
				Assert.Same(reports, main.GetToolWin(typeof(ReportsManagerControl), false));
			}
			finally
			{
				Global.MainForm = null;
				Global.ApplicationDataDirectory = data;
			}
		}
	}
}
