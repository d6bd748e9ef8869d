using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// One file of a backup being restored: its logical name, the physical file it came from,
    /// and where it is restored to (the MOVE ... TO of the restore).
    /// </summary>
    public sealed class RestoreDatabaseFileProperties
    {
        private string _logicalName;
        private string _originalFileName;
        private string _restoreAs;
        private string _restoreAsBeforeEdited;
        private EnumDatabaseFileType _fileType;

        public RestoreDatabaseFileProperties(string logicalName, string originalFileName, string restoreAs)
        {
            _logicalName = logicalName;
            _originalFileName = originalFileName;
            _restoreAs = _restoreAsBeforeEdited = restoreAs;
        }

        public RestoreDatabaseFileProperties(string logicalName, string originalFileName, string restoreAs, EnumDatabaseFileType fileType)
            : this(logicalName, originalFileName, restoreAs)
        {
            _fileType = fileType;
        }

        /// <summary>
        /// Logical name of the file in the backup.
        /// </summary>
        public string LogicalFileName
        {
            get { return _logicalName; }
            set { _logicalName = value; }
        }

        /// <summary>
        /// Physical file the backup was taken from.
        /// </summary>
        public string OriginalFileName
        {
            get { return _originalFileName; }
            set { _originalFileName = value; }
        }

        /// <summary>
        /// Physical file the restore writes.
        /// </summary>
        public string RestoreAs
        {
            get { return _restoreAs; }
            set { _restoreAs = value; }
        }

        /// <summary>
        /// RestoreAs as it was before the user's current edit, to tell what the edit changed.
        /// </summary>
        public string RestoreAs_BeforeEdited
        {
            get { return _restoreAsBeforeEdited; }
            set { _restoreAsBeforeEdited = value; }
        }

        public EnumDatabaseFileType FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }
    }
}
