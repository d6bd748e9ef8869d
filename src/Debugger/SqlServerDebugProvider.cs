/*
 * Implements SQL Server debugging on top of SQLDebuggerPL. A dedicated inspecting thread drives
 * the debugger, and UI updates go through Global.BeginInvoke. StartExecution spawns that thread,
 * which creates the debugger and handshakes on startLock, then waits on the inspectingThread
 * monitor for start info before calling debugger.Start and parking on doneLock until
 * DebuggerFinalize pulses it. Each StepComplete callback posts a stop to the UI and blocks on the
 * same monitor until ContinueExecute pulses it with the next step type. Breakpoints in objects the
 * debugger has not entered yet are queued by object ID and applied when the object first appears.
 * Reported lines are shifted by a per-object offset computed from sp_helptext text.
 */
namespace Quest.Toad.SqlServer.Debugger
{
    #region Using Declarations

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Threading;
    using System.Globalization;
    using System.Windows.Forms;

    using System.Data;
    using System.Data.SqlClient;
    using System.Data.OleDb;

    using Quest.Toad.ConnectionManager;
    using Quest.Toad.Debugger;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Debugger.SQL2k;
    using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;
    using Quest.Toad.SqlServer.Trl.Udfs;
    using Quest.Toad.SqlServer.Debugger.Checker;

    using Quest.Toad.Trl;

    using Quest.Toad.Notification;
    using Quest.Toad.Util;
    using Quest.Toad.Util.Iterators;

    using Quest.Toad.Gui.Confirmations;
    using Quest.Toad.Plugin;
    using Quest.FastData;

    #endregion

    /// <summary>
    /// Shares its state among UI calls, the inspecting thread and debugger callbacks. The watch,
    /// call stack and breakable-line queries return nothing while Started is false or Running is
    /// true, so they only answer while execution is paused.
    /// </summary>
    public class SqlServerDebugProvider : IDebugProvider, IDisposable
    {
        /// <summary>
        /// Carries a result table created on a worker thread over to the UI thread, tagged with the
        /// script guid it belongs to.
        /// </summary>
        private delegate void TableReadyHandler(object sender, Guid guid, FastTable table);

        //
        // Holds the various locking objects.
        //
        private object debuggerLock = new object();
        /// <summary>
        /// Handshake monitor for startup: StartExecution waits on it, and InspectingThread pulses
        /// it once the debugger has been created or its creation has failed.
        /// </summary>
        private object startLock = new object();
        /// <summary>
        /// The inspecting thread waits on this after debugger.Start; DebuggerFinalize pulses it to
        /// let that thread finish the session and exit.
        /// </summary>
        private object doneLock = new object();

        //
        // Holds the breakpoint objects.
        private Hashtable breakpointsAdd = new Hashtable();

        //
        // Store the debug objects.
        //
        private Hashtable debugObjects = new Hashtable();

        //
        // Store the watches.
        //
        private ArrayList watchValues = new ArrayList();
        
        /// <summary>
        /// Starts signaled so a dispose before any run does not block. InspectingThread resets it
        /// once debugger.Start returns, and both finish paths set it again; DisposeThread waits on
        /// it while the debugger is running.
        /// </summary>
        private ManualResetEvent debuggerFinished = new ManualResetEvent(true);
        
        //
        // Store the line offsets
        //
        private Hashtable offsetTable = new Hashtable();

        /// <summary>
        /// Command timeout in seconds for the sp_helptext query in GetLineOffset.
        /// </summary>
        private const int INTERNAL_COMMAND_TIMEOUT = 10;

        /// <summary>
        /// Connection taken from the start info's TRL in StartExecution; used for result tables,
        /// TRL building and the offset query.
        /// </summary>
        private Connection connection;

        /// <summary>
        /// Besides being the worker thread, this object is the monitor that InspectingThread,
        /// Debugger_StepComplete, ContinueExecute, StartExecution and DisposeThread wait on and
        /// pulse.
        /// </summary>
        private Thread inspectingThread;

        /// <summary>
        /// Start info for the current session; null means no session is pending or active, which
        /// Started, InspectingThread and Dispose rely on.
        /// </summary>
        private DebugStart start;
        /// <summary>
        /// Fixed list offered by GetAllWatches for the global context; each name becomes one Watch
        /// whose value is fetched through GetGlobalVariable.
        /// </summary>
        private static string[] globalVariables = new string[] { 
                "@@CONNECTIONS", "@@CPU_BUSY", "@@CURSOR_ROWS", 
                "@@DATEFIRST", "@@DBTS", "@@ERROR", "@@FETCH_STATUS", 
                "@@IDENTITY", "@@IDLE", "@@IO_BUSY", "@@LANGID", "@@LANGUAGE", "@@LOCK_TIMEOUT", 
                "@@MAX_CONNECTIONS", "@@MAX_PRECISION", "@@NESTLEVEL", "@@OPTIONS", 
                "@@PACK_RECEIVED", "@@PACK_SENT", "@@PACKET_ERRORS", "@@PROCID", 
                "@@REMSERVER", "@@ROWCOUNT", "@@SERVERNAME", "@@SERVICENAME", 
                "@@SPID", "@@TEXTSIZE", "@@TIMETICKS", "@@TOTAL_ERRORS", 
                "@@TOTAL_READ", "@@TOTAL_WRITE", "@@TRANCOUNT", "@@VERSION"
        };
        /// <summary>
        /// ID resolved from the start TRL in StartExecution and passed to debugger.Start.
        /// </summary>
        private int objectID;

        /// <summary>
        /// Set once by Dispose(bool); StepComplete checks it to stop resuming the debugger.
        /// </summary>
        private bool disposing;
        /// <summary>
        /// True from StartExecution or ContinueExecute until ExecutionFinished runs on the UI
        /// thread.
        /// </summary>
        private bool running;
        /// <summary>
        /// Set only after the debugger and all its event handlers are in place; StartExecution
        /// reads it after the startup handshake.
        /// </summary>
        private bool debuggerCreated;

        /// <summary>
        /// Step mode chosen by ContinueExecute and consumed by StepComplete after it wakes up.
        /// </summary>
        private StepType stepType;

        private SQLDebuggerPL debugger;

