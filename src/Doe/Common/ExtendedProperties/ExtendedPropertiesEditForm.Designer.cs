namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    partial class ExtendedPropertiesEditForm
    {
        /// <summary> 
        /// Designer variable used to keep track of non-visual components.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtendedPropertiesEditForm));
            this.extendedPropertiesControl = new Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // extendedPropertiesControl
            // 
            resources.ApplyResources(this.extendedPropertiesControl, "extendedPropertiesControl");
            this.extendedPropertiesControl.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.extendedPropertiesControl.Appearance.Options.UseBackColor = true;
            this.helpTopicProvider.SetHelpFile(this.extendedPropertiesControl, "");
            this.helpTopicProvider.SetHelpString(this.extendedPropertiesControl, "");
            this.helpTopicProvider.SetHelpTopic(this.extendedPropertiesControl, "");
            this.extendedPropertiesControl.Name = "extendedPropertiesControl";
            this.toolTip.SetSuperTip(this.extendedPropertiesControl, null);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpString(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.helpTopicProvider.SetHelpFile(this.btnOK, "");
            this.helpTopicProvider.SetHelpString(this.btnOK, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
            this.btnOK.Name = "btnOK";
            // 
            // ExtendedPropertiesEditForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.extendedPropertiesControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpString(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ExtendedPropertiesEditForm";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);
        }

        #endregion

        private ExtendedProperties.ExtendedPropertiesControl extendedPropertiesControl;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnOK;
    }
}
