/*
 * Shows the permissions granted on an extended stored procedure in a grid. The constructor binds
 * the shared query and its three parameters. When the query completes, the handler localizes
 * captions, replaces the raw permission state with three check-box columns and starts the live
 * cache listening. Init must run first so the query exists.
 */
using FastData = Quest.FastData;
using Quest.Toad.SqlServer.Query;
using microsoft = System;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Providers;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Collections.Generic;


#pragma warning disable

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
	internal sealed class ExtendedStoredProcGrantsTrl
		: SSShowTrl
	{
		static Sql extendedStoredProcGrantsSql;

        public ExtendedStoredProcGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
		{
			this.HelpFile = @"TS20.chm";
			this.HelpTopic = @"Extended_Stored_Procedures\Extended_Stored_Procs.htm";
			this.Name = Strings.GetLocalizedName( "Permissions" );
			base.Sql = extendedStoredProcGrantsSql;
			// The database name comes from the parsed Schema, the procedure name from
			// DatabaseObject, and the owner from the parser's extra owner entry.
			Parameters = new object[]
						{
							new System.Data.SqlClient.SqlParameter("@DatabaseName", base.Parser.Schema),
							new System.Data.SqlClient.SqlParameter("@Name", base.Parser.DatabaseObject),
							new System.Data.SqlClient.SqlParameter("@Owner", base.Parser.Extra[SqlNameParser.ExtraType.Owner]),
						};
			QueryDone += new microsoft::EventHandler(QueryDone_EventHandler);
		}

		private void	QueryDone_EventHandler(object sender, microsoft::EventArgs e)
		{
			FastData.FastTable table =
				base.FastTable;
			// Nothing is changed when there is no table yet or it has no columns.
			if(null != table && 0 < table.Columns.Count)
			{
				table.BeginLoadData();
				
				// Localize the standard column captions
				FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "Grantor"));
				FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "Grantee"));
				FastUtil.RenameCaption(table, "Privilege", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "Privilege"));
				
				FastUtil.HideColumn(table, "PermissionState");
				int curColumn = table.Columns.IndexOf("PermissionState");
				// The three flag columns go right after the hidden state column. For example,
				// PermissionState at 4 gives Grant 5, With Grant 6 and Deny 7.
				table.Columns.Insert(++curColumn, new FastData.FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "Grant"));
				table.Columns.Insert(++curColumn, new FastData.FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "With Grant"));
				table.Columns.Insert(++curColumn, new FastData.FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(ExtendedStoredProcGrantsTrl), "Deny"));

				foreach(FastData.FastRow row in table.Rows)
				{
					// Each row's Privilege is replaced by its display name, and all three flags
					// are derived from the same PermissionState text.
					row["Privilege"] = Utils.GetPermissionName((string)row["Privilege"], this);
					row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
					row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
					row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
				}				

				// EncapsulateData wraps data in a DBObjectLiveCacheWithListener, so this cast
				// normally succeeds. Listening covers the connection's common paths as well as
				// this TRL's location.
				DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (cache != null)
                {
                    var locations = Utils.CommonListenPaths(this.Connection);
                    cache.StartListen(locations.ToArray(), base.Location);
                }
                
				table.EndLoadData();
			}
		}

		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCacheWithListener(this, data);
		}

		/// <summary>
		/// Used by ControlRepository from trl browser.
		/// </summary>
		public static microsoft::Windows.Forms.Control	CreateControl(ShowTrl trl, microsoft::Windows.Forms.Control oldControl)
		{
            // Passes null for the third argument, where the database checklist passes its child
            // factory, and binds the result to trl.
            BaseGridViewControl 
				control = BaseGridViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;
			return control;
		}

		public static void	Init()
		{
			// Registers three variants: the 2K grants query under "8.0" and the 2005 one under
			// "9.0" for the SqlServer domain, plus an Azure query for the "SqlAzure" domain at
			// "10.25".
			extendedStoredProcGrantsSql = new Sql(typeof(ExtendedStoredProcGrantsTrl), "ExtendedStoredProcGrants",
				"List Extended Stored Procedure Grants", Quest.Toad.SqlServer.Query.StoredProcs.StoredProcGrants2K, SqlServerQueryDomains.SqlServer, "8.0");
			extendedStoredProcGrantsSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProcGrants2005, SqlServerQueryDomains.SqlServer, "9.0");
			extendedStoredProcGrantsSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.AzureStoredProcGrants1_0, "SqlAzure", "10.25");
		}
	}
}

#pragma warning restore
