using System;
using System.IO;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// The settings of the SQL Server connection provider: the ODBC driver new ODBC connections
    /// use. One instance per process, read from and written to a text file in the user's
    /// application data folder.
    /// </summary>
    public sealed class SqlServerProviderSettings
    {
        private const string FileName = "SqlServerProviderSettings.txt";

        private static readonly object s_lock = new object();
        private static SqlServerProviderSettings s_instance;

        private string _defaultOdbcDriver;

        private SqlServerProviderSettings()
        {
        }

        public static SqlServerProviderSettings Instance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new SqlServerProviderSettings();
                        s_instance.Load();
                    }
                    return s_instance;
                }
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Global.ApplicationDataDirectory, FileName); }
        }

        /// <summary>
        /// The name of the ODBC driver for new connections; null for the system's default.
        /// </summary>
        public string DefaultOdbcDriver
        {
            get { return _defaultOdbcDriver; }
            set
            {
                _defaultOdbcDriver = string.IsNullOrEmpty(value) ? null : value;
                Save();
            }
        }

        private void Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    string text = File.ReadAllText(FilePath).Trim();
                    _defaultOdbcDriver = text.Length == 0 ? null : text;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                _defaultOdbcDriver = null;
            }
        }

        private void Save()
        {
            lock (s_lock)
            {
                try
                {
                    string directory = Path.GetDirectoryName(FilePath);
                    if (!string.IsNullOrEmpty(directory))
                        Directory.CreateDirectory(directory);
                    File.WriteAllText(FilePath, _defaultOdbcDriver ?? string.Empty);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // A driver that can't be written stays in effect for this session.
                }
            }
        }
    }
}
