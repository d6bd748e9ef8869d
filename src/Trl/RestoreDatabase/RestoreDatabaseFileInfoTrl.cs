/*
 * Reads header information from a backup file for a restore dialog. Init attaches the query text
 * to the shared statement for server version 8.0, and each instance binds the file path as its
 * only parameter. The factory builds the instance under a database-level path and clears its cache
 * so the file is read anew. The getters format fields of the first result row and return empty
 * text, zero or DateTime.MinValue when no row came back.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase {
  public class RestoreDatabaseFileInfoTrl: SqlTrl {

    /// <summary>
    /// Created at type load with no query text; Init adds the version 8.0 query.
    /// </summary>
    private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseFileInfoTrl), "RestoreDatabaseFileInfo", "Load info source(file)");

    public static void Init() {
      sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFileInfo, "SqlServer", "8.0");
    }
    public RestoreDatabaseFileInfoTrl(string pathFile, string uri, IConnection conn): base(uri, conn) {
      SqlParameter namePatch = new SqlParameter("@PathFile", pathFile);

      Sql = sqlStatement;
      this.Parameters = new object[] { namePatch };
    }

    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    public string MediaSequence {
      get {
        string mediaSqw = string.Empty;
        // Example: family number 1 and media number 2 give "Family 1, Media 2", with both words
        // localized.
        if (FastTable.Rows.Count > 0) {
          mediaSqw = string.Format("{0} {1}, {2} {3}", Global.GetString(typeof(RestoreDatabaseFileInfoTrl), "Family"), DoeUtils.ReadSqlStringField(FastTable.Rows[0], "FamilySequenceNumber"), Global.GetString(typeof(RestoreDatabaseFileInfoTrl), "Media"), DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaSequenceNumber"));
        }
        return mediaSqw;
      }
    }

    public string NameMedia {
      get {
        string nameMedia = string.Empty;
        if (FastTable.Rows.Count > 0) {
          nameMedia = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaName");
        }
        return nameMedia;
      }
    }

    public string MediaDescription {
      get {
        string mediaDescription= string.Empty;
        if (FastTable.Rows.Count > 0) {
          mediaDescription = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaDescription");
        }
        return mediaDescription;
      }
    }

    public DateTime Created {
      get {
        DateTime date = DateTime.MinValue;
        if (FastTable.Rows.Count > 0) {
          // The value is cast to DateTime, so MediaDate must hold a date.
          date = (DateTime)DoeUtils.ReadField(FastTable.Rows[0], "MediaDate");
        }
        return date;
      }
    }

    public int MediaFamilyCount {
      get {
        int count = 0;
        if (FastTable.Rows.Count > 0) {
          count = DoeUtils.ReadSqlInt32Field(FastTable.Rows[0], "FamilyCount");
        }
        return count;
      }
    }

    public static RestoreDatabaseFileInfoTrl GetRestoreDatabaseFileInfoTrl(string pathFile, IConnection conn) {
      RestoreDatabaseFileInfoTrl rdfitrl = new RestoreDatabaseFileInfoTrl(pathFile, GetRestoreDatabaseFileInfoTrlLocation(conn), conn);
      // The path depends only on the connection, so every backup file shares it; clearing the
      // cache makes the next read run the query for this file instead of reusing stored data.
      rdfitrl.InvalidateCache();
      return rdfitrl;
    }

    public static string GetRestoreDatabaseFileInfoTrlLocation(IConnection conn) {
      TrlParser tp = TrlHelper.GetParser(conn);
      tp.Type = "DATABASE";
      // The location is built from the connection's parser with its type set to DATABASE, plus a
      // fixed suffix.
      return tp.Trl + "/RESTOREDATABASEFILEINFO";
    }
  }
}
