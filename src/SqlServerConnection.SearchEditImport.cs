using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using Quest.FastData;
using Quest.QP5;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.ExplainPlan;
using Quest.Toad.Exceptions;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.ImportExport;
using Quest.Toad.Notification;
using Quest.Toad.ObjectSearch;
using Quest.Toad.Parser;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Drawing;
using ColumnInfo = Quest.Toad.ImportExport.ColumnInfo;
using Quest.Toad.SqlServer.Trl.Sequences;


namespace Quest.Toad.SqlServer
{
    public sealed partial class SqlServerConnection : Db.Connection
    {
        /// <summary>
        /// search for columns in objects matching the criteria
        /// </summary>
        /// <param name="searchCriteria">the criteria for searching</param>
        /// <param name="list">the list to populate</param>
        /// <param name="args">optional parameters</param>
        /// <returns>the TRLs not supported by this search</returns>
        public override TrlCollection SearchColumnQuery(SearchCriteria searchCriteria, ref List<ObjectSearchResultItem> list, params object[] args)
        {
            TrlCollection trls = new TrlCollection();
            // These 0/1 flags tell the query whether to include tables and views. They are reset
            // before the schema-less pass.
            int newTable = 0, newViews = 0;

            // prepare the text
            string text = null;
            switch (searchCriteria.SearchType)
            {
                case ComparisonType.Contains:
                    text = "%" + searchCriteria.Text + "%";
                    break;
                case ComparisonType.Equals:
                    text = searchCriteria.Text;
                    break;
                case ComparisonType.StartsWith:
                    text = searchCriteria.Text + "%";
                    break;
                default:
                    // An unknown comparison type returns null rather than an empty collection.
                    return null;
            }

            try
            {
                // organize the type TRLs by schema
                TrlCollection inSchema = new TrlCollection();
                TrlCollection notInSchema = new TrlCollection();
                foreach (ITrl trl in searchCriteria.SearchColumns)
                {
                    // is this type unsupported?
                    if (!SearchColumnQuerySupported(trl.Parser.Type))
                    {
                        // add the item to the return collection
                        if (!trls.Contains(trl))
                            trls.Add(trl);
                        continue;
                    }

                    // add to the appropriate collection
                    ITrlType type = trl as ITrlType;
                    // TRLs that are not ITrlType are treated as schema-bound.
                    if (type == null || type.InSchema)
                        inSchema.Add(trl);
                    else
                        notInSchema.Add(trl);
                }

                // local vars
                SortedList<string, ITrl> typeTrlList;
                ITrl trl2;
                ITrl lastTrl = null;
                DataTable resultTable;
                IDataReader reader;
                DataRow row;

                // search by the 'IN' list types
                typeTrlList = new SortedList<string, ITrl>();
                foreach (string schema in searchCriteria.SearchSchemas)
                {
                    typeTrlList.Clear();
                    foreach (ITrl trl in inSchema)
                    {
                        lastTrl = trl;
                        // The TRL is rebuilt for each schema by appending the encoded schema to
                        // its location.
                        trl2 = trl.Connection.Scheme.ImplementTrl(trl.Location + '/' + TrlParser.Encode(schema), trl.Connection);
                        if (trl2 != null)
                        {
                            // Each parser type may appear only once per schema. A second TRL of
                            // the same type would make SortedList.Add throw.
                            typeTrlList.Add(trl2.Parser.Type, trl2);
                            if (trl2.Parser.Type == "TABLE")
                                newTable = 1;
                            if (trl2.Parser.Type == "VIEW")
                                newViews = 1;
                        }
                    }
                    if (typeTrlList.Count > 0)
                    {
                        // create the table for the query itembrowser
                        resultTable = new DataTable();
                        resultTable.Columns.Add("Name", typeof(string));
                        resultTable.Columns.Add("schema", typeof(string));
                        resultTable.Columns.Add("type", typeof(string));
                        resultTable.Columns.Add("parentName", typeof(string));
                        resultTable.Columns.Add("parentSchema", typeof(string));

                        // query and fill the table
                        using (reader = ((Db.Connection)lastTrl.Connection).Query(CommonSql.SearchObjectWithColumn, schema, newTable, newViews, text))
                        {
                            while (reader.Read())
                            {
                                row = resultTable.NewRow();
                                row[0] = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                                row[1] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                // The type code is trimmed so it matches the "V" and "U" cases in
                                // CreateColumnResultItem.
                                row[2] = reader.IsDBNull(2) ? string.Empty : reader.GetString(2).Trim();
                                row[3] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                row[4] = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                resultTable.Rows.Add(row);
                            }
                        }
                        resultTable.AcceptChanges();

                        CreateColumnResultItem(searchCriteria, list, typeTrlList, resultTable);
                    }
                }

                // prepare for schema-less search
                typeTrlList.Clear();
                // The schema-less pass uses LastSchema and only the TRLs that are not
                // schema-bound.
                newTable = newViews = 0;
                foreach (ITrl trl in notInSchema)
                {
                    lastTrl = trl;
                    typeTrlList.Add(trl.Parser.Type, trl);
                    if (trl.Parser.Type == "TABLE")
                        newTable = 1;
                    if (trl.Parser.Type == "VIEW")
                        newViews = 1;
                }
                if (typeTrlList.Count > 0)
                {
                    // create the table for the query
                    resultTable = new DataTable();
                    resultTable.Columns.Add("Name", typeof(string));
                    resultTable.Columns.Add("schema", typeof(string));
                    resultTable.Columns.Add("type", typeof(string));
                    resultTable.Columns.Add("parentName", typeof(string));
                    resultTable.Columns.Add("parentSchema", typeof(string));

                    // query and fill the table
                    using (reader = ((Db.Connection)lastTrl.Connection).Query(CommonSql.SearchObjectWithColumn, LastSchema, newTable, newViews, text))
                    {
                        while (reader.Read())
                        {
                            row = resultTable.NewRow();
                            row[0] = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                            row[1] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            row[2] = reader.IsDBNull(2) ? string.Empty : reader.GetString(2).Trim();
                            row[3] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                            row[4] = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                            resultTable.Rows.Add(row);
                        }
                    }
                    resultTable.AcceptChanges();

                    CreateColumnResultItem(searchCriteria, list, typeTrlList, resultTable);
                }
            }
            catch (IndexOutOfRangeException)
            {
                // sometimes the search fails - catch it here
            }
            return trls;
        }

