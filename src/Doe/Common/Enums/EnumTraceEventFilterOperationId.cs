/*
 * Fixed filter comparison codes: Equal is 0 and Like is 6, so the values are not sequential.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Enums {
	public enum EnumTraceEventFilterOperationId : int {
		Equal = 0,
		Like = 6,
	}
}
