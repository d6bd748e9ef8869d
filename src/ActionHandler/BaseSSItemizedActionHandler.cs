/*
 * Runs one action per invocation and reports its outcome. Run optionally takes a context Trl,
 * PerformItemizedAction does the subclass work, and Notify broadcasts a database object alert only
 * when that work throws no COMException. Failures return false and leave the exception message in
 * errorMessage instead of propagating.
 */
using System.Runtime.InteropServices;
using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Notification;
using Quest.Toad.Util;



namespace Quest.Toad.SqlServer.ActionHandler
{
	/// <summary>
	/// Base class for all SQL Server action handlers take itemized action.
	/// </summary>
	public abstract class BaseSSItemizedActionHandler : BaseSSActionHandler
	{
		/// <summary>
		/// Set by Run(contextTrl) and cleared by the next Run before the action starts, so the
		/// context is passed as the item exactly once.
		/// </summary>
		private bool needsContextTrl;
        
		protected abstract void PerformItemizedAction(object item);

		protected virtual void Notify()
		{
			NotificationManager.DBObjectAlert(this, Trl, ObjectActivity.Modified, null);
		}

	    /// <summary>
	    /// Empty by default; subclasses supply the text that PromptMessage returns.
	    /// </summary>
	    protected virtual string GetPromptMessage()
		{
			return "";
		}

        protected override string PromptMessage
        {
            get 
            {
                return GetPromptMessage();
            }
        }

		protected static string NewCode(string templateName, string defaultCode)
		{
			string code = EditorTemplates.GetCodeTemplate(templateName);
			// A null template and an empty template both fall back to defaultCode.
			if(code == null  ||  code.Length == 0)
			{
				code = defaultCode;
			}
			return code;
		}

		#region Engine/BaseActionHandler Members

		public override bool Run(Quest.Toad.Trl.ITrl contextTrl)
		{
			this.contextTrl = contextTrl;
			this.needsContextTrl = true;
            return Run();
		}

		public override bool Run()
		{
			bool actionResult = false;
            try
            {
                bool passed = true;
                try
                {
                    if(needsContextTrl)
                    {
                        needsContextTrl = false;
                        PerformItemizedAction(contextTrl);
                    }
                    else
                    {
                        PerformItemizedAction(null);
                    }
                }
                catch(System.Runtime.InteropServices.COMException ex)
                {
                    errorMessage = ex.Message;
					passed = false;
                }
                // Notify runs outside the inner try, so a COMException from it is caught by the
                // outer handler: the message is recorded and the result stays false.
                if(passed)
                {
                    Notify();
                    actionResult = true;
                }
            }
			catch (System.Runtime.InteropServices.COMException ex)
			{
				errorMessage = ex.Message;
			}
			return actionResult;
		}

		#endregion

    }
}
