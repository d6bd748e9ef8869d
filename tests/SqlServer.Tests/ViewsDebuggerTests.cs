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
			Global.MainForm = host;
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
