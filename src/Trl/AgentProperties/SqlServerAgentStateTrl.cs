/*
 * Reads whether the SQL Server Agent service is running. A sysadmin login gets the
 * xp_servicecontrol QUERYSTATE result; any other login gets a single 'Unknown.' row. ServiceState
 * maps the text that starts the first cell of the first row to EnumServiceState. On Azure it
 * returns Stopped without reading any results. GetSqlServerAgentStateTrl builds the instance from
 * a location of type SQLSERVERAGENTSTATE.
 */
namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
	using System;

	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.Toad.Cache;
	using Quest.Toad.SqlServer;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Doe.Common.Enums;

	public sealed class SqlServerAgentStateTrl : SqlTrl
	{
		private static Sql sqlStatement = new Sql(typeof(SqlServerAgentStateTrl), "SqlServerAgentState", "Display SQL Server Agent State");

		/// <summary>
		/// For example, a non-sysadmin login gets 'Unknown.', which matches no prefix in
		/// ServiceState and so maps to Unknown.
		/// </summary>
		private static string queryText =
			"IF (IS_SRVROLEMEMBER('sysadmin') > 0)\r\n" +
			"  exec master..xp_servicecontrol N'QUERYSTATE', N'SQLSERVERAGENT'\r\n" +
			"ELSE\r\n" +
			"  select 'Unknown.'";

		public static void Init() 
		{
			// Only a version 8.0 entry is registered for this statement.
			sqlStatement.Add(queryText, "SqlServer", "8.0");
		}

        public SqlServerAgentStateTrl(string uri, IConnection conn)
			: base(uri, conn)
		{
			Sql = sqlStatement;
			// An empty array, not null, because the query has no parameters.
			Parameters = new object[] {};
		}

        protected override object EncapsulateData(object data)
        {
            ITrl temp = this;
            return new DBObjectLiveCache(temp, data);
        }

        public EnumServiceState ServiceState
        {
            get
            {
                // no state detection on azure db
                if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection)) return EnumServiceState.Stopped;

                // Unknown stays the result when there are no rows, when the text matches no
                // prefix, or when reading the result throws, since the catch below swallows the
                // error.
                EnumServiceState   ret   = EnumServiceState.Unknown;
                try
                {
                    string state = "Unknown";
                    if ((FastTable != null) && (FastTable.Rows.Count > 0))
                    {
                        state = DoeUtils.ReadField(FastTable.Rows[0], 0, "Unknown").ToString();
                    }

                    // Prefix matching lets trailing text pass, so "Running." maps to Running.
                    if (state.StartsWith("Stopping"))
                    {
                        ret = EnumServiceState.Stop_Pending;
                    }
                    else if (state.StartsWith("Stopped"))
                    {
                        ret = EnumServiceState.Stopped;
                    }
                    else if (state.StartsWith("Starting"))
                    {
                        ret = EnumServiceState.Start_Pending;
                    }
                    else if (state.StartsWith("Running"))
                    {
                        ret = EnumServiceState.Running;
                    }
                }
                catch
                {
                }
                return ret;
            }
        }


        static public SqlServerAgentStateTrl GetSqlServerAgentStateTrl(IConnection connection)
        {
            string          trl    = GetSqlServerAgentStateTrlLocation(connection);
            SqlServerAgentStateTrl TrlRet = null;
            // Both an empty location and a null connection yield null; a null connection already
            // produces an empty location.
            if (!(string.IsNullOrEmpty(trl)) && (connection != null))
            {
                TrlRet = new SqlServerAgentStateTrl(trl, connection);
            }
            return TrlRet;
        }

        static public string GetSqlServerAgentStateTrlLocation(IConnection connection)
        {
            // Returns an empty string, so the factory above returns null.
            if (connection == null) return string.Empty;
            TrlParser      parser = TrlHelper.GetParser(connection);
            parser.Type          = "SQLSERVERAGENTSTATE";
            
            return parser.Trl;
        }
    }
}
