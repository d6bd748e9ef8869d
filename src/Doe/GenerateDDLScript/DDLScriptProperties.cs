/*
 * Holds the selections for a DDL script run against a SQL Server connection: which databases and
 * which kinds of object to script, and the object list built from them. Changing an indicator
 * through its setter raises NeedSaveCurrents and PropertiesUpdated, then rebuilds ObjectsList by
 * querying one list loader per selected kind per database, plus server-wide loaders once. Each
 * loader's Updated handler turns its rows or child trls into ObjectRecords and then refreshes the
 * Id lookup, which carries Checked and Expanded flags over to records of later reloads. GetScript
 * sorts the list by a fixed object-type order and writes each checked object's script to the
 * editor buffer or to a file.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl.Jobs;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
  /// <summary>
  /// Property-grid object whose indicator properties drive a reload of ObjectsList and whose
  /// GetScript walks the checked records to produce DDL text.
  /// </summary>
  public sealed class DDLScriptProperties : BaseGlobalizedObject
  {
    #region Fields

    /// <summary>
    /// Raised with a null EventArgs after each refresh of the Id lookup, that is after every loader
    /// handler and at the end of fillObjectsList.
    /// </summary>
    public EventHandler DataOptionsChanged;
    /// <summary>
    /// Raised with a null EventArgs first in NotifyAboutChanges, before the properties-updated
    /// notice and before the list is reloaded.
    /// </summary>
    public EventHandler NeedSaveCurrents;

    /// <summary>
    /// When false, indicator setters still store their value but NotifyAboutChanges does nothing,
    /// so several indicators can be changed without a reload after each one.
    /// </summary>
    private bool _eventsEnabled = true;

    public bool EventsEnabled
    {
      get { return _eventsEnabled; }
      set { _eventsEnabled = value; }
    }

    /// <summary>
    /// Source of the connection; IConnection returns null when this is null.
    /// </summary>
    private ITrl _itrl;
    /// <summary>
    /// Locations of loaders still awaiting their Updated handler; replaced with a new collection on
    /// every fillObjectsList, and its FirstItem and Empty events drive UILock and UIUnlock.
    /// </summary>
    private HashCollection _queriedTrls;
    private DDLScriptOptions _ddlScriptOptions;
    /// <summary>
    /// Records from the latest load, in load order until GetScript sorts them by type weight and
    /// name.
    /// </summary>
    private readonly List<ObjectRecord> _objectsList = new List<ObjectRecord>();
    /// <summary>
    /// Id lookup used by addRecord to copy Checked and Expanded onto a new record; it is not
    /// cleared when ObjectsList is, so user choices outlive a reload.
    /// </summary>
    private readonly Dictionary<String, ObjectRecord> _objectListHash = new Dictionary<String, ObjectRecord>();

    private readonly List<String> _databasesList = new List<String>();
    private readonly EditorData _edDatabases = new EditorData();
    /// <summary>
    /// Tables start selected; every other indicator starts false.
    /// </summary>
    private bool _tablesIndicator = true;

    private bool _viewsIndicator;
    private bool _defaultsIndicator;
    private bool _rulesIndicator;
    private bool _UddtIndicator;
    private bool _UdfIndicator;
    private bool _storedProcIndicator;
    private bool _synonymsIndicator;
    private bool _schemasIndicator;
    private bool _usersIndicator;
    private bool _rolesIndicator;
    private bool _loginsIndicator;
    private bool _fullTextCatalogsIndicator;
    private bool _schedulesIndicator;
    private bool _alertsIndicator;
    private bool _operatorsIndicator;
    private bool _jobsIndicator;

    /// <summary>
    /// Backing delegate for UILock, raised through FirstItemChecker when the pending-loader
    /// collection reports its FirstItem event.
    /// </summary>
    private EventHandler _uiLock;
    public event EventHandler UILock
    {
        add
        {
            // Lock-free add: read the current delegate, build the combined one, and swap it in
            // only if the field still holds what was read; if another thread changed it meanwhile,
            // CompareExchange returns that newer value and the loop retries with it.
            EventHandler eventHandler2;
            EventHandler comparand = _uiLock;
            do
            {
                eventHandler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                comparand = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _uiLock, handler3, eventHandler2);
            }
            while (comparand != eventHandler2);
        }
        remove
        {
            // Same compare-and-swap retry as add, but building the delegate with the handler
            // removed.
            EventHandler eventHandler2;
            EventHandler location1 = _uiLock;
            do
            {
                eventHandler2 = location1;
                EventHandler handler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                location1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _uiLock, handler3, eventHandler2);
            }
            while (location1 != eventHandler2);
        }
    }

    /// <summary>
    /// Backing delegate for UIUnlock, raised through EmptyChecker when the pending-loader
    /// collection reports its Empty event.
    /// </summary>
    private EventHandler _uiUnlock;
    public event EventHandler UIUnlock
    {
        add
        {
            EventHandler eventHandler2;
            EventHandler comparand = _uiUnlock;
            do
            {
                eventHandler2 = comparand;
                EventHandler handler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                comparand = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _uiUnlock, handler3, eventHandler2);
            }
            while (comparand != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler2;
            EventHandler location1 = _uiUnlock;
            do
            {
                eventHandler2 = location1;
                EventHandler handler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                location1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _uiUnlock, handler3, eventHandler2);
            }
            while (location1 != eventHandler2);
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Every loader and script trl in this class is obtained through this connection.
    /// </summary>
    [Browsable(false)]
    public IConnection IConnection
    {
      get
      {
        if (_itrl == null)
          return null;

        return _itrl.Connection;
      }
    }

    /// <summary>
    /// Evaluated on every access, not cached; the Defaults, Rules, Full text catalogs, Alerts,
    /// Operators and Jobs getters consult it each time.
    /// </summary>
    [Browsable(false)]
    public Boolean IsAzure
    {
      get { return Quest.Toad.SqlServer.Common.Utils.IsAzure(IConnection); }
    }

    [Browsable(false)]
    public ITrl ITrl
    {
      get { return _itrl; }
    }

    [Browsable(false)]
    public DDLScriptOptions DDLScriptOptions
    {
      get { return _ddlScriptOptions; }
    }

    [Browsable(false)]
    public List<ObjectRecord> ObjectsList
    {
        get { return _objectsList; }
    }

    [Browsable(false)]
    public List<String> DatabasesList
    {
      get { return _databasesList; }
    }

    /// <summary>
    /// Read-only display of the selected databases as one string for the property grid; the
    /// Databases editor is attached here.
    /// </summary>
    [PropertyOrder(5)]
    [GlobalizedCategory(" Databases")]
    [GlobalizedName("Databases list")]
    [Editor(typeof(DatabasesEnrolmentEditor), typeof(UITypeEditor))]
    public EditorData DatabasesListBrowsable
    {
      get
      {
        // With no databases the text is empty; otherwise the names are joined with ", ", so
        // ["Sales", "Hr"] becomes "Sales, Hr".
        if (DatabasesList == null || DatabasesList.Count < 1)
          _edDatabases.ToStringValue = String.Empty;
        else
        {
          _edDatabases.ToStringValue = DatabasesList[0];
          for (Int32 i = 1; i < DatabasesList.Count; i++)
            _edDatabases.ToStringValue += ", " + DatabasesList[i];
        }

        return _edDatabases;
      }
      // The assigned value is discarded; the text is rebuilt from DatabasesList on each get.
      set {}
    }

    [PropertyOrder(10)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Tables")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean TablesIndicator
    {
      get { return _tablesIndicator; }
      set
      {
        // Each indicator setter reloads only on a real change; assigning the current value raises
        // nothing.
        if (_tablesIndicator != value)
        {
          _tablesIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(20)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Views")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean ViewsIndicator
    {
      get { return _viewsIndicator; }
      set
      {
        if (_viewsIndicator != value)
        {
          _viewsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(30)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Defaults")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean DefaultsIndicator
    {
      // On Azure the getter reports false even if the stored flag is true, so fillObjectsList
      // skips defaults there while the stored choice is kept for a non-Azure connection.
      get { return _defaultsIndicator && !IsAzure; }
      set
      {
        if (_defaultsIndicator != value)
        {
          _defaultsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(40)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Rules")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean RulesIndicator
    {
      // Same Azure masking as Defaults: the stored flag is kept but reported as false on Azure.
      get { return _rulesIndicator && !IsAzure; }
      set
      {
        if (_rulesIndicator != value)
        {
          _rulesIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(50)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("User-defined data types")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean UddtIndicator
    {
      get { return _UddtIndicator; }
      set
      {
        if (_UddtIndicator != value)
        {
          _UddtIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(60)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("User-defined functions")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean UdfIndicator
    {
      get { return _UdfIndicator; }
      set
      {
        if (_UdfIndicator != value)
        {
          _UdfIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(70)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Stored procedures")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean StoredProcIndicator
    {
      get { return _storedProcIndicator; }
      set
      {
        if (_storedProcIndicator != value)
        {
          _storedProcIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(90)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Synonyms")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean SynonymsIndicator
    {
      get { return _synonymsIndicator; }
      set
      {
        if (_synonymsIndicator != value)
        {
          _synonymsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(100)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Schemas")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean SchemasIndicator
    {
      get { return _schemasIndicator; }
      set
      {
        if (_schemasIndicator != value)
        {
          _schemasIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(110)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Users")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean UsersIndicator
    {
      get { return _usersIndicator; }
      set
      {
        if (_usersIndicator != value)
        {
          _usersIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(120)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Roles")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean RolesIndicator
    {
      get { return _rolesIndicator; }
      set
      {
        if (_rolesIndicator != value)
        {
          _rolesIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(130)]
    [GlobalizedCategory("Server Objects")]
    [GlobalizedName("Logins")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean LoginsIndicator
    {
      get { return _loginsIndicator; }
      set
      {
        if (_loginsIndicator != value)
        {
          _loginsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(140)]
    [GlobalizedCategory("Database Objects")]
    [GlobalizedName("Full text catalogs")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean FullTextCatalogsIndicator
    {
      // Masked on Azure like Defaults, so full text catalog loaders are not created there.
      get { return _fullTextCatalogsIndicator && !IsAzure; }
      set
      {
        if (_fullTextCatalogsIndicator != value)
        {
          _fullTextCatalogsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(150)]
    [GlobalizedCategory("Server Objects")]
    [GlobalizedName("Schedules")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean SchedulesIndicator
    {
      // The getter returns false whatever was stored, while the setter still stores the value and
      // can trigger a reload.
      get { return false; }
      set
      {
        if (_schedulesIndicator != value)
        {
          _schedulesIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(160)]
    [GlobalizedCategory("Server Objects")]
    [GlobalizedName("Alerts")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean AlertsIndicator
    {
      // Alerts, Operators and Jobs are server-wide kinds, all masked on Azure; their loaders are
      // created once, outside the per-database loop.
      get { return _alertsIndicator && !IsAzure; }
      set
      {
        if (_alertsIndicator != value)
        {
          _alertsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(170)]
    [GlobalizedCategory("Server Objects")]
    [GlobalizedName("Operators")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean OperatorsIndicator
    {
      get { return _operatorsIndicator && !IsAzure; }
      set
      {
        if (_operatorsIndicator != value)
        {
          _operatorsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    [PropertyOrder(180)]
    [GlobalizedCategory("Server Objects")]
    [GlobalizedName("Jobs")]
    [TypeConverter(typeof(BoolConverter)), Editor(typeof(BoolEditor), typeof(UITypeEditor))]
    public Boolean JobsIndicator
    {
      get { return _jobsIndicator && !IsAzure; }
      set
      {
        if (_jobsIndicator != value)
        {
          _jobsIndicator = value;
          NotifyAboutChanges();
        }
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// The parser's Schema value, when present, seeds DatabasesList as the one initially selected
    /// database.
    /// </summary>
    public DDLScriptProperties(ITrl itrl)
    {
      _itrl = itrl;
      if (itrl != null && !String.IsNullOrEmpty(itrl.Parser.Schema))
        _databasesList.Add(itrl.Parser.Schema);

      // Script options are created with the Azure state of the starting connection.
      _ddlScriptOptions = new DDLScriptOptions(false, Quest.Toad.SqlServer.Common.Utils.IsAzure(itrl.Connection));
    }

    #endregion

    #region Overridden methods

    /// <summary>
    /// Every indicator is editable except Synonyms and Schemas, which are editable only when the
    /// server's major version is 9 or higher; with major version 8 both stay read-only.
    /// </summary>
    protected override void CalculateEditable()
    {
      SetEditable("DatabasesListBrowsable", true);
      SetEditable("TablesIndicator", true);
      SetEditable("ViewsIndicator", true);
      SetEditable("DefaultsIndicator", true);
      SetEditable("RulesIndicator", true);
      SetEditable("UddtIndicator", true);
      SetEditable("UdfIndicator", true);
      SetEditable("StoredProcIndicator", true);
      SetEditable("SynonymsIndicator", IConnection.Version.Major >= 9);
      SetEditable("SchemasIndicator", IConnection.Version.Major >= 9);
      SetEditable("UsersIndicator", true);
      SetEditable("RolesIndicator", true);
      SetEditable("LoginsIndicator", true);
      SetEditable("FullTextCatalogsIndicator", true);
      SetEditable("SchedulesIndicator", true);
      SetEditable("AlertsIndicator", true);
      SetEditable("OperatorsIndicator", true);
      SetEditable("JobsIndicator", true);
    }

    /// <summary>
    /// On Azure the Defaults, Rules, Full text catalogs, Schedules, Alerts, Operators and Jobs rows
    /// are hidden, matching the getters that report false there.
    /// </summary>
    protected override void CalculateVisible()
    {
      SetVisible("DatabasesListBrowsable", true);
      SetVisible("TablesIndicator", true);
      SetVisible("ViewsIndicator", true);
      SetVisible("DefaultsIndicator", !IsAzure);
      SetVisible("RulesIndicator", !IsAzure);
      SetVisible("UddtIndicator", true);
      SetVisible("UdfIndicator", true);
      SetVisible("StoredProcIndicator", true);
      SetVisible("SynonymsIndicator", true);
      SetVisible("SchemasIndicator", true);
      SetVisible("UsersIndicator", true);
      SetVisible("RolesIndicator", true);
      SetVisible("LoginsIndicator", true);
      SetVisible("FullTextCatalogsIndicator", !IsAzure);
      SetVisible("SchedulesIndicator", !IsAzure);
      SetVisible("AlertsIndicator", !IsAzure);
      SetVisible("OperatorsIndicator", !IsAzure);
      SetVisible("JobsIndicator", !IsAzure);
    }

    /// <summary>
    /// Discards the current records and requests fresh object lists for every selected kind;
    /// records then arrive through the Updated handlers, possibly before this method returns when a
    /// loader already holds data.
    /// </summary>
    private void fillObjectsList()
    {
      ObjectsList.Clear();

      // A new pending collection each time, so locations from an earlier load that never reported
      // back do not keep the UI locked.
      _queriedTrls = new HashCollection();

      // Both checkers must be attached before the first AddItem in CreateTrlLoadHandler so the
      // FirstItem notice is not missed.
      _queriedTrls.Empty += EmptyChecker;
      _queriedTrls.FirstItem += FirstItemChecker;

      TableListTrl tableListTrl;
      ViewListTrl viewListTrl;
      DefaultListTrl defaultListTrl;
      RuleListTrl ruleListTrl;
      UddtListTrl uddtListTrl;
      UdfListTrl udfListTrl;
      StoredProcListTrl stProcListTrl;
      SynonymListTrl synonymListTrl;
      SchemaListTrl schemaListTrl;
      UserListTrl userListTrl;
      RoleListTrl roleListTrl;
      FullTextCatalogListTrl fullTextCatalogListTrl;

      // Database-scoped kinds are queried once per selected database; with an empty DatabasesList
      // none of them are queried.
      foreach (var basename in DatabasesList)
      {
        if (TablesIndicator)
        {
          tableListTrl = TableListTrl.GetTableListTrl(IConnection, basename);
          CreateTrlLoadHandler(tableListTrl, tableListTrl_Updated);
        }
        if (ViewsIndicator)
        {
          viewListTrl = ViewListTrl.GetViewListTrl(IConnection, basename);
          CreateTrlLoadHandler(viewListTrl, viewListTrl_Updated);
        }
        if (DefaultsIndicator)
        {
          defaultListTrl = DefaultListTrl.GetDefaultListTrl(IConnection, basename);
          CreateTrlLoadHandler(defaultListTrl, defaultListTrl_Updated);
        }
        if (RulesIndicator)
        {
          ruleListTrl = RuleListTrl.GetRuleListTrl(IConnection, basename);
          CreateTrlLoadHandler(ruleListTrl, ruleListTrl_Updated);
        }
        if (UddtIndicator)
        {
          uddtListTrl = UddtListTrl.GetUddtListTrl(IConnection, basename);
          CreateTrlLoadHandler(uddtListTrl, uddtListTrl_Updated);
        }
        if (UdfIndicator)
        {
          udfListTrl = UdfListTrl.GetUdfListTrl(IConnection, basename);
          CreateTrlLoadHandler(udfListTrl, udfListTrl_Updated);
        }
        if (StoredProcIndicator)
        {
          stProcListTrl = StoredProcListTrl.GetStoredProcListTrl(IConnection, basename);
          CreateTrlLoadHandler(stProcListTrl, stProcListTrl_Updated);
        }
        if (SynonymsIndicator)
        {
          synonymListTrl = SynonymListTrl.GetSynonymListTrl(IConnection, basename);
          CreateTrlLoadHandler(synonymListTrl, synonymListTrl_Updated);
        }
        if (SchemasIndicator)
        {
          schemaListTrl = SchemaListTrl.GetSchemaListTrl(IConnection, basename);
          CreateTrlLoadHandler(schemaListTrl, schemasListTrl_Updated);
        }
        if (UsersIndicator)
        {
          userListTrl = UserListTrl.GetUserListTrl(IConnection, basename);
          CreateTrlLoadHandler(userListTrl, userListTrl_Updated);
        }
        if (RolesIndicator)
        {
          roleListTrl = RoleListTrl.GetRoleListTrl(IConnection, basename);
          CreateTrlLoadHandler(roleListTrl, roleListTrl_Updated);
        }
        if (FullTextCatalogsIndicator)
        {
          fullTextCatalogListTrl = FullTextCatalogListTrl.GetFullTextCatalogListTrl(IConnection, basename);
          CreateTrlLoadHandler(fullTextCatalogListTrl, fullTextCatalogListTrl_Updated);
        }
      }

      // Logins, alerts, operators and jobs are server-wide, so each is requested once regardless
      // of how many databases are selected.
      LoginListTrl loginListTrl;
      AlertListTrl alertListTrl;
      OperatorListTrl operatorListTrl;
      JobListTrl jobListTrl;

      if (LoginsIndicator)
      {
        loginListTrl = LoginListTrl.GetLoginListTrl(IConnection);
        CreateTrlLoadHandler(loginListTrl, loginListTrl_Updated);
      }
      if (AlertsIndicator)
      {
        alertListTrl = AlertListTrl.GetAlertListTrl(IConnection);
        CreateTrlLoadHandler(alertListTrl, alertListTrl_Updated);
      }
      if (OperatorsIndicator)
      {
        operatorListTrl = OperatorListTrl.GetOperatorListTrl(IConnection);
        CreateTrlLoadHandler(operatorListTrl, operatorListTrl_Updated);
      }
      if (JobsIndicator)
      {
        jobListTrl = JobListTrl.GetJobListTrl(IConnection);
        CreateTrlLoadHandler(jobListTrl, jobListTrl_Updated);
      }

      // Covers the case where no loader handler ran during this call, so listeners are still told
      // that the list was cleared and refilled.
      RebuildObjectHash();
    }

    /// <summary>
    /// Registers a loader as pending, subscribes its handler to Updated, and runs the handler at
    /// once when the loader's table already has columns instead of waiting for Updated.
    /// </summary>
    private void CreateTrlLoadHandler(BaseSqlTrl trl, EventHandler handler)
    {
      // The location is recorded before anything can run the handler, because each handler starts
      // by removing its own location from this collection.
      _queriedTrls.AddItem(trl.Location);

      trl.BackgroundProcessing = true;
      trl.Updated += handler.Invoke;
      // Application.DoEvents lets queued window messages, including any UILock effects, be
      // processed before the immediate handler call.
      if (trl.FastTable.Columns.Count > 0)
      {
        Application.DoEvents();
        handler.Invoke(trl, new EventArgs());
      }
    }

    /// <summary>
    /// Updates the Id lookup from ObjectsList, keeping the first record for each Id and leaving
    /// entries for Ids not yet reloaded in place, then tells
    /// listeners the data changed. It runs after each loader finishes and once at the end of
    /// fillObjectsList.
    /// </summary>
    private void RebuildObjectHash()
    {
      lock (_objectListHash)
      {
        // The set is local, so for each Id the first record of the current list replaces any entry
        // left from an earlier load, and later duplicates in the same list are ignored.
        HashSet<String> seen = new HashSet<String>();
        foreach (var rec in ObjectsList)
        {
          if (seen.Add(rec.Id))
          {
            _objectListHash[rec.Id] = rec;
          }
        }
      }

      // Raised outside the lock, so listeners that read the lookup do not run while it is held.
      RiseEvent_DataOptionsChanged();
    }

    private void UILockEvent(object sender, EventArgs e)
    {
      if (_uiLock != null)
        _uiLock(sender, e);
    }

    /// <summary>
    /// Raises UIUnlock with this object as sender and new EventArgs, not with the arguments it
    /// received.
    /// </summary>
    private void UIUnlockEvent(object sender, EventArgs e)
    {
      if (_uiUnlock != null)
        _uiUnlock(this, new EventArgs());
    }

    /// <summary>
    /// Wired to the pending collection's Empty event, so UI unlock follows the removal of the last
    /// pending loader location.
    /// </summary>
    private void EmptyChecker(object sender, EventArgs e)
    {
      UIUnlockEvent(sender, e);
    }

    /// <summary>
    /// Wired to the pending collection's FirstItem event, so UI lock follows the first location
    /// added in CreateTrlLoadHandler.
    /// </summary>
    private void FirstItemChecker(object sender, EventArgs e)
    {
      UILockEvent(sender, e);
    }

    #endregion

    #region Events

    /// <summary>
    /// Every handler follows one pattern: ignore senders of another type, drop the loader from the
    /// pending set, append one record per relevant item through addRecord, then refresh the Id
    /// lookup.
    /// </summary>
    private void tableListTrl_Updated(object sender, EventArgs e)
    {
      TableListTrl trl = sender as TableListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        String s;
        ObjectRecord rec;

        foreach (FastData.FastRow row in trl.FastTable.Rows)
        {
          // A blank Type is treated as "U", so rows without a type are still listed as tables.
          s = row.ReadField("Type").ToString();
          if (String.IsNullOrEmpty(s))
            s = "U";

          // Only the first character is compared, case-insensitively: "U" and "u" qualify; "V" or
          // "S" rows are skipped.
          if (String.Compare(s[0].ToString(), "U", true) == 0)
          {
            rec = new ObjectRecord(this, ToadObjectType.Table, trl.Parser.Schema, row.ReadField("Owner").ToString(), row.ReadField("Name").ToString(), false);
            addRecord(rec);
          }
        }

        RebuildObjectHash();
      }
    }

    private void viewListTrl_Updated(object sender, EventArgs e)
    {
      ViewListTrl trl = sender as ViewListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);
        ObjectRecord rec;

        foreach (FastData.FastRow row in trl.FastTable.Rows)
        {
          // IsSystemObject may come back as a boolean or an integer; a missing value counts as 0,
          // so the row is kept as a user view.
          if (row.ReadBoolOrIntField("IsSystemObject", 0) == 0)
          {
            rec = new ObjectRecord(this, ToadObjectType.View, trl.Parser.Schema, row.ReadField("Owner").ToString(), row.ReadField("Name").ToString(), false);
            addRecord(rec);
          }
        }

        RebuildObjectHash();
      }
    }

    private void defaultListTrl_Updated(object sender, EventArgs e)
    {
      DefaultListTrl trl = sender as DefaultListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        // For defaults and rules each child trl supplies Extra[1] and DatabaseObject, while the
        // list trl's Parser.Schema is passed as the same value for every record.
        foreach (ITrl default_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.Default, trl.Parser.Schema, default_trl.Parser.Extra[1], default_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void ruleListTrl_Updated(object sender, EventArgs e)
    {
      RuleListTrl trl = sender as RuleListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl rule_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.Rule, trl.Parser.Schema, rule_trl.Parser.Extra[1], rule_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void uddtListTrl_Updated(object sender, EventArgs e)
    {
      UddtListTrl trl = sender as UddtListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (FastData.FastRow row in trl.FastTable.Rows)
        {
          // Uddt rows are read by position: column 1 and column 0, each defaulting to an empty
          // string when absent.
          rec = new ObjectRecord(this, ToadObjectType.Udt, trl.Parser.Schema, row.ReadField(1, String.Empty).ToString(), row.ReadField(0, String.Empty).ToString(), false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void udfListTrl_Updated(object sender, EventArgs e)
    {
      UdfListTrl trl = sender as UdfListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (UdfTrl udf_trl in trl.GetTrls())
        {
          // System functions are skipped; for the rest the IsCLR flag is copied so the record
          // shows whether the function is CLR-based.
          if (!udf_trl.SystemObject)
          {
            rec = new ObjectRecord(this, ToadObjectType.Udf, udf_trl.Parser.Schema, udf_trl.Parser.Extra[1], udf_trl.Name, false);
            rec.IsCLR = udf_trl.IsCLRType;

            addRecord(rec);
          }
        }

        RebuildObjectHash();
      }
    }

    private void stProcListTrl_Updated(object sender, EventArgs e)
    {
      StoredProcListTrl trl = sender as StoredProcListTrl;
      if (trl != null)
      {
          _queriedTrls.RemoveItem (trl.Location);

          ObjectRecord rec;

        foreach (StoredProcTrl sp_trl in trl.GetTrls())
        {
          if (!sp_trl.SystemObject)
          {
            // Unlike most handlers, procedures and functions take the database value from each
            // child trl's parser rather than from the list trl.
            rec = new ObjectRecord(this, ToadObjectType.StoredProcedure, sp_trl.Parser.Schema, sp_trl.Parser.Extra[1], sp_trl.Name, false);
            rec.IsCLR = sp_trl.IsCLRType;

            addRecord(rec);
          }
        }
        RebuildObjectHash();
      }
    }

    private void synonymListTrl_Updated(object sender, EventArgs e)
    {
      SynonymListTrl trl = sender as SynonymListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;

        foreach (FastData.FastRow row in trl.FastTable.Rows)
        {
          rec = new ObjectRecord(this, ToadObjectType.Synonym, trl.Parser.Schema, row.ReadField(1, String.Empty).ToString(), row.ReadField(0, String.Empty).ToString(), false);
          addRecord(rec);
        }
        RebuildObjectHash();
      }
    }

    private void schemasListTrl_Updated(object sender, EventArgs e)
    {
      SchemaListTrl trl = sender as SchemaListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl schema_trl in trl.GetTrls())
        {
          // Schemas pass the child's Parser.Schema and an empty owner, with DatabaseObject as the
          // name.
          rec = new ObjectRecord(this, ToadObjectType.Schema, schema_trl.Parser.Schema, String.Empty, schema_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }
        RebuildObjectHash();
      }
    }

    private void userListTrl_Updated(object sender, EventArgs e)
    {
      UserListTrl trl = sender as UserListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl user_trl in trl.GetTrls())
        {
          // Users, roles and full text catalogs use the list trl's Parser.Schema with an empty
          // owner, which GetScript does not read for these kinds.
          rec = new ObjectRecord(this, ToadObjectType.User, trl.Parser.Schema, String.Empty, user_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }
        RebuildObjectHash();
      }
    }

    private void roleListTrl_Updated(object sender, EventArgs e)
    {
      RoleListTrl trl = sender as RoleListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl role_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.Role, trl.Parser.Schema, String.Empty, role_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void loginListTrl_Updated(object sender, EventArgs e)
    {
      LoginListTrl trl = sender as LoginListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl login_trl in trl.GetTrls())
        {
          // Logins, alerts and operators are server-level, so database and owner are empty and the
          // name comes from the child's Parser.Schema.
          rec = new ObjectRecord(this, ToadObjectType.Login, String.Empty, String.Empty, login_trl.Parser.Schema, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void fullTextCatalogListTrl_Updated(object sender, EventArgs e)
    {
      FullTextCatalogListTrl trl = sender as FullTextCatalogListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl fulltextcat_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.FullTextCatalog, trl.Parser.Schema, String.Empty, fulltextcat_trl.Parser.DatabaseObject, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void alertListTrl_Updated(object sender, EventArgs e)
    {
      AlertListTrl trl = sender as AlertListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl alert_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.Alert, String.Empty, String.Empty, alert_trl.Parser.Schema, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void operatorListTrl_Updated(object sender, EventArgs e)
    {
      OperatorListTrl trl = sender as OperatorListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl operator_trl in trl.GetTrls())
        {
          rec = new ObjectRecord(this, ToadObjectType.Operator, String.Empty, String.Empty, operator_trl.Parser.Schema, false);
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    private void jobListTrl_Updated(object sender, EventArgs e)
    {
      JobListTrl trl = sender as JobListTrl;
      if (trl != null)
      {
        _queriedTrls.RemoveItem(trl.Location);

        ObjectRecord rec;
        foreach (ITrl job_trl in trl.GetTrls())
        {
          // Jobs keep the child's Parser.Schema in the extra array; GetScript reads it back as
          // Extra[0] when building the job location.
          rec = new ObjectRecord(this, ToadObjectType.Job, String.Empty, String.Empty, job_trl.Parser.DatabaseObject, false, new object[] { job_trl.Parser.Schema });
          addRecord(rec);
        }

        RebuildObjectHash();
      }
    }

    /// <summary>
    /// Copies Checked and Expanded from the lookup entry with the same Id, so an object that was
    /// ticked before a reload stays ticked afterwards.
    /// </summary>
    private void addRecord(ObjectRecord oRec)
    {
      // Locks ObjectsList while appending, since handlers may run when loaders report their
      // updates.
      lock (ObjectsList)
      {
        if (_objectListHash.ContainsKey(oRec.Id))
        {
          oRec.Checked = _objectListHash[oRec.Id].Checked;
          oRec.Expanded = _objectListHash[oRec.Id].Expanded;
        }

        ObjectsList.Add(oRec);
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the shared Checked state of all records of one type: false when none exist, true or
    /// false when all agree, and null when they differ.
    /// </summary>
    public Boolean? GetSlyChecked(ToadObjectType objType)
    {
      Boolean? res = false;
      Boolean firstItemFound = false;

      foreach (ObjectRecord rec in ObjectsList)
      {
        if (rec.ObjectType == objType)
        {
          if (!firstItemFound)
          {
            // The first matching record sets the expected value; for tables checked true, true,
            // false, the third record differs and the result becomes null.
            res = rec.Checked;
            firstItemFound = true;
          }
          else if (rec.Checked != res)
          {
            // Once the states differ the answer cannot change, so the scan stops.
            res = null;
            break;
          }
        }
      }

      return res;
    }

    public void RiseEvent_DataOptionsChanged()
    {
      if (DataOptionsChanged != null) DataOptionsChanged(this, null);
    }

    /// <summary>
    /// Called by every indicator setter on change; reloading here means ObjectsList always reflects
    /// the current selections.
    /// </summary>
    public void NotifyAboutChanges()
    {
      if (EventsEnabled)
      {
        if (NeedSaveCurrents != null) NeedSaveCurrents(this, null);
        OnPropertiesUpdated(this, null);
        // Runs after the save and update notices, so those listeners see the new indicator value
        // before the list is cleared and rebuilt.
        fillObjectsList();
      }
    }

    /// <summary>
    /// Produces DDL for every checked record in type order; the progress task, when given, gets a
    /// step per checked record and can cancel the run between objects.
    /// </summary>
    public String GetScript(SimpleBackgroundTask simpleBackgroundTaskProgress)
    {
      // Total steps are counted before sorting; with four checked records TotalSteps is 4 and
      // FinishedSteps reaches 4 if nothing is cancelled.
      if (simpleBackgroundTaskProgress != null)
      {
        Int32 totalSteps = 0;
        foreach (var ent in ObjectsList)
          if (ent.Checked) ++totalSteps;

        simpleBackgroundTaskProgress.TotalSteps = totalSteps;
        simpleBackgroundTaskProgress.FinishedSteps = 0;
      }

      // Sorting changes ObjectsList itself, so the list stays in type-weight and name order after
      // the call.
      ObjectsList.Sort(objectsSorter);

      StringBuilder sb = new StringBuilder();

      string locationString;
      BaseObjectScriptTrl osTrl;
      ScriptOptions scriptOptions;
      string objScript;
      ITrlSourceAsynchronous asycTrl;

      foreach (ObjectRecord rec in ObjectsList)
      {
        if (rec.Checked)
        {
          if (simpleBackgroundTaskProgress != null)
          {
              // On cancel the loop stops and whatever was already appended or written to the file
              // is kept and returned.
              if (simpleBackgroundTaskProgress.Cancelled)
                  break;

              simpleBackgroundTaskProgress.Description = DoeUtils.EncloseInSquareBrackets(rec.ObjectOwner, rec.ObjectName);
          }

          locationString = null;
          osTrl = null;

          // Each object kind maps to its own location builder and script trl; a kind not listed
          // here leaves osTrl null, so nothing is scripted for it, though it still counts as a
          // finished step.
          switch (rec.ObjectType)
          {
            case ToadObjectType.Table:
              locationString = TableTrl.GetTableTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = TableObjectScriptTrl.GetTableObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.View:
              locationString = ViewTrl.GetViewTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = ViewObjectScriptTrl.GetViewObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Default:
              locationString = DefaultTrl.GetDefaultTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Rule:
              locationString = RuleTrl.GetRuleTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = RuleObjectScriptTrl.GetRuleObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Udt:
              locationString = UddtTrl.GetUddtTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = UddtObjectScriptTrl.GetUddtObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Udf:
              locationString = UdfTrl.GetTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = UdfCLRObjectScriptTrl.GetUdfCLRObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.StoredProcedure:
              locationString = StoredProcTrl.GetTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = StoredProcObjectScriptTrl.GetStoredProcObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Synonym:
              locationString = SynonymTrl.GetSynonymTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectOwner, rec.ObjectName);
              osTrl = SynonymObjectScriptTrl.GetSynonymObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Schema:
              locationString = SchemaTrl.GetSchemaTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectName);
              osTrl = SchemaObjectScriptTrl.GetSchemaObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.User:
              locationString = UserTrl.GetUserTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectName);
              osTrl = UserObjectScriptTrl.GetUserObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Role:
              locationString = RoleTrl.GetRoleTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectName);
              // Roles get a new script trl constructed directly at the role location with
              // "/SCRIPT" appended, not one obtained through a static getter like the other kinds.
              osTrl = new RoleObjectScriptTrl(locationString + "/SCRIPT", IConnection);
              break;

            case ToadObjectType.Login:
              locationString = LoginTrl.GetTrlLocation(IConnection, rec.ObjectName);
              osTrl = LoginObjectScriptTrl.GetLoginObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.FullTextCatalog:
              locationString = FullTextCatalogTrl.GetFullTextCatalogTrlLocation(IConnection, rec.ObjectDatabase, rec.ObjectName);
              osTrl = FullTextCatalogObjectScriptTrl.GetFullTextCatalogObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Alert:
              locationString = AlertTrl.GetAlertTrlLocation(IConnection, rec.ObjectName);
              osTrl = AlertObjectScriptTrl.GetAlertObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Operator:
              locationString = OperatorTrl.GetOperatorTrlLocation(IConnection, rec.ObjectName);
              osTrl = OperatorObjectScriptTrl.GetOperatorObjectScriptTrl(locationString, IConnection);
              break;

            case ToadObjectType.Job:
              // Extra[0] holds the value stored by jobListTrl_Updated; it is required for the job
              // location.
              locationString = JobTrl.GetJobTrlLocation(IConnection, rec.ObjectName, rec.Extra[0].ToString());
              osTrl = JobObjectScriptTrl.GetJobObjectScriptTrl(locationString, IConnection);
              break;
          }

          if (osTrl != null)
          {
            // Options are taken per script trl, so each object kind receives the options that
            // apply to it.
            scriptOptions = DDLScriptOptions.GetScriptOptions(osTrl);

            objScript = null;
            asycTrl = osTrl as ITrlSourceAsynchronous;
            // Asynchronous script sources are told to load first, before GetScript is called on
            // them.
            if (asycTrl != null)
            {
              osTrl.StartLoadObjects(false, scriptOptions, true);
            }

            objScript = osTrl.GetScript(scriptOptions);

            // In editor mode text accumulates in the builder; otherwise each script plus a newline
            // is appended to the options' file, and the builder stays empty.
            if (DDLScriptOptions.ScriptAction == EnumScriptAction.OpenInEditor)
              sb.AppendLine(objScript);
            else
              File.AppendAllText(DDLScriptOptions.FileName, objScript + Environment.NewLine);
          }

          // Incremented for each checked record, even when no script trl was found for its kind.
          if (simpleBackgroundTaskProgress != null)
          {
            ++simpleBackgroundTaskProgress.FinishedSteps;
          }
        }
      }

      // Empty when output was written to a file.
      return sb.ToString();
    }

    #endregion

    #region Private/protected ordering data

    /// <summary>
    /// Script order by object type: lower weight is scripted first; filled once by the static
    /// constructor.
    /// </summary>
    private static readonly Dictionary<ToadObjectType, Int32> m_objectWeight = new Dictionary<ToadObjectType,Int32>();
    /// <summary>
    /// Listed kinds get weights 0 to 16 in this order, Login 0 through FullTextCatalog 16, so for
    /// example logins and users come before tables (7) and views (10).
    /// </summary>
    static DDLScriptProperties()
    {
        int order = 0;

        m_objectWeight.Add(ToadObjectType.Login, order++);
        m_objectWeight.Add(ToadObjectType.User, order++);
        m_objectWeight.Add(ToadObjectType.ApplicationRole, order++);
        m_objectWeight.Add(ToadObjectType.Schema, order++);
        m_objectWeight.Add(ToadObjectType.Udt, order++);
        m_objectWeight.Add(ToadObjectType.Default, order++);
        m_objectWeight.Add(ToadObjectType.Udf, order++);
        m_objectWeight.Add(ToadObjectType.Table, order++);
        m_objectWeight.Add(ToadObjectType.Synonym, order++);
        m_objectWeight.Add(ToadObjectType.Sequence, order++);
        m_objectWeight.Add(ToadObjectType.View, order++);
        m_objectWeight.Add(ToadObjectType.StoredProcedure, order++);
        m_objectWeight.Add(ToadObjectType.Rule, order++);
        m_objectWeight.Add(ToadObjectType.Operator, order++);
        m_objectWeight.Add(ToadObjectType.Alert, order++);
        m_objectWeight.Add(ToadObjectType.Job, order++);
        m_objectWeight.Add(ToadObjectType.FullTextCatalog, order++);

        // Every other enum value receives the next weight in enum order, from 17 upward, so each
        // declared type has a weight.
        foreach (ToadObjectType ot in Enum.GetValues(typeof(ToadObjectType)))
        {
            if (!m_objectWeight.ContainsKey(ot))
                m_objectWeight.Add(ot, order++);
        }
    }

    /// <summary>
    /// Comparison for List.Sort: type weight first, then object name.
    /// </summary>
    private int objectsSorter(ObjectRecord first, ObjectRecord second)
    {
        int value, value2;
        // Fallback weight above every assigned one, so a value absent from the table sorts after
        // all known types.
        value = value2 = Enum.GetValues(typeof(ToadObjectType)).Length + 100;

        if (m_objectWeight.ContainsKey(first.ObjectType))
            value = m_objectWeight[first.ObjectType];

        if (m_objectWeight.ContainsKey(second.ObjectType))
            value2 = m_objectWeight[second.ObjectType];

        // A Login (0) against a Table (7) gives -1, so the login is scripted first.
        if(value != value2) return value <= value2 ? -1 : 1;

        // Same type falls back to name order, so tables "Orders" and "Customers" come out as
        // "Customers" then "Orders".
        return first.ObjectName.CompareTo(second.ObjectName);
    }

    #endregion
  }
}
