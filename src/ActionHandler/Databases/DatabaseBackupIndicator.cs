using System;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.ActionHandler.Databases
{
	/// <summary>
	/// Actions to enable or disable database backup indicator. This action will set enable node with database objects in the tree.
	/// </summary>
    public sealed class DatabaseBackupIndicator : BaseSSItemizedActionHandler
    {
		/// <summary>
		/// This is forcing the notify to stop.
		/// </summary>
		protected override void Notify()
		{
		}


		protected override void PerformItemizedAction(object item)
        {
			// Each run flips the global setting, so running it twice brings back the first state.
			// The alert on the database list makes the tree refresh its nodes.
			SqlServerSettings.Instance.EnableDbBackupChecking = !SqlServerSettings.Instance.EnableDbBackupChecking;
			NotificationManager.DBObjectAlert(this, DatabaseListTrl.GetDatabaseListTrl(Trl.Connection), ObjectActivity.Execute, null);
		}

		protected override Type TrlType
		{
			get { return typeof (DatabaseTrl); }
		}

		/// <summary>
		/// Returning true means a confirmation is always requested before the toggle runs.
		/// </summary>
		protected override bool ShowConfirmation(ITrl trl)
		{
			return true;
		}
    }
}
