using DevExpress.XtraCharts;
using System.Drawing;
using DevExpress.Utils;

namespace Quest.Toad.SqlServer.Norlera
{
    partial class FederationChartControl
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
            XYDiagram xyDiagram = new XYDiagram();
            CustomAxisLabel customAxisLabel = new CustomAxisLabel();
            CustomAxisLabel customAxisLabel2 = new CustomAxisLabel();
            CustomAxisLabel customAxisLabel3 = new CustomAxisLabel();
            CustomAxisLabel customAxisLabel4 = new CustomAxisLabel();
            CustomAxisLabel customAxisLabel5 = new CustomAxisLabel();
            Series series = new Series();
            PointSeriesLabel pointSeriesLabel = new PointSeriesLabel();
            SeriesPoint seriesPoint = new SeriesPoint("500", 150D);
            SeriesPoint seriesPoint2 = new SeriesPoint("1100", 150D);
            SeriesPoint seriesPoint3 = new SeriesPoint("1600", 150D);
            SeriesPoint seriesPoint4 = new SeriesPoint("2500", 150D);
            LineSeriesView lineSeriesView = new LineSeriesView();
            Series series2 = new Series();
            PointSeriesLabel pointSeriesLabel2 = new PointSeriesLabel();
            SeriesPoint seriesPoint5 = new SeriesPoint("0", 150D);
            SeriesPoint seriesPoint6 = new SeriesPoint("3000", 150D);
            LineSeriesView lineSeriesView2 = new LineSeriesView();
            Series series3 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint7 = new SeriesPoint("0", 120D, 0D);
            SeriesPoint seriesPoint8 = new SeriesPoint("1000", 120D, 0D);
            RangeAreaSeriesView rangeAreaSeriesView = new RangeAreaSeriesView();
            PolygonGradientFillOptions polygonGradientFillOptions = new PolygonGradientFillOptions();
            Series series4 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel2 = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint9 = new SeriesPoint("0", 120D, 150D);
            SeriesPoint seriesPoint10 = new SeriesPoint("1000", 120D, 150D);
            RangeAreaSeriesView rangeAreaSeriesView2 = new RangeAreaSeriesView();
            Series series5 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel3 = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint11 = new SeriesPoint("1000", 45D, 150D);
            SeriesPoint seriesPoint12 = new SeriesPoint("1200", 45D, 150D);
            RangeAreaSeriesView rangeAreaSeriesView3 = new RangeAreaSeriesView();
            Series series6 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel4 = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint13 = new SeriesPoint("1000", 45D, 0D);
            SeriesPoint seriesPoint14 = new SeriesPoint("1200", 45D, 0D);
            RangeAreaSeriesView rangeAreaSeriesView4 = new RangeAreaSeriesView();
            PolygonGradientFillOptions polygonGradientFillOptions2 = new PolygonGradientFillOptions();
            Series series7 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel5 = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint15 = new SeriesPoint("1200", 90D, 0D);
            SeriesPoint seriesPoint16 = new SeriesPoint("2000", 90D, 0D);
            SeriesPoint seriesPoint17 = new SeriesPoint("3000", 90D, 0D);
            RangeAreaSeriesView rangeAreaSeriesView5 = new RangeAreaSeriesView();
            PolygonGradientFillOptions polygonGradientFillOptions3 = new PolygonGradientFillOptions();
            Series series8 = new Series();
            RangeAreaSeriesLabel rangeAreaSeriesLabel6 = new RangeAreaSeriesLabel();
            SeriesPoint seriesPoint18 = new SeriesPoint("1200", 90D, 150D);
            SeriesPoint seriesPoint19 = new SeriesPoint("2000", 90D, 150D);
            SeriesPoint seriesPoint20 = new SeriesPoint("2800", 90D, 150D);
            RangeAreaSeriesView rangeAreaSeriesView6 = new RangeAreaSeriesView();
            Series series9 = new Series();
            PointSeriesLabel pointSeriesLabel3 = new PointSeriesLabel();
            SeriesPoint seriesPoint21 = new SeriesPoint("0", 0D);
            SeriesPoint seriesPoint22 = new SeriesPoint("0", 150D);
            LineSeriesView lineSeriesView3 = new LineSeriesView();
            Series series10 = new Series();
            PointSeriesLabel pointSeriesLabel4 = new PointSeriesLabel();
            SeriesPoint seriesPoint23 = new SeriesPoint("1000", 0D);
            SeriesPoint seriesPoint24 = new SeriesPoint("1000", 150D);
            LineSeriesView lineSeriesView4 = new LineSeriesView();
            Series series11 = new Series();
            PointSeriesLabel pointSeriesLabel5 = new PointSeriesLabel();
            SeriesPoint seriesPoint25 = new SeriesPoint("1200", 0D);
            SeriesPoint seriesPoint26 = new SeriesPoint("1200", 150D);
            LineSeriesView lineSeriesView5 = new LineSeriesView();
            Series series12 = new Series();
            PointSeriesLabel pointSeriesLabel6 = new PointSeriesLabel();
            SeriesPoint seriesPoint27 = new SeriesPoint("2000", 0D);
            SeriesPoint seriesPoint28 = new SeriesPoint("2000", 150D);
            LineSeriesView lineSeriesView6 = new LineSeriesView();
            Series series13 = new Series();
            PointSeriesLabel pointSeriesLabel7 = new PointSeriesLabel();
            SeriesPoint seriesPoint29 = new SeriesPoint("3000", 0D);
            SeriesPoint seriesPoint30 = new SeriesPoint("3000", 150D);
            LineSeriesView lineSeriesView7 = new LineSeriesView();
            SideBySideBarSeriesLabel sideBySideBarSeriesLabel = new SideBySideBarSeriesLabel();
            this.chartFillFactor = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.chartFillFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarSeriesLabel)).BeginInit();
            this.SuspendLayout();
            // 
            // chartFillFactor
            // 
            this.chartFillFactor.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            customAxisLabel.AxisValueSerializable = "0";
            customAxisLabel.Name = "";
            customAxisLabel2.AxisValueSerializable = "1000";
            customAxisLabel2.Name = "";
            customAxisLabel3.AxisValueSerializable = "1200";
            customAxisLabel3.Name = "";
            customAxisLabel4.AxisValueSerializable = "2000";
            customAxisLabel4.Name = "";
            customAxisLabel5.AxisValueSerializable = "3000";
            customAxisLabel5.Name = "";
            xyDiagram.AxisX.CustomLabels.AddRange(new DevExpress.XtraCharts.CustomAxisLabel[] {
            customAxisLabel,
            customAxisLabel2,
            customAxisLabel3,
            customAxisLabel4,
            customAxisLabel5});
            xyDiagram.AxisX.GridSpacing = 500D;
            xyDiagram.AxisX.GridSpacingAuto = false;
            xyDiagram.AxisX.Label.Font = new System.Drawing.Font("Tahoma", 10F);
            xyDiagram.AxisX.Range.AlwaysShowZeroLevel = true;
            xyDiagram.AxisX.Range.Auto = false;
            xyDiagram.AxisX.Range.MaxValueSerializable = "3000";
            xyDiagram.AxisX.Range.MinValueSerializable = "-50";
            xyDiagram.AxisX.Range.ScrollingRange.SideMarginsEnabled = true;
            xyDiagram.AxisX.Range.SideMarginsEnabled = true;
            xyDiagram.AxisX.Tickmarks.MinorVisible = false;
            xyDiagram.AxisX.Tickmarks.Visible = false;
            xyDiagram.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram.AxisY.GridLines.Visible = false;
            xyDiagram.AxisY.GridSpacing = 50D;
            xyDiagram.AxisY.GridSpacingAuto = false;
            xyDiagram.AxisY.Label.EnableAntialiasing = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram.AxisY.Label.Font = new System.Drawing.Font("Tahoma", 10F);
            xyDiagram.AxisY.Label.ResolveOverlappingOptions.AllowRotate = false;
            xyDiagram.AxisY.Range.AlwaysShowZeroLevel = true;
            xyDiagram.AxisY.Range.Auto = false;
            xyDiagram.AxisY.Range.MaxValueSerializable = "150";
            xyDiagram.AxisY.Range.MinValueSerializable = "0";
            xyDiagram.AxisY.Range.ScrollingRange.SideMarginsEnabled = true;
            xyDiagram.AxisY.Range.SideMarginsEnabled = true;
            xyDiagram.AxisY.Title.Alignment = System.Drawing.StringAlignment.Far;
            xyDiagram.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram.DefaultPane.BorderVisible = false;
            this.chartFillFactor.Diagram = xyDiagram;
            this.chartFillFactor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartFillFactor.Legend.Visible = false;
            this.chartFillFactor.Location = new System.Drawing.Point(0, 0);
            this.chartFillFactor.Name = "chartFillFactor";
            this.chartFillFactor.Padding.Top = 15;
            this.chartFillFactor.RuntimeHitTesting = true;
            pointSeriesLabel.Border.Visible = false;
            pointSeriesLabel.LineVisible = false;
            pointSeriesLabel.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            series.Label = pointSeriesLabel;
            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
            series.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint,
            seriesPoint2,
            seriesPoint3,
            seriesPoint4});
            lineSeriesView.LineStyle.Thickness = 1;
            lineSeriesView.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series.View = lineSeriesView;
            pointSeriesLabel2.LineVisible = true;
            series2.Label = pointSeriesLabel2;
            series2.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint5,
            seriesPoint6});
            lineSeriesView2.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView2.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series2.View = lineSeriesView2;
            rangeAreaSeriesLabel.LineVisible = true;
            series3.Label = rangeAreaSeriesLabel;
            series3.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint7,
            seriesPoint8});
            rangeAreaSeriesView.Border1.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView.Border2.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView.Border2.Thickness = 2;
            rangeAreaSeriesView.Color = System.Drawing.Color.Brown;
            rangeAreaSeriesView.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            polygonGradientFillOptions.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            rangeAreaSeriesView.FillStyle.Options = polygonGradientFillOptions;
            rangeAreaSeriesView.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView.Transparency = ((byte)(0));
            series3.View = rangeAreaSeriesView;
            rangeAreaSeriesLabel2.LineVisible = true;
            series4.Label = rangeAreaSeriesLabel2;
            series4.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint9,
            seriesPoint10});
            rangeAreaSeriesView2.Border1.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView2.Border1.Thickness = 2;
            rangeAreaSeriesView2.Border2.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView2.Border2.Thickness = 2;
            rangeAreaSeriesView2.Color = System.Drawing.Color.WhiteSmoke;
            rangeAreaSeriesView2.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView2.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView2.Transparency = ((byte)(0));
            series4.View = rangeAreaSeriesView2;
            series4.Visible = false;
            rangeAreaSeriesLabel3.LineVisible = true;
            series5.Label = rangeAreaSeriesLabel3;
            series5.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint11,
            seriesPoint12});
            rangeAreaSeriesView3.Border1.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView3.Border1.Thickness = 2;
            rangeAreaSeriesView3.Border2.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView3.Border2.Thickness = 2;
            rangeAreaSeriesView3.Color = System.Drawing.Color.WhiteSmoke;
            rangeAreaSeriesView3.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView3.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView3.Transparency = ((byte)(0));
            series5.View = rangeAreaSeriesView3;
            series5.Visible = false;
            rangeAreaSeriesLabel4.LineVisible = true;
            series6.Label = rangeAreaSeriesLabel4;
            series6.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint13,
            seriesPoint14});
            rangeAreaSeriesView4.Border1.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView4.Border2.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView4.Border2.Thickness = 2;
            rangeAreaSeriesView4.Color = System.Drawing.Color.Green;
            rangeAreaSeriesView4.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            polygonGradientFillOptions2.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            rangeAreaSeriesView4.FillStyle.Options = polygonGradientFillOptions2;
            rangeAreaSeriesView4.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView4.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView4.Transparency = ((byte)(0));
            series6.View = rangeAreaSeriesView4;
            rangeAreaSeriesLabel5.LineVisible = true;
            series7.Label = rangeAreaSeriesLabel5;
            series7.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint15,
            seriesPoint16,
            seriesPoint17});
            rangeAreaSeriesView5.Border1.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView5.Border2.Color = System.Drawing.Color.CornflowerBlue;
            rangeAreaSeriesView5.Border2.Thickness = 2;
            rangeAreaSeriesView5.Color = System.Drawing.Color.Yellow;
            rangeAreaSeriesView5.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            polygonGradientFillOptions3.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            rangeAreaSeriesView5.FillStyle.Options = polygonGradientFillOptions3;
            rangeAreaSeriesView5.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView5.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView5.Transparency = ((byte)(0));
            series7.View = rangeAreaSeriesView5;
            rangeAreaSeriesLabel6.LineVisible = true;
            series8.Label = rangeAreaSeriesLabel6;
            series8.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint18,
            seriesPoint19,
            seriesPoint20});
            rangeAreaSeriesView6.Border1.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView6.Border1.Thickness = 2;
            rangeAreaSeriesView6.Border2.Color = System.Drawing.Color.Black;
            rangeAreaSeriesView6.Border2.Thickness = 2;
            rangeAreaSeriesView6.Color = System.Drawing.Color.WhiteSmoke;
            rangeAreaSeriesView6.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView6.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeAreaSeriesView6.Transparency = ((byte)(0));
            series8.View = rangeAreaSeriesView6;
            series8.Visible = false;
            pointSeriesLabel3.LineVisible = true;
            series9.Label = pointSeriesLabel3;
            series9.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint21,
            seriesPoint22});
            lineSeriesView3.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView3.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series9.View = lineSeriesView3;
            pointSeriesLabel4.LineVisible = true;
            series10.Label = pointSeriesLabel4;
            series10.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint23,
            seriesPoint24});
            lineSeriesView4.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView4.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series10.View = lineSeriesView4;
            pointSeriesLabel5.LineVisible = true;
            series11.Label = pointSeriesLabel5;
            series11.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint25,
            seriesPoint26});
            lineSeriesView5.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView5.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series11.View = lineSeriesView5;
            pointSeriesLabel6.LineVisible = true;
            series12.Label = pointSeriesLabel6;
            series12.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint27,
            seriesPoint28});
            lineSeriesView6.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView6.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series12.View = lineSeriesView6;
            pointSeriesLabel7.LineVisible = true;
            series13.Label = pointSeriesLabel7;
            series13.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint29,
            seriesPoint30});
            lineSeriesView7.Color = System.Drawing.Color.CornflowerBlue;
            lineSeriesView7.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            series13.View = lineSeriesView7;
            this.chartFillFactor.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series,
        series2,
        series3,
        series4,
        series5,
        series6,
        series7,
        series8,
        series9,
        series10,
        series11,
        series12,
        series13};
            sideBySideBarSeriesLabel.LineVisible = true;
            this.chartFillFactor.SeriesTemplate.Label = sideBySideBarSeriesLabel;
            this.chartFillFactor.Size = new System.Drawing.Size(916, 212);
            this.chartFillFactor.TabIndex = 3;
            this.chartFillFactor.ToolTipEnabled = DevExpress.Utils.DefaultBoolean.False;
            this.chartFillFactor.ToolTipOptions.ShowForPoints = false;
            this.chartFillFactor.CustomDrawSeriesPoint += new DevExpress.XtraCharts.CustomDrawSeriesPointEventHandler(this.chartControl1_CustomDrawSeriesPoint);
            this.chartFillFactor.CustomDrawAxisLabel += new DevExpress.XtraCharts.CustomDrawAxisLabelEventHandler(this.chartControl1_CustomDrawAxisLabel);
            this.chartFillFactor.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chartFillFactor_MouseClick);
            // 
            // FederationChartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartFillFactor);
            this.Name = "FederationChartControl";
            this.Size = new System.Drawing.Size(916, 212);
            ((System.ComponentModel.ISupportInitialize)(xyDiagram)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesLabel6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rangeAreaSeriesView6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pointSeriesLabel7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(sideBySideBarSeriesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartFillFactor)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraCharts.ChartControl chartFillFactor;
        private XYDiagram m_diag;
        private Series m_percentSeries;
        private long MAX_TO;
        private const string percentViewName = "Percent Line_";
        private LineSeriesView m_lineView;
    }
}
