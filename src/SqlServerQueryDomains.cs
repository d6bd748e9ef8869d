namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The query domain (connection type name) the SQL texts of a Sql object are added under.
    /// </summary>
    public static class SqlServerQueryDomains
    {
        public const string SqlServer = SQLServerConstants.STR_SqlServer;
        public const string SqlAzure = SQLServerConstants.STR_SqlAzure;
    }
}
