/*
 * Holds the settings of one table or view index, loads them from an existing index through trl
 * objects, and turns them into CREATE, ALTER INDEX REBUILD/SET, DROP plus CREATE, or DISABLE
 * T-SQL. InitializeIndexProperties must run first: it fixes the object, schema, database, action
 * type and column list, and for Alter or CreateLike loads the current index. OnInitializationDone
 * then clones that state into _originIndexProp. GetScript dispatches on the action type; for Alter
 * the current values are compared against that snapshot to pick the cheapest statement that
 * reaches the new state. CalculateEditable and CalculateVisible tie the grid options to Unique,
 * the index type and the object type.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    /// <summary>
    /// Holds index properties for the Azure
    /// </summary>
    public sealed class IndexPropertiesAzure : IndexPropertiesBase, IIndexProperties
    {
        #region Variables
        #region index Attributes variales
        /// <summary>
        /// Index name; for an index trl it is taken from Parser.DatabaseObject, otherwise it stays
        /// empty until IndexName is set.
        /// </summary>
        private string _indexName = string.Empty;

        /// <summary>
        /// Filled from the trl parser's Schema part in InitializeIndexProperties, and used as the
        /// database argument of every trl lookup.
        /// </summary>
        private string _databaseName = string.Empty;

        /// <summary>
        /// Object owner name
        /// </summary>
        private string _schemaName = string.Empty;

        /// <summary>
        /// Object name to which index belongs
        /// </summary>
        private string _objectName = string.Empty;

        /// <summary>
        /// Where condition applied on index
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// Object type(it can be either table or view) on which index is created
        /// </summary>
        private string _objectType;
        /// <summary>
        /// Object type Enum
        /// </summary>
        private ToadObjectType _objectTypeEnum;

        /// <summary>
        /// Major and minor server version read from the connection; the major part selects the
        /// IndexColumnsList implementation through CreateInstance.
        /// </summary>
        private int _dataBaseVersionMajor;
        private int _dataBaseVersionMinor;

        /// <summary>
        /// whether its clustered, nonclustered or spatial etc.
        /// </summary>
        private EnumIndexType _indexType = EnumIndexType.Nonclustered;

        /// <summary>
        /// Selects the script path in GetScript and the rules in
        /// CalculateEditable/CalculateVisible; Alter and CreateLike also make OnInitializationDone
        /// snapshot the loaded state.
        /// </summary>
        private EnumActionType _actionType;

        //index columns holder
        private IndexColumnsList _indexColumnList;

        /// <summary>
        /// Snapshot of the loaded index, taken in OnInitializationDone for Alter and CreateLike.
        /// Every Is...Required check and CompareSetSpatialOptions dereferences it, so those checks
        /// need that snapshot to exist.
        /// </summary>
        private IndexPropertiesAzure _originIndexProp;

        /// <summary>
        /// Holds information related to SQL server table index spatial options
        /// </summary>
        private SpatialProperties _spatialProperties;
        #endregion

        #region Script Parameters
        /// <summary>
        /// Create an index enabled or disabled i.e., USE STATISTICS OPTION
        /// </summary>
        private bool _par_useIndex = true;
        /// <summary>
        /// Option flags written out by AddOption as NAME = ON or NAME = OFF.
        /// </summary>
        private bool _par_ignore_dup_key;
        private bool _par_statistics_norecompute;
        private bool _par_online;
        private bool _par_unique;
        #endregion
        #endregion

        /// <summary>
        /// Index trl fetched in OnPropertiesLoaded; GetScriptAlter casts it to ITrlDrop to get the
        /// DROP statement for a clustered-to-nonclustered change.
        /// </summary>
        private IndexTrl _indexChildTrl;

        #region Properties
        #region Script Parameters
        /// <summary>
        /// Indicates whether the index is Unique or not
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedName("Unique")]
        [GlobalizedCategory(" Basic Attributes")]
        public bool Par_Unique
        {
            // For a clustered view index the getter writes true into the field on every read. The
            // forced value therefore remains after the type changes, and CalculateEditable locks
            // the checkbox in this case.
            get
            {
                //For indexed columned in a view with clustered, by default a unique index is created, so
                //'Unique' is checked and 'Ignore duplicate values' is unchecked and both are disabled.
                if (ObjectType == ToadObjectType.View && _indexType == EnumIndexType.Clustered)
                {
                    _par_unique = true;
                }
                return _par_unique;
            }
            set
            {
                _par_unique = value;
                // Raises the update notification. Unlike the other option setters this one
                // notifies, because CalculateEditable derives Online and Ignore duplicate
                // editability from Unique.
                OnPropertiesUpdated(this, null);
            }
        }

        /// <summary>
        /// Create an index enabled or disabled i.e., USE STATISTICS OPTION
        /// </summary>
        [GlobalizedName("Enabled")]
        [PropertyOrder(10)]
        [GlobalizedCategory(" Basic Attributes")]
        public bool Par_UseIndex
        {
            get { return _par_useIndex; }
            set
            {
                _par_useIndex = value;
            }
        }

        /// <summary>
        /// Indicates whether duplicate key values are ignored
        /// </summary>
        [GlobalizedCategory("Additional Attributes")]
        [GlobalizedName("Ignore duplicate values")]
        [PropertyOrder(20)]
        public bool Par_Ignore_Dup_Key
        {
            get
            {
                return _par_ignore_dup_key;
            }
            set
            {
                _par_ignore_dup_key = value;
            }
        }

        /// <summary>
        /// Allows online index creation
        /// </summary>
        [GlobalizedCategory("Additional Attributes")]
        [PropertyOrder(20)]
        [GlobalizedName("Allow online processing of DML statements while creating the index")]
        public bool Par_Online
        {
            get { return _par_online; }
            set { _par_online = value; }
        }
        #endregion

        /// <summary>
        /// Indicated whether compile the statistics are generated during index creation
        /// </summary>
        [PropertyOrder(20)]
        [GlobalizedName("Do not recompute statistics automatically")]
        [GlobalizedCategory("Additional Attributes")]
        public bool Par_Statistics_NoRecompute
        {
            get { return _par_statistics_norecompute; }
            set { _par_statistics_norecompute = value; }
        }

        /// <summary>
        /// It specifies where conditions
        /// </summary>
        [Browsable(false)]
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// Clustered, Non-clustered, Primary Key, Unique or Spatial
        /// </summary>
        [Browsable(false)]
        public override EnumIndexType IndexType
        {
            get { return _indexType; }
            set 
            { 
                _indexType = value;
                // Notifies listeners, since visibility of Unique and the statistics option in
                // CalculateVisible depends on the index type.
                OnPropertiesUpdated(this, null);
            }
        }

        /// <summary>
        /// holds the column list which needs to be added to the index
        /// </summary>
        [Browsable(false)]
        public override IndexColumnsList IndexColumns
        {
            // Read-only; the list is created in InitializeIndexProperties or the copy constructor,
            // so it is null before either runs.
            get { return _indexColumnList; }
        }

        /// <summary>
        /// Database Name
        /// </summary>
        [Browsable(false)]
        public override string Database
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        /// <summary>
        /// Name of the object the index belongs to
        /// </summary>
        [Browsable(false)]
        public override string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        /// <summary>
        /// Index object's schema name
        /// </summary>
        [Browsable(false)]
        public override string ObjectSchema
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }

        /// <summary>
        /// Index name
        /// </summary>
        [Browsable(false)]
        public override string IndexName
        {
            get { return _indexName; }
            set { _indexName = value; }
        }

        /// <summary>
        /// Spatial Properties Definition Object
        /// </summary>
        [Browsable(false)]
        public SpatialProperties SpatialProperties
        {
            get
            {
                // Created lazily on first read. _indexColumnList_Changed reads the field instead,
                // so that handler never forces creation.
                if (_spatialProperties == null)
                {
                    _spatialProperties = new SpatialProperties(this);
                }
                return _spatialProperties;
            }
            set
            {
                _spatialProperties = value;
            }
        }
        #endregion

        #region Constructors and intializers
        public IndexPropertiesAzure()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone. It copies the trl, database, filter, name, type and the
        /// Unique, statistics, enabled and ignore-duplicate flags.
        /// </summary>
        public IndexPropertiesAzure(IndexPropertiesAzure indexProp)
            : this()
        {
            Trl = indexProp.Trl;
            _databaseName = indexProp._databaseName;
            _filter = indexProp._filter;
            _indexName = indexProp._indexName;
            _indexType = indexProp._indexType;
            _par_unique = indexProp._par_unique;
            _par_statistics_norecompute = indexProp._par_statistics_norecompute;
            _par_useIndex = indexProp._par_useIndex;
            _par_ignore_dup_key = indexProp._par_ignore_dup_key;
            // Builds a new column list and loads it from the source's list, so the copy does not
            // share the list instance with the source.
            _indexColumnList = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);
            _indexColumnList.LoadIndexColumnsList(indexProp._indexColumnList);
        }

        /// <summary>
        /// Constructor for create index scenario
        /// </summary>
        /// <param name="trl"></param>
        public IndexPropertiesAzure(ITrl trl, EnumActionType enumActionType, TableProperties.EnumInitialOptions enumInitialOptions)
            : this()
        {
            // Delegates all setup, including any database reads for Alter or CreateLike, to
            // InitializeIndexProperties.
            InitializeIndexProperties(trl, enumActionType, enumInitialOptions);
        }

        /// <summary>
        /// This function will do the initialization of index properties by loading values from the database.
        /// </summary>
        /// <param name="trl">The trl of the view or table object and column.</param>
        /// <param name="actionType">The type of the action performed.</param>
        /// <param name="enumInitialOptions">The initialization options</param>
        public override void InitializeIndexProperties(ITrl trl, EnumActionType actionType, TableProperties.EnumInitialOptions enumInitialOptions)
        {
            // New instances start with every grid property editable and visible; CalculateEditable
            // and CalculateVisible narrow this afterwards.
            DefaultEditable = true;
            DefaultVisible = true;

            // The object type and name come from the kind of trl. A table or view trl names the
            // object itself. An index trl names the index in DatabaseObject and its owning object
            // in Extra[2], and IsViewIndex picks View or Table.
            if (trl is TableTrl)
            {
                _objectTypeEnum = ToadObjectType.Table;
                _objectName = trl.Parser.DatabaseObject;
            }
            else
                if (trl is ViewTrl)
                {
                    _objectTypeEnum = ToadObjectType.View;
                    _objectName = trl.Parser.DatabaseObject;
                }
                else if (trl is IndexTrl)
                {
                    var indexTrl = (IndexTrl)trl;

                    _objectTypeEnum = indexTrl.IsViewIndex ? ToadObjectType.View : ToadObjectType.Table;
                    _objectName = indexTrl.Parser.Extra[2];
                    _indexName = indexTrl.Parser.DatabaseObject;
                }

            _actionType = actionType;
            BaseTrl = trl;
            // The parser's Schema part holds the database name; Extra[1], when at least two
            // entries exist, holds the object schema. With fewer entries the schema is left empty.
            _databaseName = trl.Parser.Schema;

            if (trl.Parser.Extra != null && trl.Parser.Extra.Length >= 2)
            {
                _schemaName = trl.Parser.Extra[1];
            }
            else
            {
                _schemaName = string.Empty;
            }

            // Single-letter type code: "U" for tables, "V" for views, empty for any other object
            // type.
            _objectType = _objectTypeEnum == ToadObjectType.Table? "U" : _objectTypeEnum == ToadObjectType.View? "V" : string.Empty;
            _dataBaseVersionMajor = this.BaseTrl.Connection.Version.Major;
            _dataBaseVersionMinor = this.BaseTrl.Connection.Version.Minor;
            // The column list must exist before the loading below, because OnColumnsLoaded and
            // OnInitializationDone both use it.
            _indexColumnList = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);

            //Open all the child nodes and fetch the values for that child.
            if (actionType == EnumActionType.Alter || actionType == EnumActionType.CreateLike)
            {
                // BitVector32 indexed with the mask 4 tests the bit of value 4 in the initial
                // options. When that bit is set, neither the existing-index load nor
                // OnInitializationDone runs here.
                var bitVector = new System.Collections.Specialized.BitVector32((int)enumInitialOptions);
                if (!bitVector[4])
                {
                    InitializeExistingIndexOptions(enumInitialOptions);
                    OnInitializationDone(null, enumInitialOptions);
                }
            }
            else
            {
                // Create has nothing to read from the database, so initialization finishes at once
                // with default values.
                OnInitializationDone(null, enumInitialOptions);
            }
        }

        /// <summary>
        /// Gets index properties and columns for existing index
        /// </summary>
        /// <param name="enumInitialOptions"></param>
        private void InitializeExistingIndexOptions(TableProperties.EnumInitialOptions enumInitialOptions)
        {
            // Properties are loaded before columns because OnColumnsLoaded passes the IndexType
            // that OnPropertiesLoaded sets on to the column list.
            var indexTrl = IndexTrl.GetTrl(Connection, Database, ObjectSchema, ObjectName, IndexName);

            OnPropertiesLoaded(indexTrl);

            // The column trl is located by the same database, schema, object and index name as the
            // index trl above.
            var childLoc = TableIndexColumnsTrl.GetTrlLocator(Connection, Database, ObjectSchema, ObjectName, IndexName);
            var childTrl = new TableIndexColumnsTrl(childLoc, Connection);
            OnColumnsLoaded(childTrl);

        }

        /// <summary>
        /// Initializes basic properties
        /// </summary>
        /// <param name="ssShowListTrl">SS Show list trl</param>
        public override void OnInitializationDone(ITrl ssShowListTrl, TableProperties.EnumInitialOptions enumInitialOptions)
        {

            if (_actionType == EnumActionType.Alter || _actionType == EnumActionType.CreateLike) //Both on alter index and create like for index
            {
                // The snapshot is taken before the spatial settings are read below. The copy
                // constructor does not carry spatial settings, which is why they are cloned into
                // the snapshot separately afterwards.
                _originIndexProp = (IndexPropertiesAzure)Clone();
            }

            // Spatial settings come from a separate trl. It is addressed with BaseTrl's parser
            // parts: database, schema, Extra[2] as the owning object, and DatabaseObject as the
            // index name.
            if (IndexType == EnumIndexType.Spatial)
            {
                var indexSpatialTrl = IndexSpatialTrl.GetTrl(Connection, BaseTrl.Parser.Schema, BaseTrl.Parser.Extra[1],
                    BaseTrl.Parser.Extra[2], BaseTrl.Parser.DatabaseObject);

                SpatialProperties.Level1 = (SpatialLevel)indexSpatialTrl.Level1;
                SpatialProperties.Level2 = (SpatialLevel)indexSpatialTrl.Level2;
                SpatialProperties.Level3 = (SpatialLevel)indexSpatialTrl.Level3;
                SpatialProperties.Level4 = (SpatialLevel)indexSpatialTrl.Level4;
                SpatialProperties.CellsPerObject = indexSpatialTrl.CellsPerObject;

                SpatialProperties.X_max = indexSpatialTrl.Xmax;
                SpatialProperties.X_min = indexSpatialTrl.Xmin;
                SpatialProperties.Y_max = indexSpatialTrl.Ymax;
                SpatialProperties.Y_min = indexSpatialTrl.Ymin;
                SpatialProperties.TessellationScheme = indexSpatialTrl.TessellationScheme;
            }

            if (_originIndexProp != null)
            {
                // Gives the snapshot its own copy of the spatial settings, so that later edits do
                // not change what CompareSetSpatialOptions compares against.
                _originIndexProp.SpatialProperties = (SpatialProperties)SpatialProperties.Clone();
            }
            // The column list is subscribed only after loading finishes, so the initial load
            // itself raises no change handling through this handler.
            _indexColumnList.Changed += _indexColumnList_Changed;
        }

        /// <summary>
        /// Runs on any column list change: spatial editability is refreshed only if spatial
        /// settings already exist, then listeners are notified.
        /// </summary>
        private void _indexColumnList_Changed(object sender, EventArgs e)
        {
            if (_spatialProperties != null)
                _spatialProperties.RecalculateEditable();

            OnPropertiesUpdated();
        }

        /// <summary>
        /// Loads all index basic properties
        /// </summary>
        /// <param name="ssShowListTrl">Index Trl</param>
        public override void OnPropertiesLoaded(ITrl ssShowListTrl)
        {
            // Re-fetches the index trl from the passed trl's database and Extra parts plus
            // this.IndexName, and keeps it for a later DROP.
            _indexChildTrl = IndexTrl.GetTrl(ssShowListTrl.Connection
                , ssShowListTrl.Parser.Schema
                , ssShowListTrl.Parser.Extra[1]
                , ssShowListTrl.Parser.Extra[2]
                , this.IndexName
                );
            // The stored properties are read from the "/PROPERTIES" child location under the index
            // trl's location.
            var indexProperties = new IndexPropertiesTrl(_indexChildTrl.Location + "/PROPERTIES", ssShowListTrl.Connection);

            //Init Properties
            IndexType = (EnumIndexType)indexProperties.IndexType;
            Par_Unique = indexProperties.Unique;
            Par_Statistics_NoRecompute = indexProperties.StatsNorecompute;
            Par_Ignore_Dup_Key = indexProperties.IgnoreDuplKeys;
            this.Filter = indexProperties.FilterDefinition;
            Par_UseIndex = indexProperties.Enabled;
        }

        /// <summary>
        /// Loads all index columns 
        /// </summary>
        /// <param name="sqlTrl">tha SQL TRL</param>
        public override void OnColumnsLoaded(ITrl sqlTrl)
        {
            // A Schema object type returns early, before any column is loaded.
            if (ObjectType == ToadObjectType.Schema)
                return;

            // The index type is passed along, so the list can treat key and include columns
            // according to the kind of index.
            _indexColumnList.LoadIndexColumnsList(((TableIndexColumnsTrl)sqlTrl).IndexColumnsList, this.IndexType);
        }

        #endregion

        #region Public Methods
        [Browsable(false)]
        public IConnection Connection
        {
            // Needs BaseTrl, which InitializeIndexProperties assigns; reading this property before
            // then depends on the base class.
            get { return BaseTrl.Connection; }
        }

        [Browsable(false)]
        public override string BaseTrlLocation
        {
            // For Create the index does not exist yet, so the location points at the owning table
            // or view. For Alter and CreateLike it points at the index itself.
            get
            {
                var indexProp = this;
                string location = null;
                if (_actionType == EnumActionType.Create)
                {
                    location = _objectTypeEnum == ToadObjectType.View ?
                        ViewTrl.GetViewTrlLocation(Connection, indexProp.Database, indexProp.ObjectSchema, indexProp.ObjectName) :
                        TableTrl.GetTableTrlLocation(Connection, indexProp.Database, indexProp.ObjectSchema, indexProp.ObjectName);
                }
                else
                {
                    location = IndexTrl.GetTrlLocation(Connection, indexProp.Database, indexProp.ObjectSchema, indexProp.ObjectName, indexProp.IndexName);
                }

                return location;
            }
        }

        [Browsable(false)]
        public override ToadObjectType ObjectType
        {
            get { return _objectTypeEnum; }
            set { _objectTypeEnum = value; }
        }

        public override object Clone()
        {
            // Cloning goes through the copy constructor; see there for which fields are carried
            // over.
            var cvd = new IndexPropertiesAzure(this);
            return cvd;
        }

        /// <summary>
        /// Creates index creation/modification or dropping script based on the action type
        /// </summary>
        /// <param name="sbScript">SQL script</param>
        /// <param name="scriptOptions"></param>
        /// <returns>SQL Script</returns>
        public override string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // A null builder gets a fresh one; otherwise the script is appended to what the caller
            // passed, and the returned string includes that earlier content.
            if (sbScript == null)
            {
                sbScript = new StringBuilder();
            }

            // The existence guard wraps the whole statement. It is opened here and closed after
            // the create or alter text, using the ScriptOptions property rather than the
            // scriptOptions parameter.
            if (ScriptOptions.CheckForExistenceEnabled)
            {
                ScriptUtils.GetScriptIfNotExistsObjectOpen(sbScript,ScriptOptions, BaseTrl);
                sbScript.AppendLine();
            }

            if (scriptOptions == null)
            {
                // Fallback options for a missing argument. Only the create, drop and alter helpers
                // receive this value.
                scriptOptions = ScriptOptions.GetScriptOptionsForDOE(null);
            }

            // Create and CreateLike both script a plain CREATE without DROP_EXISTING. Any other
            // action type yields only the guard text, if that is enabled.
            if (_actionType == EnumActionType.Create || _actionType == EnumActionType.CreateLike)
            {
                GetScriptCreate(sbScript, scriptOptions, false);
            }
            else if (_actionType == EnumActionType.Alter)
            {
                GetScriptAlter(sbScript, scriptOptions);
            }

            if (ScriptOptions.CheckForExistenceEnabled)
            {
                ScriptUtils.GetScriptIfNotExistsObjectClose(sbScript, ScriptOptions);
            }

            return sbScript.ToString();
        }

        private void GetCreateIndexSpatialScript(StringBuilder sbScript, bool wDropExisting)
        {
            // Statement order is CREATE SPATIAL INDEX [name], ON owner.object, the key columns,
            // USING scheme, then a WITH( list.
            sbScript.AppendLine().AppendFormat("CREATE SPATIAL INDEX {0}",
                           DoeUtils.EncloseInSquareBrackets(_indexName));

            sbScript.AppendLine().AppendFormat("ON {0}",
                DoeUtils.OwnerDotObjectName(_schemaName, _objectName, ScriptOptions));

            sbScript.AppendLine().Append(_indexColumnList.GetKeyColumnsScript());
            sbScript.AppendLine().AppendFormat("USING {0}", this.SpatialProperties.TessellationScheme);
            sbScript.AppendLine("");

            sbScript.AppendLine("WITH(");

            // The bounding box is written only for GEOMETRY_AUTO_GRID. Replace turns a culture
            // decimal comma into a dot, so a value shown as 10,5 becomes 10.5 in the script.
            if (this.SpatialProperties.TessellationScheme == TessellationScheme.GEOMETRY_AUTO_GRID)
            {
                sbScript.AppendFormat("BOUNDING_BOX = ({0},{1},{2},{3}), ",
                    this.SpatialProperties.X_min.ToString().Replace(",", "."),
                    this.SpatialProperties.Y_min.ToString().Replace(",", "."),
                    this.SpatialProperties.X_max.ToString().Replace(",", "."),
                    this.SpatialProperties.Y_max.ToString().Replace(",", "."));
            }

            // A GRIDS clause appears only if at least one level is not NONE. Commas go between the
            // levels that are set, so with only levels 1 and 3 set it reads GRIDS =( LEVEL_1 = X ,
            // LEVEL_3 = Y ), where the level text is the enum name in upper case.
            if (this.SpatialProperties.Level1 != SpatialLevel.NONE ||
            this.SpatialProperties.Level2 != SpatialLevel.NONE ||
            this.SpatialProperties.Level3 != SpatialLevel.NONE ||
            this.SpatialProperties.Level4 != SpatialLevel.NONE)
            {
                var sbGridsLevels = new StringBuilder();

                sbScript.Append("GRIDS =(");

                if (this.SpatialProperties.Level1 != SpatialLevel.NONE)
                {
                    sbGridsLevels.AppendFormat(" LEVEL_1 = {0} ", this.SpatialProperties.Level1.ToString().ToUpper());
                }

                if (this.SpatialProperties.Level2 != SpatialLevel.NONE)
                {
                    if (sbGridsLevels.Length > 0)
                        sbGridsLevels.Append(",");

                    sbGridsLevels.AppendFormat(" LEVEL_2 = {0} ", this.SpatialProperties.Level2.ToString().ToUpper());

                }

                if (this.SpatialProperties.Level3 != SpatialLevel.NONE)
                {
                    if (sbGridsLevels.Length > 0)
                        sbGridsLevels.Append(",");

                    sbGridsLevels.AppendFormat(" LEVEL_3 = {0} ", this.SpatialProperties.Level3.ToString().ToUpper());
                }

                if (this.SpatialProperties.Level4 != SpatialLevel.NONE)
                {
                    if (sbGridsLevels.Length > 0)
                        sbGridsLevels.Append(",");

                    sbGridsLevels.AppendFormat(" LEVEL_4 = {0} ", this.SpatialProperties.Level4.ToString().ToUpper());
                }

                sbScript.Append(sbGridsLevels.ToString());
                sbScript.Append("),");
            }
            // CELLS_PER_OBJECT is always written, so the WITH list is never empty even without a
            // bounding box or grids.
            sbScript.AppendLine().AppendFormat("CELLS_PER_OBJECT = {0}", this.SpatialProperties.CellsPerObject);

            var sbGenericOptions = new StringBuilder();

            // AddOption always appends an entry, so the generic list is never empty and the comma
            // before it is always written.
            AddOption(sbGenericOptions, Par_Ignore_Dup_Key, "IGNORE_DUP_KEY");

            if (IndexType == EnumIndexType.Nonclustered || IndexType == EnumIndexType.Clustered)
            {
                AddOption(sbGenericOptions, Par_Statistics_NoRecompute, "STATISTICS_NORECOMPUTE");
            }
            AddOption(sbGenericOptions, Par_Online, "ONLINE");

            // DROP_EXISTING = ON comes last, making the statement replace the existing index of
            // the same name.
            if (wDropExisting)
            {
                AddOption(sbGenericOptions, true, "DROP_EXISTING");
            }

            if (sbGenericOptions.Length > 0)
            {
                sbScript.Append(",");

                sbScript.AppendLine("");

                sbScript.AppendLine(sbGenericOptions.ToString());

            }

            sbScript.AppendLine(")");
            sbScript.AppendLine();
        }

        /// <summary>
        /// If Alterera action single command for defining options i.e,without Drop Existing, Rebuild
        /// is used. In Create case, eg. IGNORE_DUP_KEYS, STATISTICS_NORECOMPUTE is used 
        /// under With option with ONLINE=ON
        /// </summary>
        /// <param name="sbScript"></param>
        /// <param name="scriptOptions"></param>
        private void GetScriptCreate(StringBuilder sbScript, ScriptOptions scriptOptions, bool dropExisting)
        {
            // Evaluated before the statement is built; a disable step is appended after the create
            // text when the index is switched off.
            bool isDisableNeeded = IsDisableRequired();

            if (IndexType == EnumIndexType.Spatial)
            {
                // The dropExisting argument is passed on, so a spatial recreate carries
                // DROP_EXISTING from this path.
                GetCreateIndexSpatialScript(sbScript, dropExisting);
            }
            else
            {
                sbScript.Append("CREATE");

                if (Par_Unique)
                {
                    sbScript.Append(" ").Append("UNIQUE");
                }
                // Any non-spatial type other than Clustered is scripted as NONCLUSTERED.
                if (IndexType == EnumIndexType.Clustered)
                {
                    sbScript.Append(" ").Append("CLUSTERED");
                }
                else
                {
                    sbScript.Append(" ").Append("NONCLUSTERED");
                }
                sbScript.Append(" ").AppendFormat("INDEX {0}",
                        DoeUtils.EncloseInSquareBrackets(IndexName));

                sbScript.AppendLine().AppendFormat("ON {0}",
                        DoeUtils.OwnerDotObjectName(_schemaName, _objectName, ScriptOptions));

                sbScript.AppendLine().Append(_indexColumnList.GetKeyColumnsScript());

                string includeListScript = string.Empty;
                // INCLUDE columns and the WHERE filter are written only for nonclustered indexes,
                // and the filter only when it is non-empty.
                if (_indexType == EnumIndexType.Nonclustered)
                {
                    includeListScript = _indexColumnList.GetIncludeColumnsScript();
                    if (includeListScript.Length > 0)
                    {
                        sbScript.AppendLine().Append(includeListScript);
                    }
                }

                // The filter is wrapped in parentheses, so a filter of a > 0 becomes WHERE (a >
                // 0).
                if (Filter.Length > 0 && IndexType == EnumIndexType.Nonclustered)
                {
                    sbScript.AppendLine().AppendFormat("WHERE ({0})", Filter);
                }

                // Options are joined with ",\n". For example, IGNORE_DUP_KEY off,
                // STATISTICS_NORECOMPUTE on and ONLINE off give IGNORE_DUP_KEY =
                // OFF,\nSTATISTICS_NORECOMPUTE = ON,\nONLINE = OFF. Because IGNORE_DUP_KEY is
                // always added, the WITH block is always written.
                var sbOptionCreation = new StringBuilder();

                AddOption(sbOptionCreation, Par_Ignore_Dup_Key, "IGNORE_DUP_KEY");

                if (IndexType == EnumIndexType.Nonclustered || IndexType == EnumIndexType.Clustered)
                {
                    AddOption(sbOptionCreation, Par_Statistics_NoRecompute, "STATISTICS_NORECOMPUTE");
                }

                AddOption(sbOptionCreation, Par_Online, "ONLINE");

                if (dropExisting)
                {
                    AddOption(sbOptionCreation, true, "DROP_EXISTING");
                }

                if (sbOptionCreation.Length > 0)
                {
                    sbScript.AppendLine().Append("WITH");
                    sbScript.AppendLine("(");
                    sbScript.AppendLine(sbOptionCreation.ToString());
                    sbScript.AppendLine(")");
                }
            }

            // The disable must run in its own batch after the create, so a batch separator is
            // written first.
            if (isDisableNeeded)
            {
                ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
                AddIndexDisabling(sbScript);
            }
        }

        /// <summary>
        /// A script having combination for all options.
        /// In alter SET command is used only
        /// </summary>
        /// <param name="sbScript"></param>
        /// <param name="scriptOptions"></param>
        private void GetScriptAlter(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // For Alter, _originIndexProp must already exist: every check below compares against
            // it.
            bool isDisableNeeded = IsDisableRequired();

            var bSetSpatialOptionsChanged = CompareSetSpatialOptions();

            // CompareSetSpatialOptions returns true when nothing differs, so the negation is true
            // when any spatial setting changed.
            if (IndexType == EnumIndexType.Spatial && !bSetSpatialOptionsChanged)
            {
                //If the spatial options have changed, the index is recreated with DROP_EXISTING.
                GetCreateIndexSpatialScript(sbScript, true);
            }
            else
            {
                // Checked in this order: re-enable (rebuild), clustered to nonclustered (drop and
                // create), changed columns/filter/type/unique (recreate with DROP_EXISTING), then
                // option-only changes (ALTER INDEX SET). The first match wins.
                bool isRebuildReq = IsRebuildRequired();

                if (isRebuildReq)
                {
                    sbScript.Append(CreateRebuildIndexStatement());
                    // Returning skips the disable step at the end. A rebuild happens only when the
                    // index is being enabled, so no disable is needed.
                    return;
                }
                else if (IsDropCreateRequired())
                {
                    ITrlDrop indexTrl = _indexChildTrl as ITrlDrop;
                    sbScript.Append(indexTrl.GetDropSql(scriptOptions));
                    ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
                    sbScript.AppendLine();
                    // The early return matters: GetScriptCreate appends its own disable step, and
                    // falling through would add a second one.
                    GetScriptCreate(sbScript, scriptOptions, false);
                    return;
                }
                else if (IsReCreateRequired())
                {
                    // DROP_EXISTING lets the index be replaced in a single CREATE statement
                    // instead of a separate drop.
                    GetScriptCreate(sbScript, scriptOptions, true);
                    return;
                }
                else if (IsIndexChanged())
                {
                    // This block opens a second existence check inside the one GetScript may
                    // already have opened, and closes it after the options.
                    if (ScriptOptions.CheckForExistenceEnabled)
                    {
                        ScriptUtils.GetScriptIfNotExistsObjectOpen(sbScript, ScriptOptions,BaseTrl);
                    }

                    sbScript.Append(CreateAlterIndexCommandHead());
                    // isRebuildReq is false on this path, so the options go out with SET and
                    // ONLINE is left out.
                    AddIndexOptions(sbScript, isRebuildReq);
                    if (ScriptOptions.CheckForExistenceEnabled)
                    {
                        ScriptUtils.GetScriptIfNotExistsObjectClose(sbScript, ScriptOptions);
                    }
                    // If none of the checks match, no statement is written for an unchanged index,
                    // apart from a possible disable below.
                    ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
                }
            }

            if (isDisableNeeded)
            {
                AddIndexDisabling(sbScript);
            }
        }

        /// <summary>
        /// Creates index options
        /// </summary>
        /// <param name="sbScript">SQL script</param>
        /// <param name="isRebuildReq">Indicates whether its a Rebuild Index operation</param>
        private void AddIndexOptions(StringBuilder sbScript, bool isRebuildReq)
        {
            var sbOptionCreation = new StringBuilder();

            // IGNORE_DUP_KEY is written only for unique indexes, and ONLINE only on a rebuild with
            // Online on. STATISTICS_NORECOMPUTE is always added, so this list is never empty.
            if (Par_Unique)
            {
                AddOption(sbOptionCreation, Par_Ignore_Dup_Key, "IGNORE_DUP_KEY");
            }
            if (isRebuildReq && Par_Online)
            {
                AddOption(sbOptionCreation, Par_Online, "ONLINE");
            }

            AddOption(sbOptionCreation, Par_Statistics_NoRecompute, "STATISTICS_NORECOMPUTE");

            // REBUILD and create paths use WITH; a plain ALTER INDEX uses SET. For example, a
            // non-unique index with statistics recompute turned off gives SET(
            // STATISTICS_NORECOMPUTE = ON ).
            if (sbOptionCreation.Length > 0)
            {
                //anyor other index operation way of giving options
                if (isRebuildReq || _actionType==EnumActionType.Create||_actionType==EnumActionType.CreateLike)
                {
                    sbScript.AppendLine().Append("WITH");
                }
                else
                {
                    sbScript.AppendLine().Append("SET");
                }
                sbScript.AppendLine("(");
                sbScript.AppendLine(sbOptionCreation.ToString());
                sbScript.AppendLine(")");
            }
        }

        private bool IsDisableRequired()
        {
            // Disabling is needed when the index is off and has no snapshot (a new index), or when
            // it was on in the snapshot. An index that was already off produces no second DISABLE.
            if (!_par_useIndex && _originIndexProp == null)
            {
                return true;
            }
            if (!_par_useIndex && _originIndexProp._par_useIndex)
            {
                return true;
            }
            return false;
        }

        private bool IsRebuildRequired()
        {
            // A rebuild is needed only for re-enabling: enabled now but disabled in the snapshot.
            // This dereferences the snapshot, so it runs only on the alter path.
            if (_par_useIndex && !_originIndexProp._par_useIndex)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only if all ten spatial settings equal the snapshot's. The first difference
        /// returns false, and the checks cover the tessellation scheme, the cells per object, the
        /// four levels and the four bounding values.
        /// </summary>
        public bool CompareSetSpatialOptions()
        {
            if (this.SpatialProperties.TessellationScheme != _originIndexProp.SpatialProperties.TessellationScheme)
            {
                return false;
            }

            if (this.SpatialProperties.CellsPerObject != _originIndexProp.SpatialProperties.CellsPerObject)
            {
                return false;
            }

            if (this.SpatialProperties.Level1 != _originIndexProp.SpatialProperties.Level1)
            {
                return false;
            }

            if (this.SpatialProperties.Level2 != _originIndexProp.SpatialProperties.Level2)
            {
                return false;
            }

            if (this.SpatialProperties.Level3 != _originIndexProp.SpatialProperties.Level3)
            {
                return false;
            }

            if (this.SpatialProperties.Level4 != _originIndexProp.SpatialProperties.Level4)
            {
                return false;
            }

            if (this.SpatialProperties.X_max != _originIndexProp.SpatialProperties.X_max)
            {
                return false;
            }

            if (this.SpatialProperties.X_min != _originIndexProp.SpatialProperties.X_min)
            {
                return false;
            }

            if (this.SpatialProperties.Y_max != _originIndexProp.SpatialProperties.Y_max)
            {
                return false;
            }

            if (this.SpatialProperties.Y_min != _originIndexProp.SpatialProperties.Y_min)
            {
                return false;
            }
            return true;
        }

        private bool IsDropCreateRequired()
        {
            // Only a change from Clustered to Nonclustered takes the drop-then-create path. Other
            // type changes are handled by IsReCreateRequired.
            if (IndexType == EnumIndexType.Nonclustered && _originIndexProp.IndexType == EnumIndexType.Clustered)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Produces ALTER INDEX ... REBUILD with the WITH options, followed by the batch separator
        /// from SqlServerSettings on its own line.
        /// </summary>
        private string CreateRebuildIndexStatement()
        {
            var rebuildScript = new StringBuilder(CreateAlterIndexCommandHead());
            rebuildScript.Append(" ").Append("REBUILD");
            AddIndexOptions(rebuildScript, true);
            rebuildScript.AppendLine().AppendLine(SqlServerSettings.Instance.BatchSeparator);
            return rebuildScript.ToString();
        }

        private void AddIndexDisabling(StringBuilder sbScript)
        {
            // For example, ALTER INDEX [ix] ON [dbo].[t] DISABLE; is followed by a batch separator
            // from AppendGoCommand.
            sbScript.Append(CreateAlterIndexCommandHead());
            sbScript.AppendLine(" DISABLE;");
            ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
        }

        private bool IsReCreateRequired()
        {
            // Filter.Equals is an exact, case-sensitive string comparison, so a filter edited only
            // in letter case still triggers a recreate.
            if (IsRecreateRequiredColumnsChanged() || !Filter.Equals(_originIndexProp.Filter)
                || IndexType != _originIndexProp.IndexType || Par_Unique != _originIndexProp.Par_Unique)
            {
                return true;
            }
            return false;
        }

        private bool IsIndexChanged()
        {
            // Option-only changes count as changed when statistics or ignore-duplicate differ, or
            // when Unique and Online both differ from the snapshot.
            if (Par_Statistics_NoRecompute != _originIndexProp.Par_Statistics_NoRecompute)
            {
                return true;
            }
            if (Par_Ignore_Dup_Key != _originIndexProp.Par_Ignore_Dup_Key)
            {
                return true;
            }
            if (Par_Unique != _originIndexProp.Par_Unique && Par_Online != _originIndexProp.Par_Online)
            {
                return true;
            }
            return false;
        }

        public bool IsRecreateRequiredColumnsChanged()
        {
            // CompareIndexesColumns reports equality, so a false result from it means the columns
            // changed and a recreate is needed.
            return !IndexColumns.CompareIndexesColumns(_originIndexProp.IndexColumns);
        }

        private string CreateAlterIndexCommandHead()
        {
            // With schema qualification on, the head is ALTER INDEX [ix] ON [dbo].[t]; with it
            // off, ALTER INDEX [ix] ON [t].
            if (ScriptOptions.SchemaQualifyEnabled)
            {
                return string.Format("ALTER INDEX {0} ON {1}.{2}", DoeUtils.EncloseInSquareBrackets(IndexName),
                                     DoeUtils.EncloseInSquareBrackets(this.ObjectSchema), DoeUtils.EncloseInSquareBrackets(ObjectName));
            }
            else
            {
                return string.Format("ALTER INDEX {0} ON {1}", DoeUtils.EncloseInSquareBrackets(IndexName), DoeUtils.EncloseInSquareBrackets(ObjectName));
            }
        }

        #region method to find editable and visible properties
        protected override void CalculateEditable()
        {
            // On Alter, Online is editable only while Unique differs from the snapshot. Otherwise
            // it follows Unique itself.
            if (_actionType == EnumActionType.Alter)
            {
                SetEditable("Par_Online", Par_Unique != _originIndexProp.Par_Unique);
            }
            else
            {
                SetEditable("Par_Online", Par_Unique);//unique as a whole disbaled for clustered on view
            }
            SetEditable("Par_Ignore_Dup_Key", Par_Unique);

            // For views, Ignore duplicate is always read-only, and Unique is read-only for
            // clustered view indexes, matching the Par_Unique getter that forces true.
            if (ObjectType == ToadObjectType.View)
            {
                SetEditable("Par_Ignore_Dup_Key", false);

                if (_indexType == EnumIndexType.Clustered)
                {
                    SetEditable("Par_Unique", false);
                }
            }
        }

        protected override void CalculateVisible()
        {
            // Online is shown for Create and Alter and hidden for CreateLike and any other action.
            SetVisible("Par_Online", _actionType == EnumActionType.Create || _actionType == EnumActionType.Alter);

            if (ObjectType == ToadObjectType.View)
            {
                SetVisible("Par_Ignore_Dup_Key", false); //not there as a whole
            }

            // Unique is hidden for spatial indexes, and the statistics option appears only for
            // clustered and nonclustered ones.
            SetVisible("Par_Unique", IndexType != EnumIndexType.Spatial);
            SetVisible("Par_Statistics_NoRecompute", IndexType == EnumIndexType.Nonclustered || IndexType == EnumIndexType.Clustered);
        }
        #endregion

        //Script Building Functions
        private void AddOption(StringBuilder command, bool result, String option)
        {
            // Every call appends exactly one entry, either NAME = ON or NAME = OFF, so a builder
            // passed through AddOption is never left empty.
            string crtAppend = string.Empty;
            if (result)
            {
                crtAppend = string.Format("{0} = ON", option);
            }
            else
            {
                crtAppend = string.Format("{0} = OFF", option);
            }
            // A separator goes in only before entries after the first, so the list has no leading
            // comma.
            if (command.Length > 0)
            {
                AddSpace_Comma_Newline(command);
            }
            command.Append(crtAppend);
        }

        private static void AddSpace_Comma_Newline(StringBuilder valueBuilder)
        {
            // Uses a bare "\n" rather than Environment.NewLine, so option lines end differently
            // from lines written with AppendLine.
            valueBuilder.Append(",\n");
        }
        #endregion
    }
}
