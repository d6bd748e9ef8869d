namespace Quest.Toad.SqlServer.Doe.Databases
{
    partial class DatabaseChangeCollationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private global::Quest.Toad.Doe.Base.DoePageControl doePageCollation;
        private Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;
        private Toad.SqlServer.Doe.Base.BasePropertyGrid lpg;
        private DevExpress.XtraEditors.TextEdit databaseName;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseChangeCollationForm));
            this.doePageCollation = new Toad.Doe.Base.DoePageControl();
            this.databaseName = new DevExpress.XtraEditors.TextEdit();
            this.lpg = new Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.headerControl = new Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.doePageCollation.SuspendLayout();
            this.databaseName.Properties.BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageCollation
            // 
            this.doePageCollation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageCollation.Controls.Add(this.databaseName);
            this.doePageCollation.Controls.Add(this.lpg);
            this.doePageCollation.Controls.Add(this.headerControl);
            this.doePageCollation.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageCollation, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageCollation, "");
            this.doePageCollation.ImageIndex = 44;
            resources.ApplyResources(this.doePageCollation, "doePageCollation");
            this.doePageCollation.Name = "doePageCollation";
            this.doePageCollation.ShowLabel = false;
            this.doePageCollation.ShowPage = true;
            // 
            // databaseName
            // 
            resources.ApplyResources(this.databaseName, "databaseName");
            this.helpTopicProvider.SetHelpFile(this.databaseName, "");
            this.helpTopicProvider.SetHelpTopic(this.databaseName, "");
            this.databaseName.Name = "databaseName";
            // 
            // lpg
            // 
            resources.ApplyResources(this.lpg, "lpg");
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            this.lpg.ToolbarVisibleWithoutFail = false;
            // 
            // headerControl
            // 
            this.headerControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("headerControl.Appearance.BackColor")));
            this.headerControl.Appearance.Options.UseBackColor = true;
            this.headerControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.headerControl, "headerControl");
            this.helpTopicProvider.SetHelpFile(this.headerControl, "");
            this.helpTopicProvider.SetHelpTopic(this.headerControl, "");
            this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.headerControl.Name = "headerControl";
            // 
            // DatabaseChangeCollationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageCollation);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "DatabaseChangeCollationForm";
            this.Opacity = 1D;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageCollation});
            this.ShowJobPage = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageCollation, 0);
            this.doePageCollation.ResumeLayout(false);
            this.databaseName.Properties.EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
