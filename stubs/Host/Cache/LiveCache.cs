// Stand-in for the host's live caches: the data of a Trl kept by location until something invalidates it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.Cache
{
	public interface ILiveCache
	{
		object Data { get; }
		ITrl Trl { get; }
		string TrlPath { get; }
		bool Valid { get; }
		event EventHandler Updated;
		void Release();
		void StartListen(object[] paths, string location);
		void CopySubscribers(ILiveCache to);
		void InvalidateCache(bool update);
	}

	/// <summary>
	/// The cached data of one Trl location. Caches register by location; invalidating a location
	/// drops its cache (and, when InvalidateChilds, those below it) and raises Updated.
	/// Locking (FindAndLockCache/Release) keeps the data from being dropped while it is copied.
	/// </summary>
	[Serializable]
	public class LiveCache : ILiveCache
	{
		private static readonly Dictionary<string, LiveCache> caches = new Dictionary<string, LiveCache>();
		private readonly List<string> listenPaths = new List<string>();
		[NonSerialized] private EventHandler updated;
		private bool valid = true;

		public LiveCache(ITrl trl, object data)
		{
			Trl = trl;
			Data = data;
			TrlPath = trl == null ? null : trl.Location;
		}

		public object Data { get; protected set; }
		[field: NonSerialized]
		public ITrl Trl { get; private set; }
		public string TrlPath { get; private set; }
		public bool Valid { get { return valid; } }

		/// <summary>Whether invalidating this cache also invalidates the caches below its location.</summary>
		public virtual bool InvalidateChilds { get { return false; } }

		public event EventHandler Updated
		{
			add { updated += value; }
			remove { updated -= value; }
		}

		/// <summary>Subscribes this cache's Updated handlers to the other cache as well.</summary>
		public void CopySubscribers(ILiveCache to)
		{
			if (to != null && updated != null) to.Updated += updated;
		}

		/// <summary>Also invalidate this cache when any of these locations is invalidated.</summary>
		public void StartListen(object[] paths, string location)
		{
			lock (listenPaths)
			{
				foreach (object path in paths ?? new object[0])
				{
					string listenPath = path is ITrl ? ((ITrl)path).Location : Convert.ToString(path);
					if (!string.IsNullOrEmpty(listenPath) && !listenPaths.Contains(listenPath)) listenPaths.Add(listenPath);
				}
			}
		}

		public virtual object[] GetListenPaths() { lock (listenPaths) return listenPaths.Cast<object>().ToArray(); }

		public virtual void InvalidateCache(bool update)
		{
			valid = false;
			lock (caches)
			{
				LiveCache c;
				if (TrlPath != null && caches.TryGetValue(TrlPath, out c) && c == this) caches.Remove(TrlPath);
			}
			NotificationManager.RemoveSubscriber(this);
			if (InvalidateChilds && TrlPath != null) InvalidateBelow(TrlPath, update);
			if (update) updated?.Invoke(this, EventArgs.Empty);
		}

		public void Release()
		{
			if (Monitor.IsEntered(this)) Monitor.Exit(this);
		}

		#region registry

		/// <summary>Keeps the cache for its location.</summary>
		public static void Register(LiveCache cache)
		{
			if (cache.TrlPath == null) return;
			lock (caches) caches[cache.TrlPath] = cache;
			if (cache is IDBObjectEventSink) NotificationManager.AddSubscriber(cache);
		}

		public static ILiveCache Find(string location)
		{
			lock (caches)
			{
				LiveCache c;
				return location != null && caches.TryGetValue(location, out c) ? c : null;
			}
		}

		/// <summary>The cache of the Trl's location, locked until Release; null when there is none.</summary>
		public static ILiveCache FindAndLockCache(ITrl trl)
		{
			LiveCache cache = (LiveCache)Find(trl == null ? null : trl.Location);
			if (cache != null) Monitor.Enter(cache);
			return cache;
		}

		public static bool IsLocationInPaths(string location, IEnumerable<string> paths)
		{
			return location != null && paths != null && paths.Any(p => p == location || location.StartsWith(p + "/", StringComparison.Ordinal));
		}

		public static void InvalidateCache(ITrl trl) { if (trl != null) InvalidateCache(trl.Location, true); }

		public static void InvalidateCache(ITrlParser parser, bool update) { if (parser != null) InvalidateCache(parser.Trl, update); }

		/// <summary>Drops the cache of the location and the caches that listen to it.</summary>
		public static void InvalidateCache(string location, bool update)
		{
			if (location == null) return;
			List<LiveCache> hit;
			lock (caches)
			{
				hit = caches.Values.Where(c => c.TrlPath == location || c.ListensTo(location)).ToList();
			}
			foreach (LiveCache c in hit) c.InvalidateCache(update);
		}

		public static void ClearAll(bool update)
		{
			List<LiveCache> all;
			lock (caches) all = caches.Values.ToList();
			foreach (LiveCache c in all) c.InvalidateCache(update);
		}

		internal static void InvalidateBelow(string location, bool update)
		{
			List<LiveCache> hit;
			lock (caches)
			{
				hit = caches.Values.Where(c => c.TrlPath != null && c.TrlPath.StartsWith(location + "/", StringComparison.Ordinal)).ToList();
			}
			foreach (LiveCache c in hit) c.InvalidateCache(update);
		}

		private bool ListensTo(string location)
		{
			lock (listenPaths) return listenPaths.Contains(location);
		}

		#endregion
	}

	/// <summary>The cache of a single database object, invalidated by notifications about it or about the paths it listens to.</summary>
	[Serializable]
	public class DBObjectLiveCache : LiveCache, IDBObjectEventSink
	{
		public DBObjectLiveCache(ITrl trl, object data) : base(trl, data) { }

		/// <summary>Whether a notification about the Trl concerns this cache.</summary>
		public virtual bool CheckTrl(ITrl trl)
		{
			if (trl == null) return false;
			if (trl.Location == TrlPath) return true;
			return IsLocationInPaths(trl.Location, GetListenPaths().Select(p => p is ITrl ? ((ITrl)p).Location : Convert.ToString(p)));
		}

		public virtual void CreateNotification(DBObjectEventArgs args) { InvalidateCache(true); }
		public virtual void AlterNotification(DBObjectEventArgs args) { InvalidateCache(true); }
		public virtual void DropNotification(DBObjectEventArgs args) { InvalidateCache(true); }

		void IDBObjectEventSink.DBObjectCreateNotification(object sender, DBObjectEventArgs args) { if (CheckTrl(args.Trl)) CreateNotification(args); }
		void IDBObjectEventSink.DBObjectAlterNotification(object sender, DBObjectEventArgs args) { if (CheckTrl(args.Trl)) AlterNotification(args); }
		void IDBObjectEventSink.DBObjectDropNotification(object sender, DBObjectEventArgs args) { if (CheckTrl(args.Trl)) DropNotification(args); }
		object[] IDBObjectEventSink.GetListenPaths() { return GetListenPaths(); }
	}

	/// <summary>The cache of one object's details.</summary>
	[Serializable]
	public class SimpleObjectCache : DBObjectLiveCache
	{
		public SimpleObjectCache(ITrl trl, object data) : base(trl, data) { }
	}

	/// <summary>The cache of a filtered list; objects created, altered or dropped below it invalidate it.</summary>
	[Serializable]
	public class FilterLiveCache : DBObjectLiveCache
	{
		public FilterLiveCache(ITrl trl, object data) : base(trl, data) { }

		public override bool CheckTrl(ITrl trl)
		{
			if (base.CheckTrl(trl)) return true;
			return trl != null && TrlPath != null && IsLocationInPaths(trl.Location, new[] { TrlPath, new TrlParser(TrlPath).Path });
		}
	}

	/// <summary>A cache that is invalidated when objects are added below its location.</summary>
	[Serializable]
	public class ObjectFollowAddsCache : FilterLiveCache
	{
		public ObjectFollowAddsCache(ITrl trl, object data) : base(trl, data) { }
	}

	/// <summary>A list cache that also listens to extra paths worked out from its data.</summary>
	[Serializable]
	public class FollowChildAddsCache : FilterLiveCache
	{
		public FollowChildAddsCache(ITrl trl, object data) : base(trl, data) { SetListenPathsAdditional(); }

		public virtual IEnumerable<string> GetListenPathsAdditional() { return null; }
		public virtual void SetListenPathsAdditional() { }
		public virtual void ClearListenPathsAdditional() { }

		public override bool CheckTrl(ITrl trl)
		{
			if (base.CheckTrl(trl)) return true;
			IEnumerable<string> extra = GetListenPathsAdditional();
			return trl != null && extra != null && IsLocationInPaths(trl.Location, extra);
		}

		public override void InvalidateCache(bool update)
		{
			ClearListenPathsAdditional();
			base.InvalidateCache(update);
		}
	}

	/// <summary>A cache that keeps nothing: every read makes the data again.</summary>
	[Serializable]
	public class UncachedCache : LiveCache
	{
		public UncachedCache(ITrl trl, object data) : base(trl, data) { InvalidateCache(false); }
	}

	/// <summary>A list cache that also listens to fixed extra locations.</summary>
	[Serializable]
	public class FollowChildAddsConstCache : FollowChildAddsCache
	{
		private readonly string[] paths;

		public FollowChildAddsConstCache(ITrl trl, object data, string[] paths) : base(trl, data) { this.paths = paths; }

		public override IEnumerable<string> GetListenPathsAdditional() { return paths; }
	}

	/// <summary>A cache that holds its data but listens to no change notifications.</summary>
	[Serializable]
	public class EmptyStubLiveCache : LiveCache
	{
		public EmptyStubLiveCache(ITrl trl, object data) : base(trl, data) { }
	}

	/// <summary>
	/// Small values kept per connection and key (a service's state, say). A fetch made in the
	/// background gives the last value, or the default, until the fetch is done.
	/// </summary>
	public static class AuxillaryCache
	{
		public delegate object AuxillaryCacheFetchHandler(ITrl trl, string type);

		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private static readonly HashSet<string> fetching = new HashSet<string>();

		public static object FetchAuxillaryCache(ITrl trl, object defaultValue, AuxillaryCacheFetchHandler handler, bool background)
		{
			string type = handler.Method.DeclaringType.FullName + "." + handler.Method.Name;
			string key = (trl == null || trl.Connection == null ? string.Empty : trl.Connection.TypeTrlPath) + "|" + type;
			lock (values)
			{
				object v;
				if (values.TryGetValue(key, out v)) return v;
				if (!background)
				{
					v = handler(trl, type);
					values[key] = v;
					return v;
				}
				if (fetching.Add(key))
				{
					System.Threading.ThreadPool.QueueUserWorkItem(_ =>
					{
						object fetched;
						try { fetched = handler(trl, type); }
						catch (Exception) { fetched = defaultValue; }
						lock (values) { values[key] = fetched; fetching.Remove(key); }
					});
				}
				return defaultValue;
			}
		}

		/// <summary>Forgets the values of a connection.</summary>
		public static void Invalidate(ITrl trl)
		{
			string prefix = (trl == null || trl.Connection == null ? string.Empty : trl.Connection.TypeTrlPath) + "|";
			lock (values)
				foreach (string k in values.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList()) values.Remove(k);
		}
	}

	/// <summary>The registry of caches.</summary>
	public class CacheManager
	{
		public static readonly CacheManager Instance = new CacheManager();

		public void InvalidateCache(string location, bool update) { LiveCache.InvalidateCache(location, update); }

		/// <summary>Drops every cache.</summary>
		public void ClearCache(bool update) { LiveCache.ClearAll(update); }
	}
}
