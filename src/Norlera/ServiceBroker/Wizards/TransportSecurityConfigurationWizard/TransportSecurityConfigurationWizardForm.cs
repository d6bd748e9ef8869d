using System;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	/// <summary>
	/// The transport security configuration wizard. Its steps share one context; the connection
	/// the wizard was started on is the initiator side, the target is chosen in the first step.
	/// </summary>
	public partial class TransportSecurityConfigurationWizardForm : BaseDoeWizardForm
	{
		private readonly TransportSecurityContext _context = new TransportSecurityContext();

		public TransportSecurityConfigurationWizardForm()
		{
			InitializeComponent();

			selectTargetStep.Join(wizard1, pageSelectTarget, _context);
			selectEndpointsStep.Join(wizard1, pageSelectEndpoints, _context);
			scriptExecutionStep.Join(wizard1, pageScriptExecution, _context);
			summaryStep.Join(wizard1, pageSummary, _context);
		}

		/// <summary>
		/// Only the connection of the selected object is used, so any object starts the wizard.
		/// </summary>
		protected override Type TrlType
		{
			get { return typeof(ITrl); }
		}

		/// <summary>
		/// Runs once the wizard's connection is set, before the form is shown.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			_context.InitiatorConnection = Connection;
		}
	}
}
