using System;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Provides methods for invalidating the agent cache.
    /// </summary>
    [Serializable]
    public sealed class SqlServerAgentCache : DBObjectLiveCache
    {
        /// <summary>
        /// Initializes a newinstance of the <see cref="SqlServerAgentCache"/> class.
        /// </summary>
        public SqlServerAgentCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        /// <summary>
        /// Invalidates the cache for this instance
        /// </summary>
        public override void InvalidateCache(bool update)
        {
            // Builds a path from this object's own path with only the type swapped, so the cached
            // agent state entry for the same object is cleared.
            TrlParser parser = new TrlParser(TrlPath);
            parser.Type = "SQLSERVERAGENTSTATE";
            Quest.Toad.Cache.LiveCache.InvalidateCache(parser.ToString(), update);
            // The agent state entry is cleared first, then the base clears this object's own cache
            // with the same update flag.
            base.InvalidateCache(update);
        }
    }
}
