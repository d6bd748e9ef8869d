/*
 * Loads the columns of one table index, reshapes them for display, and offers them as child column
 * objects and as a list for the index editor. The constructor binds the database from Schema, the
 * table from Extra[3], the owner from Extra[1] and the index from DatabaseObject. GetTrlLocator
 * writes those same positions. After each query, QueryDone_EventHandler starts the live cache
 * listening on the table's index location. It then hides the raw type columns and fills the
 * derived columns ExtendedType, OrderInPKeyDescr and IncludedDescr. GetTrls reads ExtendedType, so
 * it depends on that handler having run. Init must run before construction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Tables
{
  public sealed class TableIndexColumnsTrl : SSShowTrl, ITrlList
  {
    private static Sql tableIndexColumnsSql;
    /// <summary>
    /// The localized True and False texts are resolved once, when the type loads, and fill
    /// IncludedDescr for every row.
    /// </summary>
    private static readonly String _trueStr = Global.GetString(typeof(TableIndexColumnsTrl), "True");
    private static readonly String _falseStr = Global.GetString(typeof(TableIndexColumnsTrl), "False");

    public TableIndexColumnsTrl(string trl, IConnection conn)
      : base(trl, conn, new ShowTrlCallback(TableIndexColumnsTrl.CreateControl))
    {
      this.Sql = TableIndexColumnsTrl.tableIndexColumnsSql;
      this.Parameters = new object[] { 
        new SqlParameter("@DatabaseName", this.Parser.Schema),
        new SqlParameter("@ObjectName", this.Parser.Extra[3]),
        new SqlParameter("@ObjectOwner", this.Parser.Extra[1]),
        new SqlParameter("@IndexName", this.Parser.DatabaseObject)
      };
      this.Name = "Properties";
      this.QueryDone += QueryDone_EventHandler;
    }

    public static Control CreateControl(ShowTrl trl, Control oldControl)
    {
      IndexesViewControl indexView = IndexesViewControl.CheckControl(trl, oldControl, null);
      // The trl is assigned to whichever control CheckControl returns, whether or not that control
      // is oldControl.
      indexView.Trl = trl;
      return indexView;
    }

    private static readonly String localizedPrivileges = Global.GetString(typeof(TableIndexColumnsTrl), "Insufficient privileges");
    private void QueryDone_EventHandler(object sender, EventArgs e)
    {
      FastTable ft = this.FastTable;
      // The whole reshaping is skipped when no table was loaded or it has no columns.
      if ((ft != null) && (ft.Columns.Count > 0))
      {
        DBObjectLiveCacheWithListener llc = this.GetLiveCache() as DBObjectLiveCacheWithListener;
        // The cast succeeds when EncapsulateData has wrapped the data, since it always creates a
        // DBObjectLiveCacheWithListener.
        if (llc != null)
        {
          // The table locator is built from the same parser positions that feed the query
          // parameters: Schema, Extra[1] and Extra[3].
          String UriTable = TableTrl.GetTableTrlLocation(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.Extra[3]);
          llc.StartListen(UriTable + "/INDEXES", this.Location);
        }
        ft.BeginLoadData();
        FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(TableIndexColumnsTrl), "Name"));
        FastUtil.HideColumn(ft, "ColumnID");
        FastUtil.HideColumn(ft, "TypeSchema");
        FastUtil.HideColumn(ft, "Type");
        FastUtil.HideColumn(ft, "Length");
        FastUtil.HideColumn(ft, "NumericPrecision");
        FastUtil.HideColumn(ft, "NumericScale");

        int index = ft.Columns.IndexOf("BaseType");
        // ExtendedType is inserted at BaseType's position, which moves BaseType one place right,
        // so Type now appears just before Base Type.
        ft.Columns.Insert(index, new FastColumn("ExtendedType", typeof(string)));
        FastUtil.RenameCaption(ft, "ExtendedType", Global.GetString(typeof(TableIndexColumnsTrl), "Type"));
        FastUtil.RenameCaption(ft, "BaseType", Global.GetString(typeof(TableIndexColumnsTrl), "Base Type"));
        FastUtil.RenameCaption(ft, "PosInPKey", Global.GetString(typeof(TableIndexColumnsTrl), "Pos"));

        FastUtil.HideColumn(ft, "OrderInPKey");
        index = ft.Columns.IndexOf("OrderInPKey");
        // The readable order text sits directly after the hidden code column it describes.
        ft.Columns.Insert(++index, new FastColumn("OrderInPKeyDescr", typeof(string)));
        FastUtil.RenameCaption(ft, "OrderInPKeyDescr", Global.GetString(typeof(TableIndexColumnsTrl), "Order"));

        FastUtil.HideColumn(ft, "Included");
        index = ft.Columns.IndexOf("Included");
        ft.Columns.Insert(++index, new FastColumn("IncludedDescr", typeof(string)));
        // The Included caption is shown only for major version 9 and above; older servers hide the
        // text column, but the raw Included column is still read for each row.
        if (this.Connection.Version.Major >= 9)
        {
          FastUtil.RenameCaption(ft, "IncludedDescr", Global.GetString(typeof(TableIndexColumnsTrl), "Included"));
        }
        else
        {
          FastUtil.HideColumn(ft, "IncludedDescr");
        }

        // One geometry, xml or geography column hides the Order column for the whole index, not
        // just for that row.
        bool hideOrdered = false;
        foreach (FastRow row in ft.Rows)
        {
          // If BaseType is empty, ExtendedType is built from Type with length, precision and
          // scale. Otherwise ExtendedType becomes TypeSchema.Type; for example, "dbo" and "Phone"
          // give "dbo.Phone". In that case BaseType is rewritten with the size details.
          if (String.IsNullOrEmpty((String)row["BaseType"]))
          {
            row["ExtendedType"] = Utils.DatatypeToExtendedName((String)row["Type"], DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
          }
          else
          {
            row["ExtendedType"] = (String)row["TypeSchema"] + "." + (String)row["Type"];
            row["BaseType"] = Utils.DatatypeToExtendedName((String)row["BaseType"], DoeUtils.ReadIntField(row, "Length", 0), DoeUtils.ReadIntField(row, "NumericPrecision", 0), DoeUtils.ReadIntField(row, "NumericScale", 0));
          }

          String columnType = (String)row["Type"];
          if (columnType == "geometry" || columnType == "xml" || columnType == "geography")
          {
            hideOrdered = true;
          }

          // An empty code gives empty text, "A" gives Asc, and any other non-empty code gives
          // Desc.
          row["OrderInPKeyDescr"] = String.IsNullOrEmpty((String)row["OrderInPKey"]) ?
            String.Empty :
            ((String)row["OrderInPKey"]).Equals("A") ?
              Global.GetString(typeof(TableIndexColumnsTrl), "Asc") :
              Global.GetString(typeof(TableIndexColumnsTrl), "Desc");

          // A value that cannot be read as a bool counts as false here.
          Boolean included = DoeUtils.ReadBoolField(row["Included"], false);
          row["IncludedDescr"] = included ? _trueStr : _falseStr;
        }

        if (hideOrdered)
        {
          FastUtil.HideColumn(ft, "OrderInPKeyDescr");
        }

        ft.EndLoadData();
      }
    }

    public TrlCollection GetTrls()
    {
      TrlCollection tcol = new TrlCollection();
      // One child is created per loaded row, in row order.
      foreach (FastRow row in this.FastTable.Rows)
      {
        tcol.Add(TableIndexColumnsTrl.CreateChildTrl(this, row));
      }
      return tcol;
    }

    private static ColumnTrl CreateChildTrl(TableIndexColumnsTrl parent, FastRow row)
    {
      TrlParser tp = new TrlParser(parent);
      tp.Type = "INDEX-COLUMNS";
      // The child locator keeps the owner in slot 1, the index name in slot 2, the table in slot 3
      // and the computed ExtendedType in slot 4. The column name becomes DatabaseObject.
      tp.Extra = new String[] { String.Empty, parent.Parser.Extra[1], parent.Parser.DatabaseObject, parent.Parser.Extra[3], (String)row["ExtendedType"] };
      tp.DatabaseObject = (String)row["Name"];

      ColumnTrl.ColumnProperties column = new ColumnTrl.ColumnProperties();
      column.BaseType = (String)row["BaseType"];
      column.DatatypeLength = DoeUtils.ReadIntField(row, "Length", 0);
      column.Datatype = (String)row["ExtendedType"];
      column.TypeSchema = (String)row["TypeSchema"];
      column.NumericPrecision = DoeUtils.ReadIntField(row, "NumericPrecision", 0);
      column.NumericScale = DoeUtils.ReadIntField(row, "NumericScale", 0);
      column.PositionInPKey = DoeUtils.ReadIntField(row, "PosInPKey", 0);
      column.OrderInPKey = (String)row["OrderInPKey"];
      // Nullability falls back to true when AllowNulls cannot be read.
      column.AllowNull = DoeUtils.ReadBoolField(row, "AllowNulls", true);
      return new ColumnTrl(tp.Trl, parent.Connection, column);
    }

    protected override Object EncapsulateData(Object data)
    {
      return new DBObjectLiveCacheWithListener(this, data);
    }

    #region INDEXES EDITOR ONLY interface
    public List<IndexColumnProperties> IndexColumnsList
    {
      get
      {
        Boolean backgroundProcessingbackup = this.BackgroundProcessing;
        // Background processing is off while the rows are read, and the finally block restores the
        // earlier setting even if a cast below throws.
        this.BackgroundProcessing = false;
        try
        {
          List<IndexColumnProperties> columnPropertiesList = new List<IndexColumnProperties>(this.FastTable.Rows.Count);

          foreach (FastRow Row in this.FastTable.Rows)
          {
            IndexColumnProperties currColumn = new IndexColumnProperties();

            if (this.Connection.Version.Major >= 9)
            {
              // Unlike the display handler, these fields are read with direct casts, so they must
              // hold non-null values of exactly the cast types. Before version 9, every column is
              // treated as a key column.
              currColumn.ColumnType = (bool)Row["Included"] ? EnumIndexColumnType.IncludeColumn : EnumIndexColumnType.KeyColumn;
            }
            else
            {
              currColumn.ColumnType = EnumIndexColumnType.KeyColumn;
            }
            currColumn.ColumnName = (String)Row["Name"];
            // Only "D" maps to descending; every other code, including empty, maps to ascending.
            // The display handler instead treats any non-empty code other than "A" as descending.
            currColumn.ColumnSortDirString = ((String)Row["OrderInPKey"]).Equals("D") ? DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Descending) : DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending);
            currColumn.DataType = (String)Row["Type"];
            currColumn.Size = (int)Row["Length"];
            // NotNull is the inverse of AllowNulls.
            currColumn.NotNull = !(bool)Row["AllowNulls"];

            columnPropertiesList.Add(currColumn);
          }

          return columnPropertiesList;
        }
        finally
        {
          this.BackgroundProcessing = backgroundProcessingbackup;
        }
      }
    }
    #endregion

    public static void Init()
    {
      // Four query texts are registered: SQL Server 8.0, 9.0 and 10.0, and Azure 10.25.
      tableIndexColumnsSql = new Sql(typeof(TableIndexColumnsTrl), "ListTableIndexColumns", "List Table Index Columns", Query.Tables.TableIndexColumns2K, SQLServerConstants.STR_SqlServer, "8.0");
      tableIndexColumnsSql.Add(Query.Tables.TableIndexColumns2005, SQLServerConstants.STR_SqlServer, "9.0");
      tableIndexColumnsSql.Add(Query.Tables.TableIndexColumns2008, SQLServerConstants.STR_SqlServer, "10.0");
      tableIndexColumnsSql.Add(Query.Tables.AzureTableIndexColumns1_0, SQLServerConstants.STR_SqlAzure, "10.25");
    }

    public static String GetTrlLocator(IConnection conn, string databaseName, string schemaName, string objectName, string indexName)
    {
      return TableIndexColumnsTrl.GetTrlLocator(new TrlParser(conn.TypeTrl), databaseName, schemaName, objectName, indexName);
    }

    public static String GetTrlLocator(TrlParser trlParserBase, string databaseName, string schemaName, string objectName, string indexName)
    {
        // The method sets fields on the caller's parser and returns its Trl. The schema is stored
        // in both Extra[1] and Extra[2], and the table name in Extra[3].
        trlParserBase.Type = "INDEX-COLUMNS";
        trlParserBase.Schema = databaseName;
        trlParserBase.DatabaseObject = indexName;
        trlParserBase.Extra = new String[] { String.Empty, schemaName, schemaName, objectName };
        return trlParserBase.Trl;
    }

    public static TableIndexColumnsTrl GetTrl(IConnection conn, String DatabaseName, String SchemaName, String ObjectName, String IndexName)
    {
      // Each call builds a new instance from a freshly composed locator.
      return new TableIndexColumnsTrl(TableIndexColumnsTrl.GetTrlLocator(conn, DatabaseName, SchemaName, ObjectName, IndexName), conn);
    }
  }
}
