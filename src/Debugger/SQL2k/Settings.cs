using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Debugger settings and messages.
	/// </summary>
	internal sealed class Settings
	{
		/// <summary>
		/// Message texts are localized on every read; the names keep their spelling because callers
		/// use them.
		/// </summary>
		public static string EceptionOnlyAfterStepComplete
		{
			get { return Global.GetString(typeof(Settings), "This can be called only after event StepComplete was rised");}
		}

		public static string EceptionBreakpointsCantBeSetIfDebuggerIsRunning
		{
			get { return Global.GetString(typeof(Settings), "Breakpoints can't be set if debugger is running.");}
		}

	    public static string EceptionOnlyIfDebuggerFinishedOrNotStarted
		{
			get { return Global.GetString(typeof(Settings), "This can be called only if debugger finished or not started"); }
		}

	    public static string EceptionOnlyAfterInitializing
		{
			get { return Global.GetString(typeof(Settings), "This can be called only after initializing debugger"); }
		}

        public static string EceptionOnlyAfterExecutionFinishedOrStepComplete
        {
            get { return Global.GetString(typeof(Settings), "This can be called only if debugger finished or after completing step"); }
        }
		
		/// <summary>
		/// All members are static; the constructor creates nothing.
		/// </summary>
		public Settings()
		{
		}						
		
        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each StepComplete event is logged
        /// </summary>
        public static bool LogOnStepComplete
		{
			// Debug trace switches are fixed at false, so no trace logging happens unless this
			// code is changed.
			get{return false;}
		}
		
        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each NewSP event is logged
        /// </summary>
		public static bool LogOnNewSP
		{
			get{return false;}
		}

        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each  NewSPID event is logged
        /// </summary>
		public static bool LogOnNewSPID
		{
			get{return false;}
		}
		
        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each CloseSPID event is logged
        /// </summary>
		public static bool LogOnCloseSPID
		{
			get{return false;}
		}
		
        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each DebugStartFunctionResult event is logged
        /// </summary>
		public static bool LogOnDebugStartFunctionResult
		{
			get{return false;}
		}

        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each BreakpointSet event is logged
        /// </summary>
		public static bool LogOnBreakpointSet
		{
			get{return false;}
		}

        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each event except StepComplete, NewSP, NewSPID and CloseSPID is logged
        /// </summary>
        public static bool LogOnDebuggerFunctionPrepareEvents
		{
			get{return false;}
		}

        /// <summary>
        /// For debug purposes; used with debugger trace
        /// If set to true each DebugFinished event is looged
        /// </summary>
		public static bool LogOnDebugFinished
		{
			get{return false;}
		}
				
        /// <summary>
        /// Time for which debugger waits when breakpoint, run to cursor or step over has been set
	    /// </summary>
		public static int StopTimerInterruptionTime
		{
			// The unit is not given in this class; callers decide how 60 is read.
			get{return 60;}
		}		
	}
}
