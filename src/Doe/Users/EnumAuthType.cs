namespace Quest.Toad.SqlServer.Doe.Users
{
    /// <summary>
    /// How a database user authenticates: the authentication_type of sys.database_principals
    /// (SQL Server 2012 and later).
    /// </summary>
    public enum EnumAuthType
    {
        /// <summary>
        /// NONE: the user has no login.
        /// </summary>
        WithoutLogin = 0,

        /// <summary>
        /// INSTANCE: the user is mapped to a server login.
        /// </summary>
        WithLogin = 1,

        /// <summary>
        /// DATABASE: a contained user authenticated by the database, with a password.
        /// </summary>
        WithAnotherDatabase = 2,

        /// <summary>
        /// WINDOWS: a contained user authenticated by Windows.
        /// </summary>
        Windows = 3,
    }
}
