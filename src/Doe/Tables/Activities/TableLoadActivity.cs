using Quest.Toad.SqlServer.Common.Activities;
using Quest.Toad.SqlServer.Doe.Tables;

namespace Quest.Toad.SqlServer.Doe.Tables.Activities
{
    /// <summary>
    /// Loads the trls a table object is read from, one activity per TableSqlObject.EnumTrls value.
    /// </summary>
    public sealed class TableLoadActivity : LoadingWorkflow
    {
        public TableLoadActivity()
            : base("TableLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(TableSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
