using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// The backup media a restore reads from, as chosen in the backup selection dialog: backup
    /// files and backup devices, each marked for use or not.
    /// </summary>
    public sealed class RestoreDatabaseSpecifyBackupProperties : BaseGlobalizedObject
    {
        private readonly ITrl _trl;
        private readonly bool _bIsLiteSpeedInstalled;
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaFiles = new List<RestoreDatabaseBackupMediaSourceProperties>();
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaDevices = new List<RestoreDatabaseBackupMediaSourceProperties>();

        public RestoreDatabaseSpecifyBackupProperties(ITrl trl, bool bIsLiteSpeedInstalled)
        {
            _trl = trl;
            _bIsLiteSpeedInstalled = bIsLiteSpeedInstalled;
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get { return _trl; }
        }

        /// <summary>
        /// Backups made with LiteSpeed can be read as well.
        /// </summary>
        [Browsable(false)]
        public bool IsLiteSpeedInstalled
        {
            get { return _bIsLiteSpeedInstalled; }
        }

        /// <summary>
        /// The backup files; the list is shared with the caller, not copied.
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaFiles
        {
            get { return _listBackupMediaFiles; }
            set { _listBackupMediaFiles = value ?? new List<RestoreDatabaseBackupMediaSourceProperties>(); }
        }

        /// <summary>
        /// The backup devices; the list is shared with the caller, not copied.
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaDevices
        {
            get { return _listBackupMediaDevices; }
            set { _listBackupMediaDevices = value ?? new List<RestoreDatabaseBackupMediaSourceProperties>(); }
        }
    }
}
