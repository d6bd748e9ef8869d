/*
 * Sort direction; Asc is 0, so it is the default value.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSortOrder
	{
		[GlobalizedName("Asc")] Asc = 0,
		[GlobalizedName("Desc")] Desc = 1
	}
}
