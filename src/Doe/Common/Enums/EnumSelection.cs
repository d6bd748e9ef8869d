using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Value of All, None, Selectively
    /// </summary>
    public enum EnumSelection
    {
        /// <summary>
        /// All is 0 and the default; None is 1, not 0.
        /// </summary>
        [GlobalizedName("All")]
        All,
        [GlobalizedName("None")]
        None,
        [GlobalizedName("Selectively")]
        Selectively
    }
    
}
