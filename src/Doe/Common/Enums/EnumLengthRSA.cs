using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Length of the RSA key
    /// </summary>
    public enum EnumLengthRSA
    {
        /// <summary>
        /// Members have implicit values 0, 1 and 2 in this order, so reordering changes stored
        /// values.
        /// </summary>
        [GlobalizedName("512-bit RSA")]
        RSA_512,
        [GlobalizedName("1024-bit RSA")]
        RSA_1024,
        [GlobalizedName("2048-bit RSA")]
        RSA_2048,
    }
}
