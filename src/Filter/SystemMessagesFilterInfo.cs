/*
 * Holds the filter criteria for a list of server messages read from a source aliased sm. Four
 * string filters cover message number, text, severity and the event-logged flag, and a separate
 * flag limits the list to user-defined messages. GetSql takes the base class's SQL and appends a
 * message_id > 50000 condition when that flag is set, and Unfiltered reports false in that case so
 * the restriction is not skipped. Copies made through the copy constructor or Clone get their own
 * column filters, and serialization in both directions goes through ModuleSettings.
 */
#region Imports

using System;
using System.Runtime.Serialization;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;

#endregion

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
	public sealed class SystemMessagesFilterInfo: SSSqlFilterInfo
	{
        #region Fields
        /// <summary>
        /// The four column filters below are created in Init as UnicodeStringFilterInfo and are
        /// exposed only through read-only properties, so callers edit them in place rather than
        /// replacing them.
        /// </summary>
        private StringFilterInfo _messageNum;
        private StringFilterInfo _description;
        private StringFilterInfo _severityLevel;
        private StringFilterInfo _isEventLogged;
        /// <summary>
        /// When true, GetSql appends the message_id &gt; 50000 condition and Unfiltered returns
        /// false.
        /// </summary>
        private bool _isUserDefinedMsg = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with four empty column filters built by Init.
        /// </summary>
        public SystemMessagesFilterInfo()
		{
            Init();
		}

        /// <summary>
        /// The four column filters are cloned deeply so the copy can be edited on its own;
        /// _isUserDefinedMsg is copied as well.
        /// </summary>
        public SystemMessagesFilterInfo(SystemMessagesFilterInfo copy)
            : base(copy)
        {
            //Need Description, Error Number, Is Event Logged and Severity from copy.

            _messageNum = (StringFilterInfo)copy._messageNum.Clone();
            _description = (StringFilterInfo)copy._description.Clone();
            _severityLevel = (StringFilterInfo)copy._severityLevel.Clone();
            _isEventLogged = (StringFilterInfo)copy._isEventLogged.Clone();
            _isUserDefinedMsg = copy._isUserDefinedMsg;
        }

        private void Init()
        {
            _messageNum = new UnicodeStringFilterInfo();
            _description = new UnicodeStringFilterInfo();
            _severityLevel = new UnicodeStringFilterInfo();
            _isEventLogged = new UnicodeStringFilterInfo();
        }

        /// <summary>
        /// Fills the fields through ModuleSettings.CustomDeserializer instead of Init; it pairs
        /// with GetObjectData, which writes through ModuleSettings.CustomSerializer.
        /// </summary>
        public SystemMessagesFilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        #endregion

        #region methods
        /// <summary>
        /// Goes through the copy constructor, so the clone's column filters are separate objects
        /// from this instance's.
        /// </summary>
        public override object Clone()
        {
            return new SystemMessagesFilterInfo(this);
        }
        /// <summary>
        /// Returns the bare column when CaseSensitive is set; otherwise the column is wrapped in
        /// LOWER so the match ignores case.
        /// </summary>
        protected override string GetColumnName()
        {
            if (CaseSensitive)
            {
                return "sm.error";
            }
            else
            {
                return "LOWER(sm.error)";
            }            
        }

        /// <summary>
        /// The user-defined restriction counts as a filter on its own, so this returns false
        /// whenever the flag is set, even if every column filter is empty.
        /// </summary>
        public override bool Unfiltered
        {
            get
            {
                if (_isUserDefinedMsg)
                {
                    return false;
                }
                return base.Unfiltered;
            }
        }

        public override string GetSql()
        {
            string sql = base.GetSql();

            // A null from the base is treated as empty so the string checks below work.
            if (sql == null)
            {
                sql = String.Empty;
            }

            if (_isUserDefinedMsg)
            {
                // If the base returns "(x)", the result is "(x) AND (sm.message_id > 50000)"; if
                // the base returns nothing, the result is just "(sm.message_id > 50000)", with no
                // leading AND.
                if (sql.Length > 0)
                {
                    sql += " AND (sm.message_id > 50000)";
                }
                else
                {
                    sql += "(sm.message_id > 50000)";
                }
            }
            return sql;
        }
        #endregion

        /// <summary>
        /// In each SqlFilterColumn pair, the first name is the plain column and the second is the
        /// LOWER-wrapped form, the same case pattern GetColumnName uses; PropertyOrder numbers
        /// these four properties 5 to 8.
        /// </summary>
        [PropertyOrder(5)]
        [GlobalizedName("Message")]
        [SqlFilterColumn("sm.message_id", "LOWER(sm.message_id)")]
        public StringFilterInfo ErrorNumber
        {
            get
            {
                return _messageNum;
            }
        }
        [SqlFilterColumn("sm.text", "LOWER(sm.text)")]
        [GlobalizedName("Description")]
        [PropertyOrder(6)]
        public StringFilterInfo Description
        {
            get
            {
                return _description;
            }
        }

        [SqlFilterColumn("sm.severity", "LOWER(sm.severity)")]
        [PropertyOrder(7)]
        [GlobalizedName("Severity")]
        public StringFilterInfo SeverityLevels
        {
            get
            {
                return _severityLevel;
            }
        }
        [PropertyOrder(8)]
        [SqlFilterColumn("sm.is_event_logged", "LOWER(sm.is_event_logged)")]
        [GlobalizedName("Logged")]
        public StringFilterInfo IsEventLogged
        {
            get
            {
                return _isEventLogged;
            }
        }
        /// <summary>
        /// Setting this only changes the flag, and the change shows up the next time GetSql or
        /// Unfiltered is read.
        /// </summary>
        public bool IsUserDefinedMessage
        {
            get { return _isUserDefinedMsg; }
            set { _isUserDefinedMsg = value; }
        }

        #region ISerializable Members

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }

        #endregion
    }
}
