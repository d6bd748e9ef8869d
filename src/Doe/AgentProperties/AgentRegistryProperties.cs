/*
 * Holds the SQL Server Agent settings stored under one registry key on the server reached through
 * the given connection. The caller builds it with a connection and calls ReadProperties to fill
 * the mail, connection and general settings, then reads or changes them through the properties.
 * Each value is read through a registry-reading object for the fixed root key and path, and its
 * cache is invalidated first. A value that cannot be read gives an empty string, -1 or false
 * instead of throwing.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.CommonTrl;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public class AgentRegistryProperties
    {
        /// <summary>
        /// Connection used for every registry read; it is stored as given and not checked for null
        /// here.
        /// </summary>
        IConnection _connection;

        bool _mailUseDatabaseMail;
        int _connectionLoginTimeout;
        bool _generalRestartSQLServer;
        bool _generalMonitorAutoStart;
        int _generalErrorLoggingLevel;
        bool _generalOemErrorLog;

        /// <summary>
        /// The reads always use these two fields together as the registry location, whatever
        /// RegistryPath holds.
        /// </summary>
        readonly string _rootKey = "HKEY_LOCAL_MACHINE";
        readonly string _path = "SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent";

        string _registryPath = string.Empty;
        string _mailDatabaseMailProfile = string.Empty;
        string _connectionServerHost = string.Empty;
        string _generalErrorLogFile = string.Empty;
        string _generalErrorMonitor = string.Empty;

        public AgentRegistryProperties(IConnection connection)
        {
            _connection = connection;
        }

        public string RegistryPath
        {
            get { return _registryPath; }
            set { _registryPath = value; }
        }

        public string MailDatabaseMailProfile
        {
            get { return _mailDatabaseMailProfile; }
            set { _mailDatabaseMailProfile = value; }
        }
        public bool MailUseDatabaseMail
        {
            get { return _mailUseDatabaseMail; }
            set { _mailUseDatabaseMail = value; }
        }

        public string ConnectionServerHost
        {
            get { return _connectionServerHost; }
            set { _connectionServerHost = value; }
        }
        public int ConnectionLoginTimeout
        {
            get { return _connectionLoginTimeout; }
            set { _connectionLoginTimeout = value; }
        }

        public string GeneralErrorLogFile
        {
            get { return _generalErrorLogFile; }
            set { _generalErrorLogFile = value; }
        }
        public bool GeneralRestartSqlServer
        {
            get { return _generalRestartSQLServer; }
            set { _generalRestartSQLServer = value; }
        }
        public bool GeneralMonitorAutoStart
        {
            get { return _generalMonitorAutoStart; }
            set { _generalMonitorAutoStart = value; }
        }
        public int GeneralErrorLoggingLevel
        {
            get { return _generalErrorLoggingLevel; }
            set { _generalErrorLoggingLevel = value; }
        }
        public bool GeneralOemErrorLog
        {
            get { return _generalOemErrorLog; }
            set { _generalOemErrorLog = value; }
        }
        public string GeneralErrorMonitor
        {
            get { return _generalErrorMonitor; }
            set { _generalErrorMonitor = value; }
        }

        /// <summary>
        /// Overwrites every property from the registry, one value name per property; a missing or
        /// unreadable value still overwrites, with an empty string, -1 or false.
        /// </summary>
        public void ReadProperties()
        {
            MailDatabaseMailProfile = ReadPropStr("DatabaseMailProfile");
            MailUseDatabaseMail = ReadPropBool("UseDatabaseMail");

            ConnectionServerHost = ReadPropStr("ServerHost");
            ConnectionLoginTimeout = ReadPropInt("LoginTimeout");

            GeneralErrorLogFile = ReadPropStr("ErrorLogFile");
            GeneralRestartSqlServer  = ReadPropBool("RestartSQLServer");
            GeneralMonitorAutoStart = ReadPropBool("MonitorAutoStart");
            GeneralErrorLoggingLevel= ReadPropInt("ErrorLoggingLevel");
            GeneralOemErrorLog  = ReadPropBool("OemErrorLog");
            GeneralErrorMonitor  = ReadPropStr("ErrorMonitor");
        }

        string ReadPropStr(string valueName)
        {
            bool statusOK = false;
            string value = GetRegistryValueStr(out statusOK, _connection, _rootKey, _path, valueName);
            return value;
        }

        int ReadPropInt(string valueName)
        {
            bool statusOK = false;
            int value = GetRegistryValueInt(out statusOK, _connection, _rootKey, _path, valueName);
            return value;
        }

        /// <summary>
        /// Reads the value as an integer and maps exactly 1 to true; 0, the -1 from a failed read,
        /// or any other number such as 2 all give false.
        /// </summary>
        bool ReadPropBool(string valueName)
        {
            bool statusOK = false;
            int value = GetRegistryValueInt(out statusOK, _connection, _rootKey, _path, valueName);
            if (value < 0 || value > 1) statusOK = false;
            return (value == 1);
        }

        /// <summary>
        /// The try block makes a missing key or value, or any other exception, yield an empty
        /// string instead of propagating; successStatus ends true only when the read completes and
        /// the value is not null.
        /// </summary>
        static string GetRegistryValueStr(out bool successStatus, IConnection iconnection, string rootKeyName, string path, string valueName)
        {
            successStatus = false;
            string rv = string.Empty;
            try
            {
                RegReadStringTrl trl = RegReadStringTrl.GetTrl(iconnection, rootKeyName, path, valueName );
                trl.InvalidateCache();
                rv = trl.RegistryValue;
                successStatus = (trl.IsNull == false);
            }
            catch
            {
                // Swallow it, if nonexistent
            }
            
            return rv;
        }
        static int GetRegistryValueInt(out bool successStatus, IConnection iconnection, string rootKeyName, string path, string valueName)
        {
            successStatus = false;
            // -1 is returned when the read throws, which ReadPropInt passes through unchanged and
            // ReadPropBool turns into false.
            int rv = -1;

            try
            {
                RegReadIntTrl trl = RegReadIntTrl.GetTrl(iconnection, rootKeyName, path, valueName);
                trl.InvalidateCache();
                rv = trl.RegistryValue;
                successStatus = (trl.IsNull == false);
            }
            catch
            {
                // Swallow it, if nonexistent
            }

            return rv;
        }


    }
}
