/*
 * Serializable property bag that describes an index: its type codes, object and data-space type,
 * enabled flag, and storage and filestream placement. It holds no logic, and every property reads
 * and writes its own backing field.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    /// <summary>
    /// Data describing an index
    /// </summary>
    [Serializable]
    public sealed class IndexTrlData
    {
        /// <summary>
        /// IndexType and SpatialType are plain integer codes that both start at 0; no mapping to
        /// names happens here.
        /// </summary>
        private int _indexType;
        private int _spatialType;
        /// <summary>
        /// String fields start as empty strings, not null, so readers need no null check unless a
        /// caller assigns null.
        /// </summary>
        private string _objectType = string.Empty;
        private string _dataspaceType = string.Empty;
        /// <summary>
        /// An index counts as enabled until it is set otherwise.
        /// </summary>
        private bool _enabled = true;
        private string _storageName = string.Empty;
        private string _partitionColumn = string.Empty;
        private string _filestreamFilegroup = string.Empty;
        private string _filestreamPartitionScheme = string.Empty;

        public int IndexType
        {
            get { return _indexType; }
            set { _indexType = value; }
        }

        public int SpatialType
        {
            get { return _spatialType; }
            set { _spatialType = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public string DataspaceType
        {
            get { return _dataspaceType; }
            set { _dataspaceType = value; }
        }

        public bool EnabledIndex
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string StorageName
        {
            get { return _storageName; }
            set { _storageName = value; }
        }

        public string PartitionColumn
        {
            get { return _partitionColumn; }
            set { _partitionColumn = value; }
        }

        public string FilestreamFilegroup
        {
            get { return _filestreamFilegroup; }
            set { _filestreamFilegroup = value; }
        }

        public string FilestreamPartitionScheme
        {
            get { return _filestreamPartitionScheme; }
            set { _filestreamPartitionScheme = value; }
        }
    }
}
