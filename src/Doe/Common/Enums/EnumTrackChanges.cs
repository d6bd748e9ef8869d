/*
 * Three change-tracking choices, each with a display name, numbered 0 to 2 in declaration order
 * since no values are set.
 */
using Quest.Toad;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumTrackChanges : int {
        [GlobalizedNameAttribute("Do not track change")]
        DoNotTrackChange,
        [GlobalizedNameAttribute("Manual")]
        Manual,
        [GlobalizedNameAttribute("Automatic")]
        Automatic
    }
}
