/*
 * Shows the server's process list in a grid and fills a lower panel with charts, the last T-SQL
 * command and the locks for the selected processes. Each refresh of the process Trl goes through
 * TrlUpdated, which rebinds the grid while keeping its view state and then loads trace filters in
 * the background to mark the processes that have traces. A selection change or tab switch runs
 * DisplayAdditionProcessInformation, which starts background Trl queries whose results come back
 * through the static SetDataSource_* handlers. OnLoad must run before the refresh toggle and
 * interval editor exist; the Monitor and DbConnection are supplied from outside and are shared by
 * all refresh paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Printing;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.Data;
using Quest.Toad.Norlera;
using Quest.Toad.Gui;
using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Controls.Charts;
using Quest.Toad.Editor;
using Quest.Toad.Grid;
using Quest.Toad.SessionBrowser;
using Quest.Toad.SqlServer.ActionHandler.Activity;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Shedule;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Norlera
{
  /// <summary>
  /// A grid control for the process list that also acts as an edit control; of the edit actions,
  /// only refresh does anything.
  /// </summary>
  public sealed class ProcessesViewControl : BaseGridViewControl, IEditControl,
    IEditControlOpen
  {
    /// <summary>
    /// Designer container; Dispose releases everything registered with it, such as the settings
    /// popup.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private PopupControlContainer settingsPopup;
    private PanelControl cpuPanel;
    private Toad.Controls.ThresholdControl cpuThreshold;
    private LabelControl labelControl1;
    private CheckEdit ceHighlight;
    private EditorControl editorControl1;
    private BaseSplitterControl splitterControl1;
    private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
    private DevExpress.XtraTab.XtraTabPage lastTSqlTabPage;
    private DevExpress.XtraTab.XtraTabPage locksTabPage;
    private LabelControl currentProcessLabel;
    private PanelControl panelControl1;
    private Toad.Grid.ToadGridControl toadGridControl1;
    private Toad.Controls.GlobalImageListManager globalImageListManager1;
    private DevExpress.XtraEditors.SimpleButton sendToEditorButton;
    private SessionBrowserChartsControl sessionBrowserChartsControl;
    private DevExpress.XtraTab.XtraTabPage chartsTabPage;

    /// <summary>
    /// Extra database connection passed to every Trl query and refresh call here; it may be null,
    /// and Dispose hands it back to the owning connection.
    /// </summary>
    private System.Data.IDbConnection _idbConnection;
    /// <summary>
    /// Drives the automatic refresh; when it is null, the refresh toggle and interval editor are
    /// disabled.
    /// </summary>
    private IntervalTrlRefreshMonitor _sessionsMonitor;


    /// <summary>
    /// The refresh toggle, interval editor and its spin repository are created in OnLoad, so they
    /// stay null until the first load.
    /// </summary>
    private BarCheckItem _barCheckItemEnableRefresh;
    private BarEditItem beInterval;
    private RepositoryItemSpinEdit seInterval;


    /// <summary>
    /// Makes the bar setup in OnLoad and the first chart activation run only once, and stops
    /// ForceResizeCharts from running before the first load.
    /// </summary>
    private bool _bIsLoaded = false;
    /// <summary>
    /// Set once a saved layout has been read, so OnGrid_ColumnsPopulated keeps the user's grouping
    /// instead of applying its default Host and Application grouping.
    /// </summary>
    private bool _bCustomGridSettingsHaveRead = false;
    /// <summary>
    /// Chart definitions are added to the chart control only on the first activation; later
    /// activations do nothing.
    /// </summary>
    private bool _bChartsInitialized = false;

    /// <summary>
    /// Created on the first refresh that finds a bound grid; it saves and restores view state keyed
    /// by the process ID column.
    /// </summary>
    private GridControlRefreshHelper _gridControlRefreshHelper;

    /// <summary>
    /// Reused across refreshes once created, so the trace filter query object is built only once
    /// per control.
    /// </summary>
    private TracesFiltersTrl _tracesFiltersTrl;
    private LocksListTrl _locksListTrl;
    /// <summary>
    /// Holder for the pending last-SQL query; ClearProcessLastSql disposes its Trl and resets it
    /// before each new query and on Dispose.
    /// </summary>
    private TrlUpdateAndDataHolder<ProcessesViewControl, ProcessLastSqlCommandTrl, FastTable, object>
      _trlUpdateHolderProcessLastSql;

    /// <summary>
    /// Created lazily by DatatypeConversion.
    /// </summary>
    private SystemDatatypeConversion _systemDatatypeConversion;
    /// <summary>
    /// Reentrancy flag: a nested call to DisplayAdditionProcessInformation made while one is
    /// already running returns at once.
    /// </summary>
    bool _bInside_DisplayAdditionProcessInformation = false;

    #region Disposing
    /// <summary>
    /// Frees the child Trls, unhooks the grid events and closes the monitor, then releases the
    /// extra connection after base.Dispose has run.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      Toad.Db.Connection connection = null;
      System.Data.IDbConnection idbConnection = null;
      if (disposing)
      {
        // Both connections are captured before _idbConnection is cleared below, because the
        // release at the end runs after base.Dispose.
        connection = (Toad.Db.Connection)this.Connection;
        idbConnection = _idbConnection;

        // Disposes any pending last-SQL Trl so its result cannot arrive at a disposed control.
        ClearProcessLastSql(this);

        if (_locksListTrl != null)
        {
          _locksListTrl.Dispose();
          _locksListTrl = null;
        }

        if (_tracesFiltersTrl != null)
        {
          _tracesFiltersTrl.Dispose();
          _tracesFiltersTrl = null;
        }

        Toad.Grid.ToadGridControl gridControl = this.Grid;
        if (gridControl != null)
        {
          GridView gridView;

          // The selection handler was attached to both the card view and the grid view in
          // InitializeComponentOwn, so it is removed from both.
          ColumnView columnView = gridControl.CardView;
          if (columnView != null)
          {
            columnView.SelectionChanged -= this.OnGrid_SelectionChanged;
          }

          gridView = (GridView)gridControl.GridView;
          if (gridView != null)
          {
            gridView.SelectionChanged -= this.OnGrid_SelectionChanged;
            gridView.RowStyle -= this.OnGrid_RowStyle;
          }

          gridControl.ColumnsPopulated -= this.OnGrid_ColumnsPopulated;
        }

        if (_sessionsMonitor != null)
        {
          _sessionsMonitor.Close();
          _sessionsMonitor = null;
        }

        _idbConnection = null;

        if (components != null)
        {
          components.Dispose();
        }
      }
      // The base class is disposed before the connection is released; the release only happens on
      // the disposing path, since only that path captures the two connections.
      base.Dispose(disposing);

      if (connection != null && idbConnection != null)
      {
        // Runs asynchronously, so the control does not wait for the connection to be returned.
        connection.ReleaseConnectionAsync(idbConnection);
      }
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Builds the layout: the process grid on top, a collapsible splitter, and a lower panel
    /// holding the process label, the send-to-editor button and three tabs (charts, read-only last
    /// T-SQL editor, locks grid). The charts tab is selected at first. The settings popup holds the
    /// highlight check box and a CPU range slider from 0 to 1,000,000 in steps of 50,000, set to
    /// 50,000–150,000 by default.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessesViewControl));
      this.settingsPopup = new DevExpress.XtraBars.PopupControlContainer(this.components);
      this.cpuPanel = new DevExpress.XtraEditors.PanelControl();
      this.cpuThreshold = new Quest.Toad.Controls.ThresholdControl();
      this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
      this.ceHighlight = new DevExpress.XtraEditors.CheckEdit();
      this.editorControl1 = new Quest.Toad.Editor.EditorControl();
      this.splitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
      this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
      this.lastTSqlTabPage = new DevExpress.XtraTab.XtraTabPage();
      this.locksTabPage = new DevExpress.XtraTab.XtraTabPage();
      this.chartsTabPage = new DevExpress.XtraTab.XtraTabPage();
      this.toadGridControl1 = new Quest.Toad.Grid.ToadGridControl();
      this.currentProcessLabel = new DevExpress.XtraEditors.LabelControl();
      this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
      this.sessionBrowserChartsControl = new Quest.Toad.SessionBrowser.SessionBrowserChartsControl();
      this.sendToEditorButton = new DevExpress.XtraEditors.SimpleButton();
      this.globalImageListManager1 = new Quest.Toad.Controls.GlobalImageListManager(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.settingsPopup)).BeginInit();
      this.settingsPopup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cpuPanel)).BeginInit();
      this.cpuPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cpuThreshold)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpuThreshold.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ceHighlight.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
      this.xtraTabControl1.SuspendLayout();
      this.lastTSqlTabPage.SuspendLayout();
      this.locksTabPage.SuspendLayout();
      this.chartsTabPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      this.SuspendLayout();
      // 
      // grid
      // 
      this.helpTopicProvider.SetHelpFile(this.grid, "");
      this.helpTopicProvider.SetHelpTopic(this.grid, "");
      // 
      // globalImageListManager
      // 
      this.globalImageListManager.SetGlobalImages(this.toolTip, null);
      this.globalImageListManager1.SetGlobalImages(this.toolTip, null);
      // 
      // settingsPopup
      // 
      resources.ApplyResources(this.settingsPopup, "settingsPopup");
      this.settingsPopup.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.settingsPopup.Controls.Add(this.cpuPanel);
      this.settingsPopup.Controls.Add(this.ceHighlight);
      this.helpTopicProvider.SetHelpFile(this.settingsPopup, "");
      this.helpTopicProvider.SetHelpTopic(this.settingsPopup, "");
      this.settingsPopup.MinimumSize = new System.Drawing.Size(266, 65);
      this.settingsPopup.Name = "settingsPopup";
      this.settingsPopup.ShowCloseButton = true;
      // 
      // cpuPanel
      // 
      this.cpuPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.cpuPanel.Controls.Add(this.cpuThreshold);
      this.cpuPanel.Controls.Add(this.labelControl1);
      resources.ApplyResources(this.cpuPanel, "cpuPanel");
      this.helpTopicProvider.SetHelpFile(this.cpuPanel, "");
      this.helpTopicProvider.SetHelpTopic(this.cpuPanel, "");
      this.cpuPanel.Name = "cpuPanel";
      // 
      // cpuThreshold
      // 
      resources.ApplyResources(this.cpuThreshold, "cpuThreshold");
      this.helpTopicProvider.SetHelpFile(this.cpuThreshold, "");
      this.helpTopicProvider.SetHelpTopic(this.cpuThreshold, "");
      this.cpuThreshold.Name = "cpuThreshold";
      this.cpuThreshold.Properties.AllowFocused = false;
      this.cpuThreshold.Properties.Maximum = 1000000;
      this.cpuThreshold.Properties.ShowValueToolTip = true;
      this.cpuThreshold.Properties.TickFrequency = 50000;
      this.cpuThreshold.Value = new DevExpress.XtraEditors.Repository.TrackBarRange(50000, 150000);
      // 
      // labelControl1
      // 
      this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
      resources.ApplyResources(this.labelControl1, "labelControl1");
      this.labelControl1.Name = "labelControl1";
      // 
      // ceHighlight
      // 
      this.helpTopicProvider.SetHelpFile(this.ceHighlight, "");
      this.helpTopicProvider.SetHelpTopic(this.ceHighlight, "");
      resources.ApplyResources(this.ceHighlight, "ceHighlight");
      this.ceHighlight.Name = "ceHighlight";
      this.ceHighlight.Properties.Caption = resources.GetString("ceHighlight.Properties.Caption");
      this.ceHighlight.CheckedChanged += new System.EventHandler(this.OnCPUThresholdHighlighting_CheckedChanged);
      // 
      // editorControl1
      // 
      this.editorControl1.AllowDrop = true;
      this.editorControl1.AutoList = true;
      resources.ApplyResources(this.editorControl1, "editorControl1");
      this.editorControl1.EditorForm = null;
      this.editorControl1.Encoding = null;
      this.helpTopicProvider.SetHelpFile(this.editorControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.editorControl1, "");
      this.editorControl1.HighPerformanceMode = false;
      this.editorControl1.Name = "editorControl1";
      this.editorControl1.ReadOnly = true;
      // 
      // splitterControl1
      // 
      this.splitterControl1.AnimationDelay = 20;
      this.splitterControl1.AnimationStep = 20;
      this.splitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
      this.splitterControl1.CollapseEnabled = true;
      this.splitterControl1.Control1 = this.Grid;
      this.splitterControl1.Control2 = this.panelControl1;
      this.splitterControl1.ControlHost = this;
      this.splitterControl1.ControlToHide = this.panelControl1;
      resources.ApplyResources(this.splitterControl1, "splitterControl1");
      this.splitterControl1.ExpandParentForm = false;
      this.helpTopicProvider.SetHelpFile(this.splitterControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
      this.splitterControl1.HotColor = System.Drawing.Color.Lavender;
      this.splitterControl1.Name = "splitterControl1";
      this.splitterControl1.TabStop = false;
      this.splitterControl1.UseAnimations = false;
      this.splitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.Default;
      // 
      // xtraTabControl1
      // 
      resources.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
      this.globalImageListManager.SetGlobalImages(this.xtraTabControl1, null);
      this.globalImageListManager1.SetGlobalImages(this.xtraTabControl1, null);
      this.helpTopicProvider.SetHelpFile(this.xtraTabControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.xtraTabControl1, "");
      this.xtraTabControl1.Name = "xtraTabControl1";
      this.xtraTabControl1.SelectedTabPage = this.chartsTabPage;
      this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.chartsTabPage,
            this.lastTSqlTabPage,
            this.locksTabPage});
      // 
      // lastTSqlTabPage
      // 
      this.lastTSqlTabPage.Controls.Add(this.editorControl1);
      this.helpTopicProvider.SetHelpFile(this.lastTSqlTabPage, "");
      this.helpTopicProvider.SetHelpTopic(this.lastTSqlTabPage, "");
      this.lastTSqlTabPage.Name = "lastTSqlTabPage";
      resources.ApplyResources(this.lastTSqlTabPage, "lastTSqlTabPage");
      // 
      // locksTabPage
      // 
      this.locksTabPage.Controls.Add(this.toadGridControl1);
      this.helpTopicProvider.SetHelpFile(this.locksTabPage, "");
      this.helpTopicProvider.SetHelpTopic(this.locksTabPage, "");
      this.locksTabPage.Name = "locksTabPage";
      resources.ApplyResources(this.locksTabPage, "locksTabPage");
      // 
      // chartsTabPage
      // 
      this.chartsTabPage.Controls.Add(this.sessionBrowserChartsControl);
      this.helpTopicProvider.SetHelpFile(this.chartsTabPage, "");
      this.helpTopicProvider.SetHelpTopic(this.chartsTabPage, "");
      this.chartsTabPage.Name = "chartsTabPage";
      resources.ApplyResources(this.chartsTabPage, "chartsTabPage");
      // 
      // toadGridControl1
      // 
      this.toadGridControl1.AllowDeleteRow = false;
      this.toadGridControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
      this.toadGridControl1.ColumnAutoWidth = false;
      this.toadGridControl1.ConfirmationRowDeletion = true;
      this.toadGridControl1.Connection = null;
      resources.ApplyResources(this.toadGridControl1, "toadGridControl1");
      this.toadGridControl1.Editable = false;
      this.helpTopicProvider.SetHelpFile(this.toadGridControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.toadGridControl1, "");
      this.toadGridControl1.Name = "toadGridControl1";
      this.toadGridControl1.ShowContextMenu = false;
      this.toadGridControl1.ShowNavigatorPanelEditButtons = true;
      this.toadGridControl1.UseEmbeddedNavigator = false;
      // 
      // currentProcessLabel
      // 
      this.helpTopicProvider.SetHelpFile(this.currentProcessLabel, "");
      this.helpTopicProvider.SetHelpTopic(this.currentProcessLabel, "");
      resources.ApplyResources(this.currentProcessLabel, "currentProcessLabel");
      this.currentProcessLabel.Name = "currentProcessLabel";
      // 
      // panelControl1
      // 
      resources.ApplyResources(this.panelControl1, "panelControl1");
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.sendToEditorButton);
      this.panelControl1.Controls.Add(this.xtraTabControl1);
      this.panelControl1.Controls.Add(this.currentProcessLabel);
      this.helpTopicProvider.SetHelpFile(this.panelControl1, "");
      this.helpTopicProvider.SetHelpTopic(this.panelControl1, "");
      this.panelControl1.Name = "panelControl1";
      // 
      // sessionBrowserChartsControl
      // 
      resources.ApplyResources(this.sessionBrowserChartsControl, "sessionBrowserChartsControl");
      this.helpTopicProvider.SetHelpFile(this.sessionBrowserChartsControl, "");
      this.helpTopicProvider.SetHelpTopic(this.sessionBrowserChartsControl, "");
      this.sessionBrowserChartsControl.Name = "sessionBrowserChartsControl";
      // 
      // sendToEditorButton
      // 
      resources.ApplyResources(this.sendToEditorButton, "sendToEditorButton");
      this.globalImageListManager1.SetGlobalImages(this.sendToEditorButton, new string[] {
            "ImageList"});
      this.globalImageListManager.SetGlobalImages(this.sendToEditorButton, new string[] {
            "ImageList"});
      this.helpTopicProvider.SetHelpFile(this.sendToEditorButton, "");
      this.helpTopicProvider.SetHelpTopic(this.sendToEditorButton, "");
      this.sendToEditorButton.ImageIndex = 278;
      this.sendToEditorButton.Name = "sendToEditorButton";
      this.sendToEditorButton.Click += new System.EventHandler(this.OnSendToEditorButton_Click);
      // 
      // ProcessesViewControl
      // 
      this.Controls.Add(this.settingsPopup);
      this.Controls.Add(this.splitterControl1);
      this.Controls.Add(this.panelControl1);
      this.helpTopicProvider.SetHelpFile(this, "");
      this.helpTopicProvider.SetHelpTopic(this, "");
      this.Name = "ProcessesViewControl";
      this.Controls.SetChildIndex(this.grid, 0);
      ((System.ComponentModel.ISupportInitialize)(this.settingsPopup)).EndInit();
      this.settingsPopup.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.cpuPanel)).EndInit();
      this.cpuPanel.ResumeLayout(false);
      this.cpuPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cpuThreshold.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpuThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ceHighlight.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
      this.xtraTabControl1.ResumeLayout(false);
      this.lastTSqlTabPage.ResumeLayout(false);
      this.locksTabPage.ResumeLayout(false);
      this.chartsTabPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      this.panelControl1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion


    #region Properties
    /// <summary>
    /// Forwards to the base Trl unchanged.
    /// </summary>
    public override Quest.Toad.Trl.ITrl Trl
    {
      get
      { return base.Trl; }
      set
      { base.Trl = value; }
    }

    /// <summary>
    /// Read by every query started here and by the refresh paths; callers set it from outside.
    /// </summary>
    internal System.Data.IDbConnection DbConnection
    {
      get { return _idbConnection; }
      set { _idbConnection = value; }
    }

    /// <summary>
    /// Setting the monitor also enables the refresh toggle and the interval editor, if they have been created. Both bar items
    /// are disabled while the monitor is null.
    /// </summary>
    public IntervalTrlRefreshMonitor Monitor
    {
      // Both bar items are enabled or disabled from whether the new value is null.
      get { return _sessionsMonitor; }
      set
      {
        _sessionsMonitor = value;
        if (_barCheckItemEnableRefresh != null)
        {
          _barCheckItemEnableRefresh.Enabled = (this.Monitor != null);
        }
        if (beInterval != null)
        {
          beInterval.Enabled = (this.Monitor != null);
        }
      }
    }
    #endregion

    #region ctor
    /// <summary>
    /// The trl argument is not used here; the base class gets only the callback that creates Trls.
    /// </summary>
    public ProcessesViewControl(Toad.Trl.ITrl trl, CreateTrlCallback createTrlCallback)
      : base(createTrlCallback)
    {
      // Designer setup must run first, because InitializeComponentOwn works on the grid, the chart
      // control and the tab control it creates.
      InitializeComponent();
      InitializeComponentOwn();
    }
    #endregion

    #region Initializing
    /// <summary>
    /// Configures the grid's cell editors and event hooks after the designer code has run.
    /// </summary>
    private void InitializeComponentOwn()
    {
      // Only two chart slots are left visible, and BestFit then sizes the layout to them.
      sessionBrowserChartsControl.HideChart4();
      sessionBrowserChartsControl.HideChart3();
      sessionBrowserChartsControl.LayoutControl.BestFit();

      // Each enum column gets an image combo editor built from its values, so the grid shows those
      // cells as icons; the editors stay in BeginInit until all four are registered.
      RepositoryItemImageComboBox editorSessionStatus = new RepositoryItemImageComboBox();
      editorSessionStatus.BeginInit();
      editorSessionStatus.SmallImages = Toad.Util.Global.ImageList;
      ICollection collection = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumSessionStatus), true, false);
      editorSessionStatus.Items.AddRange(collection);

      RepositoryItemImageComboBox editorLockStatus = new RepositoryItemImageComboBox();
      editorLockStatus.BeginInit();
      editorLockStatus.SmallImages = Toad.Util.Global.ImageList;
      collection = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumSessionLockingStatus), null, false);
      editorLockStatus.Items.AddRange(collection);

      RepositoryItemImageComboBox editorLockedByStatus = new RepositoryItemImageComboBox();
      editorLockedByStatus.BeginInit();
      editorLockedByStatus.SmallImages = Toad.Util.Global.ImageList;
      collection = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumSessionLockedByStatus), null, false);
      editorLockedByStatus.Items.AddRange(collection);

      RepositoryItemImageComboBox editorTrace = new RepositoryItemImageComboBox();
      editorTrace.BeginInit();
      editorTrace.SmallImages = Toad.Util.Global.ImageList;
      collection = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumSessionHasTrace), null, false);
      editorTrace.Items.AddRange(collection);

      // With a null CellNullText, empty cells show no placeholder text.
      this.Grid.RepositoryGenerator.CellNullText = null;
      this.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(EnumSessionStatus), editorSessionStatus, false);
      this.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(EnumSessionLockingStatus), editorLockStatus, false);
      this.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(EnumSessionLockedByStatus), editorLockedByStatus, false);
      this.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(EnumSessionHasTrace), editorTrace, false);
      // The editors leave their init state in the reverse order of creation, after registration.
      editorTrace.EndInit();
      editorLockedByStatus.EndInit();
      editorLockStatus.EndInit();
      editorSessionStatus.EndInit();

      ((GridView)this.Grid.GridView).RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.OnGrid_RowStyle);
      this.Grid.ColumnsPopulated += this.OnGrid_ColumnsPopulated;
      // The grid view and card view share one selection handler, so the detail panel follows the
      // selection in either view.
      this.Grid.GridView.SelectionChanged += this.OnGrid_SelectionChanged;
      this.Grid.CardView.SelectionChanged += this.OnGrid_SelectionChanged;

      // The navigator panel is hidden, and the grid goes to the front of the child order so
      // docking places it above the splitter and panel.
      this.Grid.ShowNavigatorPanel = SettingOverride.Hide;
      this.Controls.SetChildIndex(this.Grid, 0);

      // Attached after the designer code has run, so setting the tab page there does not call this
      // handler.
      this.xtraTabControl1.SelectedPageChanged += OnProcessDetailInfo_SelectedPageChanged;
    }


    #region Event handlers
    /// <summary>
    /// Selecting the charts tab sets up the charts the first time. The send-to-editor state and the
    /// detail data are then updated for the page now shown.
    /// </summary>
    private void OnProcessDetailInfo_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
    {
      if (object.ReferenceEquals(e.Page, this.chartsTabPage))
      {
        ActivateCharts(new SSSqlPlatforms(this.Connection));
      }
      SetCanSendToEditorState();
      DisplayAdditionProcessInformation();
    }
    #endregion


    /// <summary>
    /// Adds only the definitions from CreateDefaultChartDefinitions whose section is Session, then
    /// shows the first four in the four chart combos (index 0 to 3).
    /// </summary>
    private void ActivateCharts(SSSqlPlatforms sssqlPlatforms)
    {
      if (!_bChartsInitialized)
      {
        _bChartsInitialized = true;

        foreach (ChartData<EnumSessionChartDataTypes> chartData in CreateDefaultChartDefinitions(sssqlPlatforms))
        {
          if (chartData.Section.Equals(EnumSessionChartDataTypes.Session))
          {
            this.sessionBrowserChartsControl.AddChartData(chartData);
          }
        }

        this.sessionBrowserChartsControl.ChartCombo1.SelectByIndex(0);
        this.sessionBrowserChartsControl.ChartCombo2.SelectByIndex(1);
        this.sessionBrowserChartsControl.ChartCombo3.SelectByIndex(2);
        this.sessionBrowserChartsControl.ChartCombo4.SelectByIndex(3);
      }
    }


    /// <summary>
    /// The button is enabled only while the last T-SQL tab is selected and the editor holds text;
    /// for example, a system process clears the editor and so disables it.
    /// </summary>
    private void SetCanSendToEditorState()
    {
      bool bCanSendToEditor = (this.xtraTabControl1.SelectedTabPage == this.lastTSqlTabPage);
      bCanSendToEditor &= !string.IsNullOrEmpty(this.editorControl1.Editor.Text);
      this.sendToEditorButton.Enabled = bCanSendToEditor;
    }

    #region on Load events
    /// <summary>
    /// On the first load, adds the refresh toggle and interval editor to the first bar and attaches
    /// the settings popup. After base.OnLoad it activates the charts if their tab is selected.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (!_bIsLoaded)
      {
        // The first bar must exist, and it must hold a link whose item is named RefreshProcesses;
        // otherwise First throws InvalidOperationException.
        Bar bar = this.BarManager.Bars[0];

        _barCheckItemEnableRefresh = new BarCheckItem();
        this.beInterval = new BarEditItem();
        this.seInterval = new RepositoryItemSpinEdit();
        ((System.ComponentModel.ISupportInitialize)(this.seInterval)).BeginInit();

        // BeginUpdate batches the bar changes until the EndUpdate near the end.
        this.BarManager.BeginUpdate();

        BarItemLink linkAfter = bar.ItemLinks.Cast<BarItemLink>().First<BarItemLink>(delegate(BarItemLink barItemLinkPar)
        {
          return barItemLinkPar.Item != null && barItemLinkPar.Item.Name == "RefreshProcesses";
        });

        // Both items are inserted at the link of the RefreshProcesses item: the toggle first,
        // starting a new group, then the interval editor, so the editor ends up between the toggle
        // and that link.
        bar.InsertItem(linkAfter, _barCheckItemEnableRefresh).BeginGroup = true;
        bar.InsertItem(linkAfter, beInterval);
        this.BarManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { _barCheckItemEnableRefresh, beInterval });
        this.BarManager.RepositoryItems.Add(seInterval);

        // Refresh starts off, so the monitor only runs once the user turns it on.
        _barCheckItemEnableRefresh.Checked = false;
        _barCheckItemEnableRefresh.Caption = Toad.Util.Global.GetString(typeof(ProcessesViewControl),
                          "&Enable Refresh");
        _barCheckItemEnableRefresh.Hint = Toad.Util.Global.GetString(typeof(ProcessesViewControl),
                          "Enable|disable refresh");
        _barCheckItemEnableRefresh.Enabled = (this.Monitor != null);
        _barCheckItemEnableRefresh.ImageIndex = _barCheckItemEnableRefresh.Checked ? 19 : 21;
        _barCheckItemEnableRefresh.Name = "_barCheckItemEnableRefresh";
        // Checking starts the monitor, and each tick reloads the process list with the Trl's
        // connection and the extra DbConnection; unchecking pauses it. With no monitor, only the
        // image changes.
        _barCheckItemEnableRefresh.CheckedChanged += delegate(object senderPar, ItemClickEventArgs itemClickEventArgsPar)
        {
          var barCheckItem = (BarCheckItem)itemClickEventArgsPar.Item;
          bool bCheck = barCheckItem.Checked;
          barCheckItem.ImageIndex = bCheck ? 19 : 21;
          if (this.Monitor != null)
          {
            if (bCheck)
            {
              this.Monitor.Start(delegate(object oSender, Toad.Trl.ITrl itrl)
              {
                SessionBrowserActionHandler.Refresh_ProcessList(this, itrl.Connection, this.DbConnection);
              });
            }
            else
            {
              this.Monitor.Pause();
            }
          }
          beInterval.Enabled = (this.Monitor != null);
        };

        // The interval is in whole seconds and starts at 5, which is also the spin editor's
        // minimum.
        beInterval.Caption = Toad.Util.Global.GetString(typeof(ProcessesViewControl),
                          "&Refresh Interval in sec.:");
        beInterval.Hint = Toad.Util.Global.GetString(typeof(ProcessesViewControl),
                          "Refresh interval in seconds");
        beInterval.Edit = seInterval;
        beInterval.PaintStyle = BarItemPaintStyle.Caption;
        beInterval.EditValue = 5;
        beInterval.Name = "beInterval";
        beInterval.Enabled = (this.Monitor != null);
        // Turns the spin value into the monitor's tick interval; for example, 30 gives
        // TimeSpan.FromSeconds(30). Changes made while there is no monitor are not applied.
        beInterval.EditValueChanged += delegate(object senderPar, System.EventArgs eUnusedPar)
        {
          var intervalRefresh = this.Monitor;
          if (intervalRefresh != null)
          {
            intervalRefresh.TickInterval = TimeSpan.FromSeconds(Convert.ToInt32(((BarEditItem)senderPar).EditValue));
          }
        };

        this.seInterval.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] 
            {
              new DevExpress.XtraEditors.Controls.EditorButton()
            });
        this.seInterval.IsFloatValue = false;
        // Integer mask with a range of 5 to 500 seconds.
        this.seInterval.Mask.EditMask = "N00";
        this.seInterval.AutoHeight = false;
        this.seInterval.MinValue = 5;
        this.seInterval.MaxValue = 500;
        this.seInterval.Name = "seInterval";

        // Turns the enabled bar button bound to the SetProcessesSetings action into a drop-down
        // that opens the settings popup.
        foreach (DevExpress.XtraBars.BarItem item in this.BarManager.Items)
        {
          if (item.Enabled)
          {
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            if (uiActionEntry != null && uiActionEntry.InvocationPoint.Action.ActionID == "SetProcessesSetings")
            {
              var barButtonItem = item as BarButtonItem;
              if (barButtonItem != null)
              {
                barButtonItem.DropDownControl = this.settingsPopup;
                barButtonItem.ButtonStyle = BarButtonStyle.DropDown;
                barButtonItem.ActAsDropDown = true;
              }
            }
          }
        }

        this.BarManager.EndUpdate();
        ((System.ComponentModel.ISupportInitialize)(this.seInterval)).EndInit();
      }

      base.OnLoad(e);

      // Runs after base.OnLoad, which may have changed the selected tab.
      if (!_bIsLoaded)
      {
        if (object.ReferenceEquals(this.xtraTabControl1.SelectedTabPage, this.chartsTabPage))
        {
          ActivateCharts(new SSSqlPlatforms(this.Connection));
        }
        _bIsLoaded = true;
      }

    }
    #endregion on Load events


    #region Size events
    /// <summary>
    /// Adds one pixel to the chart control's width so it goes through its resize handling again.
    /// This is skipped before the first load, while disposing and while hidden.
    /// </summary>
    private void ForceResizeCharts()
    {
      if (_bIsLoaded && this.IsNotDisposingOrDisposed() && this.Visible)
      {
        this.sessionBrowserChartsControl.Size = new System.Drawing.Size(this.sessionBrowserChartsControl.Size.Width + 1, this.sessionBrowserChartsControl.Size.Height);
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      ForceResizeCharts();
    }
    #endregion
    #endregion


    #region TrlUpdated
    /// <summary>
    /// Rebinds the grid to the refreshed process table while keeping its view state, then starts
    /// loading trace filters. A filled table with no columns leaves the grid as it is.
    /// </summary>
    protected override void TrlUpdated(object sender, EventArgs eventArgs)
    {
      if (this.IsNotDisposingOrDisposed())
      {
        BaseSqlTrl baseSqlTrl = (BaseSqlTrl)this.Trl;
        FastTable fastTableProcesses;
        // Disposal is checked again because filling the table may take time.
        if (baseSqlTrl.TryGetFastTableFilled(out fastTableProcesses) && this.IsNotDisposingOrDisposed())
        {
          bool bIsGridControlRefreshed = false;

          if (fastTableProcesses.Columns.Count > 0)
          {
            ColumnView currentView = this.Grid.GridView;
            // View state can only be saved when a table is already bound; on the first fill there
            // is nothing to restore.
            if (this.Grid.DataSource != null)
            {
              if (_gridControlRefreshHelper == null)
              {
                // Rows are matched by process ID, so focus and selection follow the same processes
                // after the rebind.
                _gridControlRefreshHelper = new Toad.Grid.GridControlRefreshHelper(
                  (GridView)currentView,
                  new string[] { ConstStrings.SqlTrlColumnName_ProcessID });
              }

              _gridControlRefreshHelper.SaveViewInfo();
              bIsGridControlRefreshed = true;
            }

            // The base rebind and the view restore run inside an update and a selection batch, so
            // the grid repaints and reports its selection once at the end instead of for each
            // step.
            currentView.BeginUpdate();
            try
            {
              currentView.BeginSelection();
              try
              {
                base.TrlUpdated(sender, eventArgs);
                if (bIsGridControlRefreshed)
                {
                  _gridControlRefreshHelper.LoadViewInfo();
                }
              }
              finally
              {
                currentView.EndSelection();
              }
            }
            finally
            {
              currentView.EndUpdate();
            }

            // Posted to the UI thread after the rebind. The trace filters are loaded in the
            // background and passed to SetDataSource_Traces, which marks the matching processes in
            // the newly bound table.
            Toad.Util.Global.BeginInvoke(delegate
            {
              if (_tracesFiltersTrl == null)
              {
                _tracesFiltersTrl = TracesFiltersTrl.GetTrl(this.Trl.Connection, this.DbConnection);
              }

              var trlUpdateHolder = new TrlUpdateAndDataHolder<ProcessesViewControl, TracesFiltersTrl, FastTable, object>(_tracesFiltersTrl);
              trlUpdateHolder.Host = this;
              trlUpdateHolder.TrlUpdatedHandler = SetDataSource_Traces;
              trlUpdateHolder.Trl.BackgroundProcessing = true;
              FastTable fastTableFilters;
              trlUpdateHolder.InitFastTableFilled(out fastTableFilters);
            });
          }
        }
      }
    }
    #endregion

    #region Ini & NORLERA
    /// <summary>
    /// Supplies the customization type used to save and restore this control's layout.
    /// </summary>
    public override UserNorleraCustomization CreateUserNorleraObject()
    {
      return new ProcessesNorleraCustomization();
    }

    /// <summary>
    /// The code assumes the customization is a ProcessesNorleraCustomization. Any other type causes a
    /// NullReferenceException through the "as" cast.
    /// </summary>
    public override void SaveUserNorleraCustomization(UserNorleraCustomization customization)
    {
      ProcessesNorleraCustomization processesNorleraCustomization = customization as ProcessesNorleraCustomization;
      // Saves the lower panel height, the selected tab and the locks grid layout, then lets the
      // base save its own part.
      processesNorleraCustomization.splitHeight = this.panelControl1.Height;
      processesNorleraCustomization.selectedTabPageIndex = this.xtraTabControl1.SelectedTabPageIndex;
      Toad.Grid.ToadGridCustomization.SaveCustomization(this.toadGridControl1, processesNorleraCustomization.processLocksGridLayout);

      base.SaveUserNorleraCustomization(customization);
    }

    /// <summary>
    /// Restores the values saved by SaveUserNorleraCustomization, then forces row multi-selection
    /// so several processes can be selected for the detail panel.
    /// </summary>
    public override void ReadUserNorleraCustomization(UserNorleraCustomization customization)
    {
      ProcessesNorleraCustomization processesNorleraCustomization = customization as ProcessesNorleraCustomization;
      this.panelControl1.Height = processesNorleraCustomization.splitHeight;
      this.xtraTabControl1.SelectedTabPageIndex = processesNorleraCustomization.selectedTabPageIndex;
      Toad.Grid.ToadGridCustomization.ReadCustomization(this.toadGridControl1, processesNorleraCustomization.processLocksGridLayout);

      base.ReadUserNorleraCustomization(customization);

      ((GridView)this.Grid.GridView).OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
      // From now on, populating the columns keeps the restored grouping.
      _bCustomGridSettingsHaveRead = true;
    }

    /// <summary>
    /// Serializable layout data for this control: lower panel height, tab index and locks grid
    /// layout.
    /// </summary>
    [Serializable]
    sealed class ProcessesNorleraCustomization : UserNorleraCustomization
    {
      public int splitHeight;
      public int selectedTabPageIndex;
      public ToadGridCustomization processLocksGridLayout;

      public ProcessesNorleraCustomization()
      {
        // The locks layout is created up front so saving always has an object to write into.
        processLocksGridLayout = new ToadGridCustomization();
      }
    }
    #endregion

    #region Grid events
    /// <summary>
    /// When highlighting is on, tints rows by their CPU value against the popup slider range. Above
    /// the maximum gives red, inside the range gives yellow, and below the minimum or a CPU cell
    /// that is not an Int32 leaves the row unchanged. With the default 50,000–150,000: 200,000 is
    /// red, 100,000 is yellow, 10,000 is unchanged.
    /// </summary>
    void OnGrid_RowStyle(object sender, RowStyleEventArgs e)
    {
      if (this.ceHighlight.Checked)
      {
        var gridView = (GridView)sender;
        if (gridView.IsValidRowHandle(e.RowHandle) && !gridView.IsGroupRow(e.RowHandle))
        {
          var nCPU_Value = gridView.GetRowCellValue(e.RowHandle, ConstStrings.SqlTrlColumnName_CPU) as Int32?;
          // A missing or non-Int32 value becomes Int32.MinValue, which is below any slider minimum
          // and so never highlights.
          int n = nCPU_Value.HasValue ? nCPU_Value.Value : Int32.MinValue;
          Color color = e.Appearance.BackColor;

          if (n > this.cpuThreshold.Value.Maximum)
          {
            color = System.Drawing.Color.Red;
          }
          else if (n >= this.cpuThreshold.Value.Minimum && n <= this.cpuThreshold.Value.Maximum)
          {
            color = System.Drawing.Color.Yellow;
          }

          // The blend is applied only when a highlight color was chosen, that is, when the color
          // differs from the current row color.
          if (color != e.Appearance.BackColor)
          {
            // if the color is different from the row color
            // this code is copied from the ColumnView.RaiseRowStyle method.
            GridOptionsView view = gridView.OptionsView;
            AppearanceObject appearanceObject = null;

            // Picks the appearance the grid itself would use for the row (focused, odd, even or
            // plain) as the base for the blend.
            if ((e.State & GridRowCellState.Focused) == GridRowCellState.Focused)
            {
              appearanceObject = gridView.Appearance.FocusedRow;
            }
            else if (view.EnableAppearanceOddRow && ((e.State & GridRowCellState.Odd) == GridRowCellState.Odd))
            {
              appearanceObject = gridView.Appearance.OddRow;
            }
            else if (view.EnableAppearanceEvenRow && ((e.State & GridRowCellState.Even) == GridRowCellState.Even))
            {
              appearanceObject = gridView.Appearance.EvenRow;
            }
            else
            {
              appearanceObject = gridView.Appearance.Row;
            }

            // the appearance background color is changed with 35% transparent
            e.Appearance.ForeColor = appearanceObject.ForeColor;

            // Each channel is 65% of the base (raised to at least 50) plus 35% of the highlight.
            // For example, a white row with red gives (255, 165, 165), and a black row with yellow
            // gives (121, 121, 32).
            Color baseColor = appearanceObject.BackColor;
            Color baseColor2 = appearanceObject.BackColor2;
            float f = 0.35f;
            int m = 50;
            e.Appearance.BackColor = Color.FromArgb(255, (int)((1 - f) * Math.Max(baseColor.R, m) + f * color.R),
                                                  (int)((1 - f) * Math.Max(baseColor.G, m) + f * color.G),
                                                  (int)((1 - f) * Math.Max(baseColor.B, m) + f * color.B));
            // The gradient's second color is blended the same way when set, and keeps its own
            // alpha.
            if (baseColor2 != System.Drawing.Color.Empty)
            {
              e.Appearance.BackColor2 = Color.FromArgb(baseColor2.A, (int)((1 - f) * Math.Max(baseColor2.R, m) + f * color.R),
                                                  (int)((1 - f) * Math.Max(baseColor2.G, m) + f * color.G),
                                                  (int)((1 - f) * Math.Max(baseColor2.B, m) + f * color.B));
            }
            // HighPriority makes this appearance win over the grid's own row styling.
            e.HighPriority = true;
          }
        }
      }
    }

    /// <summary>
    /// Runs after the grid builds its columns. It turns off auto-population so later refreshes keep
    /// this layout, pins the key columns to the left, and on the first population applies default
    /// grouping and selects every row.
    /// </summary>
    private void OnGrid_ColumnsPopulated(object sender, EventArgs e)
    {
      var toadGridControl = (ToadGridControl)sender;
      ColumnView view = toadGridControl.CurrentView;
      if (view.Columns.Count > 0)
      {
        // The setting is read before it is turned off, because it also decides whether the
        // expand/select/collapse step below runs.
        bool bAutoPopulateColumns = this.Grid.AutoPopulateColumns;
        if (bAutoPopulateColumns)
        {
          toadGridControl.AutoPopulateColumns = false;
        }

        //make fixed columns
        view.Columns[ConstStrings.SqlTrlColumnName_BlockingStatusEnum].Fixed = FixedStyle.Left;
        // Each named column must be in the view, because the indexer result is used directly.
        view.Columns[ConstStrings.SqlTrlColumnName_BlockedByEnum].Fixed = FixedStyle.Left;
        view.Columns[ConstStrings.SqlTrlColumnName_BlockedByProcessIDString].Fixed = FixedStyle.Left;
        view.Columns[ConstStrings.SqlTrlColumnName_ProcessID].Fixed = FixedStyle.Left;
        view.Columns[ConstStrings.SqlTrlColumnName_Host].Fixed = FixedStyle.Left;
        view.Columns[ConstStrings.SqlTrlColumnName_ApplicationName].Fixed = FixedStyle.Left;
        view.Columns[ConstStrings.SqlTrlColumnName_CPU].Fixed = FixedStyle.Left;

        if (!_bCustomGridSettingsHaveRead)
        {
          // The default grouping is by Host, then by Application, and only applies when no saved
          // layout has been read.
          view.Columns[ConstStrings.SqlTrlColumnName_Host].GroupIndex = 0;
          view.Columns[ConstStrings.SqlTrlColumnName_ApplicationName].GroupIndex = 1;
        }

        if (bAutoPopulateColumns)
        {
          view.BeginUpdate();
          try
          {
            var gridView = view as GridView;

            if (gridView != null)
            {
              // Groups are expanded before SelectAll and collapsed again afterwards, so every data
              // row is selected while the grid opens collapsed.
              gridView.ExpandAllGroups();
            }

            view.SelectAll();

            if (gridView != null)
            {
              gridView.CollapseAllGroups();
            }
          }
          finally
          {
            view.EndUpdate();
          }
        }

      }
    }

    /// <summary>
    /// The detail update is posted to the UI thread instead of running inside the selection event.
    /// </summary>
    private void OnGrid_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      Toad.Util.Global.BeginInvoke(this.DisplayAdditionProcessInformation);
    }

    /// <summary>
    /// The CPU slider can only be used while highlighting is checked.
    /// </summary>
    private void OnCPUThresholdHighlighting_CheckedChanged(object sender, EventArgs e)
    {
      this.cpuPanel.Enabled = this.ceHighlight.Checked;
    }

    /// <summary>
    /// Fills the detail panel for the focused row or the selection: the label text, locks, last
    /// T-SQL and charts. It runs only with a connection, while not disposing, and when the extra
    /// connection is null or open. If the focused row has no data, row 0 is used.
    /// </summary>
    private void DisplayAdditionProcessInformation()
    {
      if (!_bInside_DisplayAdditionProcessInformation)
      {
        _bInside_DisplayAdditionProcessInformation = true;
        try
        {
          if (this.Connection != null && this.IsNotDisposingOrDisposed())
          {
            System.Data.IDbConnection idbConnection = this.DbConnection;
            if (idbConnection == null || idbConnection.State == System.Data.ConnectionState.Open)
            {
              int nRowHandle, nProcessID;
              FastRow fastRow;
              ColumnView gridView = this.Grid.CurrentView;
              if (gridView != null)
              {
                nRowHandle = gridView.FocusedRowHandle;
                fastRow = ToadGridControl.GetFastRow(gridView, nRowHandle);
                if (fastRow == null)
                {
                  fastRow = ToadGridControl.GetFastRow(gridView, 0);
                }

                if (fastRow != null)
                {
                  // A missing process ID reads as -1.
                  nProcessID = DoeUtils.ReadIntField(fastRow, ConstStrings.SqlTrlColumnName_ProcessID, -1);
                  string sSelectedProcesses = null;
                  int[] anSelectedProcesses = gridView.GetSelectedRows();
                  // With more than one row selected, the row handles are replaced by their process
                  // IDs; a row without an ID gives -1.
                  if (anSelectedProcesses.Length > 1)
                  {
                    var sb = new StringBuilder(32);
                    var ieProcessIds = anSelectedProcesses.Select(
                        nRowHandlePar => DoeUtils.ReadIntField(ToadGridControl.GetFastRow(gridView, nRowHandlePar), ConstStrings.SqlTrlColumnName_ProcessID, -1)
                    );
                    anSelectedProcesses = ieProcessIds.ToArray();

                    // Above ten selected processes the label uses a generic phrase. From two to
                    // ten it lists the IDs, formatted with the connection's script options.
                    if (anSelectedProcesses.Length > 10)
                    {
                      sSelectedProcesses = Toad.Util.Global.GetString(typeof(ProcessesViewControl), "selected processes");
                    }
                    else
                    {
                      ScriptUtils.GetScriptList(ieProcessIds.Select(nId => nId.ToString()), sb, ScriptOptions.GetScriptOptionsForDOE(this.Connection));
                      sSelectedProcesses = Toad.Util.Global.GetString(typeof(ProcessesViewControl), "selected Process IDs: {0}", sb.ToString());
                    }
                  }
                  else
                  {
                    // With zero or one selected row, the focused row's process is used, so the
                    // locks and charts still get one ID.
                    anSelectedProcesses = new int[] { nProcessID };
                    sSelectedProcesses = Toad.Util.Global.GetString(typeof(ProcessesViewControl), "selected Process ID: {0}", nProcessID.ToString());
                  }

                  currentProcessLabel.Text = Toad.Util.Global.GetString(typeof(ProcessesViewControl),
                    "Additional Information for {0}", sSelectedProcesses);

                  DisplayProcessesLocks(anSelectedProcesses);
                  // The focused row's SystemProcess cell is unboxed as bool, so it must hold a
                  // non-null bool.
                  bool bIsSystemProcess = (bool)fastRow[ConstStrings.SqlTrlColumnName_SystemProcess];
                  DisplayLastTSQLCommand(nProcessID, bIsSystemProcess);
                  DisplayProcessesCharts((FastTable)gridView.DataSource, anSelectedProcesses);
                }
              }
            }
          }
        }
        finally
        {
          _bInside_DisplayAdditionProcessInformation = false;
        }
      }
    }

    /// <summary>
    /// Starts a background query for the process's last T-SQL text, first cancelling any earlier
    /// one. System processes get no query, and the editor is cleared instead.
    /// </summary>
    private void DisplayLastTSQLCommand(int processID, bool isSystemProcess)
    {
      if (this.IsVisibleLastSQLCommand)
      {
        ClearProcessLastSql(this);

        if (isSystemProcess)
        {
          SetLastSQLCommand(null);
        }
        else
        {
          var processLastSqlCommandTrl = ProcessLastSqlCommandTrl.GetTrl(this.Connection, processID,
            this.DbConnection);
          _trlUpdateHolderProcessLastSql =
            new TrlUpdateAndDataHolder<ProcessesViewControl, ProcessLastSqlCommandTrl, FastTable, object>(processLastSqlCommandTrl);
          _trlUpdateHolderProcessLastSql.Host = this;
          _trlUpdateHolderProcessLastSql.TrlUpdatedHandler = SetDataSource_LastSQLCommand;
          _trlUpdateHolderProcessLastSql.Trl.BackgroundProcessing = true;
          FastTable fastTableLastTSQLCommand;
          // When the query finishes, the holder calls SetDataSource_LastSQLCommand with this
          // control as host.
          _trlUpdateHolderProcessLastSql.InitFastTableFilled(out fastTableLastTSQLCommand);
        }
      }
    }

    /// <summary>
    /// Runs the shared locks query in the background; the process IDs travel in the holder's Tag to
    /// SetDataSource_ProccessesLocks, which keeps only their rows.
    /// </summary>
    private void DisplayProcessesLocks(int[] anProcessIds)
    {
      if (this.Connection != null && this.IsVisibleProcessesLocks)
      {
        if (_locksListTrl == null)
        {
          _locksListTrl = LocksListTrl.GetTrl(this.Connection, this.DbConnection);
        }

        FastTable fastTableLocksList;
        var trlUpdateHolder =
          new TrlUpdateAndDataHolder<ProcessesViewControl, LocksListTrl, FastTable, int[]>(_locksListTrl);
        trlUpdateHolder.Host = this;
        trlUpdateHolder.TrlUpdatedHandler = SetDataSource_ProccessesLocks;
        trlUpdateHolder.Tag = anProcessIds;
        trlUpdateHolder.Trl.BackgroundProcessing = true;
        trlUpdateHolder.InitFastTableFilled(out fastTableLocksList);
      }
    }

    /// <summary>
    /// No query is needed, because the chart data is filtered from the process table already bound
    /// to the grid.
    /// </summary>
    private void DisplayProcessesCharts(FastTable fastTableProcesses, int[] anProcessIds)
    {
      if (this.Connection != null && this.IsVisibleChart)
      {
        SetDataSource_ProcessesCharts(this, fastTableProcesses, null, anProcessIds);
      }
    }

    /// <summary>
    /// Opens a new editor window holding the last T-SQL text shown.
    /// </summary>
    private void OnSendToEditorButton_Click(object sender, System.EventArgs e)
    {
      EditorForm.NewEditorForm(this.editorControl1.Editor.Text);
    }

    #endregion

    #region Set DataSource methods
    /// <summary>
    /// A null table clears the locks grid.
    /// </summary>
    private void SetProcessesLocks(FastTable fastTable)
    {
      if (this.IsVisibleProcessesLocks)
      {
        this.toadGridControl1.DataSource = fastTable;
      }
    }

    /// <summary>
    /// Also updates the send-to-editor button, so the button follows the editor text.
    /// </summary>
    private void SetLastSQLCommand(string sScript)
    {
      this.editorControl1.Editor.Text = sScript;
      SetCanSendToEditorState();
    }

    /// <summary>
    /// All four chart slots get the same filtered table; each slot shows its own series from it.
    /// </summary>
    private void SetProcessesCharts(System.Data.DataTable dtProcessesSelected)
    {
      if (this.IsVisibleChart)
      {
        this.sessionBrowserChartsControl.ChartCombo1.SetChartDataSource(dtProcessesSelected);
        this.sessionBrowserChartsControl.ChartCombo2.SetChartDataSource(dtProcessesSelected);
        this.sessionBrowserChartsControl.ChartCombo3.SetChartDataSource(dtProcessesSelected);
        this.sessionBrowserChartsControl.ChartCombo4.SetChartDataSource(dtProcessesSelected);
      }
    }
    #endregion

    #region UI Visibility
    /// <summary>
    /// These visibility checks gate both starting a query and applying its result, so hidden parts
    /// are neither queried nor updated. A control reports Visible only while it and all its
    /// containers are shown.
    /// </summary>
    private bool IsVisibleLastSQLCommand
    {
      get
      {
        return (this.IsNotDisposingOrDisposed() && this.editorControl1.Visible);
      }
    }

    private bool IsVisibleProcessesLocks
    {
      get
      {
        return (this.IsNotDisposingOrDisposed() && this.toadGridControl1.Visible);
      }
    }

    private bool IsVisibleChart
    {
      get
      {
        return (this.IsNotDisposingOrDisposed() && this.sessionBrowserChartsControl.Visible);
      }
    }

    #endregion

    #region SetDataSource handlers

    /// <summary>
    /// Created on first use and reused for every chart table conversion.
    /// </summary>
    private SystemDatatypeConversion DatatypeConversion
    {
      get
      {
        if (_systemDatatypeConversion == null)
        {
          _systemDatatypeConversion = new SystemDatatypeConversion();
        }
        return _systemDatatypeConversion;
      }
    }

    /// <summary>
    /// Callback for the trace filter query. It marks the processes in the grid's bound table that
    /// match a trace, batching the grid refresh around the change. It does nothing while the
    /// control is disposing or when no table is bound.
    /// </summary>
    public static void SetDataSource_Traces(
      ProcessesViewControl processesViewControl,
      FastTable fastTableFilters,
      TracesFiltersTrl tracesFiltersTrl,
      object oUnusedTag
      )
    {
      if (processesViewControl.IsNotDisposingOrDisposed())
      {
        var gridControl = processesViewControl.Grid;
        var currentView = gridControl.CurrentView;
        var fastTableProcesses = (FastTable)gridControl.DataSource;
        if (fastTableProcesses != null)
        {
          try
          {
            if (currentView != null)
            {
              currentView.BeginDataUpdate();
            }
            // The matching rows are changed in place inside the bound table, so the grid needs no
            // rebinding.
            SetTraces(fastTableProcesses, fastTableFilters);
          }
          finally
          {
            if (currentView != null)
            {
              currentView.EndDataUpdate();
            }
          }
        }
      }
    }

    /// <summary>
    /// Callback for the locks query. It keeps only the lock rows of the IDs passed through the Tag;
    /// an empty result, or one fetched while the tab is hidden, gives a cleared grid or no change.
    /// </summary>
    public static void SetDataSource_ProccessesLocks(
      ProcessesViewControl processesViewControl,
      FastTable fastTableLocksList,
      LocksListTrl locksListTrl,
      int[] anProcessesIds
      )
    {
      if (processesViewControl.IsVisibleProcessesLocks)
      {
        FastTable fastTable =  (fastTableLocksList.Count <= 0 ? null : GetFilteredByProcessIDs(fastTableLocksList, anProcessesIds));
        processesViewControl.SetProcessesLocks(fastTable);
      }
    }

    /// <summary>
    /// Callback for the last-SQL query. It releases the finished query, then shows the Script cell
    /// of the first row; no rows or a DBNull give an empty editor.
    /// </summary>
    public static void SetDataSource_LastSQLCommand(
      ProcessesViewControl processesViewControl,
      FastTable fastTableLastTSQLCommand,
      ProcessLastSqlCommandTrl processLastSqlCommandTrl,
      object oUnusedTag)
    {
      // Clearing first disposes the Trl that produced this table and drops the holder, so the next
      // query starts clean.
      ClearProcessLastSql(processesViewControl);

      if (processesViewControl.IsVisibleLastSQLCommand)
      {
        string sScript = null;
        if (fastTableLastTSQLCommand.Rows.Count > 0)
        {
          object scriptValue = fastTableLastTSQLCommand.Rows[0][fastTableLastTSQLCommand.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Script)];
          sScript = (scriptValue == DBNull.Value ? null : (string)scriptValue);
        }
        processesViewControl.SetLastSQLCommand(sScript);
      }
    }

    /// <summary>
    /// Builds a DataTable holding only the selected processes and adds Int32 copies of the process
    /// ID and CPU columns. The chart XML binds its argument to a column named ProcessIDInt32 and
    /// the CPU series to CPUInt32.
    /// </summary>
    public static void SetDataSource_ProcessesCharts(
      ProcessesViewControl processesViewControl,
      FastTable fastTableProcesses,
      ProcessesListTrl processesListTrlUnused,
      int[] anProcessesIds
      )
    {
      if (processesViewControl.IsVisibleChart)
      {
        System.Data.DataTable dataTable = GetFilteredByProcessIDs(fastTableProcesses, anProcessesIds, processesViewControl.DatatypeConversion);

        dataTable.BeginLoadData();
        try
        {
          // The expression is the source column's name, so each new column copies that column's
          // value converted to int.
          DataColumn colProcessID32 = new DataColumn(ConstStrings.SqlTrlColumnName_ProcessIDInt32, typeof(int), ConstStrings.SqlTrlColumnName_ProcessID);
          DataColumn colCPU32 = new DataColumn(ConstStrings.SqlTrlColumnName_CPUInt32, typeof(int), ConstStrings.SqlTrlColumnName_CPU);
          dataTable.Columns.Add(colProcessID32);
          dataTable.Columns.Add(colCPU32);
        }
        finally
        {
          dataTable.EndLoadData();
        }

        processesViewControl.SetProcessesCharts(dataTable);
      }
    }

    /// <summary>
    /// Copies the rows whose process ID cell holds an int contained in the ID list. A null list
    /// returns null; a cell that is not an int excludes the row.
    /// </summary>
    private static FastTable GetFilteredByProcessIDs(FastTable fastTable, int[] anProcessesIds)
    {
      FastTable fastTableFiltered = null;

      if (anProcessesIds != null)
      {
        int nProcessIDIndex = fastTable.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ProcessID);

        fastTableFiltered = FastTableExtensions.CopyToFastTable(
          fastTable.AsEnumerable(),
          delegate(FastRow fastRowPar)
            {
              var sqlint32ProcessID = fastRowPar[nProcessIDIndex] as int?;
              return sqlint32ProcessID.HasValue && anProcessesIds.Contains(sqlint32ProcessID.Value);
            });
      }

      return fastTableFiltered;
    }

    /// <summary>
    /// Converts only the matching rows to a DataTable using the given conversion. The predicate
    /// unboxes the ID cell as Int16 before the lookup. A null list returns null.
    /// </summary>
    private static System.Data.DataTable GetFilteredByProcessIDs(FastTable fastTable, int[] anProcessesIds, IFastConversion ifastConversion)
    {
      System.Data.DataTable dataTable = null;

      if (anProcessesIds != null)
      {
        int nProcessIDIndex = fastTable.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ProcessID);
        IFastTask ifastTask = null;
        dataTable = fastTable.GetDataTable(ifastConversion,
                                           ref ifastTask,
                                           null,
                                           delegate(object[] aoDataPar, FastRowState fastRowStatePar)
                                             {
                                               var processID = (Int16)aoDataPar[nProcessIDIndex];
                                               return anProcessesIds.Contains(processID);
                                             });
      }

      return dataTable;
    }

    /// <summary>
    /// Disposes the pending last-SQL Trl through the using block, then clears the holder and resets
    /// the field. It is called before each new query, when a result arrives, and on Dispose.
    /// </summary>
    private static void ClearProcessLastSql(ProcessesViewControl processesViewControl)
    {
      if (processesViewControl._trlUpdateHolderProcessLastSql != null)
      {
        using (processesViewControl._trlUpdateHolderProcessLastSql.Trl)
        {
        }

        if (processesViewControl._trlUpdateHolderProcessLastSql != null)
        {
          processesViewControl._trlUpdateHolderProcessLastSql.Clear();
          processesViewControl._trlUpdateHolderProcessLastSql = null;
        }
      }
    }
    #endregion

    /// <summary>
    /// Reuses the old control when it is already of this type; otherwise a new one is created.
    /// </summary>
    public static ProcessesViewControl CheckControl(Toad.Trl.ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
    {
      var processesViewControl = oldControl as ProcessesViewControl;
      if (processesViewControl == null)
      {
        processesViewControl = new ProcessesViewControl(trl, createTrlCallback);
      }
      return processesViewControl;
    }


    /// <summary>
    /// Key that joins a trace's host and application filters to a process's host and application.
    /// Struct equality compares both fields.
    /// </summary>
    private struct TracesProcessesIntersect
    {
      public string HostName;
      public string ApplicationName;
    }

    /// <summary>
    /// Marks each process whose host and application exactly match the Equal/AND filters of a
    /// trace, adding that trace ID to the process's trace list and setting its HasTrace cell. It
    /// returns whether any process got a trace.
    /// </summary>
    private static bool SetTraces(FastTable fastTableProcesses, FastTable fastTableFilters)
    {
      bool bTracesExists = false;
      int nProcessHostNameId = fastTableProcesses.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Host);
      int nProcessAppNameId = fastTableProcesses.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ApplicationName);
      int nTraceInfoId = fastTableProcesses.Columns.IndexOf(ConstStrings.SqlTrlColumnName_HasTrace);
      int nProcessTracesId = fastTableProcesses.Columns.IndexOf(ConstStrings.SqlTrlColumnName_TraceId);
      int nTraceId = fastTableFilters.Columns.IndexOf(ConstStrings.SqlTrlColumnName_TraceId);
      int nColumnId = fastTableFilters.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ColumnId);
      int nCompareOpId = fastTableFilters.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ComparisonOperator);
      int nLogicOpId = fastTableFilters.Columns.IndexOf(ConstStrings.SqlTrlColumnName_LogicalOperator);
      int nFilterValueId = fastTableFilters.Columns.IndexOf(ConstStrings.SqlTrlColumnName_FilterValue);

      // Returns the value of the first filter row in the group that targets the given column with
      // Equal and AND, or null when there is none.
      Func<IEnumerable<FastRow>, int, object> GetFilteredValueHadler = delegate(IEnumerable<FastRow> ieFastRowPar,
                                                                                 int nColumnIdPar)
      {
        object oFilteredValue = null;
        FastRow fastRow = ieFastRowPar.Where(
          delegate(FastRow fastRowCur)
          {
            return DoeUtils.ReadSqlInt32Field(fastRowCur, nColumnId) == nColumnIdPar &&
                   DoeUtils.ReadSqlInt32Field(fastRowCur, nCompareOpId) == (int)EnumTraceEventFilterOperationId.Equal &&
                   DoeUtils.ReadSqlInt32Field(fastRowCur, nLogicOpId) == (int)EnumTraceEventFilterLogicOperation.AND;
          }).FirstOrDefault();
        if (fastRow != null)
        {
          oFilteredValue = DoeUtils.ReadSqlStringField(fastRow, nFilterValueId);
        }
        return oFilteredValue;
      };

      // One entry per trace ID. A trace with no host or no application filter has null in that
      // field, so it matches only processes whose cell for that field also reads null. For
      // example, trace 3 with HostName "WS1" and ApplicationName "App" matches only processes with
      // exactly those two values.
      var ieTracesProcessesIntersect =
        from fastRowFilters in fastTableFilters.Cast<FastRow>()
        group fastRowFilters by DoeUtils.ReadSqlInt32Field(fastRowFilters, nTraceId)
        into groupByTraceID
        let n = groupByTraceID.FirstOrDefault()
        select new
        {
          Filter = new TracesProcessesIntersect()
                   {
                     HostName = (string)GetFilteredValueHadler(groupByTraceID, (int)EnumTraceEventColumnId.HostName),
                     ApplicationName = (string)GetFilteredValueHadler(groupByTraceID, (int)EnumTraceEventColumnId.ApplicationName)
                   },
          TraceId = (n != null) ? DoeUtils.ReadSqlInt32Field(n, nTraceId) : Int32.MinValue,
        };

      // A join on the key struct, so one process can match several traces and appear once for each
      // of them.
      var ieFilter2Trace =
        from fastRowOuter in fastTableProcesses.Cast<FastRow>()
        join vFilter in ieTracesProcessesIntersect on
            new TracesProcessesIntersect()
            {
              HostName = (string)fastRowOuter[nProcessHostNameId],
              ApplicationName = (string)fastRowOuter[nProcessAppNameId]
            }
            equals vFilter.Filter
        select new { Process = fastRowOuter, vFilter.TraceId };

      fastTableProcesses.BeginLoadData();

      try
      {
        object oLock = null;
        foreach (var v in ieFilter2Trace)
        {
          int nTraceId2 = v.TraceId;
          // Only positive trace IDs are applied; the Int32.MinValue placeholder is skipped.
          if (nTraceId2 > 0)
          {
            //now each process can have more than one trace, so need to check if some processes already set as has traces
            var processTraces = (ProcessTraces)v.Process[nProcessTracesId];
            bool bLock = false;
            try
            {
              // Each cell update holds the table's SyncRoot, and the trace list is created on the
              // first match.
              System.Threading.Monitor.Enter(oLock = ((ICollection)fastTableProcesses).SyncRoot, ref bLock);
              if (processTraces == null)
              {
                v.Process[nProcessTracesId] = processTraces = new ProcessTraces();
              }
              processTraces.Add(new DBObjectIDStruct() { ObjectID = nTraceId2 });
              v.Process[nTraceInfoId] = EnumSessionHasTrace.HasTrace;
            }
            finally
            {
              if (bLock) System.Threading.Monitor.Exit(oLock);
            }
            bTracesExists = true;
          }
        }
      }
      finally
      {
        fastTableProcesses.EndLoadData();
      }

      return bTracesExists;
    }

    /// <summary>
    /// Builds five Session chart definitions from fixed chart XML: waiting time, CPU time, memory,
    /// physical I/O and open transactions, each a top-5 bar series by process. For 2000 or earlier,
    /// the memory and I/O charts use page and raw counts; otherwise they use kilobytes and
    /// megabytes.
    /// </summary>
    private static System.Collections.Generic.List<ChartData<EnumSessionChartDataTypes>> CreateDefaultChartDefinitions(SSSqlPlatforms sssqlPlatforms)
    {
      var retColl = new System.Collections.Generic.List<ChartData<EnumSessionChartDataTypes>>(16);

      retColl.Add(new ChartData<EnumSessionChartDataTypes>
      {
        Name = "Top 5 SPIDs by Waiting",
        Section = EnumSessionChartDataTypes.Session,
        ChartXml = @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title TextColor=""Black"" Text=""Milliseconds"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""WaitTime"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Waiting"" Font=""Tahoma, 12pt"" TextColor=""Black"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>"
      });

      retColl.Add(new ChartData<EnumSessionChartDataTypes>
      {
        Name = "Top 5 SPIDs by CPU Time",
        Section = EnumSessionChartDataTypes.Session,
        ChartXml = @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title TextColor=""Black"" Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title TextColor=""Black"" Text=""Milliseconds"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""CPUInt32"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by CPU Time"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>"
      });

      retColl.Add(new ChartData<EnumSessionChartDataTypes>
      {
        Name = sssqlPlatforms.Is2000OrEarlier ? "Top 5 Sessions by Memory Pages Usage" : "Top 5 Sessions by Memory Usage",
        Section = EnumSessionChartDataTypes.Session,
        ChartXml = sssqlPlatforms.Is2000OrEarlier ?
        @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""Memory Pages"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""MemoryUsage"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Memory Pages Usage"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>" :
@"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""Kilobytes"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""MemoryUsageKb"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Memory Usage"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>"
      });

      retColl.Add(new ChartData<EnumSessionChartDataTypes>
      {
        Name = "Top 5 SPIDs by Physical Reads and Writes",
        Section = EnumSessionChartDataTypes.Session,
        ChartXml = sssqlPlatforms.Is2000OrEarlier ?
        @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""Physical Reads and Writes"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""PhysicalIO"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Physical Reads and Writes"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>" :
        @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""Megabytes"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""PhysicalIOMb"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Physical Reads and Writes, Mb"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> <Legend Visible=""false"" /> </Chart> </ChartXmlSerializer>"
      });

      retColl.Add(new ChartData<EnumSessionChartDataTypes>
      {
        Name = "Top 5 SPIDs by Open Transactions",
        Section = EnumSessionChartDataTypes.Session,
        ChartXml = @"<?xml version=""1.0"" encoding=""utf-8""?> <ChartXmlSerializer version=""10.2.3.0""> <Chart> <Diagram TypeNameSerializable=""XYDiagram""> <AxisX VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""SPID"" Visible=""true"" /> </AxisX> <AxisY VisibleInPanesSerializable=""-1""> <WorkdaysOptions /> <Range SideMarginsEnabled=""true""> <ScrollingRange SideMarginsEnabled=""true"" /> </Range> <Title Text=""Open Transactions"" Visible=""true"" /> </AxisY> </Diagram> <SeriesSerializable> <Item1 ShowInLegend=""false"" SeriesPointsSorting=""Descending"" SeriesPointsSortingKey=""Value_1"" Name=""Series 1"" ValueDataMembersSerializable=""OpenTransactions"" ArgumentDataMember=""ProcessIDInt32""> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> <TopNOptions ShowOthers=""false"" Enabled=""true"" /> </Item1> </SeriesSerializable> <Titles> <Item1 Text=""Top 5 SPIDs by Open Transactions"" Font=""Tahoma, 12pt"" /> </Titles> <SeriesTemplate> <Label LineVisible=""true"" TextOrientation=""Horizontal"" TypeNameSerializable=""SideBySideBarSeriesLabel"" /> </SeriesTemplate> </Chart> </ChartXmlSerializer>"
      });

      return retColl;
    }

    #region IEditControl Members
    /// <summary>
    /// Handlers are discarded, so subscribers to StatusChanged are never called.
    /// </summary>
    public event System.EventHandler StatusChanged
    {
      add { }
      remove { }
    }
    public bool CanCut
    {
      get
      {
        return false;
      }
    }

    public bool CanCopy
    {
      get
      {
        return false;
      }
    }

    public bool CanPaste
    {
      get
      {
        return false;
      }
    }

    public bool CanDelete
    {
      get
      {
        return false;
      }
    }

    public bool CanSaveFile
    {
      get
      {
        return false;

      }
    }

    public bool CanSaveFileAs
    {
      get
      {
        return false;
      }
    }

    public bool CanClose
    {
      get
      {
        return false;

      }
    }

    public bool CanUndo
    {
      get
      {
        return false;

      }
    }

    public bool CanRedo
    {
      get
      {
        return false;
      }
    }

    public bool CanFind
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Refresh is the only edit action this control reports as available; the other flags are fixed
    /// at false.
    /// </summary>
    public bool CanRefresh
    {
      get
      {
        return true;
      }
    }

    public bool CanSelectAll
    {
      get
      {
        return false;
      }
    }

    public bool CanPrint
    {
      get
      {
        return false;
      }
    }

    public bool CanRename
    {
      get
      {
        return false;
      }
    }

    public bool IsModified
    {
      get
      {
        return false;
      }
    }

    public bool Passthrough
    {
      get
      {
        return false;
      }
    }

    public string FilterForSave
    {
      get
      {
        return string.Empty;
      }
    }

    public string FileName
    {
      get
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Status is fixed, so there is nothing to update.
    /// </summary>
    public void UpdateStatus()
    {
    }

    public void DoCut()
    { }

    public void DoCopy()
    { }

    public void DoPaste()
    { }

    public void DoDelete()
    { }

    public void DoRename()
    { }

    public void DoFileSave(string file)
    { }

    public void DoFileSaveAs(string file)
    { }

    public void DoUndo()
    { }

    public void DoRedo()
    { }

    public void DoFind()
    {
    }

    public void DoFindNext()
    { }

    /// <summary>
    /// Reloads the process list once, with the same call the monitor uses on each tick.
    /// </summary>
    public void DoRefresh()
    {
      SessionBrowserActionHandler.Refresh_ProcessList(this, this.Connection, this.DbConnection);
    }

    public void DoSelectAll()
    { }
    #endregion

    #region Printing Members

    /// <summary>
    /// Printing is not supported: both print calls do nothing.
    /// </summary>
    public void DoPrint(bool prompt)
    {
    }

    public void DoPrintPreview()
    {
    }

    /// <summary>
    /// No print document exists, so callers get null.
    /// </summary>
    public PrintDocument GetPrintDocument()
    {
      return null;
    }


    #endregion

    #region IEditControlOpen Members

    /// <summary>
    /// This control opens no files.
    /// </summary>
    public void DoFileOpen(string file)
    {
      // No-Op
    }

    #endregion
  }
}
