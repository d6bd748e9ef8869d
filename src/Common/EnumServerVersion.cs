namespace Quest.Toad.SqlServer.Common
{
    /// <summary>
    /// The values equal the server's major version numbers, for example 9 for 2005; None (0) means
    /// the version is not known.
    /// </summary>
    public enum EnumServerVersion
	{
		/// <summary>
		/// Not defined
		/// </summary>
		None = 0,

		/// <summary>
		/// 7.0 version
		/// </summary>
		SQLServer7 = 7,

		/// <summary>
		/// 8.0 version
		/// </summary>
		SQLServer2K = 8,

		/// <summary>
		/// 9.0 version
		/// </summary>
		SQLServer2005 = 9,

		/// <summary>
		/// 10.0 version
		/// </summary>
		SQLServer2008 = 10,

		/// <summary>
		/// 11.0 version
		/// </summary>
		SQLServer2012 = 11,
	}
}
