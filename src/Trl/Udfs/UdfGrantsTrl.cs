/*
 * Shows the permissions granted on one user-defined function as a grid. Init registers separate
 * queries for SqlServer 8.0, SqlServer 9.0 and SqlAzure, and must run before construction, since
 * the constructor copies the static Sql. When the query finishes, the handler localizes captions,
 * hides the raw code columns and inserts readable columns next to them. It then fills those
 * columns row by row and starts live-cache listening.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
	/// <summary>
	/// UDF Grants
	/// </summary>
	sealed class UdfGrantsTrl : SSShowTrl
	{
		private static Db.Sql udfGrantsSql;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">Trl location</param>
		/// <param name="conn">TOAD connection</param>
		public UdfGrantsTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			HelpFile = "TS20.chm";
			HelpTopic = "UDFs\\UDFs.htm";
			Name = SqlServer.Common.Strings.GetLocalizedName("Permissions");

			Sql = udfGrantsSql;
			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), new SqlParameter("@Name", Parser.DatabaseObject), new SqlParameter("@Owner", Parser.Extra[1])};
			QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable table = FastTable;
			// A result with no columns is left untouched and no listening is started.
			if(table != null && table.Columns.Count > 0)
			{
				table.BeginLoadData();
				FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(UdfGrantsTrl), "Grantor"));
				FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(UdfGrantsTrl), "Grantee"));
				FastUtil.HideColumn(table, "GranteeType");
				FastUtil.HideColumn(table, "Privilege");
				//rework Privilege
				int i = table.Columns.IndexOf("Privilege");
				table.Columns.Insert(++i, new FastColumn("PrivilegeStr", typeof(string)));
				FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(UdfGrantsTrl), "Privilege") );

				FastUtil.HideColumn(table, "PermissionState");
				//rework Grant
				i = table.Columns.IndexOf("PermissionState");
				table.Columns.Insert(++i, new FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "Grant",  Global.GetString(typeof(UdfGrantsTrl), "Grant"));
				table.Columns.Insert(++i, new FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "With Grant",  Global.GetString(typeof(UdfGrantsTrl), "With Grant"));
				table.Columns.Insert(++i, new FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(table, "Deny",  Global.GetString(typeof(UdfGrantsTrl), "Deny"));
				// Each row's raw Privilege and PermissionState strings are decoded into the
				// display columns; all three boolean columns derive from the same PermissionState
				// value.
				foreach(FastRow row in table.Rows)
				{
					row["PrivilegeStr"] = Quest.Toad.SqlServer.Common.Utils.GetPermissionName((string)row["Privilege"], this);
					row["Grant"] = Quest.Toad.SqlServer.Common.Utils.GetGrantState((string)row["PermissionState"]);
					row["With Grant"] = Quest.Toad.SqlServer.Common.Utils.GetWithGrantState((string)row["PermissionState"]);
					row["Deny"] = Quest.Toad.SqlServer.Common.Utils.GetDenyState((string)row["PermissionState"]);
				}

				Quest.Toad.SqlServer.LiveCache.DBObjectLiveCacheWithListener liveCache = GetLiveCache() as Quest.Toad.SqlServer.LiveCache.DBObjectLiveCacheWithListener;
				if (liveCache != null)
				{
					// The live cache listens on the connection's common paths rather than on a
					// location specific to this function.
					List<string> listPaths = Quest.Toad.SqlServer.Common.Utils.CommonListenPaths(Connection);
					liveCache.StartListen(listPaths.ToArray(), Location);
				}
				table.EndLoadData();
			}
		}

		protected override object EncapsulateData(object data)
		{
			return new Quest.Toad.SqlServer.LiveCache.DBObjectLiveCacheWithListener(this, data);
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// Whatever CheckControl returns, given the previous control, is bound to this TRL.
			Quest.Toad.Norlera.BaseGridViewControl control = Quest.Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;
			return control;
		}

		public static void Init()
		{
			udfGrantsSql = new Quest.Toad.Db.Sql(typeof(UdfGrantsTrl), "UdfGrants", "List UDF Grants", Quest.Toad.SqlServer.Query.Udfs.UdfGrants2K, 
				 "SqlServer","8.0");
			udfGrantsSql.Add( Quest.Toad.SqlServer.Query.Udfs.UdfGrants2005, "SqlServer","9.0");
			udfGrantsSql.Add( Quest.Toad.SqlServer.Query.Udfs.AzureUdfGrants1_0, "SqlAzure","10.25");
		}
	}
}
