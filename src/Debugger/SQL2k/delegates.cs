using System.Data;

namespace  Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// SP_Reverse_Engineer event triggered when the debugger opens debugging against an object
	/// </summary>
	public delegate void OpenObjectDelegate(OpenObjectEventArgs e);

	/// <summary>
	/// SP_Reverse_Engineer event triggered when the debugger logs information
	/// </summary>
	public delegate void ExecutionLoggingDelegate(ExecutionLoggingEventArgs e);

	/// <summary>
	/// SP_Reverse_Engineer event triggered when the debugger is requested to read the resultset from the procedure.
	/// </summary>
	public delegate void ExecutionReadResultset(IDataReader reader);

	/// <summary>
	/// SP_Reverse_Engineer event triggered when the debugger has completed successfully.
	/// </summary>
	public delegate void ExecutionFinishedDelegate(ExecutionFinishedEventArgs e);

	/// <summary>
	/// SP_Reverse_Engineer event triggered when the debugger has completed an execution step.  A need to stop debugger should be an
	/// example of such a step.
	/// </summary>
	public delegate void StepCompleteDelegate(StepCompleteEventArgs e);
}
