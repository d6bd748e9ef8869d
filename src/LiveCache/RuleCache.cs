/*
 * Cache entry for a rule. When it is invalidated, it first invalidates the cached
 * extended-properties list of the same rule, then itself, so both views are refreshed together.
 */
using System;

using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
	[Serializable]
	public sealed class RuleCache : SimpleObjectCache
	{

		public RuleCache (ITrl trl, object data) : base (trl, data)
		{
		}

		public override void InvalidateCache(bool update)
		{
			TrlParser parser = new TrlParser(TrlPath);
			Connection connection = TrlScheme.ResolveConnection(TrlPath, false);

			// The TRL's schema part holds the database name, and Extra[1] holds the owner.
			string schemaName = parser.Schema;
			string ownerName = parser.Extra[1];
			string ruleName = parser.DatabaseObject;
			// Without a connection the rule's object info cannot be looked up, so only this entry
			// is invalidated.
			if (connection == null)
			{
				base.InvalidateCache(update);
				return;
			}

			ExtendedPropsObjectInfo objInfo = ExtendedPropsObjectInfo.GetRuleInfo(connection, schemaName, ownerName, ruleName);
            string trlPath = Quest.Toad.SqlServer.Trl.ExtendedProperties.ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection, objInfo);

			Quest.Toad.Cache.LiveCache.InvalidateCache(trlPath, update);
			base.InvalidateCache(update);
		}
	}
}
