/*
 * Exposes a table's or view's storage settings (partitioning, filegroups, partition schemes and
 * data compression) as property-grid properties, and builds data compression scripts from them.
 * The constructor runs only on non-Azure servers with major version 10 or above, and there it
 * loads per-partition compression records for the original object's index from the Trl layer. It
 * deep-clones them into the shared IObjectStorage, seeds Compression[0] from the first record, and
 * sorts the list. Property setters write through to that IObjectStorage, call OnPropertiesUpdated
 * and raise PartitionedChanged or FilegroupChanged. The grid's editable and visible state is
 * computed from the server version and storage flags. The script and comparison methods read the
 * same two compression lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;

namespace Quest.Toad.SqlServer.Doe.Storage
{
  /// <summary>
  /// Class contains doe's storage properties departments for a database object.
  /// It is used in the editors that are used to construct create and alter database object scripts
  /// </summary>
  public class StorageProperties : BaseGlobalizedObject
  {
    /// <summary>
    /// Public delegate fields, not events, so any holder can assign or invoke them. Invoked with
    /// this as sender and null args from the IsPartitioned setter and from RiseEventSparseChanged.
    /// </summary>
    public EventHandler PartitionedChanged;
    /// <summary>
    /// Invoked with this as sender and null args after a change to the data, text or filestream
    /// filegroup, the partition scheme or the filestream partition scheme.
    /// </summary>
    public EventHandler FilegroupChanged;

    /// <summary> Reference to table general properties object </summary>
    private ITableOrViewGeneral _generalProperties;
    /// <summary> Storage properties object </summary>
    private IObjectStorage _storageProperties;
    /// <summary> Editor data for filegroups </summary>
    private EditorData m_fileGroupEData;
    /// <summary> Flag to show is object partitioned or not originally </summary>
    private bool _isPartitionedOriginal;
    /// <summary> Clustered index name </summary>
    private string _clustIndexName = string.Empty;
    /// <summary>
    /// Set before the index lookup runs, so a failed search is not repeated and _clustIndexName
    /// stays empty for the life of the instance.
    /// </summary>
    private bool _clustIndexNameIsInitialized;
    /// <summary>
    /// Computed once from the connection in the constructor. When true, compression loading and
    /// filegroup listing are skipped, both script methods return an empty string, and
    /// CompressionIsDifferent returns false.
    /// </summary>
    private bool _isAzure;

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="generalObjectProperties">Object general properties</param>
    /// <param name="storageProperties">Storage properties object</param>
    public StorageProperties(ITableOrViewGeneral generalObjectProperties, IObjectStorage storageProperties)
    {
      _generalProperties = generalObjectProperties;
      _storageProperties = storageProperties;
      // IsAzure and the version check below read Connection before the later null check at the Trl
      // calls.
      _isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(_generalProperties.Connection);

      // Data compression is loaded only for major version 10 and above on non-Azure servers.
      // Otherwise _isPartitionedOriginal stays false and both compression lists are left as given.
      if (!_isAzure && _generalProperties.Connection.Version.Major >= 10)
      {
        _isPartitionedOriginal = _storageProperties.IsPartitioned;

        // Any existing list instance is kept and emptied rather than replaced, so references to it
        // see only the records loaded below.
        if (_storageProperties.CompressionByPartitions == null)
        {
          _storageProperties.CompressionByPartitions = new List<PartitionCompressionRecord>();
        }
        else
        {
          _storageProperties.CompressionByPartitions.Clear();
        }

        List<PartitionCompressionRecord> compressionList = new List<PartitionCompressionRecord>();
        string indexName = string.Empty;

        // The index name selects which records belong to this object. A table or view has no
        // original index name and uses its clustered index, while an index being edited uses its
        // own original name.
        if (string.IsNullOrEmpty(_generalProperties.IndexNameOriginal))
        {
          InitClustIndexName();
          indexName = _clustIndexName;
        }
        else
        {
          indexName = _generalProperties.IndexNameOriginal;
        }

        if (_generalProperties.Connection != null)
        {
          // Only edit and create-like actions have an existing object to read from. For any other
          // action compressionList stays empty, and so does CompressionByPartitions.
          if ((_generalProperties.ActionTypeObject == EnumActionType.EditObject) ||
              (_generalProperties.ActionTypeObject == EnumActionType.CreateLike))
          {
            if (!string.IsNullOrEmpty(_generalProperties.DatabaseOriginal) &&
                !string.IsNullOrEmpty(_generalProperties.ObjectSchemaOriginal) &&
                !string.IsNullOrEmpty(_generalProperties.ObjectNameOriginal))
            {
              // Any object type other than TABLE is read through the view compression Trl.
              if (_generalProperties.ObjectType == Db.ToadObjectType.TABLE)
              {
                TableIndexesCompressionTrl tableIndexCompressTrl =
                  TableIndexesCompressionTrl.GetTableIndexesCompressionTrl(_generalProperties.Connection,
                  _generalProperties.DatabaseOriginal,
                  _generalProperties.ObjectSchemaOriginal,
                  _generalProperties.ObjectNameOriginal);

                compressionList = tableIndexCompressTrl.PartitionCompression;
              }
              else
              {
                ViewIndexesCompressionTrl viewIndexCompressTrl =
                  ViewIndexesCompressionTrl.GetViewIndexesCompressionTrl(_generalProperties.Connection,
                  _generalProperties.DatabaseOriginal,
                  _generalProperties.ObjectSchemaOriginal,
                  _generalProperties.ObjectNameOriginal);

                compressionList = viewIndexCompressTrl.PartitionCompression;
              }
            }
          }
        }

        if (compressionList != null)
        {
          foreach (PartitionCompressionRecord compressionRecord in compressionList)
          {
            // Uses exact string equality. For example, if the Trl returns three records for PK_T
            // and three for IX_A while indexName is PK_T, only the three PK_T records are kept.
            if (compressionRecord.IndexName == indexName)
            {
              // The record is cloned against this instance's general and storage objects, so grid
              // edits change the clone and not the record held in the Trl result.
              _storageProperties.CompressionByPartitions.Add(compressionRecord.CloneDeep(_generalProperties, _storageProperties));
            }
          }
        }

        // Initialize index base compression property
        if ((_storageProperties.CompressionByPartitions != null) &&
            (_storageProperties.CompressionByPartitions.Count > 0))
        {
          // Compression holds the index-level setting in element 0. Only element 0 is replaced
          // when the list is non-empty, and any later elements are left alone.
          if (_storageProperties.Compression == null)
          {
            _storageProperties.Compression = new List<PartitionCompressionRecord>();
          }

          if (_storageProperties.Compression.Count > 0)
          {
            _storageProperties.Compression[0] = _storageProperties.CompressionByPartitions[0].CloneDeep(_generalProperties, _storageProperties);
          }
          else
          {
            _storageProperties.Compression.Add(_storageProperties.CompressionByPartitions[0].CloneDeep(_generalProperties, _storageProperties));
          }
        }

        if ((_storageProperties.CompressionByPartitions != null) &&
            (_storageProperties.CompressionByPartitions.Count > 0))
        {
          // The sort runs after Compression[0] was seeded, so the base setting comes from the
          // first record in Trl order, not the first in sorted order. SortList returns a new list
          // that replaces the stored reference.
          _storageProperties.CompressionByPartitions = PartitionCompressionRecord.SortList(_storageProperties.CompressionByPartitions);
        }
      }
    }

    /// <summary>
    /// Invokes PartitionedChanged only. It neither changes IsPartitioned nor calls
    /// OnPropertiesUpdated.
    /// </summary>
    public void RiseEventSparseChanged()
    {
      if (PartitionedChanged != null)
      {
        PartitionedChanged(this, null);
      }
    }

    /// <summary>
    /// Lazily finds the clustered index name of the original object. It requires non-empty original
    /// schema and object names. For a table it uses TableIndexesTrl.GetTrl, and for any other type
    /// it builds the view's indexes location by appending "/INDEXES". The first index reporting
    /// IsClustered supplies Parser.DatabaseObject, and if none is clustered the name stays empty.
    /// </summary>
    private void InitClustIndexName()
    {
      if (!_clustIndexNameIsInitialized && !string.IsNullOrEmpty(_generalProperties.ObjectSchemaOriginal) && !string.IsNullOrEmpty(_generalProperties.ObjectNameOriginal))
      {
        _clustIndexNameIsInitialized = true;

        if (_generalProperties.ObjectType == Db.ToadObjectType.TABLE)
        {
          TableIndexesTrl idxsTrl = TableIndexesTrl.GetTrl(_generalProperties.Connection,
            _generalProperties.DatabaseOriginal, _generalProperties.ObjectSchemaOriginal, _generalProperties.ObjectNameOriginal);

          foreach (IndexTrl idxTrl in idxsTrl.GetTrls())
          {
            if (idxTrl.IsClustered)
            {
              _clustIndexName = idxTrl.Parser.DatabaseObject;
              break;
            }
          }
        }
        else // view
        {
          string viewTrlLocation = ViewTrl.GetViewTrlLocation(_generalProperties.Connection,
            _generalProperties.DatabaseOriginal, _generalProperties.ObjectSchemaOriginal, _generalProperties.ObjectNameOriginal);
          ViewIndexesTrl idxsTrl = new ViewIndexesTrl(viewTrlLocation + "/INDEXES", _generalProperties.Connection);

          foreach (IndexTrl idxTrl in idxsTrl.GetTrls())
          {
            if (idxTrl.IsClustered)
            {
              _clustIndexName = idxTrl.Parser.DatabaseObject;
              break;
            }
          }
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Captured in the constructor only on non-Azure servers with major version 10 and above, and
    /// false otherwise. Setting IsPartitioned later does not change it.
    /// </summary>
    [Browsable(false)]
    public bool IsPartitionedOriginal
    {
      get
      {
        return _isPartitionedOriginal;
      }
    }

    /// <summary>
    /// Gets name of clustered index.
    /// If original schema/object names specified for the object then gets name from there otherwise use name from general properties object.
    /// </summary>
    [Browsable(false)]
    public string ClustIndexName
    {
      get
      {
        // May query the Trl layer on the first read if the constructor did not already trigger the
        // lookup.
        InitClustIndexName();

        return _clustIndexName;
      }
    }

    /// <summary>
    /// Gets or sets read-only compression property
    /// </summary>
    [Browsable(false)]
    public List<PartitionCompressionRecord> Compression
    {
      get
      {
        // this is new object, so initialize the list
        if (_storageProperties.Compression == null)
        {
          _storageProperties.Compression = new List<PartitionCompressionRecord>();
        }

        // should always have at least one element
        if (_storageProperties.Compression.Count < 1)
        {
          _storageProperties.Compression.Add(new PartitionCompressionRecord(_generalProperties, _storageProperties));
        }

        return _storageProperties.Compression;
      }

      set
      {
        _storageProperties.Compression = value;
      }
    }

    /// <summary>
    /// Gets or sets read-only compression by partitions property
    /// </summary>
    [Browsable(false)]
    public List<PartitionCompressionRecord> CompressionByPartitions
    {
      get
      {
        // No defaulting here. The value can be null when the constructor skipped loading and
        // nothing else set it.
        return _storageProperties.CompressionByPartitions;
      }

      set
      {
        _storageProperties.CompressionByPartitions = value;
      }

    }

    [Browsable(false)]
    public ITableOrViewGeneral IObjectGeneral
    {
      get
      {
        return _generalProperties;
      }
    }

    // Storage properties--------------------------------------------------------
    /// <summary>
    /// Sets or gets partition table status
    /// </summary>
    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Partitioned")]
    [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(BoolConverter))]
    [PropertyOrder(10)]
    public bool IsPartitioned
    {
      get
      {
        return _storageProperties.IsPartitioned;
      }

      set
      {
        // Only a real change notifies. OnPropertiesUpdated runs first, then PartitionedChanged,
        // which lets listeners see the updated grid state.
        if (value != _storageProperties.IsPartitioned)
        {
          _storageProperties.IsPartitioned = value;
          notifyAboutChanges();
          if (PartitionedChanged != null)
          {
            PartitionedChanged(this, null);
          }
        }
      }
    }

    /// <summary>
    /// Sets or gets filegroup to use
    /// </summary>
    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Filegroup")]
    [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
    [PropertyOrder(20)]
    public EditorData StorageFGBrowsable
    {
      get
      {
        // All three filegroup drop-downs share one EditorData instance. Each read rebuilds its
        // ValuesList and overwrites its values, so an object returned by an earlier read changes
        // under the caller.
        prepare_fileGroupEData(false);
        m_fileGroupEData.ToStringValue = StorageFG;
        m_fileGroupEData.ObjectValue = StorageFG;

        return m_fileGroupEData;
      }

      set
      {
        // A null value or null ObjectValue is ignored. Otherwise the string form goes through
        // StorageFG so the change check and events apply.
        if (value != null && value.ObjectValue != null)
        {
          StorageFG = value.ObjectValue.ToString();
        }
      }

    }

    [Browsable(false)]
    public string StorageFG
    {
      get
      {
        return _storageProperties.StorageFG;
      }

      set
      {
        // Assigning the current value is a no-op with no notification or event.
        if (value != _storageProperties.StorageFG)
        {
          _storageProperties.StorageFG = value;
          notifyAboutChanges();
          if (FilegroupChanged != null)
          {
            FilegroupChanged(this, null);
          }
        }
      }
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Text filegroup")]
    [PropertyOrder(30)]
    [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
    public EditorData StorageFGTxtBrowsable
    {
      get
      {
        // Uses the non-filestream filegroup list, the same list as the data filegroup drop-down.
        prepare_fileGroupEData(false);
        m_fileGroupEData.ToStringValue = StorageFGTxt;
        m_fileGroupEData.ObjectValue = StorageFGTxt;

        return m_fileGroupEData;
      }

      set
      {
        if (value != null && value.ObjectValue != null)
        {
          StorageFGTxt = value.ObjectValue.ToString();
        }
      }

    }

    /// <summary>
    /// Sets or gets filegroup to use for text
    /// </summary>
    [Browsable(false)]
    public string StorageFGTxt
    {
      get
      {
        return _storageProperties.StorageFGTxt;
      }

      set
      {
        // Same rule as StorageFG: notification and FilegroupChanged happen only on an actual
        // change.
        if (value != _storageProperties.StorageFGTxt)
        {
          _storageProperties.StorageFGTxt = value;
          notifyAboutChanges();
          if (FilegroupChanged != null)
          {
            FilegroupChanged(this, null);
          }
        }
      }
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Filestream filegroup")]
    [PropertyOrder(40)]
    [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
    public EditorData StorageFGFilestreamBrowsable
    {
      get
      {
        // Passing true limits the drop-down to filestream filegroups.
        prepare_fileGroupEData(true);
        m_fileGroupEData.ToStringValue = StorageFGFilestream;
        m_fileGroupEData.ObjectValue = StorageFGFilestream;

        return m_fileGroupEData;
      }

      set
      {
        if (value != null && value.ObjectValue != null)
        {
          string val = value.ObjectValue.ToString();
          // Compares through the StorageFGFilestream getter, which may first fill in the
          // database's default filestream filegroup.
          if (val != StorageFGFilestream)
          {
            StorageFGFilestream = val;
            notifyAboutChanges();
            if (FilegroupChanged != null)
            {
              FilegroupChanged(this, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets or gets filetstream filegroup to use
    /// </summary>
    [Browsable(false)]
    public string StorageFGFilestream
    {
      get
      {
        // A null or empty value is replaced by the default filestream filegroup and stored back.
        // If the database has no such filegroup, the value stays empty and the lookup repeats on
        // every read.
        if (string.IsNullOrEmpty(_storageProperties.StorageFGFilestream))
        {
          _storageProperties.StorageFGFilestream = GetDefaultFilestreamFG();
        }

        return _storageProperties.StorageFGFilestream;
      }

      set
      {
        // Unlike the other filegroup setters, this one notifies and raises FilegroupChanged even
        // when the value is unchanged.
        _storageProperties.StorageFGFilestream = value;
        notifyAboutChanges();
        if (FilegroupChanged != null)
        {
          FilegroupChanged(this, null);
        }
      }
    }

    /// <summary>
    /// Obtains default filegroup for filestream data
    /// </summary>
    /// <returns></returns>
    private string GetDefaultFilestreamFG()
    {
      // Reads the filegroups of the current (not original) database and returns the first one
      // flagged both Default and Filestream, or an empty string if none is.
      DatabaseFilegroupsTrl filegroups =
        DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_generalProperties.Connection, _generalProperties.Database);

      foreach (Databases.FilegroupProperties filegroup in filegroups.Filegroups)
      {
        if (filegroup.Default && filegroup.Filestream)
        {
          return filegroup.Name;
        }
      }

      return string.Empty;
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Partition scheme")]
    [PropertyOrder(50)]
    public string StoragePS
    {
      get
      {
        // When not partitioned the grid shows an empty string, but the stored scheme is kept and
        // reappears if partitioning is turned back on.
        if (IsPartitioned)
        {
          return _storageProperties.StoragePS;
        }

        return string.Empty;
      }
      set
      {
        // Stores unconditionally, then notifies and raises FilegroupChanged.
        _storageProperties.StoragePS = value;
        notifyAboutChanges();
        if (FilegroupChanged != null)
        {
          FilegroupChanged(this, null);
        }
      }
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Partition column")]
    [PropertyOrder(60)]
    public string PartitionColumn
    {
      get
      {
        if (IsPartitioned)
        {
          return _storageProperties.PartitionColumn;
        }

        return string.Empty;
      }
      set
      {
        // Only an actual change is stored and notified, and no event is raised for the partition
        // column.
        if (value != _storageProperties.PartitionColumn)
        {
          _storageProperties.PartitionColumn = value;
          notifyAboutChanges();
        }
      }
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Filestream partition scheme")]
    [Browsable(false)]
    [PropertyOrder(70)]
    public string StoragePSFilestream
    {
      get
      {
        // Hidden from the grid; the visible counterpart is StoragePSFilestreamBrowsable.
        if (IsPartitioned)
        {
          return _storageProperties.StoragePSFilestream;
        }

        return string.Empty;
      }
      set
      {
        _storageProperties.StoragePSFilestream = value;
        notifyAboutChanges();
        if (FilegroupChanged != null)
        {
          FilegroupChanged(this, null);
        }
      }
    }

    [GlobalizedCategory(" Storage")]
    [GlobalizedName("Filestream partition scheme")]
    [Editor(typeof(Quest.Toad.SqlServer.Doe.Storage.FilestreamPartschemeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Browsable(true)]
    [PropertyOrder(70)]
    public EditorData StoragePSFilestreamBrowsable
    {
      get
      {
        // A new EditorData is built on every read. The partition function is derived from the
        // stored data partition scheme, read directly without the IsPartitioned gate, and the
        // editor is told the function and filestream flag are read-only.
        EditorData fgtable = new EditorData(_storageProperties.StoragePSFilestream);
        PartitionSchemes.PartSchemeDoeAdditionalOptions opts = new PartitionSchemes.PartSchemeDoeAdditionalOptions();
        opts.PartitionFunction = GetPartFuncName(_storageProperties.StoragePS);
        opts.IsFilestream = true;
        opts.IsFilestreamReadonly = true;
        opts.PartFunctionReadonly = true;
        opts.Connection = _generalProperties.Connection;
        opts.Database = _generalProperties.Database;
        fgtable.DataSource = opts;

        return fgtable;
      }
      set
      {
        // Stores the string form of the returned object as the filestream partition scheme,
        // without notifying or raising events.
        _storageProperties.StoragePSFilestream = value.ToString();
      }
    }

    /// <summary>
    /// Obtains partition function for provided scheme
    /// </summary>
    /// <param name="partScheme"></param>
    /// <returns></returns>
    private string GetPartFuncName(string partScheme)
    {
      // Returns an empty string for a null or empty scheme. Otherwise it reads FunctionName from
      // the scheme's "/PROPERTIES" Trl in the current database.
      string function = String.Empty;
      if (!String.IsNullOrEmpty(partScheme))
      {
        string schemeTrlLocator = PartitionSchemeTrl.GetTrlLocator(this.IObjectGeneral.Connection, this.IObjectGeneral.Database, partScheme);
        PartitionSchemePropsTrl schemeProps = new PartitionSchemePropsTrl(schemeTrlLocator + "/PROPERTIES", this.IObjectGeneral.Connection);
        function = schemeProps.FunctionName;
      }

      return function;
    }

    private void notifyAboutChanges()
    {
      OnPropertiesUpdated();
    }

    /// <summary>
    /// Rebuilds the shared drop-down list. It keeps filegroups whose Filestream flag equals the
    /// filestream argument, so true lists only filestream filegroups and false lists only the
    /// others. On Azure the list is left empty.
    /// </summary>
    private void prepare_fileGroupEData(bool filestream)
    {
      if (m_fileGroupEData == null)
      {
        m_fileGroupEData = new EditorData();
      }

      if (m_fileGroupEData.ValuesList == null)
      {
        m_fileGroupEData.ValuesList = new System.Collections.ArrayList();
      }
      else
      {
        m_fileGroupEData.ValuesList.Clear();
      }

      if (!_isAzure)
      {
        DatabaseFilegroupsTrl filegroups =
          DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_generalProperties.Connection, _generalProperties.Database);

        foreach (Databases.FilegroupProperties filegroup in filegroups.Filegroups)
        {
          if (filestream && filegroup.Filestream || !filestream && !filegroup.Filestream)
          {
            m_fileGroupEData.ValuesList.Add(filegroup.Name);
          }
        }
      }
    }

    #endregion

    #region Visibility
    /// <summary>
    /// Calculates property's editable status depending on proper flags and values
    /// </summary>
    protected override void CalculateEditable()
    {
      // Partitioning can be toggled only when the storage object allows it.
      SetEditable("IsPartitioned", _storageProperties.IsPartitionedEditable);

      // All filegroup choices are locked while partitioned, because placement then comes from the
      // partition scheme.
      SetEditable("StorageFGBrowsable", !IsPartitioned);
      SetEditable("StorageFGTxtBrowsable", _storageProperties.AllowFGTxt && !IsPartitioned);
      SetEditable("StorageFGFilestreamBrowsable", !IsPartitioned && _storageProperties.IsFilestreamObject);
      SetEditable("StoragePS", false); // now it is direct editing only, maybe, it will be combo later
      SetEditable("PartitionColumn", false); // now it is direct editing only, maybe, it will be combo later
      // The filestream scheme editor is always editable; its visibility is gated instead.
      SetEditable("StoragePSFilestreamBrowsable", true);
    }

    /// <summary>
    /// Calculates property's visibility status depending on proper flags and values
    /// </summary>
    protected override void CalculateVisible()
    {
      // Both flags stay false when there is no connection, which hides every version-gated
      // property.
      bool is_post2005 = false;
      bool is_post2008 = false;

      if ((_generalProperties != null) && (_generalProperties.Connection != null))
      {
        is_post2005 = _generalProperties.Connection.Version.Major >= 9;
        is_post2008 = _generalProperties.Connection.Version.Major >= 10;
      }

      SetVisible("IsPartitioned", is_post2005);

      SetVisible("StorageFGBrowsable", true);
      // The text filegroup is shown only for a table or view itself, never when an index is being
      // edited.
      SetVisible("StorageFGTxtBrowsable", ((string.IsNullOrEmpty(IObjectGeneral.IndexNameOriginal)) && (IObjectGeneral.ObjectType != Db.ToadObjectType.INDEX)));
      SetVisible("StorageFGFilestreamBrowsable", is_post2008 && _storageProperties.IsFilestreamObject);
      // The scheme and column rows depend on whether the original object was partitioned, not on
      // the current IsPartitioned value.
      SetVisible("StoragePS", is_post2005 && _storageProperties.OriginalObjectIsPartitioned);
      SetVisible("PartitionColumn", is_post2005 && _storageProperties.OriginalObjectIsPartitioned);
      SetVisible("StoragePSFilestreamBrowsable", is_post2008 && _storageProperties.OriginalObjectIsPartitioned && _storageProperties.IsFilestreamObject);
    }

    #endregion

    /// <summary>
    /// Sorts partitions in the CompressionByPartitions list.
    /// Regular partitions first in the list sorted by partition number, then TEXT filegroups sorted by string value ascending.
    /// </summary>
    public void SortPartitionsList()
    {
      // Nothing to sort for zero or one record. The sorted copy is written back into the same list
      // instance, so the storage object's reference sees the new order.
      if (CompressionByPartitions != null &&
          CompressionByPartitions.Count > 1)
      {
        List<PartitionCompressionRecord> sortedList = PartitionCompressionRecord.SortList(CompressionByPartitions);

        CompressionByPartitions.Clear();
        CompressionByPartitions.AddRange(sortedList);
      }
    }

    /// <summary>
    /// Returns compression script for a concrete partition.
    /// If "alterTableScript" parameter is not empty, it used at the beginning of returned string and then separated with new line from the rest of the script.
    /// </summary>
    /// <param name="compressionType">Compression Type. One of "EnumCompression" values.</param>
    /// <param name="partitionNumber">Partition number for which the script is to be returned.</param>
    /// <param name="alterTableScript">An ALTER TABLE part of the statement. If provided it will be used at the beginning of the script and will be separated from the rest of it with a new line.</param>
    /// <returns>New line separated compression script string.</returns>
    public static string GetSingleCompressionScript(EnumCompression compressionType, int partitionNumber, string alterTableScript)
    {
      // Script text comes from an attribute on the enum value and is inserted verbatim below.
      string compressionTypeScript = Torritix.Common.Attributes.AttributeUtils.GetScriptString(compressionType);

      // Without ALTER text the result is a bare WITH-clause option. With compression text X and
      // partition 3 it is "DATA_COMPRESSION = X ON PARTITIONS (3)"; for 0 or -1 it is
      // "DATA_COMPRESSION = X".
      if (string.IsNullOrEmpty(alterTableScript))
      {
        if (partitionNumber > 0)
        {
          return string.Format("DATA_COMPRESSION = {0} ON PARTITIONS ({1})", compressionTypeScript, partitionNumber.ToString());
        }
        else
        {
          return string.Format("DATA_COMPRESSION = {0}", compressionTypeScript);
        }
      }

      // With ALTER text that text forms the first line, followed by a REBUILD clause. Any
      // partitionNumber of 0 or less, such as the -1 callers pass, produces "REBUILD PARTITION =
      // ALL".
      System.Text.StringBuilder retval = new System.Text.StringBuilder();
      retval.AppendLine(alterTableScript);

      if (partitionNumber > 0)
      {
        retval.AppendFormat("REBUILD PARTITION = {0} WITH (DATA_COMPRESSION = {1})", partitionNumber, compressionTypeScript);
      }
      else // partitionNumber == 0 - Alter Table script
      {
        retval.AppendFormat("REBUILD PARTITION = ALL WITH (DATA_COMPRESSION = {0})", compressionTypeScript);
      }

      return retval.ToString();
    }

    /// <summary>
    /// Returns compression script for the storage properties
    /// </summary>
    /// <returns></returns>
    public string GetScript()
    {
      return GetScript(null);
    }

    /// <summary>
    /// Returns compression script for the storage properties.
    /// String parameter can be provided and will be used at the beginning of the script (separated with new lines).
    /// </summary>
    /// <returns></returns>
    public string GetScript(string alterTableString)
    {
      // Sparse tables and Azure produce no compression script.
      if (_isAzure || _generalProperties.IsSparseTable)
      {
        return string.Empty;
      }

      System.Text.StringBuilder retval = new System.Text.StringBuilder();

      EnumCompression defaultCompressionType = EnumCompression.None;

      // Picks the type used when a single clause covers the whole object. Partitioned objects use
      // their first partition record or None, and non-partitioned objects use Compression[0].
      if (IsPartitioned && CompressionByPartitions != null && CompressionByPartitions.Count > 0)
      {
        defaultCompressionType = CompressionByPartitions[0].CompressionType;
      }
      else if (IsPartitioned)
      {
        defaultCompressionType = EnumCompression.None;
      }
      else if (Compression != null && Compression.Count > 0)
      {
        defaultCompressionType = Compression[0].CompressionType;
      }
      else // ??? should never be here
      {
        defaultCompressionType = EnumCompression.None;
      }

      // Per-partition scripting is considered only when partitioned with at least two records.
      // With one record the default branch below scripts that record's type for the whole object.
      if (IsPartitioned && CompressionByPartitions != null && CompressionByPartitions.Count > 1)
      {
        EnumCompression allPartitionsCompression = CompressionByPartitions[0].CompressionType;
        bool diffPartitionsCompressionExists = false;

        foreach (PartitionCompressionRecord compressionRecord in CompressionByPartitions)
        {
          if (compressionRecord.CompressionType != allPartitionsCompression)
          {
            diffPartitionsCompressionExists = true;

            break;
          }
        }

        // Example: records PAGE(1), PAGE(2), ROW(3) differ, so three clauses are joined by ",",
        // each followed by a new line. The first is always scripted as partition 1, and the rest
        // use their own PartitionNumber.
        if (diffPartitionsCompressionExists) // different compression per partitions
        {
          retval.Append(GetSingleCompressionScript(CompressionByPartitions[0].CompressionType, 1, alterTableString));
          for (int i = 1; i < CompressionByPartitions.Count; ++i)
          {
            retval.AppendLine(",");
            retval.AppendFormat(GetSingleCompressionScript(CompressionByPartitions[i].CompressionType, CompressionByPartitions[i].PartitionNumber, alterTableString));
          }
        }
        else // no different compression per partitions - all partitions are same
        {
          // When all partitions share a type, -1 yields one clause without ON PARTITIONS.
          retval.Append(GetSingleCompressionScript(allPartitionsCompression, -1, alterTableString));
        }
      }
      else // only one partition or not partitioned - can not be that list doesn't exist because it is created in constructor if it is not set
      {
        // The Compression getter never returns an empty list, so a non-partitioned object always
        // takes its type from a real record here.
        retval.Append(GetSingleCompressionScript(defaultCompressionType, -1, alterTableString));
      }

      return retval.ToString();
    }

    public string GetScriptAlterCompressionIndex(string indexName, string tableName, string tableSchema, ScriptOptions scriptOptions)
    {
      if (_isAzure || _generalProperties.IsSparseTable)
      {
        return string.Empty;
      }

      System.Text.StringBuilder retval = new System.Text.StringBuilder();
      // Each name is bracket-quoted with any "]" doubled, so a]b becomes [a]]b].
      retval.AppendFormat("ALTER INDEX [{0}] ON [{1}].[{2}]", indexName.Replace("]", "]]"), tableSchema.Replace("]", "]]"), tableName.Replace("]", "]]"));
      retval.AppendLine();

      bool diffPartitionsCompressionExists = false;
      EnumCompression allPartitionsCompression = EnumCompression.None;

      // The Compression getter always yields an element, so this sets the base type. A partitioned
      // object with records overrides it with its first partition's type.
      if (Compression != null && Compression.Count > 0)
      {
        allPartitionsCompression = Compression[0].CompressionType;
      }

      if (IsPartitioned && CompressionByPartitions != null && CompressionByPartitions.Count > 0)
      {
        allPartitionsCompression = CompressionByPartitions[0].CompressionType;

        foreach (PartitionCompressionRecord compressionRecord in CompressionByPartitions)
        {
          if (compressionRecord.CompressionType != allPartitionsCompression)
          {
            diffPartitionsCompressionExists = true;
            break;
          }
        }

        // Emits "REBUILD PARTITION = ALL WITH (" followed by one "DATA_COMPRESSION = X ON
        // PARTITIONS (n)" entry per record, using each record's own number, joined by ",", with
        // each joined entry followed by a new line, and a closing parenthesis.
        if (diffPartitionsCompressionExists) // different compression per partitions
        {
          retval.AppendLine("REBUILD PARTITION = ALL WITH (");
          retval.Append(GetSingleCompressionScript(CompressionByPartitions[0].CompressionType, CompressionByPartitions[0].PartitionNumber, string.Empty));
          for (int i = 1; i < CompressionByPartitions.Count; ++i)
          {
            retval.AppendLine(",");
            retval.Append(GetSingleCompressionScript(CompressionByPartitions[i].CompressionType, CompressionByPartitions[i].PartitionNumber, string.Empty));
          }
          retval.Append(")");
        }
        else // no different compression per partitions - all partitions are same
        {
          retval.AppendFormat("REBUILD PARTITION = ALL WITH ({0})", GetSingleCompressionScript(allPartitionsCompression, -1, string.Empty));
        }
      }
      else // only one partition or not partitioned - can not be that list doesn't exist because it is created in constructor if it is not set
      {
        // Reached when not partitioned or when there are no partition records. A plain REBUILD
        // then sets one compression for the whole index.
        retval.AppendFormat("REBUILD WITH ({0})", GetSingleCompressionScript(allPartitionsCompression, -1, string.Empty));
      }

      // Adds a batch separator according to the script options.
      Quest.Toad.SqlServer.Common.ScriptUtils.AppendGo(retval, scriptOptions);

      return retval.ToString();
    }

    /// <summary>
    /// Returns true if the storageProperties different from this instance
    /// </summary>
    /// <param name="storageProperties"></param>
    /// <returns></returns>
    public bool CompressionIsDifferent(StorageProperties storageProperties)
    {
      // Azure or sparse tables always report no difference, whatever the other instance holds.
      if (_isAzure || _generalProperties.IsSparseTable)
      {
        return false;
      }

      // A change in partitioning alone counts as a difference.
      if (IsPartitioned != storageProperties.IsPartitioned)
      {
        return true;
      }

      if (!IsPartitioned) // not partitioned on both instances
      {
        // Through the Compression getters neither list is ever null or empty, so in practice the
        // result comes from the single-record type comparison below.
        if (Compression == null && storageProperties.Compression == null)
        {
          return false;
        }

        if (Compression == null || storageProperties.Compression == null)
        {
          return true;
        }

        // nulls where already checked so may omit null reference checks
        if (Compression.Count == 0 && Compression.Count == 0)
        {
          return false;
        }

        // More than one element on either side is treated as different without comparing types.
        if (Compression.Count != 1 || storageProperties.Compression.Count != 1)
        {
          return true;
        }

        return Compression[0].CompressionType != storageProperties.Compression[0].CompressionType;
      }

      // partitioned all the time at this point
      if (CompressionByPartitions == null && storageProperties.CompressionByPartitions == null)
      {
        return false;
      }

      if (CompressionByPartitions == null || storageProperties.CompressionByPartitions == null)
      {
        return true;
      }

      // nulls where already checked so may omit null reference checks
      if (CompressionByPartitions.Count == 0 && storageProperties.CompressionByPartitions.Count == 0)
      {
        return false;
      }

      // here both instances are partitioned and has compression info for partitions and counts are not zero
      if (CompressionByPartitions.Count != storageProperties.CompressionByPartitions.Count)
      {
        return true;
      }

      for (int i = 0; i < CompressionByPartitions.Count; ++i)
      {
        if (CompressionByPartitions[i].CompressionType != storageProperties.CompressionByPartitions[i].CompressionType)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns deep copied list of compression records.
    /// </summary>
    /// <param name="compressionList"></param>
    /// <returns></returns>
    public static List<PartitionCompressionRecord> CopyCompression(List<PartitionCompressionRecord> compressionList,
                                                                   ITableOrViewGeneral generalObjectProperties, IObjectStorage storageProperties)
    {
      // A null input gives null, not an empty list. Each record is deep-cloned against the given
      // general and storage objects.
      List<PartitionCompressionRecord> result = null;

      if (compressionList != null)
      {
        result = new List<PartitionCompressionRecord>();

        foreach (PartitionCompressionRecord record in compressionList)
        {
          result.Add(record.CloneDeep(generalObjectProperties, storageProperties));
        }
      }

      return result;
    }

    /// <summary>
    /// Counts and returns total number of rows
    /// </summary>
    /// <param name="compression"></param>
    /// <param name="compressionByPartitions"></param>
    /// <returns></returns>
    public static long CountRows(List<PartitionCompressionRecord> compression, List<PartitionCompressionRecord> compressionByPartitions)
    {
      // Returns the larger of Compression[0].Rows and the sum of all per-partition rows. For
      // example, base 100 with partitions 40 and 50 gives 100, and base 80 with the same
      // partitions gives 90. Elements after the first in compression are ignored.
      long rows = 0;
      long totalRows = 0;

      if (compression != null && compression.Count > 0)
      {
        rows = compression[0].Rows;
      }

      if (compressionByPartitions != null && compressionByPartitions.Count > 0)
      {
        foreach (PartitionCompressionRecord record in compressionByPartitions)
        {
          totalRows += record.Rows;
        }
      }

      if (rows > totalRows)
      {
        return rows;
      }
      else
      {
        return totalRows;
      }
    }
  }
}
