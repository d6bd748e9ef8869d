using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;


namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard
{
    /// <summary>
    /// Common class for storing UI parameters.
    /// </summary>
    sealed internal class WizardParams
    {
        /// <summary>
        /// Static field, so the value is shared by every wizard instance in the process rather than
        /// held per wizard.
        /// </summary>
        public static bool IdenticalServers;

        #region Public Properties

        /// <summary>
        /// Default database storage(for wizards, which are not working with databases list).
        /// </summary>
        public List<string> DefaultDatabases
        {
            get
            {
                return this.m_defaultDatabase;
            }
        }

        /// <summary>
        /// Databases to transfer.
        /// </summary>
        public DatabaseCollection Databases
        {
            get { return m_dbcol; }
            set { m_dbcol = value; }
        }

        /// <summary>
        /// Source server info.
        /// </summary>
        public Server SourceServer
        {
            get { return m_sourceServer; }
            set { m_sourceServer = value; }
        }

        /// <summary>
        /// Target server info.
        /// </summary>
        public Server TargetServer
        {
            get { return m_targetServer; }
            set { m_targetServer = value; }
        }

        /// <summary>
        /// Mode in which wizard is started.
        /// </summary>
        public WizardMode WizardMode
        {
            get { return m_wizardMode; }
            set { m_wizardMode = value; }
        }

        /// <summary>
        /// If true - destination database will be overridden by source database.
        /// </summary>
        public bool OverrideIfExists
        {
            get { return m_overrideIfExists; }
            set { m_overrideIfExists = value; }
        }

        /// <summary>
        /// Path to file for saving logs.
        /// </summary>
        public string PkgLogFile
        {
            get { return m_pkgLogFile; }
            set { m_pkgLogFile = value; }
        }

        /// <summary>
        /// Package name on the target server.
        /// </summary>
        public string PkgName
        {
            get { return m_pkgName; }
            set { m_pkgName = value; }
        }

        /// <summary>
        /// If true - automatically delete job when transferring finished.
        /// </summary>
        public bool AutoDeleteJob
        {
            get { return m_autoDeleteJob; }
            set { m_autoDeleteJob = value; }
        }

        /// <summary>
        /// Path to the package on the target server.
        /// </summary>
        public string PkgPath
        {
            // Backslashes in the target server name become underscores, so a named instance stays
            // one path segment. For example "HOST\INST" gives "HOST_INST\Management\Legacy\Data
            // Transformation Services". TargetServer must be set before this is read.
            get { return string.Format(m_pkgPath, TargetServer.ServerName.Replace("\\", "_")); }
        }

        /// <summary>
        /// Package logging mode.
        /// </summary>
        public LoggingMode PkgLogMode
        {
            get { return m_pkgLogMode; }
            set { m_pkgLogMode = value; }
        }

        /// <summary>
        /// Account used to execute SQL Agent step.
        /// </summary>
        public string JobProxyAccount
        {
            get { return m_jobProxyAccount; }
            set { m_jobProxyAccount = value; }
        }

        /// <summary>
        /// Name of the shedule using which the job will be run.
        /// </summary>
        public string JobScheduleName
        {
            get { return m_jobScheduleName; }
            set { m_jobScheduleName = value; }
        }

        /// <summary>
        /// SQL Agent job name.
        /// </summary>
        public string JobName
        {
            get { return m_jobName; }
            set { m_jobName = value; }
        }

        /// <summary>
        /// Job start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        /// <summary>
        /// Indicates when agent job should be executed (immediately after creation or according to schedule).
        /// </summary>
        public bool ExecuteImmediate
        {
            get
            {
                return m_executeImmediate;
            }
            set
            {
                m_executeImmediate = value;
                // Immediate and scheduled execution exclude each other. Setting one true clears
                // the other, but setting it false leaves the other unchanged, so both can end up
                // false.
                if (m_executeImmediate)
                {
                    m_executeSchedule = false;
                }
            }
        }

        /// <summary>
        /// Indicates whether job will be run according to schedule.
        /// </summary>
        public bool ExecuteSchedule
        {
            get
            {
                return m_executeSchedule;
            }
            set 
            { 
                m_executeSchedule = value;
                // Mirrors the ExecuteImmediate setter. Setting false does not switch execution
                // back to immediate.
                if (m_executeSchedule)
                {
                    m_executeImmediate = false;
                }
            }
        }

        /// <summary>
        /// Empty string - no errors, not empty - error description.
        /// </summary>
        public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }

        #endregion

        /// <summary>
        /// When true, the wizard completed successfully.
        /// </summary>
        internal bool Success
        {
            get
            {
                return m_success;
            }

            set
            {
                m_success = value;
            }
        }

        #region Declarations

        private DatabaseCollection m_dbcol;
        private Server m_sourceServer;
        private Server m_targetServer;
        private WizardMode m_wizardMode;
        private bool m_overrideIfExists;
        private LoggingMode m_pkgLogMode;
        private string m_shareName = string.Empty;
        private List<string> m_defaultDatabase = new List<string>();
        string m_pkgLogFile = string.Empty;
        string m_pkgName = string.Empty;
        string m_jobProxyAccount = string.Empty;
        string m_jobScheduleName = string.Empty;
        string m_jobName = string.Empty;
        /// <summary>
        /// The default start time is one hour after the moment this object is constructed, not
        /// after the wizard finishes.
        /// </summary>
        DateTime m_startTime = DateTime.Now.AddHours(1);
        /// <summary>
        /// The defaults match the setter rule: immediate execution on, schedule off.
        /// </summary>
        bool m_executeImmediate = true;
        bool m_executeSchedule = false;

        bool m_autoDeleteJob = false;

        /// <summary>
        /// Format template with a single {0} placeholder, which PkgPath fills with the sanitized
        /// target server name.
        /// </summary>
        string m_pkgPath = @"{0}\Management\Legacy\Data Transformation Services";

        private string m_errorText = string.Empty;

        /// <summary>
        /// Identifies whether the wizard was completed succsessfully.
        /// </summary>
        private Boolean m_success = true;

        #endregion

    }
}
