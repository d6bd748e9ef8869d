/*
 * Serves as a base class for query nodes. On Azure connections it switches the connection to a
 * chosen database before each query runs, and it hands completed queries that have columns to
 * OnQueryDone. The constructor picks the database to use. CreateAdapter hooks the adapter's
 * pre-execution event for Azure. The handler tries the switch, and if it fails it adopts the
 * connection's current database for later queries on this instance.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using System.Data;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl
{
    /// <summary>
    /// this SqlTrl switches an Azure connection to its designated database ("master" by default)
    /// before each query is executed.
    /// </summary>
    public class SSSqlTrl : SqlTrl
    {
        private string designatedSchema = "master";
        public SSSqlTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // For Azure connections, any locator other than SERVER or LANGUAGE uses its schema
            // when that is non-empty. Otherwise, and on every non-Azure connection, the database
            // stays master.
            if (conn.Type == "SqlAzure" && this.Parser.Type != "SERVER" && this.Parser.Type != "LANGUAGE")
            {
                designatedSchema = !string.IsNullOrEmpty(this.Parser.Schema) ? this.Parser.Schema : designatedSchema;
            }

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        protected override ToadDataAdapter CreateAdapter(IDbConnection dBConn, FilterInfo filterInfo, bool countOnly)
        {
            ToadDataAdapter toadDataAdapter = base.CreateAdapter(dBConn, filterInfo, countOnly);

            if (this.Connection.Type == "SqlAzure")
            {
                toadDataAdapter.BeforeExecutionSetup += new EventHandler(BeforeExecutionSetup_EventHandler);
            }

            return toadDataAdapter;
        }

        private void BeforeExecutionSetup_EventHandler(object sender, EventArgs e)
        {
            if (this.Connection.Type == "SqlAzure")
            {
                IDbConnection dBConn = ((ToadDataAdapter)sender).DbDataAdapter.SelectCommand.Connection;

                // When the switch fails, the database the connection is already on becomes the
                // target for every later query on this instance.
                if (!((SqlServerConnection)this.Connection).TryChangeConnectionSchema(dBConn, designatedSchema))
                {
                    designatedSchema = dBConn.Database;
                }
            }
        }

        /// <summary>
        /// This does nothing by default; subclasses override it to post-process a result table with
        /// at least one column.
        /// </summary>
        protected virtual void OnQueryDone(object sender, Quest.FastData.FastTable fastTable)
        {

        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable ft = this.FastTable;
            // int.MinValue stands for a missing table or column collection. Both that and a zero
            // column count, for example a table with 0 columns giving n = 0, skip OnQueryDone.
            int n = ft != null && ft.Columns != null ? ft.Columns.Count : int.MinValue;
            if (n <= 0)
            {
                return;
            }

            OnQueryDone(sender, ft);
        }
    }
}
