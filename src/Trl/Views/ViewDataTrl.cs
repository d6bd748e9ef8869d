/*
 * Builds the adapter that fetches a view's rows or its row count, choosing the query from the
 * filter state, the count flag and the row limit. A filter's own SQL is used as given, while the
 * other cases use shared row-count or select queries bound with the parsed object's names, with
 * the schema placed first for SqlServer connections. Every adapter gets a pre-execution handler
 * that, on SqlAzure, moves its connection to the schema captured at construction.
 */
using System;
using System.Data;
using Quest.Toad.Filter;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Views
{
    /// <summary>
    /// Select top n * FROM x works for SqlServer and MySql.
    /// </summary>
    public sealed class ViewDataTrl : DataTabShowTrl
    {
        #region Private Variables
        private string designatedSchema;
        #endregion Private Variables

        #region Constructor(s)

        public ViewDataTrl(string trl, IConnection conn)
            : base(trl, conn,"Toad.chm", @"Database_Browser\Data.htm")
        {
            // The schema is captured once here so the pre-execution handler can compare every
            // later adapter's database against it.
            designatedSchema = Parser.Schema;
        }
        #endregion Constructor(s)

        #region Protected and Private Functions
        /// <summary>
        /// Creates the ToadDataAdapter to be used to fetch the
        /// data.
        /// </summary>
        /// <param name="filterInfo">FilterInfo</param>
        /// <param name="countOnly">Only the row count is needed</param>
        /// <returns>ToadDataAdapter</returns>
        protected override ToadDataAdapter CreateAdapter( System.Data.IDbConnection connection,
                                                          Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly )
        {
            Quest.Toad.Db.Sql sqlQuery;
            object[] bindVariables;
            DataFilterInfo dfi = filterInfo as DataFilterInfo;
            // The filter's SQL is used only when the filter is a DataFilterInfo not marked
            // unfiltered; any other filter falls through to the standard queries below.
            if (dfi != null && filterInfo != null && filterInfo.Unfiltered == false)
            {
                string sql = dfi.Sql;
                if (countOnly)
                {
                    // Custom SQL is placed whole into the row-count query's format string, so the
                    // count runs over the user's query; non-custom SQL goes to
                    // PrepareCountAndExtraColumns instead.
                    if (dfi.CustomSql)
                        sql = String.Format(CommonSql.QueryRowCount.String(Connection), dfi.Sql);
                    else
                        sql = PrepareCountAndExtraColumns(sql, true);
                }
                ToadDataAdapter adapter = (ToadDataAdapter)Connection.Adapter(connection, sql, new object[0]);
                adapter.OriginalSql = null;
                adapter.SpoolResults = true;
                adapter.BeforeExecutionSetup += new System.EventHandler(this.BeforeExecutionSetup_EventHandler);
                return adapter;
            }
            else if (countOnly)
            {
                sqlQuery = CommonSql.TableRowCount;
                // SqlServer queries take the schema as an extra leading bind value, so a SqlServer
                // count binds three values and the other connection types bind two.
                if (Connection.Type == "SqlServer")
                    bindVariables = new object[] { Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                else
                    bindVariables = new object[] { Parser.Extra[1], Parser.DatabaseObject };
            }
            else if (ReadRows >= 0)
            {
                sqlQuery = CommonSql.SelectTableDataLimited;
                if (Connection.Type == "SqlServer")
                    bindVariables = new object[] { ReadRows.ToString(), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                else
                    bindVariables = new object[] { ReadRows.ToString(), Parser.Extra[1], Parser.DatabaseObject };
            }
            else
            {
                sqlQuery = CommonSql.SelectTableData;
                if (Connection.Type == "SqlServer")
                    bindVariables = new object[] { Parser.Schema, Parser.Extra[1], Parser.DatabaseObject };
                else
                    bindVariables = new object[] { Parser.Extra[1], Parser.DatabaseObject };
            }

            ToadDataAdapter adapter2 = ((Connection)Connection).Adapter(connection,
                sqlQuery.String(Connection),
                bindVariables);
            adapter2.OriginalSql = null;
            adapter2.SpoolResults = true;
            adapter2.BeforeExecutionSetup += new System.EventHandler(this.BeforeExecutionSetup_EventHandler);
            return adapter2;
        }

        #region Event Handler(s)
        private void BeforeExecutionSetup_EventHandler(object sender, System.EventArgs e)
        {
            // On SqlAzure the adapter's own command connection is switched to the designated
            // schema just before execution, and only when its current database name differs.
            if (Connection.Type == "SqlAzure")
            {
                System.Data.IDbConnection cnn = ((ToadDataAdapter)(sender)).DbDataAdapter.SelectCommand.Connection;
                if (!cnn.Database.Equals(designatedSchema))
                    Connection.ChangeSchema(cnn, designatedSchema);
            }
        }
        #endregion Event Handler(s)

        #endregion Protected and Private Functions
    }
}
