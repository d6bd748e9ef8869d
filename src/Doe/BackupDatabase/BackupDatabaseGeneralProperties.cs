/*
 * Holds the settings of a SQL Server database backup as a property-grid object: the source
 * database, backup type and component, compression, copy-only, backup set name and expiry,
 * LiteSpeed options and destination devices. The constructor and the refresh action read server
 * state through Trl objects: recovery model, filegroups, earlier backup devices, whether tapes
 * exist and whether LiteSpeed is installed. Choosing a database reloads that data, rebuilds the
 * default backup set name, enables the LiteSpeed option objects and asks the grid to refresh.
 * CalculateEditable and CalculateVisible derive each row's state from the shared fields. Every
 * loader reads _trl.Connection or _trl.Location, so Trl must be assigned before any of them runs.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing.Design;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Compare.General.Sys;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.BackupDatabase;
using Quest.Toad.SqlServer.Trl.BackupDevice;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
    /// <summary>
    /// Pairs each int-backed drop-down property with the property that supplies its allowed items,
    /// so the editor offers only those values. LoadDateForSqlServer fills the device list and
    /// LoadDataForDatabase fills the backup type list.
    /// </summary>
    [RelatedPropertiesPairAttribute("BackupDeviceTypeBrowsable", "BackupDeviceTypeItems"),
    RelatedPropertiesPairAttribute("BackupTypeBrowsable", "BackupBackupTypeItems")]
    public sealed class BackupDatabaseGeneralProperties: BaseGlobalizedObject
    {
        /// <summary>
        /// Raised with a null sender when the destination type or the date-in-file-name flag
        /// changes, and with this object as sender after LoadDataForDatabase reloads the
        /// destination lists, so listeners can rebuild their destination views.
        /// </summary>
        public event EventHandler OnChangedPropertyes;

        /// <summary>
        /// Connection context for every server query; its Location is the base path for the sub-Trl
        /// locations built below.
        /// </summary>
        private ITrl _trl;
        /// <summary>
        /// Selected source database; null means none is chosen, and CalculateEditable then disables
        /// almost every row.
        /// </summary>
        private ITrl _listDatabases;
        private EnumDatabaseRecoveryType _recoveryModel;
        private EnumBackupType _backupType;
        private EnumBackupComponentType _backupComponentType;
        private List<FileGroupProperties> _listFileGroups;
        private string _textStringFilesAndFileGroups;
        
        /// <summary>
        /// Set only while a database is selected; when true the backup type cannot be changed.
        /// </summary>
        private bool _isMasterDatabase;
        
        private EnumCompressOption _enumCompress;
        /// <summary>
        /// Cached answer for CompressAllow; null means it has not been worked out yet because no
        /// connection was available.
        /// </summary>
        private Boolean? _compressAllow = null;
        
        private bool _lsLiteSpeedInstall;
        private Version _liteSpeedVersion;
        
        private bool _useLiteSpeed;
        /// <summary>
        /// LiteSpeed compression level, starting at 1 and picked from the values 0 to 8 offered by
        /// CompressionLevel.
        /// </summary>
        private int _compressionLevel;
        /// <summary>
        /// Built lazily by the CompressionLevel getter and then reused, so its value list is
        /// created only once.
        /// </summary>
        private EditorData _compressionLevelData;
        private BackupLiteSpeedEncryptionOptions _liteSpeedEncryptionOptions;
        private BackupLiteSpeedAdvancedOptions _liteSpeedAdvancedOptions;

        private string _nameBackup;
        private string _descriptionBackup;
        private EnumBackupExpireType _backupSetExpire;
        private int _backupSetExpireDays;
        /// <summary>
        /// Always kept as a date with no time part, and never earlier than today, by the
        /// BackupSetExpireDate setter.
        /// </summary>
        private DateTime _backupSetExpireDate;

        private EnumBackupDeviceType _backupTo;
        /// <summary>
        /// Allowed destination types for BackupDeviceTypeBrowsable: Tape, when any tape exists,
        /// followed by Disk.
        /// </summary>
        private IList _listBackupDeviceItems;

        private IList _listBackupTypeItems;

        /// <summary>
        /// Disk destinations: earlier Disk, FileLS and PermanentDisk devices of the database, or
        /// one default .bak file.
        /// </summary>
        private List<RestoreDatabaseBackupMediaDeviceProperties> _listDestinationDisk;
        private List<RestoreDatabaseBackupMediaDeviceProperties> _listDestinationTape;
        private List<String> _listAttachedFiles;
        private bool _setDateTimeForNameFile;
        /// <summary>
        /// True when the server reports tape devices; only then can the destination type be
        /// changed.
        /// </summary>
        private bool _isTapeExist;

        private bool _copyOnly;

        public BackupDatabaseGeneralProperties(ITrl trl)
        {
            // Both option objects are created before anything else because later steps write to
            // them: BackupType writes the _liteSpeedAdvancedOptions field directly, and
            // GetListProcessorsMSSQLServer adds processors to it.
            _liteSpeedAdvancedOptions = new BackupLiteSpeedAdvancedOptions(this);
            _liteSpeedEncryptionOptions = new BackupLiteSpeedEncryptionOptions(this);
            
            // Must be set before DatabasesBrowsable and the loaders, all of which use
            // _trl.Connection.
            Trl = trl;
            _listDatabases = null;
            // The constructor's argument also becomes the initial source database, so the setter
            // loads its recovery model, filegroups and earlier devices and builds a name. The same
            // load and naming run again at the end of the constructor.
            DatabasesBrowsable = trl;

            _backupType = EnumBackupType.Full;
            _backupComponentType = EnumBackupComponentType.Database;
            TextStringFilesAndFileGroups = String.Empty;

            //LiteSpeed
            _lsLiteSpeedInstall = false;
            _compressionLevel = 1;
            // Sets LiteSpeedIsInstall, which also switches UseLiteSpeed on when LiteSpeed is
            // installed, and fills the processor list.
            LoadDateForLiteSpeed();

            _nameBackup = String.Empty;
            _descriptionBackup = String.Empty;
            _backupSetExpire = EnumBackupExpireType.After;
            _backupSetExpireDays = 0;
            // The default expiry date is today with no time part.
            _backupSetExpireDate = DateTime.Now.Date;

            // Disk is the starting destination. Going through the browsable setter also raises the
            // update notifications when the value differs from the default.
            BackupDeviceTypeBrowsable = (int)EnumBackupDeviceType.Disk;
            
            //for SqlServer
            LoadDateForSqlServer();

            LoadDataForDatabase();
            SetNameForBackup();
        }

        #region Properties General

        /// <summary>
        /// Source database picker, edited through TrlEditor using the ListDatabases property.
        /// Changing it reloads all data that depends on the database.
        /// </summary>
        [PropertyOrder(0)]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [TrlEditor("ListDatabases", TrlDisplayType.Location, false, false)]
        [GlobalizedName("Database"), GlobalizedCategory(" Source")]
        public ITrl DatabasesBrowsable
        {
            get { return _listDatabases; }
            set
            {
                // The field must be assigned first: LoadDataForDatabase and SetNameForBackup read
                // DatabasesBrowsable.
                _listDatabases = value;
                
                LoadDataForDatabase();
                SetNameForBackup();

                // The LiteSpeed option objects are enabled only while a database is selected.
                LiteSpeedEncryptionOptions.Enabled = value != null;
                LiteSpeedAdvancedOptions.Enabled = value != null;

                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// Read from the database options by LoadDataForDatabase. CalculateEditable never makes
        /// this row editable.
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedName("Recovery model"), GlobalizedCategory(" Source")]
        public EnumDatabaseRecoveryType RecoveryModel
        {
            get { return _recoveryModel; }
            set { _recoveryModel = value; }
        }

        /// <summary>
        /// Int view of BackupType for the grid. RefreshProperties.All makes the grid re-query every
        /// row, because editable states and the name depend on the type.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(20)]
        [GlobalizedName("Backup type"), GlobalizedCategory(" Source")]
        [TypeConverter(typeof(EnumThrowIntConverter<EnumBackupType>))]
        public int BackupTypeBrowsable
        {
            get { return (int)BackupType; }
            set
            {
                // Undefined integers are ignored. Setting the value it already holds does nothing,
                // so no rename or update event follows.
                if (Enum.IsDefined(typeof(EnumBackupType), value))
                {
                    EnumBackupType type = (EnumBackupType)value;
                    if (BackupType != type)
                    {
                        // Goes through BackupType so that the LiteSpeed advanced options get the
                        // same type.
                        BackupType = type;
                        SetNameForBackup();
                        OnPropertiesUpdated();
                    }
                }
            }
        }

        [PropertyOrder(30)]
        [GlobalizedName("Backup component"), GlobalizedCategory(" Source")]
        public EnumBackupComponentType BackupComponentType
        {
            get { return _backupComponentType; }
            set 
            { 
                // Every assignment renames the backup set and refreshes the grid, even when the
                // value is unchanged.
                _backupComponentType = value;
                SetNameForBackup();
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// The getter wraps the current summary text in a fresh EditorData each time. The setter
        /// accepts the editor's result only when it is a List&lt;FileGroupProperties&gt;, stores it
        /// and rebuilds the summary text; any other object is ignored.
        /// </summary>
        [TypeConverter(typeof(EditorDataConverterWValidation))]
        [PropertyOrder(40)]
        [GlobalizedName("Files and filegroups"), GlobalizedCategory(" Source")]
        [Editor(typeof(FilesAndFileGroupsEditor), typeof(UITypeEditor))]
        public EditorData ListFileGroupsEditor
        {
            get
            {
                EditorData data = new EditorData();
                data.ObjectValue = TextStringFilesAndFileGroups;
                return data;
            }
            set
            {
                if (value.ObjectValue is List<FileGroupProperties>)
                {
                    _listFileGroups = (List<FileGroupProperties>)value.ObjectValue;
                    TextStringFilesAndFileGroups = GetStringListFilesAndFilegroups();
                }
            }
        }

        /// <summary>
        /// Read-only row that always shows an empty value. CalculateVisible shows it when the file
        /// and filegroup editor is hidden.
        /// </summary>
        [PropertyOrder(45)]
        [GlobalizedName("Files and filegroups"), GlobalizedCategory(" Source")]
        public string ListFileGroupsString
        {
            get
            {
                return string.Empty;
            }
        }

        [PropertyOrder(50)]
        [GlobalizedCategory(" Source"),GlobalizedDescription("Backup compression"),
        GlobalizedName("Set backup compression")]
        public EnumCompressOption Compression
        {
            get { return _enumCompress; }
            set
            {
                _enumCompress = value;
                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// Shares order 50 with Compression. It is editable only when AllowCopyOnly is true, and
        /// visible only on server major version 9 or later.
        /// </summary>
        [PropertyOrder(50)]
        [GlobalizedCategory(" Source"), GlobalizedDescription("Copy only backup"),
        GlobalizedName("Copy only backup")]
        public bool CopyOnly
        {
            get { return _copyOnly; }
            set
            {
                _copyOnly = value;
            }
        }

        /// <summary>
        /// Decides native backup compression from the server major version: below 10 it is off, at
        /// 10 it is on only for the Enterprise engine edition, and above 10 it is on. The result is
        /// cached once a connection exists. Without a connection the getter returns false and
        /// caches nothing, so it tries again on the next read.
        /// </summary>
        public bool CompressAllow
        {
            get
            {
                if (_compressAllow == null && _trl != null && _trl.Connection != null)
                { 
                    if (_trl.Connection.Version.Major < 10)
                    {
                        _compressAllow = false;
                    }
                    else if (_trl.Connection.Version.Major == 10) //SQL Server 2008
                    {
                        // Version 10 needs an extra server query for the engine edition, which is
                        // why the result is cached.
                        ServerPropertiesCommonTrl trlServerProperties = ServerPropertiesCommonTrl.GetServerPropertiesCommonTrl(_trl.Connection);
                        _compressAllow = (trlServerProperties.EngineEdition == EnumEngineEdition.Enterprise);
                    }
                    else
                    {
                        _compressAllow = true;
                    }
                }

                if (_compressAllow == null)
                {
                    return false;
                }
                else
                {
                    return (bool)_compressAllow;
                }
            }
        }

        #endregion

        #region Bachup Set

        /// <summary>
        /// Default text comes from SetNameForBackup. A name typed by the user is replaced whenever
        /// the database, backup type or component changes.
        /// </summary>
        [PropertyOrder(0)]
        [GlobalizedCategory("Backup Set"), GlobalizedName("Name")]
        public string NameBackup
        {
            get { return _nameBackup; }
            set { _nameBackup = value; }
        }

        [PropertyOrder(10)]
        [GlobalizedCategory("Backup Set"), GlobalizedName("Description")]
        public string DescriptionBackup
        {
            get { return _descriptionBackup; }
            set { _descriptionBackup = value; }
        }

        [PropertyOrder(20)]
        [GlobalizedCategory("Backup Set"), GlobalizedName("Backup set expires")]
        public EnumBackupExpireType BackupSetExpire
        {
            get { return _backupSetExpire; }
            set
            {
                _backupSetExpire = value;
                // Raises an update so CalculateEditable can switch between the Days and Date rows.
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Hidden numeric store behind BackupSetExpireDaysStr, which is the row the grid shows.
        /// </summary>
        [Browsable(false)]
        public int BackupSetExpireDays
        {
            get { return _backupSetExpireDays; }
            set { _backupSetExpireDays = value; }
        }

        [PropertyOrder(30)]
        [GlobalizedCategory("Backup Set"), GlobalizedName("Days")]
        public string BackupSetExpireDaysStr
        {
            get
            {
                return BackupSetExpireDays.ToString();
            }
            // Text entry for days. The range 0 to Int32.MaxValue and the current text go to
            // ValidateInteger, and the current day count is the fallback for the conversion.
            set
            {
                string element = DoeUtils.ValidateInteger(value, 0, Int32.MaxValue, BackupSetExpireDaysStr, BackupSetExpireDaysStr);
                BackupSetExpireDays = DoeUtils.ConvertToInt(element, _backupSetExpireDays);
            }
        }

        [GlobalizedName("Date")]
        [PropertyOrder(40)]
        [Editor(typeof(DateEditorEx), typeof(UITypeEditor))]
        [GlobalizedCategory("Backup Set")]
        public DateTime BackupSetExpireDate
        {
            get
            {
                return _backupSetExpireDate;
            }
            set
            {
                // A past date is moved to today, and only the date part is kept. For example,
                // yesterday at 14:30 becomes today at midnight.
                if (value.Date < DateTime.Now.Date)
                {
                    value = DateTime.Now.Date;
                }
                _backupSetExpireDate = value.Date;
            }
        }

        #endregion

        #region Backup with LiteSpeed

        /// <summary>
        /// Setting this also sets UseLiteSpeed to the same value, so LiteSpeed is used by default
        /// whenever it is installed. IsLiteSpeedInstall sets only the flag.
        /// </summary>
        [Browsable(false)]
        public bool LiteSpeedIsInstall
        {
            get
            {
                return _lsLiteSpeedInstall;
            }
            set
            {
                _lsLiteSpeedInstall = value;
                UseLiteSpeed = value;
            }
        }

        [PropertyOrder(0)]
        [GlobalizedCategory("Backup with LiteSpeed"), GlobalizedName("LiteSpeed is installed")]
        public string LiteSpeedDescription
        {
            get 
            {
                // Shows the flag followed by the version in brackets, for example "True (" plus
                // the version text plus ")". Without a version it is just "True" or "False".
                if (_lsLiteSpeedInstall && _liteSpeedVersion != null)
                {
                    return _lsLiteSpeedInstall + " (" + _liteSpeedVersion.ToString() + ")";
                }
                return _lsLiteSpeedInstall.ToString(); 
            }
        }

        [PropertyOrder(2)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory("Backup with LiteSpeed"), GlobalizedName("Use LiteSpeed")]
        public bool UseLiteSpeed
        {
            get { return _useLiteSpeed; }
            set 
            {
                // The flag is pushed to both option objects so their own rows follow it, and then
                // the grid is refreshed.
                _useLiteSpeed = value;
                LiteSpeedEncryptionOptions.UseLiteSpeed = value;
                LiteSpeedAdvancedOptions.UseLiteSpeed = value;
                OnPropertiesUpdated();
            }
        }

        [PropertyOrder(3), GlobalizedCategory("Backup with LiteSpeed"), GlobalizedName("Compression level")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        public EditorData CompressionLevel
        {
            // Builds the drop-down once, with nine entries "0" to "8", and selects the current
            // level (1 by default).
            get
            {
                if (_compressionLevelData == null)
                {
                    _compressionLevelData = new EditorData();
                    _compressionLevelData.ValuesList = new ArrayList();
                    for (int i = 0; i <= 8; ++i)
                    {
                        _compressionLevelData.ValuesList.Add(i.ToString());
                    }
                    _compressionLevelData.ToStringValue = _compressionLevel.ToString();
                    _compressionLevelData.ObjectValue = _compressionLevel.ToString();
                }
                return _compressionLevelData;
            }
            set
            {
                // The editor returns the choice as a string, so it is parsed back to an int. A
                // non-numeric value makes int.Parse throw.
                int compressionLevelElement = int.Parse((string)value.ObjectValue);
                if (LiteSpeedAdvancedOptions.Throttle != compressionLevelElement)
                {
                    _compressionLevel = compressionLevelElement;
                    _compressionLevelData.ToStringValue = _compressionLevel.ToString();
                    _compressionLevelData.ObjectValue = _compressionLevel.ToString();
                }
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyOrder(5)]
        [GlobalizedName("Secure backup device with encryption")]
        [GlobalizedCategory("Backup with LiteSpeed")]
        [Editor(typeof(LiteSpeedEncryptOptionsEditor), typeof(UITypeEditor))]
        public BackupLiteSpeedEncryptionOptions LiteSpeedEncryptionOptions
        {
            // If the object has been set to null, the getter makes a new one that takes its
            // enabled state from the database selection and its LiteSpeed flag from the current
            // setting.
            get
            {
                if (_liteSpeedEncryptionOptions == null)
                {
                    _liteSpeedEncryptionOptions = new BackupLiteSpeedEncryptionOptions(this);
                    _liteSpeedEncryptionOptions.Enabled = DatabasesBrowsable != null;
                    _liteSpeedEncryptionOptions.UseLiteSpeed = _useLiteSpeed;
                }
                return _liteSpeedEncryptionOptions;
            }
            set
            {
                _liteSpeedEncryptionOptions = value;
                OnPropertiesUpdated();
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyOrder(10)]
        [GlobalizedName("Advanced options")]
        [GlobalizedCategory("Backup with LiteSpeed")]
        public BackupLiteSpeedAdvancedOptions LiteSpeedAdvancedOptions
        {
            // Lazily re-created in the same way as LiteSpeedEncryptionOptions, using the current
            // database selection and LiteSpeed flag.
            get
            {
                if (_liteSpeedAdvancedOptions == null)
                {
                    _liteSpeedAdvancedOptions = new BackupLiteSpeedAdvancedOptions(this);
                    _liteSpeedAdvancedOptions.Enabled = DatabasesBrowsable != null;
                    _liteSpeedAdvancedOptions.UseLiteSpeed = _useLiteSpeed;
                }
                return _liteSpeedAdvancedOptions;
            }
            set
            {
                _liteSpeedAdvancedOptions = value;
                OnPropertiesUpdated();
            }
        }

        #endregion

        #region Destination

        /// <summary>
        /// Int view of BackupTo for the grid. Its allowed values come from BackupDeviceTypeItems,
        /// which is paired with it by the class attribute.
        /// </summary>
        [PropertyOrder(0), GlobalizedCategory("Destination"), GlobalizedName("Backup to")]
        [TypeConverter(typeof(EnumThrowIntConverter<EnumBackupDeviceType>))]
        [RefreshProperties(RefreshProperties.All)]
        public int BackupDeviceTypeBrowsable 
        {
            get { return (int)BackupTo; }
            set
            {
                // Undefined or unchanged values are ignored. A real change refreshes the grid and
                // then tells OnChangedPropertyes listeners, both with a null sender.
                if (Enum.IsDefined(typeof(EnumBackupDeviceType), value))
                {
                    EnumBackupDeviceType type = (EnumBackupDeviceType)value;

                    if (BackupTo != type)
                    {
                        BackupTo = type;
                        OnPropertiesUpdated(null, new EventArgs());
                        if (OnChangedPropertyes != null)
                        {
                            OnChangedPropertyes(null, new EventArgs());
                        }
                    }
                }
            }
        }

        [PropertyOrder(10), GlobalizedCategory("Destination")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedName("Add date to file name")]
        public bool SetDateTimeForNameFile
        {
            get { return _setDateTimeForNameFile; }
            set
            {
                // Turning the flag on adds a timestamp to each plain disk file name, and turning
                // it off removes that timestamp. Listeners are then told so they can show the new
                // names.
                _setDateTimeForNameFile = value;
                SetDateForFilesName(value);
                if (OnChangedPropertyes != null)
                {
                    OnChangedPropertyes(null, new EventArgs());
                }
            }
        }
        #endregion

        #region Public Properties
        public EnumBackupDeviceType BackupTo
        {
            get { return _backupTo; }
            set { _backupTo = value; }
        }

        [Browsable(false)]
        public EnumBackupType BackupType
        {
            get { return _backupType; }
            set
            {
                _backupType = value;
                _liteSpeedAdvancedOptions.BackupType = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IList BackupDeviceTypeItems
        {
            get { return _listBackupDeviceItems; }
            set
            {
                // The reference is replaced only when a different list is given.
                if (_listBackupDeviceItems != value)
                {
                    _listBackupDeviceItems = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IList BackupBackupTypeItems
        {
            get { return _listBackupTypeItems; }
            set
            {
                if (_listBackupTypeItems != value)
                {
                    _listBackupTypeItems = value;
                }
            }
        }

        #endregion

        #region Hide Properties
        /// <summary>
        /// Fetches the server's database list on each read, using the Trl's connection. TrlEditor
        /// uses it to offer choices for DatabasesBrowsable.
        /// </summary>
        [Browsable(false)]
        public ITrl ListDatabases
        {
            get
            {
                return DatabaseListTrl.GetDatabaseListTrl(this.Trl.Connection);
            }
        }

        /// <summary>
        /// Sets only the installation flag; unlike LiteSpeedIsInstall it leaves UseLiteSpeed alone.
        /// </summary>
        [Browsable(false)]
        public bool IsLiteSpeedInstall
        {
            get { return _lsLiteSpeedInstall; }
            set { _lsLiteSpeedInstall = value; }
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        [Browsable(false)]
        public List<FileGroupProperties> ListFileGroups
        {
            get { return _listFileGroups; }
            set { _listFileGroups = value; }
        }

        /// <summary>
        /// Second accessor over the same field as BackupDeviceTypeItems, without that property's
        /// equality check.
        /// </summary>
        [Browsable(false)]
        public IList ListBackupDeviceItems
        {
            get { return _listBackupDeviceItems; }
            set { _listBackupDeviceItems = value; }
        }

        /// <summary>
        /// Summary text built by GetStringListFilesAndFilegroups. LoadDataForDatabase clears it
        /// whenever the database is reloaded.
        /// </summary>
        [Browsable(false)]
        public string TextStringFilesAndFileGroups
        {
            get { return _textStringFilesAndFileGroups; }
            set { _textStringFilesAndFileGroups = value; }
        }

        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaDeviceProperties> ListDestinationDisk
        {
            get { return _listDestinationDisk; }
            set { _listDestinationDisk = value; }
        }

        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaDeviceProperties> ListDestinationTape
        {
            get { return _listDestinationTape; }
            set { _listDestinationTape = value; }
        }

        [Browsable(false)]
        public List<String> ListAttachedFiles
        {
            get { return _listAttachedFiles; }
            set { _listAttachedFiles = value; }
        }

        [Browsable(false)]
        public bool AllowCopyOnly
        {
            get
            {
                /*==========================================================================*
                 * Always allow if LiteSpeed is not used.
                 * If LiteSpeed is used then we only allow it on versions above 5.1.
                 *==========================================================================*/
                if (!_useLiteSpeed || (_lsLiteSpeedInstall && _useLiteSpeed && _liteSpeedVersion > new Version("5.1.0.0")))
                {
                    return true;
                }
                else
                {
                    return false; 
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets which grid rows can be edited. With no database selected, only the database picker
        /// and the rows that do not depend on a database stay editable. The others follow the
        /// current type, component, expiry mode, LiteSpeed state and destination.
        /// </summary>
        protected override void CalculateEditable()
        {
            bool isDisableEditing = DatabasesBrowsable == null;

            SetEditable("DatabasesBrowsable", true);
            
            SetEditable("RecoveryModel", !isDisableEditing ? false : false);
            SetEditable("BackupType", !isDisableEditing);
            SetEditable("BackupTypeBrowsable", !isDisableEditing && !_isMasterDatabase);
            // A transaction log backup always covers the whole log, so the component choice is
            // locked while that type is selected.
            SetEditable("BackupComponentType", !isDisableEditing && _backupType != EnumBackupType.TransactionLog);
            SetEditable("ListFileGroupsEditor", !isDisableEditing);
            SetEditable("ListFileGroupsString", false);
            
            // Native compression and LiteSpeed exclude each other: the row is editable only when
            // the server allows compression and LiteSpeed is off.
            SetEditable("Compression", CompressAllow && !UseLiteSpeed);
            SetEditable("CopyOnly", AllowCopyOnly);
          
            SetEditable("NameBackup", !isDisableEditing);
            SetEditable("DescriptionBackup", !isDisableEditing);
            SetEditable("BackupSetExpire", !isDisableEditing);
            // Exactly one of Days and Date is editable, matching the After or On expiry mode; any
            // other mode leaves both locked.
            SetEditable("BackupSetExpireDaysStr", !isDisableEditing && _backupSetExpire == EnumBackupExpireType.After);
            SetEditable("BackupSetExpireDate", !isDisableEditing && _backupSetExpire == EnumBackupExpireType.On);

            //LiteSpeed
            SetEditable("LiteSpeedDescription", false);
            SetEditable("UseLiteSpeed", !isDisableEditing && _lsLiteSpeedInstall);
            // Without a database or an installed LiteSpeed this is false; otherwise it follows the
            // Use LiteSpeed flag.
            SetEditable("CompressionLevel", !isDisableEditing && _lsLiteSpeedInstall ? _useLiteSpeed : false);


            SetEditable("LiteSpeedEncryptionOptions", !isDisableEditing && _lsLiteSpeedInstall && _useLiteSpeed);
            SetEditable("LiteSpeedAdvancedOptions", !isDisableEditing && _lsLiteSpeedInstall && _useLiteSpeed);

            // Disk is always available, so the choice is only worth editing when a tape exists.
            SetEditable("BackupDeviceTypeBrowsable", _isTapeExist);
            // Adding a date only makes sense for file names, so the flag is editable only for Disk
            // destinations.
            SetEditable("SetDateTimeForNameFile", !isDisableEditing && _backupTo == EnumBackupDeviceType.Disk);
        }

        /// <summary>
        /// Sets which rows are shown. Most are always visible; the filegroup rows, compression and
        /// copy-only depend on state or the server version. Trl and its Connection must not be
        /// null, because the copy-only check reads the connection's version.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("DatabasesBrowsable", true);
            SetVisible("RecoveryModel", true);
            SetVisible("BackupType", true);
            SetVisible("BackupTypeBrowsable", true);
            SetVisible("BackupComponentType", true);
            // The file picker appears only for a non-log backup of files and filegroups. Otherwise
            // the empty ListFileGroupsString row takes its place.
            SetVisible("ListFileGroupsEditor", _backupType != EnumBackupType.TransactionLog && _backupComponentType == EnumBackupComponentType.FilesAndFileGroups);
            SetVisible("ListFileGroupsString", _backupType == EnumBackupType.TransactionLog || _backupComponentType == EnumBackupComponentType.Database);
            SetVisible("Compression", CompressAllow);
            SetVisible("CopyOnly", this.Trl.Connection.Version.Major >= 9);
            SetVisible("NameBackup", true);
            SetVisible("DescriptionBackup", true);
            SetVisible("BackupSetExpire", true);
            SetVisible("BackupSetExpireDaysStr", true);
            SetVisible("BackupSetExpireDate", true);

            //LiteSpeed
            SetVisible("LiteSpeedDescription", true);
            SetVisible("UseLiteSpeed", true);
            SetVisible("CompressionLevel", true);
            SetVisible("LiteSpeedEncryptionOptions", true);
            SetVisible("LiteSpeedAdvancedOptions", true);
            //---
            SetVisible("BackupDeviceTypeBrowsable", true);
            SetVisible("SetDateTimeForNameFile", true);
        }

        #region InternalFunction
        #region Loaders and Refreshers
        /// <summary>
        /// Builds the destination type choices and records whether tapes exist. The tape list
        /// location is built from the Trl location.
        /// </summary>
        void LoadDateForSqlServer()
        {
            List<EnumBackupDeviceType> listTypes = new List<EnumBackupDeviceType>();
            BackupDevicesTapeListTrl trlTape = new BackupDevicesTapeListTrl(this._trl.Location + "/BACKUPDEVICESTAPELIST", _trl.Connection);
            _isTapeExist = trlTape.ExistTapes; 
            if (_isTapeExist)
            {
                listTypes.Add(EnumBackupDeviceType.Tape);
            }
            // Disk is always added, after Tape, so the list is never empty.
            listTypes.Add(EnumBackupDeviceType.Disk);
            _listBackupDeviceItems = listTypes;
        }

        /// <summary>
        /// Asks the server whether LiteSpeed is installed. If it is, stores the product version and
        /// adds one processor entry per server CPU to the advanced options.
        /// </summary>
        void LoadDateForLiteSpeed()
        {
            RestoreDatabaseLiteSpeedInfoTrl trlLiteSpeedInfo =
                        RestoreDatabaseLiteSpeedInfoTrl.GetRestoreDatabaseLiteSpeedInfoTrl(_trl.Connection);

            LiteSpeedIsInstall = trlLiteSpeedInfo.Installed;
            if (_lsLiteSpeedInstall)
            {
                _liteSpeedVersion = trlLiteSpeedInfo.ProductVersion;
                GetListProcessorsMSSQLServer();
            }
        }

        /// <summary>
        /// Adds one entry per processor, named "CPU 0" and upward. For example, four processors
        /// give "CPU 0" to "CPU 3". Existing entries are not cleared first.
        /// </summary>
        void GetListProcessorsMSSQLServer()
        {
            RestoreDatabaseServerInfoTrl trlServerInfo = RestoreDatabaseServerInfoTrl.GetRestoreDatabaseServerInfoTrl(this.Trl.Location, _trl.Connection);

            for (int i = 0; i < trlServerInfo.CountProcessors; i++)
            {
                LiteSpeedAdvancedOptions.Processors.Add(new RestoreDatabaseProcessorProperties(string.Format("CPU {0}", i)));
            }
        }

        /// <summary>
        /// Reloads everything that depends on the database. It reads the recovery model from the
        /// selected database's OPTIONS location, or from the Trl's own location when none is
        /// selected, then sets the allowed backup types, the master flag, the filegroups and the
        /// destination lists.
        /// </summary>
        void LoadDataForDatabase()
        {
            //RECOVERY_MODEL
            DatabaseOptionsTrl databaseOptionsTrl = null;
            if (DatabasesBrowsable != null)
            {
                databaseOptionsTrl = new DatabaseOptionsTrl(DatabasesBrowsable.Location + "/OPTIONS", _trl.Connection);
            }
            else
            {
                databaseOptionsTrl = new DatabaseOptionsTrl(_trl.Location + "/OPTIONS", _trl.Connection);
            }
            _recoveryModel = databaseOptionsTrl.RecoveryModel;
            List<EnumBackupType> listTypes = new List<EnumBackupType>();
            // Under the Simple recovery model there is no log backup, so only Full and
            // Differential are offered. The other models also offer TransactionLog.
            if (_recoveryModel == EnumDatabaseRecoveryType.Simple)
            {
                listTypes.Add(EnumBackupType.Full);
                listTypes.Add(EnumBackupType.Differential);
            }
            else
            {
                listTypes.Add(EnumBackupType.Full);
                listTypes.Add(EnumBackupType.Differential);
                listTypes.Add(EnumBackupType.TransactionLog);
            }

            if (_recoveryModel == EnumDatabaseRecoveryType.Simple && _backupType == EnumBackupType.TransactionLog)
            {
                // A log backup left over from an earlier database is reset to Full through the
                // browsable setter, which also renames the backup set and raises an update.
                BackupTypeBrowsable = (int)EnumBackupType.Full;
            }

            if (DatabasesBrowsable != null)
            {
                // The database is matched by the exact, case-sensitive name "master".
                _isMasterDatabase = (DatabasesBrowsable.Name == "master") ? true : false;
            }

            _listBackupTypeItems = listTypes;

            GetListFilesAndFileGroups();
            // The summary is cleared because the filegroup list was just replaced, so any earlier
            // selection no longer applies.
            _textStringFilesAndFileGroups = String.Empty;

            // New lists are created before LoadLastBackup fills them, so devices of the earlier
            // database do not remain.
            _listDestinationDisk = new List<RestoreDatabaseBackupMediaDeviceProperties>();
            _listDestinationTape = new List<RestoreDatabaseBackupMediaDeviceProperties>();
            _listAttachedFiles = new List<string>();
            LoadLastBackup();

            if (OnChangedPropertyes != null)
            {
                OnChangedPropertyes(this, new EventArgs());
            }
        }

        private void GetListFilesAndFileGroups()
        {
            // With no database the result is an empty list, not null.
            _listFileGroups = new List<FileGroupProperties>();
            if (DatabasesBrowsable != null)
            {
                BackupDatabaseFilesAndFileGroupsListTrl trlFilesList = new BackupDatabaseFilesAndFileGroupsListTrl(DatabasesBrowsable.Name, _trl.Location + "/BACKUPDATABASEFILESANDFILEGROUPSLIST", _trl.Connection);
                ((CachedTrl)trlFilesList).InvalidateCache();
                _listFileGroups = trlFilesList.FileGroups;
            }
        }

        /// <summary>
        /// Builds a text summary of the filegroups that are checked or partly checked. Each group's
        /// name is followed by a space and then its used files, separated by commas, and the group
        /// ends with a semicolon. For example, PRIMARY with used files a and b gives "PRIMARY a,
        /// b;". A group with no used files gives "PRIMARY ;".
        /// </summary>
        private string GetStringListFilesAndFilegroups()
        {
            StringBuilder filesAndFilegroupsStr = new StringBuilder();
            foreach (FileGroupProperties fileGroup in _listFileGroups)
            {
                if (fileGroup.Use != EnumCheckEditValue.Unchecked)
                {
                    filesAndFilegroupsStr.AppendFormat("{0} ", fileGroup.FileGroupName);
                    string filesList = String.Empty;
                    foreach (FileStruct fileStruct in fileGroup.ListFiles)
                    {
                        if (fileStruct.Use)
                        {
                            if (!string.IsNullOrEmpty(filesList))
                            {
                                filesList += ", ";
                            }
                            filesList += fileStruct.LogicalName;
                        }
                    }
                    filesAndFilegroupsStr.AppendFormat("{0};", filesList);
                }
            }
            return filesAndFilegroupsStr.ToString();
        }

        /// <summary>
        /// Builds the default name as the database name, a dash, the localized type and, except for
        /// log backups, the localized component. For example, database Sales, Full, Database gives
        /// "Sales-Full Database Backup" in English. A log backup ends with a trailing space. With
        /// no database the name is left unchanged.
        /// </summary>
        private void SetNameForBackup()
        {
            if (DatabasesBrowsable != null)
            {
                StringBuilder nameStr = new StringBuilder();
                nameStr.AppendFormat("{0}-", DatabasesBrowsable.Name);
                switch (_backupType)
                {
                    case EnumBackupType.Full:
                        nameStr.AppendFormat("{0} ", Global.GetString(typeof(BackupDatabaseGeneralProperties), "Full"));
                        break;
                    case EnumBackupType.Differential:
                        nameStr.AppendFormat("{0} ", Global.GetString(typeof(BackupDatabaseGeneralProperties), "Differential"));
                        break;
                    case EnumBackupType.TransactionLog:
                        nameStr.AppendFormat("{0} ", Global.GetString(typeof(BackupDatabaseGeneralProperties), "Transaction Log Backup"));
                        break;
                }
                if (_backupType != EnumBackupType.TransactionLog)
                {
                    if (_backupComponentType == EnumBackupComponentType.Database)
                    {
                        nameStr.AppendFormat("{0}", Global.GetString(typeof(BackupDatabaseGeneralProperties), "Database Backup"));
                    }
                    else
                    {
                        nameStr.AppendFormat("{0}", Global.GetString(typeof(BackupDatabaseGeneralProperties), "Filegroup Backup"));
                    }
                }
                _nameBackup = nameStr.ToString();
            }
        }

        /// <summary>
        /// Fills the destination lists from the devices the database was backed up to before, read
        /// after dropping the cache. Disk, FileLS and PermanentDisk devices go to the disk list and
        /// Tape and PermanentTape to the tape list; other types are dropped. If neither list gets
        /// an entry, a default .bak file in the server's backup directory is added.
        /// </summary>
        private void LoadLastBackup()
        {
            if (DatabasesBrowsable != null)
            {
                BackupDatabaseBackupDevicesListTrl trlListBackupDevices = new BackupDatabaseBackupDevicesListTrl(DatabasesBrowsable.Name, this._trl.Location + "/BACKUPDATABASEBACKUPDEVICESLIST", _trl.Connection);
                ((CachedTrl)trlListBackupDevices).InvalidateCache();
                foreach (RestoreDatabaseBackupMediaDeviceProperties file in trlListBackupDevices.ListDevices)
                {
                    // A backup device is named by its logical name, not written to a file of that name.
                    if (file.TypeDevice == EnumBackupDeviceType.PermanentDisk || file.TypeDevice == EnumBackupDeviceType.PermanentTape)
                    {
                        // Marked as a backup device so that SetDateForFilesName, which only
                        // changes File media, leaves its name alone.
                        file.TypeMedia = EnumBackupMedia.BackupDevice;
                    }
                    switch (file.TypeDevice)
                    {
                        case EnumBackupDeviceType.Disk:
                        case EnumBackupDeviceType.FileLS:
                        case EnumBackupDeviceType.PermanentDisk:
                            _listDestinationDisk.Add(file);
                            break;
                        case EnumBackupDeviceType.Tape:
                        case EnumBackupDeviceType.PermanentTape:
                            _listDestinationTape.Add(file);  
                            break;
                    }
                }

                if ((_listDestinationDisk.Count == 0) && (_listDestinationTape.Count == 0))
                {
                    //next element -> disk
                    BackupDatabaseBackupDirectoryTrl disabledTrl = new BackupDatabaseBackupDirectoryTrl(this._trl.Location + "/BACKUPDATABASEBACKUPDIRECTORY", _trl.Connection);
                    // The database name has invalid file name characters replaced before being
                    // joined to the backup directory. For example, database Sales gives "<backup
                    // directory>\Sales.bak" after the step below.
                    string pathDisk = PathHelper.Combine(disabledTrl.BackupDirecory, TextUtils.ReplaceInvalidFileNameChars(DatabasesBrowsable.Name));
                    // The extension is added only when missing, so a database whose name already
                    // ends in ".bak" does not get a second one.
                    if (Path.GetExtension(pathDisk) != ".bak")
                    {
                        pathDisk += ".bak";
                    }

                    RestoreDatabaseBackupMediaDeviceProperties deviceDisk =
                        new RestoreDatabaseBackupMediaDeviceProperties(string.Empty, pathDisk, EnumBackupDeviceType.Disk);
                    // Name and path are kept equal, and they include the timestamp when date
                    // naming is already on.
                    deviceDisk.Name = deviceDisk.PathFile = GetNewNameFile(deviceDisk, _setDateTimeForNameFile);
                    _listDestinationDisk.Add(deviceDisk);
                }
            }
        }

        /// <summary>
        /// With addDate set, it inserts "_year-month-day-hourminutesecond" before the last dot of
        /// the path, or at the end if there is no dot. The added text is stored on the file so it
        /// can be removed later. The time fields are not zero-padded, so 9:05:07 gives "957". With
        /// addDate clear, it removes the first match of the stored text. An empty path is returned
        /// as it is.
        /// </summary>
        private string GetNewNameFile(RestoreDatabaseBackupMediaDeviceProperties file, bool addDate)
        {
            string name = file.PathFile;
            int indexPoint;
            string addString;
            if (addDate)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.LastIndexOf(".") != -1)
                    {
                        indexPoint = name.LastIndexOf(".");
                    }
                    else
                    {
                        indexPoint = name.Length;
                    }
                    addString = string.Format("_{0}-{1}-{2}-{3}{4}{5}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    file.AddedStringToFileName = addString;
                    return name.Insert(indexPoint, addString);
                }
                else
                {
                    return name;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(file.AddedStringToFileName))
                {
                    int indexAdded = name.IndexOf(file.AddedStringToFileName);
                    if (indexAdded >= 0)
                    {
                        name = name.Remove(indexAdded, file.AddedStringToFileName.Length);
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// Changes only disk entries whose media is a plain file, keeping Name and PathFile equal.
        /// Tape entries and named backup devices are left as they are.
        /// </summary>
        public void SetDateForFilesName(bool value)
        {
            foreach (RestoreDatabaseBackupMediaDeviceProperties file in _listDestinationDisk)
            {
                if (file.TypeMedia == EnumBackupMedia.File)
                {
                    file.PathFile = file.Name = GetNewNameFile(file, value);
                }
            }
        }

        /// <summary>
        /// Reloads from the server only while a database is selected. It first drops the cached
        /// database list, filegroups, server info, tape list and device list so the loaders read
        /// new data.
        /// </summary>
        public void RefreshButtonExecute()
        {
            if (DatabasesBrowsable != null)
            {
                ((CachedTrl)DatabaseListTrl.GetDatabaseListTrl(this.Trl.Connection)).InvalidateCache();
                ((CachedTrl)new BackupDatabaseFilesAndFileGroupsListTrl(DatabasesBrowsable.Name, _trl.Location + "/BACKUPDATABASEFILESANDFILEGROUPSLIST", _trl.Connection)).InvalidateCache();
                ((CachedTrl)RestoreDatabaseServerInfoTrl.GetRestoreDatabaseServerInfoTrl(this.Trl.Location, _trl.Connection)).InvalidateCache();

                ((CachedTrl)new BackupDevicesTapeListTrl(_trl.Location + "/BACKUPDEVICESTAPELIST", _trl.Connection)).InvalidateCache();
                ((CachedTrl)new RestoreDatabaseDevicesListTrl(_trl.Location + "/RESTOREDATABASEDEVICESLIST", _trl.Connection)).InvalidateCache();

                // Same loading order as the constructor: LiteSpeed, then device types, then
                // database data, then the name.
                LoadDateForLiteSpeed();
                LoadDateForSqlServer();
                LoadDataForDatabase();
                SetNameForBackup();
            }
        }
        #endregion
        #endregion
    }
}
