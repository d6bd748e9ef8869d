/*
 * Lists the proxy names for one job subsystem. The subsystem name is carried in the TRL's Schema
 * part and passed as @SubSystemName to a query registered for SQL Server 9.0. The data is wrapped
 * in UncachedCache, and GetProxies turns the name column of each row into a list of strings.
 */
namespace Quest.Toad.SqlServer.Trl.Jobs {
    using System;
    using System.Data.SqlClient;
    using System.Collections.Generic;

    using Quest.Toad.SqlServer.Query;
    using Quest.Toad.SqlServer.Common;

    using Quest.Toad.Db;
    using Quest.Toad.Util;
    using Quest.Toad.Trl;
    using Quest.Toad.Cache;

    using Quest.FastData;
    using Quest.Toad.SqlServer.Doe.Utils;

    internal sealed class SubSystemProxiesListTrl : SqlTrl{

        public SubSystemProxiesListTrl(string uri, IConnection conn) : base(uri, conn) {
            SqlParameter paramSubSystemName = new SqlParameter("@SubSystemName", Parser.Schema);
            // The static sqlStatement is created with no query text; Init must add the 9.0 variant
            // before the query is run.
            Sql = sqlStatement;
            Parameters = new object[] {
                paramSubSystemName
            };
        }

        public static void Init() {
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Jobs.SubSystemProxiesList, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data) {
            return new UncachedCache(this, data);
        }

        internal List<string> GetProxies() {
            List<string> result = new List<string>(FastTable.Rows.Count);
            foreach (FastRow row in FastTable)
            {
                result.Add(DoeUtils.ReadSqlStringField(row, "name"));
            }
            return result;
        }

        public static SubSystemProxiesListTrl GetProxiesListTrl(IConnection con, string subsustemName) {
            TrlParser parser = new TrlParser(con.TypeTrl);
            // Builds a TRL of type PROXY with the subsystem name in Schema, which the constructor
            // reads back.
            parser.Type = "PROXY";
            parser.Schema = subsustemName;
            SubSystemProxiesListTrl proxiesListTrl = new SubSystemProxiesListTrl(parser.ToString(), con);
            return proxiesListTrl;
        }

        static private Sql sqlStatement = new Sql(typeof(SubSystemProxiesListTrl), "ProxiesListTrl"
         ,
         "Loads proxies list."
         );
    }
}
