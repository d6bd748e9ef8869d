/*
 * Lists the permissions on an XML schema collection in a grid. The constructor binds the static
 * query registered by Init to database, name and owner parameters taken from the location. When
 * the query finishes, QueryDone_EventHandler hides the raw code columns and adds readable text and
 * check-box columns, filled row by row. Init must run before construction, since Sql is copied
 * from the static field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using System.Collections.Generic;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
    internal sealed class XMLSchemaCollectionGrantsTrl : ShowTrl
    {
        /// <summary>
        /// Set only by Init, which registers a single query for version 9.0.
        /// </summary>
        static Sql xmlSchemaCollectionGrantsSql;
        public XMLSchemaCollectionGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser";
            this.Name = Strings.GetLocalizedName("Permissions");
            Sql = xmlSchemaCollectionGrantsSql;
            // Parameters come from the location: the schema is the database, DatabaseObject is the
            // collection name and Extra[1] is its owner. The location therefore needs at least two
            // extra parts.
            Parameters = new object[] {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject),
                new SqlParameter("@Owner", Parser.Extra[1])
            };
            this.QueryDone += new EventHandler(QueryDone_EventHandler);
        }
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable output = this.FastTable;

            // Skipped when the query returned no table or a table with no columns.
            if ((output != null) && (output.Columns.Count > 0))
            {
                FastUtil.RenameCaption(output, "Grantor", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(output, "Grantee", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "Grantee"));

                FastUtil.HideColumn(output, "GranteeType");
                FastUtil.HideColumn(output, "Privilege");
                // Each new column goes right after its hidden source column, so index is advanced
                // before each insert. The three permission flags end up after PermissionState in
                // the order Grant, With Grant, Deny.
                int index = output.Columns.IndexOf("Privilege");
                output.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(output, "PrivilegeStr", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "Privilege"));

                FastUtil.HideColumn(output, "PermissionState");
                index = output.Columns.IndexOf("PermissionState");
                output.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(output, "Grant", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "Grant"));
                output.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(output, "With Grant", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "With Grant"));
                output.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(output, "Deny", Global.GetString(typeof(XMLSchemaCollectionGrantsTrl), "Deny"));

                foreach (FastRow row in output.Rows)
                {
                    // Every row is filled from the hidden columns, and the casts expect string
                    // values in Privilege and PermissionState.
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);

                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {

            // Gets a grid control through CheckControl, passing the previous control, and binds it
            // to this node.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;

            return control;
        }

        public static void Init()
        {
            xmlSchemaCollectionGrantsSql = new Sql(typeof(XMLSchemaCollectionGrantsTrl), "XMLSchemaCollectionGrants", "List XML Schema Collection Grants",
                Quest.Toad.SqlServer.Query.XMLSchemaCollections.XMLSchemaCollectionGrants2005, "SqlServer", "9.0");
        }
    }
}
