/*
 * Wraps a script into the script of a job that runs it, and builds ready-made ScheduleProperties
 * objects for such jobs. GenerateJobScript drives a JobEditForm in code: it sets the connection,
 * trl and create mode, initialises the form, feeds it the job name, description, step text and
 * options, reads back the generated script and then disposes the form. The schedule builders each
 * return a new schedule bound to the connection passed to them. The connection stored by the
 * constructor is used only by GenerateJobScript.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    using System;
    using System.Collections.Generic;

    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Base.ScriptExecutionMethodControl;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Jobs;
    using Quest.Toad.Trl;

    internal class JobSqlObject
    {
        internal JobSqlObject( IConnection connection )
        {
            m_conn = connection;
        }


        /// <summary>
        /// Returns stepData unchanged unless scriptType is Job or JobWithSchedule. In those two
        /// cases it returns the script produced by the form instead.
        /// </summary>
        internal ScriptInfo GenerateJobScript( ScriptInfo stepData, string jobName, string jobDescription, bool deleteJobOnSuccess, ScheduleProperties jobSchedule, ScriptExecutionTypes scriptType, bool reCreate )
        {
            ScriptInfo actionScriptObj = stepData;
            if( scriptType != ScriptExecutionTypes.Job && scriptType != ScriptExecutionTypes.JobWithSchedule )
            {
                return actionScriptObj;
            }

            // Created before the try so that the finally block disposes it even when a setup call
            // throws; such an exception still propagates to the caller.
            JobEditForm jobEditForm = new JobEditForm();

            try
            {
                JobListTrl jobTrl = JobListTrl.GetJobListTrl( m_conn );

                // Connection, action type, trl and icon are set before ExternalInitialize, and the
                // name, description and step are added after it; keep that order when adding
                // calls.
                jobEditForm.CustomModeTag = JobEditForm.ViewSchedulesString;
                jobEditForm.Connection = m_conn;
                jobEditForm.ActionType = EnumActionType.Create;
                jobEditForm.SetTrl( jobTrl );
                jobEditForm.SetIcon( EnumActionType.Create, 90 );
                jobEditForm.ExternalInitialize();
                jobEditForm.SetJobName( jobName );
                jobEditForm.SetJobDescription( jobDescription );
                // The whole of stepData becomes a single job step through its ToString text.
                jobEditForm.AddStep( stepData.ToString() );
                jobEditForm.ForceDrop();

                if( deleteJobOnSuccess )
                {
                    jobEditForm.SetDropJobOnSuccess();
                }

                // Job is set to run immediately; JobWithSchedule attaches jobSchedule only when it
                // is not null, so a null schedule adds no schedule here.
                switch( scriptType )
                {
                    case ScriptExecutionTypes.Job:
                        jobEditForm.SetExecuteJobImmediately();
                        break;

                    case ScriptExecutionTypes.JobWithSchedule:
                        if( jobSchedule != null )
                        {
                            jobEditForm.AddSchedule( jobSchedule );
                        }
                        break;
                }

                actionScriptObj = jobEditForm.GetScript();
            }
            finally
            {
                if( jobEditForm != null )
                {
                    jobEditForm.Dispose();
                    jobEditForm = null;
                }
            }

            return actionScriptObj;
        }


        /// <summary>
        /// Same as the full overload with reCreate passed as false.
        /// </summary>
        internal ScriptInfo GenerateJobScript( ScriptInfo stepData, string jobName, string jobDescription, bool deleteJobOnSuccess, ScheduleProperties jobSchedule, ScriptExecutionTypes scriptType )
        {
            return GenerateJobScript( stepData, jobName, jobDescription, deleteJobOnSuccess, jobSchedule, scriptType, false );
        }


        /// <summary>
        /// One-time schedule starting 10 minutes after the local time of the call, e.g. a call at
        /// 14:05 gives 14:15 the same day; ForceEnabled is called before Enabled is set to true.
        /// </summary>
        public ScheduleProperties CreateDefaultSchedule( IConnection connection )
        {
            ScheduleProperties schedule = new ScheduleProperties( connection );
            schedule.Name = "Schedule";
            schedule.Type = EnumScheduleType.OneTime;
            schedule.OneTimeStartDataTime = DateTime.Now.AddMinutes( 10 );
            schedule.ForceEnabled();
            schedule.Enabled = true;

            return schedule;
        }


        /// <summary>
        /// Recurring daily schedule repeating with an interval of 1 hour; it does not set
        /// DailyStartTime, so that keeps whatever a new ScheduleProperties holds.
        /// </summary>
        public ScheduleProperties CreateEveryHourSchedule( IConnection connection )
        {
            ScheduleProperties schedule = new ScheduleProperties( connection );
            schedule.Name = "OccursOncePerHour";
            schedule.Type = EnumScheduleType.Recurring;
            schedule.FrequencyType = EnumScheduleFrequencyType.Daily;
            schedule.OccursOnce = EnumDailyFrequencyType.ManyTimes;
            schedule.OccursManyTimes.Type = EnumDailyOccurenceTimeInterval.Hour;
            schedule.OccursManyTimes.Value = 1;
            schedule.EveryMonthWeekNumber = EnumWeekNumber.First;
            schedule.Enabled = true;

            return schedule;
        }


        /// <summary>
        /// Reuses the hourly schedule, then renames it and replaces the hour interval with
        /// periodicity.
        /// </summary>
        public ScheduleProperties CreateEveryHourSchedule( IConnection connection, int periodicity, DateTime time )
        {
            ScheduleProperties schedule = CreateEveryHourSchedule( connection );
            schedule.Name = "OccursEachXHours";
            schedule.OccursManyTimes.Value = periodicity;
            // Only the minute of time is kept: time 09:45 with periodicity 3 gives a daily start
            // of 00:45 today with an interval of 3 hours.
            schedule.DailyStartTime = DateTime.Today.Date.AddMinutes( time.Minute );

            return schedule;
        }


        /// <summary>
        /// Runs once per day every periodicity days; the start is today's date plus time's hour and
        /// minute, so seconds are dropped, e.g. 18:30:59 becomes 18:30.
        /// </summary>
        public ScheduleProperties CreateEveryDaySchedule( IConnection connection, int periodicity, DateTime time )
        {
            ScheduleProperties schedule = new ScheduleProperties( connection );
            schedule.Name = "OccursOncePerDay";
            schedule.Type = EnumScheduleType.Recurring;
            schedule.FrequencyType = EnumScheduleFrequencyType.Daily;
            schedule.RecursEveryDay = periodicity;
            schedule.OccursOnce = EnumDailyFrequencyType.Once;
            schedule.EveryMonthWeekNumber = EnumWeekNumber.First;
            schedule.DailyStartTime = DateTime.Today.Date.AddHours( time.Hour ).AddMinutes( time.Minute );
            schedule.Enabled = true;

            return schedule;

        }


        /// <summary>
        /// Weekly schedule at time's hour and minute on the days listed in weekDays. Duplicate days
        /// are harmless because each one just sets its flag to true again.
        /// </summary>
        public ScheduleProperties CreateWeeklySchedule( IConnection connection, List<DayOfWeek> weekDays, DateTime time )
        {
            ScheduleProperties schedule = new ScheduleProperties( connection );
            schedule.Name = "OccursFewTimesOnWeek";
            schedule.Type = EnumScheduleType.Recurring;
            schedule.FrequencyType = EnumScheduleFrequencyType.Weekly;
            schedule.RecursEveryWeek = 1;
            schedule.OccursOnce = EnumDailyFrequencyType.Once;

            // Only Sunday is cleared before the loop; the other day flags keep whatever a new
            // ScheduleProperties holds unless the list sets them.
            schedule.EveryWeekOnSunday = false;
            foreach( DayOfWeek dayOfWeek in weekDays )
            {
                switch( dayOfWeek )
                {
                    case DayOfWeek.Monday:
                        schedule.EveryWeekOnMonday = true;
                        break;

                    case DayOfWeek.Tuesday:
                        schedule.EveryWeekOnTuesday = true;
                        break;

                    case DayOfWeek.Wednesday:
                        schedule.EveryWeekOnWednesday = true;
                        break;

                    case DayOfWeek.Thursday:
                        schedule.EveryWeekOnThursday = true;
                        break;
                    case DayOfWeek.Friday:
                        schedule.EveryWeekOnFriday = true;
                        break;

                    case DayOfWeek.Saturday:
                        schedule.EveryWeekOnSaturday = true;
                        break;
                    case DayOfWeek.Sunday:
                        schedule.EveryWeekOnSunday = true;
                        break;
                }
            }

            schedule.DailyStartTime = DateTime.Today.Date.AddHours( time.Hour ).AddMinutes( time.Minute );
            schedule.Enabled = true;

            return schedule;
        }


        #region PRIVATE DATA


        /// <summary>
        /// Connection given to the constructor; the schedule builders ignore it and use their own
        /// connection argument.
        /// </summary>
        private IConnection m_conn;

        #endregion
    }
}
