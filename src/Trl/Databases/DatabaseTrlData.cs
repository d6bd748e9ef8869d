using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// The state of one database kept in the live cache of its DatabaseTrl: filled from a row of
    /// the database list or from the database query, and read for the node's image, its menus and
    /// backup checking.
    /// </summary>
    [Serializable]
    public sealed class DatabaseTrlData
    {
        #region class members
        /// <summary>
        /// Defaults: accessible, normal, multi-user, writable, not a system database, never backed
        /// up and not a snapshot.
        /// </summary>
        [NonSerialized]
        private IConnection conn;
        private string owner = string.Empty;
        private bool hasAccess = true;
        private DatabaseStatus dbStatus = DatabaseStatus.Normal;
        private DatabaseUserAccess accessMode = DatabaseUserAccess.Multiple;
        private bool readOnly = false;
        private bool isSystemDatabase = false;
        private DateTime lastBackupDate = DateTime.MinValue;
        private int? sourceDbId = null;
        private EnumDatabaseContainmentStatus containmentStatus = EnumDatabaseContainmentStatus.None;
        private bool isServiceBrokerEnabled = false;
        private bool isFederated = false;
        #endregion

        #region constructor
        public DatabaseTrlData(IConnection connection)
        {
            conn = connection;
        }
        #endregion

        #region properties
        /// <summary>
        /// The connection the data was read on; null after deserialization.
        /// </summary>
        public IConnection Connection
        {
            get { return conn; }
        }

        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// False when the current login cannot use the database.
        /// </summary>
        public bool HasAccess
        {
            get { return hasAccess; }
            set { hasAccess = value; }
        }

        public DatabaseStatus DbStatus
        {
            get { return dbStatus; }
            set { dbStatus = value; }
        }

        public DatabaseUserAccess AccessMode
        {
            get { return accessMode; }
            set { accessMode = value; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public bool IsSystemDatabase
        {
            get { return isSystemDatabase; }
            set { isSystemDatabase = value; }
        }

        /// <summary>
        /// DateTime.MinValue when the database was never backed up.
        /// </summary>
        public DateTime LastBackupDate
        {
            get { return lastBackupDate; }
            set { lastBackupDate = value; }
        }

        /// <summary>
        /// The id of the database a snapshot was taken of; null for an ordinary database.
        /// </summary>
        public int? SourceDbId
        {
            get { return sourceDbId; }
            set { sourceDbId = value; }
        }

        /// <summary>
        /// A database snapshot is the one database that has a source database.
        /// </summary>
        public bool IsSnapshot
        {
            get { return sourceDbId.HasValue; }
        }

        public EnumDatabaseContainmentStatus ContainmentStatus
        {
            get { return containmentStatus; }
            set { containmentStatus = value; }
        }

        public bool IsServiceBrokerEnabled
        {
            get { return isServiceBrokerEnabled; }
            set { isServiceBrokerEnabled = value; }
        }

        /// <summary>
        /// True for a federation member database (Azure only).
        /// </summary>
        public bool IsFederated
        {
            get { return isFederated; }
            set { isFederated = value; }
        }
        #endregion
    }
}
