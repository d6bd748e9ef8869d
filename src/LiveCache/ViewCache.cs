/*
 * Invalidates the cached data tied to one view. It first drops the view's own sub-entries in the
 * live cache: compression, dependencies, indexes and triggers. It then drops the extended-property
 * lists of the view, its indexes and its triggers. The view's own entry is invalidated last,
 * through the base class. Schema, database and object names come from parsing TrlPath, and the
 * extended-property locations also need a resolved connection.
 */
using System;


using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class ViewCache : SimpleObjectCache
    {
        public ViewCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        /// <summary>
        /// The same update flag is passed to every invalidation call. Sub-entry paths are formed by
        /// appending a suffix to TrlPath, so a view path P yields P/INDEXES.
        /// </summary>
        public override void InvalidateCache(bool update)
        {
            TrlParser tp = new TrlParser(TrlPath);
            Connection conn = TrlScheme.ResolveConnection(TrlPath, false);

            string schema = tp.Schema;
            // The database name is read from the second element of the parser's Extra collection,
            // not from a dedicated property.
            string database = tp.Extra[1];
            string objectName = tp.DatabaseObject;

            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/OBJECTCOMPRESSIONTYPE", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/ESTIMATECOMPRESSION", update);

            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/FULLDEPENDENCES", update);

            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/INDEXES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/TRIGGERS", update);

            // Extended properties; without an open connection there are no lists to locate.
            if (conn == null)
            {
                // The view's own entry is still invalidated when the extended-property lists are
                // skipped.
                base.InvalidateCache(update);
                return;
            }
            ExtendedPropsObjectInfo objInfo = ExtendedPropsObjectInfo.GetViewInfo(conn, schema, database, objectName);
            string trlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlLocation, update);

            // The index and trigger lists are located with the same view identity as the view's
            // list, plus a null final argument.
            objInfo = ExtendedPropsObjectInfo.GetViewIndexInfo(conn, schema, database, objectName, null);
            trlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlLocation, update);

            objInfo = ExtendedPropsObjectInfo.GetViewTriggerInfo(conn, schema, database, objectName, null);
            trlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, objInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlLocation, update);

            // Runs after every dependent entry has been invalidated.
            base.InvalidateCache(update);
        }
    }
  
}
