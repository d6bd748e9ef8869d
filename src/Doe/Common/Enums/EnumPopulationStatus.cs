/*
 * Full-text population states, each fixed to an explicit code from 0 to 9 with a label. The fixed
 * codes let a numeric status convert by cast.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Population Status
    /// </summary>
    public enum EnumPopulationStatus
    {
        [GlobalizedName("Idle")]
        Idle=0,
        [GlobalizedName("CrawlinProgress ")]
        CrawlinProgress=1,
        [GlobalizedName("Paused ")]
        Paused=2,
        [GlobalizedName("Throttled")]
        Throttled=3,
        [GlobalizedName("Recovering")]
        Recovering=4,
        [GlobalizedName("Shutdown")]
        Shutdown=5,
        /// <summary>
        /// Code 6 is incremental population, distinct from the crawl at 1.
        /// </summary>
        [GlobalizedName("Incremental population in progress")]
        IncPopInProgress=6,
        [GlobalizedName("Building index")]
        BuildingIndex=7,
        /// <summary>
        /// Code 8 covers a pause caused by a full disk, separate from the plain pause at 2.
        /// </summary>
        [GlobalizedName("Disk is full—Paused")]
        DiskIsFullPaused=8,
        [GlobalizedName("Change tracking")]
        ChangeTracking=9
    }


}
