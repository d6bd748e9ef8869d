/*
 * Population kinds with fixed values: Full 0, Incremental 1, Optimize 2.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
     /// <summary>
    /// Population Type
    /// </summary>
    public enum EnumPopulationType
    {
        [GlobalizedName("Full")]
        Full=0,
        [GlobalizedName("Incremental")]
        Incremental=1,
        [GlobalizedName("Optimize")]
        Optimize=2
        
    }
}
