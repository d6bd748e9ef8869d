/*
 * Lets an object-in-schema location produce its script source asynchronously, keeping each source
 * object it creates in a holder that is made on first use. StartSourcesPreparation asks the
 * subclass's CreateTrlSource for a new source, subscribes to its SourcesReady and starts it. When
 * that event fires, RaiseSourcesReady unsubscribes and re-raises the event to this object's own
 * listeners, which are stored in the component Events list under a static key. Source and
 * RecreateSource read the last held source, first creating one synchronously when IsReady is
 * false. InvalidateCache and Dispose detach from the held sources and clear them.
 */
using System;
using System.ComponentModel;
using System.Threading;

using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl
{
    public abstract class LhsSqlObjectInSchemaTrl : LhsObjectInSchemaTrl, ITrlSourceAsynchronous
    {
        #region constant

        /// <summary>
        /// Static key for the EventHandlerList, so add, remove and raise all look up the same
        /// entry.
        /// </summary>
        private static readonly object s_oSourcesReadyEvent = new object();

        #endregion

        #region member

        /// <summary>
        /// Created lazily by ObjectScriptTrls; set back to null in Dispose.
        /// </summary>
        private TrlSourcesHolder _trlSourcesHolderObjectScriptTrls;

        #endregion

        #region constructor/destructor

        protected LhsSqlObjectInSchemaTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
        }

        protected LhsSqlObjectInSchemaTrl(ITrlParser parser, IConnection conn)
            : base(parser, conn)
        {
        }

        #endregion

        #region method

        public override void InvalidateCache()
        {
            // After clearing, IsReady is false, so the next Source or RecreateSource call builds a
            // fresh source.
            ClearObjectScriptTrls();
            base.InvalidateCache();
        }

        #endregion

        #region ITrlSourceAsynchronous Members

        public bool IsReady
        {
            get
            {
                // Starts false, so an empty holder reports not ready. Null entries are skipped,
                // and the loop stops at the first source that is not ready; the result is true
                // only if every non-null entry is ready.
                bool bIsReady = false;
                foreach (ITrlSourceAsynchronous trlSourceAsync in ObjectScriptTrls)
                {
                    if (trlSourceAsync != null)
                    {
                        bIsReady = trlSourceAsync.IsReady;
                        if (!bIsReady) break;
                    }
                }
                return bIsReady;
            }
        }

        public void StartSourcesPreparation(EventArgs eventArgs)
        {
            // Sources are cleared only when all of them are ready, so a new run starts from an
            // empty holder; otherwise the sources still in progress are kept alongside the new
            // one.
            if (this.IsReady)
            {
                ClearObjectScriptTrls();
            }
            TrlAsynchronousEventArgs txEventArg = eventArgs as TrlAsynchronousEventArgs;
            // The id comes from TrlAsynchronousEventArgs when it is given, otherwise from a new
            // Guid, and is passed to the holder along with the new source.
            ITrlSourceAsynchronous trlSourceAsync = (ITrlSourceAsynchronous)this.CreateTrlSource(
                (txEventArg == null) ? Guid.NewGuid() : ((TrlAsynchronousEventArgs)eventArgs).Id);
            if (trlSourceAsync != null)
            {
                // The handler is subscribed before starting, so a source that completes during
                // StartSourcesPreparation still reaches RaiseSourcesReady.
                trlSourceAsync.SourcesReady += new EventHandler(this.RaiseSourcesReady);
                trlSourceAsync.StartSourcesPreparation(eventArgs);
            }
        }

        public event EventHandler SourcesReady
        {
            add
            {
                // The lock covers the read-modify-write of the stored delegate; if Events is null,
                // the subscription is dropped.
                lock (this)
                {
                    EventHandlerList events = this.Events;
                    if (events != null)
                    {
                        EventHandler oEventHandler = (EventHandler)events[s_oSourcesReadyEvent];
                        oEventHandler += value;
                        events[s_oSourcesReadyEvent] = oEventHandler;
                    }
                }
            }
            remove
            {
                lock (this)
                {
                    EventHandlerList events = this.Events;
                    if (events != null)
                    {
                        EventHandler oEventHandler = (EventHandler)events[s_oSourcesReadyEvent];
                        oEventHandler -= value;
                        events[s_oSourcesReadyEvent] = oEventHandler;
                    }
                }
            }
        }

        public string Source
        {
            get
            {
                if (!this.IsReady)
                {
                    this.CreateTrlSource(Guid.NewGuid());
                }
                // The cast requires the holder's last source to implement ITrlSourceAsynchronous.
                ITrlSourceAsynchronous trlSourceAsyncLast = (ITrlSourceAsynchronous)this.ObjectScriptTrls.GetLastSource();
                return trlSourceAsyncLast.Source;
            }
        }

        public string RecreateSource
        {
            get
            {
                if (!this.IsReady)
                {
                    this.CreateTrlSource(Guid.NewGuid());
                }
                ITrlSourceAsynchronous trlSourceAsyncLast = (ITrlSourceAsynchronous)this.ObjectScriptTrls.GetLastSource();
                return trlSourceAsyncLast.RecreateSource;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _trlSourcesHolderObjectScriptTrls != null)
            {
                this.ClearObjectScriptTrls();
                _trlSourcesHolderObjectScriptTrls.Dispose();
                // With the field null, any later ObjectScriptTrls access creates a new holder.
                Interlocked.Exchange<TrlSourcesHolder>(ref _trlSourcesHolderObjectScriptTrls, null);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Helper Method

        private TrlSourcesHolder ObjectScriptTrls
        {
            get
            {
                if (_trlSourcesHolderObjectScriptTrls == null)
                {
                    Interlocked.Exchange<TrlSourcesHolder>(ref _trlSourcesHolderObjectScriptTrls, new TrlSourcesHolder());
                }
                return _trlSourcesHolderObjectScriptTrls;
            }
        }

        private ITrlSourceAsynchronous CreateTrlSource(Guid guidId)
        {
            ITrlSourceAsynchronous trlSource = CreateTrlSource();
            ObjectScriptTrls.SetTrlSource(trlSource, guidId);
            return ObjectScriptTrls.GetLastSource();
        }

        private void RaiseSourcesReady(object oSender, EventArgs e)
        {
            ((ITrlSourceAsynchronous)oSender).SourcesReady -= new EventHandler(this.RaiseSourcesReady);
            EventHandler onSourcesReady = null;
            // The handler is copied under the lock and invoked outside it, so listeners run
            // without holding the lock.
            lock (this)
            {
                EventHandlerList events = this.Events;
                if (events != null)
                {
                    onSourcesReady = (EventHandler)events[s_oSourcesReadyEvent];
                }
            }
            if (onSourcesReady != null)
            {
                onSourcesReady(this, e);
            }
        }

        protected abstract ITrlSourceAsynchronous CreateTrlSource();

        private void ClearObjectScriptTrls()
        {
            foreach (ITrlSourceAsynchronous trlSrcAsync in ObjectScriptTrls)
            {
                if (trlSrcAsync != null)
                {
                    trlSrcAsync.SourcesReady -= new EventHandler(this.RaiseSourcesReady);
                }
            }
            ObjectScriptTrls.Clear();
        }
        #endregion
    }
}
