/*
 * Live-cache entry for a server role. When invalidated, it first invalidates the role's
 * properties, members, membership and dependency sub-caches under its TRL path, then invalidates
 * itself through the base class.
 */
using System;
using Quest.Toad.Util;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.LiveCache
{
  [Serializable]
  public sealed class ServerRoleCache : SimpleObjectCache
  {
    public ServerRoleCache (Quest.Toad.Trl.ITrl trl, object data) : base (trl, data)
    {
    }

    public override void InvalidateCache(bool update)
    {
      Cache.LiveCache.InvalidateCache(base.TrlPath + "/PROPERTIES", update);
      Cache.LiveCache.InvalidateCache(base.TrlPath + "/SERVERROLE-MEMBER", update);
      Cache.LiveCache.InvalidateCache(base.TrlPath + "/SERVERROLE-MEMBERSHIP", update);
      Cache.LiveCache.InvalidateCache(base.TrlPath + "/FULLDEPENDENCES", update);
      base.InvalidateCache(update);
    }
  }
}
