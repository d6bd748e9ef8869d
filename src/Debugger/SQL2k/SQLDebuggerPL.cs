/*
 * Runs a T-SQL debugging session on SQL Server. It wires the COM host (HostClass) and the debugger
 * client (cl) callbacks for new SPIDs, opened objects and completed steps to this class's public
 * events. Start initializes the client and then, on a worker thread, turns debugging on with
 * sp_sdidebug. Once that setup and the host's new-SPID callback have both happened, another thread
 * runs the debuggee command inside a transaction and logs each result set as text. Step callbacks
 * set WaitingForCommand, which Continue, breakpoint changes, variable reads and StopDebug require.
 * OnExecutionFinished then moves to Finished or restarts, and m_doneLock lets StopDebug block
 * until that happens.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using SDICLNTLib;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using Quest.Toad.Plugin;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	public sealed class SQLDebuggerPL : IDisposable
	{
		/// <summary>
		/// When set, StartDebugFunction gives the open data reader to this delegate instead of
		/// formatting the rows itself.
		/// </summary>
		private ExecutionReadResultset executionReadResultset;

		private SQLDebuggerHost HostClass;
		private SqlDebuggerClass cl;
		private ObjectType m_ObjectType;
		private string m_ServerName;
		private string m_DatabaseName;
		private string m_CommandText;
		private SqlConnection con;
		/// <summary>
		/// Set on the StartInThread worker thread; StartDebugFunctionEvent requires both this and
		/// OnNewSpidOccurs before it runs the command, then resets both.
		/// </summary>
		private bool StartDebugFunctionsCompleted;
		/// <summary>
		/// Set by the host's new-SPID callback; it pairs with StartDebugFunctionsCompleted.
		/// </summary>
		private bool OnNewSpidOccurs;
		private bool rawCommand;
		private DebuggerState m_DebuggerState;
		private string m_RemoteServerName;
		private bool m_Trusted;
		private string m_Login;
		private string m_Password;
		private string m_ExecutionString;
		/// <summary>
		/// StopDebug sets this so rows and the return value produced while the command runs to its
		/// end are not logged; StartDebugFunction resets it to false at the start of each run.
		/// </summary>
		private bool DontSendCommamdResult;
		/// <summary>
		/// Restart sets this when it stops a paused session; OnExecutionFinished consumes it and
		/// calls m_Restart instead of raising ExecutionFinished.
		/// </summary>
		private bool m_Restarting;
		/// <summary>
		/// StartInThread sets this for each run; the first completed step pushes every stored
		/// breakpoint to the server and then clears it.
		/// </summary>
		private bool m_NeedToSetBreakPoints;
		/// <summary>
		/// Created by StopDebug as a timeout while it waits; OnExecutionFinished stops it and sets
		/// it to null.
		/// </summary>
		private System.Timers.Timer OnStopTimer;
		/// <summary>
		/// A 15-second guard that expires if only one of the two start signals arrives.
		/// </summary>
		private System.Timers.Timer OnNewSpidTimer;

		/// <summary>
		/// Setter
		/// </summary>
		public void SetExectionReadResultset(ExecutionReadResultset resultSet)
		{
			executionReadResultset = resultSet;
		}

		public event ExecutionLoggingDelegate ExecutionLogging;
		private void OnInfoMessageEvent(ExecutionLoggingEventArgs e)
		{
			if(ExecutionLogging != null)
				ExecutionLogging(e);
		}

		public event OpenObjectDelegate OpenObject;
		private void OnOpenObjectEvent(OpenObjectEventArgs a)
		{
			if(OpenObject != null)
                OpenObject(a);
		}

		public event StepCompleteDelegate StepComplete;
		private void OnStepCompleteEvent(StepCompleteEventArgs a)
		{
			if(StepComplete != null)
                StepComplete(a);
		}

		public event ExecutionFinishedDelegate ExecutionFinished;
		/// <summary>
		/// A second call while the state is already Finished is only logged, so a timeout and a
		/// normal end do not both raise ExecutionFinished. Otherwise the method clears the current
		/// line of every stacked object and then either restarts or finishes. In both cases it
		/// pulses m_doneLock so a StopDebug blocked in Monitor.Wait can return.
		/// </summary>
		private void OnExecutionFinished(ExecutionFinishedEventArgs a)
		{
            if (m_DebuggerState != DebuggerState.Finished)
            {
                if (OnStopTimer != null)
                {
                    OnStopTimer.Stop();
                    OnStopTimer = null;
                }

                lock (m_Procedures)
                {
                    foreach (DebuggingObject Obj in m_Procedures)
                        Obj.SetCurrentLine(-1);
                }

                if (m_Restarting)
                {
                    m_Restarting = false;
                    m_Restart();
                }
                else
                {
                    m_DebuggerState = DebuggerState.Finished;

                    if (ExecutionFinished != null)
                        ExecutionFinished(a);
                }

                lock (m_doneLock)
                {
                    Monitor.Pulse(m_doneLock);
                }
            }
            else
                OnInfoMessageEvent(new ExecutionLoggingEventArgs("OnExecutionFinished has already occured, ignoring"));
		}

		public DebuggerState DebuggerState { get { return m_DebuggerState; } }

		public bool RawCommand { get { return rawCommand; } set { rawCommand = value; } }

		/// <summary>
		/// Defaults to true; when StartDebugFunction ends, this chooses between rolling back and
		/// committing the transaction that wrapped the debuggee command.
		/// </summary>
		public bool Rollback
		{
			get { return m_Rollback; }
			set { m_Rollback = value; }
		}

		private bool m_Rollback = true;
		/// <summary>
		/// Mirrors the server call stack as DebuggingObject entries, with the list index equal to
		/// the nesting level. HostClass_OpenObject appends to it, HostClass_StepComplete trims it
		/// and m_Restart clears it, each under a lock on the list.
		/// </summary>
		private ArrayList m_Procedures = new ArrayList();
		private object m_doneLock = new object();

		/// <summary>
		/// Keyed by object ID; each value is an ArrayList of Breakpoint. The stored lines are
		/// 0-based, and m_SetBreakPoint adds 1 when sending them to the server.
		/// </summary>
		private BreakpointsCollection m_BreakpointsCollection = new BreakpointsCollection();
		#region Constructor
		/// <summary>
		/// A failure creating either COM object is rethrown as MissedLibraryException.
		/// FireInfoMessageEventOnUserErrors makes low-severity user errors arrive through
		/// InfoMessage instead of as exceptions. The credentials are only stored here; Start uses
		/// them.
		/// </summary>
		public SQLDebuggerPL(string ServerName, bool Trusted, string Login, string Password)
		{
			try
			{
				HostClass = new SQLDebuggerHost();
				cl = new SqlDebuggerClass();
			}
			catch(Exception e)
			{
				throw new MissedLibraryException(e.Message);
			}

			HostClass.UpdateEvent += new ExecutionLoggingDelegate(HostClass_UpdateEvent);
			HostClass.NewStoredProcedure += new OpenObjectDelegate(HostClass_OpenObject);
			HostClass.StepComplete += new StepCompleteDelegate(HostClass_StepComplete);
            HostClass.NewSPIDEvent += new System.EventHandler(HostClass_NewSPIDEvent);


            con = (SqlConnection)ConnectionHelper.GetNewConnection();
			con.InfoMessage += new SqlInfoMessageEventHandler(con_InfoMessage);
			con.FireInfoMessageEventOnUserErrors = true;

			m_RemoteServerName = ServerName;
			m_Trusted = Trusted;
			m_Login = Login;
			m_Password = Password;
		}
		#endregion

		#region Start/Stop/Restart
		/// <summary>
		/// Start method. Non blocking.
		/// </summary>
		public void Start(string DatabaseName, string CommandText, int ObjectID)
		{
			// The helper connection is opened with the stored credentials on every call, before
			// the state check.
			ConnectionHelper.OpenConnection(m_RemoteServerName, m_Trusted, m_Login, m_Password);
			if(m_DebuggerState == DebuggerState.BeforeInitializing)
			{
				// The state changes before Init and the thread start, so a second Start call
				// throws.
				m_DebuggerState = DebuggerState.Running;

                m_ObjectType = ConnectionHelper.GetObjectType(DatabaseName, ObjectID);

                m_DatabaseName = DatabaseName;
				m_CommandText = CommandText;
				HostClass.ProcedureID = ObjectID;

				// The local machine name is passed to sp_sdidebug 'on' together with this process
				// ID.
				m_ServerName = Environment.MachineName;

				// Init must run before the worker thread because it fills m_ExecutionString, which
				// StartInThread puts into the sp_sdidebug call.
				Init();
                Thread thr = Quest.Toad.Plugin.Plugin.CreateThread(new ThreadStart(StartInThread));
                thr.Start();
			}
			else
				throw new Exception(Settings.EceptionOnlyAfterInitializing);
		}


        /// <summary>
        /// Restarts a debugging session
        /// </summary>
		public void Restart()
		{
			// When paused, it sets m_Restarting and calls StopDebug, which blocks until
			// OnExecutionFinished sees the flag and calls m_Restart. When finished, it restarts at
			// once. When running, it only asks the host to stop debug events for the SPID and does
			// not set m_Restarting.
			if(m_DebuggerState == DebuggerState.WaitingForCommand)
			{
				m_Restarting = true;
				StopDebug();
			}
			else if(m_DebuggerState == DebuggerState.Finished)
			{
				m_Restart();
			}
			else if(m_DebuggerState == DebuggerState.Running)
			{
				HostClass.Callback.StopDebugEvents((uint)HostClass.SPID);
			}
			else
				throw new Exception(Settings.EceptionOnlyAfterExecutionFinishedOrStepComplete);
		}

		/// <summary>
		/// Init is not called again, so the new run reuses the client and m_ExecutionString from
		/// the first Start.
		/// </summary>
		private void m_Restart()
		{
			m_DebuggerState = DebuggerState.Running;
			
			lock(m_Procedures)
			{
				m_Procedures.Clear();
			}

            Thread thr = Quest.Toad.Plugin.Plugin.CreateThread(new ThreadStart(StartInThread));
            thr.Start();
		}


		/// <summary>
		/// Runs on its own thread. It prepares the msdb session and registers this process for
		/// debugging. Any failure ends the run through OnExecutionFinished with the exception
		/// message and also logs that message.
		/// </summary>
		private void StartInThread()
		{
			m_NeedToSetBreakPoints = true;
			try
			{
                StartDebugFunctionsCompleted = false;

				if(con.State == ConnectionState.Closed)
					con.Open();

				con.ChangeDatabase("msdb");

				SqlCommand cm = new SqlCommand(@"set arithabort on",	con);
				cm.ExecuteNonQuery();
			
				// A failure to clear the procedure cache is ignored, and setup continues.
				try
				{
					cm = new SqlCommand(@"dbcc freeproccache",	con);
					cm.ExecuteNonQuery();
				}
				catch
				{
				}

				cm		= new SqlCommand(@"exec sp_sdidebug 'LEGACY_ON'",	con);
                cm.ExecuteNonQuery();
			
				cm		= new SqlCommand(@"exec master.dbo.sp_sdidebug 'check', 'mssdi98.dll'",	con);
                cm.ExecuteNonQuery();

                // The process ID fills both {1} slots. For example, machine PC1 and process 4120
                // give "... N'PC1', 4120, 4120, <m_ExecutionString>". The execution string is
                // inserted without quotes, so it must already be a valid T-SQL literal.
                string SPStr = string.Format(@"exec master.dbo.sp_sdidebug 'on', 'mssdi98.dll', N'{0}', {1}, {1}, {2}", m_ServerName, GetProcessID().ToString(), m_ExecutionString);

                cm = new SqlCommand(SPStr, con);
                
                // Adds a return-value parameter whose result is only logged, and only when
                // Settings.LogOnDebugStartFunctionResult is set.
                SqlParameter prm = cm.Parameters.AddWithValue("RetValue", null);
				prm.Direction = ParameterDirection.ReturnValue;

                cm.ExecuteNonQuery();
                
                if (Settings.LogOnDebugStartFunctionResult)
                    OnInfoMessageEvent(new ExecutionLoggingEventArgs("Debug start return value: " + prm.Value));

                // The host's new-SPID callback calls the same StartDebugFunctionEvent. Whichever
                // call comes second sees both flags set and runs the command.
                StartDebugFunctionsCompleted = true;
                StartDebugFunctionEvent();
			}
			catch(Exception e)
			{
                OnExecutionFinished(new ExecutionFinishedEventArgs(e.Message));
                OnInfoMessageEvent(new ExecutionLoggingEventArgs(e.Message));
			}
		}


        /// <summary>
        /// Close a debugging connection
        /// </summary>
        public void Close()
        {
            if (m_DebuggerState == DebuggerState.Finished || m_DebuggerState == DebuggerState.BeforeInitializing)
            {
                try
                {
                    cl.Exit();// important
                }
                catch (Exception ex)
                {
                    OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
                }

                ConnectionHelper.CloseConnection();

                m_DebuggerState = DebuggerState.Closed;
            }
            else
                throw new Exception(Settings.EceptionOnlyIfDebuggerFinishedOrNotStarted);
        }

		/// <summary>
		/// Get global variable
		/// </summary>
		/// <param name="Name">Variable name</param>
		/// <returns>Variable</returns>
		public Variable GetGlobalVariable(string Name)
		{
			Variable Var;
			if(m_DebuggerState == DebuggerState.WaitingForCommand)
			{
				try
				{
					SDICLNTLib._tagMIDL_SYMINFO ret;
					HostClass.Callback.GetGlobalSym((uint)HostClass.SPID, (uint)GetProcessID(), Name, out ret);
					Var = new GlobalVariable(new SymInfoWrapper(ret), VariableType.GlobalVariable);
				}
				catch(Exception ex)
				{
					OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
					throw;
				}
			}
			else
				throw new Exception(Settings.EceptionOnlyAfterStepComplete);

			return Var;
		}

		/// <summary>
		/// Get Debugging objects stack
		/// </summary>
		/// <returns>Debugging objects stack</returns>
		public DebuggingObject[] GetDebuggingObjectCallStackCollection()
		{
			lock(m_Procedures)
			{
				return (DebuggingObject[])m_Procedures.ToArray(typeof(DebuggingObject));
			}
		}

		/// <summary>
		/// Step
		/// </summary>
		public void Continue(StepType Type)
		{
			// The state becomes Running before the host call, so the next HostClass_StepComplete
			// returns it to WaitingForCommand.
			if(m_DebuggerState == DebuggerState.WaitingForCommand)
			{
				m_DebuggerState = DebuggerState.Running;

				try
				{
					// Maps the step types to host modes: Continue to NONE, StepInto to STEP_IN,
					// StepOver to STEP_OVER and ToReturn to STEP_OUT.
					switch(Type)
					{
						case StepType.Continue:
							HostClass.Callback.Continue((uint)HostClass.SPID, tagSTEPMODE.NONE);
							break;
						case StepType.StepInto:
							HostClass.Callback.Continue((uint)HostClass.SPID, tagSTEPMODE.STEP_IN);
							break;
						case StepType.StepOver:
							HostClass.Callback.Continue((uint)HostClass.SPID, tagSTEPMODE.STEP_OVER);
							break;
						case StepType.ToReturn:
							HostClass.Callback.Continue((uint)HostClass.SPID, tagSTEPMODE.STEP_OUT);
							break;
					}
				}
				catch(Exception e)
				{
					OnInfoMessageEvent(new ExecutionLoggingEventArgs(e.Message));
					throw;
				}
			}
			else
				throw new Exception(Settings.EceptionOnlyAfterStepComplete);
		}

		/// <summary>
		/// When paused, this removes the breakpoints on the server but keeps the stored collection.
		/// It suppresses further output and resumes execution, then blocks on m_doneLock until
		/// OnExecutionFinished pulses. When running, it only asks the host to stop debug events and
		/// returns without waiting.
		/// </summary>
		public void StopDebug()
		{
			if(m_DebuggerState == DebuggerState.WaitingForCommand)
			{
                try
                {
                    // This runs while the state is still WaitingForCommand, because
                    // m_SetBreakPoint does nothing in any other state.
                    m_PhisicalyRemoveAllBreakPoints();
                }
                catch
                {
                    //m_PhisicalyRemoveAllBreakPoints() fail is not critical, as DontSendCommamdResult = true
                }

                DontSendCommamdResult = true;
                lock (m_doneLock)
                {
                    Continue(StepType.Continue);

                    // The interval setting is in seconds; for example, 10 becomes 10000 ms. When
                    // it elapses, OnStopTimer_Elapsed forces the host to stop debug events.
                    OnStopTimer = new System.Timers.Timer();
                    OnStopTimer.Interval = Settings.StopTimerInterruptionTime * 1000;
                    OnStopTimer.Start();
                    OnStopTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnStopTimer_Elapsed);

                    // Monitor.Wait releases m_doneLock while it waits, so OnExecutionFinished,
                    // running on another thread, can take the lock and pulse.
                    Monitor.Wait(m_doneLock);
                }
            }
            else if (m_DebuggerState == DebuggerState.Running)
                HostClass.Callback.StopDebugEvents((uint)HostClass.SPID);
            else
                throw new Exception(Settings.EceptionOnlyAfterStepComplete);
        }

        /// <summary>
        /// Variable.NestingLevel is 0-based (EnumSyms stores level minus 1), so 1 is added back.
        /// For example, a local of the outermost object is sent as level 1. Exactly one symbol is
        /// written.
        /// </summary>
        internal void SetVariable(Variable Value)
        {
            SDICLNTLib._tagMIDL_SYMINFO info = Value.Data.Info;
            SDICLNTLib.SYMS symbol = (Value.VariableType == VariableType.LocalVariable) ? SYMS.s_variable : SYMS.s_param;

            HostClass.Callback.SetSyms((uint)HostClass.SPID, (ushort)(Value.NestingLevel + 1), symbol, 1, ref info);
        }

		#endregion

		#region Breakpoint
        /// <summary>
        /// Sends a remove request for every stored breakpoint but leaves the collection unchanged,
        /// so the next run's first step can push the breakpoints again.
        /// </summary>
        private void m_PhisicalyRemoveAllBreakPoints()
        {
            int key;
            lock (m_BreakpointsCollection)
            {
                foreach (object key_loopVariable in m_BreakpointsCollection.Keys)
                {
                    key = (int)key_loopVariable;
                    foreach (Breakpoint Brpoint in m_BreakpointsCollection[key])
                        m_SetBreakPoint(Brpoint.LineNumber, false, Brpoint.DatabaseName, key);
                }
            }
        }


        private void m_SetBreakPoint(int LineNumber, bool SetOrRemove, string DatabaseName, int ProcedureID)
        {
            if (m_DebuggerState == DebuggerState.WaitingForCommand)
            {
                try
                {
                    SDICLNTLib._tagSPINFO BreakpointInfo = new SDICLNTLib._tagSPINFO();
                    BreakpointInfo.m_bstrDBName = DatabaseName;
                    BreakpointInfo.m_idx = (ushort)(LineNumber + 1);
                    BreakpointInfo.m_procid = (uint)ProcedureID;
                    HostClass.Callback.SetBps((uint)HostClass.SPID, SetOrRemove ? 1 : 0, 1, ref BreakpointInfo);
                    if (Settings.LogOnBreakpointSet)
                        OnInfoMessageEvent(new ExecutionLoggingEventArgs("Brakepoint set" + Environment.NewLine));
                }
                catch (Exception ex)
                {
                    OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
                    throw;
                }
            }
        }

        /// <summary>
        /// These overloads only change breakpoints on the server; none of them touches
        /// m_BreakpointsCollection.
        /// </summary>
        internal void SetBreakPoint(int LineNumber, DebuggingObject DebugObject)
		{
			m_SetBreakPoint(LineNumber, true, DebugObject.DatabaseName, DebugObject.ObjectID);
		}

		internal void SetBreakPoint(int LineNumber, string DatabaseName, int ObjectID)
		{
			m_SetBreakPoint(LineNumber, true, DatabaseName, ObjectID);
		}

		internal void RemoveBreakPoint(int LineNumber, DebuggingObject DebugObject)
		{
			m_SetBreakPoint(LineNumber, false, DebugObject.DatabaseName, DebugObject.ObjectID);
		}

		/// <summary>
		/// Removes the breakpoints on the server, which does nothing unless paused, and empties
		/// each stored list while keeping its key.
		/// </summary>
		public void RemoveAllBrakePoints()
		{
            int key;

            lock (m_BreakpointsCollection)
            {
                foreach (object key_loopVariable in m_BreakpointsCollection.Keys)
                {
                    key = (int)key_loopVariable;
                    foreach (Breakpoint Brpoint in m_BreakpointsCollection[key])
                        m_SetBreakPoint(Brpoint.LineNumber, false, Brpoint.DatabaseName, key);
                    m_BreakpointsCollection[key].Clear();
                }
            }
        }

		#endregion


		#region Parameters and variables
		/// <summary>
		/// Server nesting levels are 1-based, so the 0-based level is incremented here;
		/// EnumParameters does the same.
		/// </summary>
		internal Variable[] EnumLocalVariable(int NestingLevel)
		{
			Variable[] ret = EnumSyms(SYMS.s_variable, NestingLevel + 1);
			return ret;
		}
		internal Variable[] EnumParameters(int NestingLevel)
		{
			return EnumSyms(SYMS.s_param, NestingLevel + 1);
		}

        /// <summary>
        /// The host returns a count and a pointer to a block of symbol records, read at a stride of
        /// 276 bytes; for example, record 2 starts at ptrs + 552. Each Variable gets its level
        /// converted back to 0-based and a reference to this class, so it can later call
        /// SetVariable.
        /// </summary>
        private Variable[] EnumSyms(SYMS sym_type, int NestingLevel)
        {
            try
            {
                IntPtr ptrs;
                int PtrCount;
                HostClass.Callback.EnumSyms((uint)HostClass.SPID, (ushort)NestingLevel, sym_type, out PtrCount, out ptrs);
                Variable[] Vars = new Variable[PtrCount];
                for (int i = 0; i < PtrCount; i++)
                {
                    IntPtr currPtr = new IntPtr(((System.IntPtr)ptrs).ToInt64() + (i * 276));
                    SDICLNTLib._tagMIDL_SYMINFO symInfo = (SDICLNTLib._tagMIDL_SYMINFO)Marshal.PtrToStructure(currPtr, typeof(SDICLNTLib._tagMIDL_SYMINFO));
                    Vars[i] = new Variable(new SymInfoWrapper(symInfo), sym_type == SYMS.s_variable ? VariableType.LocalVariable : VariableType.Parameter);
                    Vars[i].NestingLevel = NestingLevel - 1;
                    Vars[i].DebuggerPL = this;
                }
                return Vars;
            }
            catch (Exception e)
            {
                OnInfoMessageEvent(new ExecutionLoggingEventArgs(e.Message));
                throw;
            }
        }


		#endregion

		/// <summary>
		/// Returns the stored list itself, not a copy; the lock covers only the lookup.
		/// </summary>
		internal ArrayList GetBreakPointsCollection(int ObjectID)
		{
			lock(m_BreakpointsCollection)
			{
				return m_BreakpointsCollection[ObjectID];
			}
		}

        #region Events
        /// <summary>
        /// Fires 15 seconds after the first of the two start signals if the second never arrives.
        /// It ends the run with a timeout message.
        /// </summary>
        private void OnNewSpidTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (OnNewSpidTimer != null)
            {
                OnNewSpidTimer.Stop();
                OnNewSpidTimer = null;
            }
            OnExecutionFinished(new ExecutionFinishedEventArgs("Timeout. Start event has not occured"));
            OnInfoMessageEvent(new ExecutionLoggingEventArgs("Timeout. Start event has not occured"));
        }


        /// <summary>
        /// This event fires then OnNewSPID event (host class function) and start debug functions has completed.
        /// Then start another function.
        /// </summary>
        private void StartDebugFunctionEvent()
        {
            if (Settings.LogOnDebuggerFunctionPrepareEvents)
                OnInfoMessageEvent(new ExecutionLoggingEventArgs("StartDebugFunctionEvent: NewSpid " + OnNewSpidOccurs + ", StartDebugFunctions: " + StartDebugFunctionsCompleted));

            if (OnNewSpidTimer == null)
            {
                OnNewSpidTimer = new System.Timers.Timer();
                OnNewSpidTimer.Interval = 15000;
                OnNewSpidTimer.Start();
                OnNewSpidTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnNewSpidTimer_Elapsed);
            }
            else
            {
                OnNewSpidTimer.Stop();
                OnNewSpidTimer = null;
            }

            if (StartDebugFunctionsCompleted && OnNewSpidOccurs)
            {
                Thread thr = Quest.Toad.Plugin.Plugin.CreateThread(new ThreadStart(StartDebugFunction));
                thr.Start();
                OnNewSpidOccurs = false;
                StartDebugFunctionsCompleted = false;
            }
        }

        /// <summary>
        /// Start executing debugge function
        /// </summary>
        private void StartDebugFunction()
        {
            IDataReader Reader = null;
            SqlTransaction tran = null;
            try
            {
                DontSendCommamdResult = false;

                con.ChangeDatabase(this.m_DatabaseName);
                // This handler is added for the run and removed again after the command finishes.
                con.InfoMessage += new SqlInfoMessageEventHandler(con_InfoMessage);
                con.FireInfoMessageEventOnUserErrors = true;

                SqlCommand cm = con.CreateCommand();

                // One transaction covers the whole execution, and the Rollback property decides
                // whether it is rolled back or committed at the end.
                tran = con.BeginTransaction();
                cm.CommandText = "set textsize 65000";
                cm.Transaction = tran;
                cm.ExecuteNonQuery();
                SqlParameter prm = null;

                cm.CommandType = CommandType.Text;

                // Raw commands and triggers run unchanged. A function text such as dbo.f(1)
                // becomes "SELECT dbo.f(1)", and a multi-statement function becomes "SELECT * from
                // dbo.tf(1)".
                if (rawCommand || m_ObjectType == ObjectType.Trigger)
                {
                    cm.CommandText = m_CommandText;
                }
                else if (m_ObjectType == ObjectType.Function)
                {
                    cm.CommandText = string.Format("SELECT {0}", m_CommandText);
                }
                else if (m_ObjectType == ObjectType.MultiStatementFunction)
                {
                    cm.CommandText = string.Format("SELECT * from {0}", m_CommandText);
                }
                else if (m_ObjectType == ObjectType.StoredProcedure)
                {
                    cm.CommandType = CommandType.StoredProcedure;

                    m_CommandText = m_CommandText.Trim();

                    String prm_str;
                    // When the text ends with ']', there are no arguments and it is used as is.
                    // Otherwise the arguments are wrapped in parentheses: "[dbo].[p] 1, 'a'"
                    // becomes "[dbo].[p] (1, 'a')".
                    if (m_CommandText.LastIndexOf("]") != m_CommandText.Length - 1)
                    {
                        prm_str = m_CommandText.Substring(0, m_CommandText.LastIndexOf("] ") + 2);
                        prm_str = prm_str + (String.Format("({0})", m_CommandText.Substring(m_CommandText.IndexOf("] ") + 2)));
                    }
                    else
                        prm_str = m_CommandText;

                    cm.CommandText = prm_str;
                }

                if (m_ObjectType == ObjectType.StoredProcedure)
                {
                    // A return value can only be read after the reader is closed, so it is logged
                    // further down, after Reader.Close.
                    prm = cm.Parameters.Add("RetValue", SqlDbType.Int);
                    prm.Direction = ParameterDirection.ReturnValue;
                }

                // Zero means no command timeout, which a debugged execution needs because it can
                // stay paused at a breakpoint for any length of time.
                cm.CommandTimeout = 0;

                Reader = cm.ExecuteReader();
                if (executionReadResultset != null)
                    executionReadResultset(Reader);
                else
                {
                    bool NextCommandFlag;
                    do
                    {
                        try
                        {
                            // Errors while reading a result set are swallowed, so that set's
                            // output simply stops.
                            if (Reader.Read() && !DontSendCommamdResult)
                            {
                                DataTable dataTable = Reader.GetSchemaTable();

                                Column[] columns = new Column[dataTable.Rows.Count];

                                int i;

                                for (i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    columns[i] = new Column();
                                    columns[i].ColumnName = (string)dataTable.Rows[i]["ColumnName"];
                                    columns[i].Type = (Type)dataTable.Rows[i]["DataType"];
                                    int l;
                                    // Column widths are 12 for int, the reported size for string,
                                    // 26 for DateTime, size plus 2 for byte[] and 16 otherwise,
                                    // but never less than the name length plus 1. For example, a
                                    // string column "Name" of size 3 gets width 5.
                                    if (columns[i].Type == typeof(int))
                                        l = 12;
                                    else if (columns[i].Type == typeof(string))
                                        l = (int)dataTable.Rows[i]["ColumnSize"];
                                    else if (columns[i].Type == typeof(DateTime))
                                        l = 26;
                                    else if (columns[i].Type == typeof(byte[]))
                                        l = (int)dataTable.Rows[i]["ColumnSize"] + 2;
                                    else
                                        l = 16;

                                    if (l < (columns[i].ColumnName.Length + 1))
                                        l = columns[i].ColumnName.Length + 1;

                                    columns[i].RowLength = l;
                                }

                                System.Text.StringBuilder colNames = new System.Text.StringBuilder();
                                System.Text.StringBuilder colSep = new System.Text.StringBuilder();
                                for (i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    // A negative width left-aligns the value; a RowLength of 12
                                    // gives "{0, -12}".
                                    string form = "{0, -" + columns[i].RowLength.ToString() + "}";
                                    colNames.Append(string.Format(form, columns[i].ColumnName));

                                    // Each separator is RowLength minus 1 dashes followed by a
                                    // space, so it lines up under the padded header.
                                    for (int c = 0; c < (columns[i].RowLength - 1); c++)
                                        colSep.Append('-');
                                    colSep.Append(' ');
                                }

                                OnInfoMessageEvent(new ExecutionLoggingEventArgs(colNames.ToString()));
                                OnInfoMessageEvent(new ExecutionLoggingEventArgs(colSep.ToString()));
                                do
                                {
                                    System.Text.StringBuilder allcols = new System.Text.StringBuilder(string.Empty);
                                    for (i = 0; i < Reader.FieldCount; i++)
                                    {
                                        int rowLength = columns[i].RowLength;

                                        string str;
                                        try
                                        {
                                            // Any exception from GetString, including one for a
                                            // DBNull value, shows the cell as NULL. For byte[]
                                            // columns, trailing '0' characters are trimmed and the
                                            // text is prefixed with 0x.
                                            str = Reader.GetString(i);

                                            if (columns[i].Type == typeof(byte[]))
                                                str = "0x" + str.TrimEnd(new char[] { '0' });
                                        }
                                        catch
                                        {
                                            str = "NULL";
                                        }

                                        // Padding never truncates, so a value longer than its
                                        // width gets an extra space to stay separate from the next
                                        // column.
                                        if (str.Length > rowLength)
                                            str += " ";

                                        string form = "{0, -" + rowLength.ToString() + "}";
                                        allcols.Append(string.Format(form, str));
                                    }
                                    if (!DontSendCommamdResult)
                                    {
                                        OnInfoMessageEvent(new ExecutionLoggingEventArgs(allcols.ToString()));
                                    }
                                }
                                while (Reader.Read());
                            }
                        }
                        catch
                        { }

                        // The flag is preset to true, so an exception from NextResult is logged
                        // and the loop goes on.
                        NextCommandFlag = true;
                        try
                        {
                            NextCommandFlag = Reader.NextResult();
                        }
                        catch (Exception e)
                        {
                            OnInfoMessageEvent(new ExecutionLoggingEventArgs(e.Message));
                        }
                    }
                    while (NextCommandFlag);
                }

                Reader.Close();
                Reader = null;
                if (Settings.LogOnDebugFinished)
                    OnInfoMessageEvent(new ExecutionLoggingEventArgs("Procedure execution finished"));

                if (prm != null)
                {
                    if (!DontSendCommamdResult)
                        OnInfoMessageEvent(new ExecutionLoggingEventArgs("RETURN VALUE", prm.Value == null ? null : prm.Value.ToString()));
                }

                // After the transaction ends, debugging is switched off with sp_sdidebug 'off'. A
                // failure in either step is ignored.
                try
                {
                    if (m_Rollback == true)
                        tran.Rollback();
                    else
                        tran.Commit();

                    cm = new SqlCommand(@"exec master.dbo.sp_sdidebug 'off'", con);
                    cm.ExecuteNonQuery();

                    if (Settings.LogOnDebugFinished)
                        OnInfoMessageEvent(new ExecutionLoggingEventArgs("Debug OFF"));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // On failure, the reader is closed and the transaction ended by the same Rollback
                // rule, but sp_sdidebug 'off' is not sent on this path.
                if (Reader != null)
                    Reader.Close();

                if (tran != null)
                {
                    try
                    {
                        if (m_Rollback == true)
                            tran.Rollback();
                        else
                            tran.Commit();
                    }
                    catch
                    {
                    }
                }

                OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
            }

            con.InfoMessage -= new SqlInfoMessageEventHandler(con_InfoMessage);

            OnExecutionFinished(new ExecutionFinishedEventArgs());
        }

        /// <summary>
        /// An error from cl.Init is only logged. When GetSdiString throws, m_ExecutionString is set
        /// to a fixed binary literal so that StartInThread can still build its call.
        /// </summary>
        private void Init()
        {
            try
            {
                cl.Init(HostClass);// hosting engine start
            }
            catch (Exception ex)
            {
                OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
            }

            try
            {
                cl.GetSdiString(out m_ExecutionString);
            }
            catch
            {
                m_ExecutionString = "0x7b43333637323943362d363541422d346136662d384239362d3533464639344533413844327d0000";
            }
        }

		/// <summary>
		/// The ID of this process is passed to sp_sdidebug 'on' and to GetGlobalSym.
		/// </summary>
		private int GetProcessID()
		{
			System.Diagnostics.Process myProcess = System.Diagnostics.Process.GetCurrentProcess();
			return myProcess.Id;
		}

		/// <summary>
		/// Forwards an info message to ExecutionLogging only when its Errors collection is not
		/// empty.
		/// </summary>
		private void con_InfoMessage(object sender, SqlInfoMessageEventArgs e)
		{
			if(e.Errors.Count > 0)
				OnInfoMessageEvent(new ExecutionLoggingEventArgs(e.Message));
		}

		private void HostClass_UpdateEvent(ExecutionLoggingEventArgs e)
		{
			OnInfoMessageEvent(e);
		}

		/// <summary>
		/// The host reports breakable lines as 1-based, and they are shifted to 0-based: [3, 7]
		/// becomes [2, 6]. The object's nesting level is the stack size before it is added, so the
		/// first object gets 0.
		/// </summary>
		private void HostClass_OpenObject(OpenObjectEventArgs e)
		{
			DebuggingObject dbo = ConnectionHelper.GetDebuggingObjectInfo(e.DatabaseName, e.ObjectID);
			for(int i = 0; i < e.BreakableLines.Length; i++)
				e.BreakableLines[i] = e.BreakableLines[i] - 1;

			dbo.SetBrakeableLines(e.BreakableLines);

			lock(m_Procedures)
			{
				dbo.DebuggerPL = this;
				dbo.SetNestingLevel(m_Procedures.Count);
				dbo.SetDatabaseName(e.DatabaseName);

				m_Procedures.Add(dbo);
			}

			e.SetDebuggingObject(dbo);

			OnOpenObjectEvent(e);
		}

		/// <summary>
		/// Reads the server call-stack depth and drops the deeper entries that execution has left.
		/// For example, with 3 stacked objects and a depth of 2, the third has its line cleared and
		/// is removed. The top entry then becomes the step's object, and its 1-based line is stored
		/// 0-based.
		/// </summary>
		private void HostClass_StepComplete(StepCompleteEventArgs e)
		{
			try
			{
				IntPtr ptrs;
				int PtrCount;
				HostClass.Callback.GetCallstack((uint)HostClass.SPID, out PtrCount, out ptrs);
                lock (m_Procedures)
                {
                    if (PtrCount < m_Procedures.Count)
                    {
                        for (int prcIdex = PtrCount; prcIdex < m_Procedures.Count; prcIdex++)
                            ((m_Procedures[prcIdex] as DebuggingObject)).SetCurrentLine(-1);
                        m_Procedures.RemoveRange(PtrCount, m_Procedures.Count - PtrCount);
                    }
                }
			}
			catch(Exception ex)
			{
				OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message));
			}

			lock(m_Procedures)
			{
				e.SetDebuggingObject((DebuggingObject)m_Procedures[m_Procedures.Count - 1]);
			}

			e.DebuggingObject.SetCurrentLine(e.CurrentLine - 1);

			// The state must be WaitingForCommand before Continue and the breakpoint calls below,
			// because both check for it.
			m_DebuggerState = DebuggerState.WaitingForCommand;

			// Execution steps out of encrypted objects automatically, and no StepComplete event is
			// raised for them.
			if(e.DebuggingObject.ObjectEncrypted)
			{
				Continue(StepType.ToReturn);
				OnInfoMessageEvent(new ExecutionLoggingEventArgs("Object encrypted: " + e.DebuggingObject.ObjectName));
				return;
			}

			// Only the first step of each run re-sends the stored breakpoints, because
			// StartInThread sets this flag again for every run.
			if(m_NeedToSetBreakPoints)
			{
				lock(m_BreakpointsCollection)
				{
                    foreach (object breakpoint_loopVariable in m_BreakpointsCollection.Keys)
                    {
                        int ID = (int) breakpoint_loopVariable;
                        ArrayList Breakpoints = m_BreakpointsCollection[ID];
                        lock (Breakpoints)
                        {
                            foreach (Breakpoint Brpoint in Breakpoints)
                                this.SetBreakPoint(Brpoint.LineNumber, Brpoint.DatabaseName, ID);
                        }
                    }
                }
                m_NeedToSetBreakPoints = false;
			}

			OnStepCompleteEvent(e);
		}

        /// <summary>
        /// Records the new SPID and tries to start the command; an exception is logged instead of
        /// being thrown back into the host.
        /// </summary>
        private void HostClass_NewSPIDEvent(object sender, EventArgs e)
        {
            try
            {
                OnNewSpidOccurs = true;
                StartDebugFunctionEvent();
            }
            catch (Exception ex)
            {
                OnInfoMessageEvent(new ExecutionLoggingEventArgs(ex.Message)); 
            }
        }

        /// <summary>
        /// After StopDebug's timeout, this forces the host to stop debug events for the SPID and
        /// stops the timer; OnExecutionFinished later sets the timer to null.
        /// </summary>
        private void OnStopTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            HostClass.Callback.StopDebugEvents((uint)HostClass.SPID);
            OnStopTimer.Stop();
            OnInfoMessageEvent(new ExecutionLoggingEventArgs("Timeout. Debug process interruption"));
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears the four public events so no later callbacks reach subscribers, then disposes the
        /// host. The client and the connection are not released here.
        /// </summary>
        public void Dispose()
        {
            ExecutionLogging = null;
            OpenObject = null;
            StepComplete = null;
            ExecutionFinished = null;

            if (HostClass != null)
                HostClass.Dispose();
        }

        #endregion
    }
}
