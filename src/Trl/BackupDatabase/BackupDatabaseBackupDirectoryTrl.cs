/*
 * Reads the server's backup directory through a versioned SQL statement and exposes it as a
 * string. The statement starts out with no query text, and Init adds the SqlServer 8.0 query.
 * Results are wrapped in a live cache object.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.BackupDatabase
{
    public sealed class BackupDatabaseBackupDirectoryTrl : SqlTrl
    {
       static private Sql sqlStatement = new Sql(typeof(BackupDatabaseBackupDirectoryTrl), 
            "DatabaseBackupDirecory", " Load backup directory for SQL Server");

        public BackupDatabaseBackupDirectoryTrl(string uri, IConnection conn)
			:base(uri, conn)
		{
            this.Sql = sqlStatement;
		}

        static public void Init()
        {
            // Must run before any instance queries, because the constructor only assigns this
            // shared statement.
            sqlStatement.Add(Query.BackupDatabase.BackupDatabaseBackupDirecory, "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public string BackupDirecory
        {
            get 
            {
                string result = string.Empty;
                // Only the first row is read, and an empty result gives string.Empty rather than
                // an exception.
                if (FastTable.Rows.Count != 0)
                {
                    result = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "BackupDirectory");
                }
                return result; 
            }
        }
    }
}
