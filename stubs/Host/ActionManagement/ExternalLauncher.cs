// Stand-in for the host IDE's action that starts the maker's separate monitoring program on a given view.
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Quest.Toad.ActionManagement
{
	/// <summary>Starts the monitoring program (whose path the host sets) with a navigation argument.</summary>
	public static class SpotlightLauncherActionHandler
	{
		/// <summary>The monitoring program's executable; null when it is not installed.</summary>
		public static string ProgramPath { get; set; }

		/// <summary>Starts the program with the argument; tells the user when it is not installed.</summary>
		public static bool LaunchSpotlight(string arguments)
		{
			string path = ProgramPath;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				MessageBox.Show(Quest.Toad.Util.Global.GetString(typeof(SpotlightLauncherActionHandler), "The monitoring program is not installed."),
					Quest.Toad.Util.Global.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			Process.Start(new ProcessStartInfo(path, arguments ?? string.Empty) { UseShellExecute = false });
			return true;
		}
	}
}
