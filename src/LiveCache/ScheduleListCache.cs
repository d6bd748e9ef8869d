/*
 * Schedule list cache whose invalidation also invalidates the live-cache entry keyed by the
 * connection's TypeTrl plus "JOB", then runs the base invalidation.
 */
using System;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
   [Serializable]
   public sealed class ScheduleListCache : SqlServerListCache {
      public ScheduleListCache(ITrl trl, object data)
         : base(trl, data){
      }

      public override void InvalidateCache(bool update) {
         var conn = TrlScheme.ResolveConnection(TrlPath, false);
         // If the connection cannot be resolved, only the base invalidation runs.
         if (conn != null)
            Quest.Toad.Cache.LiveCache.InvalidateCache(conn.TypeTrl + "JOB", update);
         base.InvalidateCache(update);
      }
   }
}
