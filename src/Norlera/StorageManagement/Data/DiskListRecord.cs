/*
 * Holds one database file's location, size and I/O stall statistics as a serializable, mutable
 * row. Raw values are set through plain properties, while FileTypeImageIndex,
 * FileTypeStringBrowsable, Size and Volume compute display values from those fields on every read,
 * using StorageManagementUtils, DoeUtils and System.IO.Path. Added and Removed are flags kept for
 * callers, and nothing in this class reads them. A record can be copied with Clone, moved to
 * another directory with SetNewFilePath, and compared with Equals by logical file name and
 * database name.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    [Serializable]
    public class DiskListRecord : ICloneable, IEquatable<DiskListRecord>
    {
        private string _databaseName;

        private string _filePath;

        private string _logicalFileName;

        private int _fileType;

        private long _sizeInt;

        private int _ioStallReadMs;

        private int _numOfReads;

        private decimal _avgReadStallMs;
        private int _ioStallWriteMs;
        private int _numOfWrites;
        private decimal _avgWriteStallMs;
        private int _ioStalls;
        private int _totalIo;
        private decimal _avgIoStallMs;
        private bool _removed;
        private bool _added;

        public bool Added
        {
            [DebuggerStepThrough]
            get { return _added; }
            [DebuggerStepThrough]
            set { _added = value; }
        }

        public bool Removed
        {
            [DebuggerStepThrough]
            get { return _removed; }
            [DebuggerStepThrough]
            set { _removed = value; }
        }

        #region public properties

        public string DatabaseName
        {
            set { _databaseName = value; }
            get { return _databaseName; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// This is recomputed from _fileType on each read, so setting FileType also changes this
        /// value and FileTypeStringBrowsable.
        /// </summary>
        public int FileTypeImageIndex
        {
            get { return StorageManagementUtils.GetImageIndexForFileType(_fileType); }
        }

        /// <summary>
        /// The value is the path root cut before its first colon, so "C:\Data\db.mdf" gives root
        /// "C:\" and then "C". A root with no colon, such as a UNC share, is returned as it is, and
        /// a null or rootless path gives back what GetPathRoot returned.
        /// </summary>
        public string Volume
        {
            get
            {
                var driveLetter = Path.GetPathRoot(_filePath);
                 if (!string.IsNullOrEmpty(driveLetter)  && driveLetter.Contains(":"))
                 {
                    return driveLetter.Substring(0, driveLetter.IndexOf(':'));
                }
                 return driveLetter;
            }
        }
        

        public string LogicalFileName
        {
            set { _logicalFileName = value; }
            get { return _logicalFileName; }
        }

        public int FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        /// <summary>
        /// Nothing is stored here: the text is formatted from SizeInt on each read, so only SizeInt
        /// needs setting.
        /// </summary>
        public string Size
        {
            get { return DoeUtils.IntToStringWithKB_MB_GB(this.SizeInt); ; }
        }
        /// <summary>
        /// used to show the filetype in a string 
        /// representation
        /// </summary>
        public string FileTypeStringBrowsable { get { return StorageManagementUtils.GetStringFileType(FileType); } }

        /// <summary>
        /// used for processing internally, browse results should use 
        /// Size
        /// </summary>
        public long SizeInt
        {
            set { _sizeInt = value; }
            get { return _sizeInt; }
        }

        public int IoStallReadMs
        {
            get { return _ioStallReadMs; }
            set { _ioStallReadMs = value; }
        }

        public int NumOfReads
        {
            get { return _numOfReads; }
            set { _numOfReads = value; }
        }

        public decimal AvgReadStallMs
        {
            get { return _avgReadStallMs; }
            set { _avgReadStallMs = value; }
        }

        public int IoStallWriteMs
        {
            get { return _ioStallWriteMs; }
            set { _ioStallWriteMs = value; }
        }

        public int NumOfWrites
        {
            get { return _numOfWrites; }
            set { _numOfWrites = value; }
        }

        public decimal AvgWriteStallMs
        {
            get { return _avgWriteStallMs; }
            set { _avgWriteStallMs = value; }
        }

        public int IoStalls
        {
            get { return _ioStalls; }
            set { _ioStalls = value; }
        }

        public int TotalIo
        {
            get { return _totalIo; }
            set { _totalIo = value; }
        }

        public decimal AvgIoStallMs
        {
            get { return _avgIoStallMs; }
            set { _avgIoStallMs = value; }
        }
        #endregion

        /// <summary>
        /// Every field is a value type or an immutable string, so the shallow copy shares no
        /// mutable state with the source. The Added and Removed flags are copied as well.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Only the directory changes and the file name is kept, so "C:\Data\db.mdf" with path
        /// "E:\New" becomes "E:\New\db.mdf".
        /// </summary>
        public void SetNewFilePath(string path)
        {
            var filename = Path.GetFileName(_filePath);
            _filePath = Path.Combine(path, filename);
        }

        /// <summary>
        /// Identity is the logical file name within its database. File path, size and statistics
        /// are ignored, so a record moved with SetNewFilePath still equals the record it was cloned
        /// from.
        /// </summary>
        public bool Equals(DiskListRecord other)
        {
            return other.LogicalFileName == LogicalFileName && other.DatabaseName == DatabaseName;
        }
    }
}
