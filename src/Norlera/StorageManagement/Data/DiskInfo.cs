/*
 * Carries the name, label and space figures of one disk volume, set together by the constructor
 * and each readable or replaceable afterwards through its own property.
 */
using System;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    public class DiskInfo
    {
        private String _volume;
        private String _label;
        private long _totalSpace;
        private long _freeSpace;
        private long _usedSpace;
        /// <summary>
        /// Every value is stored exactly as passed, and none is derived from another, so the total
        /// is not recomputed from free plus used.
        /// </summary>
        public DiskInfo(String volume, String label, long totalSpace, long freeSpace, long usedSpace)
        {
            this._volume = volume;
            this._label = label;
            this._totalSpace = totalSpace;
            this._freeSpace = freeSpace;
            this._usedSpace = usedSpace;
        }
        public string Label
        {
            // DebuggerStepThrough makes the debugger step over these accessors instead of into
            // them.
            [DebuggerStepThrough] get { return _label; }
            [DebuggerStepThrough] set { _label = value; }
        }

        public string Volume
        {
            [DebuggerStepThrough] get { return _volume; }
            [DebuggerStepThrough] set { _volume = value; }
        }

        public long TotalSpace
        {
            [DebuggerStepThrough] get { return _totalSpace; }
            [DebuggerStepThrough] set { _totalSpace = value; }
        }
        public long FreeSpace
        {
            [DebuggerStepThrough] get { return _freeSpace; }
            [DebuggerStepThrough] set { _freeSpace = value; }
        }

        public long UsedSpace
        {
            [DebuggerStepThrough] get { return _usedSpace; }
            [DebuggerStepThrough] set { _usedSpace = value; }
        }
    }
}
