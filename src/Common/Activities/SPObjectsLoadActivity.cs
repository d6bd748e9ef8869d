using Quest.Toad.SqlServer.Trl.StoredProcs;

namespace Quest.Toad.SqlServer.Common.Activities
{
    /// <summary>
    /// Loads the stored procedure object the script of a stored procedure is built from (see
    /// StoredProcObjectScriptTrl.EnumTasks).
    /// </summary>
    public sealed class SPObjectsLoadActivity : LoadingWorkflow
    {
        public SPObjectsLoadActivity()
            : base("SPObjectsLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddSqlObjectLoading(StoredProcObjectScriptTrl.EnumTasks.SPSqlObject.ToString());
            this.CanModifyActivities = false;
        }
    }
}
