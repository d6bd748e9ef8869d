namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// States in which a debugger can be
	/// </summary>
	public enum DebuggerState { BeforeInitializing, Running, WaitingForCommand, Finished, Closed }
}
