namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The SQL Server provider: its connection type name and the server versions its SQL texts
    /// are keyed by (6.0 for texts any version runs, 8.0 for SQL Server 2000, 9.0 for 2005, 10.0
    /// for 2008).
    /// </summary>
    public static class SqlServerDatabase
    {
        public const string PROVIDER_IDENTIFIER = SQLServerConstants.STR_SqlServer;

        public const string PROVIDER_VERSION_60 = "6.0";
        public const string PROVIDER_VERSION_80 = "8.0";
        public const string PROVIDER_VERSION_90 = "9.0";
        public const string PROVIDER_VERSION_100 = "10.0";
    }

    /// <summary>
    /// The Azure SQL Database provider: its connection type name.
    /// </summary>
    public static class SqlAzureDatabase
    {
        public const string PROVIDER_IDENTIFIER = SQLServerConstants.STR_SqlAzure;
    }
}
