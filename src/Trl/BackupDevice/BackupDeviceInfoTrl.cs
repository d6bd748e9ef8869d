/*
 * Lists tape backup devices. The same tape-device query is registered for SQL Server 8.0 and 9.0.
 * TapeDevice returns the "Tape Device Name" column of each result row as strings.
 */
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.BackupDevice
{
    sealed class BackupDeviceInfoTrl : SqlTrl
    {
        private static Sql sqlStatement = new Sql(typeof(BackupDeviceInfoTrl), "DescribeBackupDevice", "Describe backup device");

        public BackupDeviceInfoTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;
        }

        public static void Init()
        {
            sqlStatement.Add(Query.BackupDevice.TapeBackupDevice, "SqlServer", "8.0");
            sqlStatement.Add(Query.BackupDevice.TapeBackupDevice, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Returns an empty list when there are no rows. Otherwise it has one entry per row, in row
        /// order.
        /// </summary>
        public List<string> TapeDevice
        {
            get
            {
                List<string> listTapeDevice = new List<string>();
                if (FastTable.Rows.Count > 0)
                {
                    foreach (Quest.FastData.FastRow r in FastTable.Rows)
                    {
                        listTapeDevice.Add(DoeUtils.ReadSqlStringField(r, "Tape Device Name"));
                    }
                }
                return listTapeDevice;
            }
        }

        /// <summary>
        /// Appends "/BACKUPDEVICE" to the given location and returns a new instance on that
        /// connection.
        /// </summary>
        public static BackupDeviceInfoTrl GetTapeBackuprDeviceListTrl(string uri, IConnection connection)
        {
            return new BackupDeviceInfoTrl(uri + "/BACKUPDEVICE", connection);    
        }
    } // BackupDeviceInfoTrl
}
