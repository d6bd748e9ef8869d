/*
 * Lists a table's constraints in a master-detail grid and supplies each row's detail, property and
 * description data. The constructor binds the shared constraint query to the database, owner and
 * table parsed from the Trl path, so Init must have registered that query first. When results
 * arrive, OnQueryDone relabels and hides columns, then adds derived columns for type, master table
 * and update/delete rule text, filling them per row. CreateControl wires the grid to DetailTrl,
 * FocusedRowProperties and FocusedRowDescription. CreateChildTrl builds a child Trl per row from
 * the derived type column.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	/// <summary>
	/// Сontains constraints defined for a table. (table:constraint?name)
	/// </summary>
	public sealed class TableConstraintsTrl : SSShowListTrl, ITrlDetail
	{
		/// <summary>
		/// Shared by every instance and null until Init runs.
		/// </summary>
		internal static Sql listTableConstraintsSql;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">url address.</param>
		/// <param name="conn">Database connection</param>
		public TableConstraintsTrl(string trl, IConnection conn)
			: base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Tables\\Tables.htm";

			this.Name = Strings.GetLocalizedName("Constraints");	// Name must be set after setting help information. Otherwise the name will not appear in help.

			this.Sql = listTableConstraintsSql;
			// Extra[1] carries the owner and DatabaseObject carries the table name, the same
			// layout CreateChildTrl reads from its parent.
			this.Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema), new SqlParameter("@Owner", this.Parser.Extra[1]), new SqlParameter("@Name", this.Parser.DatabaseObject) };
		}

		/// <summary>
		/// Load the FastTable object into our cache.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="table">The FastTable to cache</param>
		/// <remarks>
		/// This method is essentially identical to the base method, except
		/// that it creates/populates additional columns in the FastTable.
		/// </remarks>
		protected override void OnQueryDone(object sender, FastTable table)
		{
			// All column changes happen between BeginLoadData and EndLoadData, and the rows are
			// filled only after EndLoadData.
			table.BeginLoadData();

			base.OnQueryDone(sender, base.FastTable);
			int columnIdx = 0;

			// The raw type column is hidden but still read per row. Its typed copy is inserted at
			// position 0 so it shows first.
			FastUtil.HideColumn(table, "EnumConstraintType");

			// custom columns added to the fastrow
			table.Columns.Insert(columnIdx, new FastColumn("EnumConstraintTypeDescr", typeof(EnumConstraintType), Util.Global.GetString(typeof(TableConstraintsTrl), "Type")));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Name, Util.Global.GetString(typeof(TableConstraintsTrl), "Name"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Enabled, Util.Global.GetString(typeof(TableConstraintsTrl), "Enabled"));
			FastUtil.RenameCaption(table, "create_date", Util.Global.GetString(typeof(TableConstraintsTrl), "Creation Date"));
			FastUtil.RenameCaption(table, "modify_date", Util.Global.GetString(typeof(TableConstraintsTrl), "Modification Date"));
			FastUtil.RenameCaption(table, "ColumnList", Util.Global.GetString(typeof(TableConstraintsTrl), "Column List"));
			FastUtil.HideColumn(table, "Description");

			// ReferencedFromTable goes directly after Name. It is then hidden from the grid but
			// still offered through FocusedRowProperties for foreign keys.
			columnIdx = table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
			table.Columns.Insert(++columnIdx, new FastColumn("ReferencedFromTable", typeof(string)));
			FastUtil.RenameCaption(table, "ReferencedFromTable", Util.Global.GetString(typeof(TableConstraintsTrl), "Master Table"));

			FastUtil.HideColumn(table, "SortOrderField");
			FastUtil.HideColumn(table, "ReferencedFromTable");
			FastUtil.HideColumn(table, "TableQualifier");
			FastUtil.HideColumn(table, "RelativeTableQualifier");
			FastUtil.HideColumn(table, "RelativeTableSchema");
			FastUtil.HideColumn(table, "RelativeTableName");
			FastUtil.HideColumn(table, "RelativeKeySequence");
			FastUtil.RenameCaption(table, "RelativeName", Util.Global.GetString(typeof(TableConstraintsTrl), "Referenced To Key"));

			FastUtil.HideColumn(table, "KeySequence");
			FastUtil.HideColumn(table, "RelativeName");
			FastUtil.HideColumn(table, "RelativeTableColumnName");
			FastUtil.HideColumn(table, "TableQualifier");

			FastUtil.HideColumn(table, ConstStrings.SqlTrlColumnName_TableSchema);
			FastUtil.HideColumn(table, ConstStrings.SqlTrlColumnName_TableName);
			FastUtil.HideColumn(table, ConstStrings.SqlTrlColumnName_TableColumnName);
			FastUtil.RenameCaption(table, "NotForReplication", Util.Global.GetString(typeof(TableConstraintsTrl), "Not For Replication"));
			FastUtil.RenameCaption(table, "TrustedFK", Util.Global.GetString(typeof(TableConstraintsTrl), "Trusted"));
			FastUtil.HideColumn(table, "NotForReplication");
			FastUtil.HideColumn(table, "TrustedFK");

			FastUtil.HideColumn(table, "UpdateRule");
			FastUtil.HideColumn(table, "DeleteRule");
			// Both rule description columns go right after DeleteRule. For example, with
			// DeleteRule at index 12, UpdateRuleDescr lands at 13 and DeleteRuleDescr at 14. They
			// are hidden in the grid and surface only in the property panel.
			columnIdx = table.Columns.IndexOf("DeleteRule");
			table.Columns.Insert(++columnIdx, new FastColumn("UpdateRuleDescr", typeof(string)));
			FastUtil.RenameCaption(table, "UpdateRuleDescr", Util.Global.GetString(typeof(TableConstraintsTrl), "Update Rule"));
			table.Columns.Insert(++columnIdx, new FastColumn("DeleteRuleDescr", typeof(string)));
			FastUtil.RenameCaption(table, "DeleteRuleDescr", Util.Global.GetString(typeof(TableConstraintsTrl), "Delete Rule"));
			FastUtil.HideColumn(table, "UpdateRuleDescr");
			FastUtil.HideColumn(table, "DeleteRuleDescr");

			table.EndLoadData();

			foreach (FastRow row in table.Rows)
			{
				EnumConstraintType cType = (EnumConstraintType)row["EnumConstraintType"];
				// Copied into the enum-typed column that the image combo from InitializeControl
				// renders; CreateChildTrl also reads this copy.
				row["EnumConstraintTypeDescr"] = cType;
				// Produces a bracketed schema.table name from the related table's schema and name;
				// rows whose related schema or table name is null get an empty string.
				if (row["RelativeTableSchema"] == DBNull.Value || row["RelativeTableName"] == DBNull.Value)
					row["ReferencedFromTable"] = string.Empty;
				else
					row["ReferencedFromTable"] = DoeUtils.EncloseInSquareBrackets(new string[] { (string)row["RelativeTableSchema"], (string)row["RelativeTableName"] });

				// Codes 0 to 3 map to no action, cascade, set null and set default. The fallback
				// of -1, like any other code, gives an empty description.
				int intUpdateRule = DoeUtils.ReadIntField(row, "UpdateRule", -1);
				switch (intUpdateRule)
				{
					case 0:
						row["UpdateRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "No action");
						break;
					case 1:
						row["UpdateRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Cascade");
						break;
					case 2:
						row["UpdateRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Set null");
						break;
					case 3:
						row["UpdateRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Set default");
						break;
					default:
						row["UpdateRuleDescr"] = string.Empty;
						break;
				}

				// Uses the same code-to-text mapping as the update rule.
				int intDeleteRule = DoeUtils.ReadIntField(row, "DeleteRule", -1);
				switch (intDeleteRule)
				{
					case 0:
						row["DeleteRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "No action");
						break;
					case 1:
						row["DeleteRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Cascade");
						break;
					case 2:
						row["DeleteRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Set null");
						break;
					case 3:
						row["DeleteRuleDescr"] = Util.Global.GetString(typeof(TableConstraintsTrl), "Set default");
						break;
					default:
						row["DeleteRuleDescr"] = string.Empty;
						break;
				}
			}
		}

		#region ITrldetail Members
		/// <summary>
		/// PK and unique rows open the constraint's column list, and FK and ExtFK rows open the
		/// foreign-key column list. Any other type, such as Check, returns null.
		/// </summary>
		public ITrl DetailTrl(FastRow row)
		{
			ITrl retVal = null;
			string temp = string.Empty;

			string constraintName = (string)row["Name"];
			EnumConstraintType cType = (EnumConstraintType)row["EnumConstraintType"];
			switch (cType)
			{
				case EnumConstraintType.PK:
				case EnumConstraintType.Uniq:
					temp = PKUniqConstraintColumnsTrl.GetTablePKUniqConstraintColumnsTrlLocator(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject, constraintName);
					retVal = new PKUniqConstraintColumnsTrl(temp, this.Connection);
					break;
				case EnumConstraintType.FK:
				case EnumConstraintType.ExtFK:
					temp = TableForeignConstraintColumnsTrl.GetTableForeignConstraintColumnsTrlLocator(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject, constraintName);
					retVal = new TableForeignConstraintColumnsTrl(temp, this.Connection);
					break;
			}
			return retVal;
		}

		public FastTable FocusedRowProperties(FastRow row)
		{
			FastTable propertyTable = null;
			EnumConstraintType constraintType = (EnumConstraintType)row["EnumConstraintType"];
			Dictionary<string, string> properties = new Dictionary<string, string>();

			// Enabled is added for every type, but a table is built only for Check and FK/ExtFK
			// rows. Unique and PK rows return null.
			properties.Add("Enabled", Util.Global.GetString(typeof(TableConstraintsTrl), "Enabled"));

			switch (constraintType)
			{
				case EnumConstraintType.Check:
					properties.Add("ColumnList", Util.Global.GetString(typeof(TableConstraintsTrl), "Check Text"));
					properties.Add("NotForReplication", Util.Global.GetString(typeof(TableConstraintsTrl), "Not For Replication"));
					properties.Add("TrustedFK", Util.Global.GetString(typeof(TableConstraintsTrl), "Trusted"));
					propertyTable = FastTable.CreateTable(row, properties);
					break;
				case EnumConstraintType.FK:
				case EnumConstraintType.ExtFK:
					properties.Add("ReferencedFromTable", Util.Global.GetString(typeof(TableConstraintsTrl), "Master Table"));
					properties.Add("TrustedFK", Util.Global.GetString(typeof(TableConstraintsTrl), "Trusted"));
					properties.Add("UpdateRuleDescr", Util.Global.GetString(typeof(TableConstraintsTrl), "Update Rule"));
					properties.Add("DeleteRuleDescr", Util.Global.GetString(typeof(TableConstraintsTrl), "Delete Rule"));
					propertyTable = FastTable.CreateTable(row, properties);
					break;
				case EnumConstraintType.Uniq:
				case EnumConstraintType.Uniq | EnumConstraintType.Check:
				case EnumConstraintType.PK:
					break;
			}
			return propertyTable;
		}

		public string FocusedRowDescription(FastRow row)
		{
			string retVal = null;
			// Only the SqlServer connection type returns text, and a DBNull description becomes an
			// empty string. Other types, including SqlAzure registered in Init, get null.
			if (this.Connection.Type == "SqlServer")
			{
				object val = row["Description"];
				retVal = (val == DBNull.Value) ? string.Empty : val.ToString();
			}
			return retVal;
		}

		#endregion

		#region static members

		#region static control-creator
		/// <summary>
		/// Create a MasterDetailGridViewControl based on a TableConstraintsTrl.
		/// </summary>
		/// <param name="trl">TableConstraintsTrl to bind to control</param>
		/// <param name="oldControl">Previous control; null if making a new one.</param>
		/// <returns></returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// CheckControl may return oldControl itself. The captions and delegates are assigned
			// on both paths so they point at this trl.
			MasterDetailGridViewControl retval = MasterDetailGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));
			retval.DetailsCaption = Util.Global.GetString(typeof(TableConstraintsTrl), "Constraint Columns:");
			retval.PropertiesCaption = Util.Global.GetString(typeof(TableConstraintsTrl), "Constraint Properties:");
			retval.FocusedRowPropertiesDelegate = ((TableConstraintsTrl)trl).FocusedRowProperties;
			retval.FocusedRowDescriptionDelegate = ((TableConstraintsTrl)trl).FocusedRowDescription;

			// Editor registration runs only for a newly created control, so a reused control does
			// not get a second image combo.
			if (retval != oldControl)
				InitializeControl(retval);

			retval.Trl = trl;
			return retval;
		}

		private static void InitializeControl(BaseGridViewControl baseGridViewControl)
		{
			// Registers an image combo for EnumConstraintType, so any column of that type, here
			// EnumConstraintTypeDescr, shows an image per value. BeginInit and EndInit bracket the
			// setup.
			RepositoryItemImageComboBox repositoryItemImageComboBox = new RepositoryItemImageComboBox();
			repositoryItemImageComboBox.BeginInit();
			repositoryItemImageComboBox.SmallImages = Util.Global.ImageList;
			System.Collections.ICollection icItems = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumConstraintType), true);
			repositoryItemImageComboBox.Items.AddRange(icItems);
			baseGridViewControl.Grid.RepositoryGenerator.RegisterCustomEditor(typeof(EnumConstraintType), repositoryItemImageComboBox, false);

			repositoryItemImageComboBox.EndInit();
		}

		private static ITrl CreateChildTrl(ITrl parent, FastRow row)
		{
			// Starting from the parent's path, the child keeps the owner and table, switches the
			// type to TABLE-CONSTRAINT and names the row's constraint. For example, owner dbo and
			// table Orders give Extra of empty, dbo, dbo, Orders.
			TrlParser trlUri = new TrlParser(parent);
			string owner = trlUri.Extra[1];
			string table = trlUri.DatabaseObject;
			trlUri.Type = "TABLE-CONSTRAINT";
			trlUri.DatabaseObject = (string)row[ConstStrings.SqlTrlColumnName_Name];
			trlUri.Extra = new string[] { string.Empty, owner, owner, table };

			TableConstraintChildTrl constraintTrl = new TableConstraintChildTrl(trlUri.Trl, parent.Connection);
			constraintTrl.Description = Utils.GetDbObjectDescription(constraintTrl.Parser);
			constraintTrl.Enabled = (bool)row[ConstStrings.SqlTrlColumnName_Enabled];
			// Reads the derived column filled in OnQueryDone, so that method must already have run
			// on this row.
			constraintTrl.ConstraintType = (EnumConstraintType)row["EnumConstraintTypeDescr"];

			return constraintTrl;
		}
		#endregion

		#region Statics

		/// <summary>
		/// Registers the sql statements to be used for this Trl.
		/// </summary>
		public static void Init()
		{
			// The 9.0 SqlServer query is the initial entry and the Azure query is added under
			// SqlAzure 10.25. This must run before any instance is constructed.
			listTableConstraintsSql = new Sql(typeof(TableConstraintsTrl), "ListTableConstraints", "List Table Constraints", Query.Tables.TableConstraints2005, "SqlServer", "9.0");
			listTableConstraintsSql.Add(Query.Tables.AzureTableConstraints1_0, "SqlAzure", "10.25");
		}
		#endregion
		#endregion
	}
}
