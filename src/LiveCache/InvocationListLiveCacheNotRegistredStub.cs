using System;
using System.Collections.Generic;

using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// A cache that is never registered for any location: it only collects the Updated handlers a
    /// real cache copies to it (ILiveCache.CopySubscribers), so a caller can detach them from the
    /// real cache while it reloads and attach them again afterwards.
    /// </summary>
    [Serializable]
    public sealed class InvocationListLiveCacheNotRegistredStub : Quest.Toad.Cache.LiveCache, ILiveCache
    {
        [NonSerialized]
        private List<EventHandler> _updatedEventHandlers = new List<EventHandler>();

        public InvocationListLiveCacheNotRegistredStub()
            : base(null, null)
        {
        }

        /// <summary>
        /// Handlers added here are only kept, never raised.
        /// </summary>
        event EventHandler ILiveCache.Updated
        {
            add
            {
                lock (_updatedEventHandlers)
                {
                    // A multicast delegate is kept as its single handlers, so each can be
                    // detached on its own.
                    foreach (Delegate handler in value.GetInvocationList())
                    {
                        _updatedEventHandlers.Add((EventHandler)handler);
                    }
                }
            }
            remove
            {
                lock (_updatedEventHandlers)
                {
                    foreach (Delegate handler in value.GetInvocationList())
                    {
                        _updatedEventHandlers.Remove((EventHandler)handler);
                    }
                }
            }
        }

        /// <summary>
        /// A copy of the handlers collected so far.
        /// </summary>
        public EventHandler[] UpdatedEventHandlers
        {
            get
            {
                lock (_updatedEventHandlers)
                {
                    return _updatedEventHandlers.ToArray();
                }
            }
        }
    }
}
