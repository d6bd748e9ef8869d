using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Debugger;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
#region StackInfo class

/// <summary>
/// The StackInfo class provides information about a stored procedure invocation stack frame. 
/// </summary>
public sealed class StackInfo
{

#region private imembers

    // MSSQLDB procedure batch ID
    private uint            bid;

    // MSSQLDB procedure widnow ID
    private uint            wid;

    // MSSQLDB nesting level of the procedure
    private uint            nlvl;

    // MSSQLDB parent wid (not all versions support this)
    private uint            prid;

    // Database context
    private uint            dbid;

    // Information about the procedure
    private ITrl            trl;

    // Not null if this is a dynamic SQL stack.
    private string          text;

    // The span array is populated during the single step, without spans RunTo would
    // be useless.
    private COMInterOp.DebugSpan[]   spans;

    // True if the variable list needs to be populated
    private bool            refreshVariables = true;
    
    // True if the parameter list needs to be populated.
    private bool            refreshParameters = true;

#endregion
    
#region constructors
    
    // Information provided when called from Yukon_IDebugCallback.HitBreakFromCLR()
    //
    public StackInfo(uint bid, uint wid, uint nlvl, string text, COMInterOp.DebugSpan[] spans)
    {
        this.bid = bid;
        this.wid = wid;
        this.nlvl = nlvl;
        this.text = text;
        if (spans != null)
        {
            // The caller's array is copied, so later changes to it do not alter this frame's
            // spans. A null array leaves spans null, and SpanCount, DumpInformation and GetSpans
            // callers must allow for that.
            this.spans = (COMInterOp.DebugSpan[])spans.Clone();
        }
    }

    // Information provided when called from Yukon_IDebugCallback.BeginInvokeMethod()
    //
    public StackInfo(uint bid, uint wid, uint nlvl, uint prid, uint dbid, ITrl trl, COMInterOp.DebugSpan[] spans)
    {
        this.bid = bid;
        this.wid = wid;
        this.nlvl = nlvl;
        this.prid = prid;
        this.dbid = dbid;
        this.trl = trl;
        if (spans != null)
        {
            // Copied for the same reason as in the other constructor; a null array leaves spans
            // null.
            this.spans = (COMInterOp.DebugSpan[])spans.Clone();
        }
    }

#endregion

    /// <summary>
    /// Matches a MSSQLDB span with a Toad line number.
    /// </summary>
    /// <param name="span">The MSSQLDB span.</param>
    /// <returns>The Toad's one-based line number.</returns>
    public int MatchSpanLineNumber(COMInterOp.DebugSpan span)
    {
        // Yukon can differentiate statements on the same line, current implementation of
        // Toad.Debugger won't.
        
        return (int)span.line;
    }

#region properties

    /// <summary>
    /// Gets a value indicating if this is a dynamic SQL statement.
    /// </summary>
    public bool IsDynamic {
        // A frame counts as dynamic SQL whenever text is non-null, even if it is empty. Only the
        // constructor used for HitBreakFromCLR sets text, so frames built from BeginInvokeMethod
        // are never dynamic.
        get { return (text != null); }
    }

    /// <summary>
    /// Gets the text of the dynamic statement.
    /// </summary>
    public string Text {
        get { return text; }
    }

    /// <summary>
    /// Gets the MSSQLDB batch Id.
    /// </summary>
    public uint Bid {
        get {
            return bid;
        }
    }

    /// <summary>
    /// Gets the MSSQLDB window Id.
    /// </summary>
    public uint Wid {
        get {
            return wid;
        }
    }

    /// <summary>
    /// Gets the nesting level of the procedure.
    /// </summary>
    public uint Nlvl {
        get {
            return nlvl;
        }
    }

    /// <summary>
    /// Gets or sets the Parent Window id. May not be available for all version of Yukon.
    /// </summary>
    public uint Prid {
        get {
            return prid;
        }
        set {
            prid = value;
        }
    }

    /// <summary>
    /// Gets the procedure information.
    /// </summary>
    public ITrl Trl {
        get {
            return trl;
        }
    }

    /// <summary>
    /// Gets the database context.
    /// </summary>
    public uint Dbid {
        get {
            return dbid;
        }
    }

    /// <summary>
    /// Gets the number of spans.
    /// </summary>
    public int SpanCount {
        // Throws NullReferenceException when the frame was built with null spans.
        get { return spans.Length; }
    }
#endregion

    /// <summary>
    /// Returns the work span information.
    /// </summary>
    /// <returns>Array of COMInterOp.DebugSpan structures.</returns>
    public COMInterOp.DebugSpan[] GetSpans()
    {
        // Returns the internal array itself, so callers that write to it change this frame's
        // spans.
        return spans;
    }

    /// <summary>
    /// Watch that is currently in scope.
    /// </summary>
    private Hashtable variables = new Hashtable();
    
