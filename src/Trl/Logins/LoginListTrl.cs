/*
 * Lists the server logins for a connection and turns each result row into a child LoginTrl that
 * carries the login's flags. Init must run first: it fills the static query set that every
 * constructor copies into Sql. The base class runs that query into FastTable. The instance
 * properties then read FastTable to give login records, names filtered by principal type code, and
 * version-dependent extra grid columns. The static helpers build the "LOGIN" location from the
 * connection's TypeTrl, so callers can get the list or just its names without knowing the location
 * format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    public sealed class LoginListTrl : SSFilteredSqlTrl,
                                       ITrlImages,
                                       ITrlHelpTopic,
                                       ITrlType,
                                       ITrlExtraColumnsAvailable
    {
        /// <summary>
        /// Shared by every instance and filled only by Init. Until Init has run, a new list gets a
        /// null Sql.
        /// </summary>
        internal static Sql loginListSql;

        public LoginListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            // Copies the shared query set; this is why Init has to be called before any
            // LoginListTrl is created.
            Sql = loginListSql;
        }

        public override string Name
        {
            get { return Common.Strings.GetLocalizedName("Logins"); }
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// Called once per result row. The login name goes into the Schema part of the child
        /// location, not DatabaseObject, and GetLoginNameList reads it back from there.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            parser.Schema = (string)row["Name"];

            LoginTrlData loginData = new LoginTrlData(this.Connection);

            loginData.LoginType = (string)row["Type"];
            // The last argument is the value used when the row gives none: HasAccess and Enabled
            // fall back to true, the other flags to false.
            loginData.IsSA = DoeUtils.ReadBoolField(row, "IsSA", false);
            loginData.DenyWindowsLogin = DoeUtils.ReadBoolField(row, "DenyWindowsLogin", false);
            loginData.HasAccess = DoeUtils.ReadBoolField(row, "HasAccess", true);
            loginData.Enabled = DoeUtils.ReadBoolField(row, "Enabled", true);
            loginData.IsLocked = DoeUtils.ReadBoolField(row, "IsLocked", false);
            loginData.IsExpired = DoeUtils.ReadBoolField(row, "IsExpired", false);
            return new LoginTrl(parser.Trl, Connection, loginData);
        }

        protected override string FilterString
        {
            get { return "WHERE"; }
        }

        public struct LoginRecord
        {
            public string LoginName;
            public bool IsSA;
            public string LoginType;
            public byte[] LoginSID;
            public override string ToString()
            {
                return this.LoginName;
            }
        }

        /// <summary>
        /// Returns the login name and isSA bit and login type, resulting in a
        /// collection of LoginRecord objects representing this list
        /// </summary>
        public List<LoginRecord> LoginsList
        {
            get
            {
                List<LoginRecord> tmpLoginList = new List<LoginRecord>();
                // Returns an empty list, not null, when nothing was loaded or the query found no
                // logins.
                if (FastTable == null || FastTable.Rows.Count < 1)
                {
                    return tmpLoginList;
                }

                LoginRecord tmpLoginRec;

                foreach (FastRow dr in FastTable.Rows)
                {
                    tmpLoginRec = new LoginRecord();
                    tmpLoginRec.LoginName = (string)dr["Name"];
                    // IsSA is read from the row only on a "SqlServer" connection; any other
                    // connection type reports false without reading the column.
                    if (Connection.Type == "SqlServer")
                    {
                        tmpLoginRec.IsSA = (bool)dr["IsSA"];
                    }
                    else
                    {
                        tmpLoginRec.IsSA = false;
                    }
                    tmpLoginRec.LoginType = (string)dr["Type"];
                    // The SID column is read as SqlBinary and stored as its plain byte array.
                    tmpLoginRec.LoginSID = ((System.Data.SqlTypes.SqlBinary)dr["LoginSID"]).Value;

                    tmpLoginList.Add(tmpLoginRec);
                }
                return tmpLoginList;
            }
        }


        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> columns = new List<TrlExtraColumn>();

                // The Azure test comes before the version test, so an Azure connection gets only
                // its three columns whatever its version number.
                if (Common.Utils.IsAzure(Connection))
                {
                    // Maps Enabled_ of 1 to 'Y' and 0 to 'N', and anything else, such as NULL, to
                    // an empty string.
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Enabled"), "CASE WHEN Enabled_ = 1 THEN 'Y' WHEN Enabled_ = 0 THEN 'N' ELSE '' END", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Creation Date"), "create_date", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Modification Date"), "modify_date", false));
                }
                else if (this.Connection.Version.Major >= 9)
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Grant to Connect"), "GrantToConnect_", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Enabled"), "CASE WHEN Enabled_ = 1 THEN 'Y' WHEN Enabled_ = 0 THEN 'N' ELSE '' END", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Locked"), "IsLocked_", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Expired"), "IsExpired_", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Creation Date"), "create_date", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Modification Date"), "modify_date", false));
                }
                else
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Grant to Connect"), "GrantToConnect_", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Enabled"), "CASE WHEN Enabled_ = 1 THEN 'Y' WHEN Enabled_ = 0 THEN 'N' ELSE '' END", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Creation Date"), "createdate", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(LoginListTrl), "Modification Date"), "updatedate", false));
                }

                return columns;
            }
        }

        public int ImageIndex
        {
            get { return 428; }
        }

        public int SelectedImageIndex
        {
            // Uses the same icon whether or not the node is selected.
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        public string HelpTopic
        {
            get { return "Logins\\Define_Login_Properties.htm"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        public bool InSchema
        {
            // Logins belong to the server, not to a database schema, so the node sits under
            // "Server Security" instead.
            get { return false; }
        }

        public string ParentDescription
        {
            get { return Common.Strings.GetLocalizedName("Server Security"); }
        }

        public string SubFolder
        {
            get { return null; }
        }

        /// <summary>
        /// Extracts the collection of all the Login principals that are strictly Windows logins
        /// </summary>
        public List<String> WindowsLoginNames
        {
            get
            {
                return GetPrincipals(new String[] { "U" });
            }
        }

        /// <summary>
        /// Extracts the collection of all the Server principals that are strictly Server Logins
        /// </summary>
        public List<String> SQLServerLoginNames
        {
            get
            {
                return GetPrincipals(new String[] { "S" });
            }
        }

        /// <summary>
        /// Extracts the collection of all the Server principals that are strictly not Server Logins nor Windows
        /// </summary>
        public List<String> AllExceptSQLServerAndWindowsLogins
        {
            get
            {
                return GetPrincipals(new String[] { "G", "C", "K" });
            }
        }

        /// <summary>
        /// Extracts the collection of all the Login principals that are Windows Groups
        /// </summary>
        public List<String> WindowsGroupLoginNames
        {
            get
            {
                return GetPrincipals(new String[] { "G" });
            }
        }

        /// <summary>
        /// Keeps the Name of each row whose Type equals one of the given codes, skipping null
        /// names. Unlike LoginsList there is no null check, so FastTable must already be loaded.
        /// </summary>
        private List<string> GetPrincipals(string[] type)
        {
            List<string> list = new List<string>(FastTable.Rows.Count);

            int idx;
            string name;
            foreach (FastRow row in FastTable.Rows)
            {
                // Array.IndexOf returns -1 when the row's type is not in the list. For example,
                // with codes { "G", "C", "K" } a row of type "S" is skipped.
                idx = Array.IndexOf(type, (string)row["Type"]);
                if (idx >= 0)
                {
                    name = (string)row["Name"];
                    if (name != null)
                    {
                        list.Add(name);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Registers one query per server kind and version string: SQL Server "8.0" and "9.0", and
        /// SqlAzure "10.25". The Sql object is given these to match against the connection.
        /// </summary>
        public static void Init()
        {
            loginListSql = new Sql(typeof(LoginListTrl), "LoginList",
                "Display Login List", 
                Query.Logins.LoginList2K, "SqlServer", "8.0");
            loginListSql.Add(Query.Logins.LoginList2005, "SqlServer", "9.0");

            loginListSql.Add(Query.Logins.AzureLoginList1_0, "SqlAzure", "10.25");
        }

        public static string GetLoginListTrlLocation(IConnection conn)
        {
            // Starts from the connection's own location and sets only the type, so the result
            // points at the login list of that connection.
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "LOGIN";
            return parser.Trl;
        }

        public static LoginListTrl GetLoginListTrl(IConnection conn)
        {
            return new LoginListTrl(GetLoginListTrlLocation(conn), conn);
        }

        /// <summary>
        /// Get the list of the logins defined for this connection (TOAD)
        /// </summary>
        public static List<string> GetLoginNameList(IConnection conn, bool withGroupLogin)
        {
            // Each call builds a new list object, and GetTrls gets the child TRLs from it.
            LoginListTrl t = new LoginListTrl(GetLoginListTrlLocation(conn), conn);

            List<string> l = new List<string>();
            // The foreach casts every child to LoginTrl, which holds because CreateTrl only makes
            // LoginTrl objects.
            foreach (LoginTrl trl in t.GetTrls())
            {
                // Group logins are dropped unless withGroupLogin is true. Names come from
                // Parser.Schema, where CreateTrl put the row's Name.
                if (withGroupLogin || !trl.IsGroupLogin)
                {
                    l.Add(trl.Parser.Schema);
                }
            }

            return l;
        }
    }
}
