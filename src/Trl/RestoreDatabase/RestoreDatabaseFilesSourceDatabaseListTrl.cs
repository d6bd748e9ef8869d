/*
 * Loads the files recorded in one backup so a restore can show their logical names, physical names
 * and file types. The constructor binds the backup ID as @BackupID to the shared
 * "RestoreDatabaseFilesSourceDataBaseList" query, which Init must add first. The static factory
 * builds the location from the connection alone, invalidates the new instance's cache and returns
 * it. FilesSource then maps the loaded rows into RestoreDatabaseFileProperties objects.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.FastData;
using Quest.Toad.Filter;

using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    // Class that provide access to the list of database files in a backup to restore from
    public sealed class RestoreDatabaseFilesSourceDatabaseListTrl : SqlTrl
    {
        #region Static Sql statement

        /// <summary>
        /// Shared by every instance regardless of backup ID; the ID only enters through each
        /// instance's Parameters.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseFilesSourceDatabaseListTrl),
            "RestoreDatabaseFilesSourceDataBaseList",
            "Load list files for source from carrent backup");

        #endregion

        #region Constructor And Static Methods

        public RestoreDatabaseFilesSourceDatabaseListTrl(int backupID, string uri, IConnection conn)
            : base(uri, conn)
        {
            SqlParameter parSourceDataBaseName = new SqlParameter("@BackupID", backupID);

            this.Sql = sqlStatement;
            this.Parameters = new object[] { parSourceDataBaseName };
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFilesSourceDatabaseList,
                "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion

        #region FilesSource

        /// <summary>
        /// Gives one entry per row, in row order. The PhysicalName column fills both the second and
        /// third constructor arguments, and FileType is cast directly to EnumDatabaseFileType.
        /// </summary>
        public List<RestoreDatabaseFileProperties> FilesSource
        {
            get
            {
                List<RestoreDatabaseFileProperties> lst = new List<RestoreDatabaseFileProperties>();

                foreach (FastRow row in FastTable.Rows)
                {
                    lst.Add(new RestoreDatabaseFileProperties(
                        DoeUtils.ReadSqlStringField(row, "LogicalName"),
                        DoeUtils.ReadSqlStringField(row, "PhysicalName"),
                        DoeUtils.ReadSqlStringField(row, "PhysicalName"),
                        (EnumDatabaseFileType)DoeUtils.ReadSqlInt32Field(row, "FileType")
                    ));
                }

                return lst;
            }
        }

        #endregion

        #region TRL Static methods

        /// <summary>
        /// The location does not include backupID, so the cache is invalidated before returning,
        /// making the next read load the rows for this backup.
        /// </summary>
        public static RestoreDatabaseFilesSourceDatabaseListTrl GetRestoreDatabaseFilesSourceDatabaseListTrl(
            int backupID, IConnection conn)
        {
            RestoreDatabaseFilesSourceDatabaseListTrl instance = new RestoreDatabaseFilesSourceDatabaseListTrl(
                backupID, GetRestoreDatabaseFilesSourceDatabaseListTrlLocation(conn), conn);

            instance.InvalidateCache();

            return instance;
        }

        /// <summary>
        /// Uses the connection's TRL with Type set to DATABASE and appends a fixed suffix, so every
        /// backup on one connection gets the same location.
        /// </summary>
        public static string GetRestoreDatabaseFilesSourceDatabaseListTrlLocation(IConnection conn)
        {
            TrlParser parser = TrlHelper.GetParser(conn);

            parser.Type = "DATABASE";

            return parser.Trl + "/RESTOREDATABASEFILESSOURCEDATABASELIST";
        }

        #endregion
    }
}
