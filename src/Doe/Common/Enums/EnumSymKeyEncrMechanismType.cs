/*
 * Symmetric key encryption mechanisms with display names; no member has value 1, so the numbers
 * jump from Certificate (0) to Password (2).
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSymKeyEncrMechanismType
	{
		[GlobalizedName("Certificate")] Certificate = 0,
		[GlobalizedName("Password")] Password = 2,
		[GlobalizedName("Symmetric Key")] SymmetricKey = 3,
		[GlobalizedName("Asymmetric Key")] AsymmetricKey = 4
	}
}
