/*
 * Builds the two lists shown under a SQL Server Agent job: its steps and its alerts. Each class's
 * static Sql is assigned only in Init, so Init has to run before an instance is constructed or the
 * instance gets a null Sql. The constructors pass the job id from Parser.Schema as @JobID and hook
 * QueryDone. The handler then reshapes the loaded FastTable: it renames or hides raw columns, adds
 * readable columns and fills them row by row from coded values. GetJobSteps, GetAlertsList and
 * CreateChildTrl then read that same table, so they depend on the handler having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    /// <summary>
    /// List of the steps of one job; each row becomes a child node through CreateChildTrl.
    /// </summary>
    internal sealed class JobStepsTrl : ShowListTrl
    {
        /// <summary>
        /// Shared by every instance and null until Init assigns it.
        /// </summary>
        private static Sql jobStepsSql;
        // Constructor------------------------------------------------------------------
        public JobStepsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl)
        {
            HelpFile = "JobScheduler.chm";
            HelpTopic = "Jobs\\Manage_Jobs.htm";
            Name = Strings.GetLocalizedName("Steps");
            Sql = jobStepsSql;
            // The job id is taken from the schema part of this node's path; @JobAspect "STEPS"
            // asks the query for the step rows of that job.
            Parameters = new object[] { new SqlParameter("@JobID", Parser.Schema), new SqlParameter("@JobAspect", "STEPS") };
            // Runs after every query, so a refresh reshapes and refills the table again.
            QueryDone += QueryDone_EventHandler;
        }
        // PRIVATE METHODS---------------------------------------------------------------
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // Skips all reshaping when no table was loaded or it has no columns, leaving the raw
            // result as it is.
            if (table != null && table.Columns.Count > 0)
            {
                // Opens a load block around the caption, hide and insert changes; it is closed
                // before the row values are filled.
                table.BeginLoadData();


                FastUtil.RenameCaption(table, "step_id", Global.GetString(typeof(JobStepsTrl), "Step"));
                FastUtil.RenameCaption(table, "step_name", Global.GetString(typeof(JobStepsTrl), "Name"));
                FastUtil.HideColumn(table, "subsystem");
                FastUtil.HideColumn(table, "command");
                FastUtil.HideColumn(table, "flags");
                FastUtil.HideColumn(table, "cmdexec_success_code");
                FastUtil.HideColumn(table, "on_success_action");
                FastUtil.HideColumn(table, "on_success_step_id");
                FastUtil.HideColumn(table, "on_fail_action");
                FastUtil.HideColumn(table, "on_fail_step_id");
                FastUtil.HideColumn(table, "server");
                FastUtil.HideColumn(table, "database_name");
                FastUtil.HideColumn(table, "database_user_name");
                FastUtil.HideColumn(table, "retry_attempts");
                FastUtil.HideColumn(table, "retry_interval");
                FastUtil.HideColumn(table, "os_run_priority");
                FastUtil.HideColumn(table, "output_file_name");
                FastUtil.HideColumn(table, "last_run_outcome");
                FastUtil.HideColumn(table, "last_run_duration");
                FastUtil.HideColumn(table, "last_run_retries");
                FastUtil.HideColumn(table, "last_run_date");
                FastUtil.HideColumn(table, "last_run_time");
                // proxy_id is treated as present only when the server's major version is 9 or
                // higher; the same check is made when the row is cleaned and in GetJobSteps.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.HideColumn(table, "proxy_id");
                }
                // The three display columns go directly after step_name, in order. For example, if
                // step_name is column 1, Type becomes column 2, OnSuccess 3 and OnFailure 4.
                int index = table.Columns.IndexOf("step_name");
                table.Columns.Insert(++index, new FastColumn("Type", typeof(string)));
                FastUtil.RenameCaption(table, "Type", Global.GetString(typeof(JobStepsTrl), "Type"));
                table.Columns.Insert(++index, new FastColumn("OnSuccess", typeof(string)));
                FastUtil.RenameCaption(table, "OnSuccess", Global.GetString(typeof(JobStepsTrl), "On Success"));
                table.Columns.Insert(++index, new FastColumn("OnFailure", typeof(string)));
                FastUtil.RenameCaption(table, "OnFailure", Global.GetString(typeof(JobStepsTrl), "On Failure"));

                // The column layout is final here; the loop below only writes values into the
                // existing and added columns.
                table.EndLoadData();

                // initialize column values
                foreach (FastRow row in table.Rows)
                {
                    // The STEPS aspect gives these as the number, a space and its description,
                    // e.g. "1 (quit with success)": only the number is kept.
                    foreach (string column in new[] { "flags", "on_success_action", "on_fail_action", "os_run_priority" })
                    {
                        string text = row[column] as string;
                        if (text != null)
                        {
                            // Keeps the text before the first space, so "1 (quit with success)"
                            // becomes "1". A value with no space is kept whole, and non-string
                            // values are skipped.
                            row[column] = text.Split(' ')[0];
                        }
                    }
                    // Each DBNull is replaced by 0 or an empty string. The later casts to string,
                    // here and in GetJobSteps, would throw on DBNull.
                    if (row["step_id"].Equals(DBNull.Value))
                    {
                        row["step_id"] = 0;
                    }
                    if (row["step_name"].Equals(DBNull.Value))
                    {
                        row["step_name"] = string.Empty;
                    }
                    if (row["subsystem"].Equals(DBNull.Value))
                    {
                        row["subsystem"] = string.Empty;
                    }
                    if (row["command"].Equals(DBNull.Value))
                    {
                        row["command"] = string.Empty;
                    }
                    if (row["flags"].Equals(DBNull.Value))
                    {
                        row["flags"] = 0;
                    }
                    if (row["cmdexec_success_code"].Equals(DBNull.Value))
                    {
                        row["cmdexec_success_code"] = 0;
                    }
                    if (row["on_success_action"].Equals(DBNull.Value))
                    {
                        row["on_success_action"] = 0;
                    }
                    if (row["on_success_step_id"].Equals(DBNull.Value))
                    {
                        row["on_success_step_id"] = 0;
                    }
                    if (row["on_fail_action"].Equals(DBNull.Value))
                    {
                        row["on_fail_action"] = 0;
                    }
                    if (row["on_fail_step_id"].Equals(DBNull.Value))
                    {
                        row["on_fail_step_id"] = 0;
                    }
                    if (row["database_name"].Equals(DBNull.Value))
                    {
                        row["database_name"] = string.Empty;
                    }
                    if (row["database_user_name"].Equals(DBNull.Value))
                    {
                        row["database_user_name"] = string.Empty;
                    }
                    if (row["retry_attempts"].Equals(DBNull.Value))
                    {
                        row["retry_attempts"] = 0;
                    }
                    if (row["retry_interval"].Equals(DBNull.Value))
                    {
                        // Unlike the other numeric columns, retry_interval gets SqlInt32.Zero
                        // rather than a plain 0.
                        row["retry_interval"] = SqlInt32.Zero;
                    }
                    if (row["output_file_name"].Equals(DBNull.Value))
                    {
                        row["output_file_name"] = string.Empty;
                    }
                    if (row["server"].Equals(DBNull.Value))
                    {
                        row["server"] = string.Empty;
                    }

                    if (Connection.Version.Major >= 9)
                    {
                        // proxy_id is read with a null default, so both a missing value and DBNull
                        // are replaced by 0.
                        if (DoeUtils.ReadField(row, "proxy_id", null) == null)
                        {
                            row["proxy_id"] = 0;
                        }
                    }
                    // Matching is done on the lower-cased name, so "TSQL" and "tsql" give the same
                    // text. Any other subsystem, including the empty string set above, is shown as
                    // its raw value.
                    switch (((string)row["subsystem"]).ToLower())
                    {
                        case "tsql":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Transact-SQL Script (T-SQL)");
                            break;

                        case "activescripting":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "ActiveX Script");
                            break;

                        case "cmdexec":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Operating System (CmdExec)");
                            break;

                        case "snapshot":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Replication Snapshot");
                            break;

                        case "logreader":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Replication Transaction-Log Reader");
                            break;

                        case "distribution":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Replication Distributor");
                            break;

                        case "merge":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Replication Merge");
                            break;

                        case "queuereader":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "Replication Queue Reader");
                            break;

                        case "analysisquery":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "SQL Server Analysis Services Query");
                            break;

                        case "analysiscommand":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "SQL Server Analysis Services Command");
                            break;

                        case "ssis":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "SQL Server Integration Services Package");
                            break;

                        case "dts":
                            row["Type"] = Global.GetString(typeof(JobStepsTrl), "DTS Package Execution");
                            break;

                        default:
                            row["Type"] = row["subsystem"];
                            break;
                    }

                    // An unreadable value gives 0, which matches no case, so OnSuccess is left
                    // unset for that row.
                    int success = DoeUtils.ReadIntField(row, "on_success_action", 0);
                    switch (success)
                    {
                        case 1:
                            row["OnSuccess"] = Global.GetString(typeof(JobStepsTrl), "Quit the job reporting success");
                            break;
                        case 2:
                            row["OnSuccess"] = Global.GetString(typeof(JobStepsTrl), "Quit the job reporting failure");
                            break;
                        case 3:
                            row["OnSuccess"] = Global.GetString(typeof(JobStepsTrl), "Go to the next step");
                            break;
                        case 4:
                            // Shows the target step number, then scans every row for that step_id
                            // and appends its name. For example, on_success_step_id 3 with step 3
                            // named "Cleanup" gives "Go to step: [3] Cleanup". If no row matches,
                            // only the number is shown.
                            int stepID = DoeUtils.ReadIntField(row, "on_success_step_id", 0);
                            row["OnSuccess"] = Global.GetString(typeof(JobStepsTrl), "Go to step: [{0}]", stepID);
                            foreach (FastRow stepRow in table.Rows)
                            {
                                int id = DoeUtils.ReadIntField(stepRow, "step_id", -1);
                                if (id.Equals(stepID))
                                {
                                    row["OnSuccess"] = (string)row["OnSuccess"] + " " + (string)stepRow["step_name"];
                                    break;
                                }
                            }
                            break;
                    }

                    // Defaults to -1, so an unreadable fail action matches no case and OnFailure
                    // stays unset.
                    int failAction = DoeUtils.ReadIntField(row, "on_fail_action", -1);
                    switch (failAction)
                    {
                        case 1:
                            row["OnFailure"] = Global.GetString(typeof(JobStepsTrl), "Quit the job reporting success");
                            break;
                        case 2:
                            row["OnFailure"] = Global.GetString(typeof(JobStepsTrl), "Quit the job reporting failure");
                            break;
                        case 3:
                            row["OnFailure"] = Global.GetString(typeof(JobStepsTrl), "Go to the next step");
                            break;
                        case 4:
                            // Read once for the row scan; the display text below reads the same
                            // field again and gets the same number.
                            int failStepID = DoeUtils.ReadIntField(row, "on_fail_step_id", -1);

                            row["OnFailure"] = Global.GetString(typeof(JobStepsTrl), "Go to step: [{0}]", DoeUtils.ReadIntField(row, "on_fail_step_id", -1));
                            foreach (FastRow stepRow in table.Rows)
                            {
                                // Uses the same lookup as the success branch: the first row whose
                                // step_id equals the target supplies the appended name.
                                if (DoeUtils.ReadIntField(stepRow, "step_id", -1).Equals(failStepID))
                                {
                                    row["OnFailure"] = (string)row["OnFailure"] + " " + (string)stepRow["step_name"];
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
        }

        // PUBLIC METHODS----------------------------------------------------------------

        public List<JobStepData> GetJobSteps()
        {
            // The list is sized to the row count and holds one JobStepData per row, in table
            // order.
            List<JobStepData> stepsList = new System.Collections.Generic.List<JobStepData>(FastTable.Rows.Count);
            foreach (FastRow row in FastTable.Rows)
            {
                JobStepData jobStep = new JobStepData();
                // Numeric fields use -1 when unreadable, while string fields are cast directly and
                // rely on the handler's DBNull replacement.
                jobStep.ID = DoeUtils.ReadIntField(row, "step_id", -1);
                jobStep.Name = (string)row["step_name"];
                jobStep.SubSystem = (string)row["subsystem"];
                jobStep.Command = (string)row["command"];
                jobStep.Flags = DoeUtils.ReadIntField(row, "flags", -1);
                jobStep.ExitCode = DoeUtils.ReadIntField(row, "cmdexec_success_code", -1);
                jobStep.SuccessAction = DoeUtils.ReadIntField(row, "on_success_action", -1);
                jobStep.SuccessStepID = DoeUtils.ReadIntField(row, "on_success_step_id", -1);
                jobStep.FailAction = DoeUtils.ReadIntField(row, "on_fail_action", -1);
                jobStep.FailStepID = DoeUtils.ReadIntField(row, "on_fail_step_id", -1);
                jobStep.DatabaseName = (string)row["database_name"];
                jobStep.DatabaseUser = (string)row["database_user_name"];
                jobStep.RetryAttempts = DoeUtils.ReadIntField(row, "retry_attempts", -1);
                jobStep.RetryInterval = DoeUtils.ReadIntField(row, "retry_interval", -1);
                jobStep.OutputFilename = (string)row["output_file_name"];
                jobStep.Server = (string)row["server"];
                // On servers older than major version 9 there is no proxy_id column, so ProxyID is
                // fixed to 0.
                if (Connection.Version.Major >= 9)
                {
                    jobStep.ProxyID = DoeUtils.ReadIntField(row, "proxy_id", -1);
                }
                else
                {
                    jobStep.ProxyID = 0;
                }

                stepsList.Add(jobStep);
            }
            return stepsList;
        }

        // TRL METHODS-------------------------------------------------------------------
        protected override ITrl CreateTrl(FastRow row)
        {
            // Child nodes for list rows come from the same static factory that is given to the
            // base constructor.
            return CreateChildTrl(this, row);
        }

        // STATIC METHODS----------------------------------------------------------------
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Null is passed where the child factory would go, so the step view control gets no
            // factory from here.
            JobStepViewControl control = JobStepViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            // The child path is built from the connection's type path rather than from this node's
            // own path. It uses type JOBSTEPS, the parent's job id as schema and the step name as
            // database object.
            TrlParser parser = new TrlParser(parent.Connection.TypeTrl);
            parser.Type = "JOBSTEPS";
            parser.Schema = parent.Parser.Schema;
            parser.DatabaseObject = (string)row["step_name"];
            // The description joins step_id, name and the Type text added by the handler. For
            // example, step 2 "Backup" using tsql gives "2 Backup - Transact-SQL Script (T-SQL)".
            return new BaseTrl(parser, parent.Connection) { Description = string.Format("{0} {1} - {2}", row["step_id"], parser.DatabaseObject, row["Type"]) };
        }

        public static void Init()
        {
            // Registers the steps query for SqlServer from version 8.0.
            jobStepsSql = new Sql(typeof(JobStepsTrl), "JobSteps", "List Job Steps", Query.Jobs.JobSteps, "SqlServer", "8.0");
        }
    }
    /// <summary>
    /// Plain list of the alerts attached to one job; no child factory is given, so rows do not open
    /// child nodes.
    /// </summary>
    internal sealed class JobAlertsTrl : ShowTrl
    {
        private static Sql jobAlertsSql;
        // Constructor------------------------------------------------------------------
        public JobAlertsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "JobScheduler.chm";
            HelpTopic = "Jobs\\Manage_Jobs.htm";
            Name = Strings.GetLocalizedName("Alerts");
            Sql = jobAlertsSql;
            // Only the job id is passed; unlike the steps query, there is no aspect parameter.
            Parameters = new object[] { new SqlParameter("@JobID", Parser.Schema) };
            QueryDone += QueryDone_EventHandler;
        }
        // PRIVATE METHODS---------------------------------------------------------------
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0)
            {
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(JobAlertsTrl), "Name"));
                FastUtil.RenameCaption(table, "Enabled", Global.GetString(typeof(JobAlertsTrl), "Enabled"));
                // TypeInt stays in the table for the switch below but is hidden from view.
                FastUtil.HideColumn(table, "TypeInt");
                int index = table.Columns.IndexOf("TypeInt");
                // Type is inserted just after the hidden TypeInt, so the readable text takes the
                // place where the code would have appeared.
                table.Columns.Insert(++index, new FastColumn("Type", typeof(string)));
                FastUtil.RenameCaption(table, "Type", Global.GetString(typeof(JobAlertsTrl), "Type"));
                foreach (FastRow row in table.Rows)
                {
                    // Codes 1 and 3 are both shown as event alerts. Any other code, or -1 when
                    // unreadable, leaves Type unset.
                    switch (DoeUtils.ReadIntField(row, "TypeInt", -1))
                    {
                        case 1:
                        case 3:
                            row["Type"] = Global.GetString(typeof(JobAlertsTrl), "SQL Server event alert");
                            break;
                        case 2:
                            row["Type"] = Global.GetString(typeof(JobAlertsTrl), "SQL Server performance alert");
                            break;
                        case 4:
                            row["Type"] = Global.GetString(typeof(JobAlertsTrl), "WMI event alert");
                            break;
                    }
                }
                // Here the load block closes only after the values are written, unlike in the
                // steps handler.
                table.EndLoadData();
            }
        }
        // PUBLIC METHODS----------------------------------------------------------------
        public List<AlertInfo> GetAlertsList
        {
            get
            {
                // Each read builds a new list from the current table. Every alert is created with
                // the Alter action, with the Type text the handler produced and false as the last
                // argument.
                List<AlertInfo> alerts = new List<AlertInfo>(FastTable.Rows.Count);
                foreach (FastRow row in FastTable)
                {
                    alerts.Add(new AlertInfo(EnumActionType.Alter,
                                             (string)row["Name"],
                                             DoeUtils.ReadSqlBooleanField(row, "Enabled"),
                                             (string)row["Type"], false));
                }
                return alerts;
            }
        }

        // STATIC METHODS----------------------------------------------------------------
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The same grid control is used as for other lists, with no child factory.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        public static void Init()
        {
            // Registers the alerts query for SqlServer from version 8.0.
            jobAlertsSql = new Sql(typeof(JobAlertsTrl), "JobAlerts", "List Job Alerts", Query.Jobs.JobAlerts, "SqlServer", "8.0");
        }
    }
}
