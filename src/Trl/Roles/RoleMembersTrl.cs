/*
 * Lists the members of a database role in a grid. Init registers one query per server kind and
 * version; the constructor binds the database and role name from its parsed path and subscribes a
 * handler that localizes the Name caption after each query. RoleMemberNames reads the same column
 * into a plain list, and CreateControl supplies the grid that shows it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Norlera;
using Quest.Toad.Cache;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Roles {
  internal sealed class RoleMembersTrl: SSShowTrl {
    private static Sql roleMembersSql;

    /// <summary>
    /// CreateControl is handed to the base so it can make or reuse the grid control for this trl.
    /// </summary>
    public RoleMembersTrl(string trl, IConnection conn) : base(trl, conn, CreateControl) {
      HelpFile = "TS20.chm";
      HelpTopic = "2051";
      Name = Strings.GetLocalizedName("Role Members");
      Sql = roleMembersSql;
      this.Parameters = new object[] {
        new SqlParameter("@DatabaseName", Parser.Schema),
        new SqlParameter("@RoleName", Parser.DatabaseObject)
      };
      QueryDone += QueryDone_EventHandler;
    }

    private void QueryDone_EventHandler(object sender, EventArgs e) {
      FastTable fastTable = FastTable;
      // Only the caption is changed; an empty table is still relabeled as long as it exists.
      if (fastTable != null) {
        fastTable.BeginLoadData();
        FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(RoleMembersTrl), "Name"));
        fastTable.EndLoadData();
      }
    }

    /// <summary>
    /// Creates list of Members in current Role
    /// </summary>
    public List<string> RoleMemberNames {
      get {
        List<string> memberList = new List<string>();
        foreach (FastRow row in FastTable.Rows) {
          // Each row's Name value is cast to string, so it must hold a string.
          memberList.Add((string)row["Name"]);
        }
        return memberList;
      }
    }

    public static Control CreateControl(ShowTrl trl, Control oldControl) {
      // CheckControl receives the previous control, and whatever it returns is bound to the
      // current trl.
      var control = BaseGridViewControl.CheckControl(trl, oldControl);
      control.Trl = trl;

      return control;
    }

    public static void Init() {
      // Versions 9.0 and 8.0 each get their own query, and the SqlAzure kind gets a third.
      roleMembersSql = new Sql(typeof(RoleMembersTrl), "RoleMembers", "List Role Members", Query.Roles.RoleMembers2005, "SqlServer", "9.0");
      roleMembersSql.Add(Query.Roles.RoleMembers2K, "SqlServer", "8.0");
      roleMembersSql.Add(Query.Roles.AzureRoleMembers1_0, "SqlAzure", "10.25");
    }
  }
}
