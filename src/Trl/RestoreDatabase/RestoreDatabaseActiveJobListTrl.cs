/*
 * Loads the active job for a database being restored by running the "RestoreDatabaseActiveJobList"
 * query with the database name bound as @DatabaseName. Init must add the query text before any
 * instance runs. EncapsulateData wraps the results in a DBObjectLiveCache, and GetActiveJobList
 * turns the loaded table into a list of job IDs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.FastData;

using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    // Class that provide access to MS SQL Server database restore active job list
    public class RestoreDatabaseActiveJobListTrl : SqlTrl
    {
        #region Static Sql statement

        /// <summary>
        /// Shared by every instance; it holds no query text until Init adds it.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseActiveJobListTrl),
            "RestoreDatabaseActiveJobList",
            "Load info active Jobs");

        #endregion

        #region Constructor And Static Methods

        public RestoreDatabaseActiveJobListTrl(string nameDatabase, string uri, IConnection conn)
            : base(uri, conn)
        {
            SqlParameter parSourceDataBaseName = new SqlParameter("@DatabaseName", nameDatabase);

            this.Sql = sqlStatement;
            this.Parameters = new object[] { parSourceDataBaseName };
        }

        /// <summary>
        /// Adds the query under the "SqlServer" platform with "8.0"; call this once before any
        /// instance loads data.
        /// </summary>
        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseActiveJobList2005,
                "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        #endregion

        #region ActiveJobList

        /// <summary>
        /// Reads only the first row's JobID, so the list holds one ID when rows exist and is empty
        /// otherwise; for example, rows with JobIDs 7 and 9 give [7].
        /// </summary>
        public List<int> GetActiveJobList
        {
            get
            {
                List<int> lst = new List<int>();

                if (FastTable.Rows.Count > 0)
                    lst.Add(DoeUtils.ReadSqlInt32Field(FastTable.Rows[0], "JobID"));

                return lst;
            }
        }

        #endregion

    }
}
