// The example host program: starts, loads the plug-in (its action definitions and its provider) and opens the main window.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer;
using Quest.Toad.Util;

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
			InstallTemplates(Path.Combine(Global.ApplicationDirectory, "Templates", "Reports"), Path.Combine(Global.ApplicationDataDirectory, "Templates", "Reports"));
			SqlServerProvider provider = new SqlServerProvider();

			// What an action, a view or a form throws later on the window's thread is shown, and the program goes on.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
			{
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Application.ProductName, NotificationManager.PreProcessException(e.Exception).Message);
			};
			Application.Run(new MainForm(provider));
		}

		/// <summary>The host keeps the report templates the plug-in ships in the user's data folder: copies there those it lacks.</summary>
		private static void InstallTemplates(string shipped, string installed)
		{
			if (!Directory.Exists(shipped)) return;
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(installed, file.Substring(shipped.Length + 1));
				if (File.Exists(target)) continue;
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}
	}
}
