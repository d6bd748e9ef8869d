/*
 * Makes a server-level cache also listen on a path of type DATABASEDEFAULTPARAMETERS that is built
 * from the cache's own location.
 */
using System;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class ServerCache: InvalidationByPathCache
    {
        public ServerCache(ITrl trl, object data):base(trl, data)
        {
            
        }

        public override object[] GetListenPathsAdditional()
        {
            // The path starts from this cache's location, has its type replaced and its schema
            // cleared.
            TrlParser parser = new TrlParser(this.TrlPath);
            parser.Type = @"DATABASEDEFAULTPARAMETERS";
            parser.Schema = null;

            object[] o = new object[] { parser };
            return o;
        }
    }
}
