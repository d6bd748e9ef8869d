/*
 * Shows the properties of one UDDT in a vertical property grid and exposes them as typed values.
 * The constructor binds the query from Init with database, type name and owner taken from the
 * location. When the query finishes, QueryDone_EventHandler reshapes the first row: it renames
 * captions, hides raw columns and adds ExtendedType, DefaultName and RuleName. It also rewrites
 * "1"/other flags as localizedTrue, localizedFalse or localizedNA. The accessors read the
 * inherited properties, loaded on first use by getProperties, and compare against those localized
 * strings. CreateControl, passed to the base, lays out the grid.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Util;

using Quest.FastData;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    public sealed class UddtPropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Shared by every instance; null until Init runs.
        /// </summary>
        private static Sql uddtPropertiesSql;

        /// <summary>
        /// CreateControl is handed to the base as the callback that builds the grid view.
        /// </summary>
        public UddtPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"UDDTs\UDDTs.htm";
            this.Name = Strings.GetLocalizedName("Properties");
            this.Sql = uddtPropertiesSql;

            // Extra must hold at least two entries, otherwise reading Extra[1] throws while the
            // instance is still being constructed.
            this.Parameters = new object[]{new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@UddtName", Parser.DatabaseObject),
                new SqlParameter("@UddtOwner", Parser.Extra[1])};
        }
        /// <summary>
        /// When the table is null or has no columns or rows, nothing is changed and the base
        /// handler is not called either.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable fTable = base.FastTable;
            if (fTable != null && (fTable.Columns.Count > 0 && fTable.Rows.Count > 0))
            {
                // This improves performance by turning off unnecessary events
                fTable.BeginLoadData();

                FastUtil.RenameCaption(fTable, "TypeID", Global.GetString(typeof(UddtPropertiesTrl), "ID"));
                FastUtil.RenameCaption(fTable, "Name", Global.GetString(typeof(UddtPropertiesTrl), "Name"));

                // The same Schema column is captioned Schema from major version 9 on and Owner
                // below it.
                if (Connection.Version.Major >= 9)
                    FastUtil.RenameCaption(fTable, "Schema", Global.GetString(typeof(UddtPropertiesTrl), "Schema"));
                else
                    FastUtil.RenameCaption(fTable, "Schema", Global.GetString(typeof(UddtPropertiesTrl), "Owner"));

                // The raw type parts are hidden and replaced by one ExtendedType column inserted
                // right after NumericScale; if IndexOf returns -1, ++index is 0 and the column
                // goes first.
                FastUtil.HideColumn(fTable, "Type");
                FastUtil.HideColumn(fTable, "Length");
                FastUtil.HideColumn(fTable, "NumericPrecision");
                FastUtil.HideColumn(fTable, "NumericScale");
                int index = fTable.Columns.IndexOf("NumericScale");
                fTable.Columns.Insert(++index, new FastColumn("ExtendedType", typeof(string)));

                FastUtil.RenameCaption(fTable, "ExtendedType", Global.GetString(typeof(UddtPropertiesTrl), "Type"));
                FastUtil.RenameCaption(fTable, "MaxLength", Global.GetString(typeof(UddtPropertiesTrl), "Max length"));

                FastUtil.RenameCaption(fTable, "NotNull", Global.GetString(typeof(UddtPropertiesTrl), "Not null"));

                // AssemblyType is hidden from major version 9 and TableType also from 10; their
                // cells are still rewritten below and read by IsCLRType and TableType.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.HideColumn(fTable, "AssemblyType");

                    if (Connection.Version.Major >= 10)
                    {
                        FastUtil.HideColumn(fTable, "TableType");
                    }
                }

                FastUtil.RenameCaption(fTable, "AllowIdentity", Global.GetString(typeof(UddtPropertiesTrl), "Allow identity"));
                FastUtil.RenameCaption(fTable, "VariableLength", Global.GetString(typeof(UddtPropertiesTrl), "Variable length"));

                FastUtil.HideColumn(fTable, "Default");
                FastUtil.HideColumn(fTable, "DefaultSchema");
                // Same pattern as ExtendedType: Default and DefaultSchema stay hidden behind one
                // DefaultName column placed after DefaultSchema.
                index = fTable.Columns.IndexOf("DefaultSchema");
                fTable.Columns.Insert(++index, new FastColumn("DefaultName", typeof(string)));
                FastUtil.RenameCaption(fTable, "DefaultName", Global.GetString(typeof(UddtPropertiesTrl), "Default"));

                // Rule and RuleSchema are hidden behind RuleName in the same way.
                FastUtil.HideColumn(fTable, "Rule");
                FastUtil.HideColumn(fTable, "RuleSchema");
                index = fTable.Columns.IndexOf("RuleSchema");
                fTable.Columns.Insert(++index, new FastColumn("RuleName", typeof(string)));
                FastUtil.RenameCaption(fTable, "RuleName", Global.GetString(typeof(UddtPropertiesTrl), "Rule"));

                FastUtil.RenameCaption(fTable, "Collation", Global.GetString(typeof(UddtPropertiesTrl), "Collation"));

                // The CLR captions are renamed only for SqlServer connections; other connection
                // types skip these renames.
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(fTable, "AssemblyName", Global.GetString(typeof(UddtPropertiesTrl), "Assembly name"));
                    FastUtil.RenameCaption(fTable, "AssemblyClass", Global.GetString(typeof(UddtPropertiesTrl), "Assembly class"));
                    FastUtil.RenameCaption(fTable, "BinaryOrdered", Global.GetString(typeof(UddtPropertiesTrl), "Binary ordered"));
                    FastUtil.RenameCaption(fTable, "FixedLength", Global.GetString(typeof(UddtPropertiesTrl), "Fixed length"));
                    FastUtil.RenameCaption(fTable, "ProgID", Global.GetString(typeof(UddtPropertiesTrl), "Prog ID"));
                    FastUtil.RenameCaption(fTable, "AssemblyQualifiedName", Global.GetString(typeof(UddtPropertiesTrl), "Assembly qualified name"));
                }

                // From major version 10 the two system table object columns stay hidden, yet
                // SysTableObjectName and SysTableObjectSchema still read them.
                if (Connection.Version.Major >= 10)
                {
                    FastUtil.HideColumn(fTable, "SysTableObjectName");
                    FastUtil.HideColumn(fTable, "SysTableObjectSchema");
                }

                // Only the first row is shaped and filled; any further rows are left as returned.
                FastRow row = fTable.Rows[0];

                bool is_CLR = false;

                // Flags arrive as strings: "1" becomes localizedTrue and any other value, such as
                // "0", becomes localizedFalse; a non-string cell makes the cast throw.
                row["NotNull"] = ((string)row["NotNull"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AllowIdentity"] = ((string)row["AllowIdentity"]).Equals("1") ? localizedTrue : localizedFalse;
                row["VariableLength"] = ((string)row["VariableLength"]).Equals("1") ? localizedTrue : localizedFalse;

                if (Connection.Version.Major >= 9)
                {
                    // The raw flag is read before the cell is overwritten, because the branches
                    // below need it as a bool.
                    is_CLR = ((string)row["AssemblyType"]).Equals("1");

                    row["AssemblyType"] = is_CLR ? localizedTrue : localizedFalse;

                    if (Connection.Version.Major >= 10)
                    {
                        // Order matters here. TableType is converted first and then compared with
                        // localizedTrue. For a table type, the Type cell is replaced by the
                        // localized "table type" text, and ExtendedType is later computed from
                        // that replaced value.
                        row["TableType"] = ((string)row["TableType"]).Equals("1") ? localizedTrue : localizedFalse;

                        row["Type"] = ((string)row["TableType"]).Equals(localizedTrue) ? Global.GetString(typeof(UddtPropertiesTrl), "table type") : (string)row["Type"];
                    }            

                    // For a non-CLR type on a SqlServer connection, the six assembly cells show
                    // localizedNA, which the matching accessors map back to empty or false. For a
                    // CLR type, only BinaryOrdered and FixedLength are converted. A non-CLR type
                    // on another connection type is left as returned.
                    if (Connection.Type == "SqlServer" && !is_CLR)
                    {
                        row["AssemblyName"] = localizedNA;
                        row["AssemblyClass"] = localizedNA;
                        row["BinaryOrdered"] = localizedNA;
                        row["FixedLength"] = localizedNA;
                        row["ProgID"] = localizedNA;
                        row["AssemblyQualifiedName"] = localizedNA;
                    }
                    else if (is_CLR)
                    {
                        row["BinaryOrdered"] = ((string)row["BinaryOrdered"]).Equals("1") ? localizedTrue : localizedFalse;
                        row["FixedLength"] = ((string)row["FixedLength"]).Equals("1") ? localizedTrue : localizedFalse;
                    }
                }

                // Combines the possibly replaced Type with Length, NumericPrecision and
                // NumericScale, each read by DoeUtils.ReadIntField with 0 as its last argument.
                row["ExtendedType"] = Utils.DatatypeToExtendedName((string)row["Type"],
                    DoeUtils.ReadIntField(row, "Length", 0),
                    DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                    DoeUtils.ReadIntField(row, "NumericScale", 0));

                // An empty or null Default gives an empty DefaultName; otherwise schema and name
                // are joined, so DefaultSchema dbo and Default df_zero give dbo.df_zero; RuleName
                // follows the same rule.
                row["DefaultName"] = string.IsNullOrEmpty((string)row["Default"]) ? string.Empty : (string)row["DefaultSchema"] + "." + (string)row["Default"];
                row["RuleName"] = string.IsNullOrEmpty((string)row["Rule"]) ? string.Empty : (string)row["RuleSchema"] + "." + (string)row["Rule"];

                // This notifies the FastTable that we are finished with our inserts
                fTable.EndLoadData();

                // Allow for inherited functionality
                base.QueryDone_EventHandler(sender, e);
            }
        }
        #region Accessors
        /// <summary>
        /// Each accessor loads properties through getProperties on first use; the (int) casts need
        /// the cell to hold a boxed int.
        /// </summary>
        public int ID
        {
            get
            {
                if (properties == null) getProperties();
                return (int)properties["TypeID"];
            }
        }
        public string UddtName
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["Name"];
            }
        }
        public string Schema
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["Schema"];
            }
        }
        /// <summary>
        /// Returns the composed ExtendedType display string, not the raw Type column.
        /// </summary>
        public string BaseDatatype
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["ExtendedType"];
            }
        }
        public int Length
        {
            get
            {
                if (properties == null) getProperties();
                return (int)properties["Length"];
            }
        }
        public int Precision
        {
            get
            {
                if (properties == null) getProperties();
                return (int)properties["NumericPrecision"];
            }
        }
        public int Scale
        {
            get
            {
                if (properties == null) getProperties();
                return (int)properties["NumericScale"];
            }
        }
        public int MaxLength
        {
            get
            {
                if (properties == null) getProperties();
                return (int)properties["MaxLength"];
            }
        }
        /// <summary>
        /// True only when the cell holds localizedTrue, the value the query-done handler writes for
        /// a "1" flag.
        /// </summary>
        public bool NotNull
        {
            get
            {
                if (properties == null) getProperties();
                return ((string)properties["NotNull"]).Equals(localizedTrue);
            }
        }
        /// <summary>
        /// Below major version 9 this returns false without loading properties.
        /// </summary>
        public bool IsCLRType
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    return ((string)properties["AssemblyType"]).Equals(localizedTrue);
                }

                return false;
            }
        }
        /// <summary>
        /// Reads the TableType cell only from major version 10; earlier versions return false.
        /// </summary>
        public bool TableType
        {
            get
            {
                if (Connection.Version.Major >= 10)
                {
                    if (properties == null) getProperties();
                    return ((string)properties["TableType"]).Equals(localizedTrue);
                }

                return false;
            }
        }
        /// <summary>
        /// From major version 10 this and SysTableObjectSchema return the raw cells; earlier
        /// versions give an empty string without loading.
        /// </summary>
        public string SysTableObjectName
        {
            get
            {
                if (Connection.Version.Major >= 10)
                {
                    if (properties == null) getProperties();
                    return (string)properties["SysTableObjectName"];
                }

                return string.Empty;
            }
        }
        public string SysTableObjectSchema
        {
            get
            {
                if (Connection.Version.Major >= 10)
                {
                    if (properties == null) getProperties();
                    return (string)properties["SysTableObjectSchema"];
                }

                return string.Empty;
            }
        }
        public bool AllowIdentity
        {
            get
            {
                if (properties == null) getProperties();
                return ((string)properties["AllowIdentity"]).Equals(localizedTrue);
            }
        }
        public bool VariableLength
        {
            get
            {
                if (properties == null) getProperties();
                return ((string)properties["VariableLength"]).Equals(localizedTrue);
            }
        }
        /// <summary>
        /// Returns the raw Default cell, not the schema-qualified DefaultName column built by the
        /// handler.
        /// </summary>
        public string DefaultName
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["Default"];
            }
        }
        public string DefaultSchema
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["DefaultSchema"];
            }
        }
        public string RuleName
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["Rule"];
            }
        }
        public string RuleSchema
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["RuleSchema"];
            }
        }
        public string Collation
        {
            get
            {
                if (properties == null) getProperties();
                return (string)properties["Collation"];
            }
        }
        /// <summary>
        /// Unlike the other assembly accessors this checks only the version, not the connection
        /// type; a localizedNA cell maps back to an empty string.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string name = (string)properties["AssemblyName"];
                    if (name.Equals(localizedNA)) return string.Empty;
                    return name;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Returns empty for localizedNA and whenever the connection is not SqlServer at major
        /// version 9 or above.
        /// </summary>
        public string AssemblyClass
        {
            get
            {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string assemblyClass = (string)properties["AssemblyClass"];
                    if (assemblyClass.Equals(localizedNA)) return string.Empty;
                    return assemblyClass;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// A localizedNA or localizedFalse cell gives false, and any other text gives true.
        /// </summary>
        public bool BinaryOrdered
        {
            get
            {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string binaryOrdered = (string)properties["BinaryOrdered"];
                    return binaryOrdered.Equals(localizedNA) || binaryOrdered.Equals(localizedFalse) ? false : true;
                }

                return false;
            }
        }
        public bool FixedLength
        {
            get
            {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string fixedLength = (string)properties["FixedLength"];
                    return fixedLength.Equals(localizedNA) || fixedLength.Equals(localizedFalse) ? false : true;
                }

                return false;
            }
        }
        /// <summary>
        /// localizedNA maps back to an empty string; other connection types and versions below 9
        /// also give empty.
        /// </summary>
        public string ProgID
        {
            get
            {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string progId = (string)properties["ProgID"];
                    if (progId.Equals(localizedNA)) return string.Empty;
                    return progId;
                }

                return string.Empty;
            }
        }
        public string AssemblyQualifiedName
        {
            get
            {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (properties == null) getProperties();
                    string assemblyQualifiedName = (string)properties["AssemblyQualifiedName"];
                    if (assemblyQualifiedName.Equals(localizedNA)) return string.Empty;
                    return assemblyQualifiedName;
                }

                return string.Empty;
            }
        }
        #endregion Accessors

        #region Core Methods
        /// <summary>
        /// CheckControl supplies the control to use, possibly the old one, so its categories and
        /// fields are cleared before the layout is rebuilt.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);

            control.Categories.Clear();
            control.Fields.Clear();

            // Only SqlServer connections get categories: General, made the default, and from major
            // version 9 a CLR specific category holding the six assembly fields; other connection
            // types get an empty layout.
            if (trl.Connection.Type == "SqlServer")
            {
                VerticalGridCategory catGeneral = control.Categories.Add(Global.GetString(typeof(UddtPropertiesTrl), "General"));
                VerticalGridCategory catCLR = null;

                if (trl.Connection.Version.Major >= 9)
                {
                    catCLR = control.Categories.Add(Global.GetString(typeof(UddtPropertiesTrl), "CLR specific"));
                }

                control.DefaultCategory = catGeneral;

                if (trl.Connection.Version.Major >= 9)
                {
                    control.Fields.Add("AssemblyName", catCLR);
                    control.Fields.Add("AssemblyClass", catCLR);
                    control.Fields.Add("BinaryOrdered", catCLR);
                    control.Fields.Add("FixedLength", catCLR);
                    control.Fields.Add("ProgID", catCLR);
                    control.Fields.Add("AssemblyQualifiedName", catCLR);
                }
            }

            // The trl is attached only after the layout is set up.
            control.Trl = trl;

            return control;
        }

        public static string GetUddtPropertiesTrlLocation(IConnection connection, string database, string owner, string udtName)
        {
            // The properties location is the UDDT's own location with /PROPERTIES appended.
            return UddtTrl.GetUddtTrlLocation(connection, database, owner, udtName) + "/PROPERTIES";
        }

        public static UddtPropertiesTrl GetUddtPropertiesTrl(IConnection connection, string database, string owner, string udtName)
        {
            return new UddtPropertiesTrl(GetUddtPropertiesTrlLocation(connection, database, owner, udtName), connection);
        }

        public static void Init()
        {
            // Init must run before construction; four variants are registered, Azure with its own
            // text at version string 10.25.
            uddtPropertiesSql = new Sql(typeof(UddtPropertiesTrl), "UddtProperties", "Display Uddt Properties", Query.Uddts.UddtProperties2K, "SqlServer", "8.0");
            uddtPropertiesSql.Add(Query.Uddts.UddtProperties2005, "SqlServer", "9.0");
            uddtPropertiesSql.Add(Query.Uddts.UddtProperties2008, "SqlServer", "10.0");
            uddtPropertiesSql.Add(Query.Uddts.AzureUddtProperties1_0, "SqlAzure", "10.25");
        }
        #endregion CoreMethods
    }
}
