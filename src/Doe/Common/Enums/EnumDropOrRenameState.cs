/*
 * Flags for a pending drop and a pending rename; Drop | Rename is 3, which has no name of its own
 * and prints as "Drop, Rename".
 */
using System;
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    [Flags]
    public enum EnumDropOrRenameState
    {
        None = 0,
        Drop = 1,
        Rename = 2
    }
}
