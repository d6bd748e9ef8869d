/*
 * Holds the general SQL Server Agent settings shown in a property grid: restart of the server and
 * the agent, error-log flags, the OEM log and the net send recipient. RereadValues loads them from
 * a live agent query when the service is running, otherwise from the owner's RegistryProperties.
 * GetScript compares each value with the copy under OriginalAgentPropertiesMain and emits T-SQL
 * only for changed values, as one sp_set_sqlagent_properties call or as xp_instance_regwrite
 * calls. CalculateEditable and CalculateVisible set the base-class flags, and the visible test row
 * depends on service state and on whether a recipient is set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class GeneralProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Owner of this object; it supplies the connection, the service state and registry values,
        /// and the original copy that GetScript compares against.
        /// </summary>
        private AgentPropertiesMain _agentPropertiesMain;
        private bool _autoRestartSql = false;
        private bool _autoRestartAgent = false;
        private string _logFileName = null;
        private bool _logError = false;
        private bool _logWarning = false;
        private bool _logInformation = false;
        private bool _writeOemLogFile = false;
        private string _netSendRecipient = null;
        /// <summary>
        /// Result of the last net send test; the NetSendRecipient setter resets it to None, so a
        /// result never outlives the address it was taken for.
        /// </summary>
        private EnumResultTest _enumRecipientTestResult = EnumResultTest.None;

        public GeneralProperties(AgentPropertiesMain agentPropertiesMain)
        {
            _agentPropertiesMain = agentPropertiesMain;

            // RereadValues reads _agentPropertiesMain.ServiceStartupAccountProperties with no null
            // check, so the owner and its startup account properties must exist before this
            // constructor runs.
            RereadValues();

        }

        #region Editable properties
        [Browsable(false)]
        public Quest.Toad.Db.IConnection IConnection
        {
            get
            {
                // Returns null rather than throwing when there is no owner.
                if (AgentPropertiesMain != null)
                {
                    return AgentPropertiesMain.IConnection;
                }
                return null;
            }
        }

        [Browsable(false)]
        public AgentPropertiesMain AgentPropertiesMain
        {
            get { return _agentPropertiesMain; }
        }

        [GlobalizedName("Service state")]
        [GlobalizedCategory("  Service Startup Account")]
        [ReadOnly(true)]
        [PropertyOrder(10)]
        public EnumServiceState ServiceState
        {
            get { return AgentPropertiesMain.ServiceStartupAccountProperties.ServiceState; }
        }

        [PropertyOrder(20)]
        [ReadOnly(true)]
        [GlobalizedCategory("  Service Startup Account")]
        [GlobalizedName("Startup type")]
        public EnumStartupType StartupType
        {
            get { return AgentPropertiesMain.ServiceStartupAccountProperties.StartupType; }
        }


        [Editor(typeof(ServiceStartupAccountEditor), typeof(UITypeEditor))]
        [PropertyOrder(40)]
        [GlobalizedCategory("  Service Startup Account")]
        [GlobalizedName("Startup account")]
        public string Account
        {
            get { return AgentPropertiesMain.ServiceStartupAccountProperties.Login; }
            // The assigned value is discarded; the setter only raises the update notification, and
            // the shown value is always read back from ServiceStartupAccountProperties.Login.
            set { OnPropertiesUpdated(); }
        }

        [PropertyOrder(60)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory(" Auto Restart Services")]
        [GlobalizedName("Auto restart SQL server if it stops unexpectedly")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool AutoRestartSql
        {
            get { return _autoRestartSql; }
            set { _autoRestartSql = value; }
        }

        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(70)]
        [GlobalizedCategory(" Auto Restart Services")]
        [GlobalizedName("Auto restart SQL server agent if it stops unexpectedly")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool AutoRestartAgent
        {
            get { return _autoRestartAgent; }
            set { _autoRestartAgent = value; }
        }

        /// <summary>
        /// Read-only in the grid and marked non-editable in CalculateEditable; GetScript never
        /// emits a change for it.
        /// </summary>
        [GlobalizedCategory("Error Log")]
        [GlobalizedName("File name")]
        [ReadOnly(true)]
        [PropertyOrder(80)]
        public string LogFileName
        {
            get { return _logFileName; }
            set { _logFileName = value; }
        }

        [GlobalizedCategory("Error Log")]
        [GlobalizedName("Log error")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(90)]
        public bool LogError
        {
            get { return _logError; }
            set { _logError = value; }
        }

        [GlobalizedName("Log warning")]
        [GlobalizedCategory("Error Log")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(100)]
        public bool LogWarning
        {
            get { return _logWarning; }
            set { _logWarning = value; }
        }

        [GlobalizedCategory("Error Log")]
        [GlobalizedName("Log information")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(110)]
        [TypeConverter(typeof(BoolConverter))]
        public bool LogInformation
        {
            get { return _logInformation; }
            set { _logInformation = value; }
        }

        /// <summary>
        /// Bit mask of the three log flags: error 1, warning 2, information 4, so error plus
        /// information gives 5. GetScript writes it as errorlogging_level or ErrorLoggingLevel, and
        /// RereadValues decodes a registry level back into the flags.
        /// </summary>
        [Browsable(false)]
        public int LogMulti
        {
            get
            {
                int I_LogError = 0;
                int I_LogWarning = 0;
                int I_LogInformation = 0;

                if (LogError) I_LogError = 1;
                if (LogWarning) I_LogWarning = 2;
                if (LogInformation) I_LogInformation = 4;

                return I_LogError + I_LogWarning + I_LogInformation;
            }
        }



        [GlobalizedName("Write OEM file")]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Error Log")]
        [PropertyOrder(120)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool WriteOemFile
        {
            get { return _writeOemLogFile; }
            set { _writeOemLogFile = value; }
        }

        [PropertyOrder(130)]
        [GlobalizedName("Net send recipient")]
        [GlobalizedCategory("Error Log")]
        public string NetSendRecipient
        {
            get { return _netSendRecipient; }
            set
            {
                // Only a real change resets the test result and raises the update, so assigning
                // the same value (as RereadValues may) has no side effect.
                if (value != _netSendRecipient)
                {
                    _netSendRecipient = value;
                    _enumRecipientTestResult = EnumResultTest.None;

                    OnPropertiesUpdated(this, null);

                }
            }
        }

        [PropertyOrder(140)]
        [Editor(typeof(TestNetSendRecipient), typeof(UITypeEditor))]
        [GlobalizedCategory("Error Log")]
        [GlobalizedName("Test net send recipient")]
        public EditorData TestNetSendRecipientBrowsable
        {
            // Shows the globalized name of the stored test result, so the row text follows
            // whatever ExecuteTestNetSendRecipient last stored; the setter ignores assignments.
            get { return new EditorData(DoeUtils.GetGlobalizedName(_enumRecipientTestResult)); }
            set { }
        }

        /// <summary>
        /// Placeholder with the same name and order as the test row; CalculateVisible shows exactly
        /// one of the two, and this one always reads the localized "None".
        /// </summary>
        [ReadOnly(true)]
        [GlobalizedName("Test net send recipient")]
        [PropertyOrder(140)]
        [GlobalizedCategory("Error Log")]
        public string TestNetSendRecipientBrowsable2
        {
            get { return Global.GetString(GetType(), "None"); }
        }

        [Browsable(false)]
        public EnumResultTest TestNetSendRecipient
        {
            get { return _enumRecipientTestResult; }
            set { _enumRecipientTestResult = value; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The flags here do not depend on state; only Account and LogFileName are marked
        /// non-editable.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("Account", false);
            SetEditable("ServiceState", true);
            SetEditable("StartupType", true);

            SetEditable("AutoRestartSql", true);
            SetEditable("AutoRestartAgent", true);
            SetEditable("LogFileName", false);
            SetEditable("LogError", true);
            SetEditable("LogWarning", true);
            SetEditable("LogInformation", true);
            SetEditable("WriteOemFile", true);
            SetEditable("NetSendRecipient", true);
            SetEditable("TestNetSendRecipientBrowsable", true);
            SetEditable("TestNetSendRecipientBrowsable2", true);
        }

        protected override void CalculateVisible()
        {
            SetVisible("Account", true);
            SetVisible("ServiceState", true);
            SetVisible("StartupType", true);

            SetVisible("AutoRestartSql", true);
            SetVisible("AutoRestartAgent", true);
            SetVisible("LogFileName", true);
            SetVisible("LogError", true);
            SetVisible("LogWarning", true);
            SetVisible("LogInformation", true);
            SetVisible("WriteOemFile", true);
            SetVisible("NetSendRecipient", true);

            // "Test net send recipient
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                // Throws if the recipient is null. An empty recipient hides the test row and shows
                // the placeholder; "srv1" shows the test row.
                bool isNotNetSendEmpty = ! (NetSendRecipient.Length == 0);

                SetVisible("TestNetSendRecipientBrowsable", isNotNetSendEmpty);
                SetVisible("TestNetSendRecipientBrowsable2", ! isNotNetSendEmpty);
            }
            else
            {
                // With the service not running the test row is hidden and the placeholder is
                // shown.
                SetVisible("TestNetSendRecipientBrowsable", false);
                SetVisible("TestNetSendRecipientBrowsable2", true);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Turns a flag into "1" or "0" for the stored procedure parameters and the REG_DWORD
        /// values in GetScript.
        /// </summary>
        private static string boolToIntegerStr(bool val)
        {
            if (val)
            {
                return "1";
            }
            return "0";
        }

        #endregion

        #region Public methods

        /// <summary>
        /// True when the table is null, has no columns or no rows, or when any column of the first
        /// row is null by DoeUtils.ValueIsNull; rows after the first are not checked.
        /// </summary>
        private static bool DataIsNull(FastData.FastTable fTable)
        {

            bool retVal = false;

            if (fTable == null || fTable.Columns.Count < 1 || fTable.Rows.Count < 1)
            {
                retVal = true;
            }
            else
            {
                for (int i = 0; i < fTable.Columns.Count; i++)
                {
                    if (DoeUtils.ValueIsNull(fTable.Rows[0][i]))
                    {
                        retVal = true;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Source depends on service state: a running service is queried through
        /// SqlAgentPropertiesTrl, otherwise the owner's registry values are used.
        /// </summary>
        public void RereadValues()
        {
            SqlAgentPropertiesTrl sqlAgentPropertiesTrl;

            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                sqlAgentPropertiesTrl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(IConnection);
                // Invalidated before the reads below, so they are not served from values cached by
                // an earlier call.
                sqlAgentPropertiesTrl.InvalidateCache();

				AutoRestartSql = sqlAgentPropertiesTrl.AutoRestart;
                AutoRestartAgent = sqlAgentPropertiesTrl.AutoRestartAgent;
                LogFileName = sqlAgentPropertiesTrl.LogFileName;
                LogError = sqlAgentPropertiesTrl.LogError;
                LogWarning = sqlAgentPropertiesTrl.LogWarning;
                LogInformation = sqlAgentPropertiesTrl.LogInformation;
                WriteOemFile = sqlAgentPropertiesTrl.OemErrorLog;
                NetSendRecipient = sqlAgentPropertiesTrl.NetSendRecipient;
            }
            else
            {
                AutoRestartSql = _agentPropertiesMain.RegistryProperties.GeneralRestartSqlServer;
                AutoRestartAgent = _agentPropertiesMain.RegistryProperties.GeneralMonitorAutoStart;
                LogFileName = _agentPropertiesMain.RegistryProperties.GeneralErrorLogFile;
                // The registry level is decoded as the inverse of LogMulti: 3 gives error and
                // warning, 6 gives warning and information, 7 gives all three. Any level of 1 or
                // less, including 0, counts as error only.
                int generalErrorLoggingLevel = _agentPropertiesMain.RegistryProperties.GeneralErrorLoggingLevel;
                LogError = (generalErrorLoggingLevel <= 1) || (generalErrorLoggingLevel == 3) || (generalErrorLoggingLevel == 5)
                           || (generalErrorLoggingLevel == 7);
                LogWarning = (generalErrorLoggingLevel == 2) || (generalErrorLoggingLevel == 3)
                             || (generalErrorLoggingLevel == 6) || (generalErrorLoggingLevel == 7);
                LogInformation = (generalErrorLoggingLevel == 4) || (generalErrorLoggingLevel == 5)
                                 || (generalErrorLoggingLevel == 6) || (generalErrorLoggingLevel == 7);
                WriteOemFile = _agentPropertiesMain.RegistryProperties.GeneralOemErrorLog;
                NetSendRecipient = _agentPropertiesMain.RegistryProperties.GeneralErrorMonitor;
            }
        }

        public void ExecuteTestNetSendRecipient()
        {
            // The result is stored before the dialog appears, so the test row shows Success or
            // Fail once the grid refreshes.
            bool netSend = NetSend.SendTestNetSend(NetSendRecipient);
            if (netSend)
            {
                TestNetSendRecipient = EnumResultTest.Success;
                ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle,
                    Global.GetString(typeof(GeneralProperties), "The test is successfully passed. The address is accessible."));
            }
            else
            {
                TestNetSendRecipient = EnumResultTest.Fail;
                ConfirmationForm.Show(ConfirmationButtons.Ok, Global.ApplicationTitle,
                    Global.GetString(typeof (GeneralProperties), "The test is not passed. Failed to Net Send to the address '{0}'.", NetSendRecipient));

            }
        }

        public string GetScript()
        {
            // The original copy's GeneralProperties is the baseline; a property whose value
            // matches it produces no script.
            GeneralProperties originalGeneralProperties = AgentPropertiesMain.OriginalAgentPropertiesMain.GeneralProperties;
            StringBuilder sbScript = new StringBuilder();
            StringBuilder sbProcParams = new StringBuilder();
            string sysOrDbo;

            // A running service or a major version of 8 or below uses the stored procedure; a
            // stopped service on a later version writes the agent registry values directly.
            if ((_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running) || (_agentPropertiesMain.IConnection.Version.Major <= 8))
            {
                if (AutoRestartSql != originalGeneralProperties.AutoRestartSql)
                {
                    DoeUtils.AppendToSBuilder(sbProcParams, string.Format("@sqlserver_restart = '{0}'", boolToIntegerStr(AutoRestartSql)));
                }

                if (AutoRestartAgent != originalGeneralProperties.AutoRestartAgent)
                {
                    DoeUtils.AppendToSBuilder(sbProcParams, string.Format("@monitor_autostart = '{0}'", boolToIntegerStr(AutoRestartAgent)));
                }

                if (LogMulti != originalGeneralProperties.LogMulti)
                {
                    // LogMulti is sent as its decimal value, for example "3" when error and
                    // warning are on.
                    DoeUtils.AppendToSBuilder(sbProcParams, string.Format("@errorlogging_level = '{0}'", LogMulti.ToString()));
                }

                if (WriteOemFile != originalGeneralProperties.WriteOemFile)
                {
                    DoeUtils.AppendToSBuilder(sbProcParams, string.Format("@oem_errorlog = '{0}'", boolToIntegerStr(WriteOemFile)));
                }

                if (NetSendRecipient != originalGeneralProperties.NetSendRecipient)
                {
                    // Null is scripted as an empty string, and single quotes are doubled so the
                    // literal stays valid: a'b becomes a''b.
                    DoeUtils.AppendToSBuilder(sbProcParams, string.Format("@error_recipient = N'{0}'", (NetSendRecipient ?? string.Empty).Replace("'", "''")));
                }

                // If we got params for SP
                if (sbProcParams.Length > 0)
                {
                    // All changed parameters go into one EXECUTE, so the script holds at most one
                    // statement in this branch.
                    sbScript.AppendFormat("EXECUTE msdb.dbo.sp_set_sqlagent_properties {0}", sbProcParams.ToString());
                    sbScript.AppendLine();
                }

            }
            else
            {
                // The schema name from ScriptUtils.SysOrDbo is placed into each
                // master.{0}.xp_instance_regwrite call below.
                sysOrDbo = ScriptUtils.SysOrDbo(_agentPropertiesMain.IConnection);

                // Autorestart SQL
                if (AutoRestartSql != originalGeneralProperties.AutoRestartSql)
                {
                    // Each changed value becomes its own regwrite line; flags are written as
                    // REG_DWORD 1 or 0.
                    sbScript.AppendFormat(@"EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\SQLServerAgent', N'RestartSQLServer', N'REG_DWORD', {1}", sysOrDbo, boolToIntegerStr(AutoRestartSql));
                    sbScript.AppendLine();
                }

                // Autorestart SQL Agent
                if (AutoRestartAgent != originalGeneralProperties.AutoRestartAgent)
                {
                    sbScript.AppendFormat(@"EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\SQLServerAgent', N'MonitorAutoStart', N'REG_DWORD', {1}", sysOrDbo, boolToIntegerStr(AutoRestartAgent));
                    sbScript.AppendLine();
                }

                // Logging
                if (LogMulti != originalGeneralProperties.LogMulti)
                {
                    // The same mask as the stored-procedure branch, stored as a REG_DWORD, so it
                    // matches the decoding in RereadValues.
                    sbScript.AppendFormat(@"EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\SQLServerAgent', N'ErrorLoggingLevel', N'REG_DWORD', {1}", sysOrDbo, LogMulti.ToString());
                    sbScript.AppendLine();
                }

                // OEM Log File
                if (WriteOemFile != originalGeneralProperties.WriteOemFile)
                {
                    sbScript.AppendFormat(@"EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\SQLServerAgent', N'OemErrorLog', N'REG_DWORD', {1}", sysOrDbo, boolToIntegerStr(WriteOemFile));
                    sbScript.AppendLine();
                }

                // Net Send
                if (NetSendRecipient != originalGeneralProperties.NetSendRecipient)
                {
                    // The recipient is stored as REG_SZ with single quotes doubled; unlike the
                    // stored-procedure branch there is no null fallback, so a null recipient
                    // throws here.
                    sbScript.AppendFormat(@"EXEC master.{0}.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\SQLServerAgent', N'ErrorMonitor', N'REG_SZ', N'{1}'", sysOrDbo, NetSendRecipient.Replace("'", "''"));
                    sbScript.AppendLine();
                }

            }
            // Returns an empty string when nothing differs from the original values.
            return sbScript.ToString();
        }
        #endregion

    }
}
