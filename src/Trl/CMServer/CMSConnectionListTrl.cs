using System;

using Quest.FastData;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.CMServer
{
    /// <summary>
    /// List of the server connections registered on a central management server (name, server
    /// name, description and the id of the group each belongs to). The connection form grafts
    /// them under their groups from CMSGroupListTrl. Its query is registered once by Init and
    /// shared by every instance.
    /// </summary>
    public sealed class CMSConnectionListTrl : SSFilteredSqlTrl, ITrlImages
    {
        private int _imageIndex = 684;

        private static Sql s_sql;

        public CMSConnectionListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // s_sql is only set by Init, so Init must run before any instance is built or the list
            // has no query.
            Sql = s_sql;

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            // After each query, adds an int NodeId column set to -1 on every row; the connection
            // form stores there the tree node each connection is placed under. Skipped when the
            // result has no columns.
            FastTable ft = FastTable;

            if (ft.Columns.Count > 0)
            {
                ft.BeginLoadData();

                ft.Columns.Add(
                    new FastColumn(ConstStrings.SqlTrlColumnName_NodeId, typeof(int)));
                // The new column is the last one, so its position is Count - 1.
                int index = ft.Columns.Count - 1;
                foreach (FastRow fr in ft.Rows)
                {
                    fr[index] = -1;
                }

                ft.EndLoadData();
            }
        }

        #region ITrlNameable Members

        public override string Name
        {
            get
            {
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Central Management Server Connections");
            }
        }

        #endregion

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                return _imageIndex;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return _imageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }

        #endregion

        #region externals

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.SqlServerListCache(this, data);
        }

        protected override bool HasCount
        {
            get
            {
                return true;
            }
        }

        public override Type FilterInfoType
        {
            get
            {
                return typeof(SSSqlFilterInfo);
            }
        }
       
        protected override string FilterString
        {
            get
            {
                return "WHERE";
            }
        }
      
        #endregion

        public static void Init()
        {
            s_sql = new Sql(typeof(CMSConnectionListTrl), "CMSConnectionList", "Get a list of Central Management Server connections");

            s_sql.Add(Quest.Toad.SqlServer.Query.CMServer.CMSConnectionList2008, "SqlServer", "9.0" /* Minimum version is 2005 */);
        }
       /// <summary>
       /// Location is the connection's type path with "CMSCONNECTIONS" appended directly, with no
       /// separator added.
       /// </summary>
       public static string GetTrlLocation(IConnection connection)
            {
               return connection.TypeTrlPath+"CMSCONNECTIONS";
            }

            public static CMSConnectionListTrl GetTrl(IConnection connection)
            {
                return new CMSConnectionListTrl(GetTrlLocation (connection), connection);
            }
    }
}
