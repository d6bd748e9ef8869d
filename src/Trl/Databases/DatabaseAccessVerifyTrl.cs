/*
 * Checks what the current login may see in a given database by running a verification query and
 * reading its first row. Each static helper builds a new instance through GetTrl, reads its
 * FastTable, and returns false if anything throws. VerifyAccess compares the CurrentDatabase
 * column with the requested name. The two permission helpers read the VIEWDATABASESTATE and
 * VIEWSERVERSTATE columns only when the query returns them.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    // This class is used to insure that user as enough rights to see 
    // some elements of the database
    // Return can look like :
    // Success + DB name => user has enough rights
    // Success + Master => user is not allowed to see database dependent elements
    // An Exception => user has no rights to see 

    public sealed class DatabaseAccessVerifyTrl : SSSqlTrl
    {
        static private Sql databaseAccessVerifySql;

        public DatabaseAccessVerifyTrl(string trl, IConnection conn)
            :base(trl, conn)
		{
            this.Sql = databaseAccessVerifySql;
			SqlParameter sp = new SqlParameter("@DatabaseName", Parser.Schema);
            // The Azure query text takes no parameters, so the database name parameter is left out
            // for Azure connections.
            if(Utils.IsAzure(this.Connection))
            {
                this.Parameters = new object[0];
            }
            else 
            {
                this.Parameters = new object[] { sp };
            }
		}

        protected override void OnQueryDone(object sender, FastTable fastTable)
        {
            base.OnQueryDone(sender, fastTable);
        }

		public static void Init()
		{
		    // Registers query text for SqlServer 8.0 and 9.0 and for SqlAzure 10.25. It must run
		    // before construction, since the constructor copies this static field.
		    databaseAccessVerifySql = 
                new Sql(typeof(DatabaseAccessVerifyTrl), "DatabaseAccessVerifyTrl", "Verify Database Access", Query.Databases.DatabaseAccessVerify2K, "SqlServer", "8.0");
			databaseAccessVerifySql.Add(Query.Databases.DatabaseAccessVerify2005, "SqlServer", "9.0");
            databaseAccessVerifySql.Add(Query.Databases.AzureDatabaseAccessVerify1_0, "SqlAzure", "10.25");
		}

        public static string GetTrlLocation(IConnection iconnection, string databaseName)
        {
            // The suffix is appended after the parser's output; for database Sales, the result is
            // the Sales database locator followed by /DATABASEACCESSVERIFYTRL.
            return new TrlParser(iconnection.TypeTrl) { Type = "DATABASE", Schema = databaseName }.Trl + "/DATABASEACCESSVERIFYTRL";
        }

        public static DatabaseAccessVerifyTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocation = GetTrlLocation(iconnection, databaseName);
            DatabaseAccessVerifyTrl t = new DatabaseAccessVerifyTrl(trlLocation, iconnection);
            return t;
        }

        public static bool VerifyAccess(IConnection iconnection, string databaseName)
        {
            bool C = false;
            try
            {
                DatabaseAccessVerifyTrl temp = GetTrl(iconnection, databaseName);
                // An empty result makes Rows[0] throw, and the catch turns that into false.
                string CurrentDatabase = ((FastTable)temp.FastTable).Rows[0]["CurrentDatabase"].ToString();
                // The comparison ignores case, so "sales" matches "Sales". A result such as master
                // for a requested Sales returns false.
                if (String.Compare(CurrentDatabase, databaseName, true) == 0)
                {
                    C = true;
                }
            }
            catch
            {
            }
            return C;
        }

        public static bool HasViewDatabaseState(IConnection iconnection, string databaseName)
        {
            bool viewDatabaseState = false;
            try
            {
            DatabaseAccessVerifyTrl temp = GetTrl(iconnection, databaseName);
                // When the column is absent, the result stays false instead of raising an error.
                if (temp.FastTable.Columns.Contains("VIEWDATABASESTATE"))
                {
                    viewDatabaseState = DoeUtils.ReadSqlBooleanField(temp.FastTable.Rows[0], "VIEWDATABASESTATE");
                }
            }
            catch
            {
            }
            return viewDatabaseState;
        }

        public static bool HasViewServerState(IConnection iconnection, string databaseName)
        {
            bool viewServerState = false;
            try
            {
            DatabaseAccessVerifyTrl temp = GetTrl(iconnection, databaseName);

            // Same rule as the database-state check: a missing VIEWSERVERSTATE column yields
            // false.
            if (temp.FastTable.Columns.Contains("VIEWSERVERSTATE"))
            {
                viewServerState = DoeUtils.ReadSqlBooleanField(temp.FastTable.Rows[0], "VIEWSERVERSTATE");
            }
            }
            catch
            {
            }
            return viewServerState;
        }



    }

}
