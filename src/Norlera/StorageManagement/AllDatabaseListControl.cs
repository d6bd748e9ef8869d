/*
 * Shows every database on a connection as a two-level tree, with one summary node per database and
 * its files as child nodes, filled from a cached capacity source that may load in the background.
 * StartReload saves the focused record, its expansion state and the column sorting, hides the tree
 * behind a wait label and subscribes to the source's Updated event. EndReload then builds the tree
 * once per reload and restores focus and sorting. Focus changes load a per-database properties
 * source into a collapsible chart panel unless the user has collapsed it. A name filter, a context
 * menu and a "Send to Objects" item act on the tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Util;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.TreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.SqlServer.Trl.Databases;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Controls;
using Quest.Toad.Trl;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    /// <summary>
    /// The edit-control interfaces are implemented as no-ops, with every Can* property returning
    /// false, so only loading, refresh, print and connection handling do real work.
    /// </summary>
    public class AllDatabaseListControl : BaseControlWithToolBar, Quest.Toad.Gui.IEditControl, Quest.Toad.Gui.IEditControlOpen, Quest.Toad.Norlera.IChangeConnection, IPageControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panel0;
        private Quest.Toad.TreeList.ToadTreeList treeListDatabases;
        private DevExpress.XtraEditors.LabelControl labelWait;
        private NJFLib.Controls.CollapsibleSplitter collapsibleSplitter;
        private DevExpress.XtraEditors.PanelControl panelChart;
        private Quest.Toad.Norlera.BaseNorleraChartControl baseNorleraChartControl;
        private TreeListColumn gcdbName;
        private TreeListColumn gcFileType;
        private TreeListColumn gcFilegroupName;
        private TreeListColumn gcSize;
        private TreeListColumn gcFileName;
        private TreeListColumn gcIncrementBy;
        private TreeListColumn gcMaxSize;
        private PopupMenu popupMenu;

        /// <summary>
        /// Guards EndReload so the tree is built only once per StartReload, because both the
        /// cached-rows path and the Updated event can reach EndReload.
        /// </summary>
        bool _dataLoaded = false;
        /// <summary>
        /// Capacity source for the current connection, fetched again on every StartReload.
        /// </summary>
        DatabaseCapacityTrl _databaseCapacityTrl;
        // Tru to get database capacity for 9.0-9.5 version is failed - it try to get using master..databasexml
        // but is it doesn't present in some version of database, then call trl.FetchException method
        private bool _databaseCapacityTrlFailed = false;
        
        /// <summary>
        /// File-level records from the capacity source, in the order returned; EndReload groups
        /// them by DatabaseName.
        /// </summary>
        List<AllDatabasesRecord> _data;
        /// <summary>
        /// The record focused before a reload. FindNode matches it against the rebuilt records by
        /// field values, not by reference.
        /// </summary>
        AllDatabasesRecord _savedRecord;
        /// <summary>
        /// Whether the focused node was expanded before the reload; it is true when nothing was
        /// focused.
        /// </summary>
        bool _saveRecordExpanded;
        /// <summary>
        /// Per-column sort state saved in StartReload and applied again in RestoreCurrentRecord
        /// after the nodes are rebuilt.
        /// </summary>
        List<StorageManagementSort> _sortInfoList = new List<StorageManagementSort>();
        /// <summary>
        /// Result slot for the recursive FindNode search; null means not found yet, and the search
        /// stops as soon as it is set.
        /// </summary>
        TreeListNode _foundedNode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// panel0 holds the tree, the splitter, the chart panel and the wait label. Each column's
        /// FieldName names a record property, and the splitter's ControlToHide is the chart panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllDatabaseListControl));
            this.panel0 = new DevExpress.XtraEditors.PanelControl();
            this.treeListDatabases = new Quest.Toad.TreeList.ToadTreeList();
            this.gcdbName = new TreeListColumn();
            this.gcFileType = new TreeListColumn();
            this.gcFilegroupName = new TreeListColumn();
            this.gcSize = new TreeListColumn();
            this.gcIncrementBy = new TreeListColumn();
            this.gcMaxSize = new TreeListColumn();
            this.gcFileName = new TreeListColumn();
            this.popupMenu = new PopupMenu(this.components);
            this.collapsibleSplitter = new NJFLib.Controls.CollapsibleSplitter();
            this.panelChart = new DevExpress.XtraEditors.PanelControl();
            this.baseNorleraChartControl = new Quest.Toad.Norlera.BaseNorleraChartControl();
            this.labelWait = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panel0)).BeginInit();
            this.panel0.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListDatabases)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelChart)).BeginInit();
            this.panelChart.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel0
            // 
            this.panel0.BorderStyle = BorderStyles.NoBorder;
            this.panel0.Controls.Add(this.treeListDatabases);
            this.panel0.Controls.Add(this.collapsibleSplitter);
            this.panel0.Controls.Add(this.panelChart);
            this.panel0.Controls.Add(this.labelWait);
            resources.ApplyResources(this.panel0, "panel0");
            this.helpTopicProvider.SetHelpFile(this.panel0, "");
            this.helpTopicProvider.SetHelpTopic(this.panel0, "");
            this.panel0.Name = "panel0";
            // 
            // treeListDatabases
            // 
            this.treeListDatabases.Columns.AddRange(new TreeListColumn[] {
                this.gcdbName,
                this.gcFileType,
                this.gcFilegroupName,
                this.gcSize,
                this.gcIncrementBy,
                this.gcMaxSize,
                this.gcFileName});
            this.treeListDatabases.CustomPopupMenu = this.popupMenu;
            resources.ApplyResources(this.treeListDatabases, "treeListDatabases");
            this.helpTopicProvider.SetHelpFile(this.treeListDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.treeListDatabases, "");
            this.treeListDatabases.Name = "treeListDatabases";
            this.treeListDatabases.OptionsBehavior.AllowIncrementalSearch = true;
            this.treeListDatabases.OptionsBehavior.AutoNodeHeight = false;
            this.treeListDatabases.OptionsBehavior.EnableFiltering = true;
            this.treeListDatabases.OptionsBehavior.PopulateServiceColumns = true;
            this.treeListDatabases.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeListDatabases.OptionsView.AutoWidth = false;
            this.treeListDatabases.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            // 
            // gcdbName
            // 
            resources.ApplyResources(this.gcdbName, "gcdbName");
            this.gcdbName.FieldName = "DatabaseNameBrowsable";
            this.gcdbName.Name = "gcdbName";
            this.gcdbName.OptionsColumn.AllowEdit = false;
            this.gcdbName.OptionsColumn.AllowMove = false;
            this.gcdbName.OptionsColumn.ReadOnly = true;
            // 
            // gcFileType
            // 
            resources.ApplyResources(this.gcFileType, "gcFileType");
            this.gcFileType.FieldName = "FileTypeStringBrowsable";
            this.gcFileType.Name = "gcFileType";
            this.gcFileType.OptionsColumn.AllowEdit = false;
            this.gcFileType.OptionsColumn.AllowMove = false;
            this.gcFileType.OptionsColumn.ReadOnly = true;
            // 
            // gcFilegroupName
            // 
            resources.ApplyResources(this.gcFilegroupName, "gcFilegroupName");
            this.gcFilegroupName.FieldName = "FilegroupNameBrowsable";
            this.gcFilegroupName.Name = "gcFilegroupName";
            this.gcFilegroupName.OptionsColumn.AllowEdit = false;
            this.gcFilegroupName.OptionsColumn.AllowMove = false;
            this.gcFilegroupName.OptionsColumn.ReadOnly = true;
            // 
            // gcSize
            // 
            resources.ApplyResources(this.gcSize, "gcSize");
            this.gcSize.FieldName = "SizeInt";
            this.gcSize.Name = "gcSize";
            this.gcSize.OptionsColumn.AllowEdit = false;
            this.gcSize.OptionsColumn.AllowMove = false;
            this.gcSize.OptionsColumn.ReadOnly = true;
            // 
            // gcIncrementBy
            // 
            resources.ApplyResources(this.gcIncrementBy, "gcIncrementBy");
            this.gcIncrementBy.FieldName = "Growth";
            this.gcIncrementBy.Name = "gcIncrementBy";
            this.gcIncrementBy.OptionsColumn.AllowEdit = false;
            this.gcIncrementBy.OptionsColumn.AllowMove = false;
            this.gcIncrementBy.OptionsColumn.ReadOnly = true;
            // 
            // gcMaxSize
            // 
            resources.ApplyResources(this.gcMaxSize, "gcMaxSize");
            this.gcMaxSize.FieldName = "MaxSize";
            this.gcMaxSize.Name = "gcMaxSize";
            this.gcMaxSize.OptionsColumn.AllowEdit = false;
            this.gcMaxSize.OptionsColumn.AllowMove = false;
            this.gcMaxSize.OptionsColumn.ReadOnly = true;
            // 
            // gcFileName
            // 
            resources.ApplyResources(this.gcFileName, "gcFileName");
            this.gcFileName.FieldName = "FileNameBrowsable";
            this.gcFileName.Name = "gcFileName";
            this.gcFileName.OptionsColumn.AllowMove = false;
            this.gcFileName.OptionsColumn.ReadOnly = true;
            // 
            // popupMenu
            // 
            this.popupMenu.Name = "popupMenu";
            // 
            // collapsibleSplitter
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = Border3DStyle.Flat;
            this.collapsibleSplitter.ControlToHide = this.panelChart;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            // 
            // panelChart
            // 
            this.panelChart.BorderStyle = BorderStyles.NoBorder;
            this.panelChart.Controls.Add(this.baseNorleraChartControl);
            resources.ApplyResources(this.panelChart, "panelChart");
            this.helpTopicProvider.SetHelpFile(this.panelChart, "");
            this.helpTopicProvider.SetHelpTopic(this.panelChart, "");
            this.panelChart.Name = "panelChart";
            // 
            // baseNorleraChartControl
            // 
            this.baseNorleraChartControl.Connection = null;
            resources.ApplyResources(this.baseNorleraChartControl, "baseNorleraChartControl");
            this.helpTopicProvider.SetHelpFile(this.baseNorleraChartControl, "");
            this.helpTopicProvider.SetHelpTopic(this.baseNorleraChartControl, "");
            this.baseNorleraChartControl.InvocationPoint = null;
            this.baseNorleraChartControl.Name = "baseNorleraChartControl";
            this.baseNorleraChartControl.Trl = null;
            // 
            // labelWait
            // 
            this.labelWait.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            this.labelWait.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            resources.ApplyResources(this.labelWait, "labelWait");
            this.helpTopicProvider.SetHelpFile(this.labelWait, "");
            this.helpTopicProvider.SetHelpTopic(this.labelWait, "");
            this.labelWait.Name = "labelWait";
            // 
            // AllDatabaseListControl
            // 
            this.Controls.Add(this.panel0);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "AllDatabaseListControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.panel0)).EndInit();
            this.panel0.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListDatabases)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelChart)).EndInit();
            this.panelChart.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public AllDatabaseListControl() 
        {
            InitializeComponent();
            treeListDatabases.SelectImageList = GlobalImageListManager.ImageList;
            // The only filter condition is a Like condition on the database-name column.
            // FIlterTextChanged and TreeListDatabases_FilterNode both address it as
            // FilterConditions[0], so it must stay first.
            treeListDatabases.FilterConditions.Add(new DevExpress.XtraTreeList.FilterCondition(DevExpress.XtraTreeList.FilterConditionEnum.Like, gcdbName, string.Empty));
            treeListDatabases.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(TreeListDatabases_FocusedNodeChanged);
            treeListDatabases.FilterNode += new DevExpress.XtraTreeList.FilterNodeEventHandler(TreeListDatabases_FilterNode);
            // The splitter starts collapsed. SplitterStateToggled is subscribed only afterwards,
            // so this initial collapse cannot set splitterHided through that handler.
            collapsibleSplitter.Collapse();
            collapsibleSplitter.SplitterStateToggled += new EventHandler(CollapsibleSplitter_SplitterStateToggled);
            popupMenu.Manager = this.barManager;
            treeListDatabases.CustomPopupMenu = popupMenu;
            popupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(PopupMenu_BeforePopup);
            // The one fixed menu item; clicking it raises ObjectSended with the focused record's
            // database name.
            BarItem btnSendToObjects = new BarButtonItem(this.barManager, Global.GetString(GetType(), "Send to Objects"));
            btnSendToObjects.ItemClick += new ItemClickEventHandler(barbtnSendToObjects_ItemClick);
            popupMenu.AddItem(btnSendToObjects);
            helpTopicProvider.SetHelpFile(this, "Ts20.chm");
            helpTopicProvider.SetHelpTopic(this, "Databases\\Shrink_Databases.htm");
        }

        #region INorlera
        /// <summary>
        /// Stores the connection and starts a non-refresh load, so rows already cached by the
        /// capacity source are shown without a new fetch.
        /// </summary>
        public void Init(Quest.Toad.Db.IConnection connection)
        {
            _connection = connection;
            StartReload(false); //first-loading not need to refresh
        }
        #endregion

        #region IEditControl
        /// <summary>
        /// All editing commands are disabled; the matching Do* methods below do nothing.
        /// </summary>
        public bool CanCut { get { return false; } }
        public bool CanCopy { get { return false; } }
        public bool CanPaste { get { return false; } }
        public bool CanDelete { get { return false; } }
        public bool CanSaveFile { get { return false; } }
        public bool CanSaveFileAs { get { return false; } }
        public bool CanClose { get { return false; } }
        public bool CanUndo { get { return false; } }
        public bool CanRedo { get { return false; } }
        public bool CanFind { get { return false; } }
        public bool CanSelectAll { get { return false; } }
        public bool CanPrint { get { return false; } }
        public bool CanRename { get { return false; } }

        public bool IsModified { get { return false; } }
        public void UpdateStatus() { }

        public void DoCut() { }
        public void DoCopy() { }
        public void DoPaste() { }
        public void DoDelete() { }
        public void DoRename() { }

        public bool Passthrough { get { return false; } }
        public string FilterForSave { get { return string.Empty; } }
        public string FileName { get { return string.Empty; } }
        public void DoFileSave(string file) { }
        public void DoFileSaveAs(string file) { }
        public void DoFileOpen(string file) { }

        /// <summary>
        /// StatusChanged is never raised, and handlers added to it are discarded.
        /// </summary>
        event EventHandler Quest.Toad.Gui.IEditControl.StatusChanged
        {
            add { }
            remove { }
        }

        public void DoUndo() { }
        public void DoRedo() { }
        public void DoFind() { }
        public void DoFindNext() { }
        public void DoSelectAll() { }
        public void DoPrint(bool prompt) { }
        public void DoPrintPreview() { }
        public System.Drawing.Printing.PrintDocument GetPrintDocument() { return null; }
        #endregion

        #region IChangeConnection
        /// <summary>
        /// Rejects major version 8 or lower first and Azure second, so an old server always gets
        /// the version message. When withShowErrorMessage is true, an OK-only dialog titled with
        /// the Name of DatabaseCMTrl.GetTrl(connection) explains why. For example, Version.Major 8
        /// returns false with the "2000 and earlier" text, while Major 11 on Azure returns false
        /// with the Azure text.
        /// </summary>
        public bool TestAcceptabilityConnection(Quest.Toad.Db.IConnection connection, bool withShowErrorMessage)
        {
            bool isAcceptable = true;
            if (connection.Version.Major <= 8)
            {
                isAcceptable = false;
                if (withShowErrorMessage)
                {
                    DatabaseCMTrl allDbTrl = DatabaseCMTrl.GetTrl(connection);
                    ConfirmationForm.Show(ConfirmationButtons.OK,
                        System.Drawing.SystemIcons.Exclamation,
                        allDbTrl.Name,
                        Global.GetString(typeof(AllDatabaseListControl), "SQL Server 2000 and earlier are not supported."));
                }
            }
            else if (Quest.Toad.SqlServer.Common.Utils.IsAzure(connection))
            {
                isAcceptable = false;
                if (withShowErrorMessage)
                {
                    DatabaseCMTrl allDbTrl = DatabaseCMTrl.GetTrl(connection);
                    ConfirmationForm.Show(ConfirmationButtons.OK,
                        System.Drawing.SystemIcons.Exclamation,
                        allDbTrl.Name,
                        Global.GetString(typeof(AllDatabaseListControl), "Azure Server is not supported."));
                }
            }

            return isAcceptable;
        }
        #endregion

        /// <summary>
        /// когда связь БД устанавливается после создания контрола. Прервать перезагрузку предыдущей связи
        /// </summary>
        public Quest.Toad.Db.IConnection Connection
        {
            get
            {
                if (_connection != null)
                {
                    return _connection as Quest.Toad.Db.IConnection;
                }
                return null;
            }
            set 
            {
                // Silently ignores null, versions below 9 and Azure, the same cases
                // TestAcceptabilityConnection rejects. Otherwise it detaches from the previous
                // capacity source and cancels its adapter, so a late Updated from the old
                // connection cannot call EndReload, and then starts loading through Init.
                if (value != null && value.Version.Major >= 9 && !Quest.Toad.SqlServer.Common.Utils.IsAzure(value))
                {
                    if (_databaseCapacityTrl != null)
                        _databaseCapacityTrl.Updated -= _databaseCapacityTrl_Updated;
                    if (_databaseCapacityTrl != null && _databaseCapacityTrl.Adapter != null)
                        _databaseCapacityTrl.Adapter.Cancel();
                    Init(value);
                }
            }
        }
        
        /// <summary>
        /// EndReload calls GetDatabaseImageIndex on this for every database node, so it is expected
        /// to be set before capacity data arrives.
        /// </summary>
        MainStorageManagementControl _mainControl;
        /// <summary>
        /// Some storage managment plugin has plans for optimization - create children controls only if parent has control tab = storagemanagment
        /// </summary>
        public MainStorageManagementControl StorageManagementContainer
        {
            get { return _mainControl; }
            set { _mainControl = value; }
        }

        /// <summary>
        /// Начать перезагрузку tr-функций и обновления данных 
        /// </summary>
        /// <param name="refresh"></param>
        public void StartReload(bool refresh) 
        {
            // Focus, expansion and sort must be captured here, before the nodes are cleared below,
            // because CurrentRecord reads the focused node's Tag.
            _savedRecord = CurrentRecord;
            if (treeListDatabases != null && treeListDatabases.FocusedNode != null)
                _saveRecordExpanded = treeListDatabases.FocusedNode.Expanded;
            else
                _saveRecordExpanded = true;
            
            // Saves one entry per column, holding its FieldName, SortIndex and SortOrder.
            _sortInfoList.Clear();
            if (treeListDatabases != null)
            {
                StorageManagementSort sortInfo;
                foreach (TreeListColumn column in treeListDatabases.Columns)
                {
                    sortInfo = new StorageManagementSort();
                    sortInfo.FieldName = column.FieldName;
                    sortInfo.SortIndex = column.SortIndex;
                    sortInfo.SortOrder = column.SortOrder;
                    _sortInfoList.Add(sortInfo);
                }
            }

            WaitingForRefresh = false;
            // Shows the wait label and hides and disables the tree until EndReload calls
            // EnableAll(true).
            EnableAll(false);
            // Clearing the flag lets the next EndReload rebuild the tree.
            _dataLoaded = false;

            treeListDatabases.DataSource = null;
            treeListDatabases.Nodes.Clear();

            _databaseCapacityTrl = DatabaseCapacityTrl.GetTrl(_connection);
            // The cache is invalidated on an explicit refresh, or when the previous fetch raised
            // FetchException, so a failed fetch is retried instead of reusing what was cached.
            if (refresh || _databaseCapacityTrlFailed)
            {
                _databaseCapacityTrlFailed = false;
                _databaseCapacityTrl.InvalidateCache();
            }

            // 1. на случай отдельного обновления функции
            _databaseCapacityTrl.BackgroundProcessing = true;
            // Updated leads to EndReload when the background fetch finishes; EndReload removes
            // this subscription again.
            _databaseCapacityTrl.Updated += new EventHandler(_databaseCapacityTrl_Updated);
            _databaseCapacityTrl.FetchException += DatabaseCapacityTrlOnFetchException;

            // 2. из кэш-данных либо, если данные только закэшировались
            if (_databaseCapacityTrl.FastTable.Rows.Count > 0)
                EndReload();

            // Set as soon as a load has started, even while the data is still being fetched.
            Initialized = true;
        }

        /// <summary>
        /// Only records the failure. The next StartReload sees the flag, invalidates the cache and
        /// clears it.
        /// </summary>
        private void DatabaseCapacityTrlOnFetchException(object sender, FetchExceptionArgs args)
        {
            _databaseCapacityTrlFailed = true;
        }

        /// <summary>
        /// Ignored when the control has no window handle or is disposed, so a late background
        /// notification does not touch controls.
        /// </summary>
        void _databaseCapacityTrl_Updated(object sender, EventArgs e)
        {
            if (IsHandleCreated && !IsDisposed) // лишняя проверка
                EndReload();
        }

        /// <summary>
        /// The wait label fills the panel and is always in the opposite visibility state to the
        /// tree; toolbar items follow the same enable flag.
        /// </summary>
        void EnableAll(bool enable)
        {
            labelWait.Dock = DockStyle.Fill;
            labelWait.Visible = !enable;
            treeListDatabases.Visible = enable;
            treeListDatabases.Enabled = enable;

            EnableBarItems(enable);
        }

        /// <summary>
        /// Завершить перезагрузку
        /// EndReload вырываем из StartReload, 
        /// потому что это событие может вызываться не только после перезагрузки данных,
        /// но и для простого восстановления данных из кэша,
        /// так как перезагрузки не было, то восстанавливать выделение в дереве не след
        /// </summary>
        void EndReload()
        {
            // Unsubscribing first means further Updated events from this source do nothing until
            // the next StartReload subscribes again.
            _databaseCapacityTrl.Updated -= _databaseCapacityTrl_Updated;

            if (_dataLoaded)
                return;
            _dataLoaded = true;

            _data = _databaseCapacityTrl.GetCapacityList();

            treeListDatabases.Nodes.Clear();
            // Maps each DatabaseName to its top-level node. The first record of a database creates
            // the summary node, and later records are appended under it.
            Dictionary<string, TreeListNode> databases = new Dictionary<string, TreeListNode>();
            treeListDatabases.BeginUnboundLoad();
            TreeListNode databaseNode, fileNode;

            // Example: records (A, data, 100), (A, log, 20) and (B, data, 50) give node A with two
            // children and node B with one.
            foreach (AllDatabasesRecord record in _data)
            {
                if (databases.ContainsKey(record.DatabaseName))
                {
                    databaseNode = databases[record.DatabaseName];
                    fileNode = treeListDatabases.AppendNode(GetColumnsArray(record), databaseNode);
                    fileNode.Tag = record;
                    SetNodeImages(fileNode, record);
                    continue;
                }
                // Summary record: FileType -1 marks a non-file node and the file fields are empty.
                // SizeInt is the sum over every record of that database, and CountFiles is their
                // number, so A above gets 120 and 2.
                AllDatabasesRecord databaseRec = new AllDatabasesRecord();
                databaseRec.DatabaseName = record.DatabaseName;
                databaseRec.FileType = -1;
                databaseRec.LogicalFileName = string.Empty;
                databaseRec.FileName = string.Empty;
                databaseRec.FilegroupName = string.Empty;
                databaseRec.CountFiles = 0;
                foreach(AllDatabasesRecord rec in _data.FindAll(item => item.DatabaseName == record.DatabaseName))
                {
                    databaseRec.SizeInt += rec.SizeInt;
                    databaseRec.CountFiles++;
                }
                // The display string is built from the summed size, because the summary record has
                // no Size of its own.
                databaseRec.Size = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.IntToStringWithKB_MB_GB(databaseRec.SizeInt);

                databaseNode = treeListDatabases.AppendNode(GetColumnsArray(databaseRec), null);
                databaseNode.Tag = databaseRec;
                // Database nodes take their icon from the main control, while file nodes use the
                // record's FileTypeImageIndex.
                SetNodeImages(databaseNode, _mainControl.GetDatabaseImageIndex(databaseRec.DatabaseName));

                databases.Add(record.DatabaseName, databaseNode);

                fileNode = treeListDatabases.AppendNode(GetColumnsArray(record), databaseNode);
                fileNode.Tag = record;
                SetNodeImages(fileNode, record);
            }

            treeListDatabases.EndUnboundLoad(); //end unbound mode

            // Runs after EndUnboundLoad so FindNode searches the complete tree.
            RestoreCurrentRecord();

            // Завершить загрузку
            treeListDatabases.CustomDrawNodeCell -= new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(treeListDatabases_CustomDrawNodeCell);
            // Remove-then-add keeps exactly one CustomDrawNodeCell subscription however many times
            // the tree is reloaded.
            treeListDatabases.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(treeListDatabases_CustomDrawNodeCell);
            EnableAll(true); // сделать доступным всё

            // Calls the focus handler directly so the chart panel matches the restored focus, even
            // when no focus-change event fires.
            TreeListDatabases_FocusedNodeChanged(null, new DevExpress.XtraTreeList.FocusedNodeChangedEventArgs(null, treeListDatabases.FocusedNode));
        }

        /// <summary>
        /// Focuses the node whose record equals _savedRecord on database, filegroup, file name,
        /// file type and logical name. A saved summary node matches the rebuilt one because its
        /// file fields are empty and its type is -1. The node is expanded only if it has children
        /// and was expanded before, and the sort is applied again only if some saved column had a
        /// sort order.
        /// </summary>
        void RestoreCurrentRecord()
        {
            if (_savedRecord != null && treeListDatabases != null && treeListDatabases.Nodes != null && treeListDatabases.Nodes.Count > 0)
            {
                _foundedNode = null;
                foreach (TreeListNode node in treeListDatabases.Nodes)
                {
                    FindNode(node);
                    if (_foundedNode != null)
                        break;
                }
                if (_foundedNode != null)
                {
                    treeListDatabases.FocusedNode = _foundedNode;
                    if (_foundedNode.Nodes != null && _foundedNode.Nodes.Count > 0 && _saveRecordExpanded)
                        _foundedNode.Expanded = true;
                }

                bool sorted = false;
                if (_sortInfoList != null)
                {
                    foreach(StorageManagementSort sortInfo in _sortInfoList)
                        if (sortInfo.SortOrder != SortOrder.None)
                        {
                            sorted = true;
                            break;
                        }
                }

                if (sorted)
                {
                    treeListDatabases.BeginSort();
                    TreeListColumn cur;
                    foreach (StorageManagementSort sortInfo in _sortInfoList)
                    {
                        // Columns are looked up by the FieldName saved in StartReload.
                        cur = treeListDatabases.Columns[sortInfo.FieldName];
                        cur.SortOrder = sortInfo.SortOrder;
                        cur.SortIndex = sortInfo.SortIndex;
                    }
                    treeListDatabases.EndSort();
                }
            }
        }

        /// <summary>
        /// Depth-first search that sets _foundedNode and stops once it is set. A node without an
        /// AllDatabasesRecord Tag is skipped together with its children.
        /// </summary>
        void FindNode(TreeListNode node)
        {
            if (_foundedNode != null)
                return;

            AllDatabasesRecord record = node.Tag as AllDatabasesRecord;
            if (record == null)
                return;

            if (record.DatabaseName == _savedRecord.DatabaseName &&
                record.FilegroupName == _savedRecord.FilegroupName &&
                record.FileName == _savedRecord.FileName &&
                record.FileType == _savedRecord.FileType &&
                record.LogicalFileName == _savedRecord.LogicalFileName)
            {
                _foundedNode = node;
                return;
            }

            if (node.Nodes != null && node.Nodes.Count > 0)
            {
                foreach (TreeListNode child in node.Nodes)
                {
                    FindNode(child);
                    if (_foundedNode != null)
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces only the displayed text. The size column shows the formatted Size string
        /// instead of the bound SizeInt. On file nodes the max-size column shows "Fixed" for 0,
        /// "Unlimited" for negative values and a formatted size otherwise, and it is blank on
        /// database nodes.
        /// </summary>
        void treeListDatabases_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            AllDatabasesRecord record = e.Node.Tag as AllDatabasesRecord;
            if (record == null)
                return;
            if (e.Column == gcSize)
            { 
                e.CellText = record.Size;
                return;
            }
            if (e.Column == gcMaxSize)
            {
                if (e.Node.Level != 0)
                {
                    if (record.MaxSizeInt == 0)
                    {
                        e.CellText = Global.GetString(typeof(AllDatabaseListControl), "Fixed");
                        return;
                    }
                    if (record.MaxSizeInt < 0)
                    {
                        e.CellText = Global.GetString(typeof(AllDatabaseListControl), "Unlimited");
                        return;
                    }
                    e.CellText = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.IntToStringWithKB_MB_GB(record.MaxSizeInt);
                    return;
                }
                e.CellText = string.Empty;
                return;
            }
            // For file types other than 0, 1, 2 and 4, such as -1 on summary nodes, the filegroup
            // cell shows the file count, for example "(Count = 2)".
            if (e.Column == gcFilegroupName && record != null)
            { 
                int fileType = record.FileType;
                if (fileType != 0 && fileType != 1 && fileType != 2 && fileType != 4)
                    e.CellText = string.Format("(Count = {0})", record.CountFiles);
            }
        }

        /// <summary>
        /// True when the chart panel was hidden through the splitter toggle; the focus handler then
        /// leaves the chart untouched.
        /// </summary>
        bool splitterHided = false;

        /// <summary>
        /// Uses the focused node's database record, taken from the parent for a file node. For a
        /// database with a positive summed size it loads that database's properties source into the
        /// chart; otherwise it hides the chart and splitter.
        /// </summary>
        void TreeListDatabases_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            if (splitterHided) // если скрыто по требованию пользователя - не нужно показывать вновь
                return;
            // Detached while this code changes visibility and reattached afterwards, so
            // splitterHided reflects only toggles made outside this path.
            collapsibleSplitter.SplitterStateToggled -= CollapsibleSplitter_SplitterStateToggled;
            if (e.Node != null && e.Node.Visible)
            {
                AllDatabasesRecord record = null;
                if (e.Node.Level != 0)
                    record = e.Node.ParentNode.Tag as AllDatabasesRecord;
                else
                    record = e.Node.Tag as AllDatabasesRecord;
                if (record != null && record.SizeInt > 0)
                {
                    // The properties source is addressed by the database's location plus
                    // "/PROPERTIES".
                    DatabasePropertiesTrl dbPropTrl = new DatabasePropertiesTrl(DatabaseTrl.GetDatabaseTrlLocation(Connection, record.DatabaseName) + "/PROPERTIES", Connection);
                    dbPropTrl.BackgroundProcessing = true;
                    // When the source is not processing and already has columns, the cached data
                    // is shown immediately; otherwise the chart is set when Updated fires.
                    if (!dbPropTrl.Processing) // data is in chche
                    {
                        if (dbPropTrl.FastTable.Columns.Count > 0)  // and data filling
                        {
                            SetCharControlTrl(dbPropTrl);
                            return;
                        }
                    }
                    // data isn't in cache and don't be filling
                    dbPropTrl.Updated += new EventHandler(DatabaseProperties_Updated);
                    return;
                }
            }
            collapsibleSplitter.Visible = panelChart.Visible = (false); // hide chart control
            collapsibleSplitter.SplitterStateToggled += new EventHandler(CollapsibleSplitter_SplitterStateToggled);
        }

        void SetCharControlTrl(DatabasePropertiesTrl dbPropTrl)
        {
            collapsibleSplitter.Visible = panelChart.Visible = (true);
            baseNorleraChartControl.Trl = dbPropTrl;
            collapsibleSplitter.SplitterStateToggled += new EventHandler(CollapsibleSplitter_SplitterStateToggled);
        }

        /// <summary>
        /// Applies the result only if the source's schema still equals the focused record's
        /// database, so a late result for a previously focused database is dropped.
        /// </summary>
        void DatabaseProperties_Updated(object sender, EventArgs args)
        {
            if (IsHandleCreated && !IsDisposed && !Disposing)
            {
                DatabasePropertiesTrl dbPropTrl = sender as DatabasePropertiesTrl;
                if (dbPropTrl != null && CurrentRecord != null && dbPropTrl.Parser.Schema == CurrentRecord.DatabaseName)
                    SetCharControlTrl(dbPropTrl);
            }
        }

        void CollapsibleSplitter_SplitterStateToggled(object sender, EventArgs e)
        {
            // A hidden chart panel after a toggle means the user collapsed it.
            splitterHided = !panelChart.Visible;
        }

        /// <summary>
        /// Uses the same index for the normal, selected and state images.
        /// </summary>
        static void SetNodeImages(TreeListNode node, AllDatabasesRecord record)
        {
            node.ImageIndex = record.FileTypeImageIndex;
            node.SelectImageIndex = record.FileTypeImageIndex;
            node.StateImageIndex = record.FileTypeImageIndex;
        }

        static void SetNodeImages(TreeListNode node, int imageIndex)
        {
            node.ImageIndex = imageIndex;
            node.SelectImageIndex = imageIndex;
            node.StateImageIndex = imageIndex;
        }

        /// <summary>
        /// For a database node this is the summary record; for a file node it is the file record.
        /// </summary>
        AllDatabasesRecord CurrentRecord
        {
            get
            {
                if (treeListDatabases != null && treeListDatabases.FocusedNode != null)
                    return treeListDatabases.FocusedNode.Tag as AllDatabasesRecord;
                return null;
            }
        }
        
        /// <summary>
        /// Values are positional and must follow the column order set in InitializeComponent. The
        /// raw SizeInt and MaxSizeInt are stored, and treeListDatabases_CustomDrawNodeCell formats
        /// them for display.
        /// </summary>
        static object[] GetColumnsArray(AllDatabasesRecord record)
        {
            return new object[] 
            { 
                record.DatabaseNameBrowsable, 
                record.FileTypeStringBrowsable, 
                record.FilegroupNameBrowsable, 
                record.SizeInt, 
                record.Growth, 
                record.MaxSizeInt, 
                record.FileNameBrowsable
            };
        }

        protected override string GetSelectedDatabase()
        {
            if (CurrentRecord != null)
                return CurrentRecord.DatabaseName;
            return string.Empty;
        }

        /// <summary>
        /// For a database node this returns the summary record's empty LogicalFileName.
        /// </summary>
        protected override string GetSelectedFileName()
        {
            if (CurrentRecord != null)
                return CurrentRecord.LogicalFileName;
            return string.Empty;
        }

        /// <summary>
        /// Returns -1 when nothing is focused, the same value that database summary nodes carry.
        /// </summary>
        protected override int GetSelectedFileType()
        {
            if (CurrentRecord != null)
                return CurrentRecord.FileType;
            return -1;
        }

        /// <summary>
        /// Updates the single filter condition, then runs the focus handler again so the chart
        /// follows whatever node is now focused.
        /// </summary>
        protected override void FIlterTextChanged(string filterValue)
        {
            treeListDatabases.FilterConditions[0].Value1 = filterValue;
            TreeListDatabases_FocusedNodeChanged(null, new DevExpress.XtraTreeList.FocusedNodeChangedEventArgs(null, treeListDatabases.FocusedNode));
        }

        /// <summary>
        /// Filtering is decided per database. A file node uses its parent's record, so a database
        /// and all its files are shown or hidden together depending on whether the database name
        /// passes the condition.
        /// </summary>
        void TreeListDatabases_FilterNode(object sender, DevExpress.XtraTreeList.FilterNodeEventArgs e)
        {
            TreeListNode parentNode = e.Node;
            if (e.Node.Level != 0)
                parentNode = e.Node.ParentNode;
            AllDatabasesRecord record = parentNode.Tag as AllDatabasesRecord;
            if (record != null)
            {
                parentNode.Visible = treeListDatabases.FilterConditions[0].CheckValue(record.DatabaseName);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The menu opens only on a database node, where actions for that database's DatabaseTrl
        /// are rendered into it; in every other case the popup is cancelled.
        /// </summary>
        void PopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (treeListDatabases.FocusedNode != null && treeListDatabases.FocusedNode.Level == 0)
            {
                AllDatabasesRecord record = treeListDatabases.FocusedNode.Tag as AllDatabasesRecord;
                if (record != null)
                {
                    DatabaseTrl dbTrl = DatabaseTrl.GetDatabaseTrl(Connection, record.DatabaseName);
                    Quest.Toad.Trl.TrlActions.RenderTrls(this, popupMenu, new Quest.Toad.Trl.ITrl[] { dbTrl }, false);
                    return;
                }
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Raised with a database name. For a file node this is the owning database, since file
        /// records carry DatabaseName.
        /// </summary>
        public event Action<string> ObjectSended;

        void barbtnSendToObjects_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (treeListDatabases.FocusedNode != null)
            {
                AllDatabasesRecord record = treeListDatabases.FocusedNode.Tag as AllDatabasesRecord;
                if (record != null && ObjectSended != null)
                    ObjectSended(record.DatabaseName);
            }
        }

        #region IPageControl
        /// <summary>
        /// Invalidates the chart source's cache and reloads with refresh set, which also
        /// invalidates the capacity cache.
        /// </summary>
        public void DoRefresh()
        {
            if (baseNorleraChartControl.Trl != null)
                ((Quest.Toad.Trl.CachedTrl)baseNorleraChartControl.Trl).InvalidateCache();
            StartReload(true);
        }

        public void Print()
        {
            if (treeListDatabases != null)
                treeListDatabases.Print();
        }
        public void ShowPrintPreview()
        {
            if (treeListDatabases != null)
                treeListDatabases.ShowPrintPreview();
        }

        public bool Initialized // здесь значит что не нужно начинать из вне перезагрузку
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Removes only the nodes; _data, the saved record and the load flags are left as they are.
        /// </summary>
        public void Clear()
        {
            treeListDatabases.Nodes.Clear();
        }

        public bool CanRefresh
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// One column's sort state, carried from StartReload to RestoreCurrentRecord.
        /// </summary>
        public struct StorageManagementSort
        {
            public string FieldName;
            public int SortIndex;
            public SortOrder SortOrder;
        }	
    }
}
