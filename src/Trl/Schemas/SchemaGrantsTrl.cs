/*
 * Shows the permissions granted on one schema in a grid. The constructor binds the shared query
 * with the database and schema names from the locator and hooks QueryDone, and CreateControl
 * supplies the grid control. When the query finishes, the handler reshapes the result: it hides
 * the raw columns, inserts readable text and boolean columns beside them, and fills those columns
 * row by row. Init must run before construction, because the constructor copies the static query
 * as it is.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using System.Windows.Forms;
using Quest.Toad.Norlera;

namespace Quest.Toad.SqlServer.Trl.Schemas
{
	sealed class SchemaGrantsTrl : SSShowTrl
	{
		private static Sql schemaGrantsSql;

		public SchemaGrantsTrl(string trl, IConnection conn)
			: base(trl, conn, new ShowTrlCallback(SchemaGrantsTrl.CreateControl))
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Schemas\\Define_Schema_Properties.htm";
			Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Permissions");
			Sql = schemaGrantsSql;
			Parameters = new object[] { 
					new System.Data.SqlClient.SqlParameter("@DatabaseName", this.Parser.Schema), 
					new System.Data.SqlClient.SqlParameter("@Name", this.Parser.DatabaseObject) };
			this.QueryDone += new EventHandler(SchemaGrantsTrl_QueryDone);
		}

		private void SchemaGrantsTrl_QueryDone(object sender, EventArgs e)
		{
			FastTable table = this.FastTable;
			// Reshaping is skipped when no table came back or the table has no columns, so the
			// column lookups below never run on an empty result.
			if ((table != null) && (table.Columns.Count > 0))
			{
				FastUtil.RenameCaption(table, "Grantor", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "Grantor"));
				FastUtil.RenameCaption(table, "Grantee", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "Grantee"));
				FastUtil.HideColumn(table, "GranteeType");
				FastUtil.HideColumn(table, "Privilege");
				int index = table.Columns.IndexOf("Privilege");
				// ++index places the new column right after Privilege. The raw code stays in the
				// table, hidden, because the row loop reads it.
				table.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
				FastUtil.RenameCaption(table, "PrivilegeStr", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "Privilege"));
				FastUtil.HideColumn(table, "PermissionState");
				index = table.Columns.IndexOf("PermissionState");
				// Each insert pre-increments index, so the three flags follow PermissionState in
				// order. With PermissionState at 4, Grant lands at 5, With Grant at 6 and Deny at
				// 7.
				table.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "Grant", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "Grant"));
				table.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "With Grant", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "With Grant"));
				table.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(table, "Deny", Quest.Toad.Util.Global.GetString(typeof(SchemaGrantsTrl), "Deny"));
				foreach (FastRow row in table.Rows)
				{
					// The casts require Privilege and PermissionState to hold strings. All three
					// flag columns are derived from the same PermissionState value.
					row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
					row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
					row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
					row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
				}
			}
		}
		
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			Quest.Toad.Norlera.BaseGridViewControl control = Quest.Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, null);
			((Quest.Toad.Norlera.NorleraUserControl)(control)).Trl = (Quest.Toad.Trl.ITrl)trl;
			return control;
		}

		#region LiveSqls

		public static void Init()
		{
			schemaGrantsSql = new Quest.Toad.Db.Sql(typeof(SchemaGrantsTrl), "SchemaGrants", "List Schema Grants", Quest.Toad.SqlServer.Query.Schemas.SchemaGrants2005, "SqlServer", "9.0");

			// The Azure text is stored under server type SqlAzure and version string 10.25, next
			// to the SqlServer 9.0 text.
			schemaGrantsSql.Add(Quest.Toad.SqlServer.Query.Schemas.AzureSchemaGrants1_0, "SqlAzure", "10.25");
		}

		#endregion
	}
}
