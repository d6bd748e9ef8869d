/*
 * Invalidates an operator's cache together with the alert list and job list caches that depend on
 * it. The connection comes from the cache's own TRL path. Each dependent list is invalidated only
 * when its TRL can be obtained for that connection, and the operator's own entry is invalidated
 * last.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Operators;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class OperatorCache : SimpleObjectCache
    {
        public OperatorCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            Connection connection = TrlScheme.ResolveConnection(this.TrlPath, false);
            ITrl listTrl = OperatorAlertsListTrl.GetOperatorAlertsListTrl(connection);
            // A missing alerts list TRL is skipped, and the jobs list is still handled.
            if (listTrl != null)
            {
                Quest.Toad.Cache.LiveCache.InvalidateCache(listTrl.Location, update);
            }
            listTrl = OperatorJobsListTrl.GetOperatorJobsListTrl(connection);
            if (listTrl != null)
            {
                Quest.Toad.Cache.LiveCache.InvalidateCache(listTrl.Location, update);
            }
            // The base invalidation runs last and also runs when neither list TRL exists. The
            // update flag is passed unchanged to every call.
            base.InvalidateCache(update);
        }
    }
}
