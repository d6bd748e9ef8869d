/*
 * Draws a chart of federation members from a FastTable. Each row becomes a FederationInfo, and
 * every member gets an equal-width slot on the X axis. Each slot holds a filled band up to the
 * member's used space and a dashed line at its maximum size with a capacity percentage label, and
 * the slot edges are marked by vertical lines labelled with the member's real upper bound. Init
 * must be called with a table: it fills m_list, MAX_SPACE, MAX_TO and hasPermissions, then calls
 * FillChart to rebuild every series and the diagram from scratch. The custom-draw handlers then
 * read hasPermissions and point tags to set label text, and a right-click on a band records its
 * member in m_currentInfo.
 */
using DevExpress.XtraCharts;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Quest.FastData;
using System;

namespace Quest.Toad.SqlServer.Norlera
{
    public partial class FederationChartControl : UserControl
    {
        /// <summary>
        /// Members in table row order, rebuilt on every Init and read by index while series are
        /// built.
        /// </summary>
        List<FederationInfo> m_list = new List<FederationInfo>();
        /// <summary>
        /// Largest MaxAvailableSpace seen, used as the Y axis top and the height of every vertical
        /// line; for an empty table it stays -1 and that becomes the serialized Y maximum.
        /// </summary>
        long MAX_SPACE = -1;
        /// <summary>
        /// Chart width of every member's slot, independent of its real From and To range.
        /// </summary>
        private int boxWidth = 300;
        /// <summary>
        /// Set to false by Init when any row has no maximum size; then Y labels and percent labels
        /// show "?" and percent series keep only their middle point.
        /// </summary>
        private bool hasPermissions = true;

        public FederationChartControl()
        {
            InitializeComponent();
            // The palette must exist before any FillChart, because SetBandColor looks it up by the
            // same name; registering it here adds it once even when Init runs many times.
            FillChartPalette();
        }

        /// <summary>
        /// Rebuilds the chart for a new table; for example, three rows give MAX_TO = 3 * 300 = 900.
        /// </summary>
        public void Init(FastTable fastTable)
        {
            MAX_SPACE = -1;
            MAX_TO = fastTable.Rows.Count * boxWidth;
            hasPermissions = true;
            m_list.Clear();
            foreach (FastRow row in fastTable.Rows)
            {
                FederationInfo info = new FederationInfo
                {
                    Name = row["fed_member_number"].ToString(),
                    From = DoeUtils.ReadLongIntField(row["federation_range_low"], 0),
                    To = DoeUtils.ReadLongIntField(row["federation_range_high"], long.MaxValue),
                    SpaceUsed = DoeUtils.ReadDecimalField(row["federation_db_size"], -1),
                    MaxAvailableSpace = DoeUtils.ReadLongIntField(row["federation_db_max_size"], -1),
                    Capacity = DoeUtils.ReadDecimalField(row["federation_db_capacity"], -1)
                };
                // A -1 here is the read fallback for a missing maximum size; a placeholder of 100
                // keeps the Y axis usable, and the whole chart switches to the "?" display.
                if (info.MaxAvailableSpace == -1)
                {
                    info.MaxAvailableSpace = 100;
                    hasPermissions = false;
                }
                // For an open upper bound with three rows, ToChart becomes 900 + 900 / 3 = 1200;
                // FillChart replaces it with the slot edge.
                if (info.To == long.MaxValue) {
                    info.ToChart = (int) (MAX_TO + MAX_TO/3);
                }
                if (info.MaxAvailableSpace > MAX_SPACE)
                {
                    MAX_SPACE = info.MaxAvailableSpace;
                }
                if (info.From < 0)
                {
                    info.FromChart = 0;
                }
                m_list.Add(info);
            }
            FillChart();
        }

