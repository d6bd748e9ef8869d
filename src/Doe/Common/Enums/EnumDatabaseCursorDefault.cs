/*
 * Two cursor scopes, each with a display name and an uppercase script keyword; Local is 0, so it
 * is the default value of the type.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseCursorDefault
    {
        [GlobalizedName("Local")]
        [ScriptStringAttribute("LOCAL")]
        Local = 0,
        [GlobalizedName("Global")]
        [ScriptStringAttribute("GLOBAL")]
        Global = 1
    }
}
