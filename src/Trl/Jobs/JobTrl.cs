/*
 * Represents one SQL Server Agent job as a browsable node, and deletes jobs through msdb's
 * sp_delete_job. The job id travels in the parser's Schema field and the job name in
 * DatabaseObject, as GetJobTrlLocation builds them. Status data (enabled, last outcome, message,
 * category, running) is either passed to the second constructor or loaded by GenerateData, then
 * read through InternalData by the icon and comment logic. The static Init must run before any
 * status load, because the shared query stays null until then. Script text, drop SQL and notes all
 * work through the child properties and script nodes built from Location.
 */
using System;
using System.Text;
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Processing;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Trl.Jobs
{
	public sealed class JobTrl : LhsObjectTrl, ITrlComment, ITrlSource,ITrlDrop, ITrlDropOption, ITrlActionOption, ITrlExtraNotes
	{
		/// <summary>
		/// Snapshot of job status held by the base cache; its initial values are the same ones
		/// GenerateData falls back to when the query fails.
		/// </summary>
		[Serializable]
		internal sealed class JobTrlData
		{
			public bool Enabled = true;
			public CompletionResult LastRunStatus = CompletionResult.Unknown;
			public string LastRunMessage;
			public bool IsLocalJob = true;
			public bool IsRunning;
		}

		/// <summary>
		/// Shared by all instances and assigned only in Init.
		/// </summary>
		private static Sql  jobSql;
			
		/// <summary>
		/// Built once per node and handed out by ActionOptions for the JobStart action.
		/// </summary>
		private JobStartOptions startOptions;

		public JobTrl(string trl, IConnection conn) : base(trl, conn)
		{
			this.Name = this.Parser.DatabaseObject;
			this.startOptions = new JobStartOptions(this);
		}

		/// <summary>
		/// Used when the caller already has the status row: integer codes are converted here with
		/// GetStatus and GetStatusRunning, and the result is given to CacheData.
		/// </summary>
		public JobTrl(string trl, IConnection conn, bool enabled, int lastRunStatus, string lastRunMessage, bool isLocalJob, int isRunning) : this(trl, conn)
		{
			JobTrlData d = new JobTrlData();
			d.Enabled = enabled;
			d.LastRunStatus = GetStatus(lastRunStatus);
			d.LastRunMessage = lastRunMessage;
			d.IsLocalJob = isLocalJob;
			d.IsRunning = GetStatusRunning(isRunning);

			this.CacheData(d);
		}

		public override bool InSchema
		{
			get { return false; }
		}

		/// <summary>
		/// Runs the status query with Parser.Schema (the job id) as its argument and reads only the
		/// first row; if there is no row the defaults stay, and any exception, such as a cast
		/// failing on a NULL column, resets every field to the defaults.
		/// </summary>
		protected override object GenerateData
		{
			get
			{
				JobTrl.JobTrlData jobTrlData;

				using(new Busy())
				{	
					jobTrlData = new JobTrlData();
		
					try
					{
						using (IDataReader reader = this.Connection.Query(jobSql.String(this.Connection), Parser.Schema))
						{
							if (reader.Read())
							{
								// 1 enabled
								// 2 last_run_outcome
								// 3 last_outcome_message
								// 4 category_type
								// 5 current execution status
								jobTrlData.Enabled = (bool)reader[1];
								jobTrlData.LastRunStatus = GetStatus((int)reader[2]);
								jobTrlData.LastRunMessage = (string)reader[3];
								// Column 0 is never read; a category type of "U" or "L" marks a
								// local job, and any other code marks it non-local.
								string categoryTypeAsString = (string)reader[4];
								jobTrlData.IsLocalJob = categoryTypeAsString.Equals("U") || categoryTypeAsString.Equals("L");
								jobTrlData.IsRunning = GetStatusRunning((int)reader[5]);
							}
						}
					}
					catch
					{
						//it's failed revert to earlier definition
						jobTrlData.Enabled = true;
						jobTrlData.LastRunStatus = CompletionResult.Unknown;
						jobTrlData.LastRunMessage = string.Empty;
						jobTrlData.IsLocalJob = true;
						jobTrlData.IsRunning = false;
					}					
				}

				return jobTrlData;
			}
		}

		/// <summary>
		/// Maps the outcome code, e.g. 3 gives Cancelled; every value outside 0 to 4 gives Unknown.
		/// </summary>
		static private CompletionResult GetStatus(int status)
		{
			switch (status)
			{
				case 0:
					return CompletionResult.Failed;
				case 1:
					return CompletionResult.Succeeded;
				case 2:
					return CompletionResult.Retry;
				case 3:
					return CompletionResult.Cancelled;
				case 4:
					return CompletionResult.InProgress;
				default:
					return CompletionResult.Unknown;
			}
		}
		/// <summary>
		/// Only status 1 counts as running; every other value, including 4, gives false.
		/// </summary>
		private bool GetStatusRunning(int currentJobExecutionStatus)
		{
			return (currentJobExecutionStatus == 1);
		}
		internal JobTrlData InternalData
		{
			get
			{
				// The cast throws if the cached data is not a JobTrlData.
				return (JobTrlData) base.Data;
			}
		}

		protected override TrlCollection GetListOfTrls()
		{
			return new TrlCollection(
				new JobPropertiesTrl(Location + "/PROPERTIES", Connection),
				new JobStepsTrl(Location + "/JOBSTEPS", Connection),
				new JobSchedulesTrl(Location + "/JOBSCHEDULES", Connection),
				new JobAlertsTrl(Location + "/JOBALERTS", Connection),
				new JobHistoryTrl(Location + "/JOBHISTORY", Connection),
                new JobObjectScriptTrl(Location + "/SCRIPT", Connection)
				);						
		}

		/// <summary>
		/// Checks run in priority order: a failed last run shows the failure icon even when the job
		/// is disabled or running, and a disabled job shows the disabled icon even while running.
		/// Only an enabled, non-failed, running job gets the AgentRunning overlay composited onto
		/// base icon 90.
		/// </summary>
		protected override int GetImageIndex()
		{
			int imageIndex = 90;
			JobTrlData d = this.InternalData;
			if (d.LastRunStatus == CompletionResult.Failed)
			{
				imageIndex = (int)Toad.ImageIndex.AlertJobFail;
			}
			else if (!d.Enabled)
			{
				imageIndex = (int)Toad.ImageIndex.DisabledJob;
			}
			else if (d.IsRunning)
			{
				imageIndex = CompositeImageManager.CompositeImageIndex((int)Toad.ImageIndex.AgentRunning, imageIndex);
			}
			return imageIndex;
		}

		public override string Description
		{
			get
			{
				return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Job"), Parser.DatabaseObject);
			}
			// Assignments are ignored; the text is always rebuilt from the job name.
			set
			{
			}
		}

		public string Comment
		{
			get
			{
				// Computed once and then served from the cache. For a failed job named Backup with
				// message "x", the result is "Backup - x"; if reading the data throws, it is just
				// the name.
				if (!base.HasCachedComment)
				{
					try
					{
						JobTrlData d = this.InternalData;
						base.CachedComment = this.Name + (d.LastRunStatus == CompletionResult.Failed ? " - " + d.LastRunMessage : "");
					}
					catch
					{
						base.CachedComment = this.Name;
					}
				}

				return base.CachedComment;
			}
		}

		static public void Init()
		{
			// Must run before the first status load, since GenerateData reads jobSql.
			jobSql = new Sql(typeof(JobTrl), "JobData", "Get additional job data", Query.Jobs.JobStatus, "SqlServer", "8.0");
		}

		#region ITrlSource Members

		public string Source
		{
			get {
				// Source and RecreateSource both delegate to the job's script node and differ only
				// in the script options passed.
				JobObjectScriptTrl trl = JobObjectScriptTrl.GetJobObjectScriptTrl(this.Location,this.Connection);
				return trl.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		#endregion

		#region ITrlSource Members

        public string RecreateSource
		{
			get
			{
                JobObjectScriptTrl trl = JobObjectScriptTrl.GetJobObjectScriptTrl(this.Location,this.Connection);
			    return trl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}

		#endregion
		#region ITrlDropOption Members

		object ITrlDropOption.DropOptions
		{
			get {
				// Options exist only from major version 9 upward; below that null is returned, so
				// GetDropSql emits only the job id.
				if (this.Connection.Version.Major >= 9)
				{
					return new JobDropOptions();
				}
				else
				{
					return null;
				}
			}
		}

		object ITrlDropOption.GenerateSqlDropOptions
		{
			get {
				return ((ITrlDropOption)this).DropOptions;
			}
		}

		#endregion

		#region ITrlDrop Members
		
		string ITrlDrop.GetDropSql(object options)
		{
			// For mode details, see http://msdn2.microsoft.com/en-us/library/ms181203.aspx
			string sql = "EXEC msdb..sp_delete_job @job_id = N'" + (this.Parser.Schema ?? string.Empty).Replace("'", "''") + "'";
			JobDropOptions dropOptions = options as JobDropOptions;
			// Any options object that is not JobDropOptions is ignored. With DeleteHistory true
			// and DeleteUnusedSchedules false, the result ends in ", @delete_history = 1,
			// @delete_unused_schedule = 0;".
			if (dropOptions != null)
			{
				sql += ", @delete_history = " + (dropOptions.DeleteHistory ? 1 : 0) +
					", @delete_unused_schedule = " + (dropOptions.DeleteUnusedSchedules ? 1 : 0);
			}
			return sql + ";";
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}

		#endregion


		/// <summary>
		/// The method generates TRL of job object. The method is used in the FindObjects() in SqlServerConnection class
		/// </summary>
		public static string GetJobTrlLocation(IConnection connection,string jobName, string jobID)
		{

			TrlParser trlParser = new TrlParser(connection.TypeTrl);
			trlParser.Type = "JOB";
			// Schema carries the job id and DatabaseObject the name, which the constructor copies
			// into Name.
			trlParser.Schema = jobID;
			trlParser.DatabaseObject = jobName;

			return trlParser.Trl;
		}

		/// <summary>
		/// The method generates job TRL object. The method is used in the FindObjects() in SqlServerConnection class
		/// </summary>
		public static JobTrl GetJobTrl(IConnection connection,string jobName, string jobID)
		{
			return new JobTrl(GetJobTrlLocation(connection, jobName, jobID), connection);
		}

		#region ITrlActionOption Members

		public object ActionOptions(string actionName)
		{
			// Matches against the enum member's name, so the caller must pass exactly that string.
			if (actionName == EnumActionRHSType.JobStart.ToString())
				return startOptions;
			else
				return null;
		}

		#endregion

		#region ITrlExtraNotes Members

		public string Read()
		{
			// A new properties node is built on every call.
			JobPropertiesTrl trl = new JobPropertiesTrl(this.Location + "/PROPERTIES", this.Connection);
			return trl.JobDescription;
		}

		public void Write(string notes)
		{
			JobProperties jobProps = new JobProperties(this, EnumActionType.Alter);
			jobProps.Description = notes;			
			// Batch separators are turned off so the generated ALTER script runs as one statement
			// through ExecuteStatement.
			jobProps.ScriptOptions.BatchSeparatorEnabled = false;			
			string sql = jobProps.GenerateScript();
			CommandResult result = ScriptEngineHelper.ExecuteStatement(ref sql,(Quest.Toad.Db.Connection) this.Connection);
			// Failures are reported in the result rather than thrown, so they are rethrown here.
			if (result.Exception != null)
				throw result.Exception;
		}

		public string NotesDescription(ITrl trl)
		{
			return Global.GetString(typeof(JobTrl), "Description of ") + trl.Description;
		}

		public bool NotesSupported
		{
			get
			{
				// Notes are turned off only for the "SqlAzure" connection type.
				if (this.Connection.Type == "SqlAzure")
					return false;
				else
					return true;
			}
		}

		public string NotesMenuCaption
		{
			get
			{
				return Global.GetString(typeof(JobTrl),"Job Descriptio&n...");
			}
		}

		#endregion
	}
}
