/*
 * Loads the secondary data and log files that belong to a database, given the path of its primary
 * file, and presents them as DatabaseChildFilesProperties. GetDatabaseChildFilesTrl appends
 * DBNDFFILES to the database locator, builds the instance and invalidates its cache. Init
 * registers two query texts on the shared Sql object, one for SqlServer "8.0" and one for "9.0".
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Databases.DatabaseAttachAndDetach;


namespace Quest.Toad.SqlServer.Trl.Databases
{
    public sealed class DatabaseChildFilesTrl : SqlTrl
    {
        #region Data members

        /// <summary>
        /// Created with only a name and a description. Its query texts are added later by Init.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(DatabaseChildFilesTrl), "DatabaseNdfFiles",
                                                      "Load ndf files.");

        private IConnection _connection;

        /// <summary>
        /// The folder part of the primary file path, including the trailing backslash. It is handed
        /// to every child file entry.
        /// </summary>
        private string _primaryDatabaseFilePath = String.Empty;

        #endregion

        public DatabaseChildFilesTrl(String uri, String prFileName, IConnection conn)
            : base(uri, conn)
        {
            _connection = conn;
            Sql = sqlStatement;
            Parameters = new object[] { new SqlParameter("@FileName", prFileName) };
            // Keeps everything up to and including the last backslash, so C:\Data\db.mdf gives
            // C:\Data\. With no backslash, LastIndexOf returns -1 and the result is empty. A null
            // prFileName fails here.
            _primaryDatabaseFilePath = prFileName.Substring(0, prFileName.LastIndexOf("\\") + 1);
        }

        public static void Init()
        {
            sqlStatement.Add(Query.Databases.DatabaseChildFiles2k, "SqlServer", "8.0");
            sqlStatement.Add(Query.Databases.DatabaseChildFiles, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.Cache.DBObjectLiveCache(this, data);
        }

        #region Properties
        public List<DatabaseChildFilesProperties> ChildFiles
        {
            get
            {
                // The list capacity is preset to the row count. Each row yields one entry:
                // IsDataFile chooses Data or Log, and the fourth argument is always an empty
                // string.
                var childFileList = new List<DatabaseChildFilesProperties>(FastTable.Rows.Count);
                if (FastTable.Rows.Count > 0)
                {
                    foreach (FastRow ftr in FastTable.Rows)
                    {
                        childFileList.Add(new DatabaseChildFilesProperties(
                                      DoeUtils.ReadSqlStringField(ftr, "FileName"),
                                      DoeUtils.ReadSqlStringField(ftr, "OriginalPath"),
                                      DoeUtils.ReadSqlBooleanField(ftr, "IsDataFile") ? EnumDatabaseFileType.Data : EnumDatabaseFileType.Log,
                                      String.Empty,
                                      DoeUtils.ReadSqlInt32Field(ftr, "FileID"),
                                      DoeUtils.ReadSqlInt32Field(ftr, "FileOriginal"),
                                      DoeUtils.ReadSqlInt32Field(ftr, "FileOnTarget"),
                                      _primaryDatabaseFilePath,
                                      _connection));
                    }

                }
                return childFileList;
            }
        }
        #endregion

        #region Class functions
        /// <summary>
        /// Get the trl listing the secondary files of a database
        /// </summary>
        /// <param name="trl">the TRL of the database</param>
        /// <param name="prFileName">the path of the primary database file</param>
        public static DatabaseChildFilesTrl GetDatabaseChildFilesTrl(ITrl trl, string prFileName)
        {
            DatabaseChildFilesTrl databaseChildFilesTrl = new DatabaseChildFilesTrl(trl.Parser + "/" + "DBNDFFILES", prFileName, trl.Connection);
            // Invalidated right after construction so that an earlier cached result under the same
            // locator, possibly for another primary file, is not reused.
            databaseChildFilesTrl.InvalidateCache();
            return databaseChildFilesTrl;
        }
        #endregion

    }
}
