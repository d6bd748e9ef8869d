using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Notification;
using Quest.Toad.ScriptResults;
using Quest.Toad.SqlServer.Norlera.Availability;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The windows the plug-in opens outside the browser, and the output it sends to the host.
	public class ViewerOutputTests
	{
		// The availability browser's action opens a viewer of its categories Trl, which shows each category's view.
		[Fact]
		public void AvailabilityBrowserShowsItsCategoriesViews()
		{
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry entry = ActionManager.GetActionByName("Quest.Toad.SqlServer.DatabaseBrowser.ObjectPaletteControlSSHelper.OpenExternalAvailabilityBrowser");
			SqlServerConnection connection = ToolsHost.Connection();
			Assert.True(entry.Invoker.Invoke(entry, new ITrl[] { connection.TypeTrl }));
			using (ObjectViewerForm viewer = Application.OpenForms.OfType<ObjectViewerForm>().Last())
			{
				Assert.Equal(AvailabilityCategoriesTrl.GetTrl(connection).Description, viewer.Text);
				TabPage page = Assert.Single(Assert.IsType<TabControl>(Assert.Single(viewer.Controls.Cast<Control>())).TabPages.Cast<TabPage>());
				AvailabilityMonitor monitor = Assert.IsType<AvailabilityMonitor>(Assert.Single(page.Controls.Cast<Control>()));
				Assert.Equal(page.Text, Assert.IsType<AvailabiltyTypeListTrl>(monitor.Trl).Description);
			}
		}

		// A full transaction log is written to the host's output pane (the output pane of the main window).
		[Fact]
		public void FullLogErrorReachesTheOutputPane()
		{
			Assert.NotNull(StartTests.Provider); // the plug-in's start subscribes its exception handler
			SqlErrorCollection errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
			SqlError error = (SqlError)Activator.CreateInstance(typeof(SqlError), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { 9002, (byte)2, (byte)17, "srv", "The transaction log for database 'db' is full.", "", 0, null }, null);
			typeof(SqlErrorCollection).GetMethod("Add", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(errors, new object[] { error });
			SqlException full = (SqlException)typeof(SqlException).GetMethod("CreateException", BindingFlags.Static | BindingFlags.NonPublic, null,
				new[] { typeof(SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "11.0" });
			using (MainWindow host = new MainWindow())
			using (Timer close = new Timer { Interval = 500 })
			{
				OutputControl output = (OutputControl)host.GetToolWin(typeof(OutputControl), true);
				Assert.Same(host, output.Parent);
				// The error is also put to the user in a dialog; the timer closes it (as Cancel).
				close.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<Quest.Toad.Gui.Confirmations.ConfirmationForm>().ToArray()) f.Close(); };
				close.Start();
				NotificationManager.Exception(this, full);
				ListViewItem line = Assert.Single(Assert.IsType<ListView>(Assert.Single(output.Controls.Cast<Control>())).Items.Cast<ListViewItem>());
				Assert.Equal(new[] { "Database Log is FULL", full.Message }, line.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
			}
		}
	}
}
