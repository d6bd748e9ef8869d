/*
 * Script format bits; None and Default are both zero, Original is 1.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    [Flags]
    public enum EnumScriptFormatTypes
    {
        None                = 0,
        Original            = 1,
        Default             = 0
    }
}
