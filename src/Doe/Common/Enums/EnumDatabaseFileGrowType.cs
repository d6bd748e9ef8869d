/*
 * Internal choice between growing a database file by megabytes or by percent, with display names
 * only.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    internal enum EnumDatabaseFileGrowType
    {
        [GlobalizedName("In Megabytes")]
        InMegabytes = 0,
        [GlobalizedName("By Percent")]
        ByPercent = 1
    }
}
