/*
 * Serializable cache type that only forwards its target and data to ObjectFollowAddsCache.
 */
using System;

using Quest.Toad.Cache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache {
	[Serializable]
	public sealed class RoleCache : ObjectFollowAddsCache
	{
		public RoleCache(ITrl trl, object data) : base(trl, data)
		{
		}
	}
}
