using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Filter;
using System.Data;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.SqlServerLogs;

namespace Quest.Toad.SqlServer.Trl.AgentLogs
{
    /// <summary>
    /// An agent log data trl.
    /// </summary>
    public sealed class AgentLogDataTrl : ShowTrl, ITrlFilter
    {
        private static Sql sqlStatement = new Sql( typeof( AgentLogDataTrl ), "AgentErrorLog", "Agent Error Log" );

        /// <summary>
        /// Initialize the sql statements
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add( Quest.Toad.SqlServer.Query.AgentLogs.AgentLogData2k, "SqlServer", "8.0" );
            sqlStatement.Add( Quest.Toad.SqlServer.Query.AgentLogs.AgentLogData2005, "SqlServer", "9.0" );
        }

        /// <summary>
        /// Creates the adapter that would be used in trl execution.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="filterInfo"></param>
        /// <param name="countOnly"></param>
        /// <returns></returns>
        protected override ToadDataAdapter CreateAdapter( IDbConnection connection, FilterInfo filterInfo, bool countOnly )
        {
            bool newFilterRequired = true;
            StringFilterInfo theStringFilterInfo = FilterInfo as StringFilterInfo;

            // A filter is applied only when it is a StringFilterInfo and is not marked unfiltered;
            // any other case falls through to removing the placeholder.
            if ( theStringFilterInfo != null && FilterInfo != null && !FilterInfo.Unfiltered )
            {
                // The same filter condition is tested against the log date cast to text and
                // against the message text, so a row matches if either one matches.
                string filterStr = " AND ( CAST ( [LogDate] AS nvarchar ) " + ( theStringFilterInfo.GetSql() ) + " OR [Text] " + ( theStringFilterInfo.GetSql() ) + " )";

                foreach ( Sql.SqlVersion sqlVersion in Sql.Versions )
                {
                    // Replace the {{Filter}} tag with the filter
                    sqlVersion.Sql = sqlVersion.OriginalSql.Replace( @"{{Filter}}", filterStr );
                }

                newFilterRequired = false;
            }

            if ( newFilterRequired )
            {
                foreach ( Sql.SqlVersion sqlVersion in Sql.Versions )
                {
                    // The placeholder must always be replaced, because the query text is run as it
                    // stands after this.
                    sqlVersion.Sql = sqlVersion.OriginalSql.Replace( @"{{Filter}}", "" );
                }
            }

            // The cast assumes the connection is a Quest.Toad.Db.Connection; any other IConnection
            // throws InvalidCastException.
            return ( ( Quest.Toad.Db.Connection ) Connection ).Adapter( connection, Sql, Parameters );
        }

        internal ToadDataAdapter CreateAdapter( IDbConnection connection )
        {
            return CreateAdapter( connection, Global.Settings.FilterContext[ this ], false );
        }
        /// <summary>
        /// Create the agent log.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="connection"></param>
        public AgentLogDataTrl( string location, IConnection connection ) : base( location, connection, AgentLogData.CreateControl )
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Sql_Server_Logs\\Sql_Server_Logs.htm";

            ConnectionType = ConnectionType.Object;
            Description = Name = Strings.GetLocalizedName( "Contents" );

            ReadRows = Global.Settings.InitialQueryFetch;
            // Along with the initial fetch size, results are kept in memory for AgentLogCache
            // lookups.
            OnlyMemory = true;
            Sql = sqlStatement;

            TrlParser parser = new TrlParser( location );
            // A schema that is not a number becomes -1, and that -1 is still sent as the archive
            // number parameter.
            int logNo = DoeUtils.ConvertToInt( parser.Schema, -1 );

            // The archive number is sent as a string, for example log 2 is sent as "2".
            Parameters = new object[ 1 ] { new System.Data.SqlClient.SqlParameter( "@archNoParam", logNo.ToString() ) };
        }

        public override bool InSchema { get { return false; } }

        /// <summary>
        /// Encapsulates the returned data so to improve cached search lookup performance.
        /// </summary> 
        protected override object EncapsulateData( object data )
        {
            return new AgentLogCache( this, data );
        }

        /// <summary>
        /// The filter info type for this trl.
        /// Class implements ITrlFilter interface.
        /// </summary>
        public Type FilterInfoType
        {
            get
            {
                return typeof( StringFilterInfo );
            }
        }

        /// <summary>
        /// Get the filtered trl collection
        ///    Not used
        /// Class implements ITrlFilter interface.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public TrlCollection GetFilteredTrls( FilterInfo info )
        {
            return new TrlCollection();
        }

        /// <summary>
        /// Get the filtered trl collection
        ///    Not used
        /// Class implements ITrlFilter interface.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="offset"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public TrlCollection GetFilteredTrls( FilterInfo info, int offset, int maxCount )
        {
            return new TrlCollection();
        }

        /// <summary>
        /// Getthe filtered trl count
        ///    Not used
        /// Class implements ITrlFilter interface.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int GetFilteredTrlCount( FilterInfo info )
        {
            return 0;
        }

        /// <summary>
        /// Create a trl for the agent log.
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static ITrl CreateTrl( string trl, IConnection conn )
        {
            return GetAgentLogDataTrl( trl, conn );
        }

        /// <summary>
        /// The current filter.
        /// Class implements ITrlFilter interface.
        /// </summary>
        public FilterInfo FilterInfo
        {
            get
            {
                return Global.Settings.FilterContext[ this ];
            }
        }

        /// <summary>
        /// Create an agent log data trl from a TRL string.
        /// </summary>
        /// <param name="trl">the trl string</param>
        /// <param name="connection">the connection to use.</param>
        /// <returns>the agent log data trl.</returns>
        public static AgentLogDataTrl GetAgentLogDataTrl( string trl, IConnection connection )
        {
            if ( connection == null )
            {
                return null;
            }

            TrlParser parser = new TrlParser( trl );
            int logNo = DoeUtils.ConvertToInt( parser.Schema, -1 );

            // Negative or unparsable log numbers give null instead of a TRL.
            if ( logNo >= 0 )
            {
                return GetAgentLogDataTrl( connection, logNo );
            }
            return null;
        }

        /// <summary>
        /// Create an agent log data trl from the log number.
        /// </summary>
        /// <param name="connection">the connection to use.</param>
        /// <param name="logNo">log number</param>
        /// <returns>the agent log data trl.</returns>
        public static AgentLogDataTrl GetAgentLogDataTrl( IConnection connection, int logNo )
        {
            if ( connection == null )
            {
                return null;
            }

            string trlLocation = GetAgentLogDataTrlLocation( connection, logNo );
            return new AgentLogDataTrl( trlLocation, connection );
        }

        /// <summary>
        /// Create the trl location for an agent log data trl from log number.
        /// </summary>
        /// <param name="connection">the connection to use.</param>
        /// <param name="logNo">log number</param>
        /// <returns>the agent log data trl.</returns>
        public static string GetAgentLogDataTrlLocation( IConnection connection, int logNo )
        {
            if ( connection == null )
            {
                return string.Empty;
            }

            TrlParser parser = TrlHelper.GetParser( connection );

            parser.Type = "AGENTLOGCONTENTS";
            parser.Schema = logNo.ToString();

            return parser.Trl;
        }
    }
}
