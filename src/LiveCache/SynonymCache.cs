/*
 * Clears the cached data for a database synonym, first clearing the cache entry for the synonym's
 * extended-properties list when a connection can be found for its TRL path. The schema, server and
 * synonym name are read from that path and are used to build the extended-properties lookup.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Security.Permissions;

using Quest.Toad.Cache;

using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class SynonymCache : SimpleObjectCache
    {
        public SynonymCache(ITrl trl, object data) : base(trl, data) {}
        
        public override void InvalidateCache(bool update)
        {
            TrlParser trlParser = new TrlParser(TrlPath);
            Connection connection = TrlScheme.ResolveConnection(TrlPath, false);

            string schemaFullName = trlParser.Schema;
            // The server name comes from the second extra segment of the parsed path, so paths for
            // synonyms must carry at least two extra segments.
            string serverName = trlParser.Extra[1];
            string synonymName = trlParser.DatabaseObject;

            ExtendedPropsObjectInfo synonymInfo =
                                        ExtendedPropsObjectInfo.GetSynonymInfo(schemaFullName, serverName, synonymName);

            // Without a connection the extended-properties location cannot be built, so only this
            // cache's own data is cleared.
            if (connection == null)
            {
                base.InvalidateCache(update);
                return;
            }
            string extPropsTrl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection,
                                                                                              synonymInfo);
            // The dependent extended-properties list is cleared first, then the base class clears
            // this synonym's entry.
            Quest.Toad.Cache.LiveCache.InvalidateCache(extPropsTrl, update);

            base.InvalidateCache(update);
        }
    }
}
