namespace Quest.Toad.SqlServer.Doe.Triggers
{
    public sealed partial class TriggerEditForm : Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
    {
        #region Designed components
		private System.ComponentModel.IContainer components;
         private Quest.Toad.Doe.Base.DoePageControl doePageControlGeneral;
         private Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl tableObjectNameControl;
        private TriggerPropertiesEditorControl triggerPropertiesEditorControl;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage pageExtended;
        
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion



        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerEditForm));
            this.doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.triggerPropertiesEditorControl = new TriggerPropertiesEditorControl();
            this.tableObjectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageControlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageControlGeneral
            // 
            this.doePageControlGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.componentToolTipManager.SetComponentToolTip(this.doePageControlGeneral, null);
            this.doePageControlGeneral.Controls.Add(this.triggerPropertiesEditorControl);
            this.doePageControlGeneral.Controls.Add(this.tableObjectNameControl);
            this.doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "Tables\\Define_Trigger_Properties.htm");
            this.doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
            this.doePageControlGeneral.Name = "doePageControlGeneral";
            this.doePageControlGeneral.ShowLabel = false;
            this.doePageControlGeneral.ShowPage = true;
            // 
            // triggerPropertiesEditorControl
            // 
            this.triggerPropertiesEditorControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("triggerPropertiesEditorControl.Appearance.BackColor")));
            this.triggerPropertiesEditorControl.Appearance.Options.UseBackColor = true;
            this.triggerPropertiesEditorControl.BodyScript = "";
            this.triggerPropertiesEditorControl.Connection = null;
            resources.ApplyResources(this.triggerPropertiesEditorControl, "triggerPropertiesEditorControl");
            this.helpTopicProvider.SetHelpFile(this.triggerPropertiesEditorControl, "");
            this.helpTopicProvider.SetHelpTopic(this.triggerPropertiesEditorControl, "");
            this.triggerPropertiesEditorControl.Name = "triggerPropertiesEditorControl";
            this.triggerPropertiesEditorControl.SelectedDatabase = null;
            this.triggerPropertiesEditorControl.SelectedObject = null;
            // 
            // tableObjectNameControl
            // 
            this.tableObjectNameControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("tableObjectNameControl.Appearance.BackColor")));
            this.tableObjectNameControl.Appearance.Options.UseBackColor = true;
            this.tableObjectNameControl.Appearance.Options.UseFont = true;
            this.tableObjectNameControl.CanGiveFocus = true;
            this.tableObjectNameControl.DatabaseName = "";
            resources.ApplyResources(this.tableObjectNameControl, "tableObjectNameControl");
            this.helpTopicProvider.SetHelpFile(this.tableObjectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.tableObjectNameControl, "");
            this.tableObjectNameControl.MinimumSize = new System.Drawing.Size(200, 55);
            this.tableObjectNameControl.Name = "tableObjectNameControl";
            this.tableObjectNameControl.ObjectName = "";
            this.tableObjectNameControl.SchemaName = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // TriggerEditForm
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("$this.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.componentToolTipManager.SetComponentToolTip(this, null);
            this.Controls.Add(this.doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Tables\\Define_Trigger_Properties.htm");
            this.Name = "TriggerEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageControlGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
            this.doePageControlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
