using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    /// <summary>
    /// Provides all attached files info to LiteSpeed backup
    /// </summary>
    public class RestoreDatabaseSourceAttachedFilesTrl : SqlTrl
    {
        /// <summary>
        /// Construct a RestoreDatabaseSourceAttachedFilesTrl and attach it to a server.
        /// </summary>
        /// <param name="backupFilePath">LS Backup source file path</param>
        /// <param name="uri"></param>
        /// <param name="conn"></param>
        public RestoreDatabaseSourceAttachedFilesTrl(string backupFilePath, string uri, IConnection conn) : base(uri, conn)
        {
            // The backup file path is passed as a parameter, not taken from the TRL location, so
            // two different files share the same location.
            SqlParameter backupFile = new SqlParameter("@FilePath", backupFilePath);
            Sql = sqlStatement;
            Parameters = new object[] { backupFile };
        }

        #region init
        /// <summary>
        /// Only one statement is registered, at 8.0, and it serves every server version.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseSourceAttachedFilesTrl), "RestoreDatabaseSourceAttachedFiles",
                "Load attached files for LiteSpeed backup source");

        /// <summary>
        /// Init
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseSourceAttachedFiles, "SqlServer", "8.0");
        }
        #endregion

        /// <summary>
        /// Return all attached files info
        /// </summary>
        public List<RestoreDatabaseAttachedFileProperties> AttachedFiles
        {
            get
            {
                List<RestoreDatabaseAttachedFileProperties> results = new List<RestoreDatabaseAttachedFileProperties>();
                // Iterates FastTable directly instead of its Rows, as the other classes do.
                foreach (FastRow row in FastTable)
                {
                    results.Add(new RestoreDatabaseAttachedFileProperties(row));
                }

                return results;
            }
        }

        /// <summary>
        /// Encapsulated data in the kernel.
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Encapsulated data</returns>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Return RestoreDatabaseSourceAttachedFilesTrl
        /// </summary>
        /// <param name="backupFilePath">LS Backup source file path</param>
        /// <param name="conn">Connection object</param>
        /// <returns>RestoreDatabaseSourceAttachedFilesTrl</returns>
        public static RestoreDatabaseSourceAttachedFilesTrl GetRestoreDatabaseSourceAttachedFilesTrl(string backupFilePath, IConnection conn)
        {
            // The cache is invalidated because the location does not include the file path;
            // without this a previous file's results could be returned.
            RestoreDatabaseSourceAttachedFilesTrl result = new RestoreDatabaseSourceAttachedFilesTrl(backupFilePath, GetRestoreDatabaseSourceAttachedFilesTrlLocation(conn), conn);
            result.InvalidateCache();
            return result;
        }

        /// <summary>
        /// Return RestoreDatabaseSourceAttachedFilesTrl
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <returns>RestoreDatabaseSourceAttachedFilesTrl</returns>
        public static string GetRestoreDatabaseSourceAttachedFilesTrlLocation(IConnection conn)
        {
            TrlParser result = TrlHelper.GetParser(conn);
            // The location is built at database-type level, with a fixed suffix appended.
            result.Type = "DATABASE";
            return result.Trl + "/RESTOREDATABASEATTACHEDFILESINFO";
        }
    }
}
