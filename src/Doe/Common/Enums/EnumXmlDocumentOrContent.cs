/*
 * Chooses the CONTENT or DOCUMENT keyword, each with a display name. Content is 0, so an unset
 * field holds Content.
 */
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumXmlDocumentOrContent : int {
        [GlobalizedNameAttribute("Content")]
        [ScriptStringAttribute("CONTENT")]
        Content = 0,
        [ScriptStringAttribute("DOCUMENT")]
        [GlobalizedNameAttribute("Document")]
        Document = 1
    }
}
