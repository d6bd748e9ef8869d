/*
 * Lists the Database Mail accounts of a SQL Server connection as a filtered query node. The static
 * Init builds the shared query, and each constructor assigns it to the instance. The constructor
 * also subscribes to QueryDone, so that after each query the raw result column names are replaced
 * with localized captions. Results are wrapped in a SqlServerListCache. The image, help and type
 * interface members return fixed values.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Text;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.DBMail
{
    /// <summary>
    /// DBMailAccountListTrl
    /// </summary>
	public sealed class DBMailAccountListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Shared by all instances and null until Init assigns it, so Init has to run before any
        /// instance is constructed.
        /// </summary>
        private static Sql listDBMailAccountsSql;

        /// <summary>
        /// Constructor for trl
        /// </summary>
        public DBMailAccountListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Copies the static query reference at construction time, so instances built before a
            // later Init call keep the earlier query.
            this.Sql = listDBMailAccountsSql;
            // Hooks the caption renaming to query completion, so captions are rewritten every time
            // the query finishes.
            this.QueryDone += new EventHandler(QueryDone_EventHandler);
        }
        #region encapsulate cache
        protected override object EncapsulateData(object data)
        {
            // Wraps the raw query result in a list cache bound to this node.
            return new SqlServerListCache(this, data);
        }
        #endregion

        protected override string FilterString
        {
            get
            {
                // Connections with major version 9 get "WHERE" as the filter prefix, and every
                // other major version falls back to the base class value.
                if (Connection.Version.Major == 9)
                    return "WHERE";
                else
                    return base.FilterString;
            }
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = this.FastTable;
            // When the query produced no table, the handler leaves everything as it is.
            if (table != null)
            {
                // Each call maps one result column name to a localized caption, so the names here
                // must match the column names the query returns.
                FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Id, Global.GetString(typeof(DBMailAccountListTrl), "Identifier"));
                FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Name, Global.GetString(typeof(DBMailAccountListTrl), "Name"));
                FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Description, Global.GetString(typeof(DBMailAccountListTrl), "Description"));
                FastUtil.RenameCaption(table, "Email", Global.GetString(typeof(DBMailAccountListTrl), "Email"));
                FastUtil.RenameCaption(table, "DisplayName", Global.GetString(typeof(DBMailAccountListTrl), "Display Name"));
                FastUtil.RenameCaption(table, "ReplyToEmail", Global.GetString(typeof(DBMailAccountListTrl), "Reply to Email"));
                FastUtil.RenameCaption(table, "ServerName", Global.GetString(typeof(DBMailAccountListTrl), "Server Name"));
                FastUtil.RenameCaption(table, "Port", Global.GetString(typeof(DBMailAccountListTrl), "Port"));
                FastUtil.RenameCaption(table, "UserName", Global.GetString(typeof(DBMailAccountListTrl), "User Name"));
                FastUtil.RenameCaption(table, "CredentialId", Global.GetString(typeof(DBMailAccountListTrl), "Credential Identifier"));
                FastUtil.RenameCaption(table, "UsDefaultCredentials", Global.GetString(typeof(DBMailAccountListTrl), "Use Default Credentials"));
                FastUtil.RenameCaption(table, "EnableSSL", Global.GetString(typeof(DBMailAccountListTrl), "Enable SSL"));
                FastUtil.RenameCaption(table, "CredentialName", Global.GetString(typeof(DBMailAccountListTrl), "Credential Name"));
                FastUtil.RenameCaption(table, "CredentialIdentity", Global.GetString(typeof(DBMailAccountListTrl), "Credential Identity"));
            }
        }

        #region ITrlImages Members
        public int ImageIndex
        {
            // Fixed index into the shared image list, and SelectedImageIndex reuses it so the node
            // looks the same when selected.
            get { return 207; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }
        #endregion

        #region ITrlHelpTopic members
        public string HelpTopic
        {
            // Topic path inside the compiled help file named by HelpFile.
            get { return @"Database_Browser\Object_Explorer.htm"; }
        }

        public string HelpFile
        {
            get { return "Toad.chm"; }
        }
        #endregion

        #region ITrlType members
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

        #region Unification of queries on version
        public static void Init()
        {
            // Registers the DBMailAccountList2005 query text for SqlServer 9.0 under the key
            // "ListDBMailAccounts", replacing whatever a previous Init call stored.
            listDBMailAccountsSql = new Sql(typeof(DBMailAccountListTrl), "ListDBMailAccounts",
                "List Database Mail Accounts",
                Quest.Toad.SqlServer.Query.DBMail.DBMailAccountList2005, "SqlServer", "9.0");
        }

        #endregion
    }
}
