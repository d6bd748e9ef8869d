/*
 * Represents one Service Broker conversation as a Trl node and turns it into an END CONVERSATION
 * statement. The static GetTrlLocator and GetTrl build the locator from the connection's TypeTrl,
 * with the database name in the Schema slot and the conversation id as the database object.
 * Conversation details are plain settable properties. RelatedConversationHandle also serves as the
 * node's Name and is the handle that GetDropSql ends. GetDropSql reads only the options object
 * passed to it, while the instance's own end-options object is exposed through both ITrlDropOption
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Trl;

using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerConversationTrl: BaseTrl, ITrlImages, ITrlDrop, ITrlDropOption
    {
        private string _initiatorServiceName;

        private string _targetServiceName;
        private string _serviceBrokerInstance;
        private string _contractName;
        private string _contractOwner;
        private string _relatedConversationHandle;
        private string _relatedConversationGroupId;
        private bool _encryption;
        /// <summary>
        /// Starts at DateTime.MaxValue rather than the type's default minimum until a caller
        /// assigns a lifetime.
        /// </summary>
        private DateTime _lifeTime = DateTime.MaxValue;

        public ServiceBrokerConversationTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
        }

        /// <summary>
        /// The display name is the conversation handle, so it stays null until
        /// RelatedConversationHandle is assigned; GetTrl does not fill it from conversationId.
        /// </summary>
        public override string Name
        {
            get { return RelatedConversationHandle; }
        }

        public string ContractOwner
        {
            [DebuggerStepThrough]
            get { return _contractOwner; }
            [DebuggerStepThrough]
            set { _contractOwner = value; }
        }

        public string ContractName
        {
            [DebuggerStepThrough]
            get { return _contractName; }
            [DebuggerStepThrough]
            set { _contractName = value; }
        }

        public bool Encryption
        {
            [DebuggerStepThrough]
            get { return _encryption; }
            [DebuggerStepThrough]
            set { _encryption = value; }
        }

        public string InitiatorServiceName
        {
            [DebuggerStepThrough]
            get { return _initiatorServiceName; }
            [DebuggerStepThrough]
            set { _initiatorServiceName = value; }
        }

        public DateTime LifeTime
        {
            [DebuggerStepThrough]
            get { return _lifeTime; }
            [DebuggerStepThrough]
            set { _lifeTime = value; }
        }

        public string RelatedConversationGroupId
        {
            [DebuggerStepThrough]
            get { return _relatedConversationGroupId; }
            [DebuggerStepThrough]
            set { _relatedConversationGroupId = value; }
        }

        public string RelatedConversationHandle
        {
            [DebuggerStepThrough]
            get { return _relatedConversationHandle; }
            [DebuggerStepThrough]
            set { _relatedConversationHandle = value; }
        }

        public string ServiceBrokerInstance
        {
            [DebuggerStepThrough]
            get { return _serviceBrokerInstance; }
            [DebuggerStepThrough]
            set { _serviceBrokerInstance = value; }
        }

        public string TargetServiceName
        {
            [DebuggerStepThrough]
            get { return _targetServiceName; }
            [DebuggerStepThrough]
            set { _targetServiceName = value; }
        }

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                return 833;
            }
        }
        /// <summary>
        /// Selected and state images reuse ImageIndex, so the node shows the same image in every
        /// state.
        /// </summary>
        public int SelectedImageIndex
        {
            get
            {
                return this.ImageIndex;
            }
        }
        public int StateImageIndex
        {
            get
            {
                return this.ImageIndex;
            }
        }

        #endregion ITrlImages Members

        private string _queue;
        private string _queueOwner;

        public string Queue
        {
            get { return _queue; }
            set { _queue = value; }
        }

        public string QueueOwner
        {
            get { return _queueOwner; }
            set { _queueOwner = value; }
        }

        /// <summary>
        /// The parser starts from the connection's TypeTrl; the database name goes into Schema and
        /// the conversation id into DatabaseObject.
        /// </summary>
        public static string GetTrlLocator(IConnection iconnection, string databaseName, string conversationId) {
            TrlParser p = new TrlParser(iconnection.TypeTrl) {
                Type = "SERVICEBROKERCONVERSATIONS",
                Schema = databaseName,
                DatabaseObject = conversationId,
            };
            return p.Trl;
        }

        /// <summary>
        /// Only the locator string and the connection reach the new object; no conversation
        /// property such as RelatedConversationHandle is set here.
        /// </summary>
        public static ServiceBrokerConversationTrl GetTrl(IConnection iconnection, string databaseName, string conversationId ){
            string trl = GetTrlLocator( iconnection, databaseName, conversationId );
            ServiceBrokerConversationTrl item = new ServiceBrokerConversationTrl( trl, iconnection );
            return item;
        }

        /// <summary>
        /// Each instance owns one options object, and both ITrlDropOption properties hand out this
        /// same reference, so changes made through one are visible through the other.
        /// </summary>
        private ServiceBrokerConversationEndOptions endOptions = new ServiceBrokerConversationEndOptions();

        object ITrlDropOption.DropOptions
        {
            get { return endOptions; }
        }

        object ITrlDropOption.GenerateSqlDropOptions
        {
            get { return ((ITrlDropOption)this).DropOptions; }
        }

        /// <summary>
        /// Builds the statement in three parts: END CONVERSATION with the quoted handle, an
        /// optional WITH block with one flag per line, and a closing semicolon. An options value
        /// that is not a ServiceBrokerConversationEndOptions, including null, yields just END
        /// CONVERSATION '&lt;handle&gt;';.
        /// </summary>
        public string GetDropSql(object options)
        {
            string ret = string.Empty;

            // Single quotes in the handle are doubled so the handle stays inside the string
            // literal. A null handle formats as empty text, giving END CONVERSATION ''.
            ret += string.Format("END CONVERSATION '{0}'", RelatedConversationHandle == null ? null : RelatedConversationHandle.Replace("'", "''"));

            ServiceBrokerConversationEndOptions dropOptions = options as ServiceBrokerConversationEndOptions;

            if (dropOptions != null)
            {
                string msgFlags = string.Empty;

                // ERROR and DESCRIPTION are written only when an error code is set and CLEANUP is
                // not requested, so cleanup takes precedence over error reporting.
                if (dropOptions.ErrorCode != null && !dropOptions.EndsWithCleanUp)
                {
                    // Codes that are zero or negative are replaced with 1. For example, an
                    // ErrorCode of -5 gives ERROR = 1, while 50 gives ERROR = 50.
                    msgFlags += Environment.NewLine + string.Format("ERROR = {0}", dropOptions.ErrorCode.Value > 0 ? dropOptions.ErrorCode : 1);

                    // A description is written only together with an error code, so a message
                    // without a code is dropped. Its quotes are doubled in the same way as the
                    // handle's.
                    if (!string.IsNullOrEmpty(dropOptions.ErrorMessage) && !dropOptions.EndsWithCleanUp)
                    {
                        msgFlags += Environment.NewLine + string.Format("DESCRIPTION = '{0}'", dropOptions.ErrorMessage.Replace("'", "''"));
                    }
                }

                if (dropOptions.EndsWithCleanUp)
                {
                    msgFlags += Environment.NewLine + "CLEANUP";
                }

                // WITH is added only when at least one flag was produced. Each flag already begins
                // with a newline, so a full result puts END CONVERSATION 'h', WITH, ERROR = 50 and
                // DESCRIPTION = 'x'; on separate lines.
                if (!string.IsNullOrEmpty(msgFlags))
                {
                    ret += Environment.NewLine + "WITH" + msgFlags;
                }
            }

            ret += ";";

            return ret;
        }


        /// <summary>
        /// No extra Trls go with this drop; the result is null rather than an empty array.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }
    }
}
