using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public partial class SelectModeStep : BaseEventNotificationWizardStep
    {
        public SelectModeStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ceAutoCreate and ceManual share RadioGroupIndex 1, so an unchecked auto-create box means
        /// manual mode.
        /// </summary>
        protected override bool ClosingFromNext()
        {
            Context.AutoCreateTargetService = ceAutoCreate.Checked;
            if (!ceAutoCreate.Checked)
            {
                // Defined manually: the user gives the target queue, optionally with its activation
                // procedure; the wizard stays on this step when the dialog is cancelled.
                using (CreateQueueForm form = new CreateQueueForm(Context.TargetConnection, Context.TargetDatabase))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return false;
                    }
                    Context.TargetQueue = form.QueueName;
                    Context.TargetQueueSchema = form.QueueSchema;
                    Context.TargetQueueScript = form.GetCreationScript();
                }
            }
            else
            {
                // A queue defined manually before Back is not the one made with the service.
                Context.TargetQueue = Context.TargetQueueSchema = null;
            }
            return true;
        }
    }
}
