/*
 * Gets per-object storage statistics for one database and maps each result row to an ObjectRecord.
 * Init creates the shared Sql, with the 2005 query for SQL Server 9.0 and the 2008 query for 10.0.
 * It must run before any constructor, because the constructor reads that field. GetTrlLocator puts
 * the database name into the Schema part of a TRL. The constructor reads the name back from
 * Parser.Schema to bind @DatabaseName. GetTrl combines the two steps.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    public sealed class DatabaseCapacityObjectListTrl : SSSqlTrl
    {
        /// <summary>
        /// Stays null until Init assigns it.
        /// </summary>
        private static Sql sqlQuery;

        #region Init()
        public static void Init()
        {
            sqlQuery = new Sql(typeof(DatabaseCapacityObjectListTrl), "DatabaseCapacityObjectListTrl", "Database storage object list", Query.Databases.DatabaseCapacityObjectList2005, "SqlServer", "9.0");
            sqlQuery.Add(Query.Databases.DatabaseCapacityObjectList2008, "SqlServer", "10.0");
        }
        #endregion

        #region .ctor()
        public DatabaseCapacityObjectListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sqlQuery;
            // The database name comes from the parsed TRL's Schema, which GetTrlLocator fills in.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
        }
        #endregion

        #region StorageManagementObjectRecordList
        /// <summary>
        /// Builds a new list on each read, with one record per row. The name and type columns are
        /// cast straight to string. The numeric columns go through DoeUtils converters that fall
        /// back to 0.
        /// </summary>
        public List<ObjectRecord> StorageManagementObjectRecordList
        {
            get
            {
                List<ObjectRecord> res = new List<ObjectRecord>();
                foreach (FastRow r in FastTable.Rows)
                {
                    ObjectRecord o = new ObjectRecord();
                    o.IndexName = (string)r["IndexName"];
                    o.SchemaName = (string)r["SchemaName"];
                    o.ObjectName = (string)r["ObjectName"];
                    o.Xtype = (string)r["ObjectType"];
                    o.GroupName = (string)r["FileGroup"];

                    o.RecordCount = DoeUtils.ConvertToInt64(r["RecordCount"], 0L);
                    o.AvgPageSpaceUsed = DoeUtils.ConvertToFloat(r["AvgPageSpaceUsedInPercent"], 0);
                    o.MinRecordSize = DoeUtils.ConvertToInt64(r["MinRecordSizeInBytes"], 0L);
                    o.MaxRecordSize = DoeUtils.ConvertToInt64(r["MaxRecordSizeInBytes"], 0L);
                    o.AvgRecordSize = DoeUtils.ConvertToFloat(r["AvgRecordSizeInBytes"], 0);
                    o.PageCount = DoeUtils.ConvertToInt64(r["PageCount"], 0L);

                    o.SpatialType = DoeUtils.ConvertToInt(r["SpatialType"], 0);
                    o.IndexType = DoeUtils.ConvertToInt(r["IndexType"], 0);
                    o.DataspaceType = (string)r["DataspaceType"];
                    o.CompressedPageCount = DoeUtils.ConvertToInt64(r["CompressedPageCount"], 0L);

                    res.Add(o);
                }
                return res;
            }
        }
        #endregion

        #region GetTrlLocator()
        /// <summary>
        /// Creates trl uri string.
        /// </summary>
        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            // Type names the statistics query, Schema holds the database, and DatabaseObject is
            // left empty.
            string trl = new TrlParser(iconnection.TypeTrl) { Type = "DATABASECAPACITYOBJECTLIST", Schema = databaseName, DatabaseObject = string.Empty }.Trl;
            return trl;
        }
        #endregion

        #region GetTrl()
        public static DatabaseCapacityObjectListTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trl = GetTrlLocator(iconnection, databaseName);

            DatabaseCapacityObjectListTrl db = new DatabaseCapacityObjectListTrl(trl, iconnection);
            return db;
        }
        #endregion

    } // DatabaseCapacityObjectListTrl
}
