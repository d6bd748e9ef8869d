/*
 * Table lock escalation settings whose script texts are the uppercase T-SQL keywords; Table (0) is
 * the default value.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTableLockEscalation
	{
		[GlobalizedName("Table"), ScriptString("TABLE")] Table,
		[ScriptString("DISABLE"), GlobalizedName("Disable")] Disable,
		[GlobalizedName("Auto"), ScriptString("AUTO")] Auto
	}
}
