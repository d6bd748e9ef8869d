using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.Controls.Wizard;
using Quest.DBAdmin.MsSql.SQLDebuggerChecker.Wizard;

namespace Quest.Toad.SqlServer.Debugger.Checker
{
	partial class DebuggerWizard
	{
		#region Methods

		#region InitializeComponent
		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(DebuggerWizard));
			this.pageWelcome = new WizardPage();
			this.checkDontShow = new CheckEdit();
			this.pageSQLServerCredentials = new WizardPage();
			this.sqlServerCredentialsControl = new CredentialsControl();
			this.pageRemoteComputerCredentials = new WizardPage();
			this.computerCredentialsControl = new ComputerCredentialsControl();
			this.pageSummary = new WizardPage();
			this.linkCopyToClipboard = new System.Windows.Forms.LinkLabel();
			this.lblCheckResult = new System.Windows.Forms.Label();
			this.resultControl = new Quest.Toad.SqlServer.Debugger.Checker.Controls.MultiProcessStatusControl();
			this.pageFinal = new WizardPage();
			this.memoSummary = new DevExpress.XtraEditors.MemoEdit();
			this.wizard1.SuspendLayout();
			this.pageWelcome.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkDontShow.Properties)).BeginInit();
			this.pageSQLServerCredentials.SuspendLayout();
			this.pageRemoteComputerCredentials.SuspendLayout();
			this.pageSummary.SuspendLayout();
			this.pageFinal.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.memoSummary.Properties)).BeginInit();
			this.SuspendLayout();
			
			// wizard
			helpTopicProvider.SetHelpFile(this.wizard1, "");
			helpTopicProvider.SetHelpTopic(this.wizard1, "");
			this.wizard1.Appearance.Options.UseImage = true;
			this.wizard1.Controls.Add(this.pageWelcome);
			this.wizard1.Controls.Add(this.pageSQLServerCredentials);
			this.wizard1.Controls.Add(this.pageRemoteComputerCredentials);
			this.wizard1.Controls.Add(this.pageSummary);
			this.wizard1.Controls.Add(this.pageFinal);
			this.wizard1.Pages.AddRange(new Quest.Toad.Controls.Wizard.WizardPage[] {
				this.pageWelcome,
				this.pageSQLServerCredentials,
				this.pageRemoteComputerCredentials,
				this.pageSummary,
				this.pageFinal});
			resources.ApplyResources(this.wizard1, "wizard1");
			toolTip.SetSuperTip(this.wizard1, null);
			
			// pageWelcome
			this.pageWelcome.Controls.Add(this.checkDontShow);
			resources.ApplyResources(this.pageWelcome, "pageWelcome");
			helpTopicProvider.SetHelpFile(this.pageWelcome, "");
			helpTopicProvider.SetHelpTopic(this.pageWelcome, "");
			this.pageWelcome.Name = "pageWelcome";
			this.pageWelcome.PageStyle = Quest.Toad.Controls.Wizard.WizardPageStyle.Welcome;
			toolTip.SetSuperTip(this.pageWelcome, null);
			this.pageWelcome.CloseFromNext += new Quest.Toad.Controls.Wizard.PageEventHandler(this.pageWelcome_CloseFromNext);
			// checkDontShow
			resources.ApplyResources(this.checkDontShow, "checkDontShow");
			helpTopicProvider.SetHelpFile(this.checkDontShow, "");
			helpTopicProvider.SetHelpTopic(this.checkDontShow, "");
			this.checkDontShow.Name = "checkDontShow";
			this.checkDontShow.Properties.Appearance.BackColor = global::System.Drawing.Color.White;
			this.checkDontShow.Properties.Appearance.Options.UseBackColor = true;
			this.checkDontShow.Properties.Caption = resources.GetString("checkDontShow.Properties.Caption");

			// pageSQLServerCredentials
			this.pageSQLServerCredentials.Controls.Add(this.sqlServerCredentialsControl);
			resources.ApplyResources(this.pageSQLServerCredentials, "pageSQLServerCredentials");
			helpTopicProvider.SetHelpFile(this.pageSQLServerCredentials, "");
			helpTopicProvider.SetHelpTopic(this.pageSQLServerCredentials, "");
			this.pageSQLServerCredentials.Name = "pageSQLServerCredentials";
			toolTip.SetSuperTip(this.pageSQLServerCredentials, null);		
			this.pageSQLServerCredentials.CloseFromNext += new Quest.Toad.Controls.Wizard.PageEventHandler(this.pageSQLServerCredentials_CloseFromNext);
			// sqlServerCredentialsControl
			resources.ApplyResources(this.sqlServerCredentialsControl, "sqlServerCredentialsControl");
			helpTopicProvider.SetHelpFile(this.sqlServerCredentialsControl, "");
			helpTopicProvider.SetHelpTopic(this.sqlServerCredentialsControl, "");
			this.sqlServerCredentialsControl.Login = "";
			this.sqlServerCredentialsControl.Name = "sqlServerCredentialsControl";
			this.sqlServerCredentialsControl.Password = "";
			toolTip.SetSuperTip(this.sqlServerCredentialsControl, null);
			this.sqlServerCredentialsControl.WindowsAuthentication = true;		
			
			// pageRemoteComputerCredentials
			this.pageRemoteComputerCredentials.Controls.Add(this.computerCredentialsControl);
			resources.ApplyResources(this.pageRemoteComputerCredentials, "pageRemoteComputerCredentials");
			helpTopicProvider.SetHelpFile(this.pageRemoteComputerCredentials, "");
			helpTopicProvider.SetHelpTopic(this.pageRemoteComputerCredentials, "");
			this.pageRemoteComputerCredentials.Name = "pageRemoteComputerCredentials";
			toolTip.SetSuperTip(this.pageRemoteComputerCredentials, null);
			this.pageRemoteComputerCredentials.CloseFromNext += new Quest.Toad.Controls.Wizard.PageEventHandler(this.pageRemoteComputerCredentials_CloseFromNext);
			// computerCredentialsControl
			resources.ApplyResources(this.computerCredentialsControl, "computerCredentialsControl");
			this.computerCredentialsControl.Appearance.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.computerCredentialsControl.Appearance.Options.UseFont = true;
			helpTopicProvider.SetHelpFile(this.computerCredentialsControl, "");
			helpTopicProvider.SetHelpTopic(this.computerCredentialsControl, "");
			this.computerCredentialsControl.Name = "computerCredentialsControl";
			toolTip.SetSuperTip(this.computerCredentialsControl, null);

			// pageSummary
			this.pageSummary.Controls.Add(this.linkCopyToClipboard);
			this.pageSummary.Controls.Add(this.lblCheckResult);
			this.pageSummary.Controls.Add(this.resultControl);
			resources.ApplyResources(this.pageSummary, "pageSummary");
			helpTopicProvider.SetHelpFile(this.pageSummary, "");
			helpTopicProvider.SetHelpTopic(this.pageSummary, "");
			this.pageSummary.Name = "pageSummary";
			toolTip.SetSuperTip(this.pageSummary, null);
			this.pageSummary.ShowFromNext += new global::System.EventHandler(this.pageSummary_ShowFromNext);
			// linkCopyToClipboard
			resources.ApplyResources(this.linkCopyToClipboard, "linkCopyToClipboard");
			helpTopicProvider.SetHelpFile(this.linkCopyToClipboard, "");
			helpTopicProvider.SetHelpTopic(this.linkCopyToClipboard, "");
			this.linkCopyToClipboard.Name = "linkCopyToClipboard";
			toolTip.SetSuperTip(this.linkCopyToClipboard, null);
			this.linkCopyToClipboard.TabStop = true;
			this.linkCopyToClipboard.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCopyToClipboard_LinkClicked);
			// lblCheckResult
			resources.ApplyResources(this.lblCheckResult, "lblCheckResult");
			helpTopicProvider.SetHelpFile(this.lblCheckResult, "");
			helpTopicProvider.SetHelpTopic(this.lblCheckResult, "");
			this.lblCheckResult.Name = "lblCheckResult";
			toolTip.SetSuperTip(this.lblCheckResult, null);
			// resultControl
			resources.ApplyResources(this.resultControl, "resultControl");
			helpTopicProvider.SetHelpFile(this.resultControl, "");
			helpTopicProvider.SetHelpTopic(this.resultControl, "");
			this.resultControl.Name = "resultControl";
			toolTip.SetSuperTip(this.resultControl, null);
			
			// pageFinal
			this.pageFinal.Controls.Add(this.memoSummary);
			resources.ApplyResources(this.pageFinal, "pageFinal");
			helpTopicProvider.SetHelpFile(this.pageFinal, "");
			helpTopicProvider.SetHelpTopic(this.pageFinal, "");
			this.pageFinal.Name = "pageFinal";
			this.pageFinal.PageStyle = Quest.Toad.Controls.Wizard.WizardPageStyle.Completion;
			toolTip.SetSuperTip(this.pageFinal, null);
			this.pageFinal.ShowFromNext += new global::System.EventHandler(this.pageFinal_ShowFromNext);
			
			// memoSummary
			resources.ApplyResources(this.memoSummary, "memoSummary");
			helpTopicProvider.SetHelpFile(this.memoSummary, "");
			helpTopicProvider.SetHelpTopic(this.memoSummary, "");
			this.memoSummary.Name = "memoSummary";

			// $this
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			helpTopicProvider.SetHelpFile(this, "");
			helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "DebuggerWizard";
			toolTip.SetSuperTip(this, null);
			this.Shown += new System.EventHandler(this.DebuggerWizard_Shown);
			
			this.wizard1.ResumeLayout(false);
			this.pageWelcome.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkDontShow.Properties)).EndInit();
			this.pageSQLServerCredentials.ResumeLayout(false);
			this.pageRemoteComputerCredentials.ResumeLayout(false);
			this.pageSummary.ResumeLayout(false);
			this.pageFinal.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.memoSummary.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion InitializeComponent

		#endregion Methods
	}
}
