/*
 * Runs a per-log agent query whose target log number travels inside the TRL location string.
 * GetAgentLogDataTestOemFileTrlLocation writes the number into the parser's Schema part. The
 * constructor reads it back from Parser.Schema into the @archNoParam parameter. Init must register
 * the SQL before any instance is built, and only a 9.0 variant is registered.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.AgentLogs {
    public sealed class AgentLogDataTestOemFileTrl : SqlTrl
    {
        static Sql sqlStatement = new Sql(typeof(AgentLogDataTestOemFileTrl), "AgentLogDataTestOemFileTrl", "AgentLogDataTestOemFileTrl");

        public static void Init()
        {
            sqlStatement.Add(Query.AgentLogs.AgentLogDataTestOemFile2005, "SqlServer", "9.0");
        }

        public AgentLogDataTestOemFileTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;

            // The number comes back out of the location, so for logNo 4 the location carries "4"
            // as its schema, this yields 4, and the parameter is sent as the string "4"; -1 is
            // passed to the helper alongside the schema text.
            int logNo = Doe.Utils.DoeUtils.ConvertToInt(Parser.Schema, -1);
            SqlParameter archParam = new SqlParameter("@archNoParam", logNo.ToString());
            Parameters = new object[] { archParam };
        }

        protected override object EncapsulateData(object data)
        {
            return new Cache.DBObjectLiveCache(this, data);
        }

        public static void TestReadLogFile(IConnection iconnection, string logNo)
        {
            // int.Parse throws a FormatException for text that is not a whole number, before any
            // query runs.
            int correctLogNo = int.Parse(logNo);
            AgentLogDataTestOemFileTrl trl = GetAgentLogDataTestOemFileTrl(iconnection, correctLogNo);

            // Invalidating first, then reading FastTable, makes the query run against the server
            // again instead of using what was already loaded.
            trl.InvalidateCache();
            int count = trl.FastTable.Rows.Count;
        }

        public static AgentLogDataTestOemFileTrl GetAgentLogDataTestOemFileTrl(IConnection iconnection, int logNo)
        {
            string location = GetAgentLogDataTestOemFileTrlLocation(iconnection, logNo);
            AgentLogDataTestOemFileTrl coreAgentLogDataTest = new AgentLogDataTestOemFileTrl(location, iconnection);
            return coreAgentLogDataTest;
        }

        /// <summary>
        /// Schema here carries the log number, not a schema name; the constructor depends on that
        /// when it reads Parser.Schema.
        /// </summary>
        public static string GetAgentLogDataTestOemFileTrlLocation(IConnection iconnection, int logNo)
        {
            TrlParser parser = new TrlParser(iconnection.SchemaTrl);
            parser.Type = "AgentLogDataTestOemFileTrl";
            parser.Schema = logNo.ToString();
            return parser.Trl;
        }
    }
}
