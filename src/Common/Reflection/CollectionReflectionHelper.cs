/*
 * Gathers the names of writable public instance properties declared on whichever collection types
 * a given type implements: IList<object>, IDictionary<object,object>, IList, IDictionary and
 * CollectionBase. Each match contributes the property names of that collection type, not of the
 * given type, and the results are merged with Union. Names are cached per collection type in a
 * shared dictionary guarded by its SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Quest.Compare.General.Sys;

namespace Quest.Toad.SqlServer.Common.Reflection
{
	public static class CollectionReflectionHelper
	{
		private static readonly SynchronizedKeyedDictionarySimple<Type, IEnumerable<string>> s_synchronizedKeyedDic = new SynchronizedKeyedDictionarySimple<Type, IEnumerable<string>>();

		public static IEnumerable<string> GetPropertiesNamesWritable_Collections(Type type)
		{
			// Returns null when the type matches none of the five collection types; Union drops
			// names repeated across matches.
			IEnumerable<string> lstPropertyNames = GetPropertiesNamesWritable_Collection<IList<object>>(type)
				;
			IEnumerable<string> lstProps = GetPropertiesNamesWritable_Collection<IDictionary<object, object>>(type)
				;
			if (lstProps != null)
				lstPropertyNames = (lstPropertyNames == null) ? lstProps : lstProps.Union(lstPropertyNames);

			lstProps = GetPropertiesNamesWritable_Collection<IList>(type)
				;
			if (lstProps != null)
				lstPropertyNames = (lstPropertyNames == null) ? lstProps : lstProps.Union(lstPropertyNames);

			lstProps = GetPropertiesNamesWritable_Collection<IDictionary>(type)
				;
			if (lstProps != null)
				lstPropertyNames = (lstPropertyNames == null) ? lstProps : lstProps.Union(lstPropertyNames);

			lstProps = GetPropertiesNamesWritable_Collection<CollectionBase>(type)
				;
			if (lstProps != null)
				lstPropertyNames = (lstPropertyNames == null) ? lstProps : lstProps.Union(lstPropertyNames);

			return lstPropertyNames;
		}

		public static IEnumerable<string> GetPropertyNames(Type type, bool bWritableOnly)
		{
			// The query is deferred, so reflection runs again each time the result is enumerated,
			// including when it is read back from the cache. With bWritableOnly false, every
			// public instance property is listed.
			var lstProperties =
				from propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				where (bWritableOnly ? propertyInfo.CanWrite : true)
				select propertyInfo.Name;
			return lstProperties;
		}

		private static IEnumerable<string> GetPropertiesNamesWritable_Collection<TCollection>(Type type) where TCollection : class
		{
			IEnumerable<string> lstPropertyNames = null;
			// The cache is keyed by the collection type rather than the inspected type, so it
			// holds at most five entries.
			if (typeof(TCollection).IsAssignableFrom(type))
			{
				lock(s_synchronizedKeyedDic.SyncRoot)
				{
				if (s_synchronizedKeyedDic.Contains(typeof(TCollection)))
				{
					lstPropertyNames = s_synchronizedKeyedDic[typeof(TCollection)].Key;

				}
				else
				{
					lstPropertyNames = GetPropertyNames(typeof(TCollection), true);
					s_synchronizedKeyedDic.Add(typeof(TCollection), lstPropertyNames);
				}
				}
			}
			return lstPropertyNames;
		}
	}
}
