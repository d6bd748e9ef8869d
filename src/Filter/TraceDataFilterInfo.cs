using System;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Filter
{
  /// <summary>
  /// Filter of the data tab of a saved trace file. Its statement reads the trace rows through
  /// fn_trace_gettable, with the trace file passed as the @TraceFileSpec parameter, the way the
  /// trace data query does.
  /// </summary>
  [Serializable]
  public sealed class TraceDataFilterInfo : DataFilterInfo
  {
    /// <summary>
    /// The source a trace data statement selects from.
    /// </summary>
    public const string FromClause = "::fn_trace_gettable(@TraceFileSpec, -1)";

    public TraceDataFilterInfo()
    {
    }

    public TraceDataFilterInfo( TraceDataFilterInfo copy )
      : base( copy )
    {
    }

    public override object Clone()
    {
      return new TraceDataFilterInfo( this );
    }
  }
}
