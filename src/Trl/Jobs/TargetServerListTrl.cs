/*
 * Lists the target servers on which a job can be created, keyed by server id. Each query adapter
 * is hooked so that advanced error handling is switched on for its select connection before
 * execution and off afterwards. If the query finishes with no columns, the handler adds server_id
 * and server_name so GetTargetServers can still read an empty table. Init adds the SqlServer 8.0
 * query.
 */
using System;
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    // This class returns a collection of servers where we can create MS Job

    internal sealed class TargetServerListTrl : SqlTrl
    {
        public TargetServerListTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            this.Sql = sqlStatement;
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly)
        {
            ToadDataAdapter adapter = base.CreateAdapter(connection, filterInfo, countOnly);
            // Both handlers are attached to every adapter this locator creates, including
            // count-only ones.
            adapter.BeforeExecutionSetup += new EventHandler(adapter_BeforeExecutionSetup);
            adapter.AfterExecutionSetup += new EventHandler(adapter_AfterExecutionSetup);
            return adapter;
        }

        void adapter_AfterExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;
            // Undoes the before-execution setting on the same select connection.
            adapter.Connection.DisableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        void adapter_BeforeExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;
            adapter.Connection.EnableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            var table = base.FastTable;
            // A result with no columns gets the two expected columns, so reading by column name
            // does not hit a missing column.
            if (table.Columns.Count <= 0)
            {
                table.BeginLoadData();
                FastColumn[] columns = new FastColumn[]  {
				    new FastColumn("server_id",  typeof(System.Int32)),
				    new FastColumn("server_name", typeof(System.Data.SqlTypes.SqlString))
			    };
                table.Columns.AddRange(columns);
                table.EndLoadData();
            }
        }

        public static void Init()
        {
            sqlStatement.Add(Query.Jobs.TargetServersList, "SqlServer", "8.0");
        }


        /// <summary>
        /// A static field initializer runs before any static member is used, so Init can add to
        /// this statement even though it is declared below Init.
        /// </summary>
        static private Sql sqlStatement = new Sql(typeof(TargetServerListTrl), "TargetServerListTrl", "Load available target servers list.");

        /// <summary>
        /// If operation returned no data, returns an empty dictionary
        /// </summary>
        /// <returns></returns>
        internal Dictionary<int, string> GetTargetServers()
        {
            // Capacity is set to the row count; with no rows the dictionary is simply empty.
            var res = new Dictionary<int, string>(FastTable.Rows.Count);
            foreach (FastRow row in FastTable)
            {
                // Dictionary.Add throws on a repeated server_id, so the query results must have
                // unique ids.
                res.Add(DoeUtils.ReadSqlInt32Field(row, "server_id"), DoeUtils.ReadSqlStringField(row, "server_name"));
            }
            return res;
        }

        public static TargetServerListTrl GetTargetServerListTrl(Toad.Db.IConnection con)
        {
            var f = new TrlParser(con.TypeTrl);
            f.Type = "TARGETSERVERS";
            return new TargetServerListTrl(f.Trl, con);
        }
    }
}
