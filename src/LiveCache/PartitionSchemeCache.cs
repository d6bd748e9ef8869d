namespace Quest.Toad.SqlServer.LiveCache
{
    using System;
    using Quest.Toad.Cache;
    using Quest.Toad.Trl;

    [Serializable]
    public sealed class PartitionSchemeCache : SimpleObjectCache
    {
        public PartitionSchemeCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            // Clears the cached child nodes stored under this scheme's path (properties,
            // dependencies and script) before the base class invalidates the scheme itself.
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/FULLDEPENDENCES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/DEPUSES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/DEPUSEDBY", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/SCRIPT", update);
            base.InvalidateCache(update);
        }
    }
}
