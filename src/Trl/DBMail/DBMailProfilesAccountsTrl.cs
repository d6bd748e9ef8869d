/*
 * Lists Database Mail profiles with their accounts for one connection, using a SQL text registered
 * by the static Init. Init must run before any instance is built, because the constructor copies
 * that static into Sql. Query results are wrapped in a SqlServerListCache, and once a query
 * finishes the handler gives the result columns localized captions. MailProfilesList reads the
 * loaded FastTable afterwards, and GetDBMailProfilesAccountsTrl builds the locator string and the
 * instance together. The remaining members return fixed image, help and type values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.FastData;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.DBMail
{
    public sealed class DBMailProfilesAccountsTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        /// <summary>
        /// Shared by every instance and set only by Init, so it is null until Init has run.
        /// </summary>
        private static Sql listDBMailProfilesSql;

        public DBMailProfilesAccountsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = listDBMailProfilesSql;
            // Captions can only be renamed once a result table exists, so the renaming waits for
            // the QueryDone event.
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override string FilterString
        {
            get
            {
                // Only servers reporting major version 9 get the bare WHERE keyword; every other
                // version keeps the base class's filter text.
                if (Connection.Version.Major == 9)
                {
                    return "WHERE";
                }
                else
                {
                    return base.FilterString;
                }
            }
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable tbl = FastTable;
            if (tbl != null)
            {
                // Each call maps a result column name to a localized caption. The profile columns
                // and the account columns share the Identifier, Name and Description captions, so
                // both sets read alike.
                FastUtil.RenameCaption(tbl, ConstStrings.SqlTrlColumnName_Id, Global.GetString(typeof(DBMailProfilesAccountsTrl), "Identifier"));
                FastUtil.RenameCaption(tbl, ConstStrings.SqlTrlColumnName_Name, Global.GetString(typeof(DBMailProfilesAccountsTrl), "Name"));
                FastUtil.RenameCaption(tbl, ConstStrings.SqlTrlColumnName_Description, Global.GetString(typeof(DBMailProfilesAccountsTrl), "Description"));
                FastUtil.RenameCaption(tbl, "AccountId", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Identifier"));
                FastUtil.RenameCaption(tbl, "AccountPriority", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Priority"));
                FastUtil.RenameCaption(tbl, "AccountName", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Name"));
                FastUtil.RenameCaption(tbl, "AccountEmail", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Email"));
                FastUtil.RenameCaption(tbl, "AccountDescription", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Description"));
                FastUtil.RenameCaption(tbl, "AccountDisplayName", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Display Name"));
                FastUtil.RenameCaption(tbl, "AccoutReplyToEmail", Global.GetString(typeof(DBMailProfilesAccountsTrl), "Reply to Email"));
            }
        }

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                return 207;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                // Uses the same image whether the node is selected or not.
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        #endregion

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get
            {
                return "Database_Browser\\Object_Explorer.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return "Toad.chm";
            }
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

        public static void Init()
        {
            // Only a version 9.0 text is registered for this query.
            listDBMailProfilesSql = new Sql(typeof(DBMailProfilesAccountsTrl),
                    "ListDBMailProfiles",
                    "List Database Mail Profiles",
                    Query.DBMail.DBMailProfilesAccounts2005,
                    "SqlServer",
                    "9.0");
        }

        public List<string> MailProfilesList
        {
            get
            {
                List<string> mailProfiles = new List<string>();

                // A null or empty table yields an empty list, never null.
                if (FastTable != null && FastTable.Rows.Count > 0)
                {
                    string profilesList;
                    foreach (FastRow profileRow in FastTable.Rows)
                    {
                        // Column 1 holds the profile name, and a profile with several accounts
                        // spans several rows. Contains drops repeats and keeps first-seen order:
                        // rows A, B, A give [A, B].
                        profilesList = profileRow[1].ToString();
                        if (!mailProfiles.Contains(profilesList))
                        {
                            mailProfiles.Add(profilesList);
                        }
                    }
                }
                return mailProfiles;
            }
        }

        public static DBMailProfilesAccountsTrl GetDBMailProfilesAccountsTrl(IConnection connection)
        {
            // The parser starts from this connection's locator and only its type is replaced, so
            // the new instance lists profiles for the same connection.
            TrlParser dbmailProfiles = TrlHelper.GetParser(connection);
            dbmailProfiles.Type = "DBMAILPROFILES";
            return new DBMailProfilesAccountsTrl(dbmailProfiles.Trl, connection);
        }

    }
}
