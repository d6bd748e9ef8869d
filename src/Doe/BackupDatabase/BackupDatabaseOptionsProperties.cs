/*
 * Holds the options of a database backup (media-set overwrite choices, reliability checks,
 * transaction-log handling and tape handling) as properties described through ComponentModel
 * attributes, with localized names, categories and descriptions. It reads a shared
 * BackupDatabaseGeneralProperties object, passed in at construction, for the LiteSpeed flag, the
 * backup type, the target device and the server version. Three pairs of flags are kept as
 * complements: setting either member of a pair writes its negation into the other. The
 * CalculateEditable and CalculateVisible overrides map those general settings and the current flag
 * values onto per-property editable and visible states through SetEditable and SetVisible, keyed
 * by property-name strings.
 */
using System;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
  public sealed class BackupDatabaseOptionsProperties : BaseGlobalizedObject
  {
    #region members

    /// <summary>
    /// Shared general settings, never replaced after construction and not null-checked, yet
    /// BackupToExistingMedia and both Calculate overrides dereference it, so callers must pass a
    /// non-null instance; later changes to that instance are read here through the held reference.
    /// </summary>
    private BackupDatabaseGeneralProperties _generalProperties;
    private bool _backupToExistingMedia;
    private bool _appendToExistingBackup;
    private bool _overwriteAllExistingBackup;
    private bool _chekMediaSetName;
    private string _mediaName;
    private bool _backupToNewMedia;
    private string _newMediaName;
    private string _newMediaDescription;
    private bool _verifyBackupFinished;
    /// <summary>
    /// This field and _continueOnError are not set in the constructor, so both start false by field
    /// default.
    /// </summary>
    private bool _perfomChecksumWritingMedia;
    private bool _continueOnError;
    private bool _truncateTransactionLog;
    private bool _backupTailOfLog;
    private bool _unloadTapeAfterBackup;
    private bool _rewindTapeBeforeUnloadin;
    private bool _setSingleUserMode;

    #endregion

    #region constructor

    /// <summary>
    /// The defaults keep each complementary pair consistent: existing media on and new media off,
    /// append on and overwrite off, truncate log on and tail-log backup off.
    /// </summary>
    public BackupDatabaseOptionsProperties(BackupDatabaseGeneralProperties generalProperties)
    {
      _generalProperties = generalProperties;
      _setSingleUserMode = false;
      _backupToExistingMedia = true;
      _appendToExistingBackup = true;
      _overwriteAllExistingBackup = false;
      _chekMediaSetName = false;
      _mediaName = string.Empty;
      _backupToNewMedia = false;
      _newMediaName = string.Empty;
      _newMediaDescription = string.Empty;
      _verifyBackupFinished = false;
      _truncateTransactionLog = true;
      _backupTailOfLog = false;
      _unloadTapeAfterBackup = false;
      _rewindTapeBeforeUnloadin = false;
    }

    #endregion

    #region properties

    [GlobalizedDescription("Backup to the existing media set. You can change this option only when Lite Speed not used for the backup.")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("Backup to existing media")]
    [PropertyOrder(0)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool BackupToExistingMedia
    {
      // A LiteSpeed backup forces this to read true whatever the stored flag says; for example,
      // after BackupToNewMedia = true clears _backupToExistingMedia, the getter still returns true
      // while UseLiteSpeed is set, so CalculateEditable keeps the append, overwrite and check-name
      // options editable.
      get { return (_backupToExistingMedia || _generalProperties.UseLiteSpeed); }
      set
      {
        _backupToExistingMedia = value;
        // Choosing existing media deselects new media and the reverse, so after either setter runs
        // exactly one of the two stored flags is true; several options' editability follows this
        // choice, and the setter then raises OnPropertiesUpdated.
        _backupToNewMedia = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Append to the existing backup set")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("Append to existing media")]
    [PropertyOrder(5)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool AppendToExistingBackup
    {
      get { return _appendToExistingBackup; }
      set
      {
        _appendToExistingBackup = value;
        // Append and overwrite are complements: both setters write the negation into the other
        // field, so after a set the two never hold the same value.
        _overwriteAllExistingBackup = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Overwrite all existing backup sets")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("Overwrite existing media")]
    [PropertyOrder(10)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool OverwiteAllExistingBackup
    {
      get { return _overwriteAllExistingBackup; }
      set
      {
        _overwriteAllExistingBackup = value;
        _appendToExistingBackup = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Check media set name and backup set expiration")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("Check media name")]
    [PropertyOrder(15)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool ChekMediaSetName
    {
      get { return _chekMediaSetName; }
      set
      {
        // MediaName's editability depends on this flag, and the setter raises OnPropertiesUpdated
        // after the change.
        _chekMediaSetName = value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Media set name")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("Media set name")]
    [PropertyOrder(20)]
    public string MediaName
    {
      get { return _mediaName; }
      set
      {
        // Plain setters such as this one store the value without raising OnPropertiesUpdated; no
        // editable or visible state is computed from MediaName, NewMediaName, NewMediaDescription,
        // VerifyBackupFinished, ContinueOnError, SetSingleUserMode or the tape flags.
        _mediaName = value;
      }
    }

    [GlobalizedDescription("Backup to a new nedia set, and erase all existing backup sets")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("New media")]
    [PropertyOrder(25)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool BackupToNewMedia
    {
      get { return _backupToNewMedia; }
      set
      {
        _backupToNewMedia = value;
        _backupToExistingMedia = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("New media set name")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("New media set name")]
    [PropertyOrder(30)]
    public string NewMediaName
    {
      get { return _newMediaName; }
      set
      {
        _newMediaName = value;
      }
    }

    [GlobalizedDescription("New media set description")]
    [GlobalizedCategory(" Overwrite")]
    [GlobalizedName("New media set description")]
    [PropertyOrder(35)]
    public string NewMediaDescription
    {
      get { return _newMediaDescription; }
      set
      {
        _newMediaDescription = value;
      }
    }

    [GlobalizedDescription("Verify backup when finished")]
    [GlobalizedCategory(" Reliability")]
    [GlobalizedName("Verify backup")]
    [PropertyOrder(0)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool VerifyBackupFinished
    {
      get { return _verifyBackupFinished; }
      set
      {
        _verifyBackupFinished = value;
      }
    }

    [GlobalizedDescription("Perform checksum before writing to media")]
    [GlobalizedCategory(" Reliability")]
    [GlobalizedName("Perform checksum")]
    [PropertyOrder(10)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool PerfomChecksumWritingMedia
    {
      get { return _perfomChecksumWritingMedia; }
      set
      {
        _perfomChecksumWritingMedia = value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Continue on error")]
    [GlobalizedCategory(" Reliability")]
    [GlobalizedName("Continue on error")]
    [PropertyOrder(15)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool ContinueOnError
    {
      get { return _continueOnError; }
      set
      {
        _continueOnError = value;
      }
    }

    [GlobalizedDescription("Truncate the transaction log by removing inactive entries")]
    [GlobalizedCategory(" Transaction Log")]
    [GlobalizedName("Truncate transaction log")]
    [PropertyOrder(0)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool TruncateTransactionLog
    {
      get { return _truncateTransactionLog; }
      set
      {
        _truncateTransactionLog = value;
        // Truncation and tail-log backup are complements; starting from the default truncate =
        // true, setting BackupTailOfLog to true turns truncation off, and for a transaction-log
        // backup SetSingleUserMode then becomes editable.
        _backupTailOfLog = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Backup the tail of the log, and leave the database in the restoring state")]
    [GlobalizedCategory(" Transaction Log")]
    [GlobalizedName("Create tail-log backup")]
    [PropertyOrder(5)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool BackupTailOfLog
    {
      get { return _backupTailOfLog; }
      set
      {
        _backupTailOfLog = value;
        _truncateTransactionLog = !value;
        OnPropertiesUpdated(this, new EventArgs());
      }
    }

    [GlobalizedDescription("Set database single user mode during running script")]
    [GlobalizedCategory(" Transaction Log")]
    [GlobalizedName("Set database single user mode")]
    [PropertyOrder(50)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool SetSingleUserMode
    {
      get { return _setSingleUserMode; }
      set
      {
        _setSingleUserMode = value;
      }
    }

    [GlobalizedDescription("Unload the tape after backup")]
    [GlobalizedCategory(" Tape Drive")]
    [GlobalizedName("Unload tape")]
    [PropertyOrder(0)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool UnloadTapeAfterBackup
    {
      get { return _unloadTapeAfterBackup; }
      set
      {
        _unloadTapeAfterBackup = value;
      }
    }

    [GlobalizedDescription("Rewind the tape before unloading")]
    [GlobalizedCategory(" Tape Drive")]
    [GlobalizedName("Rewind tape")]
    [PropertyOrder(5)]
    [System.ComponentModel.Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.TypeConverter(typeof(BoolConverter))]
    public bool RewindTapeBeforeUnloadin
    {
      get { return _rewindTapeBeforeUnloadin; }
      set
      {
        _rewindTapeBeforeUnloadin = value;
      }
    }

    #endregion

    #region functions

    /// <summary>
    /// Editability is computed from the general settings and the current getter values, so it
    /// reflects whatever the setters last stored; the BackupToExistingMedia getter, not its field,
    /// drives the existing-media group.
    /// </summary>
    protected override void CalculateEditable()
    {
      // Under LiteSpeed the existing-media choice is locked, matching its getter, which then
      // always reads true.
      SetEditable("BackupToExistingMedia", !_generalProperties.UseLiteSpeed);
      SetEditable("AppendToExistingBackup", BackupToExistingMedia);
      SetEditable("OverwiteAllExistingBackup", BackupToExistingMedia);
      SetEditable("ChekMediaSetName", BackupToExistingMedia);
      // Uses the non-short-circuit &, so both getters are evaluated; MediaName is editable only
      // when existing media is chosen and the name check is on.
      SetEditable("MediaName", BackupToExistingMedia & ChekMediaSetName);

      // New media stays editable even under LiteSpeed, though CalculateVisible hides it there.
      SetEditable("BackupToNewMedia", true);
      SetEditable("NewMediaName", BackupToNewMedia);
      SetEditable("NewMediaDescription", BackupToNewMedia);

      SetEditable("VerifyBackupFinished", true);

      // Checksum needs a server major version of 9 or higher and no LiteSpeed; for example, major
      // 10 without LiteSpeed gives true, while major 8 gives false. The version is read through
      // Trl.Connection, so both must be non-null here.
      SetEditable("PerfomChecksumWritingMedia", _generalProperties.Trl.Connection.Version.Major >= 9 && !_generalProperties.UseLiteSpeed);
      // ContinueOnError follows the stored checksum value, not its editability, so a checksum left
      // true stays true and keeps ContinueOnError editable even after the checksum option itself
      // gets locked.
      SetEditable("ContinueOnError", PerfomChecksumWritingMedia);

      // Both log options are editable only for a transaction-log backup type; for other types they
      // keep their last values.
      SetEditable("TruncateTransactionLog", _generalProperties.BackupType == EnumBackupType.TransactionLog);
      SetEditable("BackupTailOfLog", _generalProperties.BackupType == EnumBackupType.TransactionLog);
      // Single-user mode wraps only a tail-log backup of the transaction log (see
      // BackupDatabaseProperties.GetScript), so it is editable only for that.
      SetEditable("SetSingleUserMode", _generalProperties.BackupType == EnumBackupType.TransactionLog && BackupTailOfLog);

      // Tape options are editable only when the target device is tape, while CalculateVisible
      // shows them for every device.
      SetEditable("UnloadTapeAfterBackup", _generalProperties.BackupTo == EnumBackupDeviceType.Tape);
      SetEditable("RewindTapeBeforeUnloadin", _generalProperties.BackupTo == EnumBackupDeviceType.Tape);
    }

    /// <summary>
    /// Visibility depends only on UseLiteSpeed: with it on, the media-name check and the three
    /// new-media options are hidden, and every other property is always shown regardless of backup
    /// type or device.
    /// </summary>
    protected override void CalculateVisible()
    {
      SetVisible("BackupToExistingMedia", true);
      SetVisible("AppendToExistingBackup", true);
      SetVisible("OverwiteAllExistingBackup", true);
      SetVisible("ChekMediaSetName", !_generalProperties.UseLiteSpeed);
      SetVisible("MediaName", true);

      SetVisible("BackupToNewMedia", !_generalProperties.UseLiteSpeed);
      SetVisible("NewMediaName", !_generalProperties.UseLiteSpeed);
      SetVisible("NewMediaDescription", !_generalProperties.UseLiteSpeed);

      SetVisible("VerifyBackupFinished", true);

      SetVisible("PerfomChecksumWritingMedia", true);
      SetVisible("ContinueOnError", true);

      SetVisible("TruncateTransactionLog", true);
      SetVisible("BackupTailOfLog", true);
      SetVisible("SetSingleUserMode", true);

      SetVisible("UnloadTapeAfterBackup", true);
      SetVisible("RewindTapeBeforeUnloadin", true);
    }

    #endregion
  }
}
