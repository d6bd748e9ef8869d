namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Positions in the shared image list of the icons the plug-in's nodes combine.
    /// </summary>
    public static class EnumImages
    {
        public enum Index
        {
            /// <summary>
            /// The database trigger icon, as the database trigger list shows it.
            /// </summary>
            DatabaseTrigger = 113,

            /// <summary>
            /// The assembly icon, as the assembly list shows it; overlaid on CLR objects.
            /// </summary>
            Assembly = 442
        }
    }
}
