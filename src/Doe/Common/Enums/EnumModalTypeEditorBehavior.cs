/*
 * Combinable behavior switches; each bit is separate, so RequireConnection with RequireArguments
 * gives 6.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    [Flags]
    public enum EnumModalTypeEditorBehavior
    {
        None                = 0,
        TemporaryConnection = 1,
        RequireConnection   = 2,
        RequireArguments    = 4
    }
}
