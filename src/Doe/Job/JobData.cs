/*
 * Plain mutable holder for a job's settings: name, owner, description, category text with an
 * optional numeric category id, an enabled flag, three notification channels that each pair an
 * on/off flag, an address string and an EnumNotifyWhen condition, plus log-writing and deletion
 * flags with their own conditions, a start step number and a list of target servers. Every
 * property just reads or writes its backing field with no checks, so a flag, its string and its
 * condition can disagree. Only TargetServers adds behaviour, creating its list on first read.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    using System.Collections.Generic;

    using Quest.Toad.SqlServer.Doe.Common.Enums;

    internal sealed class JobData
    {
        public string Name
        {
            get { return this.name; }

            set { this.name = value; }
        }

        public string Owner
        {
            get { return this.owner; }

            set { this.owner = value; }
        }

        public string Category
        {
            get { return this.category; }

            set { this.category = value; }
        }

        /// <summary>
        /// Nullable, so an unset category id stays distinct from every real id, zero included; it
        /// starts as null.
        /// </summary>
        public int? CategoryID
        {
            get { return this.nnCategoryID; }
            
            set { this.nnCategoryID = value; }
        }

        public string Description
        {
            get { return this.description; }

            set { this.description = value; }
        }

        public bool Enabled
        {
            get { return this.enabled; }

            set { this.enabled = value; }
        }

        /// <summary>
        /// Each channel is three separate properties (flag, address text, condition) and nothing
        /// here keeps them consistent with each other.
        /// </summary>
        public bool UseMail
        {
            get { return this.useMail; }

            set { this.useMail = value; }
        }

        public bool UsePager
        {
            get { return this.usePager; }

            set { this.usePager = value; }
        }

        public bool UseNet
        {
            get { return this.useNet; }

            set { this.useNet = value; }
        }

        public string Mail
        {
            get { return this.mail; }

            set { this.mail = value; }
        }

        public string Pager
        {
            get { return this.pager; }

            set { this.pager = value; }
        }

        public string Net
        {
            get { return this.net; }

            set { this.net = value; }
        }

        public bool DeleteJob
        {
            get { return this.deleteJob; }

            set { this.deleteJob = value; }
        }

        /// <summary>
        /// Backed by writeApplicationLog, so the property and field names differ.
        /// </summary>
        public bool ApplicationLog
        {
            get { return this.writeApplicationLog; }

            set { this.writeApplicationLog = value; }
        }

        /// <summary>
        /// Like the other EnumNotifyWhen properties, this holds the enum's zero value until it is
        /// set.
        /// </summary>
        public EnumNotifyWhen MailCondition
        {
            get { return this.mailCondition; }

            set { this.mailCondition = value; }
        }

        public EnumNotifyWhen PagerCondition
        {
            get { return this.pagerCondition; }

            set { this.pagerCondition = value; }
        }

        public EnumNotifyWhen NetCondition
        {
            get { return this.netCondition; }

            set { this.netCondition = value; }
        }

        public EnumNotifyWhen ApplicationLogCondition
        {
            get { return this.applicationLogCondition; }

            set { this.applicationLogCondition = value; }
        }

        public EnumNotifyWhen DeleteCondition
        {
            get { return this.deleteCondition; }

            set { this.deleteCondition = value; }
        }

        /// <summary>
        /// Starts at 0 like any unset int field; no range is checked here.
        /// </summary>
        public int StartStep
        {
            get { return this.startStep; }

            set { this.startStep = value; }
        }


        /// <summary>
        /// Get-only and created lazily: the first read makes an empty list and later reads return
        /// that same instance. It never returns null, and callers change the servers through the
        /// returned list rather than by assignment.
        /// </summary>
        public List<JobServerInfo> TargetServers
        {
            get
            {
                if (this.targetServers == null)
                {
                    this.targetServers = new List<JobServerInfo>();
                }
                return this.targetServers;
            }
        }


        #region PRIVATE PROPERTIES

        private string name;

        private string owner;

        private string category;

        /// <summary>
        /// The explicit null initialiser only restates the default a nullable field already has.
        /// </summary>
        private int? nnCategoryID = null;

        private string description;

        private bool enabled;

        private bool useMail;

        private bool usePager;

        private bool useNet;

        private string mail;

        private string pager;

        private string net;

        private bool deleteJob;

        private bool writeApplicationLog;

        private int startStep;

        private EnumNotifyWhen mailCondition;

        private EnumNotifyWhen pagerCondition;

        private EnumNotifyWhen netCondition;

        private EnumNotifyWhen applicationLogCondition;

        private EnumNotifyWhen deleteCondition;

        /// <summary>
        /// No access modifier, so private by default; stays null until TargetServers is first read.
        /// </summary>
        List<JobServerInfo> targetServers;


        #endregion

    }
}
