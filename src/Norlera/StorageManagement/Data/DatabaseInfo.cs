using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    /// <summary>
    /// A database with its files on one disk. IsAdded marks a database that appears on the disk
    /// only through a pending file move, IsRemoved one whose files all move away.
    /// </summary>
    public class DatabaseInfo
    {
        private string _database;
        private List<DiskListRecord> _files = new List<DiskListRecord>();
        private bool _isAdded;
        private bool _isRemoved;

        public string Database
        {
            [DebuggerStepThrough]
            get { return _database; }
            [DebuggerStepThrough]
            set { _database = value; }
        }

        public List<DiskListRecord> Files
        {
            [DebuggerStepThrough]
            get { return _files; }
            [DebuggerStepThrough]
            set { _files = value; }
        }

        public bool IsAdded
        {
            [DebuggerStepThrough]
            get { return _isAdded; }
            [DebuggerStepThrough]
            set { _isAdded = value; }
        }

        public bool IsRemoved
        {
            [DebuggerStepThrough]
            get { return _isRemoved; }
            [DebuggerStepThrough]
            set { _isRemoved = value; }
        }
    }
}
