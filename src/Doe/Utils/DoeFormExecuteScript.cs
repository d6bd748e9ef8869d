/*
 * Runs a SQL script through a form built on SqlServerDoeForm, which is set up only by the static
 * ExecuteScript overloads. Each shorter overload fills in a default and forwards to the
 * five-argument version. That version creates the form, stores the script, success message,
 * connection and commit mode, then calls Execute and returns its result. When background execution
 * is off, the form is closed as soon as Execute returns. When it is on, the form stays open and
 * closes itself in BackgroundExecutionFinished unless its DialogResult is OK.
 */
using System;
using System.Windows.Forms;

using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.Notification;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Doe.Utils
{
    public sealed class DoeFormExecuteScript : SqlServerDoeForm
    {
        #region Local data

        private ScriptInfo m_Script;
        private string m_successMessage = "";
        #endregion

        #region Initialization
        /// <summary>
        /// Private so that instances exist only through ExecuteScript, which sets every field
        /// before Execute runs.
        /// </summary>
        private DoeFormExecuteScript()
        {
         
        }

        protected override void NotifySuccess()
        {
            // A null or empty message, as passed by the shorter ExecuteScript overloads,
            // suppresses the success notification entirely.
            if (string.IsNullOrEmpty(m_successMessage) == false)
            {
                NotifySuccess(m_successMessage);
            }
        }

        protected override void BackgroundExecutionFinished(object sender, ScriptEngineDoneArgs e)
        {
            try
            {
                base.BackgroundExecutionFinished(sender, e);
            }
            finally
            {
                // Running in finally closes the form even if the base handler throws; a form whose
                // DialogResult is OK is left open.
                if (DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    this.Close();
                }
            }
        }

        protected override void FormExecuteExceptionHandler(Exception exc)
        {
            // InformationException is dropped silently; every other exception is reported through
            // NotificationManager with this form as owner.
            if (!(exc is InformationException))
            {
                NotificationManager.Exception(this, exc);
            }
        }
        #endregion

        #region Execution

        public override ScriptInfo GetScript()
        {
            // Returns the script assigned by ExecuteScript, and null before that assignment.
            return m_Script;
        }

        #endregion

        /// <summary>
        /// Executes the script with no success message.
        /// </summary>
        public static bool ExecuteScript(ScriptInfo script,
                                         IConnection connection)
        {
            return ExecuteScript(script, connection, null);
        }

        public static bool ExecuteScript(ScriptInfo script,
                                         IConnection connection,
                                         string successMessage)
        {
            // default(bool?) is null, so AutoCommit is passed on unset.
            return ExecuteScript(script, connection, successMessage, default(bool?));
        }
        public static bool ExecuteScript(ScriptInfo script,
                                         IConnection connection,
                                         string successMessage,
                                         bool? bnAutoCommit)
        {
            return ExecuteScript(script, connection, successMessage, bnAutoCommit, false);
        }

        public static bool ExecuteScript(ScriptInfo script,
                                         IConnection connection,
                                         string successMessage,
                                         bool? bnAutoCommit,
                                         bool bStartInBackgroundNoResult)
        {
            DoeFormExecuteScript objDoeFormExecuteScript = null;
            try
            {
                objDoeFormExecuteScript = new DoeFormExecuteScript();
                objDoeFormExecuteScript.m_Script = script;
                objDoeFormExecuteScript.m_successMessage = successMessage;
                objDoeFormExecuteScript.Connection = connection;
                objDoeFormExecuteScript.AutoCommit = bnAutoCommit;
                // When true, the finally block below skips Close because the background run still
                // needs the form; BackgroundExecutionFinished closes it instead.
                objDoeFormExecuteScript.AllowBackgroundExecute = bStartInBackgroundNoResult;
                return objDoeFormExecuteScript.Execute();
            }
            finally
            {
                // The null check covers the constructor throwing before the variable is assigned.
                if ((objDoeFormExecuteScript != null) && (!objDoeFormExecuteScript.AllowBackgroundExecute))
                {
                    objDoeFormExecuteScript.Close();
                }
            }
        }
    }
}
