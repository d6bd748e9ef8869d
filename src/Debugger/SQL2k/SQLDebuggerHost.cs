/*
 * Turns the debug-session callbacks of the ISqlDebugHost interface into .NET events and log
 * entries. OnNewSPID has to arrive first: it stores the session spid and the
 * ISqlDebugEventCallback that OnStepComplete later pings. ProcedureID should be set before that
 * callback, because OnNewSPID returns it to the caller as pprid. OnNewSP unpacks an unmanaged
 * array of line numbers for the NewStoredProcedure subscribers. Dispose drops every subscriber by
 * nulling the events.
 */
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
    using SDICLNTLib;
    using System;
    using System.Text;

   internal sealed class SQLDebuggerHost : SqlDebugHost, ISqlDebugHost, IDisposable
   {

   
      #region Constructor

      public SQLDebuggerHost()
      {
      }

      #endregion
      
      #region Events

      public event System.EventHandler CloseSpidEvent;
      private void OnCloseSpidEvent()
      {
         if (CloseSpidEvent != null)
         {
            CloseSpidEvent(this, new EventArgs());
         }
      }

      public event System.EventHandler NewSPIDEvent;
      private void OnNewSPIDEvent()
      {
         if(NewSPIDEvent != null)
         {
            NewSPIDEvent(this, new EventArgs());
         }
      }

      public event ExecutionLoggingDelegate UpdateEvent;

      public event OpenObjectDelegate NewStoredProcedure;
      private void OnSendNewSPEvent(OpenObjectEventArgs args)
      {
         if(NewStoredProcedure != null)
         {
            NewStoredProcedure(args);
         }
      }

      public event StepCompleteDelegate StepComplete;
      private void OnStepCompleteEvent(StepCompleteEventArgs args)
      {
         if(StepComplete != null)
         {
            StepComplete(args);
         }
      }

      #endregion

      #region Properties

      public int SPID {get {return m_spid;}}
      
      /// <summary>
      /// Write-only. It is read only in OnNewSPID, which returns it as pprid.
      /// </summary>
      public int ProcedureID {set {m_ProcedureID =value;}}

      public ISqlDebugEventCallback Callback { get { return m_pCallback; } }

      #endregion
     
      #region ISqlDebugHost interface methods
      
      /// <summary>
      /// Raises StepComplete with the database, the procedure id and the statement index idx. It
      /// then pings back on the spid through the callback stored by OnNewSPID, so it relies on that
      /// call having come first.
      /// </summary>
      public void OnStepComplete(uint sid, uint spid, uint pid, uint tid, string pszDB, uint procid, ushort idx, ushort off, int fBpHit)
      {
         if( Settings.LogOnStepComplete )
         {
            UpdateEvent(new ExecutionLoggingEventArgs("OnStepComplete", string.Format("sid: {0}, spid: {1}, pid: {2}, tid: {3}, pszDB: {4}, procid: {5}, idx: {6}, off: {7}, fBpHit: {8}",sid,spid,pid,tid,pszDB,procid,idx,off,fBpHit)));
         }
         OnStepCompleteEvent(new StepCompleteEventArgs(pszDB,(int)procid, idx));
         m_pCallback.Ping(spid);
      }

      /// <summary>
      /// rgelt points to celt signed 16-bit values laid out 2 bytes apart. For celt = 3 they are
      /// read at byte offsets 0, 2 and 4 and widened to int. With logging on, the list is written
      /// as "{a b c }", with a trailing space before the brace.
      /// </summary>
      public void OnNewSP(uint sid, uint pid, uint spid, string pszDB, uint procid, int celt, IntPtr rgelt)
      {
         int[] lineNumbers = new int[celt];
         for (int i = 0; i < celt; i++)
         {
            short lineNumber = Marshal.ReadInt16(rgelt, i * 2);
            lineNumbers[i] = (int)lineNumber;
         }
         if (Settings.LogOnNewSP)
         {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (int s in lineNumbers)
            {
               sb.Append(s);
               sb.Append(" ");
            }
            sb.Append("}");
            UpdateEvent(new ExecutionLoggingEventArgs("OnNewSP", string.Format("sid: {0}, pid: {1}, spid: {2}, pszDB: {3}, procid: {4}, celt: {5}, rgelt: {6}, write rgelt: {7}", sid, pid, spid, pszDB, procid, celt, rgelt, sb.ToString())));
         }
         OnSendNewSPEvent(new OpenObjectEventArgs(pszDB, (int)procid, lineNumbers));
      }

      /// <summary>
      /// Errors are only logged. No other event is raised.
      /// </summary>
      public void OnError(uint sid, uint spid, uint pid, uint tid, string pszDBName, uint procid, ushort idx, ushort off, int numErr, string pszErr)
      {
         if (UpdateEvent != null)
            UpdateEvent(new ExecutionLoggingEventArgs("OnError", string.Format("sid: {0}, spid: {1}, pid: {2}, tid: {3}, pszDBName: {4}, procid: {5}, idx: {6}, off: {7}, numErr: {8}, pszErr: {9}",sid,spid,pid,tid,pszDBName,procid,idx,off,numErr,pszErr)));
      }

      public void OnNewBatch(uint sid, uint spid, string pszCmd, ushort nlvl)
      {
         if (UpdateEvent != null)
            UpdateEvent(new ExecutionLoggingEventArgs("OnNewBatch", string.Format("sid: {0}, spid: {1}, pszCmd: {2}, nlvl: {3}",sid,spid,pszCmd,nlvl)));
      }

      public void OnPing()
      {
         if (UpdateEvent != null)
            UpdateEvent(new ExecutionLoggingEventArgs("OnPing",string.Empty));
      }

      public void OnCloseSPID(uint sid, uint pid, uint spid)
      {
         if( Settings.LogOnCloseSPID )
         {
            UpdateEvent(new ExecutionLoggingEventArgs("OnCloseSPID",string.Format("sid: {0}, spid: {1}, pid: {2}",sid,spid,pid)));
         }
         OnCloseSpidEvent();
      }

      /// <summary>
      /// Stores the spid and callback for later pings and answers through the out parameters. pfDDD
      /// is always 1 and psid is a fixed value. pprid is the ProcedureID cast to uint, so an unset
      /// -1 arrives as 4294967295. The host then pings the new spid and raises NewSPIDEvent.
      /// </summary>
      public void OnNewSPID(uint spid, uint pid, string pszServer, ISqlDebugEventCallback pCallback, out int pfDDD, out uint pprid, out uint psid)
      {
         if( Settings.LogOnNewSPID )
         {
            UpdateEvent(new ExecutionLoggingEventArgs("OnNewSPID",string.Format("spid: {0}, pid: {1}, pszServer: {2}",spid, pid, pszServer)));
         }
         m_spid = (int)spid;
         m_pCallback = pCallback;
         pfDDD = 1;
         pprid = (uint)m_ProcedureID;
         psid = 11111;
         m_pCallback.Ping(spid);
         OnNewSPIDEvent();
      }

      #endregion

      #region Public methods
      /// <summary>
      /// After this, events guarded by a null check raise nothing, and the host no longer keeps its
      /// subscribers reachable.
      /// </summary>
      public void Dispose()
      {
         CloseSpidEvent = null;
         NewSPIDEvent = null;
         UpdateEvent = null;
         NewStoredProcedure = null;
         StepComplete = null;
      }
      #endregion

      #region Private fields
      /// <summary>
      /// Stays -1 until OnNewSPID reports a session.
      /// </summary>
      private int m_spid = -1;
      private int m_ProcedureID = -1;
      private ISqlDebugEventCallback m_pCallback;
      #endregion
	}
}
