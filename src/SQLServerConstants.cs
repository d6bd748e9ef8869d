namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The connection type names of the plug-in's two providers, as IConnection.Type gives them
    /// and as the version lists of Sql objects are keyed.
    /// </summary>
    public static class SQLServerConstants
    {
        public const string STR_SqlServer = "SqlServer";
        public const string STR_SqlAzure = "SqlAzure";
    }
}
