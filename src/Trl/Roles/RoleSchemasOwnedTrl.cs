namespace Quest.Toad.SqlServer.Trl.Roles
{
	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using FGrid = Quest.Toad.Norlera;
	using Quest.Toad.Util;
	using Quest.FastData;
	using System.Collections.Generic;

	/// <summary>
	/// Trl to see the schemas owned by a role.
	/// </summary>
	internal sealed class RoleSchemasOwnedTrl : SSShowTrl
	{
		/// <summary>
		/// Shared by every instance and only assigned in Init, so Init must run before any of these
		/// trls is constructed or Sql ends up null.
		/// </summary>
		private static Sql roleSchemasOwnedSql;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="trl">Trl</param>
		/// <param name="conn">Connection</param>
		public RoleSchemasOwnedTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl)
		{
			this.HelpFile = "TS20.chm";
			this.HelpTopic = "2051";
			this.Name = Common.Strings.GetLocalizedName("Schemas Owned");
			this.Sql = roleSchemasOwnedSql;
			// The database name travels in the parser's Schema slot and the role name in its
			// DatabaseObject slot.
			this.Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", this.Parser.Schema),
											 new System.Data.SqlClient.SqlParameter("@RoleName", this.Parser.DatabaseObject)
										   };

			this.QueryDone += new System.EventHandler(QueryDone_EventHandler);
		}
		
		// handles the query
		private void QueryDone_EventHandler(object sender, System.EventArgs e)
		{
			var fastTable = this.FastTable;			
			if ( fastTable != null && fastTable.Columns.Count > 0 )
			{
				// Caption renames are wrapped in BeginLoadData/EndLoadData so the table is edited
				// as one batch.
				fastTable.BeginLoadData();
				// rename captions
				FastUtil.RenameCaption(fastTable, "Name", Global.GetString( typeof( RoleSchemasOwnedTrl ), "Name" ));
				fastTable.EndLoadData();
			}
		}

		/// <summary>
		/// Get the names of all the schemas owned by a certain role
		/// </summary>		
		public List<string> RoleSchemasOwned
		{
			get
			{
				List<string> roleSchemasOwnedList = new List<string>();
				// Reads the rows already fetched; the list is empty until the query has returned
				// rows, and a null Name cell would fail the string cast.
				foreach (FastRow row in this.FastTable.Rows)
				{
					roleSchemasOwnedList.Add((string)row["Name"]);
				}

				return roleSchemasOwnedList;
			}
		}

		/// <summary>
		/// Control manager for our RefGrid display of Trl.
		/// </summary>
		/// <param name="trl">the TRL to display</param>
		/// <param name="oldControl">the control that was last used to display this Trl</param>
		/// <returns>the grid control showing the Trl</returns>
		public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
		{
			FGrid.BaseGridViewControl refGrid = FGrid.BaseGridViewControl.CheckControl(trl, oldControl, null);
			refGrid.Trl = trl;
			return refGrid;
		}

		/// <summary>
		/// Init...
		/// </summary>
		public static void Init()
		{
			// The SqlServer query applies from version 9.0 on; the Azure variant is registered
			// separately for SqlAzure 10.25.
			roleSchemasOwnedSql = new Sql(typeof(RoleSchemasOwnedTrl), "RoleSchemasOwned",
				"List Schemas Owned By This Role", Quest.Toad.SqlServer.Query.Roles.RoleSchemasOwned2005,
				"SqlServer", "9.0");

			roleSchemasOwnedSql.Add(Quest.Toad.SqlServer.Query.Roles.AzureRoleSchemasOwned1_0,
				"SqlAzure", "10.25");
		}
	}
}
