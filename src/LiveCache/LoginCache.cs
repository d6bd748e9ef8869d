using System;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Logins;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// Clears a login's cached data together with the pages shown under it, so the login's
    /// properties, credentials, roles and mapped users reload after the login changes.
    /// </summary>
    [Serializable]
    public sealed class LoginCache : SimpleObjectCache
    {
        public LoginCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        public override void InvalidateCache(bool update)
        {
            // A login locator keeps the login name in the Schema slot.
            TrlParser parser = new TrlParser(this.TrlPath);
            IConnection connection = TrlScheme.ResolveConnection(this.TrlPath, false);

            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/PROPERTIES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/MAPPEDCREDENTIALS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/DATABASEROLES", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/USERMAPPING", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/OBJPERMISSIONS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/GRANTS", update);
            Quest.Toad.Cache.LiveCache.InvalidateCache(this.TrlPath + "/SCRIPT", update);
            // The server roles page has a locator of its own, built from the login name.
            if (connection != null)
            {
                Quest.Toad.Cache.LiveCache.InvalidateCache(LoginServerRolesTrl.GetTrlLocation(connection, parser.Schema), update);
            }

            base.InvalidateCache(update);
        }
    }
}
