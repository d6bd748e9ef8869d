// The example host program: starts, loads the plug-in (its action definitions and its provider) and opens the main window.
using System;
using System.Reflection;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.SqlServer;

namespace Shell
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Loading the plug-in: the host reads the actions it defines, then creates its provider
			// (whose static constructor runs the plug-in's Init methods).
			Assembly plugin = typeof(SqlServerProvider).Assembly;
			ActionManager.LoadActions(plugin);
			SqlServerProvider provider = new SqlServerProvider();

			Application.Run(new MainForm(provider));
		}
	}
}
