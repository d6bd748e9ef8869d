namespace Quest.Toad.SqlServer.Norlera
{
    partial class PartitionViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private Quest.Toad.Norlera.BasePropertyViewControl verticalGrid;
        private DevExpress.XtraCharts.ChartControl chartControl1;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartitionViewControl));
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.verticalGrid = new Quest.Toad.Norlera.BasePropertyViewControl();
            this.chartControl1 = new DevExpress.XtraCharts.ChartControl();
            DevExpress.XtraCharts.SideBySideBarSeriesLabel sideBySideBarSeriesLabel1 = new DevExpress.XtraCharts.SideBySideBarSeriesLabel();
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarSeriesLabel1)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            resources.ApplyResources(this.grid, "grid");
            // 
            // splitterControl1
            // 
            resources.ApplyResources(this.splitterControl1, "splitterControl1");
            this.helpTopicProvider.SetHelpFile(this.splitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.TabStop = false;
            // 
            // verticalGrid
            // 
            this.verticalGrid.Connection = null;
            this.verticalGrid.DefaultCategory = null;
            resources.ApplyResources(this.verticalGrid, "verticalGrid");
            this.helpTopicProvider.SetHelpFile(this.verticalGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.verticalGrid, "");
            this.verticalGrid.InvocationPoint = null;
            this.verticalGrid.Name = "verticalGrid";
            this.verticalGrid.Trl = null;
            // 
            // chartControl1
            // 
            this.chartControl1.AppearanceName = "Northern Lights";
            resources.ApplyResources(this.chartControl1, "chartControl1");
            this.chartControl1.EmptyChartText.Text = resources.GetString("chartControl1.EmptyChartText.Text");
            this.helpTopicProvider.SetHelpFile(this.chartControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.chartControl1, "");
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            sideBySideBarSeriesLabel1.LineVisible = true;
            this.chartControl1.SeriesTemplate.Label = sideBySideBarSeriesLabel1;
            resources.ApplyResources(chartTitle1, "chartTitle1");
            this.chartControl1.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
            chartTitle1});
            // 
            // PartitionViewControl
            // 
            this.Controls.Add(this.chartControl1);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.verticalGrid);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "PartitionViewControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.verticalGrid, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            this.Controls.SetChildIndex(this.chartControl1, 0);
            this.Controls.SetChildIndex(this.grid, 0);
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarSeriesLabel1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
