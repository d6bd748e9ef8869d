/*
 * Lists the permissions granted on one table or view in a master/detail grid; rows for
 * column-level permissions can open a detail list of those columns. After the query completes, the
 * handler hides the raw columns and inserts a privilege name column plus Grant, With Grant and
 * Deny flags. It fills these per row with helpers chosen by the ColumnPermissions flag, then
 * starts the live cache listener. DetailTrl and CreateChildTrl both build child objects from a
 * selected row. Init registers query texts for versions 8.0 and 9.0 and an Azure variant, and it
 * must run before construction.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    sealed internal class TableGrantsTrl : SSShowTrl, ITrlDetail
    {
        #region === Static ===
        private static Sql tableGrantsSql;

        #endregion

        #region === Constructors and Page Methods ===
        
        public TableGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Tables\Tables.htm";
            Name = Strings.GetLocalizedName("Permissions");
            Sql = tableGrantsSql;
            // Owner comes from extra slot 1 of the parsed location, so the location must carry at
            // least two extra segments.
            Parameters = new SqlParameter[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject),
                new SqlParameter("@Owner", Parser.Extra[1])
            };
            QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0)
            {
                // Reshaping and row filling happen between BeginLoadData and EndLoadData, and
                // listening starts only after EndLoadData.
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(TableGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(TableGrantsTrl), "Grantee"));
                FastUtil.HideColumn(table, "GranteeType");
                int index = 0;
                FastUtil.HideColumn(table, "Privilege");
                index = table.Columns.IndexOf("Privilege");
                table.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(TableGrantsTrl), "Privilege"));
                FastUtil.HideColumn(table, "PermissionState");
                // Pre-increments chain the three flag columns after PermissionState; if
                // PermissionState is at 5, Grant goes to 6, With Grant to 7 and Deny to 8.
                index = table.Columns.IndexOf("PermissionState");
                table.Columns.Insert(++index, new FastColumn("Grant", typeof (bool)));
                FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(TableGrantsTrl), "Grant"));
                table.Columns.Insert(++index, new FastColumn("With Grant", typeof (bool)));
                FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(TableGrantsTrl), "With Grant"));
                table.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(TableGrantsTrl), "Deny"));
                // ColumnPermissions is hidden but stays in the table, because the row loop and
                // DetailTrl both read it.
                FastUtil.HideColumn(table, "ColumnPermissions");
                foreach (FastRow row in table.Rows)
                {
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    // Whole-object permissions use the plain state helpers. Rows flagged as
                    // column-level use the Columns variants, which read the same PermissionState
                    // string.
                    if (!(bool)row["ColumnPermissions"])
                    {
                        row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                        row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                        row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                    }
                    else
                    {
                        row["Grant"] = Utils.GetColumnsGrantState((string)row["PermissionState"]);
                        row["With Grant"] = Utils.GetColumnsWithGrantState((string)row["PermissionState"]);
                        row["Deny"] = Utils.GetColumnsDenyState((string)row["PermissionState"]);
                    }
                }
                table.EndLoadData();
                DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (cache != null)
                {
                    string[] paths = Utils.CommonListenPaths(this.Connection).ToArray();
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
            // The child factory lets the grid build a detail object from a selected row, and the
            // caption labels that detail area.
            MasterDetailGridViewControl ctx = MasterDetailGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            ctx.DetailsCaption = Global.GetString(typeof(TableGrantsTrl), "Column Permissions:");
            ctx.Trl = trl;
            return ctx;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "TABLE-GRANT";
            // The parent location is rewritten into a TABLE-GRANT location. The extra slots become
            // an empty entry, the owner twice and the table name, and the object part then becomes
            // the row's privilege code.
            parser.Extra = new[] { string.Empty, parser.Extra[1], parser.Extra[1], parser.DatabaseObject };
            parser.DatabaseObject = (string)row["Privilege"];
            // A plain BaseTrl is returned for that location, sharing the parent's connection.
            return new BaseTrl(parser.Trl, parent.Connection);
        }

        public static void Init()
        {
            // The 8.0 text builds the statement, then the 9.0 and Azure 10.25 texts are added to
            // it.
            tableGrantsSql = new Sql(typeof(TableGrantsTrl), "TableViewGrants", "List Table/View Grants", CommonQueries.TableViewGrants2K, "SqlServer", "8.0");
            tableGrantsSql.Add(CommonQueries.TableViewGrants2005, "SqlServer", "9.0");
            tableGrantsSql.Add(CommonQueries.AzureTableViewGrants1_0, "SqlAzure", "10.25");
        }


        #endregion === statics ===

        #region ITrlDetail Members

        public ITrl DetailTrl(FastRow row)
        {
            // Only column-level rows get a detail, and null is returned for the others. The child
            // is found by grantor, grantee and privilege, and its cache is invalidated before it
            // is returned.
            if ((bool) row["ColumnPermissions"])
            {
                ColumnGrantsTrl child = ColumnGrantsTrl.GetTrl(this, (string) row["Grantor"],
                                                               (string) row["Grantee"],
                                                               (string) row["Privilege"]);
                child.InvalidateCache();
                return child;
            }
            return null;
        }
        #endregion
    }
}
