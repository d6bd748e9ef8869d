using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public partial class SummaryStep : BaseEventNotificationWizardStep
    {
        public SummaryStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the names of the target service and queue, the outcome (the error kept by the
        /// execution step, if any) and the scripts.
        /// </summary>
        protected override void ShownFromNext()
        {
            StringBuilder summary = new StringBuilder();
            summary.AppendLine(Global.GetString(GetType(), "Service: {0}", Context.TargetService));
            summary.AppendLine(Global.GetString(GetType(), "Queue: {0}", Context.TargetQueue));
            summary.AppendLine();
            if (Context.ScriptAction == ScriptAction.CreateSourceScript)
            {
                summary.AppendLine(Global.GetString(GetType(), "The scripts were created and not executed."));
            }
            else if (Context.Exception != null)
            {
                summary.AppendLine(Global.GetString(GetType(), "Error: {0}", Context.Exception.Message));
            }
            else
            {
                summary.AppendLine(Global.GetString(GetType(), "Done."));
            }
            summary.AppendLine();
            summary.AppendLine(Global.GetString(GetType(), "Target script:"));
            summary.AppendLine(Context.GetTargetScriptForExecution());
            summary.AppendLine(Global.GetString(GetType(), "Source script:"));
            summary.Append(Context.GetSourceScriptForExecution());
            memoSummary.Text = summary.ToString();

            // The execution step leaves Next disabled; here it finishes the wizard.
            Wizard.NextEnabled = true;
        }
    }
}
