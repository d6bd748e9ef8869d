/*
 * What to do with a generated script. Every ScriptString is empty.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumScriptAction
    {
        [ScriptString("")]
        [GlobalizedName("Send to editor")]
        SendToEditor,
        [ScriptString("")]
        [GlobalizedName("Write to file")]
        WriteToFile,
        [ScriptString("")]
        [GlobalizedName("Execute")]
        Execute,
        /// <summary>
        /// Both aliases share SendToEditor's value 0, so all three names compare equal.
        /// </summary>
        OpenInEditor = SendToEditor,
        ScriptObjects = SendToEditor
    }
}
