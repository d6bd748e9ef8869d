/*
 * Time units from Minutes (0) to Months (4), each with a capitalised display name and a lowercase
 * script text; the values rise with the length of the unit.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTimeUnits
	{
		[GlobalizedName("Minutes"), ScriptString("minutes")]
		Minutes = 0,

		[GlobalizedName("Hours"), ScriptString("hours")]
		Hours = 1,

		[GlobalizedName("Days"), ScriptString("days")]
		Days = 2,

		[GlobalizedName("Weeks"), ScriptString("weeks")]
		Weeks = 3,

		[GlobalizedName("Months"), ScriptString("months")]
		Months = 4
	}
}
