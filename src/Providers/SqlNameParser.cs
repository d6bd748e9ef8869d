namespace Quest.Toad.SqlServer.Providers
{
	/// <summary>
	/// The layout of the name parts a SQL Server object locator carries after the object name.
	/// </summary>
	public static class SqlNameParser
	{
		/// <summary>
		/// Positions in a locator's Extra parts: the database owner comes first and the object's
		/// owner (its schema) second.
		/// </summary>
		public static class ExtraType
		{
			public const int Owner = 1;
		}
	}
}
