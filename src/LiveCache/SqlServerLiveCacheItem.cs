/*
 * Live-cache entries for a database's view list and for a database node; each clears related cache
 * locations before running the base invalidation. ViewListCache also clears the DBOBJECT location
 * built from its own path. DatabaseCache clears fixed child lists under its path and, when a
 * connection resolves, the extended-property and filegroup lists built from the database schema.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class ViewListCache : SqlServerListCache
    {
        public ViewListCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            //Invalidate DBObject cache
            var trlParser = new TrlParser(TrlPath);
            // The same TRL, with only its Type set to DBOBJECT, is invalidated along with the view
            // list.
            trlParser.Type = "DBOBJECT";
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlParser.Trl, update);

            // Base invalidation runs last, after the related entries have been cleared.
            base.InvalidateCache(update);
        }
    }

    [Serializable]
    public sealed class DatabaseCache : SimpleObjectCache
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">trl</param>
        /// <param name="data">data</param>
        public DatabaseCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            var trlParser = new TrlParser(TrlPath);
            // May be null; every step that needs the connection sits inside the check below.
            var connection = TrlScheme.ResolveConnection(TrlPath, false);
            var databaseSchema = trlParser.Schema;

            // Extended properties and filegroups use their own TRL locations built from the
            // database schema, not child paths under TrlPath, so they are resolved separately.
            // Without an open connection there are no such lists to locate.
            if (connection != null)
            {
                var extendedPropsObjInfo = ExtendedPropsObjectInfo.GetDatabaseInfo(databaseSchema);

                var extPropsListTrlLoc = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection, extendedPropsObjInfo);
                Quest.Toad.Cache.LiveCache.InvalidateCache(extPropsListTrlLoc, update);

                var databaseFilegroupsTrlLoc = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrlLocation(connection, databaseSchema);
                Quest.Toad.Cache.LiveCache.InvalidateCache(databaseFilegroupsTrlLoc, update);
            }
            // This and the following child paths are cleared whether or not a connection was
            // found.
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/DATABASEFILES", update);

            //Invalidate Databases cache
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/PROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/OPTIONS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/FILEGROUPS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/FILES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/GRANTS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/EXTENDEDPROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(TrlPath + @"/SCRIPT", update);

            base.InvalidateCache(update);
        }

        /// <summary>
        /// Returns false; the child lists this cache knows about are cleared one by one in
        /// InvalidateCache.
        /// </summary>
        public override bool InvalidateChilds
        {
            get
            {
                return false;
            }
        }
    }
}
