/*
 * Invalidates the cached data for one stored procedure and the cache entries derived from it.
 * InvalidateCache parses the object's TrlPath and resolves its connection. With a connection, it
 * clears the extended-property lists of the procedure and of its parameters, then the
 * full-dependences entry. The base cache is cleared last in both paths.
 */
using System;

namespace Quest.Toad.SqlServer.LiveCache
{
    using Quest.Toad.Cache;
    using Quest.Toad.Trl;
    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
    using Quest.Toad.SqlServer.Trl.ExtendedProperties;
    using Quest.Toad.Db;

    [Serializable]
    public sealed class StoredProcCache : SimpleObjectCache 
    {
        public StoredProcCache(ITrl trl, Object data)
            : base(trl, data)
        { }

        #region SimpleObjectCache members
        public override void InvalidateCache(bool update)
        {
            TrlParser parser = new TrlParser(this.TrlPath);
            Connection connection = TrlScheme.ResolveConnection(this.TrlPath, false);
            ExtendedPropsObjectInfo info;
            // Without a connection there is no server version, so the extended-property locations
            // cannot be built. Only the full-dependences entry and the base cache are cleared.
            if (connection == null)
            {
                LiveCache.InvalidateCache(this.TrlPath + "/FULLDEPENDENCES", update);
                base.InvalidateCache(update);
                return;
            }

            info = ExtendedPropsObjectInfo.GetProcedureInfo(
                connection.Version,
                parser.Schema, 
                parser.Extra[(int)TrlScheme.ProcedureType.Procedure], 
                parser.DatabaseObject
            );
            String location = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(
                connection, 
                info
            );
            Quest.Toad.Cache.LiveCache.InvalidateCache(location, update);

            // The same lookup is repeated for the procedure's parameters, passing null as the last
            // argument. This clears the parameter property list separately from the procedure's
            // own list.
            info = ExtendedPropsObjectInfo.GetProcedureParameterInfo(
                connection.Version,
                parser.Schema, 
                parser.Extra[(int)TrlScheme.ProcedureType.Procedure], 
                parser.DatabaseObject,
                null
            );
            location = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(
                connection, 
                info
            );
            Quest.Toad.Cache.LiveCache.InvalidateCache(location, update);

            // clear fulldependences as well
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/FULLDEPENDENCES", update);

            base.InvalidateCache(update);
        }
        #endregion
    }
}
