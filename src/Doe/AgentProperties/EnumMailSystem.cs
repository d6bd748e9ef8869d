/*
 * Mail systems with display names; ScriptString maps SQLMail to "0" and DatabaseMail to "1".
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public enum EnumMailSystem
    {
        [ScriptString("0")]
        [GlobalizedName("SQL Mail")]
        SQLMail,

        [GlobalizedName("Database Mail")]
        [ScriptString("1")]
        DatabaseMail,
    }
}
