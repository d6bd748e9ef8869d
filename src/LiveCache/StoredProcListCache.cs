/*
 * Whenever this stored procedure list is invalidated, the same TRL path with its type set to
 * DBOBJECT is invalidated too.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
  [Serializable]
  public sealed class StoredProcListCache : SqlServerListCache
	{
    public StoredProcListCache(ITrl trl, object data)
      : base(trl, data)
		{
		}

    public override void InvalidateCache(bool update)
    {
      TrlParser parser = new TrlParser(TrlPath);
      parser.Type = "DBOBJECT";
      Quest.Toad.Cache.LiveCache.InvalidateCache(parser.Trl, update);
      // The base list is invalidated after the related entry.
      base.InvalidateCache(update);
    }
	}
}
