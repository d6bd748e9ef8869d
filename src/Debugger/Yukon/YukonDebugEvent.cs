using System;
using System.Runtime.InteropServices;

using Quest.Toad;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Debugger;

using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;

namespace Quest.Toad.SqlServer.Debugger.Yukon {
  #region YukonDebugEvent
  /// <summary>
  /// <para>
  /// A <see cref="YukonDebugger"/> uses objects of this type to keep track of
  /// debugger events (eg. create procedure, execute procedure or drop procedure).
  /// </para>
  /// </summary>
  public sealed class YukonDebugEvent : IHostDebugEvent {

    #region Privates
    /// <summary>
    /// Holds a reference to the IHostDebug interface.
    /// </summary>
    private IHostDebug hostDebug;

    /// <summary>
    /// Indicates if this object matched a property of start.
    /// </summary>
    private bool matchedStart;

    /// <summary>
    /// Machine name of the client making the connection.
    /// </summary>
    private string clientMachine;

    /// <summary>
    /// The pid of the client machine connecting.
    /// </summary>
    private uint clientPid;

    /// <summary>
    /// <para>
    /// The pid of the server process this object instance is monitoring.
    /// </para>
    /// </summary>
    private uint serverProcessId;

    /// <summary>
    /// <para>
    /// Reference to the debugger object.
    /// </para>
    /// </summary>
    private YukonDebugProvider provider;

    /// <summary>
    /// <para>
    /// Keeps track of the current state of this object.
    /// </para>
    /// <para>
    /// Shouldn't be used to change state.
    /// </para>
    /// </summary>
    private DebugEventState state;

    /// <summary>
    /// <para>
    /// Default empty object for thread synchronization.
    /// </para>
    /// </summary>
    private object synch = new object();

    /// <summary>
    /// <para>
    /// Event for interfacing with the <see cref="YukonDebugClient"/> stack list
    /// to track database objects.
    /// </para>
    /// </summary>
    private StackActionDelegate StackEvent;
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="clientMachine"></param>
    /// <param name="clientPid"></param>
    /// <param name="provider"></param>
    /// <param name="hostDebug"></param>
    /// <param name="stackAction"></param>
    internal YukonDebugEvent(string clientMachine, uint clientPid, YukonDebugProvider provider, IHostDebug hostDebug, StackActionDelegate stackAction) {

      // Nothing is connected yet at this point, so serverProcessId stays zero until NewConnection
      // sets it.
      YukonTrace.Write("Event   >Constructor");
      this.clientMachine = clientMachine;
      this.clientPid = clientPid;
      this.provider = provider;
      this.hostDebug = hostDebug;
      this.StackEvent = stackAction;

    }
    #endregion

    #region Statics
    /// <summary>
    /// <para>
    /// This function processes debug span information from the server into useful array of data.
    /// </para>
    /// </summary>
    /// <param name="spanCount">
    /// <para>
    /// This the number of entries passed from the debugger callback.
    /// </para>
    /// </param>
    /// <param name="debugSpans">
    /// <para>
    /// This is the debug span data from the debugger.
    /// </para>
    /// </param>
    /// <returns>
    /// <para>
    /// A valid <see cref="DebugSpan"/> array.
    /// </para>
    /// </returns>
    private static DebugSpan[] ProcessSpans(ushort spanCount, IntPtr debugSpans) {

      // Each span is three consecutive 32-bit ints: line, start offset and end offset. Example:
      // spanCount 2 copies 6 ints, and the second span is read from ints 3, 4 and 5.
      int[] int32spans = new int[3 * spanCount];
      // The native buffer must hold at least 3 * spanCount ints, or this copy reads past its end.
      // A spanCount of 0 copies nothing and gives an empty array.
      Marshal.Copy(debugSpans, int32spans, 0, 3 * spanCount);

      DebugSpan[] spans = new DebugSpan[spanCount];
      for(int ndx = 0; ndx < spanCount; ndx++) {
        // Each signed int is reinterpreted as a uint, so a negative value becomes a large unsigned
        // one.
        spans[ ndx ].line = (uint)int32spans[ ndx * 3 ];
        spans[ ndx ].startOffset = (uint)int32spans[ ndx * 3 + 1 ];
        spans[ ndx ].endOffset = (uint)int32spans[ ndx * 3 + 2 ];
      }

      return spans;

    }

