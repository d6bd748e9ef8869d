/*
 * Lists the two containment states, each with a display name and a script text.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseContainmentStatus
    {
        [GlobalizedName("None")]
        [ScriptString("NONE")]
        None = 0,
        [GlobalizedName("Partial")]
        [ScriptString("PARTIAL")]
        Partial = 1,
        /// <summary>
        /// These aliases share 0 with None, so ToString on 0 may return any of the three names, and
        /// the aliases carry no attributes of their own.
        /// </summary>
        NONE = None,
        ContainmentNone = None
    }
}
