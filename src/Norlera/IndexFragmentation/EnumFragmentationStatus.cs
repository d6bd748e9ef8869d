/*
 * Fragmentation statuses Normal 0, Warning 1 and Critical 2, each with a display label.
 */
using Quest.Toad.GlobalizedProperties;


namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    public enum EnumFragmentationStatus
    {
		[GlobalizedName("Normal")]
        Normal = 0,

		[GlobalizedName("Warning")]
		Warning=1,

		[GlobalizedName("Critical")]
		Critical = 2
    }
}
