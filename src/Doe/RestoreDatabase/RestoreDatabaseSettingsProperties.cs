/*
 * Holds the restore-database settings shown in a property grid and builds the list of backup sets
 * a SQL Server restore can draw on. SourceForRestoreDatabase picks the mode: the backup history of
 * SourceDatabase, or the backup files and devices in ListBackupMediaFiles and
 * ListBackupMediaDevices. UpdateListSourses refills the list for the current mode and raises
 * PropertiesChanged; it runs from the constructor, from UpdateData and from the setters that
 * change the source. SetSourses_ColumnUse keeps the Restore flags of the listed sets consistent
 * when one is toggled, and then picks the type L set whose marked transactions feed the
 * transaction-log rows. GetFilesFromSource loads the data files of the first set marked for
 * restore, and UpdateFilesRestoreAs renames their targets. The _updateDataSource and
 * _updateListTransactions flags gate the server queries: repeated calls skip them until a flag is
 * set again or bForce is passed.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.SqlServer.Query;
using System.Collections.Generic;
using Quest.Toad.GlobalizedProperties;
using System.Collections;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.Gui.Confirmations;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;


namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// Derives from BaseGlobalizedObject. Its CalculateEditable and CalculateVisible overrides
    /// below decide, from the current flags, which grid rows can be edited and which are shown. Its
    /// Events list stores the PropertiesChanged handlers.
    /// </summary>
    public sealed class RestoreDatabaseSettingsProperties : BaseGlobalizedObject
    {
        #region fields

        /// <summary>
        /// Set from the constructor and replaceable through Trl. Some queries reach the server
        /// through _trl.Connection or Trl.Connection and others through _connection, so after Trl
        /// is reassigned the two groups use different connections.
        /// </summary>
        private ITrl _trl;
        /// <summary>
        /// Captured once from trl.Connection in the constructor and not updated when Trl changes.
        /// </summary>
        private IConnection _connection;

        private RestoreDatabaseOptionsProperties _optionsProperties;

        /// <summary>
        /// Fallback that LastIndexSource returns when no set in the active list is marked for
        /// restore.
        /// </summary>
        private int _lastIndexSource;

        /// <summary>
        /// Chooses between the file-group history query and the plain history query. It also
        /// selects which source types GetInfoSources keeps and which toggle rules
        /// SetSourses_ColumnUse applies. It starts false.
        /// </summary>
        private bool _restoreFileGroups;

        /// <summary>
        /// Dirty flag for the source list: while false, UpdateListSourses does nothing unless
        /// bForce is passed. Setters that change the source set it, and each reload clears it.
        /// </summary>
        private bool _updateDataSource;
        /// <summary>
        /// Dirty flag for the marked-transaction list. GetMarkedTransactionsForSource queries the
        /// server only while it is true and clears it afterwards.
        /// </summary>
        private bool _updateListTransactions;

        private bool _setSingleUserMode;

        private bool _restoreToNewDatabase;

        private string _restoreToDatabase;

        /// <summary>
        /// True means the sources come from the backup history of _sourceDatabase (the
        /// _sourcesDatabasesProperties list); false means they come from the chosen backup files
        /// and devices (the _sourcesDevicesProperties list).
        /// </summary>
        private bool _sourceForRestoreDatabase;
        private string _sourceDatabase;

        /// <summary>
        /// The type L set whose marked transactions are listed. While null, CalculateVisible hides
        /// every transaction-log row.
        /// </summary>
        private RestoreDatabaseSourceProperties _lastSourceForMarkedTransactions;
        /// <summary>
        /// The first set marked Restore in the active list, as set by GetSourceForFiles;
        /// GetFilesFromSource loads its data files.
        /// </summary>
        private RestoreDatabaseSourceProperties _lastSourceForData;

        private RestoreDatabaseTransactionProperties _lastMarkTransaction;
        private string _lastMarkTransactionString;

        private int _cpuAffinity;

        private List<RestoreDatabaseProcessorProperties> _listProcessors;

        /// <summary>
        /// Rebuilt by each device or file scan. Sets read from several media appear only once,
        /// grouped by BackupSetGUID.
        /// </summary>
        private List<RestoreDatabaseSourceProperties> _sourcesDevicesProperties;
        private List<RestoreDatabaseSourceProperties> _sourcesDatabasesProperties;

        /// <summary>
        /// Snapshots of the source lists keyed by BackupSetGUID. UpdateData uses them to carry each
        /// set's Restore flag across a reload.
        /// </summary>
        private Hashtable _hashTableSourcesDevicesProperties;
        private Hashtable _hashTableSourcesDatabasesProperties;

        /// <summary>
        /// Inputs to the device and file scan. GetInfoSources removes from these same lists any
        /// entry whose header cannot be read.
        /// </summary>
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaFiles;
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaDevices;


        private bool _restoreTransactionsTo;

        private bool _restoreDatabaseToPointInTime;

        private DateTime _restoreTransactionsPointDate;

        private EnumRecoveryState _recoveryState;

        /// <summary>
        /// Key under which PropertiesChanged handlers are stored in the inherited Events list.
        /// </summary>
        private static readonly object oPropertiesChangedKey = new object();

        /// <summary>
        /// Raised after a source reload, a change of destination database and each toggle in
        /// SetSourses_ColumnUse.
        /// </summary>
        public event EventHandler PropertiesChanged
        {
            add { Events.AddHandler(oPropertiesChangedKey, value); }
            remove { Events.RemoveHandler(oPropertiesChangedKey, value); }
        }

        #endregion

        #region ctr

        /// <summary>
        /// The order matters: every list and LastMarkTransaction must exist before the first scan.
        /// Because _updateDataSource starts true, the UpdateListSourses call at the end always
        /// queries the server. The defaults (database mode, no file groups) send that first scan
        /// through GetInfoSourceFromDatabase.
        /// </summary>
        public RestoreDatabaseSettingsProperties(ITrl trl, RestoreDatabaseOptionsProperties optionsProperties)
        {
            _trl = trl;
            _connection = trl.Connection;

            _optionsProperties = optionsProperties;

            _restoreFileGroups = false;
            _updateDataSource = true;
            _updateListTransactions = true;

            _setSingleUserMode = false;

            _cpuAffinity = 0;

            _listProcessors = new List<RestoreDatabaseProcessorProperties>();

            if(trl is DatabaseTrl)
            {
                // For a DatabaseTrl, both the source and the destination default to the parser's
                // Schema, so the restore initially targets the same database it reads history
                // from.
                _restoreToDatabase = _sourceDatabase = ((DatabaseTrl)trl).Parser.Schema;
            }
            else
            {
                // With an empty source database, the first scan only clears the database source
                // list and runs no history query.
                _restoreToDatabase = string.Empty;
                _sourceDatabase = string.Empty;
            }
            _sourceForRestoreDatabase = true;
            _lastSourceForMarkedTransactions = null;
            _lastSourceForData = null;

            _sourcesDevicesProperties = new List<RestoreDatabaseSourceProperties>();
            _sourcesDatabasesProperties = new List<RestoreDatabaseSourceProperties>();

            _listBackupMediaFiles = new List<RestoreDatabaseBackupMediaSourceProperties>();
            _listBackupMediaDevices = new List<RestoreDatabaseBackupMediaSourceProperties>();

            _hashTableSourcesDevicesProperties = new Hashtable();
            _hashTableSourcesDatabasesProperties = new Hashtable();

            _restoreTransactionsTo = false;
            _restoreDatabaseToPointInTime = true;
            // Used as the point-in-time value until the user edits it; the getter hides it while
            // point-in-time restore is off.
            _restoreTransactionsPointDate = DateTime.Now;

            LastMarkTransaction = new RestoreDatabaseTransactionProperties();

            RestoreSource = new RestoreDatabaseSourceProperties(trl);

            // Runs before the scan, which reads OptionsProperties.LSInstall; UpdateData keeps the
            // same order.
            OptionsProperties.LoadDateForLiteSpeed();
            UpdateListSourses(this, OptionsProperties, false);
        }

        #endregion

        #region properties

        [Browsable(false)]
        public bool RestoreToNewDatabase
        {
            get { return _restoreToNewDatabase; }
        }

        /// <summary>
        /// Offers a drop-down list filled by GetEditValuesList, but typed names are accepted too; a
        /// name the server does not list marks the restore as going to a new database.
        /// </summary>
        [PropertyOrder(0)]
        [GlobalizedCategory("Destination")]
        [GlobalizedName("To database")]
        [Editor(typeof(ContextDropDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string RestoreToDatabase
        {
            get
            {
                return _restoreToDatabase;
            }
            set
            {
                // A repeated value does nothing: there is no server query and no event.
                if(_restoreToDatabase != value)
                {
                    // Queries the server's database list on every change. List.Contains compares
                    // case-sensitively, so with "master" on the server the value "Master" sets
                    // RestoreToNewDatabase to true.
                    if(!GetListDataBase().Contains(value))
                    {
                        _restoreToNewDatabase = true;
                    }
                    else
                    {
                    	_restoreToNewDatabase = false;
                    }
                    _restoreToDatabase = value;
                    RaisePropertiesChanged();
                }
                
            }
        }

        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Destination")]
        [GlobalizedName("Set database single user mode")]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(50)]
        public bool SetSingleUserMode
        {
            get { return _setSingleUserMode; }
            set { _setSingleUserMode = value; }
        }

        [Browsable(false)]
        public bool SourceForRestoreDatabase
        {
            get
            {
                return _sourceForRestoreDatabase;
            }
            // Changing the mode marks the sources dirty and reloads the newly selected list right
            // away, after OnPropertiesUpdated. Setting the same value skips both.
            set
            {
                if(_sourceForRestoreDatabase != value)
                {
                    _sourceForRestoreDatabase = value;
					OnPropertiesUpdated(this, EventArgs.Empty);

                    _updateDataSource = true;
                    UpdateListSourses(this, OptionsProperties, false);
                }
            }
        }

        /// <summary>
        /// The getter wraps the comma-separated names from SourcesForRestoreDatabase. The setter
        /// takes both media lists from a RestoreDatabaseSpecifyBackupProperties value, or resets
        /// them to empty for any other ObjectValue, and then rescans.
        /// </summary>
        [Browsable(false)]
        [DoNotUse("Not use actually. Remove together with using classes.")]
		public EditorData SourceForRestoreEditorDevice
        {
            get
            {
                return new EditorData
                           {
                               Connection = _connection,
                               ObjectValue = SourcesForRestoreDatabase
                           };
            }
            set
            {
				if (value.ObjectValue is RestoreDatabaseSpecifyBackupProperties)
				{
					_listBackupMediaDevices = ((RestoreDatabaseSpecifyBackupProperties)value.ObjectValue).ListBackupMediaDevices;
					_listBackupMediaFiles = ((RestoreDatabaseSpecifyBackupProperties)value.ObjectValue).ListBackupMediaFiles;
				}
				else
				{
					_listBackupMediaDevices = new List<RestoreDatabaseBackupMediaSourceProperties>();
					_listBackupMediaFiles = new List<RestoreDatabaseBackupMediaSourceProperties>();
				}

                // The rescan reads the media lists that were just replaced and may remove
                // unreadable entries from them.
                _updateDataSource = true;
                UpdateListSourses(this, OptionsProperties, false);
            }
        }

        [GlobalizedCategory("Transaction Log")]
        [PropertyOrder(60)]
        [GlobalizedName("Restore transaction log")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool RestoreTransactionsTo
        {
            get
            {
                return _restoreTransactionsTo;
            }
            // This flag, RestoreTransactionsToPointInTime and the point date drive the nested
            // visibility rules in CalculateVisible and CalculateEditable.
            set
            {
                _restoreTransactionsTo = value;
				OnPropertiesUpdated(this, EventArgs.Empty);
            }
        }

		[GlobalizedName("To a point in time")]
        [GlobalizedCategory("Transaction Log")]
        [PropertyOrder(70)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool RestoreTransactionsToPointInTime
        {
            get { return _restoreDatabaseToPointInTime; }
            set
            {
                _restoreDatabaseToPointInTime = value;
                OnPropertiesUpdated(this, EventArgs.Empty);
            }
        }

        [Editor(typeof(DateAndTimeEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[PropertyOrder(75)]
        [GlobalizedCategory("Transaction Log")]
        [GlobalizedName("Date and time")]
        [Browsable(true)]
        [TypeConverter(typeof(DoeDateTimeConverter))]
        public DateTime RestoreTransactionsPointDate
        {
            // While point-in-time restore is off, every read returns the current time. The stored
            // value is kept and comes back once the flag is turned on again.
            get
            {
                if (_restoreDatabaseToPointInTime)
                    return _restoreTransactionsPointDate;
                return DateTime.Now;
            }
            set
            {
                _restoreTransactionsPointDate = value;
                OnPropertiesUpdated(this, EventArgs.Empty);
            }
        }

        [PropertyOrder(85)]
        [GlobalizedCategory("Transaction Log")]
        [GlobalizedName("Marked transactions")]
        [Editor(typeof(RestoreDatabaseSelectMarkedTranEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(EditorDataConverterWValidation))]
        public EditorData MarkedTransactions
        {
            // Null when there is no source for marked transactions. Otherwise the editor receives
            // the text of the last included mark, not the list itself.
            get
            {
                if(SourceTransactions != null)
                {
                    return new EditorData
                               {
                                   ObjectValue = LastMarkTransactionString,
                                   Connection = _connection
                               };
                }
                return null;
            }
            // Expects ObjectValue to be the edit form. It copies the form's marked-transaction
            // list and Include flag, and SetDataForSourceTransactions then picks the last included
            // mark. CalculateEditable makes this row editable only while SourceTransactions is not
            // null.
            set
            {
                SourceTransactions.ListMarkTransactions = ((RestoreDatabaseSelectMarkedTranEditForm)value.ObjectValue).ListMarkedTransactions;
                SetDataForSourceTransactions();

                _include = ((RestoreDatabaseSelectMarkedTranEditForm)value.ObjectValue).Include;
                SetDataForSourceTransactions();
            }
        }

        /// <summary>
        /// Placeholder row with the same name and order as MarkedTransactions that always shows an
        /// empty string. CalculateVisible shows it instead of MarkedTransactions when the source
        /// holds no marked transactions, so at most one of the two rows appears.
        /// </summary>
        [PropertyOrder(85)]
        [GlobalizedCategory("Transaction Log")]
        [GlobalizedName("Marked transactions")]
        public string MarkedTransactionsString
        {
            get { return string.Empty; }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(100)]
        [GlobalizedName("Replace existing database")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool OverwriteExistingDatabase { get; set; }

        /// <summary>
        /// Editable only while RecoveryState is RESTORE_WITH_RECOVERY, though it stays visible in
        /// every state.
        /// </summary>
        [GlobalizedName("Preserve replication settings")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(110)]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool PreserverRepticationSettings { get; set; }

        [PropertyOrder(120)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Prompt before restoring each backup")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool PromtBeforeRestoringBackup { get; set; }

        [GlobalizedName("Generate new broker")]
        [PropertyOrder(125)]
        [GlobalizedCategory("Options")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool GenerateNewBroker { get; set; }

        [PropertyOrder(130)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Restrict access to the restored database")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public bool RestrictAccessRestoredDataBase { get; set; }

        /// <summary>
        /// Besides raising the update event, this value controls two rows: UndoFile is shown only
        /// for RESTORE_WITH_STANDBY, and the replication row is editable only for
        /// RESTORE_WITH_RECOVERY.
        /// </summary>
        [PropertyOrder(140)]
        [GlobalizedName("Recovery state")]
        [GlobalizedCategory("Options")]
        public EnumRecoveryState RecoveryState
        {
            get { return _recoveryState; }
            set
            {
                _recoveryState = value;
                OnPropertiesUpdated(this, EventArgs.Empty);
            }
        }

        [GlobalizedName("Undo file")]
        [PropertyOrder(150)]
        [GlobalizedCategory("Options")]
        [TypeConverter(typeof (EditorDataConverterWValidation))]
        [Editor(typeof (NetworkFileEditor), typeof (System.Drawing.Design.UITypeEditor))]
        public EditorData UndoFile
        {
            // Wraps RestoreSource.UndoFile for the network file editor, together with the
            // connection of the current Trl.
            get
            {
                return new EditorData(RestoreSource.UndoFile)
                       {
                           Connection = Trl.Connection, 
                           ObjectValue = RestoreSource.UndoFile
                       };
            }
            // Casts ObjectValue to string, so the editor must hand back a string or null.
            set { RestoreSource.UndoFile = (string) value.ObjectValue; }
        }

        #endregion

        #region not binding

        public RestoreDatabaseOptionsProperties OptionsProperties
        {
            get
            {
                return _optionsProperties;
            }
        }

        /// <summary>
        /// Returns the list for the current mode. The scan methods may replace that list with a new
        /// object, so a reference kept from an earlier read can go stale.
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseSourceProperties> SoursesProperties
        {
            get
            {
                if(_sourceForRestoreDatabase)
                {
                    return _sourcesDatabasesProperties;
                }
                return _sourcesDevicesProperties;
            }
        }

        [Browsable(false)]
        public string SourceDatabase
        {
            get
            {
                return _sourceDatabase;
            }
            // Only marks the sources dirty. The new database takes effect at the next
            // UpdateListSourses or UpdateData call.
            set
            {
                if(_sourceDatabase != value)
                {
                    _sourceDatabase = value;
                    _updateDataSource = true;
                }
            }
        }

        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaFiles
        {
            get { return _listBackupMediaFiles; }
            set { _listBackupMediaFiles = value; }
        }

        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaDevices
        {
            get { return _listBackupMediaDevices; }
            set { _listBackupMediaDevices = value; }
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        [Browsable(false)]
        public RestoreDatabaseSourceProperties SourceTransactions
        {
            get
            {
                return _lastSourceForMarkedTransactions;
            }
            set
            {
                _lastSourceForMarkedTransactions = value;
            }
        }

        /// <summary>
        /// Scans from the end and returns the last type L set marked Restore. For example, with [D
        /// restore, L restore, L restore, L not restored] it returns the set at index 2. It always
        /// returns null in device mode.
        /// </summary>
        [Browsable(false)]
        public RestoreDatabaseSourceProperties GetSourceForTransactions
        {
            get
            {
                if (_sourceForRestoreDatabase)
                {
                    for (int i = _sourcesDatabasesProperties.Count - 1; i >= 0; i--)
                    {
                        if(_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L && _sourcesDatabasesProperties[i].Restore)
                        {
                            return _sourcesDatabasesProperties[i];
                        }
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        public List<RestoreDatabaseTransactionProperties> GetListMarkTransaction
        {
            // Refreshes the list from the server if it is marked dirty, then returns it.
            // SourceTransactions must not be null here.
            get
            {
                GetMarkedTransactionsForSource();
                return SourceTransactions.ListMarkTransactions;
            }
        }

        [Browsable(false)]
        public RestoreDatabaseSourceProperties SourceData
        {
            get
            {
                return _lastSourceForData;
            }
            set
            {
                _lastSourceForData = value;
            }
        }

        [Browsable(false)]
        public int LastIndexSource
        {
            // Returns the highest index marked Restore in the active list. For example, with flags
            // [true, true, false] it returns 1. When no set is marked, it returns the stored
            // _lastIndexSource instead.
            get
            {
                if(_sourceForRestoreDatabase)
                {
                    for (int i = _sourcesDatabasesProperties.Count - 1; i >= 0; i--)
                    {
                        if(_sourcesDatabasesProperties[i].Restore)
                        {
                            return i;
                        }
                    }
                }
                else
                {
                    for (int i = _sourcesDevicesProperties.Count - 1; i >= 0; i--)
                    {
                        if(_sourcesDevicesProperties[i].Restore)
                        {
                            return i;
                        }
                    }
                }
                return _lastIndexSource;
            }
            set
            {
                _lastIndexSource = value;
            }
        }

        /// <summary>
        /// The MarkedTransactions setter also writes this, copying the Include flag from the edit
        /// form.
        /// </summary>
        bool _include;
        public bool Include
        {
            get { return _include; }
            set
            {
                _include = value;
            }
        }

        [Browsable(false)]
        public int CPUAffinity
        {
            get
            {
                return _cpuAffinity;
            }
            set
            {
                _cpuAffinity = value;
            }
        }

        [Browsable(false)]
        public string LastMarkTransactionString
        {
            get
            {
                return _lastMarkTransactionString;
            }
            set
            {
                _lastMarkTransactionString = value;
            }
        }

        [Browsable(false)]
        public RestoreDatabaseTransactionProperties LastMarkTransaction
        {
            get
            {
                return _lastMarkTransaction;
            }
            set
            {
                _lastMarkTransaction = value;
            }
        }

        [Browsable(false)]
        public RestoreDatabaseSourceProperties RestoreSource { get; set; }

        #endregion

        #region editor function

        /// <summary>
        /// Most rows are always editable. The marked-transaction rows need a type L source, log
        /// restore turned on and point-in-time restore turned off; the placeholder row additionally
        /// needs an empty mark list.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("RestoreFileGroups", true);
            SetEditable("SetSingleUserMode", true);
            SetEditable("RestoreToDatabase", true);
            SetEditable("ToPointInTime", true);
            SetEditable("ToPointDate", true);
            SetEditable("RestoreTransactionsTo", true);
            SetEditable("RestoreTransactionsToPointInTime", true);
            SetEditable("RestoreTransactionsPointDate", true);
            SetEditable("MarkedTransactions", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo && !_restoreDatabaseToPointInTime);			
			SetEditable("MarkedTransactionsString", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo && !_restoreDatabaseToPointInTime &&
														_lastSourceForMarkedTransactions.CountMarkTransactions == 0);
            SetEditable("OverwriteExistingDatabase", true);
            SetEditable("PreserverRepticationSettings", RecoveryState == EnumRecoveryState.RESTORE_WITH_RECOVERY);
            SetEditable("PromtBeforeRestoringBackup", true);
            SetEditable("RestrictAccessRestoredDataBase", true);
            SetEditable("GenerateNewBroker", true);
            SetEditable("RecoveryState", true);
            SetEditable("UndoFile", true);

        }

        /// <summary>
        /// The transaction-log rows appear in a chain, each one needing the one before it. With a
        /// type L source and RestoreTransactionsTo on, the point-in-time row shows; the date row
        /// needs that flag on as well. With the flag off, one of the two marked-transaction rows
        /// shows instead, chosen by whether any marks exist.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("RestoreFileGroups", true);
            SetVisible("RestoreToDatabase", true);
            SetVisible("SetSingleUserMode", true);
            
            SetVisible("ToPointInTime", true);
            SetVisible("RestoreTransactionsTo", _lastSourceForMarkedTransactions != null); 
            
            SetVisible("RestoreTransactionsToPointInTime", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo);
            SetVisible("RestoreTransactionsPointDate", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo && _restoreDatabaseToPointInTime);

			SetVisible("MarkedTransactions", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo && !_restoreDatabaseToPointInTime && _lastSourceForMarkedTransactions.CountMarkTransactions != 0);
			SetVisible("MarkedTransactionsString", _lastSourceForMarkedTransactions != null && _restoreTransactionsTo && !_restoreDatabaseToPointInTime &&
														_lastSourceForMarkedTransactions.CountMarkTransactions == 0);

            SetVisible("OverwriteExistingDatabase", true);
            SetVisible("PreserverRepticationSettings", true);
            SetVisible("PromtBeforeRestoringBackup", true);
            SetVisible("RestrictAccessRestoredDataBase", true);
            SetVisible("GenerateNewBroker", true);
            SetVisible("RecoveryState", true);
            SetVisible("UndoFile", RecoveryState == EnumRecoveryState.RESTORE_WITH_STANDBY);
        }

        /// <summary>
        /// Ignores propertyName and always offers the server's database names with the current
        /// destination selected. It queries the server on every call.
        /// </summary>
        public override EditorData GetEditValuesList(string propertyName)
        {
            return new EditorData
                       {
                           ValuesList = new ArrayList(GetListDataBase()),
                           ObjectValue = _restoreToDatabase
                       };
        }
        #endregion

        #region private function globalization dates

        /// <summary>
        /// Scans the marks from the end and keeps the last one with Include set, formatted as its
        /// name and date. If none is included, the mark becomes null and the text empty; with no
        /// SourceTransactions, both stay unchanged.
        /// </summary>
        private void SetDataForSourceTransactions()
        {
            if(SourceTransactions != null)
            {
                _lastMarkTransaction = null;
                _lastMarkTransactionString = string.Empty;
                for(int i = SourceTransactions.ListMarkTransactions.Count - 1; i >= 0; i--)
                {
                    if(SourceTransactions.ListMarkTransactions[i].Include)
                    {
                        _lastMarkTransaction = SourceTransactions.ListMarkTransactions[i];
                        _lastMarkTransactionString = string.Format("{0} {1}", _lastMarkTransaction.MarkName, _lastMarkTransaction.Date);
                        return;
                    }
                }
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// A static method that works on the instance passed in. It runs only when forced or dirty,
        /// chooses one of three loaders by mode and the file-group flag, raises PropertiesChanged
        /// and clears the dirty flag. Only the plain database loader also reselects
        /// SourceTransactions.
        /// </summary>
        public static void UpdateListSourses(RestoreDatabaseSettingsProperties settingsProperties, RestoreDatabaseOptionsProperties optionsProperties, bool bForce)
        {
            if(bForce || settingsProperties._updateDataSource)
            {
                if(settingsProperties._sourceForRestoreDatabase)
                {
                    if(settingsProperties._restoreFileGroups)
                    {
                        GetInfoForFileGroupsFromDatabase(settingsProperties, optionsProperties);
                    }
                    else
                    {
                        GetInfoSourceFromDatabase(settingsProperties, optionsProperties);
                    }
                }
                else
                {
                    GetInfoSourcesFromDevicesAndFiles(settingsProperties, optionsProperties);
                }
                settingsProperties.RaisePropertiesChanged();

                settingsProperties._updateDataSource = false;
            }
        }

        /// <summary>
        /// Joins the used device names and then the used file paths, separated by commas. For
        /// example, devices [TapeA used, TapeB unused] and files [x.bak used] give "TapeA, x.bak".
        /// </summary>
        private string SourcesForRestoreDatabase
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (var p in _listBackupMediaDevices)
                {
                    if (!p.Use) continue;
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(p.Name);
                }
                foreach (var p in _listBackupMediaFiles)
                {
                    if (!p.Use) continue;
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(p.Path);
                }
                return sb.ToString();
            }
        }


        /// <summary>
        /// Always builds a new list, with the sets found on files first and those on devices after
        /// them. Grouping by BackupSetGUID happens separately within each call, so one set present
        /// on both a file and a device gives two entries.
        /// </summary>
        private static void GetInfoSourcesFromDevicesAndFiles(RestoreDatabaseSettingsProperties settingsProperties, RestoreDatabaseOptionsProperties optionsProperties)
        {
            settingsProperties._sourcesDevicesProperties = new List<RestoreDatabaseSourceProperties>();

            settingsProperties._sourcesDevicesProperties.AddRange(GetInfoSources(settingsProperties, optionsProperties, settingsProperties.ListBackupMediaFiles, true));
            settingsProperties._sourcesDevicesProperties.AddRange(GetInfoSources(settingsProperties, optionsProperties, settingsProperties.ListBackupMediaDevices, false));
        }

        /// <summary>
        /// Reads the backup headers of each media entry and merges the returned sets by
        /// BackupSetGUID. For example, when both a.bak and b.bak hold set G1, G1 appears once and
        /// lists both media. An entry whose headers cannot be read is shown as an error and removed
        /// from the caller's list.
        /// </summary>
        private static List<RestoreDatabaseSourceProperties> GetInfoSources(
            RestoreDatabaseSettingsProperties restoreDatabaseSettingsProperties, RestoreDatabaseOptionsProperties optionsProperteis, List<RestoreDatabaseBackupMediaSourceProperties> list, bool files)
        {
            var newProperties = new List<RestoreDatabaseSourceProperties>();

            for (int i = 0; i < list.Count; i++)
            {
                bool bLS = false;

                List<RestoreDatabaseSourceProperties> newPropetiesTemp = null;

                try
                {
                    var restoreDatabaseSourceFileDeviceInfoTrl = RestoreDatabaseSourceFileDeviceInfoTrl.GetRestoreDatabaseSourceFileInfoTrl(
                                                                                                            GetScriptForMediaFileOrDevice(
                                                                                                                list[i],
                                                                                                                                          files,
                                                                                                                                          false),
                                                                                                            restoreDatabaseSettingsProperties._trl.Connection);
                    // SourseInfo may hold several sets from one media entry; each is checked
                    // against the type filter below.
                    newPropetiesTemp = restoreDatabaseSourceFileDeviceInfoTrl.SourseInfo;
                }
                catch (DatabaseException sqlExc)
                {
                    // Only a DatabaseException with error number -1 is reported and the entry
                    // dropped; any other error number propagates out of the scan.
                    if (sqlExc.ErrorNumber == -1)
                    {
                        newPropetiesTemp = null;
                        ShowError(sqlExc);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (SqlException sqlExc)
                {
                    bool showError = true;
                    // When OptionsProperties.LSInstall is set, a failed standard header read is
                    // retried with the alternate script, and success marks every set from this
                    // media with LiteSpeedBackup. Only reading SourseInfo is inside the inner try,
                    // so an exception thrown while building the alternate query leaves this catch.
                    if (optionsProperteis.LSInstall)
                    {
                        var restoreDatabaseSourceFileDeviceInfoLSTrl = RestoreDatabaseSourceFileDeviceInfoLSTrl.GetRestoreDatabaseSourceFileDeviceInfoLSTrl(
                           GetScriptForMediaFileOrDevice(
                           list[i],
                                                         files,
                                                         true),
                           list[i].Path,
                           restoreDatabaseSettingsProperties._trl.Connection);
                        try
                        {
                            newPropetiesTemp = restoreDatabaseSourceFileDeviceInfoLSTrl.SourseInfo;
                            bLS = true;
                            showError = false;


                        }
                        catch
                        {
                            newPropetiesTemp = null;
                        }
                    }
                    if (showError)
                    {
                        ShowError(sqlExc);
                    }
                }
                // Removing the entry shifts the later ones down, and the decrement makes the loop
                // read the next entry at the same index.
                if (newPropetiesTemp == null)
                {
                    list.RemoveAt(i);
                    i--;
                }
                else
                {
                    foreach (var itemS in newPropetiesTemp)
                    {
                        if ((restoreDatabaseSettingsProperties._restoreFileGroups &&
                            (itemS.MediaSourceType == EnumBackupMediaSourceType.D ||
                            itemS.MediaSourceType == EnumBackupMediaSourceType.F ||
                            itemS.MediaSourceType == EnumBackupMediaSourceType.L ||
                            itemS.MediaSourceType == EnumBackupMediaSourceType.G))
                            ||
                            (!restoreDatabaseSettingsProperties._restoreFileGroups &&
                            (itemS.MediaSourceType == EnumBackupMediaSourceType.D ||
                            itemS.MediaSourceType == EnumBackupMediaSourceType.I ||
                            itemS.MediaSourceType == EnumBackupMediaSourceType.L)))
                        {
                            itemS.LiteSpeedBackup = bLS;
                            if (newProperties.Count == 0)
                            {
                                newProperties.Add(itemS);
                                itemS.MediaSourceProperties.Add(list[i]);
                            }
                            else
                            {
                                bool add = true;
                                foreach (var item in newProperties)
                                {
                                    // When a set is already present, only the media entry is added
                                    // to it; the newly read copy, with its own flags, is
                                    // discarded.
                                    if (item.BackupSetGUID == itemS.BackupSetGUID)
                                    {
                                        item.MediaSourceProperties.Add(list[i]);
                                        add = false;
                                        break;
                                    }
                                    
                                }
                                if(add)
                                {
                                    newProperties.Add(itemS);
                                    itemS.MediaSourceProperties.Add(list[i]);
                                }
                            }
                        }
                    }
                }
            }
            return newProperties;
        }

        /// <summary>
        /// The status-bar message appears only when database exceptions are displayed, and only if
        /// generic-error confirmations are not suppressed or ignored confirmations are not
        /// displayed. The confirmation form is shown in every case.
        /// </summary>
        private static void ShowError(Exception exc)
        {
            var message = Global.GetString(typeof(RestoreDatabaseSettingsProperties), "SQL Server Database Error");

            if (Global.Settings.DisplayDatabaseExceptions)
            {
                if (ConfirmationForm.CheckSupressed(Confirmations.OnGenericError) == DialogResult.None || !Global.Settings.DisplayIgnoredConfirmations)
                {
                    Global.DisplayStatusMessage(330,
                        Global.GetString(typeof(RestoreDatabaseSettingsProperties), "{0}: {1}", message, exc.Message));
                }
            }

            ConfirmationForm.Show(Confirmations.OnGenericError, ConfirmationButtons.OK, SystemIcons.Error, Global.GetString(typeof(RestoreDatabaseSettingsProperties), "Database Error"), message, exc.HelpLink, exc.Message);
        }

        /// <summary>
        /// With no source database, it clears the existing list object in place. Otherwise it
        /// builds a new list from the backup history, loads each set's media by MediaSetID and tags
        /// every media entry as Database media.
        /// </summary>
        private static void GetInfoSourceFromDatabase(RestoreDatabaseSettingsProperties settingsProperties, RestoreDatabaseOptionsProperties optionsProperties)
        {
            if(string.IsNullOrEmpty(settingsProperties._sourceDatabase))
            {
                settingsProperties._sourcesDatabasesProperties.Clear();
            }
            else
            {
                settingsProperties._sourcesDatabasesProperties = new List<RestoreDatabaseSourceProperties>();

                var restoreDatabaseSourceDatabaseInfoTrl = RestoreDatabaseSourceDatabaseInfoTrl.GetRestoreDatabaseSourceDatabaseInfoTrl(
                                                                                                        settingsProperties._sourceDatabase,
                                                                                                        DateTime.MaxValue,
                                                                                                        false,
                                                                                                        settingsProperties._connection);
                List<RestoreDatabaseBackupMediaSourceProperties> newListMSP;
                foreach (var item in restoreDatabaseSourceDatabaseInfoTrl.ListSources)
                {
                    var restoreDatabaseBackupMediaListTrl = RestoreDatabaseBackupMediaListTrl.GetRestoreDatabaseBackupMediaListTrl(
                                                                                                        item.MediaSetID, 
                                                                                                        settingsProperties._trl.Connection);

                    newListMSP = (item.MediaSourceProperties = restoreDatabaseBackupMediaListTrl.BackupMediaSources);
                    foreach(var it in newListMSP)
                    {
                        it.MediaType = EnumBackupMedia.Database;
                    }

                    // True only when LSInstall is set, the set has media and every media entry
                    // carries the flag. For example, two media with only one flagged give false.
                    item.LiteSpeedBackup = optionsProperties.LSInstall && newListMSP.Any() && newListMSP.All(mediaSourcePar => mediaSourcePar.LiteSpeedBackup);

                    if(optionsProperties.LSInstall)
                    {
                        if(newListMSP.Count > 0)
                        {
                            // Attached files are loaded from the path of the first media entry
                            // only.
                            item.LoadAttachedFiles(newListMSP[0].Path, settingsProperties._trl.Connection);
                        }
                    }
                    settingsProperties._sourcesDatabasesProperties.Add(item);
                }
            }
            // Runs even for an empty source, so the options see the cleared list.
            optionsProperties.UpdateBySources(settingsProperties._sourcesDatabasesProperties);

            // A new source list invalidates the cached marks. Reselecting SourceTransactions picks
            // the last restored type L set in the fresh list, which is null while nothing is
            // marked Restore.
            settingsProperties._updateListTransactions = true;
            settingsProperties._updateDataSource = false;

            settingsProperties.SourceTransactions = settingsProperties.GetSourceForTransactions;
        }

        /// <summary>
        /// Queries the marks for the source's database within its FirstLSN to LastLSN range, at
        /// most once until _updateListTransactions is set again.
        /// </summary>
        private void GetMarkedTransactionsForSource()
        {
            if(_updateListTransactions && _lastSourceForMarkedTransactions != null)
            {
                var restoreDatabaseMarkTransactionsListTrl = RestoreDatabaseMarkTransactionsListTrl.GetRestoreDatabaseMarkTransactionsListTrl(
                    _lastSourceForMarkedTransactions.DatabaseName,
                    _lastSourceForMarkedTransactions.FirstLSN,
                    _lastSourceForMarkedTransactions.LastLSN,
                    _trl.Connection);

                _lastSourceForMarkedTransactions.ListMarkTransactions = restoreDatabaseMarkTransactionsListTrl.ListMarkTransactions;
                _updateListTransactions = false;
            }
        }

        /// <summary>
        /// Unlike the plain loader, an empty source name leaves the current list and the options
        /// untouched. It also sets no LiteSpeedBackup flags, loads no attached files and does not
        /// reselect SourceTransactions.
        /// </summary>
        private static void GetInfoForFileGroupsFromDatabase(RestoreDatabaseSettingsProperties settingsProperties, RestoreDatabaseOptionsProperties optionsProperties)
        {
            if(!string.IsNullOrEmpty(settingsProperties._sourceDatabase))
            {
                settingsProperties._sourcesDatabasesProperties = new List<RestoreDatabaseSourceProperties>();

                var restoreDatabaseFileGroupsListDatabaseInfoTrl = RestoreDatabaseFileGroupsListDatabaseInfoTrl.GetRestoreDatabaseFileGroupsListDatabaseInfoTrl(
                    settingsProperties._sourceDatabase,
                    DateTime.MaxValue,
                    false,
                    settingsProperties._connection);

                foreach (var item in restoreDatabaseFileGroupsListDatabaseInfoTrl.ListSources)
                {
                    var restoreDatabaseBackupMediaListTrl = RestoreDatabaseBackupMediaListTrl.GetRestoreDatabaseBackupMediaListTrl(
                            item.MediaSetID,
                                                                                                                        settingsProperties._trl.Connection);
                    item.MediaSourceProperties = restoreDatabaseBackupMediaListTrl.BackupMediaSources;

                    foreach (var it in item.MediaSourceProperties)
                    {
                        it.MediaType = EnumBackupMedia.Database;
                    }
                    settingsProperties._sourcesDatabasesProperties.Add(item);
                }
                optionsProperties.UpdateBySources(settingsProperties._sourcesDatabasesProperties);
            }
        }

        /// <summary>
        /// Takes the first (lowest-index) set marked Restore, whereas LastIndexSource takes the
        /// last; if none is marked, the data source becomes null.
        /// </summary>
        private void GetSourceForFiles()
        {
            if(_sourceForRestoreDatabase)
            {
                foreach (var item in _sourcesDatabasesProperties)
                {
                    if(item.Restore)
                    {
                        _lastSourceForData = item;
                        return;
                    }
                }
                _lastSourceForData = null;
            }
            else
            {
                foreach (var item in _sourcesDevicesProperties)
                {
                    if(item.Restore)
                    {
                        _lastSourceForData = item;
                        return;
                    }
                }
                _lastSourceForData = null;
            }
        }

        /// <summary>
        /// Queries the server through the current Trl on every call.
        /// </summary>
        private List<string> GetListDataBase()
        {
            return DatabaseListTrl.GetDatabaseListTrl(Trl.Connection).DatabasesList;
        }

        /// <summary>
        /// Lists the database names returned by the restore-source query, using the connection
        /// captured at construction.
        /// </summary>
        private List<string> GetListBackupDatabases()
        {
            return RestoreDatabaseSourceDatabasesListTrl.GetRestoreDatabaseSourceDatabasesListTrl(_connection).DatabasesList;
        }

        /// <summary>
        /// Works only on the device list. With resetLS true, it clears Restore on sets flagged
        /// LiteSpeedBackup; with false, it clears the unflagged ones. UseLiteSpeed then records
        /// which kind remains, so one selection never mixes both kinds.
        /// </summary>
        private void ResetSelectBackupMediaSourceType(bool resetLS)
        {
            foreach (var item in _sourcesDevicesProperties)
            {
                if (resetLS)
                {
                    if (item.LiteSpeedBackup)
                        item.Restore = false;
                }
                else
                {
                    if (!item.LiteSpeedBackup)
                        item.Restore = false;
                }
            }
            OptionsProperties.UseLiteSpeed = !resetLS;
            OnPropertiesUpdated(this, EventArgs.Empty);
        }

        #endregion

        #region public static methods

        /// <summary>
        /// Builds the source clause and formats it into the standard or the alternate header
        /// template. A file or non-tape device contributes its path as a script string; a tape
        /// device contributes its name in square brackets. For example, a file with
        /// liteSpeedRestore false gives "DISK = " followed by the quoted path.
        /// </summary>
        public static string GetScriptForMediaFileOrDevice(RestoreDatabaseBackupMediaSourceProperties properties, bool isMediaFile, bool liteSpeedRestore)
        {
            string sScript = (liteSpeedRestore ? "@filename = " : "DISK = ");
            if (isMediaFile)
            {
                sScript += DoeUtils.EncloseInScriptString(properties.Path);
            }
            else
            {
                if (properties.TypeBackupDevice == EnumBackupDeviceType.Tape)
                {
                    sScript += DoeUtils.EncloseInSquareBrackets(properties.Name);
                }
                else if (liteSpeedRestore)
                {
                    sScript += DoeUtils.EncloseInScriptString(properties.Path);
                }
                else
                {
                    sScript += DoeUtils.EncloseInScriptString(properties.Path);
                }
            }

            if (!liteSpeedRestore)
            {
                return string.Format(Quest.Toad.SqlServer.Query.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfo, sScript);
            }

            return string.Format(Quest.Toad.SqlServer.Query.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoLS, sScript);
        }

        /// <summary>
        /// Forces both reloads while keeping the user's choices. It snapshots the Restore flags by
        /// BackupSetGUID, rescans and copies the flags back to sets with matching GUIDs. Sets that
        /// are new after the rescan keep their own flags, because the Hashtable indexer returns
        /// null for a missing key.
        /// </summary>
        public void UpdateData(int indexPage)
        {
            _updateDataSource = true;
            _updateListTransactions = true;

            // The database snapshot is cleared on every call, but the device snapshot only in
            // device mode. Hashtable.Add throws ArgumentException if two sets in the list share a
            // BackupSetGUID.
            _hashTableSourcesDatabasesProperties.Clear();
            if (_sourceForRestoreDatabase)
            {
                foreach (var item in _sourcesDatabasesProperties)
                {
                    _hashTableSourcesDatabasesProperties.Add(item.BackupSetGUID, item);
                }
            }
            else
            {
                _hashTableSourcesDevicesProperties.Clear();
                foreach (var item in _sourcesDevicesProperties)
                {
                    _hashTableSourcesDevicesProperties.Add(item.BackupSetGUID, item);
                }
            }

            // Options data is reloaded before the scan, matching the order in the constructor.
            OptionsProperties.LoadDateForLiteSpeed();

            UpdateListSourses(this, OptionsProperties, false);

            if (_sourceForRestoreDatabase)
            {
                foreach (var item in _sourcesDatabasesProperties)
                {
                    var prevItem = _hashTableSourcesDatabasesProperties[item.BackupSetGUID] as RestoreDatabaseSourceProperties;
                    if (prevItem != null)
                    {
                        item.Restore = prevItem.Restore;
                   }
                }
                // Reselected after the flags are restored, so the transaction source reflects the
                // user's previous selection rather than the fresh defaults.
                SourceTransactions = GetSourceForTransactions;
            }
            else
            {
                foreach (var item in _sourcesDevicesProperties)
                {
                    var prevItem = _hashTableSourcesDevicesProperties[item.BackupSetGUID] as RestoreDatabaseSourceProperties;
                    if (prevItem != null)
                    {
                        item.Restore = prevItem.Restore;
                    }
                }
            }

            // A nonzero page also reloads the data files, carrying each file's RestoreAs across by
            // OriginalFileName. GetFilesFromSource may choose a different data source, and files
            // with unmatched names keep their new values.
            if (indexPage != 0)
            {
                if (_lastSourceForData != null)
                {
                    var hashFiles = new Hashtable();
                    foreach (var item in _lastSourceForData.RestoreFilesProperties)
                    {
                        hashFiles.Add(item.OriginalFileName, item);
                    }

                    GetFilesFromSource(this, OptionsProperties);

                    foreach (var item in _lastSourceForData.RestoreFilesProperties)
                    {
                        var prevItem = hashFiles[item.OriginalFileName] as RestoreDatabaseFileProperties;
                        if (prevItem != null)
                        {
                            item.RestoreAs = prevItem.RestoreAs;
                            item.RestoreAs_BeforeEdited = item.RestoreAs;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the Restore flag of a set and adjusts the others so the selection stays
        /// consistent. The rules depend on the mode and the file-group flag. The set must belong to
        /// the active list, because IndexOf returns -1 for any other object and the index writes
        /// below would then throw.
        /// </summary>
        public void SetSourses_ColumnUse(RestoreDatabaseSourceProperties source)
        {
            // The target state is the opposite of the set's current flag.
            bool restore = !source.Restore;

            if (_sourceForRestoreDatabase)
            {
                int index = _sourcesDatabasesProperties.IndexOf(source);

                if (_restoreFileGroups == false)
                {
                    // Unchecking a type D set unchecks every set in the list. Checking one changes
                    // only that set.
                    if (source.MediaSourceType == EnumBackupMediaSourceType.D)
                    {
                        if (!restore)
                        {
                            foreach (var item in _sourcesDatabasesProperties)
                            {
                                item.Restore = false;
                            }
                        }
                        else
                        {
                            _sourcesDatabasesProperties[index].Restore = restore;
                        }
                    }

                    if (source.MediaSourceType == EnumBackupMediaSourceType.L)
                    {
                        bool uncheck2 = restore;
                        if (restore)
                        {
                            bool UDI = false;
                            for (int i = _sourcesDatabasesProperties.Count - 1; i >= 0; i--)
                            {
                                if (i == index)
                                {
                                    uncheck2 = !uncheck2;
                                }
                                if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D
                                    ||
                                (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I && !UDI && i < index))
                                {
                                    if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I)
                                    {
                                        UDI = true;
                                        uncheck2 = !uncheck2;
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                    if (!_sourcesDatabasesProperties[i].Restore)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                }
                                else
                                {
                                    if (UDI && _sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                    else
                                    {
                                        _sourcesDatabasesProperties[i].Restore = !uncheck2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            _sourcesDatabasesProperties[index].Restore = false;
                        }
                    }

                    if (source.MediaSourceType == EnumBackupMediaSourceType.I)
                    {
                        if (restore)
                        {
                            for (int i = _sourcesDatabasesProperties.Count - 1; i >= 0; i--)
                            {
                                if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D
                                    ||
                                    (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I && i <= index))
                                {
                                    if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                    else
                                    {
                                        _sourcesDatabasesProperties[i].Restore = false;
                                    }
                                }
                                else
                                {
                                    _sourcesDatabasesProperties[i].Restore = false;
                                }
                            }
                            _sourcesDatabasesProperties[index].Restore = true;
                        }
                        else
                        {
                            for (int i = _sourcesDatabasesProperties.Count - 1; i >= index; i--)
                            {
                                _sourcesDatabasesProperties[i].Restore = false;
                            }
                        }
                    }
                }
                else
                {
                    if (source.MediaSourceType == EnumBackupMediaSourceType.D)
                    {
                        // With file groups, checking a type D set also checks every type L set in
                        // the list.
                        if (restore)
                        {
                            foreach (var item in _sourcesDatabasesProperties)
                            {
                                if (item.MediaSourceType == EnumBackupMediaSourceType.L)
                                {
                                    item.Restore = true;
                                }
                            }
                            _sourcesDatabasesProperties[index].Restore = true;
                        }
                        else
                        {
                            _sourcesDatabasesProperties[index].Restore = false;
                        }
                    }

                    if (source.MediaSourceType == EnumBackupMediaSourceType.F)
                    {
                        if (restore)
                        {
                            // Checking a type F set also checks each type L set from it to the end
                            // of the list.
                            for (int i = index; i <= _sourcesDatabasesProperties.Count - 1; i++)
                            {
                                if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                                {
                                    _sourcesDatabasesProperties[i].Restore = true;
                                }
                                _sourcesDatabasesProperties[index].Restore = true;
                            }
                        }
                        else
                        {
                            _sourcesDatabasesProperties[index].Restore = false;
                        }
                    }

                    if (source.MediaSourceType == EnumBackupMediaSourceType.L)
                    {
                        if (restore)
                        {
                            // Looks for the first checked type D or F set from the start. If one
                            // exists, every type L set from it up to the clicked one is checked.
                            // Otherwise the walk goes back from the clicked set, checking type L
                            // sets until it checks the nearest type D or F set and stops.
                            int iInDatabaseOrFile = -1;
                            for (int i = 0; i < _sourcesDatabasesProperties.Count; i++)
                            {
                                if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D
                                    ||
                                    _sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.F)
                                {
                                    if (_sourcesDatabasesProperties[i].Restore)
                                    {
                                        iInDatabaseOrFile = i;
                                        break;
                                    }
                                }
                            }

                            if (iInDatabaseOrFile != -1)
                            {
                                for (int i = iInDatabaseOrFile; i <= index; i++)
                                {
                                    if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                }
                            }
                            else
                            {
                                for (int i = index; i >= 0; i--)
                                {
                                    if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                    }
                                    if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D
                                        ||
                                        _sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.F)
                                    {
                                        _sourcesDatabasesProperties[i].Restore = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Unchecking a type L set also unchecks every later type L set.
                            for (int i = _sourcesDatabasesProperties.Count - 1; i >= index; i--)
                            {
                                if (_sourcesDatabasesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                                {
                                    _sourcesDatabasesProperties[i].Restore = false;
                                }
                            }
                            _sourcesDatabasesProperties[index].Restore = false;
                        }
                    }
                }
            }
            else
            {
                // In device mode, the clicked set takes the new state first.
                int index = _sourcesDevicesProperties.IndexOf(source);
                _sourcesDevicesProperties[index].Restore = restore;

                if (restore)
                {
                    if (source.MediaSourceType == EnumBackupMediaSourceType.I ||
                        source.MediaSourceType == EnumBackupMediaSourceType.L)
                    {
                        for (int i = index; i > -1; i--)
                        {
                            if (_sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I ||
                                _sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                            {
                                _sourcesDevicesProperties[i].Restore = restore;
                            }
                            else if (_sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D)
                            {
                                _sourcesDevicesProperties[i].Restore = restore;
                                break;
                            }
                        }
                    }
                }
                if(source.MediaSourceType == EnumBackupMediaSourceType.D)
                {
                    if(!restore)
                    {
                        for (int i = index + 1; i < _sourcesDevicesProperties.Count; i++)
                        {
                            if (_sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.I ||
                                _sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.L)
                            {
                                _sourcesDevicesProperties[i].Restore = false;
                            }
                            else if (_sourcesDevicesProperties[i].MediaSourceType == EnumBackupMediaSourceType.D)
                            {
                                break;
                            }
                        }
                    }
                }
				if (restore)
				{
					// Keeps only sets of the same kind as the one just checked. Checking a set
					// flagged LiteSpeedBackup clears all unflagged sets and turns UseLiteSpeed on.
					ResetSelectBackupMediaSourceType(!_sourcesDevicesProperties[index].LiteSpeedBackup);
				}
            }
            RaisePropertiesChanged();
			OnPropertiesUpdated(this, EventArgs.Empty);

			// Any toggle can change the last restored type L set, so the mark list is marked dirty
			// and SourceTransactions is reselected. In device mode the reselection always yields
			// null.
			_updateListTransactions = true;
            SourceTransactions = GetSourceForTransactions;
        }

        #endregion

        #region public internal static methods

        public void RaisePropertiesChanged()
        {
            // Reads the combined delegate from the inherited Events list; with no subscribers,
            // nothing happens.
            var handler = (EventHandler)Events[oPropertiesChangedKey];
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Selects the data source through GetSourceForFiles and loads its file list. The query is
        /// chosen by the media type of its first media entry, which must exist. Database media are
        /// queried by BackupID, and files and devices by their path or name and the set's Position.
        /// </summary>
        public static void GetFilesFromSource(RestoreDatabaseSettingsProperties restoreDatabaseSettingsProperties, RestoreDatabaseOptionsProperties optionsProperties)
        {

            restoreDatabaseSettingsProperties.GetSourceForFiles();
            if(restoreDatabaseSettingsProperties._lastSourceForData != null)
            {
                switch(restoreDatabaseSettingsProperties._lastSourceForData.MediaSourceProperties[0].MediaType)
                {
                    case EnumBackupMedia.Database:
                        var restoreDatabaseFilesSourceDatabaseListTrl = RestoreDatabaseFilesSourceDatabaseListTrl.GetRestoreDatabaseFilesSourceDatabaseListTrl(
                                                                                restoreDatabaseSettingsProperties._lastSourceForData.BackupID,
                                                                                restoreDatabaseSettingsProperties._trl.Connection);
                        restoreDatabaseSettingsProperties._lastSourceForData.RestoreFilesProperties = restoreDatabaseFilesSourceDatabaseListTrl.FilesSource;
                        break;
                    case EnumBackupMedia.File:
                        try
                        {
                            var restoreDatabaseFilesSourceFileListTrl = RestoreDatabaseFilesSourceFileListTrl.GetRestoreDatabaseFilesSourceFileListTrl(
                                                                        restoreDatabaseSettingsProperties._lastSourceForData.MediaSourceProperties[0].Path,
                                                                        restoreDatabaseSettingsProperties._lastSourceForData.Position,
                                                                        restoreDatabaseSettingsProperties._trl.Connection);
                            restoreDatabaseSettingsProperties._lastSourceForData.RestoreFilesProperties = restoreDatabaseFilesSourceFileListTrl.FilesSource;
                        }
                        catch(Exception exc)
                        {
                            if(exc is SqlException && optionsProperties.LSInstall)
                            {
                                var restoreDatabaseFilesSourceFileListLSTrl = RestoreDatabaseFilesSourceFileListLSTrl.GetRestoreDatabaseFilesSourceFileListLSTrl(
                                                                                restoreDatabaseSettingsProperties._lastSourceForData.MediaSourceProperties[0].Path,
                                                                                restoreDatabaseSettingsProperties._lastSourceForData.Position,
                                                                                restoreDatabaseSettingsProperties._trl.Connection);


                                restoreDatabaseSettingsProperties._lastSourceForData.RestoreFilesProperties = restoreDatabaseFilesSourceFileListLSTrl.FilesSource;
                            }
                        }
                        break;
                    case EnumBackupMedia.BackupDevice:
                        try
                        {
                            var restoreDatabaseFilesSourceDeviceListTrl = RestoreDatabaseFilesSourceDeviceListTrl.GetRestoreDatabaseFilesSourceDeviceListTrl(
                                                                            restoreDatabaseSettingsProperties._lastSourceForData.MediaSourceProperties[0].Name,                                                                         
                                                                            restoreDatabaseSettingsProperties._lastSourceForData.Position,
                                                                            restoreDatabaseSettingsProperties._trl.Connection);
                            restoreDatabaseSettingsProperties._lastSourceForData.RestoreFilesProperties = restoreDatabaseFilesSourceDeviceListTrl.FilesSource;
                        }
                        catch (Exception exc)
                        {
                            if (exc is SqlException && optionsProperties.LSInstall)
                            {
                                // The alternate retry for a device passes the media's Path, while
                                // the standard query above passes its Name.
                                var restoreDatabaseFilesSourceFileListLSTrl = RestoreDatabaseFilesSourceFileListLSTrl.GetRestoreDatabaseFilesSourceFileListLSTrl(
                                                                            restoreDatabaseSettingsProperties._lastSourceForData.MediaSourceProperties[0].Path,
                                                                            restoreDatabaseSettingsProperties._lastSourceForData.Position,
                                                                            restoreDatabaseSettingsProperties._trl.Connection);
                                restoreDatabaseSettingsProperties._lastSourceForData.RestoreFilesProperties = restoreDatabaseFilesSourceFileListLSTrl.FilesSource;
                            }
                        }
                        break;
                }
            } 
        }

        #endregion

        /// <summary>
        /// A file with a blank RestoreAs gets its original name. Any other file is renamed to
        /// destination_n plus its old extension, in the directory of its current RestoreAs, with n
        /// counting only renamed files from 1. For example, destination "Sales/2" with
        /// "D:\data\a.mdf" and "E:\log\a.ldf" gives "D:\data\Sales2_1.mdf" and
        /// "E:\log\Sales2_2.ldf".
        /// </summary>
        public static void UpdateFilesRestoreAs(
            string sDatabaseNameSource, 
            string sDatabaseNameDestination, 
            IEnumerable<RestoreDatabaseFileProperties> ieFilesProperties)
        {
            var iNumSuffix = 1;
            string sCurExistingPath = null;
            string path = null;
            string sNewFileName = null;

            foreach (var item in ieFilesProperties)
            {
                if (string.IsNullOrWhiteSpace(item.RestoreAs))
                {
                    item.RestoreAs = item.OriginalFileName;
                    item.RestoreAs_BeforeEdited = item.RestoreAs;
                }
                else
                {
                    sCurExistingPath = string.IsNullOrWhiteSpace(item.RestoreAs) ? item.OriginalFileName : item.RestoreAs;

                    // Strips the characters that are invalid in file names from the destination
                    // name before it becomes part of a file name.
                    foreach (char sPathChar in System.IO.Path.GetInvalidFileNameChars())
                    {
                        sDatabaseNameDestination = sDatabaseNameDestination.Replace(sPathChar.ToString(), string.Empty);
                    }

                    sNewFileName = string.Concat(
                        sDatabaseNameDestination,
                        "_", iNumSuffix.ToString(),
                        System.IO.Path.GetExtension(sCurExistingPath));

                    // For a bare file name, GetDirectoryName returns an empty string and Combine
                    // returns the new name alone.
                    var directoryName = System.IO.Path.GetDirectoryName(sCurExistingPath);
                    path = System.IO.Path.Combine(directoryName, sNewFileName);

                    item.RestoreAs = path;
                    item.RestoreAs_BeforeEdited = item.RestoreAs;
                    iNumSuffix += 1;
                }
            }
        }

        private static bool IsDatabasesWDifferentFileNames(string sDatabaseNameSource, string sDataabaseNameDestination)
        {
            // True when DoeUtils.CompareOrdinalStrings, called with its flag set to true, finds
            // the two names unequal.
            return DoeUtils.CompareOrdinalStrings(sDatabaseNameSource, sDataabaseNameDestination, true) != 0;
        }

        /// <summary>
        /// Checks the device list only, whatever the mode. It returns true when every set marked
        /// Restore has the FamilyGUID of the first marked one, and also when none is marked. For
        /// example, marked families [A, A, B] give false.
        /// </summary>
        public bool ChekSetOnlyFamily()
        {
            Guid? lastGuid = null;
            bool ret = true;
            foreach (RestoreDatabaseSourceProperties item in _sourcesDevicesProperties)
            {
                if (item.Restore)
                {
                    if (!lastGuid.HasValue)
                    {
                        lastGuid = item.FamilyGUID;
                    }
                    else
                    {
                        if (!lastGuid.Equals(item.FamilyGUID))
                        {
                            ret =  false;
                        }
                    }
                }
            }

            return ret;
        }
    }
}
