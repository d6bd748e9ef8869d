/*
 * Lists the schedules of one SQL Server Agent job in a grid. The shared static query runs with the
 * job id taken from the parsed TRL schema. When the query completes, the handler hides the raw
 * integer-coded columns and adds a boolean Enabled column and seven DateTime columns decoded from
 * the integer date and time fields. It also rewrites each row's description as readable text. Init
 * must run before any instance is built, since the constructor copies the static query, and
 * JobSchedules reads the added columns, so it needs the handler to have run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Trl.Jobs
{
	//------------------------------------------------------------------------------
	/// <summary>
	/// Implement job schedules TRL object. This holds data row and column that can
	/// be presented in the object browser.
	/// </summary>
	//------------------------------------------------------------------------------
	internal sealed class JobSchedulesTrl : ShowTrl
	{
		/// <summary>SQL statement text</summary>
		private static Sql jobSchedulesSql;

		/// <summary>Constructor.</summary>
		public JobSchedulesTrl(string trl, IConnection conn)
			: base(trl, conn, JobSchedulesTrl.CreateControl)
		{
			HelpFile = "JobScheduler.chm";
			HelpTopic = @"Jobs\Manage_Jobs.htm";

			this.Name = Strings.GetLocalizedName("Schedules");

			// Copies the static query built by Init; if Init has not run yet, this is null.
			Sql = JobSchedulesTrl.jobSchedulesSql;
			// The job id comes from the schema part of the TRL, and the aspect value selects the
			// schedule rows of that job.
			this.Parameters =
				new object[] { new System.Data.SqlClient.SqlParameter("@JobID", this.Parser.Schema),
							   new System.Data.SqlClient.SqlParameter("@JobAspect", "SCHEDULES") };

			// Subscribing here means every fill of the table gets the column reshaping and row
			// conversion below.
			QueryDone += QueryDone_EventHandler;
		}

		/// <summary>
		/// This code is executed after the fast table is filled.
		/// Here we will discard unwanted columns, fill bool fields from ints, 
		/// combine a few fields into a single DateTime field, etc.
		/// </summary>
		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			// An empty or missing table is left untouched, so no added columns exist on it.
			FastTable ft = this.FastTable;
			string enabledColumnName = string.Empty;

			//Must check the version.  Version 8 did not have some columns.
			//Version 9 is totally different for the Enabled function.
			if (ft != null && ft.Columns.Count > 0)
			{
				FastUtil.RenameCaption(ft, "schedule_id", Global.GetString(typeof(JobSchedulesTrl), "ID"));
				FastUtil.RenameCaption(ft, "schedule_name", Global.GetString(typeof(JobSchedulesTrl), "Name"));
				// The Enabled checkbox column is placed straight after the name, so that if
				// schedule_name sits at index 1, EnabledBool goes to index 2.
				int pos = ft.Columns.IndexOf("schedule_name");
				ft.Columns.Insert(++pos, new FastColumn("EnabledBool", typeof(bool)));
				FastUtil.RenameCaption(ft, "EnabledBool", Global.GetString(typeof(JobSchedulesTrl), "Enabled"));
				FastUtil.HideColumn(ft, "freq_type");
				FastUtil.HideColumn(ft, "freq_interval");
				FastUtil.HideColumn(ft, "freq_subday_type");
				FastUtil.HideColumn(ft, "freq_subday_interval");
				FastUtil.HideColumn(ft, "freq_relative_interval");
				FastUtil.HideColumn(ft, "freq_recurrence_factor");
				FastUtil.HideColumn(ft, "active_start_date");
				FastUtil.HideColumn(ft, "active_end_date");
				FastUtil.HideColumn(ft, "active_start_time");
				FastUtil.HideColumn(ft, "active_end_time");
				FastUtil.HideColumn(ft, "date_created");
				FastUtil.RenameCaption(ft, "schedule_description", Global.GetString(typeof(JobSchedulesTrl), "Description"));
				FastUtil.HideColumn(ft, "next_run_date");
				FastUtil.HideColumn(ft, "next_run_time");

				// Servers of version 9 and later return a lowercase enabled column plus
				// schedule_uid and job_count. Older ones return a capitalized Enabled column and
				// lack both extra columns. The insertion anchor is the last raw column in each
				// case.
				if (this.Connection.Version.Major >= 9)
				{
					enabledColumnName = "enabled";
					FastUtil.HideColumn(ft, "enabled");
					FastUtil.HideColumn(ft, "schedule_uid");
					FastUtil.HideColumn(ft, "job_count");
					pos = ft.Columns.IndexOf("job_count");
				}
				else
				{
					enabledColumnName = "Enabled";
					FastUtil.HideColumn(ft, "Enabled");
					pos = ft.Columns.IndexOf("next_run_time");
				}

				// Seven hidden DateTime columns go in one after another behind the anchor; if
				// job_count is at index 20, they fill indexes 21 through 27 in this order.
				ft.Columns.Insert(++pos, new FastColumn("ActiveStartDate", typeof(DateTime)));
				FastUtil.HideColumn(ft, "ActiveStartDate");
				ft.Columns.Insert(++pos, new FastColumn("ActiveEndDate", typeof(DateTime)));
				FastUtil.HideColumn(ft, "ActiveEndDate");
				ft.Columns.Insert(++pos, new FastColumn("ActiveStartTime", typeof(DateTime)));
				FastUtil.HideColumn(ft, "ActiveStartTime");
				ft.Columns.Insert(++pos, new FastColumn("ActiveEndTime", typeof(DateTime)));
				FastUtil.HideColumn(ft, "ActiveEndTime");
				ft.Columns.Insert(++pos, new FastColumn("DateCreated", typeof(DateTime)));
				FastUtil.HideColumn(ft, "DateCreated");
				ft.Columns.Insert(++pos, new FastColumn("NextRunDate", typeof(DateTime)));
				FastUtil.HideColumn(ft, "NextRunDate");
				ft.Columns.Insert(++pos, new FastColumn("NextRunTime", typeof(DateTime)));
				FastUtil.HideColumn(ft, "NextRunTime");

				foreach (FastRow row in ft.Rows)
				{
					// Any enabled value other than 1, including the 0 fallback, gives false.
					row["EnabledBool"] = DoeUtils.ReadIntField(row, enabledColumnName, 0) == 1;
					row["ActiveStartDate"] = Utils.IntDateToDateTime(DoeUtils.ReadIntField(row, "active_start_date", 0));
					row["ActiveEndDate"] = Utils.IntDateToDateTime(DoeUtils.ReadIntField(row, "active_end_date", 0));
					// The decoded TimeSpan becomes a DateTime on the first day of year 1, so only
					// its time of day is meaningful.
					row["ActiveStartTime"] = new DateTime(Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "active_start_time", 0)).Ticks);
					row["ActiveEndTime"] = new DateTime(Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "active_end_time", 0)).Ticks);
					// The cast requires date_created to hold a DateTime; a null value here would
					// throw.
					row["DateCreated"] = (DateTime)row["date_created"];
					row["NextRunDate"] = Utils.IntDateToDateTime(DoeUtils.ReadIntField(row, "next_run_date", 0));
					row["NextRunTime"] = new DateTime(Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "next_run_time", 0)).Ticks);
					// The description must be written last because scheduleDescription reads the
					// ActiveStart and ActiveEnd columns filled just above.
					row["schedule_description"] = this.scheduleDescription(row);
				}
			}
		}

		/// <summary>
		/// This constructs a schedule description 
		/// </summary>
		private string scheduleDescription(FastRow row)
		{
			int freqType = DoeUtils.ReadIntField(row, "freq_type", 0);

			// Types 128, 64 and 1 return at once, without the sub-day timing or the active date
			// range text.
			switch (freqType)
			{
				case 128:	//automatically when CPUs become idle
					return Global.GetString(typeof(JobSchedulesTrl), "Start automatically when CPUs become idle");
				case 64:	//automatically when the agent starts
					return Global.GetString(typeof(JobSchedulesTrl), "Start automatically when SQL Server Agent starts");
				case 1:		//once only
					return string.Format(Global.GetString(typeof(JobSchedulesTrl), "Occurs on {0} at {1}"),
						((DateTime)row["ActiveStartDate"]).ToShortDateString(),
						((DateTime)row["ActiveStartTime"]).ToLongTimeString());
			}

			StringBuilder ret = new StringBuilder();
			// An unmatched freq_type adds nothing here, but the sub-day and date range text are
			// still appended.
			switch (freqType)
			{
				case 4:		//daily
					// The daily case formats the raw freq_interval value as it is, not through
					// ReadIntField.
					ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Occurs every {0} day(s)"), row["freq_interval"]);
					break;

				case 8:		//weekly
					{
						ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Occurs every {0} week(s)"),
						DoeUtils.ReadIntField(row, "freq_recurrence_factor", 0));

						// freq_interval is a weekday bit mask here: 0x22 (34) has bits 0x2 and
						// 0x20 set and yields Monday and Friday.
						int freqInterval = DoeUtils.ReadIntField(row, "freq_interval", 0);
						List<string> days = new List<string>();

						if ((freqInterval & 0x1) == 0x1)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Sunday"));
						}
						if ((freqInterval & 0x2) == 0x2)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Monday"));
						}
						if ((freqInterval & 0x4) == 0x4)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Tuesday"));
						}
						if ((freqInterval & 0x8) == 0x8)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Wednesday"));
						}
						if ((freqInterval & 0x10) == 0x10)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Thursday"));
						}
						if ((freqInterval & 0x20) == 0x20)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Friday"));
						}
						if ((freqInterval & 0x40) == 0x40)
						{
							days.Add(Global.GetString(typeof(JobSchedulesTrl), "Saturday"));
						}

						// Each day name gets a trailing ", ". Trim drops the final space and
						// Remove drops the last comma, so "Monday, Friday, " becomes "Monday,
						// Friday". When no bit is set, the " on" part is omitted.
						if (days.Count > 0)
						{
							string sDays = string.Empty;

							foreach (string dayName in days)
							{
								sDays += dayName + ", ";
							}

							sDays = sDays.Trim();
							sDays = sDays.Remove(sDays.Length - 1);

							ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), " on {0}"), sDays);
						}
					}
					break;

				case 16:	//monthly
					// In monthly mode, freq_interval is a day number of the month and not a bit
					// mask.
					ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Occurs every {0} month(s) on day {1} of that month"),
						DoeUtils.ReadIntField(row, "freq_recurrence_factor", 0), DoeUtils.ReadIntField(row, "freq_interval", 0));
					break;

				case 32:	//monthly relative
					{
						string freqRelativity = string.Empty;
						// Only 1, 2, 4, 8 and 16 are recognized; any other value leaves the word
						// empty in the sentence.
						switch (DoeUtils.ReadIntField(row, "freq_relative_interval", 0))
						{
							case 1: freqRelativity = Global.GetString(typeof(JobSchedulesTrl), "first"); break;
							case 2: freqRelativity = Global.GetString(typeof(JobSchedulesTrl), "second"); break;
							case 4: freqRelativity = Global.GetString(typeof(JobSchedulesTrl), "third"); break;
							case 8: freqRelativity = Global.GetString(typeof(JobSchedulesTrl), "fourth"); break;
							case 16: freqRelativity = Global.GetString(typeof(JobSchedulesTrl), "last"); break;
						}

						string freqDay = string.Empty;
						// In relative mode, freq_interval is a plain code from 1 to 10, not a bit
						// mask; 8, 9 and 10 stand for any day, weekdays and weekends.
						switch (DoeUtils.ReadIntField(row, "freq_interval", 0))
						{
							case 1: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Sunday"); break;
							case 2: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Monday"); break;
							case 3: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Tuesday"); break;
							case 4: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Wednesday"); break;
							case 5: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Thursday"); break;
							case 6: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Friday"); break;
							case 7: freqDay = Global.GetString(typeof(JobSchedulesTrl), "Saturday"); break;
							case 8: freqDay = Global.GetString(typeof(JobSchedulesTrl), "day"); break;
							case 9: freqDay = Global.GetString(typeof(JobSchedulesTrl), "weekdays"); break;
							case 10: freqDay = Global.GetString(typeof(JobSchedulesTrl), "weekends"); break;
						}

						ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Occurs every {0} month(s) on the {1} {2} of that month"),
							DoeUtils.ReadIntField(row, "freq_recurrence_factor", 0), freqRelativity, freqDay);
					}
					break;
			}

			#region Set Subday Occuring Times
			// Sub-day type 1 means one run at the start time; any other value is cast to
			// EnumDailyOccurenceTimeInterval and shown as a repeat interval between start and end
			// time.
			int freqSubdayType = DoeUtils.ReadIntField(row, "freq_subday_type", 0);

			//Recurance
			if (freqSubdayType == 1)
			{
				ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), ", at {0}. "), ((DateTime)row["ActiveStartTime"]).ToLongTimeString());
			}
			else
			{
				EnumDailyOccurenceTimeInterval timeInterval = (EnumDailyOccurenceTimeInterval)freqSubdayType;

				ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), ", every {0} {1} between {2} and {3}. "),
					DoeUtils.ReadIntField(row, "freq_subday_interval", 0), timeInterval.GlobalizedName(),
					((DateTime)row["ActiveStartTime"]).ToLongTimeString(), ((DateTime)row["ActiveEndTime"]).ToLongTimeString());
			}
			#endregion

			DateTime schEndDate = (DateTime)row["ActiveEndDate"];

			// An end date at or after midnight on 31 December 9999 is shown as open-ended, so only
			// the start date is printed.
			if (schEndDate < new DateTime(9999, 12, 31))
			{
				ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Schedule will be used between {0} and {1}."),
					((DateTime)row["ActiveStartDate"]).ToShortDateString(), schEndDate.ToShortDateString());
			}
			else
			{
				ret.AppendFormat(Global.GetString(typeof(JobSchedulesTrl), "Schedule will be used starting on {0}."),
					((DateTime)row["ActiveStartDate"]).ToShortDateString());
			}

			return ret.ToString();
		}

		/// <summary>
		/// Go through FastData table and extract all job schedules.
		/// </summary>
		public List<JobSchedule> JobSchedules
		{
			get
			{
				// JobSchedule fields are assigned on a variable that is never initialized, which
				// the language allows only for a struct, so each list.Add stores a separate copy.
				// The row values come from the columns added by QueryDone_EventHandler, so that
				// handler must have filled the table first.
				List<JobSchedule> list = new List<JobSchedule>();
				JobSchedule schedule;

				foreach (FastRow row in this.FastTable.Rows)
				{
					schedule.ID = DoeUtils.ReadIntField(row, "schedule_id", 0);
					schedule.Name = (string)row["schedule_name"];
					schedule.Enabled = (bool)row["EnabledBool"];
					schedule.FrequencyType = DoeUtils.ReadIntField(row, "freq_type", 0);
					schedule.FrequencyInterval = DoeUtils.ReadIntField(row, "freq_interval", 0);
					schedule.FrequencySubdayType = DoeUtils.ReadIntField(row, "freq_subday_type", 0);
					schedule.FrequencySubdayInterval = DoeUtils.ReadIntField(row, "freq_subday_interval", 0);
					schedule.FrequencyRelativeInterval = DoeUtils.ReadIntField(row, "freq_relative_interval", 0);
					schedule.FrequencyRecurrenceFactor = DoeUtils.ReadIntField(row, "freq_recurrence_factor", 0);
					schedule.ActiveStartDate = (DateTime)row["ActiveStartDate"];
					schedule.ActiveEndDate = (DateTime)row["ActiveEndDate"];
					schedule.ActiveStartTime = (DateTime)row["ActiveStartTime"];
					schedule.ActiveEndTime = (DateTime)row["ActiveEndTime"];
					schedule.DateCreated = (DateTime)row["DateCreated"];
					schedule.Description = (string)row["schedule_description"];
					schedule.NextRunDate = (DateTime)row["NextRunDate"];
					schedule.NextRunTime = (DateTime)row["NextRunTime"];

					if (this.Connection.Version.Major >= 9)
					{
						// schedule_uid and job_count exist only on version 9 and later servers;
						// older servers get an all-zero Guid and a job count of 0.
						schedule.Guid = ((SqlGuid)row["schedule_uid"]).Value;
						schedule.JobCount = DoeUtils.ReadIntField(row, "job_count", 0);
					}
					else
					{
						schedule.Guid = new Guid("00000000-0000-0000-0000-000000000000");
						schedule.JobCount = 0;
					}

					list.Add(schedule);
				}
				return list;
			}
		}

		/// <summary>
		/// Reuse or create a new Job schedules control.
		/// </summary>
		public static new Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// CheckControl either reuses the previous grid control or creates a new one, and the
			// TRL is then attached to it.
			BaseGridViewControl ctl = BaseGridViewControl.CheckControl(trl, oldControl, null);

			ctl.Trl = trl;
			return ctl;
		}

		/// <summary>
		/// Initialize global things
		/// </summary>
		public static void Init()
		{
			// Builds the shared query object once for every instance; it must run before any
			// JobSchedulesTrl is constructed.
			JobSchedulesTrl.jobSchedulesSql = new Sql(typeof(JobSchedulesTrl), "JobSchedules", "List Job Schedules",
				Quest.Toad.SqlServer.Query.Jobs.JobProperties,
				"SqlServer", "8.0");
		}

	} //class JobSchedulesTrl
} //Quest.Toad.SqlServer.Trl
