namespace Quest.Toad.SqlServer.Doe.Common
{
    /// <summary>
    /// Numeric constants used within the project, beside the string ones in ConstStrings.
    /// </summary>
    public static class ConstNum
    {
        /// <summary>
        /// The value of a position or index not yet set.
        /// </summary>
        public const int MINUS_ONE = -1;

        public const int ZERO = 0;

        public const int ONE = 1;

        /// <summary>
        /// One as text, the default seed and increment of an identity column.
        /// </summary>
        public const string ONE_STR = "1";
    }
}
