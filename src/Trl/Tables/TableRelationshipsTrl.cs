using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	/// <summary>
	/// Table relationships Description Navigation Level (DNL) class
	/// </summary>
	public sealed class TableRelationshipsTrl : SSShowListTrl
	{
		/// <summary>
		/// Holds the per-version query text; it stays null until Init runs, so Init must be called
		/// before any instance is constructed.
		/// </summary>
		internal static Sql listTableRelationshipsSql;

		/// <summary>
		/// Standard Construcor
		/// </summary>
		/// <param name="trl">trl object</param>
		/// <param name="conn">connection object</param>
		public TableRelationshipsTrl(string trl, IConnection conn) 
			: base(trl, conn, CreateControl, CreateChildTrl)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Tables\Tables.htm";
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Foreign Keys");
			Sql = listTableRelationshipsSql;
			// Parameter order follows the trl path: the parser's Schema part carries the database
			// name and Extra[1] carries the owner.
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema), // database
				new SqlParameter("@Owner", Parser.Extra[1]),  // owner
				new SqlParameter("@Name", Parser.DatabaseObject)  //table											  
			};
		}

		/// <summary>
		/// Overriding base class method in order to define what is displayed
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="table">additional parameters</param>
		/// <exception cref="System.NullReferenceException">if fastTable is null </exception>
		protected override void OnQueryDone(object sender, Quest.FastData.FastTable table)
		{
            // Loading is suspended while columns are renamed, hidden and inserted, and resumed
            // before rows are filled.
            table.BeginLoadData(); 

			// The base handler is given the FastTable property rather than the table argument, so
			// both must refer to the same table for the captions below to apply.
			base.OnQueryDone(sender, FastTable);

			FastUtil.RenameCaption(table, "FKName", Global.GetString(typeof(TableRelationshipsTrl), "Name"));
			FastUtil.RenameCaption(table, "FKEnabled", Global.GetString(typeof(TableRelationshipsTrl), "Enabled"));

			FastUtil.HideColumn(table, "PKTableQualifier");
			FastUtil.HideColumn(table, "PKTableSchema");
			FastUtil.HideColumn(table, "PKTableName");

			//a new computed columns
			int index = table.Columns.IndexOf( "PKTableName" );
			// The index is found after hiding, so ReferencedTable is placed straight after
			// PKTableName; hiding keeps the column in the collection.
			table.Columns.Insert( ++index, new FastColumn("ReferencedTable", typeof(string)));

			FastUtil.RenameCaption(table, "ReferencedTable", Global.GetString(typeof(TableRelationshipsTrl), "Referenced Table"));
			FastUtil.RenameCaption(table, "PKName", Global.GetString(typeof(TableRelationshipsTrl), "Referenced Key"));
			FastUtil.RenameCaption(table, "PKTableColumnName", Global.GetString(typeof(TableRelationshipsTrl), "Referenced Column"));

			FastUtil.HideColumn(table, "KeySequence");
			FastUtil.HideColumn(table, "FKTableQualifier");
			FastUtil.HideColumn(table, "FKTableSchema");
			FastUtil.HideColumn(table, "FKTableName");
			FastUtil.HideColumn(table, "FKTableColumnName");
			FastUtil.RenameCaption(table, "FKForReplication", Global.GetString(typeof(TableRelationshipsTrl), "For Replication"));
			FastUtil.RenameCaption(table, "TrustedFK", Global.GetString(typeof(TableRelationshipsTrl), "Trusted"));

			FastUtil.HideColumn(table, "UpdateRule");
			FastUtil.HideColumn(table, "DeleteRule");

			//a new computed columns
			index = table.Columns.IndexOf( "DeleteRule" );
			// UpdateRuleDescr goes just after DeleteRule, and DeleteRuleDescr after that, because
			// index keeps being incremented.
			table.Columns.Insert( ++index, new FastColumn("UpdateRuleDescr", typeof(string)));

			FastUtil.RenameCaption(table, "UpdateRuleDescr", Global.GetString(typeof(TableRelationshipsTrl), "Update Rule"));

			table.Columns.Insert( ++index, new FastColumn("DeleteRuleDescr", typeof(string)));

			FastUtil.RenameCaption(table, "DeleteRuleDescr", Global.GetString(typeof(TableRelationshipsTrl), "Delete Rule"));

            table.EndLoadData(); 
            // Computed values are written only after EndLoadData, once the inserted columns exist
            // in the loaded table.
            foreach (FastRow row in (FastRowCollection)table.Rows)
			{
				// The cast to string throws if either schema or table value is not a string, for
				// example a database null.
				row["ReferencedTable"] = DoeUtils.EncloseInSquareBrackets((string)row["PKTableSchema"], (string)row["PKTableName"]);

				// A missing or unreadable rule gives -1, which matches no case and leaves the
				// description empty.
				int ruleNr = DoeUtils.ReadIntField( row, "UpdateRule", -1);
				switch (ruleNr)
				{
					case 0: row["UpdateRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "No action"); break;
					case 1: row["UpdateRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Cascade"); break;
					case 2: row["UpdateRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Set null"); break;
					case 3: row["UpdateRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Set default"); break;
				}

				// Delete rules use the same 0 to 3 mapping as update rules; other values leave the
				// cell unset.
				ruleNr = DoeUtils.ReadIntField( row, "DeleteRule", -1);
				switch (ruleNr)
				{
					case 0: row["DeleteRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "No action"); break;
					case 1: row["DeleteRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Cascade"); break;
					case 2: row["DeleteRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Set null"); break;
					case 3: row["DeleteRuleDescr"] = Global.GetString(typeof(TableRelationshipsTrl), "Set default"); break;
				}
			}
		}

		/// <summary>
		/// Creates a vertical control which represents this trl
		/// </summary>
		/// <param name="trl">a trl which content has to be shown</param>
		/// <param name="oldControl">old created control.If null a new one is created</param>
		/// <returns>a control which represents a trl</returns>
		public static System.Windows.Forms.Control CreateControl(Quest.Toad.Trl.ShowTrl trl, System.Windows.Forms.Control oldControl)
		{
			Toad.Norlera.BaseGridViewControl control = Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
			control.Trl = trl;
			return control;
		}

		/// <summary>
		/// Creates a child trl of this trl
		/// </summary>
		/// <param name="parent">parent of new trl</param>
		/// <param name="row">a row to be displayed in new trl</param>
		/// <returns>a new closed trl object</returns>
		///  <exception cref="System.NullReferenceException">if parent is null</exception>
		///  <exception cref="System.InvalidCastException">if type of left argument is not  the same as a type of right argument. Also if indexing arguments cannot be converted to integer</exception>
		private static ITrl CreateChildTrl(ITrl parent, FastRow row)
		{
			TrlParser parser = new TrlParser(parent);
			string schema = parser.Extra[1];
			string tableName = parser.DatabaseObject;

			parser.Type = "TABLE-RELATIONSHIP";
			parser.DatabaseObject = (string)row["FKName"];
			// Extra keeps the owner at index 1 like the parent, and adds the owner and the foreign
			// key's table at indexes 2 and 3.
			parser.Extra = new string[] { string.Empty, schema, schema, tableName  } ;

			TableConstraintChildTrl constraintTrl = new TableConstraintChildTrl(parser.Trl, parent.Connection);
			constraintTrl.Description = Toad.SqlServer.Common.Utils.GetDbObjectDescription( constraintTrl.Parser );
			// The cast assumes FKEnabled holds a boolean, not a string or a database null.
			constraintTrl.Enabled = (bool)row["FKEnabled"];
			constraintTrl.ConstraintType = EnumConstraintType.FK;
			return constraintTrl;
		}

        /// <summary>
        /// Init method
        /// </summary>
        public static void Init()
		{
			// Each Add registers the query for a platform and minimum version, so one Sql object
			// serves SQL Server 8.0, 9.0 and Azure.
			listTableRelationshipsSql = new Sql(typeof (TableRelationshipsTrl), "ListTableRelationships",
										   "List Table Relationships", Query.Tables.TableRelationships2K, "SqlServer", "8.0");
			listTableRelationshipsSql.Add(Query.Tables.TableRelationships2005, "SqlServer", "9.0");
			//SQLAzure
			listTableRelationshipsSql.Add(Query.Tables.AzureTableRelationships1_0, "SqlAzure", "10.25");
		}
	}
}
