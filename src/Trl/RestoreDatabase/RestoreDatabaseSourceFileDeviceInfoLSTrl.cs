using System;
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Exceptions;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase {
  /// <summary>
  /// Reads the header of a backup file written by the LiteSpeed backup tool, for a restore. The
  /// script (the LiteSpeed header query for the file, built by the restore editor) is run as it
  /// is, and each backup set it lists becomes a RestoreDatabaseSourceProperties marked as a
  /// LiteSpeed backup. The location carries the file path, so each file has its own cache entry.
  /// </summary>
  public class RestoreDatabaseSourceFileDeviceInfoLSTrl : SqlTrl {

    private static Sql sqlStatement = new Sql(typeof (RestoreDatabaseSourceFileDeviceInfoLSTrl), "RestoreDatabaseSourceFileInfoLS", "Load data source(file) for LiteSpeed");

    public static void Init() {
      // The query text registered here is replaced by the constructor.
      sqlStatement.Add("SELECT {0} AS resultValue", "SqlServer", "8.0");
    }

    public RestoreDatabaseSourceFileDeviceInfoLSTrl(string script, string uri, IConnection conn) : base(uri, conn) {
      // sqlStatement is static, so this overwrites the query text for every instance, not just
      // this one.
      foreach (var vers in sqlStatement.Versions) {
        vers.Sql = script;
        vers.OriginalSql = script;
      }
      Sql = sqlStatement;
    }

    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    private string backupCorruptedMessage = Global.GetString(typeof(RestoreDatabaseSourceFileDeviceInfoLSTrl), "The backup file is corrupted.");
    public List<RestoreDatabaseSourceProperties> SourseInfo {
      get {
        List<RestoreDatabaseSourceProperties> list = new List<RestoreDatabaseSourceProperties>();
        FastTable fastTable = FastTable;
        RestoreDatabaseSourceProperties source;

        foreach (FastRow row in fastTable.Rows) {
          source = new RestoreDatabaseSourceProperties();
          source.Name = DoeUtils.ReadSqlStringField(row, "BackupName") ?? string.Empty;
          // A backup name containing INCOMPLETE, in any case, aborts the whole list with an
          // exception.
          if (source.Name.ToUpper().Contains("INCOMPLETE")) {
            throw new DatabaseException(backupCorruptedMessage, -1, Connection);
          }

          source.BackupSetGUID = DoeUtils.ReadSqlGuidField(row, "BackupSetGUID");
          // Restore is preselected only when the file holds exactly one backup set.
          source.Restore = fastTable.Rows.Count == 1;
          source.UserName = DoeUtils.ReadSqlStringField(row, "UserName");
          source.ServerName = DoeUtils.ReadSqlStringField(row, "ServerName");
          source.DatabaseName = DoeUtils.ReadSqlStringField(row, "DatabaseName");
          source.Position = DoeUtils.ReadSqlInt32Field(row, "Position");
          // LSNs are too large for Int64, so they are read as decimals.
          source.FirstLSN = RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "FirstLsn");
          source.LastLSN = RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "LastLsn");
          source.ChekPointLSN = RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "CheckpointLsn");
          source.FullLSN = RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "CheckpointLsn");
          source.BackupStartDate = (DateTime)DoeUtils.ReadField(row, "BackupStartDate");
          source.BackupFinishDate = (DateTime)DoeUtils.ReadField(row, "BackupFinishDate");
          source.BackupSize = RestoreDatabaseSourceDatabaseInfoTrl.FormatBackupSize(RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "BackupSize"));
          source.DateExpiration = DoeUtils.ReadSqlStringField(row, "ExpirationDate");
          source.BackupSetDescription = DoeUtils.ReadSqlStringField(row, "BackupDescription");
          // The header gives the numeric backup type, the same codes as the enum.
          source.MediaSourceType = (EnumBackupMediaSourceType)(int)RestoreDatabaseSourceDatabaseInfoTrl.ReadDecimal(row, "BackupType");
          source.FamilyGUID = DoeUtils.ReadSqlGuidField(row, "FamilyGUID");
          source.LiteSpeedBackup = true;
          source.MediaSourceProperties = new List<RestoreDatabaseBackupMediaSourceProperties>();

          list.Add(source);
        }
        return list;
      }
    }

    public static RestoreDatabaseSourceFileDeviceInfoLSTrl GetRestoreDatabaseSourceFileDeviceInfoLSTrl(string script, string path, IConnection conn) {
      RestoreDatabaseSourceFileDeviceInfoLSTrl trl = new RestoreDatabaseSourceFileDeviceInfoLSTrl(script, GetRestoreDatabaseSourceFileDeviceInfoLSTrlLocation(conn, path), conn);
      // Invalidates the cache so every call reads the file again instead of reusing cached rows.
      trl.InvalidateCache();
      return trl;
    }

    public static string GetRestoreDatabaseSourceFileDeviceInfoLSTrlLocation(IConnection conn, string path) {
      TrlParser tp = TrlHelper.GetParser(conn);
      tp.Type = "DATABASE";
      return tp.Trl + "/" + Common.Strings.trlRestoreDatabaseSourceFileDeviceInfoLS + "/" + TrlParser.Encode(path ?? string.Empty);
    }
  }
}
