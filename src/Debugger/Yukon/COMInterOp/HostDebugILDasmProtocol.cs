/*
 * COM interop declarations for a T-SQL debugging protocol: enums and structs marshaled across the
 * boundary, and five IUnknown-based interfaces bound by GUID. A debugger registers its
 * IHostDebugDebuggerInstance through IHostDebugServerInstance.Register and keeps the returned
 * cookie for Unregister. IHostDebug sends commands, while IHostDebugEvent receives callbacks. Both
 * identify the code they act on by batch id (bid), worker id (wid) and often nesting level (nlvl).
 * Callstacks, symbol lists and spans cross as a count plus a raw IntPtr, which the caller must
 * walk element by element with the struct layouts declared here.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp
{
    /// <summary>
    /// Bits can combine; for example Stepped | Breakpoint is 3.
    /// </summary>
    [Flags]
    public enum DebugStep
    {
        Stepped         = 0x1,
        Breakpoint      = 0x2,
        BreakExecution  = 0x8
    }

    /// <summary>
    /// ServerDebugStepResult
    /// </summary>
    public enum DebugContinue
    {
        /// <summary>
        /// These numbers are passed as-is to IHostDebug.Continue, so the values matter, not the
        /// names.
        /// </summary>
        StepInto = 0,
        StepOver = 1,
        StepToReturn =2,
        Continue = 3
    }

    /// <summary>
    /// Bits found in DebugSymbol.Properties, which is declared uint, so a cast is needed before
    /// testing them. For example Local | ReadOnly is 0x22.
    /// </summary>
    [Flags]
    public enum DebugSymbolProperties
    {
        Global=0x1,
        Local=0x2,
        Parameter=0x4,
        VarNA1=0x8,
        VarNA2=0x10,
        ReadOnly=0x20,
        Null=0x40,
        Xml=0x80,
        Text=0x100
    }

    public enum DebugSymbolType
    {
        Text=0,
        Compound=1,
        Binary=2
    }

    /// <summary>
    /// Field order and types define the marshaled layout: three sequential uints, 12 bytes.
    /// </summary>
    public struct DebugSpan
    {
        public uint line;
        public uint startOffset;
        public uint endOffset;
    }

    public struct DebugBatchStatement
    {
        // Fields
        public DebugSpan span;
        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL, which affects the struct size.
        /// </summary>
        public bool isDynamic;
        public uint bid;
        public uint wid;
        public uint nlvl;
    }

    // Stored procedure\Trace\Debugger frame
    public struct DebugProcStatement
    {
        public DebugSpan span;
        public bool IsDynamic;

        // Stored procedure id, 0 for dynamic SQL
        public uint prid;
        /// <summary>
        /// The LPWStr marshaling applies to the Database field that follows the comment.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        // Database name
        public string Database;

        // Database Id, 0 for Resource Db
        public uint dbid;
    }
    public struct DebugProcStackFrame
    {
        public DebugProcStatement procStatement;
        public ulong esp;
    }

    /// <summary>
    /// Used to display the call stack in C# - have to convert to an array list
    /// </summary>
    public struct DebugBatchStackFrame
    {
        public DebugBatchStatement batchStatement;
        public ulong esp;
    }
    
    /// <summary>
    /// Value is an unmanaged pointer whose contents are not interpreted here; SymbolType tells its
    /// kind.
    /// </summary>
    public struct DebugSymbol
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string TypeName;
        public uint Properties;
        public DebugSymbolType SymbolType;
        public IntPtr Value;
    }

    [ComImport, Guid("87bc18dc-c8b3-11d5-ae96-00b0d0e93cc1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHostDebugServerInstance
    {
        void Register(string clientMachine, uint clientPid, [In, MarshalAs(UnmanagedType.Interface)] IHostDebugDebuggerInstance hostInstance, [In, MarshalAs(UnmanagedType.Bool)] bool alwaysfalse, out uint serverCookie, out uint serverPid);
        void Unregister(uint dwCookie);
        void Ping();
    }

    [ComImport, Guid("87bc18de-c8b3-11d5-ae96-00b0d0e93cc1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHostDebug
    {
        void Continue(uint bid, uint wid, DebugContinue step);
        void StopDebugEvents();
        /// <summary>
        /// breakpointCount elements are read from the raw breakpoints pointer, so the caller must
        /// lay out and pin that memory.
        /// </summary>
        void SetBreakpoints(bool fEnable, int breakpointCount, IntPtr breakpoints);
        /// <summary>
        /// Returns the number of frames and a pointer to them. Each frame must be read with
        /// Marshal.PtrToStructure, stepping by the struct size.
        /// </summary>
        void GetCallstack(uint bid, uint wid, out int statementCount, out  IntPtr statements);
        void AsyncBreak(uint bid, uint wid);
        void RevokeBreak(uint bid, uint wid);
        void SetSym(uint bid, uint wid, uint nlvl, ref DebugSymbol symbol);
        /// <summary>
        /// The count is a ushort, so one call reports at most 65535 symbols.
        /// </summary>
        void GetSyms(uint bid, uint wid, uint nlvl, out ushort symbolCount,out IntPtr symbols);
        void GetGlobalSym(uint bid, uint wid, [MarshalAs(UnmanagedType.LPWStr)] string variable, out DebugSymbol pSymbol);
        void LookupTaskIdentifier(uint bid, uint wid, out uint taskid);
        void StopDebugging();
        void CreateManagedDebuggerHost([MarshalAs(UnmanagedType.LPWStr)] string version, [MarshalAs(UnmanagedType.LPWStr)] string arg);
        void ToggleManaged(bool fEnableManaged);
        void Ping();
    }

    [ComImport, Guid("87bc18df-c8b3-11d5-ae96-00b0d0e93cc1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHostDebugBinary
    {
        /// <summary>
        /// A StringBuilder marshals as a wide-char buffer whose capacity sets its size, so capacity
        /// must be set before the call.
        /// </summary>
        void Get(ulong offset, uint bytesToRead, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, out uint bytesRead);
        void Set(uint bytesToWrite, IntPtr buffer);
        void GetSize(out uint size);
    }

    /// <summary>
    /// Callback sink. Push and PushDynamic hand over spanCount DebugSpan entries at the spans
    /// pointer, with a UInt16 count.
    /// </summary>
    [ComImport, Guid("87bc18dd-c8b3-11d5-ae96-00b0d0e93cc1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHostDebugEvent
    {
        void NewConnection(uint spidParent, uint bidParent, uint widParent, uint spid, [MarshalAs(UnmanagedType.LPWStr)] string sqlServer,
            [MarshalAs(UnmanagedType.LPWStr)] string machine, [MarshalAs(UnmanagedType.LPWStr)] string clientMachine,
            [MarshalAs(UnmanagedType.LPWStr)] string clientProcessName, [MarshalAs(UnmanagedType.LPWStr)] string clientUserName, uint pid, uint dwThreadId);
        void NewBatch(uint bid);
        void NewWorker(uint bid, uint wid, uint nlvl);
        void Push(uint bid, uint wid, [MarshalAs(UnmanagedType.LPWStr)] string databaseName, [MarshalAs(UnmanagedType.LPWStr)] string objectName,
            uint dbid, uint prid, uint nlvl, ulong esp, uint threadId, UInt16 spanCount, IntPtr spans);
        void PushDynamic(uint bid, uint wid, uint nlvl, ulong esp, uint threadId, [MarshalAs(UnmanagedType.LPWStr)] string text, UInt16 spanCount, IntPtr spans);

        /// <summary>
        /// The span is passed by value as the 12-byte DebugSpan struct.
        /// </summary>
        void Step(uint bid, uint wid, uint prid, uint nlvl, DebugStep stepkind, DebugSpan span, uint threadId);
        void Pop(uint bid, uint wid, uint nlvl);
        void CloseConnection(uint spid);
        void CloseBatch(uint bid);
        void CloseWorker(uint bid, uint wid);
        void Trace(uint bid, uint wid, [MarshalAs(UnmanagedType.LPWStr)] string output);

        void CallManagedFromTsql(uint bid, uint wid, uint taskid);
        void ReturnToTsqlFromManaged(uint bid, uint wid, uint taskid);
        void CallTsqlFromManaged(uint bid, uint wid, uint taskid);
        void ReturnToManagedFromTsql(uint bid, uint wid, uint taskid);

        void Ping();
    }

    [ComImport, Guid("87bc18db-c8b3-11d5-ae96-00b0d0e93cc1"),InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHostDebugDebuggerInstance
    {
        /// <summary>
        /// Receives one interface pointer as object and returns another through the out parameter,
        /// both untyped.
        /// </summary>
        void OnMatch([MarshalAs(UnmanagedType.LPWStr)] string clientMachine,
            uint pidClient,
            [In, MarshalAs(UnmanagedType.Interface)] object hostDebug,
            [MarshalAs(UnmanagedType.Interface)] out object debugEvent);
        void Ping();
    }
}
