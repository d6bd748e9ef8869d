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
		/// 9 equals DefaultDataDir | FullTextDefaultDir (1 + 8), so a HasFlag test on either of
		/// those flags is also true for BackupDir.
		/// </summary>
		BackupDir = 9
	}
}