    /// <summary>
    /// <para>
    /// Dump debug span information.
    /// </para>
    /// </summary>
    /// <param name="span">
    /// <para>
    /// Debug span to dump.
    /// </para>
    /// </param>
    private void DisplaySpan(DebugSpan span) {
      YukonTrace.Write("{3}_Event   >DisplaySpan  [{0}]:{1}-{2}",span.line,span.startOffset,span.endOffset,this.serverProcessId);
    }
    #endregion

    #region Properties

    /// <summary>
    /// <para>
    /// Returns the current server process id.
    /// </para>
    /// </summary>
    public uint ServerProcessId  {

      get {
        return this.serverProcessId;
      }// ProcessId

    }// ServerProcessId

    /// <summary>
    /// <para>
    /// Set or returns the current YukonDebugProvider reference (thread safe).
    /// </para>
    /// </summary>
    public YukonDebugProvider Provider {

      get {

        YukonDebugProvider provider = null;
        // The lock makes a read that races with the setter see either the old or the new provider,
        // never a torn state.
        lock(this.synch) {
          provider = this.provider;
        }

        return provider;
      }// get

      set {
        lock(this.synch) {
          this.provider = value;
        }
      }// set

    }// Provider

    /// <summary>
    /// <para>
    /// Returns the IHostDebug interface as a read only property.
    /// </para>
    /// </summary>
    public IHostDebug HostDebug {

      get {
        return this.hostDebug;
      }// get

    }// HostDebug

    #endregion

    #region IHostDebugEvents implementation

    /// <summary>
    /// <para>
    /// Called when the debugger makes a new connection.
    /// </para>
    /// </summary>
    /// <param name="spidParent"></param>
    /// <param name="bidParent"></param>
    /// <param name="widParent"></param>
    /// <param name="spid"></param>
    /// <param name="sqlServer"></param>
    /// <param name="machine"></param>
    /// <param name="clientMachine"></param>
    /// <param name="clientProcess"></param>
    /// <param name="clientUser"></param>
    /// <param name="pid"></param>
    /// <param name="threadId"></param>
    public void NewConnection(uint spidParent, uint bidParent, uint widParent, uint spid, string sqlServer, 
      string machine, string clientMachine, string clientProcess, string clientUser, uint pid, uint threadId) {

      lock(this.synch) {
        // Every event handler locks synch, so debugger callbacks on different threads are handled
        // one at a time for this event object.
        this.state = DebugEventState.NewConnection;

        YukonTrace.Write("[{5}]_Event   >NewConnection spid:{5} Machine:{0} SqlServer:{1} ClientMachine:{2} ClientProcess:{3} User:{4} pid:{6}",
          machine,sqlServer,clientMachine,clientProcess,clientUser,spid,pid);

        // Later handlers compare this spid with provider.debugSpid to decide whether the events
        // belong to the connection being debugged.
        this.serverProcessId = spid;

        // Create a stack item representing spid (spp or debugee process) in stack list.
        if(this.StackEvent != null)
          this.StackEvent(this,null,StackAction.Match);
      }// lock

    }// NewConnection

    /// <summary>
    /// <para>
    /// Called when the debugger sends a bid event.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    public void NewBatch(uint bid) {
      // A debugSpid of zero means no connection has been chosen yet, so every connection keeps
      // receiving events until one is picked.
      lock(this.synch) {

        // Check to see if the provider has a valid connection assigned.
        if(this.provider != null && this.provider.debugSpid != 0 
          && this.provider.debugSpid != this.serverProcessId) {

          // Stop managaed debugging, send an event (step, event.offset=0, event.length=0).
          YukonTrace.Write("[{0}]_Event NB>Stopping events for connection, this is not the connection we're looking for",this.serverProcessId);
          // Events are stopped and this object is taken out of the cache while the lock is still
          // held. The trace line below still runs afterwards.
          this.hostDebug.StopDebugEvents();
          YukonDebugClient.COMCache.RemoveEvent(this);

        } // if

        YukonTrace.Write("[{1}]_Event   >NewBatch  bid:{0}",bid,this.serverProcessId);

      }// lock

    }// NewBatch

