using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    /// <summary>
    /// Lists, from the server's backup history, the backup sets of one database that can be
    /// restored, each as a RestoreDatabaseSourceProperties: the full, differential and log backups
    /// finished no later than a given time.
    /// </summary>
    public sealed class RestoreDatabaseSourceDatabaseInfoTrl : SqlTrl
    {
        #region Static Sql statement

        /// <summary>
        /// The query text is added in Init; this statement has nothing to run until Init is called.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseSourceDatabaseInfoTrl),
            "RestoreDatabaseSourceDatabaseInfo",
            "Load backup sets of a database from the backup history");

        #endregion

        #region Constructor And Static Methods

        /// <param name="databaseName">The database whose backups are listed.</param>
        /// <param name="maxFinishDate">Backups that finished later are left out.</param>
        /// <param name="includeCopyOnly">Whether copy-only backups are listed too.</param>
        public RestoreDatabaseSourceDatabaseInfoTrl(string databaseName, DateTime maxFinishDate, bool includeCopyOnly, string uri, IConnection conn)
            : base(uri, conn)
        {
            this.Sql = sqlStatement;
            this.Parameters = new object[]
                {
                    new SqlParameter("@DatabaseName", databaseName),
                    new SqlParameter("@MaxFinishDate", ToSqlDateTime(maxFinishDate)),
                    new SqlParameter("@IncludeCopyOnly", includeCopyOnly)
                };
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseSourceDatabaseInfo2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseSourceDatabaseInfo2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion

        #region ListSources

        public List<RestoreDatabaseSourceProperties> ListSources
        {
            get
            {
                return ReadSources(FastTable);
            }
        }

        /// <summary>
        /// Builds one RestoreDatabaseSourceProperties per row of a backup history query.
        /// </summary>
        internal static List<RestoreDatabaseSourceProperties> ReadSources(FastTable fastTable)
        {
            List<RestoreDatabaseSourceProperties> list = new List<RestoreDatabaseSourceProperties>();
            if (fastTable == null || fastTable.Columns.Count == 0)
                return list;

            foreach (FastRow row in fastTable.Rows)
            {
                RestoreDatabaseSourceProperties source = new RestoreDatabaseSourceProperties();
                source.Name = DoeUtils.ReadSqlStringField(row, "BackupName") ?? string.Empty;
                source.BackupSetGUID = DoeUtils.ReadSqlGuidField(row, "BackupSetGUID");
                // Every set of the history is offered for restore.
                source.Restore = true;
                source.UserName = DoeUtils.ReadSqlStringField(row, "UserName");
                source.ServerName = DoeUtils.ReadSqlStringField(row, "ServerName");
                source.DatabaseName = DoeUtils.ReadSqlStringField(row, "DatabaseName");
                source.Position = DoeUtils.ReadSqlInt32Field(row, "Position");
                source.FirstLSN = ReadDecimal(row, "FirstLsn");
                source.LastLSN = ReadDecimal(row, "LastLsn");
                source.ChekPointLSN = ReadDecimal(row, "CheckpointLsn");
                source.FullLSN = ReadDecimal(row, "DatabaseBackupLsn");
                source.BackupStartDate = (DateTime)DoeUtils.ReadField(row, "BackupStartDate");
                source.BackupFinishDate = (DateTime)DoeUtils.ReadField(row, "BackupFinishDate");
                source.BackupSize = FormatBackupSize(ReadDecimal(row, "BackupSize"));
                source.DateExpiration = DoeUtils.ReadSqlStringField(row, "ExpirationDate");
                source.BackupSetDescription = DoeUtils.ReadSqlStringField(row, "BackupDescription");
                // The history keeps the backup type as a letter (D, I, L, F, G, P, Q), the names
                // of the enum members.
                string backupType = (DoeUtils.ReadSqlStringField(row, "BackupType") ?? string.Empty).Trim();
                source.MediaSourceType = Enum.IsDefined(typeof(EnumBackupMediaSourceType), backupType)
                    ? (EnumBackupMediaSourceType)Enum.Parse(typeof(EnumBackupMediaSourceType), backupType)
                    : EnumBackupMediaSourceType.NULL;
                source.FamilyGUID = DoeUtils.ReadSqlGuidField(row, "FamilyGUID");
                source.MediaSetID = DoeUtils.ReadSqlInt32Field(row, "MediaSetID");
                source.BackupID = DoeUtils.ReadSqlInt32Field(row, "BackupID");
                source.MediaSourceProperties = new List<RestoreDatabaseBackupMediaSourceProperties>();

                list.Add(source);
            }
            return list;
        }

        /// <summary>
        /// A number column as decimal: LSNs and sizes are too large for Int64. Accepts the
        /// numeric types and text.
        /// </summary>
        internal static decimal ReadDecimal(FastRow row, string column)
        {
            object value = DoeUtils.ReadField(row, column);
            if (value == null || value is DBNull)
                return 0;
            if (value is INullable && ((INullable)value).IsNull)
                return 0;
            if (value is SqlDecimal)
                return ((SqlDecimal)value).Value;
            if (value is SqlInt64)
                return ((SqlInt64)value).Value;
            if (value is SqlInt32)
                return ((SqlInt32)value).Value;
            if (value is SqlInt16)
                return ((SqlInt16)value).Value;
            if (value is SqlByte)
                return ((SqlByte)value).Value;
            if (value is SqlString)
                return decimal.Parse(((SqlString)value).Value, CultureInfo.InvariantCulture);
            if (value is string)
                return decimal.Parse((string)value, CultureInfo.InvariantCulture);
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Bytes shown as megabytes with one decimal place. For example, 1572864 bytes gives
        /// "1.5 MB".
        /// </summary>
        internal static string FormatBackupSize(decimal bytes)
        {
            return String.Format("{0} {1}", Math.Round((double)bytes / 1024.0 / 1024.0, 1), Global.GetString(typeof(RestoreDatabaseSourceDatabaseInfoTrl), "MB"));
        }

        /// <summary>
        /// DateTime.MaxValue is beyond the server's datetime range, so the latest value it holds
        /// is passed instead.
        /// </summary>
        internal static DateTime ToSqlDateTime(DateTime value)
        {
            if (value > SqlDateTime.MaxValue.Value)
                return SqlDateTime.MaxValue.Value;
            if (value < SqlDateTime.MinValue.Value)
                return SqlDateTime.MinValue.Value;
            return value;
        }

        #endregion

        #region TRL Static methods

        public static RestoreDatabaseSourceDatabaseInfoTrl GetRestoreDatabaseSourceDatabaseInfoTrl(
            string databaseName, DateTime maxFinishDate, bool includeCopyOnly, IConnection conn)
        {
            RestoreDatabaseSourceDatabaseInfoTrl instance = new RestoreDatabaseSourceDatabaseInfoTrl(
                databaseName, maxFinishDate, includeCopyOnly, GetRestoreDatabaseSourceDatabaseInfoTrlLocation(conn), conn);

            // The location does not carry the arguments, so any cached result is dropped and the
            // history is read again.
            instance.InvalidateCache();

            return instance;
        }

        public static string GetRestoreDatabaseSourceDatabaseInfoTrlLocation(IConnection conn)
        {
            TrlParser parser = TrlHelper.GetParser(conn);

            parser.Type = "DATABASE";

            return parser.Trl + "/RESTOREDATABASESOURCEDATABASEINFO";
        }

        #endregion
    }
}
