/*
 * Wizard step that chooses whether an event notification covers the whole database or one queue.
 * The radio buttons and the queue combo drive the Next button, and moving forward stores the
 * choice in the wizard Context.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
	using System;
	using Quest.Toad.SqlServer.Trl.ServiceBroker;

	public partial class ScopeStep : BaseEventNotificationWizardStep
	{
		public ScopeStep()
		{
			InitializeComponent();
		}

		protected override void ShownFromNext()
		{
			// Reloads the queue list for the Context's connection and database each time the step
			// is entered going forward.
			cbQueue.Trl = ServiceBrokerQueueListTrl.GetTrl(Context.Connection, Context.Database);
		}

		protected override void ShownFromBack()
		{
			// The events step leaves Next disabled while nothing is selected there.
			RefreshUiState();
		}

		private void RefreshUiState()
		{
			if (ceDatabase.Checked) {
				Wizard.NextEnabled = true;
			} else {
				// Queue scope needs a queue chosen before Next is allowed.
				Wizard.NextEnabled = !string.IsNullOrEmpty(cbQueue.Text);
			}
			cbQueue.Enabled = lblQueueName.Enabled = ceQueue.Checked;
		}

		private void QueueEditValueChanged(object sender, EventArgs e)
		{
			RefreshUiState();
		}

		private void RadioCheckedChanged(object sender, EventArgs e)
		{
			RefreshUiState();
		}

		protected override bool ClosingFromNext()
		{
			Context.InitiatingQueue = ceDatabase.Checked ? string.Empty : cbQueue.Text;
			Context.ScopeType = ceDatabase.Checked ? EnumScopeType.DATABASE : EnumScopeType.QUEUE;
			return true;
		}
	}
}
