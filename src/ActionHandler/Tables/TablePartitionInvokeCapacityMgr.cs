/*
 * Checks whether an external capacity management tool is installed and launches it from a toolbar
 * command. IsCapacityManagerInstalled reads two values from a registry key under
 * HKEY_LOCAL_MACHINE and stores them in static fields. Execute then reads those fields to build
 * the path of the start file. IdleDelegate sets a bar item's enabled state from the same check.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Microsoft.Win32;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler.Tables
{
	public sealed class TablePartitionInvokeCapacityMgr
	{
		#region Private
		/// <summary>
		/// Set after the first idle check, so the registry lookup in IdleDelegate runs once per
		/// process and the item's enabled state is never re-evaluated afterwards.
		/// </summary>
		private static bool hasCheckBeenDone;
		private static string installPath, startFile;

		/// <summary>
		/// Indicates whether the Capacity Management functionality is installed or not.
		/// If it is, the location to the Start file is found.
		/// </summary>
		/// <returns></returns>
		private static bool IsCapacityManagerInstalled()
		{
			bool install = true;

			RegistryKey currRegistrykey = Registry.LocalMachine;

			currRegistrykey = currRegistrykey.OpenSubKey(@"SOFTWARE\Quest Software\Capacity Management", false);
			// A missing key means not installed.
			if (null != currRegistrykey)
			{
				installPath = (string)currRegistrykey.GetValue("InstallPath");
				if (null == installPath)
					install = false;

				startFile = (string)currRegistrykey.GetValue("StartFile");
				// Both values must be present, and a missing one gives false.
				if (null == startFile)
					install = false;

				currRegistrykey.Close();
			}
			else
				install = false;

			return install;
		}

		#endregion Private

		#region Public

		public static void Execute(object sender, ItemClickEventArgs e)
		{
			if (!IsCapacityManagerInstalled())
			{
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Global.ApplicationTitle,
					Strings.GetLocalizedName("Unable to invoke the Capacity Manager. Please check that this functionality is installed."), 
					null, null);
				return;
			}

			// Joined with a backslash: for example, InstallPath C:\Tools and StartFile cm.exe give
			// C:\Tools\cm.exe.
			string FullLocationOfCapMgr = installPath + "\\" + startFile;

			// The registry entries alone are not enough, so the same error is shown if the joined
			// path names no existing file.
			if (!System.IO.File.Exists(FullLocationOfCapMgr))
			{
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Global.ApplicationTitle,
					Strings.GetLocalizedName("Unable to invoke the Capacity Manager. Please check that this functionality is installed."), 
					null, null);
				return;
			}

			// Starts the file as a new process and returns without waiting for it.
			System.Diagnostics.Process.Start(FullLocationOfCapMgr);
		}

		public static void IdleDelegate(BarItem item)
		{
			if (!hasCheckBeenDone)
			{
				if (IsCapacityManagerInstalled())
					item.Enabled = true;
				else
					item.Enabled = false;

				hasCheckBeenDone = true;
			}
		}
		#endregion Public
	}
}
