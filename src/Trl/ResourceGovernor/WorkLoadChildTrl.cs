namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
	using System;
	using System.Text;

	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.Query;
	using Quest.Toad.Util;

	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Utils;

	/// <summary>
	/// The Workload Group is a new object type which Resource Governor uses. Workload Groups are containers for 
	/// sessions with similar characteristics, allowing for aggregate monitoring and also defining policies for 
	/// the group of sessions
	/// </summary>
	public sealed class WorkLoadChildTrl : BaseSqlTrl, ITrlDrop, ITrlSource
	{
		/// <summary>
		/// The name of the workload
		/// </summary>
		private string workloadName = string.Empty;

		/// <summary>
		/// Emitted unquoted after USING by GetScript only after EncloseInSquareBrackets, so set the
		/// raw pool name here.
		/// </summary>
		public string PoolName 
		{
			get { return poolName; }
			set { poolName = value; }
		}

		public string WorkloadName 
		{
			get { return workloadName; }
			set { workloadName = value; }
		}

		/// <summary>
		/// Written verbatim into the script with no quoting, so it must already be a keyword the
		/// server accepts.
		/// </summary>
		public string Importance 
		{
			get { return importance; }
			set { importance = value; }
		}

		public int Request_max_memory_grant_percent 
		{
			get { return request_max_memory_grant_percent; }
			set { request_max_memory_grant_percent = value; }
		}

		public int Request_max_cpu_time_sec 
		{
			get { return request_max_cpu_time_sec; }
			set { request_max_cpu_time_sec = value; }
		}

		public int Request_memory_grant_timeout_sec 
		{
			get { return request_memory_grant_timeout_sec; }
			set { request_memory_grant_timeout_sec = value; }
		}

		public int Max_dop 
		{
			get { return max_dop; }
			set { max_dop = value; }
		}

		public int Group_max_requests 
		{
			get { return group_max_requests; }
			set { group_max_requests = value; }
		}

		#region Private Variables
		/// <summary>
		/// This specifies the relative importance of this workload group at runtime
		/// </summary>
		private string importance = "Medium";
		/// <summary>
		/// The name of the resource pool that the workload belongs to
		/// </summary>
		private string poolName = string.Empty;
		
		/// <summary>
		/// This specifies the maximum percentage of resource pool memory 
		/// that a single request can use for queries and index creation operations.
		/// </summary>
		private int request_max_memory_grant_percent;
		/// <summary>
		/// This specifies the maximum CPU time that a single request can use before Resource Governor returns a warning.
		/// </summary>
		private int request_max_cpu_time_sec;
		/// <summary>
		/// This specifies the time-out for a query that requires large memory grant.
		/// </summary>
		private int request_memory_grant_timeout_sec;
		/// <summary>
		/// This specifies the maximum degree of parallelism (DOP) for parallel queries that execute under Resource Governor control.
		/// </summary>
		private int max_dop;
		/// <summary>
		///  This specifies the maximum number of simultaneous requests that are allowed to execute in the workload group.
		/// </summary>
		private int group_max_requests;
		#endregion Private Variables

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">Trl</param>
		/// <param name="conn">Connection</param>
		public WorkLoadChildTrl(string trl, IConnection conn) : base(trl, conn)
		{
			// Nothing to do here
		}

		/// <summary>A workload group belongs to the server, as its pool does: the schema part of its location is the pool.</summary>
		public override bool InSchema
		{
			get { return false; }
		}

		/// <summary>
		/// Generate the SQL for dropping this RG workload
		/// </summary>
		/// <param name="options">Drop options</param>
		/// <returns>Drop sql</returns>
		string ITrlDrop.GetDropSql(object options)
		{
			StringBuilder tmpBuilder = new StringBuilder();
			// Closing brackets are doubled so a name containing "]" stays inside the quoted
			// identifier; a null name gives "[]".
			tmpBuilder.AppendFormat("DROP WORKLOAD GROUP [{0}]", (this.WorkloadName ?? string.Empty).Replace("]", "]]"));
			tmpBuilder.AppendLine();
			// The batch separator ends the statement so further drop scripts can follow in the
			// same run.
			tmpBuilder.AppendLine(SqlServerSettings.Instance.BatchSeparator);

			return tmpBuilder.ToString();
		}

		/// <summary>
		/// Generate the SQL for dropping this RG workload
		/// </summary>
		/// <param name="scriptOptions">Script options</param>
		/// <returns>Drop sql</returns>
		public string GetDropSql(ScriptOptions scriptOptions)
		{
			StringBuilder tmpBuilder = new StringBuilder();
			// This variant wraps the drop in an existence check and adds no batch separator,
			// unlike the ITrlDrop version.
			string ifClause = Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(this);
			tmpBuilder.Append("IF EXISTS " + ifClause);
			tmpBuilder.AppendLine();
			tmpBuilder.Append("BEGIN");
			tmpBuilder.AppendLine();
			tmpBuilder.AppendFormat("DROP WORKLOAD GROUP [{0}]", (this.WorkloadName ?? string.Empty).Replace("]", "]]"));
			tmpBuilder.AppendLine();
			tmpBuilder.Append("END");

			return tmpBuilder.ToString();
		}

		/// <summary>
		/// No extra trls are needed to drop a RG workload.
		/// </summary>
		/// <param name="options">Drop options</param>
		/// <returns>null in this case</returns>
		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}

		/// <summary>
		/// Get source for Rg workload with default options.
		/// </summary>
		public string Source
		{
			get
			{
				ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForSource(this);

				return this.GetScript(scriptOptions);
			}
		}

		/// <summary>
		/// Get source for recreating the Rg workload.
		/// </summary>
		public string RecreateSource
		{
			get { return this.GetScript(ScriptOptions.ScriptOptionsForRecreateSource); }
		}

		/// <summary>
		/// Generates the create script based on the provided script options.
		/// </summary>
		/// <param name="scriptOptions">Script options</param>
		/// <returns>Create script</returns>
		internal string GetScript(ScriptOptions scriptOptions)
		{
			StringBuilder tmpBuilder = new StringBuilder();
			// The IF NOT EXISTS/BEGIN opened here must be closed by the matching END at the bottom,
			// under the same flag.
			if (scriptOptions.CheckForExistenceEnabled)
			{
				string ifClause = Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(this);
				tmpBuilder.Append("IF NOT EXISTS " + ifClause);
				tmpBuilder.AppendLine();
				tmpBuilder.Append("BEGIN");
				tmpBuilder.AppendLine();
			}
			
			tmpBuilder.AppendFormat("CREATE WORKLOAD GROUP {0} WITH ", DoeUtils.EncloseInSquareBrackets(this.WorkloadName));
			tmpBuilder.AppendLine();
			tmpBuilder.Append("( ");
			// Every option except the last ends with a comma; max_dop must stay last or the option
			// list becomes invalid.
			tmpBuilder.AppendLine().AppendFormat("group_max_requests = {0},", this.Group_max_requests);
			tmpBuilder.AppendLine().AppendFormat("importance = {0},", this.Importance);
			tmpBuilder.AppendLine().AppendFormat("request_max_cpu_time_sec = {0},", this.Request_max_cpu_time_sec);
			tmpBuilder.AppendLine().AppendFormat("request_max_memory_grant_percent = {0},", this.Request_max_memory_grant_percent);
			tmpBuilder.AppendLine().AppendFormat("request_memory_grant_timeout_sec = {0},", this.Request_memory_grant_timeout_sec);
			// Integer settings are written as their current values, so an unset field scripts as
			// 0.
			tmpBuilder.AppendLine().AppendFormat("max_dop = {0}", this.Max_dop);
			tmpBuilder.AppendLine();
			tmpBuilder.AppendLine(") ");
			tmpBuilder.AppendFormat("USING {0}", DoeUtils.EncloseInSquareBrackets(this.PoolName));

			// close the begin statement we used above
			if (scriptOptions.CheckForExistenceEnabled)
			{
				tmpBuilder.AppendLine();
				tmpBuilder.Append("END");
			}

			return tmpBuilder.ToString();
		}
	}
}
