using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraTab;
using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera;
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
			SynchronizationContext previous = SynchronizationContext.Current;
			Global.MainForm = host;
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			host.Disposed += delegate
			{
				Global.MainForm = null;
				SynchronizationContext.SetSynchronizationContext(previous);
			};
			host.Show();
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName(action);
			Assert.True(entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }, host));
			ObjectViewerForm viewer = Application.OpenForms.OfType<ObjectViewerForm>().Last();
			Pump(() => false, 10);
			return viewer;
		}

		/// <summary>Lets the window's messages and the views' loads run until the condition holds (or a few seconds pass).</summary>
		public static void Pump(Func<bool> done, int rounds = 200)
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
			}
		}
	}
}

namespace Quest.Toad.SqlServer.Tests
{
	// The activity monitor: the server's counters sampled on a timer and drawn on the monitor's charts.
	public class ActivityMonitorTests
	{
		// The counters' script asks for the wait categories and the main counters (mask 0x11), in that order.
		const string Sample = "SET @TABLE_MASK = 0x11;\n\nCategoryName nvarchar\tAverageWaiting real\nParallelism\t12.5\nNetwork I/O\t3.25\nBuffer I/O\t40\n\n" +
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