        /// <summary>
        /// Clears all series and builds a fresh diagram inside BeginInit/EndInit. It adds a band
        /// and a percent line for each member, then the boundary lines, then the minimum line, and
        /// assigns the new diagram only at the end.
        /// </summary>
        void FillChart()
        {
            chartFillFactor.Series.Clear();
            chartFillFactor.BeginInit();
            m_diag = new XYDiagram();
            m_diag.DefaultPane.BackColor = Color.White;
            m_diag.AxisX.Label.Font = new Font("Tahoma",10);
            
            m_diag.AxisX.Range.Auto = false;
            m_diag.AxisX.Range.MinValueSerializable = "0";
            // This runs before the loop below assigns ToChart, so it reads the value left by Init.
            // An empty table has no last member, so the serialized maximum is skipped.
            if (m_list.Count > 0)
            {
                m_diag.AxisX.Range.MaxValueSerializable = m_list[m_list.Count - 1].ToChart.ToString();
            }
            // MaxValue replaces the serialized maximum set above, so the visible X range ends at
            // the right edge of the last slot.
            m_diag.AxisX.Range.MaxValue = MAX_TO;
            m_diag.AxisX.Range.ScrollingRange.SideMarginsEnabled = true;
            m_diag.AxisX.Range.SideMarginsEnabled = true;
            // Axis X lines, labels, ticks
            m_diag.AxisX.Tickmarks.MinorVisible = false;
            m_diag.AxisX.VisibleInPanesSerializable = "-1";
            m_diag.AxisX.Label.ResolveOverlappingOptions.AllowRotate = false;

            m_diag.AxisY.GridSpacing = 50;
            m_diag.AxisY.GridSpacingAuto = false;
            m_diag.AxisY.Label.Font = new Font("Tahoma", 10);
            m_diag.AxisY.Range.Auto = false;
            m_diag.AxisY.Range.MaxValueSerializable = MAX_SPACE.ToString();
            m_diag.AxisY.Range.MinValueSerializable = "0";
            m_diag.AxisY.Range.ScrollingRange.SideMarginsEnabled = true;
            m_diag.AxisY.Range.SideMarginsEnabled = true;
            // Axis Y lines, labels, ticks
            m_diag.AxisY.GridLines.Visible = false;
            m_diag.AxisY.Tickmarks.Visible = false;
            m_diag.AxisY.Tickmarks.MinorVisible = false;
            m_diag.AxisY.Title.Alignment = StringAlignment.Far;
            m_diag.AxisY.VisibleInPanesSerializable = "-1";
            m_diag.AxisY.Label.ResolveOverlappingOptions.AllowRotate = false;


            // One dashed view is shared by the percent series, the vertical lines and the minimum
            // line, so changing its style changes all of them.
            m_lineView = new LineSeriesView();
            m_lineView.BeginInit();
            m_lineView.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            m_lineView.LineStyle.Thickness = 4;
            m_lineView.LineStyle.DashStyle = DashStyle.Dash;
            m_lineView.Color = Color.CornflowerBlue;
            m_lineView.EndInit();
            int chart_x = 0;
            for (int i = 0; i < m_list.Count; i ++)
            {
                // The name prefix is how CustomDrawSeriesPoint recognises these series.
                m_percentSeries = new Series(percentViewName + i.ToString(), DevExpress.XtraCharts.ViewType.Line);
                m_percentSeries.BeginInit();
                FederationInfo info = m_list[i];
                // Slots are laid out one after another: member 0 covers 0..300 with its middle at
                // 150, and member 1 covers 300..600 with its middle at 450.
                info.FromChart = chart_x;
                info.ToChart = chart_x + boxWidth;
                chart_x += boxWidth;
                AddRangeArea(info, i);
                SeriesPoint from = new SeriesPoint(info.FromChart, info.MaxAvailableSpace);
                SeriesPoint middle = new SeriesPoint(info.ToChart - (info.ToChart - info.FromChart) / 2 , info.MaxAvailableSpace);
                SeriesPoint to = new SeriesPoint(info.ToChart, info.MaxAvailableSpace);
                // Only the middle point carries the capacity, so CustomDrawSeriesPoint gives it
                // the percent text and blanks the end points.
                middle.Tag = info.Capacity;
                // Without permissions the end points are left out, so no dashed line is drawn at
                // the placeholder height, only the middle label.
                if (hasPermissions)
                {
                    m_percentSeries.Points.Add(from);
                    m_percentSeries.Points.Add(to);
                }
                m_percentSeries.Points.Add(middle);

                PointSeriesLabel label = new PointSeriesLabel();
                label.BeginInit();
                label.Angle = 90;
                label.Border.Visible = false;
                label.Font = new Font("Tahoma", 12, FontStyle.Regular);
                label.TextColor = Color.FromArgb(40, 80, 120);
                label.Antialiasing = true;
                label.BackColor = Color.Transparent;
                label.LineVisible = false;
                label.EndInit();

                m_percentSeries.Label = label;
                m_percentSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
                m_percentSeries.View = m_lineView;
                chartFillFactor.Series.Add(m_percentSeries);

                m_percentSeries.EndInit();
            }

            // Boundary lines come in a second pass, after the first loop has set every member's
            // ToChart.
            for (int i = 0; i < m_list.Count; i++)
            {
                FederationInfo info = m_list[i];
                AddVerticalLineAndLabel(info, i);
            }

            AddMinimumLine();

            chartFillFactor.Diagram = m_diag;
            chartFillFactor.EndInit();
        }

