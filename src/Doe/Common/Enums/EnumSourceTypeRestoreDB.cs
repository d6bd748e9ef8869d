/*
 * Restore sources are distinct bits 1, 2 and 4, so they can be combined, for example FromFile |
 * FromDevice = 6; None is 0.
 */
using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	[Flags]
	public enum EnumSourceTypeRestoreDB
	{
		[GlobalizedName("None")] None = 0,
		[GlobalizedName("From &Database")] FromDatabase = 1,
		[GlobalizedName("From &File")] FromFile = 2,
		[GlobalizedName("From De&vice")] FromDevice = 4
	}
}
