namespace Quest.Toad.SqlServer.Trl
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Quest.Toad;
	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.LiveCache;
	using Quest.Toad.SqlServer.Query;
	using Quest.Toad.Util;
	using Quest.FastData;

	/// <summary>
	/// Trl to permissions for a principal
	/// </summary>
	internal sealed class PrincipalGrantsTrl : SSShowTrl
	{
		/// <summary>
		/// Assigned only in Init; constructing this trl before Init leaves Sql null.
		/// </summary>
		private static Quest.Toad.Db.Sql principalGrantsSql;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">Trl</param>
		/// <param name="conn">Connection</param>
		/// <param name="helpFile">Help file</param>
		/// <param name="helpTopic">Help topic</param>
		public PrincipalGrantsTrl(string trl, IConnection conn, string helpFile, string helpTopic) : base(trl, conn, CreateControl)
		{
			this.HelpFile = helpFile;
			this.HelpTopic = helpTopic;
			this.Name = Common.Strings.GetLocalizedName("Permissions");
			this.Sql = principalGrantsSql;
			// The database name is carried in the parser's Schema slot and the principal name in
			// DatabaseObject.
			this.Parameters = new object[]{ new System.Data.SqlClient.SqlParameter("@DatabaseName", this.Parser.Schema),
											new System.Data.SqlClient.SqlParameter("@Name", this.Parser.DatabaseObject)};
			this.QueryDone += new System.EventHandler(QueryDone_EventHandler);
		}

		/// <summary>
		/// Handles the Query
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void QueryDone_EventHandler(object sender, System.EventArgs e)
		{
			var fastTable = this.FastTable;
			if (fastTable != null && fastTable.Columns.Count > 0)
			{
				fastTable.BeginLoadData();
				// rename captions
				FastUtil.RenameCaption(fastTable, "Grantor", Global.GetString( typeof( PrincipalGrantsTrl ), "Grantor" ));
				FastUtil.RenameCaption(fastTable, "Grantee", Global.GetString( typeof( PrincipalGrantsTrl ), "Grantee" ));
				// The raw code columns stay in the table for the conversions below but are hidden
				// from the grid.
				FastUtil.HideColumn(fastTable, "GranteeType");
				FastUtil.HideColumn(fastTable, "Privilege");

				// Inserting at index+1 places the readable privilege column right after the hidden
				// raw one.
				int index = fastTable.Columns.IndexOf("Privilege");
				fastTable.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
				FastUtil.RenameCaption(fastTable, "PrivilegeStr", Global.GetString( typeof( PrincipalGrantsTrl ), "Privilege" ));

				FastUtil.HideColumn(fastTable, "PermissionState");
				// Grant, With Grant and Deny are inserted one after another after PermissionState,
				// keeping that order in the grid.
				index = fastTable.Columns.IndexOf("PermissionState");

				fastTable.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
				FastUtil.RenameCaption(fastTable, "Grant", Global.GetString( typeof( PrincipalGrantsTrl ), "Grant" ));

				fastTable.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
				FastUtil.RenameCaption(fastTable, "With Grant", Global.GetString( typeof( PrincipalGrantsTrl ), "With Grant" ));

				fastTable.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
				FastUtil.RenameCaption(fastTable, "Deny", Global.GetString( typeof( PrincipalGrantsTrl ), "Deny" ));

				// actually fill the value in the new columns
				foreach (FastRow row in fastTable.Rows)
				{
					// A null Privilege or PermissionState cell would fail these string casts.
					row ["PrivilegeStr"] = SqlServer.Common.Utils.GetPermissionName((string)row ["Privilege"], this);
					row ["Grant"] = SqlServer.Common.Utils.GetGrantState((string)row ["PermissionState"]);
					row ["With Grant"] = SqlServer.Common.Utils.GetWithGrantState((string)row ["PermissionState"]);
					row ["Deny"] = SqlServer.Common.Utils.GetDenyState((string)row ["PermissionState"]);
				}

				DBObjectLiveCacheWithListener liveCache = this.GetLiveCache() as DBObjectLiveCacheWithListener;
				if (liveCache != null)
				{
					// start listening only at this point so we ensure that we can handle query done properly
					List<String> paths = SqlServer.Common.Utils.CommonListenPaths(this.Connection);
					// Listening starts only after the new columns are filled, so a cache
					// notification never sees a half-built table.
					liveCache.StartListen(paths.ToArray(), this.Location);
				}

				fastTable.EndLoadData();
			}
		}

		protected override object EncapsulateData(object data)
		{
			// Wrapping the data in a listener cache is what lets the check in the query handler
			// find one to start.
			return new DBObjectLiveCacheWithListener(this, data);
		}

		/// <summary>
		/// Control manager for our RefGrid display of PrincipalGrantsTrl.
		/// </summary>
		/// <param name="trl">the TRL to display</param>
		/// <param name="oldControl">the control that was last used to display this Trl</param>
		/// <returns>the grid control showing the Trl</returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			Quest.Toad.Norlera.BaseGridViewControl refGrid = Quest.Toad.Norlera.BaseGridViewControl.CheckControl(trl, oldControl, null);
			refGrid.Trl = trl;
			return refGrid;
		}

		/// <summary>
		/// Init...
		/// </summary>
		public static void Init()
		{
			principalGrantsSql = new Sql(typeof(PrincipalGrantsTrl), "PrincipalGrants", "List Principal Grants", CommonQueries.PrincipalGrants2005, "SqlServer", "9.0");

			principalGrantsSql.Add(Quest.Toad.SqlServer.Query.CommonQueries.AzurePrincipalGrants1_0,
			"SqlAzure", "10.25");
		
		}
	}
}
