/*
 * Shows who holds permissions on one symmetric key. It turns the raw privilege code and permission
 * state into a readable privilege name and three checkbox columns. After the query finishes, the
 * handler hides the raw columns, inserts computed columns right after them and fills each row. It
 * then starts the live cache listening on the connection's common paths. Results are wrapped in a
 * listening live cache, which is what the handler looks for before starting. Init must run first
 * so the constructor assigns a built statement, and it registers a 9.0 query only.
 */
using System;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
    sealed internal class SymmetricKeyGrantsTrl : ShowTrl
    {
        #region === Static ===
        private static Sql symmetricKeyGrantsSql;

        #endregion

        #region === Constructors and Page Methods ===
        
        public SymmetricKeyGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile ="Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";
            Name = Strings.GetLocalizedName("Permissions");
            Sql = symmetricKeyGrantsSql;
            Parameters = new SqlParameter[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject)
            };
            QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // When the query returned no columns, all reshaping is skipped, and so is starting the
            // cache listener.
            if (table != null && table.Columns.Count > 0)
            {
                FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(SymmetricKeyGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(SymmetricKeyGrantsTrl), "Grantee"));
                FastUtil.HideColumn(table, "GranteeType");
                int index = 0;
                FastUtil.HideColumn(table, "Privilege");
                // Inserting at index+1 puts PrivilegeStr right after the hidden Privilege column;
                // if Privilege is at 3, PrivilegeStr lands at 4.
                index = table.Columns.IndexOf("Privilege");
                table.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(SymmetricKeyGrantsTrl), "Privilege"));
                FastUtil.HideColumn(table, "PermissionState");
                // The same pre-increment chains Grant, With Grant and Deny after PermissionState:
                // if PermissionState is at 6, they land at 7, 8 and 9 in that order.
                index = table.Columns.IndexOf("PermissionState");
                table.Columns.Insert(++index, new FastColumn("Grant", typeof (bool)));
                FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(SymmetricKeyGrantsTrl), "Grant"));
                table.Columns.Insert(++index, new FastColumn("With Grant", typeof (bool)));
                FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(SymmetricKeyGrantsTrl), "With Grant"));
                table.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(SymmetricKeyGrantsTrl), "Deny"));
                foreach (FastRow row in table.Rows)
                {
                    // The raw Privilege code is turned into a name through this object, and all
                    // three flags come from the same PermissionState string, each through its own
                    // helper.
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }
                // The cast gives null unless EncapsulateData's listener cache is what GetLiveCache
                // returns, and in that case listening is skipped.
                DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (cache != null)
                {
                    string[] paths = Utils.CommonListenPaths(this.Connection).ToArray();
                    // Listening starts only after every row is filled, and it is tied to this
                    // object's location.
                    cache.StartListen(paths, this.Location);
                }
            }

        }
        #endregion === Constructors and Page Methods ===

        #region === Event Handlers ===
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }
        #endregion === Event Handlers ===

        #region === statics ===

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Null for the child factory means a plain grid with no detail view.
            BaseGridViewControl ctx = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ctx.Trl = trl;
            return ctx;
        }

        public static void Init()
        {
            symmetricKeyGrantsSql = new Sql(typeof(SymmetricKeyGrantsTrl), "SymmetricKeyGrants", "List Symmetric Key Grants", Query.SymmetricKeys.SymmetricKeyGrants2005, "SqlServer", "9.0");
        }


        #endregion === statics ===
    }
}
