namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// Kinds of variables shown by the debugger
	/// </summary>
	public enum VariableType { LocalVariable, Parameter, GlobalVariable }
}
