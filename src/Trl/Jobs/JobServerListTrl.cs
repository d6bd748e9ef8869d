/*
 * Loads the target servers of one job, passing the job ID as the @JobID parameter. Each adapter it
 * creates enables advanced error handling on the select connection before execution and disables
 * it afterwards. After a query, the table is given ServerID and Name columns if it came back
 * without any, so GetJobServers can read it as a map from server ID to name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
    internal sealed class JobServerListTrl : SqlTrl
    {
		#region "Protected extended methods"

		protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
		{
			ToadDataAdapter adapter = base.CreateAdapter(connection, filterInfo, countOnly);
			adapter.BeforeExecutionSetup += adapter_BeforeExecutionSetup;
			adapter.AfterExecutionSetup += adapter_AfterExecutionSetup;
			return adapter;
		}

		void adapter_AfterExecutionSetup(object sender, EventArgs e)
		{
			ToadDataAdapter ta = (ToadDataAdapter)sender;
			ta.Connection.DisableAdvancedErrorHandling(ta.DbDataAdapter.SelectCommand.Connection);
		}

		void adapter_BeforeExecutionSetup(object sender, EventArgs e)
		{
			ToadDataAdapter ta = (ToadDataAdapter)sender;
			ta.Connection.EnableAdvancedErrorHandling(ta.DbDataAdapter.SelectCommand.Connection);
		}

		#endregion

		#region "Private methods"

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			// Columns are added only when the result has none, which keeps an empty load readable
			// by GetJobServers.
			if (ft.Columns.Count <= 0)
			{
				ft.BeginLoadData();
				ft.Columns.AddRange(new[] {
					new FastColumn("ServerID", typeof(int)),
					new FastColumn("Name", typeof(System.Data.SqlTypes.SqlString))
				});
				ft.EndLoadData();
			}
		}

		#endregion

		#region "Contructor"

		public JobServerListTrl(string uri, IConnection conn, Guid jobID)
            : base(uri, conn)
        {
            Sql = sqlStatement;
			Parameters = new object[] { new SqlParameter("@JobID", jobID) };

			QueryDone += QueryDone_EventHandler;
        }

		#endregion

		public static void Init()
		{
			// Adds the job servers query for server version 8.0 to the statement created by the
			// static field initializer.
			sqlStatement.Add(Toad.SqlServer.Query.Jobs.JobServersList, "SqlServer", "8.0");
		}

		#region "Public methods"

		internal Dictionary<int, string> GetJobServers()
		{
			// Dictionary.Add throws if two rows carry the same ServerID.
			Dictionary<int, string> jobServers = new Dictionary<int, string>(FastTable.Rows.Count);

			foreach (FastRow row in FastTable)
			{
				jobServers.Add(
					DoeUtils.ReadSqlInt32Field(row, "ServerID"), 
					DoeUtils.ReadSqlStringField(row, "Name"));
			}
			
			return jobServers;
		}

		#endregion

		public static JobServerListTrl GetJobServerListTrl(IConnection con, Guid jobID)
        {
            // The location holds only the JOBSERVERS type; the job ID is not part of it and
            // reaches the query only through the constructor's @JobID parameter.
            String uri = new TrlParser(con.TypeTrl)
            {
                Type = "JOBSERVERS"
            }.Trl;

            return new JobServerListTrl(uri, con, jobID);
        }

        #region [Static section]
        //Statements are not read-only, because they should be on constructor
        private static Sql sqlStatement = new Sql(typeof(JobServerListTrl), "JobServerListTrl", "Load job target servers list.");
        #endregion
    }
}