    /// <summary>
    /// <para>
    /// Called when the debugger sends a wid event.
    /// </para>
    /// </summary>
    /// <param name="bid">
    /// The id of the batch the worker is contained within.
    /// </param>
    /// <param name="wid">
    /// The id of the worker.
    /// </param>
    /// <param name="nlvl">
    /// The nested level of the worker.
    /// </param>
    public void NewWorker(uint bid, uint wid, uint nlvl) {
      lock(this.synch) {
        YukonTrace.Write("[{3}]_Event   >NewWorker  bid:{0}, wid:{1}, nlvl:{2}",bid,wid,nlvl,this.serverProcessId );
      }// lock
    }// NewWorker

    /// <summary>
    /// <para>
    /// Called when the debugger makes a push event call.
    /// </para>
    /// </summary>
    /// <param name="bid">
    /// <para>
    /// The id of the batch the worker is contained within.
    /// </para>
    /// </param>
    /// <param name="wid">
    /// <para>
    /// The id of the worker.
    /// </para>
    /// </param>
    /// <param name="databaseName">
    /// <para>
    /// The current database name for the object.
    /// </para>
    /// </param>
    /// <param name="objectName">
    /// <para>
    /// The current object name.
    /// </para>
    /// </param>
    /// <param name="dbid">
    /// <para>
    /// The id of the database assigned by the server.
    /// </para>
    /// </param>
    /// <param name="prid">
    /// <para>
    /// The id of the procedure to match.
    /// </para>
    /// </param>
    /// <param name="nlvl">
    /// <para>
    /// The nested level (call stack height) of this object.
    /// </para>
    /// </param>
    /// <param name="esp">
    /// <para>
    /// The current scratch pad estimation.
    /// </para>
    /// </param>
    /// <param name="threadId">
    /// <para>
    /// The thread id to bind to.
    /// </para>
    /// </param>
    /// <param name="spanCount">
    /// <para>
    /// The current number of debug span entries.
    /// </para>
    /// </param>
    /// <param name="debugSpans">
    /// <para>
    /// The current debug span array unprocessed.
    /// </para>
    /// </param>
    public void Push(uint bid, uint wid, string databaseName, string objectName, uint dbid, uint prid, uint nlvl, ulong esp, 
      uint threadId, ushort spanCount, IntPtr debugSpans) {
      // The state is set to Push only for the duration of this call. Every path that leaves
      // normally restores the old value.
      lock(this.synch) {

        // Save old state.
        DebugEventState oldState = this.state;

        this.state = DebugEventState.Push;
        YukonTrace.Write("[{10}]_Event   >Push  bid:{0}, wid:{1}, nlvl:{2}, DBName:{3}, ObjectName:{4}, dbid:{5}, prid:{6}, esp:{7}, ThreadId:{8}, SpanCount:{9}",
          bid,wid,nlvl,databaseName,objectName,dbid,prid,esp,threadId,spanCount,this.serverProcessId);

        if(this.provider != null) {

          if(this.provider.debugSpid != this.serverProcessId) {
            // Returning here skips the state restore below, so the state stays Push for an event
            // on a connection other than the debugged one.
            return;
          }

          // Update/Set hash table entries for db id resolution.
          ITrl obj = this.provider.RegisterObjectId(dbid,databaseName,null,objectName,prid,bid,wid,nlvl,this);

          // StackEvent is called without a null check here, unlike in NewConnection.
          if(obj != null) {

            // Push item onto stack list.
            StackInfo stackInfo = StackEvent(this,new StackInfo(bid,wid,nlvl,prid,dbid,obj,ProcessSpans(spanCount,debugSpans)),StackAction.Push);

            // Check for object and client id in stack list.
            if(this.provider.MatchObject(stackInfo,this)) {

              // Set the output state port to indicate success.
              this.StackEvent(this,stackInfo,StackAction.Pulse);

              // Track the object to determine when we're exiting the interpreter
              this.matchedStart = true;

              // Apply breakpoints on this object.
              this.provider.ApplyExistingBreakpoints(stackInfo);

              // If we're going async then call this to continue execution.
              this.provider.ContinueExecuteInternal(ExecutionState.Go);

            } else if(this.matchedStart && stackInfo != null && nlvl > 1) {

              // Apply breakpoints on this object.
              this.provider.ApplyExistingBreakpoints(stackInfo);

            } // if

          } // if

        } // if

        // Restores the state that was saved before Push changed it.
        this.state = oldState;

      }// lock

    }// Push

