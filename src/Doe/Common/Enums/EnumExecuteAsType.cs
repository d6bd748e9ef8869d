/*
 * EXECUTE AS principal kinds whose script text and display text are the same uppercase word;
 * Caller is 0, so it is the default.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumExecuteAsType
    {
        [ScriptString("CALLER")]
        [GlobalizedName("CALLER")]
        Caller = 0,
        [ScriptString("SELF")]
        [GlobalizedName("SELF")]
        Self = 1,
        [ScriptString("OWNER")]
        [GlobalizedName("OWNER")]
        Owner = 2
    }
}
