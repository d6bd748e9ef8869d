using System;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    /// <summary>
    /// The event notification wizard. Its steps share one context; the notification is created
    /// in the database of the object the wizard was started on.
    /// </summary>
    public partial class EventNotificationWizardForm : BaseDoeWizardForm
    {
        private readonly EventNotificationContext _context = new EventNotificationContext();

        public EventNotificationWizardForm()
        {
            InitializeComponent();

            selectModeStep.Join(wizard1, pageSelectMode, _context);
            scopeStep.Join(wizard1, pageScope, _context);
            selectEventsStep.Join(wizard1, pageSelectEvents, _context);
            scriptActionStep.Join(wizard1, pageScriptAction, _context);
            scriptExecutionStep.Join(wizard1, pageScriptExecution, _context);
            summaryStep.Join(wizard1, pageSummary, _context);
        }

        /// <summary>
        /// The database is read from the selected object's locator, so any object of a database
        /// starts the wizard.
        /// </summary>
        protected override Type TrlType
        {
            get { return typeof(ITrl); }
        }

        /// <summary>
        /// Runs once the wizard's connection and object are set, before the form is shown.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _context.Connection = Connection;
            if (Trl != null)
            {
                _context.Database = Trl.Parser.Schema;
            }
        }
    }
}
