using System;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Type of Role on the database
    /// </summary>
	public enum EnumRoleType
	{
        /// <summary>
        /// DatabaseRole is 0, so an unset value means a database role.
        /// </summary>
        [GlobalizedName("Database Role")]
        DatabaseRole = 0,
        [GlobalizedName("Application Role")]
        ApplicationRole = 1
	}
}
