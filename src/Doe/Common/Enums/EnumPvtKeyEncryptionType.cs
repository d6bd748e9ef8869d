/*
 * How a private key is protected, fixed to values 0 to 3.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Specifies the encryption type of the private key. 
    /// </summary>
    public enum EnumPvtKeyEncryptionType
    {
        /// <summary>
        /// Zero, the default of an unset field, is labelled "Not encrypted".
        /// </summary>
        [GlobalizedName("Not encrypted")]
        NO_PRIVATE_KEY=0,
        [GlobalizedName("Encrypted by the master key")]
        ENCRYPTED_BY_MASTER_KEY=1,
        [GlobalizedName("Encrypted by a user-defined password")]
        ENCRYPTED_BY_PASSWORD=2,
        [GlobalizedName("Encrypted by service master key")]
        ENCRYPTED_BY_SERVICE_MASTER_KEY=3
    }
    
}
