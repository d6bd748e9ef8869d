namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class CreateQueueControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.GeneralEditQueueControl generalEditQueueControl;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.generalEditQueueControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.GeneralEditQueueControl();
            this.SuspendLayout();
            // 
            // generalEditQueueControl
            // 
            this.generalEditQueueControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.generalEditQueueControl, "");
            this.helpTopicProvider.SetHelpTopic(this.generalEditQueueControl, "");
            this.generalEditQueueControl.Location = new System.Drawing.Point(0, 0);
            this.generalEditQueueControl.Name = "generalEditQueueControl";
            this.generalEditQueueControl.Size = new System.Drawing.Size(548, 403);
            this.generalEditQueueControl.TabIndex = 0;
            // 
            // CreateQueueControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.generalEditQueueControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "CreateQueueControl";
            this.Size = new System.Drawing.Size(548, 403);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
