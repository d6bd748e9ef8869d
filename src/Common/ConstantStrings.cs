namespace Quest.Toad.SqlServer.Common
{
	/// <summary>
	/// Column names shared by the plug-in's list queries and the code that reads their rows; the
	/// editors' ConstStrings exposes them under the same names.
	/// </summary>
	public static class ConstantStrings
	{
		/// <summary>
		/// The object's name.
		/// </summary>
		public const string SqlTrlColumnName_Name = @"Name";

		/// <summary>
		/// The object's id within its list (for example a server group id).
		/// </summary>
		public const string SqlTrlColumnName_Id = @"Id";

		/// <summary>
		/// The id of the row's parent in a hierarchical list.
		/// </summary>
		public const string SqlTrlColumnName_ParentId = @"ParentId";

		public const string SqlTrlColumnName_Description = @"Description";

		/// <summary>
		/// The tree node a row is shown under; added by the list itself, not read from the server.
		/// </summary>
		public const string SqlTrlColumnName_NodeId = @"NodeId";

		public const string SqlTrlColumnName_ServerName = @"ServerName";
	}
}
