namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;

    /// <summary>
    /// The SQL Agent job that carries out a copy/move transfer on the target server, and the
    /// scripts that create, run, watch and remove it. Every script names the job by Name.
    /// </summary>
    internal sealed class JobPropertiesCopyMoveDB
    {
        private string m_name = string.Empty;
        private bool m_autoDelete;
        private List<SchedulePropertiesCopyMoveDB> m_schedules = new List<SchedulePropertiesCopyMoveDB>();

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// The agent deletes the job once it has run.
        /// </summary>
        public bool AutoDelete
        {
            get { return m_autoDelete; }
            set { m_autoDelete = value; }
        }

        public List<SchedulePropertiesCopyMoveDB> Schedules
        {
            get { return m_schedules; }
            set { m_schedules = value; }
        }

        private string QuotedName
        {
            get { return DoeUtils.DuplicateQuotas(m_name); }
        }

        /// <summary>
        /// Creates the job (without steps) and targets it at the local server.
        /// </summary>
        public string GenerateScriptAddJob()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("EXEC msdb.dbo.sp_add_job @job_name = N'{0}', @enabled = 1, @delete_level = {1};", QuotedName, m_autoDelete ? (int)EnumNotifyWhen.OnComplete : (int)EnumNotifyWhen.Never).AppendLine();
            sb.AppendFormat("EXEC msdb.dbo.sp_add_jobserver @job_name = N'{0}', @server_name = N'(local)';", QuotedName).AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Creates a job with one Transact-SQL step that only tests that the agent can run a job.
        /// </summary>
        public string GenerateScriptTestJob()
        {
            StringBuilder sb = new StringBuilder(GenerateScriptAddJob());
            sb.AppendFormat("EXEC msdb.dbo.sp_add_jobstep @job_name = N'{0}', @step_name = N'{0}', @subsystem = N'TSQL', @command = N'SELECT 1', @database_name = N'master';", QuotedName).AppendLine();
            return sb.ToString();
        }

        public string GenerateScriptStartJob()
        {
            return string.Format("EXEC msdb.dbo.sp_start_job @job_name = N'{0}';", QuotedName);
        }

        public string GenerateScriptStopJob()
        {
            return string.Format("EXEC msdb.dbo.sp_stop_job @job_name = N'{0}';", QuotedName);
        }

        public string GenerateScriptRemoveJob()
        {
            return string.Format("EXEC msdb.dbo.sp_delete_job @job_name = N'{0}';", QuotedName);
        }

        /// <summary>
        /// The job's row of sp_help_job; its current_execution_status (column 25) is 4 when idle.
        /// </summary>
        public string GenerateScriptGetStatusJob()
        {
            return string.Format("EXEC msdb.dbo.sp_help_job @job_name = N'{0}', @job_aspect = N'JOB';", QuotedName);
        }

        /// <summary>
        /// The job's steps from sp_help_jobstep; each step's last_run_outcome is column 17.
        /// </summary>
        public string GenerateScriptLastRunOutcome()
        {
            return string.Format("EXEC msdb.dbo.sp_help_jobstep @job_name = N'{0}';", QuotedName);
        }

        /// <summary>
        /// The history of the job's steps in run order; column 2 is the step's message.
        /// </summary>
        public string GenerateScriptJobHistory()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT h.step_id, h.step_name, h.message ");
            sb.Append("FROM msdb.dbo.sysjobhistory AS h INNER JOIN msdb.dbo.sysjobs_view AS j ON j.job_id = h.job_id ");
            sb.AppendFormat("WHERE j.name = N'{0}' AND h.step_id > 0 ", QuotedName);
            sb.Append("ORDER BY h.instance_id;");
            return sb.ToString();
        }
    }
}
