/*
 * Caches a partition function's data; invalidating it also invalidates the live cache entries
 * under its PROPERTIES, PARAMS and PARTITIONFUNCTIONRANGEVALUES sub-paths, then itself.
 */
namespace Quest.Toad.SqlServer.LiveCache
{
    using System;
    using Quest.Toad.Cache;
    using Quest.Toad.Trl;

    [Serializable]
    public sealed class PartitionFunctionCache : SimpleObjectCache
    {
        public PartitionFunctionCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            TrlParser parser = new TrlParser(this.TrlPath);
            // Each child entry is keyed as this TRL path plus a suffix, so path P clears
            // P/PROPERTIES; the update flag is passed through unchanged.
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PARAMS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PARTITIONFUNCTIONRANGEVALUES", update);
            base.InvalidateCache(update);
        }
    }
}
