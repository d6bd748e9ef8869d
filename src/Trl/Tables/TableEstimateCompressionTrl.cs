/*
 * Runs a compression estimate for one table and maps each result row to a
 * TrlEstimateCompressionRecord. Init builds the statement with a single query text for "SqlServer"
 * 10.0, and it must run before any instance is constructed because the constructor copies the
 * static field. GetTrl forms the locator from the table locator plus "/ESTIMATECOMPRESSION" and
 * creates the instance with the SqlClient connection type. The Estimation property rebuilds its
 * list from the rows on each access.
 */
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

using Quest.Toad.Util;

using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Provides support for TRLs for Tables.
    /// </summary>
    internal sealed class TableEstimateCompressionTrl : SqlTrl
    {
        public TableEstimateCompressionTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Sql = estimateCompressionSql;
            // Database, table name and owner come from the parsed locator, so Extra must have at
            // least two segments.
            Parameters = new object[] {new SqlParameter("@DatabaseName", Parser.Schema),
                                        new SqlParameter("@Name", Parser.DatabaseObject),
                                        new SqlParameter("@Owner", Parser.Extra[1])  };
        }

        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        private static Sql estimateCompressionSql;

        public static void Init()
        {
            // Unlike the other loaders, this statement is created inside Init, with its only query
            // text passed directly to the constructor.
            estimateCompressionSql = new Sql(typeof(TableEstimateCompressionTrl), "EstimateStorageSize", "Estimate storage size", Query.Tables.TableEstimateCompression2008, "SqlServer", "10.0");
        }

        /// <summary>
        /// Get locator for table compression estimate
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="database"></param>
        /// <param name="owner"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public static string GetTrlLocation(IConnection connection, string database, string owner, string objectName)
        {
            return TableTrl.GetTableTrlLocation(connection, database, owner, objectName) + "/ESTIMATECOMPRESSION";
        }

        /// <summary>
        /// Gets table compression estimate
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="database"></param>
        /// <param name="owner"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public static TableEstimateCompressionTrl GetTrl(IConnection connection, string database, string owner, string objectName)
        {
            var trl = GetTrlLocation(connection, database, owner, objectName);
            // ConnectionType is set through the object initializer right after construction.
            return new TableEstimateCompressionTrl(trl, connection) { ConnectionType = ConnectionType.SqlClient };
        }

        public List<TrlEstimateCompressionRecord> Estimation
        {
            get
            {
                var ret = new List<TrlEstimateCompressionRecord>();
                foreach (FastRow row in FastTable.Rows)
                {
                    var record = new TrlEstimateCompressionRecord();
                    // index_name is cast directly to string, unlike the other columns, which are
                    // read through helpers that take defaults.
                    record.IndexName = (string)row["index_name"];
                    // The partition number falls back to 1, and each size falls back to 0.
                    record.PartitionNumber = DoeUtils.ReadIntField(row, "partition_number", 1); 
                    record.CurrentSize = DoeUtils.ReadLongIntField(row["current_size"], 0); 
                    record.EstimatedSize = DoeUtils.ReadLongIntField(row["estimated_size"], 0); 
                    record.CurrentSizeSample = DoeUtils.ReadLongIntField(row["curret_size_sample"], 0); 
                    record.EstimatedSizeSample = DoeUtils.ReadLongIntField(row["estimated_size_sample"], 0);
                    // Maps the numeric code: 1 gives Row, 2 gives Page, and any other value,
                    // including the default 0, gives None. For example, a row with
                    // compression_type 2 becomes Page.
                    var type = DoeUtils.ReadIntField(row, "compression_type", 0);
                    if(type==1)
                    {
                        record.CompressionType= EnumCompression.Row;
                    } else
                        if(type==2)
                        {
                            record.CompressionType = EnumCompression.Page;
                        }
                        else
                        {
                            record.CompressionType = EnumCompression.None;
                        }
                    ret.Add(record);
                }
                return ret;
            }
        }
    }
}
