using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Level of Database Mail Logging
    /// </summary>
    public enum EnumLoggingLevelDBMail
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 of this type matches no member.
        /// </summary>
        [GlobalizedName("Normal")]
        Normal=1,
        [GlobalizedName("Extended")]
        Extended=2,
        [GlobalizedName("Verbose")]
        Verbose=3
    }
}
