/*
 * Runs a caller-supplied script that lists the backup sets in a backup source, and turns each
 * result row into a RestoreDatabaseSourceProperties object. Init registers a format text for
 * version 8.0; the constructor then overwrites the text of every registered version with the given
 * script. The factory places the instance under a database-level path and clears its cache.
 * SourseInfo maps the rows, stopping with an error when a backup name marks the set as incomplete.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Doe;
using Quest.Toad.Util;
using Quest.FastData;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Exceptions;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase {
  public class RestoreDatabaseSourceFileDeviceInfoTrl : SqlTrl {

    private static Sql sqlStatement = new Sql(typeof (RestoreDatabaseSourceFileDeviceInfoTrl), "RestoreDatabaseSourceFileInfo", "Load data source(file)");

    public static void Init() {
      sqlStatement.Add("SELECT {0} AS resultValue", "SqlServer", "8.0");
    }

    private string _patch = string.Empty;
    public RestoreDatabaseSourceFileDeviceInfoTrl(string script, string uri, IConnection conn) : base(uri, conn) {
      // Because sqlStatement is static, this sets the text used by every instance, not just this
      // one; both Sql and OriginalSql receive the script.
      foreach (var vers in sqlStatement.Versions) {
        vers.Sql = script;
        vers.OriginalSql = script;
      }
      Sql = sqlStatement;
    }

    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    /// <summary>
    /// Localized once per instance and used as the exception text for an incomplete backup.
    /// </summary>
    private string backupCorruptedMessage = Global.GetString(typeof(RestoreDatabaseSourceFileDeviceInfoTrl), "The backup file is corrupted.");
    public List<RestoreDatabaseSourceProperties> SourseInfo {
      get {
        List<RestoreDatabaseSourceProperties> list = new List<RestoreDatabaseSourceProperties>();
        FastTable fastTable = FastTable;
        RestoreDatabaseSourceProperties p;

        foreach (FastRow r in fastTable.Rows) {
          p = new RestoreDatabaseSourceProperties();
          p.Name = DoeUtils.ReadSqlStringField(r, "BackupName");
          // The check ignores case: any backup name containing INCOMPLETE aborts the whole read
          // with a DatabaseException, so no partial list is returned.
          if (p.Name.ToUpper().Contains("INCOMPLETE")) {
            throw new DatabaseException(backupCorruptedMessage, -1, Connection);
          }

          p.BackupSetGUID = DoeUtils.ReadSqlGuidField(r, "BackupSetGUID");
          // Only a source holding a single set is marked for restore; with two or more rows every
          // entry starts unmarked.
          p.Restore = fastTable.Rows.Count == 1;
          p.UserName = DoeUtils.ReadSqlStringField(r, "UserName");
          p.ServerName = DoeUtils.ReadSqlStringField(r, "ServerName");
          p.DatabaseName = DoeUtils.ReadSqlStringField(r, "DatabaseName");
          p.Position = DoeUtils.ReadSqlInt32Field(r, "Position");
          // LSN columns are read as text and parsed with decimal.Parse under the current culture,
          // so they must hold numeric text.
          p.FirstLSN = decimal.Parse(DoeUtils.ReadSqlStringField(r, "FirstLsn"));
          p.LastLSN = decimal.Parse(DoeUtils.ReadSqlStringField(r, "LastLsn"));
          p.ChekPointLSN = decimal.Parse(DoeUtils.ReadSqlStringField(r, "CheckpointLsn"));
          p.FullLSN = decimal.Parse(DoeUtils.ReadSqlStringField(r, "CheckpointLsn"));
          p.BackupStartDate = (DateTime)DoeUtils.ReadField(r, "BackupStartDate");
          p.BackupFinishDate = (DateTime)DoeUtils.ReadField(r, "BackupFinishDate");
          // Bytes are shown as megabytes rounded to one decimal, then the localized unit: 1572864
          // bytes gives 1.5, and 5242880 gives 5.
          p.BackupSize = String.Format("{0} {1}", Math.Round(Convert.ToDouble(DoeUtils.ReadSqlStringField(r, "BackupSize")) / 1024.0 / 1024.0, 1), Global.GetString(typeof(RestoreDatabaseSourceFileDeviceInfoTrl), "MB"));
          p.DateExpiration = DoeUtils.ReadSqlStringField(r, "ExpirationDate");
          p.BackupSetDescription = DoeUtils.ReadSqlStringField(r, "BackupDescription");
          // The numeric BackupType text is cast directly to the enum; a number outside its members
          // is kept as a bare value.
          p.MediaSourceType = (EnumBackupMediaSourceType)int.Parse(DoeUtils.ReadSqlStringField(r, "BackupType"));
          p.FamilyGUID = DoeUtils.ReadSqlGuidField(r, "FamilyGUID");
          // Each entry starts with an empty, non-null media list.
          p.MediaSourceProperties = new List<RestoreDatabaseBackupMediaSourceProperties>();

          list.Add(p);
        }
        return list;
      }
    }

    public static RestoreDatabaseSourceFileDeviceInfoTrl GetRestoreDatabaseSourceFileInfoTrl(string script, IConnection conn) {
      RestoreDatabaseSourceFileDeviceInfoTrl rdsfitrl = new RestoreDatabaseSourceFileDeviceInfoTrl(script, GetRestoreDatabaseSourceFileInfoTrlLocation(conn), conn);
      // The location is the same for every script on a connection, so the cache is cleared for the
      // new script to run on the next read.
      rdsfitrl.InvalidateCache();
      return rdsfitrl;
    }

    public static string GetRestoreDatabaseSourceFileInfoTrlLocation(IConnection conn) {
      TrlParser tp = TrlHelper.GetParser(conn);
      tp.Type = "DATABASE";
      return tp.Trl + "/RESTOREDATABASESOURCEFILEDEVICEINFO";
    }
  }
}
