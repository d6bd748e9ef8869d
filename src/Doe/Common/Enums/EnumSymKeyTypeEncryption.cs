/*
 * Encryption clause kinds for a symmetric key, numbered 0 to 4, whose display names hold the T-SQL
 * ENCRYPTION BY wording.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSymKeyTypeEncryption
	{
		[GlobalizedName("ENCRYPTION BY SYMMETRIC KEY")] ESKS = 0,
		[GlobalizedName("ENCRYPTION BY PASSWORD")] ESKP = 1,
		[GlobalizedName("ENCRYPTION BY CERTIFICATE")] EPUC = 2,
		[GlobalizedName("ENCRYPTION BY ASYMMETRIC KEY")] EPUA = 3,
		[GlobalizedName("ENCRYPTION BY MASTER KEY ")] ESKM = 4
	}
}
