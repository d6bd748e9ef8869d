/*
 * Reads per-file storage figures for the databases of a server and converts each row into an
 * AllDatabasesRecord. GetTrlLocator builds a locator with empty schema and object parts and a
 * DATABASECAPACITY extra. GetTrl wraps that locator in a new instance that uses the shared query
 * set by Init. When no real filter is given, CreateAdapter substitutes a fixed filter that hides
 * system databases unless the show-system-objects setting is on. It picks the filter class by
 * server major version, the same split that FilterInfoType uses.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// SqlServer Database Capacity Trl
    /// </summary>
    public sealed class DatabaseCapacityTrl : SSFilteredSqlTrl
    {
        /// <summary>
        /// Assigned only in Init, which must run before any instance is constructed.
        /// </summary>
        private static Sql sqlQuery;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">DATABASE/%/%/DATABASECAPACITY</param>
        /// <param name="conn">A connection</param>
        public DatabaseCapacityTrl(String trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sqlQuery;
        }

        public List<AllDatabasesRecord> GetCapacityList()
        {
            List<AllDatabasesRecord> list = new List<AllDatabasesRecord>();

            // Produces one record per row of the cached table, in row order.
            foreach (FastRow ftr in FastTable.Rows)
            {
                AllDatabasesRecord rec = new AllDatabasesRecord();
                rec.DatabaseName = (string)ftr["DatabaseName"];
                rec.FileType = DoeUtils.ReadIntField(ftr, "FileType", 0);
                rec.LogicalFileName = (string)ftr["LogicalFileName"];
                rec.FileName = (string)ftr["FileName"];
                rec.FilegroupName = (string)ftr["FilegroupName"];

                // Size is read as a long; maxsize (in 8 KB pages) is multiplied as a long too.
                rec.SizeInt = DoeUtils.ReadLongIntField(ftr["Size"], 0);
                rec.Size = DoeUtils.IntToStringWithKB_MB_GB(rec.SizeInt);

                // Worked example: 1280 pages gives 1280 * 8 * 1024 = 10485760 bytes. A missing
                // maxsize cell reads as 0, giving 0 bytes.
                rec.MaxSizeInt = DoeUtils.ReadIntField(ftr, "maxsize", 0) * 8L * 1024;
                // A growth cell that cannot be read yields -2, which SetGrowth receives together
                // with the percent flag.
                int growth = DoeUtils.ReadIntField(ftr, "growth", -2);
                bool isPercentGrowth = DoeUtils.ReadSqlBooleanField(ftr, "is_percent_growth");
                rec.SetGrowth(growth, isPercentGrowth);

                list.Add(rec);
            }

            return list;
        }

        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // if we are using filter info at all, do not touch it
            // otherwise check to see if we should show system objects
            if (filterInfo == null || filterInfo.Unfiltered)
            {
                if (!SqlServerSettings.Instance.ShowSystemObjects)
                {
                    SimpleFilterInfo sysFilter = null;
                    // Major version 9 or later uses the 2005 filter class, and anything earlier
                    // uses the 2K class.
                    if (Connection.Version.Major >= 9)
                    {
                        sysFilter = new Database2005FilterInfo();
                    }
                    else
                    {
                        sysFilter = new Database2KFilterInfo();
                    }

                    sysFilter.ShowSystemObjects = false;

                    sysFilter.CriteriaType = FilterCriteriaType.OuterTable;
                    // The system-object filter is applied as outer-table criteria and wrapped in a
                    // FixedFilterInfo before it reaches the base adapter.
                    filterInfo = new FixedFilterInfo(sysFilter);
                }
            }

            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        public override Type FilterInfoType
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    return typeof(Database2005FilterInfo);
                }
                else
                {
                    return typeof(Database2KFilterInfo);
                }
            }
        }

        protected override string FilterString
        {
            get
            {
                return "WHERE";
            }
        }

        /// <summary>
        /// Init
        /// </summary>
        public static void Init()
        {
            sqlQuery = new Sql(typeof(DatabaseCapacityTrl), "DatabaseCapacityTrl", "Database storage", SqlServer.Query.Databases.DatabaseCapacity2005, "SqlServer", "9.0");
        }

        public static string GetTrlLocator(IConnection iconnection)
        {
            // Starts from the connection's type locator. The extras are an empty entry followed by
            // DATABASECAPACITY, so the capacity marker sits at extra index 1.
            string loc = new TrlParser(iconnection.TypeTrl)
            {
                Type = "DATABASE",
                Schema = String.Empty,
                DatabaseObject = String.Empty,
                Extra = new String[] { String.Empty, "DATABASECAPACITY" }
            }.Trl;
            return loc;
        }

        public static DatabaseCapacityTrl GetTrl(IConnection iconnection)
        {
            string loc = GetTrlLocator(iconnection);
            // Creates a fresh instance on each call, with nothing kept between calls.
            DatabaseCapacityTrl dct = new DatabaseCapacityTrl(loc, iconnection);
            return dct;
        }
    }
}
