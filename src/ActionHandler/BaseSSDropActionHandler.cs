/*
 * Drop variant of the itemized handler: each item passed to PerformItemizedAction goes to
 * DropObject, the confirmation prompt comes from the ConfirmText resource, and a successful run is
 * announced as ObjectActivity.Destroyed rather than Modified.
 */
using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Notification;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler
{
	/// <summary>
	/// Base class for all SQL Server action handlers modify object (drop).
	/// </summary>
	public abstract class BaseSSDropActionHandler : BaseSSItemizedActionHandler
	{
		protected abstract void DropObject(object droppee);

		protected override void Notify()
		{
			NotificationManager.DBObjectAlert(this, Trl, ObjectActivity.Destroyed, null);
		}

        protected override string GetPromptMessage()
        {
            return Global.GetString(typeof(BaseSSDropActionHandler), "ConfirmText");
        }

        protected override void PerformItemizedAction(object item)
        {
            DropObject(item);
        }

	}
}
