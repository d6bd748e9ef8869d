/*
 * Loads the list of job schedules and turns its rows into schedule property objects. Init must run
 * before any instance is built, because the constructor copies the shared sqlStatement into Sql.
 * Query results are wrapped in a ScheduleListCache. GetSchedule and GetSchedules walk the loaded
 * FastTable and hand each row to GetScheduleProperties, which maps the server's freq_* and
 * active_* columns onto a ScheduleProperties. CreateTrl builds a child ScheduleTrl from a row, and
 * the static factories derive this list's location from the connection's parser with type
 * SCHEDULE.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
	/// <summary>
	/// Retrieves schedule data.
	/// </summary>
	internal sealed class ScheduleListTrl : SqlTrl
	{
		/// <summary>
		/// Shared by all instances and assigned only by Init; if Init has not run, the constructor
		/// stores null in Sql.
		/// </summary>
		internal static Sql sqlStatement;


		#region ITrl overrides

		public ScheduleListTrl(string uri, IConnection conn)
			: base(uri, conn)
		{
			Sql = sqlStatement;
			// The schedule list query takes no parameters.
			Parameters = new object[0];
		}

		public static void Init()
		{
			sqlStatement = new Sql(typeof(ScheduleListTrl), "ScheduleListTrl", "Loads schedule data.", Query.Jobs.ScheduleList, "SqlServer", "8.0");
		}

		protected override object EncapsulateData(object data)
		{
			return new ScheduleListCache(this, data);
		}

		#endregion

		#region public ILiveCache Stuff

		/// <summary>
		/// Scans the rows in order and converts the first whose schedule_id equals id, or returns
		/// null when none match. The result is marked Alter because the schedule already exists on
		/// the server.
		/// </summary>
		internal Doe.Job.ScheduleProperties GetSchedule(int id)
		{
			foreach (Quest.FastData.FastRow r in this.FastTable)
			{
				if (Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "schedule_id") == id)
				{
					Doe.Job.ScheduleProperties props = this.GetScheduleProperties(r);
					props.ActionType = Doe.Common.Enums.EnumActionType.Alter;
					return props;
				}
			}

			return null;
		}

		/// <summary>
		/// Converts every row in row order and gives each result the same action. The capacity is
		/// preset to the row count, and an empty table yields an empty list.
		/// </summary>
		internal System.Collections.Generic.List<Doe.Job.ScheduleProperties> GetSchedules(Doe.Common.Enums.EnumActionType action)
		{
			System.Collections.Generic.List<Doe.Job.ScheduleProperties> list = new System.Collections.Generic.List<Doe.Job.ScheduleProperties>(this.FastTable.Rows.Count);

			foreach (Quest.FastData.FastRow r in this.FastTable)
			{
				Doe.Job.ScheduleProperties props = this.GetScheduleProperties(r);
				props.ActionType = action;

				list.Add(props);
			}

			return list;
		}

		private Doe.Job.ScheduleProperties GetScheduleProperties(Quest.FastData.FastRow r)
		{
			Doe.Job.ScheduleProperties schedule = new Doe.Job.ScheduleProperties(this.Connection);
			schedule.ID = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "schedule_id");
			schedule.Name = Doe.Utils.DoeUtils.ReadSqlStringField(r, "schedule_name");
			schedule.Enabled = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "Enabled") == 1;

			// Set TYPE of schedule and possible FREQUENCY TYPE
			int freqType = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_type");
			// A freq_type equal to OneTime, WithAgent or WhenCPUIdle becomes the schedule type
			// directly. Any other value is treated as recurring and then narrowed to a frequency
			// type.
			switch (freqType)
			{
				case (int)Doe.Job.EnumScheduleType.OneTime:
				case (int)Doe.Job.EnumScheduleType.WithAgent:
				case (int)Doe.Job.EnumScheduleType.WhenCPUIdle:
					schedule.Type = (Doe.Job.EnumScheduleType)freqType;
					break;

				default:
					schedule.Type = Doe.Job.EnumScheduleType.Recurring;

					// Both monthly codes become Monthly, and FixedDayOfMonth records which one it
					// was. A code matching none of these branches leaves FrequencyType unassigned
					// here.
					if (freqType == (int)Doe.Job.EnumScheduleFrequencyType.Monthly_when || freqType == (int)Doe.Job.EnumScheduleFrequencyType.Monthly_the)
					{
						schedule.FrequencyType = Doe.Job.EnumScheduleFrequencyType.Monthly;
						schedule.FixedDayOfMonth = (freqType == (int)Doe.Job.EnumScheduleFrequencyType.Monthly_when);
					}
					else if (freqType == 4) // the server's code of a daily schedule
						schedule.FrequencyType = Doe.Job.EnumScheduleFrequencyType.Daily;
					else if (freqType == 8) // and of a weekly one
						schedule.FrequencyType = Doe.Job.EnumScheduleFrequencyType.Weekly;

					break;
			}

			// Start Date
			DateTime startDateTime = Doe.Utils.DateTimeFormat.IntDateToDateTime(Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "active_start_date"));
			// The same active_start_date fills OneTimeStartDataTime for one-time schedules and
			// StartDate for all others.
			if (schedule.Type == Doe.Job.EnumScheduleType.OneTime)
				schedule.OneTimeStartDataTime = startDateTime;
			else
				schedule.StartDate = startDateTime;


			// End Date
			int endDateInt = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "active_end_date");
			// An end date of 99990000 or more counts as no end date, so EndDate is left unset.
			schedule.UseEndDate = endDateInt < 99990000;
			if (schedule.UseEndDate)
				schedule.EndDate = Doe.Utils.DateTimeFormat.IntDateToDateTime(endDateInt);

			// daily every XX day
			if (schedule.Type == Doe.Job.EnumScheduleType.Recurring)
			{
				// The meaning of freq_interval depends on the frequency: a day count for daily, a
				// weekday bitmask for weekly, and a day number or day-of-week value for monthly.
				int freqInterval = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_interval");
				switch (schedule.FrequencyType)
				{
					case Doe.Job.EnumScheduleFrequencyType.Daily:
						schedule.RecursEveryDay = freqInterval;
						break;

					case Doe.Job.EnumScheduleFrequencyType.Weekly:
						// Bit 0 is Sunday through bit 6, Saturday. For example, 0x22 (34) sets
						// only Monday (0x2) and Friday (0x20).
						schedule.EveryWeekOnSunday = (freqInterval & 0x1) == 0x1;
						schedule.EveryWeekOnMonday = (freqInterval & 0x2) == 0x2;
						schedule.EveryWeekOnTuesday = (freqInterval & 0x4) == 0x4;
						schedule.EveryWeekOnWednesday = (freqInterval & 0x8) == 0x8;
						schedule.EveryWeekOnThursday = (freqInterval & 0x10) == 0x10;
						schedule.EveryWeekOnFriday = (freqInterval & 0x20) == 0x20;
						schedule.EveryWeekOnSaturday = (freqInterval & 0x40) == 0x40;
						break;

					case Doe.Job.EnumScheduleFrequencyType.Monthly:
						if (schedule.FixedDayOfMonth)
							schedule.RecursEveryMonthDay = freqInterval;
						else
							schedule.EveryMonthDayOfWeek = (Doe.Job.EnumScheduleDayOfWeek)freqInterval;
						break;
				}
			}

			// change days and hours
			int freqSubDayType = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_subday_type");

			// Subday type 1 means the schedule runs once a day; the interval is only used for
			// recurring schedules, though every other type is marked ManyTimes.
			if (freqSubDayType == 1)
				schedule.OccursOnce = Doe.Job.EnumDailyFrequencyType.Once;
			else
			{
				schedule.OccursOnce = Doe.Job.EnumDailyFrequencyType.ManyTimes;
				if (schedule.Type == Doe.Job.EnumScheduleType.Recurring)
				{
					// The subday code is cast straight to the interval enum, so that enum's values
					// must equal the server's codes.
					schedule.OccursManyTimes.Type = (Doe.Job.EnumDailyOccurenceTimeInterval)freqSubDayType;
					schedule.OccursManyTimes.Value = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_subday_interval");
				}
			}

			// Read for every schedule, whatever its type or frequency.
			schedule.EveryMonthWeekNumber = (Doe.Job.EnumWeekNumber)Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_relative_interval");

			// freq_recurrence_factor goes to RecursEveryWeek for weekly schedules and to
			// RecursEveryMonth for monthly ones; it is ignored for every other kind.
			if (schedule.Type == Doe.Job.EnumScheduleType.Recurring)
				if (schedule.FrequencyType == Doe.Job.EnumScheduleFrequencyType.Monthly ||
					schedule.FrequencyType == Doe.Job.EnumScheduleFrequencyType.Weekly)
				{
					if (schedule.FrequencyType == Doe.Job.EnumScheduleFrequencyType.Weekly)
						schedule.RecursEveryWeek = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_recurrence_factor");
					else
						schedule.RecursEveryMonth = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "freq_recurrence_factor");
				}

			int startTime = Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "active_start_time");
			// One-time schedules keep a single DateTime, so the parsed time is merged into the
			// stored date instead of filling DailyStartTime.
			if (schedule.Type == Doe.Job.EnumScheduleType.OneTime)
				// Also add the time portion to the OneTimeStartDateTime.
				schedule.OneTimeStartDataTime = new DateTime(schedule.OneTimeStartDataTime.Year,
					schedule.OneTimeStartDataTime.Month,
					schedule.OneTimeStartDataTime.Day,
					Doe.Utils.DateTimeFormat.IntTimeToDateTime(startTime).Hour,
					Doe.Utils.DateTimeFormat.IntTimeToDateTime(startTime).Minute,
					Doe.Utils.DateTimeFormat.IntTimeToDateTime(startTime).Second);
			else
				schedule.DailyStartTime = Doe.Utils.DateTimeFormat.IntTimeToDateTime(startTime);

			// The end time is stored for every schedule type, including one-time schedules.
			schedule.DailyEndTime = Doe.Utils.DateTimeFormat.IntTimeToDateTime(Doe.Utils.DoeUtils.ReadSqlInt32Field(r, "active_end_time"));

			// Runs only after every field has been assigned from the row.
			schedule.SetInitialState();
			return schedule;
		}

		#endregion

		#region IRunTrl

		public override string Name
		{
			get {
				return Strings.GetLocalizedName("Schedules");
			}
		}

		#endregion

		/// <summary>
		/// Column 2 is used as the owner, falling back to a single space when it is null or empty.
		/// The text of column 0 is passed as the schedule's name.
		/// </summary>
		protected override ITrl CreateTrl(Quest.FastData.FastRow row)
		{
			string owner = " ";
			if (!Doe.Utils.DoeUtils.ValueIsNull(row[2]) && !String.IsNullOrEmpty(row[2].ToString()))
				owner = row[2].ToString();

			return ScheduleTrl.GetScheduleTrl(this.Connection, owner, row[0].ToString());
		}

		/// <summary>
		/// The location comes from the connection's parser with its type set to SCHEDULE.
		/// </summary>
		public static string GetScheduleListTrlLocation(IConnection connection)
		{
			TrlParser parser = TrlHelper.GetParser(connection);
			parser.Type = "SCHEDULE";
			return parser.Trl;
		}

		public static ScheduleListTrl GetScheduleListTrl(IConnection connection)
		{
			return new ScheduleListTrl(GetScheduleListTrlLocation(connection), connection);
		}
	}
}
