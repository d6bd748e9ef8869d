/*
 * Recovery models numbered from 1, each with a display name and a script keyword;
 * default(EnumDatabaseRecoveryType) is 0 and matches no member.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseRecoveryType
    {
        [GlobalizedName("Full")]
        [ScriptString("FULL")]
        Full = 1,
        [GlobalizedName("Bulk-logged")]
        [ScriptString("BULK_LOGGED")]
        BulkLogged = 2,
        [GlobalizedName("Simple")]
        [ScriptString("SIMPLE")]
        Simple = 3
    }
}
