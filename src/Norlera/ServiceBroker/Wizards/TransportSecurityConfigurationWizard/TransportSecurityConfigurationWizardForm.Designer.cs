namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	partial class TransportSecurityConfigurationWizardForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Quest.Toad.Controls.Wizard.WizardPage pageSelectTarget;
		private Quest.Toad.Controls.Wizard.WizardPage pageSelectEndpoints;
		private Quest.Toad.Controls.Wizard.WizardPage pageScriptExecution;
		private Quest.Toad.Controls.Wizard.WizardPage pageSummary;
		private SelectTargetStep selectTargetStep;
		private SelectEndpointsStep selectEndpointsStep;
		private ScriptExecutionStep scriptExecutionStep;
		private SummaryStep summaryStep;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pageSelectTarget = new Quest.Toad.Controls.Wizard.WizardPage();
			this.pageSelectEndpoints = new Quest.Toad.Controls.Wizard.WizardPage();
			this.pageScriptExecution = new Quest.Toad.Controls.Wizard.WizardPage();
			this.pageSummary = new Quest.Toad.Controls.Wizard.WizardPage();
			this.selectTargetStep = new SelectTargetStep();
			this.selectEndpointsStep = new SelectEndpointsStep();
			this.scriptExecutionStep = new ScriptExecutionStep();
			this.summaryStep = new SummaryStep();
			this.wizard1.SuspendLayout();
			this.pageSelectTarget.SuspendLayout();
			this.pageSelectEndpoints.SuspendLayout();
			this.pageScriptExecution.SuspendLayout();
			this.pageSummary.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizard1
			// 
			this.wizard1.Controls.Add(this.pageSelectTarget);
			this.wizard1.Controls.Add(this.pageSelectEndpoints);
			this.wizard1.Controls.Add(this.pageScriptExecution);
			this.wizard1.Controls.Add(this.pageSummary);
			this.wizard1.Pages.AddRange(new Quest.Toad.Controls.Wizard.WizardPage[] {
				this.pageSelectTarget,
				this.pageSelectEndpoints,
				this.pageScriptExecution,
				this.pageSummary});
			// 
			// pageSelectTarget
			// 
			this.helpTopicProvider.SetHelpFile(this.pageSelectTarget, "");
			this.helpTopicProvider.SetHelpTopic(this.pageSelectTarget, "");
			this.pageSelectTarget.Name = "pageSelectTarget";
			this.pageSelectTarget.PageTitle = "Target Server";
			this.pageSelectTarget.Description = "Select the connection to the target server.";
			// 
			// selectTargetStep
			// 
			this.helpTopicProvider.SetHelpFile(this.selectTargetStep, "");
			this.helpTopicProvider.SetHelpTopic(this.selectTargetStep, "");
			this.selectTargetStep.Name = "selectTargetStep";
			this.selectTargetStep.TabIndex = 0;
			// 
			// pageSelectEndpoints
			// 
			this.helpTopicProvider.SetHelpFile(this.pageSelectEndpoints, "");
			this.helpTopicProvider.SetHelpTopic(this.pageSelectEndpoints, "");
			this.pageSelectEndpoints.Name = "pageSelectEndpoints";
			this.pageSelectEndpoints.PageTitle = "Endpoints and Authentication";
			this.pageSelectEndpoints.Description = "Choose each server's endpoint, the authentication and the certificates.";
			// 
			// selectEndpointsStep
			// 
			this.helpTopicProvider.SetHelpFile(this.selectEndpointsStep, "");
			this.helpTopicProvider.SetHelpTopic(this.selectEndpointsStep, "");
			this.selectEndpointsStep.Name = "selectEndpointsStep";
			this.selectEndpointsStep.TabIndex = 0;
			// 
			// pageScriptExecution
			// 
			this.helpTopicProvider.SetHelpFile(this.pageScriptExecution, "");
			this.helpTopicProvider.SetHelpTopic(this.pageScriptExecution, "");
			this.pageScriptExecution.Name = "pageScriptExecution";
			this.pageScriptExecution.PageTitle = "Execution";
			this.pageScriptExecution.Description = "The configuration scripts run on the initiator and target servers.";
			// 
			// scriptExecutionStep
			// 
			this.helpTopicProvider.SetHelpFile(this.scriptExecutionStep, "");
			this.helpTopicProvider.SetHelpTopic(this.scriptExecutionStep, "");
			this.scriptExecutionStep.Name = "scriptExecutionStep";
			this.scriptExecutionStep.TabIndex = 0;
			// 
			// pageSummary
			// 
			this.helpTopicProvider.SetHelpFile(this.pageSummary, "");
			this.helpTopicProvider.SetHelpTopic(this.pageSummary, "");
			this.pageSummary.Name = "pageSummary";
			this.pageSummary.PageTitle = "Summary";
			this.pageSummary.Description = "The configuration scripts and their outcome.";
			// 
			// summaryStep
			// 
			this.helpTopicProvider.SetHelpFile(this.summaryStep, "");
			this.helpTopicProvider.SetHelpTopic(this.summaryStep, "");
			this.summaryStep.Name = "summaryStep";
			this.summaryStep.TabIndex = 0;
			// 
			// TransportSecurityConfigurationWizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(560, 420);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "TransportSecurityConfigurationWizardForm";
			this.Text = "Transport Security Configuration Wizard";
			this.wizard1.ResumeLayout(false);
			this.pageSelectTarget.ResumeLayout(false);
			this.pageSelectEndpoints.ResumeLayout(false);
			this.pageScriptExecution.ResumeLayout(false);
			this.pageSummary.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
