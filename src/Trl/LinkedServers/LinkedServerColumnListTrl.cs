/*
 * Queries the columns of one table on a linked server. The factory packs the server, the database
 * and, in Extra, the table type, owner and table name into a LINKEDSERVERCOLUMNS TRL. The private
 * constructor reads them back from the parser into four SQL parameters. These run against the
 * static query set by Init, which must have run first.
 */
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    public class LinkedServerColumnListTrl : SSSqlTrl
    {
        private static Quest.Toad.Db.Sql sql;

        private LinkedServerColumnListTrl(string trl, IConnection connection) : base(trl, connection)
        {
            base.Sql = sql;
            SqlParameter pServer = new SqlParameter("@LinkedServerName", Parser.Schema);
            // A null or empty database name is sent as DBNull rather than as an empty string.
            SqlParameter pDatabase = new SqlParameter("@DatabaseName", string.IsNullOrEmpty(Parser.DatabaseObject) ? System.DBNull.Value : Parser.DatabaseObject);
            // Extra[0] carries the table type and is not passed to the query; only owner and name
            // are, a catalog or owner the source has none of as NULL.
            SqlParameter pSchema = new SqlParameter("@TableSchema", string.IsNullOrEmpty(Parser.Extra[1]) ? System.DBNull.Value : Parser.Extra[1]);
            // The table name has no NULL substitution and is passed as given.
            SqlParameter pTable = new SqlParameter("@TableName", Parser.Extra[2]);
            Parameters = new SqlParameter[] { pServer, pDatabase, pSchema, pTable };
        }

        public static LinkedServerColumnListTrl GetLinkedServerColumnListTrl(string serverName, string databaseName, string ownerName, string tableName, string tableType, IConnection connection)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "LINKEDSERVERCOLUMNS";
            parser.Schema = serverName;
            parser.DatabaseObject = databaseName;
            // The constructor reads Extra by position: index 1 is the owner and index 2 is the
            // table name. Changing this order would bind the wrong values.
            parser.Extra = new string[] { tableType, ownerName, tableName };
            return new LinkedServerColumnListTrl(parser.Trl, connection);
        }

        public static void Init()
        {
            sql = new Quest.Toad.Db.Sql(typeof(LinkedServerColumnListTrl),
                "LinkedServerColumnList",
                "Gets column list from linked server",
                Quest.Toad.SqlServer.Query.LinkedServers.LinkedServerColumnList, "SqlServer", "8.0");
        }
    }
}
