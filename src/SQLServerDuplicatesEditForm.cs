using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Grid;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// This form is used for editing duplicate rows in a table to resolve the duplicate data.
    /// </summary>
    public sealed class SqlServerDuplicatesEditForm : Quest.Toad.Db.TableDuplicatesEditForm
    {
        Quest.Toad.Db.ToadDataAdapter dupsAdapter;
        Quest.FastData.FastTable resultTable;

        StringBuilder allColumnList;
        StringBuilder groupColumnList;
        StringBuilder groupSelectColumnList;
        StringBuilder whereClause;
        object[] parameters;
        private SqlServerConnection connection;
        private int rowCount;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlServerDuplicatesEditForm()
        {
            allColumnList = new StringBuilder();
            groupColumnList = new StringBuilder();
            groupSelectColumnList = new StringBuilder();
            whereClause = new StringBuilder();

            toadGridControl1.CustomPostChanges += new ToadGridControl.CustomPostChangesHandler(toadGridControl1_CustomPostChanges);
        }
        /// <summary>
        /// If the table has duplicate rows this method opens the form for editing the duplicate row
        /// </summary>
        /// <param name="targetTrls">List of trls that will be used to open the form</param>
        public static void ShowForm(object sender, ITrl[] targetTrls)
        {
            SqlServerDuplicatesEditForm dups = new SqlServerDuplicatesEditForm();
            dups.GetDuplicateRows(targetTrls[0]);
            if (dups.rowCount > 0)
            {
                // If there are duplicate rows lets show the form for editing the rows
                Global.MainForm.AddDocument(dups);
            }
            else
            {
                // If there are NO duplicate rows lets give the user a little feedback and avoid showing the form
                ConfirmationForm.Show(Global.GetString(typeof(SqlServerDuplicatesEditForm), "No duplicate records found"));
            }
        }

        /// <summary>
        /// Finds the duplicate rows for the table and displays them on the form.  All duplicates are determined by
        /// ALL columns in the table, therefore even if 2 rows have the same key but different data the rows will not be considered duplicates.
        /// This removes any false positives that would occur if 2 rows had the same key but different data.
        /// </summary>
        /// <param name="table">Table trl for the table being analyzed.</param>
        protected override int GetDuplicateRows(Quest.Toad.Trl.ITrl table)
        {
            KeyColumn = "DupPrimaryID";
            connection = Global.CurrentConnection as SqlServerConnection;
            string ownerName = table.Parser.Extra[1];
            string tableName = table.Parser.DatabaseObject;

            SqlParameter name = new SqlParameter("@DatabaseName", table.Parser.Schema);
            SqlParameter owner = new SqlParameter("@Owner", ownerName);
            SqlParameter tabl = new SqlParameter("@Table", tableName);

            parameters = new object[] { name, owner, tabl };

            Caption = Global.GetString(typeof(SqlServerDuplicatesEditForm), "{0} - {1}", Caption, table.Parser.DatabaseObject);

            GetColumnLists(table);
            BuildTempTable();
            rowCount = RetrieveDupTempRows();
            return rowCount;

        }
        void ExecuteNonQuery(string sql, params object[] param)
        {
            ToadDataAdapter adapter = connection.Adapter(sql, param);
            adapter.DbDataAdapter.SelectCommand.ExecuteNonQuery();
        }
        protected override void toadGridControl1_CustomPostChanges(object sender, ToadGridControl.CustomPostChangesEventArgs args)
        {
            FastTable changeTable = toadGridControl1.DataSource as FastTable;
            try
            {
                //  do post handling of edited cells here
                if (changeTable != null && changeTable.HasChanges && dupsAdapter != null)
                {
                    // The adapter update runs with row counts turned on so that each insert or
                    // update reports its affected rows.
                    ExecuteNonQuery("SET NOCOUNT OFF");
                    dupsAdapter.Update(changeTable);
                    DataTable changes = changeTable.GetChanges(new DefaultFastConversion());
                    // Accepting the changes here takes a snapshot of them first; the loop below
                    // works on that copy, because the live table no longer marks which rows were
                    // added or modified.
                    changeTable.AcceptChanges();
                    if (changes != null)
                    {
                        // Remove the added and modified rows from the grid
                        foreach (DataRow row in changes.Rows)
                        {
                            if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                            {
                                // Rows are matched on DupPrimaryID, so every row in the grid needs
                                // a unique DupPrimaryID before the changes are posted.
                                FastRow fastRow = changeTable.FindFirstRow("DupPrimaryID", row["DupPrimaryID"]);
                                if (fastRow != null)
                                {
                                    changeTable.Rows.Remove(fastRow);
                                    changeTable.AcceptChanges();
                                }
                            }
                        }
                    }

                    IDbConnection conn = (IDbConnection)connection.Db(ConnectionType.ThreadSafe);
                    ExecuteNonQuery("USE {{Quote(:DatabaseName)}}", parameters);
                    //  Now sync the data back from the copy to the main table.
                    ExecuteNonQuery("if exists (Select * From tempdb.dbo.sysobjects where id = object_id(N'tempdb.dbo.#DupTable') and xtype = 'U') drop table #DupTable", null);
                    // Rebuilds #DupTable from the base table as it is now, so the delete below
                    // removes every row that is still fully duplicated, whether or not the user
                    // touched it in the grid.
                    ExecuteNonQuery("SELECT " + groupSelectColumnList + " INTO #DupTable FROM {{Quote(:Owner)}}.{{Quote(:Table)}} GROUP BY " + groupColumnList + " HAVING COUNT(*) > 1", parameters);
                    // Removes every base-table row whose grouped columns match a duplicate group.
                    // Text, ntext, image and timestamp columns are left out of the join, so rows
                    // that differ only in those columns are deleted too.
                    ExecuteNonQuery("DELETE FROM {{Quote(:Owner)}}.{{Quote(:Table)}} FROM {{Quote(:Owner)}}.{{Quote(:Table)}} INNER JOIN #DupTable ON " + whereClause, parameters);
                    ExecuteNonQuery("DROP TABLE #DupTable", null);
                    // Writes back every row of #DupTable2, edited or not, using allColumnList, so
                    // the inserted column order must match the base table's column order.
                    // DupPrimaryID is not in the list.
                    ExecuteNonQuery("INSERT INTO {{Quote(:Owner)}}.{{Quote(:Table)}} SELECT " + allColumnList + " FROM #DupTable2", parameters);

                    connection.CommitConnection(conn);
                    // The temp copy now holds rows already written back; it is built again from
                    // the table, as Refresh does, so the next post does not insert them twice.
                    btnRefresh_click(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Roll the changes back
                if (changeTable != null)
                    changeTable.RejectChanges();

                NotificationManager.Exception(this, ex);
            }
            // The refresh button is always turned back on, whether the post worked or failed.
            btnRefresh.Enabled = true;
            args.Handled = true;
        }

        protected override void btnRefresh_click(object sender, EventArgs e)
        {
            BuildTempTable();
            rowCount = RetrieveDupTempRows();
        }
        private void resultTable_RowChanged(object sender, FastRowChangedArgs e)
        {
            if (resultTable.HasChanges)
            {
                btnRefresh.Enabled = false;
            }
            else
            {
                btnRefresh.Enabled = true;
            }
            //  This bit of code increments DupPrimaryID placed as the first column, 
            // when a new row is added by the toadGrid
            if (e.Operation == FastRowChangedArgs.RowOperation.Add && e.OldRow == null &&
                e.NewRow[resultTable.Columns.IndexOf("DupPrimaryID")] == null)
                e.NewRow[resultTable.Columns.IndexOf("DupPrimaryID")] = (SqlInt32)(++rowCount);
        }


        private void GetColumnLists(ITrl table)
        {
            //  Get the column list
            TableTrl trl = new TableTrl(table.Parser.ToString(), connection);

            TrlScheme scheme = connection.Scheme;
            string ownerName = scheme.NeedsQuoteInSql(connection, table.Parser.Extra[1])
                 ? scheme.Quote(connection, table.Parser.Extra[1], true)
                 : table.Parser.Extra[1];
            string tableName = scheme.NeedsQuoteInSql(connection, table.Parser.DatabaseObject)
                 ? scheme.Quote(connection, table.Parser.DatabaseObject, true)
                 : table.Parser.DatabaseObject;

            foreach (Quest.Toad.SqlServer.Trl.ColumnTrl child in trl.GetColumnTrls())
            {
                string quotedColumnName = scheme.NeedsQuoteInSql(connection, child.Name)
                    ? scheme.Quote(connection, child.Name, true)
                    : child.Name;

                if (allColumnList.Length > 0)
                {
                    allColumnList.Append(", ");
                }

                // The non-short-circuit & evaluates all four tests, but the result is the same as
                // with &&.
                if (child.Datatype != "text" &
                    child.Datatype != "ntext" &
                    child.Datatype != "image" &
                    child.Datatype != "timestamp")
                {
                    if (groupColumnList.Length > 0)
                    {
                        groupSelectColumnList.Append(", ");
                        groupColumnList.Append(", ");
                        whereClause.Append(" and ");
                    }

                    // Bit columns are grouped and selected cast to int. Rows copied back from
                    // #DupTable2 therefore hold int values in those columns.
                    if (child.Datatype == "bit")
                    {
                        // Account for the hole in hell that is SQLServer bit maps in group by.  
                        // This means we have to cast bit fields to ints which makes our group by columns
                        // different from the all columns used in the select.
                        
                        // Examples of the problem is when you have A, B, C, D as bits and A is a pk or unique constraint. SQLServer wont allow us to do
                        // the select on that.  This work around allows for us to get those bit columns.
                        allColumnList.Append("Cast(" + quotedColumnName + " as int) as " + quotedColumnName);
                        groupSelectColumnList.Append("Cast(" + quotedColumnName + " as int) as " + quotedColumnName);
                        groupColumnList.Append("Cast(" + quotedColumnName + " as int)");
                        // The null branch makes two NULLs count as equal, because plain = never
                        // matches NULL. Without it, duplicate rows with NULL in any grouped column
                        // would be lost in the join.
                        whereClause.Append("(#DupTable." + quotedColumnName + " = " + ownerName + "." + tableName + "." + quotedColumnName + 
                         " or (" + tableName + "." + quotedColumnName + " is null and #DupTable." + quotedColumnName + " is null))");
                    }
                    else
                    {
                        allColumnList.Append(quotedColumnName);
                        groupSelectColumnList.Append(quotedColumnName);
                        groupColumnList.Append(quotedColumnName);
                        whereClause.Append("(#DupTable." + quotedColumnName + " = " + ownerName + "." + tableName + "." + quotedColumnName +
                        " or (" + tableName + "." + quotedColumnName + " is null and #DupTable." + quotedColumnName + " is null))");
                    }
                }
                // Add on text fields the join is dumb and wont join on text since it cant do comparisions.  If we let them
                // edit text they may not get correct results during an update, so we skip text types.
                // A timestamp column is written back as NULL, which has the server fill in a new value.
                else
                {
                    allColumnList.Append(child.Datatype == "timestamp" ? "NULL" : quotedColumnName);
                }
            }
        }
        private void BuildTempTable()
        {
            // Both temp tables are dropped first so that refreshing on the same connection can run
            // SELECT INTO again.
            ExecuteNonQuery("if exists (Select * From tempdb.dbo.sysobjects where id = object_id(N'tempdb.dbo.#DupTable') and xtype = 'U') drop table #DupTable", null);
            ExecuteNonQuery("if exists (Select * From tempdb.dbo.sysobjects where id = object_id(N'tempdb.dbo.#DupTable2') and xtype = 'U') drop table #DupTable2", null);

            ExecuteNonQuery("USE {{Quote(:DatabaseName)}}", parameters);
            ExecuteNonQuery("SELECT " + groupSelectColumnList + " INTO #DupTable FROM {{Quote(:Owner)}}.{{Quote(:Table)}} GROUP BY " + groupColumnList + " HAVING COUNT(*) > 1", parameters);
            // Every base-table row that belongs to a duplicate group is copied into #DupTable2.
            // For example, three identical rows form one group and become three rows here.
            ExecuteNonQuery("SELECT {{Quote(:Owner)}}.{{Quote(:Table)}}.* INTO #DupTable2 FROM {{Quote(:Owner)}}.{{Quote(:Table)}} INNER JOIN #DupTable ON " + whereClause, parameters);

            ExecuteNonQuery("DROP TABLE #DupTable", null);
            // The identity column gives each row a key the grid can use for updates, since the
            // copies cannot be told apart by their data.
            ExecuteNonQuery("ALTER TABLE #DupTable2 ADD DupPrimaryID int NOT NULL IDENTITY (1, 1)", null);
            ExecuteNonQuery("ALTER TABLE #DupTable2 ADD PRIMARY KEY (DupPrimaryID)", null);
        }
        private Int32 RetrieveDupTempRows()
        {
            resultTable = new FastTable();
            // Rows are ordered by the grouping columns so that the copies of each duplicate group
            // sit next to each other in the grid.
            dupsAdapter = connection.Adapter("SELECT * FROM #duptable2 ORDER BY " + groupColumnList);
            dupsAdapter.Fill(resultTable);
            resultTable.Columns[KeyColumn].Caption = "";
            // The AutoInc flag keeps DupPrimaryID out of the insert column list, so SQL Server
            // assigns it through the identity column.
            resultTable.Columns[KeyColumn].ExtendedProperties.Add("AutoInc", true);
            // The insert and update commands are only built when the adapter does not have them
            // yet. The update command's key parameter takes the last position, after all the data
            // columns.
            if (dupsAdapter.DbDataAdapter.InsertCommand == null)
            {
                CreateInsertCommand(resultTable);
                CreateUpdateCommand(resultTable);
            }
            toadGridControl1.Connection = connection;
            toadGridControl1.DataSource = resultTable;
            toadGridControl1.Adapter = dupsAdapter;
            // This handler is added again on every refresh and is also added in the constructor,
            // so one post may raise it more than once.
            toadGridControl1.CustomPostChanges += new ToadGridControl.CustomPostChangesHandler(toadGridControl1_CustomPostChanges);
            resultTable.RowChanged += new FastRowChangedHandler(resultTable_RowChanged);
            return resultTable.Rows.Count;
        }
        private void CreateInsertCommand(FastTable resultTable)
        {
            StringBuilder columnList = new StringBuilder();
            StringBuilder parameterList = new StringBuilder();
            int x = 1;

            IDbConnection conn = dupsAdapter.DbDataAdapter.SelectCommand.Connection;
            dupsAdapter.DbDataAdapter.InsertCommand = conn.CreateCommand();

            TrlScheme scheme = connection.Scheme;
            for (int i = 0; i < resultTable.Columns.Count; i++)
            {
                if (!resultTable.Columns[i].ExtendedProperties.ContainsKey("AutoInc") && !resultTable.Columns[i].ExtendedProperties.ContainsKey("skip"))
                {
                    IDbDataParameter param = dupsAdapter.DbDataAdapter.InsertCommand.CreateParameter();
                    param.ParameterName = "@P" + x++;
                    param.SourceColumn = resultTable.Columns[i].ColumnName;
                    param.SourceVersion = DataRowVersion.Current;

                    if (columnList.Length > 0)
                    {
                        columnList.Append(", ");
                        parameterList.Append(", ");
                    }
                    else
                    {
                        columnList.Append("(");
                        parameterList.Append("(");
                    }

                    parameterList.Append(scheme.NeedsQuoteInSql(connection, resultTable.Columns[i].ColumnName)
                        ? scheme.Quote(connection, resultTable.Columns[i].ColumnName, true)
                        : resultTable.Columns[i].ColumnName);

                    // This check never passes, since the names are always built with a leading
                    // "@".
                    if (!param.ParameterName.StartsWith("@"))
                        columnList.Append("@");

                    columnList.Append(param.ParameterName);
                    dupsAdapter.DbDataAdapter.InsertCommand.Parameters.Add(param);
                }
            }
            columnList.Append(")");
            parameterList.Append(")");

            dupsAdapter.DbDataAdapter.InsertCommand.CommandText = "INSERT INTO #DupTable2 " + parameterList + " VALUES " + columnList;
        }
        private void CreateUpdateCommand(FastTable resultTable)
        {
            int x = 1;
            StringBuilder columnList = new StringBuilder();

            IDbConnection conn = dupsAdapter.DbDataAdapter.SelectCommand.Connection;
            dupsAdapter.DbDataAdapter.UpdateCommand = conn.CreateCommand();
            
            TrlScheme scheme = connection.Scheme;
            for (int i = 0; i < resultTable.Columns.Count; i++)
            {
                if (resultTable.Columns[i].ColumnName != "DupPrimaryID" && !resultTable.Columns[i].ExtendedProperties.ContainsKey("skip"))
                {
                    IDbDataParameter param = dupsAdapter.DbDataAdapter.UpdateCommand.CreateParameter();
                    param.ParameterName = "@P" + x++;
                    param.SourceColumn = resultTable.Columns[i].ColumnName;
                    param.SourceVersion = DataRowVersion.Current;

                    if (columnList.Length > 0)
                    {
                        columnList.Append(", ");
                    }

                    columnList.Append(scheme.NeedsQuoteInSql(connection, resultTable.Columns[i].ColumnName)
                        ? scheme.Quote(connection, resultTable.Columns[i].ColumnName, true)
                        : resultTable.Columns[i].ColumnName);

                    columnList.Append(" = ");
                    if (!param.ParameterName.StartsWith("@"))
                        columnList.Append("@");

                    columnList.Append(param.ParameterName);
                    dupsAdapter.DbDataAdapter.UpdateCommand.Parameters.Add(param);
                }
            }

            IDbDataParameter paramPk = dupsAdapter.DbDataAdapter.UpdateCommand.CreateParameter();
            // x was already incremented past the last data parameter. For example, with 4 data
            // columns the key parameter is @P5.
            paramPk.ParameterName = "@P" + x;
            paramPk.DbType = DbType.Int32;

            paramPk.SourceColumn = "DupPrimaryID";
            paramPk.SourceVersion = DataRowVersion.Current;
            dupsAdapter.DbDataAdapter.UpdateCommand.Parameters.Add(paramPk);
            dupsAdapter.DbDataAdapter.UpdateCommand.CommandText = "UPDATE #DupTable2 SET " + columnList + " WHERE DupPrimaryID = @P" + x;
        }
    }
}
