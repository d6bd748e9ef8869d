/*
 * Lists database users with their Database Mail profiles as a filtered browser node, backed by one
 * query that Init registers for SQL Server "9.0". Init fills the static Sql, and the constructor
 * copies it into each instance, so Init has to run before any instance is built. Query results are
 * wrapped in a SqlServerListCache. When a query finishes, the QueryDone handler gives the id, name
 * and default-profile columns localized captions, while the other members return fixed image, help
 * and folder values for the tree.
 */
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Plugin;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.DBMail
{
    /// <summary>
    /// Filtered Trl for DBMail database users profiles
    /// </summary>
    public sealed class DBMailUsersProfilesTrl : SSFilteredSqlTrl, 
        ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Shared query definition. It stays null until Init runs, and every instance reads it at
        /// construction.
        /// </summary>
        private static Sql listDBMailProfilesSql;

        public DBMailUsersProfilesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = listDBMailProfilesSql;
            // Captions can only be renamed once the result table exists, so that work waits for
            // the QueryDone event.
            QueryDone += new System.EventHandler(QueryDone_EventHandler);
        }

        #region Overrides

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override string FilterString
        {
            get
            {
                // On a connection whose major version is 9, the filter text is just "WHERE"; any
                // other version uses the base class text.
                if (Connection.Version.Major == 9)
                {
                    return "WHERE";
                }
                return base.FilterString;
            }
        }

        private void QueryDone_EventHandler(object sender, System.EventArgs e)
        {
            FastTable ft = FastTable;

            if (ft != null)
            {
                // The generic Id/Name columns and the ProfileId/ProfileName columns are renamed to
                // the same captions, so either naming in the result ends up under "Identifier" and
                // "Name" headers.
                FastUtil.RenameCaption(ft, ConstStrings.SqlTrlColumnName_Id, Global.GetString(typeof(DBMailUsersProfilesTrl), "Identifier"));
                FastUtil.RenameCaption(ft, ConstStrings.SqlTrlColumnName_Name, Global.GetString(typeof(DBMailUsersProfilesTrl), "Name"));
                FastUtil.RenameCaption(ft, "ProfileName", Global.GetString(typeof(DBMailUsersProfilesTrl), "Name"));
                FastUtil.RenameCaption(ft, "ProfileId", Global.GetString(typeof(DBMailUsersProfilesTrl), "Identifier"));
                FastUtil.RenameCaption(ft, "IsDefaultProfile", Global.GetString(typeof(DBMailUsersProfilesTrl), "Default Profile"));
            
            }
        }
        #endregion

        #region ITrlImages Implementation

        public int ImageIndex
        {
            get { return 207; }
        }

        public int SelectedImageIndex
        {
            // The selected state reuses the normal image instead of a separate one.
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }
        #endregion

        #region ITrlHelpTopic Implementation

        public string HelpTopic
        {
            get { return @"Database_Browser\Object_Explorer.htm"; }
        }


        public string HelpFile
        {
            get { return @"Toad.chm"; }
        }
        #endregion

        #region ITrlType Members

        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            get { return null; }
        }

        public string SubFolder
        {
            get { return null; }
        }

        #endregion

        #region Init
        public static void Init()
        {
            listDBMailProfilesSql = new Sql(typeof(DBMailUsersProfilesTrl), "ListUsersDBMailProfiles",
                    "List Users with Mail Profiles", SqlServer.Query.DBMail.DBMailUsersProfiles2005, "SqlServer", "9.0");

        }
        #endregion
    }
}
