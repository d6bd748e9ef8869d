/*
 * Loads the backup devices of one backup media set and turns them into restore source entries. The
 * constructor binds the media ID as @MediaID, and Init gives the shared statement its query text
 * for "8.0". Results are wrapped in a DBObjectLiveCache. BackupMediaSources reads the logical and
 * physical device names from each row and maps the numeric BackupDeviceType to a device kind.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public class RestoreDatabaseBackupMediaListTrl : SqlTrl
    {
        /// <summary>
        /// Created when the type loads, without query text. Init adds the text, so the object is
        /// never null but holds no query until Init runs.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseBackupMediaListTrl), "RestoreDatabaseBackupMediaList", " Load lis backup media for current source");

        public RestoreDatabaseBackupMediaListTrl(int mediaId, string uri, IConnection conn)
            : base(uri, conn)
        {
            var paramMediaId = new SqlParameter("@MediaID", mediaId);

            Sql = sqlStatement;
            // The location string does not include the media ID, so this parameter is the only
            // thing that tells instances for different media apart.
            Parameters = new object[] { paramMediaId };
        }

        #region Init
        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseBackupMediaList, "SqlServer", "8.0");
        }
        #endregion Init

        #region Overrides
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion Overrides

        #region Properties
        /// <summary>
        /// Gets a list build from trl
        /// </summary>
        public List<RestoreDatabaseBackupMediaSourceProperties> BackupMediaSources
        {
            get
            {
                // Rebuilt from FastTable on each read.
                var backupMediaSources = new List<RestoreDatabaseBackupMediaSourceProperties>();
                foreach (FastRow row in FastTable.Rows)
                {
                    var backupMediaSource = new RestoreDatabaseBackupMediaSourceProperties();

                    backupMediaSource.Name = DoeUtils.ReadSqlStringField(row, "LogicalDeviceName");
                    backupMediaSource.Path = DoeUtils.ReadSqlStringField(row, "PhysicalDeviceName");
                    // Codes 102, 2/105/106, 5 and 6 map to BackupDevice, File, Tape and Pipe. Code
                    // 7 sets only the boolean backup flag. Codes 3, 4, 103, 104 and any other code
                    // keep the defaults of a new properties object.
                    switch (DoeUtils.ReadSqlInt32Field(row, "BackupDeviceType"))
                    {
                        case 102:
                            backupMediaSource.DeviceType = EnumDeviceType.BackupDevice;
                            break;

                        case 2:
                        case 105:
                        case 106:
                            backupMediaSource.DeviceType = EnumDeviceType.File;
                            break;

                        case 5:
                            backupMediaSource.DeviceType = EnumDeviceType.Tape;
                            break;

                        case 6:
                            backupMediaSource.DeviceType = EnumDeviceType.Pipe;
                            break;
                        case 7:
                            // DeviceType is not set for this code, so it keeps its default.
                            backupMediaSource.LiteSpeedBackup = true;
                            break;

                        case 3:
                        case 4:
                        case 103:
                        case 104:
                        default:
                            break;
                    }
                    backupMediaSources.Add(backupMediaSource);
                }

                return backupMediaSources;
            }
        }
        #endregion Properties

        #region GetTrl
        /// <summary>
        /// Gets trl directly using underlying parser
        /// </summary>
        /// <param name="conn">Active connection object</param>
        /// <returns>the RestoreDatabaseBackupMediaListTrl.</returns>
        public static RestoreDatabaseBackupMediaListTrl GetRestoreDatabaseBackupMediaListTrl(int mediaId, IConnection conn)
        {
            var trl = new RestoreDatabaseBackupMediaListTrl(mediaId, GetRestoreDatabaseBackupMediaListTrlLocation(conn), conn);
            // Every media ID shares the same location, so the cache is invalidated right after
            // construction instead of serving data kept for that location.
            trl.InvalidateCache();

            return trl;
        }

        public static string GetRestoreDatabaseBackupMediaListTrlLocation(IConnection conn)
        {
            var trlParser = TrlHelper.GetParser(conn);
            trlParser.Type = "DATABASE";

            // The fixed suffix is appended to a DATABASE-type trl built from the connection's
            // parser.
            return trlParser.Trl + "/RESTOREDATABASEBACKUPMEDIALIST";
        }
        #endregion GetTrl
    }
}
