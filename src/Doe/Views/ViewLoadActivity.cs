using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Doe.Views
{
    /// <summary>
    /// Loads the trls a view object is read from, one activity per ViewSqlObject.EnumTrls value.
    /// </summary>
    public sealed class ViewLoadActivity : LoadingWorkflow
    {
        public ViewLoadActivity()
            : base("ViewLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(ViewSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
