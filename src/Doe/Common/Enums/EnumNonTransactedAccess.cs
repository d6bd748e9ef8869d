/*
 * Three non-transacted access levels, numbered 0 to 2. Each has a label and the ScriptString
 * keyword text OFF, READ_ONLY or FULL.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Value of Non Transacted Access
    /// </summary>
    public enum EnumNonTransactedAccess
    {
        [GlobalizedName("Off")]
        [ScriptString("OFF")]
        Off=0,
        [GlobalizedName("Readonly")]
        [ScriptString("READ_ONLY")]
        Readonly=1,
        [GlobalizedName("Full")]
        [ScriptString("FULL")]
        Full=2
    }

}
