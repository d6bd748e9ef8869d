using Quest.Toad.SqlServer.Trl.Views;

namespace Quest.Toad.SqlServer.Common.Activities
{
    /// <summary>
    /// Loads the view object the script of a view is built from (see
    /// ViewObjectScriptTrl.EnumTasks).
    /// </summary>
    public sealed class ViewObjectsLoadActivity : LoadingWorkflow
    {
        public ViewObjectsLoadActivity()
            : base("ViewObjectsLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddSqlObjectLoading(ViewObjectScriptTrl.EnumTasks.ViewSqlObject.ToString());
            this.CanModifyActivities = false;
        }
    }
}
