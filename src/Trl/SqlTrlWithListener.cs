/*
 * Provides a query node whose cached data is wrapped in a live cache that can listen for changes.
 * After each query it starts that cache listening on the connection's common paths under this
 * node's locator. Its QueryDone handler is added on top of the one SSSqlTrl registers in its own
 * constructor.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Trl
{
    public class SqlTrlWithListener : SSSqlTrl
    {
        public SqlTrlWithListener(string trl, IConnection connection) : base(trl, connection) 
        {
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.DBObjectLiveCacheWithListener(this, data);
        }

        protected virtual void QueryDone_EventHandler(object sender, EventArgs e)
        {
            // The listen paths are taken from the connection on every completed query.
            List<string> listenPath = Quest.Toad.SqlServer.Common.Utils.CommonListenPaths(Connection);

            DBObjectLiveCacheWithListener liveCache = this.GetLiveCache() as DBObjectLiveCacheWithListener;

            // If the live cache is absent or of another type, no listening is started.
            if (liveCache != null)
            {
                liveCache.StartListen(listenPath.ToArray(), this.Location);
            }
        }
    }
}
