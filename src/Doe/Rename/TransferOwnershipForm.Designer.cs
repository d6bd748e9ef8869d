namespace Quest.Toad.SqlServer.Doe.Rename
{
	partial class TransferOwnershipForm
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferOwnershipForm));
            this.doeGeneralPageControl = new Quest.Toad.Doe.Base.DoePageControl();
            this.checkEditKeepPermissions = new DevExpress.XtraEditors.CheckEdit();
            this.cmbSchema = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            this.DOEHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doeGeneralPageControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditKeepPermissions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbSchema.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doeGeneralPageControl
            // 
            this.doeGeneralPageControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doeGeneralPageControl.Controls.Add(this.checkEditKeepPermissions);
            this.doeGeneralPageControl.Controls.Add(this.cmbSchema);
            this.doeGeneralPageControl.Controls.Add(this.DOEHeaderControl);
            this.doeGeneralPageControl.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doeGeneralPageControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doeGeneralPageControl, "");
            this.doeGeneralPageControl.ImageIndex = 44;
            resources.ApplyResources(this.doeGeneralPageControl, "doeGeneralPageControl");
            this.doeGeneralPageControl.Name = "doeGeneralPageControl";
            this.doeGeneralPageControl.ShowLabel = false;
            this.doeGeneralPageControl.ShowPage = true;
            // 
            // checkEditKeepPermissions
            // 
            this.helpTopicProvider.SetHelpFile(this.checkEditKeepPermissions, "");
            this.helpTopicProvider.SetHelpTopic(this.checkEditKeepPermissions, "");
            resources.ApplyResources(this.checkEditKeepPermissions, "checkEditKeepPermissions");
            this.checkEditKeepPermissions.Name = "checkEditKeepPermissions";
            this.checkEditKeepPermissions.Properties.Caption = resources.GetString("checkEditKeepPermissions.Properties.Caption");
            // 
            // cmbSchema
            // 
            resources.ApplyResources(this.cmbSchema, "cmbSchema");
            this.helpTopicProvider.SetHelpFile(this.cmbSchema, "");
            this.helpTopicProvider.SetHelpTopic(this.cmbSchema, "");
            this.cmbSchema.Name = "cmbSchema";
            this.cmbSchema.Properties.AutoHeight = ((bool)(resources.GetObject("cmbSchema.Properties.AutoHeight")));
            this.cmbSchema.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cmbSchema.Properties.Buttons"))))});
            this.cmbSchema.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbSchema.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.cmbSchema_TextSchemaChanged);
            // 
            // DOEHeaderControl
            // 
            resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
            this.DOEHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.DOEHeaderControl.Name = "DOEHeaderControl";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // TransferOwnershipForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doeGeneralPageControl);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "TransferOwnershipForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doeGeneralPageControl});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doeGeneralPageControl, 0);
            this.doeGeneralPageControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditKeepPermissions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbSchema.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

        private Quest.Toad.Doe.Base.DoePageControl doeGeneralPageControl;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl DOEHeaderControl;
        private Quest.Toad.Doe.Components.TrlComboBoxEditWithImages cmbSchema;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private DevExpress.XtraEditors.CheckEdit checkEditKeepPermissions;
        private System.Windows.Forms.Control _missingNewSchemaName;
	}
}
