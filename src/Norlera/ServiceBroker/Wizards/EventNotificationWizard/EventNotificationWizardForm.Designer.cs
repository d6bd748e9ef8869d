namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class EventNotificationWizardForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.Controls.Wizard.WizardPage pageSelectMode;
        private Quest.Toad.Controls.Wizard.WizardPage pageScope;
        private Quest.Toad.Controls.Wizard.WizardPage pageSelectEvents;
        private Quest.Toad.Controls.Wizard.WizardPage pageScriptAction;
        private Quest.Toad.Controls.Wizard.WizardPage pageScriptExecution;
        private Quest.Toad.Controls.Wizard.WizardPage pageSummary;
        private SelectModeStep selectModeStep;
        private ScopeStep scopeStep;
        private SelectEventsStep selectEventsStep;
        private ScriptActionStep scriptActionStep;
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
            this.pageSelectMode = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageScope = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageSelectEvents = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageScriptAction = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageScriptExecution = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageSummary = new Quest.Toad.Controls.Wizard.WizardPage();
            this.selectModeStep = new SelectModeStep();
            this.scopeStep = new ScopeStep();
            this.selectEventsStep = new SelectEventsStep();
            this.scriptActionStep = new ScriptActionStep();
            this.scriptExecutionStep = new ScriptExecutionStep();
            this.summaryStep = new SummaryStep();
            this.wizard1.SuspendLayout();
            this.pageSelectMode.SuspendLayout();
            this.pageScope.SuspendLayout();
            this.pageSelectEvents.SuspendLayout();
            this.pageScriptAction.SuspendLayout();
            this.pageScriptExecution.SuspendLayout();
            this.pageSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            this.wizard1.Controls.Add(this.pageSelectMode);
            this.wizard1.Controls.Add(this.pageScope);
            this.wizard1.Controls.Add(this.pageSelectEvents);
            this.wizard1.Controls.Add(this.pageScriptAction);
            this.wizard1.Controls.Add(this.pageScriptExecution);
            this.wizard1.Controls.Add(this.pageSummary);
            this.wizard1.Pages.AddRange(new Quest.Toad.Controls.Wizard.WizardPage[] {
                this.pageSelectMode,
                this.pageScope,
                this.pageSelectEvents,
                this.pageScriptAction,
                this.pageScriptExecution,
                this.pageSummary});
            // 
            // pageSelectMode
            // 
            this.helpTopicProvider.SetHelpFile(this.pageSelectMode, "");
            this.helpTopicProvider.SetHelpTopic(this.pageSelectMode, "");
            this.pageSelectMode.Name = "pageSelectMode";
            this.pageSelectMode.PageTitle = "Target Service";
            this.pageSelectMode.Description = "Select how the service that receives the notifications is defined.";
            // 
            // selectModeStep
            // 
            this.helpTopicProvider.SetHelpFile(this.selectModeStep, "");
            this.helpTopicProvider.SetHelpTopic(this.selectModeStep, "");
            this.selectModeStep.Name = "selectModeStep";
            this.selectModeStep.TabIndex = 0;
            // 
            // pageScope
            // 
            this.helpTopicProvider.SetHelpFile(this.pageScope, "");
            this.helpTopicProvider.SetHelpTopic(this.pageScope, "");
            this.pageScope.Name = "pageScope";
            this.pageScope.PageTitle = "Scope";
            this.pageScope.Description = "Select whether the notification watches the database or a queue.";
            // 
            // scopeStep
            // 
            this.helpTopicProvider.SetHelpFile(this.scopeStep, "");
            this.helpTopicProvider.SetHelpTopic(this.scopeStep, "");
            this.scopeStep.Name = "scopeStep";
            this.scopeStep.TabIndex = 0;
            // 
            // pageSelectEvents
            // 
            this.helpTopicProvider.SetHelpFile(this.pageSelectEvents, "");
            this.helpTopicProvider.SetHelpTopic(this.pageSelectEvents, "");
            this.pageSelectEvents.Name = "pageSelectEvents";
            this.pageSelectEvents.PageTitle = "Events";
            this.pageSelectEvents.Description = "Select the event types that will generate a notification.";
            // 
            // selectEventsStep
            // 
            this.helpTopicProvider.SetHelpFile(this.selectEventsStep, "");
            this.helpTopicProvider.SetHelpTopic(this.selectEventsStep, "");
            this.selectEventsStep.Name = "selectEventsStep";
            this.selectEventsStep.TabIndex = 0;
            // 
            // pageScriptAction
            // 
            this.helpTopicProvider.SetHelpFile(this.pageScriptAction, "");
            this.helpTopicProvider.SetHelpTopic(this.pageScriptAction, "");
            this.pageScriptAction.Name = "pageScriptAction";
            this.pageScriptAction.PageTitle = "Script Action";
            this.pageScriptAction.Description = "Select whether the scripts are executed or only created.";
            // 
            // scriptActionStep
            // 
            this.helpTopicProvider.SetHelpFile(this.scriptActionStep, "");
            this.helpTopicProvider.SetHelpTopic(this.scriptActionStep, "");
            this.scriptActionStep.Name = "scriptActionStep";
            this.scriptActionStep.TabIndex = 0;
            // 
            // pageScriptExecution
            // 
            this.helpTopicProvider.SetHelpFile(this.pageScriptExecution, "");
            this.helpTopicProvider.SetHelpTopic(this.pageScriptExecution, "");
            this.pageScriptExecution.Name = "pageScriptExecution";
            this.pageScriptExecution.PageTitle = "Execution";
            this.pageScriptExecution.Description = "The scripts run on the target and source sides.";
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
            this.pageSummary.Description = "The service and queue, the outcome and the scripts.";
            // 
            // summaryStep
            // 
            this.helpTopicProvider.SetHelpFile(this.summaryStep, "");
            this.helpTopicProvider.SetHelpTopic(this.summaryStep, "");
            this.summaryStep.Name = "summaryStep";
            this.summaryStep.TabIndex = 0;
            // 
            // EventNotificationWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 480);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "EventNotificationWizardForm";
            this.Text = "Event Notification Wizard";
            this.wizard1.ResumeLayout(false);
            this.pageSelectMode.ResumeLayout(false);
            this.pageScope.ResumeLayout(false);
            this.pageSelectEvents.ResumeLayout(false);
            this.pageScriptAction.ResumeLayout(false);
            this.pageScriptExecution.ResumeLayout(false);
            this.pageSummary.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
