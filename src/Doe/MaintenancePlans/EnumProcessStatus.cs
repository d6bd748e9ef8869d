/*
 * Processing states running from ZeroState at 0 through Success at 4 or Error at 5.
 */
namespace Quest.Toad.SqlServer.Doe.MaintenancePlans
{
    public enum EnumProcessStatus : int
    {
        ZeroState = 0,
        ReadyToStart = 1,
        Processing = 2,
        Processed = 3,
        Success = 4,
        Error = 5
    }
}
