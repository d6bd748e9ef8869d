using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
    /// <summary>
    /// Loads the trls a firewall rule object is read from, one activity per
    /// FirewallRuleSqlObject.EnumTrls value.
    /// </summary>
    public sealed class FirewallRuleLoadActivity : LoadingWorkflow
    {
        public FirewallRuleLoadActivity()
            : base("FirewallRuleLoadActivity")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            AddTrlLoadings(typeof(FirewallRuleSqlObject.EnumTrls));
            this.CanModifyActivities = false;
        }
    }
}
