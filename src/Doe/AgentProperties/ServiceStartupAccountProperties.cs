/*
 * Holds the SQL Server Agent service's state, startup type and logon account for a property grid.
 * The values come from the server connection when the agent is running or the server's major
 * version is 8 or lower; otherwise they are read from the machine through ReadDataWithElevation
 * using a ManagementScope. The constructor reuses the scope of the AgentPropertiesMain's current
 * instance and then calls RereadValues to fill the fields. AccountType, Login and Password depend
 * on each other: a stored login of "LocalSystem" forces the System account, and the System account
 * forces that login and an empty password. ElevationCancelled and DoNotReadDataWithEvaluation
 * together stop later reads from asking for elevation again.
 */
using System;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Exceptions;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using System.Management;
using System.Xml.Serialization;
using System.Security.Principal;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class ServiceStartupAccountProperties : Quest.Toad.SqlServer.Doe.Base.BaseGlobalizedObject
    {
        /// <summary>
        /// Owning object that supplies the connection and InfoFile, and whose status-changed event
        /// the ServiceState setter calls.
        /// </summary>
        private AgentPropertiesMain                     _agentPropertiesMain;

        // values from database - values from UI
        private EnumServiceState                        _enumServiceState;
        /// <summary>
        /// Compared with _login in AccountType, and returned by Login whenever the account type is
        /// System.
        /// </summary>
        private readonly string                         _localSystemString = "LocalSystem";
        private EnumStartupType                         _enumStartupType;
        private EnumAccountType                         _enumAccountType;
        private string                                  _login;
        private string                                  _password;
        /// <summary>
        /// Cached agent service name, filled on the first ServiceName read and never reset
        /// afterwards.
        /// </summary>
        private string                                  _serviceName = string.Empty;
        /// <summary>
        /// Set from ReadData's out parameter, or set to true when ReadValuesFromDatabase skips the
        /// elevated read.
        /// </summary>
        private bool                                    _elevationCancelled;
        private bool                                    _doNotReadDataWithEvaluation;
        /// <summary>
        /// Scope kept between reads so that ReadData can reuse it; ReadValuesFromDatabase only
        /// overwrites it with a non-null scope.
        /// </summary>
        private ManagementScope                         _ms;

        // constructor
        public ServiceStartupAccountProperties(AgentPropertiesMain agentPropertiesMain, bool doNotReadDataWithEvaluation)
        {
            _agentPropertiesMain = agentPropertiesMain;
            _doNotReadDataWithEvaluation = doNotReadDataWithEvaluation;

            // The scope is copied before RereadValues runs so that the first read can already use
            // it.
            if (agentPropertiesMain != null && agentPropertiesMain.ServiceStartupAccountProperties != null)
            { // this line is to prevent opening root-access windows in case user changes form SQL server 2000 to 2005 or vice versa
                MS = agentPropertiesMain.ServiceStartupAccountProperties.MS;
            }

            // Runs last because it depends on both _doNotReadDataWithEvaluation and MS, which are
            // set above.
            RereadValues();
        }

        #region Properties
            [Browsable(false)]
            public bool DoNotReadDataWithEvaluation
            {
                get { return _doNotReadDataWithEvaluation; }
                set { _doNotReadDataWithEvaluation = value; }
            }

            [Browsable(false)]
            public bool ElevationCancelled
            {
                get { return _elevationCancelled; }
                set { _elevationCancelled = value; }
            }

            [Browsable(false)]
            public Quest.Toad.Db.IConnection IConnection
            {
                get 
                {
                    if (_agentPropertiesMain != null)
                        return _agentPropertiesMain.IConnection;
                    else
                        return null;
                }
            }

            /// readonly property
            [PropertyOrder(10)]
            [GlobalizedCategory("Service Startup Account")]
            [GlobalizedName("Service state")]
            [ReadOnly(true)]
            public EnumServiceState ServiceState 
            {
                get { return _enumServiceState; }
                set    
                {
                    // The status-changed event is raised only on a real change; assigning the
                    // current state again does nothing.
                    if (_enumServiceState != value)
                    {
                        _enumServiceState = value;
                        _agentPropertiesMain.RiseEvent_AgentServiceStatusChanged();
                    }
                }
            }

            /// readonly property 
            [PropertyOrder(20)]
            [GlobalizedCategory("Service Startup Account")]
            [GlobalizedName("Startup type")]
            [ReadOnly(true)]
            public EnumStartupType StartupType
            {
                get { return _enumStartupType; }
                set { _enumStartupType = value; }
            }

            [PropertyOrder(30)]
            [GlobalizedCategory("Service Startup Account")]
            [GlobalizedName("Account")]
            public EnumAccountType AccountType
            {
                // A stored login of "LocalSystem" overrides the stored type: with _login
                // "LocalSystem" and _enumAccountType SpecifiedManually this returns System.
                get 
                {
                    string tempLogin;

                    tempLogin = _login;

                    if (tempLogin == _localSystemString)
                        return EnumAccountType.System;
                    else
                        return _enumAccountType; 
                }
                set
                {
                    // Raises OnPropertiesUpdated; CalculateEditable uses this value to decide
                    // whether Login and Password can be edited.
                    _enumAccountType = value;
                    notifyAboutChanges();
                }
            }

            [PropertyOrder(40)]
            [GlobalizedCategory("Service Startup Account")]
            [GlobalizedName("Login")]
            public string Login
            {
                get 
                {
                    string tempLogin;
                    tempLogin = _login;

                    // For the System account the stored login is hidden and "LocalSystem" is
                    // returned; the setter below only stores the value and raises no update.
                    if(AccountType == EnumAccountType.System)
                        return _localSystemString;
                    else
                        return tempLogin;
                }
                set { _login = value; }
            }

            [Browsable(false)]
            public string LoginWithServerName
            {
                get
                {
                    // A login with no '\' or '@' gets the machine name as prefix: "svc" becomes
                    // "HOST\svc", while "DOM\svc" and "svc@dom" are returned unchanged.
                    if (Login.IndexOfAny(new char[] {'\\', '@'}) == -1)
                    {
                        // I need to get machine name (e.g. in order to avoid situations that users chane SQL server for another)
                        AgentServicePropertyTrl servicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(IConnection);
                        return (servicePropertyTrl.MachineName + "\\" + Login);
                    }
                    else
                        return Login;
                }
            }

            [Browsable(false)]
            public string ServiceName
            {
                get
                {
                    // A default instance (empty instance name) maps to "SQLSERVERAGENT"; a named
                    // instance "SQL2" maps to "SQLAgent$SQL2".
                    if (string.IsNullOrEmpty(_serviceName))
                    {
                        AgentServicePropertyTrl servicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(IConnection);
                        string instanceName = servicePropertyTrl.InstanceName;
                        if (string.IsNullOrEmpty(instanceName))
                        {
                            _serviceName = "SQLSERVERAGENT";
                        }
                        else
                        {
                            _serviceName = "SQLAgent$" + instanceName;
                        }
                    }
                    return _serviceName;
                }
            }


            [Browsable(false)]
            public ManagementScope MS
            {
                get { return _ms; }
                set { _ms = value; }
            }


            // Attribute - is not possible to access to Visible and Editable attribute
            [GlobalizedCategory("Service Startup Account")]
            [GlobalizedName("Password")]
            [PasswordPropertyText(true)]
            [PropertyOrder(50)]
            public string Password
            {
                get 
                {
                    // No password is exposed for the System account, whatever is stored.
                    if(AccountType == EnumAccountType.System)
                        return string.Empty;
                    else
                        return _password; 
                }
                set { _password = value; }
            }

            // whether properties are editable
            protected override void CalculateEditable()
            {
                // ServiceState and StartupType are never editable; Login and Password are editable
                // only for a manually specified account.
                SetEditable("ServiceState", false);
                SetEditable("StartupType", false);

                SetEditable("AccountType", true);

                SetEditable("Login", AccountType == EnumAccountType.SpecifiedManually);
                SetEditable("Password",  AccountType == EnumAccountType.SpecifiedManually);
            }

            // whether properties are visible
            protected override void CalculateVisible()
            {
                // All five properties are always visible; only their editability changes.
                SetVisible("ServiceState", true);
                SetVisible("StartupType", true);

                SetVisible("AccountType", true);
                SetVisible("Login", true);
                SetVisible("Password", true);
            }

        #endregion

        private void notifyAboutChanges()
        {
            // Passes this object as sender and null as the event argument.
            this.OnPropertiesUpdated(this, null);
        }

        /// <summary>
        /// rereads 
        /// </summary>
        public void RereadValues()
        {
            // A local variable is used so that the state goes through the ServiceState setter at
            // the end and raises the change event; the other values are written directly into the
            // fields without notification.
            EnumServiceState enumInitialState = EnumServiceState.Unknown;
            ReadValuesFromDatabase(out enumInitialState, out _enumStartupType, out _enumAccountType, out _login, out _password);
            // Once the user cancels elevation, later reads skip the elevated path and keep the
            // defaults.
            if (ElevationCancelled)
                DoNotReadDataWithEvaluation = true; // not to see windows with elevation again and again
            ServiceState = enumInitialState;
        }

        /// <summary>
        /// gets the ServiceState
        /// </summary>
        public EnumServiceState ReadServiceState()
        {
            // Performs a full read and keeps only the state; apart from the elevation flag and MS,
            // which ReadValuesFromDatabase may update, no fields change.
            EnumServiceState enumServiceState;
            EnumStartupType enumStartupType;
            EnumAccountType enumAccountType;
            string login, password;

            ReadValuesFromDatabase(out enumServiceState, out enumStartupType, out enumAccountType, out login, out password);

            return enumServiceState;
        }


        /// <summary>
        /// refreshes the ServiceState
        /// </summary>
        public void RefreshServiceState()
        {
            // I need to refresh cache on SqlServerAgentStateTrl - because DBAdmin still reports old value
            SqlServerAgentStateTrl sqlServerAgentStateTrl = SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(_agentPropertiesMain.IConnection);
            // The cache is cleared first so that ReadServiceState gets the current state and not a
            // cached value.
            sqlServerAgentStateTrl.InvalidateCache();

            // Goes through the setter, so the status-changed event fires only if the state
            // actually changed.
            ServiceState = ReadServiceState();
        }

        /// <summary>
        /// reads values from database, update values in UI if running is called
        /// </summary>
        public void ReadValuesFromDatabase(out EnumServiceState serviceState, out EnumStartupType startupType, out EnumAccountType accountType, out string login, out string password)
        {
            // Defaults for paths that do not overwrite them; password is never reassigned below,
            // so the caller always receives ConstStrings.PWD_FOR_UI.
            serviceState    = EnumServiceState.Stopped;
            startupType     = EnumStartupType.Manual;
            accountType     = EnumAccountType.System;
            login           = string.Empty;
            password        = ConstStrings.PWD_FOR_UI;

            SqlAgentPropertiesTrl sqlAgentPropertiesTrl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(IConnection);
            SqlServerAgentStateTrl SqlServerAgentStateTrl = SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(IConnection);

            // if SQL server ageng is started already -> we can get props from DBAdmin
            serviceState = SqlServerAgentStateTrl.ServiceState;
            // When the agent is running, or the server's major version is 8 or lower, startup
            // settings come from the server connection, and no machine access or elevation is
            // attempted.
            if (serviceState == EnumServiceState.Running || IConnection.Version.Major <= 8)
            {
                // I need to refresh cache in SqlAgentPropertiesTrl - because DBAdmin still reports old value
                sqlAgentPropertiesTrl.InvalidateCache();
                // The cache was cleared just before these reads, so they reflect current server
                // settings.
                startupType     = sqlAgentPropertiesTrl.StartupType;
                accountType     = sqlAgentPropertiesTrl.AccountType;
                login           = sqlAgentPropertiesTrl.StartupLogin;

                // Returning here leaves MS and the elevation flag unchanged.
                return;
            }

            // if SQL server agent is stopped -> service props are read from the machine with elevation
            AgentServicePropertyTrl agentServicePropertyTrl  = AgentServicePropertyTrl.GetAgentServicePropertyTrl(_agentPropertiesMain.IConnection);
            string                 machineName              = agentServicePropertyTrl.MachineName;

            ManagementScope ms = MS;
            // When elevated reading is disabled, the read is recorded as cancelled and
            // startupType, accountType and login keep their defaults (Manual, System, empty).
            if (_doNotReadDataWithEvaluation)
            {
                _elevationCancelled = true;
            }
            else
            {
                // ReadData may replace ms with a new scope and sets _elevationCancelled directly
                // through its out parameter.
                ReadDataWithElevation.ReadData(machineName, ServiceName, ref ms, _agentPropertiesMain.InfoFile, out startupType, out serviceState, out accountType, out login, out _elevationCancelled);
            }

            // The state is always taken from the agent state object, replacing whatever ReadData
            // returned.
            serviceState = SqlServerAgentStateTrl.ServiceState;

            if (ms != null) MS = ms; // MS is null when error during access to machine happens


        }
    }
}
