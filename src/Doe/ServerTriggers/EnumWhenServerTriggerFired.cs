/*
 * Firing keyword for server triggers: AFTER is 0 and FOR is 1, the reverse of the order in
 * EnumTriggerExecType.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    public enum EnumWhenServerTriggerFired : int
    {
        [GlobalizedNameAttribute("After")]
        [ScriptStringAttribute("AFTER")]
        FiredAfter = 0,
        [ScriptStringAttribute("FOR")]
        [GlobalizedNameAttribute("For")]
        FiredFor = 1
    }
}
