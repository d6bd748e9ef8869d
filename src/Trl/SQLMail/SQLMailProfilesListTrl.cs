/*
 * Lists the mail profile names on a server. One static Sql statement is shared by all instances;
 * Init adds its query text for the SQL Server provider, and each constructor assigns it. Query
 * results are wrapped in a SqlServerListCache. ListProfiles reads the MailProfile field of every
 * row of FastTable into a new list.
 */
using System.Collections.Generic;
using System.Data.Common;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.SQLMail
{
    /// <summary>
    /// Summary description for SQLMailProfilesListTrl.
    /// </summary>
    internal sealed class SQLMailProfilesListTrl : SqlTrl
    {
        public SQLMailProfilesListTrl(string uri, IConnection conn) : base(uri, conn)
        {
            this.Sql = sqlStatement;
        }

        private static Sql sqlStatement = new Sql(typeof(SQLMailProfilesListTrl), "SQLMailProfilesList", "load list profiles.");
        static public void Init()
        {
            sqlStatement.Add(Query.SQLMail.SQLMailProfilesList, SqlServerDatabase.PROVIDER_IDENTIFIER, SqlServerDatabase.PROVIDER_VERSION_60);
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        public List<string> ListProfiles
        {
            get
            {
                // A fresh list is built on every read, so changes to it don't touch the table;
                // with no rows it comes back empty.
                List<string> profiles = new List<string>();

                foreach (FastRow row in this.FastTable)
                {
                    profiles.Add(DoeUtils.ReadSqlStringField(row, "MailProfile"));
                }

                return profiles;
            }
        }

        static public SQLMailProfilesListTrl GetSQLMailProfilesListTrl(IConnection connection)
        {
            // Only the parser's Type is set, so the resulting path depends on the connection
            // alone.
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = Common.Strings.trlSQLMailProfiles;
            return new SQLMailProfilesListTrl(parser.Trl, connection);
        }
    }
}
