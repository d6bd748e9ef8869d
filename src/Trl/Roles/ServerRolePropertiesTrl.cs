/*
 * Describes a single server role. The constructor binds the role name from the locator's schema
 * segment as @Name. When the query completes, the handler relabels columns, hides IsFixedRole and
 * OwnerType, hides Owner on servers below major version 11, and then runs the base handler. Each
 * typed property calls getProperties when properties is null and then reads one field from it.
 * Init builds the query with a 9.0 text and adds 11.0 and 8.0 texts.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;
using System.Data.SqlTypes;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Roles
{
  /// <summary>
  /// Describe the properties of the Server Role
  /// </summary>
  public sealed class ServerRolePropertiesTrl : BaseObjPropertiesTrl
  {
    /// <summary>
    /// Description properties of the Server Role.
    /// </summary>
    /// <param term="trl">TRL string.</param>
    /// <param term="conn">Server connection.</param>
    public ServerRolePropertiesTrl(string trl, IConnection conn) : base(trl, conn)
    {
      HelpFile = "TS20.chm";
      HelpTopic = "2051";
      Name = Common.Strings.GetLocalizedName("Properties");
      Sql = serverRolePropertiesSql;
      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@Name", Parser.Schema) };
    }

    static private Sql serverRolePropertiesSql;

    /// <summary>
    /// Initialize the trl type.
    /// </summary>
    static public new void Init()
    {
      // The 9.0 text goes into the constructor and the 11.0 and 8.0 texts are added afterwards;
      // constructors read this field, which stays null until Init runs.
      serverRolePropertiesSql = new Sql(typeof(ServerRolePropertiesTrl), "ServerRoleProperties",
        "List Server Role Properties", Query.Roles.ServerRoleProperties2005, "SqlServer", "9.0");
      serverRolePropertiesSql.Add(Query.Roles.ServerRoleProperties2012, "SqlServer", "11.0");
      serverRolePropertiesSql.Add(Query.Roles.ServerRoleProperties2K, "SqlServer", "8.0");
    }

    // Handles QueryDone event of the FastQuery object.
    override protected void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable table = FastTable;
      // Besides a missing or column-less table, a table with no rows also returns early, and in
      // that case the base handler is not called either.
      if (table == null || table.Columns.Count <= 0 || 0 >= table.Rows.Count)
        return;

      table.BeginLoadData();

      FastUtil.RenameCaption(table, "ID", Global.GetString(typeof(ServerRolePropertiesTrl), "ID"));
      FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(ServerRolePropertiesTrl), "Name"));
      FastUtil.RenameCaption(table, "SID", Global.GetString(typeof(ServerRolePropertiesTrl), "SID"));
      FastUtil.RenameCaption(table, "DateCreated", Global.GetString(typeof(ServerRolePropertiesTrl), "Creation date"));
      FastUtil.RenameCaption(table, "DateModified", Global.GetString(typeof(ServerRolePropertiesTrl), "Modification date"));
      FastUtil.RenameCaption(table, "Owner", Global.GetString(typeof(ServerRolePropertiesTrl), "Owner"));
      FastUtil.HideColumn(table, "IsFixedRole");
      FastUtil.HideColumn(table, "OwnerType");

      // Owner is hidden for major versions below 11, for example 8, 9 or 10, and stays visible
      // from 11 on.
      if (Connection.Version.Major < 11)
      {
        FastUtil.HideColumn(table, "Owner");
      }

      table.EndLoadData();
      // The base handler runs after EndLoadData, so it sees the finished column layout.
      base.QueryDone_EventHandler(sender, e);
    }

    /// <summary>
    /// Get the ID property
    /// </summary>
    public int ID
    {
      get
      {
        if (properties == null)
          getProperties();

        return (int)properties["ID"];
      }
    }

    /// <summary>
    /// Get the Name property
    /// </summary>
    public string ServerRoleName
    {
      get
      {
        if (properties == null)
          getProperties();

        return (string)properties["Name"];
      }
    }

    /// <summary>
    /// Get the SID property
    /// </summary>
    public byte[] SID
    {
      get
      {
        if (properties == null)
          getProperties();

        // SID is read as SqlBinary, and a SQL NULL gives a null array instead of throwing.
        SqlBinary bin = (SqlBinary)properties["SID"];
        return bin.IsNull ? null : bin.Value;
      }
    }

    /// <summary>
    /// Get the DateCreated property
    /// </summary>
    public DateTime DateCreated
    {
      get
      {
        if (properties == null)
          getProperties();

        return (DateTime)properties["DateCreated"];
      }
    }

    /// <summary>
    /// Get the DateModified property
    /// </summary>
    public DateTime DateModified
    {
      get
      {
        if (properties == null)
          getProperties();

        return (DateTime)properties["DateModified"];
      }
    }

    /// <summary>
    /// Get the Owner property
    /// </summary>
    public string Owner
    {
      get
      {
        if (properties == null)
          getProperties();

        return (string)properties["Owner"];
      }
    }

    /// <summary>
    /// Gets the Type of the Owner.
    /// </summary>
    public ToadObjectType OwnerType
    {
      get
      {
        if (properties == null)
          getProperties();

        // The code is trimmed and upper-cased before comparison, so "s " or " s" also map to a
        // login.
        string ownerType = ((string)properties["OwnerType"]).Trim().ToUpper();

        if (ownerType == "S")
          return ToadObjectType.SqlServerLogin;
        else if (ownerType == "R")
          return ToadObjectType.SqlServerRole;
        // Any other code, an empty string for example, gives Unknown.
        return ToadObjectType.Unknown;
      }
    }

    /// <summary>
    /// Gets the IsFixedRole
    /// </summary>
    public bool IsFixedRole
    {
      get
      {
        if (properties == null)
          getProperties();

        // ReadBoolOrIntField turns the stored flag into an int, with 1 passed as its second
        // argument; any result above zero counts as a fixed role.
        int val = DoeUtils.ReadBoolOrIntField(properties["IsFixedRole"], 1);
        return val > 0;
      }
    }
  }
}
