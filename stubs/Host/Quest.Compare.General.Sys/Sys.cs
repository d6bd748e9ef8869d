// Stand-in for the maker's compare library: path helpers and a locked keyed dictionary.
using System;
using System.Collections.Generic;
using System.IO;

namespace Quest.Compare.General.Sys
{
	public static class PathHelper
	{
		/// <summary>Joins a folder and a file name; either part may be empty.</summary>
		public static string Combine(string path1, string path2)
		{
			if (string.IsNullOrEmpty(path1))
				return path2 ?? string.Empty;
			if (string.IsNullOrEmpty(path2))
				return path1;
			return Path.Combine(path1, path2);
		}

		/// <summary>True when two paths name the same place: case and trailing separators are ignored.</summary>
		public static bool Equals(string path1, string path2)
		{
			return string.Equals(Normalize(path1), Normalize(path2), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A file name made of the prefix, a unique part and the extension (if any).</summary>
		public static string GenerateUniqueFilename(string prefix, string extension)
		{
			string name = (prefix ?? string.Empty) + DateTime.Now.ToString("yyyyMMdd_HHmmss_") + Guid.NewGuid().ToString("N").Substring(0, 8);
			if (!string.IsNullOrEmpty(extension))
				name += extension.StartsWith(".") ? extension : "." + extension;
			return name;
		}

		private static string Normalize(string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;
			string result = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).Trim();
			while (result.Length > 1 && result[result.Length - 1] == Path.DirectorySeparatorChar)
				result = result.Substring(0, result.Length - 1);
			return result;
		}
	}

	/// <summary>A dictionary whose every operation takes the lock on SyncRoot.</summary>
	public class SynchronizedKeyedDictionarySimple<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		private readonly object _syncRoot = new object();

		public object SyncRoot
		{
			get { return _syncRoot; }
		}

		public int Count
		{
			get { lock (_syncRoot) return _items.Count; }
		}

		public TValue this[TKey key]
		{
			get { lock (_syncRoot) return _items[key]; }
			set { lock (_syncRoot) _items[key] = value; }
		}

		/// <summary>The entry of a type key, as the callers that key by type read it: the value under Key, the type under Value.</summary>
		public KeyValuePair<TValue, Type> this[Type key]
		{
			get { lock (_syncRoot) return new KeyValuePair<TValue, Type>(_items[(TKey)(object)key], key); }
		}

		public bool Contains(TKey key)
		{
			lock (_syncRoot) return _items.ContainsKey(key);
		}

		public void Add(TKey key, TValue value)
		{
			lock (_syncRoot) _items.Add(key, value);
		}

		public bool Remove(TKey key)
		{
			lock (_syncRoot) return _items.Remove(key);
		}
	}
}