        /// <summary>
        /// Opens the setup wizard for the current SQL Server connection. Connections of any other
        /// type do nothing.
        /// </summary>
        public static void InvokeSetupWizard()
        {
            SqlServerConnection conn = Global.CurrentConnection as SqlServerConnection;
            if (conn != null)
            {
                try
                {
                    DebuggerWizard checkerWindow;

                    // Windows authentication needs only the host; otherwise the stored password is
                    // decrypted and passed with the user name.
                    if (conn.ConnectOptions.WindowsAuthentication)
                    {
                        checkerWindow = new DebuggerWizard(conn.ConnectOptions.HostName);
                    }
                    else
                    {
                        checkerWindow = new DebuggerWizard(
                            conn.ConnectOptions.HostName,
                            conn.ConnectOptions.UserName,
                            Encryption.Decrypt(conn.ConnectOptions.Password));
                    }

                    // Only a confirmed wizard records the location, so Initialize will not open
                    // the wizard again for it.
                    if (checkerWindow.ShowDialog(Global.MainForm) == DialogResult.OK)
                    {
                        if (!SqlServerSettings.Instance.ConnectionDebuggerWizard.Contains(Global.CurrentConnection.TypeTrl.Location))
                        {
                            SqlServerSettings.Instance.ConnectionDebuggerWizard.Add(Global.CurrentConnection.TypeTrl.Location);
                        }
                    }
                }
                catch (System.ApplicationException e)
                {
                    // Only ApplicationException is caught and reported; any other exception
                    // propagates to the caller.
                    NotificationManager.Exception(null, e);
                }
            }
        }

        //
        // The thread for initializing debugging and handling continues.
        //
        private void InspectingThread()
        {
            // Body of the worker thread started by StartExecution. It creates the debugger, hands
            // control back through startLock, waits for start info, then runs one session until
            // DebuggerFinalize releases doneLock.
            ConnectMediator connOptions = connection.ConnectOptions;
            try
            {
                lock (debuggerLock)
                {
                    // Get the debugger instance and the required objects.
                    debugger = new Quest.Toad.SqlServer.Debugger.SQL2k.SQLDebuggerPL(
                        connOptions.HostName,
                        connOptions.WindowsAuthentication,
                        connOptions.UserName,
                        Quest.Toad.Util.Encryption.Decrypt(connOptions.Password));

                    debugger.RawCommand = true;

                    // Register events for SQLDebugger
                    debugger.OpenObject += new OpenObjectDelegate(Debugger_OpenObject);
                    debugger.StepComplete += new StepCompleteDelegate(Debugger_StepComplete);
                    debugger.ExecutionFinished += new ExecutionFinishedDelegate(Debugger_ExecutionFinished);
                    debugger.ExecutionLogging += new ExecutionLoggingDelegate(Debugger_ExecutionLogging);
                    debugger.SetExectionReadResultset(new ExecutionReadResultset(Debugger_ExectionReadResultset));
                    // Set last so that a failure anywhere above leaves it false for
                    // StartExecution.
                    debuggerCreated = true;
                }
            }
            catch (Exception e)
            {
                // On failure StartExecution is still blocked on startLock; this pulse frees it,
                // and it then sees debuggerCreated false and returns without a session.
                lock (startLock)
                {
                    Monitor.Pulse(startLock);
                }

                // A missing client library gets a dialog telling the user to run the setup wizard;
                // every other failure goes to the notification manager.
                if (e is MissedLibraryException)
                {
                    string errMsg = Global.GetString(typeof(SqlServerDebugProvider),
                            "Encountered an error when starting the debugger: sdiclnt.dll COM library is not registered.");

                    errMsg += Environment.NewLine;
                    errMsg += Global.GetString(typeof(SqlServerDebugProvider),
                            "Run the SQL Debugger Setup Wizard from the Debug menu to check whether all the libraries " +
                            "required for debugging are installed on the client and server.");
                    
                    ConfirmationForm.Show(Quest.Toad.Gui.Confirmations.Confirmations.None, ConfirmationButtons.OK,
                            SystemIcons.Error,
                            Global.GetString(typeof(SqlServerDebugProvider), "SQL Server Debugger"),
                            errMsg);
                }
                else
                {
                    NotificationManager.Exception(this, e);
                }

                return;
            }

            // Pulsing startLock while holding the inspectingThread monitor means StartExecution
            // can only lock that monitor after the Wait below has released it, so its pulse with
            // the start info cannot be missed.
            lock (inspectingThread)
            {
                lock (startLock)
                {
                    Monitor.Pulse(startLock);
                }

                Monitor.Wait(inspectingThread);
            }

            // Dispose pulses this monitor with start still null, which makes the thread exit
            // without starting a run.
            if (start == null)
            {
                return;
            }

            try
            {
                try
                {
                    // Only the schema part of the start TRL is passed on to the debugger.
                    TrlParser codeTrl = new TrlParser(start.CodeTrl);

                    //
                    // Start the debugging.
                    //
                    lock (doneLock)
                    {
                        // The code is sent unchanged, because InsertParameters returns it as is.
                        debugger.Start(
                            codeTrl.Schema,
                            InsertParameters(this.start.Code, this.start.Parameters),
                            objectID);

                        // Marks the run as in progress so DisposeThread waits for a finish
                        // callback before closing the debugger.
                        debuggerFinished.Reset();

                        // Holds the thread here for the whole run; Debugger_ExecutionFinished or
                        // ExceptionExecutionFinished leads to DebuggerFinalize, which pulses
                        // doneLock.
                        Monitor.Wait(doneLock);
                    }
                }
                catch (Exception e)
                {
                    // A failing Start or parse is routed to the same cleanup as a failed run,
                    // including the run-without-debugger retry for FormatException.
                    ExceptionExecutionFinished(e);
                }
            }
            finally
            {
                // Clears the session whatever happened, so Started turns false once running is
                // also cleared.
                start = null;
            }
        }

