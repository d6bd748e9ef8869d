/*
 * Null-input behaviour of a function, valued 0 and 1. The display name and script string of each
 * member are the same clause text.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.UDF
{
    public enum EnumOnNullCall
    {
        [GlobalizedName("RETURNS NULL ON NULL INPUT")]
        [ScriptString("RETURNS NULL ON NULL INPUT")]
        RETURNS_NULL_ON_NULL_INPUT,
        [ScriptString("CALLED ON NULL INPUT")]
        [GlobalizedName("CALLED ON NULL INPUT")]
        CALLED_ON_NULL_INPUT
    }
}
