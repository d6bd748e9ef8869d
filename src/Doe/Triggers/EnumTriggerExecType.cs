/*
 * Trigger firing keywords FOR, AFTER and INSTEAD OF, valued 0 to 2, each with a display name.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Triggers
{
    public enum EnumTriggerExecType:int
    {
        [ScriptString("FOR")]
        [GlobalizedName("For")]
        For =0,
        [ScriptString("AFTER")]
        [GlobalizedName("After")]
        After =1,
        [GlobalizedName("Instead of")]
        [ScriptString("INSTEAD OF")]
        InsteadOf =2
    }
}
