/*
 * Runs the dialog that creates, copies (create-like) or modifies a SQL Server index on a table or
 * view, and turns the edits into a script. Initialize works out which tree object the form should
 * edit, and may turn a Modify request into Create. It then builds IndexProperties on a worker, and
 * the completion handler binds that result to the name, type, column, storage, spatial, filter and
 * extended-property controls. The event handlers then keep the shared _indexProperties in step
 * with the controls and regenerate a default index name. GetScript validates the state and emits a
 * database switch, the index script, the extended-property script and change notifications. Nearly
 * every member reads _indexProperties, so the asynchronous load must finish before they are used.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Quest.Toad.Doe.Base;
using Quest.Toad.Doe.Components;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Doe;
using Quest.Toad.ExplainPlan;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Common.Async;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common;
using System.Data;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.ActionManagement;

using Quest.Toad.Exceptions;
using Torritix.Common.Attributes;
using System.Linq;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public class IndexEditBaseForm : SqlServerDoeForm
    {
        #region Instance Data Members

        /// <summary>
        /// Column nodes that were selected when the form opened on columns in Modify mode. After
        /// the properties load they pick the initial index type and are moved into the key-column
        /// grid.
        /// </summary>
        private TrlCollection preSelectedColumnsCollection;
        /// <summary>
        /// Model behind every page. It stays null until the background load in Initialize
        /// completes, and the handlers read it without a null check, so they depend on that load
        /// having finished.
        /// </summary>
        private IndexProperties _indexProperties;
        /// <summary>
        /// Backing value for IndexType. Until the loaded properties assign the real type, it starts
        /// as Nonclustered.
        /// </summary>
        private EnumIndexType _indexType = EnumIndexType.Nonclustered;
        /// <summary>
        /// Set when the parent table or view is a system object. GetScript and
        /// GetScriptToSendToEditor then return an empty ScriptInfo, and SetControlsAsReadOnly
        /// disables editing.
        /// </summary>
        private bool _isParentObjectSystem;
        /// <summary>
        /// One-shot flag for InitializeExtendedProperties. Only its first call does any work; after
        /// that this is false and later calls return at once.
        /// </summary>
        private bool _isFtExtPropertiesSelected = true;
        /// <summary>
        /// Extended-properties page. The constructor creates it in code, so it comes after the
        /// designer pages in Pages.
        /// </summary>
        private ExtendedPropertiesPage pageExtended;
        /// <summary>
        /// Columns offered in the "available" grid. For Create this is every column of the parent;
        /// otherwise it holds only the columns not already used as key or included columns.
        /// </summary>
        private List<IndexColumnProperties> _objectColumns;
        /// <summary>
        /// Cached collation comparison style of the database. None means it has not been fetched
        /// yet, so InitializeExtendedProperties queries it only once.
        /// </summary>
        private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
        /// <summary>
        /// True when Create starts from an index list and the resolved object is neither a table
        /// nor a view. After loading, the column grids are emptied and the container name is
        /// blanked. The completion handler resets it to false.
        /// </summary>
        private bool _noColumnsAndEmptyTableName = false;
        /// <summary>
        /// True while the name box holds text. While set, it stops generateDefaultIndexName from
        /// overwriting a name the user typed.
        /// </summary>
        private bool _indexNameTyped = false;
        /// <summary>
        /// Column names that an explain-plan index suggestion marks as included columns. They are
        /// applied to the include grid after loading.
        /// </summary>
        private List<string> preSelectedIncludedColumns = new List<string>();

        #endregion

        private DoePageControl doePageGeneral;
        private DoePageControl doePageOptions;
        private DBDependentObjectControl indexNameControl;
        private BasePropertyGrid indexOptionsGrid;
        private DoePageControl doePageIncludedColumns;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private IndexColumnsEditControl includeColumnsEditControl;
        private DevExpress.XtraEditors.PanelControl pnlColumnsGrid;
        private IndexColumnsEditControl indexColumnsEditControl;
        private DoePageControl doePageSpatial;
        private BasePropertyGrid indexSpatialGrid;
        private DoePageControl doePageStorage;
        private ObjectStorageControl objectStorageControl;
        private DoePageControl doePageFilter;
        private Quest.Toad.Editor.EditorControl m_editorControl;
        private SqlServerTrlComboBoxEdit trlComboBox_IndexType;
        private IContainer components = null;

        #region Public members


        /// <summary>
        /// The form starts hidden and fully transparent. OnIndexFormLoad shows it once the controls
        /// have been put into their read-only or editable state.
        /// </summary>
        public IndexEditBaseForm()
        {
            Visible = false;
            this.Opacity = 0;

            InitializeComponent();

            // The extended-properties page is added here rather than in the designer, so it
            // becomes the last page and gets its own help topic.
            pageExtended = new ExtendedPropertiesPage();
            this.Controls.Add(pageExtended);

            Pages.Add(pageExtended);

            helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
            helpTopicProvider.SetHelpTopic(pageExtended, "Define_Extended_Properties.htm");

            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
            helpTopicProvider.SetHelpFile(this, "Ts20.chm");
            helpTopicProvider.SetHelpTopic(this, "Tables\\Indexes\\Define_index_properties.htm");

            indexColumnsEditControl.UpDownButtonsVisible = true;

            // Changing the container or the key-column list regenerates the default name. Changing
            // the name only records whether the user typed one.
            indexNameControl.ContainerNameChanged += new EventHandler(indexNameControl_ContainerNameChanged);
            indexNameControl.ObjectNameChanged += new EventHandler(indexNameControl_ObjectNameChanged);
            indexColumnsEditControl.ColumnListChanged += new IndexColumnsEditControl.ChangedEventHandler(indexColumnsEditControl_ColumnListChanged);
        }
        /// <summary>
        /// Событие возникает при согласовании таблицсы как родительского объекта
        /// </summary>
        private void indexNameControl_ContainerNameChanged(object sender, EventArgs e)
        {
            // Changing the parent table or view changes the container part of the generated name,
            // so the name is rebuilt.
            generateDefaultIndexName();
        }
        /// <summary>
        /// Событие возникает при добавлении столбца
        /// </summary>
        private void indexColumnsEditControl_ColumnListChanged(object sender, EventArgs e)
        {
            // The generated name contains the key columns, so any change to the column list
            // rebuilds it.
            generateDefaultIndexName();
        }
        /// <summary>
        /// Обрабатывает событие, наступающее при согласовании имени индекса 
        /// </summary>
        private void indexNameControl_ObjectNameChanged(object sender, EventArgs e)
        {
            // Clearing the name box lets auto-naming take over again. Any non-empty text, typed or
            // pasted, freezes the name.
            if (String.IsNullOrEmpty(indexNameControl.ObjectName))
            {
                _indexNameTyped = false;
            }
            else
            {
                _indexNameTyped = true;
            }
        }
        /// <summary>
        /// Автоматически генерит имя индекса
        /// </summary>
        private void generateDefaultIndexName()
        {
            // Runs only while the user has not typed a name and the index is not being modified,
            // so an existing index name is never replaced.
            if (!_indexNameTyped && ActionType != EnumActionType.Modify)
            {
                StringBuilder columnsList = new StringBuilder(40);
                foreach (IndexColumnProperties columnProps in _indexProperties.IndexColumns.GetColumnsList(EnumIndexColumnType.KeyColumn))
                {
                    columnsList.Append(columnProps.ColumnName).Append("_");
                }
                // The handler is detached while the generated name is assigned. Otherwise the
                // assignment would set _indexNameTyped to true and block later regeneration.
                // Example: with container Orders and key columns CustomerId and OrderDate the
                // result is "idx_<type name>_Orders_CustomerId_OrderDate". With no key columns,
                // TrimEnd removes the trailing separator and the result ends at "_Orders".
                indexNameControl.ObjectNameChanged -= new EventHandler(indexNameControl_ObjectNameChanged);
                indexNameControl.ObjectName = "idx_" + _indexType.GlobalizedName() + "_" + indexNameControl.ContainerName + "_" + columnsList.ToString().TrimEnd('_', ' ');
                indexNameControl.ObjectNameChanged += new EventHandler(indexNameControl_ObjectNameChanged);
            }
        }

        /// <summary>
        /// Fills the index-type combo only once per list. OnTableNameChanged clears the combo's Trl
        /// to force a refill. Clustered and nonclustered are always offered; XML needs major
        /// version 9 or later, spatial needs 10, and columnstore needs 11 on a non-Azure
        /// connection.
        /// </summary>
        private void FillComboBoxIndexType()
        {
            if (trlComboBox_IndexType.Trl != null)
            {
                return;
            }

            var trlCollection = new TrlCollection();
            trlCollection.Add(GetVirtualChildTrl(Trl.Connection, EnumIndexType.Clustered));
            trlCollection.Add(GetVirtualChildTrl(Trl.Connection, EnumIndexType.Nonclustered));
            if (Connection.Version.Major >= 9)
            {
                trlCollection.Add(GetVirtualChildTrl(Trl.Connection, EnumIndexType.XML));
            }
            if (Connection.Version.Major >= 10)
            {
                trlCollection.Add(GetVirtualChildTrl(Trl.Connection, EnumIndexType.Spatial));
            }
            if (Connection.Version.Major >= 11 && !Connection.IsAzure())
            {
                trlCollection.Add(GetVirtualChildTrl(Trl.Connection, EnumIndexType.Columnstore));
            }

            var virtTr = new VirtualListTrl(Trl.Connection);
            virtTr.Trls = trlCollection;
            trlComboBox_IndexType.Trl = virtTr;
        }

        /// <summary>
        /// Makes one combo entry. Its display name is the globalized type name, and the enum value
        /// is kept on the virtual node.
        /// </summary>
        private static VirtualChildTrl GetVirtualChildTrl(IConnection conn, EnumIndexType indexType)
        {
            string nameIndexType = DoeUtils.GetGlobalizedName(indexType);
            int indexImage = IndexTrl.GetImageIndexByIndexType((int)indexType, 2, false, true);
            var indexChildTrl = new VirtualChildTrl(conn, nameIndexType, indexImage, indexType);
            return indexChildTrl;
        }

        /// <summary>
        /// Get or set the index type of this index.
        /// </summary>
        public virtual EnumIndexType IndexType
        {
            get { return _indexType; }
            // Besides storing the type, the setter shows each page by type. The spatial page shows
            // only for Spatial, storage for Clustered, Nonclustered or Spatial, included columns
            // only for Nonclustered, and the filter page as ShowFilter decides.
            set
            {
                _indexType = value;
                doePageSpatial.ShowPage = (_indexType == EnumIndexType.Spatial);
                doePageStorage.ShowPage = (_indexType == EnumIndexType.Clustered
                                           || _indexType == EnumIndexType.Nonclustered
                                           || _indexType == EnumIndexType.Spatial);
                doePageIncludedColumns.ShowPage = _indexType == EnumIndexType.Nonclustered;
                doePageFilter.ShowPage = ShowFilter;

                // Guarded so the page layout can be set even before the loaded properties exist.
                if (_indexProperties != null)
                {
                    _indexProperties.IndexType = _indexType;
                }

                ShowSortOrderColumn(_indexType);

                // On non-Azure servers of major version 10 or later, the compression grid is
                // hidden for Spatial and shown for other types. XML leaves it as it was.
                if (!Connection.IsAzure() && Connection.Version.Major >= 10)
                {
                    if (_indexType == EnumIndexType.Spatial)
                    {
                        objectStorageControl.HideCompressionGrid();
                    }
                    else if (_indexType != EnumIndexType.XML)
                    {
                        objectStorageControl.ShowCompressionGrid();
                    }
                }                
            }
        }

        /// <summary>
        /// A filter page applies only to a nonclustered index on a table with server major version
        /// 10 or later. Views and every other type return false. It reads _indexProperties, so the
        /// properties must already be loaded.
        /// </summary>
        private bool ShowFilter
        {
            get
            {
                if (_indexProperties.ObjectType != ToadObjectType.Table)
                {
                    return false;
                }
                else if (Connection.Version.Major >= 10 && _indexType == EnumIndexType.Nonclustered)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tells the base form that this editor accepts several selected tree objects at once.
        /// Initialize reads them through Trls.
        /// </summary>
        [Browsable(false)]
        protected override bool HandleMultipleTrls
        {
            get { return true; }
        }

        /// <summary>
        /// Accepts only objects on this form's own connection, and only index, table, view or
        /// column kinds.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection &&
                   (trl is IndexTrl ||
                   trl is TableTrl ||
                   trl is ViewTrl ||
                   trl is ColumnTrl ||
                   trl is TableColumnTrl ||
                   trl is ViewColumnTrl);
        }

        /// <summary>
        /// Rebuilds _indexProperties from the current Trl, so any edits made in the form are
        /// discarded, and then scripts it without running CheckForErrors.
        /// </summary>
        public ScriptInfo GetScriptToSendToEditor()
        {
            _indexProperties = new IndexProperties(Trl, ActionType, TableProperties.EnumInitialOptions.SaveOriginalData);

            ScriptInfo script = new ScriptInfo();
            if (_isParentObjectSystem)
            {
                return script;
            }
            ExtendedPropsObjectInfo props = GetExtendedPropertiesObjectInfo(true);
            InitializeExtendedProperties(props);
            props = GetExtendedPropertiesObjectInfo(false);
            pageExtended.SetObjectInfo(props);

            ITrl trl = null;
            // For a new index, the notification targets the parent object, looked up by database,
            // schema and name. A modified index notifies its own node.
            if (ActionType != EnumActionType.Modify)
            {
                trl = DatabaseObjectsLoader.GetDatabaseObject(Connection, _indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName, indexNameControl.CurrentObjectType);
            }
            else
            {
                trl = Trl;
            }
            NotificationInfo ni = new NotificationInfo(ObjectActivity.Updated, trl);
            StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            ScriptUtils.GetScriptChangeDB(_indexProperties.Database, sb, _indexProperties.ScriptOptions);
            string script1 = _indexProperties.GetScript(null, null);
            // The database-change text is added only in front of a non-empty index script. An
            // empty script is appended as it is, so no bare database switch is emitted.
            ni.Append(String.IsNullOrEmpty(script1) ? script1 : sb.Append(script1).ToString());
            string extendedPropertiesScript = pageExtended.GenerateScript(_indexProperties.IsRecreateScriptGenerated);
            // If the index script was non-empty, sb already holds the switch and the script, so
            // the extended-property script is appended alone. Otherwise it receives the switch
            // prefix itself. Either way the switch appears once if any text is produced, and not
            // at all if both parts are empty.
            ni.Append((!String.IsNullOrEmpty(script1) || String.IsNullOrEmpty(extendedPropertiesScript))
                ? extendedPropertiesScript
                : sb.Append(extendedPropertiesScript).ToString());

            script.NotificationInfo.Add(ni);

            return script;
        }

        #endregion

        #region Overridden protected methods

        /// <summary>
        /// Resolves the object the form edits into the local trl through a chain of checks. The
        /// order matters because early branches change ActionType to Create and later branches test
        /// ActionType again. If nothing is resolved, the form warns, cancels and disposes itself.
        /// </summary>
        protected override void Initialize()
        {
            ITrl trl = null;
            if (ActionType == EnumActionType.Modify)
            {
                // A Modify request on a table or view list node whose first selection is not a
                // column means "add an index to this object", so it becomes Create on that
                // selection.
                if (Trls.Count > 0 && !Trls[0].Parser.Type.ToLower().Contains("-column"))
                {
                    if (Trl is TableListTrl || Trl is ViewListTrl)
                    {
                        //if a Table Trl or a ViewTrl is selected, we need to capture it and since it is an add index
                        //it should be considered as an edit window to create a new index
                        trl = Trls[0];
                        ActionType = EnumActionType.Create;
                    }
                }
            }
            if (ActionType == EnumActionType.Modify)
            {
                // The same conversion applies when the tree node is a database and the first
                // selection is a table or view.
                if (Trls.Count > 0 && (Trl is DatabaseTrl))
                {
                    if (Trls[0].Parser.Type == "TABLE" || Trls[0].Parser.Type == "VIEW")
                    {
                        //if a Table Trl or a ViewTrl is selected, we need to capture it and since it is an add index
                        //it should be considered as an edit window to create a new index
                        trl = Trls[0];
                        ActionType = EnumActionType.Create;
                    }
                }
            }

            if (ActionType == EnumActionType.Modify)
            {
                // A Modify request on a table or view node whose selection is neither a column nor
                // an index creates an index on that node itself.
                if (Trls.Count > 0 && !Trls[0].Parser.Type.ToLower().Contains("-column") && !(Trls[0] is IndexTrl))
                {
                    if (Trl is ViewTrl || Trl is TableTrl)
                    {
                        trl = Trl;
                        ActionType = EnumActionType.Create;
                    }
                }
            }

            // On an index list node, Create picks the first non-system table of the schema. Views
            // are tried only when the schema's table list is empty. Modify and CreateLike edit or
            // copy the first selected index.
            if (Trl is IndexListTrl)
            {
                if (ActionType == EnumActionType.Create)
                {
                    var tableList = TableListTrl.GetTableListTrl(Trl.Connection, Trl.Parser.Schema);
                    var viewList = ViewListTrl.GetViewListTrl(Trl.Connection, Trl.Parser.Schema);

                    if (tableList.FastTable.Rows.Count > 0)
                    {
                        foreach (TableTrl tableTrl in tableList.GetTrls())
                        {
                            if (!tableTrl.SystemObject)
                            {
                                trl = tableTrl;
                                _noColumnsAndEmptyTableName = false;
                                break;
                            }
                        }
                    }
                    else if (viewList.FastTable.Rows.Count > 0)
                    {
                        foreach (ViewTrl viewTrl in viewList.GetTrls())
                        {
                            if (!viewTrl.SystemObject)
                            {
                                trl = viewTrl;
                                _noColumnsAndEmptyTableName = false;
                                break;
                            }
                        }
                    }
                }
                if (ActionType == EnumActionType.Modify)
                {
                    trl = Trls[0];
                }
                if (ActionType == EnumActionType.CreateLike)
                {
                    trl = Trls[0];
                }
                // No table or view could be chosen here, so the form later opens with an empty
                // container and no columns.
                if (ActionType == EnumActionType.Create && !(trl is TableTrl) && !(trl is ViewTrl))
                {
                    _noColumnsAndEmptyTableName = true;
                }
            }
            // With no selection at all, Create on a table or view node targets that node.
            if (Trls.Count == 0)
            {
                if (Trl is TableTrl || Trl is ViewTrl)
                {
                    if (ActionType == EnumActionType.Create)
                    {
                        trl = Trl;
                    }
                }
            }
            // An index selected under a table or view: Create targets the parent node, while
            // CreateLike and Modify use the selected index.
            if (Trls.Count > 0 && Trls[0].Parser.Type == "INDEX")
            {
                if (Trl is TableTrl || Trl is ViewTrl)
                {
                    if (ActionType == EnumActionType.Create)
                    {
                        trl = Trl;
                    }
                    if (ActionType == EnumActionType.CreateLike)
                    {
                        trl = Trls[0];
                    }
                    if (ActionType == EnumActionType.Modify)
                    {
                        trl = Trls[0];
                    }
                }
            }

            ObjectColumnsContext indexContext = ActionSenderContext as ObjectColumnsContext;
            // Column nodes selected in Modify mode turn into Create on their table or view, with
            // those columns pre-selected as key columns.
            if (ActionType == EnumActionType.Modify && Trls.Count > 0 && Trls[0].Parser.Type.ToLower().Contains("-column"))
            {
                if (Trl is TableTrl || Trl is ViewTrl)
                {
                    preSelectedColumnsCollection = Trls.Count == 0 ? new TrlCollection { Trl } : Trls;
                    trl = Trl;
                    ActionType = EnumActionType.Create;

                    //populating include columns from explain plan
                    if (indexContext != null && indexContext.ExplainIndexes != null)
                    {
                        // Only the first explain-plan suggestion supplies included columns.
                        var explainIndex = (SqlServerExplainIndexInfo)indexContext.ExplainIndexes.FirstOrDefault();
                        if (explainIndex != null)
                        {
                            foreach (string includedColumn in explainIndex.IncludedColumnNames)
                            {
                                preSelectedIncludedColumns.Add(includedColumn);
                            }
                        }
                    }
                }
            }

            // No usable parent object exists, so the dialog is cancelled and disposed before any
            // loading starts.
            if (trl == null)
            {
                ConfirmationForm.Show(Global.GetString(typeof(IndexEditBaseForm), "Warning"),
                                      Global.GetString(typeof(IndexEditBaseForm), "There is no tables or views in the database.  Please, create a table or a view first."));

                this.DialogResult = DialogResult.Cancel;
                this.Dispose();
                return;
            }

            // SetTrl must come before base.Initialize so that the base form initializes against
            // the resolved object, not the original tree node.
            SetTrl(trl);
            base.Initialize();

            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Index);

            indexColumnsEditControl.GridLeftCaption = Global.GetString(typeof(IndexEditBaseForm), "Available columns:");
            indexColumnsEditControl.GridRightCaption = Global.GetString(typeof(IndexEditBaseForm), "Index columns:");
            // The UI stays disabled until the completion handler re-enables it, because the
            // controls cannot be bound before the properties exist.
            DisableUI();

            if (Trl is IndexTrl)
            {
                StartProgressBar(Global.GetString(typeof(IndexEditBaseForm), "Loading Index Data..."));
            }
            else
            {
                StartProgressBar(Global.GetString(typeof(IndexEditBaseForm), "Creating Template..."));
            }

            // IndexProperties is built off the UI thread. Trl and ActionType are copied into the
            // parameters, so the worker never reads the form.
            var anotherWorker = new AsyncWorker<AnotherThreadParameters<object>>();

            anotherWorker.DoWork += InitProperties;
            anotherWorker.RunWorkerCompleted += _indexProperties_PropertiesInitialized;

            var anotherThreadParameters = new AnotherThreadParameters<object>();
            anotherThreadParameters.Trl = Trl;
            anotherThreadParameters.ActionType = ActionType;
            
            anotherWorker.RunWorkerAsync(anotherThreadParameters);
        }

        /// <summary>
        /// Static, and reads only its argument, so it touches no form state from the pool thread.
        /// </summary>
        [UsableFromNonMainThreadAttribute("Called from pool thread")]
        static private void InitProperties(object oWorker, DoWorkEventArgs e)
        {
            e.Result = new IndexProperties(((AnotherThreadParameters<object>)e.Argument).Trl, ((AnotherThreadParameters<object>)e.Argument).ActionType, TableProperties.EnumInitialOptions.SaveOriginalData);
        }

        /// <summary>
        /// When the loaded properties report that a second clustered index is not allowed, the user
        /// is told and the type is forced to nonclustered. The message is three parts joined
        /// together, for example "...on a " + "table" + ", so the index type...".
        /// </summary>
        private void CheckIfCanBeClusteredIndex()
        {
            if (_indexProperties.DoesIndexTypeNeedChangeToNonClusteredOnInit)
            {
                string bottomMessage = Global.GetString(typeof(IndexEditBaseForm), "You cannot have more than one clustered index on a ");
                string clusteredInfo = Global.GetString(typeof(IndexEditBaseForm), ", so the index type will automatically be changed to nonclustered.");
                string parentIndexName = DoeUtils.GetGlobalizedName(indexNameControl.CurrentObjectType).ToLower();
                var sb = new StringBuilder(bottomMessage.Length + parentIndexName.Length + clusteredInfo.Length);
                sb.Append(bottomMessage).Append(parentIndexName).Append(clusteredInfo);
                ConfirmationForm.Show(SQLServerConfirmations.IndexTypeAutoChangedWarning, Global.ApplicationTitle, sb.ToString());
                // Detaching the handler stops the forced change from clearing the selected columns
                // through trlComboBox_IndexType_EditValueChanged.
                trlComboBox_IndexType.EditValueChanged -= trlComboBox_IndexType_EditValueChanged;
                trlComboBox_IndexType.SelectedTrl = new VirtualChildTrl(Connection, Quest.Toad.Util.EnumExtensions.GlobalizedName(EnumIndexType.Nonclustered));
                trlComboBox_IndexType.EditValueChanged += trlComboBox_IndexType_EditValueChanged;
                _indexProperties.ChangeIndexTypeToNonClusteredIfNeed();
            }
        }

       /// <summary>
       /// Completion handler for the background load. It moves the loaded objects to the UI
       /// context, binds every control, applies preselected key and included columns and generates
       /// the default name. The finally block always stops the progress bar and re-enables the UI
       /// if binding failed.
       /// </summary>
       void _indexProperties_PropertiesInitialized(object oWorker, RunWorkerCompletedEventArgs e)
        {
            if (!IsHandleCreated && IsDisposed)
            {
                return;
            }

            bool pageInited = false;
            // Stays true only until the result is taken. An exception before that point closes the
            // form; later exceptions are rethrown but leave it open.
            bool closeOnError = true;
            Exception eToThrow = null;

            try
            {

                // A cancelled load just returns; the finally block still stops the progress bar
                // and re-enables the UI.
                if (e.Cancelled)
                {
                    return;
                }

                var eResult = e.Result as IndexProperties;
                closeOnError = false;

                // These objects were created on the worker thread. Each one that is not bound to
                // the current context is switched to it before the UI binds to it.
                if (!eResult.CheckAccess())
                {
                    eResult.SwitchToCurrentSyncContext();
                }
                var propsOriginal = eResult.IndexPropertiesOriginal;
                if (propsOriginal != null && !propsOriginal.CheckAccess())
                {
                    propsOriginal.SwitchToCurrentSyncContext();
                }
                var spatialProp = eResult.Storage;
                if (spatialProp != null && !spatialProp.CheckAccess())
                {
                    spatialProp.SwitchToCurrentSyncContext();
                }
                _indexProperties = eResult;

                FillComboBoxIndexType();
                
                _indexProperties.ActivatePropertiesValidator();
                _indexProperties.ActivatePropertiesEditingChecker();
                indexSpatialGrid.SelectedObject = _indexProperties.SpatialProperties;

                indexNameControl.ActivateControl(_indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName, ActionType != EnumActionType.Create ? _indexProperties.IndexName : string.Empty, Trl, ActionType, _indexProperties.ObjectType);
                indexNameControl.AddControlToHeader(Global.GetString(typeof(IndexEditBaseForm), "&Index Type:"), trlComboBox_IndexType);

                // Both handlers are detached while the initial combo value is set. Otherwise that
                // programmatic change would run the type-change handler and clear the index
                // columns.
                trlComboBox_IndexType.EditValueChanged -= trlComboBox_IndexType_EditValueChanged;
                _indexProperties.IndexColumns.Changed -= new EventHandler(IndexColumns_Changed);
                doePageSpatial.ShowPage = _indexProperties.IndexType == EnumIndexType.Spatial;
                // A new index always starts as nonclustered. An existing or copied index shows its
                // own type, and columnstore indexes cannot target views.
                if (ActionType == EnumActionType.Create)
                {
                    trlComboBox_IndexType.SelectedTrl = new VirtualChildTrl(Connection, Quest.Toad.Util.EnumExtensions.GlobalizedName(EnumIndexType.Nonclustered));
                }
                else
                {
                    trlComboBox_IndexType.SelectedTrl = new VirtualChildTrl(Connection, Quest.Toad.Util.EnumExtensions.GlobalizedName(_indexProperties.IndexType));
                    indexNameControl.AllowView = !(_indexProperties.IndexType == EnumIndexType.Columnstore);
                }
                trlComboBox_IndexType.EditValueChanged += trlComboBox_IndexType_EditValueChanged;
                _indexProperties.IndexColumns.Changed += IndexColumns_Changed;

                // Only new or copied indexes may change database or parent, so only they react to
                // those selections.
                if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
                {
                    indexNameControl.DataBaseNameChanged += OnDataBaseNameChanged;
                    indexNameControl.ContainerNameChanged += OnTableNameChanged;
                }
                indexNameControl.ObjectNameChanged += OnIndexNameChanged;
                // The schema passed here is taken from element 1 of the parser's Extra array.
                _isParentObjectSystem = CheckIfSystemObject(Trl, Trl.Parser.Extra[1], IndexPropertiesBase.GetIndexParentObjectName(Trl));

                if (ActionType == EnumActionType.Create)
                {
                    _objectColumns = GetObjectColumns(Trl, _indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName, _indexProperties.ObjectType, true);
                }
                else
                {
                    _objectColumns = GetObjectColumns(Trl, _indexProperties, _indexProperties.ObjectType);
                }
                // For the empty-container case, no columns are offered until the user picks a
                // table or view.
                if (_noColumnsAndEmptyTableName && ActionType == EnumActionType.Create)
                {
                    _objectColumns.Clear();
                }
                indexColumnsEditControl.ActivateControl(EnumIndexColumnType.KeyColumn, _objectColumns, _indexProperties);
                ShowSortOrderColumn(_indexProperties.IndexType);

                if (_indexProperties.DataBaseVersionMajor < 9 || _indexProperties.IsXML || _indexProperties.IsColumnStoreIndex)
                {
                    doePageIncludedColumns.ShowPage = false;
                }

                objectStorageControl.InitControl(Trl, _indexProperties.Storage);

                // Assigning the property rather than the field runs the page-visibility and
                // compression logic in the setter.
                IndexType = _indexProperties.IndexType;
                // The filter editor is loaded only for nonclustered indexes. Each text change
                // writes back to Filter through Editor_DocumentTextChanged.
                if (IndexType == EnumIndexType.Nonclustered)
                {
                    m_editorControl.LoadString(_indexProperties.Filter);
                    m_editorControl.Editor.DocumentTextChanged += Editor_DocumentTextChanged;
                }
                if (IndexType == EnumIndexType.XML)
                {
                    DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.IndexXML);
                }
                else
                {
                    DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Index);
                }

                doePageFilter.ShowPage = ShowFilter;

                if (_indexProperties.DataBaseVersionMajor < 9)
                {
                    doePageIncludedColumns.ShowPage = false;
                }
                if (_indexProperties.SpatialProperties != null && !_indexProperties.SpatialProperties.CheckAccess())
                {
                    _indexProperties.SpatialProperties.SwitchToCurrentSyncContext();
                }
                EnableUI();
                pageInited = true;

                // Runs after EnableUI, so the warning appears over a usable form.
                CheckIfCanBeClusteredIndex();

                // Preselected column names come from each node's DatabaseObject. The index type is
                // guessed first, because setting the combo with its handler attached may clear the
                // key columns. Then the rows are selected and AddIndexColumn moves them to the
                // index.
                if (preSelectedColumnsCollection != null)
                {
                    var listPreSelected = new List<string>();
                    foreach (var trlPreSelected in preSelectedColumnsCollection)
                    {
                        listPreSelected.Add(trlPreSelected.Parser.DatabaseObject);
                    }
                    SetIndexTypeByPreSelectedColumns(preSelectedColumnsCollection);
                    if (listPreSelected.Count > 0)
                        indexColumnsEditControl.SelectRows(listPreSelected, "Name");

                    indexColumnsEditControl.AddIndexColumn();
                }

                //populating include columns from explain plan
                if (preSelectedIncludedColumns.Count > 0)
                {
                    foreach (var preSelectedIncludedColumn in preSelectedIncludedColumns)
                    {
                        foreach (var indexColumnProperties in _objectColumns)
                        {
                            if (preSelectedIncludedColumn == indexColumnProperties.ColumnName)
                            {
                                indexColumnProperties.ColumnType = EnumIndexColumnType.IncludeColumn;
                                _indexProperties.IndexColumns.AddColumn(indexColumnProperties);
                            }
                        }
                    }
                    includeColumnsEditControl.SelectRows(preSelectedIncludedColumns, "Name");
                }

                doePageIncludedColumns.ShowPage = _indexProperties.IndexType == EnumIndexType.Nonclustered;

                if (ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.Create)
                {
                    generateDefaultIndexName();
                    indexNameControl.SelectAndFocusObjectName();
                }
                // The container handler is detached so that blanking the container name does not
                // trigger a column reload.
                if (_noColumnsAndEmptyTableName && ActionType == EnumActionType.Create)
                {
                    indexNameControl.ContainerNameChanged -= OnTableNameChanged;
                    indexNameControl.ContainerNameAssign(new VirtualChildTrl(Trl.Connection, string.Empty));

                    ClearColumnsControls();
                    indexNameControl.ContainerNameChanged += OnTableNameChanged;
                }
                _noColumnsAndEmptyTableName = false;
            }
            catch (Exception ex)
            {
                eToThrow = ex;
            }
            finally {
                // Runs on every exit path, including the early return for a cancelled load.
                StopProgressBar();
                if(!pageInited)
                    EnableUI();

                if (eToThrow != null)
                {
                    if (closeOnError)
                    {
                        Close();
                    }

                    // Rethrown after cleanup so the error still reaches the caller.
                    throw eToThrow;
                }
            };
        }

        /// <summary>
        /// Chooses XML when every column node is xml and there is at least one, and Spatial when
        /// every one is geometry or geography. Otherwise the type is unchanged. Non-column nodes
        /// are ignored. Example: {geometry, geography} gives Spatial; {geometry, int} leaves the
        /// current type. The spatial test is case-sensitive; the xml test lower-cases first.
        /// </summary>
        private void SetIndexTypeByPreSelectedColumns(TrlCollection trlCollection)
        {
            bool justXml = true;
            bool xmlFound = false;
            bool justSpatial = true;
            bool spatialFound = false;
            ColumnTrl columnTrl;

            foreach (var trl in trlCollection)
            {
                columnTrl = trl is ColumnTrl ? (ColumnTrl)trl : null;
                if (columnTrl != null)
                {
                    if (String.CompareOrdinal(columnTrl.Datatype, "geometry") == 0 || String.CompareOrdinal(columnTrl.Datatype, "geography") == 0)
                    {
                        spatialFound = true;
                    }
                    else
                    {
                        justSpatial = false;
                    }
                    if (columnTrl.Datatype.ToLower() == "xml")
                    {
                        xmlFound = true;
                    }
                    else
                    {
                        justXml = false;
                    }
                }
            }
            if (justXml && xmlFound != false)
            {
                _indexProperties.IndexType = EnumIndexType.XML;
            }
            else if (justSpatial && spatialFound)
            {
                _indexProperties.IndexType = EnumIndexType.Spatial;
            }
            // The combo's change handler is attached at this point, so this selection fires
            // trlComboBox_IndexType_EditValueChanged.
            trlComboBox_IndexType.SelectedTrl = GetVirtualChildTrl(Connection, _indexProperties.IndexType);
        }

        /// <summary>
        /// Copies the whole filter text into the model on every edit.
        /// </summary>
        void Editor_DocumentTextChanged(object sender, ActiproSoftware.SyntaxEditor.DocumentModificationEventArgs e)
        {
            _indexProperties.Filter = m_editorControl.Editor.Text;
        }
        /// <summary>
        /// Порлучить структуру с данными для создания Extended Properties (для таблицы, представления, индекса)
        /// </summary>
        private ExtendedPropsObjectInfo GetExtendedPropertiesObjectInfo(bool bOriginal)
        {
            IndexProperties indexProperties = bOriginal ? _indexProperties.IndexPropertiesOriginal : _indexProperties;
            
            if (indexNameControl.CurrentObjectType == ToadObjectType.Table)
            {
                if (ActionType == EnumActionType.Modify && (_indexProperties.IsPrimaryKey || _indexProperties.IsUniqueConstraint))
                {
                    return ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, indexProperties.Database, indexProperties.ObjectSchema, indexProperties.ObjectName, indexProperties.IndexName);
                }
                else
                {
                    return ExtendedPropsObjectInfo.GetTableIndexInfo(Connection, indexProperties.Database, indexProperties.ObjectSchema, indexProperties.ObjectName, indexProperties.IndexName);
                }
            }
            else
            {
                return ExtendedPropsObjectInfo.GetViewIndexInfo(Connection, indexProperties.Database, indexProperties.ObjectSchema, indexProperties.ObjectName, indexProperties.IndexName);
            }
        }

        /// <summary>
        /// On the first Create load the columns come from the table or view node itself. Otherwise
        /// the parent is looked up by name; an empty name gives no object, and so an empty list.
        /// Each column becomes an Original-typed entry with its name, type, computed flag,
        /// nullability and length.
        /// </summary>
        private List<IndexColumnProperties> GetObjectColumns(ITrl trl, string dataBaseName, string schemaName, string objectName, ToadObjectType parentObjectType, bool isDialogLoading)
        {
            TrlCollection trlCollection;
            var listColumns = new List<IndexColumnProperties>();
            if ((trl is TableTrl || trl is ViewTrl) && isDialogLoading && ActionType == EnumActionType.Create)
            {
                trlCollection = GetColumnsList(trl);
            }
            else
            {
                trlCollection = GetColumnsList(GetDatabaseObjectTrl(Connection, dataBaseName, schemaName, objectName, parentObjectType));
            }
            foreach (ColumnTrl columnTrl in trlCollection)
            {
                var prop = new IndexColumnProperties(EnumIndexColumnType.Original);
                prop.ColumnName = columnTrl.Name;
                prop.DataType = columnTrl.Datatype;
                prop.Computed = columnTrl.Computed;
                prop.NotNull = !columnTrl.AllowNulls;
                prop.Size = columnTrl.Length;
                listColumns.Add(prop);
            }
            return listColumns;
        }

        /// <summary>
        /// Returns null when the connection is missing or any of the three names is empty, and
        /// skips the lookup in that case.
        /// </summary>
        static private ITrl GetDatabaseObjectTrl(IConnection connection, string databaseName, string schemaName, string objectName, ToadObjectType objectType)
        {
            if (connection == null || string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(schemaName) || string.IsNullOrEmpty(objectName))
            {
                return null;
            }
            return DatabaseObjectsLoader.GetDatabaseObject(connection, databaseName, schemaName, objectName, objectType);
        }

        /// <summary>
        /// Returns the parent's columns that the existing index uses neither as a key nor as an
        /// included column. Example: table columns A, B, C with key A and include C gives [B].
        /// </summary>
        private List<IndexColumnProperties> GetObjectColumns(ITrl indexTrl, IndexProperties existedIndexProps, ToadObjectType parentObjectType)
        {
            EnumColumnSearchResult result = EnumColumnSearchResult.ColumnNotExists;
            var newColumns = GetObjectColumns(indexTrl, existedIndexProps.Database, existedIndexProps.ObjectSchema, existedIndexProps.ObjectName, parentObjectType, true);
            var missingColumnsList = new List<IndexColumnProperties>();
            foreach (var item in newColumns)
            {
                result = existedIndexProps.IndexColumns.FindColumn(item.ColumnName, EnumIndexColumnType.KeyColumn);
                if (result == EnumColumnSearchResult.ColumnNotExists)
                {
                    result = existedIndexProps.IndexColumns.FindColumn(item.ColumnName, EnumIndexColumnType.IncludeColumn);
                }
                if (result == EnumColumnSearchResult.ColumnNotExists)
                {
                    missingColumnsList.Add(item);
                }
            }
            return missingColumnsList;
        }

        private TrlCollection GetColumnsList(ITrl trl)
        {
            var trlColumns = new TrlCollection();
            // Anything other than a table or view node, including null, gives an empty collection.
            if (trl is TableTrl)
            {
                trlColumns = ((TableTrl)trl).GetColumnTrls();
            }
            else if (trl is ViewTrl)
            {
                trlColumns = ((ViewTrl)trl).GetColumnTrls();
            }
            return trlColumns;
        }

        /// <summary>
        /// Finds out whether the parent is a view (index nodes use IsViewIndex), then looks it up
        /// by schema and name and reads its system flag. Every kind other than a view is looked up
        /// as a table.
        /// </summary>
        private bool CheckIfSystemObject(ITrl trl, string schemaName, string objectName)
        {
            var isView = false;
            if (trl is ViewTrl)
            {
                isView = true;
            }
            else if (trl is TableTrl)
            {
                isView = false;
            }
            else if (trl is IndexTrl)
            {
                var indexTrl = (IndexTrl)trl;
                isView = indexTrl.IsViewIndex;
            }
            if (isView)
            {
                var viewTrl = ViewTrl.GetViewTrl(trl.Connection, trl.Parser.Schema, schemaName, objectName);
                return viewTrl.SystemObject;
            }
            var tableTrl = TableTrl.GetTableTrl(trl.Connection, trl.Parser.Schema, schemaName, objectName);
            return tableTrl.SystemObject;
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // Reloads the name control's lists as well, because base.RefreshButtonExecute is not
            // shown to refresh them.
            indexNameControl.RefreshData();
        }

        /// <summary>
        /// The steps must run in order: copy the header names into the properties, make sure the
        /// options grid is bound, then validate. When validation fails, the ScriptInfo carries only
        /// errors. Otherwise it builds the script exactly as GetScriptToSendToEditor does and adds
        /// notifications for the index list, and in Modify for the parent object and any spatial
        /// index node.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();
            if (_isParentObjectSystem)
            {
                return script;
            }
            WriteHeaderToPropertyClass();
            CheckIfPropGridWasntSelected();
            if (!CheckForErrors(script))
            {
                return script;
            }
            ExtendedPropsObjectInfo props = GetExtendedPropertiesObjectInfo(true);
            InitializeExtendedProperties(props);
            props = GetExtendedPropertiesObjectInfo(false);
            pageExtended.SetObjectInfo(props);

            ITrl trl = Trl;
            NotificationInfo ni = new NotificationInfo(ObjectActivity.Updated, trl);
            StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            ScriptUtils.GetScriptChangeDB(_indexProperties.Database, sb, _indexProperties.ScriptOptions);
            var scriptText = _indexProperties.GetScript(null, null);
            ni.Append(string.IsNullOrEmpty(scriptText) ? scriptText : sb.Append(scriptText).ToString());
            string extendedPropertiesScript = pageExtended.GenerateScript(_indexProperties.IsRecreateScriptGenerated);
            ni.Append((!string.IsNullOrEmpty(scriptText) || string.IsNullOrEmpty(extendedPropertiesScript)) ? extendedPropertiesScript : sb.Append(extendedPropertiesScript).ToString());

            script.NotificationInfo.Add(ni);
            script.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Updated, IndexListTrl.GetTrl(Connection, _indexProperties.Database)));
            
            if (ActionType == EnumActionType.Modify){
                ITrl objTl=null;
                if (_indexProperties.ObjectType==ToadObjectType.View){
                    objTl = ViewTrl.GetViewTrl(_indexProperties.Connection, _indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName);
                }else{
                    objTl = TableTrl.GetTableTrl(_indexProperties.Connection, _indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName);
                }
                script.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Updated, objTl));
                if (_indexProperties.IndexType == EnumIndexType.Spatial)
                {
                    // The spatial node is located from the base node's schema, its Extra elements
                    // 1 and 2, and its DatabaseObject.
                    ITrl spatialTrl = IndexSpatialTrl.GetTrl(Connection, _indexProperties.BaseTrl.Parser.Schema
                        , _indexProperties.BaseTrl.Parser.Extra[1], _indexProperties.BaseTrl.Parser.Extra[2],_indexProperties.BaseTrl.Parser.DatabaseObject);
                    script.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Updated, spatialTrl));
                }
            }
            return script;
        }

        /// <summary>
        /// The cached tree nodes owned by the properties are invalidated before the base
        /// notification runs.
        /// </summary>
        protected override void NotifySuccess()
        {
            _indexProperties.InvalidateOwnTrls();
            base.NotifySuccess();
        }

        /// <summary>
        /// When dropping dependents is required, execution continues only on Yes or OK. Any other
        /// answer returns false without calling base.Execute.
        /// </summary>
        public override bool Execute()
        {
            bool res = true;
            if (_indexProperties.DoesDependsDroppingNeed())
            {
                string message = Global.GetString(typeof(IndexEditBaseForm), "Deleting a clustered index of a view removes all nonclustered indexes of a view.");
                string message2 = Global.GetString(typeof(IndexEditBaseForm), "Do you want to continue?");
                var sb = new StringBuilder(message.Length + Environment.NewLine.Length + message2.Length);
                sb.AppendLine(message).Append(message2);
                switch (ConfirmationForm.Show(SQLServerConfirmations.DropDependIndexesWarning, ConfirmationButtons.YesNo, Global.ApplicationTitle, sb.ToString()))
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                        break;
                    default:
                        res = false;
                        break;
                };
            }
            if (res)
            {
                res = base.Execute();
            }
            return res;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every check runs, so the user sees all problems at once. The error provider is cleared
        /// first so markers from an earlier attempt disappear. Returns true only when no error was
        /// added.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            ScriptError error = null;
            errorProvider.Clear();
            if (String.IsNullOrEmpty(_indexProperties.ObjectName))
            {
                error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Missing Parent"), Global.GetString(typeof(IndexEditBaseForm), "You must specify a parent object (table or view) name"), doePageGeneral, indexNameControl.MissingContainerNameExceptionPlace, null);
                errorProvider.SetError(indexNameControl.MissingContainerNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            if (String.IsNullOrEmpty(_indexProperties.IndexName))
            {
                error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Missing Name"), Global.GetString(typeof(IndexEditBaseForm), "You must specify an index name"), doePageGeneral, indexNameControl.MissingNameExceptionPlace, null);
                errorProvider.SetError(indexNameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            // A copy must differ from its source in index name, database or table; otherwise it
            // would duplicate the existing index.
            if (ActionType == EnumActionType.CreateLike && !(_indexProperties.IsIndexNameChanged || _indexProperties.IsIndexDataBaseNameChanged || _indexProperties.IsIndexTableNameChanged))
            {
                error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Invalid Name"), Global.GetString(typeof(IndexEditBaseForm), "This index already exists. Please specify a different index name."), doePageGeneral, indexNameControl.MissingNameExceptionPlace, null);
                errorProvider.SetError(indexNameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            if (_indexProperties.IndexColumns.Count(EnumIndexColumnType.KeyColumn) == 0)
            {
                error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Missing Key Column"), Global.GetString(typeof(IndexEditBaseForm), "You must add at least one table column to the index key column."), doePageGeneral, pnlColumnsGrid, indexColumnsEditControl.MissingSelectedColumnsPlace);
                errorProvider.SetError(indexColumnsEditControl.MissingSelectedColumnsPlace, error.Description);
                script.Errors.Add(error);
            }
            // A secondary XML index must name its primary XML index, and its columns must match
            // that index's columns.
            if (_indexProperties.XMLSecondaryIndexType != EnumXMLSecondaryIndexType.None && _indexProperties.XMLSecondaryIndexType != EnumXMLSecondaryIndexType.Primary)
            {
                if (String.IsNullOrEmpty(_indexProperties.NameUsingXMLIndex.IndexName))
                {
                    error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Using Index Name"), Global.GetString(typeof(IndexEditBaseForm), "Using primary index name is not specified."), doePageOptions, indexOptionsGrid, "NameUsingXMLIndex");
                    errorProvider.SetError(indexOptionsGrid, error.Description);
                    script.Errors.Add(error);
                }
                IList<DBObjectIDStruct> columnsList = IndexProperties.GetIndexColumns(_indexProperties.IndexColumns);
                DBObjectIDStruct emptyColumn = DBObjectIDStruct.Empty;
                bool isFieldsChanged = false;
                if (!DoeUtils.Compare<DBObjectIDStruct>(columnsList, _indexProperties.NameUsingXMLIndex.Columns, true, out emptyColumn, out isFieldsChanged))
                {
                    error = new ScriptError(Global.GetString(typeof(IndexEditBaseForm), "Using Index Column"), Global.GetString(typeof(IndexEditBaseForm), "Using primary index column does not match to this index column."), doePageOptions, indexOptionsGrid, "NameUsingXMLIndex");
                    errorProvider.SetError(indexOptionsGrid, error.Description);
                    script.Errors.Add(error);
                }
            }
            return (script.Errors.Count <= 0);
        }

        /// <summary>
        /// Отключает вкладки для системного объекта
        /// </summary>
        private void SetControlsAsReadOnly(bool isUserObject, bool disableAll)
        {
            if (disableAll)
            {
                ShowSqlPage = isUserObject;
                indexOptionsGrid.Enabled = isUserObject;


                trlComboBox_IndexType.Properties.ReadOnly = !isUserObject || ActionType == EnumActionType.Alter;
            }
            indexColumnsEditControl.IsEnabled(isUserObject);
            if (doePageIncludedColumns.ShowPage)
            {
                includeColumnsEditControl.IsEnabled(isUserObject);
            }
        }
        /// <summary>
        /// На основании выбранного имени родительского объекта загружает столбцы в нужный грид
        /// </summary>
        private void ReloadObjectColumns()
        {
            ClearColumnsControls();
            if (string.IsNullOrEmpty(indexNameControl.SchemaName) || string.IsNullOrEmpty(indexNameControl.ContainerName))
            {
                SetControlsAsReadOnly(false, false);
                return;
            }
            ITrl contrainerTrl = indexNameControl.ContainerTrl == null ? Trl : indexNameControl.ContainerTrl;

            var objectColumns = GetObjectColumns(contrainerTrl, indexNameControl.DatabaseName, indexNameControl.SchemaName, indexNameControl.ContainerName,
                                contrainerTrl is ViewTrl ? ToadObjectType.View : indexNameControl.CurrentObjectType, false);
            _isParentObjectSystem = CheckIfSystemObject(contrainerTrl, indexNameControl.SchemaName, indexNameControl.ContainerName);
            if (indexColumnsEditControl.IsActivated)
            {
                indexColumnsEditControl.LoadObjectColumnsList(objectColumns);
            }
            if (includeColumnsEditControl.IsActivated)
            {
                includeColumnsEditControl.LoadObjectColumnsList(objectColumns);
            }
            else
            {
                includeColumnsEditControl.ActivateControl(EnumIndexColumnType.IncludeColumn, objectColumns, _indexProperties);
            }
            
            SetControlsAsReadOnly(!_isParentObjectSystem, false);
        }

        /// <summary>
        /// Only controls that have been activated are cleared.
        /// </summary>
        private void ClearColumnsControls()
        {
            if (indexColumnsEditControl.IsActivated)
            {
                indexColumnsEditControl.Clear();
            }
            if (includeColumnsEditControl.IsActivated)
            {
                includeColumnsEditControl.Clear();
            }
        }

        /// <summary>
        /// Binds the options grid lazily. IsLoading is set only while the grid binds and is cleared
        /// again afterwards.
        /// </summary>
        private void CheckIfPropGridWasntSelected()
        {
            if (indexOptionsGrid.SelectedObject == null)
            {
                _indexProperties.IsLoading = true;
                indexOptionsGrid.SelectedObject = _indexProperties;
                _indexProperties.IsLoading = false;
            }
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// The include grid is activated on first visit. It is disabled below major version 9, and
        /// also when there are no available columns and no included columns yet.
        /// </summary>
        private void OnFormActivePageChanged(object sender, EventArgs e)
        {
            if (ActivePage == doePageIncludedColumns)
            {
                if (!includeColumnsEditControl.IsActivated)
                {
                    includeColumnsEditControl.ActivateControl(EnumIndexColumnType.IncludeColumn, _objectColumns, _indexProperties);
                }
                if (_indexProperties.DataBaseVersionMajor < 9)
                {
                    includeColumnsEditControl.Enabled = false;
                }
                else
                {
                    if (indexColumnsEditControl.ObjectColumnsQuantity == 0 && _indexProperties.IndexColumns.GetColumnsList(EnumIndexColumnType.IncludeColumn).Count == 0)
                    {
                        includeColumnsEditControl.Enabled = false;
                    }
                    else
                    {
                        includeColumnsEditControl.Enabled = true;
                    }
                }
            }
            else if (ActivePage == doePageOptions)
            {
                CheckIfPropGridWasntSelected();
            }
            else if (ActivePage == pageExtended)
            {
                InitializeExtendedProperties(GetExtendedPropertiesObjectInfo(false));
            }
        }
        /// <summary>
        /// Обработчик события смены имени базы данных (Используется только в случае создания/Alter индекса)
        /// </summary>
        private void OnDataBaseNameChanged(object sender, EventArgs e)
        {
            ClearColumnsControls();
        }

        /// <summary>
        /// Copies the four names from the header control into the model, the source of truth that
        /// GetScript validates.
        /// </summary>
        private void WriteHeaderToPropertyClass()
        {
            if (_indexProperties != null && indexNameControl != null)
            {
                _indexProperties.Database = indexNameControl.DatabaseName;
                _indexProperties.ObjectSchema = indexNameControl.SchemaName;
                _indexProperties.ObjectName = indexNameControl.ContainerName;
                _indexProperties.IndexName = indexNameControl.ObjectName;
            }
        }
        /// <summary>
        /// Обработчик события смены имени таблицы (Используется только в случае создания/Alter индекса)
        /// </summary>
        private void OnTableNameChanged(object sender, EventArgs e)
        {
            SqlServerTrlComboBoxEdit sender1 = (SqlServerTrlComboBoxEdit)sender;
            TrlComboBoxRepositoryItem item = sender1.EditValue as TrlComboBoxRepositoryItem;
            if (item != null)
            {
                WriteHeaderToPropertyClass();
                if (ActionType != EnumActionType.Modify)
                {
                    Trl = item.Trl;
                    _indexProperties.SetTrl(Trl);
                }
                trlComboBox_IndexType.EditValueChanged -= trlComboBox_IndexType_EditValueChanged;
                trlComboBox_IndexType.Trl = null;
                FillComboBoxIndexType();
                bool hasTrl = false;
                if (!hasTrl)
                    trlComboBox_IndexType.SelectedTrl = new VirtualChildTrl(Trl.Connection , Quest.Toad.Util.EnumExtensions.GlobalizedName(EnumIndexType.Nonclustered));
                trlComboBox_IndexType.EditValueChanged += trlComboBox_IndexType_EditValueChanged;
                _indexProperties.ChangeIndexTypeToNonClusteredIfNeed();

            }
            // In the empty-container start-up state the columns are not reloaded.
            if (!(_noColumnsAndEmptyTableName && ActionType == EnumActionType.Create))
            {
                ReloadObjectColumns();
            }

            Refresh();
        }

        private void OnIndexNameChanged(object sender, EventArgs e)
        {
            // Keeps the model's index name and the form's DatabaseObject in step with the name
            // box.
            _indexProperties.IndexName = DatabaseObject = indexNameControl.ObjectName;
        }

        private void OnIndexFormLoad(object sender, EventArgs e)
        {
            // Read-only state is applied before the form becomes visible, so a system parent never
            // shows editable controls.
            SetControlsAsReadOnly(!_isParentObjectSystem, true);
            if (ActionType == EnumActionType.CreateLike)
            {
                indexNameControl.SelectAndFocusObjectName();
            }
            Visible = true;
            Refresh();
            this.Opacity = 100;
            this.FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
        }

 

        /// <summary>
        /// Does its work only on the first call. The comparison style is fetched once, and the page
        /// is loaded from the database only for Modify and CreateLike, where the index already
        /// exists.
        /// </summary>
        private void InitializeExtendedProperties(ExtendedPropsObjectInfo extendedPropsObjectInfo)
        {
            if (!_isFtExtPropertiesSelected) return;
            if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location,Connection);
            }
            pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
            if (ActionType == EnumActionType.Modify || ActionType == EnumActionType.CreateLike)
                pageExtended.Initialize(Trl.ToString(), ActionType, extendedPropsObjectInfo, Connection);

            _isFtExtPropertiesSelected = false;
        }

        #endregion

        /// <summary>
        /// The enum is parsed from the selected node's Name. Columns are cleared unless both the
        /// old and the new type are clustered or nonclustered. Example: nonclustered to clustered
        /// keeps them, nonclustered to XML clears them. The old type is read before the IndexType
        /// setter overwrites it.
        /// </summary>
        private void trlComboBox_IndexType_EditValueChanged(object sender, EventArgs e)
        {
            EnumIndexType selectedIndexType = (EnumIndexType)Enum.Parse(typeof(EnumIndexType), trlComboBox_IndexType.SelectedTrl.Name);

            if (!(selectedIndexType == EnumIndexType.Clustered || selectedIndexType == EnumIndexType.Nonclustered) ||
                !(_indexProperties.IndexType == EnumIndexType.Clustered || _indexProperties.IndexType == EnumIndexType.Nonclustered))
            {                
                indexColumnsEditControl.RemoveAllIndexColumns();
            }
            IndexType = selectedIndexType;

            doePageFilter.Visible = selectedIndexType == EnumIndexType.Nonclustered && Connection.Version.Major >= 10 ? true : false;
            indexNameControl.AllowView = !(selectedIndexType == EnumIndexType.Columnstore);

            indexColumnsEditControl.Refresh();
        }

        private void ShowSortOrderColumn(EnumIndexType indexType)
        {
            // Spatial, XML and columnstore keys take no sort direction, so that column is hidden
            // for them.
            if (indexType == EnumIndexType.Spatial || indexType == EnumIndexType.XML || indexType == EnumIndexType.Columnstore)
            {
                indexColumnsEditControl.ShowSortOrderColumn(false);
            }
            else
            {
                indexColumnsEditControl.ShowSortOrderColumn(true);
            }
        }

        private void IndexColumns_Changed(object sender, EventArgs e)
        {
            // Rebinds the spatial grid after column changes, because SpatialProperties may be a
            // different object after the change.
            indexSpatialGrid.SelectedObject = _indexProperties.SpatialProperties;
        }
        /// <summary>
        /// Генерирует скрипт создания индекса на основе выбранного индекса заменяя его на новый 
        /// </summary>
        public static void SendScriptToEditor(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UIActionEntry Entry = UIActionEntry.GetUIActionEntry(e.Item);
            if (Entry != null)
            {
                object o = Entry.InvocationPoint.Action;
                ITrl[] trls = Entry.UIInvocationPoint.GetDataTrls();
                StringBuilder sb = new StringBuilder();
                if (trls.Length > 0)
                {
                    for (int i = 0; i < trls.Length; i++)
                    {
                        IndexProperties props = new IndexProperties(trls[i], EnumActionType.CreateLike, TableProperties.EnumInitialOptions.SaveOriginalData);
                        ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsAlterInEditor(trls[i].Connection);
                        props.GetScript(sb, scriptOptions);
                    }

                    ITrl trl = UIActionEntry.GetContextTrl(Entry);
                    string newName = trls.Length == 1
                                     ? trls[0].Description
                                     : trl.Name;
                    ScriptUtils.OpenScriptInEditor(sb, ScriptOptions.GetScriptOptionsAlterInEditor(trls[0].Connection), trls[0], newName);
                }
            }
        }
        /// <summary>
        /// Create new indexes on explain plan index suggestion columns
        /// </summary>
        public static void CreateIndexOnColumns(object sender, ITrl[] trls)
        {
            var context = (ObjectColumnsContext)sender;
            var actionEntry = ActionManager.GetActionByName("SqlServer.CreateIndexOnTableOrViewColumns");

            foreach (var explainIndex in context.ExplainIndexes)
            {
                var matchingColumnTrls = explainIndex.ColumnNames.Join
                    (
                        ((ITrlColumnList)context.GetContextTrl()).GetColumnTrls().Cast<ColumnTrl>(),
                        (columnName) => { return columnName; },
                        (columnTrl) => { return columnTrl.ColumnName; },
                        (columnName, columnTrl) => { return columnTrl; }
                    );

                
                var actionControl = new ClickStubActionControlItem(context, actionEntry, matchingColumnTrls.ToArray());
                UIActionEntry.Invoke(null, new DevExpress.XtraBars.ItemClickEventArgs(actionControl, null));
            }
        }        

        #region Other Events Handlers
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components such as the error provider before the base form
            // disposes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion



        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndexEditBaseForm));
            this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.pnlColumnsGrid = new DevExpress.XtraEditors.PanelControl();
            this.indexColumnsEditControl = new Quest.Toad.SqlServer.Doe.Indexes.IndexColumnsEditControl();
            this.indexNameControl = new DBDependentObjectControl();
            this.doePageOptions = new Quest.Toad.Doe.Base.DoePageControl();
            this.indexOptionsGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.doePageIncludedColumns = new Quest.Toad.Doe.Base.DoePageControl();
            this.includeColumnsEditControl = new Quest.Toad.SqlServer.Doe.Indexes.IndexColumnsEditControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageSpatial = new Quest.Toad.Doe.Base.DoePageControl();
            this.indexSpatialGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.doePageStorage = new Quest.Toad.Doe.Base.DoePageControl();
            this.objectStorageControl = new ObjectStorageControl();
            this.doePageFilter = new Quest.Toad.Doe.Base.DoePageControl();
            this.m_editorControl = new Quest.Toad.Editor.EditorControl();
            this.trlComboBox_IndexType = new SqlServerTrlComboBoxEdit();
            this.doePageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlColumnsGrid)).BeginInit();
            this.pnlColumnsGrid.SuspendLayout();
            this.doePageOptions.SuspendLayout();
            this.doePageIncludedColumns.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.doePageSpatial.SuspendLayout();
            this.doePageStorage.SuspendLayout();
            this.doePageFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trlComboBox_IndexType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageGeneral.Controls.Add(this.trlComboBox_IndexType);
            this.doePageGeneral.Controls.Add(this.pnlColumnsGrid);
            this.doePageGeneral.Controls.Add(this.indexNameControl);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "Tables\\Indexes\\Define_Index_Properties.htm");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // pnlColumnsGrid
            // 
            this.pnlColumnsGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlColumnsGrid.Controls.Add(this.indexColumnsEditControl);
            resources.ApplyResources(this.pnlColumnsGrid, "pnlColumnsGrid");
            this.helpTopicProvider.SetHelpFile(this.pnlColumnsGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlColumnsGrid, "");
            this.pnlColumnsGrid.Name = "pnlColumnsGrid";
            // 
            // indexColumnsEditControl
            // 
            this.indexColumnsEditControl.AddingButtonsEnabled = false;
            resources.ApplyResources(this.indexColumnsEditControl, "indexColumnsEditControl");
            this.indexColumnsEditControl.GridLeftCaption = "Available columns:";
            this.indexColumnsEditControl.GridRightCaption = "Index columns:";
            this.helpTopicProvider.SetHelpFile(this.indexColumnsEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.indexColumnsEditControl, "");
            this.indexColumnsEditControl.Name = "indexColumnsEditControl";
            this.indexColumnsEditControl.RemovingButtonsEnabled = false;
            this.indexColumnsEditControl.UpDownButtonsVisible = false;
            // 
            // indexNameControl
            // 
            this.indexNameControl.Appearance.Options.UseFont = true;
            this.indexNameControl.CanGiveFocus = false;
            this.indexNameControl.DatabaseName = "";
            resources.ApplyResources(this.indexNameControl, "indexNameControl");
            this.helpTopicProvider.SetHelpFile(this.indexNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.indexNameControl, "");
            this.indexNameControl.MinimumSize = new System.Drawing.Size(200, 105);
            this.indexNameControl.Name = "indexNameControl";
            this.indexNameControl.ObjectName = "";
            this.indexNameControl.SchemaName = "";
            // 
            // doePageOptions
            // 
            this.doePageOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageOptions.Controls.Add(this.indexOptionsGrid);
            this.doePageOptions.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageOptions, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageOptions, "Tables\\Indexes\\Define_index_properties.htm");
            this.doePageOptions.ImageIndex = 44;
            resources.ApplyResources(this.doePageOptions, "doePageOptions");
            this.doePageOptions.Name = "doePageOptions";
            this.doePageOptions.ShowLabel = false;
            this.doePageOptions.ShowPage = true;
            // 
            // indexOptionsGrid
            // 
            resources.ApplyResources(this.indexOptionsGrid, "indexOptionsGrid");
            this.helpTopicProvider.SetHelpFile(this.indexOptionsGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.indexOptionsGrid, "");
            this.indexOptionsGrid.Name = "indexOptionsGrid";
            this.indexOptionsGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.indexOptionsGrid.TabStop = false;
            this.indexOptionsGrid.ToolbarVisible = false;
            this.indexOptionsGrid.ToolbarVisibleWithoutFail = false;
            // 
            // doePageIncludedColumns
            // 
            this.doePageIncludedColumns.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageIncludedColumns.Controls.Add(this.includeColumnsEditControl);
            this.doePageIncludedColumns.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageIncludedColumns, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageIncludedColumns, "Tables\\Indexes\\Define_Index_Properties.htm");
            this.doePageIncludedColumns.ImageIndex = 44;
            resources.ApplyResources(this.doePageIncludedColumns, "doePageIncludedColumns");
            this.doePageIncludedColumns.Name = "doePageIncludedColumns";
            this.doePageIncludedColumns.ShowLabel = false;
            this.doePageIncludedColumns.ShowPage = true;
            // 
            // includeColumnsEditControl
            // 
            this.includeColumnsEditControl.AddingButtonsEnabled = false;
            resources.ApplyResources(this.includeColumnsEditControl, "includeColumnsEditControl");
            this.includeColumnsEditControl.GridLeftCaption = "Available columns:";
            this.includeColumnsEditControl.GridRightCaption = "Included columns:";
            this.helpTopicProvider.SetHelpFile(this.includeColumnsEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.includeColumnsEditControl, "");
            this.includeColumnsEditControl.Name = "includeColumnsEditControl";
            this.includeColumnsEditControl.RemovingButtonsEnabled = false;
            this.includeColumnsEditControl.TabStop = false;
            this.includeColumnsEditControl.UpDownButtonsVisible = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // doePageSpatial
            // 
            this.doePageSpatial.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageSpatial.Controls.Add(this.indexSpatialGrid);
            this.doePageSpatial.Description = null;
            resources.ApplyResources(this.doePageSpatial, "doePageSpatial");
            this.helpTopicProvider.SetHelpFile(this.doePageSpatial, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageSpatial, "");
            this.doePageSpatial.ImageIndex = 44;
            this.doePageSpatial.Name = "doePageSpatial";
            this.doePageSpatial.ShowLabel = false;
            this.doePageSpatial.ShowPage = true;
            // 
            // indexSpatialGrid
            // 
            resources.ApplyResources(this.indexSpatialGrid, "indexSpatialGrid");
            this.helpTopicProvider.SetHelpFile(this.indexSpatialGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.indexSpatialGrid, "");
            this.indexSpatialGrid.Name = "indexSpatialGrid";
            this.indexSpatialGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.indexSpatialGrid.TabStop = false;
            this.indexSpatialGrid.ToolbarVisible = false;
            this.indexSpatialGrid.ToolbarVisibleWithoutFail = false;
            // 
            // doePageStorage
            // 
            this.doePageStorage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageStorage.Controls.Add(this.objectStorageControl);
            this.doePageStorage.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageStorage, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageStorage, "");
            this.doePageStorage.ImageIndex = 44;
            resources.ApplyResources(this.doePageStorage, "doePageStorage");
            this.doePageStorage.Name = "doePageStorage";
            this.doePageStorage.ShowLabel = false;
            this.doePageStorage.ShowPage = true;
            // 
            // objectStorageControl
            // 
            this.objectStorageControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("objectStorageControl.Appearance.BackColor")));
            this.objectStorageControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.objectStorageControl, "objectStorageControl");
            this.helpTopicProvider.SetHelpFile(this.objectStorageControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectStorageControl, "");
            this.objectStorageControl.Name = "objectStorageControl";
            // 
            // doePageFilter
            // 
            this.doePageFilter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageFilter.Controls.Add(this.m_editorControl);
            this.doePageFilter.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageFilter, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageFilter, "");
            this.doePageFilter.ImageIndex = 44;
            resources.ApplyResources(this.doePageFilter, "doePageFilter");
            this.doePageFilter.Name = "doePageFilter";
            this.doePageFilter.ShowLabel = false;
            this.doePageFilter.ShowPage = true;
            // 
            // m_editorControl
            // 
            this.m_editorControl.AllowDrop = true;
            this.m_editorControl.AutoList = true;
            resources.ApplyResources(this.m_editorControl, "m_editorControl");
            this.m_editorControl.EditorForm = null;
            this.m_editorControl.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.m_editorControl, "");
            this.helpTopicProvider.SetHelpTopic(this.m_editorControl, "");
            this.m_editorControl.HighlightDateRangeLabels = false;
            this.m_editorControl.HighPerformanceMode = false;
            this.m_editorControl.Name = "m_editorControl";
            this.m_editorControl.ReadOnly = false;
            // 
            // trlComboBox_IndexType
            // 
            resources.ApplyResources(this.trlComboBox_IndexType, "trlComboBox_IndexType");
            this.trlComboBox_IndexType.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
            this.helpTopicProvider.SetHelpFile(this.trlComboBox_IndexType, "");
            this.helpTopicProvider.SetHelpTopic(this.trlComboBox_IndexType, "");
            this.trlComboBox_IndexType.IsPreExistedSelect = false;
            this.trlComboBox_IndexType.LocalFilterinfo = null;
            this.trlComboBox_IndexType.Name = "trlComboBox_IndexType";
            this.trlComboBox_IndexType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("trlComboBox_PrimaryTable.Properties.Buttons"))))});
            this.trlComboBox_IndexType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.trlComboBox_IndexType.ShowRestrict = true;
            // 
            // IndexEditBaseForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageIncludedColumns);
            this.Controls.Add(this.doePageFilter);
            this.Controls.Add(this.doePageStorage);
            this.Controls.Add(this.doePageGeneral);
            this.Controls.Add(this.doePageOptions);
            this.Controls.Add(this.doePageSpatial);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Tables\\Indexes\\Define_Index_Properties.htm");
            this.Name = "IndexEditBaseForm";
            this.Opacity = 1;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageGeneral,
            this.doePageStorage,
            this.doePageOptions,
            this.doePageFilter,
            this.doePageIncludedColumns,
            this.doePageSpatial});
            this.ShowSqlPage = true;
            this.Load += new System.EventHandler(this.OnIndexFormLoad);
            this.ActivePageChanged += new System.EventHandler(this.OnFormActivePageChanged);
            this.Controls.SetChildIndex(this.doePageSpatial, 0);
            this.Controls.SetChildIndex(this.doePageOptions, 0);
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.Controls.SetChildIndex(this.doePageStorage, 0);
            this.Controls.SetChildIndex(this.doePageFilter, 0);
            this.Controls.SetChildIndex(this.doePageIncludedColumns, 0);
            this.doePageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlColumnsGrid)).EndInit();
            this.pnlColumnsGrid.ResumeLayout(false);
            this.doePageOptions.ResumeLayout(false);
            this.doePageIncludedColumns.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.doePageSpatial.ResumeLayout(false);
            this.doePageStorage.ResumeLayout(false);
            this.doePageFilter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trlComboBox_IndexType.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
