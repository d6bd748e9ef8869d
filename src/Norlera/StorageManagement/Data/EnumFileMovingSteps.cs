/*
 * Steps in declared order: offline, modify files, online, with None as 0.
 */
namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
	public enum EnumFileMovingSteps
	{
		None, 
		MoveDatabaseOffline, 
		ModifyFiles, 
		MoveDatabaseOnline
	}
}
