using System;

using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Cache for one schema that also invalidates the extended-properties list cached beneath it.
    /// </summary>
    [Serializable]
    public sealed class SchemaCache : SimpleObjectCache
    {
        /// <summary>
        /// Constructs a new Schema cache
        /// </summary>
        /// <param name="trl">Source object</param>
        /// <param name="data">The data to cache</param>
        public SchemaCache(ITrl trl, Object data) : base(trl, data)
        {
        }

        /// <summary>
        /// Re-caches the Schema data in db and, if successful, updates the cache
        /// </summary>
        /// <param name="update">True to retrieve data from source and update cache</param>
        public override void InvalidateCache(bool update)
        {
            // The schema and object names are taken from this cache's own TRL path, so the child
            // location is built for the same object.
            TrlParser parser = new TrlParser(this.TrlPath);
            Quest.Toad.Db.Connection conn = TrlScheme.ResolveConnection(this.TrlPath, false);
            string schemaname = parser.Schema;
            string t_name = parser.DatabaseObject;
            if (conn == null)
            {
                base.InvalidateCache(update);
                return;
            }
            
            // Invalidate and refresh the child extended properties object cache for this schema
            ExtendedPropsObjectInfo objectI = ExtendedPropsObjectInfo.GetSchemaObjectInfo(schemaname, t_name);
            // The child cache is invalidated before the base call, with the same update flag, so a
            // refresh here also refreshes the child extended-properties list.
            String epoltTrlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objectI);
                Quest.Toad.Cache.LiveCache.InvalidateCache(epoltTrlLocation, update);

            base.InvalidateCache(update);
        }
    }
}
