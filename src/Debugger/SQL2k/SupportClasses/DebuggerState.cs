namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// States in which a debugger can be
	/// </summary>
	public enum DebuggerState { NotStarted, Running, WaitingForCommand, Finished, Closed }
}
