using System;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// The bits of ScriptOptions.ScriptFormatType (EnumScriptFormatTypes) as masks of a
    /// BitVector32 over it: bvScriptFormatType[(int)ScriptFormatType.Original].
    /// </summary>
    [Flags]
    public enum ScriptFormatType
    {
        None = 0,

        /// <summary>
        /// The object's original text is scripted (the script page sets it), not a text rebuilt
        /// from its properties.
        /// </summary>
        Original = (int)EnumScriptFormatTypes.Original,

        UseOriginalText = Original,
    }
}