    /// <summary>
    /// Adds watch to the in scope list. References the original watch and the
    /// instance of watch that is at the top of the list.
    /// </summary>
    /// <param name="w">Watch to modify.</param>
    public bool AddVariable(Watch w)
    {
        // Variables are keyed by Watch.Name, so two watches with the same name cannot both be in
        // scope.
        lock (variables)
        {
            if (variables.ContainsKey(w.Name))
            {
                // An existing entry is replaced only while RefreshVariables is true; otherwise the
                // first watch added under that name is kept and false is returned.
                if (refreshVariables)
                {
                    variables[w.Name] = w;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            variables.Add(w.Name, w);
            return true;
        }
    }
    
    /// <summary>
    /// Returns a list of variables that are in scope.
    /// </summary>
    /// <returns>Array of Watch objects.</returns>
    public Watch[] GetVariables()
    {
        lock (variables)
        {
            Watch[] w = new Watch[variables.Count];
            // The copy is taken under the lock, so callers get a snapshot they can enumerate while
            // other threads add or clear entries.
            variables.Values.CopyTo(w, 0);
            return w;
        }
    }

    /// <summary>
    /// Gets or sets if variables need to be refreshed before use.
    /// </summary>
    public bool RefreshVariables {
        get {
            return refreshVariables;
        }
        set {
            refreshVariables = value;
        }
    }

    /// <summary>
    /// Removes variables from scope.
    /// </summary>
    public void ClearVariables()
    {
        lock (variables)
        {
            variables.Clear();
        }        
    }

    /// <summary>
    /// Parameters that were passed into the procedure.
    /// </summary>
    private Hashtable parameters = new Hashtable();

    /// <summary>
    /// Adds watch to the procedure's parameter list.
    /// </summary>
    /// <param name="w">Watch to modify.</param>
    /// <returns>True if successful, false if parameter already exists.</returns>
    public bool AddParameter(Watch w)
    {
        lock (parameters)
        {
            // Unlike AddVariable, an existing parameter is never replaced, whatever
            // RefreshParameters says; the first watch added under a name is kept.
            if (parameters.ContainsKey(w.Name))
            {
                return false;
            }
            parameters.Add(w.Name, w);
            return true;
        }
    }

    /// <summary>
    /// Retrieves list of watches for all procedure parameters.
    /// </summary>
    /// <returns>Array of Watch objects.</returns>
    public Watch[] GetParameters()
    {
        lock (parameters)
        {
            Watch[] w = new Watch[parameters.Count];
            parameters.Values.CopyTo(w, 0);
            return w;
        }
    }

    /// <summary>
    /// Gets or sets if parameter list needs to be repopulated.
    /// </summary>
    public bool RefreshParameters {
        get {
            return refreshParameters;
        }
        set {
            refreshParameters = value;
        }
    }
    
    /// <summary>
    /// Clears the procedure parameter list.
    /// </summary>
    public void ClearParameters()
    {
        lock (parameters)
        {
            parameters.Clear();
        }        
    }

    /// <summary>
    /// Dumps the information stored in the class to the debugging stream.
    /// </summary>
    public void DumpInformation()
    {
        // Tracing runs only when the command line sets yukondebuglog to exactly "1".
        if (Global.CommandLineArguments["yukondebuglog"] == "1")
        {
            try
            {
                // Holding YukonTrace.synch keeps the lines of one dump together when several
                // threads trace at once.
                lock (YukonTrace.synch)
                {
                    YukonTrace.Write(">StackInfo Dump");
                    YukonTrace.Write(">  bid:{0}, wid:{1}, nlvl:{2}", bid, wid, nlvl);
                    YukonTrace.Write(IsDynamic ? ">  Dynamic" : ">  Object " + ((trl != null) ? trl.Name : string.Empty));
                    YukonTrace.Write(">  prid:{0}", prid);
                    YukonTrace.Write(">  text:{0}", text == null ? "null" : text);
                    YukonTrace.Write(">  Spans");
                    foreach (COMInterOp.DebugSpan s in spans)
                    {
                        YukonTrace.Write(">   [{0}]:{1}-{2}", s.line, s.startOffset, s.endOffset);
                    }
                    YukonTrace.Write(">  Vars");
                    lock (variables)
                    {
                        foreach (Watch v in variables.Values)
                        {
                            YukonTrace.Write(">   {0}: {1}, {2} = {3}", v.Name, v.ContextType, v.ContextLevel, v.Tag == null ? "no tag" : v.Tag.ToString());
                        }
                    }
                    YukonTrace.Write(">  Params");
                    lock (parameters)
                    {
                        foreach (Watch p in parameters.Values)
                        {
                            YukonTrace.Write(">   {0}: {1}, {2} = {3}", p.Name, p.ContextType, p.ContextLevel, p.Tag == null ? "no tag" : p.Tag.ToString());
                        }
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Returns a String that represents the current Object.
    /// </summary>
    /// <returns>A String that represents the current Object.</returns>
    public override string ToString()
    {
        try
        {
            // A formatting failure falls back to the bare type name, so ToString never throws.
            return string.Format("StackInfo {0} bid:{1}, wid:{2}, nlvl:{3}", IsDynamic ? ">  Dynamic" : ">  Object", bid, wid, nlvl);
        }
        catch
        {
            return "StackInfo";
        }
    }
}

#endregion
}
