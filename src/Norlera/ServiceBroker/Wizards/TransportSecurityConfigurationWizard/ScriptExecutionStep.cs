using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
    public partial class ScriptExecutionStep : BaseTransportSecurityStep
    {
        public ScriptExecutionStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no script action chosen, the page advances straight away and runs nothing.
        /// </summary>
        protected override void ShownFromNext()
        {
            if (Context.ScriptAction == EnumCreateScriptAction.SCRIPT_NONE)
            {
                Wizard.Next();
                return;
            }

            // Navigation stays locked while scripts run; ExecutionFinished moves the wizard on.
            Wizard.NextEnabled = false;
            Wizard.BackEnabled = false;

            lblProgressStep.Text = Global.GetString(GetType(), "Target side");


            Task task = null;

            // Certificate scripts run for every authentication type except Windows, first on the
            // initiator and then on the target.
            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                // If a step faults, HandleException records the error. The NotOnFaulted step then
                // runs against the handler's task, which completed normally, so the target script
                // still runs.
                task = Task.Factory.StartNew(() => ExecuteCommand(Context.InitiatorConnection, Context.GetCreateInitCertificateScript())).ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted)
                    .ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.GetCreateTargetCertificateScript()), TaskContinuationOptions.NotOnFaulted).ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }

            // Windows authentication leaves task null here, so the endpoint script becomes the
            // root task.
            if (task == null)
            {
                task = Task.Factory.StartNew(() => ExecuteCommand(Context.InitiatorConnection, Context.CreateOrAlterInitEndpoint()));
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
                task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.CreateOrAlterTargetEndpoint()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // Each ContinueWith from here on attaches to task itself. They all start once task
                // completes, with no order among them.
                task.ContinueWith(t => ExecuteCommand(Context.InitiatorConnection, Context.CreateOrAlterInitEndpoint()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
                task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.CreateOrAlterTargetEndpoint()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }

            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                task.ContinueWith(t => ExecuteCommand(Context.InitiatorConnection, Context.CreateBackupInitCertificate()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
                task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.CreateBackupTargetCertificate()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }

            // Windows-based logins apply to every type except Certificate, so a mixed type gets
            // both these and the certificate restores.
            if (Context.AuthentificationType != EndpointAutentication.Certificate)
            {
                task.ContinueWith(t => ExecuteCommand(Context.InitiatorConnection, Context.GetCreateLoginBasedOnWindowsForInit()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
                task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.RestoreInitCertificateOnTargetSide()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }
            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                task.ContinueWith(t => ExecuteCommand(Context.InitiatorConnection, Context.RestoreTargetCertificateOnInitSide()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
                task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.RestoreInitCertificateOnTargetSide()), TaskContinuationOptions.NotOnFaulted);
                task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            }
            task.ContinueWith(t => ExecuteCommand(Context.InitiatorConnection, Context.GetGrantsForInitEndpoint()), TaskContinuationOptions.NotOnFaulted);
            task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            task.ContinueWith(t => ExecuteCommand(Context.TargetConnection, Context.GetGrantsForTargetEndpoint()), TaskContinuationOptions.NotOnFaulted);
            task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            // This runs when task completes, whatever its outcome.
            task.ContinueWith(ExecutionFinished);
        }

        /// <summary>
        /// A null or empty script is skipped, so a Context method can return nothing when a step
        /// doesn't apply.
        /// </summary>
        private void ExecuteCommand(IConnection connection, string script)
        {
            if (String.IsNullOrEmpty(script))
            {
                return;
            }
            IDbCommand command = connection.CreateCommand(script);
            // The scripts of one side run from several tasks at once: one at a time on its connection.
            lock (((Connection)connection).SyncObject(command.Connection))
            {
                ExecuteAndDisposeCommand(command);
            }
        }

        /// <summary>
        /// A SqlException is stored in Context.Exception instead of being thrown, so the task still
        /// completes without faulting. Any other exception propagates.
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

        /// <summary>
        /// Continuations run on pool threads, so this call is marshalled back to the UI thread
        /// before moving the wizard.
        /// </summary>
        private void ExecutionFinished(Task task)
        {
            if (Wizard.InvokeRequired)
            {
                Global.Invoke(() => ExecutionFinished(task));
                return;
            }

            Wizard.Next();
        }

        /// <summary>
        /// This page only shows progress, so arriving from the next page steps straight back past
        /// it.
        /// </summary>
        protected override void ShownFromBack()
        {
            Wizard.Back();
        }

        /// <summary>
        /// Only the first inner exception is kept. The wizard then advances, so a later page can
        /// read Context.Exception.
        /// </summary>
        private void HandleException(Task task)
        {
            if (task.Exception != null)
            {
                Context.Exception = task.Exception.InnerException;
                ExecutionFinished(task);
            }
        }
    }
}
