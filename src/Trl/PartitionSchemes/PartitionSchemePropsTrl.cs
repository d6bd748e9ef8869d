/*
 * Loads and shows the properties of one partition scheme. Init must run first to build the shared
 * query, registered for server version 9.0, which each instance binds with the database and scheme
 * name from its parsed path. When the query finishes, the handler relabels the columns, hides the
 * function ID and turns the first row's IsDefault flag into localized text. The typed getters then
 * read lazily loaded properties, and GetPartitionFunctionName builds a scheme's properties path in
 * one call and returns its function name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.FastData;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.PartitionSchemes;

namespace Quest.Toad.SqlServer.Trl.PartitionSchemes {
  internal sealed class PartitionSchemePropsTrl: BaseObjPropertiesTrl {
    /// <summary>
    /// Shared by all instances; it stays null until Init runs, and the constructor copies whatever
    /// value it holds at that moment.
    /// </summary>
    private static Sql partitionSchemePropsSql;

    public PartitionSchemePropsTrl(string trl, IConnection conn) : base(trl, conn) {
      HelpFile = "Toad.chm";
      HelpTopic = "Database_Browser\\Object_Explorer.htm";
      Name = Strings.GetLocalizedName("Properties");
      Sql = partitionSchemePropsSql;
      // Parser.Schema is bound as the database name and Parser.DatabaseObject as the scheme name.
      this.Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), new SqlParameter("@Name", Parser.DatabaseObject) };
    }

    protected override void QueryDone_EventHandler(object sender, EventArgs e) {
      FastTable fastTable = FastTable;
      // With no columns or no rows, all formatting is skipped and the base handler is not called
      // either.
      if (fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0) {
        fastTable.BeginLoadData();
        FastUtil.RenameCaption(fastTable, "ID", Global.GetString(typeof(PartitionSchemePropsTrl), "ID"));
        FastUtil.RenameCaption(fastTable, "SchemeName", Global.GetString(typeof(PartitionSchemePropsTrl), "Name"));
        FastUtil.RenameCaption(fastTable, "IsDefault", Global.GetString(typeof(PartitionSchemePropsTrl), "Default data space"));
        FastUtil.HideColumn(fastTable, "FunctionID");
        FastUtil.RenameCaption(fastTable, "FunctionName", Global.GetString(typeof(PartitionSchemePropsTrl), "Partition function used in the scheme"));
        // Only row 0 is converted: a raw "1" becomes localizedTrue and any other value
        // localizedFalse, the text that IsDefault later compares against.
        fastTable.Rows[0]["IsDefault"] = ((string)fastTable.Rows[0]["IsDefault"]).Equals("1") ? localizedTrue : localizedFalse;
        base.QueryDone_EventHandler(sender, e);
        fastTable.EndLoadData();
      }
    }

    public int ID {
      get {
        // Each getter loads the properties on first use through getProperties and afterwards reads
        // the cached set.
        if (properties == null) {
          getProperties();
        }
        return (int)properties["ID"];
      }
    }

    public string SchemeName {
      get {
        if (properties == null) {
          getProperties();
        }
        return (string)properties["SchemeName"];
      }
    }

    public bool IsDefault {
      get {
        if (properties == null) {
          getProperties();
        }
        // Returns true only when the stored text equals localizedTrue, so it relies on the
        // conversion made when the query finished.
        return ((string)properties["IsDefault"]).Equals(localizedTrue);
      }
    }

    public int FunctionID {
      get {
        if (properties == null) {
          getProperties();
        }
        return (int)properties["FunctionID"];
      }
    }

    public string FunctionName {
      get {
        if (properties == null) {
          getProperties();
        }
        return (string)properties["FunctionName"];
      }
    }

    public static void Init() {
      partitionSchemePropsSql = new Sql(typeof(PartitionSchemePropsTrl), "ListPartitionSchemeProperties", "List Partition Scheme Properties", Query.PartitionSchemes.PartitionSchemeProps2005, "SqlServer", "9.0");
    }

    public static string GetPartitionFunctionName(IConnection connection, string database, string partitionScheme) {
      string locator = PartitionSchemeTrl.GetTrlLocator(connection, database, partitionScheme);
      // Appending /PROPERTIES to the scheme's locator addresses this properties view; reading
      // FunctionName then triggers the load.
      PartitionSchemePropsTrl sPST = new PartitionSchemePropsTrl(locator + "/PROPERTIES", connection);
      return sPST.FunctionName;
    }
  }
}
