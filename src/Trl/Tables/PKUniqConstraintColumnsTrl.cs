/*
 * Loads the columns of a table's primary key or unique constraints, prepares them for display, and
 * answers lookups over the loaded rows. The constructor binds four parameters from the locator:
 * the database from Schema, the owner from Extra[1], the table from DatabaseObject, and the
 * constraint name from Extra[3] or DBNull. When a query completes, QueryDoneHandler hides raw
 * columns, renames captions and adds a localized Order column. ColumnName, SortDirection and
 * RowCount then scan the loaded rows by constraint name. The static Sql exists at type load, but
 * it has no query texts until Init adds them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Tables
{
  public sealed class PKUniqConstraintColumnsTrl : SqlTrlWithListener
  {
    private static Sql sqlStatement = new Sql(typeof(PKUniqConstraintColumnsTrl), "PKUniqConstraintColumns", "Display PK or unique constraint columns");

    public static void Init()
    {
      PKUniqConstraintColumnsTrl.sqlStatement.Add(Query.Tables.PKUniqConstraintColumns2K, SQLServerConstants.STR_SqlServer, "8.0");
      PKUniqConstraintColumnsTrl.sqlStatement.Add(Query.Tables.PKUniqConstraintColumns2005, SQLServerConstants.STR_SqlServer, "9.0");
      // Three query texts are registered: SQL Server 8.0, SQL Server 9.0 and Azure 10.25.
      PKUniqConstraintColumnsTrl.sqlStatement.Add(Query.Tables.AzurePKUniqConstraintColumns1_0, SQLServerConstants.STR_SqlAzure, "10.25");
    }

    public PKUniqConstraintColumnsTrl(String uri, IConnection conn)
      : base(uri, conn)
    {
      this.Sql = PKUniqConstraintColumnsTrl.sqlStatement;
      SqlParameter parDatabase = new SqlParameter("@DatabaseName", this.Parser.Schema);
      SqlParameter parTableOwner = new SqlParameter("@table_owner", this.Parser.Extra[1]);
      SqlParameter parTableName = new SqlParameter("@table_name", this.Parser.DatabaseObject);
      // A fourth, non-empty Extra segment narrows the query to one constraint; otherwise
      // @ConstraintName is sent as SQL NULL.
      if (this.Parser.Extra.Length == 4 && !String.IsNullOrEmpty(this.Parser.Extra[3]))
      {
        this.Parameters = new Object[] { parDatabase, parTableOwner, parTableName, new SqlParameter("@ConstraintName", this.Parser.Extra[3]) };
      }
      else
      {
        this.Parameters = new Object[] { parDatabase, parTableOwner, parTableName, new SqlParameter("@ConstraintName", DBNull.Value) };
      }
      // The handler runs after each completed query and reshapes the fresh result.
      this.QueryDone += QueryDoneHandler;
    }

    private void QueryDoneHandler(object sender, EventArgs e)
    {
      FastTable ft = this.FastTable;
      // Column and row changes are bracketed by BeginLoadData and the EndLoadData call at the end.
      ft.BeginLoadData();
      FastUtil.HideColumn(ft, "ConstraintName");
      FastUtil.HideColumn(ft, "is_descending_key");
      FastUtil.RenameCaption(ft, "ColumnName", Global.GetString(typeof(PKUniqConstraintColumnsTrl), "Column Name"));
      FastUtil.RenameCaption(ft, "key_ordinal", Global.GetString(typeof(PKUniqConstraintColumnsTrl), "Pos"));
      int index = ft.Columns.IndexOf("is_descending_key");
      // The pre-increment places Order directly after the hidden is_descending_key column; for
      // example, if that column is at position 3, Order goes to position 4.
      ft.Columns.Insert(++index, new FastColumn("Order", typeof(string)));
      FastUtil.RenameCaption(ft, "Order", Global.GetString(typeof(PKUniqConstraintColumnsTrl), "Order"));

      foreach (FastRow row in ft.Rows)
      {
        // A true or positive value shows as DESC. Any other value, including null, shows as ASC.
        row["Order"] = DoeUtils.ReadBoolOrIntField(row, "is_descending_key", 0) > 0 ?
              Global.GetString(typeof(PKUniqConstraintColumnsTrl), "DESC") :
              Global.GetString(typeof(PKUniqConstraintColumnsTrl), "ASC");
      }
      ft.EndLoadData();
    }

    public static String GetTablePKUniqConstraintColumnsTrlLocator(IConnection connection, String database, String owner, String tableName, String constraintName)
    {
      return TableTrl.GetTableTrlLocation(connection, database, owner, tableName) + "/TABLE-CONSTRAINT-PK-COLUMNS/" + constraintName;
    }

    /// <summary>
    /// Returns column name for the constraint by order number.
    /// </summary>
    /// <param name="constraintName">Constraint name</param>
    /// <param name="columnOrderNumber">Order number</param>
    public String ColumnName(String constraintName, int columnOrderNumber)
    {
      if (this.FastTable != null && this.FastTable.Rows.Count > 0)
      {
        foreach (FastRow Row in this.FastTable.Rows)
        {
          // Both conditions must hold: a case-sensitive match on the constraint name, and a
          // key_ordinal equal to the requested number, where -1 is the fallback reading. For
          // example, constraint "PK_T" with number 2 returns the column whose key_ordinal is 2,
          // and the first such row wins.
          if (String.Compare(Row["ConstraintName"].ToString(), constraintName) == 0 &&
              (DoeUtils.ReadIntField(Row, "key_ordinal", -1)) == columnOrderNumber)
          {
            return Row["ColumnName"].ToString();
          }
        }
      }
      // An empty string is returned when nothing is loaded, there are no rows, or no row matches.
      return String.Empty;
    }

    public EnumColumnsSortingDirection SortDirection(String constraintName, String columnName)
    {
      // Ascending is kept when no row matches the constraint and column pair.
      EnumColumnsSortingDirection result = EnumColumnsSortingDirection.Ascending;
      if (this.FastTable != null && this.FastTable.Rows.Count > 0)
      {
        foreach (FastRow Row in this.FastTable.Rows)
        {
          if (String.Compare(Row["ConstraintName"].ToString(), constraintName) == 0 &&
              String.Compare(Row["ColumnName"].ToString(), columnName) == 0)
          {
            int is_descending_key = DoeUtils.ReadBoolOrIntField(Row, "is_descending_key", 0);
            if (is_descending_key > 0)
            {
              result = EnumColumnsSortingDirection.Descending;
            }
            // Only the first matching row decides, even if later rows also match.
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns column count for the constraint.
    /// </summary>
    /// <param name="constraintName">Constraint name</param>
    public int RowCount(String constraintName)
    {
      // Each row matching the constraint name counts as one key column, so a constraint with no
      // rows gives 0.
      int columnCount = 0;
      if (this.FastTable != null && this.FastTable.Rows.Count > 0)
      {
        foreach (FastRow Row in this.FastTable.Rows)
        {
          if (String.Compare(Row["ConstraintName"].ToString(), constraintName) == 0)
          {
            columnCount++;
          }
        }
      }
      return columnCount;
    }
  }
}
