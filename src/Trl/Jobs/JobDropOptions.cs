/*
 * Holds the two choices offered when a job is dropped. Both are shown as localized properties
 * under a Drop Options category: delete the job's history, which starts true, and delete schedules
 * that no other job uses, which starts false.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    public sealed class JobDropOptions : GlobalizedObject
    {
        private bool deleteHistory = true;
        private bool deleteUnusedSchedules;

        /// <summary>
        /// Delete the history for the job
        /// </summary>
        [GlobalizedCategory("Drop Options")]
        [GlobalizedName("Delete history")]
        [GlobalizedDescription("Delete the history for the job")]
        public bool DeleteHistory
        {
            get { return this.deleteHistory; }
            set { this.deleteHistory = value; }
        }

        [GlobalizedDescription("Delete the schedules attached to a job if they are not attached to any other job")]
        [GlobalizedName("Delete unused schedules")]
        [GlobalizedCategory("Drop Options")]
        public bool DeleteUnusedSchedules
        {
            get { return this.deleteUnusedSchedules; }
            set { this.deleteUnusedSchedules = value; }
        }
    }
}
