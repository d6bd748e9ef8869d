/*
 * Lists the activity counters that can be tracked, each with a GlobalizedName display label except
 * None. Only None and CPU have explicit values, so each later member counts up by one from CPU.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Norlera.Activity
{
    public enum EnumActivityCounterType
    {
        /// <summary>
        /// None has no label and is the enum's default value 0.
        /// </summary>
        None = 0,

		[GlobalizedName("CPU")]
		CPU = 1,

		/// <summary>
		/// Implicitly 2, and the last member, CheckpointPagesPerSec, works out to 18. Inserting a
		/// member shifts every later value.
		/// </summary>
		[GlobalizedName("Buffer Cache Hit Ratio")]
		BufferCacheHitRatio,

		[GlobalizedName("Batches")]
		BatchRequests,

		[GlobalizedName("Page Splits")]
		PageSplits,

		[GlobalizedName("Compilations")]
		Compilations,

		[GlobalizedName("Recompilations")]
		Recompilations,

		[GlobalizedName("I/O Write")]
		IOWrite,

		[GlobalizedName("I/O Read")]
		IORead,

		[GlobalizedName("Waits")]
		WaitsTasks,

		[GlobalizedName("User Sessions")]
		SessionsUser,

		[GlobalizedName("System Sessions")]
		SessionsSystem,

		[GlobalizedName("Page Life Expectancy")]
		PageLifeExpectancy,

		[GlobalizedName("Blocked Processes")]
		ProcessesBlocked,

        [GlobalizedName("Parallelism waits")]
		ParallelismWaits,
        
		[GlobalizedName("Network I/O waits")]
		NetworkIOWaits,
        
        [GlobalizedName("Buffer I/O waits")]
		BufferIOWaits,
        
        [GlobalizedName("Lazy Writes")]
		LazyWritesPerSec,
        
        [GlobalizedName("Checkpoint Pages")]
		CheckpointPagesPerSec
    }
}
