/*
 * Gathers the pages of SQL Server Agent settings for one connection and builds the T-SQL that
 * applies the user's edits. Construction clears the cached agent queries, reads the registry
 * values, then creates the page objects and hands each of them this instance. A second instance,
 * built with onlyKeepOriginalValues set, keeps the values as first read, and pages can compare
 * themselves with it when scripting. ReloadAll and OnPropertiesUpdatedAll pass one call on to each
 * of the six editable pages.
 */
using System;
using System.IO;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class AgentPropertiesMain
    {
        #region Fields

        /// <summary>
        /// Path.GetTempFileName creates an empty temporary file on disk as soon as the object is
        /// built, so each instance, the snapshot included, gets its own file.
        /// </summary>
        private string _infoFile = Path.GetTempFileName();
        private IConnection _iconnection;

        private ServiceStartupAccountProperties _serviceStartupAccountProperties;
        private GeneralProperties _generalProperties;
        private AdvancedProperties _advancedProperties;
        private AlertSystemProperties _alertSystemProperties;
        private JobSystemProperties _jobSystemProperties;
        private ConnectionProperties _connectionProperties;
        private HistoryProperties _historyProperties;
        private AgentRegistryProperties _registryProperties;

        /// <summary>
        /// Holds the values as first read. It stays null on a snapshot, which keeps construction
        /// from recursing and makes GetScript return an empty string there.
        /// </summary>
        private AgentPropertiesMain _originalAgentPropertiesMain = null;
        /// <summary>
        /// Set only in init, and only when the agent service is running at construction time.
        /// </summary>
        private bool _dataSuccessfullySelected = false;
        private bool _onlyKeepOriginalValues = false;
        private bool _muteMode = false;
        #endregion

        public EventHandler AgentServiceStatusChanged;

        #region Constructors

        public AgentPropertiesMain(IConnection iconnection)
        {
            init(iconnection, false, false, false);
        }

        public AgentPropertiesMain(IConnection iconnection, bool onlyKeepOriginalValues, bool muteMode, bool doNotReadDataWithEvaluation)
        {
            init(iconnection, onlyKeepOriginalValues, muteMode, doNotReadDataWithEvaluation);
        }

        /// <summary>
        /// Shared by both constructors. The connection is stored first because the registry reader
        /// and the pages read through this instance. The pages must exist before the snapshot is
        /// built and before the service-state check at the end.
        /// </summary>
        private void init(IConnection iconnection, bool onlyKeepOriginalValues, bool muteMode, bool doNotReadDataWithEvaluation)
        {
            _iconnection = iconnection;
            _onlyKeepOriginalValues = onlyKeepOriginalValues;
            _muteMode = muteMode;
            
            // Only the live object clears the cached query results. The snapshot, which is built
            // right after, skips this so it does not clear what the live object has just read.
            if (!onlyKeepOriginalValues)
            {
                ((CachedTrl)SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(iconnection)).InvalidateCache();
                ((CachedTrl)SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(iconnection)).InvalidateCache();
                ((CachedTrl)MSAlertInfoTrl.GetMSAlertInfoTrl(iconnection)).InvalidateCache();
                ((CachedTrl)SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(iconnection)).InvalidateCache();
            }
            _registryProperties = new AgentRegistryProperties(IConnection);
            _registryProperties.ReadProperties();
            // Built before the other pages. JobSystemProperties, for one, reads ServiceState from
            // it while it is being constructed.
            _serviceStartupAccountProperties = new ServiceStartupAccountProperties(this, doNotReadDataWithEvaluation);
            _generalProperties = new GeneralProperties(this);
            _advancedProperties = new AdvancedProperties(this);
            _alertSystemProperties = new AlertSystemProperties(this);
            _jobSystemProperties = new JobSystemProperties(this);
            _connectionProperties = new ConnectionProperties(this);
            _historyProperties = new HistoryProperties(this);
            if (!onlyKeepOriginalValues)
            {
                // The snapshot gets true, true and the live page's evaluation flag. It is
                // therefore muted, skips cache clearing and builds no snapshot of its own.
                _originalAgentPropertiesMain = new AgentPropertiesMain(_iconnection, true, true, _serviceStartupAccountProperties.DoNotReadDataWithEvaluation);
            }
            if (ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                _dataSuccessfullySelected = true;
            }
        }

        #endregion

        /// <summary>
        /// Checks for subscribers first, since invoking a null delegate would throw
        /// NullReferenceException.
        /// </summary>
        public void RiseEvent_AgentServiceStatusChanged()
        {
            if (AgentServiceStatusChanged != null)
            {
                AgentServiceStatusChanged(this, null);
            }
        }

        /// <summary>
        /// Rereads the six editable pages. The service-account page and the registry values are not
        /// reread here.
        /// </summary>
        public void ReloadAll()
        {
            _generalProperties.RereadValues();
            _advancedProperties.RereadValues();
            _alertSystemProperties.RereadValues();
            _jobSystemProperties.RereadValues();
            _connectionProperties.RereadValues();
            _historyProperties.RereadValues();
        }

        public void OnPropertiesUpdatedAll()
        {
            _generalProperties.OnPropertiesUpdated();
            _advancedProperties.OnPropertiesUpdated();
            _alertSystemProperties.OnPropertiesUpdated();
            _jobSystemProperties.OnPropertiesUpdated();
            _connectionProperties.OnPropertiesUpdated();
            _historyProperties.OnPropertiesUpdated();
        }

        #region Data properties

        public string InfoFile
        {
            get
            {
                return _infoFile;
            }
        }

        public bool OnlyKeepOriginalValues
        {
            get
            {
                return _onlyKeepOriginalValues;
            }
        }

        public bool MuteMode
        {
            get
            {
                return _muteMode;
            }
        }

        public IConnection IConnection
        {
            get
            {
                return _iconnection;
            }
        }

        public ServiceStartupAccountProperties ServiceStartupAccountProperties
        {
            get
            {
                return _serviceStartupAccountProperties;
            }
        }

        public GeneralProperties GeneralProperties
        {
            get
            {
                return _generalProperties;
            }
        }

        public AdvancedProperties AdvancedProperties
        {
            get
            {
                return _advancedProperties;
            }
        }

        public AlertSystemProperties AlertSystemProperties
        {
            get
            {
                return _alertSystemProperties;
            }
        }

        public JobSystemProperties JobSystemProperties
        {
            get
            {
                return _jobSystemProperties;
            }
        }

        public ConnectionProperties ConnectionProperties
        {
            get
            {
                return _connectionProperties;
            }
        }

        public HistoryProperties HistoryProperties
        {
            get
            {
                return _historyProperties;
            }
        }

        public AgentRegistryProperties RegistryProperties
        {
            get
            {
                return _registryProperties;
            }
        }

        public AgentPropertiesMain OriginalAgentPropertiesMain
        {
            get
            {
                return _originalAgentPropertiesMain;
            }
        }

        public bool DataSuccessfullySelected
        {
            get
            {
                return _dataSuccessfullySelected;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Concatenates the page scripts in this order: general, advanced, alert system, job
        /// system, connection, history. On a snapshot, where OriginalAgentPropertiesMain is null,
        /// it returns an empty string, so pages that dereference the snapshot are never called
        /// without one. For the job system page, executeScriptIndicator decides whether the real
        /// proxy password appears in the text.
        /// </summary>
        public string GetScript(bool executeScriptIndicator)
        {
            StringBuilder sb = new StringBuilder();
            if (OriginalAgentPropertiesMain != null)
            {
                sb.Append(GeneralProperties.GetScript());
                sb.Append(AdvancedProperties.GetScript());
                sb.Append(AlertSystemProperties.GetScript());
                sb.Append(JobSystemProperties.GetScript(executeScriptIndicator));
                sb.Append(ConnectionProperties.GetScript(executeScriptIndicator));
                sb.Append(HistoryProperties.GetScript());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the Windows service name of the agent. A default instance, whose instance name is
        /// empty, gives SQLSERVERAGENT, and a named instance DEV gives SQLAgent$DEV.
        /// </summary>
        public static string GetAgentServiceName(IConnection connection)
        {
            string AgentServiceName = "SQLSERVERAGENT";
            AgentServicePropertyTrl agentServicePropertyTrl = AgentServicePropertyTrl.GetAgentServicePropertyTrl(connection);
            string InstanceName = agentServicePropertyTrl.InstanceName;
            if (!string.IsNullOrEmpty(InstanceName))
            {
                AgentServiceName = String.Format("SQLAgent${0}", InstanceName);
            }
            return AgentServiceName;
        }

        #endregion
    }
}
