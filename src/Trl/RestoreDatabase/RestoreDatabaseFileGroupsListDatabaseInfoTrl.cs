using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.RestoreDatabase;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    /// <summary>
    /// Lists, from the server's backup history, the file and filegroup backup sets of one
    /// database (with the full and log backups they are restored with), each as a
    /// RestoreDatabaseSourceProperties, for a file and filegroup restore; only backups finished no
    /// later than a given time.
    /// </summary>
    public sealed class RestoreDatabaseFileGroupsListDatabaseInfoTrl : SqlTrl
    {
        #region Static Sql statement

        /// <summary>
        /// The query text is added in Init; this statement has nothing to run until Init is called.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseFileGroupsListDatabaseInfoTrl),
            "RestoreDatabaseFileGroupsListDatabaseInfo",
            "Load file and filegroup backup sets of a database from the backup history");

        #endregion

        #region Constructor And Static Methods

        /// <param name="databaseName">The database whose backups are listed.</param>
        /// <param name="maxFinishDate">Backups that finished later are left out.</param>
        /// <param name="includeCopyOnly">Whether copy-only backups are listed too.</param>
        public RestoreDatabaseFileGroupsListDatabaseInfoTrl(string databaseName, DateTime maxFinishDate, bool includeCopyOnly, string uri, IConnection conn)
            : base(uri, conn)
        {
            this.Sql = sqlStatement;
            this.Parameters = new object[]
                {
                    new SqlParameter("@DatabaseName", databaseName),
                    new SqlParameter("@MaxFinishDate", RestoreDatabaseSourceDatabaseInfoTrl.ToSqlDateTime(maxFinishDate)),
                    new SqlParameter("@IncludeCopyOnly", includeCopyOnly)
                };
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFileGroupsListDatabaseInfo, "SqlServer", "8.0");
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
                return RestoreDatabaseSourceDatabaseInfoTrl.ReadSources(FastTable);
            }
        }

        #endregion

        #region TRL Static methods

        public static RestoreDatabaseFileGroupsListDatabaseInfoTrl GetRestoreDatabaseFileGroupsListDatabaseInfoTrl(
            string databaseName, DateTime maxFinishDate, bool includeCopyOnly, IConnection conn)
        {
            RestoreDatabaseFileGroupsListDatabaseInfoTrl instance = new RestoreDatabaseFileGroupsListDatabaseInfoTrl(
                databaseName, maxFinishDate, includeCopyOnly, GetRestoreDatabaseFileGroupsListDatabaseInfoTrlLocation(conn), conn);

            // The location does not carry the arguments, so any cached result is dropped and the
            // history is read again.
            instance.InvalidateCache();

            return instance;
        }

        public static string GetRestoreDatabaseFileGroupsListDatabaseInfoTrlLocation(IConnection conn)
        {
            TrlParser parser = TrlHelper.GetParser(conn);

            parser.Type = "DATABASE";

            return parser.Trl + "/RESTOREDATABASEFILEGROUPSLISTDATABASEINFO";
        }

        #endregion
    }
}
