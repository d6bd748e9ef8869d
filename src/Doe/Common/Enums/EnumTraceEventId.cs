/*
 * Names trace event kinds by explicit numeric IDs that skip freely from 10 up to 166. Each
 * member's number, not its position, carries the meaning.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Enums {
	/// <summary>
	/// Every member needs its explicit value, because a member added without one takes the previous
	/// value plus one; after SQL_StmtRecompile that would be 167.
	/// </summary>
	public enum EnumTraceEventId : int {
		RPC_Completed = 10,
		RPC_Starting = 11,
		SQL_BatchCompleted = 12,
		SQL_BatchStarting = 13,
		SP_CacheMiss = 34,
		SP_CacheInsert = 35,
		SP_Recompile = 37,
		SP_CacheHit = 38,
		SQL_StmtStarting = 40,
		SQL_StmtCompleted = 41,
		SP_Completed = 43,
		SP_StmtStarting = 44,
		SP_StmtCompleted = 45,
		Scan_Started = 51,
		Scan_Stopped = 52,
		Hash_Warning = 55,
		Execution_Warnings = 67,
		Sort_Warnings = 69,
		Missing_Column_Statistics = 79,
		Missing_Join_Predicate = 80,
		Showplan_XML = 122,
		Blocked_Process_Report = 137,
		Showplan_XML_Statistics_Profile = 146,
		SQL_StmtRecompile = 166
	}
}
