namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	/// <summary>
    /// Used to manage the state of records and other operations
	/// </summary>
	public enum EnumObjectState
	{
		/// <summary>
		/// Unchanged is 0, so a record not yet marked reads as unchanged.
		/// </summary>
		Unchanged,
		Added,
		Altered,
		Deleted,
		Unspecified = -1
	}
}
