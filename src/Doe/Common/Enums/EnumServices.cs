/*
 * Service-related enums for startup type, control action, run state and audit level, with script
 * texts and display names attached through attributes; the audit level has display names only.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumStartupType 
	{ 
		[ScriptString("Automatic"), GlobalizedName("Automatic")] Automatic, 
		[ScriptString("Manual"), GlobalizedName("Manual")] Manual, 
		[ScriptString("Disabled"), GlobalizedName("Disabled")] Disabled 
	}

	public enum EnumServiceControlActions
	{ 
		[ScriptString("")] None, 
		[ScriptString("QUERYSTATE")] QueryState, 
		[ScriptString("START")] Start 
	}

	/// <summary>
	/// State numbers 1 to 7 match the Windows service state codes, and Unknown (0) covers the
	/// default value with an empty script text.
	/// </summary>
	public enum EnumServiceState
	{
		[ScriptString(""), GlobalizedName("Unknown")] Unknown 		= 0,
		[ScriptString("Stopped"), GlobalizedName("Stopped")] Stopped 		= 1,
		[ScriptString("Start_Pending"), GlobalizedName("Start Pending")] Start_Pending 	= 2,
		[ScriptString("Stop_Pending"), GlobalizedName("Stop Pending")] Stop_Pending 	= 3,
		[ScriptString("Running"), GlobalizedName("Running")] Running 		= 4,
		[ScriptString("Continue_Pending"), GlobalizedName("Continue Pending")] Continue_Pending 	= 5,
		[ScriptString("Pause_Pending"), GlobalizedName("Pause Pending")] Pause_Pending 	= 6,
		[ScriptString("Paused"), GlobalizedName("Paused")] Paused 		= 7,
    /// <summary>
    /// Starting and Stopping reuse values 2 and 3 and carry no attributes of their own, so
    /// Enum.ToString on those values may return either name.
    /// </summary>
    Starting = Start_Pending,
    Stopping = Stop_Pending
	}

	public enum EnumServiceAuditLevelType 
	 { 
		[GlobalizedName("None")] None, 
		[GlobalizedName("Success")] Success, 
		[GlobalizedName("Failure")] Failure, 
		[GlobalizedName("All")] All 
	 }
}
