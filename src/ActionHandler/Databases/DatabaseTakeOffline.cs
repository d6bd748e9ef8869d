/*
 * Toggles a database between online and offline and keeps one menu item labelled for the next
 * toggle. IdleDelegate caches the bar item and sets its caption, hint and image from the selected
 * database's status. PerformItemizedAction runs the toggle query, reads back the new status and
 * relabels the same cached item. It then raises an object alert. ShowConfirmation prompts only
 * when the database is about to go offline.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Gui.Confirmations;

using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.ActionHandler.Databases
{
	/// <summary>
    /// Handles taking databases offline.
	/// </summary>
    public sealed class DatabaseTakeOffline : BaseSSItemizedActionHandler
	{
		#region Fields

		/// <summary>
		/// The bar item last passed to IdleDelegate. SetActionProperties writes to it, so
		/// IdleDelegate must have run first.
		/// </summary>
		private static BarItem barItem;
		/// <summary>
		/// Set by the idle delegate and by the toggle result; the take-offline confirmation falls
		/// back on it only for an item that is not a DatabaseTrl.
		/// </summary>
		private static bool isOnline;

		#endregion
		#region BaseItemizedActionHandler Overriding

		/// <summary>
		/// Notifies about a number of processed objects.
		/// </summary>
		protected override void Notify()
		{
			// NOP
		}

		/// <summary>
		/// Performs an action on the specified item.
		/// </summary>
		/// <param name="item">A tested item.</param>
		protected override void PerformItemizedAction(object item)
		{
			using (new Quest.Toad.Processing.Busy())
			{
				string statusString = null;
				// The connection from sqlConnection is handed back in the finally block even when
				// the query throws.
				IDbConnection dbConnection = sqlConnection.Db();
				try
				{
					sqlConnection.CommitConnection(dbConnection);
					string sql = Quest.Toad.SqlServer.Query.Databases.DatabaseToggleOffline;

					SqlParameter param1 = new SqlParameter("@DatabaseName", Trl.Parser.Schema);
					SqlParameter param2 = new SqlParameter("@DatabaseNameUnQuoted", Trl.Parser.Schema);

					using (ProxyDataReader reader = sqlConnection.Query(dbConnection,
						sql, new object[] { param1, param2 }))
					{
						// Only the first column of the first row is read. An empty result leaves
						// statusString null, so the item is not relabelled and no alert is sent.
						if (reader.Read())
							statusString = reader[0].ToString();
					}
				}
				finally
				{
					sqlConnection.Release(dbConnection);
				}

				if (!String.IsNullOrEmpty(statusString))
				{
					// The comparison ignores case, and any other non-empty status counts as
					// online, which raises a Created alert.
					bool isOffline = statusString.Equals("OFFLINE", System.StringComparison.InvariantCultureIgnoreCase);
					SetActionProperties(isOffline);
					NotificationManager.DBObjectAlert(this, Trl, isOffline ? ObjectActivity.Destroyed : ObjectActivity.Created);
				}
			}
		}

		#endregion
		#region Supporting methods

		/// <summary>
		/// Setting menu items appropriate back-end names.
		/// </summary>
		private static void SetActionProperties(bool isOffline)
		{
			isOnline = !isOffline;

			if (isOffline)
			{
				barItem.Caption = Global.GetString(typeof(DatabaseTakeOffline), "Br&ing Online...");
				barItem.Hint = Global.GetString(typeof(DatabaseTakeOffline), "Bring database online");
				barItem.ImageIndex = 369;
			}
			else
			{
				barItem.Caption = Global.GetString(typeof(DatabaseTakeOffline), "Ta&ke Offline...");
				barItem.Hint = Global.GetString(typeof(DatabaseTakeOffline), "Take database offline");
				barItem.ImageIndex = 370;
			}
		}

		#endregion

		#region Idle Delegate Implementations

		public static void IdleDelegate(BarItem item)
		{
			// The item is disabled for any trl type other than DATABASE, and for a connection that
			// is not a SqlServerConnection.
			if (!Doe.Utils.DoeUtils.IsValidTrlType(item, "DATABASE"))
			{
				item.Enabled = false;
				return;
			}
			SqlServerConnection sqlConnection;
			if ((sqlConnection = Global.CurrentConnection as SqlServerConnection) != null)
			{
				barItem = item;
				UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
				if (entry != null)
				{
					ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
					DatabaseTrl trl;
					// Every DatabaseTrl in the selection overwrites the enabled state and labels,
					// so the last one wins. For example, a user database followed by a system
					// database leaves the item disabled.
					foreach (ITrl t in trls)
					{
						if ((trl = t as DatabaseTrl) != null)
						{
							item.Enabled = !trl.SystemObject;
							SetActionProperties(trl.Status == DatabaseStatus.Offline);
						}
					}
				}
			}
			else
			{
				item.Enabled = false;
			}
		}

		#endregion

		protected override Type TrlType
		{
			get { return typeof(DatabaseTrl); }
		}

		protected override bool ShowConfirmation(ITrl trl)
		{
			DatabaseTrl dbTrl = trl as DatabaseTrl;
			if (dbTrl != null ? dbTrl.Status != DatabaseStatus.Offline : isOnline)
			{
				// Cancel is the default button, and only Yes lets the action proceed.
				if (ConfirmationForm.Show(new ConfButtons(
						new ConfirmationButton(@"Ta&ke Offline", DialogResult.Yes),
						new ConfirmationButton(@"&Cancel", DialogResult.Cancel, true)),
					System.Drawing.SystemIcons.Exclamation,
						Global.ApplicationTitle,
						Global.GetString(typeof(DatabaseTakeOffline), "Are you sure you want to take database offline?"),
					null) == DialogResult.Yes)
						return true;
					else
						return false;
			}
			// Bringing a database online proceeds without a prompt.
			return true;
		}
    }
}
