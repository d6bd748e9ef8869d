/*
 * Lists the backup devices for one database and maps each result row into a
 * RestoreDatabaseBackupMediaDeviceProperties. The database name arrives as its own argument and is
 * bound as @DatabaseName. The uri only identifies the object for the base class. Init registers
 * two query texts on the shared statement, one for server version 8.0 and one for 9.0, and must
 * run before the query executes.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.BackupDatabase;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.BackupDatabase {
    public sealed class BackupDatabaseBackupDevicesListTrl : SqlTrl {
        static Sql sqlStatement = new Sql(typeof(BackupDatabaseBackupDevicesListTrl), "BackupDatabaseBackupDevicesList",
            "Load list backup devices for current database");

        /// <summary>
        /// The database name is bound straight from the argument and is not parsed out of the uri.
        /// </summary>
        public BackupDatabaseBackupDevicesListTrl(string databaseName, string uri, IConnection conn) : base(uri, conn) {
            SqlParameter parameterName = new SqlParameter("@DatabaseName", databaseName);

            base.Sql = sqlStatement;
            this.Parameters = new object[] { parameterName };
        }

        public static void Init() {
            sqlStatement.Add(Query.BackupDatabase.BackupDatabaseBackupDevicesList2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.BackupDatabase.BackupDatabaseBackupDevicesList2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data) {
            return new DBObjectLiveCache(this, data);
        }

        public List<RestoreDatabaseBackupMediaDeviceProperties> ListDevices {
            get {
                // A new list is built on each read, so the caller may change it without touching
                // the loaded rows.
                List<RestoreDatabaseBackupMediaDeviceProperties> result = new List<RestoreDatabaseBackupMediaDeviceProperties>();

                foreach (FastData.FastRow row in FastTable.Rows) {
                    // The integer column is cast directly to the enum, so a number with no
                    // matching member gives an unnamed enum value rather than an error.
                    result.Add(new RestoreDatabaseBackupMediaDeviceProperties(
                                DoeUtils.ReadSqlStringField(row, "LogicalDeviceName"),
                                DoeUtils.ReadSqlStringField(row, "PathFile"),
                                (Toad.SqlServer.Doe.Common.Enums.EnumBackupDeviceType)(int)DoeUtils.ReadSqlInt32Field(row, "BackupDeviceType")));
                }
                return result;
            }
        }

    }
}
