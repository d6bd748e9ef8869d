namespace Quest.Toad.SqlServer.Common
{
    /// <summary>
    /// Descibes enum that is aimed to store boolean with third state that means unavailability of operation.
    /// </summary>
    public enum EnumBoolUnavailable
    {
        /// <summary>
        /// Operation is unavailable.
        /// </summary>
        Unavailable = -1,

        /// <summary>
        /// Initial state.
        /// </summary>
        False = 0,

        /// <summary>
        /// True value.
        /// </summary>
        True = 1,
    }
}
