/*
 * Lists the SQL Server Agent error logs for a connection, using a query chosen by server version
 * from the shared statement that Init fills. GetAgentLogListTrl builds the list's location string
 * from the connection's type location with the type set to AGENTERRORLOG. Results are wrapped in a
 * SqlServerListCache. Each row's first column is read as a log number and handed to
 * AgentLogTrl.GetAgentLogTrl to get one log item.
 */
namespace Quest.Toad.SqlServer.Trl.AgentLogs
{
	using System;

	using Quest.Toad.Doe;
	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.FastData;

	using Quest.Toad.SqlServer;
    using Quest.Toad.Filter;
    using Quest.Toad.SqlServer.Doe.Utils;

	public sealed class AgentLogListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
	{
		/// <summary>
		/// Shared by every instance; Init adds one query text for version 8.0 and one for 9.0 under
		/// the SqlServer key.
		/// </summary>
		private static Sql sqlStatement = new Sql(typeof(AgentLogListTrl), "AgentErrorLogsList", "Agent error logs list");
		
		public static void Init() 
		{
			sqlStatement.Add(Query.AgentLogs.AgentLogList2k, "SqlServer", "8.0");
			sqlStatement.Add(Query.AgentLogs.AgentLogList2005, "SqlServer", "9.0");
		}
		
		public AgentLogListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = sqlStatement;
			// The list query takes no parameters.
			base.Parameters = null;
			// This list does not offer range support.
			SupportRangeAvailable = false;
		}

        public override string Name
        {
            get
            {
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Error Logs");
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.SqlServerListCache(this, data);
        }

        protected override Quest.Toad.Trl.ITrl CreateTrl(FastRow row)
        {
            // Column 0 is read as the log number, with 0 as the fallback passed to the reader.
            int logno = DoeUtils.ReadIntField(row, 0, 0);
            AgentLogTrl agentTrl = AgentLogTrl.GetAgentLogTrl(Connection, logno);
            return agentTrl;
        }

        public override System.Type FilterInfoType
        {
            get
            {
                return typeof(SimpleFilterInfo);
            }
        }


        /// <summary>
        /// Does the same work as CreateTrl, but it is public and returns the concrete AgentLogTrl
        /// type.
        /// </summary>
        public AgentLogTrl CreateAgentLogTrl(FastRow fRow)
        {
            int logno = DoeUtils.ReadIntField(fRow, 0, 0);
            AgentLogTrl agentTrl = AgentLogTrl.GetAgentLogTrl(Connection, logno);
            return agentTrl;
        }
        #region ITrlInterface Members
        public int ImageIndex
        {
            get
            {
                return 46; // error log image index
            }
        }
        public int SelectedImageIndex { get { return ImageIndex; } }
        public int StateImageIndex { get { return -1; } }
        public bool InSchema { get { return false; } }
        public string ParentDescription { get { return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Agent"); } }
        public string SubFolder { get { return null; } }

        public string HelpTopic
        {
            get
            {
                return @"Database_Browser\Object_Explorer.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return "Toad.chm";
            }
        }

        #endregion
        
        /// <summary>
        /// Returns null for a null connection instead of throwing.
        /// </summary>
        static public AgentLogListTrl GetAgentLogListTrl(IConnection connection)
        {
            if (connection == null)
                return null;
            // Keeps the connection's type location and sets only the type, so the result points at
            // the error-log list on that connection.
            TrlParser parser = new TrlParser(connection.TypeTrl) { Type = "AGENTERRORLOG" };
            string trl = parser.Trl;
            AgentLogListTrl agentLogListTrl = new AgentLogListTrl(trl, connection);
            return agentLogListTrl;
        }

    }
}
