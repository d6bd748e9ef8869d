/*
 * Which roles to include: none, fixed only, custom only or all, numbered 0 to 3.
 */
namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
    public enum EnumNeedRoles
    {
        NoRoles,
        OnlyFixedRoles,
        OnlyCustomRoles,
        AllRoles
    }
}
