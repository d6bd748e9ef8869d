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
             return true;
        }
    }
}
