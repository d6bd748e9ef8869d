/*
 * Shows, in a grid, the table columns that a rule is bound to, and makes a "RULE-COLUMN" child
 * location for each row. The constructor takes the database, the value in Extra[1] and the rule
 * name from the location and passes them as query parameters. When the query finishes, a QueryDone
 * handler renames the grid captions. It also hides the size columns after folding them into the
 * Type text. Init must fill the static query set before any instance is built.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Trl.Rules
{
    sealed class RuleColumnTrl: ShowListTrl
    {
        private static Sql RuleColumnSql;

        public RuleColumnTrl(string trl,
                                IConnection conn):
            base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Rules\\Define_Rule_Properties.htm";

            Name = Strings.GetLocalizedName("Bound Columns");
            Sql = RuleColumnSql;

            // Database comes from Schema, @RuleOwner from Extra[1], and the rule name from
            // DatabaseObject; CreateChildTrl relies on the same layout.
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                new System.Data.SqlClient.SqlParameter("@RuleOwner", Parser.Extra[1]),
                new System.Data.SqlClient.SqlParameter("@RuleName", Parser.DatabaseObject),
            };

            QueryDone += new EventHandler(RuleColumnTrl_QueryDone);
        }

        private void RuleColumnTrl_QueryDone(object sender, EventArgs e)
        {
            FastTable dt = FastTable;

            // Skips the relabelling when the query produced no table or a table with no columns.
            if (dt != null && dt.Columns.Count > 0)
            {
                // Version 9 and later label the SchemaName column "Schema"; earlier versions label
                // it "Owner".
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(dt, "SchemaName", Global.GetString(typeof(RuleColumnTrl), "Schema"));
                }
                else
                {
                    FastUtil.RenameCaption(dt, "SchemaName", Global.GetString(typeof(RuleColumnTrl), "Owner"));
                }
                FastUtil.RenameCaption(dt, "TableName", Global.GetString(typeof(RuleColumnTrl), "Table"));
                FastUtil.RenameCaption(dt, "ColumnName", Global.GetString(typeof(RuleColumnTrl), "Column"));
                FastUtil.RenameCaption(dt, "Type", Global.GetString(typeof(RuleColumnTrl), "Type"));
                FastUtil.RenameCaption(dt, "User Type", Global.GetString(typeof(RuleColumnTrl), "User Type"));

                // The size columns are only hidden, not removed, so the loop below can still read
                // them.
                FastUtil.HideColumn(dt, "Length");
                FastUtil.HideColumn(dt, "NumericPrecision");
                FastUtil.HideColumn(dt, "NumericScale");

                foreach (FastRow row in dt.Rows)
                {
                    // Replaces the raw type name with the extended name built from length,
                    // precision and scale, using 0 where a value is missing. For example, a row
                    // with Length 50 passes 50, 0, 0.
                    row["Type"] = Utils.DatatypeToExtendedName((string)row["Type"],
                        DoeUtils.ReadIntField(row, "Length", 0),
                        DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                        DoeUtils.ReadIntField(row, "NumericScale", 0)
                        );
                }
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Passes the same child callback so that rows opened from the grid become RULE-COLUMN
            // locations.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));

            control.Trl = trl;
            return control;
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser p = new TrlParser(parent);

            p.Type = "RULE-COLUMN";

            // The rule name and Extra[1] are read before DatabaseObject and Extra are overwritten
            // below; reversing the order would lose them.
            String rule = p.DatabaseObject;
            String roleName = p.Extra[1];

            p.DatabaseObject = (string)row["ColumnName"];
            // Six slots: empty, the Extra[1] value twice, the rule name, then the row's schema and
            // table. The column name is kept in DatabaseObject.
            p.Extra = new string[] {
                string.Empty, roleName, roleName, rule
                , (string)row["SchemaName"], (string)row["TableName"]
            };
            return new BaseTrl(p.Trl, parent.Connection);
        }

        /// <summary>
        /// Registers only SQL Server "8.0" and "9.0" queries; no SqlAzure query is added here.
        /// </summary>
        public static void Init()
        {
            RuleColumnSql = new Sql(typeof(RuleColumnTrl), "RuleColumns", "Rule Columns",
                                          Query.Rules.RuleColumns2K, "SqlServer", "8.0");
            RuleColumnSql.Add(Query.Rules.RuleColumns2005, "SqlServer", "9.0");
        }
    }
}
