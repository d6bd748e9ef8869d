/*
 * Page verification options whose member names match their ScriptString keywords exactly, numbered
 * 0 to 2, so NONE is the default value of the type.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabasePageVerifyType
    {
        [GlobalizedName("None")]
        [ScriptString("NONE")]
        NONE = 0,
        [GlobalizedName("Torn page detection")]
        [ScriptString("TORN_PAGE_DETECTION")]
        TORN_PAGE_DETECTION = 1,
        [GlobalizedName("Checksum")]
        [ScriptString("CHECKSUM")]
        CHECKSUM = 2
    }
}
