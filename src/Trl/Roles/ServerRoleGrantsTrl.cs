/*
 * Shows the permissions of a server role in a grid. The constructor binds the role name from the
 * locator's schema segment as @Name and subscribes to QueryDone. When a query finishes, the
 * handler relabels columns and hides the raw Privilege and PermissionState columns. It then adds a
 * readable name column and three checkbox columns beside them, fills them row by row, and makes
 * the live cache listen to the login, server role, server and database list locators. Init creates
 * the shared query object; until it runs, the static field is null.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using System.Data;
using Quest.Toad.Norlera;
using System.Windows.Forms;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Roles
{
  /// <summary>
  /// List the ServerRole grants. Bases on ShowTrl.
  /// </summary>
  internal sealed class ServerRoleGrantsTrl : ShowTrl
  {
    /// <summary>
    /// Describes the permissions of the Server Role
    /// </summary>
    /// <param term="trl">TRL string.</param>
    /// <param term="conn">Server connection.</param>
    public ServerRoleGrantsTrl(string trl, IConnection conn)
      : base(trl, conn, CreateControl)
    {
      Name = Common.Strings.GetLocalizedName("Permissions");
      Sql = serverRoleGrantsSql;

      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@Name", Parser.Schema) };

      QueryDone += new EventHandler(QueryDone_EventHandler);
    }

    private void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable table = FastTable;
      // A missing table or one with no columns is left alone, so no columns are added and no
      // listening starts.
      if (table == null || 0 >= table.Columns.Count)
        return;

      // All column changes and row writes below sit between BeginLoadData and EndLoadData.
      table.BeginLoadData();
      FastUtil.RenameCaption(table, "Grantor", Global.GetString(typeof(ServerRoleGrantsTrl), "Grantor"));
      FastUtil.RenameCaption(table, "Grantee", Global.GetString(typeof(ServerRoleGrantsTrl), "Grantee"));
      FastUtil.HideColumn(table, "GranteeType");

      FastUtil.HideColumn(table, "Privilege");
      // ++index puts the new column right after the hidden Privilege column; with Privilege at
      // position 3, PrivilegeStr goes to 4.
      int index = table.Columns.IndexOf("Privilege");
      table.Columns.Insert(++index, new FastColumn("PrivilegeStr", typeof(string)));
      FastUtil.RenameCaption(table, "PrivilegeStr", Global.GetString(typeof(ServerRoleGrantsTrl), "Privilege"));

      FastUtil.HideColumn(table, "PermissionState");
      index = table.Columns.IndexOf("PermissionState");
      // index keeps advancing, so Grant, With Grant and Deny follow PermissionState in that order;
      // with PermissionState at 5 they land at 6, 7 and 8.
      table.Columns.Insert(++index, new FastColumn("Grant", typeof(bool)));
      FastUtil.RenameCaption(table, "Grant", Global.GetString(typeof(ServerRoleGrantsTrl), "Grant"));
      table.Columns.Insert(++index, new FastColumn("With Grant", typeof(bool)));
      FastUtil.RenameCaption(table, "With Grant", Global.GetString(typeof(ServerRoleGrantsTrl), "With Grant"));
      table.Columns.Insert(++index, new FastColumn("Deny", typeof(bool)));
      FastUtil.RenameCaption(table, "Deny", Global.GetString(typeof(ServerRoleGrantsTrl), "Deny"));

      foreach (FastRow row in table.Rows)
      {
        // Each row's display values come from the hidden raw columns, and the single
        // PermissionState text feeds all three checkboxes.
        row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
        row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
        row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
        row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
      }
      // The as-cast gives null when the cache is not the listener type, and listening is then
      // skipped; EncapsulateData below is what creates that type.
      DBObjectLiveCacheWithListener liveCache = GetLiveCache() as DBObjectLiveCacheWithListener;
      if (liveCache != null)
      {
        List<string> trls = new List<string>();
        trls.Add(LoginListTrl.GetLoginListTrlLocation(Connection));
        trls.Add(ServerRoleListTrl.GetTrlLocation(Connection));
        trls.Add(ServerTrl.GetTrlLocation(Connection));
        trls.Add(DatabaseListTrl.GetDatabaseListTrlLocation(Connection));
        // The four watched locators are passed together with this object's own Location.
        liveCache.StartListen(trls.ToArray(), Location);
      }

      table.EndLoadData();
    }

    /// <summary>
    /// Encapsulated data in the kernel.
    /// </summary>
    /// <param name="data">Data</param>
    /// <returns>Encapsulated data</returns>
    protected override object EncapsulateData(object data)
    {
      // Wrapping data in the listener-capable cache is what allows the QueryDone handler to start
      // listening.
      return new DBObjectLiveCacheWithListener(this, data);
    }

    /// <summary>
    /// Creates the control.
    /// </summary>
    /// <param term="trl">The TRL.</param>
    /// <param term="oldControl">The old control.</param>
    /// <returns></returns>
    public static Control CreateControl(ShowTrl trl, Control oldControl)
    {
      // Whatever control CheckControl returns, this object is set as its Trl.
      BaseGridViewControl result = BaseGridViewControl.CheckControl(trl, oldControl);
      result.Trl = trl;
      return result;
    }

    static private Sql serverRoleGrantsSql;

    /// <summary>
    /// Initialize the Trl class.
    /// </summary>
    static public new void Init()
    {
      // Only a 9.0 text is given, passed straight to the Sql constructor.
      serverRoleGrantsSql = new Sql(typeof(ServerRoleGrantsTrl), "ServerRoleGrants",
        "List Server Role Grants", Query.Roles.ServerRoleGrants2005, "SqlServer", "9.0");
    }
  }
}
