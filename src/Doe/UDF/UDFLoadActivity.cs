using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Doe.UDF
{
    /// <summary>
    /// Loads the trls a function object is read from, one activity per UDFSqlObject.EnumTrls value.
    /// </summary>
    public sealed class UDFLoadActivity : LoadingWorkflow
    {
        public UDFLoadActivity()
            : base("UDFLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(UDFSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
