/*
 * A serializable cache entry for a default object. Before its own data is dropped, it also
 * invalidates the cached extended-properties list of the same object. The connection is resolved
 * from the Trl path; if there is none, only the base invalidation runs.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class DefaultCache : SimpleObjectCache
    {
        public DefaultCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            TrlParser trl = new TrlParser(TrlPath);
            Connection connection = TrlScheme.ResolveConnection(TrlPath, false);
            if (connection == null)
            {
                base.InvalidateCache(update);
                return;
            }

            // Schema, Extra[1] and the object name from the parsed path identify the default whose
            // extended-properties list location is invalidated.
            ExtendedPropsObjectInfo epoi = ExtendedPropsObjectInfo.GetDefaultInfo(connection, trl.Schema, trl.Extra[1], trl.DatabaseObject);           
            string fullTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection, epoi);
            Quest.Toad.Cache.LiveCache.InvalidateCache(fullTrl, update);

            base.InvalidateCache(update);
        }
    }
}
