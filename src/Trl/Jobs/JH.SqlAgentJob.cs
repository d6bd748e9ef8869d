/*
 * Declares a job completion result and a schedule record. The schedule holds frequency settings,
 * an active date and time window, its creation and next-run moments, an identifier and a job
 * count.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    [Flags, Serializable]
    internal enum CompletionResult
    {
        /// <summary>
        /// Values run from 0 to 5 in sequence, with Cancelled as the default 0.
        /// </summary>
        Cancelled = 0,
        Failed = 1,
        InProgress = 2,
        Retry = 3,
        Succeeded = 4,
        Unknown = 5
    }

    /// <summary>
    /// Dates and times are kept in separate DateTime fields, such as ActiveStartDate beside
    /// ActiveStartTime.
    /// </summary>
    public struct JobSchedule
    {
        public Int32 ID;

        public String Name;

        public Boolean Enabled;

        public Int32 FrequencyType;

        public Int32 FrequencyInterval;

        public Int32 FrequencySubdayType;

        public Int32 FrequencySubdayInterval;

        public Int32 FrequencyRelativeInterval;

        public Int32 FrequencyRecurrenceFactor;

        public DateTime ActiveStartDate;

        public DateTime ActiveEndDate;

        public DateTime ActiveStartTime;

        public DateTime ActiveEndTime;

        public DateTime DateCreated;

        public String Description;

        public DateTime NextRunDate;

        public DateTime NextRunTime;

        public Guid Guid;

        public Int32 JobCount;
    }
}
