/*
 * Describes the columns of one SQL Server index. The constructor binds the database, owner, table
 * and index names from a parsed trl location to a query chosen by server kind and version.
 * IndexColumnsList then turns the returned rows into typed column descriptions. GetTrlLocation
 * puts owner and table into the parser's Extra slots 1 and 2, which is where the constructor reads
 * them back, so the two must change together. Init fills the shared CommonSql.DescribeIndexColumns
 * entry that the constructor assigns as Sql, so its registrations are what every instance carries.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
#endregion

namespace Quest.Toad.SqlServer.Trl.Indexes
{
  public sealed class IndexColumnsInfoTrl : SqlTrlWithListener
  {
    /// <summary>
    /// Parser is read only after base(trl, conn) has run. Schema holds the database, DatabaseObject
    /// the index, Extra[1] the owner and Extra[2] the table, matching the layout that
    /// GetTrlLocation writes.
    /// </summary>
    public IndexColumnsInfoTrl(string trl, IConnection conn) : base(trl,conn)
    {
        Sql = CommonSql.DescribeIndexColumns;
        
        SqlParameter dbNameParameter = new SqlParameter("@DatabaseName", Parser.Schema);
        SqlParameter ownerParameter = new SqlParameter("@ObjectOwner", Parser.Extra[1]);
        SqlParameter tableNameParameter = new SqlParameter("@ObjectName", Parser.Extra[2]);
        SqlParameter indexNameParameter = new SqlParameter("@IndexName", Parser.DatabaseObject);

        // The array order is database, index, table, owner, which is not the order the parameters
        // are built in; each parameter carries its own @ name.
        Parameters = new object[] { dbNameParameter, indexNameParameter, tableNameParameter, ownerParameter };

    }
    #region Init
    /// <summary>
    /// Registers three query variants on the shared entry: SqlServer 8.0, SqlServer 9.0 and
    /// SqlAzure 10.25, each stored with its server kind and version string.
    /// </summary>
    public static void Init()
    {
        CommonSql.DescribeIndexColumns.Add(Quest.Toad.SqlServer.Query.Indexes.IndexColumnsInfo2K, "SqlServer", "8.0");
        CommonSql.DescribeIndexColumns.Add(Quest.Toad.SqlServer.Query.Indexes.IndexColumnsInfo2005, "SqlServer", "9.0");
        CommonSql.DescribeIndexColumns.Add(Quest.Toad.SqlServer.Query.Indexes.AzureIndexColumnsInfo1_0, "SqlAzure", "10.25");
    }

    #endregion

    #region Parser info

    public int ColumnsCount
    {
      // One row of the result per index column, so this is zero when nothing has been fetched into
      // FastTable.
      get { return FastTable.Rows.Count; }
    }

    public List<IndexColumnProperties> IndexColumnsList
    {
      get
      {
        // A new list is built from the current FastTable rows on every get, with the row count as
        // its capacity, so callers should keep the result rather than read the property
        // repeatedly.
        List<IndexColumnProperties> result = new List<IndexColumnProperties>(FastTable.Rows.Count);

        IndexColumnProperties ic;
        foreach (FastRow row in FastTable)
        {
            ic = new IndexColumnProperties();
            // Only major version 9 and up reads the IsIncluded field. On a major version 8
            // connection every column is reported as a key column, since that branch never touches
            // IsIncluded.
            if (Connection.Version.Major >= 9)
            {
                ic.ColumnType = DefineColumnType(DoeUtils.ReadSqlBooleanField(row, "IsIncluded"));
            }
            else
            {
                ic.ColumnType = Doe.Indexes.EnumIndexColumnType.KeyColumn;
            }

            ic.ColumnName = DoeUtils.ReadSqlStringField(row, "Name");
            // The Descending flag is turned into localized display text, not an enum, so consumers
            // receive a ready-to-show string.
            ic.ColumnSortDirString = DefineColumnSortOder(DoeUtils.ReadSqlBooleanField(row, "Descending"));
            ic.DataType = DoeUtils.ReadSqlStringField(row, "DataType");
            ic.Size = DoeUtils.ReadSqlInt32Field(row, "Length");
	        result.Add(ic);
        }

        return result;
      }
    }

    #endregion

    #region Helpers

    private Quest.Toad.SqlServer.Doe.Indexes.EnumIndexColumnType DefineColumnType(bool isIncludedColumn)
    {
      if (isIncludedColumn)
      {
          return Quest.Toad.SqlServer.Doe.Indexes.EnumIndexColumnType.IncludeColumn;
      }
      else
        return Quest.Toad.SqlServer.Doe.Indexes.EnumIndexColumnType.KeyColumn;
    }

    /// <summary>
    /// A true flag gives the localized name of Descending, and a false flag gives the localized
    /// name of Ascending.
    /// </summary>
    private string DefineColumnSortOder(bool isDescending)
    {
      if(isDescending)
        return DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Descending);
      else
        return DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending);
    }
    #endregion

    #region GetTrl
    /// <summary>
    /// Slot 0 of Extra is empty and slot 3 is the fixed tag INDEX_COLUMNS. The constructor reads
    /// only slots 1 and 2, so the order owner, then table, matters.
    /// </summary>
    public static string GetTrlLocation(IConnection iconnection, string databaseName, string owner, string tableName, string indexName)
    {
        TrlParser trlParser = new TrlParser(iconnection.TypeTrl)
        {
            Type = "INDEX",
            Schema = databaseName,
            DatabaseObject = indexName,
            Extra = new string[] { string.Empty, owner, tableName, "INDEX_COLUMNS" }
        };

        return trlParser.Trl;
    }

    /// <summary>
    /// Builds the location string first and then parses it again through the constructor, so the
    /// instance's names come from the trl text, not directly from these arguments.
    /// </summary>
    public static IndexColumnsInfoTrl GetTrl(IConnection iconnection, string databaseName, string owner, string tableName, string indexName)
    {
        string trlLocation = GetTrlLocation(iconnection, databaseName, owner, tableName, indexName);
        IndexColumnsInfoTrl trl = new IndexColumnsInfoTrl(trlLocation, iconnection);
        
        return trl;
    }
    #endregion
  }
}
