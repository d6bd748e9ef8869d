using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using System;
using System.Collections.Generic;
using System.Text;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    //##########################################################################################
    // tabular data for tables and views
    //##########################################################################################
    public sealed class TableDataTrl : DataTabShowTrl, IUpdatableColumnsSql
    {
        /// <summary>
        /// The database name is captured at construction so that Azure connections can be switched
        /// back to it before each execution.
        /// </summary>
        string designatedSchema;

        public TableDataTrl(string trl, IConnection conn)
            : base(trl, conn, "Toad.chm", "Database_Browser\\Data.htm")
        {
            designatedSchema = Parser.Schema;
            ShowCallback = new ShowTrlCallback(Quest.Toad.SqlServer.Norlera.SSTableDataViewControl.CreateSSTableDataViewControl);
        }

        /// <summary>
        /// Builds the adapter for the data tab. A user filter runs its own SQL; otherwise a stored
        /// per-server statement is picked for counting, a TOP-limited read, or a full read.
        /// </summary>
        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            Sql sql = null;
            object[] parameters = null;
            
            // have custom filter
            DataFilterInfo fi = filterInfo as DataFilterInfo;
            // The as-cast already yields null for a null filterInfo, so the second null check adds
            // nothing beyond what fi covers.
            if (fi != null && filterInfo != null && !filterInfo.Unfiltered)
            {
                // from here -> http://support.dundas.com/CompanyKnowledgebase/ArticleDetail.aspx?id=9861&mid=Portlet201215
                // Dundas chart doesn't support the BigInt and it will be also inefficient for 
                // this datatype download table all data and calculate the row count.
                // Approach used in this function is similar for SQL and standard ODBC data sources.
                // For SQL we are adding dynamic sql part to the query:
                // ",COUNT(*) OVER() AS [cntTotal]" - to not use inline query with cached results

                // If user filter the Data Tab we should generate the sql differently
                // We can have two cases, when user do just executes custom sql, when filter contain columns names that 
                // are not part of the columns dialog. In this case we can't just use the user query, we should 
                // add at end of the select statement the additional columns we need, but we need also to 
                // search for the position of where/orderby/groupby
                string Sql = fi.Sql;
                if (countOnly)
                {
                    // Create query with dynamic Count(*) but only if filter doesn't have the custom sql
                    if (fi.CustomSql)
                    {
                        // Custom SQL is wrapped whole in the row-count query instead of being
                        // rewritten, since its column list cannot be relied on.
                        Sql = String.Format(CommonSql.QueryRowCount.String(Connection), fi.Sql);
                    }
                    else
                    {
                        Sql = PrepareCountAndExtraColumns(Sql, true);
                    }
                }
                ToadDataAdapter adapter = (ToadDataAdapter)Connection.Adapter(
                    connection, 
                    Sql);
                // Sql Server exec sp for column names, use none !
                // This function can't be usized for Hive for this reason I leaved is in the database Connection
                adapter.OriginalSql = null;
                adapter.SpoolResults = true;
                adapter.BeforeExecutionSetup += new EventHandler(BeforeExecutionSetup_EventHandler);
                adapter.UpdatableColumnsSql = this;
                return adapter;
            }
            // standard filter
            if (countOnly)
            {
                sql = CommonSql.TableRowCount;
                // SQL Server statements are three-part and take the database (Parser.Schema)
                // first; Azure statements are two-part, schema then object, and match the patterns
                // in Init.
                if (this.Connection.Type == "SqlServer")
                {
                    parameters = new object[] { Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                }
                else
                {
                    parameters = new object[] { Parser.Extra[1], Parser.DatabaseObject };
                }
            }
            else
                if (ReadRows >= 0)
                {
                    sql = CommonSql.SelectTableDataLimited;
                    if (this.Connection.Type == "SqlServer")
                    {
                        // ReadRows goes in as text because the pattern places it with Unquote, so
                        // it lands bare after TOP instead of quoted.
                        parameters = new object[] { ReadRows.ToString(), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                    }
                    else
                    {
                        parameters = new object[] { ReadRows.ToString(), Parser.Extra[1], Parser.DatabaseObject };
                    }
                }
                else
                {
                    sql = CommonSql.SelectTableData;
                    if (this.Connection.Type == "SqlServer")
                    {
                        parameters = new object[] { Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                    }
                    else
                    {
                        parameters = new object[] { Parser.Extra[1], Parser.DatabaseObject };
                    }
                }
            // Legacy handling of Connection.Adapter
            ToadDataAdapter a = ((Connection)Connection).Adapter(connection, sql.String(Connection), parameters);
            a.OriginalSql = null;
            a.SpoolResults = true;
            a.BeforeExecutionSetup += new EventHandler(this.BeforeExecutionSetup_EventHandler);
            a.UpdatableColumnsSql = this;
            return a;
        }

        #region IUpdatableColumnsSql Members

        /// <summary>
        /// Gets Sql which produces resultset containing only updatable columns that can be used 
        /// during the data uploading to the DB. 
        /// </summary>
        public string GetOnlyUpdatableColumnsSql(List<string> additionalColumnsForExclude)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // TOP 0 returns only the column shape of the updatable columns, with no rows, for use
            // during upload.
            sqlBuilder.Append("SELECT TOP 0 ");

            // append names of updatable columns
            int updatableColsCount = 0;
            TableColumnTrl columnsTrl = TableColumnTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            foreach (ColumnTrl columnTrl in columnsTrl.GetTrls())
            {
                if (IsUpdatableColumn(columnTrl, additionalColumnsForExclude))
                {
                    updatableColsCount++;
                    if (updatableColsCount > 1)
                    {
                        sqlBuilder.Append(", ");
                    }
                    sqlBuilder.AppendFormat("[{0}]", columnTrl.ColumnName.Replace("]", "]]"));
                }
            }
            // With no updatable columns an empty-string literal stands in, so the SELECT list is
            // never empty and the statement stays valid.
            if (updatableColsCount == 0)
            {
                sqlBuilder.Append(" ''");
            }
			// Azure names are two-part because a query cannot cross databases there; the
			// connection is pointed at the right database beforehand instead.
			if (Common.Utils.IsAzure(Connection))
			{
				sqlBuilder.AppendFormat(" FROM [{0}].[{1}]",
										Parser.Extra[1].Replace("]", "]]"),
										Parser.DatabaseObject.Replace("]", "]]"));
			}
			else
			{
				sqlBuilder.AppendFormat(" FROM [{0}].[{1}].[{2}]",
										Parser.Schema.Replace("]", "]]"),
										Parser.Extra[1].Replace("]", "]]"),
										Parser.DatabaseObject.Replace("]", "]]"));
			}

            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Gets the list of readonly (not updatable) columns. 
        /// </summary>
        /// <returns>List of readonly columns</returns>
        public List<string> GetReadonlyColumns(List<string> additionalColumnsForExclude)
        {
            List<string> readOnlyColumnsList = new List<string>();
            TableColumnTrl columnsTrl = TableColumnTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            foreach (ColumnTrl columnTrl in columnsTrl.GetTrls())
            {
                if (!IsUpdatableColumn(columnTrl, additionalColumnsForExclude))
                {
                    readOnlyColumnsList.Add(columnTrl.ColumnName);
                }
            }
            return readOnlyColumnsList;
        }

        /// <summary>
        /// Identifies whether the provided column is updatable. 
        /// </summary>
        private static bool IsUpdatableColumn(ColumnTrl columnTrl, List<string> additionalColumnsForExclude)
        {
            // A column is updatable only if it has no formula, is not a timestamp (compared
            // case-insensitively), and is not in the caller's exclusion list. A null exclusion
            // list excludes nothing.
            return (String.IsNullOrEmpty(columnTrl.Formula) &&
                    (String.Compare(columnTrl.Datatype, "timestamp", true) != 0) &&
                    ((additionalColumnsForExclude == null) || !additionalColumnsForExclude.Contains(columnTrl.ColumnName)));
        }

        #endregion
        
        // During table updating of importing data (for Azure), we need to switch the connection to Database with data
        private void BeforeExecutionSetup_EventHandler(object sender, EventArgs e)
        {
            // Only Azure connections are switched here, since their statements carry no database
            // part; the switch is skipped when the command's connection is already on the captured
            // database.
            if (this.Connection.Type == "SqlAzure")
            {
                System.Data.IDbConnection dbConnection = ((ToadDataAdapter)sender).DbDataAdapter.SelectCommand.Connection;
                if (!dbConnection.Database.Equals(designatedSchema))
                {
                    this.Connection.ChangeSchema(dbConnection, designatedSchema);
                }
            }
        }

        #region INITIALIZATION

        public static void Init()
        {
            // The trailing arguments are the server type and the minimum version each statement
            // applies to.
            CommonSql.TruncateTable.Add("TRUNCATE TABLE {0}", "SqlServer", "8.0");
            CommonSql.TruncateTable.Add("TRUNCATE TABLE {0}", "SqlAzure", "10.25");

            CommonSql.SelectTableData.Add("SELECT * FROM {{Quote(?)}}.{{Quote(?)}}.{{Quote(?)}}", "SqlServer", "8.0");
            CommonSql.SelectTableData.Add("SELECT * FROM {{Quote(?)}}.{{Quote(?)}}", "SqlAzure", "10.25");

            CommonSql.SelectTableDataLimited.Add("SELECT TOP {{Unquote(?)}} * FROM {{Quote(?)}}.{{Quote(?)}}.{{Quote(?)}}", "SqlServer", "8.0");
            CommonSql.SelectTableDataLimited.Add("SELECT TOP {{Unquote(?)}} * FROM {{Quote(?)}}.{{Quote(?)}}", "SqlAzure", "10.25");

            CommonSql.TableRowCount.Add("SELECT COUNT(*) FROM {{Quote(?)}}.{{Quote(?)}}.{{Quote(?)}}", "SqlServer", "8.0");
            CommonSql.TableRowCount.Add("SELECT COUNT(*) FROM {{Quote(?)}}.{{Quote(?)}}", "SqlAzure", "10.25");
        }

        public static string GetTrlLocation(IConnection connection, string databaseName, string schemaName, string tableName)
        {
            string trl = TableTrl.GetTableTrlLocation(connection, databaseName, schemaName, tableName);
            // A data node's location is its table's location with "/DATA" appended.
            return trl + "/DATA";
        }

        public static TableDataTrl GetTrl(IConnection connection, string databaseName, string schemaName, string tableName)
        {
            string trlLocation = GetTrlLocation(connection, databaseName, schemaName, tableName);
            TableDataTrl result = new TableDataTrl(trlLocation, connection);

            return result;
        }
        #endregion
    }
}
