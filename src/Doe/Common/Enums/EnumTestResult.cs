/*
 * Test outcome; None (0) is the default and has an empty display name.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTestResult
	{
		[GlobalizedName("")]None = 0,
		[GlobalizedName("Successful")]Successful = 1,
		[GlobalizedName("Failed")]Failed = 2
	}
}
