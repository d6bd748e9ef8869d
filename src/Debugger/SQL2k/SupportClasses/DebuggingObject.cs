/*
 * Tracks one debuggable SQL object (its ID, name, owner, text and type) and the breakpoints set on
 * it, and forwards variable reads and breakpoint changes to an SQLDebuggerPL instance. The
 * DebuggerPL setter must run before any breakpoint or variable call. It stores the debugger and
 * fetches this object's breakpoint list, and that list holds the stored breakpoints and also
 * serves as the lock object. Breakpoint changes throw while the debugger state is Running.
 * Database name, current line, nesting level and breakable lines are filled in later through the
 * internal Set methods.
 */
namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
    using System;
    using System.Collections;
    using System.Threading;

    public sealed class DebuggingObject
    {
        private int m_ID;
        private string m_DB = string.Empty;
        private string m_Text;
        private string m_Name;
        private int[] m_BrakeableLines;
        private SQLDebuggerPL m_DebuggerPL;
        private int m_CurrentLine;
        /// <summary>
        /// Starts at -1 until SetNestingLevel is called. It is passed unchanged to the variable and
        /// parameter enumeration calls.
        /// </summary>
        private int m_NestingLevel = -1;
        private ObjectType m_xtype;
        /// <summary>
        /// Assigned only by the DebuggerPL setter, from the debugger's collection for this object
        /// ID. It is also the monitor for every lock in this class, so the breakpoint members throw
        /// while it is still null.
        /// </summary>
        private ArrayList m_BreakPoints;
        private string m_Owner;
        private bool m_ObjectEncrypted;
        /// <summary>
        /// Copy of m_BrakeableLines, cached on first read by BreakableLines.
        /// </summary>
        private int[] m_Lines;

        internal DebuggingObject(int ObjectID, string ObjectName, string ObjectText, ObjectType ObjectType,
                                 string ObjectOwnerName, bool ObjectEncrypted)
        {
            this.m_ID = ObjectID;
            this.m_Text = ObjectText;
            this.m_Name = ObjectName;
            this.m_xtype = ObjectType;
            this.m_Owner = ObjectOwnerName;
            this.m_ObjectEncrypted = ObjectEncrypted;
        }

        /// <summary>
        /// Both enumerations pass the current nesting level, so they reflect the frame set by the
        /// last SetNestingLevel call.
        /// </summary>
        public Variable[] GetLocalVariablesCollection()
        {
            return this.m_DebuggerPL.EnumLocalVariable(this.m_NestingLevel);
        }

        public Variable[] GetParametersCollection()
        {
            return this.m_DebuggerPL.EnumParameters(this.m_NestingLevel);
        }

        public bool SetBreakPoint(int LineNumber)
        {
            int num;

            // BinarySearch needs BreakableLines sorted ascending. A negative result means the line
            // is not breakable, so nothing is stored and false is returned.
            if ((num = Array.BinarySearch(this.BreakableLines, LineNumber)) < 0)
            {
                return false;
            }

            if (this.m_DebuggerPL.DebuggerState != DebuggerState.Running)
            {
                bool locktaken = false;
                ArrayList temp0 = null;
                try
                {
                    // Monitor.Enter with the lockTaken flag is the expanded form of a lock
                    // statement: the finally block calls Exit only if the lock was actually
                    // acquired.
                    Monitor.Enter(temp0 = this.m_BreakPoints, ref locktaken);
                    // The breakpoint records the database name as it is at this moment. There is
                    // no duplicate check, so setting the same line twice stores two entries.
                    this.m_BreakPoints.Add(new Breakpoint(this.m_DB, LineNumber));
                }
                finally
                {
                    if (locktaken)
                    {
                        Monitor.Exit(temp0);
                    }
                }
                // The entry is stored before the debugger is told, and the debugger call happens
                // outside the lock.
                this.m_DebuggerPL.SetBreakPoint(LineNumber, this);
                return true;
            }
            else
            {
                throw new Exception(Settings.EceptionBreakpointsCantBeSetIfDebuggerIsRunning);
            }
        }

        /// <summary>
        /// Re-sends every stored breakpoint to the debugger and holds the list lock for the whole
        /// loop. Unlike SetBreakPoint, it does not check the debugger state.
        /// </summary>
        internal void SetPhisicalBreakpoints()
        {
            bool locktaken = false;
            ArrayList temp0 = null;
            try
            {
                Monitor.Enter(temp0 = this.m_BreakPoints, ref locktaken);
                foreach (Breakpoint breakpoint in this.m_BreakPoints)
                {
                    this.m_DebuggerPL.SetBreakPoint(breakpoint.LineNumber, this);
                }
            }
            finally
            {
                if (locktaken)
                {
                    Monitor.Exit(temp0);
                }
            }
        }

        public bool RemoveBreakPoint(int LineNumber)
        {
            if (this.m_DebuggerPL.DebuggerState != DebuggerState.Running)
            {
                // The debugger is asked to remove the line first, even when no stored entry
                // matches and false is returned.
                this.m_DebuggerPL.RemoveBreakPoint(LineNumber, this);
                bool locktaken = false;
                ArrayList temp0 = null;
                try
                {
                    Monitor.Enter(temp0 = this.m_BreakPoints, ref locktaken);
                    for (int i = 0; i < this.m_BreakPoints.Count; i++)
                    {
                        if (((Breakpoint)this.m_BreakPoints[i]).LineNumber == LineNumber)
                        {
                            // Only the first entry with this line is removed. Returning from
                            // inside try still releases the lock in finally.
                            this.m_BreakPoints.RemoveAt(i);
                            return true;
                        }
                    }
                }
                finally
                {
                    if (locktaken)
                    {
                        Monitor.Exit(temp0);
                    }
                }
                return false;
            }
            else
            {
                throw new Exception(Settings.EceptionBreakpointsCantBeSetIfDebuggerIsRunning);
            }
        }

        public void RemoveAllBreakPoints()
        {
            if (this.m_DebuggerPL.DebuggerState != DebuggerState.Running)
            {
                bool locktaken = false;
                ArrayList temp0 = null;
                try
                {
                    Monitor.Enter(temp0 = this.m_BreakPoints, ref locktaken);
                    // BreakPoints returns a fresh array, so RemoveBreakPoint can delete from
                    // m_BreakPoints during this loop. Its own lock on the same list re-enters,
                    // because Monitor locks are reentrant on the owning thread.
                    foreach (int iLoop in this.BreakPoints)
                    {
                        this.RemoveBreakPoint(iLoop);
                    }
                    this.m_BreakPoints.Clear();
                }
                finally
                {
                    if (locktaken)
                    {
                        Monitor.Exit(temp0);
                    }
                }
            }
            else
            {
                throw new Exception(Settings.EceptionBreakpointsCantBeSetIfDebuggerIsRunning);
            }
        }

        public string DatabaseName
        {
            get
            {
                return this.m_DB;
            }
        }

        internal void SetDatabaseName(string DatabaseName)
        {
            this.m_DB = DatabaseName;
        }

        public int CurrentLine
        {
            get
            {
                return this.m_CurrentLine;
            }
        }

        internal void SetCurrentLine(int LineNumber)
        {
            this.m_CurrentLine = LineNumber;
        }

        public ObjectType ObjectType
        {
            get
            {
                return this.m_xtype;
            }
        }

        public int ObjectNestingLevel
        {
            get
            {
                return this.m_NestingLevel;
            }
        }

        internal void SetNestingLevel(int NestingLevel)
        {
            this.m_NestingLevel = NestingLevel;
        }

        public string FullName
        {
            get
            {
                // Joins database, owner and name with dots: pubs, dbo and p give pubs.dbo.p.
                // Before SetDatabaseName is called the database part is empty, giving .dbo.p.
                return this.m_DB + "." + this.m_Owner + "." + this.m_Name;
            }
        }

        public int ObjectID
        {
            get
            {
                return this.m_ID;
            }
        }

        public string ObjectText
        {
            get
            {
                return this.m_Text;
            }
        }

        public string ObjectName
        {
            get
            {
                return this.m_Name;
            }
        }

        public string ObjectOwner
        {
            get
            {
                return this.m_Owner;
            }
        }

        public int[] BreakableLines
        {
            get
            {
                // The copy is made on first access and then kept. SetBrakeableLines must therefore
                // be called before the first read, and a later call does not change what this
                // returns.
                if (this.m_Lines == null)
                {
                    this.m_Lines = (int[])this.m_BrakeableLines.Clone();
                }
                return this.m_Lines;
            }
        }

        internal void SetBrakeableLines(int[] Lines)
        {
            this.m_BrakeableLines = Lines;
        }

        public int[] BreakPoints
        {
            get
            {
                int[] retValue;
                int i;
                bool locktaken = false;
                ArrayList temp0 = null;
                try
                {
                    Monitor.Enter(temp0 = this.m_BreakPoints, ref locktaken);
                    // Builds a snapshot of the line numbers under the lock, so callers can iterate
                    // it while the list changes.
                    retValue = new int[this.m_BreakPoints.Count];
                    for (i = 0; i < this.m_BreakPoints.Count; i++)
                    {
                        retValue[i] = ((Breakpoint)this.m_BreakPoints[i]).LineNumber;
                    }
                    return retValue;
                }
                finally
                {
                    if (locktaken)
                    {
                        Monitor.Exit(temp0);
                    }
                }
            }
        }

        internal bool ObjectEncrypted
        {
            get
            {
                return this.m_ObjectEncrypted;
            }
        }

        internal SQLDebuggerPL DebuggerPL
        {
            set
            {
                this.m_DebuggerPL = value;
                // Replaces the breakpoint list with the debugger's collection for this object's
                // ID, dropping any list taken from an earlier debugger.
                this.m_BreakPoints = this.m_DebuggerPL.GetBreakPointsCollection(this.ObjectID);
            }
        }
    }
}
