/*
 * Invalidates a database trigger's cache entry. When the trigger's path resolves to a connection,
 * it first invalidates the cached extended-properties list for that trigger, located from the
 * schema and object parsed out of the path, and then clears the entry itself.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.LiveCache
{
	[Serializable]
	public sealed class DatabaseTriggerCache : SimpleObjectCache
	{
		public DatabaseTriggerCache(ITrl trl, object data)
			: base(trl, data) { }

		public override void InvalidateCache(bool update)
		{
			Connection connection = TrlScheme.ResolveConnection(TrlPath, false);
			TrlParser parser = new TrlParser(TrlPath);
			string schema = parser.Schema;
			string value = parser.DatabaseObject;
			// Without a connection the extended-properties location cannot be built, so only the
			// trigger's own entry is cleared.
			if (connection == null)
			{
				base.InvalidateCache(update);
				return;
			}


			ExtendedPropsObjectInfo epInfo = ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(schema, value);
			string trl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection, epInfo);

			// The dependent list is cleared before the base entry.
			Quest.Toad.Cache.LiveCache.InvalidateCache(trl, update);
			base.InvalidateCache(update);
		}
	}
}
