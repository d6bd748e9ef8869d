/*
 * Lists the indexes of a view in a master-detail grid. Init registers the per-version queries, and
 * the constructor binds the database, view owner and view name from the locator. After the query,
 * ViewIndexTrl_QueryDone hides raw columns and builds a readable TypeDescr from the type code, the
 * unique flag and, on SQL Server, the storage. The grid control calls back into
 * FocusedRowProperties and FocusedRowDescription for the selected index, while CreateChildTrl and
 * DetailTrl build index and index-column nodes from a row's Name. GetViewIndexTrl keeps a
 * name-to-child cache that is rebuilt whenever GetTrls returns a different collection.
 */
using System;
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.FastData;
using Quest.Toad.Norlera;

namespace Quest.Toad.SqlServer.Trl.Views
{
  public sealed class ViewIndexesTrl: SSShowListTrl, ITrlDetail
  {
    private static Sql viewIndexSql;

    public ViewIndexesTrl(string trl, IConnection conn):
      base(trl, conn, new ShowTrlCallback(CreateControl), new CreateTrlCallback(CreateChildTrl))
    {
      HelpFile = "TS20.chm"; HelpTopic = "Views\\Define_View_Properties.htm";
      Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Indexes");

      Sql = viewIndexSql;
      // Parameter order differs from the locator order: @DatabaseName comes from Parser.Schema,
      // @ViewOwner from Parser.Extra[1] and @ViewName from Parser.DatabaseObject.
      Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
        new System.Data.SqlClient.SqlParameter("@ViewOwner", Parser.Extra[1]), 
        new System.Data.SqlClient.SqlParameter("@ViewName", Parser.DatabaseObject)};

      QueryDone += new EventHandler(ViewIndexTrl_QueryDone);
    }

