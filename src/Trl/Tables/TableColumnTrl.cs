/*
 * Lists the columns of one table as a grid. The constructor binds a version-specific describe
 * query to the table's database, owner and name. OnQueryDone reshapes the result by adding display
 * columns, hiding raw ones, localizing captions and filling in values for each row. CreateChildTrl
 * turns one result row into a ColumnTrl that carries the column's properties; it serves the grid's
 * child nodes and, inside OnQueryDone, picks each row's image. Init registers the query text for
 * each server type and version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.FastData;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableColumnTrl : SSShowListTrl
    {
        /// <summary>
        /// Replaces the "&lt;P&gt;" marker that the query returns when a value cannot be read;
        /// CreateChildTrl compares against this same text to drop such a default.
        /// </summary>
        internal static string localizedPrivileges = Util.Global.GetString(typeof(TableColumnTrl),"Insufficient privileges");

        public TableColumnTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Tables\\Tables.htm";
            Name = Common.Strings.GetLocalizedName("Columns");
            Sql = Quest.Toad.Db.CommonSql.DescribeTableColumns;
            // The location parser's Schema slot holds the database, Extra[1] holds the owner and
            // DatabaseObject holds the table name.
            Parameters = new object[]
			{
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@ObjectOwner", Parser.Extra[1]), 
				new SqlParameter("@ObjectName",  Parser.DatabaseObject) };
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
			// Load-data mode stays on through the column changes and the row loop, and it ends at
			// EndLoadData below.
			table.BeginLoadData();

            base.OnQueryDone(sender, FastTable);

            // special image index
			table.Columns.Insert(0, new FastColumn("SpecialImageIndexColumn", typeof(int)));
			FastUtil.RenameCaption(table, "SpecialImageIndexColumn", " ");

            // pos column
			table.Columns.Insert(1, new FastColumn("pos_column", typeof(int)));
			FastUtil.RenameCaption(table, "pos_column", Util.Global.GetString(typeof(TableColumnTrl), "Pos"));

            // captions
			FastUtil.RenameCaption(table, "Column Name", Util.Global.GetString(typeof(TableColumnTrl), "Column Name"));

            // hide ColumnID
			FastUtil.HideColumn(table, "ColumnID");
			FastUtil.HideColumn(table, "TypeSchema");
			FastUtil.HideColumn(table, "Type");

            // add extended type instead
			int type_index = table.Columns.IndexOf("Type");
			table.Columns.Insert(++type_index, new FastColumn("ExtendedType", typeof(string)));
			FastUtil.RenameCaption(table, "ExtendedType", Util.Global.GetString(typeof(TableColumnTrl), "Type"));

            // info columns
			FastUtil.HideColumn(table, "UserDefined");
			FastUtil.HideColumn(table, "Length");
			FastUtil.HideColumn(table, "NumericPrecision");
			FastUtil.HideColumn(table, "NumericScale");
			FastUtil.RenameCaption(table, "BaseType", Util.Global.GetString(typeof(TableColumnTrl), "Base Type"));

			FastUtil.RenameCaption(table, "PrimaryKey", Util.Global.GetString(typeof(TableColumnTrl), "Primary Key"));
			FastUtil.HideColumn(table, "PosInPKey");
			FastUtil.HideColumn(table, "OrderInPKey");

            // The UniqueKey column gets a caption only for major version 9 and above; otherwise it
            // is hidden.
            if (Connection.Version.Major >= 9)
            {
				FastUtil.RenameCaption(table, "UniqueKey", Util.Global.GetString(typeof(TableColumnTrl), "Unique Key"));
            }
            else
            {
				FastUtil.HideColumn(table, "UniqueKey");
            }
			FastUtil.RenameCaption(table, "ForeignKey", Util.Global.GetString(typeof(TableColumnTrl), "Foreign Key"));

			FastUtil.RenameCaption(table, "Not Null", Util.Global.GetString(typeof(TableColumnTrl), "Not Null"));

            // identity
			FastUtil.HideColumn(table, "Identity");
			FastUtil.HideColumn(table, "Seed");
			FastUtil.HideColumn(table, "Increment");
			FastUtil.HideColumn(table, "DefaultCnstrName");
			FastUtil.HideColumn(table, "Filestream");
			FastUtil.HideColumn(table, "Deterministic");
			FastUtil.HideColumn(table, "IdentityIsNotForReplication");

			int inc_index = table.Columns.IndexOf("Increment");
			table.Columns.Insert(++inc_index, new FastColumn("IdentityExpr", typeof(string)));
			FastUtil.RenameCaption(table, "IdentityExpr", Util.Global.GetString(typeof(TableColumnTrl), "Identity"));

            // computed
			FastUtil.HideColumn(table, "RowGuidCol");
			FastUtil.HideColumn(table, "Computed");
			FastUtil.RenameCaption(table, "ComputedText", Util.Global.GetString(typeof(TableColumnTrl), "Formula"));
			FastUtil.RenameCaption(table, "Collation", Util.Global.GetString(typeof(TableColumnTrl), "Collation"));

            // null replacement
			FastUtil.HideColumn(table, "DefaultOwner");
			FastUtil.HideColumn(table, "DefaultName");
			FastUtil.HideColumn(table, "DefaultCnstr");
			FastUtil.HideColumn(table, "UsesDatabaseCollation");
			FastUtil.HideColumn(table, "Persisted");
			int def_index = table.Columns.IndexOf("DefaultCnstr");
			table.Columns.Insert(++def_index, new FastColumn("Default", typeof(string)));
			FastUtil.RenameCaption(table, "Default", Util.Global.GetString(typeof(TableColumnTrl), "Default"));

			FastUtil.HideColumn(table, "RuleOwner");
			FastUtil.HideColumn(table, "RuleName");
			int rul_index = table.Columns.IndexOf("RuleName");
			table.Columns.Insert(++rul_index, new FastColumn("Rule", typeof(string)));
			FastUtil.RenameCaption(table, "Rule", Util.Global.GetString(typeof(TableColumnTrl), "Rule"));

            // description
            if (Connection.Type == "SqlServer")
            {
				FastUtil.RenameCaption(table, "Description", Util.Global.GetString(typeof(TableColumnTrl), "Description"));
            }
            else
            {
				FastUtil.HideColumn(table, "Description");
            }

            // For version 9 and later, the extra columns their queries carry are hidden here;
            // version 10 and later also caption Filestream, Sparse and ColumnSet.
            if (Connection.Version.Major >= 9)
            {
				FastUtil.HideColumn(table, "CLRType");
				FastUtil.HideColumn(table, "UsesDatabaseCollation");
				FastUtil.HideColumn(table, "Persisted");
				FastUtil.HideColumn(table, "XmlSchemaNamespaceSchema");
				FastUtil.HideColumn(table, "XmlSchemaNamespace");
				FastUtil.HideColumn(table, "XmlDocumentConstraint");

                if (Connection.Version.Major >= 10)
                {
					FastUtil.RenameCaption(table, "Filestream", Util.Global.GetString(typeof(TableColumnTrl), "Filestream"));
					FastUtil.RenameCaption(table, "Sparse", Util.Global.GetString(typeof(TableColumnTrl), "Sparse"));
					FastUtil.RenameCaption(table, "ColumnSet", Util.Global.GetString(typeof(TableColumnTrl), "Column Set"));
                }
            }

            // Positions are one-based and follow the row order of the query result.
            int pos = 0;
            foreach (FastRow row in table.Rows)
            {
                ++pos;
				row["pos_column"] = pos;

				if (((string)row["Type"]).Equals("<P>"))
                {
					row["ExtendedType"] = localizedPrivileges;
                }
                else
                {
					// For plain types the extended name combines the type with its length,
					// precision and scale, with 0 passed to ReadIntField as the fallback for each.
					row["ExtendedType"] = Common.Utils.DatatypeToExtendedName(
						(string)row["Type"],
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "Length", 0),
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision", 0),
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale", 0));
                }
				if (((string)row["BaseType"]).Equals("<P>"))
                {
					row["BaseType"] = localizedPrivileges;
                }
				// A non-empty BaseType marks a user-defined type. The shown type becomes
				// TypeSchema.Type, for example dbo.Phone, and the base type gets the extended name
				// built from length, precision and scale.
				if (!string.IsNullOrEmpty((string)row["BaseType"]))
                {
					row["ExtendedType"] = (string)row["TypeSchema"] + "." + (string)row["Type"];
					row["BaseType"] = Common.Utils.DatatypeToExtendedName(
						(string)row["BaseType"],
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "Length", 0),
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision", 0),
						Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale", 0));
                }

                // An identity column shows its seed and increment, so seed 1 and increment 1 give
                // (1, 1); other columns get an empty string.
                if (!((bool)row["Identity"]))
                {
					row["IdentityExpr"] = string.Empty;
                }
                else
                {
					row["IdentityExpr"] = "(" + row["Seed"].ToString() + ", " + row["Increment"].ToString() + ")";
                }

				// An inline default constraint wins over a bound default object, which is shown as
				// owner.name. A "<P>" marker in DefaultCnstr then overrides both with the
				// privileges text.
				row["Default"] = string.Empty;
				if (!string.IsNullOrEmpty((string)row["DefaultCnstr"]))
                {
					row["Default"] = (string)row["DefaultCnstr"];
                }
				else if (!string.IsNullOrEmpty((string)row["DefaultName"]))
                {
					row["Default"] = (string)row["DefaultOwner"] + "." + (string)row["DefaultName"];
                }

				if (((string)row["DefaultCnstr"]).Equals("<P>"))
                {
					row["Default"] = localizedPrivileges;
                }

				// A rule shows as owner.name, or as an empty string when no rule name is present.
				row["Rule"] = string.IsNullOrEmpty((string)row["RuleName"]) ? string.Empty : (string)row["RuleOwner"] + "." + (string)row["RuleName"];

				// The child node is made once the row's type and default are filled, as it reads them.
                ITrlImages childTrl = CreateChildTrl(this, row) as ITrlImages;
				// Rows whose child does not implement ITrlImages get the fixed index 694.
				row["SpecialImageIndexColumn"] = (childTrl == null) ? 694 : childTrl.ImageIndex;
            }

			table.EndLoadData();
        }

        public List<string> ColumnNames 
        {
            get 
            {
                // Builds a new list on each read from the child TRLs, taking each child's
                // DatabaseObject, which CreateChildTrl sets to the column name.
                List<string> allColumns = new List<string>();
                
                foreach (ITrl trl in GetTrls())
                {
					allColumns.Add(trl.Parser.DatabaseObject);
                }
                return allColumns;
            }       
        }

        public static Control CreateControl(Quest.Toad.Trl.ShowTrl trl, Control oldControl)
        {
			// CheckControl receives CreateChildTrl, so rows in the grid map to the same ColumnTrl
			// children that this class builds elsewhere.
			Quest.Toad.Norlera.BaseGridViewControl ctrl = Quest.Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));
			ctrl.Trl = trl;
			return ctrl;
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser tp = new TrlParser(parent);
			tp.Type = "TABLE-COLUMN";
			// Extra is built while DatabaseObject still holds the table name, giving empty, owner,
			// owner, table name and extended type. Only then is DatabaseObject replaced by the
			// column name; swapping these two lines would store the column name in Extra[3].
			tp.Extra = new string[] { string.Empty, tp.Extra[1], tp.Extra[1], tp.DatabaseObject, (string)row["ExtendedType"] };
			tp.DatabaseObject = (string)row["Column Name"];

			string defaultvalue = (string)row["Default"];
            ColumnTrl.ColumnProperties p = new ColumnTrl.ColumnProperties();
			p.ColumnID = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "ColumnID", 0);
			p.Comment = (string)row["Description"];
			p.BaseType = (string)row["BaseType"];
			p.IsUDDT = (bool)row["UserDefined"];
			p.DatatypeLength = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "Length", 0);
			p.Datatype = (string)row["ExtendedType"];
			p.Key = (bool)row["PrimaryKey"];
			p.AllowNull = !(bool)row["Not Null"];
			// An empty default or the privileges text means there is no readable default, and
			// either becomes null.
			p.DefaultValue = (string.IsNullOrEmpty(defaultvalue) || defaultvalue.Equals(localizedPrivileges)) ? null : defaultvalue;
			p.Identity = (bool)row["Identity"];
			// The row stores the negated flag, so a column marked not-for-replication gets false
			// here.
			p.IdentityForceForReplication = !(bool)row["IdentityIsNotForReplication"];
			p.IdentitySeed = row["Seed"].ToString();
			p.IdentityIncrement = row["Increment"].ToString();
			p.TypeSchema = (string)row["TypeSchema"];
			p.NumericPrecision = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision", 0);
			p.NumericScale = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale", 0);
			p.ForeignKey = (bool)row["ForeignKey"];
			p.PositionInPKey = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "PosInPKey", 0);
			p.OrderInPKey = (string)row["OrderInPKey"];
			p.RowGuidCol = (bool)row["RowGuidCol"];
			p.Computed = (bool)row["Computed"];
			p.ComputedText = (string)row["ComputedText"];
			p.Collation = (string)row["Collation"];
			p.Deterministic = (bool)row["Deterministic"];
			p.DefaultOwner = (string)row["DefaultOwner"];
			p.DefaultName = (string)row["DefaultName"];
			p.DefaultCnstr = (string)row["DefaultCnstr"];
			p.DefaultCnstrName = (string)row["DefaultCnstrName"];
			p.RuleOwner = (string)row["RuleOwner"];
			p.RuleName = (string)row["RuleName"];

            // These fields are read only when the major version is 9 or above, and the last three
            // only from version 10. This matches the columns that OnQueryDone hides or captions
            // for those versions.
            if (parent.Connection.Version.Major >= 9)
            {
				p.UniqueKey = (bool)row["UniqueKey"];
				p.CLRType = (bool)row["CLRType"];
				p.UsesDatabaseCollation = (bool)row["UsesDatabaseCollation"];
				p.Persisted = (bool)row["Persisted"];
				p.XmlSchemaNamespaceSchema = (string)row["XmlSchemaNamespaceSchema"];
				p.XmlSchemaNamespace = (string)row["XmlSchemaNamespace"];
				p.XmlDocumentConstraint = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "XmlDocumentConstraint", 0);

                if (parent.Connection.Version.Major >= 10)
                {
					p.Filestream = (bool)row["Filestream"];
					p.ColumnSet = (bool)row["ColumnSet"];
					p.Sparse = (bool)row["Sparse"];
                }
            }

            return new ColumnTrl(tp.Trl, parent.Connection, p);
        }

        public static new void Init()
        {
            // Registers the describe query for each connection type and version on the shared Sql
            // object that the constructor assigns as this node's Sql.
            Quest.Toad.Db.CommonSql.DescribeTableColumns.Add(Query.Tables.TableColumns2K, "SqlServer", "8.0");
            Quest.Toad.Db.CommonSql.DescribeTableColumns.Add(Query.Tables.TableColumns2005, "SqlServer", "9.0");
            Quest.Toad.Db.CommonSql.DescribeTableColumns.Add(Query.Tables.TableColumns2008, "SqlServer", "10.0");
            Quest.Toad.Db.CommonSql.DescribeTableColumns.Add(Query.Tables.AzureTableColumns1_0, "SqlAzure", "10.25");
        }

        public static TableColumnTrl GetTrl(IConnection connection, string database, string schema, string tableName)
        {
            string tableLocation = TableTrl.GetTableTrlLocation(connection, database, schema, tableName);
            // Appends /COLUMNS to the location that TableTrl builds for that table.
            return new TableColumnTrl(tableLocation + "/COLUMNS", connection);
        }
    }
}
