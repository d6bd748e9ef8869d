/*
 * Lists column-level permissions for a table and reshapes the result for display. Init must run
 * first: it registers query text per server type and version in a shared static Sql object that
 * every instance uses. GetTrlLocator builds a locator from a base one by putting grantor, grantee
 * and privilege into the parser's Extra slots, GetTrl constructs the object from it, and the
 * constructor maps those slots to query parameters. When the query finishes, the raw
 * PermissionState text is turned into three boolean columns before the base handler runs.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace Quest.Toad.SqlServer.Trl
{
	public sealed class ColumnGrantsTrl: SqlTrlWithListener
	{
		private static Sql columnGrantsSql;

		public ColumnGrantsTrl(string trl, IConnection conn):
			base(trl, conn)
		{
			Sql = columnGrantsSql;
			// The locator must carry Extra slots 1 to 4; GetTrlLocator fills slots 2 to 4 and
			// keeps slots 0 and 1 from the base locator.
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@Name", Parser.DatabaseObject),
				new SqlParameter("@Owner", Parser.Extra[1]),
				new SqlParameter("@Grantor", Parser.Extra[2]),
				new SqlParameter("@Grantee", Parser.Extra[3]),
				new SqlParameter("@Privilege", Parser.Extra[4])
			};
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			if (ft != null && ft.Columns.Count > 0)
			{
				ft.BeginLoadData();
				//Rename and reorder the result columns
				FastUtil.RenameCaption(ft, "ColumnName", Global.GetString(typeof(ColumnGrantsTrl), "Column Name"));
				FastUtil.HideColumn(ft, "PermissionState");
				int ic = ft.Columns.IndexOf("PermissionState");
				// The pre-increment places the new columns right after the hidden PermissionState
				// column, in the order Grant, With Grant, Deny; if PermissionState sits at index
				// 3, they land at 4, 5 and 6.
				ft.Columns.Insert(++ic, new FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(ft, "Grant", Global.GetString(typeof(ColumnGrantsTrl), "Grant"));
				ft.Columns.Insert(++ic, new FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(ft, "With Grant", Global.GetString(typeof(ColumnGrantsTrl), "With Grant"));
				ft.Columns.Insert(++ic, new FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(ft, "Deny", Global.GetString(typeof(ColumnGrantsTrl), "Deny"));
				//Populate the new columns
				foreach (FastRow fr in ft.Rows)
				{
					// Each row's PermissionState is cast to string once for each flag, so a
					// non-string value in that column makes the cast throw.
					fr["Grant"] = Utils.GetGrantState((string)fr["PermissionState"]);
					fr["With Grant"] = Utils.GetWithGrantState((string)fr["PermissionState"]);
					fr["Deny"] = Utils.GetDenyState((string)fr["PermissionState"]);
				}
				ft.EndLoadData();
			}

			// The base handler runs even when the table is missing or has no columns, and in the
			// normal case only after the new columns have been filled.
			base.QueryDone_EventHandler (sender, e);
		}

		public static void Init()
		{
			columnGrantsSql = new Sql(typeof(ColumnGrantsTrl), "ListTableColumnGrants", "List Table Column Grants", CommonQueries.ColumnGrants2005, "SqlServer", "9.0");
			columnGrantsSql.Add(CommonQueries.ColumnGrants2K, "SqlServer", "8.0");

			// Azure
			columnGrantsSql.Add(CommonQueries.AzureColumnGrants1_0, "SqlAzure", "10.25");
		}

		public static string GetTrlLocator(ITrl baseTrl, string grantor, string grantee, string privilege)
		{
			TrlParser tp = new TrlParser(baseTrl);
			tp.Type = "TABLE-COLUMN-GRANTS";
			// The array is rebuilt with five entries and keeps the first two from the base
			// locator, so the base Extra must already hold at least two entries.
			tp.Extra = new String[5] {
				tp.Extra[0],
				tp.Extra[1],
				grantor,
				grantee,
				privilege
			};
			return tp.Trl;
		}


		public static ColumnGrantsTrl GetTrl(ITrl baseTrl, string grantor, string grantee, string privilege)
		{
			string trl = GetTrlLocator(baseTrl, grantor, grantee, privilege);
			ColumnGrantsTrl trlObj = new ColumnGrantsTrl(trl, baseTrl.Connection);
			return trlObj;
		}

	}
}
