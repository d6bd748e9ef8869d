/*
 * Trigger scope, scripting ALL SERVER (0) or DATABASE (1), each with a display name. An unset
 * value means AllServertrigger.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    public enum EnumServerOrDatabaseTrigger : int
    {
        [ScriptStringAttribute("ALL SERVER")]
        [GlobalizedNameAttribute("All Server")]
        AllServertrigger = 0,
        [ScriptStringAttribute("DATABASE")]
        [GlobalizedNameAttribute("Database")]
        DatabaseTrigger = 1
    }
}
