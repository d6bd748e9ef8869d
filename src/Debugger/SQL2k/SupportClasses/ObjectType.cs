namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// Three primary types of objects that can be debugged
	/// </summary>
	public enum ObjectType { StoredProcedure, Function, Trigger, MultiStatementFunction }
}
