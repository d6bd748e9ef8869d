/*
 * Spatial tessellation grids, each with a display name and a scripted keyword, valued 0 to 3.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public enum TessellationScheme : int
    {
        /// <summary>
        /// Each script string starts with a space so it can follow preceding text directly. For
        /// example, "USING" + " GEOMETRY_GRID" gives "USING GEOMETRY_GRID".
        /// </summary>
        [ScriptStringAttribute(" GEOMETRY_GRID")][GlobalizedNameAttribute("Geometry grid")]
        GEOMETRY_GRID = 0,
        [GlobalizedNameAttribute("Geography grid")][ScriptString(" GEOGRAPHY_GRID")]
        GEOGRAPHY_GRID = 1,
        /// <summary>
        /// The automatic grids of SQL Server 2012 and later (and Azure).
        /// </summary>
        [ScriptStringAttribute(" GEOMETRY_AUTO_GRID")][GlobalizedNameAttribute("Geometry auto grid")]
        GEOMETRY_AUTO_GRID = 2,
        [ScriptStringAttribute(" GEOGRAPHY_AUTO_GRID")][GlobalizedNameAttribute("Geography auto grid")]
        GEOGRAPHY_AUTO_GRID = 3
    }
}
