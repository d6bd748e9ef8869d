/*
 * Keeps a separate sequence of asynchronous sources for each managed thread, keyed by thread id in
 * a synchronized dictionary, so each thread sees only the sources it registered itself. Reads
 * return null, zero or an empty enumeration when the calling thread has no sequence. SetTrlSource
 * creates the thread's sequence on first use, and Clear disposes and removes only the caller's
 * sequence. The dictionary is created on demand by TrlSourcesSequences and dropped on dispose,
 * which runs through a thread-safe disposing helper that calls back into Dispose(bool).
 */
using System.Collections;
using System.Collections.Generic;
using Quest.Toad.Trl;
using System.Threading;
using Quest.Compare.General.Sys;
using Torritix.Common.LiveTime;

namespace Quest.Toad.SqlServer.Trl
{
    public sealed class TrlSourcesHolder : IEnumerable<ITrlSourceAsynchronous>, IDisposableExt
    {
        /// <summary>
        /// Null until first accessed through TrlSourcesSequences, and set back to null by Dispose.
        /// </summary>
        private SynchronizedKeyedDictionarySimple<int, TrlSourceSequence> _dicTrlSourceSequences;

        /// <summary>
        /// Returns the LastSource of the calling thread's sequence, or null if that thread has
        /// registered nothing.
        /// </summary>
        public ITrlSourceAsynchronous GetLastSource()
        {
            ITrlSourceAsynchronous result = null;

            if (TrlSourcesSequences.Contains(Thread.CurrentThread.ManagedThreadId))
            {
                result = TrlSourcesSequences[Thread.CurrentThread.ManagedThreadId].LastSource;
            }

            return result;
        }

        public int GetCount()
        {
            int result = 0;

            if (TrlSourcesSequences.Contains(Thread.CurrentThread.ManagedThreadId))
            {
                result = TrlSourcesSequences[Thread.CurrentThread.ManagedThreadId].Count;
            }

            return result;
        }

        /// <summary>
        /// Creates the calling thread's sequence if it is missing, then passes the source and its
        /// guid to that sequence.
        /// </summary>
        public void SetTrlSource(ITrlSourceAsynchronous itrlSourceAsynchronous, System.Guid guidId)
        {
            if (!TrlSourcesSequences.Contains(Thread.CurrentThread.ManagedThreadId))
            {
                TrlSourcesSequences.Add(Thread.CurrentThread.ManagedThreadId, new TrlSourceSequence());
            }

            TrlSourcesSequences[Thread.CurrentThread.ManagedThreadId].SetTrlSource(itrlSourceAsynchronous, guidId);
        }

        /// <summary>
        /// Reads the field directly rather than through TrlSourcesSequences, so clearing never
        /// creates the dictionary. The sequence is disposed before its key is removed.
        /// </summary>
        public void Clear()
        {
            if (_dicTrlSourceSequences != null)
            {
                if (_dicTrlSourceSequences.Contains(Thread.CurrentThread.ManagedThreadId))
                {
                    _dicTrlSourceSequences[Thread.CurrentThread.ManagedThreadId].Dispose();
                }
                _dicTrlSourceSequences.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }

        #region IEnumerable<ITrlSource> Members

        public IEnumerator<ITrlSourceAsynchronous> GetEnumerator()
        {
            TrlSourceSequence result = null;
            if (TrlSourcesSequences.Contains(Thread.CurrentThread.ManagedThreadId))
            {
                result = TrlSourcesSequences[Thread.CurrentThread.ManagedThreadId];
            }

            // A thread with no sequence gets an empty list's enumerator rather than null.
            IEnumerator<ITrlSourceAsynchronous> theResult = result == null ? new List<ITrlSourceAsynchronous>(0).GetEnumerator() : result.GetEnumerator();

            return theResult;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region IDisposableExt Members

        public bool IsDisposed
        {
            // Reports the helper's disposing state, so it is already true while disposal is under
            // way.
            get { return _idisposingHelper.IsDisposing; }
        }

        public void Dispose()
        {
            _idisposingHelper.Dispose(this, true);
        }

        /// <summary>
        /// Static bridge matching the Action that the constructor hands to the disposing helper.
        /// </summary>
        private static void Dispose(TrlSourcesHolder trlSourcesHolderThis, bool bNotFromFinalizer)
        {
            trlSourcesHolderThis.Dispose(bNotFromFinalizer);
        }

        /// <summary>
        /// Only the calling thread's sequence is disposed through Clear; the other threads'
        /// sequences are dropped along with the dictionary reference.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();

                if(_dicTrlSourceSequences != null)
                {
                    System.Threading.Interlocked.Exchange(ref _dicTrlSourceSequences, null);    
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates the dictionary on first use with an atomic exchange, so a later read after
        /// Dispose makes a new, empty one.
        /// </summary>
        private SynchronizedKeyedDictionarySimple<int, TrlSourceSequence> TrlSourcesSequences
        {
            get
            {
                if (_dicTrlSourceSequences == null)
                {
                    System.Threading.Interlocked.Exchange(ref _dicTrlSourceSequences, new SynchronizedKeyedDictionarySimple<int, TrlSourceSequence>());
                }
                return _dicTrlSourceSequences;
            }
        }

        private readonly IDisposingHelper<TrlSourcesHolder> _idisposingHelper;

        /// <summary>
        /// Builds a thread-safe disposing helper that calls the static Dispose bridge when Dispose
        /// runs.
        /// </summary>
        public TrlSourcesHolder()
        {
            bool bIsThreadSafe = true;
            System.Action<TrlSourcesHolder, bool> action = Dispose;
            _idisposingHelper = DisposingHelper<TrlSourcesHolder>.CreateInstance(bIsThreadSafe, action);
        }
    }
}
