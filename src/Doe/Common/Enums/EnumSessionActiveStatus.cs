/*
 * Session activity flag; only Active (2) carries an icon index.
 */
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSessionActiveStatus
	{
		Inactive = 1,

		[IconIndex(220)]
		Active = 2,
	}
}
