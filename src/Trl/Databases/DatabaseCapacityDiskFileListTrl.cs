/*
 * Runs a query that lists database files with their size and I/O stall statistics, and turns each
 * result row into a DiskListRecord. Init builds the static Sql holding the query for SqlServer and
 * SqlAzure. GetTrl builds the location string from the connection's type TRL and creates an
 * instance. The constructor copies m_sql, so Init has to run before GetTrl for an instance to
 * carry the query. GetFileList then reads the rows in FastTable.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Trl;
using System.Data.SqlTypes;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    public class DatabaseCapacityDiskFileListTrl : SSSqlTrl
    {
        /// <summary>
        /// Shared by every instance and set only by Init.
        /// </summary>
        private static Sql m_sql;

        private DatabaseCapacityDiskFileListTrl(string location, IConnection connection)
            : base(location, connection)
        {
            base.Sql = m_sql;
        }

        private static string GetTrlLocation(IConnection connection)
        {
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "DATABASECAPACITYDISKFILELIST";
            return parser.Trl;
        }

        public List<DiskListRecord> GetFileList()
        {
            List<DiskListRecord> fileList = new List<DiskListRecord>();
            DiskListRecord fileSummary;
            Int64 intFileSize;
            foreach (FastRow row in FastTable.Rows)
            {
                fileSummary = new DiskListRecord();
                // These three string columns are cast directly and have no fallback, unlike the
                // numeric fields read below through DoeUtils.
                fileSummary.DatabaseName = (string)row["Database"];
                fileSummary.FilePath = (string)row["physical_name"];
                fileSummary.LogicalFileName = (string)row["LogicalFileName"];
                fileSummary.FileType = DoeUtils.ReadIntField(row, "type", 0);
                intFileSize = DoeUtils.ReadLongIntField(row["size"], 0);
                // The size value is multiplied by 1024, so a stored size of 8 becomes 8192 in
                // SizeInt.
                fileSummary.SizeInt = intFileSize * 1024;
                fileSummary.IoStallReadMs = DoeUtils.ReadIntField(row, "io_stall_read_ms", 0);
                fileSummary.NumOfReads = DoeUtils.ReadIntField(row, "num_of_reads", 0);
                fileSummary.IoStallWriteMs = DoeUtils.ReadIntField(row, "io_stall_write_ms", 0);
                fileSummary.NumOfWrites = DoeUtils.ReadIntField(row, "num_of_writes", 0);
                fileSummary.IoStalls = DoeUtils.ReadIntField(row, "io_stalls", 0);
                fileSummary.TotalIo = DoeUtils.ReadIntField(row, "total_io", 0);
                // A SQL NULL average becomes 0 rather than reaching Value, which cannot be read on
                // a null SqlDecimal; the same pattern applies to the write and overall averages.
                fileSummary.AvgReadStallMs = (((SqlDecimal)row["avg_read_stall_ms"]).IsNull) ? 0 : ((SqlDecimal)row["avg_read_stall_ms"]).Value;
                fileSummary.AvgWriteStallMs = (((SqlDecimal)row["avg_write_stall_ms"]).IsNull) ? 0 : ((SqlDecimal)row["avg_write_stall_ms"]).Value;
                fileSummary.AvgIoStallMs = (((SqlDecimal)row["avg_io_stall_ms"]).IsNull) ? 0 : ((SqlDecimal)row["avg_io_stall_ms"]).Value;
                fileList.Add(fileSummary);
            }

            return fileList;
        }

        public static DatabaseCapacityDiskFileListTrl GetTrl(IConnection connection)
        {
            return new DatabaseCapacityDiskFileListTrl(GetTrlLocation(connection), connection);
        }

        public static void Init()
        {
            // Registers one query text under the "SqlServer" key and the "9.0" version string.
            m_sql = new Sql(typeof(DatabaseCapacityDiskFileListTrl), "DatabaseCapacityDiskFileListTrl", "List of files",
                Query.Databases.DatabaseCapacityDiskListFiles, "SqlServer", "9.0");
            // Adds the same query text for "SqlAzure", so both platforms run an identical
            // statement.
            m_sql.Add(Query.Databases.DatabaseCapacityDiskListFiles, "SqlAzure", "9.0");
        }
    }
}