    /// <summary>
    /// Called when the debugger pushes a dynamically executed statement.
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="nlvl"></param>
    /// <param name="esp">This is going to all be scratchpad offsets for this dynamically executed statement.</param>
    /// <param name="threadId"></param>
    /// <param name="text"></param>
    /// <param name="spanCount"></param>
    /// <param name="debugSpans"></param>
    public void PushDynamic(uint bid, uint wid, uint nlvl, ulong esp, uint threadId, string text, ushort spanCount, IntPtr debugSpans) {
      lock(this.synch) {

        // Save old state.
        DebugEventState oldState = this.state;

        this.state = DebugEventState.PushDynamic;
        YukonTrace.Write("[{6}]_Event   >PushDynamic  bid:{0}, wid:{1}, nlvl:{2}, esp:{3}, ThreadId:{4}, SpanCount:{5}",bid,wid,nlvl,esp,threadId,spanCount,this.serverProcessId);

        if(this.provider != null) {

          // This early return also leaves the state as PushDynamic.
          if(this.provider.debugSpid != this.serverProcessId) {
            return;
          }

          YukonTrace.Write("Event   >  Text:{0}",text);

          // Dynamic text has no database object id, so it is registered by its text.
          this.provider.RegisterObjectId(text,bid,wid,nlvl,this);
          StackInfo stackInfo = new StackInfo(bid,wid,nlvl,text,ProcessSpans(spanCount,debugSpans));
          this.StackEvent(this,stackInfo,StackAction.Push);
          // The Prid is set to the CRC32 of the text with carriage returns removed. This happens
          // after the stack push but before MatchObject, so matching uses the checksum. Removing
          // "\r" makes text with CRLF and LF line endings produce the same id.
          stackInfo.Prid = CRC32.GetCRC32(text.Replace("\r",String.Empty));

          // Check for object and client id in stack list.
          if(this.provider.MatchObject(stackInfo,this)) {

            // Set the output state port to indicate success.
            this.StackEvent(this,stackInfo,StackAction.Pulse);

            // Track the object to determine when we're exiting the interpreter
            this.matchedStart = true;

            // Apply breakpoints on this object.
            this.provider.ApplyExistingBreakpoints(stackInfo);

            // If we're going async then call this to continue execution.
            this.provider.ContinueExecuteInternal(ExecutionState.Go);

          } else if(this.matchedStart && stackInfo != null && nlvl > 1) {

            // Apply breakpoints on this object.
            this.provider.ApplyExistingBreakpoints(stackInfo);

          } // if
        } // if

        this.state = oldState;
      }// lock
    }// PushDynamic

