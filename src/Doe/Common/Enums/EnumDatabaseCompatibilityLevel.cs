/*
 * Maps SQL Server compatibility levels to members whose underlying values are the level numbers
 * themselves. Each member also has a display name, a sequential Id and a ScriptString text equal
 * to those digits.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

using TAttributes = Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseCompatibilityLevel
    {
        [GlobalizedName("SQL Server 7.0 (70)")]
        [TAttributes.Id(1)]
        [ScriptStringAttribute("70")]
        Version70 = 70,
        [TAttributes.Id(2)]
        [GlobalizedName("SQL Server 2000 (80)")]
        [ScriptStringAttribute("80")]
        Version80 = 80,
        [TAttributes.Id(3)]
        [GlobalizedName("SQL Server 2005 (90)")]
        [ScriptStringAttribute("90")]
        Version90 = 90,
        [TAttributes.Id(4)]
        [GlobalizedName("SQL Server 2008 (100)")]
        [ScriptStringAttribute("100")]
        Version100 = 100,
        [TAttributes.Id(5)]
        [GlobalizedName("SQL Server 2012 (110)")]
        [ScriptStringAttribute("110")]
        Version110 = 110,
        [TAttributes.Id(6)]
        [GlobalizedName("SQL Server 2014 (120)")]
        [ScriptStringAttribute("120")]
        Version120 = 120
    }
}
