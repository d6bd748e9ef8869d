/*
 * Represents one archive of the agent error log, identified by the archive number stored in the
 * schema part of its TRL. The display name is built lazily from that number and the archive's
 * create date, which is looked up in the rows of the agent log list for the same connection. Its
 * only child is the matching agent log data TRL, and its data is wrapped in an AgentLogCache.
 * GetAgentLogTrl builds a location of type AGENTERRORLOG with the number as the schema, and the
 * constructor parses that number back out.
 */
#region Imports

using System;
using System.Data;
using System.Data.SqlTypes;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.FastData;

#endregion

namespace Quest.Toad.SqlServer.Trl.AgentLogs
{
    public sealed class AgentLogTrl:LhsObjectTrl, ICloneable, ITrlColumnList
    {
        #region Fields

        /// <summary>
        /// Holds the cached display name; it stays null until Name is first read, and the setter
        /// replaces it.
        /// </summary>
        string name;
        /// <summary>
        /// Becomes -1 when the schema part is not a number.
        /// </summary>
        int _logNo = -1;
        #endregion

        #region Constructors

        public AgentLogTrl(string trl, IConnection conn)
            :base(trl, conn)
        {
            //parse schema part which is number of log archive
            _logNo = DoeUtils.ConvertToInt(Parser.Schema, -1);            
        }
        #endregion
        #region Properties

        public int LogNo
        {
            get 
            {
                return _logNo;
            }
        }

        /// <summary>
        /// Scans the agent log list for the first row whose ArchiveNo equals LogNo and returns its
        /// CreateDate, whether that is stored as SqlDateTime or DateTime; a missing row, a null
        /// value or any other type leaves DateTime.MinValue. The list is fetched again on every
        /// read.
        /// </summary>
        public DateTime LogCreateDate
        {
            get
            {
                DateTime logCreateDate = DateTime.MinValue;
                if (Connection == null)
                {
                    return logCreateDate;
                }
                AgentLogListTrl agentErrorLogs = AgentLogListTrl.GetAgentLogListTrl(Connection);
                foreach (FastRow fRow in agentErrorLogs.FastTable.Rows)
                {
                    // A row without a readable ArchiveNo reads as -1 and matches only when LogNo
                    // is also -1.
                    int logNo = DoeUtils.ReadIntField(fRow, "ArchiveNo", -1);
                    if (logNo == LogNo)
                    {
                        object arLogCreateDate = DoeUtils.ReadField(fRow, "CreateDate");
                        if (arLogCreateDate == null)
                        {
                            break;
                        }
                        if (arLogCreateDate is SqlDateTime)
                        {
                            logCreateDate = ((SqlDateTime)arLogCreateDate).Value;
                            break;
                        }
                        if (arLogCreateDate is DateTime)
                        {
                            logCreateDate = (DateTime)arLogCreateDate;
                            break;
                        }
                        break;
                    }
                }
                return logCreateDate;
            }
        }

        public override string Name
        {
            get
            {
                // Built on the first read and kept afterwards, so a later change to the create
                // date is not reflected in the name.
                if (name == null)
                {
                    name = prepareLocalName();
                }
                return name;
            }
            set
            {
                name = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// For archive 0 this gives "Current - &lt;date&gt;", and for archive 3 it gives "Archive
        /// #3 - &lt;date&gt;". The date uses the general "G" format, and the format string goes
        /// through Global.GetString.
        /// </summary>
        string prepareLocalName()
        {
            string prepName = "";
            // ArchiveNo = 0 is current version of error log
            if (LogNo == 0)
            {
                prepName = Global.GetString(typeof(AgentLogTrl), "Current - {0}", new object[] { LogCreateDate.ToString("G") });
            }
            else
            {
                prepName = Global.GetString(typeof(AgentLogTrl), "Archive #{0} - {1}", new object[] { LogNo.ToString(), LogCreateDate.ToString("G") });
            }
            return prepName;
        }


        public override bool InSchema
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a single child, the agent log data TRL created at this TRL's Location.
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();
            trls.Add(AgentLogDataTrl.CreateTrl(Location, Connection));
            return trls;
        }

        /// <summary>
        /// Builds a new collection on each call from GetListOfTrls.
        /// </summary>
        public override TrlCollection GetTrls()
        {
            return GetListOfTrls();
        }

        protected override int GetImageIndex()
        {
            return 46;
        }

        /// <summary>
        /// Finds the data TRL from the connection and log number, not from Location.
        /// </summary>
        public AgentLogDataTrl CreateAgentLogDataTrl()
        {
            return AgentLogDataTrl.GetAgentLogDataTrl(Connection, LogNo);
        }

        /// <summary>
        /// Wrapping the data in AgentLogCache lets settings changes and invalidation reach the data
        /// cache for the same log number.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new AgentLogCache(this, data);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Puts the localized "Error Log" in front of Name; values passed to the setter are
        /// ignored.
        /// </summary>
        public override string Description
        {
            get
            {
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Error Log", new object[0]), Name);
            }
            set { }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The copy is rebuilt from Location and Connection, so its log number is parsed again and
        /// a name set on this instance is not carried over.
        /// </summary>
        object ICloneable.Clone()
        {
            return new AgentLogTrl(Location, Connection);
        }

        #endregion

        #region ITrlColumnList Members

        /// <summary>
        /// An agent log archive has no column children, so this always returns an empty collection.
        /// </summary>
        public TrlCollection GetColumnTrls()
        {
            TrlCollection trls = new TrlCollection();
            return trls;
        }

        #endregion

        /// <summary>
        /// Returns null when there is no connection; otherwise it builds a new instance each call.
        /// </summary>
        public static AgentLogTrl GetAgentLogTrl(IConnection connection, int logNo)
        {
            if (connection == null)
            {
                return null;
            }

            string trlLocation = GetAgentLogTrlLocation(connection, logNo);
            AgentLogTrl agentLogTrl = new AgentLogTrl(trlLocation, connection);

            return agentLogTrl;
        }

        /// <summary>
        /// Log number 2, for example, becomes a TRL of type AGENTERRORLOG with schema "2", which
        /// the constructor parses back into LogNo 2.
        /// </summary>
        private static string GetAgentLogTrlLocation(IConnection connection, int logNo)
        {
            if (connection == null)
            {
                return String.Empty;
            }

            TrlParser trlParser = Quest.Toad.SqlServer.Trl.TrlHelper.GetParser(connection);
            trlParser.Type = "AGENTERRORLOG";
            trlParser.Schema = logNo.ToString();

            return trlParser.Trl;
        }
    }
}
