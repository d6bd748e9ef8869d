using System;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	/// <summary>
	/// These are bit flags, so values can be combined with bitwise OR and tested with HasFlag.
	/// </summary>
	[Flags]
	public enum EnumServerPathes
	{
		None = 0,
		DefaultDataDir = 1,
		DefaultLogDir = 2,
		DefaultErrorLogDir = 4,
		FullTextDefaultDir = 8,
		/// <summary>
		/// 16 is a distinct bit, so BackupDir can be combined with and told apart from the other flags.
		/// </summary>
		BackupDir = 16
	}
}
