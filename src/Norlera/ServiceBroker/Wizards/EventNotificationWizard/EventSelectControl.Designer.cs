namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class EventSelectControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblEvents;
        private System.Windows.Forms.TreeView treeEvents;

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
            this.lblEvents = new DevExpress.XtraEditors.LabelControl();
            this.treeEvents = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // lblEvents
            // 
            this.lblEvents.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.lblEvents, "");
            this.helpTopicProvider.SetHelpTopic(this.lblEvents, "");
            this.lblEvents.Location = new System.Drawing.Point(0, 0);
            this.lblEvents.Name = "lblEvents";
            this.lblEvents.Size = new System.Drawing.Size(200, 13);
            this.lblEvents.TabIndex = 0;
            this.lblEvents.Text = "Events:";
            // 
            // treeEvents
            // 
            this.treeEvents.CheckBoxes = true;
            this.treeEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.treeEvents, "");
            this.helpTopicProvider.SetHelpTopic(this.treeEvents, "");
            this.treeEvents.HideSelection = false;
            this.treeEvents.Location = new System.Drawing.Point(0, 13);
            this.treeEvents.Name = "treeEvents";
            this.treeEvents.Size = new System.Drawing.Size(531, 333);
            this.treeEvents.TabIndex = 1;
            this.treeEvents.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeEventsAfterCheck);
            // 
            // EventSelectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeEvents);
            this.Controls.Add(this.lblEvents);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "EventSelectControl";
            this.Size = new System.Drawing.Size(531, 346);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
