/*
 * Locator for index fragmentation data of one database, with a localized display name set at
 * construction. GetTrlLocator puts the database name in the schema slot and marks the INDEX type
 * with a single INDEXCAPACITY extra entry.
 */
using System;
using System.Data;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    public class IndexCMTrl : BaseTrl
    {
        public IndexCMTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Global.GetString(typeof(IndexCMTrl), "Index Fragmentation");
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            return new TrlParser(iconnection.TypeTrl) { Type = "INDEX", Schema = databaseName, Extra = new string[] { "INDEXCAPACITY" } }.Trl;
        }

        public static IndexCMTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocation = GetTrlLocator(iconnection, databaseName);
            IndexCMTrl t = new IndexCMTrl(trlLocation, iconnection);
            return t;
        }
    }
}
