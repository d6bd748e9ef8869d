/*
 * Builds a query object that loads the schedule list for one full-text catalog job. It binds the
 * database name from the parsed location and the job's name as parameters. The static factory
 * builds the location by appending a fixed segment to the parent catalog object's string form and
 * reuses its connection. It then invalidates the cache, so a later read cannot return rows stored
 * under that location earlier. Init must run before any instance is built, because the constructor
 * assigns the shared statement whose version-specific query texts Init registers.
 */
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    sealed internal class FullTextCatalogScheduleListTrl : SqlTrl
    {
        private EnumPopulationType _populationType;
        private FullTextCatalogJobProperties _currentJob;

        #region === Constructors and Page Methods ===
        

        public FullTextCatalogScheduleListTrl(string uri, IConnection conn, EnumPopulationType populationType, FullTextCatalogJobProperties job)
            : base(uri, conn)
        {
            // The database name comes from the schema part of the parsed location.
            SqlParameter parameter1 = new SqlParameter("@DatabaseName", Parser.Schema);
            // The job's Name fills @ValueName, so job must not be null when the constructor runs.
            SqlParameter parameter2 = new SqlParameter("@ValueName", job.Name);
            _populationType = populationType;
            _currentJob = job;
            Sql = sqlStatement;
            Parameters = new[] { parameter1, parameter2 };
        }
        #endregion === Constructors and Page Methods ===

        #region === statics ===

        private static Sql sqlStatement = new Sql(typeof(FullTextCatalogScheduleListTrl), "FullTextCatalogScheduleInfoTrl", "Load List schedule.");

        public static void Init()
        {
            // Two texts are registered on one statement, keyed by server type and version 8.0 or
            // 9.0.
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogSchedulesListTrl2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.FullTextCatalogs.FullTextCatalogSchedulesListTrl2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            // Results are wrapped in a list cache rather than a single-object cache.
            return new SqlServerListCache(this, data);
        }

        public static FullTextCatalogScheduleListTrl GetFullTextCatalogScheduleListTrl(FullTextCatalogTrl trl, 
            EnumPopulationType type, FullTextCatalogJobProperties job)
        {
            FullTextCatalogScheduleListTrl result =
                new FullTextCatalogScheduleListTrl(trl + "/FULLTEXTCATALOGSHEDULESLIST",
                                                    trl.Connection,
                                                    type,
                                                    job);
            result.InvalidateCache();
            return result;
        }
        #endregion === statics ===
    }
}
