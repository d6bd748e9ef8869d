using Quest.Toad.SqlServer.Trl.Tables;

namespace Quest.Toad.SqlServer.Common.Activities
{
    /// <summary>
    /// Loads what the script of a table needs: the table object first, then its constraints and
    /// indexes lists, then one index object for each index the table trl lists (see
    /// TableObjectScriptTrl.EnumTasks).
    /// </summary>
    public sealed class TableObjectsLoadActivity : LoadingWorkflow
    {
        public TableObjectsLoadActivity()
            : base("TableObjectsLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddSqlObjectLoading(TableObjectScriptTrl.EnumTasks.TableSqlObject.ToString());
            AddTrlLoading(TableObjectScriptTrl.EnumTasks.TableConstraints.ToString());
            AddTrlLoading(TableObjectScriptTrl.EnumTasks.TableIndexes.ToString());
            AddSqlObjectLoading(TableObjectScriptTrl.EnumTasks.IndexSqlObject.ToString());
            this.CanModifyActivities = false;
        }
    }
}
