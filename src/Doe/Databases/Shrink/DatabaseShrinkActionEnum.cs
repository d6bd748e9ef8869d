/*
 * Database shrink options numbered from 1 rather than 0, so a zero or unset value matches no
 * member.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
    enum DatabaseShrinkActionEnum : int
    {
        /// <summary>
        /// NONE carries only a display name, with no script string, unlike the two keyword options.
        /// </summary>
        [GlobalizedNameAttribute("Not Used")]
        NONE = 1,
        [GlobalizedNameAttribute("TRUNCATEONLY")]
        [ScriptStringAttribute("TRUNCATEONLY")]
        TRUNCATEONLY = 2,
        [ScriptStringAttribute("NOTRUNCATE")]
        [GlobalizedNameAttribute("NOTRUNCATE")]
        NOTRUNCATE = 3
    }
}
