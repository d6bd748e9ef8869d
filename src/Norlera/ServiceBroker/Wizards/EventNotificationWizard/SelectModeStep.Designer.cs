using System.Drawing;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    partial class SelectModeStep
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit ceAutoCreate;
        private DevExpress.XtraEditors.LabelControl lblAutoCreateDescription;
        private DevExpress.XtraEditors.CheckEdit ceManual;
        private DevExpress.XtraEditors.LabelControl lblManualDescription;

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
            this.ceAutoCreate = new DevExpress.XtraEditors.CheckEdit();
            this.lblAutoCreateDescription = new DevExpress.XtraEditors.LabelControl();
            this.ceManual = new DevExpress.XtraEditors.CheckEdit();
            this.lblManualDescription = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.ceAutoCreate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceManual.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ceAutoCreate
            // 
            this.ceAutoCreate.EditValue = true;
            this.helpTopicProvider.SetHelpFile(this.ceAutoCreate, "");
            this.helpTopicProvider.SetHelpTopic(this.ceAutoCreate, "");
            this.ceAutoCreate.Location = new System.Drawing.Point(16, 16);
            this.ceAutoCreate.Name = "ceAutoCreate";
            this.ceAutoCreate.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ceAutoCreate.Properties.Appearance.Options.UseFont = true;
            this.ceAutoCreate.Properties.Caption = "Automatically create service";
            this.ceAutoCreate.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.ceAutoCreate.Properties.RadioGroupIndex = 1;
            this.ceAutoCreate.Size = new System.Drawing.Size(312, 19);
            this.ceAutoCreate.TabIndex = 0;
            // 
            // lblAutoCreateDescription
            // 
            this.lblAutoCreateDescription.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.helpTopicProvider.SetHelpFile(this.lblAutoCreateDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblAutoCreateDescription, "");
            this.lblAutoCreateDescription.Location = new System.Drawing.Point(36, 34);
            this.lblAutoCreateDescription.Name = "lblAutoCreateDescription";
            this.lblAutoCreateDescription.Size = new System.Drawing.Size(311, 39);
            this.lblAutoCreateDescription.TabIndex = 1;
            this.lblAutoCreateDescription.Text = "Automatically create the target service and queue. You can view \r\nthe names of th" +
                "e service and queue created in the summary\r\n screen of this wizard.";
            // 
            // ceManual
            // 
            this.helpTopicProvider.SetHelpFile(this.ceManual, "");
            this.helpTopicProvider.SetHelpTopic(this.ceManual, "");
            this.ceManual.Location = new System.Drawing.Point(16, 98);
            this.ceManual.Name = "ceManual";
            this.ceManual.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ceManual.Properties.Appearance.Options.UseFont = true;
            this.ceManual.Properties.Caption = "Define service manually";
            this.ceManual.Properties.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
            this.ceManual.Properties.RadioGroupIndex = 1;
            this.ceManual.Size = new System.Drawing.Size(312, 19);
            this.ceManual.TabIndex = 2;
            // 
            // lblManualDescription
            // 
            this.helpTopicProvider.SetHelpFile(this.lblManualDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblManualDescription, "");
            this.lblManualDescription.Location = new System.Drawing.Point(36, 116);
            this.lblManualDescription.Name = "lblManualDescription";
            this.lblManualDescription.Size = new System.Drawing.Size(314, 26);
            this.lblManualDescription.TabIndex = 3;
            this.lblManualDescription.Text = "Manually select or create the target service and queue. \r\nYou can optionally spec" +
                "ify an activation procedure for the queue.";
            // 
            // SelectModeStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblManualDescription);
            this.Controls.Add(this.ceManual);
            this.Controls.Add(this.lblAutoCreateDescription);
            this.Controls.Add(this.ceAutoCreate);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TargetServiceStep";
            this.Size = new System.Drawing.Size(498, 381);
            ((System.ComponentModel.ISupportInitialize)(this.ceAutoCreate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceManual.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
