using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	/// <summary>
	/// The choices the scripts are built from: each side's endpoint and user, the authentication,
	/// for certificate authentication each side's certificate, whether it is new and the master key
	/// password, and whether the scripts run.
	/// </summary>
	public partial class SelectEndpointsStep : BaseTransportSecurityStep
	{
		public SelectEndpointsStep()
		{
			InitializeComponent();

			foreach (EndpointAutentication autentication in Enum.GetValues(typeof(EndpointAutentication)))
			{
				cbAuthentication.Properties.Items.Add(new ImageComboBoxItem(autentication.GlobalizedName(), autentication, -1));
			}
			cbAuthentication.EditValue = EndpointAutentication.Windows;
		}

		protected override void ShownFromNext()
		{
			// The target may have changed since the page was last shown, so both lists are filled
			// again.
			lblInitiator.Text = Global.GetString(GetType(), "Initiator: {0}", Context.InitiatorConnection.Name);
			lblTarget.Text = Global.GetString(GetType(), "Target: {0}", Context.TargetConnection.Name);
			FillEndpoints(cbInitiatorEndpoint, Context.InitiatorConnection);
			FillEndpoints(cbTargetEndpoint, Context.TargetConnection);
			RefreshUiState();
		}

		/// <summary>
		/// The server's endpoints as its ServiceBrokerEndpointTrl lists them, the first one chosen; a
		/// server with none takes the name of a new endpoint typed in.
		/// </summary>
		private static void FillEndpoints(ComboBoxEdit combo, IConnection connection)
		{
			combo.Properties.Items.Clear();
			foreach (FastRow row in ServiceBrokerEndpointTrl.GetTrl(connection).FastTable.Rows)
			{
				combo.Properties.Items.Add(DoeUtils.ReadSqlStringField(row, "PointName"));
			}
			combo.SelectedIndex = combo.Properties.Items.Count > 0 ? 0 : -1;
		}

		private bool UsesCertificates
		{
			get { return !EndpointAutentication.Windows.Equals(cbAuthentication.EditValue); }
		}

		private void RefreshUiState()
		{
			// The certificates are asked for every authentication type except Windows.
			bool certificates = UsesCertificates;
			lblCertificate.Enabled = teInitiatorCertificate.Enabled = teTargetCertificate.Enabled = certificates;
			ceNewInitCertificate.Enabled = ceNewTargetCertificate.Enabled = certificates;
			lblMasterPassword.Enabled = teInitiatorMasterPassword.Enabled = teTargetMasterPassword.Enabled = certificates;

			// Next waits for both endpoints and, with certificates, both certificates.
			Wizard.NextEnabled = !string.IsNullOrEmpty(cbInitiatorEndpoint.Text) && !string.IsNullOrEmpty(cbTargetEndpoint.Text) &&
				(!certificates || (!string.IsNullOrEmpty(teInitiatorCertificate.Text) && !string.IsNullOrEmpty(teTargetCertificate.Text)));
		}

		private void ChoiceEditValueChanged(object sender, EventArgs e)
		{
			// The handlers are tied in InitializeComponent, before the step has joined its wizard.
			if (Wizard != null)
			{
				RefreshUiState();
			}
		}

		protected override bool ClosingFromNext()
		{
			Context.InitiatorEndpoint = cbInitiatorEndpoint.Text;
			Context.TargetEndpoint = cbTargetEndpoint.Text;
			Context.InitiatorUser = teInitiatorUser.Text;
			Context.TargetUser = teTargetUser.Text;
			Context.AuthentificationType = (EndpointAutentication)cbAuthentication.EditValue;

			// With Windows authentication no certificate is named, created or backed up.
			bool certificates = UsesCertificates;
			Context.InitiatorCertificate = certificates ? teInitiatorCertificate.Text : null;
			Context.TargetCertificate = certificates ? teTargetCertificate.Text : null;
			Context.NewInitCertificate = certificates && ceNewInitCertificate.Checked;
			Context.NewTargetCertificate = certificates && ceNewTargetCertificate.Checked;
			Context.InitiatorMasterPassword = certificates ? teInitiatorMasterPassword.Text : null;
			Context.TargetMasterPassword = certificates ? teTargetMasterPassword.Text : null;

			Context.ScriptAction = ceExecute.Checked ? EnumCreateScriptAction.SCRIPT_EXECUTE : EnumCreateScriptAction.SCRIPT_NONE;
			return true;
		}
	}
}
