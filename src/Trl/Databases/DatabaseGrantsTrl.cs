/*
 * Lists the permissions granted in one database and reshapes the result for a grid. The
 * constructor copies the static query set that Init builds, so Init must run before any instance
 * exists. The database name from the location is passed as @DatabaseName. When the query finishes,
 * the handler hides the raw code columns, adds readable text and flag columns derived from them,
 * and starts the live cache listening. EncapsulateData wraps results in
 * DBObjectLiveCacheWithListener, the type the handler checks for.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;

using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	internal sealed class DatabaseGrantsTrl : SSShowTrl
	{
		private static Sql databaseGrantsSql;

		public DatabaseGrantsTrl(string trl, IConnection conn)
			: base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			this.HelpFile = "TS20.chm";
			this.HelpTopic = @"Databases\Databases.htm";
			Name = Strings.GetLocalizedName("Permissions");
			// Shared static query set; it is still null if Init has not run.
			Sql = databaseGrantsSql;
			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
			this.QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable table = base.FastTable;

			// An empty or absent result leaves the table untouched and starts no listener.
			if (table != null && table.Columns.Count > 0)
			{
				table.BeginLoadData();
				FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(DatabaseGrantsTrl), "Grantor"));
				FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(DatabaseGrantsTrl), "Grantee"));
				FastUtil.HideColumn(table, "GranteeType");
				FastUtil.HideColumn(table, "Privilege");
				// New columns go right after their hidden source column: if Privilege is at index
				// 4, PrivilegeStr lands at 5.
				int insertPosition = table.Columns.IndexOf("Privilege");
				table.Columns.Insert(insertPosition = insertPosition + 1, new FastColumn("PrivilegeStr", typeof(string)));
				FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(DatabaseGrantsTrl), "Privilege"));
				FastUtil.HideColumn(table, "PermissionState");
				insertPosition = table.Columns.IndexOf("PermissionState");
				// insertPosition keeps advancing, so Grant, With Grant and Deny follow
				// PermissionState in that order; with PermissionState at 6 they land at 7, 8 and
				// 9.
				table.Columns.Insert(insertPosition = insertPosition + 1, new FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(DatabaseGrantsTrl), "Grant"));
				table.Columns.Insert(insertPosition = insertPosition + 1, new FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(DatabaseGrantsTrl), "With Grant")); 
				table.Columns.Insert(insertPosition = insertPosition + 1, new FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(DatabaseGrantsTrl), "Deny"));
				foreach (FastRow row in table.Rows)
				{
					row["PrivilegeStr"] = Common.Utils.GetPermissionName((string)row["Privilege"], this);
					// All three flags are derived from the same PermissionState code of the row.
					row["Grant"] = Common.Utils.GetGrantState((string)row["PermissionState"]);
					row["With Grant"] = Common.Utils.GetWithGrantState((string)row["PermissionState"]);
					row["Deny"] = Common.Utils.GetDenyState((string)row["PermissionState"]);
				}
				DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
				if (cache != null)
				{
					// The listener is registered for the connection's common paths under this
					// node's Location.
					var paths = Common.Utils.CommonListenPaths(this.Connection);
					cache.StartListen(paths.ToArray(), Location);
				}
				table.EndLoadData();
			}

		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			BaseGridViewControl ctrl =
				BaseGridViewControl.CheckControl(trl, oldControl, null);
			ctrl.Trl = trl;
			return ctrl;
		}

		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCacheWithListener(this, data);
		}


		public static void Init()
		{
			// Registers one query text per server kind and minimum version: SQL Server 8.0 and
			// 9.0, and Azure 10.25.
			databaseGrantsSql = new Sql(typeof(DatabaseGrantsTrl),
				"DatabaseGrants",
				"List Database Grants",
				Query.Databases.DatabaseGrants2K,
				"SqlServer", "8.0");
			databaseGrantsSql.Add(Query.Databases.DatabaseGrants2005,
				"SqlServer", "9.0");
            databaseGrantsSql.Add(Query.Databases.AzureDatabaseGrants1_0,
                "SqlAzure", "10.25");
        }


	}
}
