/*
 * Execute-as choices. Only Caller and Self carry keywords; NotSpecified, UserNameString and
 * LoginNameString share identical blank attributes, so their text cannot tell them apart and only
 * the int value does.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    public enum EnumExecAs : int
    {
        [GlobalizedNameAttribute("")][ScriptString("")]
        NotSpecified = 0,
        [GlobalizedNameAttribute("CALLER")]
        [ScriptStringAttribute("CALLER")]
        Caller = 1,
        [ScriptStringAttribute("SELF")]
        [GlobalizedNameAttribute("SELF")]
        Self = 2,
        [GlobalizedNameAttribute("")][ScriptStringAttribute("")]
        UserNameString = 3,
        [ScriptStringAttribute("")][GlobalizedNameAttribute("")]
        LoginNameString = 4
    }
}
