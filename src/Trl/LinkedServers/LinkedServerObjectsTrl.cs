/*
 * Lists the objects of one type in a linked-server database. GetLinkedServerTablesTrl stores the
 * server in Schema and the database in DatabaseObject. It stores the enum name as the only Extra
 * entry of a LINKEDSERVEROBJECTS TRL. The constructor turns these into three parameters for the
 * static query that Init sets.
 */
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    public class LinkedServerObjectsTrl : SSFilteredSqlTrl
    {
        private static Quest.Toad.Db.Sql sql;

        private LinkedServerObjectsTrl(string trl, IConnection connection) : base(trl, connection)
        {
            base.Sql = sql;
            SqlParameter pServer = new SqlParameter("@LinkedServerName", Parser.Schema);
            // Unlike the column list, an empty database name is passed as is and not mapped to
            // DBNull.
            SqlParameter pDatabase = new SqlParameter("@DatabaseName", Parser.DatabaseObject);
            SqlParameter pType = new SqlParameter("@TableType", Parser.Extra[0]);
            Parameters = new SqlParameter[] { pServer, pDatabase, pType };
        }

        public static LinkedServerObjectsTrl GetLinkedServerTablesTrl(string serverName, string databaseName, LinkedServerTableTypes tableType, IConnection connection)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "LINKEDSERVEROBJECTS";
            parser.Schema = serverName;
            parser.DatabaseObject = databaseName;
            // ToString yields the member name, not its number. For example, SYSTEM_TABLE sends the
            // text "SYSTEM_TABLE" as @TableType.
            parser.Extra = new string[] { tableType.ToString() };
            return new LinkedServerObjectsTrl(parser.Trl, connection);
        }

        public static void Init()
        {
            sql = new Quest.Toad.Db.Sql(typeof(LinkedServerObjectsTrl),
                "LinkedServerObjects",
                "Gets object list from linked server",
                Quest.Toad.SqlServer.Query.LinkedServers.LinkedServerObjectList, "SqlServer", "8.0");
        }

        public enum LinkedServerTableTypes
        {
            NONE = 0,
            ALIAS = 1,
            GLOBAL_TEMPORARY = 2,
            LOCAL_TEMPORARY = 3,
            SYNONYM = 4,
            SYSTEM_TABLE = 5,
            SYSTEM_VIEW = 6,
            TABLE = 7,
            VIEW = 8,
        }
    }
}
