using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Backup Priority for the LiteSpeed backup compress
    /// </summary>
    public enum EnumLiteSpeedPriority
    {
        /// <summary>
        /// Implicit values start at 0 with Normal, so declaration order fixes each number.
        /// </summary>
        [GlobalizedName("Normal")]
        Normal,
        [GlobalizedName("Above Normal")]
        AboveNormal,
        [GlobalizedName("High ")]
        High,
    }

}
