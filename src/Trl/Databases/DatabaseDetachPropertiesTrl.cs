/*
 * Gathers the values needed before detaching a database: its name, its replication setting,
 * whether it is updatable, and its number of active connections. The database name comes from the
 * locator's schema slot and is bound as @DatabaseName. Init registers query text for SqlServer 8.0
 * and 9.0. Each property reads only the first row and falls back to empty, false or zero when no
 * rows came back.
 */
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    public sealed class DatabaseDetachPropertiesTrl : SqlTrl
    {
        static private Sql sqlStatement = new Sql(typeof(DatabaseDetachPropertiesTrl), 
            "DatabaseDetachProperties", "Loads some properties to detach database");

        public DatabaseDetachPropertiesTrl(string uri, IConnection conn)
			:base(uri, conn)
		{
			this.Sql = sqlStatement;
            this.Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

        static public void Init()
        {
            // Must run before any instance queries, because the shared statement is created
            // without query text.
            sqlStatement.Add(Query.Databases.DatabaseDetachProperties2k, "SqlServer", "8.0");
            sqlStatement.Add(Query.Databases.DatabaseDetachProperties2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public int RowsCount
        {
            get
            {
                return base.FastTable.Rows.Count;
            }
        }

        public string DatabaseName
        {
            get
            {
                string databaseNameValue = string.Empty;
                if (this.RowsCount > 0)
                {
                    databaseNameValue = DoeUtils.ReadSqlStringField(this.FastTable.Rows[0], "Name");
                }
                return databaseNameValue;
            }
        }

        public bool ReplicationOptions
        {
            get
            {
                // Any positive ReplicationOptions value counts as true; zero or a negative value
                // gives false.
                return ((this.RowsCount > 0) && (DoeUtils.ReadSqlInt32Field(this.FastTable.Rows[0], "ReplicationOptions") > 0));
            }
        }

        public bool IsUpdatable
        {
            get
            {
                //readonly property
                return ((this.RowsCount > 0) && (DoeUtils.ReadSqlBooleanField(this.FastTable.Rows[0], "IsUpdateable") == true));
            }
        }

        public int ActiveConnectionsQuantity
        {
            get
            {
                int activeConnectionsQuantity = 0;
                if (this.RowsCount > 0)
                {
                    // Stays 0 when there are no rows, so zero can mean either no connections or no
                    // data.
                    activeConnectionsQuantity = DoeUtils.ReadSqlInt32Field(this.FastTable.Rows[0], "ActiveConnections");
                }
                return activeConnectionsQuantity;
            }
        }

        public static DatabaseDetachPropertiesTrl GetDatabaseDetachPropertiesTrl(DatabaseTrl trl)
        {
            // The concatenation uses the DatabaseTrl's string form; for example, a database
            // locator D becomes D/dbDetachParams.
            DatabaseDetachPropertiesTrl t = new DatabaseDetachPropertiesTrl(trl + "/dbDetachParams", trl.Connection);
            // The cache is invalidated so that values such as the active connection count are
            // loaded fresh instead of coming from an earlier read.
            t.InvalidateCache();
            return t;
        }
    }
}
