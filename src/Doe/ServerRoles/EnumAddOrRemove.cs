/*
 * Choice between adding (0) and removing (1), numbered by declaration order.
 */
namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
    public enum EnumAddOrRemove
    {
        Add,
        Remove
    }
}
