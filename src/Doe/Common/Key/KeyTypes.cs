/*
 * Key kinds with display names: Unique is 0 and PrimaryKey is 1, so a default value means Unique.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    public enum KeyTypes : int
    {
        [GlobalizedName("Unique Key")]
        Unique,
        [GlobalizedName("Primary Key")]
        PrimaryKey
    }
}
