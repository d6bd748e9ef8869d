/*
 * Shows a role's privileges in a grid. The query takes the database from the path's Schema part
 * and the role from its object part; CreateControl reuses or builds the grid and binds it to this
 * item. When the query finishes, the Privilege column caption is localized, and RolePrivileges
 * reads that column into a list. Init registers the query for SqlServer 8.0 and must run before
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Roles
{
	internal sealed class  RolePrivilegesTrl : ShowTrl
	{
		private static Sql rolePrivilegesSql;
		public RolePrivilegesTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			HelpFile = "TS20.chm";
			HelpTopic = "2051";
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Privileges");
			
			Sql = rolePrivilegesSql;
			Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", Parser.Schema),
					new SqlParameter("@RoleName", Parser.DatabaseObject)
				};

			QueryDone += QueryDone_EventHandler;
		}

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable rolePrivilegesTable = FastTable;
			// Captions change only when the result has columns and at least one row.
			if (rolePrivilegesTable != null && rolePrivilegesTable.Columns.Count > 0 &&
				((BaseRowCollection)rolePrivilegesTable.Rows).Count > 0)
			{
				rolePrivilegesTable.BeginLoadData();
				FastUtil.RenameCaption(rolePrivilegesTable, "Privilege", Global.GetString(typeof(RolePrivilegesTrl), "Privilege"));
				rolePrivilegesTable.EndLoadData();
			}
		}

		/// <summary>
		/// privileges for the role
		/// </summary>
		public List<string> RolePrivileges
		{
			get
			{
				List<string> rolePrivileges = new List<string>();
				// One string per row, in row order, read from the Privilege field.
				foreach (FastRow row in FastTable.Rows)
				{
					rolePrivileges.Add(((string) row["Privilege"]));
				}
				return rolePrivileges;
			}
		}

		#region Static methods

		/// <summary>
		/// callback function to return the control to display a roles
		/// privileges in a grid
		/// </summary>
		/// <param name="trl">RolePrivilegesTrl to display</param>
		/// <param name="oldControl">existing control to re-use</param>
		/// <returns>Control to display privileges</returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// CheckControl is given the previous control; the result's Trl is then set to this
			// item.
			BaseGridViewControl newGrid =  BaseGridViewControl.CheckControl(trl, oldControl, null);
			newGrid.Trl = trl;
			return newGrid;
		}

		public static void Init()
		{
			rolePrivilegesSql = new Sql(typeof(RolePrivilegesTrl), "RolePrivileges", "List Role Privileges", Query.Roles.RolePrivileges2K, "SqlServer", "8.0");
		}
		#endregion
	}
}
