/*
 * Holds the settings and record list for an index defragmentation dialog, and turns them into a
 * SQL script. It can start from a caller's list of IndexDefragmentRecord, keeping only the
 * selected ones. It can also start from a TrlCollection of index and table objects, expanding
 * tables into their indexes plus a heap record when no clustered index exists. Records are
 * de-duplicated by full name and get a Rebuild or Reorganize flag from thresholds. The browsable
 * properties read and write the process-wide SqlServerSettings.Instance.FragmentationSettings, so
 * changes persist beyond one instance. GetScript concatenates each record's own script with
 * database switches and comment headers.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
  /// <summary>
  /// Property-grid model whose visible and editable rows are decided by CalculateVisible and
  /// CalculateEditable.
  /// </summary>
  public class DefragmentProperties : BaseSqlObjectProperties
  {
    /// <summary>
    /// Raised with a null EventArgs by FillFactorSettingChangedRise after FillFactorAdvance
    /// actually changes.
    /// </summary>
    public EventHandler FillFactorSettingChanged;
    
    /// <summary>
    /// Raised by FillFactorValueChangedRise after the stored custom fill factor actually changes.
    /// </summary>
    public EventHandler FillFactorValueChanged;
    
    /// <summary>
    /// Raised after the threshold setter re-flags every record, so a grid bound to DataSource can
    /// redraw.
    /// </summary>
    public EventHandler NeedRefreshGrid;

    /// <summary>
    /// Only its Connection is used here, for heap records created in InitFromTrls.
    /// </summary>
    private ITrl _trl;

    /// <summary>
    /// Records to show and script, filled by Init. DataSource returns this same list rather than a
    /// copy.
    /// </summary>
    private List<IndexDefragmentRecord> _dataSource = new List<IndexDefragmentRecord>();

    /// <summary>
    /// True when at least one record allows the online option; it alone decides whether
    /// UseRebuildOnline is shown.
    /// </summary>
    private bool _allowOnlineOption;

    /// <summary>
    /// Read only when _internalTrlsList is null. If both are null, Init's foreach throws
    /// NullReferenceException.
    /// </summary>
    private List<IndexDefragmentRecord> _dataSourceOriginal;

    /// <summary>
    /// A non-null value selects the trl paths in both Init and CalculateVisible.
    /// </summary>
    private TrlCollection _internalTrlsList;

    private bool _reorganizeRebuildThresholdVisible = true;

    private bool _startFromIndexFragmentationNorlera = true;

    /// <summary>
    /// Records are kept by reference, so the CreateDrop and action flags Init sets are visible
    /// through the caller's list too.
    /// </summary>
    public DefragmentProperties(ITrl trl, List<IndexDefragmentRecord> indexesList)
    {
      _trl = trl;
      _dataSourceOriginal = indexesList;
      Init();
    }

    /// <summary>
    /// The threshold row is hidden on this path, because InitFromTrls picks actions from the
    /// critical fragmentation settings instead of ReorganizeRebuildThreshold.
    /// </summary>
    public DefragmentProperties(ITrl trl, TrlCollection indexesList)
    {
      this._trl = trl;
      this._internalTrlsList = indexesList;
      this._reorganizeRebuildThresholdVisible = false;
      this.Init();
    }

    public bool StartFromIndexFragmentationNorlera
    {
      get { return _startFromIndexFragmentationNorlera;}
      set{_startFromIndexFragmentationNorlera = value;}
    }

    /// <summary>
    /// Parser positions as used here: Schema is the database, Extra[1] the schema, Extra[2] the
    /// table or view, and DatabaseObject the index. Fill factor and type come from an
    /// IndexProperties opened in Alter mode.
    /// </summary>
    private IndexDefragmentRecord CreateIndexDefragmentRecordFromIndexTrl(ITrl IndexTrl)
    {
      IndexDefragmentRecord record = new IndexDefragmentRecord(IndexTrl.Connection);
      IndexProperties indexProperties = new IndexProperties(IndexTrl, EnumActionType.Alter, TableProperties.EnumInitialOptions.SaveOriginalData);
      record.DatabaseName = IndexTrl.Parser.Schema;
      record.SchemaName = IndexTrl.Parser.Extra[1];
      record.ObjectName = IndexTrl.Parser.Extra[2];
      record.IndexName = IndexTrl.Parser.DatabaseObject;
      record.FillFactorOriginal = indexProperties.FillFactorValueBrowsable;
      record.IndexType = Convert.ToInt32(indexProperties.IndexType);
      return record;
    }
    
    /// <summary>
    /// Each index trl, and every index of each table trl, is flagged Rebuild when fragmentation is
    /// at or above LogicalFragmCriticalMin or page fullness at or below
    /// AvgPageSpaceUsedCriticalMax; otherwise it is flagged Reorganize. For example, with limits 30
    /// and 60, a record at 45% fragmentation and 80% fullness rebuilds, and one at 10% and 80%
    /// reorganizes.
    /// </summary>
    private void InitFromTrls()
    {
      this.StartFromIndexFragmentationNorlera = false;
      
      IndexDefragmentRecord record;
      FragmentationOptions fragmOptions = SqlServerSettings.Instance.FragmentationSettings;
      // One key list for the whole loop, so an index given directly and again through its table is
      // added only once.
      List<string> addedList = new List<string>();
      
      foreach (ITrl trl in (List<ITrl>)_internalTrlsList)
      {
        if (trl is IndexTrl)
        {
          record = CreateIndexDefragmentRecordFromIndexTrl(trl);
          if ((record.AvgFragmentationInPercent >= fragmOptions.LogicalFragmCriticalMin
             || record.AvgPageSpaceUsedInPercent <= fragmOptions.AvgPageSpaceUsedCriticalMax))
            record.Rebuild = true;
          else record.Reorganize = true;
          record.CreateDrop = true;
          AddDataSource(record, addedList);
        }
        else if (trl is TableTrl)
        {
          TableIndexesTrl tableIndexes = null;
          bool isClustered = false;
          
          // For a table trl, Parser.Schema is the database, Extra[1] the schema and DatabaseObject
          // the table name, which is the layout TableIndexesTrl.GetTrl takes here.
          tableIndexes = TableIndexesTrl.GetTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
          foreach (IndexTrl indexTrl in (List<ITrl>)tableIndexes.GetTrls())
          {
            if (indexTrl.IsClustered)
              isClustered = true;
            record = CreateIndexDefragmentRecordFromIndexTrl(indexTrl);
            if ((record.AvgFragmentationInPercent >= fragmOptions.LogicalFragmCriticalMin
               || record.AvgPageSpaceUsedInPercent <= fragmOptions.AvgPageSpaceUsedCriticalMax))
              record.Rebuild = true;
            else record.Reorganize = true;
            record.CreateDrop = true;
            AddDataSource(record, addedList);
          }
          // With no clustered index among the table's indexes the table is a heap. It gets one
          // record with no IndexName, IndexType 0 and fill factor "0", judged by the same critical
          // limits.
          if (!isClustered)
          {
            record = new IndexDefragmentRecord(_trl.Connection);
            record.DatabaseName = tableIndexes.Parser.Schema;
            record.SchemaName = tableIndexes.Parser.Extra[1];
            record.ObjectName = tableIndexes.Parser.DatabaseObject;
            record.FillFactorOriginal = "0";
            record.IndexType = 0;//heap
            if ((record.AvgFragmentationInPercent >= fragmOptions.LogicalFragmCriticalMin
               || record.AvgPageSpaceUsedInPercent <= fragmOptions.AvgPageSpaceUsedCriticalMax))
              record.Rebuild = true;
            else record.Reorganize = true;
            record.CreateDrop = true;
            AddDataSource(record, addedList);
          }
        }
      }
    }

    /// <summary>
    /// The key is database.schema.object.index, so objects with the same names in two databases
    /// are both kept. For a heap the index part is empty, which gives a key like "db.dbo.T.".
    /// </summary>
    private void AddDataSource(IndexDefragmentRecord record, List<string> addedList)
    {
      string fullName = string.Format("{0}.{1}.{2}.{3}", record.DatabaseName, record.SchemaName, record.ObjectName, record.IndexName);
      // The first record for a key wins. A later duplicate is dropped together with whatever flags
      // it carried.
      if(!addedList.Contains(fullName))
      {
        addedList.Add(fullName);
        _dataSource.Add(record);
      }
    }

    /// <summary>
    /// Fills _dataSource from whichever source was given, sets _allowOnlineOption from the result,
    /// then calls OnPropertiesUpdated.
    /// </summary>
    public void Init()
    {
      if (_internalTrlsList != null)
      {
        InitFromTrls();
      }
      else
      {
        foreach (IndexDefragmentRecord record in _dataSourceOriginal)
        {
          // Unselected records are skipped entirely. Only kept records get CreateDrop and the
          // threshold flags.
          if (record.Selection)
          {
            _dataSource.Add(record);
            record.CreateDrop = true;
          }
        }
        // The user-editable threshold is applied only on this path. Trl-built records keep the
        // flags chosen from the critical limits.
        ApplyReorganizeRebuildThreshold();
      }
      // Stops at the first record that allows online, since one is enough to show the option.
      foreach (IndexDefragmentRecord record in _dataSource)
      {
        if (record.AllowOnlineOption)
        {
          _allowOnlineOption = true;
          break;
        }
      }
      OnPropertiesUpdated();
    }

    /// <summary>
    /// Heaps (IndexType 0) keep their flags. Setting Rebuild or Reorganize clears the other one,
    /// so each record is left with the one its fragmentation calls for.
    /// </summary>
    private void ApplyReorganizeRebuildThreshold()
    {
      // With the threshold at 30, a non-heap record at 45% fragmentation is set to Rebuild, and
      // one at 12% is set to Reorganize.
      foreach (IndexDefragmentRecord record in _dataSource)
        if (record.IndexType != 0)//not for a heap
          if (record.AvgFragmentationInPercent >= ReorganizeRebuildThreshold)
            record.Rebuild = true;
          else record.Reorganize = true;
    }

    /// <summary>
    /// Does nothing when no handler is attached. The sender is this object and the EventArgs are
    /// null, as with the two methods below.
    /// </summary>
    public void FillFactorSettingChangedRise()
    {
      if (FillFactorSettingChanged != null)
      {
        FillFactorSettingChanged(this, null);
      }
    }

    public void FillFactorValueChangedRise()
    {
      if (FillFactorValueChanged != null)
      {
        FillFactorValueChanged(this, null);
      }
    }

    public void NeedRefreshGridRise()
    {
      if (NeedRefreshGrid != null)
      {
        NeedRefreshGrid(this, null);
      }
    }

    [Browsable(false)]
    public int ReorganizeRebuildThreshold
    {
      get
      {
        return SqlServerSettings.Instance.FragmentationSettings.ReorganizeRebuildThreshold;
      }
      set
      {
        SqlServerSettings.Instance.FragmentationSettings.ReorganizeRebuildThreshold = value;
        ApplyReorganizeRebuildThreshold();
        NeedRefreshGridRise();
      }
    }

    [GlobalizedName("Rebuild / reorganize threshold, [%]")]
    [PropertyOrder(10)]
    [GlobalizedCategory("General")]
    [Browsable(true)]
    public string ReorganizeRebuildThresholdBrowsable
    {
      get
      {
        return ReorganizeRebuildThreshold.ToString();
      }
      set
      {
        // The typed text goes through DoeUtils.ValidateInteger with bounds 0 and 100 and the
        // current threshold as an argument. It is then converted with 30 as ConvertToInt's
        // default.
        string result = DoeUtils.ValidateInteger(value, 0, 100, "0", ReorganizeRebuildThreshold.ToString());
        ReorganizeRebuildThreshold = DoeUtils.ConvertToInt(result, 30);
      }
    }

    [GlobalizedCategory("Rebuild options")]
    [Browsable(true)]
    [GlobalizedName("Fill factor setting")]
    [PropertyOrder(20)]
    public EnumFillFactorAdvance FillFactorAdvance
    {
      get
      {
        return SqlServerSettings.Instance.FragmentationSettings.FillFactorAdvanceEnum;
      }
      set
      {
        // Assigning the current value does nothing, so neither OnPropertiesUpdated nor
        // FillFactorSettingChanged fires.
        if (SqlServerSettings.Instance.FragmentationSettings.FillFactorAdvanceEnum != value)
        {
          SqlServerSettings.Instance.FragmentationSettings.FillFactorAdvanceEnum = value;
          OnPropertiesUpdated();
          FillFactorSettingChangedRise();
        }
      }
    }

    [Browsable(false)]
    public int FillFactorCustom
    {
      get
      {
        // The OLTP and DataWarehouse presets override the stored value with 85 and 100. Any other
        // choice returns the stored custom number.
        if (FillFactorAdvance == EnumFillFactorAdvance.OLTP)
        {
          return 85;
        }
        if (FillFactorAdvance == EnumFillFactorAdvance.DataWarehouse)
        {
          return 100;
        }
        return SqlServerSettings.Instance.FragmentationSettings.FillFactorCustom;
      }
      set
      {
        // Writes the stored custom value even while a preset is active. The getter ignores that
        // value until the setting returns to a non-preset choice.
        if (SqlServerSettings.Instance.FragmentationSettings.FillFactorCustom != value)
        {
          SqlServerSettings.Instance.FragmentationSettings.FillFactorCustom = value;
          FillFactorValueChangedRise();
        }
      }
    }

    [GlobalizedName("Fill factor value")]
    [PropertyOrder(30)]
    [GlobalizedCategory("Rebuild options")]
    [Editor(typeof(FillFactorEditor), typeof(UITypeEditor))]
    public string FillfactorCustomBrowsable
    {
      get
      {
        // KeepExisting shows an empty cell rather than a number.
        if (FillFactorAdvance == EnumFillFactorAdvance.KeepExisting)
        {
          return string.Empty;
        }
        return FillFactorCustom.ToString();
      }
      set
      {
        string result = DoeUtils.ValidateInteger(value, 0, 100, "0", FillFactorCustom.ToString());
        // Same validation as the threshold, with the current fill factor as an argument and 80 as
        // the conversion default.
        FillFactorCustom = DoeUtils.ConvertToInt(result, 80);
      }
    }

    [GlobalizedName("Rebuild with SORT_IN_TEMPDB option")]
    [GlobalizedCategory("Rebuild options")]
    [PropertyOrder(140)]
    [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(BoolConverter))]
    public bool UseSortInTempDb
    {
      get
      {
        return SqlServerSettings.Instance.FragmentationSettings.UseSortInTempDb;
      }
      set
      {
        SqlServerSettings.Instance.FragmentationSettings.UseSortInTempDb = value;
      }
    }

    [TypeConverter(typeof(BoolConverter))]
    [GlobalizedCategory("Rebuild options")]
    [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    [PropertyOrder(140)]
    [GlobalizedName("Rebuild with ONLINE option")]
    public bool UseRebuildOnline
    {
      get
      {
        return SqlServerSettings.Instance.FragmentationSettings.UseRebuildOnline;
      }
      set
      {
        SqlServerSettings.Instance.FragmentationSettings.UseRebuildOnline = value;
      }
    }

    [Browsable(false)]
    public List<IndexDefragmentRecord> DataSource
    {
      get { return _dataSource; }
    }

    /// <summary>
    /// Builds one script from all records in list order. It also collects the table, view or index
    /// trls touched, keyed by Location, and returns them in the ScriptClass Tag.
    /// </summary>
    public ScriptClass GetScript()
    {
      int objectsCounter = 0;

      // The batch separator is switched on before any record is scripted, and the shared
      // ScriptOptions keeps that setting afterwards.
      ScriptOptions.BatchSeparatorEnabled = true;

      StringBuilder sb = new StringBuilder();
      Dictionary<string, ITrl> trlsFragmentedDict = new Dictionary<string, ITrl>();
      
      string currentDb = string.Empty;
      foreach (IndexDefragmentRecord record in _dataSource)
      {
        // A record whose own script is null or empty adds nothing: no header, no count and no trl
        // entry.
        var script = record.GetScript(this);

        if (!string.IsNullOrEmpty(script))
        {
          ITrl trl = null;
          // A record without IndexName is a heap, scripted against its view or table. Otherwise
          // the index trl is looked up. The first trl with a given Location is kept.
          if (string.IsNullOrEmpty(record.IndexName))
          {
            if (record.IsView)
              trl = ViewTrl.GetViewTrl(record.Connection, record.DatabaseName, record.SchemaName, record.ObjectName);
            else
              trl = TableTrl.GetTableTrl(record.Connection, record.DatabaseName, record.SchemaName, record.ObjectName);

          }
          else
            trl = IndexTrl.GetTrl(record.Connection, record.DatabaseName, record.SchemaName, record.ObjectName, record.IndexName);
          if(trl != null && !trlsFragmentedDict.Keys.Contains(trl.Location))
            trlsFragmentedDict.Add(trl.Location, trl);
          
          // A database switch is emitted only when the database differs from the previous scripted
          // record. Records grouped by database get one switch each, while alternating databases
          // get a switch per record.
          if (currentDb != record.DatabaseName)
          {
            currentDb = record.DatabaseName;
            ScriptUtils.GetScriptChangeDB(record.DatabaseName, sb, ScriptOptions);
          }
          objectsCounter++;
          sb.AppendFormat("-- Database: {0}", record.DatabaseName); sb.AppendLine();
          if(record.IsView) sb.AppendFormat("-- View: {0}.{1}", record.SchemaName, record.ObjectName);
          else sb.AppendFormat("-- Table: {0}.{1}", record.SchemaName, record.ObjectName);
          sb.AppendLine();
          if (!string.IsNullOrEmpty(record.IndexName))
          {

            sb.AppendFormat("-- Index: {0}", record.IndexName);
            sb.AppendLine();
          }
          string typeAction = string.Empty;
          // The label takes the first flag that is true among Rebuild, Reorganize and CreateDrop,
          // with null counting as false. Create & drop appears only when both others are false or
          // null.
          if (record.Rebuild ?? false) typeAction = Global.GetString(typeof(DefragmentProperties), "Rebuild index");
          else if(record.Reorganize ?? false) typeAction = Global.GetString(typeof(DefragmentProperties), "Reorganize index");
          else if (record.CreateDrop ?? false) typeAction = Global.GetString(typeof(DefragmentProperties), "Create & drop clustered index");
          sb.AppendFormat("-- Defragmentation action: {0}", typeAction);
          sb.AppendLine();
          sb.Append(script);
          ScriptUtils.AppendGo(sb, ScriptOptions);
          sb.AppendLine();
          sb.AppendLine();
        }
      }

      // ObjectsCounter counts only records that produced script text.
      return new ScriptClass(sb) { ObjectsCounter = objectsCounter, Tag = trlsFragmentedDict };
    }

    protected override void CalculateEditable()
    {
      SetEditable("ReorganizeRebuildThresholdBrowsable", true);
      SetEditable("FillFactorAdvance", true);
      // The fill factor value can be typed only under the Custom setting.
      SetEditable("FillfactorCustomBrowsable", FillFactorAdvance == EnumFillFactorAdvance.Custom);
      SetEditable("UseRebuildOnline", true);
      SetEditable("UseSortInTempDb", true);

    }
    /// <summary>
    /// The threshold row follows the constructor used. Sort-in-tempdb is shown only when at least
    /// one index is present and not all of them are columnstore. The online row depends only on
    /// _allowOnlineOption, which replaces the earlier true.
    /// </summary>
    protected override void CalculateVisible()
    {
      SetVisible("ReorganizeRebuildThresholdBrowsable", _reorganizeRebuildThresholdVisible);
      SetVisible("FillFactorAdvance", true);
      SetVisible("FillfactorCustomBrowsable", true);
      SetVisible("UseRebuildOnline", true);
      bool visibleSortInTempDb = false;
      bool isAllColumnStore = true;//We don't allow to change the option sort_in_tempdb for col-store
      if (_internalTrlsList != null)
      {
        // Table trls do not count here; with only tables selected, the sort-in-tempdb row stays
        // hidden.
        foreach (ITrl trl in (List<ITrl>)_internalTrlsList)
        {
          if (trl is IndexTrl)
          {
            visibleSortInTempDb = true;
            if(!(trl as IndexTrl).IsColumnStore)
              isAllColumnStore = false;
          }
        }
      }
      else
      {
        foreach (IndexDefragmentRecord record in _dataSource)
        {
          visibleSortInTempDb = true;
          // IndexType 6 counts as columnstore. An empty record list leaves visibleSortInTempDb
          // false, which hides the row.
          if (record.IndexType != 6)//Columnstore
            isAllColumnStore = false;
        }
      }
      SetVisible("UseSortInTempDb", visibleSortInTempDb && !isAllColumnStore);
      SetVisible("UseRebuildOnline", _allowOnlineOption);
    }
  }
}
