namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// Kinds of step the debugger can take
	/// </summary>
	public enum StepType { Continue, StepInto, StepOver, ToReturn }
}
