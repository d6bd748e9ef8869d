/*
 * Clears the cached data that depends on a user-defined function. The schema, the second extra
 * segment and the object name are all read from this cache's TRL path. The full-dependences entry
 * is always cleared first. When the path resolves to a connection, the table-parameter column list
 * and three extended-property lists (for the function, its columns and its parameters) are also
 * cleared. The base class then clears this cache's own entry last.
 */
using System;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    #region UdfCache
    /// <summary>
    /// Udf Cache class.
    /// </summary>
    [Serializable]
    public sealed class UdfCache : SimpleObjectCache
    {
        public UdfCache(ITrl trl, object data) : base(trl, data) { }

        public override void InvalidateCache(Boolean update)
        {
            TrlParser parser = new TrlParser(base.TrlPath);
            // The result can be null; the check below relies on that and skips every
            // connection-based locator.
            IConnection conn = TrlScheme.ResolveConnection(base.TrlPath, false);
            string schema = parser.Schema;
            // The path must carry at least two extra segments, because index 1 is read directly.
            string type = parser.Extra[1];
            string function = parser.DatabaseObject;
            ExtendedPropsObjectInfo exInfo;

            //Fulldependences cache
            Quest.Toad.Cache.LiveCache.InvalidateCache(base.TrlPath + "/FULLDEPENDENCES", update);

            // Without an open connection there are no lists to locate.
            if (conn == null)
            {
                // Without a connection, only the full-dependences entry and this cache's own entry
                // are cleared.
                base.InvalidateCache(update);
                return;
            }

            //Refresh Parameters:
            Quest.Toad.Cache.LiveCache.InvalidateCache(UdfTableParameterColumnsTrl.GetTrlLocator(conn, schema, type, function), update);


            exInfo = ExtendedPropsObjectInfo.GetFunctionInfo(conn.Version, schema, type, function);
            string transl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, exInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(transl, update);

            // Null is passed for the column argument, and the resulting extended-property list is
            // cleared.
            exInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(conn.Version, schema, type, function, null);
            transl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, exInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(transl, update);

            exInfo = ExtendedPropsObjectInfo.GetFunctionParameterInfo(conn.Version, schema, type, function, null);
            transl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, exInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(transl, update);

            // The base invalidation runs after the dependent lists, so this object's own entry is
            // dropped last.
            base.InvalidateCache(update);
        }
    }
    #endregion
}
