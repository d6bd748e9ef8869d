/*
 * Maps each database user-access mode to the keyword written in scripts (MULTI_USER, SINGLE_USER,
 * RESTRICTED_USER) and to a separate, shorter display name.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseAccessType
    {
        [ScriptString("MULTI_USER")]
        [GlobalizedName("Multiple")]
        Multiple,

        [ScriptString("SINGLE_USER")]
        [GlobalizedName("Single")]
        Single,

        [ScriptString("RESTRICTED_USER")]
        [GlobalizedName("Restricted")]
        Rstricted
    };

}
