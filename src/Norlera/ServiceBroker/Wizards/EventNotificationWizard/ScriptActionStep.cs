namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public partial class ScriptActionStep : BaseEventNotificationWizardStep
    {
        public ScriptActionStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ceExecute and ceCreateScript share RadioGroupIndex 1, so an unchecked execute box means
        /// the source script is only created.
        /// </summary>
        protected override bool ClosingFromNext()
        {
            Context.ScriptAction = ceExecute.Checked ? ScriptAction.ExecuteScripts : ScriptAction.CreateSourceScript;
            return true;
        }
    }
}
