/*
 * Runs a tabbed editor form for creating an index, creating one like an existing index, or editing
 * an existing one. Initialize works out from the current Trl and the selected Trls which table or
 * view the index belongs to and in which mode. It then builds an IndexPropertiesAzure model and
 * fills the name header, type combo, key-column list, filter editor and option grids from it.
 * Control event handlers write changes back into the model, regenerate the default name and reload
 * columns when the parent object changes; the included-columns and options pages are set up only
 * when first shown. GetScript validates the model and returns its script inside change
 * notifications, while the static SendScriptToEditor scripts selected indexes straight into an
 * editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Editor;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using System.Drawing;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Indexes {
    /// <summary>
    /// Unified DOE dialog for Create and Alter Index and Create Index Like action
    /// </summary>
    public class IndexEditFormAzure : SqlServerDoeForm {
        #region  Private fields

        /// <summary>
        /// Kind of object the index sits on, first taken from the model and then from the name
        /// control's container type; it follows ContainerTypeChanged and is passed to every column
        /// lookup.
        /// </summary>
        private ToadObjectType _parentObjectType;
        /// <summary>
        /// Available columns computed once in Initialize; the included-columns control is activated
        /// from this list on its first visit, while ReloadObjectColumns works on a fresh local list
        /// instead.
        /// </summary>
        private List<IndexColumnProperties> _objectColumns    = null;
        /// <summary>
        /// Passed negated as the isUserObject argument of SetControlsAsReadOnly, so with its false
        /// value the column lists and option controls are enabled.
        /// </summary>
        private bool _isParentObjectSystem                    = false;
        /// <summary>
        /// The index model every page edits and GetScript scripts; it is created in Initialize, so
        /// handlers and the IndexType setter must not run before that.
        /// </summary>
        private IndexPropertiesAzure _indexProperties         = null;
        /// <summary>
        /// Read only inside Initialize: when set for a Create, the column lists are emptied and the
        /// container name is blanked; it is reset before Initialize ends.
        /// </summary>
        private bool _noColumnsAndEmptyTableName              = false;
        /// <summary>
        /// True once the user has a non-empty name in the name box; while true,
        /// generateDefaultIndexName leaves the name alone.
        /// </summary>
        private bool _indexNameTyped                          = false;
        /// <summary>
        /// Column Trls chosen before opening the dialog from a table or view; Initialize
        /// pre-selects them in the key-column list.
        /// </summary>
        private TrlCollection preSelectedColumnsCollection;
        /// <summary>
        /// Backing field of IndexType; it changes only through the setter, which also shows or
        /// hides dependent pages.
        /// </summary>
        private EnumIndexType _indexType                      = EnumIndexType.Nonclustered;

        #endregion

        #region Constructors

    /// <summary>
    /// Builds the designer controls and hooks page activation, which lazily prepares the
    /// included-columns and options pages.
    /// </summary>
    public IndexEditFormAzure() {
      InitializeComponent();

      // The designer adds two text items from resources; clearing them leaves the list to
      // FillComboBoxIndexType, which adds EnumIndexType values that the handlers cast back.
      comboBoxIndexType.Properties.Items.Clear();

      ActivePageChanged += this.OnFormActivePageChanged;
    }

        #endregion

        /// <summary>
        /// Warns that a copied clustered index becomes nonclustered and focuses the index name.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // The column lists start disabled, as the designer leaves them, and are enabled here as
            // the on-premise editor does on load.
            SetControlsAsReadOnly(!_isParentObjectSystem, true);
            // A Create Like copy cannot stay clustered, since its parent already has that
            // clustered index.
            if (ActionType == EnumActionType.CreateLike) {
                if (_indexProperties.IndexType == EnumIndexType.Clustered) {
                    string message1 = Global.GetString(typeof(IndexEditFormAzure), "You cannot have more than one clustered index on a ");
                    string message2 = Global.GetString(typeof(IndexEditFormAzure), ", so the index type will automatically be changed to nonclustered.");
                    string type = SqlServer.Doe.Utils.DoeUtils.GetGlobalizedName(_parentObjectType).ToLower();
                    StringBuilder message = new StringBuilder(message1.Length + type.Length + message2.Length);
                    message.Append(message1).Append(type).Append(message2);
                    ConfirmationForm.Show(SQLServerConfirmations.IndexTypeAutoChangedWarning, Global.ApplicationTitle, message.ToString());
                    // The type is forced to Nonclustered on the model, the IndexType setter (to
                    // fix page visibility) and the combo, so the three agree.
                    _indexProperties.IndexType = EnumIndexType.Nonclustered;
                    IndexType = EnumIndexType.Nonclustered;
                    comboBoxIndexType.SelectedItem = EnumIndexType.Nonclustered;
                }
                doeObjectNameControl.SelectAndFocusObjectName();
            }
        }

        /// <summary>
        /// Define the way to handle the Index Type value and behavior of dependent controls.
        /// </summary>
        public virtual EnumIndexType IndexType {
            get {
                return _indexType;
            }
            set {
                // The filter page is hidden for materialized views whatever the type, and
                // otherwise shown only for nonclustered indexes.
                if (this._indexProperties.ObjectType == ToadObjectType.Materialized_view) {
                    doePageFilter.ShowPage = false;
                }
                else {
                    doePageFilter.ShowPage = (value == EnumIndexType.Nonclustered);
                }

                // Included columns exist only for nonclustered indexes, so the page is shown for
                // that type alone.
                doePageIncludedColumns.ShowPage = (value == EnumIndexType.Nonclustered);
                _indexType = value;
            }
        }

        /// <summary>
        /// Update controls depends on object type
        /// </summary>
        protected override void Initialize() {

            // trl becomes the object the index is built on; the checks below run in order and a
            // later match can replace an earlier one.
            ITrl trl = null;
            // Opened from a table or view list with objects (not columns) selected: create an
            // index on the first selected object.
            if (ActionType == EnumActionType.Unknown && Trls.Count > 0 && !Trls[0].Parser.Type.ToLower().Contains("-column")) {
				if (this.Trl is TableListTrl || this.Trl is ViewListTrl) {
					trl = Trls[0];
					ActionType = EnumActionType.Create;
				}
			}
            // Opened from a database node with a table or view selected: create an index on it.
            if (ActionType == EnumActionType.Unknown && Trls.Count > 0 && this.Trl is DatabaseTrl) {
                if (Trls[0].Parser.Type == "TABLE" || Trls[0].Parser.Type == "VIEW") {
                    trl = Trls[0];
                    ActionType = EnumActionType.Create;
                }
            }

            // Opened on a single table or view with non-column selections: create the index on
            // that object itself.
            if (ActionType == EnumActionType.Unknown && Trls.Count > 0 && !Trls[0].Parser.Type.ToLower().Contains("-column")) {
                if (this.Trl is ViewTrl || this.Trl is TableTrl)
                {
                    trl = this.Trl;
                    ActionType = EnumActionType.Create;
                }
            }

            // From an index list, Create picks the first non-system table of the schema; only when
            // the table list has no rows are non-system views searched. Unknown and Create Like
            // take the first selected index.
            if (this.Trl is IndexListTrl) {
                if (ActionType == EnumActionType.Create) {
                    TableListTrl tablesTrl = TableListTrl.GetTableListTrl(this.Trl.Connection, this.Trl.Parser.Schema);
                    ViewListTrl viewsTrl = ViewListTrl.GetViewListTrl(this.Trl.Connection, this.Trl.Parser.Schema);
                    
                    if (tablesTrl.FastTable.Rows.Count > 0) {
                        foreach (TableTrl tb in tablesTrl.GetTrls()) {
                            if (!tb.SystemObject) {
                                trl = tb;
                                _noColumnsAndEmptyTableName = false;
                                break;
                            }
                        }
                    }
                    else if (viewsTrl.FastTable.Rows.Count > 0) {
                        foreach (ViewTrl vw in viewsTrl.GetTrls()) {
                            if (!vw.SystemObject) {
                                trl = vw;
                                _noColumnsAndEmptyTableName = false;
                                break;
                            }
                        }
                    }
                }
                if (ActionType == EnumActionType.Unknown) {
                    trl = Trls[0];
                }
                if (ActionType == EnumActionType.CreateLike) {
                    trl = Trls[0];
                }
                // Here a Create without a table or view sets the flag that later empties the
                // column lists.
                if (ActionType == EnumActionType.Create && !(trl is TableTrl) && !(trl is ViewTrl))
                {
                    _noColumnsAndEmptyTableName = true;
                }
            }
            // Nothing selected on a table or view: a Create works on that object.
            if(Trls.Count == 0)
            {
                if (this.Trl is TableTrl || this.Trl is ViewTrl)
                {
                    if (ActionType == EnumActionType.Create)
                    {
                        trl = this.Trl;
                    }
                }
            }
            // An index selected under a table or view: Create targets the parent object, while
            // Create Like and Unknown target the selected index; Unknown remains the mode the rest
            // of the form uses for an existing index.
            if (Trls.Count > 0 && Trls[0].Parser.Type == "INDEX")
            {
                if (this.Trl is TableTrl || this.Trl is ViewTrl)
                {
                    if (ActionType == EnumActionType.Create)
                    {
                        trl = this.Trl;
                    }
                    if (ActionType == EnumActionType.CreateLike)
                    {
                        trl = Trls[0];
                    }
                    if (ActionType == EnumActionType.Unknown)
                    {
                        trl = Trls[0];
                    }
                }
            }
            // Columns selected under a table or view: create on the parent and remember the
            // columns for pre-selection.
            if (ActionType == EnumActionType.Unknown && Trls.Count > 0 && Trls[0].Parser.Type.ToLower().Contains("-column"))
            {
                if (this.Trl.Parser.Type == "TABLE" || this.Trl.Parser.Type == "VIEW")
                {
                    this.preSelectedColumnsCollection = (Trls.Count == 0)
                                                            ? new TrlCollection { this.Trl }
                                                            : Trls;
                    trl = this.Trl;
                    ActionType = EnumActionType.Create;
                }
            }

			// With no object found the dialog warns, cancels and disposes itself, and
			// base.Initialize is never reached.
			if (trl == null) {
				ConfirmationForm.Show(Global.GetString(typeof(IndexEditBaseForm), "Warning"), Global.GetString(typeof(IndexEditBaseForm), "There is no tables or views in the database.  Please, create a table or a view first."));
				DialogResult = DialogResult.Cancel;
				Dispose();
				return;
			}
        
            SetTrl(trl);

            DatabaseType = SqlServer.Doe.Utils.DoeUtils.GetGlobalizedName(ToadObjectType.Index);

            doeObjectNameControl.ObjectNameChanged += new EventHandler(doeObjectNameControl_ObjectNameChanged);

            // SaveOriginalData is passed so the model keeps the loaded values as well as the
            // edited ones.
            _indexProperties = new IndexPropertiesAzure(this.Trl, ActionType, TableProperties.EnumInitialOptions.SaveOriginalData);
            _parentObjectType = _indexProperties.ObjectType;
            indexSpatialGrid.SelectedObject = _indexProperties.SpatialProperties;

            string property = String.Empty;
            // The second Extra entry, when present, is handed to the name control as is; otherwise
            // an empty string is passed.
            if (this.Trl.Parser.Extra != null && this.Trl.Parser.Extra.Length >= 2)
            {
                property = this.Trl.Parser.Extra[1];
            }
            doeObjectNameControl.ActivateControl(this.Trl.Parser.Schema, property, _indexProperties.ObjectName, _indexProperties.IndexName, this.Trl, ActionType, _parentObjectType);
            doeObjectNameControl.AddControlToHeader(Global.GetString(typeof(IndexEditFormAzure), "&Index Type:"), comboBoxIndexType);
            // The initial selection is made before SelectedIndexChanged is hooked, so it does not
            // run the handler or the IndexType setter; page visibility is set explicitly further
            // down instead.
            FillComboBoxIndexType();
            comboBoxIndexType.SelectedIndex = 0;
            if (ActionType != EnumActionType.Create) {
                comboBoxIndexType.SelectedItem = _indexProperties.IndexType;
            }
            else {
                comboBoxIndexType.SelectedItem = EnumIndexType.Nonclustered;
            }
            // A copied index keeps the type chosen above (Nonclustered after the OnLoad warning),
            // so the combo is locked.
            if(ActionType == EnumActionType.CreateLike)
            {
                comboBoxIndexType.Properties.ReadOnly = true;
            }

            comboBoxIndexType.SelectedIndexChanged += new EventHandler(comboBoxIndexType_SelectedIndexChanged);
            doeObjectNameControl.ContainerTypeChanged += new EventHandler(doeObjectNameControl_ContainerTypeChanged);
            // Re-read after the name control is activated, as the control's container type
            // replaces the model's value.
            _parentObjectType = doeObjectNameControl.ContainerType;

            indexColumnsEditControl.UpDownButtonsVisible = true;
            indexColumnsEditControl.GridLeftCaption = Global.GetString(typeof(IndexEditFormAzure), "Available columns:");
            indexColumnsEditControl.GridRightCaption = Global.GetString(typeof(IndexEditFormAzure), "Index columns:");

            // A Create lists every column of the parent; other modes list only the columns not
            // already used as key or included columns of the index.
            if (ActionType == EnumActionType.Create) {
                _objectColumns = GetObjectColumns(this.Trl, _indexProperties.Database, _indexProperties.ObjectSchema,
                                                  _indexProperties.ObjectName, _parentObjectType, true);
            }
            else {
                _objectColumns = GetObjectColumns(this.Trl, _indexProperties, _parentObjectType);
            }
            if (_noColumnsAndEmptyTableName && ActionType == EnumActionType.Create) {
                _objectColumns.Clear();
            }

            // The key-column control gets the available list and the model, so moving columns
            // edits the model directly.
            indexColumnsEditControl.ActivateControl(EnumIndexColumnType.KeyColumn, _objectColumns, _indexProperties);
            indexColumnsEditControl.ShowSortOrderColumn(true);

            // Rows whose Name matches a pre-selected column's DatabaseObject are selected, then
            // AddIndexColumn is called on the control even when nothing matched.
            if (preSelectedColumnsCollection != null)
            {
                List<string> list = new List<string>();
                foreach (ITrl columnTrl in preSelectedColumnsCollection)
                {
                    list.Add(columnTrl.Parser.DatabaseObject);
                }
                if (list.Count > 0)
                {
                    indexColumnsEditControl.SelectRows(list, "Name");
                }
                indexColumnsEditControl.AddIndexColumn();
            }
            // The filter text is loaded before the change handler is attached, so loading does not
            // write it back.
            m_editorControl.LoadString(_indexProperties.Filter);
            m_editorControl.Editor.DocumentTextChanged += Editor_DocumentTextChanged;

            // Same visibility rules as the IndexType setter, applied here by hand because the
            // setter did not run during setup.
            if (_parentObjectType == ToadObjectType.Materialized_view) {
                doePageFilter.ShowPage = false;
            }
            else {
                doePageFilter.ShowPage = (_indexProperties.IndexType == EnumIndexType.Nonclustered);
            }

            doePageIncludedColumns.ShowPage = (_indexProperties.IndexType == EnumIndexType.Nonclustered);

            doePageSpatial.ShowPage = (_indexProperties.IndexType == EnumIndexType.Spatial);
            doeObjectNameControl.DataBaseNameChanged += new EventHandler(doeObjectNameControl_DataBaseNameChanged);
            doeObjectNameControl.ContainerNameChanged += new EventHandler(doeObjectNameControl_TableNameChanged);

            // The type of a spatial index cannot be changed, so the combo is disabled.
            if (_indexProperties.IndexType == EnumIndexType.Spatial) {
                comboBoxIndexType.Enabled = false;
            }

            if (ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.Create) {
                generateDefaultIndexName();
                doeObjectNameControl.SelectAndFocusObjectName();
            }
            // The container-name handler is detached while the name is set to an empty
            // placeholder, so ReloadObjectColumns does not run for it; the handler is then
            // reattached.
            if (_noColumnsAndEmptyTableName && ActionType == EnumActionType.Create) {
                doeObjectNameControl.ContainerNameChanged -= new EventHandler(doeObjectNameControl_TableNameChanged);
                doeObjectNameControl.ContainerNameAssign(new VirtualChildTrl(this.Trl.Connection, String.Empty));
                ClearColumnsControls();
                doeObjectNameControl.ContainerNameChanged += new EventHandler(doeObjectNameControl_TableNameChanged);

            }            
            _noColumnsAndEmptyTableName = false;
            // Key-column changes refresh the spatial grid and rebuild the default name.
            _indexProperties.IndexColumns.Changed += IndexColumns_Changed;
            // Add all fills the key list in place, with no Changed event; the control tells of it.
            indexColumnsEditControl.ColumnListChanged += IndexColumns_Changed;

            base.Initialize();
        }

        /// <summary>
        /// Builds "idx_" + type name + "_" + container + "_" + key columns joined by '_'; with
        /// container Orders and keys Id, Name the tail is "Orders_Id_Name". With no key columns the
        /// name ends in "Orders_", since only the column part is trimmed. Existing indexes
        /// (Unknown) and typed names are left untouched.
        /// </summary>
        private void generateDefaultIndexName() {
            if (!_indexNameTyped && ActionType != EnumActionType.Unknown) {
                StringBuilder bld = new StringBuilder(40);
                foreach (IndexColumnProperties colProp in _indexProperties.IndexColumns.GetColumnsList(EnumIndexColumnType.KeyColumn)) {
                    bld.Append(colProp.ColumnName).Append('_');
                }
                // Detaching the handler keeps _indexNameTyped false, so the next column change can
                // regenerate the name; the model's IndexName is therefore not updated here.
                doeObjectNameControl.ObjectNameChanged -= new EventHandler(doeObjectNameControl_ObjectNameChanged);
                doeObjectNameControl.ObjectName = "idx_" + _indexType.GlobalizedName() + "_" + doeObjectNameControl.ContainerName + "_" + bld.ToString().TrimEnd(new[] { '_', ' ' });
                doeObjectNameControl.ObjectNameChanged += new EventHandler(doeObjectNameControl_ObjectNameChanged);
            }
        }

        /// <summary>
        /// Spatial properties may depend on the key columns, so the grid is rebound before the name
        /// is rebuilt.
        /// </summary>
        private void IndexColumns_Changed(object sender, EventArgs e)
        {
            indexSpatialGrid.SelectedObject = _indexProperties.SpatialProperties;
            generateDefaultIndexName();
        }

        /// <summary>
        /// A new database makes the listed columns meaningless, so they are cleared and not
        /// reloaded here.
        /// </summary>
        private void doeObjectNameControl_DataBaseNameChanged(object sender, EventArgs e)
        {
            ContextDatabaseForAzure = doeObjectNameControl.DatabaseName;
            _indexProperties.Database = doeObjectNameControl.DatabaseName;
            ClearColumnsControls();
        }

		/// <summary>
		/// Only activated controls are cleared, as the included-columns control may not be
		/// activated yet.
		/// </summary>
		private void ClearColumnsControls()
        {
			if (indexColumnsEditControl.IsActivated) {
                indexColumnsEditControl.Clear();
            }
            if (includeColumnsEditControl.IsActivated) {
                includeColumnsEditControl.Clear();
            }
        }

        /// <summary>
        /// A different parent object needs its columns loaded before the default name can include
        /// its name.
        /// </summary>
        private void doeObjectNameControl_TableNameChanged(object sender, EventArgs e) {
            ReloadObjectColumns();
            generateDefaultIndexName();
        }

        /// <summary>
        /// With an empty schema or container name the lists stay cleared and disabled; otherwise
        /// the model is pointed at the new object and both lists are refilled.
        /// </summary>
        private void ReloadObjectColumns() {
            ClearColumnsControls();
            if (doeObjectNameControl.SchemaName.Length == 0 || doeObjectNameControl.ContainerName == null || doeObjectNameControl.ContainerName.Length == 0) {
                SetControlsAsReadOnly(false, false);
                return;
            }

            _indexProperties.ObjectName = doeObjectNameControl.ContainerName;
            _indexProperties.ObjectSchema = doeObjectNameControl.SchemaName;
            List<IndexColumnProperties> objectColumns;
            // isDialogLoading is false, so the columns are always looked up by database, schema
            // and name rather than read from this.Trl.
            objectColumns = GetObjectColumns(this.Trl, doeObjectNameControl.DatabaseName, doeObjectNameControl.SchemaName, doeObjectNameControl.ContainerName, _parentObjectType, false);
            if (indexColumnsEditControl.IsActivated) {
                indexColumnsEditControl.LoadObjectColumnsList(objectColumns);
            }
            // The included-columns control is activated here if the page has not been visited yet,
            // so it matches the new parent.
            if (includeColumnsEditControl.IsActivated) {
                includeColumnsEditControl.LoadObjectColumnsList(objectColumns);
            }
            else {
                includeColumnsEditControl.ActivateControl(EnumIndexColumnType.IncludeColumn, objectColumns, _indexProperties);
            }

            SetControlsAsReadOnly(!_isParentObjectSystem, false);
        }

        /// <summary>
        /// disableAll also covers the SQL page, options grid and type combo; the combo stays
        /// disabled for Alter even when isUserObject is true.
        /// </summary>
        private void SetControlsAsReadOnly(bool isUserObject, bool disableAll) {
            if (disableAll) {
                base.ShowSqlPage = isUserObject;
                indexOptionsGrid.Enabled = isUserObject;
                comboBoxIndexType.Enabled = isUserObject && !(ActionType == EnumActionType.Alter);
            }
            indexColumnsEditControl.IsEnabled(isUserObject);
            // The included-columns control is enabled or disabled only while its page is shown.
            if (doePageIncludedColumns.ShowPage) {
                includeColumnsEditControl.IsEnabled(isUserObject);
            }
        }

        /// <summary>
        /// Every edit in the filter editor is copied into the model at once, so GetScript sees the
        /// current text.
        /// </summary>
        private void Editor_DocumentTextChanged(object sender, DocumentModificationEventArgs e)
        {
            _indexProperties.Filter = m_editorControl.Editor.Text;
        }

		private void doeObjectNameControl_ObjectNameChanged(Object sender, EventArgs e)
		{
			this._indexProperties.IndexName = this.doeObjectNameControl.ObjectName;
			this.DatabaseObject = this.doeObjectNameControl.ObjectName;
			// Clearing the name box switches automatic naming back on.
			if (string.IsNullOrEmpty(this.doeObjectNameControl.ObjectName))
				this._indexNameTyped = false;
			else
				this._indexNameTyped = true;
		}

		/// <summary>
		/// The selected type goes to the model and through the IndexType setter, then the spatial
		/// page follows it.
		/// </summary>
		private void comboBoxIndexType_SelectedIndexChanged(Object sender, EventArgs e)
		{
			_indexProperties.IndexType = (EnumIndexType)comboBoxIndexType.SelectedItem;
			IndexType = (EnumIndexType)comboBoxIndexType.SelectedItem;
            doePageSpatial.ShowPage = (_indexProperties.IndexType == EnumIndexType.Spatial);
		}

		/// <summary>
		/// A new container type refills the combo, because materialized views offer no Spatial
		/// entry.
		/// </summary>
		private void doeObjectNameControl_ContainerTypeChanged(Object sender, EventArgs e)
		{
			this._parentObjectType = this.doeObjectNameControl.ContainerType;
			this._indexProperties.ObjectType = this.doeObjectNameControl.ContainerType;
			// Read before the refill, which clears the items.
			var prevIndexType = (EnumIndexType)comboBoxIndexType.SelectedItem;
			FillComboBoxIndexType();
			// A spatial choice falls back to Nonclustered unless the new container is a View.
			if (prevIndexType != EnumIndexType.Clustered && prevIndexType != EnumIndexType.Nonclustered && _parentObjectType != ToadObjectType.View) {
				comboBoxIndexType.SelectedItem = EnumIndexType.Nonclustered;
			}
		}

        private void OnFormActivePageChanged(object sender, EventArgs e)
        {
            // The included-columns control is built from _objectColumns on its first visit; it is
            // disabled when the key-column control reports ObjectColumnsQuantity of zero and the
            // model has no included columns.
            if (ActivePage == doePageIncludedColumns) {
                if (!includeColumnsEditControl.IsActivated) {
                    includeColumnsEditControl.ActivateControl(EnumIndexColumnType.IncludeColumn, _objectColumns, _indexProperties);
                }
                if (indexColumnsEditControl.ObjectColumnsQuantity == 0 && _indexProperties.IndexColumns.GetColumnsList(EnumIndexColumnType.IncludeColumn).Count == 0) {
                    includeColumnsEditControl.Enabled = false;
                }
                else {
                    includeColumnsEditControl.Enabled = true;
                }
            } else if (ActivePage == doePageOptions) {
                // The options grid is bound to the model only the first time its page is shown.
                CheckIfPropGridWasntSelected();
            }
        }

        private void CheckIfPropGridWasntSelected() {
            if (indexOptionsGrid.SelectedObject == null) {
                indexOptionsGrid.SelectedObject = _indexProperties;
            }
        }

        /// <summary>
        /// While loading a Create on a table or view, columns come straight from that Trl;
        /// otherwise the object is looked up by name. Each column becomes an Original-type entry
        /// with name and datatype, and a failed lookup yields an empty list.
        /// </summary>
        private List<IndexColumnProperties> GetObjectColumns(ITrl trl, String dataBaseName, String schemaName, String objectName, ToadObjectType parentObjectType, bool isDialogLoading) {
            TrlCollection columnsTrlCollection;
            List<IndexColumnProperties> objectColumnsList = new List<IndexColumnProperties>();
            if ((trl is TableTrl || trl is ViewTrl)) {
                if (isDialogLoading && ActionType == EnumActionType.Create) {
                    columnsTrlCollection = GetColumnsList(trl);
                }
                else {
                    columnsTrlCollection = GetColumnsList(GetDatabaseObjectTrl(Connection, dataBaseName, schemaName, objectName, parentObjectType));
                }
            }
            else {
                columnsTrlCollection = GetColumnsList(GetDatabaseObjectTrl(Connection, dataBaseName, schemaName, objectName, parentObjectType));
            }
            foreach (ColumnTrl columnTrl in columnsTrlCollection) {
                IndexColumnProperties indColumn = new IndexColumnProperties(EnumIndexColumnType.Original);
                indColumn.ColumnName = columnTrl.Name;
                indColumn.DataType = columnTrl.Datatype;
                objectColumnsList.Add(indColumn);
            }
            return objectColumnsList;
        }

        /// <summary>
        /// Returns null unless the connection and all three names are present, and GetColumnsList
        /// turns that null into an empty collection.
        /// </summary>
        private static ITrl GetDatabaseObjectTrl(Quest.Toad.Db.IConnection connection, String databaseName, String schemaName, String objectName, ToadObjectType objectType) {
            ITrl trl = null;
            if (connection != null && !String.IsNullOrEmpty(databaseName) && !String.IsNullOrEmpty(schemaName) && !String.IsNullOrEmpty(objectName)) {
                trl = DatabaseObjectsLoader.GetDatabaseObject(connection, databaseName, schemaName, objectName, objectType);
            }
            return trl;
        }

        /// <summary>
        /// Anything other than a table or view Trl, null included, gives an empty collection.
        /// </summary>
        private TrlCollection GetColumnsList(ITrl trl) {
            TrlCollection columnsCollection = new TrlCollection();
            if (trl is TableTrl) {
                columnsCollection = ((TableTrl)trl).GetColumnTrls();
            }
            else if (trl is ViewTrl) {
                columnsCollection = ((ViewTrl)trl).GetColumnTrls();
            }
            return columnsCollection;
        }

        /// <summary>
        /// Filters out the columns the index already uses: table columns A, B, C with key A and
        /// included C leave only B.
        /// </summary>
        private List<IndexColumnProperties> GetObjectColumns(ITrl trl, IndexPropertiesAzure existedIndexProps, ToadObjectType parentObjectType) {
            EnumColumnSearchResult searchResult = EnumColumnSearchResult.ColumnNotExists;
            List<IndexColumnProperties> columnsList = new List<IndexColumnProperties>();
            List<IndexColumnProperties> objectColumnsList = GetObjectColumns(trl, existedIndexProps.Database, existedIndexProps.ObjectSchema, existedIndexProps.ObjectName, parentObjectType, true);
            foreach (IndexColumnProperties newColumn in objectColumnsList) {
                // Included columns are checked only when the name is not a key column.
                searchResult = existedIndexProps.IndexColumns.FindColumn(newColumn.ColumnName, EnumIndexColumnType.KeyColumn);
                if (searchResult == EnumColumnSearchResult.ColumnNotExists) {
                    searchResult = existedIndexProps.IndexColumns.FindColumn(newColumn.ColumnName, EnumIndexColumnType.IncludeColumn);
                }
                if (searchResult == EnumColumnSearchResult.ColumnNotExists) {
                    columnsList.Add(newColumn);
                }
            }
            return columnsList;
        }

        /// <summary>
        /// An existing index offers only Spatial if it is spatial, or else only Nonclustered and
        /// Clustered, so editing cannot switch to or from spatial.
        /// </summary>
        private void FillComboBoxIndexType() {
            comboBoxIndexType.Properties.Items.Clear();
            if (ActionType == EnumActionType.Unknown) {
                if (_indexProperties.IndexType == EnumIndexType.Spatial) {
                    comboBoxIndexType.Properties.Items.Add(EnumIndexType.Spatial);
                }
                else {
                    comboBoxIndexType.Properties.Items.Add(EnumIndexType.Nonclustered);
                    comboBoxIndexType.Properties.Items.Add(EnumIndexType.Clustered);
                }
            }
            else {
                // New indexes may also be spatial, except on materialized views.
                comboBoxIndexType.Properties.Items.Add(EnumIndexType.Nonclustered);
                comboBoxIndexType.Properties.Items.Add(EnumIndexType.Clustered);
                if (_indexProperties.ObjectType != ToadObjectType.Materialized_view) {
                    comboBoxIndexType.Properties.Items.Add(EnumIndexType.Spatial);
                }
            }
            // Showing as many rows as items keeps the drop-down from scrolling.
            comboBoxIndexType.Properties.DropDownRows = comboBoxIndexType.Properties.Items.Count;
        }

        public override ScriptInfo GetScript() {
            ScriptInfo scriptInfo = new ScriptInfo();
            // The name box's name is copied in, since a generated name is written with its handler detached.
            _indexProperties.IndexName = doeObjectNameControl.ObjectName;
            // On errors the result carries only the errors and no script.
            if (!CheckForErrors(scriptInfo))
                return scriptInfo;
            ITrl parentTrl = null;
            // Non-Unknown modes look the parent up from the model's current database, schema and
            // name, since the user may have changed them; an existing index uses this.Trl.
            if (ActionType != EnumActionType.Unknown) {
                parentTrl = DatabaseObjectsLoader.GetDatabaseObject(Connection, _indexProperties.Database, _indexProperties.ObjectSchema, _indexProperties.ObjectName, _parentObjectType);
            }
            else {
                parentTrl = Trl;
            }

            NotificationInfo table_notify = new NotificationInfo(ObjectActivity.Altered, parentTrl);

            // Editing a spatial index also sends an altered notification for its table.
            if (ActionType == EnumActionType.Unknown && _indexProperties.IndexType == EnumIndexType.Spatial) {
                TableTrl trlTable = Quest.Toad.SqlServer.Trl.Tables.TableTrl.GetTableTrl(this.Connection, this._indexProperties.Database, this._indexProperties.ObjectSchema, this._indexProperties.ObjectName);
                scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Altered, trlTable));
            }

            // The script text is passed on only by appending it to the parent's altered
            // notification.
            string scriptText = _indexProperties.GetScript(null, null);

            table_notify.Append(scriptText);
            scriptInfo.NotificationInfo.Add(table_notify);

            // The model's database becomes the context database for running the script.
            ContextDatabaseForAzure = this._indexProperties.Database;

            return scriptInfo;
        }

        /// <summary>
        /// Scan doe data and return possible issues via <see cref="ScriptInfo"/> instance
        /// </summary>
        private bool CheckForErrors(ScriptInfo scriptInfo) {
            ScriptError scriptError = null;

            // Earlier error marks are removed first, so only current problems are shown; both
            // checks run, so two errors can be reported at once.
            errorProvider.Clear();

            if (String.IsNullOrEmpty(doeObjectNameControl.ObjectName)) {
                scriptError = new ScriptError(
                    Global.GetString(typeof(IndexEditFormAzure), "Missing Name"),
                    Global.GetString(typeof(IndexEditFormAzure), "You must specify an database name"),
                    doePageGeneral,
                    doeObjectNameControl.MissingNameExceptionPlace,
                    null);
                errorProvider.SetError(doeObjectNameControl.MissingNameExceptionPlace, scriptError.Description);
                scriptInfo.Errors.Add(scriptError);
            }

            // An index needs at least one key column; included columns do not count.
            if (_indexProperties.IndexColumns.Count(EnumIndexColumnType.KeyColumn) == 0) {
                scriptError = new ScriptError(
                    Global.GetString(typeof(IndexEditFormAzure), "Missing Key Column"),
                    Global.GetString(typeof(IndexEditFormAzure), "You must add at least one column to the index key column."),
                    doePageGeneral,
                    indexColumnsEditControl,
                    labelControlColumnsList);
                errorProvider.SetError(labelControlColumnsList, scriptError.Description);
                scriptInfo.Errors.Add(scriptError);
            }

            // Succeeds only when no error was added.
            return scriptInfo.Errors.Count <= 0;
        }

        /// <summary>
        /// Lets the form accept several selected Trls, which Initialize reads through Trls.
        /// </summary>
        [Browsable(false)]
        protected override bool HandleMultipleTrls {
            get { return true; }
        }

        /// <summary>
        /// Any Trl on the same connection is accepted, whatever its type.
        /// </summary>
        protected override bool HandleType(ITrl trl) {
            return trl.Connection == this.Connection;
        }

        /// <summary>
        /// Static menu handler: every selected index is loaded as Create Like and its script
        /// appended to one buffer, each using the editor options of its own connection.
        /// </summary>
        public static void SendScriptToEditor(object sender, ItemClickEventArgs e) {
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            if (uiActionEntry != null) {
                ITrl[] inputTrls = uiActionEntry.UIInvocationPoint.GetDataTrls();
                StringBuilder sb = new StringBuilder();
                // With no selected Trls nothing is opened.
                if (inputTrls.Length > 0) {
                    foreach (ITrl trl in inputTrls) {
                        IndexPropertiesAzure indexProperties = new IndexPropertiesAzure(trl, EnumActionType.CreateLike, TableProperties.EnumInitialOptions.SaveOriginalData);
                        ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsAlterInEditor(trl.Connection);
                        indexProperties.GetScript(sb, scriptOptions);
                    }
                    ITrl contextTrl = UIActionEntry.GetContextTrl(uiActionEntry);
                    // A single index is described by its own description, several by the context
                    // object's name.
                    String description = inputTrls.Length == 1 ? inputTrls[0].Description : contextTrl.Name;
                    ScriptUtils.OpenScriptInEditor(sb, ScriptOptions.GetScriptOptionsAlterInEditor(inputTrls[0].Connection), inputTrls[0], description);
                }
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds the error provider, so disposing it releases that provider too.
			if ( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Designer generated code

        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl doePageGeneral;
        private Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl doeObjectNameControl;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxIndexType;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private IndexColumnsEditControl indexColumnsEditControl;
        private DevExpress.XtraEditors.LabelControl labelControlColumnsList;
        private Quest.Toad.Doe.Base.DoePageControl doePageOptions;
        private Quest.Toad.Doe.Base.DoePageControl doePageIncludedColumns;
        private Quest.Toad.Doe.Base.DoePageControl doePageFilter;
        private Quest.Toad.Editor.EditorControl m_editorControl;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid indexOptionsGrid;
        private IndexColumnsEditControl includeColumnsEditControl;
        private System.Windows.Forms.Panel m_panelColumns;
        private Quest.Toad.Doe.Base.DoePageControl doePageSpatial;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid indexSpatialGrid;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndexEditFormAzure));
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.m_panelColumns = new System.Windows.Forms.Panel();
			this.labelControlColumnsList = new DevExpress.XtraEditors.LabelControl();
			this.indexColumnsEditControl = new Quest.Toad.SqlServer.Doe.Indexes.IndexColumnsEditControl();
			this.comboBoxIndexType = new DevExpress.XtraEditors.ComboBoxEdit();
			this.doeObjectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageOptions = new Quest.Toad.Doe.Base.DoePageControl();
			this.indexOptionsGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.doePageIncludedColumns = new Quest.Toad.Doe.Base.DoePageControl();
			this.includeColumnsEditControl = new Quest.Toad.SqlServer.Doe.Indexes.IndexColumnsEditControl();
			this.doePageFilter = new Quest.Toad.Doe.Base.DoePageControl();
			this.m_editorControl = new Quest.Toad.Editor.EditorControl();
			this.doePageSpatial = new Quest.Toad.Doe.Base.DoePageControl();
			this.indexSpatialGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.doePageGeneral.SuspendLayout();
			this.m_panelColumns.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxIndexType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.doePageOptions.SuspendLayout();
			this.doePageIncludedColumns.SuspendLayout();
			this.doePageFilter.SuspendLayout();
			this.doePageSpatial.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// globalImageListManager
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.doePageGeneral.Controls.Add(this.m_panelColumns);
			this.doePageGeneral.Controls.Add(this.comboBoxIndexType);
			this.doePageGeneral.Controls.Add(this.doeObjectNameControl);
			this.doePageGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
			this.doePageGeneral.ImageIndex = 44;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			// 
			// m_panelColumns
			// 
			this.m_panelColumns.Controls.Add(this.labelControlColumnsList);
			this.m_panelColumns.Controls.Add(this.indexColumnsEditControl);
			resources.ApplyResources(this.m_panelColumns, "m_panelColumns");
			this.helpTopicProvider.SetHelpFile(this.m_panelColumns, "");
			this.helpTopicProvider.SetHelpTopic(this.m_panelColumns, "");
			this.m_panelColumns.Name = "m_panelColumns";
			// 
			// labelControlColumnsList
			// 
			this.helpTopicProvider.SetHelpFile(this.labelControlColumnsList, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControlColumnsList, "");
			resources.ApplyResources(this.labelControlColumnsList, "labelControlColumnsList");
			this.labelControlColumnsList.Name = "labelControlColumnsList";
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
			// comboBoxIndexType
			// 
			resources.ApplyResources(this.comboBoxIndexType, "comboBoxIndexType");
			this.helpTopicProvider.SetHelpFile(this.comboBoxIndexType, "");
			this.helpTopicProvider.SetHelpTopic(this.comboBoxIndexType, "");
			this.comboBoxIndexType.Name = "comboBoxIndexType";
			this.comboBoxIndexType.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxIndexType.Properties.AutoHeight")));
			this.comboBoxIndexType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxIndexType.Properties.Buttons")))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("comboBoxIndexType.Properties.Buttons1"))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("comboBoxIndexType.Properties.Buttons2"))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("comboBoxIndexType.Properties.Buttons3"))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("comboBoxIndexType.Properties.Buttons4"))),
            ((DevExpress.XtraEditors.Controls.EditorButton)(resources.GetObject("comboBoxIndexType.Properties.Buttons5")))});
			this.comboBoxIndexType.Properties.DropDownRows = 3;
			this.comboBoxIndexType.Properties.Items.AddRange(new object[] {
            resources.GetString("comboBoxIndexType.Properties.Items"),
            resources.GetString("comboBoxIndexType.Properties.Items1")});
			this.comboBoxIndexType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			// 
			// doeObjectNameControl
			// 
			this.doeObjectNameControl.Appearance.Options.UseFont = true;
			this.doeObjectNameControl.CanGiveFocus = false;
			this.doeObjectNameControl.DatabaseName = "";
			resources.ApplyResources(this.doeObjectNameControl, "doeObjectNameControl");
			this.helpTopicProvider.SetHelpFile(this.doeObjectNameControl, "");
			this.helpTopicProvider.SetHelpTopic(this.doeObjectNameControl, "");
			this.doeObjectNameControl.MinimumSize = new System.Drawing.Size(200, 26);
			this.doeObjectNameControl.Name = "doeObjectNameControl";
			this.doeObjectNameControl.ObjectName = "";
			this.doeObjectNameControl.SchemaName = "";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// doePageOptions
			// 
			this.doePageOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.doePageOptions.Controls.Add(this.indexOptionsGrid);
			this.doePageOptions.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageOptions, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageOptions, "");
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
			this.helpTopicProvider.SetHelpFile(this.doePageIncludedColumns, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageIncludedColumns, "");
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
			this.includeColumnsEditControl.GridRightCaption = "Index columns:";
			this.helpTopicProvider.SetHelpFile(this.includeColumnsEditControl, "");
			this.helpTopicProvider.SetHelpTopic(this.includeColumnsEditControl, "");
			this.includeColumnsEditControl.Name = "includeColumnsEditControl";
			this.includeColumnsEditControl.RemovingButtonsEnabled = false;
			this.includeColumnsEditControl.TabStop = false;
			this.includeColumnsEditControl.UpDownButtonsVisible = false;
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
			this.m_editorControl.HighPerformanceMode = false;
			this.m_editorControl.Name = "m_editorControl";
			this.m_editorControl.ReadOnly = false;
			// 
			// doePageSpatial
			// 
			this.doePageSpatial.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.doePageSpatial.Controls.Add(this.indexSpatialGrid);
			this.doePageSpatial.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageSpatial, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageSpatial, "");
			this.doePageSpatial.ImageIndex = 44;
			resources.ApplyResources(this.doePageSpatial, "doePageSpatial");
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
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.doePageGeneral);
			this.Controls.Add(this.doePageSpatial);
			this.Controls.Add(this.doePageFilter);
			this.Controls.Add(this.doePageIncludedColumns);
			this.Controls.Add(this.doePageOptions);
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			this.Name = "IndexEditFormAzure";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageGeneral,
            this.doePageOptions,
            this.doePageFilter,
            this.doePageIncludedColumns,
            this.doePageSpatial});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this.doePageOptions, 0);
			this.Controls.SetChildIndex(this.doePageIncludedColumns, 0);
			this.Controls.SetChildIndex(this.doePageFilter, 0);
			this.Controls.SetChildIndex(this.doePageSpatial, 0);
			this.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.doePageGeneral.ResumeLayout(false);
			this.m_panelColumns.ResumeLayout(false);
			this.m_panelColumns.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxIndexType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.doePageOptions.ResumeLayout(false);
			this.doePageIncludedColumns.ResumeLayout(false);
			this.doePageFilter.ResumeLayout(false);
			this.doePageSpatial.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
    }
}
