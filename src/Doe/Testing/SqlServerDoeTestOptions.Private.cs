namespace Quest.Toad.SqlServer.Doe.Testing
{
    /// <summary>
    /// Settings that tests read when preparing a database; unset values stay null or false.
    /// </summary>
    public sealed class SqlServerDoeTestOptions
    {
        /// <summary>
        /// Gets or sets the condition to check for database option.
        /// </summary>
        public string Condition { get; set; }

        /// <summary>
        /// In site database supports non unicode data storage (default database collation).
        /// </summary>
        public string DatabaseCollation { get; set; }

        /// <summary>
        /// Set to true in order for tests to check CONTAINMENT=PARTIAL option.
        /// </summary>
        public bool IsContainedDatabase { get; set; }
    }
}
