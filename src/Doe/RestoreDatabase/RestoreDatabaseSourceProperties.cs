using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// One backup set that can be restored: what it holds and when it was taken, where it is
    /// read from, its files and marked transactions, and whether it is chosen for the restore.
    /// </summary>
    public sealed class RestoreDatabaseSourceProperties
    {
        private ITrl _trl;

        public RestoreDatabaseSourceProperties()
        {
            Name = string.Empty;
            MediaSourceProperties = new List<RestoreDatabaseBackupMediaSourceProperties>();
            RestoreFilesProperties = new List<RestoreDatabaseFileProperties>();
            ListMarkTransactions = new List<RestoreDatabaseTransactionProperties>();
            AttachedFiles = new List<RestoreDatabaseAttachedFileProperties>();
        }

        public RestoreDatabaseSourceProperties(ITrl trl)
            : this()
        {
            _trl = trl;
        }

        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        /// <summary>
        /// Chosen for the restore.
        /// </summary>
        public bool Restore { get; set; }
        public string Name { get; set; }
        public Guid BackupSetGUID { get; set; }
        public Guid FamilyGUID { get; set; }
        public string UserName { get; set; }
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        /// <summary>
        /// Position of the backup set on its media (the FILE = option of RESTORE).
        /// </summary>
        public int Position { get; set; }
        public decimal FirstLSN { get; set; }
        public decimal LastLSN { get; set; }
        public decimal ChekPointLSN { get; set; }
        public decimal FullLSN { get; set; }
        public DateTime BackupStartDate { get; set; }
        public DateTime BackupFinishDate { get; set; }
        public string BackupSize { get; set; }
        public string DateExpiration { get; set; }
        public string BackupSetDescription { get; set; }
        public EnumBackupMediaSourceType MediaSourceType { get; set; }
        /// <summary>
        /// The backup's type in words, as the grids show it: Full, Transaction Log, Differential, ...
        /// </summary>
        public string BackupType
        {
            get { return MediaSourceType.GlobalizedName(); }
        }
        /// <summary>
        /// What the backup set holds, as the grids show it: the database, or files and filegroups
        /// (a file or filegroup backup, or its differential).
        /// </summary>
        public string Component
        {
            get
            {
                return (MediaSourceType == EnumBackupMediaSourceType.F || MediaSourceType == EnumBackupMediaSourceType.G
                    ? EnumBackupComponentType.FilesAndFileGroups : EnumBackupComponentType.Database).GlobalizedName();
            }
        }
        public int MediaSetID { get; set; }
        public int BackupID { get; set; }
        /// <summary>
        /// The backup was made with LiteSpeed and is restored with its procedures.
        /// </summary>
        public bool LiteSpeedBackup { get; set; }
        /// <summary>
        /// The undo file of a RESTORE ... WITH STANDBY.
        /// </summary>
        public string UndoFile { get; set; }
        /// <summary>
        /// The files or devices the backup set is read from.
        /// </summary>
        public List<RestoreDatabaseBackupMediaSourceProperties> MediaSourceProperties { get; set; }
        /// <summary>
        /// The database files in the backup set and where they are restored to.
        /// </summary>
        public List<RestoreDatabaseFileProperties> RestoreFilesProperties { get; set; }
        /// <summary>
        /// The marked transactions in a log backup.
        /// </summary>
        public List<RestoreDatabaseTransactionProperties> ListMarkTransactions { get; set; }

        /// <summary>
        /// Files attached to a LiteSpeed backup, which can be restored with it.
        /// </summary>
        public List<RestoreDatabaseAttachedFileProperties> AttachedFiles { get; set; }

        /// <summary>
        /// Reads the files attached to the LiteSpeed backup in the given backup file.
        /// </summary>
        public void LoadAttachedFiles(string backupFilePath, IConnection connection)
        {
            AttachedFiles = RestoreDatabaseSourceAttachedFilesTrl.GetRestoreDatabaseSourceAttachedFilesTrl(backupFilePath, connection).AttachedFiles;
        }

        public int CountMarkTransactions
        {
            get { return ListMarkTransactions != null ? ListMarkTransactions.Count : 0; }
        }
    }
}
