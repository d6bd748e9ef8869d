using System;
using System.Linq;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	/// <summary>
	/// The wizard's last page: the scripts, in the order they run, and their outcome.
	/// </summary>
	public partial class SummaryStep : BaseTransportSecurityStep
	{
		public SummaryStep()
		{
			InitializeComponent();
		}

		protected override void ShownFromNext()
		{
			// Each script starts with a comment naming the server it runs on.
			meScripts.Text = Context.Scripts == null ? string.Empty : string.Join(Environment.NewLine, Context.Scripts.Select(s => s.Value));

			if (Context.Exception != null)
			{
				lblOutcome.Text = Global.GetString(GetType(), "The scripts ended with an error: {0}", Context.Exception.Message);
			}
			else if (Context.ScriptAction == EnumCreateScriptAction.SCRIPT_NONE)
			{
				lblOutcome.Text = Global.GetString(GetType(), "The scripts were not run.");
			}
			else
			{
				lblOutcome.Text = Global.GetString(GetType(), "Done: the scripts were run on both servers.");
			}

			// The execution step locked Next while the scripts ran; here it is Finish.
			Wizard.NextEnabled = true;
		}
	}
}
