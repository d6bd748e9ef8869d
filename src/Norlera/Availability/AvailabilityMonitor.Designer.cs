namespace Quest.Toad.SqlServer.Norlera.Availability
{
    partial class AvailabilityMonitor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private AvailabilityBrowser availabilityBrowser;
        private DevExpress.XtraEditors.XtraScrollableControl panelGroups;
        private DevExpress.XtraEditors.LabelControl labelState;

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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.availabilityBrowser = new Quest.Toad.SqlServer.Norlera.Availability.AvailabilityBrowser();
            this.panelGroups = new DevExpress.XtraEditors.XtraScrollableControl();
            this.labelState = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelGroups.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.splitContainer, "");
            this.helpTopicProvider.SetHelpTopic(this.splitContainer, "");
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.availabilityBrowser);
            this.splitContainer.Panel2.Controls.Add(this.panelGroups);
            this.splitContainer.Size = new System.Drawing.Size(900, 520);
            this.splitContainer.SplitterDistance = 420;
            this.splitContainer.TabIndex = 0;
            // 
            // availabilityBrowser
            // 
            this.availabilityBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.availabilityBrowser, "");
            this.helpTopicProvider.SetHelpTopic(this.availabilityBrowser, "");
            this.availabilityBrowser.Location = new System.Drawing.Point(0, 0);
            this.availabilityBrowser.Name = "availabilityBrowser";
            this.availabilityBrowser.Size = new System.Drawing.Size(420, 520);
            this.availabilityBrowser.TabIndex = 0;
            // 
            // panelGroups
            // 
            this.panelGroups.Controls.Add(this.labelState);
            this.panelGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelGroups, "");
            this.helpTopicProvider.SetHelpTopic(this.panelGroups, "");
            this.panelGroups.Location = new System.Drawing.Point(0, 0);
            this.panelGroups.Name = "panelGroups";
            this.panelGroups.Size = new System.Drawing.Size(476, 520);
            this.panelGroups.TabIndex = 0;
            // 
            // labelState
            // 
            this.labelState.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.labelState, "");
            this.helpTopicProvider.SetHelpTopic(this.labelState, "");
            this.labelState.Location = new System.Drawing.Point(0, 0);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(0, 13);
            this.labelState.TabIndex = 0;
            // 
            // AvailabilityMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "AvailabilityMonitor";
            this.Size = new System.Drawing.Size(900, 520);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.panelGroups.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
