/*
 * Lists the columns of one user-defined table type, reshapes the grid for reading and exposes the
 * rows as typed values. The constructor binds the database, owner and type name from the parsed
 * location to a static query. Init registers that query only for SqlServer 10.0 and SqlAzure
 * 10.25. When the query finishes, OnQueryDone renames captions and hides raw detail columns, then
 * adds the derived text columns ExtendedType and IdentityExpr and fills them row by row.
 * CreateChildTrl makes a child location for each column, and UDTTColumns rebuilds a typed list
 * from the table on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    #region << UDTTColumnTrl class >>

    /// <summary>
    /// Retrieves a list of columns that the UDTT is made up of.
    /// </summary>
    public sealed class UDTTColumnTrl : SSShowListTrl
    {
        private static Sql uddtUDTTColumnsSql;

        public UDTTColumnTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "UDDTs\\UDDTs.htm";

            Name = Strings.GetLocalizedName("Columns");

            // set the SQL statement and parameters
            Sql = uddtUDTTColumnsSql;

            // Extra must hold at least two entries, because index 1 is the owner. Schema supplies
            // the database and DatabaseObject the type name.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), 
										new SqlParameter("@ObjectOwner", Parser.Extra[1]), 
										new SqlParameter("@ObjectName", Parser.DatabaseObject) 
									  };
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            // The child location is the parent location followed by "/" and the encoded Column
            // Name value of the row.
            return new BaseTrl(parent.Location + "/" + TrlParser.Encode(row["Column Name"]), parent.Connection);
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
            // BeginLoadData and EndLoadData bracket every column change and cell write below.
            table.BeginLoadData();
            base.OnQueryDone(sender, this.FastTable);
            FastUtil.RenameCaption(table, "Column Name", Global.GetString(typeof(UDTTColumnTrl), "Column Name"));
            // Hidden columns stay in the table. The fill loop and UDTTColumns still read Type,
            // Length, precision, scale, Seed, Increment and the flag columns.
            FastUtil.HideColumn(table, "ColumnID");
            FastUtil.HideColumn(table, "TypeSchema");
            FastUtil.HideColumn(table, "Type");

            FastUtil.HideColumn(table, "Length");
            FastUtil.HideColumn(table, "NumericPrecision");
            FastUtil.HideColumn(table, "NumericScale");
            FastUtil.RenameCaption(table, "BaseType", Global.GetString(typeof(UDTTColumnTrl), "Base Type"));
            int index = table.Columns.IndexOf("BaseType");
            // The pre-decrement inserts one slot before BaseType's former index. If BaseType sat
            // at 8, ExtendedType takes 8 - 1 = 7, the column that was at 7 moves to 8, and
            // BaseType moves to 9.
            table.Columns.Insert(--index, new FastColumn("ExtendedType", typeof(string)));
            FastUtil.RenameCaption(table, "ExtendedType", Global.GetString(typeof(UDTTColumnTrl), "Type"));

            // primary key
            FastUtil.RenameCaption(table, "PrimaryKey", Global.GetString(typeof(UDTTColumnTrl), "Primary Key"));
            FastUtil.HideColumn(table, "PosInPKey");
            FastUtil.HideColumn(table, "OrderInPKey");

            // not null
            FastUtil.RenameCaption(table, "Not Null", Global.GetString(typeof(UDTTColumnTrl), "Not Null"));

            // IDENTITY expression
            FastUtil.HideColumn(table, "Identity");
            FastUtil.HideColumn(table, "Seed");
            FastUtil.HideColumn(table, "Increment");
            index = table.Columns.IndexOf("Increment");
            // IdentityExpr goes directly after the hidden Increment column.
            table.Columns.Insert(++index, new FastColumn("IdentityExpr", typeof(string)));
            FastUtil.RenameCaption(table, "IdentityExpr", Global.GetString(typeof(UDTTColumnTrl), "Identity"));
            
            // Rowguidcol
            FastUtil.HideColumn(table, "RowGuidCol");
            
            // computed
            FastUtil.HideColumn(table, "Computed");

            // display computed text in one column for readability
            FastUtil.RenameCaption(table, "ComputedText", Global.GetString(typeof(UDTTColumnTrl), "Formula"));

            // Collation information
            FastUtil.HideColumn(table, "UsesDatabaseCollation");
            FastUtil.HideColumn(table, "Persisted");
            FastUtil.RenameCaption(table, "Collation", Global.GetString(typeof(UDTTColumnTrl), "Collation"));

            // default constraint
            FastUtil.RenameCaption(table, "DefaultCnstr", Global.GetString(typeof(UDTTColumnTrl), "Default"));

            // comments
            FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(UDTTColumnTrl), "Description"));

            // Xml Document Constraint
            FastUtil.HideColumn(table, "XmlDocumentConstraint");
            FastUtil.HideColumn(table, "XmlSchemaNamespaceSchema");
            FastUtil.HideColumn(table, "XmlSchemaNamespace");

            foreach (FastRow row in table.Rows)
            {
                // Every row first gets a display name built from Type and its size values. A
                // missing Length, precision or scale reads as 0.
                row["ExtendedType"] = Utils.DatatypeToExtendedName((string)row["Type"],
                    DoeUtils.ReadIntField(row, "Length", 0),
                    DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                    DoeUtils.ReadIntField(row, "NumericScale", 0));

                // When BaseType is non-empty, ExtendedType becomes the schema-qualified type name;
                // for example, TypeSchema dbo and Type Phone give dbo.Phone. BaseType is then
                // rewritten into its display form using the same size values.
                if (!string.IsNullOrEmpty((string)row["BaseType"]))
                {
                    row["ExtendedType"] = (string)row["TypeSchema"] + "." + (string)row["Type"];
                    row["BaseType"] = Utils.DatatypeToExtendedName((string)row["BaseType"],
                    DoeUtils.ReadIntField(row, "Length", 0),
                    DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                    DoeUtils.ReadIntField(row, "NumericScale", 0));
                }

                // expand identity scalar
                if (!(bool)row["Identity"])
                    row["IdentityExpr"] = string.Empty;
                else
                {
                    row["IdentityExpr"] = "(" + DoeUtils.ReadIntField(row, "Seed", 0).ToString()
                                                + ", " + DoeUtils.ReadIntField(row, "Increment", 0).ToString()
                                                + ")";
                }
            }
            table.EndLoadData();
        }

        public List<UDTTColumn> UDTTColumns
        {
            get
            {
                // A new list is built on each read, so changing the list does not change the
                // table.
                List<UDTTColumn> list = new List<UDTTColumn>();
                foreach (FastRow row in FastTable.Rows)
                {
                    // UDTTColumn must be a value type, since fields are assigned on an unassigned
                    // local. Each Add therefore stores a copy.
                    UDTTColumn clmn;
                    // The direct casts expect each string or bool cell to hold exactly that type.
                    // Integer fields go through ReadIntField and fall back to 0.
                    clmn.ColumnName = (string)row["Column Name"];
                    clmn.ColumnID = DoeUtils.ReadIntField(row, "ColumnID", 0);
                    clmn.TypeSchema = (string)row["TypeSchema"];
                    clmn.Type = (string)row["Type"];
                    clmn.UserType = (string)row["UserType"];

                    clmn.Length = DoeUtils.ReadIntField(row, "Length", 0);
                    clmn.Precision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
                    clmn.Scale = DoeUtils.ReadIntField(row, "NumericScale", 0);
                    clmn.IsPrimaryKey = (bool)row["PrimaryKey"];
                    clmn.PosInKey = DoeUtils.ReadIntField(row, "PosInPKey", 0);
                    clmn.OrderInKey = (string)row["OrderInPKey"];
                    clmn.NotNull = (bool)row["Not Null"];

                    clmn.IsIdentity = (bool)row["Identity"];
                    clmn.Seed = DoeUtils.ReadIntField(row, "Seed", 0);
                    clmn.Increment = DoeUtils.ReadIntField(row, "Increment", 0);

                    clmn.IsRowGuidCol = (bool)row["RowGuidCol"];

                    clmn.IsComputed = (bool)row["Computed"];
                    clmn.ComputedText = (string)row["ComputedText"];
                    clmn.UsesDatabaseCollation = (bool)row["UsesDatabaseCollation"];
                    clmn.IsPersisted = (bool)row["Persisted"];

                    clmn.Collation = (string)row["Collation"];
                    clmn.DefaultCnstr = (string)row["DefaultCnstr"];
                    clmn.Description = (string)row["Description"];

                    clmn.XmlDocumentConstraint = DoeUtils.ReadIntField(row, "XmlDocumentConstraint", 0);
                    clmn.XmlSchemaNamespaceSchema = (string)row["XmlSchemaNamespaceSchema"];
                    clmn.XmlSchemaNamespace = (string)row["XmlSchemaNamespace"];

                    list.Add(clmn);
                }

                return list;
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl EEshowGridView = BaseGridViewControl.CheckControl(trl, oldControl, null);
            EEshowGridView.Trl = trl;
            return EEshowGridView;
        }

        public static void Init()
        {
            // Only SqlServer 10.0 and SqlAzure 10.25 get a query. No earlier SqlServer version is
            // registered.
            uddtUDTTColumnsSql = new Sql(typeof(UDTTColumnTrl),
                "ListUDTTColumns", "List UDTT Columns", Query.Uddts.UDTTColumns2008, "SqlServer", "10.0");
            uddtUDTTColumnsSql.Add(Query.Uddts.AzureUDTTColumns1_0, "SqlAzure", "10.25");
        }

    }

    #endregion

}
