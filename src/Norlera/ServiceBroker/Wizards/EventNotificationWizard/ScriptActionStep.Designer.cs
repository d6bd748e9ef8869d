namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class ScriptActionStep
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit ceExecute;
        private DevExpress.XtraEditors.LabelControl lblExecuteDescription;
        private DevExpress.XtraEditors.CheckEdit ceCreateScript;
        private DevExpress.XtraEditors.LabelControl lblCreateScriptDescription;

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
            this.ceExecute = new DevExpress.XtraEditors.CheckEdit();
            this.lblExecuteDescription = new DevExpress.XtraEditors.LabelControl();
            this.ceCreateScript = new DevExpress.XtraEditors.CheckEdit();
            this.lblCreateScriptDescription = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.ceExecute.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceCreateScript.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ceExecute
            // 
            this.ceExecute.EditValue = true;
            this.helpTopicProvider.SetHelpFile(this.ceExecute, "");
            this.helpTopicProvider.SetHelpTopic(this.ceExecute, "");
            this.ceExecute.Location = new System.Drawing.Point(16, 16);
            this.ceExecute.Name = "ceExecute";
            this.ceExecute.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ceExecute.Properties.Appearance.Options.UseFont = true;
            this.ceExecute.Properties.Caption = "Execute scripts";
            this.ceExecute.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.ceExecute.Properties.RadioGroupIndex = 1;
            this.ceExecute.Size = new System.Drawing.Size(312, 19);
            this.ceExecute.TabIndex = 0;
            // 
            // lblExecuteDescription
            // 
            this.helpTopicProvider.SetHelpFile(this.lblExecuteDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblExecuteDescription, "");
            this.lblExecuteDescription.Location = new System.Drawing.Point(36, 34);
            this.lblExecuteDescription.Name = "lblExecuteDescription";
            this.lblExecuteDescription.Size = new System.Drawing.Size(311, 26);
            this.lblExecuteDescription.TabIndex = 1;
            this.lblExecuteDescription.Text = "Create the target service and queue, then the event notification, \r\non the server" +
                " now.";
            // 
            // ceCreateScript
            // 
            this.helpTopicProvider.SetHelpFile(this.ceCreateScript, "");
            this.helpTopicProvider.SetHelpTopic(this.ceCreateScript, "");
            this.ceCreateScript.Location = new System.Drawing.Point(16, 98);
            this.ceCreateScript.Name = "ceCreateScript";
            this.ceCreateScript.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ceCreateScript.Properties.Appearance.Options.UseFont = true;
            this.ceCreateScript.Properties.Caption = "Create source script only";
            this.ceCreateScript.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.ceCreateScript.Properties.RadioGroupIndex = 1;
            this.ceCreateScript.Size = new System.Drawing.Size(312, 19);
            this.ceCreateScript.TabIndex = 2;
            // 
            // lblCreateScriptDescription
            // 
            this.helpTopicProvider.SetHelpFile(this.lblCreateScriptDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCreateScriptDescription, "");
            this.lblCreateScriptDescription.Location = new System.Drawing.Point(36, 116);
            this.lblCreateScriptDescription.Name = "lblCreateScriptDescription";
            this.lblCreateScriptDescription.Size = new System.Drawing.Size(314, 26);
            this.lblCreateScriptDescription.TabIndex = 3;
            this.lblCreateScriptDescription.Text = "Run nothing; the summary screen shows the scripts \r\nto run later.";
            // 
            // ScriptActionStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCreateScriptDescription);
            this.Controls.Add(this.ceCreateScript);
            this.Controls.Add(this.lblExecuteDescription);
            this.Controls.Add(this.ceExecute);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ScriptActionStep";
            this.Size = new System.Drawing.Size(498, 381);
            ((System.ComponentModel.ISupportInitialize)(this.ceExecute.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceCreateScript.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
