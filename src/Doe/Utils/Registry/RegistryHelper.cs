using Microsoft.Win32;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Utils.Registry
{
    public static class RegistryHelper
    {

        #region Common

        /// <summary>
        /// This value describe the start modes of the SQL Server service, that SQL Server Doe can work with.
        /// </summary>
        public enum ServiceStartMode
        {

            /// <summary>
            /// The MS SQL server will be started automaticaly as windows starts.
            /// </summary>
            Automatic = 2,

            /// <summary>
            /// The MS SQL server will have to be started manually by the user.
            /// </summary>
            Manual = 3,

            /// <summary>
            /// The MS SQL server will be disabled (it won't be able to start).
            /// </summary>
            Disabled = 4,

        }

        /// <summary>
        /// This method maps a service start mode fetched from the registry to the SQL Server Doe start mode enumeration.
        /// </summary>
        /// <param name="serviceStartMode"></param>
        /// <returns>An EnumStartupType belonging to the <code>serviceStartMode</code> value.</returns>
        public static EnumStartupType ConvertToEnumStartupType(ServiceStartMode serviceStartMode)
        {
            // Any value outside the three defined members falls through the switch, so it maps to
            // Disabled rather than throwing.
            EnumStartupType startupType = EnumStartupType.Disabled;
            switch (serviceStartMode)
            {
                case ServiceStartMode.Automatic:
                    startupType = EnumStartupType.Automatic;
                    break;
                case ServiceStartMode.Manual:
                    startupType = EnumStartupType.Manual;
                    break;
                case ServiceStartMode.Disabled:
                    startupType = EnumStartupType.Disabled;
                    break;
                default:
                    break;
            }
            return startupType;
        }

        /// <summary>
        /// Type names of registry values, paired with each value name below so a reader knows
        /// whether to expect a string or a DWORD.
        /// </summary>
        public const string RegValueType_SZ = "REG_SZ";
        public const string RegValueType_DWord = "REG_DWORD";

        #endregion

        #region Service keys. Queried by many queries

        /// <summary>
        /// Root hive and the services subkey are kept apart so a query can combine them with a
        /// service name key such as MSSQLSERVER.
        /// </summary>
        public const string RootKey_HKeyLocalMachine = "HKEY_LOCAL_MACHINE";
        public const string RootKey_Services = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// Value under a service key holding its start mode as a DWORD; the numbers 2, 3 and 4
        /// match the ServiceStartMode members.
        /// </summary>
        public const string Service_Settings_StartMode = "Start";
        public const string Service_Settings_StartMode_Type = RegistryHelper.RegValueType_DWord;

        #endregion

        #region MSSQLServer keys, necessary to query them in more queries in multiple places

        /// <summary>
        /// RootKey of a named MS SQL Server instance.
        /// </summary>
        public const string RootKey_MSSQLServer = @"Software\Microsoft\MSSQLServer";

        /// <summary>
        /// RootKey of a named MS SQL Server.
        /// </summary>
        public const string RootKey_MSSQLServer_SQLServer = @"Software\Microsoft\MSSQLServer\MSSQLServer";

        /// <summary>
        /// RootKey of the MS SQL Server service.
        /// </summary>
        public const string MSSQLServerKey_Service_MSSQLServer = @"SYSTEM\CurrentControlSet\Services\MSSQLSERVER";

        /// <summary>
        /// RootKey of the MS SQL Server Agent service.
        /// </summary>
        public const string MSSQLServerKey_Service_MSSQLServerAgent = @"SYSTEM\CurrentControlSet\Services\SQLSERVERAGENT";

        /// <summary>
        /// RootKey of the MSDTC service.
        /// </summary>
        public const string MSSQLServerKey_Service_MSDTC = @"SYSTEM\CurrentControlSet\Services\MSDTC";

        /// <summary>
        /// The key of the MS SQL Server service.
        /// </summary>
        public const string ServiceNameKey_MSSQLServer = "MSSQLSERVER";

        /// <summary>
        /// The key of the MS SQL Server Agent service.
        /// </summary>
        public const string ServiceNameKey_MSSQLServerAgent = "SQLSERVERAGENT";

        /// <summary>
        /// The key of the MSDTC service.
        /// </summary>
        public const string ServiceNameKey_MSDTC = "MSDTC";

        #region Settings

        /// <summary>
        /// The key of the MS SQL Server Preferences audit level.
        /// </summary>
        public const string MSSQLServerVal_Settings_AuditLevel = "AuditLevel";
        /// <summary>
        /// Each _Type constant names the registry type the value with the same prefix is read or
        /// written as.
        /// </summary>
        public const string MSSQLServerVal_Settings_AuditLevel_Type = RegValueType_DWord;

        /// <summary>
        /// The key of the MS SQL Server Preferences login mode.
        /// </summary>
        public const string MSSQLServerVal_Settings_LoginMode = "LoginMode";
        public const string MSSQLServerVal_Settings_LoginMode_Type = RegValueType_DWord;

        /// <summary>
        /// The key of the MS SQL Server Preferences user profile.
        /// </summary>
        public const string MSSQLServerVal_Settings_SQLMailName = "MailAccountName";
        public const string MSSQLServerVal_Settings_SQLMailName_Type = RegValueType_SZ;

        /// <summary>
        /// The key of the MS SQL Server Preferences tape load wait time.
        /// </summary>
        public const string MSSQLServerVal_Settings_TapeLoadWaitTime = "Tapeloadwaittime";
        /// <summary>
        /// Stored as a string value, not a DWORD, so callers parse the wait time from text.
        /// </summary>
        public const string MSSQLServerVal_Settings_TapeLoadWaitTime_Type = RegValueType_SZ;

        /// <summary>
        /// The key of the MS SQL Server Preferences default data directory.
        /// </summary>
        public const string MSSQLServerVal_Settings_DefaultDataDirectory = "DefaultData";
        public const string MSSQLServerVal_Settings_DefaultDataDirectory_Type = RegValueType_SZ;

        /// <summary>
        /// The key of the MS SQL Server Preferences default log directory.
        /// </summary>
        public const string MSSQLServerVal_Settings_DefaultLogDirectory = "DefaultLog";
        public const string MSSQLServerVal_Settings_DefaultLogDirectory_Type = RegValueType_SZ;

        #endregion

        #region Startup

        /// <summary>
        /// Subkey holding startup arguments; the values are named by appending a counter starting
        /// at zero to the prefix, e.g. SQLArg0, SQLArg1.
        /// </summary>
        public const string MSSQLServerKey_Startup = "Parameters";
        public const int MSSQLServerVal_Startup_ArgPostfixCounterStart = 0;
        public const string MSSQLServerVal_Startup_ArgPrefix = "SQLArg";
        public const string MSSQLServerVal_Startup_ArgPrefix_Type = RegValueType_SZ;

        #endregion

        #endregion

    }
}
