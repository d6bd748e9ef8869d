/*
 * Lists a stored procedure's parameters in a grid and creates a child TRL for each parameter. Init
 * registers query variants by version. The constructor binds the database, procedure name and
 * owner. OnQueryDone hides the raw type columns and fills two display columns, ExtendedType and
 * Options. CreateChildTrl copies a finished row into a StoredProcParamChildTrl, and reads
 * ExtendedType, so it depends on OnQueryDone having filled that column.
 */
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    public sealed class StoredProcParametersTrl : SSShowListTrl
    {
        private static Sql storedProcParametersSql;

        public StoredProcParametersTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(StoredProcParametersTrl.CreateControl), new CreateTrlCallback(StoredProcParametersTrl.CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Stored_Procedures\Stored_Procs.htm";
            Name = SqlServer.Common.Strings.GetLocalizedName("Parameters");
            Sql = storedProcParametersSql;
            // Parser.Schema supplies the database name and Extra[1] supplies the owner, so the
            // locator needs at least two extra parts.
            Parameters = new object[] { 
				new SqlParameter("@DatabaseName", Parser.Schema), 
				new SqlParameter("@Name", Parser.DatabaseObject), 
				new SqlParameter("@Owner", Parser.Extra[1])
			};
        }

        protected override void OnQueryDone(object sender, FastTable table)
        {
            table.BeginLoadData();
            base.OnQueryDone(sender, FastTable);
            FastUtil.RenameCaption(table, "Pos", Global.GetString(typeof(StoredProcParametersTrl), "Pos"));
            FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(StoredProcParametersTrl), "Name"));
            FastUtil.HideColumn(table, "TypeSchema");
            FastUtil.HideColumn(table, "Type");
            int num = table.Columns.IndexOf("Type");
            // "Type" stays in the table but is hidden. ExtendedType is inserted just after it and
            // takes its visible place. For example, Type at index 3 puts ExtendedType at index 4.
            table.Columns.Insert(++num, new FastColumn("ExtendedType", typeof(string)));
            FastUtil.RenameCaption(table, "ExtendedType", Global.GetString(typeof(StoredProcParametersTrl), "Type"));
            FastUtil.HideColumn(table, "CLRType");
            FastUtil.HideColumn(table, "UserDefined");
            FastUtil.HideColumn(table, "Length");
            FastUtil.HideColumn(table, "NumericPrecision");
            FastUtil.HideColumn(table, "NumericScale");
            FastUtil.RenameCaption(table, "BaseType", Global.GetString(typeof(StoredProcParametersTrl), "Base Type"));
            FastUtil.HideColumn(table, "IsTableType");
            FastUtil.HideColumn(table, "IsOutput");
            FastUtil.HideColumn(table, "IsCursor");
            FastUtil.HideColumn(table, "CLRHasDefaultValue");
            FastUtil.HideColumn(table, "CLRDefaultValue");
            FastUtil.HideColumn(table, "IsReadOnly");
            num = table.Columns.IndexOf("IsReadOnly");
            // Options is inserted just after the hidden IsReadOnly column.
            table.Columns.Insert(++num, new FastColumn("Options", typeof(string)));
            FastUtil.RenameCaption(table, "Options", Global.GetString(typeof(StoredProcParametersTrl), "Options"));
            FastUtil.RenameCaption(table, "Description", Global.GetString(typeof(StoredProcParametersTrl), "Description"));
            foreach (FastRow row in (BaseRowCollection)table.Rows)
            {
                bool flag = false;
                // A user-defined type with a non-empty TypeSchema is shown qualified. For example,
                // "dbo" and "Phone" give "dbo.Phone". A user-defined type with an empty schema
                // falls through to the rules below.
                if ((bool)row["UserDefined"])
                {
                    string str = (string)row["TypeSchema"];
                    if (!string.IsNullOrEmpty(str))
                    {
                        flag = true;
                        row["ExtendedType"] = str + "." + (string)row["Type"];
                    }
                }
                if (!flag)
                {
                    if ((bool)row["IsTableType"])
                    {
                        // Type is overwritten too, so CreateChildTrl later reads "table" for both
                        // GenericType and Type.
                        row["Type"] = "table";
                        row["ExtendedType"] = "table";
                    }
                    else
                    {
                        // Built-in types are formatted from length, precision and scale, with 0
                        // used for any missing value.
                        row["ExtendedType"] = SqlServer.Common.Utils.DatatypeToExtendedName((string)row["Type"], DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
                    }
                }
                row["Options"] = !(bool)row["IsOutput"] ? Global.GetString(typeof(StoredProcParametersTrl), "Input") : Global.GetString(typeof(StoredProcParametersTrl), "Output");
                // On servers with major version 10 or higher, a read-only marker is appended. A
                // read-only input parameter then shows as "Input, Read-only", in localized text.
                if (Connection.Version.Major >= 10)
                {
                    row["Options"] = (string)row["Options"] + ((bool)row["IsReadOnly"] ? Global.GetString(typeof(StoredProcParametersTrl), ", Read-only") : string.Empty);
                }
            }
            table.EndLoadData();
        }

        /// <summary>
        /// ChildParam is a value type filled field by field. GenericType and Type both come from
        /// the "Type" column, and a missing Pos becomes -1.
        /// </summary>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            ChildParam _param;
            _param.Pos = DoeUtils.ReadIntField(row, "Pos", -1);
            _param.Name = (string)row["Name"];
            _param.TypeSchema = (string)row["TypeSchema"];
            _param.GenericType = (string)row["Type"];
            _param.Length = DoeUtils.ReadIntField(row, "Length", 0);
            _param.Precision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
            _param.Scale = DoeUtils.ReadIntField(row, "NumericScale", 0);
            _param.IsTableType = (bool)row["IsTableType"];
            _param.IsOutput = (bool)row["IsOutput"];
            _param.IsCursor = (bool)row["IsCursor"];
            _param.CLRHasDefaultValue = (bool)row["CLRHasDefaultValue"];
            _param.CLRDefaultValue = (string)row["CLRDefaultValue"];
            _param.BaseType = (string)row["BaseType"];
            _param.Type = (string)row["Type"];
            _param.DatatypeBrowsable = (string)row["ExtendedType"];
            _param.IsReadOnly = (bool)row["IsReadOnly"];
            _param.Description = (string)row["Description"];
            _param.IsCLRType = (bool)row["CLRType"];
            _param.IsUDDT = (bool)row["UserDefined"];
            // The child's location is the parent's location plus the encoded parameter name,
            // separated by "/".
            return new StoredProcParamChildTrl(parent.Location + "/" + TrlParser.Encode(_param.Name), parent.Connection, _param);
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Reuses the old control when CheckControl accepts it, then attaches this TRL.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;
            return control;
        }

        public static void Init()
        {
            // Variants are registered for SqlServer 8.0, 9.0 and 10.0 and for SqlAzure 10.25. Init
            // must run before any constructor copies storedProcParametersSql.
            storedProcParametersSql = new Sql(typeof(StoredProcParametersTrl), "ListStoredProcParameters", "List Stored Procedure Parameters", Query.StoredProcs.StoredProcParameters2k, "SqlServer", "8.0");
            storedProcParametersSql.Add(Query.StoredProcs.StoredProcParameters2005, "SqlServer", "9.0");
            storedProcParametersSql.Add(Query.StoredProcs.StoredProcParameters2008, "SqlServer", "10.0");
            storedProcParametersSql.Add(Query.StoredProcs.AzureStoredProcParameters1_0, "SqlAzure", "10.25");
        }
    }
}
