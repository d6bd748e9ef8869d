/*
 * Importance levels 0 to 2. Each script string starts with a space so it can follow preceding text
 * directly.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    public enum EnumImportance : int
    {
        [GlobalizedNameAttribute("Low")]
        [ScriptString(" Low")]
        Low = 0,
        [GlobalizedNameAttribute("Medium")]
        [ScriptString(" Medium")]
        Medium,
        [GlobalizedNameAttribute("High")]
        [ScriptString(" High")]
        High
    }
}
