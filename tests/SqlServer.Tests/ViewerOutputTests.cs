using System;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.SqlServer.Norlera.Availability;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The windows the plug-in opens outside the browser.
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
	}
}
