namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    using System;
    using System.Globalization;
    using System.Text;
    using Quest.Toad.SqlServer.Doe.Job;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Torritix.Common.Attributes;

    /// <summary>
    /// A schedule of the copy/move transfer job: how often it runs and from which date and time
    /// of day.
    /// </summary>
    internal sealed class SchedulePropertiesCopyMoveDB
    {
        private string m_nameSchedule = string.Empty;
        private EnumScheduleFrequencyType m_frequencyType = EnumScheduleFrequencyType.Daily;
        private DateTime m_startDate = DateTime.Now;
        private DateTime m_activeStartTime = DateTime.Now;

        public string NameSchedule
        {
            get { return m_nameSchedule; }
            set { m_nameSchedule = value; }
        }

        public EnumScheduleFrequencyType FrequencyType
        {
            get { return m_frequencyType; }
            set { m_frequencyType = value; }
        }

        /// <summary>
        /// First day the schedule is active; only the date part is used.
        /// </summary>
        public DateTime StartDate
        {
            get { return m_startDate; }
            set { m_startDate = value; }
        }

        /// <summary>
        /// Time of day the job starts; only the time part is used.
        /// </summary>
        public DateTime ActiveStartTime
        {
            get { return m_activeStartTime; }
            set { m_activeStartTime = value; }
        }

        /// <summary>
        /// Adds the schedule to the job: every day, every week on the start date's weekday, or every
        /// month on the start date's day.
        /// </summary>
        public string GenerateScript(string jobName)
        {
            int freqInterval;
            switch (m_frequencyType)
            {
                case EnumScheduleFrequencyType.Weekly:
                    // sp_add_jobschedule weekday bits: Sunday = 1, Monday = 2, ... Saturday = 64.
                    freqInterval = 1 << (int)m_startDate.DayOfWeek;
                    break;
                case EnumScheduleFrequencyType.Monthly:
                    freqInterval = m_startDate.Day;
                    break;
                default:
                    freqInterval = 1;
                    break;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("EXEC msdb.dbo.sp_add_jobschedule @job_name = N'{0}', @name = N'{1}', @enabled = 1, ",
                DoeUtils.DuplicateQuotas(jobName), DoeUtils.DuplicateQuotas(m_nameSchedule));
            sb.AppendFormat("@freq_type = {0}, @freq_interval = {1}, @freq_recurrence_factor = 1, ",
                AttributeUtils.GetScriptString(m_frequencyType), freqInterval);
            sb.AppendFormat("@active_start_date = {0}, @active_start_time = {1};",
                m_startDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                m_activeStartTime.ToString("HHmmss", CultureInfo.InvariantCulture));
            sb.AppendLine();
            return sb.ToString();
        }
    }
}
