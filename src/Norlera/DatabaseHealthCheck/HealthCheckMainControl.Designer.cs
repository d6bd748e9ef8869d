namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    partial class HealthCheckMainControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private DatabaseViewer databaseViewer;
        private DevExpress.XtraTab.XtraTabControl tabControl;
        private DevExpress.XtraTab.XtraTabPage pageGeneral;
        private GeneralTabHealthCheckControl generalTab;
        private DevExpress.XtraTab.XtraTabPage pageLastIndexStats;
        private LastIndexStatsHealthCheckControl lastIndexStatsTab;
        private DevExpress.XtraTab.XtraTabPage pageMissedIndexes;
        private MissedIndexesHealthCheckControl missedIndexesTab;
        private DevExpress.XtraTab.XtraTabPage pageImplicitConversions;
        private ImplicitConversionsHealthCheckControl implicitConversionsTab;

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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.databaseViewer = new DatabaseViewer();
            this.tabControl = new DevExpress.XtraTab.XtraTabControl();
            this.pageGeneral = new DevExpress.XtraTab.XtraTabPage();
            this.generalTab = new GeneralTabHealthCheckControl();
            this.pageLastIndexStats = new DevExpress.XtraTab.XtraTabPage();
            this.lastIndexStatsTab = new LastIndexStatsHealthCheckControl();
            this.pageMissedIndexes = new DevExpress.XtraTab.XtraTabPage();
            this.missedIndexesTab = new MissedIndexesHealthCheckControl();
            this.pageImplicitConversions = new DevExpress.XtraTab.XtraTabPage();
            this.implicitConversionsTab = new ImplicitConversionsHealthCheckControl();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.pageGeneral.SuspendLayout();
            this.pageLastIndexStats.SuspendLayout();
            this.pageMissedIndexes.SuspendLayout();
            this.pageImplicitConversions.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.splitContainer, "");
            this.helpTopicProvider.SetHelpTopic(this.splitContainer, "");
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.databaseViewer);
            this.splitContainer.Panel2.Controls.Add(this.tabControl);
            this.splitContainer.Size = new System.Drawing.Size(800, 500);
            this.splitContainer.SplitterDistance = 260;
            this.splitContainer.TabIndex = 0;
            // 
            // databaseViewer
            // 
            this.databaseViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.databaseViewer, "");
            this.helpTopicProvider.SetHelpTopic(this.databaseViewer, "");
            this.databaseViewer.Location = new System.Drawing.Point(0, 0);
            this.databaseViewer.Name = "databaseViewer";
            this.databaseViewer.Size = new System.Drawing.Size(260, 500);
            this.databaseViewer.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.tabControl, "");
            this.helpTopicProvider.SetHelpTopic(this.tabControl, "");
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.pageGeneral;
            this.tabControl.Size = new System.Drawing.Size(536, 500);
            this.tabControl.TabIndex = 0;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pageGeneral,
            this.pageLastIndexStats,
            this.pageMissedIndexes,
            this.pageImplicitConversions});
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.generalTab);
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.Size = new System.Drawing.Size(530, 472);
            this.pageGeneral.Text = "General";
            // 
            // generalTab
            // 
            this.generalTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.generalTab, "");
            this.helpTopicProvider.SetHelpTopic(this.generalTab, "");
            this.generalTab.Location = new System.Drawing.Point(0, 0);
            this.generalTab.Name = "generalTab";
            this.generalTab.Size = new System.Drawing.Size(530, 472);
            this.generalTab.TabIndex = 0;
            // 
            // pageLastIndexStats
            // 
            this.pageLastIndexStats.Controls.Add(this.lastIndexStatsTab);
            this.pageLastIndexStats.Name = "pageLastIndexStats";
            this.pageLastIndexStats.Size = new System.Drawing.Size(530, 472);
            this.pageLastIndexStats.Text = "Index Statistics";
            // 
            // lastIndexStatsTab
            // 
            this.lastIndexStatsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.lastIndexStatsTab, "");
            this.helpTopicProvider.SetHelpTopic(this.lastIndexStatsTab, "");
            this.lastIndexStatsTab.Location = new System.Drawing.Point(0, 0);
            this.lastIndexStatsTab.Name = "lastIndexStatsTab";
            this.lastIndexStatsTab.Size = new System.Drawing.Size(530, 472);
            this.lastIndexStatsTab.TabIndex = 0;
            // 
            // pageMissedIndexes
            // 
            this.pageMissedIndexes.Controls.Add(this.missedIndexesTab);
            this.pageMissedIndexes.Name = "pageMissedIndexes";
            this.pageMissedIndexes.Size = new System.Drawing.Size(530, 472);
            this.pageMissedIndexes.Text = "Missing Indexes";
            // 
            // missedIndexesTab
            // 
            this.missedIndexesTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.missedIndexesTab, "");
            this.helpTopicProvider.SetHelpTopic(this.missedIndexesTab, "");
            this.missedIndexesTab.Location = new System.Drawing.Point(0, 0);
            this.missedIndexesTab.Name = "missedIndexesTab";
            this.missedIndexesTab.Size = new System.Drawing.Size(530, 472);
            this.missedIndexesTab.TabIndex = 0;
            // 
            // pageImplicitConversions
            // 
            this.pageImplicitConversions.Controls.Add(this.implicitConversionsTab);
            this.pageImplicitConversions.Name = "pageImplicitConversions";
            this.pageImplicitConversions.Size = new System.Drawing.Size(530, 472);
            this.pageImplicitConversions.Text = "Implicit Conversions";
            // 
            // implicitConversionsTab
            // 
            this.implicitConversionsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.implicitConversionsTab, "");
            this.helpTopicProvider.SetHelpTopic(this.implicitConversionsTab, "");
            this.implicitConversionsTab.Location = new System.Drawing.Point(0, 0);
            this.implicitConversionsTab.Name = "implicitConversionsTab";
            this.implicitConversionsTab.Size = new System.Drawing.Size(530, 472);
            this.implicitConversionsTab.TabIndex = 0;
            // 
            // HealthCheckMainControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "HealthCheckMainControl";
            this.Size = new System.Drawing.Size(800, 500);
            this.pageGeneral.ResumeLayout(false);
            this.pageLastIndexStats.ResumeLayout(false);
            this.pageMissedIndexes.ResumeLayout(false);
            this.pageImplicitConversions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
