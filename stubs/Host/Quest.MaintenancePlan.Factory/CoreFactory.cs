// Stand-in for the maker's maintenance plan library: reads, runs and removes a server's maintenance plans through msdb.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Quest.MaintenancePlan.Interfaces;
using Quest.MaintenancePlan.Interfaces.Delegates;
using Quest.MaintenancePlan.Interfaces.Edit;
using Quest.MaintenancePlan.Interfaces.Enumerations;

namespace Quest.MaintenancePlan.Factory
{
	/// <summary>
	/// CoreFactory builds a connection string for msdb, using either Windows or SQL login, and
	/// hands it to MPServer. MPServer opens a new connection for every call: it lists plans from
	/// sysmaintplan_plans, reads subplan names and run history, deletes plans through
	/// sp_maintplan_delete_plan, and starts each subplan's agent job with sp_start_job. PlanEdit
	/// keeps the edited name and description beside saved copies, which IsChanged compares. Only a
	/// plan from LoadPlan can Save, which rewrites its row in sysssispackages; plans from
	/// CreatePlan or CreateLike throw on Save. PlanRun starts the jobs on a thread-pool thread and
	/// raises NotifyWorkComplete on that thread, with the started count or the exception. History
	/// comes newest first, and a null plan gives the history of all plans.
	/// </summary>
	public static class CoreFactory
	{
		/// <summary>The maintenance plans of a server, reached with Windows or SQL Server authentication.</summary>
		public static IMPServer GetMPServer(string serverName, bool windowsAuthentication, string userName, string password)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = serverName;
			builder.InitialCatalog = "msdb";
			if (windowsAuthentication)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = userName ?? string.Empty;
				builder.Password = password ?? string.Empty;
			}
			return new MPServer(builder.ConnectionString);
		}
	}

	internal sealed class PlanInfo : IPlan
	{
		public Guid ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Owner { get; set; }
		public DateTime CreateDate { get; set; }
	}

	internal sealed class HistoryItem : IHistoryItem
	{
		public string ServerName { get; set; }
		public string PlanName { get; set; }
		public string SubplanName { get; set; }
		public TimeSpan Duration { get { return FinishTime >= StartTime ? FinishTime - StartTime : TimeSpan.Zero; } }
		public DateTime StartTime { get; set; }
		public DateTime FinishTime { get; set; }
		public RunResult Result { get; set; }
		public int ErrorNumber { get; set; }
		public string ErrorMessage { get; set; }
	}

	/// <summary>A plan being edited. A plan read from the server saves its name and description back.</summary>
	internal sealed class PlanEdit : IPlanEdit2005
	{
		private readonly MPServer _server;
		private readonly bool _stored;
		private readonly string[] _subplanNames;
		private string _name;
		private string _description;
		private string _savedName;
		private string _savedDescription;

		public PlanEdit(MPServer server, Guid id, string name, string description, string[] subplanNames, bool stored)
		{
			_server = server;
			ID = id;
			_name = _savedName = name ?? string.Empty;
			_description = _savedDescription = description ?? string.Empty;
			_subplanNames = subplanNames ?? new string[0];
			_stored = stored;
		}

		public Guid ID { get; private set; }

		public string Name
		{
			get { return _name; }
			set { _name = value ?? string.Empty; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value ?? string.Empty; }
		}

		public string[] SubplanNames
		{
			get { return (string[])_subplanNames.Clone(); }
		}

		public bool IsChanged()
		{
			return !_stored || _name != _savedName || _description != _savedDescription;
		}

		public void Save()
		{
			if (string.IsNullOrEmpty(_name.Trim()))
				throw new MaintenancePlanException("The maintenance plan name is empty.");
			if (!_stored)
				throw new MaintenancePlanException("The plan has no package on the server yet; building one needs the plan designer components.");
			_server.SavePlan(ID, _name, _description);
			_savedName = _name;
			_savedDescription = _description;
		}
	}

	/// <summary>Starts the agent jobs of a plan's subplans in the background.</summary>
	internal sealed class PlanRun : INotifyWorker
	{
		private readonly MPServer _server;
		private readonly IPlan _plan;

		public PlanRun(MPServer server, IPlan plan)
		{
			_server = server;
			_plan = plan;
		}

		public event NotifyWorkCompleteHandler NotifyWorkComplete;

		public void Execute()
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				NotifyWorkCompleteArgs args;
				try
				{
					int started = _server.StartPlanJobs(_plan.ID);
					args = new NotifyWorkCompleteArgs(WorkCompleteResult.Succeeded,
						string.Format("{0}: {1} subplan job(s) started.", _plan.Name, started), null);
				}
				catch (Exception ex)
				{
					args = new NotifyWorkCompleteArgs(WorkCompleteResult.Failed, ex.Message, ex);
				}
				NotifyWorkCompleteHandler handler = NotifyWorkComplete;
				if (handler != null)
					handler(args);
			});
		}
	}

	internal sealed class MPServer : IMPServer
	{
		private readonly string _connectionString;

		public MPServer(string connectionString)
		{
			_connectionString = connectionString;
		}

		private SqlConnection Open()
		{
			SqlConnection connection = new SqlConnection(_connectionString);
			connection.Open();
			return connection;
		}

		public IPlan[] MaintenancePlans
		{
			get
			{
				List<IPlan> plans = new List<IPlan>();
				using (SqlConnection connection = Open())
				using (SqlCommand command = new SqlCommand("SELECT id, name, description, owner, create_date FROM msdb.dbo.sysmaintplan_plans ORDER BY name", connection))
				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						plans.Add(new PlanInfo
						{
							ID = reader.GetGuid(0),
							Name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
							Description = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
							Owner = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
							CreateDate = reader.IsDBNull(4) ? DateTime.MinValue : reader.GetDateTime(4)
						});
					}
				}
				return plans.ToArray();
			}
		}

		public IPlanEdit CreatePlan()
		{
			return new PlanEdit(this, Guid.NewGuid(), string.Empty, string.Empty, null, false);
		}

		public IPlanEdit CreateLike(IPlan plan)
		{
			return new PlanEdit(this, Guid.NewGuid(), plan.Name, plan.Description, GetSubplanNames(plan.ID), false);
		}

		public IPlanEdit LoadPlan(IPlan plan)
		{
			return new PlanEdit(this, plan.ID, plan.Name, plan.Description, GetSubplanNames(plan.ID), true);
		}

		public void RemovePlan(IPlan plan)
		{
			using (SqlConnection connection = Open())
			using (SqlCommand command = new SqlCommand("EXEC msdb.dbo.sp_maintplan_delete_plan @plan_id = @plan_id", connection))
			{
				command.Parameters.Add("@plan_id", SqlDbType.UniqueIdentifier).Value = plan.ID;
				command.ExecuteNonQuery();
			}
		}

		public INotifyWorker ExecutePlan(IPlan plan)
		{
			return plan == null ? null : new PlanRun(this, plan);
		}

		public IHistoryItem[] GetHistory()
		{
			return ReadHistory(null);
		}

		public IHistoryItem[] GetHistory(IPlan plan)
		{
			return ReadHistory(plan == null ? null : plan.ID);
		}

		internal void SavePlan(Guid id, string name, string description)
		{
			using (SqlConnection connection = Open())
			using (SqlCommand command = new SqlCommand("UPDATE msdb.dbo.sysssispackages SET name = @name, description = @description WHERE id = @id", connection))
			{
				command.Parameters.Add("@name", SqlDbType.NVarChar, 128).Value = name;
				command.Parameters.Add("@description", SqlDbType.NVarChar, 1024).Value = description;
				command.Parameters.Add("@id", SqlDbType.UniqueIdentifier).Value = id;
				if (command.ExecuteNonQuery() == 0)
					throw new MaintenancePlanException("The maintenance plan was not found on the server.");
			}
		}

		internal int StartPlanJobs(Guid planId)
		{
			List<Guid> jobs = new List<Guid>();
			using (SqlConnection connection = Open())
			{
				using (SqlCommand command = new SqlCommand("SELECT job_id FROM msdb.dbo.sysmaintplan_subplans WHERE plan_id = @plan_id AND job_id IS NOT NULL", connection))
				{
					command.Parameters.Add("@plan_id", SqlDbType.UniqueIdentifier).Value = planId;
					using (SqlDataReader reader = command.ExecuteReader())
						while (reader.Read())
							jobs.Add(reader.GetGuid(0));
				}
				foreach (Guid job in jobs)
				{
					using (SqlCommand command = new SqlCommand("EXEC msdb.dbo.sp_start_job @job_id = @job_id", connection))
					{
						command.Parameters.Add("@job_id", SqlDbType.UniqueIdentifier).Value = job;
						command.ExecuteNonQuery();
					}
				}
			}
			return jobs.Count;
		}

		private string[] GetSubplanNames(Guid planId)
		{
			List<string> names = new List<string>();
			using (SqlConnection connection = Open())
			using (SqlCommand command = new SqlCommand("SELECT subplan_name FROM msdb.dbo.sysmaintplan_subplans WHERE plan_id = @plan_id ORDER BY subplan_name", connection))
			{
				command.Parameters.Add("@plan_id", SqlDbType.UniqueIdentifier).Value = planId;
				using (SqlDataReader reader = command.ExecuteReader())
					while (reader.Read())
						names.Add(reader.IsDBNull(0) ? string.Empty : reader.GetString(0));
			}
			return names.ToArray();
		}

		private IHistoryItem[] ReadHistory(Guid? planId)
		{
			const string sql =
				"SELECT ld.server_name, p.name, sp.subplan_name, ld.start_time, ld.end_time, ld.succeeded, ld.error_number, ld.error_message " +
				"FROM msdb.dbo.sysmaintplan_logdetail ld " +
				"JOIN msdb.dbo.sysmaintplan_log l ON l.task_detail_id = ld.task_detail_id " +
				"LEFT JOIN msdb.dbo.sysmaintplan_plans p ON p.id = l.plan_id " +
				"LEFT JOIN msdb.dbo.sysmaintplan_subplans sp ON sp.subplan_id = l.subplan_id " +
				"WHERE @plan_id IS NULL OR l.plan_id = @plan_id " +
				"ORDER BY ld.start_time DESC";
			List<IHistoryItem> items = new List<IHistoryItem>();
			using (SqlConnection connection = Open())
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				command.Parameters.Add("@plan_id", SqlDbType.UniqueIdentifier).Value = planId.HasValue ? planId.Value : DBNull.Value;
				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						items.Add(new HistoryItem
						{
							ServerName = reader.IsDBNull(0) ? string.Empty : reader.GetString(0),
							PlanName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
							SubplanName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
							StartTime = reader.IsDBNull(3) ? DateTime.MinValue : reader.GetDateTime(3),
							FinishTime = reader.IsDBNull(4) ? DateTime.MinValue : reader.GetDateTime(4),
							Result = reader.IsDBNull(5) ? RunResult.Unknown : (Convert.ToBoolean(reader.GetValue(5)) ? RunResult.Succeeded : RunResult.Failed),
							ErrorNumber = reader.IsDBNull(6) ? 0 : Convert.ToInt32(reader.GetValue(6)),
							ErrorMessage = reader.IsDBNull(7) ? string.Empty : reader.GetString(7)
						});
					}
				}
			}
			return items.ToArray();
		}
	}
}
