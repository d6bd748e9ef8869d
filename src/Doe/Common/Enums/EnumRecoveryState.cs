/*
 * Restore finishing options fixed to 0 to 2: recovery, norecovery and standby.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Value of Recovery State
    /// </summary>
    public enum EnumRecoveryState
    {
        [GlobalizedName("Restore with recovery")]
        RESTORE_WITH_RECOVERY=0,
        [GlobalizedName("Restore with norecovery")]
        RESTORE_WITH_NORECOVERY=1,
        [GlobalizedName("Restore with standby")]
        RESTORE_WITH_STANDBY=2
    }
}
