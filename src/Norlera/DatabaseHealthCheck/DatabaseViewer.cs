/*
 * Windows Forms control that hosts a WPF database list in an ElementHost and adds a right-click
 * popup menu. Databases dragged in as Trl locations become DatabaseHealthCheckInfo entries and are
 * appended to the data source. Each entry then runs the Maintenance, LastIndexStats,
 * ForwardedRecords, MissedIndexes and ImplicitConversions checks in the background. The WPF
 * control sees only wrapper objects that RefreshDataSource rebuilds from the data source, and its
 * focus events are exposed through FocusedInfoChanged and FocusedHealthCheckerChanged.
 */
namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Input;
  using DevExpress.XtraBars;
  using Quest.Toad.Controls;
  using Quest.Toad.Plugin;
  using Quest.Toad.Trl;
  using Quest.Toad.Util;
  using System.Collections.Specialized;
  using Quest.Toad.SqlServer.Trl.Databases;

  internal class DatabaseViewer : BaseUserControl
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Integration.ElementHost elementHost;
    private WPFDatabaseViewerControl viewer;
    private DevExpress.XtraBars.PopupMenu popupMenu;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;

    /// <summary>
    /// Convert.ToInt32 rounds half to even rather than truncating, so 10.5 becomes 10 and 11.5
    /// becomes 12.
    /// </summary>
    public static System.Drawing.Point ToDrawingPoint(System.Windows.Point point)
    {
      return new System.Drawing.Point(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
    }

    /// <summary>
    /// Adding or removing a handler goes straight to the WPF control's event; nothing is stored on
    /// this control.
    /// </summary>
    public event EventHandler FocusedInfoChanged
    {
      add { viewer.FocusedDatabaseChanged += value; }
      remove { viewer.FocusedDatabaseChanged -= value; }
    }
    public event EventHandler FocusedHealthCheckerChanged
    {
      add { viewer.FocusedCheckerChanged += value; }
      remove { viewer.FocusedCheckerChanged -= value; }
    }

    private List<DatabaseHealthCheckInfo> _dataSource = new List<DatabaseHealthCheckInfo>();

    public DatabaseViewer()
    {
      this.InitializeComponent();
      viewer.AllowDrop = true;
      this.barManager.Images = Global.ImageList;

      viewer.PreviewDragOver += new DragEventHandler(this.Viewer_PreviewDragOver);
      viewer.PreviewDrop += new DragEventHandler(this.Viewer_PreviewDrop);
      viewer.FocusedDatabaseChanged += this.Viewer_FocusedDatabaseChanged;
      viewer.PreviewMouseUp += this.Viewer_PreviewMouseUp;
    }

    /// <summary>
    /// Allows a copy only if at least one dragged location parses to a DatabaseTrl. Every location
    /// is parsed against Plugin.CurrentConnection, whatever the drag source, and a drag without the
    /// Trl-location format shows no-drop.
    /// </summary>
    private void Viewer_PreviewDragOver(object sender, DragEventArgs e)
    {
      StringCollection objs = (StringCollection)e.Data.GetData("x-application/toad-trl-location");
      if (objs != null)
        foreach (string path in objs)
        {
          TrlParser trlParser = new TrlParser(path);
          ITrl trl = trlParser.CreateTrl(Quest.Toad.Plugin.Plugin.CurrentConnection);
          if (trl is DatabaseTrl)
          {
            e.Effects = DragDropEffects.Copy;
            return;
          }
        }
      e.Effects = System.Windows.DragDropEffects.None;
    }

    private void Viewer_PreviewDrop(object sender, DragEventArgs e)
    {
      // Non-database locations in a mixed drop are skipped; the rest are added in drag order.
      StringCollection objs = (StringCollection)e.Data.GetData("x-application/toad-trl-location");
      if (objs != null)
      {
        List<DatabaseTrl> dbTrls = new List<DatabaseTrl>();
        foreach (string path in objs)
        {

          TrlParser trlParser = new TrlParser(path);
          ITrl trl = trlParser.CreateTrl(Quest.Toad.Plugin.Plugin.CurrentConnection);
          if (trl is DatabaseTrl)
            dbTrls.Add((DatabaseTrl)trl);
        }
        this.AddDatabasesTrl(dbTrls.ToArray());
      }
    }

    private void Viewer_FocusedDatabaseChanged(object sender, EventArgs eventArgs)
    {
    }

    private void Viewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Right)
      {
        // The mouse position is taken relative to the WPF control, converted to screen
        // coordinates, then rounded to the integer point the popup menu expects.
        var point = ToDrawingPoint(viewer.PointToScreen(e.GetPosition(viewer)));
        PopupMenu.ShowPopup(point);
      }
    }

    public override bool AllowDrop
    {
      get { return viewer.AllowDrop; }
      set { viewer.AllowDrop = value; }
    }

    public PopupMenu PopupMenu
    {
      get { return popupMenu; }
    }

    /// <summary>
    /// Setting null stores an empty list, so the setter never leaves _dataSource null; each set
    /// rebuilds the WPF items.
    /// </summary>
    public List<DatabaseHealthCheckInfo> DataSource
    {
      get { return _dataSource; }
      set
      {
        _dataSource = value ?? new List<DatabaseHealthCheckInfo>();
        RefreshDataSource();
      }
    }

    public bool HasFocusedInfo
    {
      get { return !ReferenceEquals(viewer.FocusedDatabase, null); }
    }
    /// <summary>
    /// Returns null when nothing is focused, otherwise the info behind the focused wrapper.
    /// </summary>
    public DatabaseHealthCheckInfo FocusedInfo
    {
      get
      {
        if (!HasFocusedInfo)
          return null;
        return viewer.FocusedDatabase.Info;
      }
    }

    public DatabaseHealthCheckers FocusedHealthChecker
    {
      get { return viewer.FocusedChecker; }
      set { viewer.FocusedChecker = value; }
    }

    /// <summary>
    /// Wraps every info in a new DatabaseHealthCheckInfoWPF and replaces the WPF Items list, so the
    /// display follows _dataSource only when this runs.
    /// </summary>
    private void RefreshDataSource()
    {
      if (ReferenceEquals(_dataSource, null))
      {
        viewer.Items = null;
        return;
      }

      List<DatabaseHealthCheckInfoWPF> list = new List<DatabaseHealthCheckInfoWPF>(_dataSource.Count);
      foreach (DatabaseHealthCheckInfo info in _dataSource)
        list.Add(new DatabaseHealthCheckInfoWPF(info));
      viewer.Items = list;
    }

    /// <summary>
    /// Appends to the same list object held in _dataSource, so a list passed in through DataSource
    /// grows as databases are dropped. Each check is queued before RefreshDataSource runs, so
    /// entries appear while their checks may still be running on the pool.
    /// </summary>
    private void AddDatabasesTrl(params DatabaseTrl[] databaseTrls)
    {
      foreach (DatabaseTrl dbTrl in databaseTrls)
      {
        DatabaseHealthCheckInfo info = new DatabaseHealthCheckInfo(dbTrl);
        _dataSource.Add(info);
        System.Threading.ThreadPool.QueueUserWorkItem(o =>
        {
          info.CheckDatabase(DatabaseHealthCheckers.Maintenance
            | DatabaseHealthCheckers.LastIndexStats
            | DatabaseHealthCheckers.ForwardedRecords
            | DatabaseHealthCheckers.MissedIndexes
            | DatabaseHealthCheckers.ImplicitConversions);
        });
      }
      RefreshDataSource();
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
        this.components.Dispose();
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
      this.elementHost = new System.Windows.Forms.Integration.ElementHost();
      this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.viewer = new Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck.WPFDatabaseViewerControl();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      this.SuspendLayout();
      // 
      // elementHost
      // 
      this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
      helpTopicProvider.SetHelpFile(this.elementHost, "");
      helpTopicProvider.SetHelpTopic(this.elementHost, "");
      this.elementHost.Location = new System.Drawing.Point(0, 0);
      this.elementHost.Name = "elementHost";
      this.elementHost.Size = new System.Drawing.Size(334, 239);
      this.elementHost.TabIndex = 0;
      this.elementHost.Child = this.viewer;
      // 
      // popupMenu
      // 
      this.popupMenu.Manager = this.barManager;
      this.popupMenu.Name = "popupMenu";
      // 
      // barManager
      // 
      this.barManager.AllowCustomization = false;
      this.barManager.AllowMoveBarOnToolbar = false;
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.DockControls.Add(this.barDockControlBottom);
      this.barManager.DockControls.Add(this.barDockControlLeft);
      this.barManager.DockControls.Add(this.barDockControlRight);
      this.barManager.Form = this;
      this.barManager.MaxItemId = 2;
      // 
      // barDockControlTop
      // 
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      helpTopicProvider.SetHelpFile(this.barDockControlTop, "");
      helpTopicProvider.SetHelpTopic(this.barDockControlTop, "");
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Size = new System.Drawing.Size(334, 0);
      // 
      // barDockControlBottom
      // 
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      helpTopicProvider.SetHelpFile(this.barDockControlBottom, "");
      helpTopicProvider.SetHelpTopic(this.barDockControlBottom, "");
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 239);
      this.barDockControlBottom.Size = new System.Drawing.Size(334, 0);
      // 
      // barDockControlLeft
      // 
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      helpTopicProvider.SetHelpFile(this.barDockControlLeft, "");
      helpTopicProvider.SetHelpTopic(this.barDockControlLeft, "");
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 239);
      // 
      // barDockControlRight
      // 
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      helpTopicProvider.SetHelpFile(this.barDockControlRight, "");
      helpTopicProvider.SetHelpTopic(this.barDockControlRight, "");
      this.barDockControlRight.Location = new System.Drawing.Point(334, 0);
      this.barDockControlRight.Size = new System.Drawing.Size(0, 239);
      // 
      // DatabaseViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.elementHost);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      helpTopicProvider.SetHelpFile(this, "");
      helpTopicProvider.SetHelpTopic(this, "");
      this.Name = "DatabaseViewer";
      this.Size = new System.Drawing.Size(334, 239);
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
