/*
 * Enums that describe table options: compression levels, per-object compression choices, and
 * constraint kinds, with members carrying a name string and a script string or icon index through
 * attributes.
 */
using System;
using System.Timers;

using Quest.Toad;
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;

using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumCompression
    {
        [GlobalizedName("None")]
        [ScriptString("NONE")]
        None = 0,

        [GlobalizedName("Page")]
        [ScriptString("PAGE")]
        Page = 1,

        [GlobalizedName("Row")]
        [ScriptString("ROW ")]
        Row = 2,
        /// <summary>
        /// Shares value 0 with None, so the two names cannot be told apart at runtime.
        /// </summary>
        Default = None
    }

    public enum EnumCompressOption
    {
        [GlobalizedName("Use the default server setting")]
        [ScriptString("")]
        Default = 0,
        
        [GlobalizedName("Compress")]
        [ScriptString("COMPRESSION")]
        Compress = 1,
        
        [GlobalizedName("Do not compress")]
        [ScriptString("NO_COMPRESSION")]
        NoCompress = 2
    }

    /// <summary>
    /// Every named constraint kind uses its own bit, so kinds can be combined, for example PK | FK
    /// gives 0xC.
    /// </summary>
    [Flags]
    public enum EnumConstraintType
    {
        [GlobalizedName("Check")]
        [IconIndex(213)]
        Check = 0x1,

        [IconIndex(56)]
        [GlobalizedName("Unique")]
        Uniq = 0x2,

        [IconIndex(58)]
        [GlobalizedName("Primary Key")]
        PK = 0x4,

        [IconIndex(490)]
        [GlobalizedName("Foreign Key")]
        FK = 0x8,

        [IconIndex(126)]
        [GlobalizedName("Default")]
        Def = 0x10,

        [GlobalizedName("External Foreign Key")]
        [IconIndex(83)]
        ExtFK = 0x8000,
        /// <summary>
        /// Alias for Uniq (0x2), adding no new bit.
        /// </summary>
        UK = Uniq,
    }
}
