/*
 * Retrieves the column pairs of a table's foreign-key constraints using a query registered for SQL
 * Server 8.0, 9.0 and Azure. The constructor binds database, owner and table from the parsed
 * locator. It binds a constraint name when the locator carries one and DBNull otherwise. After
 * each query a handler hides bookkeeping columns and renames captions. GetConstraintColumns
 * filters the cached rows by constraint, and the static helpers build locators with or without a
 * constraint segment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableForeignConstraintColumnsTrl : SqlTrlWithListener
    {
        #region sql query
        private static Sql sqlStatement = new Sql(typeof(TableForeignConstraintColumnsTrl), "TableForeignConstraintColumnsTrl", "Trl for retrieve foreign constraint column information");

        public static void Init()
        {
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.TableForeignConstraintColumns2K, "SqlServer", "8.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.TableForeignConstraintColumns2005, "SqlServer", "9.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.AzureTableForeignConstraintColumns1_0, "SqlAzure", "10.25");
        }

        #endregion query

        public TableForeignConstraintColumnsTrl(string uri, IConnection conn) : base(uri, conn)
        {
            SqlParameter db = new SqlParameter("@DatabaseName", this.Parser.Schema);
            // Extra[1] holds the table owner and DatabaseObject the table name.
            SqlParameter owner = new SqlParameter("@tableOwner", this.Parser.Extra[1]);
            SqlParameter name = new SqlParameter("@tableName", this.Parser.DatabaseObject);

            this.Sql = sqlStatement;
            // @ConstraintName is bound to DBNull when the locator has other than four extra parts
            // or an empty fourth one, and to Extra[3] otherwise.
            if (this.Parser.Extra.Length == 4 && !string.IsNullOrEmpty(this.Parser.Extra[3])) //"//constraintName"
            {
                this.Parameters = new object[] { db, owner, name, new SqlParameter("@ConstraintName", this.Parser.Extra[3]) };
            }
            else
            {
                this.Parameters = new object[] { db, owner, name, new SqlParameter("@ConstraintName", DBNull.Value) };
            }

            // This handler is added on top of the QueryDone handlers the base constructors
            // register.
            this.QueryDone += new EventHandler(QueryDoneHandler);
        }
		
		private void QueryDoneHandler(object sender, EventArgs e)
        {
            FastTable ft = this.FastTable;
            // The hides and caption renames are made between BeginLoadData and EndLoadData as one
            // batch.
            ft.BeginLoadData();
            // Hidden columns stay in the table: OwnConstraint is hidden from view but is still
            // read by GetConstraintColumns.
            FastUtil.HideColumn(ft, "ForeignTableOwner"); //hidden
            FastUtil.HideColumn(ft, "ForeignTableName"); //hidden
            FastUtil.HideColumn(ft, "OwnConstraint"); //hidden
            FastUtil.RenameCaption(ft, "ColumnOrder", Global.GetString(typeof(TableForeignConstraintColumnsTrl), "Pos")); //rename
            FastUtil.RenameCaption(ft, "OwnColumn", Global.GetString(typeof(TableForeignConstraintColumnsTrl), "This Table Column")); //rename
            FastUtil.RenameCaption(ft, "ForeignColumn", Global.GetString(typeof(TableForeignConstraintColumnsTrl), "Master Table Column")); //rename
            ft.EndLoadData();
        }

        public static TableForeignConstraintColumnsTrl GetTableForeignConstraintColumnsTrl(IConnection connection, string database, string owner, string tableName)
        {
            string uri = TableTrl.GetTableTrlLocation(connection, database, owner, tableName) + "/" + "TABLE-CONSTRAINT-FK-COLUMNS";
            return new TableForeignConstraintColumnsTrl(uri, connection);
        }

        public static string GetTableForeignConstraintColumnsTrlLocator(IConnection connection, string database, string owner, string tableName)
        {
            return TableTrl.GetTableTrlLocation(connection, database, owner, tableName) + "/" + "TABLE-CONSTRAINT-FK-COLUMNS";
        }

        public static string GetTableForeignConstraintColumnsTrlLocator(IConnection connection, string database, string owner, string tableName, string constraintName)
        {
            // This is the same locator as the four-argument overload with the constraint name
            // appended as a further segment.
            return TableTrl.GetTableTrlLocation(connection, database, owner, tableName) + "/" + "TABLE-CONSTRAINT-FK-COLUMNS" + "/" + constraintName;
        }


        /// <summary>
        /// This method return constraint columns for specified constraint name
        /// </summary>
        public List<FastRow> GetConstraintColumns(string constraintName)
        {
            // Rows are returned from the cached table itself, and no match gives an empty list.
            List<FastRow> listColumns = new List<FastRow>();
            foreach (FastRow r in this.FastTable.Rows)
            {
                // The comparison uses string ==, so it is ordinal and case-sensitive.
                if (r["OwnConstraint"].ToString() == constraintName)
                    listColumns.Add(r);
            }
            return listColumns;
        }
    }
}
