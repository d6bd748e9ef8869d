/*
 * Shows the SQL Agent jobs of one maintenance plan in a grid. The constructor binds the plan id
 * from Parser.Schema to the static query that Init sets, and subscribes to QueryDone. When the
 * query finishes, captions are renamed, four raw run date and time columns are hidden, and two
 * DateTime columns are inserted. Each row is then refreshed from msdb's sp_help_job using its job
 * id. ToDateTime turns the agent's integer date and time into a DateTime, and JobIDs reads the
 * JobID column back as Guids.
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
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
    internal sealed class MaintPlanJobsTrl : ShowTrl
    {
        private static Quest.Toad.Db.Sql maintPlanJobsSql;

        /// <summary>
        /// Constructor
        /// </summary>
        public MaintPlanJobsTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
        {
            base.HelpFile = "Toad.chm";
            base.HelpTopic = "Database_Browser\\Object_Explorer.htm";

            Name = Strings.GetLocalizedName("Jobs", new object[0]);
            base.Sql = maintPlanJobsSql;

            // The plan id comes from the TRL's schema part and is the query's only parameter.
            Parameters = new object[] { new SqlParameter("@PlanID", Parser.Schema) };
            // The handler runs after each completed query, so captions and extra columns are
            // applied to every fresh result.
            QueryDone += HandleQueryDone;
        }

        /// <summary>
        /// handles QueryDone event
        /// </summary>
        private void HandleQueryDone(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // A missing table or one without columns is left alone, so no columns are renamed,
            // inserted or filled.
            if (table != null && table.Columns.Count > 0)
            {
                FastUtil.RenameCaption(table, "JobID", Global.GetString(typeof(MaintPlanJobsTrl), "ID", new object[0]));
                FastUtil.RenameCaption(table, "OriginatingSrvr", Global.GetString(typeof(MaintPlanJobsTrl), "Originating Server", new object[0]));
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(MaintPlanJobsTrl), "Name", new object[0]));
                FastUtil.RenameCaption(table, "Enabled", Global.GetString(typeof(MaintPlanJobsTrl), "Enabled", new object[0]));
                FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(MaintPlanJobsTrl), "Description", new object[0]));
                FastUtil.RenameCaption(table, "Category", Global.GetString(typeof(MaintPlanJobsTrl), "Category", new object[0]));
                FastUtil.RenameCaption(table, "Owner", Global.GetString(typeof(MaintPlanJobsTrl), "Owner", new object[0]));
                FastUtil.RenameCaption(table, "CreateDate", Global.GetString(typeof(MaintPlanJobsTrl), "Create Date", new object[0]));
                FastUtil.RenameCaption(table, "ModifyDate", Global.GetString(typeof(MaintPlanJobsTrl), "Modify Date", new object[0]));
                FastUtil.HideColumn(table, "last_run_date");
                FastUtil.HideColumn(table, "last_run_time");
                FastUtil.HideColumn(table, "next_run_date");
                FastUtil.HideColumn(table, "next_run_time");
                FastUtil.RenameCaption(table, "CurExecStat", Global.GetString(typeof(MaintPlanJobsTrl), "Current Execution Status", new object[0]));
                FastUtil.RenameCaption(table, "CurExecStep", Global.GetString(typeof(MaintPlanJobsTrl), "Current Execution Step", new object[0]));
                FastUtil.RenameCaption(table, "CurRetryAttempt", Global.GetString(typeof(MaintPlanJobsTrl), "Current Retry Attempt", new object[0]));

                FastColumn column = new FastColumn("NextRun", typeof(DateTime));
                column.Caption = Global.GetString(typeof(MaintPlanJobsTrl), "Next Run Date", new object[0]);
                // NextRun is inserted at index 9, and LastRun is then inserted at 9 too, which
                // pushes NextRun to 10. So LastRun is column 9 and NextRun is column 10, the
                // positions filled below.
                table.Columns.Insert(9, column);

                column = new FastColumn("LastRun", typeof(DateTime));
                column.Caption = Global.GetString(typeof(MaintPlanJobsTrl), "Last Run Date", new object[0]);
                table.Columns.Insert(9, column);

                foreach (FastRow row in table)
                {
                    // Column 0 must hold the job id. One sp_help_job query is sent per grid row,
                    // and its reader is disposed before the next row.
                    object[] jobParameters = new object[] { new SqlParameter("@JobID", row[0]) };
                    using (IDataReader reader = Connection.Query("exec msdb..sp_help_job @job_aspect = 'JOB', @job_id = @JobID", jobParameters))
                    {
                        // A job that no longer exists leaves the reader without a row; its grid
                        // row keeps the values from the plan query.
                        if (!reader.Read())
                        {
                            continue;
                        }
                        // Cells are filled by position, not by name: reader ordinals map onto grid
                        // indices, and reader column 5 is skipped. Indices 15 to 17 count the two
                        // inserted columns, so a change in either column layout shifts values into
                        // the wrong cells.
                        row[1] = reader.GetString(1);
                        row[2] = reader.GetString(2);
                        row[3] = reader.GetByte(3);
                        row[4] = reader.GetString(4);
                        row[5] = reader.GetString(6);
                        row[6] = reader.GetString(7);
                        row[7] = reader.GetDateTime(16);
                        row[8] = reader.GetDateTime(17);
                        // Each pair of integer reader columns holds a date and a time that
                        // ToDateTime combines into one value.
                        row[9] = ToDateTime(reader.GetInt32(19), reader.GetInt32(20));
                        row[10] = ToDateTime(reader.GetInt32(22), reader.GetInt32(23));
                        row[15] = reader.GetInt32(25);
                        row[16] = reader.GetString(26);
                        row[17] = reader.GetInt32(27);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a date from the agent's yyyyMMdd date and HHmmss time values
        /// </summary>
        private static DateTime ToDateTime(int date, int time)
        {
            // A zero date becomes 00010101, which is the year 1, month 1, day 1. Any other value
            // must have exactly eight digits, because the substrings are taken at fixed offsets 0,
            // 4 and 6.
            string datePart = date == 0 ? "00010101" : Convert.ToString(date);
            // Padding restores leading zeros in times. For example, 93005 becomes "093005", which
            // gives 9 hours, 30 minutes and 5 seconds, and 0 becomes midnight.
            string timePart = Convert.ToString(time).PadLeft(6, '0');
            return new DateTime(
                Convert.ToInt32(datePart.Substring(0, 4)),
                Convert.ToInt32(datePart.Substring(4, 2)),
                Convert.ToInt32(datePart.Substring(6)),
                Convert.ToInt32(timePart.Substring(0, 2)),
                Convert.ToInt32(timePart.Substring(2, 2)),
                Convert.ToInt32(timePart.Substring(4)));
        }

        public List<Guid> JobIDs
        {
            get
            {
                List<Guid> ids = new List<Guid>();
                foreach (FastRow row in FastTable.Rows)
                {
                    // Every JobID cell must hold a non-null SqlGuid, because reading Value from a
                    // null SqlGuid throws.
                    ids.Add(((SqlGuid)row["JobID"]).Value);
                }
                return ids;
            }
        }

        /// <summary>
        /// The base class receives this method as its control factory. It gets a grid from
        /// BaseGridViewControl.CheckControl, given the previous control, and binds that grid to the
        /// TRL.
        /// </summary>
        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
        {
            BaseGridViewControl ret = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ret.Trl = trl;
            return ret;
        }

        public static void Init()
        {
            // The query is registered for SqlServer 8.0. Constructors copy it from this static
            // field, so Init must be called first.
            maintPlanJobsSql = new Quest.Toad.Db.Sql(typeof(MaintPlanJobsTrl),
                "MaintPlanJobs",
                "List Maintenance Plan Jobs",
                Quest.Toad.SqlServer.Query.MaintenancePlans.MaintPlanJobs2K, "SqlServer", "8.0");
        }
    }
}
