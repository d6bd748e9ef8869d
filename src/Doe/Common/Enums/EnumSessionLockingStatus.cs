/*
 * Blocking role of a session; BlockingLessThan2005 (3) carries no display name or icon, unlike
 * HeadBlocker and Blocking.
 */
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSessionLockingStatus
	{
		[GlobalizedName("")]
		None = 0,

		[GlobalizedName("Head blocker"), IconIndex(363)]
		HeadBlocker = 1,

		[IconIndex(363)]
		[GlobalizedName("Blocking")]
		Blocking = 2,
		BlockingLessThan2005 = 3
	}
}
