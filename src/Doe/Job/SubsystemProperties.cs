/*
 * Describes one job step subsystem: its name, a display description and a set of capability flags.
 * The constructor sets the flags and a localized description by an exact, case-sensitive match on
 * the subsystem name. An unknown name keeps every flag false and uses the description passed in.
 * The flags have getters only, so they stay as the constructor left them, and ToString returns the
 * description so the object can be placed directly in a list.
 */
using System.ComponentModel;
using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Job
{
    internal sealed class SubsystemProperties
    {
        private string name;
        private string description;
        private int id;
        /// <summary>
        /// Capability flags, all false unless the constructor's switch sets them.
        /// </summary>
        private bool isParsePossible;
        private bool isOutputFilename;
        private bool isAppendToHistory;
        private bool isRunAsUser;
        private bool isProxy;
        private bool isDBName;
        private bool isExitCode;
        private bool isLinkedServer;
        private bool isLinkedServerDatabase;
        private bool isLanguage;


        /// <summary>
        /// Changing Name after construction does not recompute the flags or the description.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [Browsable(false)]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The constructor does not set this, so it stays 0 until assigned.
        /// </summary>
        [Browsable(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Browsable(false)]
        public bool IsParsePossible
        {
            get { return isParsePossible; }
        }

        [Browsable(false)]
        public bool IsOutputFilename
        {
            get { return isOutputFilename; }
        }

        [Browsable(false)]
        public bool IsAppendToHistory
        {
            get { return isAppendToHistory; }
        }

        [Browsable(false)]
        public bool IsRunAsUser
        {
            get { return isRunAsUser; }
        }
        [Browsable(false)]
        public bool IsProxy
        {
            get { return isProxy; }
        }

        [Browsable(false)]
        public bool IsDBName
        {
            get { return isDBName; }
        }

        [Browsable(false)]
        public bool IsExitCode
        {
            get { return isExitCode; }
        }

        [Browsable(false)]
        public bool IsLinkedServer
        {
            get { return isLinkedServer; }
        }

        [Browsable(false)]
        public bool IsLinkedServerDatabase
        {
            get { return isLinkedServerDatabase; }
        }

        [Browsable(false)]
        public bool IsLanguage
        {
            get { return isLanguage; }
        }


        /// <summary>
        /// desc is used only for names the switch does not know. Known names get a localized text
        /// looked up through Global.GetString.
        /// </summary>
        public SubsystemProperties(string name, string desc)
        {
            this.name = name;
            switch (name)
            {
                // TSQL is the only known subsystem without the proxy flag, and the only one with
                // the run-as-user and append-to-history flags.
                case "TSQL":
                    isAppendToHistory = true;
                    isDBName = true;
                    isOutputFilename = true;
                    isParsePossible = true;
                    isRunAsUser = true;
                    description = Global.GetString(GetType(), "Transact-SQL Script (T-SQL)");
                    break;
                // ActiveScripting is the only subsystem that sets the language flag.
                case "ActiveScripting":
                    isParsePossible = true;
                    isLanguage = true;
                    description = Global.GetString(GetType(), "ActiveX Script");
                    isProxy = true;
                    break;
                // CmdExec is the only subsystem that sets the exit-code flag.
                case "CmdExec":
                    isOutputFilename = true;
                    isExitCode = true;
                    description = Global.GetString(GetType(), "Operating System (CmdExec)");
                    isProxy = true;
                    break;
                // QueueReader is the only subsystem that sets the linked-server flags. It shares
                // the database-name flag with TSQL.
                case "QueueReader":
                    isOutputFilename = true;
                    isDBName = true;
                    isLinkedServer = true;
                    isLinkedServerDatabase = true;
                    description = Global.GetString(GetType(), "Replication Queue Reader");
                    isProxy = true;
                    break;
                // The remaining named subsystems differ only in their description, and all of them
                // set the proxy flag.
                case "Distribution":
                    description = Global.GetString(GetType(), "Replication Distributor");
                    isProxy = true;
                    break;
                case "LogReader":
                    description = Global.GetString(GetType(), "Replication Transaction-Log Reader");
                    isProxy = true;
                    break;
                case "Merge":
                    description = Global.GetString(GetType(), "Replication Merge");
                    isProxy = true;
                    break;
                case "Snapshot":
                    description = Global.GetString(GetType(), "Replication Snapshot");
                    isProxy = true;
                    break;
                case "ANALYSISQUERY":
                    description = Global.GetString(GetType(), "SQL Server Analysis Services Query");
                    isProxy = true;
                    break;
                case "ANALYSISCOMMAND":
                    description = Global.GetString(GetType(), "SQL Server Analysis Services Command");
                    isProxy = true;
                    break;
                case "SSIS":
                    description = Global.GetString(GetType(), "SQL Server Integration Services Package");
                    isProxy = true;
                    break;
                case "Dts":
                    description = Global.GetString(GetType(), "DTS Package Execution");
                    isProxy = true;
                    break;
                case "PowerShell":
                    description = Global.GetString(GetType(), "PowerShell Execution");
                    isProxy = true;
                    break;
                // Unknown names leave every flag false, including proxy.
                default:
                    description = desc;
                    break;
            }
        }
        /// <summary>
        /// Returns the description, which is null for an unknown name given a null desc.
        /// </summary>
        public override string ToString()
        {
            return description;
        }
    }
}
