/*
 * Lists the files recorded in a backup file at a given position, for restoring a database. The
 * locator is the connection's DATABASE locator with RESTOREDATABASESOURCEFILELIST appended. The
 * factory invalidates the cache of each new instance. Each row becomes a
 * RestoreDatabaseFileProperties whose file type comes from a one-letter code.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public class RestoreDatabaseFilesSourceFileListTrl : SqlTrl
    {
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseFilesSourceFileListTrl), "RestoreDatabaseFilesSourceFileList",
                                                  "Load files from source(file)");

        public RestoreDatabaseFilesSourceFileListTrl(String pathFile, int position, String uri, IConnection conn)
            : base(uri, conn)
        {
            var paramPathFile = new SqlParameter("@PathFile", pathFile);
            var paramPosition = new SqlParameter("@Position", position);
            Sql = sqlStatement;
            // The path and position reach the query only as the @PathFile and @Position
            // parameters, not through the locator.
            Parameters = new object[] { paramPathFile, paramPosition};
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFilesSourceFileList, "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.Cache.DBObjectLiveCache(this, data);
        }

        public List<RestoreDatabaseFileProperties> FilesSource
        {
            get
            {
                var resultList = new List<RestoreDatabaseFileProperties>();
                foreach (FastRow ftr in FastTable.Rows)
                {
                    // The physical name is passed in both the second and the third argument.
                    var fileProperties = new RestoreDatabaseFileProperties(
                        DoeUtils.ReadSqlStringField(ftr, "LogicalName"),
                        DoeUtils.ReadSqlStringField(ftr, "PhysicalName"),
                        DoeUtils.ReadSqlStringField(ftr, "PhysicalName"));

                    // L maps to Log, D to Data and F to File. Any other code leaves FileType at
                    // whatever RestoreDatabaseFileProperties starts with.
                    switch (DoeUtils.ReadSqlStringField(ftr, "Type"))
                    {
                        case "L":
                            fileProperties.FileType = EnumDatabaseFileType.Log;
                            break;
                        case "D":
                            fileProperties.FileType = EnumDatabaseFileType.Data;
                            break;
                        case "F":
                            fileProperties.FileType = EnumDatabaseFileType.File;
                            break;
                    }
                    resultList.Add(fileProperties);
                }
                return resultList;
            }
        }

        public static RestoreDatabaseFilesSourceFileListTrl GetRestoreDatabaseFilesSourceFileListTrl(String pathFile, int position, IConnection conn)
        {
            var trlObj = new RestoreDatabaseFilesSourceFileListTrl(pathFile, position, GetRestoreDatabaseFilesSourceFileListTrlLocation(conn), conn);
            // The locator is the same for every path and position, so invalidating it keeps a list
            // cached for another file from being returned.
            trlObj.InvalidateCache();
            return trlObj;
        }

        public static String GetRestoreDatabaseFilesSourceFileListTrlLocation(IConnection conn)
        {
            var parser = TrlHelper.GetParser(conn);
            parser.Type = "DATABASE";
            return parser.Trl + "/" + "RESTOREDATABASESOURCEFILELIST";
        }
    }
}
