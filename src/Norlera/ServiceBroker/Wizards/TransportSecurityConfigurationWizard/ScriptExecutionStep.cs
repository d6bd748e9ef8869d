using System;
using System.Collections.Generic;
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
        /// With no script action chosen, the scripts are only built, for the last page to show, and
        /// the page advances straight away and runs nothing.
        /// </summary>
        protected override void ShownFromNext()
        {
            if (Context.ScriptAction == EnumCreateScriptAction.SCRIPT_NONE)
            {
                Context.Scripts = GetScripts();
                Wizard.Next();
                return;
            }

            // Navigation stays locked while scripts run; ExecutionFinished moves the wizard on.
            Wizard.NextEnabled = false;
            Wizard.BackEnabled = false;

            lblProgressStep.Text = Global.GetString(GetType(), "Target side");

            // The scripts run one after another, each once the one before it has ended: a
            // certificate is created before the endpoint that uses it, and backed up before the
            // other side restores it. The wizard moves on when the last has ended.
            Task task = Task.Factory.StartNew(ExecuteScripts);
            task.ContinueWith(HandleException, TaskContinuationOptions.OnlyOnFaulted);
            task.ContinueWith(ExecutionFinished, TaskContinuationOptions.NotOnFaulted);
        }

        private void ExecuteScripts()
        {
            Context.Scripts = GetScripts();
            foreach (KeyValuePair<IConnection, string> script in Context.Scripts)
            {
                ExecuteCommand(script.Key, script.Value);
            }
        }

        /// <summary>
        /// The scripts in the order they run, each with the connection of the side it runs on.
        /// </summary>
        private List<KeyValuePair<IConnection, string>> GetScripts()
        {
            var scripts = new List<KeyValuePair<IConnection, string>>();

            // Certificate scripts run for every authentication type except Windows, first on the
            // initiator and then on the target.
            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                AddScript(scripts, Context.InitiatorConnection, Context.GetCreateInitCertificateScript());
                AddScript(scripts, Context.TargetConnection, Context.GetCreateTargetCertificateScript());
            }

            AddScript(scripts, Context.InitiatorConnection, Context.CreateOrAlterInitEndpoint());
            AddScript(scripts, Context.TargetConnection, Context.CreateOrAlterTargetEndpoint());

            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                AddScript(scripts, Context.InitiatorConnection, Context.CreateBackupInitCertificate());
                AddScript(scripts, Context.TargetConnection, Context.CreateBackupTargetCertificate());
            }

            // Windows-based logins apply to every type except Certificate, so a mixed type gets
            // both these and the certificate restores.
            if (Context.AuthentificationType != EndpointAutentication.Certificate)
            {
                AddScript(scripts, Context.InitiatorConnection, Context.GetCreateLoginBasedOnWindowsForInit());
                AddScript(scripts, Context.TargetConnection, Context.GetCreateLoginBasedOnWindowsForTarget());
            }
            if (Context.AuthentificationType != EndpointAutentication.Windows)
            {
                AddScript(scripts, Context.InitiatorConnection, Context.RestoreTargetCertificateOnInitSide());
                AddScript(scripts, Context.TargetConnection, Context.RestoreInitCertificateOnTargetSide());
            }
            AddScript(scripts, Context.InitiatorConnection, Context.GetGrantsForInitEndpoint());
            AddScript(scripts, Context.TargetConnection, Context.GetGrantsForTargetEndpoint());

            return scripts;
        }

        /// <summary>
        /// A null or empty script is left out, so a Context method can return nothing when a step
        /// doesn't apply.
        /// </summary>
        private static void AddScript(List<KeyValuePair<IConnection, string>> scripts, IConnection connection, string script)
        {
            if (!String.IsNullOrEmpty(script))
            {
                scripts.Add(new KeyValuePair<IConnection, string>(connection, script));
            }
        }

        private void ExecuteCommand(IConnection connection, string script)
        {
            IDbCommand command = connection.CreateCommand(script);
            ExecuteAndDisposeCommand(command);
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
