/*
 * Locked-by marker for a session; None has an empty display name, and LockedBy carries an icon.
 */
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSessionLockedByStatus
	{
		[GlobalizedName("")]
		None = 0,

		[IconIndex(363)]
		[GlobalizedName("Locked by")]
		LockedBy = 1
	}
}
