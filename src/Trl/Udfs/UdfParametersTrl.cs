/*
 * Lists a user-defined function's parameters, including the unnamed return row, in a master-detail
 * grid. The constructor binds the shared version-keyed Sql built by Init and passes the database,
 * function name and owner from the parser's Schema, DatabaseObject and Extra[1] as query
 * parameters. When the query is done, OnQueryDone hides the raw type and flag columns and fills
 * two computed columns, ExtendedType and Options, for every row. CreateChildTrl then turns each
 * row into a UdfParamChildTrl, and DetailTrl opens the column list of a table-valued return.
 * ReturnParam reads the row with an empty name into a ParameterData.
 */
using System;
using System.Data.SqlTypes;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    /// <summary>
    /// Show the udf parameters
    /// </summary>
    public sealed class UdfParametersTrl : SSShowListTrl, ITrlDetail
    {
        /// <summary>
        /// Shared by all instances; Init must run before construction or Sql is set to null.
        /// </summary>
        private static Sql udfParametersSql;

        #region Constructors

        public UdfParametersTrl(string trl, Quest.Toad.Db.IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl),
                   new CreateTrlCallback(CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "UDFs\\UDFs.htm";
            Name = Strings.GetLocalizedName("Parameters");
            Sql = udfParametersSql;
            // The owner comes from Extra[1], so the trl must carry at least two Extra entries.
            Parameters = new object[3] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                                         new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject),
                                         new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1])
            };

        }
        #endregion Constructors

        #region SSShowListTrl Implementation

        protected override void OnQueryDone(object sender, FastTable table)
        {
            // Load-data mode stays on across the column inserts and all row writes and is ended by
            // EndLoadData at the end.
            table.BeginLoadData();

            // Passes the FastTable property, not the table argument; the SSShowListTrl version
            // called here does nothing.
            base.OnQueryDone(sender, FastTable);

            FastUtil.RenameCaption(table, "Pos", Global.GetString(typeof(UdfParametersTrl), "Pos"));
            FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(UdfParametersTrl), "Name"));
            FastUtil.HideColumn(table, "TypeSchema");
            FastUtil.HideColumn(table, "Type");
            // ExtendedType goes right after the hidden Type column; if Type is at index 4,
            // ExtendedType is inserted at 5.
            int index = table.Columns.IndexOf("Type");
            table.Columns.Insert(++index, new FastColumn("ExtendedType", typeof(string)));
            FastUtil.RenameCaption(table, "ExtendedType", Global.GetString(typeof(UdfParametersTrl), "Type"));
            FastUtil.HideColumn(table, "CLRType");
            FastUtil.HideColumn(table, "UserDefined");
            FastUtil.HideColumn(table, "Length");
            FastUtil.HideColumn(table, "NumericPrecision");
            FastUtil.HideColumn(table, "NumericScale");
            FastUtil.RenameCaption(table, "BaseType", Global.GetString(typeof(UdfParametersTrl), "Base Type"));
            FastUtil.HideColumn(table, "IsOutput");
            FastUtil.HideColumn(table, "FnType");
            FastUtil.HideColumn(table, "IsTableType");
            FastUtil.HideColumn(table, "CLRHasDefaultValue");
            FastUtil.HideColumn(table, "CLRDefaultValue");
            FastUtil.HideColumn(table, "IsReadOnly");

            // create the Options column combining the IsOutput and IsReadOnly columns
            index = table.Columns.IndexOf("IsReadOnly");
            // Options is inserted after IsReadOnly, the last hidden column, so it follows the
            // flags it is built from.
            table.Columns.Insert(++index, new FastColumn("Options", typeof(string)));
            FastUtil.RenameCaption(table, "Options", Global.GetString(typeof(UdfParametersTrl), "Options"));

            FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(UdfParametersTrl), "Description"));

            foreach (FastRow row in table.Rows)
            {
                // Before SQL Server 9.0 the return row, which has an empty name, is marked as
                // output, so its Options reads Output.
                if (Connection.Version.Major < 9 && string.IsNullOrEmpty((string)row["Name"]))
                {
                    row["IsOutput"] = true;
                }
                // Branch order matters: table types and system CLR types show the bare type name,
                // and checking them first keeps a system CLR type from getting the schema prefix
                // of the second branch. Table types, types with a base type and other CLR types
                // get TypeSchema.Type; for example, Type "Phone" with base type "varchar" and
                // schema "dbo" gives "dbo.Phone". Anything else goes to DatatypeToExtendedName
                // with Length, NumericPrecision and NumericScale, each read with 0 as default.
                if ((string)row["Type"] == "table type" || // Showing type as table for table value parameters
                    (!(bool)row["UserDefined"] && (bool)row["CLRType"]))                               // Correct type for CLR type based parameters

                    row["ExtendedType"] = row["Type"];
                else
                    if (((bool)row["IsTableType"] || !string.IsNullOrEmpty((string)row["BaseType"]) || (bool)row["CLRType"]))
                        row["ExtendedType"] = (string)row["TypeSchema"] + "." + (string)row["Type"];
                    else
                        row["ExtendedType"] =
                            Utils.DatatypeToExtendedName((string)row["Type"],
                                                         DoeUtils.ReadIntField(row, "Length", 0),
                                                         DoeUtils.ReadIntField(row, "NumericPrecision", 0),
                                                         DoeUtils.ReadIntField(row, "NumericScale", 0));

                // Options is the localized Output or Input from IsOutput; from version 10 on, the
                // localized ", Read-only" is appended when IsReadOnly is set, giving for example
                // "Input, Read-only".
                row["Options"] = (((bool)row["IsOutput"]) ?
                                  Global.GetString(typeof(UdfParametersTrl), "Output") :
                                  Global.GetString(typeof(UdfParametersTrl), "Input"));
                if (this.Connection.Version.Major >= 10)
                    row["Options"] = ((string)row["Options"]) +
                                     (((bool)row["IsReadOnly"]) ?
                                      Global.GetString(typeof(UdfParametersTrl), ", Read-only") :
                                      string.Empty);
            }

            table.EndLoadData();
        }

        /// <summary>
        /// Trims any leading '@' from the name and falls back to the system type when BaseType is
        /// empty. The function counts as table-valued when FnType is TF, IF or FT, compared without
        /// regard to case.
        /// </summary>
        private ParameterData ReadParameterData(FastRow row)
        {
            ParameterData pd = new ParameterData();
            pd.Name = ((string)row["Name"]).TrimStart(new char[] { '@' });
            pd.UserDataType = (string)row["BaseType"];
            pd.UserDataTypeSchema = (string)row["TypeSchema"];
            pd.SystemDataType = (string)row["Type"];
            if (string.IsNullOrEmpty(pd.UserDataType))
            {
                pd.UserDataType = pd.SystemDataType;
            }
            pd.Length = DoeUtils.ReadIntField(row, "Length", 0);
            pd.Precision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
            pd.Scale = DoeUtils.ReadIntField(row, "NumericScale", 0);
            pd.IsTableValuedUDF = (string.Compare((string)row["FnType"], "TF", true) == 0 || string.Compare((string)row["FnType"], "IF", true) == 0 || string.Compare((string)row["FnType"], "FT", true) == 0);

            return pd;
        }

        public ParameterData ReturnParam
        {
            get
            {
                ParameterData pd = null;
                // Takes the first row with an empty name, which is the return value; gives null if
                // there is no such row.
                foreach (FastRow row in FastTable)
                {
                    if (string.IsNullOrEmpty((string)row["Name"]))
                    {
                        pd = ReadParameterData(row);
                        break;
                    }
                }
                return pd;
            }
        }

        #endregion SSShowListTrl Implementation

        #region CreateControl

        /// <summary>
        /// Copies the row into a ChildParam and builds the child trl as the parent's location plus
        /// "/" and the encoded parameter name. IsCursor is always false. It reads ExtendedType, so
        /// it relies on OnQueryDone having added that column.
        /// </summary>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            ChildParam childParam = new ChildParam();
            childParam.Pos = DoeUtils.ReadIntField(row, "Pos", 0);
            childParam.Name = (string)row["Name"];
            childParam.TypeSchema = (string)row["TypeSchema"];
            childParam.GenericType = (string)row["Type"];
            childParam.Length = DoeUtils.ReadIntField(row, "Length", 0);
            childParam.Precision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
            childParam.Scale = DoeUtils.ReadIntField(row, "NumericScale", 0);
            childParam.IsTableType = (bool)row["IsTableType"];
            childParam.IsOutput = (bool)row["IsOutput"];
            childParam.IsCursor = false;
            childParam.CLRHasDefaultValue = (bool)row["CLRHasDefaultValue"];
            childParam.CLRDefaultValue = (string)row["CLRDefaultValue"];
            childParam.BaseType = (string)row["BaseType"];
            childParam.Type = (string)row["Type"];
            childParam.DatatypeBrowsable = (string)row["ExtendedType"];
            childParam.IsReadOnly = (bool)row["IsReadOnly"];
            childParam.Description = (string)row["Description"];
            childParam.IsCLRType = (bool)row["CLRType"];
            childParam.IsUDDT = (bool)row["UserDefined"];

            // create the trl
            string trl = parent.Location + "/" +
                         TrlParser.Encode(childParam.Name);

            return new UdfParamChildTrl(trl, parent.Connection, childParam);

        }

        /// <summary>
        /// CheckControl reuses or creates the grid, then the details caption is set and the trl
        /// bound.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            MasterDetailGridViewControl norleraControl =
                MasterDetailGridViewControl.CheckControl(trl, oldControl, null);
            norleraControl.DetailsCaption = Global.GetString(typeof(UdfParametersTrl), "Parameter Columns:");
            norleraControl.Trl = trl;

            return norleraControl;
        }

        public static void Init()
        {
            // Four version-keyed queries are registered: SqlServer "8.0", "9.0" and "10.0", plus
            // SqlAzure "10.25".
            udfParametersSql = new Sql(typeof(UdfParametersTrl), "ListUdfParameters", "List Function Parameters", Quest.Toad.SqlServer.Query.Udfs.UdfParameters2k, "SqlServer", "8.0");
            udfParametersSql.Add(Quest.Toad.SqlServer.Query.Udfs.UdfParameters2005, "SqlServer", "9.0");
            udfParametersSql.Add(Quest.Toad.SqlServer.Query.Udfs.UdfParameters2008, "SqlServer", "10.0");
            udfParametersSql.Add(Quest.Toad.SqlServer.Query.Udfs.AzureUdfParameters1_0, "SqlAzure", "10.25");
        }

        #endregion CreateControl

        #region ITrlDetail Members

        /// <summary>
        /// Gives a detail trl only for a row whose Type equals the localized "table type" string
        /// and whose IsTableType flag is false. That trl lists table parameter columns keyed by the
        /// same Schema, Extra[1] and DatabaseObject as the constructor's parameters; every other
        /// row gives null.
        /// </summary>
        public ITrl DetailTrl(FastRow row)
        {
            if (((string)row["Type"]).Equals(Global.GetString(typeof(UdfParametersTrl), "table type")))
            {
                if (!(bool)row["IsTableType"])
                {
                    UdfTableParameterColumnsTrl trl = UdfTableParameterColumnsTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
                    trl.InvalidateCache();// need to rebind as soon as we reach the table value return type. to clear the cache server side
                    return trl;
                }
            }
            return null;
        }

        #endregion
    }
} // namespace Quest.Toad.SqlServer.Trl
