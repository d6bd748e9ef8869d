/*
 * Encryption choices numbered 0 to 8, labelled by key length and algorithm: four RC2 sizes, then
 * 3DES, RC4 and three AES sizes. None of them has script text.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumEncryptionLevelLiteSpeed
    {
        [GlobalizedName("40 bit RC2")]
        RC2bit40 = 0,
        [GlobalizedName("56 bit RC2")]
        RC2bit56 = 1,
        [GlobalizedName("112 bit RC2")]
        RC2bit112 = 2,
        [GlobalizedName("128 bit RC2")]
        RC2bit128 = 3,
        [GlobalizedName("168 bit 3DES")]
        DESbit168 = 4,
        [GlobalizedName("128 bit RC4")]
        RC4bit128 = 5,
        [GlobalizedName("128 bit AES")]
        AESbit128 = 6,
        [GlobalizedName("192 bit AES")]
        AESbit192 = 7,
        [GlobalizedName("256 bit AES")]
        AESbit256 = 8
    }
}
