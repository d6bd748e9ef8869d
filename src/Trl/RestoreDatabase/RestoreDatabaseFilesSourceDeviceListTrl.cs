/*
 * Reads the list of files held on a named device at a given position, for a database restore. The
 * constructor binds @DeviceName and @Position to the static query, which gets its text only when
 * Init adds the SQL Server 8.0 version. The factory places the instance at the connection's
 * DATABASE location plus a fixed suffix and invalidates its cache. FilesSource then turns each
 * returned row into a RestoreDatabaseFileProperties.
 */
using System.Collections.Generic;
using Quest.FastData;
using System.Data.SqlClient;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase {
    public class RestoreDatabaseFilesSourceDeviceListTrl : SqlTrl {
        /// <summary>
        /// Created with only a name and a description; Init supplies the query text.
        /// </summary>
        private static Sql sqlStatement
                                        = new Sql(typeof(RestoreDatabaseFilesSourceDeviceListTrl),
                                                  "RestoreDatabaseFilesSourceDeviceList",
                                                  "Load files from source(device)");

        public RestoreDatabaseFilesSourceDeviceListTrl(string deviceName, int position, string uri, IConnection conn)
            : base(uri, conn) {
            SqlParameter prDeviceName = new SqlParameter("@DeviceName", deviceName);
            SqlParameter prPosition = new SqlParameter("@Position", position);

            Sql = sqlStatement;
            Parameters = new object[] { prDeviceName, prPosition };
        }

        public static void Init() {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFilesSourceDeviceList, "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data) {
            return new DBObjectLiveCache(this, data);
        }

        public List<RestoreDatabaseFileProperties> FilesSource {
            get {
                List<RestoreDatabaseFileProperties> list = new List<RestoreDatabaseFileProperties>();

                foreach (FastRow row in FastTable.Rows) {

                    // PhysicalName fills both the second and the third constructor argument.
                    RestoreDatabaseFileProperties fileProperties = new RestoreDatabaseFileProperties(
                                                    DoeUtils.ReadSqlStringField(row, "LogicalName"),
                                                    DoeUtils.ReadSqlStringField(row, "PhysicalName"),
                                                    DoeUtils.ReadSqlStringField(row, "PhysicalName"));
                    // Maps the one-letter Type code: D to Data, L to Log and F to File. A null or
                    // any other value matches no case and leaves FileType as the constructor set
                    // it.
                    switch (DoeUtils.ReadSqlStringField(row, "Type")) {
                        case "D":
                            fileProperties.FileType = EnumDatabaseFileType.Data;
                            break;
                        case "L":
                            fileProperties.FileType = EnumDatabaseFileType.Log;
                            break;
                        case "F":
                            fileProperties.FileType = EnumDatabaseFileType.File;
                            break;
                    }
                    list.Add(fileProperties);
                }

                return list;
            }
        }

        /// <summary>
        /// Every device and position maps to the same location, so the new instance's cache is
        /// invalidated before the instance is returned.
        /// </summary>
        public static RestoreDatabaseFilesSourceDeviceListTrl GetRestoreDatabaseFilesSourceDeviceListTrl(string deviceName, int position, IConnection conn) {
            RestoreDatabaseFilesSourceDeviceListTrl fTrl = new
                RestoreDatabaseFilesSourceDeviceListTrl(deviceName, position, GetRestoreDatabaseFilesSourceDeviceListTrlLocation(conn), conn);
            ((CachedTrl)fTrl).InvalidateCache();
            return fTrl;
        }

        public static string GetRestoreDatabaseFilesSourceDeviceListTrlLocation(IConnection conn) {
            TrlParser parser = TrlHelper.GetParser(conn);
            parser.Type = "DATABASE";

            // Example: a DATABASE-typed trl T becomes T/RESTOREDATABASEFILESSOURCEDEVICELIST.
            return parser.Trl + "/" + "RESTOREDATABASEFILESSOURCEDEVICELIST";
        }
    }
}
