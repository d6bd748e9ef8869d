namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    partial class SendMessageControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;
        private DevExpress.XtraEditors.TextEdit teConversation;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cbMessageType;
        private DevExpress.XtraEditors.LabelControl lblBody;
        private DevExpress.XtraEditors.MemoEdit meBody;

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
            this.headerControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.teConversation = new DevExpress.XtraEditors.TextEdit();
            this.cbMessageType = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.lblBody = new DevExpress.XtraEditors.LabelControl();
            this.meBody = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.teConversation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMessageType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.meBody.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // headerControl
            // 
            this.headerControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.headerControl, "");
            this.helpTopicProvider.SetHelpTopic(this.headerControl, "");
            this.headerControl.Location = new System.Drawing.Point(0, 0);
            this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.headerControl.Name = "headerControl";
            this.headerControl.Size = new System.Drawing.Size(478, 26);
            this.headerControl.TabIndex = 0;
            // 
            // teConversation
            // 
            this.helpTopicProvider.SetHelpFile(this.teConversation, "");
            this.helpTopicProvider.SetHelpTopic(this.teConversation, "");
            this.teConversation.Location = new System.Drawing.Point(12, 41);
            this.teConversation.Name = "teConversation";
            this.teConversation.Properties.ReadOnly = true;
            this.teConversation.Size = new System.Drawing.Size(100, 20);
            this.teConversation.TabIndex = 1;
            // 
            // cbMessageType
            // 
            this.cbMessageType.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
            this.helpTopicProvider.SetHelpFile(this.cbMessageType, "");
            this.helpTopicProvider.SetHelpTopic(this.cbMessageType, "");
            this.cbMessageType.IsPreExistedSelect = false;
            this.cbMessageType.LocalFilterinfo = null;
            this.cbMessageType.Location = new System.Drawing.Point(12, 67);
            this.cbMessageType.Name = "cbMessageType";
            this.cbMessageType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbMessageType.ShowClearButton = false;
            this.cbMessageType.ShowRestrict = true;
            this.cbMessageType.Size = new System.Drawing.Size(100, 20);
            this.cbMessageType.TabIndex = 2;
            // 
            // lblBody
            // 
            this.lblBody.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.lblBody, "");
            this.helpTopicProvider.SetHelpTopic(this.lblBody, "");
            this.lblBody.Location = new System.Drawing.Point(0, 26);
            this.lblBody.Name = "lblBody";
            this.lblBody.Size = new System.Drawing.Size(74, 13);
            this.lblBody.TabIndex = 3;
            this.lblBody.Text = "Message body:";
            // 
            // meBody
            // 
            this.meBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.meBody, "");
            this.helpTopicProvider.SetHelpTopic(this.meBody, "");
            this.meBody.Location = new System.Drawing.Point(0, 39);
            this.meBody.Name = "meBody";
            this.meBody.Size = new System.Drawing.Size(478, 324);
            this.meBody.TabIndex = 4;
            // 
            // SendMessageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.meBody);
            this.Controls.Add(this.lblBody);
            this.Controls.Add(this.cbMessageType);
            this.Controls.Add(this.teConversation);
            this.Controls.Add(this.headerControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SendMessageControl";
            this.Size = new System.Drawing.Size(478, 363);
            ((System.ComponentModel.ISupportInitialize)(this.teConversation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMessageType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.meBody.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
