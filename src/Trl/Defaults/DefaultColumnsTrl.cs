/*
 * Lists the table columns bound to one named default and turns each row into a child node for that
 * column. The constructor binds the database, default name and default owner, taken from the trl,
 * into the query; Init registers that query for "8.0" and "9.0". When the query finishes, the
 * handler hides the raw schema, name and type-detail columns, then inserts a computed ExtendedType
 * column and fills it row by row. CreateChildTrl copies the row, including that computed value,
 * into a DefaultColumnChildTrl, so children should be built only after QueryDone has run.
 */
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    /// <summary>
    /// Defauls columns trl
    /// </summary>
    public sealed class DefaultColumnsTrl : ShowListTrl
    {
        private static Sql defaultColumnsSql;

       

   
        /// <summary>
        /// The two static delegates are handed to the base class, which uses them to build the grid
        /// control and the child node for a row.
        /// </summary>
        public DefaultColumnsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl)
        {

            HelpFile = "TS20.chm";
            HelpTopic = "Defaults\\Defaults.htm";


            Name = Strings.GetLocalizedName("Bound Columns");

            Sql = defaultColumnsSql;
            // Parser.Schema carries the database name and Parser.Extra[1] carries the owner of the
            // default, so the trl must have at least two Extra entries.
            Parameters = new object[]
                {
                   new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                   new System.Data.SqlClient.SqlParameter("@DefaultName", Parser.DatabaseObject),
                   new System.Data.SqlClient.SqlParameter("@DefaultOwner", Parser.Extra[1])
                };
            QueryDone += new System.EventHandler(QueryDone_EventHandler);
        }

     
        private void QueryDone_EventHandler(object sender, System.EventArgs e)
        {
            FastTable ft = FastTable;

            // Skips a missing result or one with no columns, since there would be nothing to hide
            // or rename.
            if (ft != null && ft.Columns.Count > 0)
            {
                ft.BeginLoadData();
                FastUtil.HideColumn(ft, @"Schema");
                FastUtil.HideColumn(ft, "Name");
                // Major version 9 and later label the TableSchema column "Table Schema"; earlier
                // versions label it "Table Owner".
                if(Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(ft, "TableSchema", Global.GetString(typeof(DefaultColumnsTrl), "Table Schema"));
                }
                else
                {
                    FastUtil.RenameCaption(ft, "TableSchema", Global.GetString(typeof(DefaultColumnsTrl), "Table Owner"));
                }
                FastUtil.RenameCaption(ft, "TableName", Global.GetString(typeof(DefaultColumnsTrl), "Table"));
                FastUtil.RenameCaption(ft, "ColumnName", Global.GetString(typeof(DefaultColumnsTrl), "Column"));
                FastUtil.RenameCaption(ft, "User Type", Global.GetString(typeof(DefaultColumnsTrl), "User Type")); 

                FastUtil.HideColumn(ft, "Type");
                FastUtil.HideColumn(ft, "Length");
                FastUtil.HideColumn(ft, "NumericPrecision");
                FastUtil.HideColumn(ft, "NumericScale");

                // The new column goes right after NumericScale: if NumericScale sits at index 7,
                // the pre-increment makes idx 8 and ExtendedType is inserted there.
                int idx = ft.Columns.IndexOf("NumericScale");
                ft.Columns.Insert(++idx, new FastColumn("ExtendedType", typeof(string)));
                FastUtil.RenameCaption(ft, "ExtendedType", Global.GetString(typeof(DefaultColumnsTrl), "Type"));

                ft.EndLoadData();

                foreach (FastRow row in ft.Rows)
                {
                    // Missing Length, NumericPrecision or NumericScale values read as 0 before the
                    // four values are combined into one type name.
                    row["ExtendedType"] = Utils.DatatypeToExtendedName((string)row["Type"],
                        DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
                }
            }
        }

        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
        {
            // CheckControl decides whether the old control can be reused, and the result is always
            // rebound to the current trl.
            var control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            var parser = new TrlParser(parent);
            parser.Type = "DEFAULT-COLUMN";
            parser.DatabaseObject = (string)row["Name"];
            // Extra is set to null here, unlike the list trl, which needs Extra[1] for the owner.
            parser.Extra = null;



            ITrl ctrl = new DefaultColumnChildTrl(parser.Trl, parent.Connection);
            if (ctrl != null)
            {
                var col = (DefaultColumnChildTrl)ctrl;

                col.DefaultSchema = (string)row["Schema"];
                col.DefaultName = (string)row["Name"];
                col.TableSchema = (string)row["TableSchema"];
                col.TableName = (string)row["TableName"];
                col.ColumnName = (string)row["ColumnName"];
                col.UserType = (string)row["User Type"];
                col.GenericType = (string)row["Type"];
                col.Length = DoeUtils.ReadIntField(row, "Length", 0);
                col.NumericPrecision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
                col.NumericScale = DoeUtils.ReadIntField(row, "NumericScale", 0);
                // ExtendedType exists only after the QueryDone handler has added it to the table.
                col.ExtendedType = (string)row["ExtendedType"];
            }
            return ctrl;
        }

        #region Init
        public static void Init()
        {
            defaultColumnsSql = new Sql(typeof(DefaultColumnsTrl), "DefaultColumns", "List Columns Bound To Default", Query.Defaults.DefaultColumns2K, "SqlServer", "8.0");
            // A second query text is added for "9.0" alongside the "8.0" one.
            defaultColumnsSql.Add(Query.Defaults.DefaultColumns2005, "SqlServer", "9.0");
        }
        #endregion
    }
}
