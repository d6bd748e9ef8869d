namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class SummaryStep
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.MemoEdit memoSummary;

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
            this.memoSummary = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.memoSummary.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // memoSummary
            // 
            this.memoSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.memoSummary, "");
            this.helpTopicProvider.SetHelpTopic(this.memoSummary, "");
            this.memoSummary.Location = new System.Drawing.Point(0, 0);
            this.memoSummary.Name = "memoSummary";
            this.memoSummary.Properties.ReadOnly = true;
            this.memoSummary.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.memoSummary.Properties.WordWrap = false;
            this.memoSummary.Size = new System.Drawing.Size(576, 434);
            this.memoSummary.TabIndex = 0;
            // 
            // SummaryStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.memoSummary);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SummaryStep";
            this.Size = new System.Drawing.Size(576, 434);
            ((System.ComponentModel.ISupportInitialize)(this.memoSummary.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
