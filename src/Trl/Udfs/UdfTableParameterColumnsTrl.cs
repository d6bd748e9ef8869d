/*
 * Lists the columns of the table returned by a table-valued user-defined function and reshapes
 * them for display. Init registers query texts for SqlServer 8.0, 9.0 and 10.0 and for SqlAzure on
 * a shared static Sql. Each instance binds the database, function name and owner from its parsed
 * location. After a query, the QueryDone handler hides raw columns, inserts derived display
 * columns and fills them row by row. On version 8 servers it reads the function definition to get
 * identity seed and increment. ParamColumns maps rows to ParamColumn objects, and TableName pulls
 * the returned table variable's name from that same definition.
 */
using System;
using System.Text.RegularExpressions;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Util;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
	public sealed class UdfTableParameterColumnsTrl : SSSqlTrl
	{		
		#region Static Members
		static Sql udfTableParameterColumnsSql;
		#endregion

		public UdfTableParameterColumnsTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = udfTableParameterColumnsSql;
			
			// Parser.Extra[1] supplies the owner, so the parsed location must carry at least two
			// extra parts.
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@Name", Parser.DatabaseObject),
				new SqlParameter("@Owner", Parser.Extra[1])};

			// The handler reshapes FastTable in place after each query. ParamColumns later reads
			// the raw columns that the handler only hides, so both views share one table.
			QueryDone += new EventHandler(QueryDone_EventHandler);
		}
        #region QueryDone_EventHandler

        //---------------------------------------------------------------------
		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
		    FastTable fastTable = this.FastTable;
		    // A missing result, or one with no columns, is left untouched.
		    if (fastTable == null || fastTable.Columns.Count == 0) 
			    return;

			// All column and row edits below are bracketed by BeginLoadData and EndLoadData.
			fastTable.BeginLoadData();
            FastUtil.RenameCaption(fastTable, "Column Name", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Column Name"));
			FastUtil.HideColumn(fastTable, "ColumnID");
			FastUtil.HideColumn(fastTable, "TypeSchema");
			FastUtil.HideColumn(fastTable, "Type");
			FastUtil.HideColumn(fastTable, "Length");
			FastUtil.HideColumn(fastTable, "NumericPrecision");
			FastUtil.HideColumn(fastTable, "NumericScale");
			// ExtendedType is inserted at BaseType's former index, which shifts BaseType one place
			// to the right. The BaseType column must exist.
			int i = fastTable.Columns.IndexOf("BaseType");
			fastTable.Columns.Insert(i, new FastColumn("ExtendedType", typeof(String)));
			FastUtil.RenameCaption(fastTable, "ExtendedType", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Type"));

			FastUtil.RenameCaption(fastTable, "PrimaryKey", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Primary Key"));
			FastUtil.HideColumn(fastTable, "PosInPKey");
			// Each description column goes directly after its hidden source column, so it appears
			// where the source would have.
			i = fastTable.Columns.IndexOf("PosInPKey");
			fastTable.Columns.Insert(++i, new FastColumn("PosInPKeyDescr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "PosInPKeyDescr", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Pos"));
			FastUtil.HideColumn(fastTable, "OrderInPKey");
			i = fastTable.Columns.IndexOf("OrderInPKey");
			fastTable.Columns.Insert(++i, new FastColumn("OrderInPKeyDescr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "OrderInPKeyDescr", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Order"));

			FastUtil.RenameCaption(fastTable, "Not Null", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Not Null"));
			FastUtil.HideColumn(fastTable, "Identity");
			FastUtil.HideColumn(fastTable, "Seed");
			FastUtil.HideColumn(fastTable, "Increment");
			i = fastTable.Columns.IndexOf("Increment");
			fastTable.Columns.Insert(++i, new FastColumn("IdentityExpr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "IdentityExpr", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Identity"));

			FastUtil.HideColumn(fastTable, "RowGuidCol");
			FastUtil.HideColumn(fastTable, "Computed");
			FastUtil.RenameCaption(fastTable, "ComputedText", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Formula"));

			// These columns are only hidden when the server version shows the query returned them:
			// 9 and later add collation, persisted and XML fields, and 10 adds OrderID and Order.
			if (Connection.Version.Major >= 9)
			{
				FastUtil.HideColumn(fastTable, "UsesDatabaseCollation");
				FastUtil.HideColumn(fastTable, "Persisted");
				FastUtil.HideColumn(fastTable, "XmlSchemaNamespaceSchema");
				FastUtil.HideColumn(fastTable, "XmlSchemaNamespace");
				FastUtil.HideColumn(fastTable, "XmlDocumentConstraint");

				if (Connection.Version.Major >= 10)
				{
					FastUtil.HideColumn(fastTable, "OrderID");
					FastUtil.HideColumn(fastTable, "Order");
				}
			}

			FastUtil.RenameCaption(fastTable, "Collation", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Collation"));

			FastUtil.HideColumn(fastTable, "DefaultOwner");
			FastUtil.HideColumn(fastTable, "DefaultName");
			FastUtil.HideColumn(fastTable, "DefaultCnstr");
			i = fastTable.Columns.IndexOf("DefaultCnstr");
			fastTable.Columns.Insert(++i, new FastColumn("Default", typeof(string)));
			FastUtil.RenameCaption(fastTable, "Default", Global.GetString(typeof(UdfTableParameterColumnsTrl), "Default"));

			FastUtil.HideColumn(fastTable, "RuleOwner");
			FastUtil.HideColumn(fastTable, "RuleName");

			foreach (FastRow row in fastTable.Rows)
			{
				// ExtendedType defaults to the formatted type name. When BaseType is set,
				// ExtendedType becomes schema.type, for example "dbo.MyType", and BaseType is
				// rewritten as a formatted name using the same length, precision and scale.
				row["ExtendedType"] = Utils.DatatypeToExtendedName((string)row["Type"], DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
				if (!String.IsNullOrEmpty((string)row["BaseType"]))
				{
					row["ExtendedType"] = (string)row["TypeSchema"] + "." + (string)row["Type"];
					row["BaseType"] = Utils.DatatypeToExtendedName((string)row["BaseType"], DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
				}
				// A key position of 0 means the column is not in the key and shows blank. Position
				// 2 shows "2".
				row["PosInPKeyDescr"] = (DoeUtils.ReadIntField(row, "PosInPKey", 0) == 0) ? String.Empty : DoeUtils.ReadIntField(row, "PosInPKey", 0).ToString();
				// "A" maps to the localized Asc text, and any other non-empty value maps to Desc.
				row["OrderInPKeyDescr"] = (String.IsNullOrEmpty((string)row["OrderInPKey"])) ? String.Empty : ((string)row["OrderInPKey"]).Equals("A") ? Global.GetString(typeof(UdfTableParameterColumnsTrl), "Asc") : Global.GetString(typeof(UdfTableParameterColumnsTrl), "Desc");

				if (!(bool)row["Identity"])
				{
					row["IdentityExpr"] = String.Empty;
				}
				else
				{
					// On version 8 and below, seed and increment come from the "identity(...)"
					// text in the definition, not from the row. For example, "identity(100, 5)"
					// gives Seed 100 and Increment 5, and no match gives 1 and 1. A part that is
					// not numeric gives 0, because TryParse overwrites the preset 1. Each identity
					// row reads the definition again through udfText.
					if (Connection.Version.Major <= 8)
					{
						Regex regexSeed = new Regex(@"(?<=\breturns\b.*?\btable\s+.*?identity\s*?\().*?(?=\))", RegexOptions.IgnoreCase | RegexOptions.Singleline);
						String s = regexSeed.Match(udfText).Value;
						if (String.IsNullOrEmpty(s))
						{
							row["Seed"] = 1;
							row["Increment"] = 1;
						}
						else
						{
							String[] parts = s.Split(',');
							Int32 i2 = 1;
							Int32.TryParse(parts[0].Trim(), out i2);
							row["Seed"] = i2;
							i2 = 1;
							Int32.TryParse(parts[1].Trim(), out i2);
							row["Increment"] = i2;
						}
					}
					// Seed 100 and increment 5 give "(100, 5)".
					row["IdentityExpr"] = "(" + row["Seed"].ToString() + ", " + row["Increment"].ToString() + ")";
				}

				// Default shows the inline constraint text when there is one, otherwise owner.name
				// of a bound default, otherwise blank. For example, an empty DefaultCnstr with
				// owner "dbo" and name "D1" gives "dbo.D1".
				row["Default"] = (String.IsNullOrEmpty((string)row["DefaultCnstr"]) && String.IsNullOrEmpty((string)row["DefaultName"])) ? String.Empty : String.IsNullOrEmpty((string)row["DefaultCnstr"]) ? (string)row["DefaultOwner"] + "." + (string)row["DefaultName"] : (string)row["DefaultCnstr"];
			}
			fastTable.EndLoadData();
		}

        #endregion

        //---------------------------------------------------------------------
		public List<ParamColumn> ParamColumns
		{
			get
			{
				// This reads the raw, hidden columns by name, so it does not depend on the display
				// reshaping. The string and bool casts expect non-null values in those columns.
				List<ParamColumn> list = new List<ParamColumn>();
				ParamColumn p;

				foreach (FastRow row in FastTable.Rows)
				{
					p = new ParamColumn();
					p.ColumnName = (string)row["Column Name"];
					p.ColumnID = DoeUtils.ReadIntField(row, "ColumnID", 0);
					p.TypeSchema = (string)row["TypeSchema"];
					p.Type = (string)row["Type"];
					p.BaseType = (string)row["BaseType"];
					p.Length = DoeUtils.ReadIntField(row, "Length", 0);
					p.Precision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
					p.Scale = DoeUtils.ReadIntField(row, "NumericScale", 0);
					p.IsPrimaryKey = (bool)row["PrimaryKey"];
					p.PosInKey = DoeUtils.ReadIntField(row, "PosInPKey", 0);
					p.OrderInKey = (string)row["OrderInPKey"];
					p.NotNull = (bool)row["Not Null"];
					p.IsIdentity = (bool)row["Identity"];
					p.Seed = row["Seed"].ToString();
					p.Increment = row["Increment"].ToString();
					p.IsRowGuidCol = (bool)row["RowGuidCol"];
					p.IsComputed = (bool)row["Computed"];
					p.ComputedText = (string)row["ComputedText"];
					// On version 9 and later, a Length of -1 marks a max-size type, so "varchar"
					// becomes "varchar(MAX)"; the same applies to nvarchar and varbinary. The
					// single | evaluates all three comparisons but gives the same result as ||.
					if (Connection.Version.Major >= 9)
					{
						if (p.Length == -1)
						{
							if (String.Compare(p.Type, "nvarchar", true) == 0 | String.Compare(p.Type, "varchar", true) == 0 | String.Compare(p.Type, "varbinary", true) == 0)
							{
								p.Type = p.Type + "(MAX)";
							}
						}

						p.UsesDatabaseCollation = (bool)row["UsesDatabaseCollation"];
						p.IsPersisted = (bool)row["Persisted"];
						p.XmlSchemaNamespaceSchema = (string)row["XmlSchemaNamespaceSchema"];
						p.XmlSchemaNamespace = (string)row["XmlSchemaNamespace"];
						p.XmlDocumentConstraint = DoeUtils.ReadIntField(row, "XmlDocumentConstraint", 0);

						// OrderID and Order are read only on version 10 and later. Otherwise Order
						// keeps its String.Empty default.
						if (Connection.Version.Major >= 10)
						{
							p.OrderID = DoeUtils.ReadIntField(row, "OrderID", 0);
							p.Order = (string)row["Order"];
						}
					}
					p.Collation = (string)row["Collation"];
					p.DefaultOwner = (string)row["DefaultOwner"];
					p.DefaultName = (string)row["DefaultName"];
					p.DefaultCnstr = (string)row["DefaultCnstr"];
					p.RuleOwner = (string)row["RuleOwner"];
					p.RuleName = (string)row["RuleName"];

					list.Add(p);
				}

				return list;
			}
		}

		//---------------------------------------------------------------------
		private String udfText
		{
			// Builds a sibling location of type UDF whose third extra part is PROPERTIES, loads
			// the definition through a new UdfPropertiesTrl on every access, and strips comments.
			// It then removes each span running from "returns ... table (" up to just before
			// "begin" or "with". Without Singleline, one match cannot cross a newline.
			get
			{
				TrlParser parser = new TrlParser(Location);
				parser.Type = "UDF";
				parser.Extra = new string[] { parser.Extra[0], parser.Extra[1], "PROPERTIES" };
				UdfPropertiesTrl udfPropertiesTrl = new UdfPropertiesTrl(parser.ToString(), Connection);
				String str = udfPropertiesTrl.Definition;
				str = DoeUtils.RemoveSQLServerComments(str);
				Regex regManyIdentifier = new Regex(@".*\breturns\b.*?\btable\b.*?\(.*(?=(\bbegin\b|\bwith\b))");
				str = regManyIdentifier.Replace(str, String.Empty);
				return str;
			}
		}

        public string TableName
        {
            get
            {
                // Takes the @-prefixed text between "returns" and "table", trims it and drops the
                // @. For example, "returns @Result table" gives "Result". No match gives an empty
                // string.
                Regex regexTable = new Regex(@"(?<=\breturns\b\s*)\@.*?(?=\s*\btable\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return regexTable.Match(udfText).Value.Trim().TrimStart('@');
            }
        }

        //---------------------------------------------------------------------
		public static void Init()
		{
            // The 10.0 text goes to the constructor and the older texts are added after it.
            // SqlAzure is keyed separately at 10.25.
            udfTableParameterColumnsSql = new Sql(typeof(UdfTableParameterColumnsTrl), "ListUdfTableParameterColumns", "List UDF Table Parameter Columns", Query.Udfs.UdfTableParameterColumns2008, "SqlServer", "10.0");
            udfTableParameterColumnsSql.Add(Query.Udfs.UdfTableParameterColumns2005, "SqlServer", "9.0");
            udfTableParameterColumnsSql.Add(Query.Udfs.UdfTableParameterColumns2K, "SqlServer", "8.0");
            udfTableParameterColumnsSql.Add(Query.Udfs.AzureUdfTableParameterColumns1_0, "SqlAzure", "10.25");
		}
        public static string GetTrlLocator(IConnection conn, string databaseName, string functionSchema, string functionName)
	    {
            // Appends "/UDF-PARAMETER-COLUMNS" to the function's own location.
            return UdfTrl.GetTrlLocation(conn, databaseName, functionSchema, functionName) + "/" + "UDF-PARAMETER-COLUMNS";
	    }

        public static UdfTableParameterColumnsTrl GetTrl(IConnection conn, string databaseName, string functionSchema, string functionName)
        {
            return new UdfTableParameterColumnsTrl(GetTrlLocator(conn, databaseName, functionSchema, functionName), conn);
        }
	}

	/// <summary>
	/// Plain data filled by ParamColumns. Order and the XML namespace fields default to empty
	/// because they are only set on version 10 and 9 servers respectively.
	/// </summary>
	public class ParamColumn
	{
		public String ColumnName;
		public Int32 ColumnID;
		public String TypeSchema;
		public String Type;
		public String BaseType;
		public Int32 Length;
		public Int32 Precision;
		public Int32 Scale;
		public Boolean IsPrimaryKey;
		public Int32 PosInKey;
		public String OrderInKey;
		public Boolean NotNull;
		public Boolean IsIdentity;
		public String Seed;
		public String Increment;
		public Boolean IsRowGuidCol;
		public Boolean IsComputed;
		public String ComputedText;
		public Boolean UsesDatabaseCollation;
		public Boolean IsPersisted;
		public String Collation;
		public Int32 OrderID;
		public String DefaultOwner;
		public String DefaultName;
		public String DefaultCnstr;
		public String RuleOwner;
		public String RuleName;
		public Int32 XmlDocumentConstraint;
		public String Order = String.Empty;
		public String XmlSchemaNamespace = String.Empty;
		public String XmlSchemaNamespaceSchema = String.Empty;
	}
}
