using System;
using System.IO;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Container for TableTrl cached data
    /// </summary>
    [Serializable]
    public sealed class TableTrlData
    {
        /// <summary>
        /// Stores the connection type so the cached data records which server kind it came from.
        /// </summary>
        public TableTrlData(IConnection connection)
        {
            this.type = connection.Type;
        }

        /// <summary>
        /// Set once from the connection; nothing here exposes or changes it.
        /// </summary>
        private String type;

        private bool isSystemTable;
        /// <summary>
        /// Returns if the this Table is a System Table
        /// </summary>
        public bool IsSystemTable
        {
            get { return isSystemTable; }
            set { isSystemTable = value; }
        }

        private bool isFileTable;
        /// <summary>
        /// Returns if the this Table is a File Table
        /// </summary>
        public bool IsFileTable
        {
            get { return isFileTable; }
            set { isFileTable = value; }
        }

        private bool isPartitionedTable;
        /// <summary>
        /// Returns is this is a partitioned table
        /// </summary>
        public bool IsPartitionedTable
        {
            get { return isPartitionedTable; }
            set { isPartitionedTable = value; }
        }
    }


}
