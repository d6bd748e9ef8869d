/*
 * Loads the key columns of one index on a user-defined table type and reshapes the result for
 * display and editing. The constructor binds the query to the database, type name, owner and index
 * name taken from the TRL's parser. When the query finishes, the handler hides the raw type and
 * order columns, inserts computed text columns beside them and fills those for each row.
 * UDTTConstrColumns then turns each row into an IndexColumnDescr, reading both raw and computed
 * columns, so it depends on the handler having run. Init must run first to register the query
 * text.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common;


namespace  Quest.Toad.SqlServer.Trl.Uddts
{
	public sealed class UDTTIndexColumnsTrl : SSSqlTrl
	{
		public UDTTIndexColumnsTrl(string trl, Quest.Toad.Db.IConnection conn)
			: base(trl, conn)
		{
			// uDTTIndexColumnsSql stays null until the static Init runs.
			this.Sql = uDTTIndexColumnsSql;
			// Parser parts map to parameters: Schema to the database, DatabaseObject to the type
			// name, Extra[1] to the owner and Extra[2] to the index name, so Extra needs at least
			// three entries.
			this.Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema), new SqlParameter("@UDTTName", this.Parser.DatabaseObject), new SqlParameter("@UDTTOwner", this.Parser.Extra[1]), new SqlParameter("@UDTTIndexName", this.Parser.Extra[2]) };
			QueryDone += new System.EventHandler(QueryDone_EventHandler);
		}
		//in QueryDone event
		void QueryDone_EventHandler(object sender, System.EventArgs e)
		{
			FastTable fastTable = this.FastTable;
			// A missing result, or one with no columns, is left untouched.
			if (fastTable != null && fastTable.Columns.Count > 0)
			{
				fastTable.BeginLoadData();

				FastUtil.RenameCaption(fastTable, "Name", Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Name"));

				FastUtil.HideColumn(fastTable, "ColumnID");
				FastUtil.HideColumn(fastTable, "TypeSchema");
				FastUtil.HideColumn(fastTable, "Type");
				FastUtil.HideColumn(fastTable, "Length");
				FastUtil.HideColumn(fastTable, "NumericPrecision");
				FastUtil.HideColumn(fastTable, "NumericScale");
				int indexOfNumericScale = fastTable.Columns.IndexOf("NumericScale");
				// Pre-increment places the new column right after its hidden source, e.g.
				// NumericScale at index 5 puts ExtendedType at 6.
				fastTable.Columns.Insert(++indexOfNumericScale, new Quest.FastData.FastColumn("ExtendedType", typeof(string)));
				FastUtil.RenameCaption(fastTable, "ExtendedType", Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Type"));

				FastUtil.HideColumn(fastTable, "UserType");
				int indexOfUserType = fastTable.Columns.IndexOf("UserType");
				fastTable.Columns.Insert(++indexOfUserType, new Quest.FastData.FastColumn("User Type", typeof(string)));
				FastUtil.RenameCaption(fastTable, "User Type", Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "User Type"));

				FastUtil.RenameCaption(fastTable, "PosInKey", Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Pos"));

				FastUtil.HideColumn(fastTable, "OrderInKey");
				int indexOfOrderInKey = fastTable.Columns.IndexOf("OrderInKey");
				fastTable.Columns.Insert(++indexOfOrderInKey, new Quest.FastData.FastColumn("OrderInKeyDescr", typeof(string)));
				FastUtil.RenameCaption(fastTable, "OrderInKeyDescr", Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Order"));

				// Values are filled after EndLoadData, once the inserted columns exist.
				fastTable.EndLoadData();
				foreach (FastRow row in fastTable.Rows)
				{
					// A missing length, precision or scale reads as 0.
					row["ExtendedType"] = Utils.DatatypeToExtendedName((string)row["Type"], Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "Length", 0), Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision", 0),Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale",0));
					// Empty when there is no user type; otherwise schema-qualified, e.g.
					// TypeSchema dbo and UserType Phone give dbo.Phone.
					row["User Type"] = string.IsNullOrEmpty((string)row["UserType"])? string.Empty:(string)row["TypeSchema"] + "." + (string)row["UserType"] ;
					// Only the code A maps to the ascending text; any other non-empty code gets
					// the descending text.
					row["OrderInKeyDescr"] = 
						string.IsNullOrEmpty((string)row["OrderInKey"]) ? string.Empty : (((string)row["OrderInKey"]).Equals("A")) ? Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Asc") : Quest.Toad.Util.Global.GetString(typeof(UDTTIndexColumnsTrl), "Desc");
				}
			}
		}
		/// <summary>
		/// Builds one descriptor per row of the current FastTable; Included is always false.
		/// </summary>
		public List<IndexColumnDescr> UDTTConstrColumns
		{
			get
			{
				List<IndexColumnDescr> constraintColumns = new List<IndexColumnDescr>();
				// IndexColumnDescr is a struct, since its fields are set on an unassigned local,
				// so each Add stores a copy and reusing descr across rows does not alias earlier
				// entries.
				IndexColumnDescr descr;
				foreach (FastRow row in this.FastTable.Rows)
				{
					descr.ColumnName = (string)row["Name"];
					descr.ColumnID = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "ColumnID", 0);

					descr.TypeSchema = (string)row["TypeSchema"];
					descr.GenericType = (string)row["Type"];
					descr.Length = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "Length",0);
					descr.Precision = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision",0);
					descr.Scale = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale", 0);

					descr.Type = (string)row["UserType"];
					descr.PosInKey = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadIntField(row, "PosInKey", 0);
					descr.OrderInKey = (string)row["OrderInKey"];

					// Computed columns that exist only after QueryDone_EventHandler has run.
					descr.BaseType = (string)row["ExtendedType"];
					descr.DatatypeBrowsable = (string)row["User Type"];
					descr.Included = false;

					constraintColumns.Add(descr);
				}

				return constraintColumns;
			}
		}

		/// <summary>
		/// Registers the default query for SqlServer with version string 10.0, plus an alternative
		/// for SqlAzure with 10.25, on the shared Sql object. It must be called before any instance
		/// is created.
		/// </summary>
		public static void Init()
		{
			uDTTIndexColumnsSql = new Sql(typeof(UDTTIndexColumnsTrl), "ListUDTTConstrColumns", "List UDTT Constraint Columns", Quest.Toad.SqlServer.Query.Uddts.UDTTIndexColumns2008, "SqlServer", "10.0");
			uDTTIndexColumnsSql.Add(Quest.Toad.SqlServer.Query.Uddts.AzureUDTTIndexColumns1_0, "SqlAzure", "10.25");
		}

		private static Sql uDTTIndexColumnsSql;
	}
}
