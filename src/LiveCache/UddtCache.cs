/*
 * Serializable cache with no behaviour of its own, only forwarding construction to
 * ObjectFollowAddsCache.
 */
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    [System.Serializable]
    public sealed class UddtCache : ObjectFollowAddsCache
    {
        public UddtCache(ITrl trl, object data) : base(trl, data) { }
    }
}
