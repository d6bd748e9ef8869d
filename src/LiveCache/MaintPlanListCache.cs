/*
 * Whenever this maintenance plan list cache is invalidated, it also invalidates the live cache
 * entry named by the resolved connection's TypeTrl plus JOB.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
  [Serializable]
  public sealed class MaintPlanListCache : SqlServerListCache
	{
    public MaintPlanListCache(ITrl trl, object data)
      : base(trl, data)
    {
    }

    public override void InvalidateCache(bool update)
    {
      Db.Connection conn = (Db.Connection)TrlScheme.ResolveConnection(TrlPath, false);
      if (conn != null)
        Quest.Toad.Cache.LiveCache.InvalidateCache(conn.TypeTrl + "JOB", update);
      // The base invalidation runs even if no connection resolved.
      base.InvalidateCache(update);
    }
  }
}