        /// <summary>
        /// Adds a horizontal dashed line along Y = 0 from 0 to MAX_TO.
        /// </summary>
        private void AddMinimumLine()
        {
            Series series = new Series("Minimum line", DevExpress.XtraCharts.ViewType.Line);
            series.Points.Add(new SeriesPoint(0, new double[] { 0 }));
            series.Points.Add(new SeriesPoint(MAX_TO, new double[] { 0 }));
            series.View = m_lineView;
            chartFillFactor.Series.Add(series);
        }

        /// <summary>
        /// Adds a band from 0 up to SpaceUsed across the member's slot, named "Range i". Its Tag
        /// holds the member so that a right-click can identify it.
        /// </summary>
        void AddRangeArea(FederationInfo info, int i)
        {
            string viewName = "Range " + i.ToString();
            Series series1 = new Series(viewName, ViewType.RangeArea);
            series1.Points.Add(new SeriesPoint(info.FromChart, new object[] { info.SpaceUsed, 0 }));
            series1.Points.Add(new SeriesPoint(info.ToChart, new object[] { info.SpaceUsed, 0 }));
            series1.Tag = m_list[i];
            chartFillFactor.Series.Add(series1);
            RangeAreaSeriesView rangeView = new RangeAreaSeriesView();
            rangeView.BeginInit();
            SetBandColor(i, rangeView);
            rangeView.Marker1Visibility = DevExpress.Utils.DefaultBoolean.False;
            rangeView.Marker2Visibility = DevExpress.Utils.DefaultBoolean.False;
            series1.View = rangeView;
            rangeView.EndInit();
        }

        /// <summary>
        /// Draws a boundary at the member's right edge, plus one at the left edge for the first
        /// member, and labels the X axis at ToChart with the real To value. For example, three
        /// members with To values of 100, 200 and an open bound get the labels "100", "200" and
        /// "+∞" at 300, 600 and 900.
        /// </summary>
        void AddVerticalLineAndLabel(FederationInfo info, int i)
        {
            if (i == 0)
            {
                AddVerticalLine("First line", info.FromChart);
            }
            string viewName = "Line " + i.ToString();
            AddVerticalLine(viewName, info.ToChart);
            string chartPointValue = info.ToChart.ToString();
            // The last member shows "+∞" unless its To is 0; every other member shows its To.
            string label = info.To == 0 || i != m_list.Count - 1 ? info.To.ToString() : "+∞";
            m_diag.AxisX.CustomLabels.Add(new CustomAxisLabel(label, chartPointValue));
        }

        /// <summary>
        /// Draws a vertical segment as two points with the same argument, at Y = 0 and Y =
        /// MAX_SPACE.
        /// </summary>
        void AddVerticalLine(string seriesName, long value)
        {
            Series series = new Series(seriesName, DevExpress.XtraCharts.ViewType.Line);
            series.Points.Add(new SeriesPoint(value, new double[] { 0 }));
            series.Points.Add(new SeriesPoint(value, new double[] { MAX_SPACE }));
            series.View = m_lineView;
            chartFillFactor.Series.Add(series);
        }

        /// <summary>
        /// Registers a nine-entry palette in which each entry uses the same color twice, so a
        /// band's gradient fill comes out as a single color.
        /// </summary>
        void FillChartPalette()
        {
            chartFillFactor.PaletteRepository.Add("Torritix palette",
                new Palette("Torritix palette", PaletteScaleMode.Repeat, new PaletteEntry[] {
                    new PaletteEntry(Color.FromArgb(122, 184, 0), Color.FromArgb(122, 184, 0)),
                    new PaletteEntry(Color.FromArgb(242, 175, 0), Color.FromArgb(242, 175, 0)),
                    new PaletteEntry(Color.FromArgb(220, 80, 52), Color.FromArgb(220, 80, 52)),
                    new PaletteEntry(Color.FromArgb(183, 41, 90), Color.FromArgb(183, 41, 90)),
                    new PaletteEntry(Color.FromArgb(110, 37, 133), Color.FromArgb(110, 37, 133)),
                    new PaletteEntry(Color.FromArgb(68, 68, 68), Color.FromArgb(68, 68, 68)),
                    new PaletteEntry(Color.FromArgb(238, 238, 238), Color.FromArgb(238, 238, 238)),
                    new PaletteEntry(Color.FromArgb(84, 130, 171), Color.FromArgb(84, 130, 171)),
                    new PaletteEntry(Color.FromArgb(0, 155, 187), Color.FromArgb(0, 155, 187))
                }));
        }

