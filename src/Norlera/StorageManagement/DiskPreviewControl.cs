/*
 * Shows one disk's used and free space as a single full stacked bar, with the disk label and an
 * icon centred above it. When free space falls below 15% of the total, the free segment turns red
 * and the icon switches to a warning image. The control also accepts tree list nodes dropped onto
 * it: DragEnter allows Move only if a dropped file lies on another volume. DragDrop then asks for
 * a target folder and queues Move FileChange entries in the owning DiskControl's DiskListControl.
 * A left mouse-up on any inner element raises ClickedMouseLeft, and Selected draws a skin-coloured
 * border.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.Util;
using Quest.Toad.Properties;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    public sealed class DiskPreviewControl : BaseUserControl
    {
        public DiskPreviewControl(DiskInfo diskInfo, DiskControl diskControl)
        {
            // The fields must be set before InitChart runs, and the drag handlers compare against
            // _diskInfo.Volume.
            _diskInfo = diskInfo;
            _mainControl = diskControl;
            InitializeComponent();

            InitChart(diskInfo);


            // Centring is recalculated whenever the title panel's width changes.
            titlePanel.Resize += (sender, e) => ResizeTitlePanel();
            // The child controls receive mouse events instead of this control, so each is wired to
            // the same click handler.
            titlePanel.MouseUp += ElementMouseUp;
            diskChart.MouseUp += ElementMouseUp;
            lblDiskName.MouseUp += ElementMouseUp;
            peDiskImage.MouseUp += ElementMouseUp;

            // When the skin changes, the chart background is repainted with the new skin's Control
            // colour.
            LookAndFeel.ActiveLookAndFeel.StyleChanged += (sender, e) => SetChartBackColor();

            // The same drag handlers are attached to the child areas, so a drop over any part of
            // the preview behaves the same way.
            this.DragDrop += DiskPreviewControlDragDrop;
            lblDiskName.DragDrop += DiskPreviewControlDragDrop;
            diskChart.DragDrop += DiskPreviewControlDragDrop;
            titlePanel.DragDrop += DiskPreviewControlDragDrop;


            this.DragEnter += DiskPreviewControlDragEnter;
            lblDiskName.DragEnter += DiskPreviewControlDragEnter;
            diskChart.DragEnter += DiskPreviewControlDragEnter;
            titlePanel.DragEnter += DiskPreviewControlDragEnter;
        }

        private void DiskPreviewControlDragEnter(object sender, DragEventArgs e)
        {
            // Only TreeListNode payloads are accepted; anything else falls through to None.
            if (e.Data.GetDataPresent(typeof(TreeListNode)))
            {
                var node = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
                if (node != null && node.Tag != null && CheckNodeForPossibleMove(node))
                {
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            }
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// A file node qualifies if it is on another volume. A database node qualifies if at least
        /// one of its files is elsewhere; for example, files on C and D dropped on D qualify
        /// because of the C file. Any other tag returns false.
        /// </summary>
        private bool CheckNodeForPossibleMove(TreeListNode node)
        {
            var file = node.Tag as DiskListRecord;
            if (file != null)
            {
                return file.Volume != _diskInfo.Volume;
            }

            var db = node.Tag as DatabaseInfo;
            if (db != null)
            {
                return (db.Files.Find(record => record.Volume != _diskInfo.Volume) != null);
            }
            return false;
        }

        private void DiskPreviewControlDragDrop(object sender, DragEventArgs e)
        {
            // The folder dialog opens before the payload is inspected, and cancelling leaves the
            // effect at None.
            using (var folders = new AdvBrowseDialog(EnumBrowseType.FoldersOnly, null, MainControl.StorageManagementContainer.Connection, true, true, false, false))
            {
                if (folders.ShowDialog() == DialogResult.OK)
                {
                    if (e.Data.GetDataPresent(typeof(TreeListNode)))
                    {
                        var node = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
                        if (node != null && node.Tag != null)
                        {
                            var newPath = folders.SelectedPath;
                            var file = node.Tag as DiskListRecord;
                            if (file != null)
                            {
                                AddNewFileChange(newPath, file);
                                e.Effect = DragDropEffects.Move;
                                return;
                            }
                            var db = node.Tag as DatabaseInfo;
                            if (db != null)
                            {
                                // Every file of the database gets a Move change, including files
                                // already on this disk.
                                foreach (var dbFile in db.Files)
                                {
                                    AddNewFileChange(newPath, dbFile);
                                }
                                e.Effect = DragDropEffects.Move;
                                return;
                            }
                        }
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// The original record stays unchanged, and the clone carries the new path, so both the
        /// before and after states are queued together.
        /// </summary>
        private void AddNewFileChange(string newPath, DiskListRecord diskListRecord)
        {
            var fileChange = new FileChange { ChangingType = FileChangesTypes.Move, OriginalRecord = diskListRecord };
            fileChange.ChangedRecord = (DiskListRecord) fileChange.OriginalRecord.Clone();
            fileChange.ChangedRecord.SetNewFilePath(newPath);

            MainControl.DiskListControl.FileChanges.Add(fileChange);
        }

        private void ElementMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                RaiseClicked();
            }
        }

        public event EventHandler ClickedMouseLeft;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The rectangle is one pixel smaller because DrawRectangle draws Width+1 by Height+1
            // pixels, which would otherwise clip the right and bottom edges.
            if (Selected == true)
            {
                Rectangle rectangle = new Rectangle(ClientRectangle.X, ClientRectangle.Y,
                                                    ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                Pen pen = new Pen(GetSelectedColor());
                try
                {
                    e.Graphics.DrawRectangle(pen, rectangle);
                }
                finally
                {
                    pen.Dispose();
                }
            }
        }

        /// <summary>
        /// The warning pair replaces the free bar's main and gradient colours. The normal pair
        /// matches the designer's palette entry and gradient colour.
        /// </summary>
        private readonly Color _warningColorMain = Color.FromArgb(240, 33, 41);
        private readonly Color _warningColorSecond = Color.FromArgb(211, 22, 41);

        private readonly Color _colorMain = Color.FromArgb(228, 228, 227);
        private readonly Color _colorSecond = Color.FromArgb(207, 206, 207);

        private bool _selected;
        /// <summary>
        /// The format template takes the free size as {0} and the total size as {1}.
        /// </summary>
        private readonly string _freeSpace = Global.GetString(typeof(DiskPreviewControl), "{0} free of {1}");

        private void InitChart(DiskInfo diskInfo)
        {
            // BeginInit and EndInit group the series, title and colour changes into one update.
            diskChart.BeginInit();

            SetChartBackColor();

            lblDiskName.Text = string.Format("{0} ({1}:)", diskInfo.Label, diskInfo.Volume);

            // Series 0 is used space and series 1 is free space; these replace the designer's
            // placeholder points of 20 and 30. Because the bar is full stacked, the chart shows
            // their proportion.
            diskChart.Series[0].Points.Clear();
            diskChart.Series[1].Points.Clear();
            diskChart.Series[0].Points.Add(new DevExpress.XtraCharts.SeriesPoint("Space", diskInfo.UsedSpace));
            diskChart.Series[1].Points.Add(new DevExpress.XtraCharts.SeriesPoint("Space", diskInfo.FreeSpace));

            // A TotalSpace of 0 shows "?" instead of a total size.
            diskChart.Titles[0].Text = string.Format(_freeSpace, DoeUtils.IntToStringWithKB_MB_GB(diskInfo.FreeSpace), diskInfo.TotalSpace == 0 ? "?" : DoeUtils.IntToStringWithKB_MB_GB(diskInfo.TotalSpace));

            // The threshold is 15% of the total. For example, a total of 1000 gives 150, so 149
            // free warns and 150 does not. A total of 0 gives a threshold of 0, so no warning
            // appears.
            bool warning = diskInfo.TotalSpace / 100 * 15 > diskInfo.FreeSpace; // less than 15%

            diskChart.Series[1].View.Color = warning ? _warningColorMain : _colorMain;

            // The cast relies on the designer giving series 1 a FullStackedBarSeriesView with
            // gradient fill options.
            var fullStackedBarSeriesView = diskChart.Series[1].View as DevExpress.XtraCharts.FullStackedBarSeriesView;
            ((DevExpress.XtraCharts.RectangleGradientFillOptions)
             (fullStackedBarSeriesView.FillStyle.Options)).Color2 = warning
                                                                        ? _warningColorSecond
                                                                        : _colorSecond;


            peDiskImage.EditValue = warning ? Resources.hdd32warn : Resources.hdd32;

            diskChart.EndInit();

            // The label text has changed, so the title pair is centred again.
            ResizeTitlePanel();
        }

        private void SetChartBackColor()
        {
            Skin commonSkin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            diskChart.BackColor = commonSkin.Colors["Control"];

            diskChart.Refresh();
        }


        /// <summary>
        /// If HighlightAlternate equals the Control colour, the border would be invisible, so
        /// Highlight is used instead.
        /// </summary>
        private Color GetSelectedColor()
        {
            Skin commonSkin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            return commonSkin.Colors["HighlightAlternate"] == commonSkin.Colors["Control"]
                       ? commonSkin.Colors["Highlight"]
                       : commonSkin.Colors["HighlightAlternate"];
        }

        /// <summary>
        /// Centres the icon and label as one block with a 4-pixel gap. For example, a 350-wide
        /// panel, a 32-wide icon and a 54-wide label give a block width of 90. That places the icon
        /// at 130 and the label at 166.
        /// </summary>
        private void ResizeTitlePanel()
        {
            int width = peDiskImage.Width + lblDiskName.Width + 4;
            int leftPosition = titlePanel.Width/2 - width/2;

            peDiskImage.Location = new Point(leftPosition, peDiskImage.Location.Y);
            lblDiskName.Location = new Point(leftPosition + peDiskImage.Width + 4, lblDiskName.Location.Y);
        }

        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        private void RaiseClicked()
        {
            if (ClickedMouseLeft != null)
            {
                ClickedMouseLeft(this, new EventArgs());
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            // The control repaints only when the value actually changes, which redraws or removes
            // the border.
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    Refresh();
                }
            }
        }

        public DiskControl MainControl
        {
            get { return _mainControl; }
        }

        private readonly DiskControl _mainControl;

        private DiskInfo _diskInfo = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraCharts.ChartControl diskChart;
        private PanelControl titlePanel;
        private LabelControl lblDiskName;
        private PictureEdit peDiskImage;
        private PanelControl mainPanel;

        /// <summary>
        /// Builds a rotated XY diagram so the bar runs horizontally, with hidden axes, legend and
        /// crosshair. It creates the two gradient series and the bottom title, whose placeholder
        /// values InitChart later replaces.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series usedSeries = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.FullStackedBarSeriesLabel usedLabel = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
            DevExpress.XtraCharts.SeriesPoint usedPoint = new DevExpress.XtraCharts.SeriesPoint("Space", new object[] { 20D });
            DevExpress.XtraCharts.FullStackedBarSeriesView usedView = new DevExpress.XtraCharts.FullStackedBarSeriesView();
            DevExpress.XtraCharts.RectangleGradientFillOptions usedFillOptions = new DevExpress.XtraCharts.RectangleGradientFillOptions();
            DevExpress.XtraCharts.Series freeSeries = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.FullStackedBarSeriesLabel freeLabel = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
            DevExpress.XtraCharts.SeriesPoint freePoint = new DevExpress.XtraCharts.SeriesPoint("Space", new object[] { 30D });
            DevExpress.XtraCharts.FullStackedBarSeriesView freeView = new DevExpress.XtraCharts.FullStackedBarSeriesView();
            DevExpress.XtraCharts.RectangleGradientFillOptions freeFillOptions = new DevExpress.XtraCharts.RectangleGradientFillOptions();
            DevExpress.XtraCharts.FullStackedBarSeriesLabel templateLabel = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
            DevExpress.XtraCharts.FullStackedBarSeriesView templateView = new DevExpress.XtraCharts.FullStackedBarSeriesView();
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiskPreviewControl));
            this.diskChart = new DevExpress.XtraCharts.ChartControl();
            this.titlePanel = new PanelControl();
            this.lblDiskName = new LabelControl();
            this.peDiskImage = new PictureEdit();
            this.mainPanel = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.diskChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(usedSeries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(usedLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(usedView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(freeSeries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(freeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(freeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(templateLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(templateView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.titlePanel)).BeginInit();
            this.titlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peDiskImage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // diskChart
            // 
            this.diskChart.AllowDrop = true;
            this.diskChart.BackColor = Color.Transparent;
            this.diskChart.BorderOptions.Thickness = 2;
            this.diskChart.BorderOptions.Visible = false;
            this.diskChart.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            this.diskChart.CrosshairOptions.ShowCrosshairLabels = false;
            this.diskChart.CrosshairOptions.ShowOnlyInFocusedPane = false;
            xyDiagram1.AxisX.Alignment = DevExpress.XtraCharts.AxisAlignment.Far;
            xyDiagram1.AxisX.GridSpacing = 0.1D;
            xyDiagram1.AxisX.GridSpacingAuto = false;
            xyDiagram1.AxisX.Label.Visible = false;
            xyDiagram1.AxisX.Range.AlwaysShowZeroLevel = true;
            xyDiagram1.AxisX.Range.ScrollingRange.Auto = false;
            xyDiagram1.AxisX.Range.ScrollingRange.MaxValueSerializable = "1.5";
            xyDiagram1.AxisX.Range.ScrollingRange.MinValueSerializable = "0.5";
            xyDiagram1.AxisX.Range.ScrollingRange.SideMarginsEnabled = true;
            xyDiagram1.AxisX.Range.SideMarginsEnabled = true;
            xyDiagram1.AxisX.Tickmarks.MinorVisible = false;
            xyDiagram1.AxisX.Tickmarks.Visible = false;
            xyDiagram1.AxisX.Title.Antialiasing = false;
            xyDiagram1.AxisX.Visible = false;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.GridLines.Visible = false;
            xyDiagram1.AxisY.GridSpacing = 0.1D;
            xyDiagram1.AxisY.GridSpacingAuto = false;
            xyDiagram1.AxisY.Range.AlwaysShowZeroLevel = true;
            xyDiagram1.AxisY.Range.ScrollingRange.SideMarginsEnabled = true;
            xyDiagram1.AxisY.Range.SideMarginsEnabled = false;
            xyDiagram1.AxisY.Visible = false;
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram1.DefaultPane.BackColor = Color.Transparent;
            xyDiagram1.DefaultPane.BorderVisible = false;
            xyDiagram1.Margins.Bottom = 0;
            xyDiagram1.Margins.Left = 0;
            xyDiagram1.Margins.Right = 0;
            xyDiagram1.Margins.Top = 0;
            xyDiagram1.PaneDistance = 0;
            xyDiagram1.PaneLayoutDirection = DevExpress.XtraCharts.PaneLayoutDirection.Horizontal;
            xyDiagram1.Rotated = true;
            this.diskChart.Diagram = xyDiagram1;
            this.diskChart.Dock = DockStyle.Fill;
            this.diskChart.EmptyChartText.Antialiasing = false;
            this.helpTopicProvider.SetHelpFile(this.diskChart, null);
            this.helpTopicProvider.SetHelpTopic(this.diskChart, null);
            this.diskChart.Legend.Visible = false;
            this.diskChart.Location = new Point(0, 38);
            this.diskChart.Name = "diskChart";
            this.diskChart.Padding.Bottom = 10;
            this.diskChart.Padding.Left = 10;
            this.diskChart.Padding.Right = 10;
            this.diskChart.Padding.Top = 0;
            this.diskChart.PaletteName = "DiskPalette";
            this.diskChart.PaletteRepository.Add("DiskPalette", new DevExpress.XtraCharts.Palette("DiskPalette", DevExpress.XtraCharts.PaletteScaleMode.Repeat, new DevExpress.XtraCharts.PaletteEntry[] {
                new DevExpress.XtraCharts.PaletteEntry(Color.FromArgb(27, 131, 200), Color.FromArgb(27, 131, 200)),
                new DevExpress.XtraCharts.PaletteEntry(Color.FromArgb(228, 228, 227), Color.FromArgb(228, 228, 227))}));
            usedSeries.CrosshairLabelPattern = "{S}";
            usedSeries.Label = usedLabel;
            usedSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            usedSeries.LegendText = "Disk space";
            usedSeries.Name = "Used Space";
            usedSeries.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] { usedPoint });
            usedSeries.ShowInLegend = false;
            usedSeries.ToolTipSeriesPattern = "";
            usedView.Border.Thickness = 2;
            usedView.Border.Visible = false;
            usedView.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            usedFillOptions.Color2 = Color.FromArgb(17, 109, 169);
            usedFillOptions.GradientMode = DevExpress.XtraCharts.RectangleGradientMode.LeftToRight;
            usedView.FillStyle.Options = usedFillOptions;
            usedSeries.View = usedView;
            freeSeries.CrosshairLabelPattern = "{S}";
            freeSeries.Label = freeLabel;
            freeSeries.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            freeSeries.Name = "Free Space";
            freeSeries.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] { freePoint });
            freeSeries.ShowInLegend = false;
            freeSeries.ToolTipSeriesPattern = "";
            freeView.Border.Thickness = 2;
            freeView.Border.Visible = false;
            freeView.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
            freeFillOptions.Color2 = Color.FromArgb(207, 206, 207);
            freeFillOptions.GradientMode = DevExpress.XtraCharts.RectangleGradientMode.LeftToRight;
            freeView.FillStyle.Options = freeFillOptions;
            freeSeries.View = freeView;
            this.diskChart.SeriesSerializable = new DevExpress.XtraCharts.Series[] { usedSeries, freeSeries };
            this.diskChart.SeriesTemplate.Label = templateLabel;
            this.diskChart.SeriesTemplate.View = templateView;
            this.diskChart.Size = new Size(350, 142);
            this.diskChart.TabIndex = 2;
            chartTitle1.Dock = DevExpress.XtraCharts.ChartTitleDockStyle.Bottom;
            chartTitle1.Font = new Font("Tahoma", 10F);
            chartTitle1.Text = "Free 100 Mb of 5000";
            this.diskChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] { chartTitle1 });
            // 
            // titlePanel
            // 
            this.titlePanel.AllowDrop = true;
            this.titlePanel.Appearance.BackColor = Color.Transparent;
            this.titlePanel.Appearance.Options.UseBackColor = true;
            this.titlePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.titlePanel.Controls.Add(this.lblDiskName);
            this.titlePanel.Controls.Add(this.peDiskImage);
            this.titlePanel.Dock = DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.titlePanel, null);
            this.helpTopicProvider.SetHelpTopic(this.titlePanel, null);
            this.titlePanel.Location = new Point(0, 0);
            this.titlePanel.Name = "titlePanel";
            this.titlePanel.Size = new Size(350, 38);
            this.titlePanel.TabIndex = 4;
            // 
            // lblDiskName
            // 
            this.lblDiskName.Appearance.Font = new Font("Tahoma", 12F);
            this.helpTopicProvider.SetHelpFile(this.lblDiskName, null);
            this.helpTopicProvider.SetHelpTopic(this.lblDiskName, null);
            this.lblDiskName.Location = new Point(115, 8);
            this.lblDiskName.Name = "lblDiskName";
            this.lblDiskName.Size = new Size(54, 19);
            this.lblDiskName.TabIndex = 3;
            this.lblDiskName.Text = "Volume";
            // 
            // peDiskImage
            // 
            this.peDiskImage.EditValue = resources.GetObject("peDiskImage.EditValue");
            this.helpTopicProvider.SetHelpFile(this.peDiskImage, null);
            this.helpTopicProvider.SetHelpTopic(this.peDiskImage, null);
            this.peDiskImage.Location = new Point(77, 4);
            this.peDiskImage.Name = "peDiskImage";
            this.peDiskImage.Properties.AllowFocused = false;
            this.peDiskImage.Properties.Appearance.BackColor = Color.Transparent;
            this.peDiskImage.Properties.Appearance.Options.UseBackColor = true;
            this.peDiskImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peDiskImage.Properties.InitialImage = null;
            this.peDiskImage.Properties.ReadOnly = true;
            this.peDiskImage.Properties.ShowMenu = false;
            this.peDiskImage.Size = new Size(32, 28);
            this.peDiskImage.TabIndex = 2;
            // 
            // mainPanel
            // 
            this.mainPanel.Appearance.BackColor = Color.Transparent;
            this.mainPanel.Appearance.Options.UseBackColor = true;
            this.mainPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mainPanel.Controls.Add(this.diskChart);
            this.mainPanel.Controls.Add(this.titlePanel);
            this.mainPanel.Cursor = Cursors.Hand;
            this.mainPanel.Dock = DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.mainPanel, null);
            this.helpTopicProvider.SetHelpTopic(this.mainPanel, null);
            this.mainPanel.Location = new Point(3, 3);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(350, 180);
            this.mainPanel.TabIndex = 5;
            // 
            // DiskPreviewControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.helpTopicProvider.SetHelpFile(this, null);
            this.helpTopicProvider.SetHelpTopic(this, null);
            this.Name = "DiskPreviewControl";
            this.Padding = new Padding(3);
            this.Size = new Size(356, 186);
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(usedLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(usedView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(usedSeries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(freeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(freeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(freeSeries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(templateLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(templateView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diskChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.titlePanel)).EndInit();
            this.titlePanel.ResumeLayout(false);
            this.titlePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peDiskImage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
