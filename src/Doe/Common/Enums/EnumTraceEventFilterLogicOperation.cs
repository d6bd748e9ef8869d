/*
 * Values match sp_trace_setfilter logical operator codes: AND is 0, OR is 1.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTraceEventFilterLogicOperation
	{
		AND = 0,
		OR = 1
	}
}
