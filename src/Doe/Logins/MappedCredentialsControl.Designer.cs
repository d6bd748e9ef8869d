namespace Quest.Toad.SqlServer.Doe.Logins
{
    partial class MappedCredentialsControl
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
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (this._origGridCredentialsView != null)
                {
                    this._origGridCredentialsView.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappedCredentialsControl));
            this.gridCredentials = new Toad.SqlServer.Doe.Base.BaseGridControl();
            this.lblCredentials = new DevExpress.XtraEditors.LabelControl();
            this.globalImageListManager1 = new Toad.Controls.GlobalImageListManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gridCredentials)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager1
            // 
            this.globalImageListManager1.SetGlobalImages(this.toolTip, null);
            // 
            // gridCredentials
            // 
            this.gridCredentials.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridCredentials.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
            this.gridCredentials.AllowSendToLocalStorage = true;
            this.gridCredentials.AllowSendToVisualization = true;
            this.gridCredentials.AllowTransformAndCleanse = true;
            this.gridCredentials.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridCredentials.ConfirmationRowDeletion = false;
            resources.ApplyResources(this.gridCredentials, "gridCredentials");
            this.helpTopicProvider.SetHelpFile(this.gridCredentials, "");
            this.helpTopicProvider.SetHelpTopic(this.gridCredentials, "");
            this.gridCredentials.Name = "gridCredentials";
            this.gridCredentials.ResetPropertyEditableOnThis = null;
            this.gridCredentials.ShowContextMenu = false;
            this.gridCredentials.ShowNavigatorPanelEditButtons = true;
            this.gridCredentials.UseEmbeddedNavigator = false;
            // 
            // lblCredentials
            // 
            this.lblCredentials.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.lblCredentials, "lblCredentials");
            this.helpTopicProvider.SetHelpFile(this.lblCredentials, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCredentials, "");
            this.lblCredentials.Name = "lblCredentials";
            // 
            // MappedCredentialsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridCredentials);
            this.Controls.Add(this.lblCredentials);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "MappedCredentialsControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridCredentials)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Base.BaseGridControl gridCredentials;
        private DevExpress.XtraEditors.LabelControl lblCredentials;
        private Toad.Controls.GlobalImageListManager globalImageListManager1;

    }
}
