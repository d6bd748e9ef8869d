/*
 * Actions that can be applied to logins, numbered 0 to 4.
 */
namespace Quest.Toad.SqlServer.Doe.Logins
{
    public enum EnumLoginTasksAction: int
    {
        Enable = 0,
        Disable =1,
        GrantToConnect =2,
        DenyConnect=3,
        Unlock = 4
    }
}
