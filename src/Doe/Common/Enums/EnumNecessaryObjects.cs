/*
 * Object groups numbered 1 to 5, with no member for zero.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumNecessaryObjects
    {
        Logins = 1,
        Schemas = 2,
        Users = 3,
        Roles = 4,
        /// <summary>
        /// Five is its own value, not Users combined with Roles, which would be 7.
        /// </summary>
        UsersAndRoles = 5
    }
}
