/*
 * Shows the columns of one view as a grid and makes a child column object for each row. The
 * constructor binds the database, owner and view name from the parser to a shared statement that
 * Init fills per platform and version. When the query finishes, OnQueryDone reshapes the table: it
 * adds a position column, hides raw type fields and builds an ExtendedType display column.
 * CreateChildTrl later reads that column, so rows must pass through OnQueryDone first. ColumnNames
 * and GetTrl let other code list or open these columns without going through the tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Views
{
    public sealed class ViewColumnTrl : SSShowListTrl
    {
        /// <summary>
        /// Stays null until Init runs, so Init must be called before any instance is built.
        /// </summary>
        private static Sql listViewColumnsSql = null;

        public ViewColumnTrl(string trl, IConnection conn) : 
            base(
                trl,
                conn,
                CreateControl,
                CreateChildTrl)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"Views\Define_View_Properties.htm";

            this.Name = Strings.GetLocalizedName("Columns");
            this.Sql = listViewColumnsSql;
            this.Parameters = new object[]
            {
                new SqlParameter("@DatabaseName", this.Parser.Schema), 
                new SqlParameter("@ObjectOwner", this.Parser.Extra[1]), 
                new SqlParameter("@ObjectName", this.Parser.DatabaseObject)
            };            
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
            // Bulk-load mode spans all column inserts and row writes below, until EndLoadData
            // closes it at the end of the method.
            table.BeginLoadData();

            base.OnQueryDone(sender, this.FastTable);

            // Inserting at index 0 shifts every other column right, which is why positions are
            // looked up by name afterwards.
            table.Columns.Insert(0, new FastColumn("pos_column", typeof(int)));
            FastUtil.RenameCaption(table, "pos_column", Global.GetString(typeof(ViewColumnTrl), "Pos"));
            FastUtil.RenameCaption(table, "Column Name", Global.GetString(typeof(ViewColumnTrl), "Column Name"));
            FastUtil.HideColumn(table, "ColumnID");
            FastUtil.HideColumn(table, "TypeSchema");
            FastUtil.HideColumn(table, "Type");
            if (this.Connection.Version.Major >= 9)
            {
                FastUtil.HideColumn(table, "CLRType");
            }
            FastUtil.HideColumn(table, "UserDefined");
            FastUtil.HideColumn(table, "Length");
            FastUtil.HideColumn(table, "NumericPrecision");
            FastUtil.HideColumn(table, "NumericScale");

            // Inserting at the decremented index places ExtendedType one slot before the column
            // that precedes BaseType. If BaseType sits at 6, n becomes 5, and the new column takes
            // slot 5, pushing BaseType to 7.
            int n = table.Columns.IndexOf("BaseType");
            table.Columns.Insert(--n, new FastColumn("ExtendedType", typeof(string)));
            FastUtil.RenameCaption(table, "ExtendedType", Global.GetString(typeof(ViewColumnTrl), "Type"));
            FastUtil.RenameCaption(table, "BaseType", Global.GetString(typeof(ViewColumnTrl), "Base Type"));
            FastUtil.RenameCaption(table, "Not Null", Global.GetString(typeof(ViewColumnTrl), "Not Null"));
            FastUtil.RenameCaption(table, "Collation", Global.GetString(typeof(ViewColumnTrl), "Collation"));
            FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(ViewColumnTrl), "Description"));
            if (this.Connection.Version.Major >= 9)
            {
                FastUtil.HideColumn(table, "XmlSchemaNamespaceSchema");
                FastUtil.HideColumn(table, "XmlSchemaNamespace");
                FastUtil.HideColumn(table, "XmlDocumentConstraint");
                if (this.Connection.Version.Major >= 10)
                {
                    FastUtil.RenameCaption(table, "Filestream", Global.GetString(typeof(ViewColumnTrl), "Filestream"));
                }
            }

            // Positions are 1-based and follow the row order returned by the query: the first row
            // gets 1.
            int i = 0;
            foreach (FastRow row in table.Rows)
            {
                i++;
                row["pos_column"] = i;
                // Missing length, precision or scale values fall back to 0 before the display name
                // is formatted.
                row["ExtendedType"] = Utils.DatatypeToExtendedName(
                    (string)row["Type"],
                    DoeUtils.ReadIntField(row, "Length", 0),
                    DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                    DoeUtils.ReadIntField(row, "NumericScale", 0));
                // A non-empty BaseType marks a column built on another type. Its display type
                // becomes "schema.type", and the base type gets the formatted name with size
                // details instead.
                if (!string.IsNullOrEmpty((string)row["BaseType"]))
                {
                    row["ExtendedType"] = row["TypeSchema"] + "." + row["Type"];
                    row["BaseType"] = Utils.DatatypeToExtendedName(
                        (string)row["BaseType"],
                        DoeUtils.ReadIntField(row, "Length", 0),
                        DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                        DoeUtils.ReadIntField(row, "NumericScale", 0));
                }
            }

            table.EndLoadData();
        }

        /// <summary>
        /// Built from the child objects, whose DatabaseObject holds the column name set in
        /// CreateChildTrl.
        /// </summary>
        public List<string> ColumnNames
        {
            get
            {
                List<string> items = new List<string>();
                foreach (ITrl trl in GetTrls())
                {
                    items.Add(trl.Parser.DatabaseObject);
                }
                return items;
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Passing CreateChildTrl lets the grid create a column object for a selected row.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            control.Trl = trl;
            return control;
        }

        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "VIEW-COLUMN";
            // Extra must be built before DatabaseObject is overwritten. At this point
            // DatabaseObject still holds the view name, and Extra[1] holds the owner copied from
            // the parent.
            parser.Extra = new[] { string.Empty, parser.Extra[1], parser.Extra[1], parser.DatabaseObject, (string)row["ExtendedType"] };
            parser.DatabaseObject = (string)row["Column Name"];           
            
            // Reads ColumnID, Description, BaseType, Type, ExtendedType and Not Null from the row,
            // so the row must come from a table that OnQueryDone has already reshaped.
            return new ColumnTrl(
                  parser.Trl
                , DoeUtils.ReadIntField(row, "ColumnID", 0)
                , (string)row["Description"]
                , (string)row["BaseType"]
                , (string)row["Type"]
                , (string)row["ExtendedType"]
                , (bool)row["Not Null"]
                , false
                , parent.Connection
                , null);
        }

        /// <summary>
        /// Registers one text for each platform and version key: SQL Server 8.0, 9.0 and 10.0, and
        /// Azure 10.25.
        /// </summary>
        public static void Init()
        {
            listViewColumnsSql = new Sql(typeof(ViewColumnTrl), "ListViewColumns", "List View Columns", Quest.Toad.SqlServer.Query.Views.ViewColumns2K, "SqlServer", "8.0");
            listViewColumnsSql.Add(Quest.Toad.SqlServer.Query.Views.ViewColumns2005, "SqlServer", "9.0");
            listViewColumnsSql.Add(Quest.Toad.SqlServer.Query.Views.ViewColumns2008, "SqlServer", "10.0");
            listViewColumnsSql.Add(Quest.Toad.SqlServer.Query.Views.AzureViewColumns1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Returns <see cref="ViewColumnTrl"/> object for the specified view.
        /// </summary>
        /// <param name="connection"><see cref="IConnection"/> object for which the specified view is listed.</param>
        /// <param name="database">Usually passed as <c>Name</c> property of <see cref="DatabaseTrl"/> control.</param>
        /// <param name="schema">Usually passed as <c>Owner</c> property of <see cref="ViewTrl"/> control.</param>
        /// <param name="viewName">Usually passed as <c>Name</c> property of <see cref="ViewTrl"/> control.</param>
        /// <returns>A <see cref="ViewColumnTrl"/> object for the specified view.</returns>
        public static ViewColumnTrl GetTrl(IConnection connection, string database, string schema, string viewName)
        {
            string parentTrl = ViewTrl.GetViewTrlLocation(connection, database, schema, viewName);

            // The column list's location is the view's location with "/COLUMNS" appended.
            return new ViewColumnTrl(parentTrl + "/COLUMNS", connection);
        }
    }
}
