using System;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Clears an alert's cached details together with its property page and script, so they
    /// reload after the alert or a job that responds to it changes.
    /// </summary>
    [Serializable]
    public sealed class AlertCache : SimpleObjectCache
    {
        public AlertCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            // The child nodes are addressed by the same suffixes AlertTrl uses for them.
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/SCRIPT", update);
            base.InvalidateCache(update);
        }
    }
}
