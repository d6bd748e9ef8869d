/*
 * Wizard step that runs the generated scripts on a pool thread, first the target script on
 * Context.TargetConnection and then the source script on Context.Connection, and then moves the
 * wizard forward. SQL errors are stored in Context.Exception instead of being thrown. UI updates
 * are passed back to the UI thread through Global.Invoke. When the action is CreateSourceScript,
 * or when the user navigates back onto this step, the step passes straight through.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public partial class ScriptExecutionStep : BaseEventNotificationWizardStep
    {
        public ScriptExecutionStep()
        {
            InitializeComponent();
        }

        protected override void ShownFromNext()
        {
            // Creating only a source script needs no execution, so the step forwards at once.
            if (Context.ScriptAction == ScriptAction.CreateSourceScript)
            {
                Wizard.Next();
                return;
            }

            // Navigation stays off while the scripts run on the background task.
            Wizard.NextEnabled = false;
            Wizard.BackEnabled = false;
            lblProgressStep.Text = Global.GetString(GetType(), "Target side");
            // The source step checks for a target fault itself; the other ContinueWith calls run
            // only if the task before it did not fault, and the fault handlers observe exceptions
            // so they are not left unobserved.
            Task.Factory.StartNew(ExecuteTargetScript)
                //Setting the progress bar after execution of the target side.
                .ContinueWith(ExecuteSourceScript, TaskContinuationOptions.None)
                .ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted)
                //If no exception ocurred go to the next page
                .ContinueWith(ExecutionFinished, TaskContinuationOptions.NotOnFaulted)
                .ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void ExecuteTargetScript()
        {
            var command = Context.TargetConnection.CreateCommand(Context.GetTargetScriptForExecution());

            ExecuteAndDisposeCommand(command);
        }

        private void ExecuteSourceScript(Task task)
        {
            if (task.IsFaulted)
            {
                HandleException(task);
                return;
            }

            SetProgress();

            var command = Context.Connection.CreateCommand(Context.GetSourceScriptForExecution());

            ExecuteAndDisposeCommand(command);
        }

        /// <summary>
        /// A SqlException is recorded in Context.Exception and swallowed, so the task does not
        /// fault and the chain goes on. Any other exception faults the task and reaches
        /// HandleException. The command is disposed in every case.
        /// </summary>
        private void ExecuteAndDisposeCommand(IDbCommand command)
        {
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                Context.Exception = ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        private void ExecutionFinished(Task task)
        {
            // Continuations run on a pool thread, so the call is re-posted to the UI thread before
            // it touches the wizard.
            if (Wizard.InvokeRequired)
            {
                Global.Invoke(() => ExecutionFinished(task));
                return;
            }
            Wizard.Next();
        }

        private void SetProgress()
        {
            if (progress.InvokeRequired)
            {
                Global.Invoke(SetProgress);
                return;
            }
            // Marks the target side as done before the source script starts.
            progress.Position = 70;
            lblProgressStep.Text = Global.GetString(GetType(), "Source side");
        }

        /// <summary>
        /// Coming back onto this step skips it as well, so navigating backward does not run the
        /// scripts again.
        /// </summary>
        protected override void ShownFromBack()
        {
            Wizard.Back();
        }

        /// <summary>
        /// Runs only for faulted tasks, so task.Exception is set. GetBaseException unwraps the
        /// AggregateException to its innermost cause.
        /// </summary>
        private void HandleException(Task task)
        {
            var exception = task.Exception;
            Context.Exception = exception.GetBaseException();
        }
    }
}
