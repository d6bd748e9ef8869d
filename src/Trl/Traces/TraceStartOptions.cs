/*
 * Holds two user-set options for starting a trace, shown and edited as grid properties: the
 * maximum trace space in megabytes, starting at 50, and how long the server collects the trace in
 * minutes, starting at 30.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Traces
{
    internal sealed class TraceStartOptions:BaseGlobalizedObject
    {
        int maxFileSize = 50;
        int traceLifeTime = 30;
        public TraceStartOptions()
        {
            // Every property is visible and editable by default, so both options appear in the
            // grid without any extra rules.
            DefaultEditable = true;
            DefaultVisible = true;
        }

        [GlobalizedCategory("General")]
        [GlobalizedName("Maximum space allocated for trace (MB)")]
        [GlobalizedDescription("Generate drop command for others snapshot of the database.")]
        [PropertyOrder(0)]
        [System.ComponentModel.Browsable(true)]
        public int MaximumFileSize
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return maxFileSize; }

            [System.Diagnostics.DebuggerStepThrough]
            set { maxFileSize = value; }

        }

        [GlobalizedCategory("General")]
        [GlobalizedName("Time server collects the trace (Minutes)")]
        [System.ComponentModel.Browsable(true)]
        [PropertyOrder(0)]
        public int TraceLifeTime
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return traceLifeTime; }

            [System.Diagnostics.DebuggerStepThrough]
            set { traceLifeTime = value; }
        }

        protected override void CalculateVisible()
        {
            // Adds no visibility rules of its own and defers entirely to the base.
            base.CalculateVisible();
        }
    }
}
