/*
 * Lists the check constraints of one user-defined table type in a grid and exposes them as value
 * records. The constructor binds database, owner and type name from its parsed location. After the
 * query, the handler hides ID, Schema and Name, inserts an ExtendedName column after Name and
 * fills it with schema.name. The UDTTCheckConstrs property then reads all five fields back from
 * the same rows, so it depends on that handler having run. Init registers query texts for version
 * 10.0 and an Azure variant.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    public sealed class UDTTCheckConstrTrl : SSShowTrl
    {
        #region === Constructors and Page Methods ===

        public UDTTCheckConstrTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
        {
            HelpFile ="TS20.chm";
            HelpTopic = @"UDDTs\UDDTs.htm";
            Name = Strings.GetLocalizedName("Check Constraints");
            Sql = uDTTCheckConstrSql;
            Parameters = new SqlParameter[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@UDTTOwner", Parser.Extra[1]),
                new SqlParameter("@UDTTName", Parser.DatabaseObject)
            };
            QueryDone += QueryDone_EventHandler;
        }

        #endregion === Constructors and Page Methods ===

        #region === Event Handlers ===

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // When there are no columns, ExtendedName is never added.
            if (table != null && table.Columns.Count > 0)
            {
                table.BeginLoadData();
                FastUtil.HideColumn(table, "ID");
                FastUtil.HideColumn(table, "Schema");
                FastUtil.HideColumn(table, "Name");
                int index = table.Columns.IndexOf("Name");
                // ExtendedName goes straight after the hidden Name column and carries the Type
                // caption.
                table.Columns.Insert(++index, new FastColumn("ExtendedName", typeof(string)));
                FastUtil.RenameCaption(table, "ExtendedName", Global.GetString(typeof(UDTTCheckConstrTrl), "Type"));
                FastUtil.RenameCaption(table, "Definition", Global.GetString(typeof(UDTTCheckConstrTrl), "Definition"));
                table.EndLoadData();
                foreach (FastRow row in table.Rows)
                {
                    // These parts are joined with a plain dot and no bracket quoting, so schema s
                    // and name t give s.t.
                    row["ExtendedName"] = ((string)row["Schema"]) + "." + ((string)row["Name"]);
                }
            }
        }

        #endregion === Event Handlers ===

        #region === Propeties ===

        public List<UDTTCheckConstr> UDTTCheckConstrs
        {
            get
            {
                List<UDTTCheckConstr> list = new List<UDTTCheckConstr>();
                // The local can be filled field by field without being initialized only because
                // the type is a struct, so each Add stores a separate copy and the list entries
                // share no state.
                UDTTCheckConstr UDTTCheckConstr;
                // FastTable is read here without a null check, so the query must have loaded it.
                foreach (FastRow row in FastTable.Rows)
                {
                    UDTTCheckConstr.ID = (int)row["ID"];
                    UDTTCheckConstr.Schema = (string)row["Schema"];
                    UDTTCheckConstr.Name = (string)row["Name"];
                    // ExtendedName exists only after QueryDone_EventHandler has inserted and
                    // filled it.
                    UDTTCheckConstr.FullName = (string)row["ExtendedName"];
                    UDTTCheckConstr.Definition = (string)row["Definition"];
                    list.Add(UDTTCheckConstr);
                }
                return list;
            }
        }

        #endregion === Propeties ===

        #region === static ===

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl ctx = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ctx.Trl = trl;
            return ctx;
        }

        private static Sql uDTTCheckConstrSql;
        public static void Init()
        {
            // This statement serves version 10.0 and later, and the Azure 10.25 text is added to
            // it.
            uDTTCheckConstrSql = new Sql(typeof(UDTTColumnTrl), "ListUDTTConstraints", "List UDTT Check Constraints", Query.Uddts.UDTTCheckConstr2008, "SqlServer", "10.0");
            uDTTCheckConstrSql.Add(Query.Uddts.AzureUDTTCheckConstr1_0, "SqlAzure", "10.25");
        }
        #endregion === static ===
    }
}
