/*
 * Options for a database check: how messages are reported and which repair mode runs. Default has
 * no label, and NO_REPAIR is the default repair value 0.
 */
namespace Quest.Toad.SqlServer.Trl.Databases
{
	public enum CheckDatabaseMessagingType
	{
		Default, 
		[Quest.Toad.GlobalizedProperties.GlobalizedName("Suppresses all informational messages")]
		NO_INFOMSGS, 
		[Quest.Toad.GlobalizedProperties.GlobalizedName("Displays all reported errors per object")]
		ALL_ERRORMSGS
	}
	
	public enum CheckDatabaseRepairTypes
	{
		[Quest.Toad.GlobalizedProperties.GlobalizedName("No repair")]
		NO_REPAIR,
		[Quest.Toad.GlobalizedProperties.GlobalizedName("Repair allow data loss")]
		REPAIR_ALLOW_DATA_LOSS,
		[Quest.Toad.GlobalizedProperties.GlobalizedName("Fast repair")]
		REPAIR_FAST,
		/// <summary>
		/// The label reads Safety repair, so the display text differs from the member name.
		/// </summary>
		[Quest.Toad.GlobalizedProperties.GlobalizedName("Safety repair")]
		REPAIR_REBUILD
	}
}