    /// <summary>
    /// <para>
    /// Called by the debugger when a step event is generated.
    /// </para>
    /// </summary>
    /// <param name="bid">
    /// <para>
    /// The id of the batch the object is contained within.
    /// </para>
    /// </param>
    /// <param name="wid">
    /// <para>
    /// The id of the worker the object is contained within.
    /// </para>
    /// </param>
    /// <param name="prid">
    /// <para>
    /// The procedure id generated in the client for comparison to server.
    /// </para>
    /// </param>
    /// <param name="nlvl">
    /// <para>
    /// The nested level.
    /// </para>
    /// </param>
    /// <param name="stepkind"></param>
    /// <param name="span"></param>
    /// <param name="threadId"></param>
    public void Step(uint bid, uint wid, uint prid, uint nlvl, DebugStep stepkind, DebugSpan span, uint threadId) {
      lock(this.synch) {

        YukonTrace.Write("[{9}]_Event   >Step  bid:{0}, wid:{1}, prid:{2}, nlvl:{3}, ThreadId:{4}, stepkind:{5}, span:[{6}]{7}-{8}",
          bid,wid,prid,nlvl,threadId,stepkind,span.line,span.startOffset,span.endOffset,this.serverProcessId);

        if(this.provider != null) {

          // Events from connections other than provider.debugSpid are ignored.
          if(this.provider.debugSpid != this.serverProcessId) {
            // We ignore events on other than the active connection.
            return;
          }

          #region Initial Validation
          // Peek reads the top of the stack list without removing it.
          StackInfo stackInfo = this.StackEvent(this,null,StackAction.Peek);

          // Validate the stackInfo is a valid object the user asked for debugging info.
          if(stackInfo != null || this.provider.MatchObject(stackInfo,this)) {

            // Set the debug state.
            this.state = DebugEventState.Step;

            // If the debugger is started after the session is running, and this procedure has been called
            //   before then this next check will be true (otherwise the test above will handle this).
            if(stackInfo == null) {
              stackInfo = this.StackEvent(this,null,StackAction.Peek);
            }

            this.DisplaySpan(span);
            #endregion

            // The line from MatchSpanLineNumber is reduced by one before it is passed to the step
            // handler.
            int lineNumber = stackInfo.MatchSpanLineNumber(span)-1;

            // Put the stack information in order.
            this.StackEvent(this,null,StackAction.RefreshFrames);

            // Process step event.
            this.provider.StepEventHandler(new DebugEventArgs(bid,wid,nlvl,prid,stackInfo.Dbid,YukonDebugProvider.GetStepState(stepkind),lineNumber));

          }// If global stackInfo.

        }// if provider

      }// lock
    }// Step

    /// <summary>
    /// <para>
    /// Debugger has called an exit statement.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="nlvl"></param>
    public void Pop(uint bid, uint wid, uint nlvl) {
      lock(this.synch) {
        // Save old state.
        DebugEventState oldState = this.state;

        this.state = DebugEventState.Pop;
        YukonTrace.Write("[{3}]_Event   >Pop  bid:{0}, wid:{1}, nlvl:{2}",bid,wid,nlvl,this.serverProcessId);

        if(this.provider != null) {

          if(this.provider.debugSpid != this.serverProcessId) {
            return;
          }

          // This key is built but not used afterwards.
          string key = String.Format("{0}:{1}",bid,wid);

          // Pop item off stack.
          StackInfo stackInfo = this.StackEvent(this,null,StackAction.Pop);

          if(stackInfo != null && this.provider.MatchObject(stackInfo,this)) {
            // Clear out start object tracking.
            this.matchedStart = false;

          } // if
          // MatchObject and DumpInformation run only when Pop returned an item.
          if(stackInfo != null)
            stackInfo.DumpInformation();
        } // if

        this.state = oldState;

      }// lock
    }// Pop

    /// <summary>
    /// <para>
    /// Called by the debugger when we're finished.
    /// </para>
    /// </summary>
    /// <param name="spid"></param>
    public void CloseConnection(uint spid) {
      lock(this.synch) {
        YukonTrace.Write("[{1}]_Event   >CloseConnection  spid:{0}",spid, this.serverProcessId);

        this.state = DebugEventState.CloseConnection;

        // Removing the event from the cache ends its tracking. The COM object itself is released
        // separately in COMCleanup.
        YukonDebugClient.COMCache.RemoveEvent(this);

      }// lock

    }// CloseConnection

