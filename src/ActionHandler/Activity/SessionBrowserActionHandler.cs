/*
 * Static handlers behind the session list: killing the selected processes after a confirmation,
 * refreshing the process or lock list, and enabling the start/drop trace menu items. The handlers
 * first resolve the UIActionEntry for the clicked bar item. When the entry's instance is a
 * ProcessesViewControl with its own DbConnection, they work through that connection instead of the
 * shared IConnection, and a supplied connection that is not open stops the work. Trace enabling
 * reads the filled FastTable of ProcessesListTrl for its host, application name and trace columns.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.Toad.ActionManagement;
using Quest.Toad.Notification;
using Quest.Toad.Db;
using Quest.Toad.Debugger;

using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Trl;

// SQL Server using
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Debugger;
using Quest.Toad.SqlServer.Norlera;
using System.Diagnostics;
using Quest.FastData;
namespace Quest.Toad.SqlServer.ActionHandler.Activity
{
	/// <summary>
	/// Has action handlers for Activity > Sessions
	/// </summary>
	public static class SessionBrowserActionHandler
	{
        public const string AcitionId_SetProcessesSetings = "SetProcessesSetings";

		#region XProcessBrowser

		public static void KillProcess(object sender, ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			if (entry == null)
				return;

			ITrl trl = UIActionEntry.GetContextTrl(entry);
			if (trl == null)
				return;

			ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();

			// Build a string of process IDs
			StringBuilder processIDs = new StringBuilder();
			// IDs are joined with the current culture's list separator plus a space, so with a
			// comma separator the names 51 and 52 show as "51, 52".
			foreach (ITrl processTrl in trls)
			{
				if (processIDs.Length > 0)
				{
					processIDs.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					processIDs.Append(" ");
				}
				processIDs.Append(processTrl.Name);
			}

			ConfButtons buttons = new ConfButtons(
				new ConfirmationButton("&Kill Session", DialogResult.OK, true),
				new ConfirmationButton("&Cancel", DialogResult.Cancel, false)
				);

			DialogResult result = ConfirmationForm.Show(buttons,
				System.Drawing.SystemIcons.Warning,
				Strings.GetLocalizedName("Kill Process"),
				Strings.GetLocalizedName("Are you sure you wish to kill the following process IDs?\r\n\r\n{0}", processIDs.ToString()),
				String.Empty);

			// An empty selection sends nothing even after OK; the context trl is used only for its
			// connection.
			if (result == DialogResult.OK && trls.Length > 0)
			{
				Connection connection = trl.Connection as Connection;

				foreach (ITrl curTrl in trls)
				{
					// Each selected process gets its own KILL with its Name as the argument, then
					// a Destroyed alert for that process.
					connection.ExecuteWithoutTransaction(ConnectionType.Write, "KILL {{Unquote(?)}}", curTrl.Name);
					NotificationManager.DBObjectAlert(sender, curTrl, ObjectActivity.Destroyed);
				}
			}
		}

		public static void SetProcessesSetings(ActionEntry entry)
		{
		}

		public static void RefreshProcesses(object oSender, ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			if (entry == null)
				return;

			ITrl trl = UIActionEntry.GetContextTrl(entry);
			if (trl == null)
				return;

			IDbConnection dbConnection = null;
			// Only a ProcessesViewControl carries a separate DbConnection; any other instance
			// falls back to the single-argument refresh.
			ProcessesViewControl processesViewControl = entry.Instance as ProcessesViewControl;
			if (processesViewControl != null)
			{
				dbConnection = processesViewControl.DbConnection;
			}

			if (dbConnection == null)
			{
				Refresh_ProcessList(oSender, trl.Connection);
				return;
			}

			Refresh_ProcessList(oSender, trl.Connection, dbConnection);
		}

		public static void StartTraceOfProcessIdleDelegate(BarItem item)
		{
			// The flag is false for the start item and true for the drop item.
			IsStartOrDropTraceOfProcessEnabled(item, false);
		}

		public static void DropTracesOfProcessIdleDelegate(BarItem item)
		{
			IsStartOrDropTraceOfProcessEnabled(item, true);
		}

		public static void IsStartOrDropTraceOfProcessEnabled(BarItem item, bool bDropTrace)
		{
			#region Prepare data

			bool? enabled = null;

			ITrl[] trls = Doe.Utils.DoeUtils.GetDataTrls(item);
			if (trls == null || trls.Length <= 0)
				return;
			IDbConnection iDbConnection = null;

			UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
			if (entry != null)
			{
				ProcessesViewControl processesViewControl = entry.Instance as ProcessesViewControl;
				if (processesViewControl != null)
				{
					iDbConnection = processesViewControl.DbConnection;
				}
			}

			// If the view's connection is not open, the method returns before item.Enabled is
			// assigned, so the item keeps its current state.
			if (iDbConnection != null && iDbConnection.State != ConnectionState.Open)
				return;

			ProcessesListTrl processesTrl = (iDbConnection == null) ?
				ProcessesListTrl.GetTrl(trls[0].Connection) :
				ProcessesListTrl.GetTrl(trls[0].Connection, iDbConnection);

			int indexOfColumn_HasTrace = int.MinValue;
			int indexOfColumn_Host = int.MinValue;
			int indexOfColumn_ApplicationName = int.MinValue;

			FastTable ft;
			if (!processesTrl.TryGetFastTableFilled(out ft))
				return;

			indexOfColumn_Host = ft.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Host);
			indexOfColumn_ApplicationName = ft.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ApplicationName);
			indexOfColumn_HasTrace = ft.Columns.IndexOf(ConstStrings.SqlTrlColumnName_HasTrace);
			// Without a HasTrace column the item's state is likewise left unchanged.
			if (indexOfColumn_HasTrace < 0)
				return;

			#endregion

			for (int i = 0; i < trls.Length; i++)
			{
				ITrl trl = trls[i];

				// Sanity checks
				ProcessTrl processTrl = trl as ProcessTrl;
				// A selected trl that is not a ProcessTrl clears the result and stops, which
				// disables the item.
				if (processTrl == null)
				{
					enabled = null;
					break;
				}
				IFastRow row = ProcessesListTrl.GetRow(processesTrl, processTrl);
				// A process with no row in the table is skipped and does not affect the result.
				if (row == null)
					continue;

				if (string.IsNullOrEmpty((string)row[indexOfColumn_Host]) ||
					string.IsNullOrEmpty((string)row[indexOfColumn_ApplicationName]))
				{
					enabled = null;
					break;
				}

				// With the XOR, a drop item is enabled only for a row that has a trace, and a
				// start item only for a row that has none.
				bool bEnable = !(
					(bDropTrace == true) ^
					((Doe.Common.Enums.EnumSessionHasTrace)row[indexOfColumn_HasTrace] ==
					Doe.Common.Enums.EnumSessionHasTrace.HasTrace)
					);

				// Results are ANDed across the selection, so one unsuitable process disables the
				// item. If every row is skipped, the value stays null and the item ends disabled.
				if (!enabled.HasValue)
					enabled = bEnable;
				else
					enabled = enabled.Value && bEnable;
			}

			// Update the item
			item.Enabled = enabled.HasValue ? enabled.Value : false;
		}

		#endregion

		public static void Refresh_ProcessList(object oSender, IConnection iconnection)
		{
			Refresh_ProcessList(oSender, iconnection, null);
		}

		public static void Refresh_ProcessList(object oSender, IConnection iconnection, IDbConnection idbConnection)
		{
			if (idbConnection != null && idbConnection.State != ConnectionState.Open)
				return;

			ITrl trl = (idbConnection == null) ?
				ProcessesListTrl.GetTrl(iconnection) :
				ProcessesListTrl.GetTrl(iconnection, idbConnection);

			// Refreshing the process list also passes the traces-filters and locks-list locations,
			// each paired with its own flag.
			Common.Utils.Refresh_ObjectListTrl(oSender, trl,
				new string[] {
					Trl.Traces.TracesFiltersTrl.GetTrlLocation(iconnection),
					LocksListTrl.GetTrlLocation(iconnection) },
				new bool[] { false, true });
		}

		public static void Refresh_LockList(object oSender, IConnection iconnection, IDbConnection idbConnection)
		{
			if (idbConnection != null && idbConnection.State != ConnectionState.Open)
				return;

			ITrl trl = (idbConnection == null) ?
				LocksListTrl.GetTrl(iconnection) :
				LocksListTrl.GetTrl(iconnection, idbConnection);

            // The lock list is refreshed with no dependent locations.
            Common.Utils.Refresh_ObjectListTrl(oSender, trl, Enumerable.Empty<string>(), null);
		}
    }
}
