using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
    /// <summary>
    /// Loads the trls a stored procedure object is read from, one activity per SPSqlObject.EnumTrls
    /// value.
    /// </summary>
    public sealed class StoredProcLoadActivity : LoadingWorkflow
    {
        public StoredProcLoadActivity()
            : base("StoredProcLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(SPSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
