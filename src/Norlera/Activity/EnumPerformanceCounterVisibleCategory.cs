/*
 * Counter categories numbered 0 to 4 in declared order, each with a display label.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Norlera.Activity
{
	public enum EnumPerformanceCounterVisibleCategory
	{
		[GlobalizedName("CPU")]
		CPU,

		[GlobalizedName("Memory")]
		Memory,

		[GlobalizedName("I/O")]
		IO,

		[GlobalizedName("Sessions")]
		Sessions,

		[GlobalizedName("Waits")]
		Waits
	}
}
