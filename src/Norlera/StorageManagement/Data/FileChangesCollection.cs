/*
 * A serializable list of FileChange entries, guarded by a private lock, that raises Changed after
 * each add, clear or successful remove. Script generation is handed to a
 * FileChangesScriptGenerator, which is built from this collection and the connection passed to the
 * constructor. The connection, the generator and the event subscribers are marked NonSerialized,
 * so they are not part of the serialized state.
 */
using System.Collections.Generic;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    [System.Serializable]
    public class FileChangesCollection : ICollection<FileChange>
    {
        [System.NonSerialized]
        private IConnection _connection;

        [System.NonSerialized]
        private FileChangesScriptGenerator generator;

        [System.NonSerialized]
        private FileChangesEventHandler eFileChangesChanged;

        /// <summary>
        /// The accessors update the handler field without a lock: each loop combines or removes the
        /// handler on a snapshot and publishes it with CompareExchange, retrying whenever another
        /// thread replaced the field in between, so concurrent subscriptions are not lost.
        /// </summary>
        public event FileChangesEventHandler Changed
        {
            add
            {
                FileChangesEventHandler preValue;
                FileChangesEventHandler curValue = eFileChangesChanged;
                do
                {
                    preValue = curValue;
                    FileChangesEventHandler newValue = (FileChangesEventHandler) System.Delegate.Combine(preValue, value);
                    curValue = System.Threading.Interlocked.CompareExchange(ref this.eFileChangesChanged, newValue, preValue);
                }
                while (curValue != preValue);
            }
            remove
            {
                FileChangesEventHandler preValue;
                FileChangesEventHandler curValue = this.eFileChangesChanged;
                do
                {
                    preValue = curValue;
                    FileChangesEventHandler newValue = (FileChangesEventHandler) System.Delegate.Remove(preValue, value);
                    curValue = System.Threading.Interlocked.CompareExchange(ref this.eFileChangesChanged, newValue, preValue);

                }
                while (curValue != preValue);
            }
        }

        private List<FileChange> list = new List<FileChange>();
        private object list_sync_obj = new object();

        public FileChangesCollection()
        {
        }

        /// <summary>
        /// Only this constructor creates the generator, giving it this collection itself and the
        /// connection; GetScript and the Generate methods depend on it.
        /// </summary>
        public FileChangesCollection(IConnection connection)
        {
            _connection = connection;
            generator = new FileChangesScriptGenerator(this, _connection);
        }

        /// <summary>
        /// Event args are built only when there is at least one subscriber; ClearAll is raised with
        /// a null FileChange.
        /// </summary>
        private void RaiseChanged(EnumChangeAction action, FileChange fileChange)
        {
            if (eFileChangesChanged != null)
            {
                var arg = new FileChangesEventArgs();
                arg.Action = action;
                arg.FileChange = fileChange;
                eFileChangesChanged(this, arg);
            }
        }

        #region ICollection<FileChange> Members

        public IEnumerator<FileChange> GetEnumerator()
        {
            lock (list_sync_obj)
            {
                return list.GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (list_sync_obj)
            {
                return list.GetEnumerator();
            }
        }

        public void Add(FileChange item)
        {
            lock (list_sync_obj)
            {
                list.Add(item);
            }
            // Changed is raised after the lock is released, so handlers run without holding
            // list_sync_obj.
            RaiseChanged(EnumChangeAction.Add, item);
        }

        public void Clear()
        {
            lock (list_sync_obj)
            {
                list.Clear();
            }
            RaiseChanged(EnumChangeAction.ClearAll, null);
        }

        /// <summary>
        /// Uses List.Contains, so a match is decided by FileChange's Equals.
        /// </summary>
        public bool Contains(FileChange item)
        {
            lock (list_sync_obj)
            {
                return list.Contains(item);
            }
        }

        public void CopyTo(FileChange[] array, int arrayIndex)
        {
        }

        /// <summary>
        /// Returns the result of list.Remove; Changed fires only when an item was actually removed,
        /// so removing an absent item raises nothing.
        /// </summary>
        public bool Remove(FileChange item)
        {
            bool retval= false;
            lock (list_sync_obj)
            {
                retval = list.Remove(item);
            }
            if (retval)
            {
                RaiseChanged(EnumChangeAction.Remove, item);
            }
            return retval;
        }

        public int Count
        {
            get
            {
                lock (list_sync_obj)
                {
                    return list.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        public string GetScript()
        {
            return generator.GetScript();
        }

        #region Generate Scripts

        public string GenerateOfflineScript()
        {
            return generator.GenerateDatabasesOfflineScript();
        }

        public string GenerateModifyFilesScript()
        {
            return generator.GenerateModifyFilesScript();
        }

        public string GenerateOnlineScript()
        {
            return generator.GenerateDatabasesOnlineScript();
        }

        #endregion

        /// <summary>
        /// Finds the first change whose original or changed record equals the given record and
        /// removes it through the public Remove, so Changed fires once; at most one entry is
        /// removed per call.
        /// </summary>
        internal void Remove(DiskListRecord diskListRecord)
        {
            FileChange toRemove = null;
            foreach (FileChange fileChange in list)
            {
                if (fileChange.OriginalRecord.Equals(diskListRecord) ||
                    fileChange.ChangedRecord.Equals(diskListRecord))
                {
                    toRemove = fileChange;
                    break;
                }
            }
            if (toRemove != null)
            {
                Remove(toRemove);
            }
        }

        /// <summary>
        /// Replays every current entry as an Add notification; for example, a list of three changes
        /// raises Changed three times with Add, which can bring a newly attached subscriber up to
        /// date.
        /// </summary>
        public void RaiseAllChanges()
        {
            foreach (FileChange fileChange in list)
            {
                RaiseChanged(EnumChangeAction.Add, fileChange);
            }
        }
    }
}
