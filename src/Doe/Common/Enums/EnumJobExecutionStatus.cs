/*
 * Job execution states, each pinned to an explicit integer from 0 to 7 and paired with a
 * GlobalizedName label text. Because the numbers are fixed, a raw status code converts straight to
 * a member by cast.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Job Execution Status
    /// </summary>
    public enum EnumJobExecutionStatus
    {
        /// <summary>
        /// Zero is also the value of an unassigned field of this type, so an unset status reads as
        /// Unknown.
        /// </summary>
        [GlobalizedName("The job status Unknown")]
        Unknown=0,
        [GlobalizedName("The job is being run")]
        Executing=1,
        [GlobalizedName("The job is waiting for a worker thread")]
        WaitingForWorkerThread=2,
        [GlobalizedName("The job is waiting to retry after a failure")]
        BetweenRetries=3,
        [GlobalizedName("The job is idle")]
        Idle=4,
        [GlobalizedName("The job is suspended")]
        Suspended=5,
        [GlobalizedName("The job is waiting for another branch of logic to finish before it can continue")]
        WaitingForStepToFinish=6,
        [GlobalizedName("The job is performing its completion action")]
        PerformingCompletionAction=7
    }
    
}