    /// <summary>
    /// <para>
    /// Called by the debugger when we close the batch.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    public void CloseBatch(uint bid) {
      lock(this.synch) {
        YukonTrace.Write("[{1}]_Event   >CloseBatch  bid:{0}",bid,this.serverProcessId);
      }// lock

    }// CloseBatch

    /// <summary>
    /// <para>
    /// Called by the debugger when we close the worker.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    public void CloseWorker(uint bid, uint wid) {
      lock(this.synch) {
        YukonTrace.Write("[{2}]_Event   >CloseWorker  bid:{0}, wid:{1}",bid,wid,this.serverProcessId);
      }// lock

    }// CloseWorker

    /// <summary>
    /// <para>
    /// Only used in special mode.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="output"></param>
    public void Trace(uint bid, uint wid, string output) {
      lock(this.synch) {
        YukonTrace.Write("[{2}]_Event   >Trace  bid:{0}, wid:{1}",bid,wid,this.serverProcessId);
        YukonTrace.Write("Event   >  {0}",output);
      }// lock r

    }// Trace

    /// <summary>
    /// <para>
    /// Only used in special mode.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="taskid"></param>
    public void CallManagedFromTsql(uint bid, uint wid, uint taskid) {
      lock(this.synch) {
        YukonTrace.Write("[{3}]_Event   >CallManagedFromTsql  bid:{0}, wid:{1}, taskid:{2}",bid,wid,taskid,this.serverProcessId);
      }// lock

    }// CallManagedFromTsql

    /// <summary>
    /// <para>
    /// Not implemented.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="taskid"></param>
    public void ReturnToTsqlFromManaged(uint bid, uint wid, uint taskid) {

      lock(this.synch) {
        YukonTrace.Write("[{3}]_Event   >ReturnToTsqlFromManaged  bid:{0}, wid:{1}, taskid:{2}",bid,wid,taskid,this.serverProcessId);
      }// lock
    }// ReturnToTsqlFromManaged

    /// <summary>
    /// <para>
    /// Not implemented.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="taskid"></param>
    public void CallTsqlFromManaged(uint bid, uint wid, uint taskid) {
      lock(this.synch) {
        YukonTrace.Write("[{3}]_Event   >CallTsqlFromManaged  bid:{0}, wid:{1}, taskid:{2}",bid,wid,taskid,this.serverProcessId);
      }// lock
    }// CallTsqlFromManaged

    /// <summary>
    /// <para>
    /// Not implemented.
    /// </para>
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="wid"></param>
    /// <param name="taskid"></param>
    public void ReturnToManagedFromTsql(uint bid, uint wid, uint taskid) {
      lock(this.synch) {
        YukonTrace.Write("[{3}]_Event   >ReturnToManagedFromTsql  bid:{0}, wid:{1}, taskid:{2}",bid,wid,taskid,this.serverProcessId);
      }// lock

    }// ReturnToManagedFromTsql

    /// <summary>
    /// <para>
    /// Heartbeat event from debugger.
    /// </para>
    /// </summary>
    public void Ping() {
    }
    #endregion

    #region Public API

    /// <summary>
    /// <para>
    /// Get and set current state (this shouldn't be used externally except in debugger)
    /// </para>
    /// </summary>
    public DebugEventState State {
      get {
        return this.state;
      }
      set {
        // This setter does not lock, unlike the event handlers.
        this.state = value;
      }
    }// State

    /// <summary>
    /// <para>
    /// Simple ToSring implementation.
    /// </para>
    /// </summary>
    /// <returns>
    /// <para>
    /// Server information sufix.
    /// </para>
    /// </returns>
    public override string ToString() {

      // The try block keeps diagnostic output from throwing during tracing.
      try {
        return String.Format("serverProcessId:{0}, state:{1}, clientMachine:{2}, clientPid:{3}",this.serverProcessId,this.state,this.clientMachine,this.clientPid);
      } catch {
        return "error listing event information.";
      }

    }// ToString

    /// <summary>
    /// <para>
    /// This releases the event COM object.
    /// </para>
    /// </summary>
    public void COMCleanup() {
      YukonTrace.Write("[{0}]_Event   >COMCleanup",this.serverProcessId);

      // Finalize the COM object.
      if(this.hostDebug != null) {
        // FinalReleaseComObject drops every runtime-callable-wrapper reference at once. Any other
        // managed holder of this interface can no longer use it.
        Marshal.FinalReleaseComObject(this.hostDebug);
        // Setting the field to null makes a repeated call do nothing.
        this.hostDebug = null;
      }

    }// COMCleanup

    #endregion
  }// YukonDebugEvent
  #endregion
}
