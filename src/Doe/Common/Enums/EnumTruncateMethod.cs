/*
 * Three truncate methods with display names, numbered 0 to 2 by declaration order, so reordering
 * the members changes their int values.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums {
    public enum EnumTruncateMethod : int {
        [GlobalizedNameAttribute("Release unused space")]
        ReleaseUnusedSpace,
        [GlobalizedNameAttribute("Truncate Only")]
        TruncateOnly,
        [GlobalizedNameAttribute("Empty File")]
        EmptyFile
    }
}
