/*
 * Session status values numbered 1 to 11, each with a display name, a DatabaseVersions value and a
 * lowercase script text matching the status strings SQL Server reports for sessions. Running and
 * Runnable also carry icon 19. No member has value 0, so a default-initialised variable matches
 * none of them.
 */
using Torritix.Common.Attributes;
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	public enum EnumSessionStatus
	{
		/// <summary>
		/// Dormant, Rollback and Preconnect pass "8.0" twice to DatabaseVersions, unlike the single
		/// value on the other members.
		/// </summary>
		[DatabaseVersions("8.0", "8.0"), GlobalizedName("Dormant"), ScriptString("dormant")]
		Dormant = 1,

		[DatabaseVersions("8.0"), GlobalizedName("Running"), IconIndex(19), ScriptString("running")]
		Running = 2,

		[ScriptString("background"), GlobalizedName("Background"), DatabaseVersions("8.0")]
		Background = 3,

		[ScriptString("rollback"), GlobalizedName("Rollback"), DatabaseVersions("8.0", "8.0")]
		Rollback = 4,

		[GlobalizedName("Pending"), DatabaseVersions("8.0"), ScriptString("pending")]
		Pending = 5,

		[ScriptString("runnable"), DatabaseVersions("8.0"), GlobalizedName("Runnable"), IconIndex(19)]
		Runnable = 6,

		[GlobalizedName("Spinloop"), ScriptString("spinloop"), DatabaseVersions("8.0")]
		Spinloop = 7,

		[ScriptString("suspended"), DatabaseVersions("8.0"), GlobalizedName("Suspended")]
		Suspended = 8,

		[GlobalizedName("Preconnect"), DatabaseVersions("8.0", "8.0"), ScriptString("preconnect")]
		Preconnect = 9,

		[DatabaseVersions("8.0"), ScriptString("sleeping"), GlobalizedName("Sleeping")]
		Sleeping = 10,

		[DatabaseVersions("9.0"), GlobalizedName("Done"), ScriptString("done")]
		Done = 11
	}
}