        /// <summary>
        /// reaps the results of the search and puts them into the list 
        /// using the trl info for column searches
        /// the table must be in the format: column, schema, type, parentName, parentSchema 
        /// </summary>
        /// <param name="searchCriteria">the search criteria</param>
        /// <param name="list">the list to populate</param>
        /// <param name="typeTrlList">the kvp list of new TRLs</param>
        /// <param name="table">the result table</param>
        private static void CreateColumnResultItem(SearchCriteria searchCriteria, List<ObjectSearchResultItem> list, SortedList<string, ITrl> typeTrlList, DataTable table)
        {
            string name, type, parName, parSchema;
            ITrl trl;
            ITrlColumnList columns;
            foreach (DataRow row in table.Rows)
            {
                name = row[0].ToString();
                type = row[2].ToString();
                parName = row[3].ToString();
                parSchema = row[4].ToString();

                // case-sensitive check
                if (searchCriteria.CaseSensitive && !CompareCaseSensitiveText(searchCriteria, name))
                    continue;

                switch (type)
                {
                    case "V":
                        // create the view TRL
                        trl = typeTrlList["VIEW"];
                        // The location format is "<type location>/<parent name>//<parent schema>".
                        trl = new ViewTrl(trl.Location + '/' + parName + "//" + parSchema, trl.Connection);

                        // find the column in this view
                        columns = trl as ITrlColumnList;
                        if (columns != null)
                        {
                            // A column TRL is added only when its name matches the found name
                            // exactly. A view or table with several matching columns adds one item
                            // per match.
                            foreach (ITrl column in columns.GetColumnTrls())
                            {
                                if (column.Name == name)
                                {
                                    list.Add(new ObjectSearchResultItem(trl, column));
                                }
                            }
                        }
                        break;
                    case "U":
                        // create the table TRL
                        trl = typeTrlList["TABLE"];
                        trl = new TableTrl(trl.Location + '/' + parName + "//" + parSchema, trl.Connection);

                        // find the column in this table
                        columns = trl as ITrlColumnList;
                        if (columns != null)
                        {
                            foreach (ITrl column in columns.GetColumnTrls())
                            {
                                if (column.Name == name)
                                {
                                    list.Add(new ObjectSearchResultItem(trl, column));
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// reaps the results of the search and puts them into the list using the trl info
        /// for the FILTERED search the reader returns: Name, OwnerName, Type, parentName, parentOwner, ... 
        /// </summary>
        /// <param name="searchCriteria">the search criteria</param>
        /// <param name="list">the list to populate</param>
        /// <param name="typeTrlList">the kvp list of TRLs</param>
        /// <param name="reader">the reader to read from</param>
        private static void CreateResultItem(SearchCriteria searchCriteria, List<ObjectSearchResultItem> list, SortedList<string, ITrl> typeTrlList, IDataReader reader)
        {
            // rip the object info from the result set
            string name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
            string schema = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
            // A null type gets a label that matches no case, so the row is skipped.
            string type = reader.IsDBNull(2) ? "NULL (" + schema + "." + name + ")" : reader.GetString(2).Trim();
            string text = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
            // The parent name is read only when the reader has at least six columns; otherwise it
            // is empty and fails any case-sensitive check.
            string parentName = reader.FieldCount < 6 || reader.IsDBNull(5) ? string.Empty : reader.GetString(5);

            // case-sensitive check
            if (searchCriteria.CaseSensitive && !CompareCaseSensitiveText(searchCriteria, parentName)) return;

            // create the child trl
            ITrl trl, trl2;
            switch (type)
            {
                case "V":
                    trl = typeTrlList["VIEW"];
                    trl2 = new ViewTrl(trl.Location + '/' + name + "//" + schema, trl.Connection);
                    list.Add(new ObjectSearchResultItem(null, trl2));
                    break;

                case "TF":
                case "FN":
                case "IF":
                    trl = typeTrlList["UDF"];
                    trl2 = new UdfTrl(trl.Location + '/' + name + "//" + schema, trl.Connection);
                    list.Add(new ObjectSearchResultItem(null, trl2));
                    break;

                case "TR":
                case "TA":
                    // DDL trigger does not have a parent name - skip it
                    if (string.IsNullOrEmpty(text))
                        break;

                    // first create the parent trl object
                    trl = typeTrlList["TRIGGER"];
                    // This builds the parent table TRL from the trigger TRL. Extra[1] carries the
                    // schema, which is read back when the child trigger TRL is built.
                    trl = TrlScheme.CreateTrl(new TrlParser(trl)
                    {
                        Type = "TABLE",
                        DatabaseObject = text,
                        Extra = new string[]
                        {
                            // no owner specified
                            string.Empty,

                            // the parent owner
                            schema
                        }

                    }.ToString(), trl.Connection);

                    // create the child trl
                    if (trl != null)
                    {
                        trl2 = DMLTriggersTrl.GetTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
                        list.Add(new ObjectSearchResultItem(trl, trl2));
                    }
                    break;

                case "RF":
                case "P":
                case "PC":
                    // change the type so that the right tab is hit
                    type = "STOREDPROC";

                    // reparent the object to the sp
                    trl = typeTrlList["STOREDPROC"];
                    trl2 = new StoredProcTrl(trl.Location + '/' + name + "//" + schema, trl.Connection);
                    list.Add(new ObjectSearchResultItem(null, trl2));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// compares the case sensitive search text against the target text
        /// </summary>
        /// <param name="searchCriteria">the criteria to be used for comparison</param>
        /// <param name="target">the target text</param>
        /// <returns>whether it met the criteria</returns>
        private static bool CompareCaseSensitiveText(SearchCriteria searchCriteria, string target)
        {
            // case-sensitive check
            CompareInfo ci = CultureInfo.CurrentCulture.CompareInfo;
            bool satisfy = false;
            switch (searchCriteria.SearchType)
            {
                case ComparisonType.StartsWith:
                    // CompareOptions.None is case-sensitive but still culture-aware, so results
                    // can vary with the current culture.
                    satisfy = ci.IsPrefix(target, searchCriteria.Text, CompareOptions.None);
                    break;
                case ComparisonType.Contains:
                    satisfy = ci.IndexOf(target, searchCriteria.Text, CompareOptions.None) != -1;
                    break;
                case ComparisonType.Equals:
                    satisfy = ci.Compare(target, searchCriteria.Text, CompareOptions.None) == 0;
                    break;
            }
            return satisfy;
        }

        /// <summary>
        /// get the datatype that may be used in a simple cast
        /// NVARCHAR WITH SIZE
        /// </summary>
        /// <returns>sql-server datatype</returns>
        public override string GetSimpleStringDatatype(int size)
        {
            // A size of -1 gives the type without a length.
            if (size == -1)
                return "NVARCHAR";
            return string.Format("NVARCHAR({0})", size);
        }

        /// <summary>
        /// returns the sql-server datatype for a date
        /// DATETIME up to version 9, DATE afterwards
        /// </summary>
        /// <returns>sql-server datatype</returns>
        public override string GetDateDatatype()
        {
            // Version 9 and earlier use DATETIME for both dates and times; later versions use DATE
            // and TIME.
            if (Version.Major <= 9)
                return "DATETIME";
            return "DATE";
        }

        /// <summary>
        /// returns the sql-server datatype for a time
        /// DATETIME up to version 9, TIME afterwards
        /// </summary>
        /// <returns>sql-server datatype</returns>
        public override string GetTimeDatatype()
        {
            if (Version.Major <= 9)
                return "DATETIME";
            return "TIME";
        }

        /// <summary>
        /// returns the sql-server datatype for a boolean
        /// BIT
        /// </summary>
        /// <returns>sql-server datatype</returns>
        public override string GetBooleanDatatype()
        {
            return "BIT";

        }

        #region Import
        protected override IDbCommand GetFullInsertCommand(object commandBuilder)
        {
            SqlCommandBuilder builder = (SqlCommandBuilder)commandBuilder;
            // The schema is refreshed so the insert command matches the adapter's current select.
            builder.RefreshSchema();
            return builder.GetInsertCommand();
        }

        public override IDbCommand GetInsertCommand(ToadDataAdapter toadAdapter, object commandBuilder, DataRow row, string[] fields)
        {
            // temporarily change the search to only include updatable columns
            string originalSql = toadAdapter.DbDataAdapter.SelectCommand.CommandText;

            // track the columns that will be removed
            List<string> removedCells = null;

            // change the adapters sql select statement to pull back only updatable columns if there are any.
            if (toadAdapter.UpdatableColumnsSql != null)
            {
                List<string> hiddenColumns = new List<string>();
                if (row != null && row.Table != null && row.Table.Columns != null)
                {
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        // Columns flagged ExcludeAdapter, and cells holding DBNull or a null
                        // INullable value, are passed on as hidden columns.
                        if (column.ExtendedProperties != null && column.ExtendedProperties.ContainsKey("ExcludeAdapter"))
                        {
                            hiddenColumns.Add(column.ColumnName);
                        }
                        else
                        {
                            // Reading an unbound column can throw. The error is swallowed and that
                            // column stays included.
                            try
                            {
                                // some columns may not have been bound, and access these columns will throw errors.
                                INullable nullableValue = row[column.ColumnName] as INullable;
                                bool isDBNullValue = nullableValue != null && nullableValue.IsNull;

                                if (row[column.ColumnName] == DBNull.Value || isDBNullValue)
                                {
                                    hiddenColumns.Add(column.ColumnName);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // Fields reported as read-only for these hidden columns are removed from the field
                // list below.
                removedCells = toadAdapter.UpdatableColumnsSql.GetReadonlyColumns(hiddenColumns);

                toadAdapter.DbDataAdapter.SelectCommand.CommandText = toadAdapter.UpdatableColumnsSql.GetOnlyUpdatableColumnsSql( hiddenColumns );
            }

            // if we created a new select statement, only include the fields that were returned with the sql statement.
            List<string> finalFields = new List<string>();
            // If nothing was removed, all fields are used unchanged.
            if (removedCells != null && removedCells.Count > 0)
            {
                foreach (string field in fields)
                {
                    if (!removedCells.Contains(field))
                    {
                        finalFields.Add(field);
                    }
                }
            }
            else
            {
                finalFields.AddRange(fields);
            }

            // produce the insert command with the row-data
            var command = base.GetInsertCommand(toadAdapter.DbDataAdapter, commandBuilder, row, finalFields.ToArray());

            // restore the original update sql.
            toadAdapter.DbDataAdapter.SelectCommand.CommandText = originalSql;

            return command;
        }

        public override IDbCommand GetDeleteCommand(DataTable changes, object commandBuilder)
        {
            SqlCommandBuilder builder = (SqlCommandBuilder)commandBuilder;
            return builder.GetDeleteCommand();
        }

        public override IDbCommand GetUpdateCommand(ToadDataAdapter toadAdapter, DataTable table, object commandBuilder)
        {
            SqlCommandBuilder builder = (SqlCommandBuilder)commandBuilder;

            // temporarily change the search to only include updatable columns
            string originalSql = builder.DataAdapter.SelectCommand.CommandText;

            // change the adapters sql select statement to pull back only updatable columns if there are any.
            if (toadAdapter.UpdatableColumnsSql != null)
            {
                List<string> hiddenColumns = new List<string>();
                if (table != null)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        if (column.ExtendedProperties != null && column.ExtendedProperties.ContainsKey("ExcludeAdapter"))
                        {
                            hiddenColumns.Add(column.ColumnName);
                        }
                    }
                }
                builder.DataAdapter.SelectCommand.CommandText = toadAdapter.UpdatableColumnsSql.GetOnlyUpdatableColumnsSql(hiddenColumns);
            }

            // The schema is refreshed after the select text changes so the update command reflects
            // only the updatable columns.
            builder.RefreshSchema();
            var command = builder.GetUpdateCommand();

            // restore the original update sql.
            builder.DataAdapter.SelectCommand.CommandText = originalSql;

            return command;
        }

        public override IDbCommand GetUpdateCommand(DataTable changes, object commandBuilder)
        {
            SqlCommandBuilder builder = (SqlCommandBuilder)commandBuilder;
            return builder.GetUpdateCommand();
        }

        protected override bool ImportDataAllowedInternal
        {
            get { return true; }
        }

        protected override void ImportDataInternal(IDbConnection dbConnection, string tableName, Quest.FastData.FastTable fastTable, int[] columnMapping, ref long imported)
        {
            StringBuilder sql = new StringBuilder();
            string tempSchema = string.Empty;
            // A table name of the form "<SqlAzure>db<SqlAzure/>dbo.T" is split here into
            // tempSchema "db" and tableName "dbo.T"; TryImport then switches to that database
            // before running each block.
            if (tableName.StartsWith("<SqlAzure>") && tableName.Contains("<SqlAzure/>"))
            {
                tableName = tableName.Replace("<SqlAzure>", string.Empty);
                tempSchema = tableName.Substring(0, tableName.IndexOf("<SqlAzure/>"));
                tableName = tableName.Replace(tempSchema + "<SqlAzure/>", string.Empty);
            }

            // build the columns cache
            sql.AppendFormat("insert into {0} (", tableName);
            ColumnInfo[] columns = ImportData.BuildColumnList(this, fastTable, sql, Scheme);
            string columnsSql = sql.ToString();
            sql.Append(") values ");

            // get the offset position
            int offset = sql.Length;
            bool empty = true;

            // loop through the records
            int blockRows = 0;
            bool needsQuotes;
            string value;
            int pos;
            object obj;
            int newImports;
            string message;
            foreach (FastRow FROW in fastTable)
            {
                // restore the offset position for a new set of inserts
                if (blockRows == 0)
                {
                    // This resets the builder to the shared "insert into T (cols) values " header.
                    // The first row of every block reuses that header, so the header is only built
                    // once per block.
                    sql.Length = offset;
                    empty = true;
                }
                else
                {
                    // Each later row in a block adds its own complete insert statement, so one
                    // Execute call sends up to 1000 statements.
                    sql.AppendFormat(" insert into {0} (", tableName);
                    columns = ImportData.BuildColumnList(this, fastTable, sql, Scheme);
                    sql.Append(") values ");
                }

                // write the insert list for the values
                sql.Append("(");
                empty = true;
                foreach (ColumnInfo column in columns)
                {
                    // get the value reference
                    pos = column.Index;
                    // A mapped index is used only when the mapping covers this column; otherwise
                    // the column index reads the row directly.
                    obj = columnMapping != null && pos < columnMapping.Length ? FROW[columnMapping[pos]] : FROW[pos];

                    // create the sql for the value
                    if (column.IsBinary && obj is string)
                    {
                        value = (string)obj;
                        needsQuotes = false;
                    }
                    else if (!ValueToSQLLiteral(obj, out needsQuotes, out value, false))
                    {
                        // This is the fallback when no literal conversion applies. Only strings
                        // get quoted; a null obj would throw here.
                        value = obj.ToString();
                        needsQuotes = obj is string;
                    }

                    // add a comma delimiter if we have previous values
                    if (!empty)
                        sql.Append(",");
                    empty = false;

                    // append the sql to the statement
                    if (value == null)
                    {
                        sql.Append("null");
                    }
                    else if (needsQuotes && column.IsUnicode)
                    {
                        // Single quotes are doubled and the N prefix keeps Unicode text intact.
                        // For example, O'Brien becomes N'O''Brien'.
                        sql.AppendFormat("N'{0}'", value.Replace("'", "''"));
                    }
                    else if (needsQuotes)
                    {
                        sql.AppendFormat("'{0}'", value.Replace("'", "''"));
                    }
                    else
                    {
                        sql.Append(value);
                    }
                }

                // close the insert
                sql.Append(");");

                // increment the counter for this block/row
                blockRows++;
                // Rows are sent in blocks of 1000. For example, 2500 rows run as 1000, then 1000,
                // then the remaining 500 after the loop.
                if (blockRows == 1000)
                {
                    // insert a block
                    newImports = TryImport(dbConnection, sql.ToString(), tempSchema, blockRows, ref imported);
                    imported += newImports;
                    // A row-count mismatch only produces a notice. The import continues, and in
                    // batch mode no notice is shown.
                    if (newImports != blockRows)
                    {
                        // this is just a warning/infomation message that doesn't halt the import
                        message = Global.GetString(typeof(SqlServerConnection), "{0}...\\nRows affected: {1} Expected Rows: {2}",
                            columnsSql, newImports, blockRows);
                        if (!Global.BatchMode)
                            ConfirmationForm.Show(Confirmations.ImportErrorContinue, Global.ApplicationTitle, message);
                    }
                    blockRows = 0;
                }
            }

            // do we have stray imports?
            if (blockRows > 0)
            {
                // insert a block
                newImports = TryImport(dbConnection, sql.ToString(), tempSchema, blockRows, ref imported);
                imported += newImports;
                if (newImports != blockRows)
                {
                    // this is just a warning/infomation message that doesn't halt the import
                    message = Global.GetString(typeof(SqlServerConnection), "{0}...\\nRows affected: {1} Expected Rows: {2}",
                        columnsSql, newImports, blockRows);
                    if (!Global.BatchMode)
                        ConfirmationForm.Show(Confirmations.ImportErrorContinue, Global.ApplicationTitle, message);
                }
                blockRows = 0;
            }
        }

        /// <summary>
        /// try import the sql using the block rows
        /// for sql server only, catch the duplicate primary key errors and skip/count
        /// </summary>
        /// <param name="dbConnection">connection</param>
        /// <param name="sql">insert statement</param>
        /// <param name="blockRows">expected row count</param>
        /// <param name="imported">num rows imported</param>
        /// <returns>actual rows imported</returns>
        private int TryImport(IDbConnection dbConnection, string sql, string schema, int blockRows, ref long imported)
        {
            int rows = 0;
            try
            {
                // execute the sql
                var syncObject = SyncObject(dbConnection);
                // Changing the database and executing are done under one lock, so no other user of
                // this connection runs between the switch and the insert.
                lock(syncObject)
                {
                    // The database is switched only when a target is given and differs from the
                    // current one.
                    if (!string.IsNullOrEmpty(schema) && !dbConnection.Database.Equals(schema))
                    {
                        ChangeSchema(dbConnection, schema);
                    }

                    rows = Execute(dbConnection, sql);
                }
            }
            catch (SqlException ex)
            {
                // count the number that failed to import
                int errors = 0;
                // Errors numbered 3621 are not counted; every other error adds one to the failure
                // count.
                foreach (SqlError error in ex.Errors)
                {
                    // 3621 is error message for primary key causing import to stop
                    if (error.Number != 3621)
                        errors ++;
                }

                // remember the number that failed
                int alreadyImported = blockRows - errors;
                imported += alreadyImported;
                throw ex;
            }
            return rows;
        }
        #endregion

        #region Debugging
        /// <summary>
        /// formats the proc result into a nice debug string
        /// </summary>
        /// <param name="trl">the procedure being debugged</param>
        /// <returns>the debug text</returns>
        protected override string GetEditorDebugText(ITrl trl)
        {
            StringBuilder builder = new StringBuilder();

            if (trl != null)
            {
                // get the schema name to parse
                TrlParser parser = new TrlParser(trl);

                // uses the DataAdapter and ReadCode...
                using (ToadDataAdapter adapter = base.Adapter(ConnectionType.Readonly, String.Format("exec sp_helptext N'{0}'", (TrlScheme.ObjectName(trl) ?? string.Empty).Replace("'", "''"))))
                {
                    // internal command with shorter timeout
                    adapter.DbDataAdapter.SelectCommand.CommandTimeout = INTERNAL_COMMAND_TIMEOUT;

                    try
                    {
                        // switch the database option
                        if (parser.Schema != CurrentSchema(adapter.DbDataAdapter.SelectCommand.Connection))
                        {
                            ChangeSchema(adapter.DbDataAdapter.SelectCommand.Connection, parser.Schema);
                        }

                        // concatenate the columns
                        FastTable table = new FastTable();
                        adapter.Fill(table);
                        string row;
                        foreach (FastRow result in table.Rows)
                        {
                            row = result[0].ToString();
                            // A line that is exactly "--" plus a line break gets a trailing space
                            // before it is appended.
                            if (row == "--\r\n")
                                row = "-- \r\n";

                            builder.Append(row);
                        }
                    }
                    catch (Exception ex)
                    {
                        NotificationManager.Exception(this, new InformationException(SystemIcons.Information,
                            Global.GetString(typeof(SqlServerConnection), "Unable to retrieve text for object to use in debug session"), ex));
                    }
                }
            }

            return builder.ToString();
        }
        #endregion

        /// <summary>
        /// returns the TRL for the owner list
        /// </summary>
        /// <param name="database">the database</param>
        /// <returns>the user list or schema list trl</returns>
        public override ITrl GetOwnerList(string database)
        {
            // Version 9 and later list schemas; earlier versions list users.
            if (Version.Major >= 9)
                return SchemaListTrl.GetSchemaListTrl(this, database);
            return UserListTrl.GetUserListTrl(this, database);
        }

        /// <summary>
        /// gets the default owner for this trl
        /// </summary>
        /// <param name="trl">the parent</param>
        /// <returns>the default owner</returns>
        public override string GetDefaultOwner(ITrl trl)
        {
            return Common.Utils.GetDefaultOrFilteredSchemaName(trl);
        }

        public override void EnableAdvancedErrorHandling(IDbConnection connection)
        {
            lock (advancedErrors)
            {
                // Each connection gets its own queue once. Repeated calls only set the flag again.
                if (!advancedErrors.ContainsKey(connection))
                {
                    advancedErrors.Add(connection, new List<Exception>());
                }

                // this does not make the provider verbose by default -- the verbosity level may be changed for specific operations through direct SQL
                SqlConnection sqlCon = (SqlConnection)connection;
                // With this flag on, user errors are raised as info messages instead of
                // exceptions, which allows them to be queued.
                sqlCon.FireInfoMessageEventOnUserErrors = true;
            }
        }

        public override void DisableAdvancedErrorHandling(IDbConnection connection)
        {
            SqlConnection sqlCon;
            lock (advancedErrors)
            {
                sqlCon = (SqlConnection)connection;
                sqlCon.FireInfoMessageEventOnUserErrors = false;

                // Removing the entry drops any exceptions still queued for that connection.
                advancedErrors.Remove(connection);
            }
        }

        public override List<Exception> GetQueuedExceptions(IDbConnection connection, CommandResult result)
        {
            List<Exception> errors;
            lock (advancedErrors)
            {
                if (advancedErrors.TryGetValue(connection, out errors) && errors.Count > 0)
                {
                    // The queue is swapped for an empty one, so each exception is returned only
                    // once.
                    advancedErrors[connection] = new List<Exception>();

                    bool setErrorLine = false;
                    int errorLine = -1;

                    foreach (Exception exception in errors)
                    {
                        DatabaseException dbEx = exception as DatabaseException;
                        // Only DatabaseExceptions with a name get their line adjusted.
                        if (dbEx != null && !string.IsNullOrEmpty(dbEx.Name))
                        {
                            // if we haven't found the error line yet, and we have the information to do so, calculate it
                            if (!setErrorLine)
                            {
                                setErrorLine = true;
                                if (result != null && result.Adapter != null)
                                {
                                    foreach (IParserChunk chunk in Parser.Chunks(result.Adapter.DbDataAdapter.SelectCommand.CommandText))
                                    {
                                        switch (chunk.ChunkType)
                                        {
                                            case ChunkTypes.statement:
                                            case ChunkTypes.blockstatement:
                                            case ChunkTypes.function:
                                            case ChunkTypes.procedure:
                                                // The last statement-like chunk or piece wins. For
                                                // example, if it starts on line 5, the offset is 4
                                                // and a server line of 3 becomes 7.
                                                errorLine = chunk.Line - 1;
                                                break;
                                        }

                                        foreach (IParsable parsable in chunk.Pieces)
                                        {
                                            switch (parsable.ChunkType)
                                            {
                                                case ChunkTypes.statement:
                                                case ChunkTypes.blockstatement:
                                                case ChunkTypes.function:
                                                case ChunkTypes.procedure:
                                                    errorLine = parsable.Line - 1;
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            // update the error line value
                            if (errorLine >= 0)
                                dbEx.ErrorLine += errorLine;
                            else
                                dbEx.ErrorLine = 0;
                        }
                    }

                    return errors;
                }
            }
            // This returns null when the connection has no queue or the queue is empty.
            return null;
        }

        #region Object Type Caching
        /// <summary>
        /// gets type of a given db object based on the arg names.
        /// </summary>
        /// <param name="names">The names</param>
        /// <returns>the type of the object, or string.empty if it is not found</returns>
        public override string GetDbObjectType(params string[] names)
        {
            // A single name, or no name, returns an empty string.
            if (names.Length > 1)
            {
                string schema;
                // The last two names are used. The schema is the third-from-last name, or
                // LastSchema when only two are given. For example, ["db","T","c"] gives schema
                // "db", name1 "T" and name2 "c".
                string name1 = names[names.Length - 2];
                string name2 = names[names.Length - 1];

                if (names.Length <= 2)
                    schema = LastSchema;
                else
                    schema = names[names.Length - 3];

                TrlParser parser = TrlHelper.GetParser(this, schema);
                parser.Type = "ObjectTypeTrl";

                ObjectTypeTrl trl = new ObjectTypeTrl(parser.Trl, this, schema, name1, name2);
                // since we are invalidating the cache on every new view request, our loaded
                // cached values will never get returned to the views, so here the captured
                // sysobjects type value will only ever exist here, which forces requeries
                // when objects are selected and the properties view is active
                trl.InvalidateCache();

                string localized = Common.Utils.GetObjectTypeLocalizedName(trl.Type);

                try
                {
                    // If the localized name does not parse as a ToadObjectType, the result is an
                    // empty string.
                    return Enum.Parse(typeof(ToadObjectType), localized, true).ToString();
                }
                catch { }
            }
            return string.Empty;
        }

        public override ToadObjectType GetToadObjectType(string trlType)
        {
            return Common.Utils.TrlTypeNameToToadObjectType(trlType);
        }
        #endregion

        #region Error messages
        public override string EnhanceDbErrorMessage(Exception exception, out string link)
        {
            string message = base.EnhanceDbErrorMessage(exception, out link);
            if (!string.IsNullOrEmpty(message))
            {
                // The message is prefixed with a link marker only when the base method returned
                // text.
                message = string.Format("<link> - {0}", message);
                link = "http://www.microsoft.com/technet/support/ee/ee_basic.aspx";
            }
            return message;
        }
        #endregion

        public override bool CanChangePassword
        {
            get
            {
                DatabaseVersion version = DatabaseVersion();
                // Changing the password is allowed only on server version 9 or later.
                return version.Major >= 9;
            }
        }

        private SqlServerExplain ExplainProvider
        {
            get
            {
                // The explain provider is created on first use and registered as a service, so
                // later calls return the same instance.
                var provider = (SqlServerExplain)GetService<BaseExplainPlan>(false);
                if (provider == null)
                {
                    AddService<BaseExplainPlan>(new SqlServerExplain(), false);
                    provider = (SqlServerExplain)GetService<BaseExplainPlan>(false);
                }

                return provider;
            }
        }
    }
}
