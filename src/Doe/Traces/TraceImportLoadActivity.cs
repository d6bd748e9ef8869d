using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Doe.Traces
{
    /// <summary>
    /// Loads the trls a trace import object is read from, one activity per
    /// TraceImportSqlObject.EnumTrls value.
    /// </summary>
    public sealed class TraceImportLoadActivity : LoadingWorkflow
    {
        public TraceImportLoadActivity()
            : base("TraceImportLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(TraceImportSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
