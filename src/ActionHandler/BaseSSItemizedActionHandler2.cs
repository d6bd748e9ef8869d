using System;
using Quest.Toad.Trl;
using Quest.Toad.Notification;
using Quest.Toad.Processing;

namespace Quest.Toad.SqlServer.ActionHandler
{
	/// <summary>
	/// Base class for SQL Server object-model actions that run once per selected item (truncate,
	/// check table and the like). The counterpart of BaseSSItemizedActionHandler for handlers on
	/// BaseSSActionHandler2: the action runs against this.Trl and the connection set by
	/// SetObjectModelConnection, and listeners are told the object was modified when it succeeds.
	/// </summary>
	public abstract class BaseSSItemizedActionHandler2 : BaseSSActionHandler2
	{
		private bool needsContextTrl;

		/// <summary>
		/// Runs the action for one item. Receives the context Trl when started through
		/// Run(ITrl), otherwise null.
		/// </summary>
		protected abstract void PerformItemizedAction(object item);

		/// <summary>
		/// Announces the current Trl as modified once its action succeeded.
		/// </summary>
		protected virtual void Notify()
		{
			NotificationManager.DBObjectAlert(this, Trl, ObjectActivity.Modified, null);
		}

		protected virtual string GetPromptMessage()
		{
			// An empty prompt by default; derived handlers supply their own text.
			return "";
		}

		protected override string PromptMessage
		{
			get
			{
				return GetPromptMessage();
			}
		}

		#region Engine/BaseActionHandler Members

		public override bool Run(ITrl contextTrl)
		{
			// The context fields (database, owner, object) are filled from the given Trl first.
			this.contextTrl = InitializeActionContext(contextTrl);
			// The flag makes only the next Run pass the context Trl; it is cleared before the
			// action so a later plain Run passes null.
			this.needsContextTrl = true;
			return Run();
		}

		/// <summary>
		/// Runs the action for the current item. A failure is kept in ErrorMessage and false is
		/// returned; listeners are notified only after a successful run.
		/// </summary>
		public override bool Run()
		{
			bool actionResult = false;
			using (Busy busy = new Busy())
			{
				try
				{
					if (needsContextTrl)
					{
						needsContextTrl = false;
						PerformItemizedAction(contextTrl);
					}
					else
					{
						PerformItemizedAction(null);
					}
					Notify();
					actionResult = true;
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
				}
			}
			return actionResult;
		}

		#endregion
	}
}
