namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The database types the plug-in's SQL texts are written for, by connection type name.
    /// </summary>
    public static class SupportedDatabaseTypes
    {
        public const string SqlServer = SQLServerConstants.STR_SqlServer;
        public const string SqlAzure = SQLServerConstants.STR_SqlAzure;
    }
}