        /// <summary>
        /// Streams every result set from the debugged code into FastTables. All sets from one
        /// reader share one guid so the UI groups them.
        /// </summary>
        private void Debugger_ExectionReadResultset(IDataReader reader)
        {
            Guid guid = Guid.NewGuid();

            try
            {
                do
                {
                    // Result sets with no columns, such as those from statements that return no
                    // rows, are skipped, but NextResult still advances past them.
                    if (reader.FieldCount > 0)
                    {
                        FastReadOptions fastReadOptions = new FastReadOptions(true, true);
                        FastTable dataTable = connection.CreateTable(reader, fastReadOptions);
                        // The table is posted to the UI before its rows are read, and the loop
                        // below keeps filling that same table.
                        Global.BeginInvoke(new TableReadyHandler(TableReady), this, guid, dataTable);

                        while (reader.Read())
                        {
                            connection.ReadRow(reader, dataTable, fastReadOptions);
                        }
                    }
                }
                while (reader.NextResult());
            }
            catch (Exception e)
            {
                // Read errors are not rethrown. They go to the debugger output, with the outer
                // message as title when an inner exception carries the detail.
                e = NotificationManager.PreProcessException(e);
                if (e.InnerException != null)
                {
                    Debugger_ExecutionLogging(e.Message, e.InnerException.Message);
                }
                else
                {
                    Debugger_ExecutionLogging(null, e.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread and shows the table as a command result labeled as a debugger
        /// query. The false argument is passed through to ShowCommandResult as is.
        /// </summary>
        private void TableReady(object sender, Guid guid, FastTable table)
        {
            ScriptResultsControl.ShowCommandResult(new CommandResult(connection)
            {
                ScriptGuid = guid,
                Command = Global.GetString(typeof(SqlServerDebugProvider), "Debugger Query"),
                Result = table
            },
                                                   false);
        }

        private void Debugger_ExecutionLogging(ExecutionLoggingEventArgs e)
        {
            Debugger_ExecutionLogging(e.EventName, e.LoggingInformation);
        }

        /// <summary>
        /// Writes to the SQL Server Debugger output category as "title: message", or the message
        /// alone when the title is null or empty.
        /// </summary>
        private void Debugger_ExecutionLogging(string title, string message)
        {
            if (!String.IsNullOrEmpty(title))
            {
                NotificationManager.SendOutput(this,
                        new Quest.Toad.Notification.OutputEventArgs.OutputCategory(
                                Global.GetString(typeof(SqlServerDebugProvider), "SQL Server Debugger")),
                        title + ": " + message);
            }
            else
            {
                NotificationManager.SendOutput(this,
                        new Quest.Toad.Notification.OutputEventArgs.OutputCategory(Global.GetString(typeof(SqlServerDebugProvider), "SQL Server Debugger")),
                        message);
            }
        }

        /// <summary>
        /// Returns the code unchanged, whatever parameters are given; the code is expected to
        /// already end with its parameters.
        /// </summary>
        private static string InsertParameters(string code, object[] parameters)
        {
            //Assume it already has the parameters at the end.
            return code;
        }

        /// <summary>
        /// Cleanup when debugger.Start or the parse before it throws. It signals debuggerFinished
        /// first so a waiting DisposeThread is released.
        /// </summary>
        private void ExceptionExecutionFinished(Exception e)
        {
            debuggerFinished.Set();

            // start is still set here because InspectingThread clears it only in its finally, so
            // its TRL can be handed to the plain run.
            if (e is FormatException)
            {
                // Run code without debug if the debugger isn't supported
                Global.BeginInvoke(new DebugMediator.ExternalDebugRunAgainInvoker(DebugMediator.ExternalDebugRun), this, new ITrl[] { start.CodeTrl });
            }

            Global.DisplayStatusMessage(Global.GetString(typeof(SqlServerDebugProvider), "Encountered an error when starting the debugger: \\r\\n{0}",
                                                         e.Message));
            DebuggerFinalize();
        }

        /// <summary>
        /// Common end of a session. It empties the object map, posts the stop to the UI, clears
        /// start and wakes the inspecting thread blocked on doneLock.
        /// </summary>
        private void DebuggerFinalize()
        {
            lock (debugObjects)
            {
                debugObjects.Clear();
            }

            try
            {
                // The args capture start now, before the next statement nulls it.
                // InvalidOperationException from BeginInvoke is ignored.
                Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), this, new DebugExecutionArgs(start, ExecutionState.Stopped, 0));
            }
            catch (System.InvalidOperationException)
            {
            }
            
            start = null;
            
            lock (doneLock)
            {
                // Releases the inspecting thread's Monitor.Wait(doneLock) so it can run its
                // finally block and end.
                Monitor.Pulse(doneLock);
            }
        }

        /// <summary>
        /// Debugger callback for the end of a run, successful or not. It always signals
        /// debuggerFinished and finalizes the session.
        /// </summary>
        private void Debugger_ExecutionFinished(ExecutionFinishedEventArgs e)
        {
            debuggerFinished.Set();
                
            // A failure whose description mentions System.FormatException re-runs the code without
            // the debugger; other failures only show their description in the status bar.
            if (!e.Success && e.ErrorDescription.Contains("System.FormatException"))
            {
                // Run code without debug if the debugger isn't supported.
                Global.BeginInvoke(new DebugMediator.ExternalDebugRunAgainInvoker(DebugMediator.ExternalDebugRun), this, new ITrl[] { start.CodeTrl });
            }

            if (!e.Success)
            {
                Global.DisplayStatusMessage(e.ErrorDescription);
            }

            DebuggerFinalize();
        }

        /// <summary>
        /// Debugger callback for every pause, whether at a breakpoint or after a step. It records
        /// the object, posts the stop to the UI, then blocks this callback until ContinueExecute or
        /// DisposeThread pulses, and resumes with the chosen step type.
        /// </summary>
        private void Debugger_StepComplete(StepCompleteEventArgs e)
        {
            if (this.disposing)
            {
                return;
            }

            // Registering the object here applies any breakpoints queued for it before the user
            // sees the stop.
            OpenObjectAdded(e.DebuggingObject);

            // Locks are taken in the order inspectingThread, breakpointsAdd, debugObjects.
            lock (inspectingThread)
            {
                lock (breakpointsAdd)
                {
                    lock (debugObjects)
                    {
                        foreach (DictionaryEntry entry in new IterIsolate(breakpointsAdd))
                        {
                            if (debugObjects.Contains(entry.Key))
                            {
                                OpenObjectAdded((DebuggingObject)debugObjects[entry.Key]);
                            }
                        }
                    }
                }

                // The last call stack index is passed as the context level, the same entry
                // GetWatchDebuggingObject falls back to by default.
                Global.BeginInvoke(
                    new NotificationManager.DebugStopHandler(ExecutionFinished),
                    this,
                    new DebugExecutionArgs(
                        DebugObject2CodeLocation(e.DebuggingObject),
                        ExecutionState.Stopped,
                        debugger.GetDebuggingObjectCallStackCollection().Length - 1));

                // Releases the monitor while waiting so ContinueExecute can lock it and pulse.
                Monitor.Wait(inspectingThread);
            }

            // After a dispose the debugger is not resumed; DisposeThread stops and closes it
            // instead.
            if (!this.disposing)
            {
                debugger.Continue(this.stepType);
            }
        }

        /// <summary>
        /// Runs on the UI thread for every stop or end. It clears running, so queries work again,
        /// and forwards the event unless the location is null or the state is Breakpoint.
        /// </summary>
        private void ExecutionFinished(object sender, DebugExecutionArgs args)
        {
            lock (breakpointsAdd)
            {
                running = false;
                if (args.Location == null)
                {
                    return;
                }

                if (args.State != ExecutionState.Breakpoint)
                {
                    DebugClient.ExecutionFinished(this, args);
                }
            }
        }

        /// <summary>
        /// OpenObject events take no action; objects are recorded from StepComplete.
        /// </summary>
        private void Debugger_OpenObject(OpenObjectEventArgs e)
        {
        }

        /// <summary>
        /// Records a debugging object for this session. On its first appearance, any queued
        /// breakpoints for its ID are set.
        /// </summary>
        private void OpenObjectAdded(DebuggingObject dobj)
        {
            if (!debugObjects.Contains(dobj.ObjectID))
            {
                if (breakpointsAdd.Contains(dobj.ObjectID))
                {
                    try
                    {
                        foreach (CodeLocation breakpoint in (ArrayList)breakpointsAdd[dobj.ObjectID])
                        {
                            // Only breakpoints the object accepts are reported back to the client
                            // as enabled; rejected ones are dropped with the queue entry.
                            if (dobj.SetBreakPoint(breakpoint.Line))
                            {
                                DebugClient.ProviderEnableBreakpoint(breakpoint);
                            }
                        }

                        // Any exception while applying is swallowed. If it is thrown before this
                        // removal, the entry stays queued.
                        breakpointsAdd.Remove(dobj.ObjectID);
                    }
                    catch
                    {
                    }
                }
            }

            // Stored or replaced on every call, so the map always holds the latest object seen for
            // the ID.
            debugObjects[dobj.ObjectID] = dobj;
        }

        /// <summary>
        /// Picks the call stack entry that watches are read from. A negative level means the
        /// client's default context, or the last stack entry when that default is also negative.
        /// </summary>
        private DebuggingObject GetWatchDebuggingObject(int contextLevel)
        {
            DebuggingObject[] cs = debugger.GetDebuggingObjectCallStackCollection();
            if (contextLevel < 0)
            {
                if (DebugClient.DefaultContext < 0)
                {
                    contextLevel = cs.Length - 1;
                }
                else
                {
                    contextLevel = DebugClient.DefaultContext;
                }
            }

            // Levels past the end are clamped: with 3 entries, level 5 becomes index 2.
            contextLevel = Math.Min(contextLevel, cs.Length - 1);
            return cs[contextLevel];
        }

        /// <summary>
        /// Builds a TRL for a debugged object, with its name, its database as schema and its owner
        /// in Extra[1]. Only functions, stored procedures and triggers get one.
        /// </summary>
        private ITrl DebugObject2Trl(DebuggingObject debugObj)
        {
            // Make sure we have done enough to resolve things early on so we wont do it every time.
            connection.Scheme.ResolveTrlName(connection, ToadObjectType.Schema);

            // Starts from the connection's own TRL so the result keeps its location, then
            // overwrites the object parts.
            TrlParser trl = new TrlParser(connection.TypeTrl);

            trl.DatabaseObject = debugObj.ObjectName;
            trl.Schema = debugObj.DatabaseName;
            trl.Extra = new string[] { string.Empty, debugObj.ObjectOwner };

            switch (debugObj.ObjectType)
            {
                case ObjectType.Function:
                    trl.Type = "UDF";
                    break;
                case ObjectType.StoredProcedure:
                    trl.Type = "STOREDPROC";
                    break;
                case ObjectType.Trigger:
                    trl.Type = "TABLE-TRIGGER";
                    break;
                default:
                    // Unknown objects and system functions won't be reported back.
                    return null;
            }

            // The string form is parsed back through the scheme so the caller gets a
            // connection-bound ITrl.
            return TrlScheme.CreateTrl(trl.ToString(), connection);
        }

        /// <summary>
        /// Maps the debugger's current position to an editor location, with the line shifted by the
        /// object's offset. Unsupported object types give null.
        /// </summary>
        private CodeLocation DebugObject2CodeLocation(DebuggingObject debugObj)
        {
            // This is the virtual line resolved sence we have set the operation to split all the lines..so it can be confusing what this is :)
            ITrl trl = DebugObject2Trl(debugObj); // always in 'system' trl here...
            if (trl != null)
            {
                return new CodeLocation(trl, AdjustedLine(debugObj));
            }
            return null;
        }

        /// <summary>
        /// Returns the three-part name database.owner.object, each part quoted by the connection's
        /// scheme; used as the call target in DefaultCallback.
        /// </summary>
        private static string ProcedureName(ITrl trl)
        {
            TrlParser trlParser = new TrlParser(trl);
            ITrlScheme scheme = trl.Connection.Scheme;

            return scheme.Quote(trl.Connection, trlParser.Schema, true) + "." + scheme.Quote(trl.Connection, trlParser.Extra[1], true) + "." +
                   scheme.Quote(trl.Connection, trlParser.DatabaseObject, true);
        }

        /// <summary>
        /// Looks a watch up by name in one context. Automatic tries Local, then Parameter, then
        /// Global, and returns the first match or null.
        /// </summary>
        private Variable GetWatch(Watch watch, ContextType type)
        {
            Variable watchValue = null;

            switch (type)
            {
                case ContextType.Automatic:
                    watchValue = GetWatch(watch, ContextType.Local);
                    if (watchValue == null)
                    {
                        watchValue = GetWatch(watch, ContextType.Parameter);
                        if (watchValue == null)
                        {
                            watchValue = GetWatch(watch, ContextType.Global);
                        }
                    }
                    break;
                // Callstack Speciffic, we have the variables for each level stored here
                case ContextType.Global:
                    // SQL Debugger logs errors when we cant watch the value at the moment...we dont care actually.
                    {
                        // Logging is detached only for the duration of this call and reattached
                        // afterwards, including when ArgumentException is caught.
                        debugger.ExecutionLogging -= new ExecutionLoggingDelegate(Debugger_ExecutionLogging);
                        try
                        {
                            watchValue = debugger.GetGlobalVariable(watch.Name);
                        }
                        catch (ArgumentException)
                        {
                            watchValue = null;
                        }
                        debugger.ExecutionLogging += new ExecutionLoggingDelegate(Debugger_ExecutionLogging);

                        break;
                    }
                    
                case ContextType.Local:
                    {
                        DebuggingObject dobj = GetWatchDebuggingObject(watch.ContextLevel);
                        foreach (Variable v in dobj.GetLocalVariablesCollection())
                        {
                            // Names match case-insensitively under the current culture, so @Total
                            // finds @TOTAL; the first match wins.
                            if (String.Compare(v.Name, watch.Name, true, CultureInfo.CurrentCulture) == 0)
                            {
                                watchValue = v;
                                break;
                            }
                        }
                        break;
                    }
                case ContextType.Parameter:
                    {
                        DebuggingObject dobj = GetWatchDebuggingObject(watch.ContextLevel);
                        foreach (Variable v in dobj.GetParametersCollection())
                        {
                            if (String.Compare(v.Name, watch.Name, true, CultureInfo.CurrentCulture) == 0)
                            {
                                watchValue = v;
                                break;
                            }
                        }
                        break;
                    }
            }
            return watchValue;
        }

        #region C'tors & Dtor

        public SqlServerDebugProvider()
        {
        }

        /// <summary>
        /// Standard dispose pattern; both paths reach Dispose(bool), which acts only on its first
        /// call.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SqlServerDebugProvider()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs on its own thread so Dispose does not block while the debugger stops. It takes the
        /// debugger under debuggerLock and wakes any thread waiting on the inspectingThread
        /// monitor.
        /// </summary>
        private void DisposeThread()
        {
            SQLDebuggerPL tmpDebugger;
            lock (debuggerLock)
            {
                tmpDebugger = debugger;
                // Wakes the Monitor.Wait in Dispose(bool), which can proceed once this lock is
                // released.
                Monitor.Pulse(debuggerLock);
            }

            lock (inspectingThread)
            {
                // Wakes InspectingThread waiting for start info, which sees start null and exits,
                // or StepComplete waiting for a continue, which sees disposing and does not
                // resume.
                Monitor.Pulse(inspectingThread);
            }

            // A running debugger is first allowed to report completion through debuggerFinished
            // before it is stopped or closed.
            if (tmpDebugger.DebuggerState == DebuggerState.Running)
            {
                debuggerFinished.WaitOne();
            }

            if (tmpDebugger.DebuggerState == DebuggerState.WaitingForCommand)
            {
                tmpDebugger.StopDebug();
            }
            tmpDebugger.Close();

            //Please make sure the debugging thread has finished its job before releasing the debugger instance.
            while ((inspectingThread != null) && (inspectingThread.ThreadState != System.Threading.ThreadState.Stopped))
            {
                // Keeps pulsing until the inspecting thread has stopped, since it may enter a wait
                // on this monitor after an earlier pulse.
                lock (inspectingThread)
                {
                    Monitor.Pulse(inspectingThread);
                }
            }

            tmpDebugger.Dispose();
        }

        /// <summary>
        /// Marks the provider as disposing and clears start under debuggerLock, then hands the
        /// shutdown of any existing debugger to DisposeThread.
        /// </summary>
        protected virtual void Dispose(bool disp)
        {
            lock (debuggerLock)
            {
                if (!disposing)
                {
                    disposing = true;

                    start = null;
                    if (debugger != null)
                    {
                        Thread t = Plugin.CreateThread(new ThreadStart(DisposeThread));
                        t.Start();
                    }

                    // While a debugger exists and the inspecting thread is alive, this waits on debuggerLock until
                    // DisposeThread has taken its reference to the debugger and pulsed.
                    // DisposeThread cannot enter debuggerLock until this Wait releases it, so that
                    // pulse is not missed.
                    if ((debugger != null) && (inspectingThread != null) && (inspectingThread.ThreadState != ThreadState.Stopped))
                    {
                        // We do need to Pulse because since .Dispose of Debugger can throw us out.
                        Monitor.Wait(debuggerLock);
                    }
                }
            }
        }

        #endregion

        #region IDebugProvider Members

        /// <summary>
        /// Sets a breakpoint directly when its object is already known in this session. Otherwise
        /// it queues it under the object ID for OpenObjectAdded, and false is returned only when
        /// the ID cannot be resolved.
        /// </summary>
        public bool ApplyBreakpoint(CodeLocation breakpoint)
        {
            //
            // Get the object representing the table view, etc.
            //
            int insideID = SqlServerScheme.ResolveObjectID(breakpoint.CodeTrl);

            // A negative ID means the TRL could not be resolved to a server object.
            if (insideID < 0)
            {
                return false;
            }

            // The result here is the debugger's own answer for that line.
            lock (debugObjects)
            {
                if (debugObjects.Contains(insideID))
                {
                    DebuggingObject dobj = (DebuggingObject)debugObjects[insideID];

                    return dobj.SetBreakPoint(breakpoint.Line);
                }
            }

            // Queueing also makes ContinueExecute step into code, so the object is reported on
            // entry and gets the breakpoint.
            lock (breakpointsAdd)
            {
                ArrayList breakpointAdd = (ArrayList)breakpointsAdd[insideID];

                if (breakpointAdd == null)
                {
                    breakpointAdd = new ArrayList();
                    breakpointsAdd.Add(insideID, breakpointAdd);
                }

                breakpointAdd.Add(breakpoint);

                // Assume this is valid for now and correct it later.
                return true;
            }
        }

        /// <summary>
        /// Always drops the breakpoint from the queue first, then removes it from a live object. It
        /// returns true only when a known object in an active session took the removal.
        /// </summary>
        public bool ClearBreakpoint(CodeLocation breakpoint)
        {
            RemoveQueuedBreakpoint(breakpoint);

            //
            // Started is needed to bypass the problem that we can't keep the debug objects for more than 1 debug session.
            //
            if (!this.Started)
            {
                // Outside a session the object map is empty, so only the queue removal above
                // applies.
                return false;
            }

            //
            // Get object ID representing the object containing the breakpoint.
            //
            int insideID = SqlServerScheme.ResolveObjectID(breakpoint.CodeTrl);

            if (insideID < 0)
            {
                return false;
            }

            lock (debugObjects)
            {
                if (debugObjects.Contains(insideID))
                {
                    DebuggingObject dobj = (DebuggingObject)debugObjects[insideID];

                    dobj.RemoveBreakPoint(breakpoint.Line);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every queued entry on the breakpoint's line for its object.
        /// </summary>
        private void RemoveQueuedBreakpoint(CodeLocation breakpoint)
        {
            int insideID = SqlServerScheme.ResolveObjectID(breakpoint.CodeTrl);
            if (insideID < 0)
            {
                return;
            }

            lock (breakpointsAdd)
            {
                ArrayList breakpointAdd = (ArrayList)breakpointsAdd[insideID];
                if (breakpointAdd != null)
                {
                    // Iterating backwards keeps indexes valid after RemoveAt, so adjacent
                    // duplicates on the same line are all removed.
                    for (int i = breakpointAdd.Count - 1; i >= 0; i--)
                    {
                        if (((CodeLocation)breakpointAdd[i]).Line == breakpoint.Line)
                        {
                            breakpointAdd.RemoveAt(i);
                        }
                    }

                    // Empty lists are removed so the queue count reaches zero and ContinueExecute
                    // stops forcing StepInto.
                    if (breakpointAdd.Count == 0)
                    {
                        breakpointsAdd.Remove(insideID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a watch value only while paused. Names starting with "@" are read as debugger
        /// variables, other names go to an evaluator when EvaluateIdentifiers is set, and otherwise
        /// the result is null.
        /// </summary>
        public object GetWatch(Watch watch)
        {
            if (!this.Started || this.Running)
            {
                return null;
            }

            if (watch.Name.StartsWith("@"))
            {
                Variable variable;

                // Watches built by GetAllWatches carry their Variable in Tag, which skips the
                // lookup by name.
                if (watch.Tag is Variable)
                {
                    variable = ((Variable)(object)watch.Tag);
                }
                else
                {
                    variable = GetWatch(watch, watch.ContextType);
                }

                if (variable != null)
                {
                    SqlServerWatchValue res = new SqlServerWatchValue(variable);

                    // Tracked so the value is disposed on the next ContinueExecute.
                    lock (watchValues)
                    {
                        watchValues.Add(res);
                    }
                    return res;
                }
            }
            else if (watch.EvaluateIdentifiers)
                return new SqlServerDebugEvaluatorValue(watch.Name, connection);

            return null;
        }

        public bool CanStepBack
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Resumes from a pause. It picks the step type, disposes watch values from this pause and
        /// wakes the StepComplete callback waiting on the inspectingThread monitor.
        /// </summary>
        public void ContinueExecute(ExecutionState executionState)
        {
            if (!this.Started || this.Running)
            {
                return;
            }

            // Set before the pulse so queries return nothing until the next stop reaches
            // ExecutionFinished.
            this.running = true;
            lock (breakpointsAdd)
            {
                // With breakpoints still queued, every resume becomes StepInto, so each newly
                // entered object is reported and given its breakpoints, whatever the user asked
                // for.
                if (breakpointsAdd.Count > 0)
                {
                    stepType = StepType.StepInto;
                }
                else
                {
                    // Unlisted states, such as a plain run, map to Continue.
                    switch (executionState)
                    {
                        default:
                            stepType = StepType.Continue;
                            break;

                        case ExecutionState.StepInto:
                            stepType = StepType.StepInto;
                            break;
                        case ExecutionState.StepOver:
                            stepType = StepType.StepOver;
                            break;
                        case ExecutionState.StepOut:
                            // Step out maps to the debugger's run-to-return mode.
                            stepType = StepType.ToReturn;
                            break;
                    }
                }
            }

            lock (watchValues)
            {
                foreach (SqlServerWatchValue watch in watchValues)
                {
                    watch.Dispose();
                }
                watchValues.Clear();
            }

            lock (inspectingThread)
            {
                Monitor.Pulse(inspectingThread);
            }
        }

        /// <summary>
        /// Returns one CodeLocation per call stack entry in the debugger's order. Entries for
        /// unsupported object types are null.
        /// </summary>
        public CallStack GetCurrentCallStack()
        {
            if (!this.Started || this.Running)
            {
                return null;
            }

            ArrayList debuggingObjects = new ArrayList();
            lock (debuggerLock)
            {
                foreach (DebuggingObject dobj in debugger.GetDebuggingObjectCallStackCollection())
                {
                    debuggingObjects.Add(DebugObject2CodeLocation(dobj));
                }
            }

            CodeLocation[] callStack = (CodeLocation[])debuggingObjects.ToArray(typeof(CodeLocation));
            return new CallStack(callStack);
        }

        /// <summary>
        /// Asks the server for the input and input/output parameters of the object named by the
        /// location, without output or return value parameters.
        /// </summary>
        public IDataParameter[] CallbackParameters(CodeLocation location)
        {
            IConnection conn = location.CodeTrl.Connection;
            // The main connection is borrowed and released in finally on every path.
            SqlConnection ssConnection = (SqlConnection)conn.Db(ConnectionType.Main);

            try
            {
                SqlCommand cmd = new SqlCommand(TrlScheme.ObjectName(location.CodeTrl), ssConnection);
                cmd.CommandType = CommandType.StoredProcedure;

                // DeriveParameters queries the server for the routine's parameter list, which then
                // gets filtered by direction.
                SqlCommandBuilder.DeriveParameters(cmd);

                ArrayList realArr = new ArrayList();
                for (int i = 0; i < cmd.Parameters.Count; i++)
                {
                    if (cmd.Parameters[i].Direction == ParameterDirection.Input ||
                        cmd.Parameters[i].Direction == ParameterDirection.InputOutput)
                    {
                        realArr.Add(cmd.Parameters[i]);
                    }
                }

                cmd.Dispose();

                return (IDataParameter[])realArr.ToArray(typeof(IDataParameter));
            }
            catch (Exception)
            {
                // If deriving fails, parameters are built manually. If that also fails, the
                // original exception from deriving is rethrown, not the manual one.
                try
                {
                    return Toad.SqlServer.Common.Utils.BuildManualParameters(location.CodeTrl, ssConnection);
                }
                catch (Exception)
                {
                }
                throw;
            }
            finally
            {
                conn.Release(ssConnection);
            }
        }

        /// <summary>
        /// Builds an editable script that calls the object with the given parameter values. UDFs
        /// become a SELECT, stored procedures an EXEC, and any other type a placeholder comment.
        /// </summary>
        public string DefaultCallback(CodeLocation location, IDataParameter[] parameters)
        {
            StringBuilder precomments = new StringBuilder();
            StringBuilder proc = new StringBuilder(ProcedureName(location.CodeTrl));

            bool first = true;
            string type = location.CodeTrl.Parser.Type;

            foreach (IDataParameter parm in parameters)
            {
                // Parameters are comma-separated, each on its own indented line; only UDFs open a
                // parenthesis before the first one.
                if (first) //Beginning of Parameters
                {
                    first = false;
                    if (type == "UDF")
                    {
                        proc.Append("(");
                    }
                }
                else
                {
                    proc.Append(",");
                }

                proc.Append("\n    ");

                switch (parm.DbType)
                {
                    // Object and Binary values are written as NULL, with a comment naming the
                    // parameter collected before the statement.
                    case DbType.Object:
                    case DbType.Binary: //No sample available
                        precomments.Append("/* ");
                        precomments.Append(parm.ParameterName);
                        precomments.Append(" Unsupported datatype, must specify manually */\n");
                        proc.Append("NULL");
                        break;
                    case DbType.AnsiString:
                    case DbType.AnsiStringFixedLength:
                    case DbType.String:
                    case DbType.StringFixedLength:
                        {
                            if (SqlServerConnection.IsNullValue(parm.Value))
                                proc.Append("NULL");
                            else
                            {
                                // Strings are quoted with single quotes doubled, so O'Neil becomes
                                // 'O''Neil'.
                                proc.Append("'");
                                proc.Append(parm.Value.ToString().Replace("'", "''"));
                                proc.Append("'");
                            }
                            break;
                        }

                    case DbType.Byte:
                    case DbType.Currency:
                    case DbType.Decimal:
                    case DbType.Double:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.Int64:
                    case DbType.SByte:
                    case DbType.Single:
                    case DbType.UInt16:
                    case DbType.UInt32:
                    case DbType.UInt64:
                    case DbType.VarNumeric:
                        {
                            // Numbers use invariant culture so 1.5 stays "1.5" under any locale;
                            // an empty string counts as NULL.
                            if ((SqlServerConnection.IsNullValue(parm.Value)) || ((parm.Value is string) && (((string)parm.Value).Length == 0)))
                                proc.Append("NULL");
                            else
                                proc.Append(Convert.ToString(parm.Value, System.Globalization.CultureInfo.InvariantCulture));

                            break;
                        }

                    case DbType.Boolean:
                        {
                            if ((SqlServerConnection.IsNullValue(parm.Value)) || ((parm.Value is string) && (((string)parm.Value).Length == 0)))
                            {
                                proc.Append("NULL");
                            }
                            else if (parm.Value is System.Data.SqlTypes.SqlBoolean)
                            {
                                // SqlBoolean values are written as their byte value, 1 or 0,
                                // unless they are null.
                                System.Data.SqlTypes.SqlBoolean sb = (System.Data.SqlTypes.SqlBoolean)parm.Value;
                                if (sb.IsNull)
                                {
                                    proc.Append("NULL");
                                }
                                else
                                {
                                    proc.Append(sb.ByteValue);
                                }
                            }
                            else
                                proc.Append(parm.Value);

                            break;
                        }

                    case DbType.Date:
                    case DbType.DateTime:
                    case DbType.Time:
                        {
                            if ((SqlServerConnection.IsNullValue(parm.Value)) || ((parm.Value is string) && (((string)parm.Value).Length == 0)))
                            {
                                proc.Append("NULL");
                            }
                            else if (parm.Value is System.Data.SqlTypes.SqlDateTime)
                            {
                                System.Data.SqlTypes.SqlDateTime sd = (System.Data.SqlTypes.SqlDateTime)parm.Value;

                                if (sd.IsNull)
                                {
                                    proc.Append("NULL");
                                }
                                else
                                {
                                    // SqlDateTime values use the sortable "s" pattern with T
                                    // replaced by a space, giving 'yyyy-MM-dd HH:mm:ss'.
                                    proc.AppendFormat("'{0}'", sd.Value.ToString("s").Replace('T', ' '));
                                }
                            }
                            else
                                proc.AppendFormat("'{0}'", parm.Value);
                            break;
                        }

                    case DbType.Guid:
                        if ((SqlServerConnection.IsNullValue(parm.Value)) || ((parm.Value is string) && (((string)parm.Value).Length == 0)))
                        {
                            proc.Append("NULL");
                        }
                        else
                            proc.AppendFormat("'{0}'", parm.Value);
                        break;
                }

            }

            // For a scalar UDF with values 5 and 'x', the result is "SELECT name(" followed by the
            // two values on indented lines and ")"; with no parameters it is "SELECT name()".
            if (type == "UDF")
            {
                if (parameters.Length == 0)
                {
                    proc.Append("()");
                }
                else
                {
                    proc.Append(")");
                }

                precomments.Append("SELECT ");

                UdfTrl o;
                // Table-valued UDFs need a FROM, giving "SELECT * FROM name(...)"; scalar ones and
                // non-UdfTrl TRLs are selected directly.
                if ((o = location.CodeTrl as UdfTrl) != null && !o.IsScalar)
                {
                    precomments.Append("* FROM ");
                }

                precomments.Append(proc.ToString());
                return precomments.ToString();
            }

            // "EXEC " is put in front of the collected comments, so comments for unsupported types
            // sit between EXEC and the procedure name.
            if (type == "STOREDPROC")
            {
                precomments.Append(proc.ToString());
                return "EXEC " + precomments.ToString();
            }

            return "/* Must specify manually */";
        }

        /// <summary>
        /// Lists watches for one context and call stack level while paused. Local and Parameter
        /// come from the debugging object, and any other context type lists the fixed global
        /// variables.
        /// </summary>
        public Watch[] GetAllWatches(ContextType contextType, int contextLevel)
        {
            if (!this.Started || this.Running)
            {
                return new Watch[0];
            }

            Variable[] variables = null;
            lock (debuggerLock)
            {
                DebuggingObject dobj = GetWatchDebuggingObject(contextLevel);
                switch (contextType)
                {
                    case ContextType.Local:
                        variables = dobj.GetLocalVariablesCollection();
                        break;
                    case ContextType.Parameter:

                        variables = dobj.GetParametersCollection();
                        break;
                    default:
                        {
                            Watch[] watches = new Watch[globalVariables.Length];
                            for (int i = 0; i < globalVariables.Length; i++)
                            {
                                watches[i] = new Watch(ContextType.Global, globalVariables[i]);
                            }
                            return watches;
                        }
                }
            }

            if (variables != null)
            {
                Watch[] watches = new Watch[variables.Length];
                for (int i = 0; i < watches.Length; i++)
                {
                    // The Variable goes in Tag so a later GetWatch can use it without searching by
                    // name.
                    watches[i] = new Watch(contextType, contextLevel, variables[i].Name);
                    watches[i].Tag = variables[i];
                }
                return watches;
            }

            return new Watch[0];
        }

        public bool Running
        {
            get
            {
                return running;
            }
        }

        /// <summary>
        /// True while a session is pending or active, or while a resume has not yet been answered
        /// by a stop.
        /// </summary>
        public bool Started
        {
            get
            {
                return (start != null) || running;
            }
        }

        //
        // Provide init data and start debugging.
        //
        public void StartExecution(DebugStart startInfo)
        {
            //
            // If we don't have a debugger, start a new one.
            //
            if (!this.Started)
            {
                //
                // If the instance isn't certified, we could fail here...
                // so might as well initialize it in a separete thread.
                //

                if (inspectingThread == null || inspectingThread.ThreadState == ThreadState.Stopped)
                {
                    // A new thread is created when none exists or the previous one has ended; a
                    // live thread already waiting on its monitor is reused.
                    lock (startLock)
                    {
                        this.inspectingThread = Plugin.CreateThread(new ThreadStart(InspectingThread));
                        connection = (Connection)startInfo.CodeTrl.Connection;

                        // Object IDs are resolved again for every new debugger thread.
                        SqlServerScheme.ResetObjectIDResolveCache();

                        debuggerCreated = false;
                        this.inspectingThread.Start();
                        // Blocks until InspectingThread pulses startLock, either after creating
                        // the debugger or after failing to.
                        Monitor.Wait(startLock);

                        if (!debuggerCreated)
                        {
                            return;
                        }
                    }
                }

                // Handing over start under the monitor pairs with the Monitor.Wait in
                // InspectingThread, which it then wakes.
                lock (inspectingThread)
                {
                    this.start = startInfo;
                    // running is set here so Started stays true from this point until the
                    // session's stop reaches ExecutionFinished.
                    this.objectID = SqlServerScheme.ResolveObjectID(startInfo.CodeTrl);
                    this.running = true;
                    Monitor.Pulse(inspectingThread);
                }
            }
        }

        /// <summary>
        /// Locations already offered the wizard in this process; static, so it is shared by all
        /// provider instances.
        /// </summary>
        private static List<string> locations = new List<string>();

        /// <summary>
        /// Opens the setup wizard at most once per location per process, and never for a location
        /// the settings already record.
        /// </summary>
        public void Initialize(Quest.Toad.Db.Connection connection)
        {
            if (!SqlServerSettings.Instance.ConnectionDebuggerWizard.Contains(connection.TypeTrl.Location) &&
                !locations.Contains(connection.TypeTrl.Location))
            {
                InvokeSetupWizard();
                locations.Add(connection.TypeTrl.Location);
            }
        }

        /// <summary>
        /// Returns breakable lines for an object only while paused and only if the object has been
        /// reported in this session, shifted by its line offset.
        /// </summary>
        public int[] BreakableLines(ITrl trl)
        {
            if (!this.Started || this.Running)
            {
                return null;
            }

            int insideID = SqlServerScheme.ResolveObjectID(trl);

            if (insideID < 0)
            {
                return null;
            }

            lock (debugObjects)
            {
                if (debugObjects.Contains(insideID))
                {
                    DebuggingObject obj = (DebuggingObject)debugObjects[insideID];
                    return AdjustedLines(obj);
                }
            }
            return null;
        }

        /// <summary>
        /// Shifts the debugger's breakable lines by the object's offset. It computes the offset on
        /// first use and works on a copy, leaving the object's own array unchanged.
        /// </summary>
        private int[] AdjustedLines(DebuggingObject obj)
        {
            int[] breakableLines = new int[obj.BreakableLines.Length];
            obj.BreakableLines.CopyTo(breakableLines, 0);

            if (!offsetTable.ContainsKey(obj.ObjectID))
            {
                GetLineOffset(obj);
            }

            int lines = 0;
            if (offsetTable.ContainsKey(obj.ObjectID))
            {
                lines = ((int)offsetTable[obj.ObjectID]);
            }

            // An object without an offset entry, or with offset 0, keeps its server line numbers.
            if (lines > 0)
            {
                for (int i = 0; i < breakableLines.Length; i++)
                {
                    breakableLines[i] -= lines;
                }
            }

            return breakableLines;
        }

        private int AdjustedLine(DebuggingObject obj)
        {
            if (!offsetTable.ContainsKey(obj.ObjectID))
            {
                GetLineOffset(obj);
            }

            int lines = 0;
            if (offsetTable.ContainsKey(obj.ObjectID))
            {
                lines = ((int)offsetTable[obj.ObjectID]);
            }

            if (lines > 0)
            {
                return obj.CurrentLine - lines;
            }

            return obj.CurrentLine;
        }

        /// <summary>
        /// Computes how many lines of the server's object text come before its first real token and
        /// caches that count per object ID.
        /// </summary>
        private void GetLineOffset(DebuggingObject obj)
        {
            if ((connection != null) && (obj != null))
            {
                ITrl trl = DebugObject2Trl(obj);
                // sp_helptext returns the stored object text as rows; the name has single quotes
                // doubled before being placed in the quoted argument.
                ToadDataAdapter adapter = connection.Adapter(ConnectionType.Read, string.Format("exec sp_helptext '{0}'", TrlScheme.ObjectName(trl).Replace("'", "''")));
                adapter.DbDataAdapter.SelectCommand.CommandTimeout = INTERNAL_COMMAND_TIMEOUT;

                try
                {
                    StringBuilder comment = new StringBuilder();

                    FastTable table = new FastTable();
                    adapter.Fill(table);
                    string line;
                    foreach (FastRow column in table.Rows)
                    {
                        line = column[0].ToString();
                        // A line holding only "--" gets a trailing space before being added to the
                        // text given to the parser.
                        if (line == "--\r\n")
                        {
                            line = "-- \r\n";
                        }
                        comment.Append(line);
                    }

                    if ((comment != null) && (comment.Length > 0))
                    {
                        int commentLine = -1;
                        // Walks parser chunks, skipping comments and strings, and stops at the
                        // first chunk of any other type.
                        foreach (Quest.Toad.Parser.IParserChunk chunk in connection.Parser.Chunks(comment.ToString()))
                        {
                            //The comment chunk is the only token we really want to remove because its breaking the count
                            //We ignore Strings,Line Comments and Block comments as they are specifically being located.
                            //But do stop on anything else we find
                            if (chunk.ChunkType != Quest.QP5.ChunkTypes.Comment && chunk.ChunkType != Quest.QP5.ChunkTypes.String &&
                                chunk.ChunkType != Quest.QP5.ChunkTypes.LineComment && chunk.ChunkType != Quest.QP5.ChunkTypes.BlockComment)
                            {
                                if (chunk.PieceCount > 0)
                                {
                                    foreach (Quest.QP5.IParsable s in chunk.Pieces)
                                    {
                                        if (s.ChunkType == chunk.ChunkType)
                                        {
                                            commentLine = s.Line - 1;//We look for the line number of whatever is the first token (Name,Package,etc)
                                            chunk.Dispose();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // A chunk without pieces uses its own line.
                                    commentLine = chunk.Line - 1;
                                }
                                chunk.Dispose();
                                break;
                            }
                            chunk.Dispose();
                        }
                        // When no qualifying chunk is found, nothing is cached, so the next call
                        // queries the server again.
                        if (commentLine != -1)
                        {
                            offsetTable.Add(obj.ObjectID, commentLine);
                        }

                    }
                }
                catch (System.Exception)
                {
                    // A failing query or parse caches 0, so the object keeps server line numbers
                    // and is not queried again.
                    offsetTable.Add(obj.ObjectID, 0);
                }
            }
        }

        #endregion
    }
}
