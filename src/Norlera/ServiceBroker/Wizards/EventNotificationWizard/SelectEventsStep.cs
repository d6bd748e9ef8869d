/*
 * Hosts an event selection control as a wizard page. Each time the page is entered from the
 * previous step, it resets Context.Events, initializes the control with the connection, database
 * and scope, and sets the title and description by scope. Leaving by Next stores the selected
 * events in Context.Events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    public partial class SelectEventsStep : BaseEventNotificationWizardStep
    {
        public SelectEventsStep()
        {
            InitializeComponent();
            eventSelectControl.SelectionChanged += SelectionChanged;
        }

        private void SelectionChanged(object sender, System.EventArgs e)
        {
            // Next is enabled only while at least one event is selected.
            Wizard.NextEnabled = (eventSelectControl.GetSelectedEvents().Count > 0);
        }

        protected override void ShownFromNext()
        {
            Init(Context.Connection, Context.Database);
            // Called directly so the Next button matches the newly initialized control before any
            // selection change is raised.
            SelectionChanged(this, System.EventArgs.Empty);

            if(Context.ScopeType == EnumScopeType.DATABASE)
            {
                Page.PageTitle = Global.GetString(GetType(), "SQL Events");
                Page.Description = Global.GetString(GetType(), "Select the SQL DDL event types that will generate a notification.");
            }
            else
            {
                Page.PageTitle = Global.GetString(GetType(), "Queue Events");
                Page.Description = Global.GetString(GetType(), "Select the queue events that will generate a notification."); 
            }
        }

        protected override bool ClosingFromNext()
        {
            Context.Events = new List<string>();
            Context.Events = eventSelectControl.GetSelectedEvents();
            return true;
        }

        private void Init(IConnection connection, string database)
        {
            // Each entry from the previous step starts with an empty event list, which is passed
            // to the control along with the scope type.
            Context.Events = new List<string>();

            eventSelectControl.Init(connection, database, Context.ScopeType, Context.Events);
        }
    }
}
