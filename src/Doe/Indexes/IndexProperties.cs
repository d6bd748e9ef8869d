/*
 * Models one SQL Server index on a table or view as a property-grid object and turns its settings
 * into T-SQL. It supports three modes: creating an index, altering one, or creating one like an
 * existing index. For an existing index, InitializeIndexProperties first reads the options through
 * OnPropertiesLoaded, then the key columns through OnColumnsLoaded, and then finishes in
 * OnInitializationDone. That last step can store a clone in IndexPropertiesOriginal, and alter
 * scripting compares every setting against that clone. Option setters cascade into dependent
 * options through the DoesNeedOff_ and DoesNeedOn_ helpers, and CalculateVisible and
 * CalculateEditable apply the same rules to the grid. GetScript goes to GetCreateIndexScript or
 * GetAlterIndexScript, and many clauses are gated on server major version 9 or 10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;
using DevExpress.XtraBars;
using Torritix.Common.Attributes;
using Quest.Toad;
using Quest.Toad.ActionManagement;
using Quest.Toad.Cache;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.ServerProperties;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
  /// <summary>
  /// Pairs the MaxDopBrowsable grid property with MaxDopBrowsableItems, whose list comes from
  /// GetEditValuesList.
  /// </summary>
  [RelatedPropertiesPair("MaxDopBrowsable", "MaxDopBrowsableItems")]
  public sealed class IndexProperties : IndexPropertiesBase, IValueValidating, IValueEditing, ITableOrViewGeneral, IToadObjectTyped, IObjectStorage, IIndexProperties
  {
    /// <summary>
    /// Starting capacity for the StringBuilders that GetScript and the static GetScript create.
    /// </summary>
    public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

    /// <summary>
    /// Default MAXDOP, and the fallback MaxDopBrowsable uses when its text does not convert to an
    /// integer.
    /// </summary>
    private const int MaxDopValue = 0;

    /// <summary>
    /// Set in InitializeNewIndexOptions or OnInitializationDone when still null. On version 10 and
    /// above, clustered and nonclustered scripts take their compression clauses from it.
    /// </summary>
    private StorageProperties _storage;

    /// <summary>
    /// Only stored and returned through IsLoading; no logic in this class reads it.
    /// </summary>
    private bool _isLoading;

    /// <summary>
    /// Names of the index, its database, schema and parent object. They are taken from the TRL
    /// parser at initialization and feed locators, cache invalidation and script text.
    /// </summary>
    string _indexName;
    string _databaseName;
    string _schemaName;
    string _objectName;
    /// <summary>
    /// Created on first read of SpatialProperties. Clone does not copy it, so OnInitializationDone
    /// clones it into the original by hand.
    /// </summary>
    SpatialProperties _spatialProperties;

    /// <summary>
    /// Stored only by the three-argument constructor.
    /// </summary>
    Quest.Toad.SqlServer.Doe.Tables.TableProperties.EnumInitialOptions _initialOptions;

    /// <summary>
    /// Decides between create and alter scripting. Many option helpers also consult it to decide
    /// whether an option is emitted always or only when it changed.
    /// </summary>
    private EnumActionType _actionType;
    private EnumIndexType _indexType;
    /// <summary>
    /// Triplicate option fields. Most setters raise OnPropertiesUpdated only when the value
    /// actually changes.
    /// </summary>
    private EnumBoolTriplicate _unique;
    private bool _indexPartitioned;
    private bool _dropExistingIndex;
    private EnumBoolTriplicate _ignoreDublVals;
    private EnumBoolTriplicate _padIndex;
    private EnumBoolTriplicate _sortInTempDB;
    private EnumBoolTriplicate _noRecomputeStats;
    private EnumBoolTriplicate _allowRowLocks;
    private EnumBoolTriplicate _allowPageLocks;
    private EnumBoolTriplicate _online;
    private EnumBoolTriplicate _useIndex;
    private EnumFillfactor _fillFactorValue;
    /// <summary>
    /// Numeric MAXDOP. Scripting writes this number, but decides whether to write it from the text
    /// in _sMaxDopBrowsable.
    /// </summary>
    private int _maxDop;
    /// <summary>
    /// Cached drop-down values for MaxDopBrowsable, filled on first read of MaxDopBrowsableItems.
    /// </summary>
    private IList _ilstMaxDopBrowsableItems;
    /// <summary>
    /// Text shown in the grid. It starts as "0", which AddMaxDopParameter treats as no MAXDOP
    /// clause, and Clone does not copy it.
    /// </summary>
    private string _sMaxDopBrowsable = "0";
    /// <summary>
    /// Filegroups TRL for the index's storage; null when the catalog reports no storage name.
    /// </summary>
    private ITrl _fileGroup;
    private bool _isPrimaryKey;
    private bool _isUniqueConstraint;
    /// <summary>
    /// Primary XML index that a secondary XML index is built on. It starts empty, and an empty
    /// IndexName suppresses the USING XML INDEX clause.
    /// </summary>
    IndexPropertiesStruct _indexPropertiesStuctNameUsingXMLIndex = IndexPropertiesStruct.Empty;
    /// <summary>
    /// Candidate primary XML indexes for a secondary XML index. XMLSecondaryIndexType clears it for
    /// Default or Primary and loads it for secondary types.
    /// </summary>
    IList _ilstNameUsingXMLIndexItems;
    private EnumXMLSecondaryIndexType _enumXMLSecondaryIndexType;

    /// <summary>
    /// Text placed inside WHERE ( ) when non-empty. It is loaded from the catalog only on version
    /// 10 and above.
    /// </summary>
    string _filter = string.Empty;
    IndexColumnsList _indexColumnList;
    /// <summary>
    /// Partition scheme and column. They are loaded only on version 9 and above, and written
    /// directly into the ON clause of partitioned create scripts.
    /// </summary>
    private string m_PartitionScheme = string.Empty;
    private string m_PartitionColumn = string.Empty;

    /// <summary>
    /// Snapshot of the index as loaded; alter scripting diffs against it. A new index points it at
    /// itself, and it stays null if OnInitializationDone skipped cloning.
    /// </summary>
    IndexProperties _origIndexProperties = null;

    /// <summary>
    /// Set once through IsEditableValueDelegate; later assignments are ignored while a delegate is
    /// held.
    /// </summary>
    IsEditableValue _isEditableValue;

    int _dataBaseVersionMajor;
    int _dataBaseVersionMinor;

    /// <summary>
    /// Selected regular filegroup name. When empty, FilegroupBrowsable adopts the first
    /// non-filestream filegroup it finds.
    /// </summary>
    string _fileGroupEDataString = string.Empty;

    /// <summary>
    /// Selected filestream filegroup name. When empty, FileStreamBrowsable fills it from the parent
    /// table's properties.
    /// </summary>
    string _fileStreamEDataString = string.Empty;

    string m_FileStreamPartitionScheme = string.Empty;

    /// <summary>
    /// One EditorData instance shared by FilegroupBrowsable and FileStreamBrowsable. Each getter
    /// refills its list, so reading one overwrites what the other returned.
    /// </summary>
    EditorData _fileGroupEData;

    /// <summary>
    /// Cached table properties TRL, built by TablePropertiesTrl and cleared by SetTrl.
    /// </summary>
    TablePropertiesTrl _tablePropTrl;

    /// <summary>
    /// Three-state cache: null means not yet determined, which stays the case for views because
    /// they have no table properties TRL.
    /// </summary>
    private bool? _parentTableIsFilestream = null;
    #region ' --- Storage Options --- '
    /// <summary>
    /// Compression records for the whole index and per partition; the Compression getter ensures at
    /// least one record.
    /// </summary>
    private List<PartitionCompressionRecord> _compression = new List<PartitionCompressionRecord>();
    private List<PartitionCompressionRecord> _compressionByPartitions = new List<PartitionCompressionRecord>();
    #endregion End ' --- Storage Options --- '

    /// <summary>
    /// Chained by the other constructors. It leaves every field at its initializer so they can be
    /// filled afterwards.
    /// </summary>
    private IndexProperties()
    {
    }

    /// <summary>
    /// Subscribed in OnInitializationDone, so edits to the column list made during loading do not
    /// reach it.
    /// </summary>
    void _indexColumnList_Changed(object sender, EventArgs e)
    {
      // Spatial editability depends on the columns, so it is recalculated before the grid
      // refreshes.
      if (_spatialProperties != null)
      {
        _spatialProperties.RecalculateEditable();
      }
      // Reading this property runs its getter. If the first key column already belongs to another
      // primary XML index, the getter can switch a Primary type to SecondaryPath, and the returned
      // value itself is not used.
      EditorData prop = XMLSecondaryIndexTypeBrowsable;
      OnPropertiesUpdated();
    }

    /// <summary>
    /// Full initialization path: stores the options and runs InitializeIndexProperties, which
    /// either applies new-index defaults or loads the existing index.
    /// </summary>
    public IndexProperties(ITrl trl, EnumActionType enumActionType, TableProperties.EnumInitialOptions enumInitialOptions)
        : this()
    {
      _initialOptions = enumInitialOptions;
      InitializeIndexProperties(trl, enumActionType, enumInitialOptions);
    }

    /// <summary>
    /// Lighter constructor: it sets identity, version and an empty column list, but loads no
    /// options and does not call OnInitializationDone. Parser.Schema supplies the database name and
    /// Parser.Extra[1] the schema.
    /// </summary>
    public IndexProperties(ITrl trl, EnumActionType enumActionType)
    {
      DefaultEditable = true;
      DefaultVisible = true;

      this.BaseTrl = trl;
      _actionType = enumActionType;
      _databaseName = trl.Parser.Schema;
      _schemaName = trl.Parser.Extra[1];
      _objectName = GetIndexParentObjectName(trl);
      _indexName = GetIndexParentObjectName(trl);
      _dataBaseVersionMajor = trl.Connection.Version.Major;
      _dataBaseVersionMinor = trl.Connection.Version.Minor;
      _indexColumnList = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);
    }

    #region ' --- StorageOptions --- '

    /// <summary>
    /// A new index has no catalog entry yet, so Create resolves to the parent table or view
    /// location and every other mode to the index itself. The original's names are used, so
    /// renaming in the grid does not change the location.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override string BaseTrlLocation
    {
      get
      {
        IndexProperties ip = this.IndexPropertiesOriginal ?? this;
        string location = null;
        if (this.ActionType == EnumActionType.Create)
        {
          location = this.ObjectType == ToadObjectType.View
                        ? ViewTrl.GetViewTrlLocation(this.Connection, ip.Database, ip.ObjectSchema,
                                                     ip.ObjectName)
                        : TableTrl.GetTableTrlLocation(this.Connection, ip.Database, ip.ObjectSchema, ip.ObjectName);
        }
        else
        {
          location = IndexTrl.GetTrlLocation(this.Connection, ip.Database, ip.ObjectSchema, ip.ObjectName, ip.IndexName);
        }
        return location;

      }
    }

    [Browsable(false)]
    public StorageProperties Storage
    {
      get
      {
        return _storage;
      }

      set
      {
        _storage = value;
      }
    }

    #endregion End ' --- StorageOptions --- '

    [Browsable(false)]
    public string Filter
    {
      get
      {
        return _filter;
      }

      set
      {
        _filter = value; ;
      }
    }

    [Browsable(false)]
    public SpatialProperties SpatialProperties
    {
      get
      {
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

    /// <summary>
    /// Copy used by Clone. Fields are copied one by one; Storage, SpatialProperties, the
    /// compression lists, the MaxDop text and IndexPropertiesOriginal are not copied.
    /// </summary>
    public IndexProperties(IndexProperties indexProps)
        : this()
    {
      _indexName = indexProps._indexName;
      _databaseName = indexProps._databaseName;
      _schemaName = indexProps._schemaName;
      _objectName = indexProps._objectName;
      // BaseTrl must be set before the ObjectType check below, because ObjectType is derived from
      // BaseTrl's parent.
      this.BaseTrl = indexProps.BaseTrl;
      this.EnumStoreTempSortDetailsInDb = EnumBoolTriplicate.False;
      this._online = EnumBoolTriplicate.False;
      _filter = indexProps._filter;
      _actionType = indexProps._actionType;
      _indexType = indexProps._indexType;
      _unique = indexProps._unique;
      _indexPartitioned = indexProps.IsPartitioned;
      _dropExistingIndex = indexProps._dropExistingIndex;
      _ignoreDublVals = indexProps._ignoreDublVals;
      _padIndex = indexProps._padIndex;
      _sortInTempDB = indexProps._sortInTempDB;
      _noRecomputeStats = indexProps._noRecomputeStats;
      _allowRowLocks = indexProps._allowRowLocks;
      _allowPageLocks = indexProps._allowPageLocks;
      _online = indexProps._online;
      _useIndex = indexProps._useIndex;
      _enumXMLSecondaryIndexType = indexProps._enumXMLSecondaryIndexType;
      _indexPropertiesStuctNameUsingXMLIndex = indexProps._indexPropertiesStuctNameUsingXMLIndex;
      _fillFactorValue = indexProps._fillFactorValue;
      _maxDop = indexProps._maxDop;
      _fileGroup = indexProps._fileGroup;
      _fileGroupEDataString = indexProps._fileGroupEDataString;
      // Filestream settings come from table properties, so they are copied only when the parent is
      // a table.
      if (ObjectType == ToadObjectType.Table)
      {
        _fileStreamEDataString = indexProps._fileStreamEDataString;
        FileStreamPartitionScheme = indexProps.FileStreamPartitionScheme;
      }
      PartitionColumn = indexProps.m_PartitionColumn;
      PartitionScheme = indexProps.m_PartitionScheme;

      _dataBaseVersionMajor = indexProps._dataBaseVersionMajor;
      _dataBaseVersionMinor = indexProps._dataBaseVersionMinor;

      _isPrimaryKey = indexProps._isPrimaryKey;
      _isUniqueConstraint = indexProps._isUniqueConstraint;

      // A separate IndexColumnsList is created and filled from the source, rather than sharing the
      // source's list reference.
      _indexColumnList = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);
      _indexColumnList.LoadIndexColumnsList(indexProps._indexColumnList);
    }

    /// <summary>
    /// Defaults for a new index: nonclustered and not unique, row and page locks on, enabled, and
    /// not online. The fill factor is taken from the server.
    /// </summary>
    private void InitializeNewIndexOptions(TableProperties.EnumInitialOptions enumInitialOptions)
    {
      _indexType = EnumIndexType.Nonclustered;
      _unique = EnumBoolTriplicate.False;
      _indexPartitioned = false;
      _dropExistingIndex = false;
      // Storage must exist before the loop below writes the default filegroup into
      // Storage.StorageFG.
      if (this.Storage == null)
      {
        this.Storage = new StorageProperties(this, this);
      }
      DatabaseFilegroupsTrl dfTrl = new DatabaseFilegroupsTrl(DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrlLocation(this.Connection, Database), this.Connection);

      _ignoreDublVals = EnumBoolTriplicate.False;
      _padIndex = EnumBoolTriplicate.False;
      _sortInTempDB = EnumBoolTriplicate.False;
      _noRecomputeStats = EnumBoolTriplicate.False;
      _allowRowLocks = EnumBoolTriplicate.True;
      _allowPageLocks = EnumBoolTriplicate.True;
      _online = EnumBoolTriplicate.False;
      _useIndex = EnumBoolTriplicate.True;
      _fillFactorValue = EnumFillfactor._H100;

      // The server's configured fill factor replaces the constant set just above.
      _fillFactorValue = IndexProperties.GetDefaultServerFillFactor(this.Connection);
      _maxDop = MaxDopValue;
      // A new index is its own original, so comparisons and code that dereferences
      // IndexPropertiesOriginal find an object instead of null.
      this.IndexPropertiesOriginal = this;

      _isPrimaryKey = false;
      _isUniqueConstraint = false;

      _indexPropertiesStuctNameUsingXMLIndex = IndexPropertiesStruct.Empty;
      if (IsXML)
      {
        _enumXMLSecondaryIndexType = EnumXMLSecondaryIndexType.Primary;
      }

      // The first filegroup flagged Default becomes the storage filegroup. If none is flagged,
      // _fileGroup and StorageFG keep their earlier values.
      foreach (Quest.Toad.SqlServer.Doe.Databases.FilegroupProperties fgp in dfTrl.Filegroups)
      {
        if (fgp.Default)
        {
          _fileGroup = dfTrl;
          this.Storage.StorageFG = fgp.Name;
          break;
        }
      }

      // A null TRL is accepted here because the Create branch of OnInitializationDone never reads
      // it.
      OnInitializationDone(null, enumInitialOptions);
    }

    /// <summary>
    /// Initialize index propertyes with standart values
    /// </summary>
    public override void InitializeIndexProperties(ITrl trl, EnumActionType actionType, TableProperties.EnumInitialOptions enumInitialOptions)
    {
      DefaultEditable = true;
      DefaultVisible = true;
      this.Trl = trl;
      this.BaseTrl = trl;
      _actionType = actionType;
      _databaseName = trl.Parser.Schema;
      _schemaName = trl.Parser.Extra[1];
      _objectName = GetIndexParentObjectName(trl);
      _indexName = GetIndexName(trl);
      _dataBaseVersionMajor = trl.Connection.Version.Major;
      _dataBaseVersionMinor = trl.Connection.Version.Minor;
      _indexColumnList = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);

      if (EnumActionType.Create == _actionType)
      {
        InitializeNewIndexOptions(enumInitialOptions);
      }
      else
      {
        // The options enum is read as bit flags. When the flag with value 4 is set, existing-index
        // loading is skipped entirely and the object keeps only its identity.
        BitVector32 bv = new BitVector32((int)enumInitialOptions);
        if (!bv[4])
          InitializeExistingIndexOptions(enumInitialOptions);
      }
    }

    /// <summary>
    /// Order matters here. OnPropertiesLoaded sets IndexType, which OnColumnsLoaded passes to the
    /// column list, and OnInitializationDone clones only after both are loaded, so the original
    /// includes the columns.
    /// </summary>
    private void InitializeExistingIndexOptions(TableProperties.EnumInitialOptions enumInitialOptions)
    {
      if (ObjectType == ToadObjectType.Table)
      {
        {
          OnPropertiesLoaded(BaseTrl);

          string sTrlToLoad = TableIndexColumnsTrl.GetTrlLocator(this.Connection, Database, ObjectSchema, ObjectName, IndexName);
          TableIndexColumnsTrl tableIndexColumnsTrl = new TableIndexColumnsTrl(sTrlToLoad, this.Connection);
          OnColumnsLoaded(tableIndexColumnsTrl);
          OnInitializationDone(BaseTrl, enumInitialOptions);
        }
      }
      else
      {
        OnPropertiesLoaded(BaseTrl);

        string sTrlToLoad = TableIndexColumnsTrl.GetTrlLocator(this.Connection, Database, ObjectSchema, ObjectName, IndexName);
        TableIndexColumnsTrl tableIndexColumnsTrl = new TableIndexColumnsTrl(sTrlToLoad, this.Connection);
        OnColumnsLoaded(tableIndexColumnsTrl);
        OnInitializationDone(BaseTrl, enumInitialOptions);
      }
    }

    /// <summary>
    /// Finishes setup. For existing indexes it resolves the XML parent and type, optionally
    /// snapshots the original, and loads spatial grid settings. In all modes it ensures Storage
    /// exists and subscribes to column changes.
    /// </summary>
    public override void OnInitializationDone(ITrl ssShowListTrl, TableProperties.EnumInitialOptions enumInitialOptions)
    {

      if (EnumActionType.Create != _actionType)
      {
        // Parser.Schema, Extra[1] and Extra[2] of the passed TRL identify the database, schema and
        // parent object of this index.
        IndexTrl indexChildTrl = IndexTrl.GetTrl(ssShowListTrl.Connection,
                                                 ssShowListTrl.Parser.Schema,
                                                 ssShowListTrl.Parser.Extra[1],
                                                 ssShowListTrl.Parser.Extra[2],
                                                 this.IndexName);

        IndexPropertiesTrl indexPropertiesTrl = new IndexPropertiesTrl(indexChildTrl.Location + "/PROPERTIES", this.Connection);

        if (indexChildTrl.IsXmlIndex)
        {
          IndexXMLListAndInfoTrl indexXmlListAndInfoTrl = IndexXMLListAndInfoTrl.GetTrl(ssShowListTrl.Connection,
                                                                        ssShowListTrl.Parser.Schema,
                                                                        ssShowListTrl.Parser.Extra[1],
                                                                        ssShowListTrl.Parser.Extra[2]);
          {
            string sIndexNameUsingXMLIndex = indexXmlListAndInfoTrl.GetParentPrimaryXmlIndex(IndexName);
            if (!String.IsNullOrEmpty(sIndexNameUsingXMLIndex))
            {
              // For a secondary XML index, the catalog supplies the name of its primary XML index
              // along with that index's key columns.
              NameUsingXMLIndex = LoadSecondaryXMLIndex(sIndexNameUsingXMLIndex);
            }

          }
          // This setter also fills NameUsingXMLIndexItems for secondary types, which loads the
          // candidate primary indexes.
          XMLSecondaryIndexType = indexXmlListAndInfoTrl.GetXmlIndexType(IndexName);

        }
        BitVector32 bv = new BitVector32((int)enumInitialOptions);
        // Flag value 1 requests a snapshot. Without it IndexPropertiesOriginal stays null, and
        // alter comparisons need it.
        if (bv[1])
        {
          // The clone is taken before spatial settings are read into this object. Clone does not
          // copy them, so they are copied separately below.
          IndexPropertiesOriginal = (IndexProperties)this.Clone();
        }

        if (indexChildTrl.IsSpatialIndex)
        {
          IndexSpatialTrl id = IndexSpatialTrl.GetTrl(Connection, BaseTrl.Parser.Schema, BaseTrl.Parser.Extra[1],
                                                            BaseTrl.Parser.Extra[2], BaseTrl.Parser.DatabaseObject);
          // The spatial TRL's level, cell and bounding-box values are copied one by one into
          // SpatialProperties.
          this.SpatialProperties.Level1 = (SpatialLevel)id.Level1;
          this.SpatialProperties.Level2 = (SpatialLevel)id.Level2;
          this.SpatialProperties.Level3 = (SpatialLevel)id.Level3;
          this.SpatialProperties.Level4 = (SpatialLevel)id.Level4;
          this.SpatialProperties.CellsPerObject = id.CellsPerObject;
          this.SpatialProperties.X_max = id.Xmax;
          this.SpatialProperties.X_min = id.Xmin;
          this.SpatialProperties.Y_max = id.Ymax;
          this.SpatialProperties.Y_min = id.Ymin;
          this.SpatialProperties.TessellationScheme = id.TessellationScheme;
        }

        if (IndexPropertiesOriginal != null)
        {
          // Gives the original its own spatial copy and a fresh Storage bound to itself, so later
          // edits on this object do not change the values being compared against.
          IndexPropertiesOriginal.SpatialProperties = (SpatialProperties)this.SpatialProperties.Clone();
          IndexPropertiesOriginal.Storage = new StorageProperties(IndexPropertiesOriginal, IndexPropertiesOriginal);
        }
      }
      if (this.Storage == null)
      {
        this.Storage = new StorageProperties(this, this);
      }
      // Subscribing last keeps the initial load from triggering the change handler.
      _indexColumnList.Changed += _indexColumnList_Changed;
    }

    /// <summary>
    /// Maps catalog flags onto the triplicate options: a true flag becomes True and a false one
    /// becomes False. Online and sort-in-tempdb have no catalog value here and start False.
    /// </summary>
    public override void OnPropertiesLoaded(ITrl trl)
    {

      #region properties loading
      // Expects an IndexTrl; other TRL types fail this cast.
      IndexTrl indexChildTrl = (IndexTrl)trl;

      IndexPropertiesTrl indexPropertiesTrl = new IndexPropertiesTrl(indexChildTrl.Location + "/PROPERTIES", indexChildTrl.Connection);
      _indexName = indexChildTrl.Parser.DatabaseObject;
      _unique = (indexPropertiesTrl.Unique) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;

      _indexPartitioned = indexChildTrl.IsPartitioned;
      _padIndex = (indexPropertiesTrl.IsPadded) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
      _fillFactorValue = (EnumFillfactor)indexPropertiesTrl.FillFactor;
      _ignoreDublVals = (indexPropertiesTrl.IgnoreDuplKeys) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
      _noRecomputeStats = (indexPropertiesTrl.StatsNorecompute) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
      this.EnumStoreTempSortDetailsInDb = EnumBoolTriplicate.False;
      _online = EnumBoolTriplicate.False;
      // Partition scheme and column are read only on major version 9 or above; earlier servers
      // leave them empty.
      if (this.Connection.Version.Major >= 9)
      {
        m_PartitionScheme = indexPropertiesTrl.StorageName;
        m_PartitionColumn = indexPropertiesTrl.PartitionColumn;
      }

      // Filtered indexes are read only on major version 10 or above.
      if (this.Connection.Version.Major >= 10)
      {
        _filter = indexPropertiesTrl.FilterDefinition;
      }

      _allowPageLocks = (indexPropertiesTrl.AllowPageLocks) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
      _allowRowLocks = (indexPropertiesTrl.AllowRowLocks) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
      _useIndex = (indexPropertiesTrl.Enabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;

      _isPrimaryKey = indexPropertiesTrl.IsPrimaryKey;
      _isUniqueConstraint = indexPropertiesTrl.IsUniqueConstraint;

      // The catalog's index type value is cast straight to EnumIndexType, so the two numbering
      // schemes must agree.
      _indexType = (EnumIndexType)indexPropertiesTrl.IndexType;
      #endregion
      #region filegroups loading
      // An empty storage name clears the filegroup; otherwise OnFilegroupsLoaded records the
      // filegroups and the selected name.
      if (string.IsNullOrEmpty(indexPropertiesTrl.StorageName))
      {
        _fileGroup = null;
      }
      else
      {
        DatabaseFilegroupsTrl dfTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(this.Connection, indexPropertiesTrl.StorageName);
        OnFilegroupsLoaded((IndexTrl)BaseTrl, dfTrl);
      }
      #endregion

    }

    /// <summary>
    /// Stores the filegroups TRL and reads the index PROPERTIES TRL again to use its StorageName as
    /// the selected filegroup text.
    /// </summary>
    public void OnFilegroupsLoaded(IndexTrl indexChildTrl, DatabaseFilegroupsTrl fileGroup)
    {
      _fileGroup = fileGroup;
      string propertyTrlLocator = indexChildTrl.Location + "/PROPERTIES";
      IndexPropertiesTrl propertyTrl = new IndexPropertiesTrl(propertyTrlLocator, indexChildTrl.Connection);
      _fileGroupEDataString = propertyTrl.StorageName;
    }

    /// <summary>
    /// On loading list of index columns by using the index columns trl
    /// </summary>
    public override void OnColumnsLoaded(ITrl sqlTrl)
    {
      // IndexType is passed in, so this must run after the index type has been loaded.
      _indexColumnList.LoadIndexColumnsList(((TableIndexColumnsTrl)sqlTrl).IndexColumnsList, IndexType);

    }

    /// <summary>
    /// Builds the drop-down of primary XML indexes on the same object, each with its key columns.
    /// With no primary XML indexes, NameUsingXMLIndexItems keeps its previous value.
    /// </summary>
    private void LoadSecondaryXMLIndexesList()
    {
      IndexXMLListAndInfoTrl indexXmlListAndInfoTrl = IndexXMLListAndInfoTrl.GetTrl(Connection, Database, ObjectSchema, ObjectName);
      List<string> lstPrimaryXmlIndexes = indexXmlListAndInfoTrl.GetPrimaryXmlIndexes();
      if (lstPrimaryXmlIndexes.Count > 0)
      {
        IList<IndexPropertiesStruct> lstNameUsingXmlIndex = new List<IndexPropertiesStruct>();
        foreach (string sPrimaryXmlIndex in lstPrimaryXmlIndexes)
        {
          IndexPropertiesStruct item = LoadSecondaryXMLIndex(sPrimaryXmlIndex);
          lstNameUsingXmlIndex.Add(item);
        }
        NameUsingXMLIndexItems = (IList)lstNameUsingXmlIndex;
      }

    }

    /// <summary>
    /// Loads an index's columns through TableIndexColumnsTrl and returns its name paired with its
    /// key columns only.
    /// </summary>
    private IndexPropertiesStruct LoadSecondaryXMLIndex(string sIndexName)
    {
      string sTrlToLoad = string.Empty;
      if (ObjectType == ToadObjectType.Table)
      {
        sTrlToLoad = TableIndexColumnsTrl.GetTrlLocator(Connection, Database, ObjectSchema, ObjectName, sIndexName);
      }
      else
      {
        sTrlToLoad = TableIndexColumnsTrl.GetTrlLocator(Connection, Database, ObjectSchema, ObjectName, sIndexName);
      }
      TableIndexColumnsTrl tableIndexColumnsTrl = new TableIndexColumnsTrl(sTrlToLoad, Connection);
      IndexColumnsList ic = IndexColumnsList.CreateInstance(_dataBaseVersionMajor);
      ic.LoadIndexColumnsList(tableIndexColumnsTrl.IndexColumnsList, IndexType);
      IList<DBObjectIDStruct> indexColumns = GetIndexColumns(ic);
      IndexPropertiesStruct item = new IndexPropertiesStruct(sIndexName, indexColumns);
      return item;
    }

    /// <summary>
    /// Goes through the IndexType setter, so the usual cascades on online, unique and XML type
    /// still run.
    /// </summary>
    private void ChangeIndexType(EnumIndexType enumIndexType)
    {
      this.IndexType = enumIndexType;
    }

    [Browsable(false)]
    public IsEditableValue IsEditableValueDelegate
    {
      get { return _isEditableValue; }
      set
      {
        if (_isEditableValue == null)
        {
          _isEditableValue = value;
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IndexProperties IndexPropertiesOriginal
    {
      get { return _origIndexProperties; }
      set
      {
        _origIndexProperties = value;
      }
    }

    [Browsable(false)]
    public bool IsLoading
    {
      get { return _isLoading; }
      set { _isLoading = value; }
    }

    [Browsable(false)]
    public EnumActionType ActionType
    {
      get
      {
        return _actionType;
      }

      private set
      {
        _actionType = value;
      }
    }

    [Browsable(false)]
    public override string Database
    {
      get { return _databaseName; }
      set
      {
        if (value != _databaseName)
        {
          _databaseName = value;
        }

      }
    }

    [Browsable(false)]
    public override string ObjectSchema
    {
      get { return _schemaName; }
      set
      {
        if (value != _schemaName)
        {
          _schemaName = value;
        }

      }
    }

    [Browsable(false)]
    public override string ObjectName
    {
      get { return _objectName; }
      set
      {
        if (value != _objectName)
        {
          _objectName = value;
        }
      }
    }


    [Browsable(false)]
    public override string IndexName
    {
      get { return _indexName; }
      set
      {
        if (value != _indexName)
        {
          _indexName = value;
        }
      }
    }

    //Property for Index compare
    [System.ComponentModel.Browsable(false)]
    public string ObjectSchemaOriginal
    {
      // Falls back to the current value when no original has been captured.
      get
      {
        if (IndexPropertiesOriginal != null)
          return IndexPropertiesOriginal.ObjectSchema;
        else
          return this.ObjectSchema;
      }
    }

    //Property for Index compare
    [System.ComponentModel.Browsable(false)]
    public string ObjectNameOriginal
    {
      get
      {
        if (IndexPropertiesOriginal != null)
          return IndexPropertiesOriginal.ObjectName;
        else
          return this.ObjectName;
      }
    }

    //Property for Index compare
    [System.ComponentModel.Browsable(false)]
    public string IndexNameOriginal
    {
      get
      {
        if (IndexPropertiesOriginal != null)
          return IndexPropertiesOriginal.IndexName;
        else
          return this.IndexName;
      }
    }

    //Property for Index compare
    [System.ComponentModel.Browsable(false)]
    public string DatabaseOriginal
    {
      get
      {
        if (IndexPropertiesOriginal != null)
          return IndexPropertiesOriginal.Database;
        else
          return this.Database;
      }
    }

    [Browsable(false)]
    public bool IsIndexTableNameChanged
    {
      // Meaningful only for CreateLike, and in that mode it requires a non-null original. Other
      // modes always return false.
      get
      {
        bool isChanged = false;
        if (this._actionType == EnumActionType.CreateLike)
        {
          isChanged = this.ObjectSchema != this.IndexPropertiesOriginal.ObjectSchema
                      || this.ObjectName != this.IndexPropertiesOriginal.ObjectName;
        }

        return isChanged;
      }
    }
    [Browsable(false)]
    public bool IsIndexDataBaseNameChanged
    {
      // True only in CreateLike mode when the target database differs from the original's.
      get
      {
        bool isChanged = false;
        if (this._actionType == EnumActionType.CreateLike)
        {
          isChanged = this._databaseName != this.IndexPropertiesOriginal.Database;
        }
        return isChanged;
      }
    }

    [Browsable(false)]
    public bool IsIndexNameChanged
    {
      // True only in CreateLike mode when the index name differs from the original's.
      get
      {
        bool isChanged = false;
        if (this._actionType == EnumActionType.CreateLike)
        {
          isChanged = this._indexName != this.IndexPropertiesOriginal.IndexName;
        }
        return isChanged;
      }
    }

    [Browsable(false)]
    public bool DoesIndexTypeNeedChangeToNonClusteredOnInit
    {
      // A CreateLike copy of a clustered index must start as nonclustered;
      // ChangeIndexTypeToNonClusteredIfNeed acts on this.
      get
      {
        bool doesNeedChange = this.ActionType == EnumActionType.CreateLike &&
                              this.IndexPropertiesOriginal._indexType == EnumIndexType.Clustered;

        return doesNeedChange;
      }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumUnique
    {
      get { return _unique; }
      set
      {
        if (value != _unique)
        {
          _unique = value;
        }
      }
    }

    /// <summary>
    /// Represents uniqueness of index
    /// </summary>
    [GlobalizedCategory(" Basic Attributes")]
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [PropertyOrder(10)]
    [GlobalizedName("Unique")]
    public int Unique
    {
      get { return (int)EnumUnique; }
      // Changing uniqueness also adjusts dependent options. Ignore-duplicates follows uniqueness
      // on create but is turned off on alter, and online is forced off when it becomes
      // unallowed.
      set
      {
        // Example on Create: changing Unique from 1 to 0 makes DoesNeedOff_IgnoreDuplicateKeys
        // true, so ignore-duplicates is set to EnumUnique, i.e. False. Changing 0 to 1 skips that
        // branch and leaves ignore-duplicates as it was.
        if ((int)EnumUnique != value)
        {
          EnumUnique = (EnumBoolTriplicate)value;
          if (DoesNeedOff_IgnoreDuplicateKeys())
          {
            if (this.ActionType == EnumActionType.Alter)
            {
              EnumIgnoreDublicateValues = EnumBoolTriplicate.False;
            }
            else
            {
              this.EnumIgnoreDublicateValues = this.EnumUnique;
            }
          }
          // For example, a nonclustered index that just became unique turns Online off.
          if (DoesNeedOff_Online())
          {
            this.EnumOnline = EnumBoolTriplicate.False;
          }
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [Browsable(false)]
    public override EnumIndexType IndexType
    {
      get { return _indexType; }
      // Changing the type re-applies dependent rules. Online may be forced off, a clustered view
      // index is forced unique, and the XML sub-type is reset.
      set
      {
        if (value != _indexType)
        {
          _indexType = value;

          if (DoesNeedOff_Online())
          {
            EnumOnline = EnumBoolTriplicate.False;
          }

          if (DoesNeedOn_Unique())
          {
            // Goes through the Unique setter, so its ignore-duplicates and online rules run as
            // well.
            Unique = 1;
          }
          // The XML sub-type field is written directly, bypassing the XMLSecondaryIndexType
          // setter, so the primary-index candidate list is neither cleared nor loaded here.
          if (value == EnumIndexType.XML)
          {
            _enumXMLSecondaryIndexType = EnumXMLSecondaryIndexType.Primary;
          }
          else
          {
            _enumXMLSecondaryIndexType = EnumXMLSecondaryIndexType.Default;
          }

          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedCategory(" Basic Attributes")]
    [PropertyOrder(20)]
    [GlobalizedName("Index type")]
    public EnumIndexType IndexTypeBrowsable
    {
      get
      {
        return IndexType;
      }

      set
      {
        IndexType = value;
      }
    }

    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [GlobalizedName("Enabled")]
    [PropertyOrder(25)]
    [GlobalizedCategory(" Basic Attributes")]
    public EnumBoolTriplicate UseIndex
    {
      // Enabled state. No update event is raised; scripting disables the index through
      // AddIndexDisabling when this is False.
      get { return _useIndex; }
      set
      {
        if (value != _useIndex)
        {
          _useIndex = value;
        }
      }
    }

    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [GlobalizedCategory(" Basic Attributes")]
    [GlobalizedName("XML index type")]
    [PropertyOrder(159)]
    public EditorData XMLSecondaryIndexTypeBrowsable
    {
      // Rebuilds the choices on every read. If the first key column is not already in another
      // primary XML index, no choices are listed and only the current type is shown.
      get
      {
        EditorData returnValue = new EditorData();
        if (returnValue.ValuesList == null)
        {
          returnValue.ValuesList = new ArrayList();
        }
        else
        {
          returnValue.ValuesList.Clear();
        }
        bool bSelectedColumnExistInXMLIndex = SelectedColumnExistInXMLIndex();
        if (bSelectedColumnExistInXMLIndex)
        {
          foreach (EnumXMLSecondaryIndexType acEnumXMLSecondaryIndexType in Enum.GetValues(typeof(EnumXMLSecondaryIndexType)))
          {
            if (acEnumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Default)
            {
              continue;
            }

            // Outside Alter, Primary is never offered when the column already has a primary XML
            // index. A current Primary is moved to SecondaryPath, whose setter then loads the
            // candidate list.
            if (acEnumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary && bSelectedColumnExistInXMLIndex &&
                _actionType != EnumActionType.Alter)
            {
              if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary)
              {
                XMLSecondaryIndexType = EnumXMLSecondaryIndexType.SecondaryPath;
              }
              continue;
            }

            // On Alter, Primary is offered only while the current type is Primary or Default, so
            // an existing secondary index cannot be turned into a primary one.
            if (acEnumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary && _actionType == EnumActionType.Alter &&
                !(XMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary || XMLSecondaryIndexType == EnumXMLSecondaryIndexType.Default))
            {
              continue;
            }

            {
              EditorData acEditorData = new EditorData();
              acEditorData.ToStringValue = DoeUtils.GetGlobalizedName(acEnumXMLSecondaryIndexType);
              acEditorData.ObjectValue = acEnumXMLSecondaryIndexType;
              returnValue.ValuesList.Add(acEditorData);
            }
          }
        }
        {
          EditorData acEditorData = new EditorData();
          acEditorData.ToStringValue = DoeUtils.GetGlobalizedName(XMLSecondaryIndexType);
          acEditorData.ObjectValue = XMLSecondaryIndexType;
          // The current value is nested: ObjectValue holds an EditorData whose own ObjectValue is
          // the enum, which the setter below unwraps.
          returnValue.ObjectValue = acEditorData;
          returnValue.ToStringValue = DoeUtils.GetGlobalizedName(XMLSecondaryIndexType);
          return returnValue;
        }
      }
      set
      {
        XMLSecondaryIndexType = (EnumXMLSecondaryIndexType)((EditorData)value.ObjectValue).ObjectValue;
      }
    }

    [Browsable(false)]
    public string XMLSecondaryIndexTypeAsInSystemCatalog
    {
      // Catalog sub-type codes for the secondary kinds only; non-XML, Primary and Default types
      // return null.
      get
      {
        if (IndexType != EnumIndexType.XML) return null;
        if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryPath) return "P";
        if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryProperty) return "R";
        if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryValue) return "V";
        return null;
      }
    }

    [Browsable(false)]
    public string ParentPrimaryXmlIndexName
    {
      // Returns the chosen primary XML index name only for secondary XML types, otherwise null.
      get
      {
        if (IndexType != EnumIndexType.XML) return null;
        if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryPath || XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryProperty ||
            XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryValue)
          return NameUsingXMLIndex.IndexName;
        return null;
      }
    }

    [Browsable(false)]
    public EnumXMLSecondaryIndexType XMLSecondaryIndexType
    {
      get { return _enumXMLSecondaryIndexType; }
      // Default and Primary have no parent index, so the candidate list is dropped. Secondary
      // types load it from the catalog if it is empty.
      set
      {
        if (_enumXMLSecondaryIndexType != value)
        {
          _enumXMLSecondaryIndexType = value;
          if (_enumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Default ||
              _enumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary)
          {
            NameUsingXMLIndexItems = null;
          }
          else
          {
            if (NameUsingXMLIndexItems == null || NameUsingXMLIndexItems.Count <= 0)
            {
              LoadSecondaryXMLIndexesList();
            }
          }

          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedCategory(" Basic Attributes")]
    [GlobalizedName("Using primary XML index")]
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [PropertyOrder(170)]
    public EditorData NameUsingXMLIndexBrowsable
    {
      // A Primary XML index uses no other index, so an empty editor with no list is returned.
      // Otherwise the current choice is shown with a copy of the candidates.
      get
      {
        EditorData returnValue = new EditorData(_indexPropertiesStuctNameUsingXMLIndex.ToString());
        if (_enumXMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary)
        {
          returnValue = new EditorData("");
          return returnValue;
        }

        returnValue.ValuesList = NameUsingXMLIndexItems == null ? new ArrayList(0) : new ArrayList(NameUsingXMLIndexItems);
        return returnValue;
      }
      set
      {
        NameUsingXMLIndex = (IndexPropertiesStruct)value.ObjectValue;
      }
    }

    [Browsable(false)]
    public IndexPropertiesStruct NameUsingXMLIndex
    {
      // Read by the create script for USING XML INDEX, and by DoesRecreateNeedToAlter to detect a
      // changed parent.
      get { return _indexPropertiesStuctNameUsingXMLIndex; }
      set
      {
        _indexPropertiesStuctNameUsingXMLIndex = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList NameUsingXMLIndexItems
    {
      get { return _ilstNameUsingXMLIndexItems; }
      set
      {
        _ilstNameUsingXMLIndexItems = value;
      }
    }

    [Browsable(false)]
    public bool DropExistingIndex
    {
      // Stored and copied by Clone; the scripts take their DROP_EXISTING choice from a parameter
      // instead.
      get { return _dropExistingIndex; }
      set
      {
        if (value != _dropExistingIndex)
        {
          _dropExistingIndex = value;
        }
      }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumIgnoreDublicateValues
    {
      get { return _ignoreDublVals; }
      set
      {
        if (value != _ignoreDublVals)
        {
          _ignoreDublVals = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    /// <summary>
    /// Represents Ignore Dublicate Key Values option
    /// </summary>
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [GlobalizedCategory("Additional Attributes")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [GlobalizedName("Ignore duplicate values")]
    [PropertyOrder(40)]
    public int IgnoreDublicateValues
    {
      // Integer view of EnumIgnoreDublicateValues for the grid's converter.
      get { return (int)EnumIgnoreDublicateValues; }
      set { this.EnumIgnoreDublicateValues = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumNoRecomputeStatistic
    {
      // Compared in CompareSetOptions; a difference on alter allows an ALTER INDEX SET.
      get { return _noRecomputeStats; }
      set
      {
        if (value != _noRecomputeStats)
        {
          _noRecomputeStats = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    /// <summary>
    /// Represents Statistic Recompute option
    /// </summary>
    [GlobalizedCategory("Additional Attributes")]
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [RefreshProperties(RefreshProperties.Repaint)]
    [PropertyOrder(50)]
    [GlobalizedName("Do not recompute statistics automatically")]
    public int NoRecomputeStatistic
    {
      get { return (int)EnumNoRecomputeStatistic; }
      set { EnumNoRecomputeStatistic = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumBoolTriplicate IndexPadding
    {
      // Compared in CompareRebuildOptions when the IndexPadding property is editable; a difference
      // forces a REBUILD.
      get { return _padIndex; }
      set
      {
        if (value != _padIndex)
        {
          _padIndex = value;

          OnPropertiesUpdated(this, null);
        }
      }
    }

    /// <summary>
    /// Represents Index Padding option
    /// </summary>
    [GlobalizedCategory("Additional Attributes")]
    [PropertyOrder(80)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [GlobalizedName("Pad index")]
    public int IndexPaddingBrowsable
    {
      // Integer view of IndexPadding for the grid.
      get { return (int)IndexPadding; }
      set { this.IndexPadding = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumFillfactor FillFactorValue
    {
      // Any change forces a REBUILD on alter, because CompareRebuildOptions checks fill factor
      // first.
      get { return _fillFactorValue; }
      set
      {
        if (value != _fillFactorValue)
        {
          _fillFactorValue = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    /// <summary>
    /// Represents value of index fillfactor
    /// </summary>
    [Editor(typeof(FillFactorEditor), typeof(UITypeEditor))]
    [GlobalizedCategory("Additional Attributes")]
    [GlobalizedName("Fill factor")]
    [PropertyOrder(70)]
    public string FillFactorValueBrowsable
    {
      get
      {
        // Shows the fill factor through its globalized display name.
        return DoeUtils.GetGlobalizedName(this.FillFactorValue);
      }

      set
      {
        // Unchanged text is skipped. Other text is parsed by CheckFillfactorString, which also
        // receives the current value and the action type.
        if (value != this.FillFactorValueBrowsable)
        {
          this.FillFactorValue = DoeUtils.CheckFillfactorString(value,
                                                                this.FillFactorValue,
                                                                this.ActionType);
        }
      }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumStoreTempSortDetailsInDb
    {
      // On alter, True makes CompareSetOptions report a difference and also pulls PAD_INDEX and
      // FILLFACTOR into the option list.
      get { return _sortInTempDB; }
      set
      {
        if (value != _sortInTempDB)
        {
          _sortInTempDB = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedName("Store intermediate sort result in tempdb")]
    [PropertyOrder(90)]
    [GlobalizedCategory("Additional Attributes")]
    [TypeConverter(typeof(EnumThrowIntConverter<EnumBoolTriplicate>))]
    public int StoreTempSortDetailsInDb
    {
      get { return (int)EnumStoreTempSortDetailsInDb; }
      set { EnumStoreTempSortDetailsInDb = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumOnline
    {
      // On alter, True always forces a REBUILD, because CompareRebuildOptions returns false for
      // it.
      get { return _online; }
      set
      {
        if (value != _online)
        {
          _online = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedCategory("Additional Attributes")]
    [TypeConverter(typeof(EnumThrowIntConverter<EnumBoolTriplicate>))]
    [PropertyOrder(100)]
    [GlobalizedName("Allow online processing of DML statements while creating the index")]
    public int Online
    {
      // Integer view of EnumOnline for the grid.
      get { return (int)EnumOnline; }
      set { EnumOnline = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumAllowRowLocks
    {
      // Emitted as ALLOW_ROW_LOCKS only on version 9 and above; on alter only when changed.
      get { return _allowRowLocks; }
      set
      {
        if (value != _allowRowLocks)
        {
          _allowRowLocks = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedCategory("Additional Attributes")]
    [PropertyOrder(110)]
    [GlobalizedName("Allow row locks")]
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int AllowRowLocks
    {
      get { return (int)EnumAllowRowLocks; }
      set { this.EnumAllowRowLocks = (EnumBoolTriplicate)value; }
    }

    [Browsable(false)]
    public EnumBoolTriplicate EnumAllowPageLocks
    {
      // Emitted as ALLOW_PAGE_LOCKS only on version 9 and above; on alter only when changed.
      get { return _allowPageLocks; }
      set
      {
        if (value != _allowPageLocks)
        {
          _allowPageLocks = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [PropertyOrder(120)]
    [GlobalizedCategory("Additional Attributes")]
    [GlobalizedName("Allow page locks")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int AllowPageLocks
    {
      get { return (int)EnumAllowPageLocks; }
      set { EnumAllowPageLocks = (EnumBoolTriplicate)value; }
    }

    [Editor(typeof(ContextDropDownEditor), typeof(UITypeEditor))]
    [PropertyOrder(130)]
    [GlobalizedCategory("Additional Attributes")]
    [GlobalizedName("Maximum degree of parallelism")]
    public string MaxDopBrowsable
    {
      get
      {
        return _sMaxDopBrowsable;
      }
      set
      {
        // The number is stored before the text. Text that does not convert gives MaxDop 0, while
        // the raw text is still kept and tested by AddMaxDopParameter and CompareSetOptions.
        MaxDop = DoeUtils.ConvertToInt(value, MaxDopValue);
        _sMaxDopBrowsable = value;
      }
    }

    [Browsable(false)]
    public int MaxDop
    {
      get { return _maxDop; }
      // Unlike the other setters, this raises OnPropertiesUpdated even when the value is
      // unchanged.
      set
      {
        if (value != _maxDop)
        {
          _maxDop = value;
        }
        OnPropertiesUpdated(this, null);
      }
    }

    /// <summary>
    /// Represents Max Dop option
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList MaxDopBrowsableItems
    {
      get
      {
        // Computed once and cached, so later MaxDop changes do not alter the cached list.
        if (_ilstMaxDopBrowsableItems == null)
        {

          EditorData editValue = GetEditValuesList("MaxDopBrowsable");
          _ilstMaxDopBrowsableItems = editValue == null
                                       ? null
                                       : editValue.ValuesList;
        }
        return _ilstMaxDopBrowsableItems;
      }
    }

    /// <summary>
    /// Represents Filegroupslist
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public ITrl FilegroupList
    {
      get
      {
        // Builds a fresh filegroups TRL for the current database on every read.
        return DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(Connection, Database);
      }
    }


    /// <summary>
    /// Represents ReadOnlyFilegroup option
    /// OBSOLETE BUT SHOULD BE USED FOR DELEGATES
    /// </summary>
    [PropertyOrder(140)]
    [Browsable(false)]
    [GlobalizedCategory("Storage")]
    [GlobalizedName("File Group_OLD")]
    [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
    [TrlEditor("FilegroupList", TrlDisplayType.SingleList, true)]
    public ITrl FileGroupBrowsableOld
    {
      get
      {
        // Raw filegroups TRL, kept alongside the string-based FilegroupBrowsable.
        return _fileGroup;
      }
      set
      {
        _fileGroup = value;
      }
    }

    /// <summary>
    /// Represents Partitioned option
    /// </summary>
    [TypeConverter(typeof(BoolConverter))]
    [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    [Browsable(false)]
    [PropertyOrder(300)]
    [GlobalizedCategory("Storage")]
    [GlobalizedName("Partitioned")]
    public bool IsPartitioned
    {
      get
      {
        // Controls whether scripts use a partition scheme clause or a filegroup clause, and hides
        // or empties the filegroup and partition editors.
        return this._indexPartitioned;
      }
      set
      {
        if (this._indexPartitioned != value)
        {
          this._indexPartitioned = value;
          this.OnPropertiesUpdated();
        }
      }
    }

    /// <summary>
    /// Represents Filegroup option
    /// </summary>
    [PropertyOrder(310)]
    [Browsable(false)]
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [GlobalizedCategory("Storage")]
    [GlobalizedName("Filegroup")]
    public EditorData FilegroupBrowsable
    {
      get
      {
        // Refills the shared list with non-filestream filegroups on every read.
        prepare_fileGroupEData(false);
        // A partitioned index is stored on a scheme, so the filegroup shows empty.
        if (IsPartitioned)
        {
          _fileGroupEData.ToStringValue = "";
          _fileGroupEData.ObjectValue = "";
          return _fileGroupEData;
        }
        // With nothing selected, the first listed filegroup becomes the permanent selection, so
        // later reads return the same name.
        if (_fileGroupEDataString == string.Empty && _fileGroupEData.ValuesList.Count > 0)
        {
          _fileGroupEDataString = _fileGroupEData.ValuesList[0].ToString();
        }

        _fileGroupEData.ToStringValue = _fileGroupEDataString;
        _fileGroupEData.ObjectValue = _fileGroupEDataString;
        return _fileGroupEData;
      }
      set
      {
        // Stores the chosen filegroup as text through ObjectValue.ToString().
        this._fileGroupEDataString = value.ObjectValue.ToString();
      }
    }
    #region FILESTREAM
    /// <summary>
    /// Represents Filestream fileGroup option
    /// </summary>
    [Browsable(false)]
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [PropertyOrder(320)]
    [GlobalizedCategory("Storage")]
    [GlobalizedName("Filestream filegroup")]
    public EditorData FileStreamBrowsable
    {
      get
      {
        // Same shared EditorData as FilegroupBrowsable, this time filled only with filestream
        // filegroups.
        prepare_fileGroupEData(true);
        if (IsPartitioned)
        {

          _fileGroupEData.ToStringValue = "";
          _fileGroupEData.ObjectValue = "";
          return _fileGroupEData;
        }
        // The table's own filestream filegroup is preferred. The first filestream filegroup is
        // used only when the table has none and does have filestream columns.
        if (_fileStreamEDataString == string.Empty)
        {
          _fileStreamEDataString = this.TablePropertiesTrl.FStreamFilegroup;
          if (_fileStreamEDataString == string.Empty && _fileGroupEData.ValuesList.Count > 0 && ParentTableIsFilestream)
          {
            _fileStreamEDataString = _fileGroupEData.ValuesList[0].ToString();
          }

        }
        _fileGroupEData.ToStringValue = _fileStreamEDataString;
        _fileGroupEData.ObjectValue = _fileStreamEDataString;
        return _fileGroupEData;
      }
      set
      {
        _fileStreamEDataString = value.ObjectValue.ToString();
      }
    }
    #endregion

    /// <summary>
    /// Represents Partition scheme option
    /// </summary>
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [GlobalizedName("Partition scheme")]
    [Browsable(false)]
    [PropertyOrder(330)]
    [GlobalizedCategory("Storage")]
    public string PartitionScheme
    {
      get
      {
        // For tables, an empty scheme is filled from the parent table's properties, but an
        // unpartitioned index still reads back as empty. For views the stored value is returned as
        // is.
        if (this.ObjectType == ToadObjectType.Table)
        {
          if (this.m_PartitionScheme == String.Empty)
          {
            this.m_PartitionScheme = this.TablePropertiesTrl.PartitionScheme;
          }
          if (!this.IsPartitioned)
          {
            return String.Empty;
          }

        }
        return this.m_PartitionScheme;

      }
      set
      {
        this.m_PartitionScheme = value;
      }
    }

    /// <summary>
    /// Represents Partition column option
    /// </summary>
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    [Browsable(false)]
    [PropertyOrder(340)]
    [GlobalizedCategory("Storage")]
    [GlobalizedName("Partition column")]
    public string PartitionColumn
    {
      get
      {
        // Empty unless the index is partitioned. For tables, an empty column is filled from the
        // parent table's properties.
        if (!this.IsPartitioned)
        {
          return String.Empty;
        }

        if (this.ObjectType == ToadObjectType.Table)
        {
          if (String.IsNullOrEmpty(this.m_PartitionColumn))
          {
            this.m_PartitionColumn = this.TablePropertiesTrl.PartitionColumn;
          }
          return m_PartitionColumn;
        }

        return m_PartitionColumn;

      }
      set
      {
        this.m_PartitionColumn = value;
      }
    }

    #region FILESTREAM
    /// <summary>
    /// Represents Partition scheme option
    /// </summary>
    [GlobalizedCategory("Storage")]
    [PropertyOrder(350)]
    [Browsable(false)]
    [GlobalizedName("Filestream partition scheme")]
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    public string FileStreamPartitionScheme
    {
      get
      {
        // The table's filestream scheme is cached into the field. What is returned comes from
        // TablePropertiesTrl, and only for partitioned clustered indexes.
        if (m_FileStreamPartitionScheme == string.Empty)
        {
          m_FileStreamPartitionScheme = this.TablePropertiesTrl.FStreamPartitionScheme;
        }
        if (!this.IsPartitioned || this.IndexType != EnumIndexType.Clustered)
        {
          return string.Empty;

        }
        return this.TablePropertiesTrl.FStreamPartitionScheme;
      }
      set
      {
        this.m_FileStreamPartitionScheme = value;
      }
    }
    #endregion

    [Browsable(false)]
    internal TablePropertiesTrl TablePropertiesTrl
    {
      get
      {
        // Only tables have table properties; for views this returns null. The result is cached
        // until SetTrl resets it.
        if (ObjectType == ToadObjectType.Table)
        {
          if (_tablePropTrl != null)
          {
            return _tablePropTrl;
          }

          if (ObjectType != ToadObjectType.Table)
          {
            return null;
          }

          string sObjectDatabase = _databaseName;
          string sObjectSchema = _schemaName;
          string sObjectName = _objectName;

          // The original's names are preferred so the TRL points at the existing table even after
          // the grid renames the object.
          if (_origIndexProperties != null)
          {
            sObjectDatabase = _origIndexProperties._databaseName;
            sObjectSchema = _origIndexProperties._schemaName;
            sObjectName = _origIndexProperties._objectName;

          }
          string tableLocation = TableTrl.GetTableTrlLocation(Connection, sObjectDatabase, sObjectSchema, sObjectName);
          _tablePropTrl = new TablePropertiesTrl(tableLocation + "/PROPERTIES", Connection);
          return _tablePropTrl;
        }
        return null;
      }
    }
    [Browsable(false)]
    internal bool ParentTableIsFilestream
    {
      get
      {
        // Caches whether the parent table has any filestream columns. Views leave the cache null
        // and read as false.
        if (!_parentTableIsFilestream.HasValue)
        {
          if (this.TablePropertiesTrl != null)
          {
            _parentTableIsFilestream = (this.TablePropertiesTrl.FilestreamColumnsCount > 0);
          }
        }

        if (!_parentTableIsFilestream.HasValue)
        {
          return false;
        }
        return _parentTableIsFilestream.Value;

      }
    }
    /// <summary>
    /// Loads the database's filegroups on each call and keeps those whose Filestream flag matches
    /// the argument.
    /// </summary>
    private void prepare_fileGroupEData(bool filestream)
    {
      if (_fileGroupEData == null)
      {
        _fileGroupEData = new EditorData();
      }

      if (_fileGroupEData.ValuesList == null)
      {
        _fileGroupEData.ValuesList = new ArrayList();
      }
      else
      {
        _fileGroupEData.ValuesList.Clear();
      }

      {

        DatabaseFilegroupsTrl dfTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(this.Connection, this.Database);

        foreach (Quest.Toad.SqlServer.Doe.Databases.FilegroupProperties fgp in dfTrl.Filegroups)
        {
          if ((filestream && fgp.Filestream) || (!filestream && !fgp.Filestream))
          {
            _fileGroupEData.ValuesList.Add(fgp.Name);
          }
        }
      }
    }
    [Browsable(false)]
    public override IndexColumnsList IndexColumns
    {
      // Column list created per server version and filled by OnColumnsLoaded or the copy
      // constructor.
      get { return _indexColumnList; }
    }

    [Browsable(false)]
    public int DataBaseVersionMajor
    {
      get
      {
        return _dataBaseVersionMajor;
      }
    }

    /// <summary>
    /// Cleared at the start of each static GetScript and set only by
    /// CreateDropAndCreateIndexStatement. After scripting it tells whether the alter became DROP
    /// plus CREATE.
    /// </summary>
    bool isRecreateScriptGenerated = false;
    [Browsable(false)]
    public bool IsRecreateScriptGenerated
    {
      get
      {
        return isRecreateScriptGenerated;
      }
    }

    [Browsable(false)]
    public bool IsPrimaryKey
    {
      // Together with IsUniqueConstraint, this selects constraint-level extended properties in
      // InvalidateOwnTrls.
      get
      {
        return _isPrimaryKey;
      }
      set
      {
        if (value != _isPrimaryKey)
        {
          _isPrimaryKey = value;
        }
      }
    }

    [Browsable(false)]
    public bool IsUniqueConstraint
    {
      get
      {
        return _isUniqueConstraint;
      }
      set
      {
        if (value != _isUniqueConstraint)
        {
          _isUniqueConstraint = value;
        }
      }
    }

    [Browsable(false)]
    public bool IsXML
    {
      get
      {
        // Derived from the index type on every read.
        return _indexType == EnumIndexType.XML;
      }
    }

    [Browsable(false)]
    public bool IsColumnStoreIndex
    {
      get
      {
        return _indexType == EnumIndexType.Columnstore;
      }
    }

    public override object Clone()
    {
      // Copies through the copy constructor; see that constructor for what is left out.
      IndexProperties indexProperties = new IndexProperties(this);
      return indexProperties;
    }

    /// <summary>
    /// Collects key columns only, keeping just the column name in each DBObjectIDStruct. Include
    /// columns are left out.
    /// </summary>
    public static IList<DBObjectIDStruct> GetIndexColumns(IndexColumnsList indexColumnsList)
    {
      IList<DBObjectIDStruct> result =
          new List<DBObjectIDStruct>(indexColumnsList.Count(EnumIndexColumnType.KeyColumn));
      foreach (IndexColumnProperties indexColumnProperties in
          indexColumnsList.GetColumnsList(EnumIndexColumnType.KeyColumn))
      {
        DBObjectIDStruct dbObjectId = new DBObjectIDStruct(indexColumnProperties.ColumnName, null, null, null);
        result.Add(dbObjectId);
      }
      return result;
    }

    public override string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      // When the caller passes a builder, the script is appended to it and null is returned.
      // Otherwise a new builder is used and its text is returned.
      var createIndexSbScript = sbScript ?? new StringBuilder(InitialScriptLength);
      if (scriptOptions == null)
        scriptOptions = this.ScriptOptions;
      GetScript(this, createIndexSbScript, scriptOptions);

      string returnScript = sbScript == null ? createIndexSbScript.ToString() : null;
      return returnScript;
    }

    public static void GetScript(IndexProperties indexProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
    {
      StringBuilder internalSbScript = new StringBuilder(InitialScriptLength);
      indexProperties.isRecreateScriptGenerated = false;
      // Both script builders return true on every path, so the script text is always appended to
      // the caller's builder.
      bool bResult = (indexProperties._actionType == EnumActionType.Alter)
                       ? indexProperties.GetAlterIndexScript(internalSbScript)
                       : indexProperties.GetCreateIndexScript(internalSbScript, false);
      // When UseStatementEnabled is set and the script is not empty, a batch separator is appended
      // through AppendGoCommand.
      if (bResult && internalSbScript.Length > 0 && scriptOptions.UseStatementEnabled)
      {
        StringBuilder sbUseDbNewLine = new StringBuilder(32 + internalSbScript.Length);
        ScriptUtils.AppendGoCommand(internalSbScript, indexProperties.ScriptOptions);
        sbUseDbNewLine.Append(internalSbScript);
        internalSbScript = sbUseDbNewLine;
      }

      if (bResult)
      {
        sbScript.Append(internalSbScript.ToString());
      }
    }

    public override void ActivatePropertiesValidator()
    {
      // PERFOMANCE check for dangling event links
      this.ValueValidating -= new ValidateValue(OnValidateValue);

      this.ValueValidating += new ValidateValue(OnValidateValue);
    }


    public void ActivatePropertiesEditingChecker()
    {
      // Has effect only if no editability delegate was set before.
      this.IsEditableValueDelegate = OnIsEditableValue;
    }

    /// <summary>
    /// Drops cached entries for the index, its columns and, for XML indexes, the XML index list,
    /// then those for its extended properties. Scripts run afterwards see fresh catalog data.
    /// </summary>
    public void InvalidateOwnTrls()
    {
      ITrl trl = null;
      // index
      {
        trl = IndexTrl.GetTrl(Connection, Database, ObjectSchema, ObjectName, IndexName);
        Cache.LiveCache.InvalidateCache(trl.Location, true);
      }
      // index columns
      {
        trl = TableIndexColumnsTrl.GetTrl(Connection, Database, ObjectSchema, ObjectName, IndexName);
        Cache.LiveCache.InvalidateCache(trl.Location, true);
      }
      if (IsXML)
      {
        //secondary xml indexes 
        trl = IndexXMLListAndInfoTrl.GetTrl(Connection, Database, ObjectSchema, ObjectName);
        Cache.LiveCache.InvalidateCache(trl.Location, true);
      }

      ExtendedPropsObjectInfo propsObjectInfo = null;
      // Extended properties are located differently for view indexes, for primary key or unique
      // constraint indexes, and for plain table indexes.
      if (ObjectType == ToadObjectType.View)
      {
        propsObjectInfo = ExtendedPropsObjectInfo.GetViewIndexInfo(
                                                       Connection, _databaseName, _schemaName, _objectName, _indexName);
      }
      else if (IsPrimaryKey || IsUniqueConstraint)
      {
        propsObjectInfo = ExtendedPropsObjectInfo.GetTableConstraintInfo(
                                                      Connection, _databaseName, _schemaName, _objectName, _indexName);
      }
      else
      {
        propsObjectInfo = ExtendedPropsObjectInfo.GetTableIndexInfo(
                                                    Connection, _databaseName, _schemaName, _objectName, _indexName);
      }

      string extendedPropertiesTrlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(Connection,
                                                                       propsObjectInfo);
      Cache.LiveCache.InvalidateCache(extendedPropertiesTrlLocation, true);
    }

    public bool ChangeIndexTypeToNonClusteredIfNeed()
    {
      // A CreateLike copy of a clustered index is switched to nonclustered through the IndexType
      // setter. Returns whether that happened.
      bool didActuallyChange = this.DoesIndexTypeNeedChangeToNonClusteredOnInit;
      if (didActuallyChange)
      {
        this.ChangeIndexType(EnumIndexType.Nonclustered);
      }
      return didActuallyChange;
    }

    public static void ActionEntryIdleHandler_CheckIsNotXMLIndex(BarItem barItem)
    {
      CheckIsXMLIndex(barItem, true);
    }

    public static void ActionEntryIdleHandler_CheckIsXMLIndex(BarItem barItem)
    {
      CheckIsXMLIndex(barItem, false);
    }

    /// <summary>
    /// Enables a menu item depending on whether the selected index is an XML index. Any exception
    /// is swallowed and the item's state is left unchanged.
    /// </summary>
    public static void CheckIsXMLIndex(BarItem barItem, bool bInvertCheck)
    {
      try
      {
        bool bIsXMLIndex = false;
        UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(barItem);
        ITrl[] trlArr = uiActionEntry.UIInvocationPoint.GetDataTrls();
        if (trlArr != null)
        {
          foreach (ITrl dataTrl in trlArr)
          {
            // XML indexes need major version 9, so an older connection ends the scan with XML
            // treated as false.
            if (dataTrl.Connection.Version.Major < 9)
            {
              break;
            }
            IndexTrl iTrl = dataTrl as IndexTrl;
            if (iTrl != null)
            {
              bIsXMLIndex = iTrl.IsXmlIndex;
              break;
            }
          }
        }
        // Example: with bInvertCheck true and an XML index selected, the item is disabled.
        barItem.Enabled = bInvertCheck ? !bIsXMLIndex : bIsXMLIndex;
      }
      catch
      {
      }
    }

    protected override void Dispose(bool bDisposing)
    {
      if (bDisposing)
      {
        if (bDisposing)
        {
          // Detaches the validator that ActivatePropertiesValidator attached.
          this.ValueValidating -= new ValidateValue(OnValidateValue);
        }
      }
      base.Dispose(bDisposing);
    }

    #region Private methods

    protected override void CalculateVisible()
    {
      {
        // A columnstore index shows only Enabled and MAXDOP, and returns before the general rules.
        if (IndexType == EnumIndexType.Columnstore)
        {
          DefaultVisible = false;
          SetVisibleAll(false);
          SetVisible("UseIndex", true);
          SetVisible("MaxDopBrowsable", true);
          return;
        }

        bool bIsSQLServer2005 = DataBaseVersionMajor >= 9;
        bool bIsXMLorSpatialIndex = (IndexType == EnumIndexType.XML || IndexType == EnumIndexType.Spatial);
        // Becomes false when the current connection's major version is below 9. It is used only
        // for the visibility of UseIndex.
        bool bIsSQLServer2000 = true;

        if (Toad.Util.Global.CurrentConnection.Version.Major < 9)
          bIsSQLServer2000 = false;

        // These rules read the globally current connection's version, while others use the loaded
        // DataBaseVersionMajor.
        SetVisible("IsPartitioned", Toad.Util.Global.CurrentConnection.Version.Major >= 9 &&
                                                    !bIsXMLorSpatialIndex && !(ActionType == EnumActionType.Create));
        if (ObjectType == ToadObjectType.Table)
        {
          SetVisible("FileStreamBrowsable", Toad.Util.Global.CurrentConnection.Version.Major >= 9 && ParentTableIsFilestream && !bIsXMLorSpatialIndex);
          SetVisible("FileStreamPartitionScheme", Toad.Util.Global.CurrentConnection.Version.Major >= 10 && ParentTableIsFilestream && !bIsXMLorSpatialIndex);
        }
        else
        {
          SetVisible("FileStreamBrowsable", false);
          SetVisible("FileStreamPartitionScheme", false);
        }

        SetVisible("PartitionScheme", Toad.Util.Global.CurrentConnection.Version.Major >= 10 && !bIsXMLorSpatialIndex &&
                                                      !(ActionType == EnumActionType.Create));
        SetVisible("PartitionColumn", Toad.Util.Global.CurrentConnection.Version.Major >= 10 && !bIsXMLorSpatialIndex &&
                                                      !(ActionType == EnumActionType.Create));

        SetVisible("Unique", !bIsXMLorSpatialIndex);
        SetVisible("IndexTypeBrowsable", false);
        SetVisible("UseIndex", bIsSQLServer2000);
        SetVisible("AllowRowLocks", bIsSQLServer2005);
        SetVisible("AllowPageLocks", bIsSQLServer2005);

        SetVisible("Online", bIsSQLServer2005 && !bIsXMLorSpatialIndex);
        SetVisible("MaxDopBrowsable", bIsSQLServer2005);

        SetVisible("IgnoreDublicateValues", ObjectType == ToadObjectType.Table && !bIsXMLorSpatialIndex);

        SetVisible("XMLSecondaryIndexTypeBrowsable", IsXML);
        SetVisible("NameUsingXMLIndexBrowsable", IsXML);
        SetVisible("FileGroupBrowsable", !bIsXMLorSpatialIndex);
        SetVisible("NoRecomputeStatistic", !bIsXMLorSpatialIndex);
      }
    }

    /// <summary>
    /// Returns true when the first key column of this index is also the first column of another
    /// primary XML index on the same object, compared ignoring case. No key columns means false.
    /// </summary>
    bool SelectedColumnExistInXMLIndex()
    {
      if (_indexColumnList.GetColumnsList(EnumIndexColumnType.KeyColumn).Count == 0)
      {
        return false;
      }
      TableIndexesTrl tableIndexesTrl = TableIndexesTrl.GetTrl(Connection, _databaseName, _schemaName, _objectName);
      foreach (IndexTrl iTrl in tableIndexesTrl.GetTrls())
      {
        // The index itself is skipped by name, so its own definition is never a match.
        if (iTrl.IsXmlIndex && DoeUtils.CompareDBObjectsNames(IndexName, iTrl.Parser.DatabaseObject) != 0)
        {
          IndexXMLListAndInfoTrl indexXmlListAndInfoTrl = IndexXMLListAndInfoTrl.GetTrl(Connection, _databaseName, _schemaName, _objectName);
          if (indexXmlListAndInfoTrl.GetXmlIndexType(iTrl.Parser.DatabaseObject) == EnumXMLSecondaryIndexType.Primary)
          {
            IndexColumnsInfoTrl indexColumnsInfoTrl = IndexColumnsInfoTrl.GetTrl(iTrl.Connection,
                iTrl.Parser.Schema,
                iTrl.Parser.Extra[1],
                iTrl.Parser.Extra[2],
                iTrl.Parser.DatabaseObject);
            if (indexColumnsInfoTrl != null && indexColumnsInfoTrl.IndexColumnsList != null && indexColumnsInfoTrl.IndexColumnsList.Count > 0)
            {
              if (indexColumnsInfoTrl.IndexColumnsList[0].ColumnName.ToLower() ==
                  _indexColumnList.GetColumnsList(EnumIndexColumnType.KeyColumn)[0].ColumnName.ToLower())
                return true;
            }

          }
        }
      }

      return false;
    }

    protected override void CalculateEditable()
    {
      {
        // On Alter, the XML sub-type is editable only for an existing secondary index whose column
        // is under a primary XML index; elsewhere it is always editable. The column lookup runs at
        // most once and is reused through the nullable.
        if (_indexType == EnumIndexType.XML)
        {
          bool? bSelectedColumnExistInXMLIndex = null;
          SetEditable(
              "XMLSecondaryIndexTypeBrowsable",
              (ActionType == EnumActionType.Alter
                  ? ((XMLSecondaryIndexType != EnumXMLSecondaryIndexType.Default &&
                               XMLSecondaryIndexType != EnumXMLSecondaryIndexType.Primary) &&
                               (bool)(bSelectedColumnExistInXMLIndex = SelectedColumnExistInXMLIndex()))
                  : true));
          SetEditable(
              "NameUsingXMLIndexBrowsable",
              (XMLSecondaryIndexType != EnumXMLSecondaryIndexType.Default &&
                           XMLSecondaryIndexType != EnumXMLSecondaryIndexType.Primary &&
                           (bool)(bSelectedColumnExistInXMLIndex.HasValue
                           ? bSelectedColumnExistInXMLIndex.Value : (bSelectedColumnExistInXMLIndex = SelectedColumnExistInXMLIndex()))));
        }
      }

      if (ObjectType == ToadObjectType.Table)//view string not suported
      {
        bool bIsEditable = false;
        // In Alter and CreateLike modes, partitioning stays editable only if the original index
        // was partitioned, so a non-null original is required.
        if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
        {
          bIsEditable = IndexPropertiesOriginal.IsPartitioned;
        }
        SetEditable("IsPartitioned", bIsEditable);
      }
      else
      {
        SetEditable("IsPartitioned", false);
      }
      // A filestream filegroup can be chosen only for an unpartitioned clustered index being
      // created or altered.
      SetEditable("FileStreamBrowsable", _indexType == EnumIndexType.Clustered && (_actionType == EnumActionType.Create || _actionType == EnumActionType.Alter) && !IsPartitioned);
      SetEditable("FilegroupBrowsable", !IsPartitioned);
      SetEditable("PartitionScheme", false);
      SetEditable("PartitionColumn", false);
      SetEditable("FileStreamPartitionScheme", false);
      // The type of an existing view index cannot be changed.
      SetEditable("IndexTypeBrowsable", !(ObjectType == ToadObjectType.View && ActionType == EnumActionType.Alter));
      // Editability of these options follows the same rules that the setters apply in cascades.
      SetEditable("IgnoreDublicateValues", !DoesNeedOff_IgnoreDuplicateKeys());
      SetEditable("Unique", !DoesNeedOn_Unique());
      SetEditable("Online", !DoesNeedOff_Online());
    }

    #region GetOptionsCollection

    /// <summary>
    /// Represents value for editing index properties
    /// </summary>
    /// <returns>object EditorData with current value and avaliable for selecting values list</returns>
    public override EditorData GetEditValuesList(string propertyName)
    {
      // Only MaxDopBrowsable has a value list: 0 and the powers of two from 1 to 64, with the
      // current MaxDop as the selected value. Any other name returns null.
      var editorData = new EditorData();
      editorData.ValuesList = new ArrayList();
      if (propertyName == "MaxDopBrowsable")
      {
        editorData.ValuesList.Add("0");
        editorData.ValuesList.Add("1");
        editorData.ValuesList.Add("2");
        editorData.ValuesList.Add("4");
        editorData.ValuesList.Add("8");
        editorData.ValuesList.Add("16");
        editorData.ValuesList.Add("32");
        editorData.ValuesList.Add("64");
        editorData.ObjectValue = MaxDop.ToString();
        return editorData;
      }
      return null;
    }

    #endregion End GetOptionsCollection

    #region GenerateSpatialScript

    /// <summary>
    /// Writes CREATE SPATIAL INDEX with name, target, key columns and tessellation scheme, followed
    /// by a WITH list. When wDropExisting is set, DROP_EXISTING = ON is added.
    /// </summary>
    bool GetCreateIndexSpatialScript(StringBuilder sbScript, bool wDropExisting)
    {
      string Relstatment = string.Empty;
      sbScript.AppendLine().AppendFormat("CREATE SPATIAL INDEX {0}", DoeUtils.EncloseInSquareBrackets(_indexName));
      sbScript.AppendLine().AppendFormat("ON {0}", DoeUtils.OwnerDotObjectName(_schemaName, _objectName, this.ScriptOptions));
      sbScript.AppendLine().Append(_indexColumnList.GetKeyColumnsScript());
      sbScript.AppendLine().AppendFormat("USING {0}", this.SpatialProperties.TessellationScheme.ToString());
      sbScript.AppendLine("");
      sbScript.AppendLine("WITH(");
      // A bounding box is written only for the geometry grid schemes. Each coordinate's ToString
      // output has commas replaced with dots, so cultures with a comma decimal separator still
      // produce valid SQL.
      if (this.SpatialProperties.TessellationScheme == TessellationScheme.GEOMETRY_GRID || this.SpatialProperties.TessellationScheme == TessellationScheme.GEOMETRY_AUTO_GRID)
      {
        sbScript.AppendFormat("BOUNDING_BOX = ({0},{1},{2},{3}), ", this.SpatialProperties.X_min.ToString().Replace(",", "."),
                                                                    this.SpatialProperties.Y_min.ToString().Replace(",", "."),
                                                                    this.SpatialProperties.X_max.ToString().Replace(",", "."),
                                                                    this.SpatialProperties.Y_max.ToString().Replace(",", "."));
      }

      // Only levels other than None are listed, joined by commas. With Level2 None, for example,
      // the GRIDS list holds LEVEL_1, LEVEL_3 and LEVEL_4.
      if (this.SpatialProperties.Level1 != SpatialLevel.None
        || this.SpatialProperties.Level2 != SpatialLevel.None
        || this.SpatialProperties.Level3 != SpatialLevel.None
        || this.SpatialProperties.Level4 != SpatialLevel.None)
      {
        StringBuilder sbGrids = new StringBuilder();
        sbScript.Append("GRIDS =(");
        if (this.SpatialProperties.Level1 != SpatialLevel.None)
        {
          sbGrids.AppendFormat(" LEVEL_1 = {0} ", this.SpatialProperties.Level1.ToString().ToUpper());
        }
        if (this.SpatialProperties.Level2 != SpatialLevel.None)
        {
          if (sbGrids.Length > 0)
          {
            sbGrids.Append(",");
          }
          sbGrids.AppendFormat(" LEVEL_2 = {0} ", this.SpatialProperties.Level2.ToString().ToUpper());

        }
        if (this.SpatialProperties.Level3 != SpatialLevel.None)
        {
          if (sbGrids.Length > 0)
          {
            sbGrids.Append(",");
          }
          sbGrids.AppendFormat(" LEVEL_3 = {0} ", this.SpatialProperties.Level3.ToString().ToUpper());
        }
        if (this.SpatialProperties.Level4 != SpatialLevel.None)
        {
          if (sbGrids.Length > 0)
          {
            sbGrids.Append(",");
          }
          sbGrids.AppendFormat(" LEVEL_4 = {0} ", this.SpatialProperties.Level4.ToString().ToUpper());
        }

        sbScript.Append(sbGrids.ToString());
        sbScript.Append("),");
      }
      sbScript.AppendLine().AppendFormat("CELLS_PER_OBJECT = {0}", this.SpatialProperties.CellsPerObject.ToString());

      // Uses the current action type, so on alter only options that differ from the original are
      // added.
      Relstatment = GetRelationIndexOptions();
      if (Relstatment.Length > 0)
      {
        sbScript.Append(", ");
        sbScript.AppendLine();
        sbScript.Append(Relstatment);
      }

      if (wDropExisting)
      {
        sbScript.Append(",");
        sbScript.AppendLine();
        sbScript.AppendLine().AppendFormat("DROP_EXISTING = ON");
        sbScript.AppendLine();
      }
      sbScript.AppendLine(")");
      // A filegroup clause is written only for non-XML, unpartitioned indexes with a filegroup
      // name.
      if (!string.IsNullOrEmpty(this.FilegroupBrowsable.ToString()) && !this.IsXML && (!this.IsPartitioned))
      {
        sbScript.Append("ON").Append(" ").Append(DoeUtils.EncloseInSquareBrackets(this.FilegroupBrowsable.ToString()));
      }
      sbScript.AppendLine(";");
      return true;
    }
    #endregion End GenerateSpatialScript

    #region GenerateScript

    /// <summary>
    /// Builds a full CREATE statement. It is used for creation, for alter paths that need
    /// DROP_EXISTING, and after DROP INDEX. It ends with the optional existence-check close, a
    /// batch separator and, if needed, a DISABLE statement.
    /// </summary>
    private bool GetCreateIndexScript(StringBuilder sbScript, bool wDropExisting)
    {
      if (ScriptOptions.CheckForExistenceEnabled)
      {
        ScriptUtils.GetScriptIfNotExistsObjectOpen(sbScript, ScriptOptions, BaseTrl);
      }

      // Spatial indexes take their own generator, and still get the existence wrapper, a separator
      // and the disable step.
      if (this.IndexType == EnumIndexType.Spatial)
      {
        bool bSpatialResult = GetCreateIndexSpatialScript(sbScript, false);

        if (ScriptOptions.CheckForExistenceEnabled)
        {
          ScriptUtils.GetScriptIfNotExistsObjectClose(sbScript, ScriptOptions);
          sbScript.AppendLine();
        }
        sbScript.AppendLine(SqlServerSettings.Instance.BatchSeparator);
        sbScript.AppendLine();
        AddIndexDisabling(sbScript, UseIndex == EnumBoolTriplicate.False);

        return bSpatialResult;
      }

      string Relstatment = string.Empty;
      sbScript.AppendLine().Append("CREATE");
      // A primary XML index gets the sub-type's script word before the XML keyword; secondary ones
      // get FOR with the sub-type after USING XML INDEX.
      if (XMLSecondaryIndexType == EnumXMLSecondaryIndexType.Primary && IsXML)
      {
        sbScript.Append(" ").Append(AttributeUtils.GetScriptString(XMLSecondaryIndexType));
      }
      if (IsXML)
      {
        sbScript.Append(" ").Append(EnumIndexType.XML.ToString().ToUpper());
      }
      else
      {

        if (_unique == EnumBoolTriplicate.True)
        {
          sbScript.Append(" ").Append("UNIQUE");
        }
        Relstatment = AttributeUtils.GetScriptString(_indexType);
        sbScript.Append(" ").Append(Relstatment);
      }

      sbScript.Append(" ").AppendFormat("INDEX {0}", DoeUtils.EncloseInSquareBrackets(_indexName));
      sbScript.AppendLine().AppendFormat("ON {0}", DoeUtils.OwnerDotObjectName(_schemaName, _objectName, this.ScriptOptions));
      sbScript.AppendLine().Append(_indexColumnList.GetKeyColumnsScript());

      // INCLUDE columns are written only for nonclustered indexes.
      if (_indexType == EnumIndexType.Nonclustered)
      {
        Relstatment = _indexColumnList.GetIncludeColumnsScript();
        if (Relstatment.Length > 0)
        {
          sbScript.AppendLine().Append(Relstatment);
        }
      }

      if (!string.IsNullOrEmpty(this.NameUsingXMLIndex.IndexName) && this.IndexType == EnumIndexType.XML)
      {
        sbScript.AppendLine().Append("USING XML INDEX ");
        sbScript.Append(DoeUtils.EncloseInSquareBrackets(this.NameUsingXMLIndex.IndexName));
        if (this.XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryPath ||
            this.XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryValue ||
            this.XMLSecondaryIndexType == EnumXMLSecondaryIndexType.SecondaryProperty)
        {
          sbScript.Append(" FOR ");
          sbScript.Append(AttributeUtils.GetScriptString(this.XMLSecondaryIndexType));
        }

      }
      if (this.Filter.Length > 0)
      {
        sbScript.AppendLine().AppendFormat("WHERE ({0})", this.Filter);
      }

      StringBuilder rslt = new StringBuilder();
      // Building the options as CreateLike makes every helper take its non-alter branch, so all
      // options are written and not only the changed ones.
      rslt.Append(GetRelationIndexOptions(EnumActionType.CreateLike));
      string sStorage = string.Empty;
      // Storage and compression text is added only on version 10 and above, and only for clustered
      // and nonclustered indexes.
      if (Connection.Version.Major >= 10)
      {
        if (IndexType == EnumIndexType.Clustered || IndexType == EnumIndexType.Nonclustered)
        {
          if (this.Storage != null)
          {
            sStorage = this.Storage.GetScript();
          }
        }
      }

      if (!string.IsNullOrEmpty(sStorage))
      {

        rslt.AppendLine(",");
        rslt.Append(sStorage);
      }
      Relstatment = rslt.ToString();
      if (Relstatment.Length > 0)
      {
        // Version 9 and above put the options in parentheses with DROP_EXISTING = ON; older
        // servers use a bare WITH list and a bare DROP_EXISTING.
        if (DataBaseVersionMajor >= 9)
        {
          sbScript.Append("\n").Append("WITH\n(\n");
          sbScript.Append(Relstatment);
          if (wDropExisting)
          {
            sbScript.Append(",\nDROP_EXISTING = ON");
          }
          sbScript.Append("\n)");
        }
        else
        {
          sbScript.Append("\n").Append("WITH\n");
          sbScript.Append(Relstatment);
          if (wDropExisting)
          {
            sbScript.AppendLine(",\nDROP_EXISTING");
          }
        }
      }
      else
      {
        // With no other options, AddDropExistingParameter writes a bare WITH DROP_EXISTING.
        if (wDropExisting)
        {
          AddDropExistingParameter(sbScript, Relstatment);
        }
      }

      // The FilegroupBrowsable getter may adopt the first filegroup as a side effect, so the ON
      // clause can name a filegroup even if none was chosen.
      if (!string.IsNullOrEmpty(this.FilegroupBrowsable.ToString()) && !this.IsXML && (!this.IsPartitioned))
      {
        sbScript.AppendLine().Append("ON").Append(" ").Append(DoeUtils.EncloseInSquareBrackets(this.FilegroupBrowsable.ToString()));
      }

      if (ObjectType == ToadObjectType.Table && !string.IsNullOrEmpty(this.FileStreamBrowsable.ToString()) && this.IndexType == EnumIndexType.Clustered && (!this.IsPartitioned))
      {
        sbScript.AppendLine().Append("FILESTREAM_ON").Append(" ").Append(DoeUtils.EncloseInSquareBrackets(this.FileStreamBrowsable.ToString()));
      }

      if (Connection.Version.Major >= 9)
      {
        if (IsPartitioned && (this.IndexType != EnumIndexType.XML))
        {
          // Closing brackets are doubled so the names stay quoted; for example a]b becomes [a]]b].
          sbScript.AppendLine().AppendFormat("ON [{0}] ([{1}])", this.m_PartitionScheme.Replace("]", "]]"), this.m_PartitionColumn.Replace("]", "]]"));
        }
        if (ObjectType == ToadObjectType.Table && this.ParentTableIsFilestream && (this.IndexType == EnumIndexType.Clustered) && (this.IsPartitioned))
        {
          sbScript.AppendLine().Append("FILESTREAM_ON").Append(" ").Append(DoeUtils.EncloseInSquareBrackets(FileStreamPartitionScheme));
        }
      }
      sbScript.AppendLine(";");

      if (ScriptOptions.CheckForExistenceEnabled)
      {
        ScriptUtils.GetScriptIfNotExistsObjectClose(sbScript, ScriptOptions);
      }

      ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
      AddIndexDisabling(sbScript, UseIndex == EnumBoolTriplicate.False);

      return true;
    }

    /// <summary>
    /// Picks the lightest statement that covers the changes, in this order. A recreate comes first:
    /// a filter change, a spatial change, or a type, uniqueness, filegroup or parent change. Next
    /// come column or partition changes with DROP_EXISTING, then REBUILD, then SET. Compression and
    /// disabling are appended last.
    /// </summary>
    private bool GetAlterIndexScript(StringBuilder sbScript)
    {
      // CompareRebuildOptions returns true when no rebuild is needed, so the negated value below
      // means a REBUILD is required.
      bool bDoesRebuildNeedToAlter = CompareRebuildOptions();
      bool bDoesSetOptionsNeed = CompareSetOptions();
      bool bSpatialOptions = this.CompareSetSpatialOptions();
      // For a nonclustered index a changed filter is written as a full CREATE with DROP_EXISTING.
      if (this.IndexType == EnumIndexType.Nonclustered && !this.Filter.Equals(this.IndexPropertiesOriginal.Filter))
      {
        GetCreateIndexScript(sbScript, true);
        return true;
      }
      if (this.IndexType == EnumIndexType.Spatial)
      {
        // CompareSetSpatialOptions returns false when any spatial setting differs, which leads to
        // a spatial CREATE with DROP_EXISTING.
        if (!bSpatialOptions)
        {
          GetCreateIndexSpatialScript(sbScript, true);
          this.AddIndexDisabling(sbScript, !bDoesRebuildNeedToAlter);
          return true;
        }

      }

      // Changes to type, uniqueness, filegroup or parent XML index become a DROP INDEX followed by
      // a fresh CREATE.
      if (DoesRecreateNeedToAlter())
      {
        sbScript.Append(CreateDropAndCreateIndexStatement());

        return true;
      }

      if (this.DoesRecreateNeedToAlterColumnsChanged() || (this.IsPartitioned != this.IndexPropertiesOriginal.IsPartitioned))
      {
        GetCreateIndexScript(sbScript, true);
        return true;
      }
      // On version 9 and above, REBUILD covers both rebuild and set changes, so SET is used only
      // when nothing forces a rebuild.
      if (DataBaseVersionMajor >= 9 && !bDoesRebuildNeedToAlter)
      {
        sbScript.Append(CreateRebuildIndexStatement());
      }
      else if (DataBaseVersionMajor >= 9 && !bDoesSetOptionsNeed)
      {
        sbScript.Append(CreateSetIndexOptionsStatement());
      }
      else if ((DataBaseVersionMajor <= 8 && !bDoesRebuildNeedToAlter) || (!bDoesSetOptionsNeed))
      {
        GetCreateIndexScript(sbScript, true);
      }
      if (Connection.Version.Major >= 10)
      {
        if (IndexType == EnumIndexType.Clustered || IndexType == EnumIndexType.Nonclustered)
        {
          // The original's Storage was attached in OnInitializationDone, so this comparison runs
          // against the state as loaded.
          if (this.Storage.CompressionIsDifferent(this._origIndexProperties.Storage))
          {
            sbScript.AppendLine(
              this.Storage.GetScriptAlterCompressionIndex(IndexName,
                                                          this.Storage.IObjectGeneral.ObjectName,
                                                          this.Storage.IObjectGeneral.ObjectSchema, ScriptOptions));
          }
        }
      }
      // ALTER INDEX REBUILD enables a disabled index, so the DISABLE is appended again after a
      // rebuild.
      AddIndexDisabling(sbScript, !bDoesRebuildNeedToAlter);
      return true;
    }

    private void AddIndexDisabling(StringBuilder sbScript, bool bDoesRebuildNeed)
    {
      // On create any disabled index is disabled after creation. On alter this happens only when
      // the enabled state changed or a rebuild ran.
      if (UseIndex == EnumBoolTriplicate.False)
      {
        if (ActionType != EnumActionType.Alter || (ActionType == EnumActionType.Alter &&
            (UseIndex != IndexPropertiesOriginal.UseIndex || bDoesRebuildNeed)))
        {
          sbScript.Append(CreateAlterIndexCommandHead());
          sbScript.AppendLine(" DISABLE;");
          ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
        }
      }
    }

    private string GetRelationIndexOptions()
    {
      return GetRelationIndexOptions(ActionType);
    }

    /// <summary>
    /// The option helpers test ActionType, so it is swapped to the requested mode and restored
    /// afterwards. A columnstore index gets only MAXDOP.
    /// </summary>
    private string GetRelationIndexOptions(EnumActionType scriptActionType)
    {
      EnumActionType oldActionType = this.ActionType;
      this.ActionType = scriptActionType;
      StringBuilder command = new StringBuilder(40);
      if (IndexType == EnumIndexType.Columnstore)
      {
        AddMaxDopParameter(command);
      }
      else
      {
        this.AddIndexPaddingParameter(command);
        this.AddFillFactor(command);
        this.AddSortInTempDataBase(command);
        this.AddIgnoreDublKeyParameter(command);
        // STATISTICS_NORECOMPUTE is written only for clustered and nonclustered indexes.
        if (IndexType == EnumIndexType.Clustered || IndexType == EnumIndexType.Nonclustered)
        {
          this.AddStatsNoRecomputeParameter(command);
        }
        this.AddOnlineParameter(command);
        this.AddAllowRowLockParameter(command);
        this.AddAllowPageLockParameter(command);
        this.AddMaxDopParameter(command);

      }
      this.ActionType = oldActionType;
      return command.ToString();
    }

    /// <summary>
    /// Options accepted by ALTER INDEX ... SET. On alter, each helper writes only what differs from
    /// the original.
    /// </summary>
    private string GetSetIndexOption()
    {
      StringBuilder command = new StringBuilder();
      this.AddAllowRowLockParameter(command);
      this.AddAllowPageLockParameter(command);
      this.AddIgnoreDublKeyParameter(command);
      this.AddStatsNoRecomputeParameter(command);
      this.AddMaxDopParameter(command);
      this.AddSortInTempDataBase(command);
      AddOnlineParameter(command);

      return command.ToString();
    }
    /// <summary>
    /// DROP INDEX uses the ON object form on version 9 and above, and the dotted bracket form
    /// before that. It is followed by a fresh CREATE without DROP_EXISTING, and the recreate flag
    /// is set.
    /// </summary>
    private string CreateDropAndCreateIndexStatement()
    {
      this.isRecreateScriptGenerated = true;
      StringBuilder script = new StringBuilder();
      script.Append("DROP INDEX ");
      if (DataBaseVersionMajor >= 9)
      {
        script.Append(DoeUtils.EncloseInSquareBrackets(IndexName));
        script.Append(" ON ");
        script.Append(DoeUtils.OwnerDotObjectName(ObjectSchema, ObjectName, this.ScriptOptions));
        if (this.IndexPropertiesOriginal.IndexType == EnumIndexType.Clustered)
        {
          // The literal serves only to size the builder. MAXDOP is added to the DROP only when the
          // original was clustered.
          StringBuilder r = new StringBuilder("WITH ( MAXDOP = 64 )".Length);
          this.AddMaxDopParameter(r);
          if (r.Length > 0)
          {
            script.Append(" WITH ( ").Append(r).Append(" )");
          }
        }
      }
      else
      {
        if (ScriptOptions.SchemaQualifyEnabled)
        {
          script.Append(
              DoeUtils.EncloseInSquareBrackets(ObjectSchema, ObjectName, IndexName));
        }
        else
        {
          script.Append(
              DoeUtils.EncloseInSquareBrackets(ObjectName, IndexName));
        }
      }
      script.AppendLine();
      GetCreateIndexScript(script, false);
      return script.ToString();
    }

    private string CreateRebuildIndexStatement()
    {
      // ALTER INDEX ... REBUILD, with the alter-mode options in a WITH list when any differ,
      // followed by a batch separator.
      StringBuilder script = new StringBuilder(CreateAlterIndexCommandHead());
      script.Append(" ").Append("REBUILD");
      string relationIndexOptions = GetRelationIndexOptions();
      if (relationIndexOptions.Length > 0)
      {
        this.AddRelationIndexOptionsScript(script, relationIndexOptions);
      }
      script.AppendLine().AppendLine(SqlServerSettings.Instance.BatchSeparator);
      return script.ToString();
    }

    string CreateSetIndexOptionsStatement()
    {
      // Writes a SET block when there are options. When there are none, the returned text is the
      // ALTER INDEX head alone.
      StringBuilder script = new StringBuilder(CreateAlterIndexCommandHead());
      string setOption = GetSetIndexOption();
      if (setOption.Length > 0)
      {
        script.AppendLine().AppendLine("SET");
        script.AppendLine("(").AppendLine(setOption).AppendLine(")");
        script.AppendLine(SqlServerSettings.Instance.BatchSeparator);
      }
      return script.ToString();
    }

    /// <summary>
    /// Returns false, meaning a REBUILD is needed, when fill factor, padding, MAXDOP or
    /// sort-in-tempdb differ, or when Online is requested. On version 9 and above re-enabling the
    /// index also counts, as does DoesRebuildNeedToAlter.
    /// </summary>
    bool CompareRebuildOptions()
    {
      if (this.FillFactorValue != this.IndexPropertiesOriginal.FillFactorValue)
      {
        return false;
      }

      if (GetEditable("IndexPadding") && this.IndexPadding != this.IndexPropertiesOriginal.IndexPadding)
      {
        return false;
      }

      if (this.EnumOnline == EnumBoolTriplicate.True)
      {
        return false;
      }
      if (this.MaxDop != this.IndexPropertiesOriginal.MaxDop)
      {
        return false;
      }
      if (this.EnumStoreTempSortDetailsInDb != this.IndexPropertiesOriginal.EnumStoreTempSortDetailsInDb)
      {
        return false;
      }
      // Example on version 10: original disabled and UseIndex now True gives false, so REBUILD
      // runs, which also enables the index.
      if ((this.DataBaseVersionMajor >= 9 && (this.UseIndex != this.IndexPropertiesOriginal.UseIndex)
           && this.UseIndex != EnumBoolTriplicate.False) || DoesRebuildNeedToAlter())
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns true when nothing needs an ALTER INDEX SET. Lock options count only on version 9 and
    /// above, ignore-duplicates only for non-XML table indexes, and sort-in-tempdb True or MAXDOP
    /// text other than "0" always count.
    /// </summary>
    public bool CompareSetOptions()
    {
      bool bIsMSSQLAtLeast2005 = this.DataBaseVersionMajor >= 9;
      if (bIsMSSQLAtLeast2005 && this.AllowRowLocks != this.IndexPropertiesOriginal.AllowRowLocks)
      {
        return false;
      }
      if (bIsMSSQLAtLeast2005 && this.AllowPageLocks != this.IndexPropertiesOriginal.AllowPageLocks)
      {
        return false;
      }
      if (this.ObjectType == ToadObjectType.Table && !this.IsXML && (this.IgnoreDublicateValues != this.IndexPropertiesOriginal.IgnoreDublicateValues))
      {
        return false;
      }
      if (this.NoRecomputeStatistic != this.IndexPropertiesOriginal.NoRecomputeStatistic)
      {
        return false;
      }
      if (this.EnumStoreTempSortDetailsInDb == EnumBoolTriplicate.True)
      {
        return false;
      }
      if (this.MaxDopBrowsable != "0")
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Returns true only when the tessellation scheme, cells per object, all four levels and the
    /// bounding box all match the original.
    /// </summary>
    public bool CompareSetSpatialOptions()
    {
      if (this.SpatialProperties.TessellationScheme != this.IndexPropertiesOriginal.SpatialProperties.TessellationScheme)
      {
        return false;
      }
      if (this.SpatialProperties.CellsPerObject != this.IndexPropertiesOriginal.SpatialProperties.CellsPerObject)
      {
        return false;
      }

      if (this.SpatialProperties.Level1 != this.IndexPropertiesOriginal.SpatialProperties.Level1)
      {
        return false;
      }
      if (this.SpatialProperties.Level2 != this.IndexPropertiesOriginal.SpatialProperties.Level2)
      {
        return false;
      }
      if (this.SpatialProperties.Level3 != this.IndexPropertiesOriginal.SpatialProperties.Level3)
      {
        return false;
      }
      if (this.SpatialProperties.Level4 != this.IndexPropertiesOriginal.SpatialProperties.Level4)
      {
        return false;
      }
      if (this.SpatialProperties.X_max != this.IndexPropertiesOriginal.SpatialProperties.X_max)
      {
        return false;
      }
      if (this.SpatialProperties.X_min != this.IndexPropertiesOriginal.SpatialProperties.X_min)
      {
        return false;
      }
      if (this.SpatialProperties.Y_max != this.IndexPropertiesOriginal.SpatialProperties.Y_max)
      {
        return false;
      }
      if (this.SpatialProperties.Y_min != this.IndexPropertiesOriginal.SpatialProperties.Y_min)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// True when the original was disabled, the enabled option is visible, and SET-level options
    /// differ. In that case CompareRebuildOptions chooses a rebuild instead of SET.
    /// </summary>
    public bool DoesRebuildNeedToAlter()
    {
      bool bDoesNeedToAlter = (GetVisible("UseIndex") &&
                              (IndexPropertiesOriginal.UseIndex == EnumBoolTriplicate.False) && !CompareSetOptions());
      return bDoesNeedToAlter;
    }

    /// <summary>
    /// True when the type or XML sub-type changed, or uniqueness changed. It is also true when the
    /// filegroup changed while the partitioning flag stayed the same, or when the parent XML index
    /// name differs. Before version 9 any column change counts too.
    /// </summary>
    public bool DoesRecreateNeedToAlter()
    {
      if (IndexType != IndexPropertiesOriginal.IndexType)
      {
        return true;
      }
      if (IndexType == EnumIndexType.XML)
      {
        if (XMLSecondaryIndexType != IndexPropertiesOriginal.XMLSecondaryIndexType)
        {
          return true;
        }
      }
      if (Connection.Version.Major < 9)
      {
        if (this.IndexColumns.CompareIndexesColumns(IndexPropertiesOriginal.IndexColumns) == false)
        {
          return true;
        }
      }
      bool bDoesNeedToAlter = ((this.Unique != IndexPropertiesOriginal.Unique)
                              || (this.IndexType != IndexPropertiesOriginal.IndexType)
                              || ((this.FilegroupBrowsable.ToString() != IndexPropertiesOriginal.FilegroupBrowsable.ToString()) && (this.IsPartitioned == IndexPropertiesOriginal.IsPartitioned))
                              || (0 != DoeUtils.CompareDBObjectsNames(this.NameUsingXMLIndex.IndexName,
                                                                      IndexPropertiesOriginal.NameUsingXMLIndex.IndexName)));
      return bDoesNeedToAlter;
    }

    /// <summary>
    /// From version 9 onward, a column change leads to CREATE with DROP_EXISTING instead of a drop
    /// and recreate.
    /// </summary>
    public bool DoesRecreateNeedToAlterColumnsChanged()
    {
      if (this.Connection.Version.Major >= 9)
      {
        if (this.IndexColumns.CompareIndexesColumns(this.IndexPropertiesOriginal.IndexColumns) == false)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Dropping the clustered index of an indexed view drops its other indexes as well, so
    /// recreating it outside CreateLike requires dependent objects to be dropped first.
    /// </summary>
    public bool DoesDependsDroppingNeed()
    {
      bool bDoesNeedToDrop = ActionType != EnumActionType.CreateLike &&
                             ObjectType == ToadObjectType.View &&
                            IndexPropertiesOriginal.IndexType == EnumIndexType.Clustered &&
                            DoesRecreateNeedToAlter();

      return bDoesNeedToDrop;
    }

    private static void AddSpace_Comma_Newline(StringBuilder valueBuilder)
    {
      // Separator placed between options in every option list.
      valueBuilder.Append(",\n");
    }

    private void AddIndexPaddingParameter(StringBuilder command)
    {
      // PAD_INDEX is written when the IndexPadding property is editable: always outside alter, and
      // on alter when padding changed or sort-in-tempdb is on.
      if (GetEditable("IndexPadding"))
      {
        if ((ActionType != EnumActionType.Alter)
            || ((ActionType == EnumActionType.Alter)
                && (IndexPadding != IndexPropertiesOriginal.IndexPadding
                    || (ActionType == EnumActionType.Alter &&
                    this.EnumStoreTempSortDetailsInDb == EnumBoolTriplicate.True))))
        {
          this.AddOption(command, IndexPadding, "PAD_INDEX");
        }
      }
    }

    private void AddFillFactor(StringBuilder command)
    {
      if ((ActionType != EnumActionType.Alter)
          || (ActionType == EnumActionType.Alter && FillFactorValue != IndexPropertiesOriginal.FillFactorValue)
                || (ActionType == EnumActionType.Alter &&
                    this.EnumStoreTempSortDetailsInDb == EnumBoolTriplicate.True))
      {
        string strningOption = "FILLFACTOR = {0}";
        if (command.Length > 0)
        {
          AddSpace_Comma_Newline(command);
        }
        // A fill factor of _0 is written as the integer value of _H100; any other value is written
        // as its own integer.
        command.AppendFormat(strningOption, (this.FillFactorValue == EnumFillfactor._0)
                                            ? (int)EnumFillfactor._H100
                                            : (int)this.FillFactorValue);
      }
    }

    void AddSortInTempDataBase(StringBuilder command)
    {
      // SORT_IN_TEMPDB is written only when visible and True; it is never written as OFF.
      if (GetVisible("StoreTempSortDetailsInDb") && EnumStoreTempSortDetailsInDb == EnumBoolTriplicate.True)
      {
        AddOption(command, EnumStoreTempSortDetailsInDb, "SORT_IN_TEMPDB");
      }
    }

    private void AddAllowRowLockParameter(StringBuilder command)
    {
      if (DataBaseVersionMajor >= 9)
      {
        // Outside alter the option is always written; on alter only when it differs from the
        // original.
        if ((ActionType != EnumActionType.Alter) ||
            ((ActionType == EnumActionType.Alter) && (EnumAllowRowLocks != IndexPropertiesOriginal.EnumAllowRowLocks)))
        {
          this.AddOption(command, EnumAllowRowLocks, "ALLOW_ROW_LOCKS");
        }
      }
    }

    private void AddAllowPageLockParameter(StringBuilder command)
    {
      if (DataBaseVersionMajor >= 9)
      {
        if ((ActionType != EnumActionType.Alter) || ((ActionType == EnumActionType.Alter) && (EnumAllowPageLocks != IndexPropertiesOriginal.EnumAllowPageLocks)))
        {
          this.AddOption(command, EnumAllowPageLocks, "ALLOW_PAGE_LOCKS");
        }
      }
    }

    private void AddIgnoreDublKeyParameter(StringBuilder command)
    {
      // Spatial and XML indexes get no IGNORE_DUP_KEY when created; the option is written only for
      // table indexes.
      if (IndexType == EnumIndexType.Spatial || IndexType == EnumIndexType.XML)
      {
        if (ActionType == EnumActionType.Create ||
            ActionType == EnumActionType.CreateLike)
        {
          return;
        }
      }

      if (ObjectType == ToadObjectType.Table)
      {
        if ((_actionType != EnumActionType.Alter) ||
            ((_actionType == EnumActionType.Alter) && (IgnoreDublicateValues != IndexPropertiesOriginal.IgnoreDublicateValues)))
        {
          this.AddOption(command, EnumIgnoreDublicateValues, "IGNORE_DUP_KEY");
        }
      }

    }

    private void AddStatsNoRecomputeParameter(StringBuilder command)
    {
      // Outside alter always written; on alter only when changed.
      if ((ActionType != EnumActionType.Alter) ||
          ((ActionType == EnumActionType.Alter) && (EnumNoRecomputeStatistic != IndexPropertiesOriginal.EnumNoRecomputeStatistic)))
      {
        this.AddOption(command, EnumNoRecomputeStatistic, "STATISTICS_NORECOMPUTE");
      }
    }

    private void AddOnlineParameter(StringBuilder command)
    {
      // ONLINE is left out when creating a spatial index, and whenever DoesNeedOff_Online forbids
      // it.
      if (_actionType == EnumActionType.CreateLike || _actionType == EnumActionType.Create)
      {
        if (_indexType == EnumIndexType.Spatial)
        {
          return;
        }
      }
      if (!DoesNeedOff_Online())
      {
        if (ActionType != EnumActionType.Alter || ((ActionType == EnumActionType.Alter) && (EnumOnline != IndexPropertiesOriginal.EnumOnline)))
        {
          this.AddOption(command, EnumOnline, "ONLINE");
        }
      }
    }

    private void AddMaxDopParameter(StringBuilder command)
    {
      string strningOption = "MAXDOP = {0}";
      // Skipped before version 9 and when the text is "0" or the default marker. The value written
      // is the parsed MaxDop, not the text.
      if ((this.DataBaseVersionMajor >= 9) && MaxDopBrowsable != ConstStrings.Default && MaxDopBrowsable != "0")
      {
        if (command.Length > 0)
        {
          AddSpace_Comma_Newline(command);
        }
        command.AppendFormat(strningOption, MaxDop);
      }
    }

    private void AddDropExistingParameter(StringBuilder command, string relOptions)
    {
      // Joins the option list with a separator, or starts a bare WITH list when there are no
      // options.
      if (relOptions.Length > 0)
      {
        AddSpace_Comma_Newline(command);
      }
      else
      {
        command.Append("\n").Append("WITH\n");
      }

      command.Append("DROP_EXISTING");
    }

    private void AddRelationIndexOptionsScript(StringBuilder script, string relIndexOptions)
    {
      if (DataBaseVersionMajor >= 9)
      {
        // Version 9 and above wrap options in parentheses; older servers use a bare WITH list.
        script.Append("\n").AppendFormat("WITH\n(\n{0}\n)", relIndexOptions);
      }
      else
      {
        script.Append("\n").AppendFormat("WITH\n{0}", relIndexOptions);
      }
    }

    /// <summary>
    /// On version 9 and above an option becomes "NAME = ON" or "NAME = OFF". Older servers get just
    /// "NAME" when true and nothing when false, e.g. PAD_INDEX or nothing.
    /// </summary>
    private void AddOption(StringBuilder command, bool result, string option)
    {
      string strningOption = String.Empty;
      if (result)
      {
        if (DataBaseVersionMajor >= 9)
          strningOption = string.Format("{0} = ON", option);
        else
          strningOption = option;
      }
      else if (!result && DataBaseVersionMajor >= 9)
      {
        strningOption = string.Format("{0} = OFF", option);
      }
      if (strningOption.Length > 0)
      {
        if (command.Length > 0)
        {
          AddSpace_Comma_Newline(command);
        }
        command.Append(strningOption);
      }
    }

    /// <summary>
    /// True maps to ON. False maps to OFF only on version 9 and above, and any other triplicate
    /// value writes nothing.
    /// </summary>
    private void AddOption(StringBuilder command, EnumBoolTriplicate result, string option)
    {
      string stringOption = String.Empty;
      if (result == EnumBoolTriplicate.True)
      {
        AddOption(command, true, option);
      }
      else if (result == EnumBoolTriplicate.False && DataBaseVersionMajor >= 9)
      {
        AddOption(command, false, option);
      }
      if (stringOption.Length > 0)
      {
        if (command.Length > 0)
        {
          AddSpace_Comma_Newline(command);
        }
        command.Append(stringOption);
      }
    }

    string CreateAlterIndexCommandHead()
    {
      // The schema is included only when schema qualification is enabled in the script options.
      if (ScriptOptions.SchemaQualifyEnabled)
      {
        return string.Format("ALTER INDEX {0} ON {1}.{2}", DoeUtils.EncloseInSquareBrackets(this.IndexName),
                             DoeUtils.EncloseInSquareBrackets(ObjectSchema), DoeUtils.EncloseInSquareBrackets(ObjectName));
      }
      return string.Format("ALTER INDEX {0} ON {1}", DoeUtils.EncloseInSquareBrackets(this.IndexName),
                           DoeUtils.EncloseInSquareBrackets(ObjectName));
    }

    #endregion End GenerateScript

    #region Validation

    /// <summary>
    /// Represents implementation of interface IValueValidating
    /// </summary>
    static string OnValidateValue(object oSender,
                                  string propName,
                                  ref object oValueActual,
                                  object oValueOld,
                                  CancelEventArgs cancelEventArgs)
    {
      // Only MaxDopBrowsable is checked: it must parse as an integer from 0 to
      // DoeUtils.MaxProcessQuantity. An empty message means the value passed.
      string sMessage = string.Empty;

      int iDopValue;
      bool bIsCorrect = int.TryParse(Convert.ToString(oValueActual), out iDopValue);
      if (propName.Equals("MaxDopBrowsable"))
      {
        if (bIsCorrect)
        {
          bIsCorrect = iDopValue >= 0 && iDopValue <= DoeUtils.MaxProcessQuantity;
        }
        if (!bIsCorrect)
        {
          sMessage = Toad.Util.Global.GetString(typeof(IndexProperties),
            "Input value is out of range for index option 'MAXDOP'. Maxdop must be between 0 and 64");
        }
      }
      return sMessage;
    }

    #endregion End Validation

    bool OnIsEditableValue(string propName)
    {
      // Editability delegate: only MaxDopBrowsable is reported editable.
      bool isEditable = false;
      switch (propName)
      {
        case "MaxDopBrowsable":
          isEditable = true;
          break;
      }
      return isEditable;
    }

    #region EditabilityCalculatingHelpers
    private bool DoesNeedOff_Online()
    {
      // Online is forbidden for a unique nonclustered index and for a clustered view index. It is
      // also forbidden when altering a table index that was disabled originally.
      bool needOff = IndexType == EnumIndexType.Nonclustered && EnumUnique == EnumBoolTriplicate.True;
      if (ObjectType == ToadObjectType.View)
      {
        needOff |= IndexType == EnumIndexType.Clustered;
      }
      else
      {
        needOff |= (ActionType == EnumActionType.Alter && IndexPropertiesOriginal.UseIndex == EnumBoolTriplicate.False);
      }
      return needOff;
    }

    private bool DoesNeedOn_Unique()
    {
      // A clustered index on a view must be unique; the IndexType setter and CalculateEditable
      // both apply this.
      bool needOn = IndexType == EnumIndexType.Clustered && ObjectType == ToadObjectType.View;
      return needOn;
    }

    private bool DoesNeedOff_IgnoreDuplicateKeys()
    {
      // Ignore-duplicates is turned off and locked whenever the index is not unique.
      bool needOff = !(EnumUnique == EnumBoolTriplicate.True);
      return needOff;
    }

    #endregion End EditabilityCalculatingHelpers

    #endregion


    [Browsable(false)]
    public bool IsFilestreamObject
    {
      get
      {
        // True for a clustered index on a table with filestream columns; views have no table
        // properties and read false.
        if (this.TablePropertiesTrl == null)
        {
          return false;
        }
        return (this.TablePropertiesTrl.FilestreamColumnsCount > 0 && IndexType == EnumIndexType.Clustered);
      }
    }

    [Browsable(false)]
    public string StorageFG
    {
      get
      {
        // Storage members backed by the same fields as FilegroupBrowsable and FileStreamBrowsable.
        return this._fileGroupEDataString;
      }
      set
      {
        this._fileGroupEDataString = value;
      }
    }

    [Browsable(false)]
    public string StorageFGTxt
    {
      get
      {
        // No free-text filegroup is supported: the getter is always empty and the setter ignores
        // its value.
        return string.Empty;
      }
      set
      {
      }
    }

    [Browsable(false)]
    public string StorageFGFilestream
    {
      get
      {
        return this._fileStreamEDataString;
      }
      set
      {
        this._fileStreamEDataString = value;
      }
    }

    [Browsable(false)]
    public string StoragePS
    {
      get
      {
        // Passes through PartitionScheme, including its rule that an unpartitioned table index
        // reads as empty.
        return PartitionScheme;
      }
      set
      {
        PartitionScheme = value;
      }
    }

    [Browsable(false)]
    public string StoragePSFilestream
    {
      get
      {
        // Passes through FileStreamPartitionScheme and its partitioned-clustered rule.
        return FileStreamPartitionScheme;
      }
      set
      {
        FileStreamPartitionScheme = value;
      }
    }

    [Browsable(false)]
    public bool AllowFGTxt
    {
      get
      {
        // Always false, matching the empty StorageFGTxt.
        return false;
      }
    }

    [Browsable(false)]
    public bool IsPartitionedEditable
    {
      get
      {
        // In Alter and CreateLike modes on version 9 and above, partitioning stays editable only
        // when the original was partitioned. Every other case returns false.
        if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
        {
          if ((BaseTrl != null) && (this.Connection.Version.Major >= 9) && (this.IndexPropertiesOriginal != null))
          {
            return this.IndexPropertiesOriginal.IsPartitioned;
          }
        }

        return false;
      }
    }

    [Browsable(false)]
    public bool OriginalObjectIsPartitioned
    {
      get
      {
        // False when no original has been captured.
        bool isEditable = false;
        if (this.IndexPropertiesOriginal != null)
        {
          return this.IndexPropertiesOriginal.IsPartitioned;
        }
        return isEditable;
      }
    }

    #region ' --- StorageOptions --- '

    [Browsable(false)]
    public List<PartitionCompressionRecord> Compression
    {
      get
      {
        // Never returns an empty list: a single record bound to this index is added when none
        // exists.
        if (_compression == null)
        {
          _compression = new List<PartitionCompressionRecord>();
        }
        if (_compression.Count < 1)
        {
          _compression.Add(new PartitionCompressionRecord(this, this));
        }

        return _compression;
      }
      set
      {
        _compression = value;
      }
    }

    [Browsable(false)]
    public List<PartitionCompressionRecord> CompressionByPartitions
    {
      get
      {
        return _compressionByPartitions;
      }
      set
      {
        _compressionByPartitions = value;
      }
    }

    [Browsable(false)]
    public long TotalRows
    {
      get
      {
        // Row count computed by StorageProperties from the whole-index and per-partition
        // compression records.
        return StorageProperties.CountRows(this.Compression, this.CompressionByPartitions);
      }
    }
    #endregion End ' --- StorageOptions --- '
    [Browsable(false)]
    public EnumActionType ActionTypeObject
    {
      get
      {
        // Always reports Alter, whatever ActionType holds.
        return EnumActionType.Alter;
      }
    }

    [Browsable(false)]
    public IConnection Connection
    {
      get
      {
        // Every catalog lookup depends on BaseTrl, which the constructors and
        // InitializeIndexProperties set before anything reads this.
        return this.BaseTrl.Connection;
      }
    }


    [Browsable(false)]
    public bool IsSparseTable
    {
      get
      {
        // Sparse columns or column sets are looked up only on version 10 and above and only for
        // tables; views and older servers read false.
        if (Connection.Version.Major >= 10)
        {
          if (ObjectType == ToadObjectType.View)
          {
            return false;
          }

          TableColumnTrl tableColumnTrl = TableColumnTrl.GetTrl(this.Connection, this.Database, this.ObjectSchema, this.ObjectName);
          foreach (ColumnTrl columnTrl in tableColumnTrl.GetTrls())
          {
            if (columnTrl.IsSparse || columnTrl.IsColumnSet)
            {
              return true;
            }

          }
          return false;
        }
        return false;
      }
    }

    [Browsable(false)]
    public override ToadObjectType ObjectType
    {
      get
      {
        // Recomputed from BaseTrl's parent on every read; assignments through the setter are
        // ignored.
        ToadObjectType retObjType = ToadObjectType.Unknown;
        ITrl parent = GetIndexParentObjectType(BaseTrl);
        if (parent != null)
        {
          retObjType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(parent);
        }
        else
        {
          retObjType = ToadObjectType.Unknown;
        }
        return retObjType;
      }
      set
      {
      }
    }

    /// <summary>
    /// Re-targets the index at another table or view. Other TRL kinds are ignored, and schema and
    /// database stay unchanged.
    /// </summary>
    public void SetTrl(ITrl newBaseTrl)
    {
      if ((newBaseTrl is TableTrl) || (newBaseTrl is ViewTrl))
      {
        this.BaseTrl = newBaseTrl;
        this._objectName = newBaseTrl.Name;
        // The table's properties and the filestream filegroup taken from them belong to the former parent.
        _tablePropTrl = null;
        _parentTableIsFilestream = null;
        _fileStreamEDataString = string.Empty;
      }
    }

    internal static EnumFillfactor GetDefaultServerFillFactor(IConnection connection)
    {
      // Server-wide fill factor, cast to EnumFillfactor; used as the default for new indexes.
      return (EnumFillfactor)Quest.Toad.SqlServer.Doe.ServerProperties.ServerProperties.GetServerFillFactor(connection);
    }
  }
}
