/*
 * Shows, in a grid, the user data types that a rule is bound to, and makes a "RULE-DATATYPE" child
 * location for each row. The constructor sends the database and rule name from the location as
 * query parameters. A QueryDone handler relabels the result columns. Init must fill the static
 * query set before any instance is built.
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
    sealed class RuleDatatypeTrl: ShowListTrl
    {
        private static Sql RuleDatatypeSql;

        public RuleDatatypeTrl(string trl,
                                IConnection conn):
            base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Rules\\Define_Rule_Properties.htm";

            Name = Strings.GetLocalizedName("Bound Data Types");
            Sql = RuleDatatypeSql;

            // Only the database (Schema) and rule name (DatabaseObject) are sent; unlike the
            // bound-columns list, no owner parameter is passed.
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                new System.Data.SqlClient.SqlParameter("@RuleName", Parser.DatabaseObject),
            };

            QueryDone += new EventHandler(RuleDatatypeTrl_QueryDone);
        }

        private void RuleDatatypeTrl_QueryDone(object sender, EventArgs e)
        {
            FastTable dt = FastTable;

            if (dt != null && dt.Columns.Count > 0)
            {
                // "Owner" is used on every server version, unlike the bound-columns list, which
                // switches to "Schema" from version 9.
                FastUtil.RenameCaption(dt, "SchemaName", Global.GetString(typeof(RuleDatatypeTrl), "Owner"));
                FastUtil.RenameCaption(dt, "TypeName", Global.GetString(typeof(RuleDatatypeTrl), "User Type"));
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));

            control.Trl = trl;
            return control;
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser p = new TrlParser(parent);

            p.Type = "RULE-DATATYPE";

            // Both values are captured before DatabaseObject and Extra are replaced below.
            string dbo = p.DatabaseObject;
            string roleName = p.Extra[1];

            p.DatabaseObject = (string)row["TypeName"];
            // Four slots: empty, the row's schema, the parent's Extra[1] value, and the rule name.
            // The type name goes into DatabaseObject.
            p.Extra = new string[] { string.Empty
                                            , (string)row["SchemaName"]
                                            , roleName
                                            , dbo };

            return new BaseTrl(p.Trl, parent.Connection);
        }

        /// <summary>
        /// Registers only SQL Server "8.0" and "9.0" queries.
        /// </summary>
        public static void Init()
        {
            RuleDatatypeSql = new Sql(typeof(RuleDatatypeTrl), "RuleDatatype", "Rule Data Types",
                                             Query.Rules.RuleDatatypes2K, "SqlServer", "8.0");
            RuleDatatypeSql.Add(Query.Rules.RuleDatatypes2005, "SqlServer", "9.0");
        }
    }
}
