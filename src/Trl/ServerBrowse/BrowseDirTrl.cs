/*
 * Lists the files and folders of one directory on the server. The constructor builds a locator
 * from the connection's type prefix, "BROWSEDIRECTORY//" and the path, binds the path as
 * @Directory, and uses the shared Sql that Init fills with the version 8.0 query. Once the query
 * has filled FastTable, DirectoryList and FileList split its rows by the flag in column 2 and
 * return the names in column 0. Cached results are wrapped in a DBObjectLiveCache.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServerBrowse
{
    sealed class BrowseDirTrl : SqlTrl
    {
        string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// The raw path is part of the locator, so each distinct path gives a distinct locator.
        /// </summary>
        public BrowseDirTrl(IConnection con, string path)
            : base(con.TypeTrl.ToString() + "BROWSEDIRECTORY//" + path, con)
        {
            SqlParameter paramDir = new SqlParameter("@Directory", path);

            this.Parameters = new object[] { paramDir };
            this.path = path;

            // This reuses the static info object, so Init must have run before any instance is
            // built.
            base.Sql = info;
        }

        public static void Init()
        {
            info.Add(Quest.Toad.SqlServer.Query.ServerBrowse.DirectoryList2k, "SqlServer", "8.0");
        }

        public override void InvalidateCache()
        {
            base.InvalidateCache();
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        static Sql info =
            new Sql(typeof(BrowseDirTrl), "BrowseDirTrl",
                    "Get information for file and folders in specified directory ");

        /// <summary>
        /// Each call scans the whole table and builds a new array. A row is kept when column 2 is 1
        /// for files or 0 for folders. A row with any other value is in neither list, and a value
        /// that is not a boxed int makes the cast throw.
        /// </summary>
        private string[] ListObjects(bool file)
        {
            List<string> list = new List<string>();
            foreach (FastRow row in FastTable.Rows)
            {
                if ((int)row[2] == (file ? 1 : 0))
                {
                    string s = (string)row[0];
                    list.Add(s);
                }
            }
            return list.ToArray();
        }
        
        public string[] DirectoryList
        {
            get { return ListObjects(false); }
        }

        public string[] FileList
        {
            get { return ListObjects(true); }
        }
    }
}
