namespace Quest.Toad.SqlServer.Doe.JobCategories
{
    partial class JobsInCategoryEditForm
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
                    components.Dispose();
                if(viewJobs != null)
                    viewJobs.Dispose();
                if(viewAllJobs != null)
                    viewAllJobs.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobsInCategoryEditForm));
            this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.textCategoryName = new DevExpress.XtraEditors.TextEdit();
            this.checkShowAll = new DevExpress.XtraEditors.CheckEdit();
            this.lblSelectJobs = new System.Windows.Forms.Label();
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doeHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.pnlGeneral = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCategoryName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkShowAll.Properties)).BeginInit();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).BeginInit();
            this.pnlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // grid
            // 
            this.grid.AllowCardView = false;
            this.grid.AllowDeleteRow = false;
            this.grid.AllowFilter = Quest.Toad.Grid.SettingOverride.Disabled;
            this.grid.AllowFooter = Quest.Toad.Grid.SettingOverride.Disabled;
            this.grid.AllowGridView = false;
            this.grid.AllowGroup = Quest.Toad.Grid.SettingOverride.Disabled;
            this.grid.AllowInsertRow = false;
            resources.ApplyResources(this.grid, "grid");
            this.grid.AutoPopulateColumns = false;
            this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grid.ConfirmationRowDeletion = false;
            this.grid.Connection = null;
            this.grid.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.ShowContextMenu = false;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.UseEmbeddedNavigator = false;
            // 
            // textCategoryName
            // 
            resources.ApplyResources(this.textCategoryName, "textCategoryName");
            this.helpTopicProvider.SetHelpFile(this.textCategoryName, "");
            this.helpTopicProvider.SetHelpTopic(this.textCategoryName, "");
            this.textCategoryName.Name = "textCategoryName";
            this.textCategoryName.Properties.AppearanceDisabled.BackColor = global::System.Drawing.SystemColors.InactiveBorder;
            this.textCategoryName.Properties.AppearanceDisabled.Options.UseBackColor = true;
            // 
            // checkShowAll
            // 
            resources.ApplyResources(this.checkShowAll, "checkShowAll");
            this.helpTopicProvider.SetHelpFile(this.checkShowAll, "");
            this.helpTopicProvider.SetHelpTopic(this.checkShowAll, "");
            this.checkShowAll.Name = "checkShowAll";
            this.checkShowAll.Properties.Caption = resources.GetString("checkShowAll.Properties.Caption");
            this.checkShowAll.CheckedChanged += new System.EventHandler(this.checkShowAll_CheckedChanged);
            // 
            // lblSelectJobs
            // 
            resources.ApplyResources(this.lblSelectJobs, "lblSelectJobs");
            this.globalImageListManager.SetGlobalImages(this.lblSelectJobs, null);
            this.helpTopicProvider.SetHelpFile(this.lblSelectJobs, "");
            this.helpTopicProvider.SetHelpTopic(this.lblSelectJobs, "");
            this.lblSelectJobs.Name = "lblSelectJobs";
            this.lblSelectJobs.TabStop = true;
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.pnlGeneral);
            this.pageGeneral.Controls.Add(this.textCategoryName);
            this.pageGeneral.Controls.Add(this.doeHeaderControl);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // doeHeaderControl
            // 
            resources.ApplyResources(this.doeHeaderControl, "doeHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.doeHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doeHeaderControl, "");
            this.doeHeaderControl.MinimumSize = new global::System.Drawing.Size(200, 26);
            this.doeHeaderControl.Name = "doeHeaderControl";
            // 
            // pnlGeneral
            // 
            this.pnlGeneral.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGeneral.Controls.Add(this.checkShowAll);
            this.pnlGeneral.Controls.Add(this.lblSelectJobs);
            this.pnlGeneral.Controls.Add(this.grid);
            resources.ApplyResources(this.pnlGeneral, "pnlGeneral");
            this.helpTopicProvider.SetHelpFile(this.pnlGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlGeneral, "");
            this.pnlGeneral.Name = "pnlGeneral";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "3");
            this.Name = "JobsInCategoryEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCategoryName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkShowAll.Properties)).EndInit();
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).EndInit();
            this.pnlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl grid;
        private DevExpress.XtraEditors.TextEdit textCategoryName;
        private DevExpress.XtraEditors.CheckEdit checkShowAll;
        private System.Windows.Forms.Label lblSelectJobs;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl doeHeaderControl;
        private DevExpress.XtraEditors.PanelControl pnlGeneral;
    }
}
