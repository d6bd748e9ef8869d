using System;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Raised when the debugging COM libraries can't be created, i.e. they are missing or not
	/// registered on this machine. The message is that of the original failure.
	/// </summary>
	public sealed class MissedLibraryException : Exception
	{
		public MissedLibraryException(string message)
			: base(message)
		{
		}
	}
}
