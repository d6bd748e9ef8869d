/*
 * Clears cached data for a database user. When the TRL path resolves to a connection, it first
 * clears that user's extended-property list, located from the schema and object name in the path.
 * It then clears its own entry through the base class.
 */
using System;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.LiveCache
{
    #region UserCache
    /// <summary>
    /// User Cache class.
    /// </summary>
    [Serializable]
    public sealed class UserCache : SimpleObjectCache
    {
        public UserCache(ITrl trl, object data) : base(trl, data) { }

        public override void InvalidateCache(Boolean update)
        {
            IConnection conn = TrlScheme.ResolveConnection(base.TrlPath, false);
            TrlParser parser = new TrlParser(base.TrlPath);
            string schema = parser.Schema;
            string user = parser.DatabaseObject;
            // With no connection the extended-property locator cannot be built, so only the base
            // entry is cleared.
            if (conn == null)
            {
                base.InvalidateCache(update);
                return;
            }
            // Unlike the function lookup, the user info is built without the connection version.
            ExtendedPropsObjectInfo exInfo = ExtendedPropsObjectInfo.GetUserObjectInfo(schema, user);
            string transl = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(conn, exInfo);
            Quest.Toad.Cache.LiveCache.InvalidateCache(transl, update);

            base.InvalidateCache(update);
        }
    }
    #endregion
}
