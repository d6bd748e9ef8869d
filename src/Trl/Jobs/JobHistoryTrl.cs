/*
 * Shows the run history of one job, identified by the job ID held in the locator's Schema part, in
 * a control produced by CreateControl. After the query completes, the QueryDone handler hides the
 * raw columns and inserts display columns suffixed Comp right after them. It then fills them for
 * each row with a text result, a DateTime, a TimeSpan, and step and operator values, which become
 * N/A for rows not marked LocalJob. The History property reads the same table, mixing raw and Comp
 * columns, to build HistoryForJob objects. Init must run before construction so the shared query
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Norlera;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    internal sealed class JobHistoryTrl : ShowTrl
    {
        private static Sql jobHistorySql;
        /// <summary>
        /// Localized once per instance and reused for every non-local row.
        /// </summary>
        private string localizedNA = Global.GetString(typeof(JobHistoryTrl), "N/A");

        public JobHistoryTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "JobScheduler.chm";
            HelpTopic = "Jobs\\Manage_Jobs.htm";
            Name = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "History"); 

            Sql = jobHistorySql;
            // Here Schema holds the job ID, which is passed as the @JobID parameter.
            Parameters = new object[] { new SqlParameter("@JobID", Parser.Schema) };

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable tbl = FastTable;
            if (tbl != null && tbl.Columns.Count > 0)
            {
                // The column changes and all the per-row writes below run between BeginLoadData
                // and EndLoadData, which must stay paired.
                tbl.BeginLoadData();

                FastUtil.HideColumn(tbl, "InstanceID");
                FastUtil.HideColumn(tbl, "JobID");
                FastUtil.HideColumn(tbl, "JobName");
                FastUtil.HideColumn(tbl, "StepID");
                FastUtil.HideColumn(tbl, "StepName");

                // Each new column is inserted just past the position IndexOf returns, and
                // pre-incrementing nPos before each insert keeps the added columns in order. For
                // example, if StepName is at 4, StepIDComp goes to 5 and StepNameComp to 6.
                int nPos = tbl.Columns.IndexOf("StepName");
                tbl.Columns.Insert(++nPos, new FastColumn("StepIDComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "StepIDComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Step ID"));
                tbl.Columns.Insert(++nPos, new FastColumn("StepNameComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "StepNameComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Step Name"));

                FastUtil.HideColumn(tbl, "SqlMessageID");
                FastUtil.HideColumn(tbl, "SqlSeverity");
                FastUtil.HideColumn(tbl, "Message");

                FastUtil.HideColumn(tbl, "RunStatus");
                nPos = tbl.Columns.IndexOf("RunStatus");
                tbl.Columns.Insert(++nPos, new FastColumn("RunStatusComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "RunStatusComp", Global.GetString(typeof(JobHistoryTrl), "Result"));

                FastUtil.HideColumn(tbl, "RunDate");
                FastUtil.HideColumn(tbl, "RunTime");

                nPos = tbl.Columns.IndexOf("RunTime");
                tbl.Columns.Insert(++nPos, new FastColumn("RunTimeComp", typeof(DateTime)));
                FastUtil.RenameCaption(tbl, "RunTimeComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Ran"));

                FastUtil.HideColumn(tbl, "RunDuration");
                nPos = tbl.Columns.IndexOf("RunDuration");
                tbl.Columns.Insert(++nPos, new FastColumn("RunDurationComp", typeof(TimeSpan)));
                FastUtil.RenameCaption(tbl, "RunDurationComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Duration"));

                FastUtil.HideColumn(tbl, "OperatorEmailed");
                FastUtil.HideColumn(tbl, "OperatorNetsent");
                FastUtil.HideColumn(tbl, "OperatorPaged");

                nPos = tbl.Columns.IndexOf("OperatorPaged");
                tbl.Columns.Insert(++nPos, new FastColumn("OperatorEmailedComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "OperatorEmailedComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Emailed"));
                tbl.Columns.Insert(++nPos, new FastColumn("OperatorNetsentComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "OperatorNetsentComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Net Sent"));
                tbl.Columns.Insert(++nPos, new FastColumn("OperatorPagedComp", typeof(string)));
                FastUtil.RenameCaption(tbl, "OperatorPagedComp", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Paged"));

                FastUtil.HideColumn(tbl, "RetriesAttempted");

                FastUtil.RenameCaption(tbl, "Server", Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Server"));
                FastUtil.HideColumn(tbl, "LocalJob");

                string compStr;
                foreach (FastRow row in tbl.Rows)
                {
                    compStr = string.Empty;
                    // A missing status reads as -1 and falls to the Unknown case; codes 0 to 4 map
                    // to the five named results.
                    int status = DoeUtils.ReadIntField(row, "RunStatus", -1);

                    // results status
                    switch (status)
                    {
                        case 0: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Failed"); break;
                        case 1: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Succeeded"); break;
                        case 2: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Retry"); break;
                        case 3: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Cancelled"); break;
                        case 4: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "In-progress"); break;
                        default: compStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "Unknown"); break;
                    }
                    row["RunStatusComp"] = compStr;

                    // time the job was ran
                    DateTime ranAt = Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "RunDate", 0), DoeUtils.ReadIntField(row, "RunTime", 0));
                    // The run date and the run time arrive as two integer fields, each read as 0
                    // when missing, and are combined into one DateTime.
                    row["RunTimeComp"] = ranAt;

                    // duration from the start of job to the end of step
                    TimeSpan ts = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "RunDuration", 0));
                    // The duration integer is read as 0 when missing, which gives a zero TimeSpan.
                    row["RunDurationComp"] = ts;

                    // LocalJob is cast straight to bool, so every row must hold a non-null boolean
                    // there. Only local rows get real step and operator values; the others show
                    // N/A in all five columns.
                    if ((bool)row["LocalJob"])
                    {
                        row["StepIDComp"] = DoeUtils.ReadIntField(row, "StepID", 0).ToString();
                        row["StepNameComp"] = (string)row["StepName"];

                        row["OperatorEmailedComp"] = (string)row["OperatorEmailed"];
                        row["OperatorNetsentComp"] = (string)row["OperatorNetsent"];
                        row["OperatorPagedComp"] = (string)row["OperatorPaged"]; 
                    }
                    else
                    {
                        row["StepIDComp"] = localizedNA;
                        row["StepNameComp"] = localizedNA;

                        row["OperatorEmailedComp"] = localizedNA;
                        row["OperatorNetsentComp"] = localizedNA;
                        row["OperatorPagedComp"] = localizedNA; 
                        
                    }
                }

                tbl.EndLoadData();
            }
        }

        /// <summary>
        /// Builds one HistoryForJob per table row, so it depends on QueryDone having added the Comp
        /// columns it reads. Step name, message and operator text come from the raw columns, not
        /// the N/A-substituted ones.
        /// </summary>
        public List<HistoryForJob> History
        {
            get
            {
                List<HistoryForJob> hs = new List<HistoryForJob>();

                HistoryForJob sh;
                int pictureInd;
                string notifStr, notifStrCur;

                foreach (FastRow row in FastTable)
                {
                    sh = new HistoryForJob();
                    sh.Id = DoeUtils.ReadIntField(row, "StepID", 0);
                    sh.Name = (string)row["StepName"];
                    sh.Result = (string)row["RunStatusComp"];
                    // Only status 1 counts as success; here a missing status reads as 0, so it is
                    // not OK.
                    sh.Ok = DoeUtils.ReadIntField(row, "RunStatus", 0) == 1;
                    sh.RunAt = ((DateTime)row["RunTimeComp"]).ToString();
                    sh.DurString = ((TimeSpan)row["RunDurationComp"]).ToString();
                    sh.Message = (string)row["Message"];
                    sh.PictureIndex = 0;

                    // Each notification method sets its own bit: email 1, net send 2, pager 4, so
                    // email plus pager gives 5. The notification text joins the formatted entries
                    // in that same order.
                    pictureInd = 0;
                    notifStr = (string)row["OperatorEmailed"];
                    if (!string.IsNullOrEmpty(notifStr))
                    {
                        notifStr = Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "{0} (by email);", notifStr);
                        pictureInd++;
                    }
                    notifStrCur = (string)row["OperatorNetsent"];
                    if (!string.IsNullOrEmpty(notifStrCur))
                    {
                        notifStr += Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "{0} (by net send);", notifStrCur);
                        pictureInd += 2;
                    }
                    notifStrCur = (string)row["OperatorPaged"];
                    if (!string.IsNullOrEmpty(notifStrCur))
                    {
                        notifStr += Quest.Toad.Util.Global.GetString(typeof(JobHistoryTrl), "{0} (by pager);", notifStrCur);
                        pictureInd += 4;
                    }

                    sh.PictureIndex = pictureInd;
                    sh.Notification = notifStr;

                    hs.Add(sh);
                }

                return hs;
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The control comes from JobHistoryNorleraControl.CheckControl, given the previous
            // control, and is bound to this trl before being returned.
            JobHistoryNorleraControl c = JobHistoryNorleraControl.CheckControl(trl, oldControl);
            c.Trl = trl;

            return c;
        }

        public static void Init()
        {
            // The 8.0 text is the base entry, and a separate 9.0 text is added to the same Sql
            // object.
            jobHistorySql = new Sql(typeof(JobHistoryTrl),
                "JobHistory",
                "List Job History",
                Query.Jobs.JobHistory2k,
                "SqlServer",
                "8.0");
            jobHistorySql.Add(Query.Jobs.JobHistory, "SqlServer", "9.0");
        }
    }
}
