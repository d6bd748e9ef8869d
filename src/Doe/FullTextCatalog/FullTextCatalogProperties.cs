/*
 * Builds the editable model behind a full-text catalog wizard and turns the user's edits into a
 * T-SQL script. It has two modes: a create mode that starts from defaults, and a load mode that
 * reads the catalog's properties, its tables and views, and its population jobs through Trl
 * objects. At the end of loading it takes a snapshot with Clone. GetScript then compares the
 * current values with that snapshot and emits only the CREATE, ALTER, DROP or system stored
 * procedure calls needed, with a different syntax below server major version 9. Visibility and
 * editability of the property-grid entries are recomputed from the action type, accent sensitivity
 * and server version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
  /// <summary>
  /// Defines data for fulltext catalog wizard
  /// </summary>
  [RelatedPropertiesPair("CatalogActionBrowsable", "ObjectActionTypeItems")]
  internal sealed class FullTextCatalogProperties : BaseGlobalizedObject, ICloneable
  {
    #region fields

    private string _name;
    private string _fullPath;
    private string _owner;
    private string _fileGroup;
    private string _database;
    private string _populationStatus;
    /// <summary>
    /// Set by GetScript on each call and read later by GenerationScriptForColumn, which uses it to
    /// choose between a language's display name and its raw key.
    /// </summary>
    private bool _execute;
    private string _catalogSize;
    /// <summary>
    /// The list of EnumCatalogAction values offered for the Action property; the second constructor
    /// fills it with a different set depending on server version.
    /// </summary>
    private IList _ilstActionTypeItems;

    private ITrl _trl;

    private EnumCatalogAction _catalogAction;

    /// <summary>
    /// Cached merge of the schedules of the three population jobs; it is rebuilt lazily by the
    /// Schedules getter whenever needBuildSchedulesList is true.
    /// </summary>
    private List<FullTextCatalogScheduleProperties> _listOfSchedules = new List<FullTextCatalogScheduleProperties>();
    private Db.IConnection _connection;

    private FullTextCatalogJobProperties _jobFull;
    private FullTextCatalogJobProperties _jobOptimize;
    private FullTextCatalogJobProperties _jobIncremental;

    private string _lastPopulationDate;

    private EnumActionType _actionType;

    /// <summary>
    /// Snapshot of the loaded state, made by Clone at the end of the second constructor; every
    /// Check* method and the Is*Changed properties compare against it.
    /// </summary>
    private FullTextCatalogProperties _originalFullTextCatalogsProperties;
    /// <summary>
    /// Copies of the snapshot's assigned objects keyed by NameOwnerObject; it is refilled on every
    /// CopyAssignedObjectProperties call so its keys match the snapshot's AssignedObjectProperties
    /// list.
    /// </summary>
    private Hashtable _originalFullTextCatalogs;
    /// <summary>
    /// Current assigned objects keyed by NameOwnerObject; it is rebuilt at the start of each
    /// GetScriptForObject call.
    /// </summary>
    private Hashtable _newFullTextCatalogs;

    private bool _defaultCatalog;
    private EnumBoolTriplicate _sensitive;
    private ArrayList _eligibleObjectProperties;
    private ArrayList _assignedObjectProperties;

    private int _itemCount;
    private string _uniqueKeyCount;

    // To refresh schedules
    private bool needBuildSchedulesList = true;

    /// <summary>
    /// Filegroups of the database; they feed the FileGroup drop-down and are reloaded by
    /// RefreshGeneralPage.
    /// </summary>
    private List<FilegroupProperties> _allFileGroup;

    /// <summary>
    /// Static, so every instance shares it, and each run of the second constructor replaces it for
    /// all instances.
    /// </summary>
    private static Hashtable _languages;

    #endregion

    #region constructors

    /// <summary>
    /// Create-mode constructor, also used by Clone for the snapshot; it loads the filegroup list
    /// through the connection and sets defaults such as the PRIMARY filegroup and accent
    /// sensitivity True. It sets no snapshot, jobs, action items or languages.
    /// </summary>
    public FullTextCatalogProperties(ITrl trl)
    {
      _trl = trl;
      _connection = trl.Connection;
      _database = trl.Parser.Schema;
      _allFileGroup = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_connection, _database).Filegroups;
      _actionType = EnumActionType.Create;
      _name = string.Empty;
      _fullPath = string.Empty;
      _owner = string.Empty;
      _fileGroup = "PRIMARY";
      _defaultCatalog = false;
      _sensitive = EnumBoolTriplicate.True;
      _populationStatus = string.Empty;
      _catalogSize = string.Empty;
      _itemCount = int.MinValue;
      _uniqueKeyCount = string.Empty;
      _lastPopulationDate = string.Empty;
    }

    public FullTextCatalogProperties(EnumActionType actionType, FullTextCatalogTrl trl)
    {
      // The properties Trl is addressed by appending "/PROPERTIES" to the catalog Trl's location;
      // owner, default flag, sensitivity, filegroup, path and population statistics are all read
      // from it.
      FullTextCatalogPropertiesTrl propertiesTrl = new FullTextCatalogPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection);
      _trl = trl;
      _connection = trl.Connection;
      _database = trl.Parser.Schema;
      _actionType = actionType;
      _name = trl.Parser.DatabaseObject;
      // Owner, default flag, accent sensitivity and filegroup are read only on major version 9 and
      // later; below that, owner and filegroup become empty and sensitivity keeps its field
      // default.
      if (_connection.Version.Major >= 9)
      {
        _owner = propertiesTrl.Owner;
        _defaultCatalog = propertiesTrl.Default;
        // Any value other than true, including one that is not set, maps to
        // EnumBoolTriplicate.False.
        _sensitive = propertiesTrl.AccentSensitivity == true ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
        _fileGroup = propertiesTrl.FileGroup;
      }
      else
      {
        _owner = string.Empty;
        _fileGroup = string.Empty;
      }
      _fullPath = propertiesTrl.RootPath;
      // The raw population status is cast to EnumPopulationStatus and stored as its globalized
      // display name, so the grid shows text rather than a number.
      _populationStatus = DoeUtils.GetGlobalizedName((EnumPopulationStatus)propertiesTrl.PopulateStatus);
      _catalogSize = propertiesTrl.IndexSizeStr;
      _uniqueKeyCount = propertiesTrl.UniqueKeyCountStr;
      _itemCount = propertiesTrl.ItemCount;
      _allFileGroup = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_connection, _database).Filegroups;
      // Overwrites the shared static language table; GenerationScriptForColumn reads it on pre-9
      // servers when executing.
      _languages = FullTextCatalogLanguageListTrl.GetFullTextCatalogLanguageListTrl(trl).Languages;
      _lastPopulationDate = propertiesTrl.LastPopulationDateStr;
      _catalogAction = EnumCatalogAction.None;

      // The catalog actions offered depend on version: 9 and later get None, Optimize and Rebuild;
      // older servers get None, Rebuild and Repopulate. These match the cases GetScript handles
      // for each version.
      List<EnumCatalogAction> actionItems = new List<EnumCatalogAction>();
      actionItems.Add(EnumCatalogAction.None);
      if (_connection.Version.Major >= 9)
      {
        actionItems.Add(EnumCatalogAction.Optimize);
        actionItems.Add(EnumCatalogAction.Rebuild);
      }
      else
      {
        actionItems.Add(EnumCatalogAction.Rebuild);
        actionItems.Add(EnumCatalogAction.Repopulate);
      }
      _ilstActionTypeItems = actionItems;

      // Objects and jobs are loaded only in Alter mode; in any other mode the object lists and the
      // three jobs stay null.
      if (_actionType == EnumActionType.Alter)
      {
        _originalFullTextCatalogs = new Hashtable();
        _eligibleObjectProperties = new ArrayList();
        _assignedObjectProperties = new ArrayList();
        LoadObjectData(trl, _eligibleObjectProperties, _assignedObjectProperties);
        LoadScheduleData(trl);
      }
      // Must stay last: Clone deep-copies the assigned objects loaded just above and fills
      // _originalFullTextCatalogs, and it captures _catalogAction as None. Because of this, any
      // action the user picks later counts as changed.
      _originalFullTextCatalogsProperties = Clone() as FullTextCatalogProperties;
    }

    #endregion

    #region properties

    [Browsable(false)]
    internal List<FullTextCatalogScheduleProperties> Schedules
    {
      // The merged list is rebuilt only when the flag is set, in job order Full, Optimize,
      // Incremental, so edits made directly on a job's schedules show up only after AddSchedule or
      // RemoveSchedule raises the flag.
      get
      {
        if (needBuildSchedulesList)
        {
          needBuildSchedulesList = false;

          _listOfSchedules.Clear();
          if (_jobFull != null)
            _listOfSchedules.AddRange(_jobFull.Schedules);
          if (_jobOptimize != null)
            _listOfSchedules.AddRange(_jobOptimize.Schedules);
          if (_jobIncremental != null)
            _listOfSchedules.AddRange(_jobIncremental.Schedules);
        }
        return _listOfSchedules;
      }
    }

    [Browsable(false)]
    public ArrayList EligibleObjectProperties
    {
      get { return _eligibleObjectProperties; }
      set { _eligibleObjectProperties = value; }
    }

    [Browsable(false)]
    public ArrayList AssignedObjectProperties
    {
      get { return _assignedObjectProperties; }
      set { _assignedObjectProperties = value; }
    }

    /// <summary>
    ///  Gets or sets fulltext catalog action type.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList ObjectActionTypeItems
    {
      get { return _ilstActionTypeItems; }
      set
      {
        if (_ilstActionTypeItems != value)
          _ilstActionTypeItems = value;
      }
    }

    /// <summary>
    /// Gets or sets the fulltext catalog name.
    /// </summary>
    [Browsable(false)]
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Gets or sets the fulltext catalog filegroup
    /// </summary>
    [GlobalizedName("Filegroup")]
    [GlobalizedCategory("Properties")]
    [PropertyOrder(2)]
    public string FileGroupString
    {
      get { return _fileGroup; }
      // In Alter mode the assignment is silently ignored, so the filegroup of an existing catalog
      // cannot change; the FileGroup setter and Clone both route through here.
      set
      {
        if (_actionType != EnumActionType.Alter)
          _fileGroup = value;
      }
    }

    /// <summary>
    /// Gets or sets the fulltext catalog owner.
    /// </summary>
    [Browsable(false)]
    public string Owner
    {
      get { return _owner; }
      set { _owner = value; }
    }

    /// <summary>
    /// Gets or sets the fulltext catalog database name.
    /// </summary>
    [Browsable(false)]
    public string Database
    {
      get { return _database; }
      set { _database = value; }
    }

    /// <summary>
    /// Is Catalog Default or Not
    /// </summary>
    [GlobalizedName("Default catalog")]
    [GlobalizedCategory("Options")]
    [PropertyOrder(0)]
    [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(Doe.Common.Converters.BoolConverter))]
    public bool DefaultCatalog
    {
      get { return _defaultCatalog; }
      set { _defaultCatalog = value; }
    }

    [Browsable(false)]
    public EnumActionType ActionType
    {
      get { return _actionType; }
      set
      {
        if (_actionType != value)
          _actionType = value;
      }
    }

    [Browsable(false)]
    public EnumBoolTriplicate Sensitive
    {
      get { return _sensitive; }
      set
      {
        if (_sensitive != value)
          _sensitive = value;
      }
    }

    [Browsable(true)]
    [TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>))]
    [PropertyOrder(5)]
    [GlobalizedCategory("Options")]
    [GlobalizedName("Accent sensitivity")]
    public int EnumSensitive
    {
      // Integer view of Sensitive for the grid's enum converter; the setter casts any int to the
      // enum without range checks.
      get { return (int)Sensitive; }
      set
      {
        // Only a real change stores the value and calls OnPropertiesUpdated, so re-selecting the
        // same value raises no update.
        if ((int)Sensitive != value)
        {
          Sensitive = (EnumBoolTriplicate)value;
          OnPropertiesUpdated(this, null);
        }
      }
    }

    /// <summary>
    /// Folder-browse view of the catalog path; the getter builds a new EditorData on each read and
    /// passes the connection so the editor can browse.
    /// </summary>
    [PropertyOrder(0)]
    [GlobalizedName("Catalog location")]
    [Doe.Common.Editors.FileSystemBrowseEditor(EnumBrowseType.FoldersOnly)]
    [GlobalizedCategory("Properties")]
    [Editor(typeof(Doe.Common.Columns.FileSystemBrowseEditor), typeof(UITypeEditor))]
    public EditorData FullPath
    {
      // Cannot be readonly. Otherwise, it becomes expandable in the grid
      get { return new EditorData() { Connection = _connection, ObjectValue = _fullPath, ToStringValue = _fullPath}; }
      // ObjectValue is cast straight to string, so the editor must supply a string or null.
      set { Path = (string) value.ObjectValue;}
    }

    [Browsable(false)]
    public string Path
    {
      get { return _fullPath; }
      set { _fullPath = value; }
    }

    [GlobalizedCategory("Properties")]
    [PropertyOrder(5)]
    [GlobalizedName("Filegroup")]
    [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
    public EditorData FileGroup
    {
      // Builds a fresh drop-down each read, one EditorData per filegroup with the name as both
      // display and value. The current choice is taken from FileGroupString, and ObjectValue is
      // left null.
      get
      {
        EditorData res = new EditorData();
        res.ObjectValue = null;

        res.ValuesList = new ArrayList();
        foreach (FilegroupProperties file in _allFileGroup)
        {
          EditorData adc = new EditorData();
          adc.ToStringValue = file.Name;
          adc.ObjectValue = file.Name;
          res.ValuesList.Add(adc);
        }
        
        res.ToStringValue = FileGroupString;
        return res;
      }

      // Writes go through FileGroupString, so in Alter mode a selection is dropped.
      set
      {
        if (_fileGroup != value.ToStringValue)
          FileGroupString = value.ToStringValue;
      }
    }

    [PropertyOrder(12)]
    [GlobalizedName("Population status")]
    [GlobalizedCategory("Properties")]
    public string PopulationStatus
    {
      get { return _populationStatus; }
    }

    [GlobalizedName("Catalog size")]
    [PropertyOrder(15)]
    [GlobalizedCategory("Properties")]
    public string CatalogSize
    {
      get { return _catalogSize; }
    }

    /// <summary>
    /// Last population date of FullText Catalog
    /// </summary>
    [PropertyOrder(17)]
    [GlobalizedCategory("Properties")]
    [GlobalizedName("Last population date")]
    public string LastPopulationDate
    {
      get { return _lastPopulationDate; }
    }

    [GlobalizedCategory("Properties")]
    [PropertyOrder(18)]
    [GlobalizedName("Item count")]
    public int ItemCount
    {
      get { return _itemCount; }
      set { _itemCount = value; }
    }

    [GlobalizedName("Unique key count")]
    [PropertyOrder(20)]
    [GlobalizedCategory("Properties")]
    public string UniqueKeyCount
    {
      get { return _uniqueKeyCount; }
    }

    /// <summary>
    /// Gets or sets the catalog action
    /// </summary>
    [Browsable(false)]
    public EnumCatalogAction CatalogAction
    {
      get { return _catalogAction; }
      set
      {
        if (_catalogAction != value)
          _catalogAction = value;
      }
    }

    /// <summary>
    /// Integer view of CatalogAction for the grid; RefreshProperties.All makes the grid re-query
    /// the other properties after a change.
    /// </summary>
    [TypeConverter(typeof(EnumThrowIntConverter<EnumCatalogAction>))]
    [GlobalizedCategory("Catalog Action")]
    [RefreshProperties(RefreshProperties.All)]
    [PropertyOrder(25)]
    [GlobalizedName("Action")]
    public int CatalogActionBrowsable
    {
      get { return (int) CatalogAction; }
      set
      {
        // An int that names no EnumCatalogAction member is ignored, and the previous action is
        // kept.
        if (System.Enum.IsDefined(typeof (EnumCatalogAction), value))
        {
          EnumCatalogAction actionValue = (EnumCatalogAction) value;
          if (CatalogAction != actionValue)
            CatalogAction = actionValue;
        }
      }
    }

    /// <summary>
    /// Gets the trls of Job's Full, Incremental and Optimize methods
    /// </summary>
    [Browsable(false)]
    public TrlCollection JobTrls
    {
      // Collects the job Trls in the order Full, Incremental, Optimize, skipping jobs that were
      // never loaded (any mode other than Alter) and jobs without a Trl.
      get
      {
        TrlCollection jobTrls = new TrlCollection();
        if (_jobFull != null && _jobFull.JobTrl != null)
          jobTrls.Add(_jobFull.JobTrl);
        if (_jobIncremental != null && _jobIncremental.JobTrl != null)
          jobTrls.Add(_jobIncremental.JobTrl);
        if (_jobOptimize != null && _jobOptimize.JobTrl != null)
          jobTrls.Add(_jobOptimize.JobTrl);
        return jobTrls;
      }
    }

    /// <summary>
    /// Gets available languages as hashtable where key is assembly and value is language
    /// </summary>
    [Browsable(false)]
    public static Hashtable Languages
    {
      // Keys are the language identifiers held on columns; GenerationScriptForColumn looks up a
      // display name by key.
      get { return _languages; }
      set { _languages = value; }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Requires Alter mode, because only LoadScheduleData creates the three jobs; in create mode
    /// the matching job is null and the call throws. A population type outside the three cases
    /// changes nothing except raising the rebuild flag.
    /// </summary>
    internal void AddSchedule(ScheduleProperties newSchedule, EnumPopulationType populationType)
    {
      switch (populationType)
      {
        case EnumPopulationType.Full:
          _jobFull.AddSchedule(newSchedule);
          break;
        case EnumPopulationType.Incremental:
          _jobIncremental.AddSchedule(newSchedule);
          break;
        case EnumPopulationType.Optimize:
          _jobOptimize.AddSchedule(newSchedule);
          break;
      }
      // Marks the cached Schedules list stale so the next read re-merges the job schedules.
      needBuildSchedulesList = true;
    }

    /// <summary>
    /// Same preconditions as AddSchedule; the job is asked to remove the wrapped Schedule, not the
    /// wrapper passed in.
    /// </summary>
    internal void RemoveSchedule(FullTextCatalogScheduleProperties removedSchedule, EnumPopulationType populationType)
    {
      switch (populationType)
      {
        case EnumPopulationType.Full:
          _jobFull.RemoveSchedule(removedSchedule.Schedule);
          break;
        case EnumPopulationType.Incremental:
          _jobIncremental.RemoveSchedule(removedSchedule.Schedule);
          break;
        case EnumPopulationType.Optimize:
          _jobOptimize.RemoveSchedule(removedSchedule.Schedule);
          break;
      }
      needBuildSchedulesList = true;
    }

    /// <summary>
    /// Builds the whole script in three stages. First come the catalog-level statements, guarded by
    /// the condition below; then, in Alter mode only, the full-text index changes; then the job
    /// schedule scripts. The execute flag is kept in _execute for the column language lookup.
    /// </summary>
    public string GetScript(bool execute)
    {
      _execute = execute;

      StringBuilder script = new StringBuilder();

      // Major version 10 and later omit ON FILEGROUP from CREATE FULLTEXT CATALOG.
      bool _isSql2008Server = _connection.Version.Major >= 10;

      // The catalog block is entered in three cases: for any action type other than Alter; for
      // Alter on version 9 and later when the catalog became default, or its action, owner or
      // sensitivity changed; and for Alter below 9 only when the action changed. For example, an
      // Alter on version 8 where only the owner changed skips this block and emits only index and
      // schedule scripts. The operators are non-short-circuit, so every Check* method runs.
      if ((_actionType == EnumActionType.Alter & (CheckDefaultCatalog() || CheckChangedCatalogAction() || CheckChangedOwner() ||CheckChangedSensitive()))&_connection.Version.Major >= 9
          ||(_actionType == EnumActionType.Alter & CheckChangedCatalogAction() & _connection.Version.Major <9)
          || _actionType != EnumActionType.Alter)
      {
        // The USE line written here keeps AddGenerationScript from writing a second one, because
        // that method adds USE only to an empty script.
        if (ScriptOptions.UseStatementEnabled)
        {
          script.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_database));
          script.AppendLine();
          ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        // Create path; the existence guard, if enabled, prefixes only the next statement.
        if (_actionType != EnumActionType.Alter)
        {
          if(ScriptOptions.CheckForExistenceEnabled)
            script.AppendLine("IF NOT EXISTS " + ScriptUtils.GetIfExistsClause(_trl));

          if (_connection.Version.Major >= 9)
          {
            script.AppendFormat("CREATE FULLTEXT CATALOG {0} ", DoeUtils.EncloseInSquareBrackets(_name));
            // On version 9 with filegroup "PRIMARY" this gives, for example, CREATE FULLTEXT
            // CATALOG [Docs] ON FILEGROUP [PRIMARY], followed by the optional clauses, each on its
            // own line.
            if (!_isSql2008Server)
              script.AppendFormat("ON FILEGROUP {0}", DoeUtils.EncloseInSquareBrackets(_fileGroup));
            if (!string.IsNullOrEmpty(_fullPath))
              script.AppendFormat("\nIN PATH {0}", DoeUtils.EncloseInScriptString(_fullPath));
            // Any sensitivity value other than True produces OFF.
            script.AppendFormat("\nWITH ACCENT_SENSITIVITY = {0}", _sensitive == EnumBoolTriplicate.True ? "ON" : "OFF");

            if (_defaultCatalog)
              script.Append("\nAS DEFAULT");
            // AUTHORIZATION is added only for a non-empty owner; the create-mode default is empty.
            if (!string.IsNullOrEmpty(_owner))
              script.AppendFormat("\nAUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(_owner));
            script.AppendLine(";");
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
          }
          else
          {
            // Below version 9 a catalog is created through sp_fulltext_catalog with only its name
            // and an optional path; owner, default, sensitivity and filegroup are not scripted.
            script.AppendFormat("EXEC dbo.sp_fulltext_catalog @ftcat={0}, @action=N'create'", DoeUtils.EncloseInScriptString(_name));
            if (!string.IsNullOrEmpty(_fullPath))
              script.AppendFormat(", @path={0}", DoeUtils.EncloseInScriptString(_fullPath));
            script.AppendLine(";");
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
          }
        }

        // In Alter mode each change gets its own statement and go command, in a fixed order:
        // sensitivity rebuild, catalog action, owner, default.
        if (_actionType == EnumActionType.Alter)
        {
          string action;
          if (_connection.Version.Major >= 9)
          {
            // Changing accent sensitivity is scripted as a REBUILD WITH ACCENT_SENSITIVITY, the
            // same option the create path sets.
            if (CheckChangedSensitive())
            {
              script.AppendFormat("ALTER FULLTEXT CATALOG {0} REBUILD WITH ACCENT_SENSITIVITY = {1}", DoeUtils.EncloseInSquareBrackets(_name), _sensitive == EnumBoolTriplicate.True ? "ON" : "OFF");
              ScriptUtils.AppendGoCommand(script, ScriptOptions);
            }
            // A changed catalog action is scripted only while sensitivity is True, which matches
            // CalculateEditable locking the Action property on version 9 and later otherwise.
            // Optimize becomes REORGANIZE and Rebuild becomes REBUILD; None adds no statement but
            // still appends a go command.
            if (_sensitive == EnumBoolTriplicate.True && CheckChangedCatalogAction())
            {
              switch (_catalogAction)
              {
                case EnumCatalogAction.Optimize:
                  script.AppendFormat("ALTER FULLTEXT CATALOG {0} REORGANIZE",
                                       DoeUtils.EncloseInSquareBrackets(_name));
                  break;
                case EnumCatalogAction.Rebuild:
                  script.AppendFormat("ALTER FULLTEXT CATALOG {0} REBUILD",
                                       DoeUtils.EncloseInSquareBrackets(_name));
                  break;
              }
              ScriptUtils.AppendGoCommand(script, ScriptOptions);
            }
            // The snapshot's owner is compared with ordinal string equality, so a case-only change
            // also produces ALTER AUTHORIZATION.
            if (CheckChangedOwner())
            {
              script.AppendFormat("ALTER AUTHORIZATION ON FULLTEXT CATALOG::{0} TO {1}",
                                    DoeUtils.EncloseInSquareBrackets(_name),
                                    DoeUtils.EncloseInSquareBrackets(_owner));
              ScriptUtils.AppendGoCommand(script, ScriptOptions);
            }

            // Only making the catalog default is scripted; CheckDefaultCatalog also returns false
            // in Alter mode when the flag was cleared.
            if (CheckDefaultCatalog() && _defaultCatalog)
            {
              script.AppendFormat("ALTER FULLTEXT CATALOG {0} AS DEFAULT",
                                  DoeUtils.EncloseInSquareBrackets(_name));
              ScriptUtils.AppendGoCommand(script, ScriptOptions);
            }
          }
          else
            if (CheckChangedCatalogAction())
            {
              // Below version 9 the action maps to sp_fulltext_catalog: Rebuild becomes 'rebuild'
              // and Repopulate becomes 'start_full'.
              action = string.Empty;
              switch (_catalogAction)
              {
                case EnumCatalogAction.Rebuild:
                  action = "rebuild";
                  break;
                case EnumCatalogAction.Repopulate:
                  action = "start_full";
                  break;
              }
              script.AppendFormat("EXEC dbo.sp_fulltext_catalog @ftcat= {0}, @action = {1}",
                                  DoeUtils.EncloseInScriptString(_name),
                                  DoeUtils.EncloseInScriptString(action));
              ScriptUtils.AppendGoCommand(script, ScriptOptions);
            }
        }
      }
      // Index and schedule scripts are appended in Alter mode even when the catalog block above
      // was skipped, so the result can contain only these parts.
      if (_actionType == EnumActionType.Alter)
      {
        GetScriptForObject(script);
        GetScriptForSchedule(script);
      }

      return script.ToString();
    }

    /// <summary>
    /// Returns true when two merged schedules share both name and population type. For example,
    /// with [A/Full, B/Full, A/Full], i=0 counts itself at j=0 and a match at j=2, so count reaches
    /// 2. Both indexes are then pushed to Count to leave both loops, and the method returns true.
    /// Without duplicates, each row counts only itself, and the last count stays 1.
    /// </summary>
    public bool CheckForErrorsForSchedulePage()
    {
      int count = 0;
      if(Schedules == null)
        return false;
      for (int i = 0; i < Schedules.Count; i++)
      {
        count = 0;
        for (int j = 0; j < Schedules.Count; j++)
        {
          if (Schedules[i].Name.Equals(Schedules[j].Name) &&
            Schedules[i].Name.Equals(Schedules[j].Name) &
                Schedules[i].PopulationType == Schedules[j].PopulationType)
          {
            count++;
            if(count>1)
              i= j = Schedules.Count;              
          }
        }
      }
      if (count > 1)
        return true;
      return false;
    }

    /// <summary>
    /// Reloads the filegroup list from the database, so the FileGroup drop-down reflects filegroups
    /// added since loading.
    /// </summary>
    public void RefreshGeneralPage()
    {
      DatabaseFilegroupsTrl databaseFileGroupsTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_connection, _database);
      _allFileGroup = new List<FilegroupProperties>();
      _allFileGroup = databaseFileGroupsTrl.Filegroups;
    }

    /// <summary>
    /// Re-reads the tables and views from the database and merges them with the lists the user has
    /// been editing. The result comes back through the two ref parameters, and the fresh database
    /// state becomes the new snapshot for later comparisons.
    /// </summary>
    public void RefreshObjectPage(FullTextCatalogTrl trl, ArrayList resultListEligibleObject, ArrayList resultListAssignedObject, ref ArrayList returnEligibleObject, ref ArrayList returnAssignedObject)
    {
      //To fill the current properties
      ArrayList eligibleObjectProperties = new ArrayList();
      ArrayList assignedObjectProperties = new ArrayList();

      // The freshly loaded assigned list replaces both the working list and, through
      // CopyAssignedObjectProperties, the snapshot and _originalFullTextCatalogs, so GetScript
      // then diffs against the current database.
      LoadObjectData(trl, eligibleObjectProperties, assignedObjectProperties);
      //End
      _assignedObjectProperties = assignedObjectProperties;
      _eligibleObjectProperties = eligibleObjectProperties;
      //To save old assign objects
      _originalFullTextCatalogsProperties.AssignedObjectProperties = CopyAssignedObjectProperties();
      //End

      ArrayList resultListAssignedRefresh = new ArrayList();
      // Each user-assigned object that still exists in the database, whether assigned or eligible
      // there, is kept. Objects that no longer exist are dropped from the result.
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in resultListAssignedObject)
      {
        FullTextCatalogObjectProperties CurrentInfoObjectAssign = GetInfoObject(fullTextCatalogObject.NameOwnerObject, assignedObjectProperties);
        FullTextCatalogObjectProperties CurrentInfoObjectEligible = GetInfoObject(fullTextCatalogObject.NameOwnerObject, eligibleObjectProperties);
        if (CurrentInfoObjectAssign != null || CurrentInfoObjectEligible != null)
        {
          FullTextCatalogObjectProperties newInfo = new FullTextCatalogObjectProperties();
          if (CurrentInfoObjectAssign != null)
            newInfo = CurrentInfoObjectAssign;
          else
            newInfo = CurrentInfoObjectEligible;

          // The user's entry is updated in place: its key index choice and index list are
          // overwritten by the database values.
          fullTextCatalogObject.CurrentUniqueIndex = newInfo.CurrentUniqueIndex;
          fullTextCatalogObject.UniqueIndex = newInfo.UniqueIndex;

          List<EligibleColumnsProperies> _newEigibleColumns = new List<EligibleColumnsProperies>();
          foreach (EligibleColumnsProperies NewColumnsProperties in newInfo.EigibleColumns)
          {
            // Columns follow the database list, but where a column of the same name exists in the
            // user's entry, its indexed flag, language and type column are carried onto the
            // database column object.
            EligibleColumnsProperies CurrentColumnsProperties = GetInfoColumn(NewColumnsProperties.AvailableColumns, fullTextCatalogObject.EigibleColumns);
            if (CurrentColumnsProperties != null)
            {
              NewColumnsProperties.AvailableColumns = CurrentColumnsProperties.AvailableColumns;
              NewColumnsProperties.FullTextIndexed = CurrentColumnsProperties.FullTextIndexed;
              NewColumnsProperties.Language = CurrentColumnsProperties.Language;
              NewColumnsProperties.DataType = CurrentColumnsProperties.DataType;
            }
            _newEigibleColumns.Add(NewColumnsProperties);            
          }
          fullTextCatalogObject.EigibleColumns = _newEigibleColumns;
          resultListAssignedRefresh.Add(fullTextCatalogObject);
        }
      }

      // Objects assigned in the database that appear in neither of the user's lists are added to
      // the assigned result.
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in assignedObjectProperties)
      {
        if (!ContainsObject(fullTextCatalogObject.NameOwnerObject, resultListAssignedObject) & !ContainsObject(fullTextCatalogObject.NameOwnerObject, resultListEligibleObject))
        {
          resultListAssignedRefresh.Add(fullTextCatalogObject);
        }
      }

      ArrayList resultListEligibleRefresh = new ArrayList();
      // The eligible result is the database's eligible list minus anything already in the merged
      // assigned result; the user's own eligible list is not carried over.
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in eligibleObjectProperties)
      {
        FullTextCatalogObjectProperties CurrentInfoObjectAssign = GetInfoObject(fullTextCatalogObject.NameOwnerObject, resultListAssignedRefresh);
        if (CurrentInfoObjectAssign == null)
          resultListEligibleRefresh.Add(fullTextCatalogObject);
      }

      returnAssignedObject = resultListAssignedRefresh;
      returnEligibleObject = resultListEligibleRefresh;
    }

    public void RefreshShedulePage(FullTextCatalogTrl trl, List<FullTextCatalogScheduleProperties> Result)
    {
    }

    #endregion

    #region private methods

    /// <summary>
    /// Linear search with ordinal string equality on NameOwnerObject; it returns on the first
    /// match.
    /// </summary>
    private bool ContainsObject(string objectName, ArrayList listObjects)
    {
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in listObjects)
        if (objectName == fullTextCatalogObject.NameOwnerObject)
          return true;
      return false;
    }

    /// <summary>
    /// Same search as ContainsObject but returns the first matching object, or null if none.
    /// </summary>
    private FullTextCatalogObjectProperties GetInfoObject(string objectName, ArrayList listObjects)
    {
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in listObjects)
        if (objectName == fullTextCatalogObject.NameOwnerObject)
          return fullTextCatalogObject;
      return null;
    }

    /// <summary>
    /// Matches on the AvailableColumns name only; returns the first hit or null.
    /// </summary>
    private EligibleColumnsProperies GetInfoColumn(string objectName, List<EligibleColumnsProperies> listColumns)
    {
      foreach (EligibleColumnsProperies listColumn in listColumns)
        if (objectName == listColumn.AvailableColumns)
          return listColumn;
      return null;
    }

    /// <summary>
    /// Fills the two lists passed in from the database. Each table, and each view on version 9 and
    /// later, gets its unique indexes, a default key index and its eligible columns, then goes to
    /// the assigned list or the eligible list. The same object instances are kept in the lists, so
    /// later edits change them directly.
    /// </summary>
    private void LoadObjectData(FullTextCatalogTrl trl, ArrayList eligibleObjectProperties, ArrayList assignedObjectProperties)
    {
      FullTextCatalogTableListTrl trlTables = FullTextCatalogTableListTrl.GetFullTextCatalogTableListTrl(trl);
      FullTextCatalogTableUniqueIndexListTrl trlTablesUniqueIndex = FullTextCatalogTableUniqueIndexListTrl.GetFullTextCatalogTableUniqueIndexListTrl(trl);
      List<FullTextCatalogUniqueIndex> uniqueIndexListTables = trlTablesUniqueIndex.ListUniqueIndex;
      FullTextCatalogTableEligibleColumnsListTrl trlTablesEligibleColumns = FullTextCatalogTableEligibleColumnsListTrl.GetFullTextCatalogEligibleColumnsListTrl(trl);
      List<EligibleColumnsProperies> eligibleColumnsListTables = trlTablesEligibleColumns.ListEligibleColumns;

      //Tables
      foreach (FullTextCatalogObjectProperties TableProperties in trlTables.ListTables)
      {
        // Unique indexes are matched to the table by both name and owner; the non-short-circuit &
        // has the same result as && here.
        foreach (FullTextCatalogUniqueIndex _uniqueIndex in uniqueIndexListTables)
        {
          if (_uniqueIndex.ObjectName == TableProperties.Name &
              _uniqueIndex.ObjectOwner == TableProperties.Owner)
          {
            TableProperties.UniqueIndex.Add(_uniqueIndex.Index);
          }
        }
        // This takes the first unique index as the key when none is set; the tables query lists only
        // tables that have an eligible one.
        if (string.IsNullOrEmpty(TableProperties.CurrentUniqueIndex))
          TableProperties.CurrentUniqueIndex = TableProperties.UniqueIndex[0];
        // show becomes true if any matched column is already full-text indexed, and it drives
        // ShowIsEnabled below.
        bool show = false;
        foreach (EligibleColumnsProperies columnsProperies in eligibleColumnsListTables)
        {
          if (columnsProperies.ObjectName == TableProperties.Name &
              columnsProperies.ObjectOwner == TableProperties.Owner)
          {
            if (columnsProperies.FullTextIndexed)
              show = true;
            TableProperties.EigibleColumns.Add(columnsProperies);
          }
        }
        // IsEnabled is saved and restored around ShowIsEnabled, which also sets IsEnabled, so the
        // loaded state is kept. The view loop does the same.
        bool boolTemp = TableProperties.IsEnabled;
        TableProperties.ShowIsEnabled = show;
        TableProperties.IsEnabled = boolTemp;
        // An object counts as assigned only when it is in a full-text catalog and that catalog's
        // name equals this catalog's name; every other object is eligible.
        if (_name == TableProperties.CatalogName & TableProperties.IsHaveFullTextCatalog)
        {
          assignedObjectProperties.Add(TableProperties);
        }
        else
        {
          eligibleObjectProperties.Add(TableProperties);
        }
      }

      //Views
      if (_connection.Version.Major >= 9)
      {
        // Views follow the same steps as tables, using the view-specific Trl lists.
        FullTextCatalogViewsListTrl trlViews = FullTextCatalogViewsListTrl.GetFullTextCatalogViewsListTrl(trl);
        FullTextCatalogViewUniqueIndexListTrl trlViewsUniqueIndex = FullTextCatalogViewUniqueIndexListTrl.GetFullTextCatalogViewUniqueIndexListTrl(trl);
        List<FullTextCatalogUniqueIndex> uniqueIndexListViews = trlViewsUniqueIndex.ListUniqueIndex;
        FullTextCatalogViewEligibleColumnsListTrl trlViewsEligibleColumns = FullTextCatalogViewEligibleColumnsListTrl.GetFullTextCatalogViewEligibleColumnsListTrl(trl);
        List<EligibleColumnsProperies> elibibleColumnsListViews = trlViewsEligibleColumns.ListEligibleColumns;
        foreach (FullTextCatalogObjectProperties ViewProperties in trlViews.ListViews)
        {
          foreach (FullTextCatalogUniqueIndex _uniqueIndex in uniqueIndexListViews)
          {
            if (_uniqueIndex.ObjectName == ViewProperties.Name &
                _uniqueIndex.ObjectOwner == ViewProperties.Owner)
            {
              ViewProperties.UniqueIndex.Add(_uniqueIndex.Index);
            }
          }
          if (string.IsNullOrEmpty(ViewProperties.CurrentUniqueIndex))
            ViewProperties.CurrentUniqueIndex = ViewProperties.UniqueIndex[0];
          bool show = false;
          foreach (EligibleColumnsProperies columnsProperies in elibibleColumnsListViews)
          {
            if (columnsProperies.ObjectName == ViewProperties.Name &
                columnsProperies.ObjectOwner == ViewProperties.Owner)
            {
              if (columnsProperies.FullTextIndexed)
                show = true;
              ViewProperties.EigibleColumns.Add(columnsProperies);
            }
          }
          bool boolTemp = ViewProperties.IsEnabled;
          ViewProperties.ShowIsEnabled = show;
          ViewProperties.IsEnabled = boolTemp;

          if (_name == ViewProperties.CatalogName & ViewProperties.IsHaveFullTextCatalog)
          {
            assignedObjectProperties.Add(ViewProperties);
          }
          else
          {
            eligibleObjectProperties.Add(ViewProperties);
          }
        }
      }
    }

    /// <summary>
    /// Creates one job model per population type for this database and catalog name; AddSchedule,
    /// RemoveSchedule, Schedules and GetScriptForSchedule all depend on these.
    /// </summary>
    private void LoadScheduleData(FullTextCatalogTrl trl)
    {
      _jobFull = new FullTextCatalogJobProperties(_trl, EnumPopulationType.Full, Database, Name);
      _jobOptimize = new FullTextCatalogJobProperties(_trl, EnumPopulationType.Optimize, Database, Name);
      _jobIncremental = new FullTextCatalogJobProperties(_trl, EnumPopulationType.Incremental, Database, Name);
    }
    /// <summary>
    /// The method adds generation script from one FullTextCatalogJobProperties to current script
    /// </summary>
    /// <param name="prop">FullTextCatalogJobProperties with information about Job</param>
    /// <returns>Returns present script</returns>
    private StringBuilder ScriptJobProperties(FullTextCatalogJobProperties prop)
    {
      StringBuilder script = new StringBuilder();
      // A job with no schedules gets a drop script only if it already exists (its ActionType is
      // Alter); otherwise it yields an empty script. A job with schedules always gets its
      // generated script.
      if (prop.Schedules.Count == 0)
      {
        if (prop.ActionType == EnumActionType.Alter)
        {
          script.Append(prop.GenerateDropScript());
        }
      }
      else
      {
        script.Append(prop.GenerateScript());
      }
      return script;
    }

    /// <summary>
    /// Appends each job's script on its own line in the order Full, Incremental, Optimize, skipping
    /// empty ones; it runs only in Alter mode, where all three jobs exist.
    /// </summary>
    private void GetScriptForSchedule(StringBuilder script)
    {
      string someScript = string.Empty;
      // Listing the jobs this way assumes LoadScheduleData has run, since a null job would throw
      // in ScriptJobProperties.
      List<FullTextCatalogJobProperties> jobsScript = new List<FullTextCatalogJobProperties>() {_jobFull, _jobIncremental, _jobOptimize};
      foreach (FullTextCatalogJobProperties job in jobsScript)
      {
        someScript = ScriptJobProperties(job).ToString();
        if(someScript.Length>0)
          script.AppendLine(someScript);
      }
    }

    /// <summary>
    /// Diffs the snapshot's assigned objects against the current ones and writes full-text index
    /// statements into two buffers. All first-part statements (drops, creates, enables, pre-9
    /// tracking calls and columns of new indexes) are emitted before all second-part statements
    /// (tracking modes, column changes of existing indexes and enable/disable).
    /// </summary>
    private void GetScriptForObject(StringBuilder script)
    {
      // Hashtable.Add throws on a duplicate key, so two assigned objects with the same
      // NameOwnerObject make script generation fail.
      _newFullTextCatalogs = new Hashtable();
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in _assignedObjectProperties)
        _newFullTextCatalogs.Add(fullTextCatalogObject.NameOwnerObject, fullTextCatalogObject);

      // Two buffers keep every first-part statement ahead of every second-part one, whatever
      // object order the loops see.
      StringBuilder generationForFirstPart = new StringBuilder();
      StringBuilder generationForSecondPart = new StringBuilder();

      // Each snapshot object is either dropped, if no longer assigned, or compared field by field
      // with its current counterpart.
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in _originalFullTextCatalogsProperties.AssignedObjectProperties)
      {
        // A snapshot object missing from the current assignment gets its full-text index dropped:
        // DROP FULLTEXT INDEX on version 9 and later, sp_fulltext_table 'drop' below that.
        if (_newFullTextCatalogs[fullTextCatalogObject.NameOwnerObject] == null)
        {
          if (_connection.Version.Major >= 9)
          {
            generationForFirstPart.AppendFormat("DROP FULLTEXT INDEX ON {0}.{1}",
                                                DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Owner),
                                                DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Name));
            ScriptUtils.AppendGoCommand(generationForFirstPart, ScriptOptions);
          }
          else
          {
            generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, "drop"));
          }
        }
        else
        {
          FullTextCatalogObjectProperties newProperties = _newFullTextCatalogs[fullTextCatalogObject.NameOwnerObject] as FullTextCatalogObjectProperties;
          if (newProperties != null)
          {
            // A tracking change first forces an ENABLE in the first part. It also sets the
            // snapshot's IsEnabled to true, so the enable check further down emits DISABLE when
            // the new state is disabled. For example, a snapshot that is disabled and Manual,
            // changed to disabled and Automatic, gives: ENABLE, then SET CHANGE_TRACKING AUTO,
            // then DISABLE.
            if ((fullTextCatalogObject.TrackChanges != newProperties.TrackChanges
                 || fullTextCatalogObject.IsEnabled != newProperties.IsEnabled))
            {
              if (fullTextCatalogObject.TrackChanges != newProperties.TrackChanges)
              {
                // This mutates the snapshot itself, so a later GetScript call compares against the
                // modified IsEnabled.
                fullTextCatalogObject.IsEnabled = true;
                if (_connection.Version.Major >= 9)
                {
                  generationForFirstPart.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} ENABLE",
                                                       DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Owner),
                                                       DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Name));
                  ScriptUtils.AppendGoCommand(generationForFirstPart, ScriptOptions);
                }
                else
                {
                  generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, "activate"));
                }
                if (_connection.Version.Major >= 9)
                {
                  generationForSecondPart.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} SET CHANGE_TRACKING {2}",
                                                       DoeUtils.EncloseInSquareBrackets(newProperties.Owner),
                                                       DoeUtils.EncloseInSquareBrackets(newProperties.Name),
                                                       (newProperties.TrackChanges == EnumTrackChanges.Automatic ? "AUTO" : (newProperties.TrackChanges == EnumTrackChanges.Manual ? "MANUAL" : "OFF")));
                  ScriptUtils.AppendGoCommand(generationForSecondPart, ScriptOptions);
                }
                else
                {
                  // Pre-9 tracking moves are chosen by old and new mode. From DoNotTrackChange,
                  // tracking is started, and background updating is also started if the new mode
                  // is Automatic. From Manual, the result is start_background_updateindex for
                  // Automatic and stop_change_tracking otherwise. From Automatic, the result is
                  // stop_background_updateindex for Manual and stop_change_tracking otherwise.
                  switch (fullTextCatalogObject.TrackChanges)
                  {
                    case EnumTrackChanges.DoNotTrackChange:
                      {
                        generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "start_change_tracking"));
                        if (newProperties.TrackChanges == EnumTrackChanges.Automatic)
                        {
                          generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "start_background_updateindex"));
                        }
                        break;
                      }
                    case EnumTrackChanges.Manual:
                      {
                        if (newProperties.TrackChanges == EnumTrackChanges.Automatic)
                        {
                          generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "start_background_updateindex"));
                        }
                        else
                        {
                          generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "stop_change_tracking"));
                        }
                        break;
                      }
                    case EnumTrackChanges.Automatic:
                      {
                        if (newProperties.TrackChanges == EnumTrackChanges.Manual)
                        {
                          generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "stop_background_updateindex"));
                        }
                        else
                        {
                          generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(newProperties.Owner, newProperties.Name), string.Empty, string.Empty, "stop_change_tracking"));
                        }
                        break;
                      }
                  }
                }
              }
            }
            // Each snapshot column must still exist by name in the current object;
            // SearchColumnsProperies returns null otherwise, and reading its fields then throws.
            foreach (EligibleColumnsProperies oldColumnsProperies in fullTextCatalogObject.EigibleColumns)
            {
              // Lookup is by AvailableColumns name with ordinal comparison.
              EligibleColumnsProperies newColumnsProperies = SearchColumnsProperies(oldColumnsProperies.AvailableColumns, newProperties.EigibleColumns);

              if (oldColumnsProperies.FullTextIndexed != newColumnsProperies.FullTextIndexed
                  || oldColumnsProperies.Language != newColumnsProperies.Language
                  || oldColumnsProperies.DataType != newColumnsProperies.DataType)
              {
                bool tospecial = false;
                // A flipped indexed flag becomes one statement: DROP when the column is no longer
                // indexed, ADD with its language and type column when it is now indexed.
                if (oldColumnsProperies.FullTextIndexed != newColumnsProperies.FullTextIndexed)
                {

                  generationForSecondPart.Append(GenerationScriptForColumn(newColumnsProperies, !newColumnsProperies.FullTextIndexed, newColumnsProperies.Language, fullTextCatalogObject.Owner, fullTextCatalogObject.Name, newColumnsProperies.DataType));
                  tospecial = true;
                }
                // With the flag unchanged, a new type column or language is applied by dropping
                // and re-adding the column, and only if it is indexed. For example, an indexed
                // column whose language changed from L1 to L2 gives DROP of the column, then ADD
                // of the column with LANGUAGE L2.
                if (!tospecial)
                  if (oldColumnsProperies.DataType != newColumnsProperies.DataType
                      ||
                      (oldColumnsProperies.Language != newColumnsProperies.Language &
                       oldColumnsProperies.FullTextIndexed == newColumnsProperies.FullTextIndexed)
                    )
                  {
                    // A non-indexed column with a changed language or type produces no statement.
                    if (newColumnsProperies.FullTextIndexed)
                    {
                      generationForSecondPart.Append(GenerationScriptForColumn(newColumnsProperies,
                                                                               true, string.Empty,
                                                                               fullTextCatalogObject.Owner,
                                                                               fullTextCatalogObject.Name,
                                                                               string.Empty));
                      generationForSecondPart.Append(GenerationScriptForColumn(newColumnsProperies,
                                                                               false,
                                                                               newColumnsProperies.Language,
                                                                               fullTextCatalogObject.Owner,
                                                                               fullTextCatalogObject.Name,
                                                                               newColumnsProperies.DataType));
                    }
                  }
              }
            }

            // Compares against the snapshot's IsEnabled, which the tracking branch above may have
            // set to true.
            if (fullTextCatalogObject.IsEnabled != newProperties.IsEnabled)
            {
              if (_connection.Version.Major >= 9)
              {
                generationForSecondPart.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} {2}",
                                                     DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Owner),
                                                     DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Name),
                                                     (newProperties.IsEnabled ? "ENABLE" : "DISABLE"));
                ScriptUtils.AppendGoCommand(generationForSecondPart, ScriptOptions);
              }
              else
              {
                generationForSecondPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, newProperties.IsEnabled ? "activate" : "deactivate"));
              }
            }
          }
        }
      }

      // Objects not in the snapshot table are new assignments and get a full-text index created on
      // this catalog.
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in _assignedObjectProperties)
      {
        // _originalFullTextCatalogs is filled by the same CopyAssignedObjectProperties call that
        // built the snapshot list, so these two views of the original state agree.
        if (_originalFullTextCatalogs[fullTextCatalogObject.NameOwnerObject] == null)
        {
          if (_connection.Version.Major >= 9)
          {
            // The tracking mode maps Automatic to AUTO and Manual to MANUAL, and every other value
            // to OFF. The key index is the object's CurrentUniqueIndex, which LoadObjectData
            // defaults to the first unique index found.
            generationForFirstPart.AppendFormat("CREATE FULLTEXT INDEX ON {0}.{1} KEY INDEX {2} ON {3} WITH CHANGE_TRACKING {4}",
                                            DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Owner),
                                            DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Name),
                                            DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.CurrentUniqueIndex),
                                            DoeUtils.EncloseInSquareBrackets(_name),
                                            (fullTextCatalogObject.TrackChanges == EnumTrackChanges.Automatic ? "AUTO" : (fullTextCatalogObject.TrackChanges == EnumTrackChanges.Manual ? "MANUAL" : "OFF")));
            ScriptUtils.AppendGoCommand(generationForFirstPart, ScriptOptions);
            generationForSecondPart.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} {2}",
                                                DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Owner),
                                                DoeUtils.EncloseInSquareBrackets(fullTextCatalogObject.Name),
                                                (fullTextCatalogObject.IsEnabled ? "ENABLE" : "DISABLE"));
            ScriptUtils.AppendGoCommand(generationForSecondPart, ScriptOptions);
          }
          else
          {
            // Pre-9 creation passes the quoted key index and catalog name; enable state goes to
            // the second part.
            generationForFirstPart.AppendFormat(
              GenerationScriptForSql2000Object(
                GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name),
                DoeUtils.EncloseInScriptString(fullTextCatalogObject.CurrentUniqueIndex),
                DoeUtils.EncloseInScriptString(_name),
                "create"));

            generationForSecondPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, (fullTextCatalogObject.IsEnabled ? "activate" : "deactivate")));

            // Pre-9 change tracking is started only for an enabled index with tracking, plus
            // background updating for Automatic.
            if (fullTextCatalogObject.IsEnabled && fullTextCatalogObject.TrackChanges != EnumTrackChanges.DoNotTrackChange)
            {
              generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, "start_change_tracking"));
              if (fullTextCatalogObject.TrackChanges == EnumTrackChanges.Automatic)
              {
                generationForFirstPart.AppendFormat(GenerationScriptForSql2000Object(GenerationNameForObject(fullTextCatalogObject.Owner, fullTextCatalogObject.Name), string.Empty, string.Empty, "start_background_updateindex"));
              }
            }
          }

          // Only columns flagged as indexed are added to a new index, each with its language and
          // type column.
          foreach (EligibleColumnsProperies newColumnsProperies in fullTextCatalogObject.EigibleColumns)
          {
            if (newColumnsProperies.FullTextIndexed)
              generationForFirstPart.Append(GenerationScriptForColumn(
                newColumnsProperies, false, newColumnsProperies.Language,
                fullTextCatalogObject.Owner, fullTextCatalogObject.Name, newColumnsProperies.DataType));
          }
        }
      }
      // The first part is appended before the second; AddGenerationScript adds a USE header only
      // if the script is still empty at that point.
      AddGenerationScript(script, generationForFirstPart, _database);
      AddGenerationScript(script, generationForSecondPart, _database);
    }

    private string GenerationScriptForSql2000Object(string nameObject, string keyName, string ftcatName, string action)
    {
      StringBuilder script = new StringBuilder();
      // nameObject is expected already quoted, as produced by GenerationNameForObject.
      script.AppendFormat("EXEC dbo.sp_fulltext_table @tabname={0}", nameObject);

      if (!string.IsNullOrEmpty(action))
        script.AppendFormat(", @action=N'{0}'", action);
      if(!string.IsNullOrEmpty(keyName))
        script.AppendFormat(", @keyname={0}", keyName);
      if(!string.IsNullOrEmpty(keyName))
        script.AppendFormat(", @ftcat={0}", ftcatName);
      ScriptUtils.AppendGoCommand(script,ScriptOptions);
      return script.ToString();    
    }

    /// <summary>
    /// Returns a quoted, bracketed name. For owner dbo and name Docs, it is "[dbo].[Docs]" wrapped
    /// by EncloseInScriptString; without an owner, only the bracketed name is wrapped. An empty
    /// name gives an empty string, whether or not there is an owner.
    /// </summary>
    private string GenerationNameForObject(string owner, string name)
    {
      if (string.IsNullOrEmpty(owner) & string.IsNullOrEmpty(name))
        return (string.Empty);
      if (string.IsNullOrEmpty(owner) & !string.IsNullOrEmpty(name))
        return DoeUtils.EncloseInScriptString(DoeUtils.EncloseInSquareBrackets(name));
      if (!string.IsNullOrEmpty(owner) & !string.IsNullOrEmpty(name))
      {
        string formatString = "{0}.{1}";
        string ownerName = DoeUtils.EncloseInSquareBrackets(owner);
        string objName = string.Format(formatString, ownerName, DoeUtils.EncloseInSquareBrackets(name));
        return DoeUtils.EncloseInScriptString(objName);
      }
      return string.Empty;
    }

    /// <summary>
    /// If the current script is empty and there is something to add, a USE line (when enabled), a
    /// newline and a go command come first. Then the new text is appended.
    /// </summary>
    private string AddGenerationScript(StringBuilder currentScript, StringBuilder newScript, string database)
    {
      if (string.IsNullOrEmpty(currentScript.ToString()) & !string.IsNullOrEmpty(newScript.ToString()))
      {
        if (ScriptOptions.UseStatementEnabled)
        {
          currentScript.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(database));
        }
        currentScript.AppendLine();
        ScriptUtils.AppendGoCommand(currentScript, ScriptOptions);
      }

      if (!string.IsNullOrEmpty(newScript.ToString()))
      {
        currentScript.Append(newScript.ToString());
      }
      return currentScript.ToString();
    }

    /// <summary>
    /// Builds one column change for a full-text index: ALTER FULLTEXT INDEX ADD or DROP on version
    /// 9 and later, sp_fulltext_column below that. Each statement ends with a go command.
    /// </summary>
    private string GenerationScriptForColumn(EligibleColumnsProperies column, bool drop, string language,
                                                string owner, string nameObject, string typeColumn)
    {
      StringBuilder script = new StringBuilder();
      // A drop never carries a language or type column, whatever the caller passed.
      if (drop)
        language = typeColumn = string.Empty;
      if (_connection.Version.Major >= 9)
      {
        script.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} {2} ({3}{4}{5})",
                              DoeUtils.EncloseInSquareBrackets(owner),
                              DoeUtils.EncloseInSquareBrackets(nameObject),
                              drop ? "DROP" : "ADD",
                              DoeUtils.EncloseInSquareBrackets(column.AvailableColumns),
                              string.IsNullOrEmpty(typeColumn) ? "" : string.Format(" TYPE COLUMN {0}", DoeUtils.EncloseInSquareBrackets(typeColumn)),
                              string.IsNullOrEmpty(language) ? "" : string.Format(" LANGUAGE {0}", DoeUtils.EncloseInSquareBrackets(language)));
      }
      else
      {
        string displayName = string.Empty;
        // When executing on a pre-9 server, the language key is turned into its value from the
        // static Languages table. This relies on that table having been loaded by the second
        // constructor. An unknown key leaves displayName empty.
        if(!string.IsNullOrEmpty(language) & _execute )
        {
          object name = Languages[language];
          if(name != null)
            displayName = name.ToString();
          else 
            displayName = string.Empty;
        }
        // When scripting without executing, @language carries the raw language key; when
        // executing, it carries the looked-up value. The language and type column are each added
        // only when non-empty.
        script.AppendFormat("EXEC dbo.sp_fulltext_column @tabname={0}, @colname={1}, @action=N'{2}'{3}{4}",
                              GenerationNameForObject(owner, nameObject),
                              DoeUtils.EncloseInScriptString(column.AvailableColumns),
                              drop ? "drop" : "add",
                              string.IsNullOrEmpty(language) ? "" : string.Format(", @language ='{0}'", (_execute? displayName : language)),
                              string.IsNullOrEmpty(typeColumn) ? "" : string.Format(", @type_colname ={0}", DoeUtils.EncloseInScriptString(typeColumn)));
      }
      ScriptUtils.AppendGoCommand(script, ScriptOptions);
      return script.ToString();
    }

    /// <summary>
    /// Returns the first column whose AvailableColumns equals name, or null when none matches.
    /// </summary>
    private EligibleColumnsProperies SearchColumnsProperies(string name, List<EligibleColumnsProperies> targetListColumn)
    {
      foreach (EligibleColumnsProperies columnsProperies in targetListColumn)
        if (name == columnsProperies.AvailableColumns)
          return columnsProperies;
      return null;
    }

    /// <summary>
    /// Outside Alter mode every Check* method returns true, so the create path treats every setting
    /// as changed.
    /// </summary>
    private bool CheckChangedCatalogAction()
    {
      if(_actionType != EnumActionType.Alter)
        return true;
      if (_originalFullTextCatalogsProperties.CatalogAction != _catalogAction)
        return true;
      return false;
    }

    /// <summary>
    /// In Alter mode this is true only when the flag moved from false to true; clearing it returns
    /// false.
    /// </summary>
    private bool CheckDefaultCatalog()
    {
      if (_actionType != EnumActionType.Alter)
        return true;
      if (_originalFullTextCatalogsProperties.DefaultCatalog != _defaultCatalog & _defaultCatalog == true )
        return true;
      return false;
    }

    /// <summary>
    /// In Alter mode, compares the current sensitivity with the snapshot's.
    /// </summary>
    private bool CheckChangedSensitive()
    {
      if (_actionType != EnumActionType.Alter)
        return true;
      if (_originalFullTextCatalogsProperties.Sensitive != _sensitive)
        return true;
      return false;
    }

    /// <summary>
    /// In Alter mode, compares owners with ordinal string inequality.
    /// </summary>
    private bool CheckChangedOwner()
    {
      if (_actionType != EnumActionType.Alter)
        return true;
      if (_originalFullTextCatalogsProperties.Owner != _owner)
        return true;
      return false;
    }

    /// <summary>
    ///   Gets value indicated that full text catalogs name is changed.
    /// </summary>
    [Browsable(false)]
    public bool IsFullTextCatalogNameChanged
    {
      // Any mode other than Create compares with the snapshot, which the second constructor always
      // sets; in Create mode, any non-empty name counts as a change.
      get
      {
        if (_actionType != EnumActionType.Create)
          return (!_originalFullTextCatalogsProperties.Name.Equals(_name));
        else
          return _name.Length > 0;        
      }
    }

    [Browsable(false)]
    public bool IsOwnerNameChanged
    {
      get
      {
        // Owner changes are never reported below version 9, where no owner is read or scripted.
        if (_connection.Version.Major < 9)
          return false;

        if (_actionType != EnumActionType.Create)
          return (!_originalFullTextCatalogsProperties.Owner.Equals(_owner));
        else
          return _owner.Length > 0;
      }
    }

    [Browsable(false)]
    public bool IsDataBaseNameChanged
    {
      // Same rule as the name check, applied to the database name.
      get
      {
        if (_actionType != EnumActionType.Create)
          return (!_originalFullTextCatalogsProperties.Database.Equals(_database));
        else
          return _database.Length > 0;
      }
    }

    /// <summary>
    /// Deep-copies the assigned objects for the snapshot, copying a fixed set of fields and
    /// building new column objects. It refills _originalFullTextCatalogs as a side effect, so both
    /// snapshot views always come from one call.
    /// </summary>
    private ArrayList CopyAssignedObjectProperties()
    {
      ArrayList newList = new ArrayList();
      // Clearing first means stale keys from an earlier snapshot cannot make a removed object look
      // original.
      _originalFullTextCatalogs.Clear();
      foreach (FullTextCatalogObjectProperties fullTextCatalogObject in _assignedObjectProperties)
      {
        FullTextCatalogObjectProperties add = new FullTextCatalogObjectProperties();

        add.CurrentUniqueIndex = fullTextCatalogObject.CurrentUniqueIndex;
        add.ObjectId = fullTextCatalogObject.ObjectId;
        add.Name = fullTextCatalogObject.Name;
        add.Owner = fullTextCatalogObject.Owner;
        add.TrackChanges = fullTextCatalogObject.TrackChanges;
        add.Type = fullTextCatalogObject.Type;
        add.IsEnabled = fullTextCatalogObject.IsEnabled;
        add.IsHaveFullTextCatalog = fullTextCatalogObject.IsHaveFullTextCatalog;
        List<EligibleColumnsProperies> _tempList = new List<EligibleColumnsProperies>();
        foreach (EligibleColumnsProperies eligibleColumnsProperies in fullTextCatalogObject.EigibleColumns)
        {
          _tempList.Add(new EligibleColumnsProperies(eligibleColumnsProperies.ObjectId,
                                                      eligibleColumnsProperies.ObjectName,
                                                      eligibleColumnsProperies.ObjectOwner,
                                                      eligibleColumnsProperies.SystemType, eligibleColumnsProperies.Length,
                                                      eligibleColumnsProperies.FullTextIndexed,
                                                      eligibleColumnsProperies.AvailableColumns,
                                                      eligibleColumnsProperies.Language,
                                                      eligibleColumnsProperies.DataType));
        }
        add.EigibleColumns = _tempList;
        // Hashtable.Add throws on a duplicate NameOwnerObject, so duplicate assigned objects abort
        // snapshotting.
        _originalFullTextCatalogs.Add(add.NameOwnerObject, add);
        newList.Add(add);
      }
      return newList;
    }

    #region ICloneable Members
    /// <summary>
    /// Deep copy (clone) of object
    /// </summary>
    /// <returns>Deep copy of FullTextCatalogProperties</returns>
    public object Clone()
    {
      // The clone is built with the create-mode constructor, which queries filegroups again, and
      // receives the scalar settings below. Path, action type and jobs are not copied, so the
      // clone stays in Create mode. Resetting _originalFullTextCatalogs changes this instance, not
      // the clone.
      _originalFullTextCatalogs = new Hashtable();
      // Because the clone is in Create mode, its FileGroupString setter accepts the copied
      // filegroup.
      FullTextCatalogProperties clone = new FullTextCatalogProperties(_trl);
      clone.Database = _database;
      clone.Name = _name;
      clone.Owner = _owner;
      clone.FileGroupString = _fileGroup;
      clone.DefaultCatalog = _defaultCatalog;
      clone.CatalogAction = _catalogAction;
      clone.Sensitive = _sensitive;
      // Only in Alter mode are the assigned objects deep-copied, which also rebuilds this
      // instance's _originalFullTextCatalogs.
      if (_actionType == EnumActionType.Alter)
        clone.AssignedObjectProperties = CopyAssignedObjectProperties();
      return clone;
    }
    #endregion

    protected override void CalculateEditable()
    {
      SetEditable("FullPath", true);
      SetEditable("FileGroup", _actionType != EnumActionType.Alter);
      SetEditable("DefaultCatalog", true);
      SetEditable("EnumSensitive", true);
      SetEditable("PopulationStatus", false);
      SetEditable("CatalogSize", false);
      SetEditable("LastPopulationDate", false);
      SetEditable("ItemCount", false);
      SetEditable("UniqueKeyCount", false);
      // The Action property is editable only while sensitivity is True or below version 9,
      // matching GetScript, which scripts a version 9 action only under that condition.
      SetEditable("CatalogActionBrowsable", _sensitive == EnumBoolTriplicate.True || _connection.Version.Major < 9);
      SetEditable("TrackChanges", true);
      SetEditable("IsEnabled", true);
    }

    /// <summary>
    /// Statistics and the Action property are shown only in Alter mode. The path and the filegroup
    /// drop-down are shown only when creating on a server below version 10. The read-only filegroup
    /// text is shown only in Alter mode on version 9 and later.
    /// </summary>
    protected override void CalculateVisible()
    {
      bool alterStage = _actionType == EnumActionType.Alter;
      bool isSql2005 = (_connection.Version.Major >= 9);
      bool isSql2008 = (_connection.Version.Major >= 10);
      SetVisible("PopulationStatus", alterStage);
      SetVisible("CatalogSize", alterStage);
      SetVisible("LastPopulationDate", alterStage);
      SetVisible("ItemCount", alterStage);
      SetVisible("UniqueKeyCount", alterStage);
      SetVisible("CatalogActionBrowsable", alterStage);
      // Overridden by the version branch below, which decides the final visibility of FullPath.
      SetVisible("FullPath", !alterStage);
      // In Alter mode the filegroup is shown as plain text, because its setter ignores edits
      // there.
      SetVisible("FileGroupString", isSql2005 & alterStage);
      if (isSql2008)
      {
        SetVisible("FileGroup", false);
        SetVisible("FullPath", false);
      }
      else
      {
        SetVisible("FileGroup", !alterStage);
        SetVisible("FullPath", !alterStage);
      }
      // Default catalog and accent sensitivity appear only on version 9 and later, the only
      // versions where the constructor reads them.
      SetVisible("DefaultCatalog", isSql2005);
      SetVisible("EnumSensitive", isSql2005);
      SetVisible("TrackChanges", true);
      SetVisible("IsEnabled", true);
    }

    #endregion
  }
}
