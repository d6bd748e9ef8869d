using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Debugger;
using Quest.Toad.Exceptions;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Util.Iterators;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	/// <summary>
	/// The debug callback interface.
	/// </summary>
	public sealed class YukonDebugClient : IHostDebugDebuggerInstance
	{
		/// <summary>
		/// The YukonDebugClient's COMCache.
		/// </summary>
		internal static COMCache COMCache = new COMCache();

		/// <summary>
		/// Names of global variables.
		/// </summary>
		private static string[] globalVariables = new string[]
		{
			"@@CONNECTIONS", "@@CPU_BUSY", "@@CURSOR_ROWS", "@@DATEFIRST", "@@DBTS", "@@ERROR", "@@FETCH_STATUS",
			"@@IDENTITY", "@@IDLE", "@@IO_BUSY", "@@LANGID", "@@LANGUAGE", "@@LOCK_TIMEOUT", "@@MAX_CONNECTIONS",
			"@@MAX_PRECISION", "@@NESTLEVEL", "@@OPTIONS", "@@PACK_RECEIVED", "@@PACK_SENT", "@@PACKET_ERRORS",
			"@@PROCID", "@@REMSERVER", "@@ROWCOUNT", "@@SERVERNAME", "@@SERVICENAME", "@@SPID", "@@TEXTSIZE"
			,
			"@@TIMETICKS", "@@TOTAL_ERRORS", "@@TOTAL_READ", "@@TOTAL_WRITE", "@@TRANCOUNT", "@@VERSION"
		};

		/// <summary>
		/// Makes string containing error information.
		/// </summary>
		/// <param name="title">Some title. Format: {0};</param>
		/// <param name="hRes">Exception code.</param>
		private static void ShowLastError(string title, int hRes)
		{
			string message = Global.GetString(typeof(YukonDebugClient), "{0} returned unknown COM error code 0x{1:x}", title, hRes);
			switch( (uint)hRes )
			{
				case 0x80004003: // Pointer access violation/null pointer.
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Pointer access violation/null pointer exception."), hRes);
					break;
				case 0x80070005: // Access denied
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Access denied.\\r\\nYou may need to configure user DCOM privileges on Server or Client."), hRes);
					break;
				case 0x80040154: // Class not registered.
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Class not registered.{0}", Global.GetString(typeof(YukonDebugClient), "\\nSQL Server 2005 client may not be properly installed.")), hRes);
					break;
				case 0x80040155: // Interface not registered.
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Interface not registered.{0}", Global.GetString(typeof(YukonDebugClient), "\\nSQL Server 2005 client may not be properly installed.")), hRes);
					break;
				case 0x80040112: // Class not licensed.
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Class not licensed.{0}", Global.GetString(typeof(YukonDebugClient), "\\nSQL Server 2005 client may not be properly installed.")), hRes);
					break;
				case 0x80004005: // Unspecified error.
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Unspecified error."), hRes);
					break;
				case 0x80040156: // Threading model entry point is invalid
					message = Strings.GetLocalizedName("{0} returned error {1} (0x{2:x})", title, Global.GetString(typeof(YukonDebugClient), "Threading model entry point is invalid."), hRes);
					break;
			}
			throw new InformationException(SystemIcons.Error, message, "Debugger\\Debugger.htm");
		}

		#region Fields

		private const int S_OK = 0;

		private static int clientId;

		private object clientSynch = new object();
		private object activeWaitObject = new object();

		internal int ClientId;

		internal YukonDebugProvider Provider;
		private Connection connection;
		private string clientMachine;
		private uint clientPid;

		private Hashtable globalWatchValues = new Hashtable();

		private IHostDebugServerInstance serverInstance;
		private uint serverCookie;
		private uint serverPid;

		// Active information used to track state while execution is paused.
		// This state changes on every push/pop event.
		// This state exists on the processing thread and can only be accessed
		// using the marshalling interfaces.
		private Hashtable activeTable;
		private Stack<StackInfo> activeStack;
		private YukonDebugEvent activeEvent;
		private ServerInfo activeServer;

		#endregion

		/// <summary>
		/// Used to turn the marshalled interface blob returned by sp_enable_sql_debug back into a
		/// live COM proxy; the stream must be positioned at the start of the blob.
		/// </summary>
		[DllImport("ole32.dll", EntryPoint = "CoUnmarshalInterface")]
		private static extern int CoUnmarshalInterface(IStream pStream, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppValue);

		/// <summary>
		/// fDeleteOnRelease is passed as true, so once the stream exists its release frees the
		/// HGLOBAL, and the caller must not free it as well.
		/// </summary>
		[DllImport("Ole32.dll", EntryPoint = "CreateStreamOnHGlobal", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out IStream ppStream);

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="provider">The debug provider.</param>
		public YukonDebugClient(Connection connection, YukonDebugProvider provider)
		{
			this.ClientId = clientId++;
			YukonTrace.Write("Client  >Constructor {0}", this.ClientId);

			this.connection = connection;
			this.clientMachine = Environment.MachineName;
			this.Provider = provider;
		}

		#region Debug COM Callbacks

		/// <summary>
		/// COM entry point for getting stack inforamtion.
		/// </summary>
		/// <param name="debugEvent">Some event.</param>
		/// <param name="info">Some info.</param>
		/// <param name="action">The action.</param>
		public StackInfo StackActionHandler(YukonDebugEvent debugEvent, StackInfo info, StackAction action)
		{
			// Locks are taken in the order clientSynch, activeTable, stack. Other methods take
			// clientSynch and then activeTable, and changing this order risks deadlock.
			lock( this.clientSynch )
			{
				lock( this.activeTable )
				{
					try
					{
						// A per-server-process stack is created the first time an event for that
						// process arrives. When no event is given, the call applies to the
						// currently active event. This is how the client's own Peek calls pass
						// null.
						if( debugEvent != null && !this.activeTable.ContainsKey(debugEvent.ServerProcessId) )
							this.activeTable.Add(debugEvent.ServerProcessId, new Stack<StackInfo>());
						else if( debugEvent == null )
							debugEvent = this.activeEvent;
						if( debugEvent != null )
						{
							Stack<StackInfo> stack = (Stack<StackInfo>)this.activeTable[debugEvent.ServerProcessId];
							lock( stack )
							{
								YukonTrace.Write("Client  >StackActionHandler info:{0}, action:{1}",info,action);

								switch( action )
								{
									case StackAction.Peek:
									{
										if( stack.Count == 0 )
											return null;
										StackInfo tempInfo = stack.Peek();
										// If the caller passes a frame, the top frame is returned
										// only when its Prid matches. Otherwise the caller's own
										// object comes back unchanged.
										return info == null || info.Prid == tempInfo.Prid ? tempInfo : info;
									}
									case StackAction.Pop:
									{
										// A Pop whose Push was skipped (no object registered)
										// finds the stack empty and gives null.
										if( stack.Count == 0 )
											return null;
										StackInfo tempInfo = stack.Pop();
										// Once the last frame of the active event is popped,
										// execution is no longer paused. Clearing activeEvent
										// makes the GetStack* waits block until the next break.
										if( stack.Count == 0 && debugEvent != null && debugEvent == this.activeEvent )
											this.activeEvent = null;
										return tempInfo;
									}
									case StackAction.RefreshFrames:
									{
										// Invalidate all frames and refresh values.
										foreach( StackInfo stackInfo in stack )
											stackInfo.RefreshParameters = stackInfo.RefreshVariables = true;
										break;
									}
									case StackAction.Push:
									{
										if( info != null )
											stack.Push(info);
										return info;
									}
									case StackAction.Match:
									{
										if( info != null )
										{
											foreach( StackInfo tempInfo in stack )
											{
												// A frame is identified by all four of bid, wid,
												// prid and nlvl together. Any one of them alone can
												// repeat across nested calls.
												if( tempInfo.Bid == info.Bid && tempInfo.Wid == info.Wid && tempInfo.Prid == info.Prid && tempInfo.Nlvl == info.Nlvl )
													return tempInfo;
											}
										}
										return null;
									}
									case StackAction.Pulse:
									{
										// Signal that break has occurred.
										this.activeEvent = debugEvent;
										this.activeStack = stack;
										this.globalWatchValues.Clear();
										lock( this.activeWaitObject ) Monitor.PulseAll(this.activeWaitObject);
										break;
									}
								} //switch
							} //stack
						} //if( debugEvent != null )
					}
					finally
					{
						// The finally block always pulses activeTable, including after early
						// returns. This releases SetWatchTextValue, which waits on activeTable for
						// activeStack to be set.
						Monitor.Pulse(this.activeTable);
					}
				} //activeTable
			}
			return null;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or sets the connection.
		/// </summary>
		/// <value>
		/// The connection.
		/// </value>
		/// <remarks>
		/// This property needs to be on the main thread and usually is not accessed on the processing thread.
		/// </remarks>
		public Connection Connection
		{
			get
			{
				return this.connection;
			}
			set
			{
				this.connection = value;
			}
		}

		/// <summary>
		/// Gets all the lines contained in the code of the given procedure.
		/// </summary>
		/// <param name="objectId">The proc id.</param>
		/// <param name="offset">The line offset.</param>
		/// <returns>All lines contained in the code.</returns>
		public int[] GetLines(uint objectId, int offset)
		{
			YukonTrace.Write("Client  >GetLines  objectId:{0}", objectId);
			StackInfo frame = GetStackWait(objectId);
			lock( this.clientSynch )
			{
				if( frame == null )
					return new int[0];

				// Determine lines being used.
				int[] lines = new int[frame.SpanCount];
				DebugSpan[] spans = frame.GetSpans();
				int i = 0;
				foreach( DebugSpan span in spans )
				{
					// Server span lines are 1-based and editor lines are 0-based, so 1 is
					// subtracted. An offset then shifts lines at or after it; for example, span
					// line 12 with offset 3 becomes 11, then 8.
					lines[i++] = (int)span.line - 1;
					if( offset != 0 && lines[i - 1] >= offset ) lines[i - 1] -= offset;
					YukonTrace.Write("Client  >  prid:{0}, span.line:{1}", objectId, span.line);
				}
				return lines;
			}
		}

		/// <summary>
		/// Sets the given breakpoint.
		/// </summary>
		/// <param name="location">The location.</param>
		/// <param name="enabled">if set to <c>true</c> breakpoint is enabled.</param>
		public bool SetBreakpoint(CodeLocation location, bool enabled)
		{
			YukonTrace.Write("Client  >SetBreakpoint  location:{0}, enabled:{1}",location, enabled);

			// Lookup the proc id for the given code trl.
			uint objectId = Provider.FindIdForTrl(location.CodeTrl);
			if( objectId == 0 )
				return false; // The procedure is not compiled.

			// Get the stack frame.
			// This will block if executing.
			StackInfo info = GetStack(objectId);
			if( info == null )
				return false; // The procedure was not found on the stack.

			lock( this.clientSynch )
			{

				// Create location collection and set the breakpoitns.
				List<CodeLocation> locations = new List<CodeLocation>();
				locations.Add(location);
				return SetBreakpoints(locations, info, enabled);
			}
		}

		/// <summary>
		/// Set the collection of breakpoints.
		/// </summary>
		/// <param name="locations">The code locations to break at.</param>
		/// <param name="info">The stack frame.</param>
		/// <param name="enabled">The enabled state.</param>
		public bool SetBreakpoints(List<CodeLocation> locations, StackInfo info, bool enabled)
		{
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >SetBreakpoints info:{0}, enabled:{1}", info, enabled);

				// Breakpoints are only sent while paused in a Step, Push or PushDynamic state,
				// because the server call goes through the active event's HostDebug.
				if( this.activeEvent == null )
					return false;
				if( this.activeEvent.State != DebugEventState.Step &&
					 this.activeEvent.State != DebugEventState.Push &&
					 this.activeEvent.State != DebugEventState.PushDynamic )
					return false;
				// Set the breakpoints.
				if( locations == null || locations.Count == 0 )
					return false;
				// Dynamic (batch) frames are addressed by bid, wid and nlvl. Procedure frames
				// further down are addressed by prid and dbid. The two use different structs sent
				// through separate SendBreaks overloads.
				if( info.IsDynamic )
				{
					List<DebugBatchStatement> breakpoints = new List<DebugBatchStatement>();
					foreach( CodeLocation location in locations )
					{
						int offset = Provider.GetOffsetForTrl(location.CodeTrl);
						new TrlParser(location.CodeTrl);
						DebugSpan[] spans = info.GetSpans();
						foreach( DebugSpan span in spans )
						{
							// The match inverts the conversion in GetLines: editor line + 1 +
							// offset equals the server span line. Only the first span on that line
							// is used, and locations with no matching span are dropped silently.
							if( (int)span.line == location.Line + 1 + offset )
							{
								DebugBatchStatement breakpoint = new DebugBatchStatement();
								breakpoint.bid = info.Bid;
								breakpoint.wid = info.Wid;
								breakpoint.nlvl = info.Nlvl;
								breakpoint.isDynamic = info.IsDynamic; 
								breakpoint.span = span;
								breakpoints.Add(breakpoint);
								break;
							} //if( (int)span.line == location.Line + 1 + offset )
						} //foreach( DebugSpan span in spans )
					} //foreach( CodeLocation location in locations )

					DebugBatchStatement[] breakPointsArray = breakpoints.ToArray();
					if( breakPointsArray.Length > 0 )
						SendBreaks(breakPointsArray, breakPointsArray.Length, enabled);
					// The return value is true only if at least one location resolved to a span.
					// It does not reflect whether the server accepted the breakpoints.
					return breakPointsArray.Length > 0;
				} //if( info.IsDynamic )

				// Create breakpoint collection.
				List<DebugProcStatement> procBreakpoints = new List<DebugProcStatement>();
				foreach( CodeLocation location in locations )
				{
					int offset = Provider.GetOffsetForTrl(location.CodeTrl);
					TrlParser parser = new TrlParser(location.CodeTrl);
					DebugSpan[] spans = info.GetSpans();
					foreach( DebugSpan span in spans )
					{
						if( (int)span.line == location.Line + 1 + offset )
						{
							DebugProcStatement breakpoint = new DebugProcStatement();
							breakpoint.span = span;
							breakpoint.IsDynamic = info.IsDynamic;
							breakpoint.prid = info.Prid;
							breakpoint.Database = parser.Schema;
							breakpoint.dbid = info.Dbid;
							procBreakpoints.Add(breakpoint);
							break;
						} //if( (int)span.line == location.Line + 1 + offset )
					} //foreach( DebugSpan span in spans )
				} //foreach( CodeLocation location in locations )
				DebugProcStatement[] breakpointsArray = procBreakpoints.ToArray();
				if( breakpointsArray.Length > 0 )
					SendBreaks(breakpointsArray, breakpointsArray.Length, enabled);
				return breakpointsArray.Length > 0;
			}
		}

		/// <summary>
		/// Sends breakpoints for a procedure.
		/// </summary>
		/// <param name="breakpoints">The breakpoints.</param>
		/// <param name="count">The count.</param>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		private void SendBreaks(DebugProcStatement[] breakpoints, int count, bool enabled)
		{
			YukonTrace.Write("Client  >SendBreaks  count:{0}, enabled:{0}", count, enabled);

			// The structs are packed back to back in one unmanaged block, so the server reads
			// count contiguous elements. The block is freed after the call returns, so the server
			// must copy what it needs.
			int size = Marshal.SizeOf(typeof(DebugProcStatement));
			IntPtr cBreaks = Marshal.AllocHGlobal(size * count);

			try
			{
				for( int i = 0; i < count; ++i )
				{
					Marshal.StructureToPtr(breakpoints[i], new IntPtr(cBreaks.ToInt64() + size * i), false);

					YukonTrace.Write("Client  >  prid:{0}, span.line:{1}", breakpoints[i].prid, breakpoints[i].span.line);
				}
				this.activeEvent.HostDebug.SetBreakpoints(enabled, count, cBreaks);
			}
			finally
			{
				Marshal.FreeHGlobal(cBreaks);
			}
		}

		/// <summary>
		/// Sends breakpoints for a batch.
		/// </summary>
		/// <param name="breakpoints">The breakpoints.</param>
		/// <param name="count">The count.</param>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		private void SendBreaks(DebugBatchStatement[] breakpoints, int count, bool enabled)
		{
			YukonTrace.Write("Client  >SendBreaks  count:{0}, enabled:{0}", count, enabled);

			int size = Marshal.SizeOf(typeof(DebugBatchStatement));
			IntPtr cBreaks = Marshal.AllocHGlobal(size * count);

			try
			{
				for( int i = 0; i < count; ++i )
				{
					Marshal.StructureToPtr(breakpoints[i], new IntPtr(cBreaks.ToInt64() + size * i), false);

					YukonTrace.Write("Client  >  bid:{0}, span.line:{1}", breakpoints[i].bid, breakpoints[i].span.line);
				}
				this.activeEvent.HostDebug.SetBreakpoints(enabled, count, cBreaks);
			}
			finally
			{
				Marshal.FreeHGlobal(cBreaks);
			}
		}
		/// <summary>
		/// Instructs the debugger to resume execution of the process.
		/// Execution will terminate at the next break encountered.
		/// </summary>
		/// <param name="state">The kind of step requested.</param>
		/// <returns>True if the operation was successful.</returns>
		public bool ContinueExecution(ExecutionState state)
		{
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >ContinueExecution  State:{0}", this.activeEvent == null ? "null" : this.activeEvent.State.ToString());

				// Check if no event is active.
				if( activeEvent == null )
				{
					YukonTrace.Write("Client  >ERROR activeEvent is null");
					return false;
				}
				if( activeEvent.HostDebug == null )
				{
					YukonTrace.Write("Client  >ERROR activeEvent.HostDebug is null");
					return false;
				}

				DebugContinue translation = DebugContinue.Continue;
				DebugEventState eventState = this.activeEvent.State;
				switch( state )
				{
					case ExecutionState.StepInto:
						translation = DebugContinue.StepInto;
						break;
					case ExecutionState.StepOut:
						translation = DebugContinue.StepToReturn;
						break;
					case ExecutionState.StepOver:
						translation = DebugContinue.StepOver;
						break;
					case ExecutionState.ContinueExecution:
						// ContinueExecution maps to StepInto, not Continue. As a result the
						// Continue branch guarded below is never chosen by this switch.
						translation = DebugContinue.StepInto;
						break;
				}

				StackInfo stackFrame = StackActionHandler(null, null, StackAction.Peek);
				if( stackFrame == null )
				{
					YukonTrace.Write("Client  >ERROR stackFrame is empty");
					return false;
				}

				try
				{
					// On a freshly pushed frame a plain Continue cannot start stepping. An
					// AsyncBreak is issued instead so the engine breaks at the next statement in
					// step mode.
					if( eventState == DebugEventState.Push ||
						eventState == DebugEventState.PushDynamic )
					{
						if( translation != DebugContinue.Continue )
						{
							YukonTrace.Write("Client  >  AsyncBreak bid:{0}, wid:{1}, mode:{2}", stackFrame.Bid, stackFrame.Wid, translation);
							// We did push a dynamic frame but are are stepping into or other appropriate mode.
							// In this case we need to issue an AsyncBreak so that the engine can enter step mode.
							activeEvent.HostDebug.AsyncBreak(stackFrame.Bid, stackFrame.Wid);
							return true;
						}
					}
					if( eventState == DebugEventState.Step ||
							   eventState == DebugEventState.Unknown )
					{
						YukonTrace.Write("Client  >  Continue bid:{0}, wid:{1}, mode:{2}", stackFrame.Bid, stackFrame.Wid, translation);
						activeEvent.HostDebug.Continue(stackFrame.Bid, stackFrame.Wid, translation);
						// Update machine state.
						activeEvent.State = DebugEventState.Push;
						return true;
					}
					YukonTrace.Write("Client  >ERROR eventState {0} is not valid for ContinueExecution", eventState);
				}
				catch( COMException e )
				{
					YukonTrace.Write("Client  >  COMException:{0}", e.Message);
					// The debugger has not attached itself yet to the client.
				}
				catch( Exception e )
				{
					YukonTrace.Write("Client  >  Exception:{0}", e.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// Unregisters the client from debug events.
		/// </summary>
		public void StopDebugging()
		{
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >StopDebugging");

				if( this.activeEvent != null && this.activeEvent.HostDebug != null )
				{
					try
					{
				// Local frame state is cleared only after the server call succeeds. If
				// StopDebugging throws, the stacks are left as they were.
				this.activeEvent.HostDebug.StopDebugging();
				if(this.activeStack!=null) this.activeStack.Clear();
				if(this.activeTable!=null) this.activeTable.Clear();
				if( this.activeServer!=null) this.activeServer.StackTable.Clear();
					}
					catch(COMException exc)
					{
						YukonTrace.Write("Client  >  COMException: {0}",exc.Message);
					}
				}
			}
		}

		/// <summary>
		/// Gets the call stack.
		/// </summary>
		/// <returns>CallStack.</returns>
		public CallStack GetCallStack()
		{
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >GetCallStack");

				StackInfo info = StackActionHandler(null, null, StackAction.Peek);
				List<CodeLocation> locations = new List<CodeLocation>();
				if( info != null )
				{
					IntPtr cStack = new IntPtr(0);
					int cbStack;
					// GetCallstack returns frames innermost first as a packed buffer of mixed-size
					// structs. Each frame's size depends on its isDynamic flag.
					this.activeEvent.HostDebug.GetCallstack(info.Bid, info.Wid, out cbStack, out cStack);

					int offset = 0;
					for( int i = 0; i < cbStack; ++i )
					{
						IntPtr ptr = new IntPtr(cStack.ToInt64() + offset);
						// Every frame is first read as a batch frame just to test isDynamic, then
						// reread as a procedure frame when needed. The offset must advance by the
						// real struct size, or later frames are misread.
						DebugBatchStackFrame rawFrame = (DebugBatchStackFrame)Marshal.PtrToStructure(ptr, typeof(DebugBatchStackFrame));
						if( !rawFrame.batchStatement.isDynamic )
						{
							DebugProcStackFrame frame = (DebugProcStackFrame)Marshal.PtrToStructure(ptr, typeof(DebugProcStackFrame));
							offset += Marshal.SizeOf(typeof(DebugProcStackFrame));
							locations.Add(new CodeLocation(TrlFromPrid(frame.procStatement.prid, frame.procStatement.dbid, 0, 0, 0), (int)frame.procStatement.span.line - 1));
						}
						else
						{
							offset += Marshal.SizeOf(typeof(DebugBatchStackFrame));
							ITrl obj = TrlFromPrid(0, 0, rawFrame.batchStatement.bid, rawFrame.batchStatement.wid, rawFrame.batchStatement.nlvl);
							// Batch frames that cannot be resolved to an object are skipped, so
							// the call stack can be shorter than cbStack.
							if( obj != null )
								locations.Add(new CodeLocation(obj, (int)rawFrame.batchStatement.span.line - 1));
						}
					}
				}

				// Reverse the stack so that items are pushed in order,
				// and return the result return as a CallStack.
				locations.Reverse();
				return new CallStack(locations.ToArray());

			}
		}

		/// <summary>
		/// Requests the process to break at the next available statement.
		/// </summary>
		public void Break(StackInfo info)
		{
			YukonTrace.Write("Client  >Break  info:{0}", info);
			// No lock is taken, so this can interrupt running code. It throws if no event is
			// active.
			this.activeEvent.HostDebug.AsyncBreak(info.Bid, info.Wid);
		}

		/// <summary>
		/// Gets the variables associated with the given context.
		/// </summary>
		/// <param name="contextType">Type of the context.</param>
		/// <param name="contextLevel">The context level.</param>
		/// <returns>An array of variable watches.</returns>
		public Watch[] GetWatches(ContextType contextType, int contextLevel)
		{
			// A frame is waited for before clientSynch is taken, as StackActionHandler needs
			// clientSynch to end the wait.
			if( contextType == ContextType.LocalParameters || contextType == ContextType.LocalVariables )
				GetStackFromLevel(contextLevel);
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >GetWatches  contextType:{0}, contextLevel:{1}", contextType, contextLevel);
				switch( contextType )
				{
					case ContextType.LocalParameters:
					{
						Watch[] watches = GetWatches(false, contextLevel);
						return watches;
					}
					case ContextType.LocalVariables:
					{
						Watch[] watches = GetWatches(true, contextLevel);
						return watches;
					}
					default:
					{
						// Globals are returned by name only, with no values. Values are fetched
						// lazily per name through GetGlobalWatch.
						List<Watch> globals = new List<Watch>();
						foreach( string globalVariableName in globalVariables )
						{
							Watch w = new Watch(ContextType.Global, globalVariableName);
							globals.Add(w);
						}
						return globals.ToArray();
					}
				}
			}
		}

		/// <summary>
		/// Gets the variable value.
		/// </summary>
		/// <param name="watch">The variable.</param>
		/// <param name="contextType">Type of the context.</param>
		/// <returns>The variable value.</returns>
		public object GetWatch(Watch watch, ContextType contextType)
		{
			// A frame is waited for before clientSynch is taken, as in GetWatches.
			if( contextType == ContextType.LocalOrGlobal || contextType == ContextType.LocalParameters || contextType == ContextType.LocalVariables )
				GetStackFromLevel(watch.ContextLevel);
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >GetWatch  watch:{0}, contextType:{1}", watch.Name, contextType);

				object returnValue = null;
				switch( contextType )
				{
					case ContextType.LocalOrGlobal:
					{
						// Lookup order is parameters, then locals, then globals. A name found in
						// an earlier scope hides the same name in later ones.
						returnValue = GetWatch(watch, ContextType.LocalParameters);
						if( returnValue == null )
						{
							returnValue = GetWatch(watch, ContextType.LocalVariables);
							if( returnValue == null )
							{
								returnValue = GetWatch(watch, ContextType.Global);
							}
						}
						break;
					}
					case ContextType.Global:
					{
						Watch returnWatch = GetGlobalWatch(watch.Name);
						if( returnWatch != null )
							returnValue = returnWatch.Tag;
						break;
					}
					case ContextType.LocalParameters:
					{
						Watch[] watches = GetWatches(false, watch.ContextLevel);
						foreach( Watch tempWatch in watches )
						{
							// T-SQL variable names are compared without regard to case.
							if( string.Compare(tempWatch.Name, watch.Name, true, CultureInfo.CurrentCulture) == 0 )
							{
								returnValue = tempWatch.Tag;
								break;
							}
						}
						break;
					}
					case ContextType.LocalVariables:
					{
						Watch[] watches = GetWatches(true, watch.ContextLevel);
						foreach( Watch tempWatch in watches )
						{
							if( string.Compare(tempWatch.Name, watch.Name, true, CultureInfo.CurrentCulture) == 0 )
							{
								returnValue = tempWatch.Tag;
								break;
							}
						}
						break;
					}
				}
				return returnValue;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the trl for a stack frame from its prid, bid, wid and nlvl.
		/// </summary>
		/// <param name="prid">The proc id.</param>
		/// <param name="dbid">The database id.</param>
		/// <param name="bid">The batch id.</param>
		/// <param name="wid">The window id.</param>
		/// <param name="nlvl">The nested level.</param>
		/// <returns>The trl for the stack frame or null.</returns>
		private ITrl TrlFromPrid(uint prid, uint dbid, uint bid, uint wid, uint nlvl)
		{
			// dbid is accepted but not passed on. Procedure frames resolve by prid alone, and
			// batch frames by bid, wid and nlvl.
			return Provider.FindObjectForId(prid, bid, wid, nlvl);
		}

		/// <summary>
		/// Retrieves all the variables of the specified types in the given stack frame.
		/// </summary>
		/// <param name="parametersOnly">if set to <c>true</c> [parameters only].</param>
		/// <param name="contextLevel">The stack level.</param>
		/// <returns>The variables or null.</returns>
		private Watch[] GetWatches(bool parametersOnly, int contextLevel)
		{
			YukonTrace.Write("Client  >GetWatches  parametersOnly:{0}, contextLevel:{1}", parametersOnly, contextLevel);

			// Check if any local variables are available.
			StackInfo stackInfo = GetStackFromLevel(contextLevel);
			if( stackInfo == null )
			{
				YukonTrace.Write("Client  >  Warning: GetStackFromLevel returned null for {0}", contextLevel);
				return new Watch[0];
			}

			// If not speced, return the parameteres
			if( parametersOnly && !stackInfo.RefreshParameters )
				return stackInfo.GetParameters();

			// If not speced, return the local variables.
			if( !parametersOnly && !stackInfo.RefreshVariables )
				return stackInfo.GetVariables();

			// Get the symbols.
			uint bid = stackInfo.Bid;
			uint wid = stackInfo.Wid;
			uint nlvl = stackInfo.Nlvl;

			if( !parametersOnly )
			{
				stackInfo.ClearVariables();
				YukonTrace.Write("Client  >  Retrieving Variables bid:{0}, wid:{1}, nlvl:{2}", bid, wid, nlvl);
			}
			else
			{
				stackInfo.ClearParameters();
				YukonTrace.Write("Client  >  Retrieving Parameters bid:{0}, wid:{1}, nlvl:{2}", bid, wid, nlvl);
			}


			ushort cSymbol = 0;
			IntPtr cSymbols = new IntPtr(0);
			YukonTrace.Write("Client  >  bid:{0}, wid:{1}, nlvl:{2}",bid, wid, nlvl);
			try
			{
				// A failure is only logged. cSymbol then stays 0, so the frame is recached as
				// empty and marked refreshed.
				activeEvent.HostDebug.GetSyms(bid, wid, nlvl, out cSymbol, out cSymbols);
			}
			catch( Exception ex )
			{
				YukonTrace.Write("Client  >  Exception: " + ex.Message);
			}

			// Enumerate and build symbol list.
			int size = Marshal.SizeOf(typeof(DebugSymbol));
			for( int i = 0; i < cSymbol; i++ )
			{
				// Unpack
				DebugSymbol symbol = (DebugSymbol)Marshal.PtrToStructure(new IntPtr(cSymbols.ToInt64() + i * size), typeof(DebugSymbol));
				TraceSymbol(symbol);

				// Bit 4 of Properties marks a symbol as a parameter. Each GetSyms result is split
				// by this bit into the two lists.
				bool isParameter = (symbol.Properties & 4u) == 4u;
				if( parametersOnly == isParameter )
				{
					Watch watch = GetWatchFromSymbol(symbol, bid, wid, nlvl);
					if( watch != null )
					{
						watch.ContextLevel = contextLevel;
						if( parametersOnly )
						{
							// The ContextType written here is the opposite of the list the watch
							// is added to: parameters get LocalVariables and variables get
							// LocalParameters.
							watch.ContextType = ContextType.LocalVariables;
							stackInfo.AddParameter(watch);
						}
						else
						{
							watch.ContextType = ContextType.LocalParameters;
							stackInfo.AddVariable(watch);
						}
					}
				}
			}
			if( parametersOnly )
			{
				stackInfo.RefreshParameters = false;
				return stackInfo.GetParameters();
			}
			else
			{
				stackInfo.RefreshVariables = false;
				return stackInfo.GetVariables();
			}
		}

		/// <summary>
		/// Logs symbol details.
		/// </summary>
		/// <param name="symbol">The symbol.</param>
		private static void TraceSymbol(DebugSymbol symbol)
		{
			YukonTrace.Write("Client  >  Symbol.Name:{0}, TypeName:{1}, Symbol.Properties:{2}, SymbolType:{3}", symbol.Name, symbol.TypeName, symbol.Properties, symbol.SymbolType);
		}

		/// <summary>
		/// Callback from variable grid used to set a variable value.
		/// </summary>
		/// <param name="symbol">The symbol.</param>
		/// <param name="text">The text.</param>
		/// <param name="bid">The batch id.</param>
		/// <param name="wid">The window id.</param>
		/// <param name="nlvl">The nested level.</param>
		private void SetWatchTextValue(DebugSymbol symbol, string text, uint bid, uint wid, uint nlvl)
		{
			// Wait until activeEvent has been set to the current event (using active wait object) and
			// we are in a paused state.
			lock( this.activeWaitObject )
			{
				// The wait is entered only when no event is active. A missed pulse blocks until
				// the next break.
				if( this.activeEvent == null )
					Monitor.Wait(this.activeWaitObject);
			}

			// It appears that it is not possible to call this method when the debugger is running.
			lock( this.clientSynch )
			{
				if( activeTable == null )
					return;
				lock( activeTable )
				{
					if( this.activeStack == null )
						Monitor.Wait(this.activeTable);

					// Values are written only while the provider is started and not running, that
					// is, paused with at least one frame.
					if( this.activeStack.Count > 0 && this.Provider.Started && !this.Provider.Running )
					{
						YukonTrace.Write("Client  >SetWatchValue  bid:{0}, wid:{1}, nlvl:{2}",bid, wid, nlvl);
						DebugSymbol symbol2 = new DebugSymbol();
						symbol2.Name = symbol.Name;
						symbol2.Properties = symbol.Properties;
						symbol2.TypeName = symbol.TypeName;
						symbol2.SymbolType = symbol.SymbolType;
						// The text goes to the server as a native string in the platform's default
						// encoding. The buffer is freed right after SetSym returns.
						symbol2.Value = Marshal.StringToHGlobalAuto(text);
						try
						{
							TraceSymbol(symbol2);
							this.activeEvent.HostDebug.SetSym(bid, wid, nlvl, ref symbol2);
							// Refresh variables of invlidated stack frame.
							StackInfo stackFrame = GetStackFromIds(bid, wid, nlvl);
							// After a write, the frame's cached values are dropped and both
							// refresh flags are set, so the next GetWatches rereads from the
							// server.
							stackFrame.ClearParameters();
							stackFrame.ClearVariables();
							stackFrame.RefreshVariables = stackFrame.RefreshParameters = true;
						}
						finally
						{
							Marshal.FreeHGlobal(symbol2.Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a variable watch out of the given symbol.
		/// </summary>
		/// <param name="symbol">The symbol.</param>
		/// <param name="bid">The batch id.</param>
		/// <param name="wid">The window id.</param>
		/// <param name="nlvl">The nested level.</param>
		/// <returns>if successful a watch is not, null otherwise.</returns>
		private Watch GetWatchFromSymbol(DebugSymbol symbol, uint bid, uint wid, uint nlvl)
		{
			Watch watch = new Watch(symbol.Name);
			// nlvl 0 marks a global symbol, which maps to context level -1, the same value
			// GetStackFromLevel treats as the top frame.
			watch.ContextLevel = nlvl == 0 ? -1 : (int)nlvl;
			watch.ContextType = ContextType.Global;
			if( symbol.SymbolType == DebugSymbolType.Text )
			{
				// Only text symbols get an editable value with a setter callback. Binary ones are
				// read-only, and other types have no Tag at all.
				YukonWatchTextValue textValue = new YukonWatchTextValue(symbol, bid, wid, nlvl, new SetWatchTextDelegate(SetWatchTextValue));
				watch.Tag = textValue;
			}
			else if( symbol.SymbolType == DebugSymbolType.Binary )
			{
				YukonWatchBinaryValue binaryValue = new YukonWatchBinaryValue(symbol);
				watch.Tag = binaryValue;
			}
			return watch;
		}

		/// <summary>
		/// Retrieves the stack for the given proc id.
		/// </summary>
		/// <param name="objectId">Stack proc id.</param>
		/// <returns>StackInfo for Proc ID</returns>
		private StackInfo GetStack(uint objectId)
		{
			// Wait until activeEvent has been set to the current event (using active wait object) and
			// we are in a paused state.
			lock( this.activeWaitObject )
			{
				if( this.activeEvent == null )
					Monitor.Wait(this.activeWaitObject);
			}

			if( this.activeStack == null )
				return null;

			lock( this.activeStack )
			{
				YukonTrace.Write("Client  >GetStack");
				
				// Cannot access the active stack if nothing is there.
				if( activeStack.Count == 0 )
					return null;

				// Find the stack frame for the proc id.
				foreach( StackInfo info in activeStack )
				{
					if( info.Prid == objectId )
						return info;
				}
				return null;
			}
		}

		/// <summary>
		/// Retrieves the stack for the given proc id.
		/// </summary>
		/// <param name="objectId">Stack proc id.</param>
		/// <returns>StackInfo for Proc ID</returns>
		private StackInfo GetStackWait(uint objectId)
		{
			// Wait until activeEvent has been set to the current event (using active wait object) and
			// we are in a paused state.
			lock( this.activeWaitObject )
			{
				// Unlike GetStack, this waits only while the provider is started and running. When
				// stopped, it returns null at once instead of blocking.
				if( this.activeEvent == null && this.Provider.Started && this.Provider.Running )
					Monitor.Wait(this.activeWaitObject);
			}

			if( this.activeStack == null )
				return null;

			YukonTrace.Write("Client  >GetStack");

			lock( this.activeStack )
			{
				// Find the stack frame for the proc id.
				foreach( StackInfo info in activeStack )
				{
					if( info.Prid == objectId )
						return info;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the stack frame from the given contact level.
		/// </summary>
		/// <param name="contextLevel">The context level.</param>
		/// <returns>The frame or null.</returns>
		private StackInfo GetStackFromLevel(int contextLevel)
		{
			// Wait until activeEvent has been set to the current event (using active wait object) and
			// we are in a paused state.
			lock( this.activeWaitObject )
			{
				if( this.activeEvent == null )
					Monitor.Wait(this.activeWaitObject);
			}

			// Need an active stack.
			if( this.activeStack == null )
				return null;

			lock( this.activeStack )
			{
				YukonTrace.Write("Client  >GetStackFromLevel");

				// Cannot access the active stack if nothing is there.
				if( activeStack.Count == 0 )
					return null;

				// Value for lastest stack frame (contextLevel=-1)
				if( contextLevel == -1 )
				{
					StackInfo tempInfo = activeStack.Peek();
					return tempInfo;
				}

				// All other values of contextLevel.
				int level = 0;
				foreach( StackInfo info in new IterReverse(activeStack) )
				{
					if( contextLevel == level )
						return info;
					++level;
				}
				return null;
			}
		}

		/// <summary>
		/// Retrieves the stack for the given proc id.
		/// </summary>
		/// <param name="bid">The batch id.</param>
		/// <param name="wid">The window id.</param>
		/// <param name="nlvl">The nested level.</param>
		/// <returns>StackInfo for Proc ID</returns>
		private StackInfo GetStackFromIds(uint bid, uint wid, uint nlvl)
		{
			// Wait until activeEvent has been set to the current event (using active wait object) and
			// we are in a paused state.
			lock( this.activeWaitObject )
			{
				if( this.activeEvent == null )
					Monitor.Wait(this.activeWaitObject);
			}

			if( this.activeStack == null )
				return null;

			lock( this.activeStack )
			{
				YukonTrace.Write("Client  >GetStackFromIds");

				// Cannot access the active stack if nothing is there.
				if( activeStack.Count == 0 )
					return null;

				// Find the stack frame for the batch.
				foreach( StackInfo info in activeStack )
				{
					if( info.Bid == bid && info.Wid == wid && info.Nlvl == nlvl )
						return info;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a global variable watch.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The watch or null.</returns>
		private Watch GetGlobalWatch(string name)
		{
			YukonTrace.Write("Client  >GetGlobalWatch  {0}", name);

			// It appears that it is not possible to call this method when the debugger is running.
			StackInfo stackFrame = StackActionHandler(null, null, StackAction.Peek);

			if( stackFrame != null )
			{
				// Global values are cached by name until the next break, so a later read of the
				// same name while paused returns the value already fetched.
				if( globalWatchValues.ContainsKey(name) )
					return (Watch)globalWatchValues[name];

				// Retrieve the variable.
				DebugSymbol symbol = new DebugSymbol();
				try
				{
					activeEvent.HostDebug.GetGlobalSym(stackFrame.Bid, stackFrame.Wid, name, out symbol);
					// nlvl 0 is passed so the watch gets ContextLevel -1.
					Watch watch = GetWatchFromSymbol(symbol, stackFrame.Bid, stackFrame.Wid, 0);
					globalWatchValues[name] = watch;
					return watch;
				}
				catch( Exception ex )
				{
					YukonTrace.Write("Client  >  Exception: {0}", ex.Message);
				}
			}
			return null;
		}

		#endregion

		#region Interface To, Register and Initialize Server API

		/// <summary>
		/// Initializes the client and registers the the client with the server.
		/// </summary>
		public void InitializeAndRegister()
		{
			YukonTrace.Write("Client  >InitializeAndRegister");

			this.InitializeServerInstance();
			this.Register();
		}

		/// <summary>
		/// Initializes the client COM server instance interface.
		/// </summary>
		/// <remarks>
		/// When the CoUnmarshalInterface is called here the SQL Server will
		/// be paused on a software breakpoint (this is requested by the server
		/// in sp_enable_sql_debug).  This is part of the COM interface between
		/// the server and the client.  OK.
		/// </remarks>
		private void InitializeServerInstance()
		{
			YukonTrace.Write("Client  >InitializeServerInstance");

			try
			{
				if( this.serverInstance != null )
					return;

				SqlBinary marsh = GetServerDebugInstance();

				// The blob is copied into unmanaged memory because CreateStreamOnHGlobal needs an
				// HGLOBAL. The buffer is freed here only when creating the stream throws; on
				// success the stream owns it.
				IntPtr cSerializedInterface = Marshal.AllocHGlobal(marsh.Length);
				IStream pStream = null;
				int hResult = -1;
				try
				{
					Marshal.Copy(marsh.Value, 0, cSerializedInterface, marsh.Length);
					hResult = CreateStreamOnHGlobal(cSerializedInterface, true, out pStream);
				}
				catch
				{
					Marshal.FreeHGlobal(cSerializedInterface);
				}
				// A non-zero HRESULT goes to ShowLastError, which always throws, so the unmarshal
				// below only runs with a valid stream.
				if( hResult != S_OK )
				{
					YukonTrace.Write("Client  >CreateStreamOnHGlobal failed");
					ShowLastError("CreateStreamOnHGlobal", hResult);
				}
				YukonTrace.Write("Client  >CreateStreamOnHGlobal succeeded");

				object instance = null;
				hResult = CoUnmarshalInterface(pStream, ref InterfaceIds.IHostDebugServerInstance, out instance);
				if( hResult != S_OK )
				{
					YukonTrace.Write("Client  >CoUnmarshalInterface failed");

					// Interface-not-registered and class-not-registered get messages that name the
					// client side, because the proxy being built here lives on this machine. Any
					// other failure falls through to the generic mapping.
					if( unchecked((int)0x80040155) == hResult )
						throw new InformationException(SystemIcons.Error, Global.GetString(typeof(YukonDebugClient), "Interface not registered on client.{0}", Global.GetString(typeof(YukonDebugClient), "\\nSQL Server 2005 client may not be properly installed.")), "Debugger\\Debugger.htm");

					if( unchecked((int)0x80040154) == hResult )
						throw new InformationException(SystemIcons.Error, Global.GetString(typeof(YukonDebugClient), "Class not registered on client.{0}", Global.GetString(typeof(YukonDebugClient), "\\nSQL Server 2005 client may not be properly installed.")), "Debugger\\Debugger.htm");

					ShowLastError("CoUnmarshalInterface", hResult);
				}
				YukonTrace.Write("Client  >CoUnmarshalInterface succeeded");

				this.serverInstance = (IHostDebugServerInstance)instance;
				if( Marshal.IsComObject(this.serverInstance) )
					YukonTrace.Write("serverInstance is a COM object.");
				else
					YukonTrace.Write("!! serverInstance is not a COM object !!");
			}
			catch( InformationException )
			{
				throw;
			}
			catch( System.Exception e )
			{
				throw new InformationException(SystemIcons.Error, e.Message, e);
			}
		}

		/// <summary>
		/// Registers the client with the server.
		/// </summary>
		private void Register()
		{
			try
			{
				YukonTrace.Write("Client  >Register");

				// The pid and machine name sent here must match the values OnMatch compares later.
				// If they differ, no debug event is ever created for this client.
				clientPid = (uint)Process.GetCurrentProcess().Id;
				YukonTrace.Write("Client  >  clientPid:{0}, clientMachine:\"{1}\"", clientPid, clientMachine);

				uint cookie;
				uint sPid;
				serverInstance.Register(clientMachine, clientPid, this, false, out cookie, out sPid);
				this.serverCookie = cookie;
				this.serverPid = sPid;

				// activeTable is only assigned here. Any method that locks it before Register has
				// run would fail on null, which is why SetWatchTextValue checks it first.
				activeServer = new ServerInfo(serverInstance, serverPid, serverCookie, this.connection.ConnectOptions.HostName);
				activeServer.Client = this;
				activeTable = activeServer.StackTable;

				COMCache.AddServer(connection, activeServer);

				YukonTrace.Write("Client  >  serverCookie:{0}, serverPid:{1}", serverCookie, serverPid);
			}
			catch( Exception e )
			{
				//get the error message from the exception
				string message = string.Empty;
				int beginMsg = e.Message.IndexOf("(");
				if( beginMsg != -1 )
					message = e.Message.Substring(beginMsg + 1, e.Message.Length - beginMsg - 2);
				else
					message = e.Message;

				throw new InformationException(SystemIcons.Error, Global.GetString(typeof(YukonDebugClient), "Unable to register debugging on the server."), new System.Exception(Global.GetString(typeof(YukonDebugClient), "Review the help file to ensure \"{0}\" is configured for debugging.\r\nError message: {1}", connection.ConnectOptions.HostName, message)));
			}
		}

		/// <summary>
		/// Gets the server debug instance.
		/// </summary>
		/// <returns>A serialized COM interface.</returns>
		private SqlBinary GetServerDebugInstance()
		{
			YukonTrace.Write("Client  >GetServerDebugInstance");

			// The procedure fills @raw with a marshalled server interface. The parameter is
			// InputOutput, starts as SqlBinary.Null, and is capped at 8000 bytes.
			string cSyncGetServerCmd = "EXEC sp_enable_sql_debug @raw out";

			SqlParameter cIface = new SqlParameter("@raw", SqlDbType.VarBinary, 8000);
			cIface.Direction = ParameterDirection.InputOutput;
			cIface.Value = SqlBinary.Null;

			IDbConnection dbConn = this.connection.Db(ConnectionType.ConcurrentReaderSetup);
			using( IDbCommand dbCmd = dbConn.CreateCommand() )
			{
				dbCmd.Connection = dbConn;
				dbCmd.CommandText = cSyncGetServerCmd;
				dbCmd.Parameters.Add(cIface);
				dbCmd.ExecuteNonQuery();
			}
			// The connection is handed back before the output value is read. This relies on the
			// output parameter value staying readable after the command is disposed.
			this.connection.Release(dbConn);
			return (SqlBinary)cIface.Value;
		}

		/// <summary>
		/// Initiates the check between Clients (this) and the server.
		/// </summary>
		/// <param name="szClientMachine">The ClientMachine name.</param>
		/// <param name="pidClient">Client process ID.</param>
		/// <param name="hostDebug">The IUnknown interface of the host debugger.</param>
		/// <param name="debugEvent">Directive.</param>
		public void OnMatch(string szClientMachine, uint pidClient, object hostDebug, out object debugEvent)
		{
			lock( this.clientSynch )
			{
				YukonTrace.Write("Client  >OnMatch  ClientMachine:{0}, Client PID:{1}, DebugObject:{2}", szClientMachine, pidClient, hostDebug);

				// Only the event for this process on this machine is accepted. Returning null
				// debugEvent declines events meant for other clients that share the server.
				if( clientMachine == szClientMachine && clientPid == pidClient )
				{
					YukonTrace.Write("Client  >  Matches");
					// The event gets StackActionHandler as its callback, so every push, pop and
					// break for this session comes back through that method.
					var evt = new YukonDebugEvent(szClientMachine, pidClient, this.Provider, hostDebug as IHostDebug, new StackActionDelegate(StackActionHandler));
					debugEvent = evt;
					COMCache.AddEvent(evt);
				}
				else
				{
					debugEvent = null;
				}
			}
		}

		/// <summary>
		/// To check the liveness of Clients (this)
		/// </summary>
		/// <remarks>
		/// Check the liveness of Clients (this)
		/// </remarks>
		public void Ping()
		{
			YukonTrace.Write("Client  >Ping  ClientMachine:{0}, Client PID: {1} ", clientMachine, clientPid);
			return;
		}

		#endregion
	}
}
