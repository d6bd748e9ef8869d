/*
 * Internal parameterization choice with display names and uppercase script keywords; Forced is 0,
 * so it, not Simple, is the default value.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    internal enum EnumDatabaseParameterization
    {
        [GlobalizedName("Forced")]
        [ScriptString("FORCED")]
        Forced = 0,
        [GlobalizedName("Simple")]
        [ScriptString("SIMPLE")]
        Simple = 1
    }
}
