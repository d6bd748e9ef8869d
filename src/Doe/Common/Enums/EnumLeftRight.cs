/*
 * Chooses between LEFT and RIGHT, pairing each member's label with its ScriptString keyword text.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Left or right function
    /// </summary>
    public enum EnumLeftRight
    {
        [ScriptString("LEFT")]
        [GlobalizedName("Left")]
        Left,
        [GlobalizedName("Right")]
        [ScriptString("RIGHT")]
        Right,
        /// <summary>
        /// Aliases with the same values as Left (0) and Right (1), so parsing either spelling
        /// yields the same number.
        /// </summary>
        LEFT = Left,
        RIGHT = Right,
    }

}
