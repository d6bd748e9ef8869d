using System;
using System.Diagnostics;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    /// <summary>
    /// One database file's row in the all databases list. A database's root row is a record of its
    /// own with FileType -1, no file names and the summed size of its files.
    /// </summary>
    public class AllDatabasesRecord
    {
        private string _databaseName;
        private int _fileType;
        private string _logicalFileName;
        private string _fileName;
        private string _filegroupName;
        private long _sizeInt;
        private string _size;
        private long _maxSizeInt;
        private string _growth = string.Empty;
        private int _countFiles;

        #region public properties

        public string DatabaseName
        {
            [DebuggerStepThrough]
            get { return _databaseName; }
            [DebuggerStepThrough]
            set { _databaseName = value; }
        }

        /// <summary>
        /// 0 data, 1 log, 2 filestream, 4 full-text; -1 for a database's root row.
        /// </summary>
        public int FileType
        {
            [DebuggerStepThrough]
            get { return _fileType; }
            [DebuggerStepThrough]
            set { _fileType = value; }
        }

        public string LogicalFileName
        {
            [DebuggerStepThrough]
            get { return _logicalFileName; }
            [DebuggerStepThrough]
            set { _logicalFileName = value; }
        }

        public string FileName
        {
            [DebuggerStepThrough]
            get { return _fileName; }
            [DebuggerStepThrough]
            set { _fileName = value; }
        }

        public string FilegroupName
        {
            [DebuggerStepThrough]
            get { return _filegroupName; }
            [DebuggerStepThrough]
            set { _filegroupName = value; }
        }

        /// <summary>
        /// Size in bytes.
        /// </summary>
        public long SizeInt
        {
            [DebuggerStepThrough]
            get { return _sizeInt; }
            [DebuggerStepThrough]
            set { _sizeInt = value; }
        }

        /// <summary>
        /// Size as shown, e.g. "12 MB".
        /// </summary>
        public string Size
        {
            [DebuggerStepThrough]
            get { return _size; }
            [DebuggerStepThrough]
            set { _size = value; }
        }

        /// <summary>
        /// Maximum size in bytes; 0 means the file doesn't grow, a negative value that it grows
        /// without limit.
        /// </summary>
        public long MaxSizeInt
        {
            [DebuggerStepThrough]
            get { return _maxSizeInt; }
            [DebuggerStepThrough]
            set { _maxSizeInt = value; }
        }

        /// <summary>
        /// Growth as shown, e.g. "10 %" or "1 MB"; empty when unknown.
        /// </summary>
        public string Growth
        {
            [DebuggerStepThrough]
            get { return _growth; }
        }

        /// <summary>
        /// Number of files of the database; set on a root row only.
        /// </summary>
        public int CountFiles
        {
            [DebuggerStepThrough]
            get { return _countFiles; }
            [DebuggerStepThrough]
            set { _countFiles = value; }
        }

        public int FileTypeImageIndex
        {
            get { return StorageManagementUtils.GetImageIndexForFileType(_fileType); }
        }

        /// <summary>
        /// The tree's name column: the database on a root row, the logical file name on a file row.
        /// </summary>
        public string DatabaseNameBrowsable
        {
            get { return IsDatabaseRow ? _databaseName : _logicalFileName; }
        }

        public string FileTypeStringBrowsable
        {
            get { return IsDatabaseRow ? string.Empty : StorageManagementUtils.GetStringFileType(_fileType); }
        }

        public string FilegroupNameBrowsable
        {
            get { return IsDatabaseRow ? string.Empty : _filegroupName; }
        }

        public string FileNameBrowsable
        {
            get { return IsDatabaseRow ? string.Empty : _fileName; }
        }

        #endregion

        private bool IsDatabaseRow
        {
            get { return _fileType < 0; }
        }

        /// <summary>
        /// Sets the growth from the catalog's growth value: a percentage when isPercentGrowth,
        /// otherwise a number of 8 KB pages. 0 means no growth; a negative value (missing) leaves
        /// the growth empty.
        /// </summary>
        public void SetGrowth(int growth, bool isPercentGrowth)
        {
            if (growth < 0)
            {
                _growth = string.Empty;
            }
            else if (growth == 0)
            {
                _growth = Util.Global.GetString(typeof(AllDatabasesRecord), "None");
            }
            else if (isPercentGrowth)
            {
                _growth = string.Format("{0} %", growth);
            }
            else
            {
                _growth = DoeUtils.IntToStringWithKB_MB_GB((long)growth * 8 * 1024);
            }
        }
    }
}
