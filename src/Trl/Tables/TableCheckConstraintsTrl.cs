/*
 * Shows the check constraints of one table in a grid and answers per-constraint questions from the
 * loaded rows. Init builds the shared Sql object with 2K, 2005 and Azure texts, and the
 * constructor binds the database, owner and table. The base class receives two callbacks:
 * CreateControl builds the grid and CreateChildTrl turns a row into a constraint child node. The
 * lookups ApplyForReplication, CheckClause, Enabled and Trusted each scan FastTable for the first
 * row whose Name equals the given name exactly. When none matches, each returns its starting
 * default.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableCheckConstraintsTrl : SSShowListTrl
    {
        /// <summary>
        /// Null until Init assigns it; each constructor copies the current reference.
        /// </summary>
        internal static Sql listTableConstraintsSql;

        public TableCheckConstraintsTrl(string trl, IConnection conn) : 
            base(trl, conn, new ShowTrlCallback(
            TableCheckConstraintsTrl.CreateControl),
            new CreateTrlCallback(TableCheckConstraintsTrl.CreateChildTrl))
        {
            base.HelpFile = "TS20.chm";
            base.HelpTopic = @"Tables\Tables.htm";
            Name = Common.Strings.GetLocalizedName("Check Constraints");
            base.Sql = listTableConstraintsSql;
            Parameters = new object[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@TableOwner", Parser.Extra[1]),
                new SqlParameter("@TableName", Parser.DatabaseObject)
            };
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
            // The base handler is given this node's FastTable; captions are then renamed on the
            // table passed in.
            base.OnQueryDone(sender, base.FastTable);
            table.RenameCaption("Name", Global.GetString(typeof(TableCheckConstraintsTrl), "Name"));
            table.RenameCaption("Enabled", Global.GetString(typeof(TableCheckConstraintsTrl), "Enabled"));
            table.RenameCaption("Text", Global.GetString(typeof(TableCheckConstraintsTrl), "Text"));
            table.RenameCaption("NotForReplication", Global.GetString(typeof(TableCheckConstraintsTrl), "Not for Replication"));
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            Toad.Norlera.BaseGridViewControl c = Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            // The node is assigned after CheckControl so the returned grid refers to this node.
            c.Trl = trl;
            return c;
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            // The parent's Extra[1] is the owner and DatabaseObject the table. Both are read
            // before the parser is overwritten for the child.
            TrlParser parser = new TrlParser(parent);
            string owner = parser.Extra[1];
            string table = parser.DatabaseObject;
            parser.Type = "TABLE-CONSTRAINT";
            parser.DatabaseObject = (string) row["Name"];
            // Table dbo.Orders and constraint CK_Qty give DatabaseObject "CK_Qty" and Extra ["",
            // "dbo", "dbo", "Orders"].
            parser.Extra = new string[] { string.Empty, owner, owner, table };
            TableConstraintChildTrl trl = new TableConstraintChildTrl(parser.Trl, parent.Connection);
            trl.Description = Utils.GetDbObjectDescription(trl.Parser);
            // The row's Enabled column must hold a bool; the cast throws otherwise.
            trl.Enabled = (bool)row["Enabled"];
            trl.ConstraintType = Doe.Common.Enums.EnumConstraintType.Check;
            return trl;
        }

        public static void Init()
        {
            // The 2K text applies from SQL Server 8.0, the 2005 text from 9.0 and the Azure text
            // from SqlAzure 10.25.
            listTableConstraintsSql = new Sql(typeof(TableCheckConstraintsTrl), "ListTableConstraints", "List Table Constraints", Query.Tables.TableCheckConstraints2K, "SqlServer", "8.0");
            listTableConstraintsSql.Add(Query.Tables.TableCheckConstraints2005, "SqlServer", "9.0");
            listTableConstraintsSql.Add(Query.Tables.AzureTableCheckConstraints1_0, "SqlAzure", "10.25");
        }

        public bool ApplyForReplication(string constraintName)
        {
            int notForReplication = 0;
            if (FastTable.Rows.Count > 0)
            {
                foreach (FastRow row in FastTable.Rows)
                {
                    if (row["Name"].ToString() == constraintName)
                    {
                        // The field is read as bool or int with 0 as fallback. A value of 1 makes
                        // the method return false.
                        notForReplication = Doe.Utils.DoeUtils.ReadBoolOrIntField(row, "NotForReplication", 0);
                        break;
                    }
                }
            }
            // With no matching row the value stays 0, so an unknown name returns true.
            return (notForReplication == 0);
        }

        public string CheckClause(string constraintName)
        {
            string checkClause = String.Empty;
            if (FastTable.Rows.Count > 0)
            {
                foreach (FastRow row in FastTable.Rows)
                {
                    if (row["Name"].ToString() == constraintName)
                    {
                        // An unknown name leaves the empty string.
                        checkClause = row["Text"].ToString();
                        break;
                    }
                }
            }
            return checkClause;
        }

        public bool Enabled(string constraintName)
        {
            bool enabled = false;
            if (FastTable.Rows.Count > 0)
            {
                foreach (FastRow row in FastTable.Rows)
                {
                    if (row["Name"].ToString() == constraintName)
                    {
                        // An unknown name leaves false.
                        enabled = (bool)row["Enabled"];
                        break;
                    }
                }
            }
            return enabled;
        }

        public bool Trusted(string constraintName)
        {
            bool trusted = false;
            if (FastTable.Rows.Count > 0)
            {
                foreach (FastRow row in FastTable.Rows)
                {
                    if (row["Name"].ToString() == constraintName)
                    {
                        // The result is the negation of withnocheck: withnocheck true gives false.
                        // An unknown name also gives false.
                        trusted = !((bool)row["withnocheck"]);
                        break;
                    }
                }
            }
            return trusted;
        }

		public static string GetTableCheckConstraintsTrlLocation(IConnection conn, string database, string owner, string table)
		{
			// The list lives one level below the table's location.
			return TableTrl.GetTableTrlLocation(conn, database, owner, table) + "/CHECKCONSTRAINTS";
		}

		public static TableCheckConstraintsTrl GetTableCheckConstraintsTrl(IConnection conn, string database, string owner, string table)
		{
			// A new node is built on every call.
			return new TableCheckConstraintsTrl(GetTableCheckConstraintsTrlLocation(conn, database, owner, table), conn);
		}
    }
}
