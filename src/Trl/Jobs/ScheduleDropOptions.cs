/*
 * Holds the single drop choice for a schedule: a localized Force delete flag that starts false
 * and, as its description says, deletes the schedule whether or not it is attached to a job.
 */
using System.ComponentModel.Design;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    public sealed class ScheduleDropOptions : GlobalizedObject
    {
        private bool forceDelete;

        [GlobalizedDescription("Deleting schedule regarding of whether the schedule is attached to a job")]
        [GlobalizedCategory("Drop Options")]
        [GlobalizedName("Force delete")]

        public bool ForceDelete
        {
            get { return this.forceDelete; }
            set { this.forceDelete = value; }
        }
    }
}