        void SetBandColor(int rangeNumber, RangeAreaSeriesView rangeView)
        {
            rangeView.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            DevExpress.XtraCharts.PolygonGradientFillOptions options = new DevExpress.XtraCharts.PolygonGradientFillOptions();
            // Wraps the band index into the palette: member 10 with nine entries uses 10 % 9 = 1,
            // the second entry.
            int idx = rangeNumber < chartFillFactor.PaletteRepository["Torritix palette"].Count ? rangeNumber : rangeNumber % chartFillFactor.PaletteRepository["Torritix palette"].Count;
            rangeView.Color = chartFillFactor.PaletteRepository["Torritix palette"][idx].Color;
            options.Color2 = chartFillFactor.PaletteRepository["Torritix palette"][idx].Color2;
            rangeView.FillStyle.Options = options;
        }

        /// <summary>
        /// Only Y axis labels are rewritten. With permissions the axis value goes through
        /// DoeUtils.IntToStringWithKB_MB_GB; without them the Y values are the placeholder 100, so
        /// "?" is shown instead.
        /// </summary>
        void chartControl1_CustomDrawAxisLabel(object sender, CustomDrawAxisLabelEventArgs e)
        {
            if (e.Item.Axis == ((XYDiagram)chartFillFactor.Diagram).AxisY)
            {
                if (hasPermissions)
                {
                    e.Item.Text = DoeUtils.IntToStringWithKB_MB_GB(Convert.ToDouble(e.Item.AxisValue));
                }
                else
                {
                    e.Item.Text = "?";
                }
            }
        }

        /// <summary>
        /// For example, with permissions a capacity of 57.6 shows "58%" and 0.456 shows "0.46%". A
        /// capacity of exactly 1 shows "1%", because only values above 1 take the "##" branch.
        /// </summary>
        void chartControl1_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            if (e.Series.Name.StartsWith(percentViewName))
            {
                if (e.SeriesPoint.Tag != null)
                {
                    decimal capacity = (decimal)e.SeriesPoint.Tag;
                    if (!hasPermissions)
                    {
                        e.LabelText = "?";
                    }
                    else if (capacity > 1) {
                        e.LabelText = capacity.ToString("##") + "%";
                    }
                    else
                    {
                        e.LabelText = Math.Round(capacity, 2) + "%";
                    }
                }
                else
                {
                    e.LabelText = string.Empty;
                }
            }
        }

        private void chartFillFactor_MouseClick(object sender, EventArgs e)
        {
            // The cast holds because the designer wires this handler to the MouseClick event.
            MouseEventArgs eventArgs = (MouseEventArgs)e;
            if (eventArgs.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Only right-clicks on range bands change m_currentInfo; lines and percent series
                // have no FederationInfo tag, so clicks on them return early.
                object[] hitInfo = chartFillFactor.HitTest(eventArgs.X, eventArgs.Y);
                if (hitInfo.Length == 0)
                {
                    return;
                }
                // !! we have assumtion that only series elements can be in hit list
                Series series = hitInfo[0] as Series;
                if (series == null)
                {
                    return;
                }
                FederationInfo info = series.Tag as FederationInfo;
                if (info == null)
                {
                    return;
                }
                m_currentInfo = info;
            }
        }


        /// <summary>
        /// Member of the last right-clicked band; Init does not reset it.
        /// </summary>
        FederationInfo m_currentInfo;

        /// <summary>
        /// From and To are the real range bounds read from the row, while FromChart and ToChart are
        /// the slot edges on the X axis set by FillChart.
        /// </summary>
        class FederationInfo
        {
            public string Name;
            public long From;
            public long To;
            public decimal SpaceUsed;
            public long MaxAvailableSpace;
            public decimal Capacity;
            public int FromChart;
            public int ToChart;
        }
    }
}
