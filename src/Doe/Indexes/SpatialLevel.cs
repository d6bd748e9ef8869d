/*
 * Grid density levels valued 0, 16, 64 and 256, with NONE as an alias of None.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public enum SpatialLevel : int
    {
        None = 0,
        Low = 16,
        Medium = 64,
        High = 256,
        NONE = None
    }
}
