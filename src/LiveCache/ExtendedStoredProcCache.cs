/*
 * Keeps a cached procedure entry and its extended-properties list in step. When invalidated over a
 * live connection, it finds the procedure's extended-properties list location, invalidates that
 * cached list, then invalidates itself with the same update flag. Without a connection, only the
 * base invalidation runs.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Summary description for ExtendedStoredProcCache.
    /// </summary>
    [Serializable]
    public sealed class ExtendedStoredProcCache : SimpleObjectCache
    {
        public ExtendedStoredProcCache(ITrl trl, object data) : base(trl, data) { }

        /// <summary>
        /// Invalidates this cache with option to rebuild it.
        /// </summary>
        /// <param name="update">a flag specifying whether to lazily update the cache</param>
        public override void InvalidateCache(bool update)
        {
            TrlParser trl = new TrlParser(TrlPath);
            Db.Connection conn = TrlScheme.ResolveConnection(TrlPath, false);
            string databaseName = trl.Schema;
            // The location segments are read as this layout stores them: Schema holds the
            // database, DatabaseObject holds the schema, and the second Extra entry holds the
            // procedure name.
            string procedureName = trl.Extra[1];
            string schemaName = trl.DatabaseObject;
            if (conn == null)
            {
                base.InvalidateCache(update);
                return;
            }
            ExtendedPropsObjectInfo refObject = ExtendedPropsObjectInfo.GetExProcedureInfo(conn, databaseName, procedureName, schemaName);
            string trlPath = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, refObject);
            // The dependent properties list is invalidated before this cache itself.
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlPath, update);
            base.InvalidateCache(update);
        }
    }
}
