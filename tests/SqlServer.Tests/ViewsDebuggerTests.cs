using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Gui;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Norlera.IndexFragmentation;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The host's part for the views: its main window (where the plug-in's deferred calls run), the windows an action
	// opens, and waiting for the views' background loads.
	static class Views
	{
		/// <summary>Runs the action on the connection's root as the host's Actions menu does, with the main window shown.</summary>
		public static ObjectViewerForm OpenViewer(MainWindow host, SqlServerConnection connection, string action)
		{
			Show(host);
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName(action);
			Assert.True(entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }, host));
			ObjectViewerForm viewer = Application.OpenForms.OfType<ObjectViewerForm>().Last();
			Pump(() => false, 10);
			return viewer;
		}

		/// <summary>Shows the host's main window, the window the plug-in's calls from other threads run in, until it is disposed.</summary>
		public static void Show(MainWindow host)
		{
			SynchronizationContext previous = SynchronizationContext.Current;
			Global.MainForm = host;
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			host.Disposed += delegate
			{
				Global.MainForm = null;
				SynchronizationContext.SetSynchronizationContext(previous);
			};
			host.Show();
		}

		/// <summary>Lets the window's messages and the views' loads run until the condition holds (or a few seconds pass).</summary>
		public static void Pump(Func<bool> done, int rounds = 1000)
		{
			for (int i = 0; i < rounds && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static IEnumerable<T> Find<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T) yield return (T)child;
				foreach (T inner in Find<T>(child)) yield return inner;
			}
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}
	}

	// The session browser: the server's processes with their traces and blocking, and the selected process's details.
	public class SessionBrowserTests
	{
		const string Processes = "AS \\[BlockedByProcessIDString\\].*FROM sys\\.dm_exec_sessions\n\n" +
			"ProcessID smallint\tSystemProcess bit\tStatus nvarchar\tLogin nvarchar\tHost nvarchar\tDatabase nvarchar\tApplicationName nvarchar\tCommand nvarchar\tHeadBlocker bit\tBlockedByProcessID int\tBlockedByProcessIDString nvarchar\tOpenTransactions int\tWaitTime int\tCPU int\tMemoryUsageKb int\tPhysicalIOMb decimal(18,2)\n" +
			"1\t1\tbackground\tsa\t\tmaster\t\tLAZY WRITER\t0\t0\t\t0\t0\t10\t16\t0.00\n" +
			"52\t0\trunning\tsales\tWS1\tSales\tApp One\tUPDATE\t1\t0\t\t1\t0\t250\t64\t1.50\n" +
			"53\t0\tsuspended\tclerk\tWS2\tSales\tApp Two\tSELECT\t0\t52\t52\t0\t1200\t20\t32\t0.25\n";
		// A trace that filters on the host and application of process 52.
		const string TraceFilters = "FROM sys\\.traces t\\s+CROSS APPLY sys\\.fn_trace_getfilterinfo\n\n" +
			"TraceId int\tColumnId int\tLogicalOperator int\tComparisonOperator int\tFilterValue nvarchar\n2\t8\t0\t0\tWS1\n2\t10\t0\t0\tApp One\n";
		const string Locks = "FROM sys\\.dm_tran_locks\n\n" +
			"LockType nvarchar\tMode nvarchar\tProcessID int\tDatabase nvarchar\tObject nvarchar\tLogin nvarchar\tApplicationName nvarchar\tHost nvarchar\tStatus nvarchar\tIndex nvarchar\tResource nvarchar\n" +
			"KEY\tX\t52\tSales\tOrders\tsales\tApp One\tWS1\tGRANT\tPK_Orders\t(8194443284a0)\nKEY\tS\t53\tSales\tOrders\tclerk\tApp Two\tWS2\tWAIT\tPK_Orders\t(8194443284a0)\n";
		const string LastSql = "sys\\.dm_exec_sql_text\\(c\\.most_recent_sql_handle\\).*@ProcessID = 52\n\nScript nvarchar\nUPDATE dbo.Orders SET Status = 2 WHERE OrderId = 7\n";

		const string OpenSessionBrowser = "Quest.Toad.SqlServer.DatabaseBrowser.ObjectPaletteControlSSHelper.OpenExternalSessionBrowser";

		static FastRow Row(FastTable table, int processId)
		{
			return table.Rows.Single(r => Convert.ToInt32(r["ProcessID"]) == processId);
		}

		// The processes are listed, and then their traces looked up.
		static ProcessesViewControl Loaded(ObjectViewerForm viewer)
		{
			ProcessesViewControl view = Views.Find<ProcessesViewControl>(viewer).Single();
			Views.Pump(() => view.Grid.DataSource is FastTable && EnumSessionHasTrace.HasTrace.Equals(Row((FastTable)view.Grid.DataSource, 52)["HasTrace"]));
			return view;
		}

		[Fact]
		public void ProcessesShowTheirTracesAndBlocking()
		{
			using (var server = new TestServer(Processes, TraceFilters, Locks))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, OpenSessionBrowser))
			{
				ProcessesViewControl view = Loaded(viewer);
				FastTable table = (FastTable)view.Grid.DataSource;
				Assert.Equal(3, view.Grid.GridView.RowCount);
				Assert.Equal(EnumSessionHasTrace.HasTrace, Row(table, 52)["HasTrace"]);
				Assert.Equal(EnumSessionHasTrace.NoTrace, Row(table, 53)["HasTrace"]);
				Assert.Equal(EnumSessionLockingStatus.Blocking, Row(table, 52)["BlockingStatusEnum"]);
				Assert.Equal(EnumSessionLockedByStatus.LockedBy, Row(table, 53)["BlockedByEnum"]);
				Assert.Equal(new object[] { EnumSessionStatus.Running, true }, new[] { Row(table, 52)["StatusEnum"], Row(table, 52)["ActiveStatus"] });
				// The raw columns the view's own columns stand for are hidden.
				Assert.DoesNotContain(view.Grid.GridView.VisibleColumns.Cast<DevExpress.XtraGrid.Columns.GridColumn>(), c => c.FieldName == "HeadBlocker" || c.FieldName == "Status");
				// The view's toolbar holds the actions defined for sessions.
				Assert.Contains(view.BarManager.Bars[0].ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>(), l => l.Item.Name == "RefreshProcesses");
			}
		}

		// The toolbar's Refresh Processes reads the processes again into the view.
		[Fact]
		public void RefreshReadsTheProcessesAgain()
		{
			using (var server = new TestServer(Processes, TraceFilters, Locks))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, OpenSessionBrowser))
			{
				ProcessesViewControl view = Loaded(viewer);
				Func<int> reads = () => server.Statements.Count(s => s.Contains("AS [BlockedByProcessIDString]"));
				int before = reads();
				view.BarManager.Bars[0].ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>().Single(l => l.Item.Name == "RefreshProcesses").Item.PerformClick();
				Views.Pump(() => reads() > before, 100);
				Assert.Equal(before + 1, reads());
				Assert.Equal(3, view.Grid.GridView.RowCount);
			}
		}

		// The browser's second category lists the server's locks.
		[Fact]
		public void LocksCategoryListsTheLocks()
		{
			using (var server = new TestServer(Processes, TraceFilters, Locks))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, OpenSessionBrowser))
			{
				TabControl categories = Views.Find<TabControl>(viewer).First();
				Assert.Equal(new[] { "Processes", "Locks" }, categories.TabPages.Cast<TabPage>().Select(p => p.Text));
				categories.SelectedIndex = 1;
				LocksViewControl locks = Views.Find<LocksViewControl>(categories.TabPages[1]).Single();
				Views.Pump(() => locks.Grid.GridView.RowCount == 2);
				FastTable table = (FastTable)locks.Grid.DataSource;
				Assert.Equal(new[] { "52 X GRANT", "53 S WAIT" }, table.Rows.Select(r => r["ProcessID"] + " " + r["Mode"] + " " + r["Status"]));
				Assert.Equal("Lock Type", table.Columns["LockType"].Caption);
			}
		}

		[Fact]
		public void SelectedProcessShowsItsLastStatementLocksAndCharts()
		{
			using (var server = new TestServer(Processes, TraceFilters, Locks, LastSql))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, OpenSessionBrowser))
			{
				ProcessesViewControl view = Loaded(viewer);
				view.Grid.GridView.FocusedRowHandle = 1;
				XtraTabControl details = Views.Field<XtraTabControl>(view, "xtraTabControl1");
				details.SelectedTabPageIndex = 1;
				Quest.Toad.Editor.EditorControl lastStatement = Views.Field<Quest.Toad.Editor.EditorControl>(view, "editorControl1");
				Views.Pump(() => lastStatement.Editor.Text.Length > 0);
				Assert.Equal("UPDATE dbo.Orders SET Status = 2 WHERE OrderId = 7", lastStatement.Editor.Text);
				details.SelectedTabPageIndex = 2;
				ToadGridControl locks = Views.Field<ToadGridControl>(view, "toadGridControl1");
				Views.Pump(() => locks.GridView.RowCount > 0);
				Assert.Equal(52, Convert.ToInt32(Assert.Single(((FastTable)locks.DataSource).Rows)["ProcessID"]));
				details.SelectedTabPageIndex = 0;
				// The shown charts: waits and CPU of the selected process.
				Assert.Equal(new[] { "52=0", "52=250" }, Views.Find<ChartControl>(view).Where(c => c.Visible)
					.SelectMany(c => c.Series.Cast<Series>()).SelectMany(s => s.Points.Cast<SeriesPoint>()).Select(p => p.Argument + "=" + p.Values[0]));
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The availability browser: a tree of the server's availability groups, their replicas and databases, beside a
	// page per group with its replicas' states.
	public class AvailabilityBrowserTests
	{
		const string Groups = "FROM sys\\.availability_groups ag\n\n" +
			"Name nvarchar\tId uniqueidentifier\tSynchronizationHealth int\tLocalReplicaRole int\tPrimaryReplicaServerName nvarchar\n" +
			"SalesAG\t6f9619ff-8b86-d011-b42d-00c04fc964ff\t2\t1\tNODE1\n";
		const string Replicas = "FROM sys\\.availability_replicas ar\n\n" +
			"Id uniqueidentifier\tName nvarchar\tIsLocal bit\tSynchronizationHealth int\tRole int\tFailoverMode int\tAvailabilityMode int\n" +
			"11111111-2222-3333-4444-555555555555\tNODE1\t1\t2\t1\t0\t1\n21111111-2222-3333-4444-555555555555\tNODE2\t0\t1\t2\t0\t1\n";
		const string Databases = "dm_hadr_database_replica_states r\n\n" +
			"Id uniqueidentifier\tName nvarchar\tSynchronizationHealth int\tIsFailoverReadness int\n31111111-2222-3333-4444-555555555555\tSales\t2\t1\n";

		[Fact]
		public void GroupsListTheirReplicasAndDatabases()
		{
			using (var server = new TestServer(Groups, Replicas, Databases))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, "Quest.Toad.SqlServer.DatabaseBrowser.ObjectPaletteControlSSHelper.OpenExternalAvailabilityBrowser"))
			{
				DevExpress.XtraTreeList.TreeList tree = Views.Find<DevExpress.XtraTreeList.TreeList>(viewer).Single();
				Views.Pump(() => tree.Nodes.Count > 0);
				DevExpress.XtraTreeList.Nodes.TreeListNode group = Assert.Single(tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>());
				Assert.Equal(new object[] { "SalesAG", EnumAvailabilityReplicaRole.Primary, EnumAvailabilityHealthState.Healthy }, new[] { group.GetValue(1), group.GetValue(2), group.GetValue(3) });
				group.Expanded = true;
				Views.Pump(() => group.Nodes.Count > 1);
				Assert.Equal(new object[] { "NODE1", EnumAvailabilityReplicaRole.Primary, "NODE2", EnumAvailabilityReplicaRole.Secondary },
					group.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().SelectMany(n => new[] { n.GetValue(1), n.GetValue(2) }));
				group.Nodes[0].Expanded = true;
				Views.Pump(() => group.Nodes[0].Nodes.Count > 0);
				Assert.Equal("Sales", Assert.Single(group.Nodes[0].Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>()).GetValue(1));
				// The group's page beside the tree, with the state of the local replica.
				Norlera.Availability.AvailibilityGroupPage page = Views.Find<Norlera.Availability.AvailibilityGroupPage>(viewer).Single();
				Assert.Contains(Views.Find<DevExpress.XtraEditors.LabelControl>(page), l => l.Text == "SalesAG");
				// Its state and primary replica beside their captions, no label over another; a healthy group needs no description.
				Control captions = Views.Field<Control>(page, "_labProperties"), values = Views.Field<Control>(page, "_labPropertyValues");
				Assert.Equal("Healthy" + Environment.NewLine + "NODE1", values.Text);
				Assert.True(values.Left >= captions.Right && values.Top == captions.Top);
				Assert.Equal("", Views.Field<Control>(page, "_labDescription").Text);
				Control[] labels = Views.Find<DevExpress.XtraEditors.LabelControl>(page).Cast<Control>().ToArray();
				Assert.DoesNotContain(labels, a => labels.Any(b => b != a && a.Bounds.IntersectsWith(b.Bounds)));
			}
		}

		// A replica that lacks one of the first replica's databases shows each database's health under that database's name.
		[Fact]
		public void GroupPageMatchesTheReplicasDatabasesByName()
		{
			const string SalesOnly = "dm_hadr_database_replica_states r.*21111111-2222\n\nId uniqueidentifier\tName nvarchar\tSynchronizationHealth int\tIsFailoverReadness int\n31111111-2222-3333-4444-555555555555\tSales\t1\t1\n";
			const string Both = "dm_hadr_database_replica_states r\n\nId uniqueidentifier\tName nvarchar\tSynchronizationHealth int\tIsFailoverReadness int\n41111111-2222-3333-4444-555555555555\tInventory\t0\t1\n31111111-2222-3333-4444-555555555555\tSales\t2\t1\n";
			using (var server = new TestServer(Groups, Replicas, SalesOnly, Both))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, "Quest.Toad.SqlServer.DatabaseBrowser.ObjectPaletteControlSSHelper.OpenExternalAvailabilityBrowser"))
			{
				Views.Pump(() => Views.Find<Norlera.Availability.AvailibilityGroupPage>(viewer).Any());
				DevExpress.XtraVerticalGrid.VGridControl grid = Views.Field<DevExpress.XtraVerticalGrid.VGridControl>(Views.Find<Norlera.Availability.AvailibilityGroupPage>(viewer).Single(), "_vgridCtrl");
				Views.Pump(() => grid.Rows["miltiEditorRowDB1"] != null);
				DevExpress.XtraVerticalGrid.Rows.MultiEditorRowPropertiesCollection sales = ((DevExpress.XtraVerticalGrid.Rows.MultiEditorRow)grid.Rows["miltiEditorRowDB1"]).PropertiesCollection;
				Assert.Equal("Sales", sales[1].Caption);
				Assert.Equal(new object[] { EnumAvailabilityHealthState.Healthy, EnumAvailabilityHealthState.PartiallyHealthy }, new[] { grid.GetCellValue(sales[0], 0), grid.GetCellValue(sales[0], 1) });
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The activity monitor: the server's counters sampled on a timer and drawn on the monitor's charts.
	public class ActivityMonitorTests
	{
		// The counters' script asks for the wait categories and the main counters (mask 0x11), in that order; the bytes
		// read and written per second in MB, the charts' unit.
		const string Sample = "SET @TABLE_MASK = 0x11;.*bytes_read\\) / 1048576\\.0 / @seconds.*bytes_written\\) / 1048576\\.0 / @seconds\n\nCategoryName nvarchar\tAverageWaiting real\nParallelism\t12.5\nNetwork I/O\t3.25\nBuffer I/O\t40\n\n" +
			"collection_time datetime\tCPU real\tread_IO real\twrite_IO real\tTasks real\tBatchRequestsPerSec real\tCompilationsPerSec real\tReCompilationsPerSec real\tPageSplitsPerSec real\tBufferCacheHitRatio real\tSessionCountUser int\tSessionCountSystem int\tPageLifeExpectancy real\tProcessesBlocked bigint\tLazyWritesPerSec real\tCheckPointsPagesPerSec real\n" +
			"2024-05-01 10:30:00.000\t37\t120.5\t64.25\t2\t150\t12\t1\t4\t99.5\t14\t40\t3600\t1\t0.5\t8\n";

		[Fact]
		public void CountersAreSampledOntoTheCharts()
		{
			using (var server = new TestServer(Sample))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (ObjectViewerForm viewer = Views.OpenViewer(host, connection, "Quest.Toad.SqlServer.DatabaseBrowser.ObjectPaletteControlSSHelper.OpenExternalActivityMonitor"))
			{
				Quest.Toad.PerformanceMonitor.PerformanceController controller = Views.Field<Quest.Toad.PerformanceMonitor.PerformanceController>(Views.Find<Quest.Toad.PerformanceMonitor.PerformanceControl>(viewer).Single(), "_controller");
				Func<string, Quest.Toad.PerformanceMonitor.PerformanceCounter> counter = key => controller.Charts.SelectMany(c => c.Counters).Single(c => c.Key == key);
				Views.Pump(() => counter("CPU").Values.Count > 0, 300);
				Assert.Equal(new[] { "cpu", "batch", "io", "sessions", "waits" }, controller.Charts.Select(c => c.Id));
				Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), counter("CPU").Values[0].Key);
				Assert.Equal(new[] { 37, 14, 40, 12.5, 40, 3.6 }, new[] { "CPU", "SessionsUser", "SessionsSystem", "ParallelismWaits", "BufferIOWaits", "PageLifeExpectancy" }
					.Select(k => Math.Round(counter(k).Values[0].Value, 2)));
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// A database's Service Broker objects, as the server lists them (answers of the stand-in).
	static class ServiceBrokerAnswers
	{
		public const string CurrentDatabase = "^\\s*SELECT\\s+DB_NAME\\(\\)\\s*$\n\n nvarchar\nSales\n";
		public const string Queues = "PARSENAME\\(obj\\.activation_procedure, 2\\).*FROM sys\\.service_queues obj\n\nSchema nvarchar\tQueue Name nvarchar\tProcedure Name nvarchar\tUser nvarchar\tMax Queue Readers int\tFilegroup Name nvarchar\tCreate Date datetime\tIsEnqueueEnabled bit\tIsRetentionEnabled bit\tIsActivationEnabled bit\tIsMsShipped bit\ndbo\tAuditQueue\t\t\t0\tPRIMARY\t2024-05-01 09:05:00.000\t1\t0\t0\t0\ndbo\tOrderQueue\tProcessOrders\tdbo\t2\tPRIMARY\t2024-05-01 09:00:00.000\t1\t0\t1\t0\ndbo\tShipQueue\tShipOrders\tdbo\t2\tPRIMARY\t2024-05-01 09:10:00.000\t1\t0\t1\t0\n";
		public const string Contracts = "FROM sys\\.service_contracts\\) obj\n\nId int\tContract Name nvarchar\tOwner nvarchar\tMessageType nvarchar\tIsInitiator bit\tIsTarget bit\n65536\tOrderContract\tdbo\tOrderRequest\t1\t0\n65536\tOrderContract\tdbo\tOrderReply\t0\t1\n";
		public const string MessageTypes = "FROM sys\\.service_message_types\\) obj\n\nId int\tMessage Type Name nvarchar\tOwner nvarchar\tValidation nvarchar\tCollection Name nvarchar\tSchema nvarchar\n65536\tOrderRequest\tdbo\tX\t\t\n65537\tOrderReply\tdbo\tN\t\t\n";
		public const string Services = "FROM sys\\.services\\) obj\n\nId int\tService Name nvarchar\tSchema nvarchar\tQueue Name nvarchar\tContract Name nvarchar\tContract owner nvarchar\n65536\tOrderService\tdbo\tOrderQueue\tOrderContract\tdbo\n";
		public const string Conversations = "FROM sys\\.conversation_endpoints ce\n\nconversation_handle uniqueidentifier\tconversation_id uniqueidentifier\tstate_desc nvarchar\tService nvarchar\tSchema nvarchar\tQueue nvarchar\tfar_service nvarchar\tContract nvarchar\tOwnerContract nvarchar\tis_initiator bit\tconversation_group_id uniqueidentifier\tfar_broker_instance nvarchar\tlifetime datetime\tdialog_timer datetime\n41111111-2222-3333-4444-555555555555\t51111111-2222-3333-4444-555555555555\tCONVERSING\tOrderService\tdbo\tOrderQueue\tShipService\tOrderContract\tdbo\t1\t61111111-2222-3333-4444-555555555555\t\t2030-01-01 00:00:00.000\t1900-01-01 00:00:00.000\n";
		public const string Routes = "FROM sys\\.routes\\) obj\n\nRoute Name nvarchar\tOwner nvarchar\tService Name nvarchar\tGuid Service Broker nvarchar\tAddress nvarchar\tLifetime datetime\tMirror address nvarchar\nShipRoute\tdbo\tShipService\t\tTCP://ship.example:4022\tNULL\tNULL\n";
		public const string EventNotifications = "ISNULL\\(q\\.name, N''\\) AS \\[Queue Name\\].*FROM sys\\.event_notifications\\) obj\n\nEvent Notification Name nvarchar\tOwner nvarchar\tService Name nvarchar\tBroker Instance nvarchar\tSchema nvarchar\tQueue Name nvarchar\tCreate Date datetime\tModifyDate datetime\tParentClassDesc nvarchar\tObjectID int\tType int\tEventName nvarchar\nTableChanges\tdbo\tAuditService\tcurrent database\tNULL\t\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\tDATABASE\t1001\t21\tCREATE_TABLE\nTableChanges\tdbo\tAuditService\tcurrent database\tNULL\t\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\tDATABASE\t1001\t22\tALTER_TABLE\n";
		public const string ServerEventNotifications = "FROM master\\.sys\\.server_event_notifications\\) obj\n\nEvent Notification Name nvarchar\tOwner nvarchar\tService Name nvarchar\tBroker Instance nvarchar\tCreate Date datetime\tModifyDate datetime\tObjectID int\tType int\tEventName nvarchar\nLoginAudit\tsa\tAuditService\t71111111-2222-3333-4444-555555555555\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\t2001\t147\tCREATE_LOGIN\n";
		public const string Endpoints = "FROM master\\.sys\\.service_broker_endpoints e\n\nPointName nvarchar\tPointOwner nvarchar\tPointForward bit\tPointForwardSize int\tTcpPort int\tListnerIp nvarchar\tPointCertificate nvarchar\tPointState int\tPointEncrypt int\tPointAutent int\nBrokerEndpoint\tsa\t0\t10\t4022\tNULL\tNULL\t0\t1\t1\n";
		public const string Bindings = "FROM sys\\.remote_service_bindings\\) obj\n\nRemote Service Binding Name nvarchar\tOwner nvarchar\tService Name nvarchar\tUser nvarchar\tis_anonymous_on bit\tContract nvarchar\n";
		public const string Priorities = "FROM sys\\.conversation_priorities\\) obj\n\nPriority Name nvarchar\tPriority tinyint\tService Name nvarchar\tService Owner nvarchar\tRemote Service Name nvarchar\tContract Name nvarchar\tContract Owner nvarchar\n";
		public const string TransmissionQueue = "FROM sys\\.transmission_queue tq\n\nConversation Handle uniqueidentifier\tTo Service nvarchar\tTo Broker Instance nvarchar\tFrom Service nvarchar\tContract Name nvarchar\tMessage Type nvarchar\tPriority tinyint\tEnqueue Time datetime\tSequence Number bigint\tConversation Error bit\tEnd Of Dialog bit\tTransmission Status nvarchar\tValidation nvarchar\tBody varbinary\n";
		public const string NetworkConnections = "FROM sys\\.dm_broker_connections c\n\nConnection Id uniqueidentifier\tState nvarchar\tConnect Time datetime\n";
		public const string Permissions = "FROM sys\\.server_permissions p\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\nVWSS\tVIEW SERVER STATE\tG\n";
		public const string Schemas = "FROM \\[Sales\\]\\.sys\\.schemas obj\n\nName nvarchar\tOwner nvarchar\tID int\ndbo\tdbo\t1\nsales\tdbo\t5\n";
		public const string EventTypes = "FROM sys\\.event_notification_event_types et\n\nType int\tParentType int\tEventType nvarchar\n1\tNULL\tQUEUE_ACTIVATION\n21\t10018\tCREATE_TABLE\n22\t10018\tALTER_TABLE\n10018\tNULL\tDDL_TABLE_EVENTS\n";
		public const string Databases = "FROM sys\\.databases sd\n\nName nvarchar\tOwner nvarchar\tHasAccess bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tLastBackupDate datetime\tSourceDbId int\tContainment tinyint\tIsBrokerEnabled bit\tDatabaseId int\nmaster\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t1\tNULL\tNULL\t0\t0\t1\nSales\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t1\t5\n";
		public const string XmlSchemas = "FROM sys\\.xml_schema_collections obj\n\nName nvarchar\tSchema nvarchar\tCreated datetime\tModified datetime\nOrderSchema\tdbo\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\n";

		public static string[] All
		{
			get { return new[] { CurrentDatabase, Queues, Contracts, MessageTypes, Services, Conversations, Routes, EventNotifications, ServerEventNotifications, Endpoints, Bindings, Priorities, TransmissionQueue, NetworkConnections, Permissions, Schemas, EventTypes, Databases, XmlSchemas }; }
		}

		/// <summary>The Service Broker node among the root's children: the current database's (Sales).</summary>
		public static Quest.Toad.SqlServer.Trl.ServiceBroker.ServiceBrokerTrl Node(SqlServerConnection connection)
		{
			return connection.TypeTrl.GetTrls().OfType<Quest.Toad.SqlServer.Trl.ServiceBroker.ServiceBrokerTrl>().Single();
		}

		/// <summary>Runs an action on a Trl as the host's node menu does, and gives the editor it opens.</summary>
		public static Quest.Toad.Doe.BaseDoeForm Open(string action, ITrl trl)
		{
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName(action);
			Assert.True(entry.AppliesTo(trl));
			Form[] before = Application.OpenForms.Cast<Form>().ToArray();
			entry.Invoker.Invoke(entry, new[] { trl });
			return (Quest.Toad.Doe.BaseDoeForm)Application.OpenForms.OfType<Quest.Toad.Doe.BaseDoeForm>().Except(before).Single();
		}
	}

	// The Service Broker manager: a database's Service Broker objects, a tab per kind, with the server's event
	// notifications; the node lists the kinds, whose rows the Service Broker actions apply to.
	public class ServiceBrokerManagerTests
	{
		[Fact]
		public void NodeShowsTheDatabasesServiceBrokerObjects()
		{
			using (var server = new TestServer(ServiceBrokerAnswers.All))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (MainWindow host = new MainWindow())
			using (Form window = new Form())
			{
				Views.Show(host);
				var node = ServiceBrokerAnswers.Node(connection);
				Control view = node.Show(null);
				window.Controls.Add(view);
				window.Show();
				Views.Pump(() => Views.Find<ToadGridControl>(view).Count(g => g.GridView.RowCount > 0) == 8);
				Assert.Equal(new[] { "Database Event Notifications:1", "Message Types:2", "Contracts:1", "Queues:3", "Services:1", "Remote service bindings:0", "Routes:1",
					"Conversations:1", "Priorities:0", "Transmission Queue:0", "Server Event Notifications:1" },
					Views.Find<XtraTabPage>(view).Select(p => p.Text + ":" + Views.Find<ToadGridControl>(p).Single().GridView.RowCount));
				// The queues tab gives each queue's states once, ON/OFF from its flags: the list adds them, the server isn't asked for them.
				DevExpress.XtraGrid.Views.Grid.GridView queues = Views.Find<ToadGridControl>(Views.Find<Norlera.ServiceBroker.Queues.ServiceBrokerQueuesControl>(view).Single()).Single().GridView;
				Assert.Equal(new[] { "Schema", "Queue Name", "Procedure Name", "User", "Max Queue Readers", "Filegroup Name", "Create Date", "Queue Status", "Retention", "Activation Status" },
					queues.VisibleColumns.Select(c => c.Caption));
				Assert.Equal("ON|OFF|ON", string.Join("|", new[] { "QueueStatus", "Retention", "ActivationStatus" }.Select(c => queues.GetRowCellDisplayText(1, c))));
				Assert.DoesNotContain(server.Statements, s => s.Contains("AS [QueueStatus]"));
				// The node's children: the lists, with their rows.
				TrlCollection lists = node.GetTrls();
				ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
				Func<string, string, bool> applies = (action, type) => lists.Concat(lists.SelectMany(l => l.GetTrls()))
					.Any(t => t.Parser.Type == type && ActionManager.GetActionByName(action).AppliesTo(t));
				Assert.True(applies("Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.QueueEditForm.Alter", "SERVICEBROKERQUEUES"));
				Assert.True(applies("Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.SendMessageEditForm.Alter", "SERVICEBROKERCONVERSATIONS"));
				Assert.True(applies("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard.TransportSecurityConfigurationWizardForm.StartWizard", "SERVICEBROKERENDPOINT"));
				// The event notification wizard makes a database's or a queue's notification: not offered on the server's ones (it had no database to make one in).
				Assert.True(applies("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKEREVENTNOTIFICATIONS"));
				Assert.False(applies("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKERSERVEREVENTNOTIFICATIONS"));
				// The first tab's Drop drops the database's notification (it has no queue) on the database.
				var notifications = Views.Find<Norlera.ServiceBroker.EventNotification.ServiceBrokerEventNotificationsControl>(view).Single();
				((DevExpress.XtraBars.BarButtonItem)typeof(Norlera.ServiceBroker.ServiceBrokerBaseObjectControl).GetField("barButtonDrop", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notifications)).PerformClick();
				using (var dialog = Application.OpenForms.OfType<ActionHandler.SqlServerDropEditForm2>().Last())
				{
					Assert.True(dialog.Execute());
				}
				Assert.Contains(server.Statements, s => s.Contains("DROP EVENT NOTIFICATION [TableChanges] ON DATABASE;"));
			}
		}

		// The browser captions a service row by its name (the services can be told apart), and their list by its word.
		[Fact]
		public void ServiceRowIsCaptionedByItsName()
		{
			using (var server = new TestServer(ServiceBrokerAnswers.All))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl services = ServiceBrokerAnswers.Node(connection).GetTrls().Cast<ITrl>().Single(l => l.Parser.Type == "SERVICEBROKERSERVICES");
				Assert.Equal("Services", services.Description);
				Assert.Equal("OrderService", services.GetTrls().Cast<ITrl>().Single().Description);
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// A connection to a server with the Service Broker answers, its node's lists and the host's main window, for a test.
	public abstract class ServiceBrokerSession : IDisposable
	{
		internal readonly TestServer _server = new TestServer(ServiceBrokerAnswers.All);
		protected readonly SqlServerConnection _connection;
		protected readonly MainWindow _host = new MainWindow();
		protected readonly TrlCollection _lists;

		protected ServiceBrokerSession()
		{
			_connection = _server.Connect("Sales");
			Views.Show(_host);
			_lists = ServiceBrokerAnswers.Node(_connection).GetTrls();
		}

		public void Dispose()
		{
			_host.Dispose();
			_connection.Dispose();
			_server.Dispose();
		}
	}

	// The Service Broker editors, opened by their actions on the Service Broker node's lists and rows: each is filled in
	// and run, and its script reaches the server.
	public class ServiceBrokerEditorTests : ServiceBrokerSession
	{
		ITrl List(string type)
		{
			return _lists.Single(l => l.Parser.Type == type);
		}

		// Runs the editor's script as OK does (in the background); gives what the server got once the text came.
		string Run(Quest.Toad.Doe.BaseDoeForm editor, string expected)
		{
			using (editor)
			{
				int before = _server.Statements.Length;
				Assert.True(editor.Execute());
				Func<string> sent = () => string.Join("\n", _server.Statements.Skip(before));
				Views.Pump(() => sent().Contains(expected));
				return sent();
			}
		}

		[Fact]
		public void QueueIsCreated()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.QueueEditForm.Create", List("SERVICEBROKERQUEUES"));
			object general = Views.Field<object>(editor, "generalEditQueueControl");
			Views.Field<Control>(general, "teName").Text = "ShipQueue";
			Views.Field<Control>(general, "cbSchema").Text = "dbo";
			Assert.Contains("CREATE QUEUE [dbo].[ShipQueue]", Run(editor, "CREATE QUEUE"));
		}

		// The queue list gives the activation procedure's own name and its schema (a server's answer to the list's query), not the
		// user it runs as (ShipQueue runs it as 'etl_user'); the editor adds the database.
		[Fact]
		public void QueueIsAlteredWithItsActivationProcedure()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.QueueEditForm.Alter", List("SERVICEBROKERQUEUES").GetTrls().Cast<ITrl>().Single(t => t.Parser.DatabaseObject == "ShipQueue"));
			Editors.Set(Views.Field<object>(editor, "_properties"), "MaxReaders", 3);
			Assert.Contains("PROCEDURE_NAME = [Sales].[dbo].[ShipOrders],", Run(editor, "MAX_QUEUE_READERS = 3"));
		}

		[Fact]
		public void ContractIsCreatedWithTheMessageTypesChecked()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Create", List("SERVICEBROKERCONTRACTS"));
			Views.Find<Doe.Common.Controls.ObjectNameControl>(editor).Single().ObjectName = "ShipContract";
			// The user checks the first message type of the list.
			ToadGridControl messageTypes = Views.Find<ToadGridControl>(editor).Single();
			messageTypes.GridView.FocusedRowHandle = 0;
			DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit check = (DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)messageTypes.GridView.Columns["IsSelected"].ColumnEdit;
			typeof(DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit).GetMethod("RaiseCheckedChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(check, new object[] { check, EventArgs.Empty });
			// The editor has no owner line on Create: the contract is the server's default owner's.
			Assert.Contains("CREATE CONTRACT [ShipContract]" + Editors.NL + "([OrderRequest] SENT BY ANY" + Editors.NL + ")", Run(editor, "CREATE CONTRACT"));
		}

		// The user unticks one of the contract's two message types (Space on its check box): the contract is made again with the other.
		[Fact]
		public void ContractLosesAnUntickedMessageType()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Alter", List("SERVICEBROKERCONTRACTS").GetTrls()[0]);
			DataGridView cells = Views.Find<DataGridView>(Views.Find<ToadGridControl>(editor).Single()).Single();
			cells.CurrentCell = cells.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells[1].FormattedValue, "OrderReply")).Cells[0];
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cells, new object[] { new KeyEventArgs(Keys.Space) });
			string sent = Run(editor, "CREATE CONTRACT");
			Assert.Contains("DROP CONTRACT [OrderContract]", sent);
			Assert.Contains("([OrderRequest] SENT BY INITIATOR" + Editors.NL + ")", sent);
		}

		// The user swaps the Send By of the contract's two message types, each picked in its row's list: both reach the script.
		[Fact]
		public void ContractTakesTheSendByPickedInEachRow()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Alter", List("SERVICEBROKERCONTRACTS").GetTrls()[0]);
			ObjectEditorHost.Pick(editor, "gcMessageTypes", 0, "SendBy", "TARGET");
			ObjectEditorHost.Pick(editor, "gcMessageTypes", 1, "SendBy", "INITIATOR");
			Assert.Contains("([OrderRequest] SENT BY TARGET" + Editors.NL + ", [OrderReply] SENT BY INITIATOR" + Editors.NL + ")", Run(editor, "CREATE CONTRACT"));
		}

		[Fact]
		public void MessageTypeIsCreated()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes.MessageTypesEditForm.Create", List("SERVICEBROKERMESSAGETYPE"));
			Views.Field<Control>(editor, "teName").Text = "ShipNotice";
			Views.Field<Control>(editor, "cbOwner").Text = "dbo";
			Assert.Contains("CREATE MESSAGE TYPE [ShipNotice]", Run(editor, "CREATE MESSAGE TYPE"));
		}

		// A message type validated against an XML schema collection: the user picks another collection, which the script gives.
		[Fact]
		public void MessageTypeTakesAnotherSchemaCollection()
		{
			List<TdsServer.Answer> answers = Views.Field<TdsServer.Server>(_server, "_server").Answers;
			answers.Insert(0, new TdsServer.Answer("valid", "FROM sys\\.service_message_types\\) obj\n\nId int\tMessage Type Name nvarchar\tOwner nvarchar\tValidation nvarchar\tCollection Name nvarchar\tSchema nvarchar\n65538\tShipNotice\tdbo\tX\tOrderSchema\tdbo\n"));
			answers.Insert(0, new TdsServer.Answer("collections", "FROM sys\\.xml_schema_collections obj\n\nName nvarchar\tSchema nvarchar\tCreated datetime\tModified datetime\nOrderSchema\tdbo\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\nShipSchema\tdbo\t2024-05-01 09:00:00.000\t2024-05-01 09:00:00.000\n"));
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes.MessageTypesEditForm.Alter", List("SERVICEBROKERMESSAGETYPE").GetTrls()[0]);
			var collections = Views.Field<Quest.Toad.Doe.Components.TrlComboBoxEditWithImages>(editor, "cbSchemaCollection");
			collections.SelectedItem = collections.Properties.Items.Cast<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().Single(i => i.Description == "ShipSchema").Value;
			Assert.Contains("ALTER MESSAGE TYPE [ShipNotice]" + Editors.NL + "VALIDATION = VALID_XML" + Editors.NL + "WITH SCHEMA COLLECTION [dbo].[ShipSchema]", Run(editor, "ALTER MESSAGE TYPE"));
		}

		[Fact]
		public void ConversationIsBegun()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.ConversationEditForm.Create", List("SERVICEBROKERCONVERSATIONS"));
			object conversation = Views.Field<object>(editor, "_properties");
			Editors.Set(conversation, "InitiatorServiceName", "OrderService");
			Editors.Set(conversation, "TargetServiceName", "ShipService");
			Editors.Set(conversation, "ContractName", "OrderContract");
			Assert.Contains("FROM SERVICE [OrderService]" + Editors.NL + "TO SERVICE 'ShipService'" + Editors.NL + "ON CONTRACT [OrderContract]",
				Run(editor, "BEGIN DIALOG"));
		}

		// A message is sent on a conversation of the list, as its own text.
		[Fact]
		public void MessageIsSentOnTheConversation()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.SendMessageEditForm.Alter", List("SERVICEBROKERCONVERSATIONS").GetTrls()[0]);
			object message = Views.Field<object>(editor, "sendMessageControl");
			Views.Field<Control>(message, "cbMessageType").Text = "OrderRequest";
			Views.Field<Control>(message, "meBody").Text = "<order id='7'/>";
			Assert.Contains("SEND ON CONVERSATION N'41111111-2222-3333-4444-555555555555'" + Editors.NL + "MESSAGE TYPE [OrderRequest]" + Editors.NL + "(N'<order id=''7''/>');",
				Run(editor, "SEND ON CONVERSATION"));
		}

		[Fact]
		public void EventNotificationIsCreatedForItsEvents()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.EventNotificationEditForm.Create", List("SERVICEBROKEREVENTNOTIFICATIONS"));
			object notification = Views.Field<object>(editor, "_properties");
			Editors.Set(notification, "Name", "ViewChanges");
			Editors.Set(notification, "TargetService", "AuditService");
			((List<string>)notification.GetType().GetProperty("Events").GetValue(notification)).Add("CREATE_VIEW");
			Assert.Contains("CREATE EVENT NOTIFICATION [ViewChanges]" + Editors.NL + "ON DATABASE" + Editors.NL + "FOR CREATE_VIEW" + Editors.NL + "TO SERVICE N'AuditService', 'current database';",
				Run(editor, "CREATE EVENT NOTIFICATION"));
		}

		// Select All on a contract whose message types are ticked keeps each of them once.
		[Fact]
		public void ContractKeepsEachMessageTypeOnceOnSelectAll()
		{
			var editor = ServiceBrokerAnswers.Open("Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.ContractsEditForm.Alter", List("SERVICEBROKERCONTRACTS").GetTrls()[0]);
			ObjectEditorHost.Pick(editor, "gcMessageTypes", 0, "SendBy", "TARGET");
			Views.Field<DevExpress.XtraEditors.SimpleButton>(Views.Field<object>(editor, "editContractControl"), "btnSelectAll").PerformClick();
			Assert.Contains("([OrderRequest] SENT BY TARGET" + Editors.NL + ", [OrderReply] SENT BY TARGET" + Editors.NL + ")", Run(editor, "CREATE CONTRACT"));
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The Service Broker wizards, started by their actions on the Service Broker lists and driven step by step as the
	// user does (the wizards are modal: a timer takes the steps).
	public class ServiceBrokerWizardTests : ServiceBrokerSession
	{
		// Runs the wizard's action; on each tick the step shown is filled in, then Next is taken when it is enabled.
		string Drive(string action, string listType, Action<Form> fill)
		{
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName(action);
			ITrl list = _lists.Single(l => l.Parser.Type == listType);
			bool pending = false;
			using (System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 50 })
			{
				driver.Tick += delegate
				{
					Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
					if (top == null || pending) return;
					fill(top);
					Quest.Toad.Controls.Wizard.Wizard wizard = Views.Find<Quest.Toad.Controls.Wizard.Wizard>(top).FirstOrDefault();
					// Taken after the tick, as a click is: a step may open a dialog of its own.
					if (wizard == null || !wizard.NextEnabled) return;
					pending = true;
					top.BeginInvoke((MethodInvoker)delegate { pending = false; wizard.Next(); });
				};
				driver.Start();
				Assert.True(entry.Invoker.Invoke(entry, new[] { list }, _host));
			}
			return string.Join("\n", _server.Statements);
		}

		// The step shown that has the field; null when none does.
		static Control Step(Form wizard, string field)
		{
			return Views.Find<Control>(wizard).FirstOrDefault(c => c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) != null && c.Visible);
		}

		static void Check(Form wizard, string field)
		{
			Control step = Step(wizard, field);
			if (step != null) ((DevExpress.XtraEditors.CheckEdit)Views.Field<object>(step, field)).Checked = true;
		}

		// The queue dialog filled in: the queue AuditQueue in the schema sales.
		static void DefineAuditQueue(Norlera.ServiceBroker.Wizards.EventNotificationWizard.CreateQueueForm queue)
		{
			object general = Views.Field<object>(Views.Field<object>(queue, "createQueueControl"), "generalEditQueueControl");
			Views.Field<Control>(general, "teName").Text = "AuditQueue";
			Views.Field<Control>(general, "cbSchema").Text = "sales";
		}

		// The events step: the first event under the event groups is checked.
		static void CheckAnEvent(Form wizard)
		{
			TreeView events = Views.Find<TreeView>(wizard).FirstOrDefault(t => t.Visible && t.Nodes.Count > 0);
			if (events != null && !events.Nodes.Cast<TreeNode>().Any(n => n.Checked || n.Nodes.Cast<TreeNode>().Any(c => c.Checked)))
				events.Nodes.Cast<TreeNode>().First(n => n.Nodes.Count > 0).Nodes[0].Checked = true;
		}

		// The events page's Next stays disabled until an event is ticked.
		[Fact]
		public void EventNotificationWizardCreatesTheTargetServiceAndTheNotification()
		{
			bool greyed = false;
			string sent = Drive("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKEREVENTNOTIFICATIONS", wizard =>
			{
				Check(wizard, "ceAutoCreate");
				Check(wizard, "ceDatabase");
				greyed |= Views.Find<TreeView>(wizard).Any(t => t.Visible) && !Views.Find<Quest.Toad.Controls.Wizard.Wizard>(wizard).Single().NextEnabled;
				CheckAnEvent(wizard);
			});
			Assert.True(greyed);
			string nl = Editors.NL;
			Assert.Contains("USE [Sales];" + nl + "CREATE QUEUE [EventNotificationQueue_Sales];" + nl +
				"CREATE SERVICE [EventNotificationService_Sales] ON QUEUE [EventNotificationQueue_Sales] ([http://schemas.microsoft.com/SQL/Notifications/PostEventNotification]);", sent);
			Assert.Contains("CREATE EVENT NOTIFICATION [EventNotification_Sales]" + nl + "ON DATABASE" + nl + "FOR ALTER_TABLE" + nl +
				"TO SERVICE N'EventNotificationService_Sales', 'current database';", sent);
		}

		// A queue defined manually, then left by Back for automatic creation, is not the queue the service is made on.
		[Fact]
		public void EventNotificationWizardMakesItsOwnQueueAfterAManualOneIsLeft()
		{
			bool back = false;
			string sent = Drive("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKEREVENTNOTIFICATIONS", top =>
			{
				var queue = top as Norlera.ServiceBroker.Wizards.EventNotificationWizard.CreateQueueForm;
				if (queue != null)
				{
					DefineAuditQueue(queue);
					Views.Field<Quest.Toad.Controls.ButtonPanelControl>(queue, "buttonPanelControl").Buttons[0].PerformClick();
					return;
				}
				if (!back && Step(top, "ceDatabase") != null)
				{
					back = true;
					Views.Find<Quest.Toad.Controls.Wizard.Wizard>(top).Single().Back();
				}
				Check(top, back ? "ceAutoCreate" : "ceManual");
				Check(top, "ceDatabase");
				CheckAnEvent(top);
			});
			Assert.Contains("CREATE QUEUE [EventNotificationQueue_Sales];" + Editors.NL +
				"CREATE SERVICE [EventNotificationService_Sales] ON QUEUE [EventNotificationQueue_Sales]", sent);
		}

		// The wizard ends on its summary: the service and queue, the server's error when it refuses the notification, and the
		// scripts; with only the source script to create, nothing is run.
		[Theory]
		[InlineData("ceExecute", "Error: Incorrect syntax near 'FOR'.")]
		[InlineData("ceCreateScript", "The scripts were created and not executed.")]
		public void EventNotificationWizardEndsOnItsSummary(string action, string outcome)
		{
			Views.Field<TdsServer.Server>(_server, "_server").Answers.Insert(0, new TdsServer.Answer("refused", "CREATE EVENT NOTIFICATION\nerror 102 15 Incorrect syntax near 'FOR'.\n"));
			string summary = null;
			string sent = Drive("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKEREVENTNOTIFICATIONS", wizard =>
			{
				Check(wizard, "ceDatabase");
				CheckAnEvent(wizard);
				Check(wizard, action);
				Control memo = Views.Find<DevExpress.XtraEditors.MemoEdit>(wizard).FirstOrDefault(m => m.Visible);
				if (memo != null) summary = memo.Text;
			});
			Assert.Contains("Service: EventNotificationService_Sales" + Editors.NL + "Queue: EventNotificationQueue_Sales" + Editors.NL + Editors.NL + outcome, summary);
			Assert.Contains("CREATE EVENT NOTIFICATION [EventNotification_Sales]", summary);
			Assert.Equal(action == "ceExecute", sent.Contains("CREATE QUEUE") || sent.Contains("CREATE EVENT NOTIFICATION"));
		}

		// The target server is chosen among the open connections, then each side's endpoint (from its server's list),
		// certificate authentication and each side's new certificate; nothing runs before. The scripts name them, and the
		// last page gives the outcome.
		[Fact]
		public void TransportSecurityWizardConfiguresTheEndpoints()
		{
			using (SqlServerConnection target = _server.Connect("Sales"))
			{
				bool early = false;
				string outcome = null;
				string sent = Drive("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard.TransportSecurityConfigurationWizardForm.StartWizard", "SERVICEBROKERENDPOINT", wizard =>
				{
					DevExpress.XtraEditors.ImageComboBoxEdit targets = Views.Find<DevExpress.XtraEditors.ImageComboBoxEdit>(wizard).FirstOrDefault(c => c.Visible);
					if (targets != null && targets.SelectedItem == null)
						targets.SelectedItem = targets.Properties.Items.Cast<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().Single(i => i.Value == target);
					var choices = Views.Find<Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard.SelectEndpointsStep>(wizard).FirstOrDefault(c => c.Visible);
					if (choices != null)
					{
						early |= _server.Statements.Any(t => t.Contains("/*Run this script"));
						Views.Field<ImageComboBoxEdit>(choices, "cbAuthentication").EditValue = Norlera.ServiceBroker.Endpoint.EndpointAutentication.Certificate;
						Views.Field<TextEdit>(choices, "teInitiatorCertificate").Text = "InitCert";
						Views.Field<TextEdit>(choices, "teTargetCertificate").Text = "TargetCert";
						Views.Field<CheckEdit>(choices, "ceNewInitCertificate").Checked = Views.Field<CheckEdit>(choices, "ceNewTargetCertificate").Checked = true;
					}
					var summary = Views.Find<Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard.SummaryStep>(wizard).FirstOrDefault(c => c.Visible);
					if (summary != null) outcome = Views.Field<LabelControl>(summary, "lblOutcome").Text;
				});
				Assert.False(early);
				Assert.Equal("Done: the scripts were run on both servers.", outcome);
				Assert.Contains("CREATE CERTIFICATE [InitCert] WITH SUBJECT", sent);
				Assert.Contains("ALTER AUTHORIZATION ON ENDPOINT::[BrokerEndpoint] TO [tester];", sent);
				Assert.Contains("AUTHENTICATION = CERTIFICATE [TargetCert]", sent);
				Assert.Contains("BACKUP CERTIFICATE [TargetCert] TO FILE", sent);
				Assert.Contains("CREATE CERTIFICATE [InitCert] AUTHORIZATION [dbo] FROM FILE", sent);
				Assert.Contains("GRANT CONNECT ON ENDPOINT::[BrokerEndpoint] TO [sa];", sent);
			}
		}

		// The manager's route tab alters a route's address in the TCP/IP address dialog.
		[Fact]
		public void RouteAddressIsAlteredInTheAddressDialog()
		{
			Form window = new Form();
			Control manager = ServiceBrokerAnswers.Node(_connection).Show(null);
			window.Controls.Add(manager);
			window.Show();
			Norlera.ServiceBroker.Routes.ServiceBrokerRoutesControl routes = Views.Find<Norlera.ServiceBroker.Routes.ServiceBrokerRoutesControl>(manager).Single();
			ToadGridControl grid = Views.Find<ToadGridControl>(routes).Single();
			// The first row is focused once the tab has listed it.
			Views.Pump(() => grid.GridView.RowCount == 1 && grid.GridView.FocusedRowHandle == 0);
			using (System.Windows.Forms.Timer dialog = new System.Windows.Forms.Timer { Interval = 50 })
			{
				dialog.Tick += delegate
				{
					var address = Application.OpenForms.OfType<Norlera.ServiceBroker.Routes.TCPIPAddressForm>().FirstOrDefault();
					if (address == null) return;
					Assert.Equal("TCP://ship.example:4022", address.Address);
					address.Address = "TCP://dock.example:4023";
					address.DialogResult = DialogResult.OK;
				};
				dialog.Start();
				// The Alter button of the tab's toolbar.
				typeof(Norlera.ServiceBroker.Routes.ServiceBrokerRoutesControl).GetMethod("AlterObjectClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(routes, null);
			}
			// The tab lists the routes again.
			Views.Pump(() => _server.Statements.Count(t => t.Contains("FROM sys.routes")) == 2 && grid.GridView.RowCount == 1);
			window.Dispose();
			Assert.Contains(_server.Statements, t => t.Contains("ALTER ROUTE [ShipRoute]" + Editors.NL + "WITH" + Editors.NL + "ADDRESS = 'TCP://dock.example:4023'" + Editors.NL));
		}

		// Defined manually, the target's queue is the one the user defines in the queue dialog, whose OK is greyed until a
		// name is typed; the queue and the service on it (by its schema) are sent as a server runs them (it refuses a batch separator).
		[Fact]
		public void EventNotificationWizardCreatesTheQueueTheUserDefines()
		{
			Views.Field<TdsServer.Server>(_server, "_server").Answers.Insert(0, new TdsServer.Answer("separator", "(?m)^\\s*GO\\s*$\nerror 102 15 Incorrect syntax near 'GO'.\n"));
			bool? greyed = null;
			string summary = null;
			string sent = Drive("Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard.EventNotificationWizardForm.StartWizard", "SERVICEBROKEREVENTNOTIFICATIONS", top =>
			{
				var queue = top as Norlera.ServiceBroker.Wizards.EventNotificationWizard.CreateQueueForm;
				if (queue != null)
				{
					Button ok = Views.Field<Quest.Toad.Controls.ButtonPanelControl>(queue, "buttonPanelControl").Buttons[0];
					greyed = greyed ?? !ok.Enabled;
					DefineAuditQueue(queue);
					ok.PerformClick();
					return;
				}
				Check(top, "ceManual");
				Check(top, "ceDatabase");
				CheckAnEvent(top);
				Control memo = Views.Find<DevExpress.XtraEditors.MemoEdit>(top).FirstOrDefault(m => m.Visible);
				if (memo != null) summary = memo.Text;
			});
			Assert.True(greyed);
			Assert.Contains("CREATE QUEUE [sales].[AuditQueue]", sent);
			Assert.Contains("CREATE SERVICE [EventNotificationService_Sales] ON QUEUE [sales].[AuditQueue]", sent);
			Assert.Contains("CREATE EVENT NOTIFICATION [EventNotification_Sales]", sent);
			Assert.Contains(Editors.NL + "Done." + Editors.NL, summary);
		}

		// The wizard's endpoint ALTER for a user named with STATE in it (a domain in capitals) drops only the AUTHORIZATION clause.
		[Fact]
		public void EndpointAlterKeepsItsStateForAUserNamedWithState()
		{
			var endpoint = new Norlera.ServiceBroker.Endpoint.EndpointProperties(Quest.Toad.SqlServer.Trl.ServiceBroker.ServiceBrokerEndpointTrl.GetTrl(_connection), true) { Owner = "REALESTATE\\svc", Port = 4023 };
			Assert.Contains("ALTER ENDPOINT [BrokerEndpoint] \r\nSTATE = STARTED \r\nAS TCP \r\n( LISTENER_PORT = 4023", endpoint.GetScript());
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The server's and the Agent's error logs: a log's node under the server shows its lines in the log view.
	public class ErrorLogViewTests
	{
		[Theory]
		[InlineData("SQLSERVERERRORLOG", "xp_enumerrorlogs;\n\nName nvarchar\tArchiveNo int\tCreateDate datetime\tLogSize int\nCurrent\t0\t2024-05-01 10:30:00.000\t4096\nArchive #1\t1\t2024-04-30 09:00:00.000\t2048\n",
			"xp_readerrorlog @log_no.*@archNoParam1 = N'1'\n\nLogDate datetime\tProcessInfo nvarchar\tText nvarchar\n2024-04-30 09:00:00.000\tServer\tServer started\n2024-04-30 09:01:00.000\tLogon\tLogin failed for user 'ops'\n", "Server started", "Login failed for user 'ops'")]
		[InlineData("AGENTERRORLOG", "xp_enumerrorlogs 2\n\nArchiveNo int\tCreateDate datetime\tSize int\n0\t2024-05-01 10:30:00.000\t4096\n1\t2024-04-30 09:00:00.000\t2048\n",
			"xp_readerrorlog @log_no, 2.*@archNoParam = N'1'\n\nLogDate datetime\tErrorLevel int\tText nvarchar\n2024-04-30 09:00:00.000\t3\tAgent started\n2024-04-30 09:01:00.000\t1\tJob Backup failed\n", "Agent started", "Job Backup failed")]
		public void LogShowsItsLines(string type, string logs, string lines, string first, string second)
		{
			using (var server = new TestServer(logs, lines))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (Form window = new Form())
			{
				Views.Show(host);
				ITrl log = Browser.Rows(Browser.List(connection, type)).Cast<ITrl>().ElementAt(1);
				ShowTrl contents = log.GetTrls().OfType<ShowTrl>().Single();
				Control view = contents.Show(null);
				window.Controls.Add(view);
				window.Show();
				ToadGridControl grid = Views.Find<ToadGridControl>(view).Single();
				Views.Pump(() => grid.GridView.RowCount == 2);
				Assert.Equal(new[] { first, second }, Enumerable.Range(0, grid.GridView.RowCount).Select(r => grid.GridView.GetRowCellValue(r, "Text")));
				// The upper panel shows each value with its caption beside it.
				Assert.Equal(new[] { "Log:", "Total rows:", "Date:", "Message:" }, new[] { "logName", "totalRows", "logDate", "logMessage" }.Select(n => Views.Field<Control>(view, n))
					.Select(v => v.Parent.Controls.Cast<Control>().Single(c => c.Top == v.Top && c.Right <= v.Left).Text));
			}
		}

		// The detail panel names the server's log with the date the log list gives it.
		[Fact]
		public void LogIsNamedWithItsDate()
		{
			using (var server = new TestServer("xp_enumerrorlogs;\n\nName nvarchar\tArchiveNo int\tCreateDate datetime\tLogSize int\nCurrent\t0\t2024-05-01 10:30:00.000\t4096\nArchive #1\t1\t2024-04-30 09:00:00.000\t2048\n",
				"xp_readerrorlog @log_no.*@archNoParam1 = N'1'\n\nLogDate datetime\tProcessInfo nvarchar\tText nvarchar\n2024-04-30 09:00:00.000\tServer\tServer started\n"))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (Form window = new Form())
			{
				Views.Show(host);
				ITrl log = Browser.Rows(Browser.List(connection, "SQLSERVERERRORLOG")).Cast<ITrl>().ElementAt(1);
				Control view = log.GetTrls().OfType<ShowTrl>().Single().Show(null);
				window.Controls.Add(view);
				window.Show();
				Views.Pump(() => Views.Find<ToadGridControl>(view).Single().GridView.RowCount == 1);
				Assert.Equal("Archive #1 - " + new DateTime(2024, 4, 30, 9, 0, 0).ToString("G"), Views.Field<Control>(view, "logName").Text);
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// Cycle Log on a log list: the server's or the Agent's log is cycled.
	public class CycleLogTests
	{
		[Theory]
		[InlineData("Quest.Toad.SqlServer.Norlera.SqlServerLogs.CycleLogForm.Create", "SQLSERVERERRORLOG", "EXEC master.sys.sp_cycle_errorlog")]
		[InlineData("Quest.Toad.SqlServer.Norlera.SqlServerLogs.CycleLogForm.Alter", "AGENTERRORLOG", "EXEC msdb.dbo.sp_cycle_agent_errorlog")]
		public void LogIsCycled(string action, string type, string script)
		{
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 500 })
			{
				Views.Show(host);
				// The message that the log was cycled is closed as the user does.
				close.Tick += delegate { foreach (Form message in Application.OpenForms.OfType<Quest.Toad.Gui.Confirmations.ConfirmationForm>().ToArray()) message.Close(); };
				close.Start();
				using (Quest.Toad.Doe.BaseDoeForm form = ServiceBrokerAnswers.Open(action, Browser.List(connection, type)))
				{
					Assert.True(form.Execute());
				}
				Assert.Contains(server.Statements, t => t.Contains(script));
			}
		}

		// From the current log's contents (the grid's context menu) too, with no change to a database named by the log's number.
		[Theory]
		[InlineData("SQLSERVERERRORLOG", "xp_enumerrorlogs;\n\nName nvarchar\tArchiveNo int\tCreateDate datetime\tLogSize int\nCurrent\t0\t2024-05-01 10:30:00.000\t4096\n",
			"xp_readerrorlog @log_no\n\nLogDate datetime\tProcessInfo nvarchar\tText nvarchar\n2024-05-01 10:30:00.000\tServer\tServer started\n", "EXEC master.sys.sp_cycle_errorlog")]
		[InlineData("AGENTERRORLOG", "xp_enumerrorlogs 2\n\nArchiveNo int\tCreateDate datetime\tSize int\n0\t2024-05-01 10:30:00.000\t4096\n",
			"xp_readerrorlog @log_no, 2\n\nLogDate datetime\tErrorLevel int\tText nvarchar\n2024-05-01 10:30:00.000\t3\tAgent started\n", "EXEC msdb.dbo.sp_cycle_agent_errorlog")]
		public void LogIsCycledFromItsContents(string type, string logs, string lines, string script)
		{
			using (var server = new TestServer(logs, lines))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (Form window = new Form())
			{
				ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
				Views.Show(host);
				Control view = Browser.Rows(Browser.List(connection, type)).Cast<ITrl>().First().GetTrls().OfType<ShowTrl>().Single().Show(null);
				window.Controls.Add(view);
				window.Show();
				ToadGridControl grid = Views.Find<ToadGridControl>(view).Single();
				Views.Pump(() => grid.GridView.RowCount == 1);
				Form[] before = Application.OpenForms.Cast<Form>().ToArray();
				grid.PopupMenu.ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>().Single(l => l.Caption == "Cycle Log").Item.PerformClick();
				using (var form = Application.OpenForms.OfType<Quest.Toad.Doe.BaseDoeForm>().Single(f => !before.Contains(f)))
					EditorHost.Dialogs(() => Assert.True(form.Execute()));
				Assert.Contains(server.Statements, t => t.Contains(script));
				Assert.DoesNotContain(server.Statements, t => t.IndexOf("use [0]", StringComparison.OrdinalIgnoreCase) >= 0);
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// A linked server's catalogs tab: the catalogs to choose from, then the chosen catalog's tables.
	public class LinkedServerViewTests
	{
		[Fact]
		public void ChosenCatalogsTablesAreRead()
		{
			using (var server = new TestServer(Browser.Lists["LINKEDSERVER"],
				"sp_catalogs.*@LinkedServerName = N'Remote'\n\ncatalog_name nvarchar\tdescription nvarchar\nArchive\tNULL\nStock\tNULL\n",
				"sp_tables_ex.*@LinkedServerName = N'Remote'.*@DatabaseName = N'Stock'.*@TableType = N'TABLE'\n\nTABLE_CAT nvarchar\tTABLE_SCHEM nvarchar\tTABLE_NAME nvarchar\tTABLE_TYPE nvarchar\tREMARKS nvarchar\n" +
					"Stock\tNULL\tItems\tTABLE\tNULL\nStock\tops\tMoves\tTABLE\tNULL\n",
				"sp_columns_ex.*@LinkedServerName = N'Remote'.*@DatabaseName = N'Stock'.*@TableSchema = NULL.*@TableName = N'Items'\n\n" +
					"TABLE_NAME nvarchar\tCOLUMN_NAME nvarchar\tTYPE_NAME nvarchar\tNULLABLE smallint\tCOLUMN_DEF nvarchar\tORDINAL_POSITION int\n" +
					"Items\tId\tint\t0\tNULL\t1\nItems\tLabel\tnvarchar\t1\t('none')\t2\n"))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (Form window = new Form())
			{
				Views.Show(host);
				ITrl remote = Browser.Rows(Browser.List(connection, "LINKEDSERVER")).Cast<ITrl>().Single(t => t.Name == "Remote");
				Control view = remote.GetTrls().OfType<Quest.Toad.SqlServer.Trl.LinkedServers.LinkedServerDatabaseListTrl>().Single().Show(null);
				window.Controls.Add(view);
				window.Show();
				DevExpress.XtraEditors.ImageComboBoxEdit catalogs = Views.Field<DevExpress.XtraEditors.ImageComboBoxEdit>(view, "cbDatabases");
				Views.Pump(() => catalogs.Properties.Items.Count == 2);
				Assert.Equal(new object[] { "Archive", "Stock" }, catalogs.Properties.Items.Cast<DevExpress.XtraEditors.Controls.ImageComboBoxItem>().Select(i => i.Value));
				catalogs.SelectedIndex = 1;
				// The chosen catalog's tables are listed in the tables tab.
				var tables = Views.Find<Norlera.LinkedServers.LinkedServerObjectWithColumnsControl>(view).First(c => c.Visible);
				ToadGridControl objects = Views.Field<ToadGridControl>(tables, "gridObjects");
				Views.Pump(() => objects.DataSource is FastTable);
				Assert.Contains(server.Statements, t => t.Contains("sp_tables_ex") && t.Contains("@DatabaseName = N'Stock'") && t.Contains("@TableType = N'TABLE'"));
				Assert.Equal(new[] { "Stock  Items", "Stock ops Moves" }, ((FastTable)objects.DataSource).Rows.Select(r => r["TABLE_CAT"] + " " + r["TABLE_SCHEM"] + " " + r["TABLE_NAME"]));
				// The list is read-only: its navigator moves between the rows, it adds or removes none.
				Assert.Equal(new[] { "|<", "<", ">", ">|" }, Views.Find<ToolStrip>(objects).Single().Items.Cast<ToolStripItem>().Select(i => i.Text));
				// The focused table's columns are listed below it (a source without schemas gives no owner), read once its column list is read, not over and over.
				ToadGridControl columns = Views.Field<ToadGridControl>(tables, "gridColumns");
				Views.Pump(() => columns.DataSource is FastTable);
				Assert.Equal(new[] { "1 Id int 0 ", "2 Label nvarchar 1 ('none')" }, ((FastTable)columns.DataSource).Rows.Select(r => r["ORDINAL_POSITION"] + " " + r["COLUMN_NAME"] + " " + r["TYPE_NAME"] + " " + r["NULLABLE"] + " " + r["COLUMN_DEF"]));
				Func<int> reads = () => server.Statements.Count(t => t.Contains("sp_columns_ex"));
				Views.Pump(() => false, 50);
				int read = reads();
				Views.Pump(() => false, 50);
				Assert.Equal(read, reads());
				// Each update of the tables list refills the grids once, as the first fill did: the focused table's columns are read as often again.
				((BaseTrl)tables.Trl).OnUpdated();
				((BaseTrl)tables.Trl).OnUpdated();
				Views.Pump(() => false, 50);
				Assert.Equal(3 * read, reads());
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// An object's Dependencies tab: the objects that use it.
	public class DependencyViewTests
	{
		[Fact]
		public void TypeShowsTheObjectsThatUseIt()
		{
			using (var server = new TestServer(
				"@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tCustomers\tdbo\n4\t\tAddCustomer\tops\n",
				"CAST\\(t\\.is_assembly_type AS bit\\)\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tnvarchar\n", Browser.Lists["UDDT"]))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (MainWindow host = new MainWindow())
			{
				Views.Show(host);
				ITrl phone = Browser.Rows(Browser.List(connection, "UDDT/Sales")).Cast<ITrl>().Single(t => t.Name.Contains("Phone"));
				Control view = phone.GetTrls().OfType<Quest.Toad.SqlServer.Trl.CommonTrl.BaseDependencyTrl>().Single().Show(null);
				TreeView usedBy = Views.Field<TreeView>(view, "treeUsedBy");
				Views.Pump(() => usedBy.Nodes.Count > 0 && usedBy.Nodes[0].Text != "Loading...");
				Assert.Equal(new[] { "Customers", "AddCustomer" }, usedBy.Nodes.Cast<TreeNode>().Select(n => n.Text));
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The debugger setup checker wizard (Tools>Debugger Setup Wizard): it checks the server's debugging set-up over SQL (registry
	// and files read through the server), sums up what is missing, and remembers the connection once finished.
	public class DebuggerWizardTests
	{
		[Theory]
		[InlineData(1, "Your configuration is a supported SQL Server 2005 debugger configuration.")]
		[InlineData(0, "ssdebugps.dll is not registered on the server machine.")]
		public void WizardChecksTheServer(int registered, string summary)
		{
			string shown = null;
			var pages = new List<string>();
			using (var server = new TestServer(
				"^select @@version$\n\n nvarchar\nMicrosoft SQL Server 2005 - 9.00.1399.06 (Intel X86)\n",
				"select \\(PERMISSIONS \\(@sp_id\\) & 32\\)\n\n int\n32\n",
				"InprocServer32'$\n\n int\n" + registered + "\n",
				"InprocServer32', N'', @v OUT\n\n nvarchar\nC:\\\\Binn\\\\ssdebugps.dll\n",
				"^exec master\\.\\.xp_fileexist 'C:\\\\Binn\\\\ssdebugps\\.dll'$\n\n tinyint\n1\n"))
			using (SqlServerConnection connection = server.Connect())
			using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
			{
				// Clicks through the wizard's pages as the user does, reading the summary page on the way.
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms.OfType<Debugger.Checker.DebuggerWizard>().Where(f => f.Visible).ToArray())
					{
						shown = Views.Field<DevExpress.XtraEditors.MemoEdit>(form, "memoSummary").Text;
						string page = ((Debugger.Checker.DebuggerWizard)form).wizard1.CurrentPage.Name;
						if (pages.LastOrDefault() != page) pages.Add(page);
						Button next = DialogAnswers.Descendants(form).OfType<Button>().FirstOrDefault(b => b.Visible && b.Enabled && (b.Text == "Next >" || b.Text == "Finish"));
						if (next != null) next.PerformClick();
					}
				};
				timer.Start();
				Global.CurrentConnection = connection;
				try
				{
					Debugger.SqlServerDebugProvider.InvokeSetupWizard();
					Assert.Contains(summary, shown);
					// The remote computer's page, which the check removed (no file of the server needs it), is skipped.
					Assert.Equal(new[] { "pageWelcome", "pageSummary", "pageFinal" }, pages);
					Assert.Contains(connection.TypeTrl.Location, SqlServerSettings.Instance.ConnectionDebuggerWizard);
				}
				finally
				{
					Global.CurrentConnection = null;
					SqlServerSettings.Instance.ConnectionDebuggerWizard.Remove(connection.TypeTrl.Location);
				}
			}
		}

		[Fact]
		public void FailedCheckClosesTheWizardOpenedWithoutItsWelcomePage()
		{
			using (var server = new TestServer(
				"select \\(PERMISSIONS \\(@sp_id\\) & 32\\)\n\n int\n32\n",
				"^select @@version$\nerror 229 14 The SELECT permission was denied.\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				Global.CurrentConnection = connection;
				bool hidden = SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard;
				SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard = true;
				try
				{
					// The check runs as the wizard is made; its failure is told, and the wizard closes once shown.
					string[] shown = EditorHost.Dialogs(() => Debugger.SqlServerDebugProvider.InvokeSetupWizard());
					Assert.Contains(shown, text => text.Contains("The SELECT permission was denied."));
					Assert.DoesNotContain(connection.TypeTrl.Location, SqlServerSettings.Instance.ConnectionDebuggerWizard);
				}
				finally
				{
					SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard = hidden;
					Global.CurrentConnection = null;
				}
			}
		}
	}

	// The SQL 2005+ debugger's start as the host asks for it: the parameters to ask the user for (the procedure's inputs and
	// in-out parameters, not its return value) and the call it then debugs.
	public class DebuggerStartTests
	{
		[Fact]
		public void ProcedureIsCalledWithItsInputs()
		{
			using (Session session = new Session("15.0.2000.5"))
			using (var provider = new Debugger.Yukon.YukonDebugProvider())
			{
				var location = new Quest.Toad.Debugger.CodeLocation(session.Node("STOREDPROC/Sales/AddOrder//dbo"), 0);
				provider.Initialize(session.Connection);
				IDataParameter[] inputs = provider.CallbackParameters(location);
				Assert.Equal(new[] { "@CustomerId", "@Note" }, inputs.Select(p => p.ParameterName));
				inputs[0].Value = 7;
				Assert.EndsWith("EXEC Sales.dbo.AddOrder \n    7,\n    @Note out ;", provider.DefaultCallback(location, inputs).Replace("\r", ""));
			}
		}

		// A trigger's text stored over several catalog rows is read whole, in its rows' order.
		[Fact]
		public void TriggerSourceIsReadWhole()
		{
			using (var server = new TestServer("sysobjects where name='trLong'\n\nid int\n7\n", "from syscomments where id = 7\n\ntext nvarchar\nCREATE TRIGGER dbo.trLong ON dbo.Orders AFTER INSERT AS \nSET NOCOUNT ON\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var trigger = new Trl.TriggerSourceTrl(new TrlParser(connection.TypeTrl) { Type = "TRIGGER", Schema = "Sales", DatabaseObject = "trLong" }.Trl, connection);
				Assert.Equal("CREATE TRIGGER dbo.trLong ON dbo.Orders AFTER INSERT AS SET NOCOUNT ON", trigger.Source);
			}
		}
	}

	// A watch of the debugger that names a function: the function is called on the server with the watch's arguments.
	public class DebuggerEvaluatorTests
	{
		[Fact]
		public void FunctionIsCalledWithADateArgument()
		{
			using (var server = new TestServer("^SELECT dbo\\.DaysLeft\\('2024-05-01T10:30:00\\.000'\\)$\n\n int\n3\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				var function = new Debugger.SqlServerDebugEvaluatorValue("dbo.DaysLeft", connection);
				Assert.Equal(3, function.Evaluate(new DateTime(2024, 5, 1, 10, 30, 0)));
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The index fragmentation document: the chosen databases' indexes are scanned and rated by their fragmentation.
	[Collection(TestSettings.Collection)]
	public class IndexFragmentationTests
	{
		const string Fragmentation = "\\[Sales2\\]\\.\\.sp_executesql.*sys\\.dm_db_index_physical_stats\n\n" +
			"IndexName nvarchar\tSchemaName nvarchar\tObjectName nvarchar\tDatabaseName nvarchar\tObjectType nvarchar\tIndexType int\tDataspaceType nvarchar\tSpatialType int\t" +
			"PartitionNumber int\tAvgFragmentationInPercent float\tAvgPageSpaceUsedInPercent float\tPageCount bigint\tRecordCount bigint\tFillFactor int\n" +
			"PK_Orders\tdbo\tOrders\tSales2\tU\t1\tFG\t0\t1\t45.5\t80\t2000\t50000\t0\n" +
			"IX_Orders_Date\tdbo\tOrders\tSales2\tU\t2\tFG\t0\t1\t12\t90\t500\t50000\t90\n";

		// The Index Fragmentation document on the databases, opened by its action from the host as the program does; the
		// databases chosen before are put back after.
		static void Open(SqlServerConnection connection, MainWindow host, string[] databases, Action<FragmentationRhsControl> use)
		{
			Views.Show(host);
			List<string> saved = SqlServerSettings.Instance.IndexDefragmentationDatabases.GetDatabases(connection);
			SqlServerSettings.Instance.IndexDefragmentationDatabases.SetDatabases(connection, new List<string>(databases));
			try
			{
				ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
				ActionEntry entry = ActionManager.GetActionByName("Quest.Toad.SqlServer.Norlera.IndexFragmentation.FragmentationRhsControl.IndexFragmentation");
				entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }, host);
				using (FragmentationRhsControl view = Application.OpenForms.OfType<FragmentationRhsControl>().Single())
				{
					use(view);
				}
			}
			finally
			{
				SqlServerSettings.Instance.IndexDefragmentationDatabases.SetDatabases(connection, saved);
			}
		}

		// The databases list with Sales2 and Stock.
		static readonly string SalesAndStock = Browser.Sales2 + "Stock\tsa\t1\tONLINE\t0\tMULTI_USER\t0\t0\tNULL\tNULL\t0\t0\t6\n";

		// Search, and the grid once the search has ended with Sales2's two indexes listed.
		static ToadGridControl Search(FragmentationRhsControl view)
		{
			Views.Field<SimpleButton>(view, "simpleButtonSearch").PerformClick();
			ToadGridControl grid = Views.Field<ToadGridControl>(view, "grid");
			Views.Pump(() => Views.Field<SimpleButton>(view, "simpleButtonSearch").Enabled && grid.DataSource is IList<IndexDefragmentRecord> && ((IList<IndexDefragmentRecord>)grid.DataSource).Count == 2);
			return grid;
		}

		[Fact]
		public void ChosenDatabasesIndexesAreListedAndRated()
		{
			// Stock, listed too, has no indexes.
			using (var server = new TestServer(SalesAndStock, Fragmentation,
				"\\[Stock\\]\\.\\.sp_executesql.*sys\\.dm_db_index_physical_stats\n\n" + Fragmentation.Split('\n')[2] + "\n", Database.TableColumns("OrderId|int|4|1")))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Open(connection, host, new[] { "Sales2", "Stock" }, view =>
				{
					ToadGridControl grid = Search(view);
					var rows = (IList<IndexDefragmentRecord>)grid.DataSource;
					Assert.Equal(new[] { "PK_Orders 46", "IX_Orders_Date 12" }, rows.Select(r => r.IndexName + " " + r.AvgFragmentationInPercentInt));
					Assert.Contains(server.Statements, s => s.Contains("sys.dm_db_index_physical_stats") && s.Contains("Sales2"));
					Assert.Equal(new[] { "Selection", "FragmStatusIcon", "IndexName", "IndexIcon", "SchemaName", "ObjectName", "DatabaseName", "AvgFragmentationInPercentInt", "AvgPageSpaceUsedInPercentInt", "PageCount" },
						((DevExpress.XtraGrid.Views.Grid.GridView)grid.GridControl.MainView).VisibleColumns.Select(c => c.FieldName)); // the view's columns, not every field of a record

					// The critical index (fragmentation over the settings' limit, on enough pages) is the one picked for defragmenting.
					Views.Field<SimpleButton>(view, "simpleButtonCriticalOnly").PerformClick();
					Assert.Equal(new[] { true, false }, rows.Select(r => r.Selection));

					// Defragment opens the editor on the picked index: over the threshold, it is rebuilt in its database (the editor
					// works in it, not in a database named by the list's text).
					Views.Field<DevExpress.XtraBars.BarButtonItem>(view, "barButtonDefragment").PerformClick();
					RebuildIndexesForm form = Application.OpenForms.OfType<RebuildIndexesForm>().Single();
					Assert.Empty(ObjectEditorHost.Dialogs(() => Views.Pump(() => Views.Field<DefragmentProperties>(form, "_defragProps") != null)));
					// The rebuild's SORT_IN_TEMPDB, which its script sets, is offered for the picked rowstore index.
					Assert.True(Views.Field<DefragmentProperties>(form, "_defragProps").GetVisible("UseSortInTempDb"));
					ObjectEditorHost.Ok(form, "The index is successfully defragmented.");
					ObjectEditorHost.Sent(server, "ALTER INDEX [PK_Orders]\nON [Sales2].[dbo].[Orders]\nREBUILD PARTITION = ALL");
					Assert.DoesNotContain(server.Statements, s => s.StartsWith("use [Sales2;"));
				});
			}
		}

		// A database the scan can't read is reported on the errors panel (its scan run once); the others' indexes are listed.
		[Fact]
		public void UnreadableDatabaseIsReported()
		{
			using (var server = new TestServer(SalesAndStock, Fragmentation,
				"\\[Stock\\]\\.\\.sp_executesql.*sys\\.dm_db_index_physical_stats\n\nerror 916 14 The server principal \"tester\" is not able to access the database \"Stock\" under the current security context.\n"))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Open(connection, host, new[] { "Sales2", "Stock" }, view =>
				{
					ToadGridControl grid = Search(view);
					Assert.True(Views.Field<PanelControl>(view, "panelErrors").Visible);
					Assert.Contains("is not able to access the database \"Stock\"", Assert.Single(Views.Field<Dictionary<string, Exception>>(view, "_errorList"), e => e.Key == "Stock").Value.Message);
					Assert.Single(server.Statements, s => s.Contains("[Stock]..sp_executesql"));
				});
			}
		}

		// Options slides the settings in over the document at their own size, not squeezed to a row or two.
		[Fact]
		public void OptionsAreShownWhole()
		{
			using (var server = new TestServer(Browser.Sales2))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Open(connection, host, new[] { "Sales2" }, view =>
				{
					Views.Field<DevExpress.XtraBars.BarButtonItem>(view, "barButtonOptions").PerformClick();
					Views.Pump(() => false, 5);
					FragmentationSettingsControl settings = Views.Field<FragmentationSettingsControl>(view, "_dlgOptions");
					Assert.True(settings.Visible);
					Assert.InRange(settings.Height, 400, view.Height);
				});
			}
		}

		// With Include heaps ticked, a table without a clustered index is listed too: the scan leaves no heap out.
		[Fact]
		public void HeapsAreListedWhenIncluded()
		{
			string heaps = "sys\\.dm_db_index_physical_stats.*WHERE ps\\.alloc_unit_type_desc\n\n" + Fragmentation.Split('\n')[2] + "\n" +
				"\tdbo\tAuditLog\tSales2\tU\t0\tFG\t0\t1\t60\t50\t900\t40000\t0\n";
			using (var server = new TestServer(Browser.Sales2, heaps))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Open(connection, host, new[] { "Sales2" }, view =>
				{
					Views.Field<CheckEdit>(view, "checkEditIncludeHeaps").Checked = true;
					Views.Field<SimpleButton>(view, "simpleButtonSearch").PerformClick();
					ToadGridControl grid = Views.Field<ToadGridControl>(view, "grid");
					Views.Pump(() => Views.Field<SimpleButton>(view, "simpleButtonSearch").Enabled && grid.DataSource is IList<IndexDefragmentRecord> && ((IList<IndexDefragmentRecord>)grid.DataSource).Count > 0);
					IndexDefragmentRecord heap = Assert.Single((IList<IndexDefragmentRecord>)grid.DataSource);
					Assert.Equal(new object[] { "AuditLog", 0, "" }, new object[] { heap.ObjectName, heap.IndexType, heap.IndexName });
				});
			}
		}

		// A LIMITED scan (the default mode) measures no page space: the server gives NULL, which the scan counts as full pages,
		// so a large index is rated by its fragmentation alone (read as 0 % used, every large index was critical).
		[Fact]
		public void LimitedScanRatesIndexesByTheirFragmentation()
		{
			string limited = "ISNULL\\(ps\\.avg_page_space_used_in_percent, 100\\).*@ScanningMode = N'LIMITED'\n\n" + Fragmentation.Split('\n')[2] + "\n" +
				"PK_Orders\tdbo\tOrders\tSales2\tU\t1\tFG\t0\t1\t45.5\t100\t2000\t50000\t0\nIX_Orders_Date\tdbo\tOrders\tSales2\tU\t2\tFG\t0\t1\t2\t100\t3000\t50000\t90\n";
			string mode = SqlServerSettings.Instance.FragmentationSettings.SelectMode;
			using (var server = new TestServer(Browser.Sales2, limited))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				try
				{
					Open(connection, host, new[] { "Sales2" }, view =>
					{
						Views.Field<ComboBoxEdit>(view, "comboBoxMode").Text = "LIMITED";
						var rows = (IList<IndexDefragmentRecord>)Search(view).DataSource;
						Views.Field<SimpleButton>(view, "simpleButtonCriticalOnly").PerformClick();
						Assert.Equal(new[] { true, false }, rows.Select(r => r.Selection));
					});
				}
				finally
				{
					SqlServerSettings.Instance.FragmentationSettings.SelectMode = mode;
				}
			}
		}

		// The connection given again keeps the databases' text; another connection given keeps the first one's databases saved.
		[Fact]
		public void ConnectionGivenAgainKeepsTheDatabases()
		{
			using (var server = new TestServer(Browser.Sales2))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (SqlServerConnection other = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Open(connection, host, new[] { "Sales2" }, view =>
				{
					view.Connection = connection;
					Assert.Equal("Sales2", Views.Field<TextEdit>(view, "textEditDatabases").Text);
					view.Connection = other;
					Assert.Equal(new[] { "Sales2" }, SqlServerSettings.Instance.IndexDefragmentationDatabases.GetDatabases(connection));
				});
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The defragment editor on an index of the browser: with no fragmentation read for it, the settings' critical limits
	// make it a rebuild (its page space, 0, is under the limit), keeping the index's fill factor; its own 0 (the server's
	// default) is written as 100, since an index option takes 1 to 100.
	[Collection(TestSettings.Collection)]
	public class RebuildIndexesTests
	{
		[Fact]
		public void IndexIsRebuiltWithItsFillFactor()
		{
			using (var server = new TestServer(IndexBrowserTests.Answers.Select(a => a.Replace("IX_Orders_Customer\t0\t0\t2\t2\t1\t80\t", "IX_Orders_Customer\t0\t0\t2\t2\t1\t0\t")).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var form = ObjectEditorHost.Open<RebuildIndexesForm>("Quest.Toad.SqlServer.Norlera.IndexFragmentation.RebuildIndexesForm.Alter", ObjectEditorHost.Node(connection, "INDEX/Sales/IX_Orders_Customer//dbo/Orders"));
				Assert.Empty(ObjectEditorHost.Dialogs(() => Views.Pump(() => Views.Field<DefragmentProperties>(form, "_defragProps") != null)));
				ObjectEditorHost.Ok(form, "The index is successfully defragmented.");
				ObjectEditorHost.Sent(server, "ALTER INDEX [IX_Orders_Customer]\nON [Sales].[dbo].[Orders]\nREBUILD PARTITION = ALL WITH ( \nFILLFACTOR = 100,");
			}
		}

		// The fill factor chosen on the General page is the rebuild's: a custom value, Keep existing the index's own, OLTP 85.
		[Fact]
		public void IndexIsRebuiltWithTheFillFactorChosen()
		{
			FragmentationOptions settings = SqlServerSettings.Instance.FragmentationSettings;
			EnumFillFactorAdvance setting = settings.FillFactorAdvanceEnum;
			int custom = settings.FillFactorCustom;
			using (var server = new TestServer(IndexBrowserTests.Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				try
				{
					var form = ObjectEditorHost.Open<RebuildIndexesForm>("Quest.Toad.SqlServer.Norlera.IndexFragmentation.RebuildIndexesForm.Alter", ObjectEditorHost.Node(connection, "INDEX/Sales/IX_Orders_Customer//dbo/Orders"));
					Assert.Empty(ObjectEditorHost.Dialogs(() => Views.Pump(() => Views.Field<DefragmentProperties>(form, "_defragProps") != null)));
					ObjectEditorHost.Grid(form, "propertyGrid", "FillFactorAdvance", EnumFillFactorAdvance.Custom);
					ObjectEditorHost.Grid(form, "propertyGrid", "FillfactorCustomBrowsable", "70");
					Assert.Contains("FILLFACTOR = 70,", form.GetScript().Script);
					ObjectEditorHost.Grid(form, "propertyGrid", "FillFactorAdvance", EnumFillFactorAdvance.KeepExisting);
					Assert.Contains("FILLFACTOR = 80,", form.GetScript().Script);
					ObjectEditorHost.Grid(form, "propertyGrid", "FillFactorAdvance", EnumFillFactorAdvance.OLTP);
					ObjectEditorHost.Ok(form, "The index is successfully defragmented.");
					ObjectEditorHost.Sent(server, "ALTER INDEX [IX_Orders_Customer]\nON [Sales].[dbo].[Orders]\nREBUILD PARTITION = ALL WITH ( \nFILLFACTOR = 85,");
				}
				finally
				{
					settings.FillFactorAdvanceEnum = setting;
					settings.FillFactorCustom = custom;
				}
			}
		}

		// Indexes of the same name in two databases, picked together, are both defragmented: neither is taken for the other.
		[Fact]
		public void SameNamedIndexesOfTwoDatabasesAreBothListed()
		{
			using (var server = new TestServer(IndexBrowserTests.Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl index = Trl.Indexes.IndexTrl.GetTrl(connection, "Sales", "dbo", "Orders", "IX_Orders_Customer");
				var props = new DefragmentProperties(index, new TrlCollection { index, Trl.Indexes.IndexTrl.GetTrl(connection, "Sales2", "dbo", "Orders", "IX_Orders_Customer") });
				Assert.Equal(new[] { "Sales", "Sales2" }, props.DataSource.Select(r => r.DatabaseName));
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// Storage management: the server's databases with their files and sizes, and the drives that hold them.
	public class StorageManagementTests
	{
		const string Files = "FROM sys\\.master_files mf\\s+INNER JOIN sys\\.databases obj\n\n" +
			"DatabaseName nvarchar\tFileType int\tLogicalFileName nvarchar\tFileName nvarchar\tFilegroupName nvarchar\tSize bigint\tmaxsize int\tgrowth int\tis_percent_growth bit\n" +
			"Sales2\t0\tSales2\t/var/opt/mssql/data/Sales2.mdf\tPRIMARY\t8388608\t-1\t128\t0\n" +
			"Sales2\t1\tSales2_log\t/var/opt/mssql/log/Sales2_log.ldf\t\t2097152\t268435456\t10\t1\n";
		const string DiskFiles = "FROM sys\\.master_files AS mf\\s+LEFT JOIN sys\\.dm_io_virtual_file_stats\n\n" +
			"DatabaseName nvarchar\tLogicalFileName nvarchar\tFilePath nvarchar\tFileType tinyint\tSizeBytes bigint\tio_stall_read_ms bigint\tnum_of_reads bigint\tio_stall_write_ms bigint\tnum_of_writes bigint\tio_stall bigint\n" +
			"Sales2\tSales2\t/var/opt/mssql/data/Sales2.mdf\t0\t8388608\t100\t50\t20\t10\t120\n" +
			"Sales2\tSales2_log\t/var/opt/mssql/log/Sales2_log.ldf\t1\t2097152\t0\t0\t30\t15\t30\n";
		const string Volumes = "sys\\.dm_os_volume_stats\n\nvolume_mount_point nvarchar\tlogical_volume_name nvarchar\ttotal_bytes bigint\tavailable_bytes bigint\n" +
			"/\tData\t107374182400\t53687091200\n";

		// The document as the Actions menu opens it, once its drives are read.
		static Norlera.StorageManagement.MainStorageManagementControl Open(MainWindow host, SqlServerConnection connection)
		{
			Views.Show(host);
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName("Quest.Toad.SqlServer.Norlera.StorageManagement.MainStorageManagementControl.StorageManagement");
			entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }, host);
			var view = Application.OpenForms.OfType<Norlera.StorageManagement.MainStorageManagementControl>().Single();
			Views.Pump(() => Views.Find<Norlera.StorageManagement.DiskControl>(view).Any());
			return view;
		}

		[Fact]
		public void DatabasesFilesAndDrivesAreShown()
		{
			using (var server = new TestServer(Browser.Sales2, Files, DiskFiles, Volumes))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				using (var view = Open(host, connection))
				{
					// The document opens on its drives: each with the space of its volume and the IO of the files on it.
					Norlera.StorageManagement.DiskControl drive = Views.Find<Norlera.StorageManagement.DiskControl>(view).Single();
					Assert.Equal(new[] { "Data (/:)", "50", "25", "150 ms" }, new[] { "lblDiskName", "lblTotalReads", "lblTotalWrites", "lblTotalStall" }
						.Select(l => drive.Controls.Find(l, true).Single().Text));

					// The databases tab lists each database with its total size, and its files under it (the log's size limit, 2 TB, in bytes; the data file's unlimited).
					Views.Field<DevExpress.XtraTab.XtraTabControl>(view, "tabControl").SelectedTabPage = Views.Field<DevExpress.XtraTab.XtraTabPage>(view, "storageManagement");
					var tree = Views.Field<DevExpress.XtraTreeList.TreeList>(Views.Field<Norlera.StorageManagement.AllDatabaseListControl>(view, "storageManagementControl"), "treeListDatabases");
					Views.Pump(() => tree.Nodes.Count > 0);
					Func<DevExpress.XtraTreeList.Nodes.TreeListNode, string> row = n => string.Join("|", new[] { "DatabaseNameBrowsable", "FileTypeStringBrowsable", "FilegroupNameBrowsable", "SizeInt", "Growth", "MaxSize", "FileNameBrowsable" }
						.Select(f => n.GetValue(tree.Columns[f])));
					DevExpress.XtraTreeList.Nodes.TreeListNode database = Assert.Single(tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>());
					Assert.Equal("Sales2|||10485760||0|", row(database));
					Assert.Equal(new[] { "Sales2|Data|PRIMARY|8388608|1 MB|-8192|/var/opt/mssql/data/Sales2.mdf", "Sales2_log|Log||2097152|10 %|2199023255552|/var/opt/mssql/log/Sales2_log.ldf" },
						database.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Select(row));
				}
			}
		}

		// A database sent from the databases tab to the objects tab: its objects are listed, and the tab's database list
		// offers the server's databases to choose another.
		[Fact]
		public void DatabaseSentToObjectsKeepsTheDatabaseList()
		{
			using (var server = new TestServer(Browser.Sales2, Files, DiskFiles, Volumes,
				"SELECT name FROM sys\\.databases WHERE state = 0\n\nname nvarchar\nSales\nSales2\n",
				"dm_db_index_physical_stats\n\nSchemaName nvarchar\tObjectName nvarchar\tIndexName nvarchar\tXtype nvarchar\tGroupName nvarchar\tDataspaceType nvarchar\tIndexType tinyint\tRecordCount bigint\t" +
					"AvgRecordSize float\tMaxRecordSize int\tMinRecordSize int\tPageCount bigint\tAvgPageSpaceUsed float\tCompressedPageCount bigint\tSpatialType int\n" +
					"dbo\tOrders\tPK_Orders\tU \tPRIMARY\tFG\t1\t1000\t50.5\t60\t40\t20\t90.25\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			using (var view = Open(host, connection))
			{
				Views.Field<DevExpress.XtraTab.XtraTabControl>(view, "tabControl").SelectedTabPage = Views.Field<DevExpress.XtraTab.XtraTabPage>(view, "storageManagement");
				var databases = Views.Field<Norlera.StorageManagement.AllDatabaseListControl>(view, "storageManagementControl");
				var tree = Views.Field<DevExpress.XtraTreeList.TreeList>(databases, "treeListDatabases");
				Views.Pump(() => tree.Nodes.Count > 0);
				tree.FocusedNode = tree.Nodes[0];
				typeof(Norlera.StorageManagement.AllDatabaseListControl).GetMethod("barbtnSendToObjects_ItemClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(databases, new object[] { null, null });
				var objects = Views.Field<Norlera.StorageManagement.ObjectListControl>(view, "storageManagementObjectListControl");
				var list = Views.Field<DevExpress.XtraTreeList.TreeList>(objects, "treeListObjects");
				Views.Pump(() => list.Nodes.Count > 0);
				Assert.Equal("dbo.Orders", list.Nodes[0].GetValue(0));
				Views.Pump(() => false, 25);
				Assert.Equal(new object[] { "Sales", "Sales2" }, Views.Field<DevExpress.XtraEditors.ComboBoxEdit>(objects, "comboDatabases").Properties.Items.Cast<object>());
			}
		}

		// A file dropped on a drive, into the folder picked in the server's file browser, is moved in steps: the database
		// is taken offline, the file's new place is recorded once the user moved it, and the database is brought online.
		[Fact]
		public void DroppedFileIsMovedStepByStep()
		{
			using (var server = new TestServer(Browser.Sales2, DiskFiles.Replace("/var/opt/mssql/data/", "D:\\\\Data\\\\").Replace("/var/opt/mssql/log/", "D:\\\\Logs\\\\"),
				EditorHost.Answer("xp_fixeddrives", "Media_type nvarchar", "E:\\\\"),
				EditorHost.Answer("xp_dirtree.*@Directory = N'E:\\\\'", "Directory nvarchar|Directory_Type smallint|File int", "Logs|0|0")))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			using (var view = Open(host, connection))
			{
				// The log file's node is dropped on the drive, into a folder of the server (a Windows one: its browser lists drive letters).
				var drives = Views.Field<Norlera.StorageManagement.DiskListControl>(view, "storageManagementDiskListControl1");
				var files = Views.Find<Quest.Toad.TreeList.ToadTreeList>(Views.Find<Norlera.StorageManagement.DiskControl>(drives).Single()).Single();
				DevExpress.XtraTreeList.Nodes.TreeListNode log = Nodes(files.Nodes).Single(n => n.Tag is Norlera.StorageManagement.Data.DiskListRecord && ((Norlera.StorageManagement.Data.DiskListRecord)n.Tag).LogicalFileName == "Sales2_log");
				Norlera.StorageManagement.DiskPreviewControl target = Views.Find<Norlera.StorageManagement.DiskPreviewControl>(drives).First();
				EditorHost.Reply<Doe.Common.OpenDialogs.AdvBrowseDialog>(() => typeof(Norlera.StorageManagement.DiskPreviewControl).GetMethod("DiskPreviewControlDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(target, new object[] { target, new DragEventArgs(new DataObject(log), 0, 0, 0, DragDropEffects.Move, DragDropEffects.None) }), browser =>
				{
					browser.SelectedPath = "E:\\Logs";
					((Button)EditorHost.Find(browser, "m_btnOK")).PerformClick();
				});
				// The new path is joined as the client's file system joins paths.
				string modify = "ALTER DATABASE [Sales2] MODIFY FILE ( NAME = [Sales2_log], FILENAME = '" + System.IO.Path.Combine("E:\\Logs", "Sales2_log.ldf") + "')";
				Assert.Contains(modify, Views.Find<DevExpress.XtraEditors.MemoEdit>(drives).Single().Text);

				// Each step's button runs its part of the script; the next one is enabled once it ran.
				string[] steps = { "buttonOffline", "buttonFilesMoved", "buttonModifyFiles", "buttonOnline" };
				foreach (string step in steps)
				{
					var button = (DevExpress.XtraEditors.SimpleButton)drives.Controls.Find(step, true).Single();
					Assert.True(button.Enabled, step);
					Assert.Empty(ObjectEditorHost.Dialogs(() => button.PerformClick()));
				}
				Assert.Equal(new[] { "ALTER DATABASE [Sales2] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;", "ALTER DATABASE [Sales2] SET OFFLINE;", modify + ";",
					"ALTER DATABASE [Sales2] SET ONLINE;", "ALTER DATABASE [Sales2] SET MULTI_USER WITH ROLLBACK IMMEDIATE;" }, server.Statements.Where(s => s.StartsWith("ALTER DATABASE")));
				// The session is done: nothing is left to move.
				Assert.Equal(string.Empty, Views.Find<DevExpress.XtraEditors.MemoEdit>(drives).Single().Text);
			}
		}

		// A database shrunk while the document is open: the document reads the database list once more, asks whether to
		// refresh, and the editor ends with its message.
		[Fact]
		public void ShrinkReadsTheDatabaseListOnce()
		{
			using (var server = new TestServer(Agent.Databases, SalesDb.Access, SalesDb.Properties, Files, DiskFiles, Volumes))
			using (SqlServerConnection connection = server.Connect())
			using (MainWindow host = new MainWindow())
			using (var view = Open(host, connection))
			{
				var form = EditorHost.Open<Doe.Databases.Shrink.ShrinkEditForm>("Quest.Toad.SqlServer.Doe.Databases.Shrink.ShrinkEditForm.Alter", EditorHost.Node(connection, "DATABASE/Sales"));
				Func<int> reads = () => server.Statements.Count(s => s.Contains("FROM sys.databases sd"));
				int before = reads();
				EditorHost.Ok(form, "Database list was updated", "The database was shrinked successfully.");
				Views.Pump(() => false, 25);
				Assert.Equal(before + 1, reads());
			}
		}

		static IEnumerable<DevExpress.XtraTreeList.Nodes.TreeListNode> Nodes(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes)
		{
			foreach (DevExpress.XtraTreeList.Nodes.TreeListNode n in nodes)
			{
				yield return n;
				foreach (var child in Nodes(n.Nodes)) yield return child;
			}
		}

		// The drives can't be read (no permission): the drives tab shows the server's error instead of loading forever.
		[Fact]
		public void DriveReadErrorIsShown()
		{
			using (var server = new TestServer(Browser.Sales2, Files, "FROM sys\\.master_files AS mf\\s+LEFT JOIN sys\\.dm_io_virtual_file_stats\nerror 297 16 The user does not have permission to perform this action.\n"))
			using (SqlServerConnection connection = server.Connect("Sales2"))
			using (MainWindow host = new MainWindow())
			{
				Views.Show(host);
				ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
				ActionEntry entry = ActionManager.GetActionByName("Quest.Toad.SqlServer.Norlera.StorageManagement.MainStorageManagementControl.StorageManagement");
				entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }, host);
				using (var view = Application.OpenForms.OfType<Norlera.StorageManagement.MainStorageManagementControl>().Single())
				{
					var label = Views.Field<DevExpress.XtraEditors.LabelControl>(Views.Field<Norlera.StorageManagement.DiskListControl>(view, "storageManagementDiskListControl1"), "labelWait");
					Views.Pump(() => label.Text.Contains("permission"));
					Assert.StartsWith("The user does not have permission to perform this action.", label.Text);
				}
			}
		}
	}
}
