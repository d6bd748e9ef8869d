using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    partial class ChooseRemoteServiceForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.panelControl = new DevExpress.XtraEditors.PanelControl();
            this.panelButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.chooseObjectControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.ChooseObjectControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).BeginInit();
            this.panelControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // panelControl
            // 
            this.panelControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControl.Appearance.Options.UseBackColor = true;
            this.panelControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl.Controls.Add(this.chooseObjectControl);
            this.panelControl.Dock = DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelControl, "");
            this.helpTopicProvider.SetHelpTopic(this.panelControl, "");
            this.panelControl.Location = new Point(0, 0);
            this.panelControl.Name = "panelControl";
            this.panelControl.Size = new Size(430, 442);
            this.panelControl.TabIndex = 1;
            // 
            // panelButtons
            // 
            this.panelButtons.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelButtons.Appearance.Options.UseBackColor = true;
            this.panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons.Controls.Add(this.btnOk);
            this.panelButtons.Controls.Add(this.btnCancel);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.panelButtons, "");
            this.helpTopicProvider.SetHelpTopic(this.panelButtons, "");
            this.panelButtons.Location = new Point(0, 442);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size(430, 36);
            this.panelButtons.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.globalImageListManager.SetGlobalImages(this.btnOk, null);
            this.helpTopicProvider.SetHelpFile(this.btnOk, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
            this.btnOk.Location = new Point(271, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Location = new Point(352, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            // 
            // chooseObjectControl
            // 
            this.chooseObjectControl.Dock = DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.chooseObjectControl, "");
            this.helpTopicProvider.SetHelpTopic(this.chooseObjectControl, "");
            this.chooseObjectControl.Location = new Point(0, 0);
            this.chooseObjectControl.Name = "chooseObjectControl";
            this.chooseObjectControl.ObjectCaption = "Object name:";
            this.chooseObjectControl.Size = new Size(430, 442);
            this.chooseObjectControl.TabIndex = 0;
            this.chooseObjectControl.Target = Quest.Toad.SqlServer.Norlera.ServiceBroker.ChooseObjectControl.TargetObject.Services;
            // 
            // ChooseRemoteServiceForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(430, 478);
            this.Controls.Add(this.panelControl);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ChooseRemoteServiceForm";
            this.Text = "ChooseRemoteServiceForm";
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).EndInit();
            this.panelControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private DevExpress.XtraEditors.PanelControl panelControl;
        private DevExpress.XtraEditors.PanelControl panelButtons;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private ChooseObjectControl chooseObjectControl;
    }
}
