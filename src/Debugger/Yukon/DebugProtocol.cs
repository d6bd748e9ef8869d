using System.Runtime.CompilerServices;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	/// <summary>
	/// An enum for debugging events.
	/// </summary>
	public enum DebugEventState
	{
		/// <summary>
		/// The order matches the host debug event callbacks.
		/// </summary>
		Initialize,
		BreakAsync,
		NewConnection,
		NewBatch, 
		NewWorker,
		Push,
		PushDynamic,
		Step,
		Pop,
		CloseBatch,
		CloseWorker,
		CloseConnection,
		CallClrFromTsql,
		CallTsqlFromClr,
		ReturnToTsql,
		ReturnToClr,
		Unknown
	}

	/// <summary>
	/// An enum for debug actions happening on the stack.
	/// </summary>
	public enum StackAction
	{
		Push,
		Pop,
		Peek,
		Match,
		Pulse,
		RefreshFrames,
		Clear
	}

	// Delegates that are required for various call backs
	internal delegate void SetWatchTextDelegate(DebugSymbol symbol, string value, uint bid, uint wid, uint nlvl);
	/// <summary>
	/// Called to push, pop or otherwise update the stack view for a debug event; the returned
	/// StackInfo is the result of that action.
	/// </summary>
	internal delegate StackInfo StackActionDelegate(YukonDebugEvent debugEvent, StackInfo info, StackAction action);
}
