/*
 * File shrink actions numbered 1 to 3, each with a display name. All three carry the same script
 * string, so only the int value tells them apart; a zero value matches no member.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
    enum FileShrinkActionEnum : int
    {
        [GlobalizedNameAttribute("Release unused space")][ScriptStringAttribute("")]
        ReleaseUnusedSpace = 1,
        [GlobalizedNameAttribute("Reorganize pages")][ScriptStringAttribute("")]
        ReorganizePages = 2,
        [GlobalizedNameAttribute("Empty files by migrating the data")][ScriptStringAttribute("")]
        EmptyFile = 3
    }
}