    private void ViewIndexTrl_QueryDone(object sender, EventArgs e)
    {
      FastTable t = FastTable;
      // Runs when there are columns, even with zero rows, so the TypeDescr column is still added
      // to an empty result.
      if ((t != null) && (t.Columns.Count > 0))
      {
        t.BeginLoadData();
        FastUtil.RenameCaption(t, "Name", Global.GetString(typeof(ViewIndexesTrl),"Name"));
        FastUtil.HideColumn(t, "Unique");
        FastUtil.HideColumn(t, "Type");
        int nextPos = t.Columns.IndexOf("Type");
        // TypeDescr is inserted right after the hidden Type column and replaces both Type and
        // Unique in the grid.
        t.Columns.Insert(++nextPos, new FastColumn("TypeDescr", typeof(string)));
        FastUtil.RenameCaption(t, "TypeDescr", Global.GetString(typeof(ViewIndexesTrl), "Type"));
        FastUtil.RenameCaption(t, "ColumnList", Global.GetString(typeof(ViewIndexesTrl), "Index Keys"));

        FastUtil.HideColumn(t, "PadIndex");
        FastUtil.HideColumn(t, "FillFactor");
        FastUtil.HideColumn(t, "IgnoreDuplKeys");
        FastUtil.HideColumn(t, "StatsNorecompute");
        FastUtil.HideColumn(t, "AllowPageLocks");
        FastUtil.HideColumn(t, "AllowRowLocks");

        if (this.Connection.Type == "SqlServer")
        {
          FastUtil.HideColumn(t, "StorageType");
          FastUtil.HideColumn(t, "StorageName");
          FastUtil.HideColumn(t, "Description");
          if (this.Connection.Version.Major >= 9)
          {
            FastUtil.HideColumn(t, "PartitionColumn");
            FastUtil.HideColumn(t, "PartitionFunction");
            FastUtil.HideColumn(t, "PartitionBoundary");
            FastUtil.HideColumn(t, "Disabled");
          }
        }
        else if (Connection.Type == "SqlAzure")
        {
          FastUtil.HideColumn(t, "Disabled");
        }

        int type;
        foreach (FastRow row in t.Rows)
        {
          // A missing Type reads as -1. Codes other than 0-4 and 6 get no base text from the
          // switch.
          type = DoeUtils.ReadIntField(row, "Type", -1);
          switch(type)
          {
            case 0:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "Heap");
              break;
            case 1:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "Clustered");
              break;
            case 2:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "Nonclustered");
              break;
            case 3:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "XML");
              break;
            case 4:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "Spatial");
              break;
            case 6:
              row["TypeDescr"] = Global.GetString(typeof(ViewIndexesTrl), "Columnstore");
              break;
          }

          // For example, Type 2 with Unique true, StorageName "PRIMARY" and a StorageType other
          // than "PS" gives "Nonclustered, unique, on PRIMARY filegroup" with the untranslated
          // strings.
          row["TypeDescr"] = (string)row["TypeDescr"] 
            + ((bool)row["Unique"]? Global.GetString(typeof(ViewIndexesTrl), ", unique"): string.Empty);
          if (Connection.Type == "SqlServer")
          {
            row["TypeDescr"] = (string)row["TypeDescr"]
              + Global.GetString(typeof(ViewIndexesTrl), ", on ")
              + (string)row["StorageName"];
            row["TypeDescr"] = (string)row["TypeDescr"]
              + (((string)row["StorageType"]).Equals("PS") ? Global.GetString(typeof(ViewIndexesTrl), " partition scheme") : Global.GetString(typeof(ViewIndexesTrl), " filegroup"));
          }
        }
        t.EndLoadData();
      }
    }

    public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
    {
      MasterDetailGridViewControl norlera = MasterDetailGridViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(CreateChildTrl));
      norlera.DetailsCaption = Global.GetString(typeof(ViewIndexesTrl), "Index Columns:");
      norlera.PropertiesCaption = Global.GetString(typeof(ViewIndexesTrl), "Index Properties:");
      // The cast assumes the trl passed in is a ViewIndexesTrl; the grid calls these delegates for
      // the focused row.
      norlera.FocusedRowPropertiesDelegate = (trl as ViewIndexesTrl).FocusedRowProperties;
      norlera.FocusedRowDescriptionDelegate = (trl as ViewIndexesTrl).FocusedRowDescription;
      norlera.Trl = trl;
      return norlera;
    }

    public static ITrl CreateChildTrl(ITrl parent, FastRow row)
    {
      string name = (string)row["Name"];
      // Index locator parts come from the parent: database from Schema, owner from Extra[1], view
      // from DatabaseObject, and the index name from the row.
      IndexTrl trl = IndexTrl.GetTrl(parent.Connection, parent.Parser.Schema, parent.Parser.Extra[1], parent.Parser.DatabaseObject, name);
      return trl;
    }

    public static void Init()
    {
      viewIndexSql = new Sql(typeof(ViewIndexesTrl), "DescribeViewIndexes", "Describe indexes of a view",
        Query.Views.ViewIndexes2k, "SqlServer", "8.0");
      viewIndexSql.Add(Query.Views.ViewIndexes2005, "SqlServer", "9.0");
      viewIndexSql.Add(Query.Views.AzureViewIndexes1_0, "SqlAzure", "10.25");
    }

    #region ITrlDetail Members

    public ITrl DetailTrl(FastRow row)
    {
      TrlParser locator = new TrlParser(Location);
      locator.Type = "INDEX-COLUMNS";
      // Extra is rebuilt with four entries: the original Extra[0], Extra[1] twice, and then the
      // view name taken from DatabaseObject, which is then replaced by the index name.
      locator.Extra = new string[] { locator.Extra[0], locator.Extra[1], locator.Extra[1], locator.DatabaseObject };
      locator.DatabaseObject = (string)row["Name"];

      TableIndexColumnsTrl detailTrl = new TableIndexColumnsTrl(locator.ToString(), Connection);
      return detailTrl;
    }

    /// <summary>
    /// The map pairs source column names with captions and decides which row values go into the
    /// property table. The server type and the index type code decide which entries are added.
    /// </summary>
    public FastTable FocusedRowProperties(FastRow row)
    {
      System.Collections.Generic.Dictionary<string, string> map = new System.Collections.Generic.Dictionary<string,string>();
      map.Add("Unique", Global.GetString(typeof(ViewIndexesTrl), "Unique"));
      if ((Connection.Type == "SqlServer" && Connection.Version.Major >= 9) || (Connection.Type == "SqlAzure"))
      {
        // The Disabled column is captioned "Enabled", and its value is inverted after the table is
        // built.
        map.Add("Disabled", Global.GetString(typeof(ViewIndexesTrl), "Enabled"));
      }
      map.Add("IgnoreDuplKeys", Global.GetString(typeof(ViewIndexesTrl), "Ignore duplicate values"));
      int type = DoeUtils.ReadIntField(row, "Type", -1);
      // Codes below 3 (heap, clustered, nonclustered, or -1 when Type is missing) show the
      // statistics-recompute option; XML, spatial and columnstore indexes do not.
      if (type < 3)
      {
        map.Add("StatsNorecompute", Global.GetString(typeof(ViewIndexesTrl), "Do not recompute statistics automatically"));
      }
      map.Add("FillFactor", Global.GetString(typeof(ViewIndexesTrl), "Fill factor"));
      map.Add("PadIndex", Global.GetString(typeof(ViewIndexesTrl), "Pad index"));
      map.Add("AllowRowLocks", Global.GetString(typeof(ViewIndexesTrl), "Allow row locks"));
      map.Add("AllowPageLocks", Global.GetString(typeof(ViewIndexesTrl), "Allow page locks"));

      FastTable t = FastTable.CreateTable(row, map);

      if (t.Columns.Contains("Disabled"))
      {
        FastRow r = t.Rows[0] as FastRow;
        bool enabled = (bool)r["Disabled"];
        r["Disabled"] = !enabled;
      }

      return t;
    }

    /// <summary>
    /// Only SQL Server rows carry a Description column; on other servers the result is null.
    /// </summary>
    public string FocusedRowDescription(FastRow row) {
      string descr = null;
      if (Connection.Type == "SqlServer") {
        descr = (string) row["Description"];
      }

      return descr;
    }
    #endregion

    public ITrl GetViewIndexTrl(string name)
    {
      // Background processing is switched off while GetTrls runs and is restored in the finally
      // block, even when an exception is thrown.
      bool saveBg = BackgroundProcessing;
      BackgroundProcessing = false;
      try
      {
        TrlCollection trls = GetTrls();
        // The cache is rebuilt only when GetTrls returns a different collection instance. Entries
        // are keyed by each child's DatabaseObject, the index name, and a repeated name keeps the
        // last child.
        if (trls != lastTrlCollection)
        {
          lastTrlCollection = trls;
          childTrls = new System.Collections.Generic.Dictionary<string, ITrl>();
          foreach (IndexTrl trl in lastTrlCollection)
          {
            childTrls[trl.Parser.DatabaseObject] = trl;
          }
        }
        ITrl t;
        // An unknown name leaves t null, so the method returns null.
        childTrls.TryGetValue(name, out t);
        return t;
      }
      finally
      {
        BackgroundProcessing = saveBg;
      }
    }

    private System.Collections.Generic.Dictionary<string, ITrl> childTrls;
    private TrlCollection lastTrlCollection;

    public static string GetTrlLocator(IConnection conn, string databaseName, string schemaName, string viewName)
    {
      // Appends "/INDEXES" to the view's own locator; the constructor parses this string into
      // Schema, Extra and DatabaseObject.
      return ViewTrl.GetViewTrlLocation(conn, databaseName, schemaName, viewName) + "/INDEXES";
    }

    public static ViewIndexesTrl GetTrl(IConnection conn, string databaseName, string viewSchema, string viewName)
    {
      ViewIndexesTrl trl = new ViewIndexesTrl(GetTrlLocator(conn, databaseName, viewSchema, viewName), conn);

      return trl;
    }

  }
}
