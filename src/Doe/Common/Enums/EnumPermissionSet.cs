/*
 * Assembly permission sets numbered 1 to 3, with no zero member.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumPermissionSet
    {
        [GlobalizedName("Safe")]
        [ScriptString("Safe")]
        Safe = 1,
        /// <summary>
        /// The keyword text keeps its space: External Access.
        /// </summary>
        [ScriptString("External Access")]
        [GlobalizedName("External Access")]
        ExternalAccess = 2,
        [GlobalizedName("Unrestricted")]
        [ScriptString("Unrestricted")]
        Unrestricted = 3,
    }
}
