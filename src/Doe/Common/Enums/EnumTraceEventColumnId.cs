/*
 * Trace column ids whose explicit values match SQL Trace column numbers, which is why 3 to 5 and 7
 * are skipped.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumTraceEventColumnId
	{
		TextData = 1,
		BinaryData = 2,
		NTUserName = 6,
		HostName = 8,
		ClientProcessID = 9,
		ApplicationName = 10,
		LoginName = 11,
		SPID = 12,
		Duration = 13,
		StartTime = 14,
		EndTime = 15,
		Reads = 16,
		Writes = 17,
		CPU = 18
	}
}
