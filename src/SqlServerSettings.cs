using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera.IndexFragmentation;
using Quest.Toad.SqlServer.ScriptSettings;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The plug-in's settings: what the browser lists, the batch separator, the script run on
    /// new connections, how server messages are shown, the backup check, the script settings
    /// of each kind of object, the index fragmentation options and the wizards' welcome pages.
    /// <p>One instance is kept per process; it is read from the user's application data folder
    /// on first use and written back whenever a setting is set and when the process ends.
    /// Settings objects changed in place (FragmentationSettings, IndexDefragmentationDatabases,
    /// the script settings) are written with the next save.</p>
    /// <p>ShowingSystemObjects and ShowingOwner are the values the lists were built with; they
    /// follow ShowSystemObjects and ShowOwner when SyncShowing runs, so a change can be told
    /// apart from the state on screen.</p>
    /// </summary>
    [Serializable]
    public sealed class SqlServerSettings
    {
        #region IntRange

        /// <summary>
        /// A whole number setting with its bounds.
        /// </summary>
        [Serializable]
        public sealed class IntRange
        {
            private readonly int _minValue;
            private readonly int _maxValue;
            private int _currentValue;

            public IntRange(int minValue, int maxValue, int currentValue)
            {
                _minValue = minValue;
                _maxValue = maxValue;
                CurrentValue = currentValue;
            }

            public int MinValue
            {
                get { return _minValue; }
            }

            public int MaxValue
            {
                get { return _maxValue; }
            }

            /// <summary>
            /// The value, kept within the bounds.
            /// </summary>
            public int CurrentValue
            {
                get { return _currentValue; }
                set
                {
                    _currentValue = Math.Min(Math.Max(value, _minValue), _maxValue);
                    SqlServerSettings.SaveInstance();
                }
            }
        }

        #endregion

        #region Fields

        private const string FileName = "SqlServerSettings.dat";

        private static readonly object s_lock = new object();
        private static SqlServerSettings s_instance;

        private bool _showSystemObjects;
        private bool _showOwner = true;
        private string _batchSeparator = "GO";
        private string _newConnectionScript;
        private bool _newConnectionScriptEnabled;
        private int _outputMinClass;
        private string _outputFormat = "%m";
        private bool _enableDbBackupChecking;
        private IntRange _backupDaysCheck = new IntRange(0, 365, 7);
        private IntRange _backupHoursCheck = new IntRange(0, 23, 0);
        private bool _isSplitterCollapsed;
        [OptionalField]
        private bool _showNestedDependencies;
        private bool _hideWelcomePageDebuggerSetupWizard;
        private bool _hideWelcomePageCopyMoveDatabaseWizard;
        private List<string> _connectionDebuggerWizard = new List<string>();
        private Dictionary<ToadObjectType, BaseScriptSettings> _scriptSettings = new Dictionary<ToadObjectType, BaseScriptSettings>();
        private FragmentationOptions _fragmentationSettings = new FragmentationOptions();
        private IndexDefragmentationDatabases _indexDefragmentationDatabases = new IndexDefragmentationDatabases();

        [NonSerialized]
        private bool _showingSystemObjects;
        [NonSerialized]
        private bool _showingOwner;

        #endregion

        #region Instance

        private SqlServerSettings()
        {
            _showingSystemObjects = _showSystemObjects;
            _showingOwner = _showOwner;
        }

        /// <summary>
        /// The settings of this process, read from the settings file the first time.
        /// </summary>
        public static SqlServerSettings Instance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = Load() ?? new SqlServerSettings();
                        AppDomain.CurrentDomain.ProcessExit += delegate { SaveInstance(); };
                    }
                    return s_instance;
                }
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Global.ApplicationDataDirectory, FileName); }
        }

        private static SqlServerSettings Load()
        {
            try
            {
                string path = FilePath;
                if (!File.Exists(path))
                    return null;
                using (FileStream stream = File.OpenRead(path))
                {
                    SqlServerSettings settings = new BinaryFormatter().Deserialize(stream) as SqlServerSettings;
                    if (settings != null)
                        settings.OnLoaded();
                    return settings;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SerializationException || ex is UnauthorizedAccessException || ex is InvalidCastException)
            {
                // An unreadable file gives the default settings; it is overwritten on the next save.
                return null;
            }
        }

        private void OnLoaded()
        {
            if (_batchSeparator == null)
                _batchSeparator = "GO";
            if (_outputFormat == null)
                _outputFormat = "%m";
            if (_backupDaysCheck == null)
                _backupDaysCheck = new IntRange(0, 365, 7);
            if (_backupHoursCheck == null)
                _backupHoursCheck = new IntRange(0, 23, 0);
            if (_connectionDebuggerWizard == null)
                _connectionDebuggerWizard = new List<string>();
            if (_scriptSettings == null)
                _scriptSettings = new Dictionary<ToadObjectType, BaseScriptSettings>();
            if (_fragmentationSettings == null)
                _fragmentationSettings = new FragmentationOptions();
            if (_indexDefragmentationDatabases == null)
                _indexDefragmentationDatabases = new IndexDefragmentationDatabases();
            _showingSystemObjects = _showSystemObjects;
            _showingOwner = _showOwner;
        }

        /// <summary>
        /// Writes the settings to the settings file.
        /// </summary>
        public void Save()
        {
            lock (s_lock)
            {
                try
                {
                    string path = FilePath;
                    string directory = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(directory))
                        Directory.CreateDirectory(directory);
                    using (FileStream stream = File.Create(path))
                    {
                        new BinaryFormatter().Serialize(stream, this);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Settings that can't be written stay in effect for this session.
                }
            }
        }

        private static void SaveInstance()
        {
            SqlServerSettings settings = s_instance;
            if (settings != null)
                settings.Save();
        }

        #endregion

        #region Browser

        /// <summary>
        /// Whether system objects (system databases, tables, procedures, ...) are listed.
        /// </summary>
        public bool ShowSystemObjects
        {
            get { return _showSystemObjects; }
            set
            {
                _showSystemObjects = value;
                Save();
            }
        }

        /// <summary>
        /// The ShowSystemObjects value the lists on screen were built with.
        /// </summary>
        public bool ShowingSystemObjects
        {
            get { return _showingSystemObjects; }
        }

        /// <summary>
        /// Whether object lists show and sort by the owner (schema) of the objects.
        /// </summary>
        public bool ShowOwner
        {
            get { return _showOwner; }
            set
            {
                _showOwner = value;
                Save();
            }
        }

        /// <summary>
        /// The ShowOwner value the lists on screen were built with.
        /// </summary>
        public bool ShowingOwner
        {
            get { return _showingOwner; }
        }

        /// <summary>
        /// Takes the current ShowSystemObjects and ShowOwner as the ones the lists are built
        /// with, once the lists have been cleared for them.
        /// </summary>
        public void SyncShowing(object sender, EventArgs args)
        {
            _showingSystemObjects = _showSystemObjects;
            _showingOwner = _showOwner;
        }

        /// <summary>
        /// Whether the splitter of the object script view is collapsed.
        /// </summary>
        public bool IsSplitterCollapsed
        {
            get { return _isSplitterCollapsed; }
            set
            {
                _isSplitterCollapsed = value;
                Save();
            }
        }

        /// <summary>
        /// The options page's Show nested dependencies box, kept between sessions.
        /// </summary>
        public bool ShowNestedDependencies
        {
            get { return _showNestedDependencies; }
            set
            {
                _showNestedDependencies = value;
                Save();
            }
        }

        #endregion

        #region Connections and output

        /// <summary>
        /// The batch separator of the plug-in's scripts.
        /// </summary>
        public string BatchSeparator
        {
            get { return _batchSeparator; }
            set
            {
                _batchSeparator = string.IsNullOrEmpty(value) ? "GO" : value;
                Save();
            }
        }

        /// <summary>
        /// The script file run on each new connection when NewConnectionScriptEnabled is set.
        /// </summary>
        public string NewConnectionScript
        {
            get { return _newConnectionScript; }
            set
            {
                _newConnectionScript = value;
                Save();
            }
        }

        public bool NewConnectionScriptEnabled
        {
            get { return _newConnectionScriptEnabled; }
            set
            {
                _newConnectionScriptEnabled = value;
                Save();
            }
        }

        /// <summary>
        /// The lowest severity (class 0 to 25) of the server messages shown in the output.
        /// </summary>
        public int OutputMinClass
        {
            get { return _outputMinClass; }
            set
            {
                _outputMinClass = Math.Min(Math.Max(value, 0), 25);
                Save();
            }
        }

        /// <summary>
        /// The format of an output line of a server message: %m message, %l line, %c class,
        /// %n number, %p procedure, %s state, %a a ':' after a part that was not empty.
        /// </summary>
        public string OutputFormat
        {
            get { return _outputFormat; }
            set
            {
                _outputFormat = value ?? string.Empty;
                Save();
            }
        }

        #endregion

        #region Backup check

        /// <summary>
        /// Whether the database list marks databases not backed up within the check period.
        /// </summary>
        public bool EnableDbBackupChecking
        {
            get { return _enableDbBackupChecking; }
            set
            {
                _enableDbBackupChecking = value;
                Save();
            }
        }

        /// <summary>
        /// The days of the backup check period.
        /// </summary>
        public IntRange BackupDaysCheck
        {
            get { return _backupDaysCheck; }
        }

        /// <summary>
        /// The hours of the backup check period, added to its days.
        /// </summary>
        public IntRange BackupHoursCheck
        {
            get { return _backupHoursCheck; }
        }

        #endregion

        #region Scripting

        /// <summary>
        /// The script settings of a kind of object; new settings with their defaults the first
        /// time a kind is asked for. The object returned is the stored one, so changes to it are
        /// kept.
        /// </summary>
        public BaseScriptSettings GetScriptSettings(ToadObjectType objectType)
        {
            lock (s_lock)
            {
                BaseScriptSettings settings;
                if (!_scriptSettings.TryGetValue(objectType, out settings) || settings == null)
                {
                    settings = new BaseScriptSettings();
                    _scriptSettings[objectType] = settings;
                }
                return settings;
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// The options of the index fragmentation tool.
        /// </summary>
        public FragmentationOptions FragmentationSettings
        {
            get { return _fragmentationSettings; }
        }

        /// <summary>
        /// The databases chosen in the index fragmentation tool, per connection.
        /// </summary>
        public IndexDefragmentationDatabases IndexDefragmentationDatabases
        {
            get { return _indexDefragmentationDatabases; }
        }

        /// <summary>
        /// The connections (by location) the debugger setup wizard has already been offered for.
        /// </summary>
        public List<string> ConnectionDebuggerWizard
        {
            get { return _connectionDebuggerWizard; }
        }

        public bool HideWelcomePageDebuggerSetupWizard
        {
            get { return _hideWelcomePageDebuggerSetupWizard; }
            set
            {
                _hideWelcomePageDebuggerSetupWizard = value;
                Save();
            }
        }

        public bool HideWelcomePageCopyMoveDatabaseWizard
        {
            get { return _hideWelcomePageCopyMoveDatabaseWizard; }
            set
            {
                _hideWelcomePageCopyMoveDatabaseWizard = value;
                Save();
            }
        }

        #endregion
    }
}
