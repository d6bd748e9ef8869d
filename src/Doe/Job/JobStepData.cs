using System;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// Class for job step data
    /// </summary>
    internal sealed class JobStepData : IComparable
    {
        #region Class variables
        private int id;
        private string name;
        private string subSystem;
        private string command;
        private int flags;
        private int exitCode;
        private int successAction;
        private int successStepID;
        private int failAction;
        private int failStepID;
        private string databaseName;
        private string databaseUser;
        private int retryAttempts;
        private int retryInterval;
        private string outputFilename;
        private string server;
        private string proxy;
        /// <summary>
        /// Starts at -1, while every other numeric field starts at 0.
        /// </summary>
        private int proxyID = -1;
        #endregion Class variables

        #region Properties
        /// <summary>
        /// Gets or sets the id of step
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Gets or sets the name of step
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Gets or sets the subsystem
        /// </summary>
        public string SubSystem
        {
            get { return subSystem; }
            set { subSystem = value; }
        }
        /// <summary>
        /// Gets or sets the command
        /// </summary>
        public string Command
        {
            get { return command; }
            set { command = value; }
        }
        /// <summary>
        /// Gets or sets the flags
        /// </summary>
        public int Flags
        {
            get { return flags; }
            set { flags = value; }
        }
        /// <summary>
        /// Gets or sets the exit code
        /// </summary>
        public int ExitCode
        {
            get { return exitCode; }
            set { exitCode = value; }
        }
        /// <summary>
        /// Gets or sets the action taken after
        /// step has been successfully completed
        /// </summary>
        public int SuccessAction
        {
            get { return successAction; }
            set { successAction = value; }
        }
        /// <summary>
        /// Gets or sets the step to go bo
        /// when the step completed successfully
        /// </summary>
        public int SuccessStepID
        {
            get { return successStepID; }
            set { successStepID = value; }
        }
        /// <summary>
        /// Gets or sets the action taken after
        /// step has failed
        /// </summary>
        public int FailAction
        {
            get { return failAction; }
            set { failAction = value; }
        }
        /// <summary>
        /// Gets or sets the step to go bo
        /// when the step completed is failed
        /// </summary>
        public int FailStepID
        {
            get { return failStepID; }
            set { failStepID = value; }
        }
        /// <summary>
        /// Gets or sets the name of the database
        /// </summary>
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }
        /// <summary>
        /// Gets or sets the database user
        /// </summary>
        public string DatabaseUser
        {
            get { return databaseUser; }
            set { databaseUser = value; }
        }
        /// <summary>
        /// Gets or sets the retry attempts count
        /// </summary>
        public int RetryAttempts
        {
            get { return retryAttempts; }
            set { retryAttempts = value; }
        }
        /// <summary>
        /// Gets or sets the retry inverval
        /// </summary>
        public int RetryInterval
        {
            get { return retryInterval; }
            set { retryInterval = value; }
        }
        /// <summary>
        /// Gets or sets the filename for output
        /// </summary>
        public string OutputFilename
        {
            get { return outputFilename; }
            set { outputFilename = value; }
        }
        /// <summary>
        /// Gets or sets the server
        /// </summary>
        public string Server
        {
            get { return server; }
            set { server = value; }
        }
        /// <summary>
        /// Gets or sets the proxy
        /// </summary>
        public string Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        /// <summary>
        /// Gets or sets proxy id
        /// </summary>
        [Browsable(false)]
        public int ProxyID
        {
            get { return proxyID; }
            set { proxyID = value; }
        }

        #endregion Properties

        #region IComparable Members

        /// <summary>
        /// Works only as an equality test. It returns 0 when every compared field matches and -1
        /// otherwise, and never returns 1, so it cannot say which step comes first.
        /// </summary>
        public Int32 CompareTo(Object obj)
        {
            // Null or an object of another type counts as different.
            if (obj == null) return -1;
            if (!(obj is JobStepData)) return -1;

            JobStepData jbSource = obj as JobStepData;

            // String fields are compared with !=, which is ordinal and case-sensitive. Two nulls
            // count as equal, but null and an empty string do not.
            if (command != jbSource.command) return -1;
            if (databaseName != jbSource.databaseName) return -1;
            if (databaseUser != jbSource.databaseUser) return -1;
            if (exitCode != jbSource.exitCode) return -1;
            if (failAction != jbSource.failAction) return -1;
            if (failStepID != jbSource.failStepID) return -1;
            if (flags != jbSource.flags) return -1;
            if (id != jbSource.id) return -1;
            if (name != jbSource.name) return -1;
            if (outputFilename != jbSource.outputFilename) return -1;
            if (retryInterval != jbSource.retryInterval) return -1;
            if (retryAttempts != jbSource.retryAttempts) return -1;
            // SubSystem is the only field compared without regard to case, so "TSQL" and "tsql"
            // match.
            if (String.Compare(subSystem, jbSource.subSystem, true) != 0) return -1;
            if (successAction != jbSource.successAction) return -1;
            if (successStepID != jbSource.successStepID) return -1;
            if (server != jbSource.server) return -1;
            if (proxy != jbSource.proxy) return -1;

            // ProxyID is never compared. Two steps that differ only in ProxyID return 0.
            return 0;
        }

        #endregion
    }
}
