/*
 * Invalidating an index's cache entry also invalidates the cached data around it, found from parts
 * of the index's TRL path. This covers its extended properties, the table and view entries and
 * their "/INDEXES" child lists, index CM, and fragmentation data for the limited, sampled and
 * detailed scanning modes. It also covers the index's columns, properties and spatial entries. If
 * no connection can be resolved, only the extended properties and the base invalidation are
 * handled. The base invalidation always runs last.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Tables;       //for TableTrl
using Quest.Toad.SqlServer.Trl.Views;        //for ViewTrl
using Quest.Toad.SqlServer.Trl.Indexes;         
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    using LiveCache = Quest.Toad.Cache.LiveCache;

    [Serializable]
    public sealed class IndexCache : SimpleObjectCache
    {

        public IndexCache(ITrl trl, object data) : base(trl, data) { }

        public override void InvalidateCache(bool update)
        {
            // Splits the path into schema, extra parts and object name, which are used to build
            // each related location.
            TrlParser parser = new TrlParser(TrlPath);
            // Runs before the connection check, so extended properties are invalidated in every
            // case.
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + "/EXTENDEDPROPERTIES", update);
            Connection conn = TrlScheme.ResolveConnection(TrlPath, false);
            // Without a connection the related locations cannot be built, so only the base entry
            // is invalidated.
            if (conn == null)
            {
                base.InvalidateCache(update);
                return;
            }
            string schemaName = parser.Schema;
            // Extra[1] and Extra[2] serve as the database and package parts for the table, view
            // and index locators.
            string dbName = parser.Extra[1];
            string pkgName = parser.Extra[2];
            string objName = parser.DatabaseObject;
            string trlLocation;
            
            trlLocation = TableTrl.GetTableTrlLocation(conn, schemaName, dbName, pkgName);
            string tableTrlLocation =trlLocation;
            
            trlLocation = ViewTrl.GetViewTrlLocation(conn, schemaName, dbName, pkgName);
            string viewTrlLocation = trlLocation;

            trlLocation = IndexCMTrl.GetTrlLocator(conn, schemaName);
            string indexCmTrlLocation = trlLocation;

            // One fragmentation location is built per scanning mode, since each mode is cached
            // separately.
            string indexesFragmentationLimitedTrlLocation = IndexesFragmentationTrl.GetTrlLocation(
                conn, schemaName, IndexesFragmentationTrl.ScanningModeLimited);

            string indexesFragmentationSampledTrlLocation = IndexesFragmentationTrl.GetTrlLocation(
                conn, schemaName, IndexesFragmentationTrl.ScanningModeSampled);

            string indexesFragmentationDetailedTrlLocation = IndexesFragmentationTrl.GetTrlLocation(
                conn, schemaName, IndexesFragmentationTrl.ScanningModeDetailed);

            trlLocation = TableIndexColumnsTrl.GetTrlLocator(conn, schemaName, dbName, pkgName, objName);
            string indexColumnsTrlLocation = trlLocation;

            trlLocation = IndexPropertiesTrl.GetTrlLocator(conn, schemaName, dbName, pkgName, objName);
            string indexPropertiesTrlLocation = trlLocation;

            trlLocation = IndexSpatialTrl.GetTrlLocator(conn, schemaName, dbName, pkgName, objName);
            string indexSpatialTrlLocation = trlLocation;

            Quest.Toad.Cache.LiveCache.InvalidateCache(tableTrlLocation, update);
            // The "/INDEXES" child lists are always invalidated with true, whatever the caller
            // passed for update.
            Quest.Toad.Cache.LiveCache.InvalidateCache(tableTrlLocation + "/INDEXES", true);

            Quest.Toad.Cache.LiveCache.InvalidateCache(viewTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(viewTrlLocation + "/INDEXES", true);

            Quest.Toad.Cache.LiveCache.InvalidateCache(indexCmTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexesFragmentationLimitedTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexesFragmentationSampledTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexesFragmentationDetailedTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexColumnsTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexPropertiesTrlLocation, update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(indexSpatialTrlLocation, update);
            

            // Runs after the related entries, so this index's own entry is the last one
            // invalidated.
            base.InvalidateCache(update);
        }
    }

}
