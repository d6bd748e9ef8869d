/*
 * Holds the editable state of a SQL Server Agent job and turns it into T-SQL against msdb. The
 * loading constructor reads an existing job from TRL sub-nodes (properties, steps, schedules,
 * alerts), while the other constructor starts a new job with defaults taken from the server's
 * categories, operators and logins. After loading, InitializeInitialData snapshots the values into
 * a JobData; GenerateAlterScript compares current values with that snapshot and emits only changed
 * parameters, whereas GenerateCreateScript writes everything. Removed steps, schedules and alerts
 * are queued in their own lists, so the alter script can delete them and InvalidateOwnTrls can
 * refresh the matching caches. Create and alter statements refer to the job through one T-SQL
 * variable named by JobIDVariableNameOverriding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Torritix.Common.Attributes;

using DTrl = Quest.Toad.Trl;
using TrlSQLServer = Quest.Toad.SqlServer.Trl;

using SqlServerDoeUtils = Quest.Toad.SqlServer.Doe.Utils;
using DbAccess = Quest.Toad.Db;
using Doe = Quest.Toad.SqlServer.Doe;
using Enums = Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Job
{
	internal class JobProperties: Doe.Base.BaseGlobalizedObject 
	{
		/// <summary>
		/// Snapshot of the job's values taken by InitializeInitialData. It stays null until that
		/// call. GenerateAlterScript, IsNameChanged and InvalidateOwnTrls compare the current
		/// properties against it.
		/// </summary>
		private JobData m_initialData = null;
		protected DbAccess.IConnection m_con;
		protected DTrl.ITrl m_trl;
		// maintain a list of SQL Server operators
		private List<string> operators;
        private bool m_fEmailNotify = false;
        private bool m_fNetNotify = false;
        private bool m_fPagerNotify = false;
        private bool m_fDeleteJob = false;
        private string name = null;
        private string owner = null;
        private string category = null;
        private string desc = null;
        private List<JobStepProperties> m_steps = null;
        private JobStepProperties m_startStep = null;
        /// <summary>
        /// Server-side job GUID, set only by the loading constructor. The alter header casts it
        /// into the job variable, and GenerateDropScript produces nothing while it is null.
        /// </summary>
        private Guid? m_jobID = null;
        [Browsable(false)]
        private List<JobServerInfo> m_targetServers = null;
        /// <summary>
        /// True when at least one target server is checked. Each refresh recomputes it, and both
        /// scripts use it to choose between named job servers and (LOCAL).
        /// </summary>
        private bool m_hasTarget = false;

        public static string JobIDVariableName
        {
          get { return "@JobID"; }
        }

        public string JobIDVariableNameOverriding
        {
          get { return jobIDVariableNameOverriding; }
          set { jobIDVariableNameOverriding = value; }
        }

        private string jobIDVariableNameOverriding = JobIDVariableName;

		#region JobData

		public JobData InitialData
		{
			get { return m_initialData; }
		}

		private List<string> categories;
		/// <summary>
		/// Job category names read from the server by init. The new-job constructor uses the first
		/// entry as the default Category.
		/// </summary>
		public List<string> Categories
		{
			get { return categories; }
		}

		#region Job Steps
		[Browsable(false)]
		public List<JobStepProperties> Steps
		{
            get { return m_steps; }
		}

        /// <summary>
        /// Each step in the list is given the shared collection when it is built (see
        /// CreateStepObjects). That is why every step, not only the new one, re-runs UpdateActions
        /// after the list grows.
        /// </summary>
        public void AddStep(JobStepProperties jobStep)
        {
            m_steps.Add(jobStep);

            foreach (JobStepProperties  step in m_steps)
            {
                step.UpdateActions();
            }
        }

		/// <summary>
		/// Steps removed from a loaded job. GenerateAlterScript deletes them by their original IDs,
		/// highest first.
		/// </summary>
		private List<JobStepProperties> deletedSteps =   new List<JobStepProperties>();
		/// <summary>
		/// Only steps whose ActionType is Alter, meaning steps built from server data by
		/// CreateStepObjects, are queued for deletion. A step added in the editor and removed again
		/// simply disappears. The remaining steps refresh their actions after the removal.
		/// </summary>
		public void RemoveStep(JobStepProperties jobStep)
		{
            m_steps.Remove(jobStep);

            foreach (JobStepProperties step in m_steps)
            {
                step.UpdateActions();
            }

            if( jobStep.ActionType == Enums.EnumActionType.Alter )
				deletedSteps.Add(jobStep);
		}

		/// <summary>
		/// Unlike RemoveStep, this queues each step by whether it carries loaded data rather than
		/// by its action type, and it then empties the list.
		/// </summary>
		public void RemoveAllSteps()
		{
            foreach (JobStepProperties step in m_steps)
            {
                // Only steps loaded from the server are queued for deletion; the alter script then
                // reads InitialStepData.ID from each queued step.
                if (step.InitialStepData != null)
                    deletedSteps.Add(step);
            }
            m_steps.Clear();
		}
		#endregion

		#region Operators
		[Browsable(false)]
		public List<string> Operators
		{
			get { return operators; }
		}
		#endregion

		/// <summary>
		/// Collects every alert and operator whose link to this job changed and invalidates its
		/// live cache entry. Removed alerts and alerts that are not Alter, meaning newly linked
		/// ones, are refreshed. An operator is refreshed when it was used before and is no longer
		/// the chosen one, or when it is used now and was not the initial one, so both sides of a
		/// change are covered.
		/// </summary>
		public void InvalidateOwnTrls(DbAccess.IConnection con)
		{
			//this method will be called after editing or cloning of the Job
			// will invalidate the TRLS that were affected by the job changes
			TrlSQLServer.Alerts.AlertTrl trl;
			foreach(AlertInfo ainf in this.deletedAlerts)
			{
				trl = TrlSQLServer.Alerts.AlertTrl.GetAlertTrl(con, ainf.Name);
				new Quest.Toad.SqlServer.LiveCache.AlertCache(trl, null).InvalidateCache(true);
			}

			foreach(AlertInfo ainf in this.alerts)
			{
				if(ainf.Action != Enums.EnumActionType.Alter)
				{
					trl = TrlSQLServer.Alerts.AlertTrl.GetAlertTrl(con, ainf.Name);
					new Quest.Toad.SqlServer.LiveCache.AlertCache(trl, null).InvalidateCache(true);
				}
			}

			// The list holds distinct operator names; every Add is guarded by Contains. For
			// example, if the job mailed "OpA" and now mails "OpB", the first pass adds "OpA", the
			// second adds "OpB", and both caches are invalidated.
			List<string> opListToInvalidate = new List<string>();
			if(this.InitialData!=null)
			{
				if(this.InitialData.UseMail && !string.IsNullOrEmpty(this.InitialData.Mail) && this.InitialData.Mail != this.EmailName && !opListToInvalidate.Contains(this.InitialData.Mail))
				{
					opListToInvalidate.Add(this.InitialData.Mail);
				}

				if(this.InitialData.UseNet && !string.IsNullOrEmpty(this.InitialData.Net) && this.InitialData.Net != this.NetName &&!opListToInvalidate.Contains(this.InitialData.Net))
				{
					opListToInvalidate.Add(this.InitialData.Net);
				}

				if(this.InitialData.UsePager && !string.IsNullOrEmpty(this.InitialData.Pager) && this.InitialData.Pager != this.PagerName && !opListToInvalidate.Contains(this.InitialData.Pager))
				{
					opListToInvalidate.Add(this.InitialData.Pager);
				}
			}

			//now check in other way
			if(this.EmailNotify && !string.IsNullOrEmpty(this.EmailName))
			{
				// A null InitialData means nothing was loaded from the server, so any operator in
				// use now counts as newly assigned.
				if(this.InitialData == null || this.InitialData.Mail != this.EmailName)
				{
					if(!opListToInvalidate.Contains(this.EmailName))
					{
						opListToInvalidate.Add(this.EmailName);
					}
				}
			}

			if(this.NetNotify && !string.IsNullOrEmpty(this.NetName))
			{
				if(this.InitialData == null || this.InitialData.Net != this.NetName)
				{
					if(!opListToInvalidate.Contains(this.NetName))
					{
						opListToInvalidate.Add(this.NetName);
					}
				}
			}

			if(this.PagerNotify && !string.IsNullOrEmpty(this.PagerName))
			{
				if(this.InitialData == null || this.InitialData.Pager != this.PagerName)
				{
					if(!opListToInvalidate.Contains(this.PagerName))
					{
						opListToInvalidate.Add(this.PagerName);
					}
				}
			}

			TrlSQLServer.Operators.OperatorTrl traget;
			// One OperatorTrl lookup and one cache invalidation runs per distinct name collected
			// above.
			foreach(string strOPerator in opListToInvalidate)
			{
				traget = TrlSQLServer.Operators.OperatorTrl.GetOperatorTrl(con, strOPerator);
				(new Quest.Toad.SqlServer.LiveCache.OperatorCache(traget, null)).InvalidateCache(true);
			}
		}

		#region Properties
		/// <summary>
		/// Defaults for a new job: event-log notification on, with every notify level set to OnFail
		/// and the delete level set to OnSuccess. The loading constructor overwrites a level only
		/// when the server's stored level is non-zero.
		/// </summary>
		private bool logEvent = true;
		private Enums.EnumNotifyWhen emailCondition = Enums.EnumNotifyWhen.OnFail;
		private Enums.EnumNotifyWhen netCondition = Enums.EnumNotifyWhen.OnFail;
		private Enums.EnumNotifyWhen pagerCondition = Enums.EnumNotifyWhen.OnFail;
		private Enums.EnumNotifyWhen logCondition = Enums.EnumNotifyWhen.OnFail;
		private Enums.EnumNotifyWhen deleteCondition = Enums.EnumNotifyWhen.OnSuccess;
		/// <summary>
		/// Operator names start empty. init replaces them with the alphabetically first operator
		/// when the server has any. The loading constructor can set them to null when the stored
		/// operator is not in the list.
		/// </summary>
		private string emailName = string.Empty;
		private string netName = string.Empty;
		private string pagerName = string.Empty;

		[Browsable(false)]
		public bool EmailNotify
		{
			get { return m_fEmailNotify; }
			set { m_fEmailNotify = value; }
		}

		[Browsable(false)]
		public bool NetNotify
		{
			get { return m_fNetNotify; }
			set { m_fNetNotify = value; }
		}
		
		[Browsable(false)]
		public bool PagerNotify
		{
			get { return m_fPagerNotify; }
			set { m_fPagerNotify = value; }
		}

		[Browsable(false)]
		public bool DeleteJob
		{
			get { return m_fDeleteJob; }
			set { m_fDeleteJob = value; }
		}

		[Browsable(false)]
		public bool LogEvent
		{
			get { return logEvent; }
			set { logEvent = value; }
		}

		[Browsable(false)]
		public Enums.EnumNotifyWhen EmailCondition
		{
			get { return emailCondition; }
			set { emailCondition = value; }
		}

		[Browsable(false)]
		public Enums.EnumNotifyWhen NetCondition
		{
			get { return netCondition; }
			set { netCondition = value; }
		}

		[Browsable(false)]
		public Enums.EnumNotifyWhen PagerCondition
		{
			get { return pagerCondition; }
			set { pagerCondition = value; }
		}

		[Browsable(false)]
		public Enums.EnumNotifyWhen LogCondition
		{
			get { return logCondition; }
			set { logCondition = value; }
		}

		[Browsable(false)]
		public Enums.EnumNotifyWhen DeleteCondition
		{
			get { return deleteCondition; }
			set { deleteCondition = value; }
		}

		[Browsable(false)]
		public string EmailName
		{
			get { return emailName; }
			set { emailName = value; }
		}

		[Browsable(false)]
		public string NetName
		{
			get { return netName; }
			set { netName = value; }
		}

		[Browsable(false)]
		public string PagerName
		{
			get { return pagerName; }
			set { pagerName = value; }
		}
		#endregion

		#region Schedules
		/// <summary>
		/// Schedules currently attached to the job. The loading constructor replaces this list with
		/// the schedules it reads, and both scripts emit them last.
		/// </summary>
		List<ScheduleProperties> schedules = new List<ScheduleProperties>();

		[Browsable(false)]
		public List<ScheduleProperties> Schedules
		{
			get { return schedules; }
		}

		/// <summary>
		/// Every schedule passed to RemoveSchedule, whether it was loaded or new.
		/// GenerateAlterScript scripts their deletes before the remaining schedules and skips empty
		/// delete scripts.
		/// </summary>
		List<ScheduleProperties> deletedSchedules = new List<ScheduleProperties>();
		
		[Browsable(false)]
		public List<ScheduleProperties> DeletedSchedules
		{
			get { return deletedSchedules; }
		}

		public void RemoveSchedule(ScheduleProperties p)
		{
			schedules.Remove(p);
			deletedSchedules.Add(p);
		}
		#endregion
		
		[Browsable(false)]
		public String Name
		{
			get{return name;}

			set{name=value;}
		}

		[Browsable(false)]
		public string Owner
		{
			get{return owner;}
			set{owner=value;}
		}
		
		[Browsable(false)]
		public string Category
		{
			get{return category;}
			set{category=value;}
		}

		private int? nnCategoryID = default(Int32?);
		public int? CategoryID
		{
			get{return nnCategoryID;}
			set{nnCategoryID=value;}
		}

		private bool enabled=true;
		[Browsable(false)]
		public Boolean Enabled
		{
			get{return enabled;}
			set{enabled=value;}
		}
		
		[Browsable(false)]
		public String Description
		{
			get{return desc;}
			set{desc=value;}
		}

		[Browsable(false)]
		public JobStepProperties StartStep
		{
			get{return m_startStep;}
			set{m_startStep=value;}
		}

		private List<string> logins = new List<string>();
		[Browsable(false)]
		public List<string> Logins
		{
			get { return logins; }
		}

		/// <summary>
		/// Chooses between the create and alter scripts in GenerateScript. It is also copied onto
		/// each loaded step and schedule.
		/// </summary>
		protected Enums.EnumActionType actionType = Enums.EnumActionType.Create;
		#endregion

		#region Initialize
		/// <summary>
		/// Loads an existing job. For CreateLike the job is treated as new (Create); for any other
		/// action it is treated as Alter. For example, passing Create here still yields Alter. init
		/// must run before the property reads because they check names against the operator list
		/// that init fills. The snapshot is taken last, so it matches exactly what was loaded.
		/// </summary>
		public JobProperties(TrlSQLServer.Jobs.JobTrl trl, Enums.EnumActionType action)
		{
			m_trl = trl;
			m_con = m_trl.Connection;
			actionType = action == Enums.EnumActionType.CreateLike ? Enums.EnumActionType.Create : Enums.EnumActionType.Alter;

			init(m_trl.Connection, action, null);
			name = m_trl.Parser.DatabaseObject;

			// Each part of the job is read from its own sub-node under the job's TRL location:
			// /PROPERTIES, /JOBSCHEDULES, /JOBSTEPS and /JOBALERTS.
			TrlSQLServer.Jobs.JobPropertiesTrl ptrl = new TrlSQLServer.Jobs.JobPropertiesTrl(m_trl.Location + "/PROPERTIES", m_trl.Connection);

            this.JobID = ptrl.JobID;
			this.Category = ptrl.Category;
			// A stored level of 0 means the action is off, and the default condition stays in
			// place. Any other value is cast directly to EnumNotifyWhen, so the enum members must
			// carry the server's level numbers. The same pattern repeats for email, event log, net
			// send and pager.
			this.DeleteJob = (ptrl.DeleteLevel == 0) ? false : true;
			if(DeleteJob)
			{
				this.deleteCondition = (Enums.EnumNotifyWhen)ptrl.DeleteLevel;
			}

			this.Description = ptrl.JobDescription;
			this.EmailNotify = (ptrl.NotifyLevelEmail == 0) ? false : true;
			if(this.EmailNotify)
			{
				this.emailCondition = (Enums.EnumNotifyWhen)ptrl.NotifyLevelEmail;
			}
			
			// An operator name the server no longer lists becomes null instead of falling back to
			// init's default. InvalidateOwnTrls and the scripts then see a missing name.
			this.EmailName = (operators.Contains(ptrl.NotifyEmailOperator))? ptrl.NotifyEmailOperator : null;
			this.Enabled = ptrl.Enabled;
			
			this.LogEvent = (ptrl.NotifyLevelEventlog == 0) ? false : true;
			if(LogEvent)
			{
				this.logCondition = (Enums.EnumNotifyWhen)ptrl.NotifyLevelEventlog;
			}

			this.NetNotify = (ptrl.NotifyLevelNetsend == 0) ? false : true;
			if(this.NetNotify)
			{
				this.netCondition = (Enums.EnumNotifyWhen)ptrl.NotifyLevelNetsend;
			}

			this.NetName = (operators.Contains(ptrl.NotifyNetSendOperator))? ptrl.NotifyNetSendOperator : null;

			this.Owner = ptrl.Owner;

			this.PagerNotify = (ptrl.NotifyLevelPage == 0) ? false : true;
			if(this.PagerNotify)
			{
				this.pagerCondition = (Enums.EnumNotifyWhen)ptrl.NotifyLevelPage;
			}

			this.PagerName = (operators.Contains(ptrl.NotifyPageOperator))? ptrl.NotifyPageOperator : null;

			//load schedules
			if(ptrl.SchedulesCount>0)
			{
				// Schedules and steps are loaded only when the properties node reports a non-zero
				// count. Without steps the list is set to empty, so m_steps is never null after
				// this constructor.
				TrlSQLServer.Jobs.JobSchedulesTrl schedTrl = new TrlSQLServer.Jobs.JobSchedulesTrl(m_trl.Location + "/JOBSCHEDULES", m_trl.Connection);
				schedules = CreateScheduleObjects(schedTrl.JobSchedules, m_trl.Connection, actionType);
			}

			if(ptrl.StepsCount>0)
			{
				TrlSQLServer.Jobs.JobStepsTrl stepsTrl = new TrlSQLServer.Jobs.JobStepsTrl(m_trl.Location + "/JOBSTEPS", trl.Connection);
                // While each step's actions are refreshed, the step whose ID equals the stored
                // start step becomes StartStep. If none matches, StartStep stays null.
                m_steps = CreateStepObjects(stepsTrl.GetJobSteps(), m_trl.Connection);
                foreach (JobStepProperties step in m_steps)
			    {
			        step.UpdateActions();

			        if (ptrl.StartStep == step.ID)
				    {
                        this.StartStep = step;			            			            
				    }
			    }
			}
			else
			{
                m_steps = new List<JobStepProperties>();
			}

			// The alerts only should be loaded when the trl is not cloned. 
			// The clone trl are being used by the Highlighter for determining the correct DDL syntax.
			if(action != Enums.EnumActionType.CreateLike)
			{
				// Alerts are appended to the field-initialised list rather than replacing it.
				TrlSQLServer.Jobs.JobAlertsTrl altrl = new TrlSQLServer.Jobs.JobAlertsTrl(m_trl.Location + "/JOBALERTS", trl.Connection);
				alerts.AddRange(altrl.GetAlertsList);
			}

			this.InitializeInitialData();
		}

        /// <summary>
        /// Turns raw step rows into JobStepProperties in two passes. The first pass copies each
        /// row's fields in a fixed order and resolves the subsystem and proxy. The second pass
        /// links go-to-step targets to step objects, which needs all steps to exist first. Every
        /// step receives the returned list as its collection, so the caller's m_steps and the
        /// steps' view of their siblings are the same list.
        /// </summary>
        internal List<JobStepProperties> CreateStepObjects(List<JobStepData> data, DbAccess.IConnection con)
        {
            Dictionary<int, string> proxyDictionary = null;
            List<JobStepProperties> collection = new List<JobStepProperties>(data.Count);

            JobStepProperties step;
            int iFlags;
            foreach (JobStepData jobStep in data)
            {
                // ActionType and InitialStepData are set before anything else, as the existing
                // comments require. RemoveStep, RemoveAllSteps and the alter script later rely on
                // both values.
                step = new JobStepProperties(collection, con);
                // IMPORTANT: these two properties has to be first
                step.ActionType = this.actionType;
                step.InitialStepData = jobStep;
                // the order of the execution the rest of the properties is importaint				
                step.ID = jobStep.ID;
                step.Name = jobStep.Name;
                // Type
                foreach (SubsystemProperties subsystem in step.Subsystems)
                {
                    // The subsystem is matched case-insensitively by name against the step's own
                    // subsystem list. If no entry matches, SubSystem keeps whatever the new step
                    // started with.
                    if (String.Compare(subsystem.Name, jobStep.SubSystem, true) == 0)
                    {
                        step.SubSystem = subsystem;
                        break;
                    }
                }
                // Parameters
                step.JobStepCommand = jobStep.Command;
                iFlags = jobStep.Flags;
                // Flag bit 2 set means Overwrite is false, and bit 4 set means
                // AppendOutputToStepHistory is true. For example, Flags 6 gives Overwrite false
                // with append true, and Flags 0 gives Overwrite true with append false.
                step.Overwrite = ((iFlags & 2) != 2) ? true : false;
                step.AppendOutputToStepHistory = ((iFlags & 4) == 4) ? true : false;
                step.ExitCode = jobStep.ExitCode;
                // On Success
                step.SuccessAction = (EnumFinishJobAction)jobStep.SuccessAction;
                step.SuccessGoToJobStepID = jobStep.SuccessStepID;
                // On Fail
                step.FailAction = (EnumFinishJobAction)jobStep.FailAction;
                step.FailGoToJobStepID = jobStep.FailStepID;

                Doe.Common.Editors.EditorData objValue = new Doe.Common.Editors.EditorData();
                objValue.ObjectValue = jobStep.DatabaseName;
                
                // The single DatabaseName column feeds either Database or ScriptLanguage,
                // depending on what the subsystem says it needs. Likewise, DatabaseUser feeds
                // either RunAsUser or ServerDatabase.
                if (step.SubSystem.IsDBName)
                {
                    // Database
                    step.Database = objValue;
                }
                else if (step.SubSystem.IsLanguage)
                {
                    // Scripting language.  Default to VBScript.

                    if (String.IsNullOrEmpty(jobStep.DatabaseName))
                    {
                        // Writing the default back into the row keeps the row and the step's
                        // editor value in agreement.
                        jobStep.DatabaseName = "VBScript";
                        objValue.ObjectValue = jobStep.DatabaseName;
                    }

                    step.ScriptLanguage = objValue;
                }
                
                if (step.SubSystem.IsRunAsUser)
                {
                    // Run as user.
                    objValue = new Doe.Common.Editors.EditorData();
                    objValue.ObjectValue = jobStep.DatabaseUser;
                    step.RunAsUser = objValue;
                }
                else if (step.SubSystem.IsLinkedServerDatabase)
                {
                    // Linked server database
                    step.ServerDatabase = jobStep.DatabaseUser;
                }
                step.RetryAttempts = jobStep.RetryAttempts;
                step.RetryInterval = jobStep.RetryInterval;
                objValue = new Doe.Common.Editors.EditorData();
                objValue.ObjectValue = jobStep.OutputFilename;
                step.OutputFilename = objValue;
                step.Servername = jobStep.Server;

                // Since SQL Server 2005
                if (jobStep.ProxyID >= 0 && con.Version.Major >= 9)
                {
                    // The proxy list is fetched at most once per call and only when a step
                    // actually has a proxy on a server with major version 9 or later. A ProxyID
                    // absent from the dictionary leaves ProxyAccount unset.
                    if (proxyDictionary == null)
                    {
                        proxyDictionary = Toad.SqlServer.Trl.Jobs.ProxiesListTrl.GetProxiesListTrl(con).GetProxies();
                    }

                    if (proxyDictionary.ContainsKey(jobStep.ProxyID))
                    {
                        jobStep.Proxy = proxyDictionary[jobStep.ProxyID];
                        step.ProxyAccount = jobStep.Proxy;
                    }
                }
                
                collection.Add(step);
            }

            // For example, if step 1 has SuccessAction goToStepID with SuccessGoToJobStepID 3, the
            // inner loop finds the step whose ID is 3 and stores a StepFinishAction pointing to
            // it. A target ID with no matching step leaves the action data unset. The cost is
            // quadratic in the number of steps.
            foreach (JobStepProperties stepProps in collection)
            {
                if (stepProps.SuccessAction == EnumFinishJobAction.goToStepID || stepProps.FailAction == EnumFinishJobAction.goToStepID)
                {
                    foreach (JobStepProperties _stepProps in collection)
                    {
                        if (stepProps.SuccessAction == EnumFinishJobAction.goToStepID && stepProps.SuccessGoToJobStepID == _stepProps.ID)
                        {
                            stepProps.SuccessActionData = new StepFinishAction(stepProps.SuccessAction, _stepProps);
                        }

                        if (stepProps.FailAction == EnumFinishJobAction.goToStepID && stepProps.FailGoToJobStepID == _stepProps.ID)
                        {
                            stepProps.FailActionData = new StepFinishAction(stepProps.FailAction, _stepProps);
                        }
                    }
                }
            }

            return collection;
        }

        /// <summary>
        /// Maps raw schedule rows onto ScheduleProperties, one per row and in row order. Frequency
        /// types 1, 64 and 128 are cast straight to EnumScheduleType. All others become Recurring
        /// with a frequency of Daily (4), Weekly (8) or Monthly (16 or 32). The remaining fields
        /// are then read according to that choice.
        /// </summary>
        internal List<ScheduleProperties> CreateScheduleObjects(List<TrlSQLServer.Jobs.JobSchedule> jobSchedules, DbAccess.IConnection conn, Enums.EnumActionType action)
        {
            List<ScheduleProperties> scheds = new List<ScheduleProperties>(jobSchedules.Count);

            ScheduleProperties schedProp;
            TrlSQLServer.Jobs.JobSchedule schedV6;
            for (int i = 0; i < jobSchedules.Count; i++)
            {
                schedV6 = jobSchedules[i];
                schedProp = new ScheduleProperties(conn);

                schedProp.ActionType = action;
                schedProp.ID = schedV6.ID;
                schedProp.Name = schedV6.Name;
                schedProp.Enabled = schedV6.Enabled;

                if (schedV6.FrequencyType == 1 ||
                    schedV6.FrequencyType == 64 ||
                    schedV6.FrequencyType == 128)
                {
                    schedProp.Type = (EnumScheduleType)schedV6.FrequencyType;
                }
                else
                {
                    schedProp.Type = EnumScheduleType.Recurring;
                    // Both monthly codes map to Monthly. FixedDayOfMonth records which one was
                    // used, and that choice later decides how FrequencyInterval is read.
                    if (schedV6.FrequencyType == 16 || schedV6.FrequencyType == 32)
                    {
                        schedProp.FrequencyType = EnumScheduleFrequencyType.Monthly;
                        schedProp.FixedDayOfMonth = (schedV6.FrequencyType == 16);
                    }
                    else if (schedV6.FrequencyType == 4)
                    {
                        schedProp.FrequencyType = EnumScheduleFrequencyType.Daily;
                    }
                    else if (schedV6.FrequencyType == 8)
                    {
                        schedProp.FrequencyType = EnumScheduleFrequencyType.Weekly;
                    }
                }

                if (schedProp.Type == EnumScheduleType.OneTime)
                {
                    // A one-time schedule folds its start time into one value: the date's ticks
                    // plus the time's ticks. For example, a date at midnight plus a 14:30 time
                    // gives that date at 14:30. For this reason DailyStartTime is not set for
                    // one-time schedules further down.
                    schedProp.OneTimeStartDataTime = new DateTime(schedV6.ActiveStartDate.Ticks).AddTicks(schedV6.ActiveStartTime.Ticks);
                }
                else
                {
                    schedProp.StartDate = schedV6.ActiveStartDate;
                }

                // An end date at or beyond 9999-01-01 is treated as "no end date"; anything
                // earlier turns UseEndDate on.
                schedProp.UseEndDate = (schedV6.ActiveEndDate < new DateTime(9999, 1, 1));
                if (schedProp.UseEndDate)
                {
                    schedProp.EndDate = schedV6.ActiveEndDate;
                }

                if (schedProp.Type == EnumScheduleType.Recurring)
                {
                    switch (schedProp.FrequencyType)
                    {
                        case EnumScheduleFrequencyType.Daily:
                            schedProp.RecursEveryDay = schedV6.FrequencyInterval;
                            break;
                        case EnumScheduleFrequencyType.Weekly:
                            // FrequencyInterval is a day bitmask from Sunday (1) to Saturday (64).
                            // For example, 42 = 2 + 8 + 32 selects Monday, Wednesday and Friday.
                            schedProp.EveryWeekOnSunday = ((schedV6.FrequencyInterval & 1) == 1 ? true : false);
                            schedProp.EveryWeekOnMonday = ((schedV6.FrequencyInterval & 2) == 2 ? true : false);
                            schedProp.EveryWeekOnTuesday = ((schedV6.FrequencyInterval & 4) == 4 ? true : false);
                            schedProp.EveryWeekOnWednesday = ((schedV6.FrequencyInterval & 8) == 8 ? true : false);
                            schedProp.EveryWeekOnThursday = ((schedV6.FrequencyInterval & 16) == 16 ? true : false);
                            schedProp.EveryWeekOnFriday = ((schedV6.FrequencyInterval & 32) == 32 ? true : false);
                            schedProp.EveryWeekOnSaturday = ((schedV6.FrequencyInterval & 64) == 64 ? true : false);
                            break;
                        case EnumScheduleFrequencyType.Monthly:
                            // For a fixed-day monthly schedule the interval is the day of the
                            // month, so 15 means the 15th. Otherwise it is cast to
                            // EnumScheduleDayOfWeek.
                            if (schedProp.FixedDayOfMonth)
                            {
                                schedProp.RecursEveryMonthDay = schedV6.FrequencyInterval;
                            }
                            else
                            {
                                schedProp.EveryMonthDayOfWeek = (EnumScheduleDayOfWeek)schedV6.FrequencyInterval;
                            }
                            break;
                    }
                }

                // A sub-day type of 1 means the schedule runs once per day. Any other value means
                // many times per day. The interval type and value are copied only for recurring
                // schedules.
                if (schedV6.FrequencySubdayType == 1)
                {
                    schedProp.OccursOnce = EnumDailyFrequencyType.Once;
                }
                else
                {
                    schedProp.OccursOnce = EnumDailyFrequencyType.ManyTimes;
                    if (schedProp.Type == EnumScheduleType.Recurring)
                    {
                        schedProp.OccursManyTimes.Type = (EnumDailyOccurenceTimeInterval)schedV6.FrequencySubdayType;
                        schedProp.OccursManyTimes.Value = schedV6.FrequencySubdayInterval;
                    }
                }

                // The relative week number is copied for every schedule type, not only for
                // relative monthly ones.
                schedProp.EveryMonthWeekNumber = (EnumWeekNumber)schedV6.FrequencyRelativeInterval;

                if (schedProp.Type == EnumScheduleType.Recurring)
                {
                    if (schedProp.FrequencyType == EnumScheduleFrequencyType.Monthly || schedProp.FrequencyType == EnumScheduleFrequencyType.Weekly)
                    {
                        if (schedProp.FrequencyType == EnumScheduleFrequencyType.Weekly)
                        {
                            schedProp.RecursEveryWeek = schedV6.FrequencyRecurrenceFactor;
                        }
                        else
                        {
                            schedProp.RecursEveryMonth = schedV6.FrequencyRecurrenceFactor;
                        }
                    }
                }

                if (schedProp.Type != EnumScheduleType.OneTime)
                {
                    schedProp.DailyStartTime = schedV6.ActiveStartTime;
                }

                schedProp.DailyEndTime = schedV6.ActiveEndTime;

                schedProp.Description = schedV6.Description;
                // SetInitialState runs after every field is assigned, so the schedule's baseline
                // matches the loaded row and the loading itself does not count as an edit.
                schedProp.SetInitialState();

                scheds.Add(schedProp);
            }

            return scheds;
        }

		/// <summary>
		/// Starts a new job with no steps. The category defaults to the first category the server
		/// returns, and the owner defaults to the connection's default login. No snapshot is taken,
		/// so InitialData stays null.
		/// </summary>
		public JobProperties(DTrl.ITrl trl, Enums.EnumActionType action, int? nnJobCategoryID)
		{
			m_trl = trl;
			m_con = m_trl.Connection;
			
			this.actionType = action;
			this.m_steps = new List<JobStepProperties>();

			init(m_trl.Connection, action, nnJobCategoryID);

			if(categories.Count>0)
			{
				this.category = categories[0];
			}
			owner = Toad.SqlServer.Common.Utils.GetDefaultLogin(m_con);
		}
	
		/// <summary>
		/// Shared setup for both constructors. It needs m_con already set because LoadLogins reads
		/// it. The category ID is assigned only when one is supplied, so a null argument leaves any
		/// earlier value.
		/// </summary>
		private void init(DbAccess.IConnection con, Enums.EnumActionType action, int? nnJobCategoryID)
		{
			this.LoadLogins();
            if (nnJobCategoryID.HasValue)
            {
                this.CategoryID = nnJobCategoryID;
            }
			
			// Job Categories
			this.categories = TrlSQLServer.Logins.CategoryListTrl.GetCategoryListTrl(con).CategoryList;

			// Get the list of operators and select the first one (alphabetical)
			this.operators = TrlSQLServer.Operators.OperatorListTrl.GetOperatorListTrl(con).Names;
			// After sorting, operators[0] is the alphabetically first name. It becomes the default
			// for all three notification channels.
			this.operators.Sort();

			if(operators.Count>0)
			{
				//set default arguments
				this.emailName = operators[0];
				this.pagerName = operators[0];
				this.netName = operators[0];
			}
		}

		/// <summary>
		/// Alerts linked to the job. Entries whose Action is Create or CreateLike are bound to the
		/// job by both scripts.
		/// </summary>
		private List<AlertInfo> alerts = new List<AlertInfo>();
		[Browsable(false)]
		public List<AlertInfo> Alerts
		{
			get { return alerts; }
		}

		public Guid? JobID
        {
			get { return m_jobID; }
            set { m_jobID = value; }
        }

		/// <summary>
		/// Loaded alerts removed by the user. InvalidateOwnTrls refreshes their caches.
		/// </summary>
		List<AlertInfo> deletedAlerts = new List<AlertInfo>();
		/// <summary>
		/// Only alerts whose Action is Alter are queued. An alert added in the editor and removed
		/// again needs no server-side cleanup.
		/// </summary>
		public void RemoveAlert(AlertInfo alert)
		{
			alerts.Remove(alert);
			if(alert.Action == Enums.EnumActionType.Alter)
				deletedAlerts.Add(alert);
		}

		#region Refresh lists
		/// <summary>
		/// Re-reads the job's alerts and drops every bound alert whose name the server no longer
		/// reports. Alerts marked NotBindToJob are always kept. For example, if the server now
		/// lists only "A1" and the editor holds bound "A1" and "A2" plus an unbound "A3", then "A2"
		/// is removed.
		/// </summary>
		public void RefreshAlertsList(DbAccess.IConnection connection)
		{
			TrlSQLServer.Jobs.JobAlertsTrl altrl = new TrlSQLServer.Jobs.JobAlertsTrl(m_trl.Location + "/JOBALERTS", m_trl.Connection);
			List<AlertInfo> jobAlertsList = altrl.GetAlertsList;
			// The loop walks a copy because it removes entries from alerts itself.
			List<AlertInfo> clonedAlertsList = new List<AlertInfo>(alerts);
			// When the server reports no alerts, all bound alerts are cleared; alerts that are
			// not yet bound are kept.
			if(jobAlertsList.Count == 0)
			{
				alerts.RemoveAll(delegate(AlertInfo a) { return !a.NotBindToJob; });
				return;
			}
			int cnt=-1;
			foreach(AlertInfo ainf in clonedAlertsList)
			{
				cnt = jobAlertsList.FindIndex(delegate(AlertInfo origAlertInfo)
				{
					return origAlertInfo.Name == ainf.Name;
				});
				if(cnt<0 && !ainf.NotBindToJob)
				{
					alerts.Remove(ainf);
				}
			}
		}

		/// <summary>
		/// Rebuilds the login list as Windows logins followed by SQL Server logins, then sorts the
		/// merged list.
		/// </summary>
		public void LoadLogins()
		{
			// Logins
            TrlSQLServer.Logins.LoginListTrl loginList = TrlSQLServer.Logins.LoginListTrl.GetLoginListTrl(m_con);

			logins.Clear();
			logins.AddRange(loginList.WindowsLoginNames);
			logins.AddRange(loginList.SQLServerLoginNames);
			logins.Sort();
		}

		#region Operator info

		/// <summary>
		/// Target Servers in the Multi-Server environment.
		/// </summary>
		public List<JobServerInfo> TargetServers
		{
			// Reading this property can query the server: the first read triggers
			// RefreshTargetServersList on the job's own connection.
			get
			{
				if (m_targetServers == null)
				{
					this.RefreshTargetServersList(m_trl.Connection);
				}
				return m_targetServers;
			}
		}

		/// <summary>
		/// Indicates if the job is being created on the local or a remote computers.
		/// True - remote computer.
		/// False - local computer.
		/// </summary>
		public bool HasTarget
		{
			get
			{
				return m_hasTarget;
			}
			set
			{
				m_hasTarget = value;
			}
		}

		/// <summary>
		/// Rebuilds the target-server list from fresh data. Both TRL caches are invalidated before
		/// reading. A server is checked when the job's server list contains its key. For example,
		/// targets {1, 2, 3} with job servers {2} give three entries, of which only server 2 is
		/// checked, and HasTarget becomes true.
		/// </summary>
		public void RefreshTargetServersList(DbAccess.IConnection connection)
		{
			TrlSQLServer.Jobs.TargetServerListTrl targetListTrl = TrlSQLServer.Jobs.TargetServerListTrl.GetTargetServerListTrl(connection);
			targetListTrl.InvalidateCache();
			TrlSQLServer.Jobs.JobServerListTrl jobServerListTrl = null;
			// The job's server list is looked up only for a loaded job, using the parser schema
			// read as a job GUID. For a new job no entry is checked and HasTarget ends up false.
			if (m_trl.Parser.Schema != null && m_trl is TrlSQLServer.Jobs.JobTrl)
			{
	            // Job Servers load parameters.
				jobServerListTrl = TrlSQLServer.Jobs.JobServerListTrl.GetJobServerListTrl(connection, new Guid(m_trl.Parser.Schema));
				jobServerListTrl.InvalidateCache();
			}

			Dictionary<int, string> targetServers = targetListTrl.GetTargetServers();
			Dictionary<int, string> jobServers = jobServerListTrl==null ? null : jobServerListTrl.GetJobServers();

			// All available servers populated by the corresponding TRLs.
			if (m_targetServers == null)
				m_targetServers = new List<JobServerInfo>();
			m_targetServers.Clear();
			this.m_hasTarget = false;
			JobServerInfo info;
			foreach(KeyValuePair<int, string> target in targetServers)
			{
				info = new JobServerInfo(target.Key, target.Value);
				info.Checked = (jobServers!=null ? jobServers.ContainsKey(target.Key) : false);
				m_targetServers.Add(info);
				if (info.Checked)
					this.m_hasTarget = true;
			}
		}
		#endregion

		#region Initial Data
		/// <summary>
		/// Must run after all loaded values are set. Every later alter script diffs against what
		/// this captures.
		/// </summary>
		public void InitializeInitialData()
		{
			m_initialData = getJobData();
		}

		/// <summary>
		/// Copies the current properties into a new JobData. A missing start step is stored as 0.
		/// Only checked target servers are kept, and each is cloned, so later toggles on the live
		/// list do not change the snapshot. Reading TargetServers here can trigger a server query.
		/// </summary>
		JobData getJobData()
		{
			JobData jData;
			jData = new JobData();

			jData.ApplicationLogCondition = this.LogCondition;

			jData.Category = this.Category;
			jData.CategoryID = this.CategoryID;

			jData.DeleteCondition = this.DeleteCondition;
			jData.DeleteJob = this.DeleteJob;

			jData.Description = this.Description;
			jData.Enabled = this.Enabled;

			jData.Mail = this.EmailName;
			jData.MailCondition = this.EmailCondition;

			jData.Name = this.Name;
			jData.Net = this.NetName;
			jData.NetCondition = this.NetCondition;
			jData.Owner = this.Owner;
			jData.Pager = this.PagerName;
			jData.PagerCondition = this.PagerCondition;

			jData.UseMail = this.EmailNotify;
			jData.UseNet = this.NetNotify;
			jData.UsePager = this.PagerNotify;
			jData.ApplicationLog = this.LogEvent;
			jData.StartStep = (this.StartStep == null) ? 0 : this.StartStep.ID;

			foreach(JobServerInfo jInfo in this.TargetServers)
			{
				if(jInfo.Checked)
				{
					jData.TargetServers.Add((JobServerInfo)jInfo.Clone());
				}
			}
			return jData;
		}
		#endregion
		#endregion
		#endregion

		#region Script Generation
		#region Create Script
		/// <summary>
		/// Builds the full create batch in dependency order. First the job-ID variable is declared
		/// and the job added. Then come its steps, the start step, the job servers, the schedules,
		/// and finally the alert bindings. Each later statement uses the job variable filled by
		/// sp_add_job's OUTPUT parameter.
		/// </summary>
		public string GenerateCreateScript()
		{
			StringBuilder sbScript = new StringBuilder();

			sbScript.AppendFormat("DECLARE {0} BINARY(16)", this.JobIDVariableNameOverriding); 
			sbScript.AppendLine();
			sbScript.AppendLine();

			// check for existence
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				// With the existence check enabled, the variable is first loaded from
				// msdb.dbo.sysjobs by name. Only the sp_add_job call below sits inside the IF ...
				// BEGIN / END; everything after END runs either way.
				sbScript.AppendFormat("SELECT {0} = job_id FROM msdb.dbo.sysjobs WHERE name = N'{1}'", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(name));
				sbScript.AppendLine();
				sbScript.AppendFormat("IF ({0} is NULL) ", JobIDVariableNameOverriding); 
				sbScript.AppendLine();
                sbScript.AppendLine("BEGIN");
				// Wrap the existence check around the following function calls.
			}
			sbScript.AppendFormat("EXECUTE msdb.dbo.sp_add_job @job_id = {0} OUTPUT, @job_name = N'{1}'", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(name));
			sbScript.AppendFormat(",{0}   @enabled = {1}", Environment.NewLine, (enabled ? 1 : 0));
			if (!String.IsNullOrEmpty(owner))
			{
				sbScript.AppendFormat(",{0}   @owner_login_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(owner));
			}
			if (!String.IsNullOrEmpty(Description))
			{
				sbScript.AppendFormat(",{0}   @description = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(Description));
			}
			// A known category ID takes precedence over the category name.
			if (this.CategoryID != null)
			{
				sbScript.AppendLine(",").Append("   @category_id = ").Append(SqlServerDoeUtils.DoeUtils.IntToScriptString(this.CategoryID.Value));
			}
			else
			{
				sbScript.AppendFormat(",{0}   @category_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(category));
			}
			// Each channel scripts its level as 0 when off, or as the enum value when on. The
			// operator-name parameter is emitted only for channels that are on.
			sbScript.AppendFormat(",{0}   @notify_level_eventlog = {1}", Environment.NewLine, (LogEvent ? (int)logCondition : 0));
            sbScript.AppendFormat(",{0}   @notify_level_email = {1}", Environment.NewLine, (EmailNotify ? (int)EmailCondition : 0));
            if (this.EmailNotify)
            {
                sbScript.AppendFormat(",{0}   @notify_email_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(EmailName));
            }
            sbScript.AppendFormat(",{0}   @notify_level_netsend = {1}", Environment.NewLine, (NetNotify ? (int)NetCondition : 0));
            if (this.NetNotify)
            {
                sbScript.AppendFormat(",{0}   @notify_netsend_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(NetName));
            }
            sbScript.AppendFormat(",{0}   @notify_level_page = {1}", Environment.NewLine, (PagerNotify ? (int)PagerCondition : 0));
            if (this.PagerNotify)
            {
                sbScript.AppendFormat(",{0}   @notify_page_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(PagerName));
            }
			sbScript.AppendFormat(",{0}   @delete_level = {1}", Environment.NewLine, (DeleteJob ? (int)DeleteCondition : 0));
			sbScript.AppendLine(";");
			sbScript.AppendLine();

			// Wrap the existence check around the preceding function calls.
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				sbScript.AppendLine("END;");
			}

			// Add the steps
            foreach (JobStepProperties step in m_steps)
			{
				// Each step scripts with this job's options, so its output follows the same
				// settings as the job statement.
				step.ScriptOptions = ScriptOptions;

                string sScript = step.GenerateScript(true);

				if (!String.IsNullOrEmpty(sScript))
				{
					sbScript.AppendLine(sScript + ";");
				}
			}

			// Now we set the start step.
            if (this.m_startStep != null)
			{
                // The start step is set after all steps are added, so the step it names already
                // exists in the script.
                sbScript.AppendFormat("EXECUTE msdb.dbo.sp_update_job @job_id = {0}, @start_step_id = {1}", JobIDVariableNameOverriding, this.m_startStep.ID);
				sbScript.AppendLine(";");
			}

			// Now we set the Jobserver list.
			if (this.HasTarget)
			{
				foreach (JobServerInfo si in this.TargetServers)
				{
					if (si.Checked)
					{
						sbScript.AppendFormat("EXECUTE msdb.dbo.sp_add_jobserver @job_id = {0}, @server_name = N'{1}';", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(si.Name));
						sbScript.AppendLine();
					}
				}
			}
			else
			{
				// Without a checked target server, the job is attached to the local server,
				// (LOCAL).
				sbScript.AppendFormat("EXECUTE msdb.dbo.sp_add_jobserver @job_id = {0}, @server_name = N'(LOCAL)';", JobIDVariableNameOverriding);
				sbScript.AppendLine();
			}

            // Schedules - Do this last!!
            {   // Need block to scope the definitions.
                Doe.Base.ScriptOptions scriptOptions = null;
                Doe.Base.ScriptOptions scriptOptionsSchedule = null;
                foreach (ScheduleProperties sInfo in schedules)
                {
                    // Save the full options first.
                    scriptOptions = sInfo.ScriptOptions;

                    // Create a copy of the options with just the Go disabled.
                    scriptOptionsSchedule = scriptOptions.CloneDeep();
                    // The options are deep-cloned with only the batch separator turned off. This
                    // keeps a separator out of the middle of the script, where it would end the
                    // batch that declared the job variable. The finally block restores each
                    // schedule's own options even if scripting throws.
                    scriptOptionsSchedule.BatchSeparatorEnabled = false;
                    sInfo.ScriptOptions = scriptOptionsSchedule;
 
                    // Use the options without the Go to generate the schedule script.
                    try
                    {
                        sInfo.GenerateScript(true, sbScript);
                    }
                    finally
                    {
                        //Return the full scripting options for the rest of the script.
                        sInfo.ScriptOptions = scriptOptions;
                    }
                }
            }
  
			foreach(AlertInfo alert in alerts)
			{
                // Only alerts linked in this session are bound to the new job with
                // sp_update_alert.
                if (alert.Action == Enums.EnumActionType.Create || alert.Action == Enums.EnumActionType.CreateLike)
                {
                    sbScript.AppendFormat("EXECUTE msdb.dbo.sp_update_alert @name = N'{0}', @job_id = {1}", SqlServerDoeUtils.DoeUtils.DuplicateQuotas(alert.Name), JobIDVariableNameOverriding);
                }
				sbScript.AppendLine(";");
			}

			return sbScript.ToString();
        }
        #endregion

		/// <summary>
		/// Returns true when there is no snapshot. Surrounding spaces are ignored, so "Job1 "
		/// against "Job1" counts as unchanged.
		/// </summary>
		public bool IsNameChanged()
		{
			if(this.InitialData == null)
				return true;
			return (InitialData.Name.Trim() != this.Name.Trim());
		}
		#region Alter Script
		/// <summary>
		/// Requires InitialData, which the loading constructor sets. Changed job parameters are
		/// collected first; each fragment starts with a comma so a single sp_update_job prefix can
		/// be inserted in front of them. Step deletes and re-adds, the start step, job-server
		/// changes, schedule deletes and adds, and alert bindings follow. A header declaring and
		/// filling the job variable is prepended only when the body is non-empty.
		/// </summary>
		public string GenerateAlterScript()
		{
			StringBuilder sbScript = new StringBuilder();

			if (InitialData.Name != name)
			{
				sbScript.AppendFormat(",{0}   @new_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(name));
			}
			if (InitialData.Enabled != this.enabled)
			{
				sbScript.AppendFormat(",{0}   @enabled = {1}", Environment.NewLine, (enabled ? 1 : 0));
			}
			if (InitialData.Owner != this.Owner)
			{
				sbScript.AppendFormat(",{0}   @owner_login_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(owner));
			}
			if (InitialData.Description != this.Description)
			{
				sbScript.AppendFormat(",{0}   @description = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(this.Description));
			}

			// A set category ID is scripted only when it differs from the snapshot. Otherwise the
			// code falls back to comparing category names.
			if (this.CategoryID != null && InitialData.CategoryID != this.CategoryID)
			{
				sbScript.AppendLine(",").Append("   @category_id = ").Append(SqlServerDoeUtils.DoeUtils.IntToScriptString(this.CategoryID.Value));
			}
			else if (InitialData.Category != this.Category)
			{
				sbScript.AppendFormat(",{0}   @category_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(this.Category));
			}
			// A level is re-scripted when the channel was switched on or off, or when it stays on
			// with a new condition. The same rule applies to email, net send, pager and delete.
			if (InitialData.ApplicationLog != LogEvent || 
				(LogEvent && LogCondition != InitialData.ApplicationLogCondition))
			{
				sbScript.AppendFormat(",{0}   @notify_level_eventlog = {1}", Environment.NewLine, (LogEvent ? (int)this.logCondition : 0));
			}

			if(InitialData.UseMail != this.EmailNotify || 
				(EmailNotify && EmailCondition != InitialData.MailCondition))
			{
				// Turning a notification off scripts an empty operator name instead of a level.
				if(this.EmailNotify)
				{
					sbScript.AppendFormat(",{0}   @notify_level_email = {1}", Environment.NewLine, (int)this.EmailCondition);
				}
				else
				{
					// delete the operator
					sbScript.AppendFormat(",{0}   @notify_email_operator_name = N''", Environment.NewLine);
				}
			}
			
			// The operator name is scripted on its own whenever it differs from the snapshot while
			// the channel is on, even if the level did not change.
			if(this.EmailNotify && this.EmailName != InitialData.Mail)
			{
				sbScript.AppendFormat(",{0}   @notify_email_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(this.EmailName));
			}
			
			if(InitialData.UseNet != this.NetNotify || 
				(NetNotify && NetCondition != InitialData.NetCondition))
			{
				if(this.NetNotify)
				{
					sbScript.AppendFormat(",{0}   @notify_level_netsend = {1}", Environment.NewLine, (int)this.NetCondition);
				}
				else
				{
					// delete the operator
					sbScript.AppendFormat(",{0}   @notify_netsend_operator_name = N''", Environment.NewLine);
				}
			}

			if(this.NetNotify && this.NetName != InitialData.Net)
			{
				sbScript.AppendFormat(",{0}   @notify_netsend_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(this.NetName));
			}

			if(InitialData.UsePager != this.PagerNotify || 
				(PagerNotify && PagerCondition != InitialData.PagerCondition))
			{
				if(this.PagerNotify)
				{
					sbScript.AppendFormat(",{0}   @notify_level_page = {1}", Environment.NewLine, (int)this.PagerCondition);
				}
				else
				{
					// delete the operator
					sbScript.AppendFormat(",{0}   @notify_page_operator_name = N''", Environment.NewLine);
				}
			}

			if(this.PagerNotify && this.PagerName != InitialData.Pager)
			{
				sbScript.AppendFormat(",{0}   @notify_page_operator_name = N'{1}'", Environment.NewLine, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(this.PagerName));
			}
			
			if(InitialData.DeleteJob != this.DeleteJob || 
				(DeleteJob && DeleteCondition != InitialData.DeleteCondition))
			{
				sbScript.AppendFormat(",{0}   @delete_level = {1}", Environment.NewLine, (DeleteJob ? (int)this.DeleteCondition : 0));
			}

			if(sbScript.Length > 0)
			{
				// For example, a rename alone produces "EXECUTE msdb.dbo.sp_update_job @job_id =
				// @JobID" followed by ",", a new line and "   @new_name = N'...'".
				sbScript.Insert(0, string.Format("EXECUTE msdb.dbo.sp_update_job @job_id = {0}", this.JobIDVariableNameOverriding));
				sbScript.AppendLine();
			}

            // If any step's ID changed, every loaded step is deleted and then scripted again,
            // rather than the script patching individual steps.
            bool fIdChanged = false;
            foreach (JobStepProperties step in m_steps)
            {
                if (step.IsIDChanged)
                {
                    fIdChanged = true;
                    break;
                }
            }

            // The list is keyed by original step ID so deletes can run in ID order. When IDs
            // changed, it holds every loaded step. Queued deleted steps are added only if their
            // key is not there yet, because SortedList.Add throws on a duplicate key.
            SortedList<int, JobStepProperties> delSteps = new SortedList<int, JobStepProperties>(deletedSteps.Count + (fIdChanged ? m_steps.Count : 0));

            if (fIdChanged)
            {
                //in case when steps IDs was changed add to collection all steps and sort them by their step_id
                foreach (JobStepProperties step in m_steps)
                {
                    if (step.InitialStepData != null)
                    {
                        delSteps.Add(step.InitialStepData.ID, step);
                    }
                }
            }

            foreach (JobStepProperties deletedStep in deletedSteps)
            {
                if (!delSteps.ContainsKey(deletedStep.InitialStepData.ID))
                {
                    delSteps.Add(deletedStep.InitialStepData.ID, deletedStep);
                }
            }
			
			IList<JobStepProperties> listDelSteps = delSteps.Values;
			// Deletes run from the highest original ID down. When the server renumbers the steps
			// after a removed one, the IDs still waiting in this loop are unaffected.
			for( int i = listDelSteps.Count-1; i >=0; i-- )
			{
				JobStepProperties info = listDelSteps[i];
				info.GenerateDeleteScript(sbScript);
			}

			foreach(JobStepProperties step in m_steps)
			{
				// The flag tells each step whether all loaded steps were deleted above.
				string strGenerateScript = step.GenerateScript(fIdChanged);
				if(!string.IsNullOrEmpty(strGenerateScript))
				{
					sbScript.AppendLine(strGenerateScript);
				}
			}

			if(this.m_startStep !=null)
			{
                //we have to add initial state in case when new Step was added but new step in the first one
				if (this.m_startStep.ID != this.InitialData.StartStep || fIdChanged)
				{
                    // The start step is re-scripted when its ID differs from the snapshot, or when
                    // the steps were rebuilt and the server-side start step went with them.
                    sbScript.AppendFormat("EXECUTE msdb.dbo.sp_update_job @job_id = {0}, @start_step_id = {1}", JobIDVariableNameOverriding, this.m_startStep.ID);
					sbScript.AppendLine();
				}
			}

			if(this.HasTarget)
			{
				// When switching from local to named targets, (LOCAL) is removed first. Each
				// server is then compared with the snapshot through List.Contains, which depends
				// on JobServerInfo's Equals matching a live entry against its clone.
				if(this.InitialData.TargetServers.Count==0)
				{
					sbScript.AppendFormat("EXECUTE msdb.dbo.sp_delete_jobserver @job_id = {0}, @server_name = N'(LOCAL)';", JobIDVariableNameOverriding);
					sbScript.AppendLine();
				}
				foreach(JobServerInfo info in TargetServers)
				{
					if(this.InitialData.TargetServers.Contains(info))
					{
						//drop it in case when unchecked
						if(!info.Checked)
						{
							sbScript.AppendFormat("EXECUTE msdb.dbo.sp_delete_jobserver @job_id = {0}, @server_name = N'{1}';", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(info.Name));
							sbScript.AppendLine();
						}
					}
					else
					{
						if(info.Checked)
						{
							sbScript.AppendFormat("EXECUTE msdb.dbo.sp_add_jobserver @job_id = {0}, @server_name = N'{1}';", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(info.Name));
							sbScript.AppendLine();
						}
					}
				}
			}
			else
			{
				// When going back to local, every server in the snapshot is removed and (LOCAL) is
				// added again.
				if(this.InitialData.TargetServers.Count>0)
				{
					foreach(JobServerInfo info in InitialData.TargetServers)
					{
						sbScript.AppendFormat("EXECUTE msdb.dbo.sp_delete_jobserver @job_id = {0}, @server_name = N'{1}';", JobIDVariableNameOverriding, SqlServerDoeUtils.DoeUtils.DuplicateQuotas(info.Name));
						sbScript.AppendLine();
					}
					sbScript.AppendFormat("EXECUTE msdb.dbo.sp_add_jobserver @job_id = {0}, @server_name = N'(LOCAL)';", JobIDVariableNameOverriding);
					sbScript.AppendLine();
				}
			}

			// Drop Schedules First !!!
			foreach (ScheduleProperties sInfo in deletedSchedules)
			{
				// Schedules removed in the editor are dropped before the remaining schedules are
				// scripted. An empty delete script adds nothing.
				string strScript = sInfo.GenerateDeleteScript();
				if(!string.IsNullOrEmpty(strScript))
				{
					sbScript.AppendLine(strScript);
				}
			}

            // Schedules - Do this last!!
            {   // Need block to scope the definitions.
                Doe.Base.ScriptOptions scriptOptions = null;
                Doe.Base.ScriptOptions scriptOptionsSchedule = null;
                // Same options swap as in the create script, so the schedule statements stay in
                // the batch that declared the job variable.
                foreach (ScheduleProperties sInfo in schedules)
                {
                    // Save the full options first.
                    scriptOptions = sInfo.ScriptOptions;
   
                    // Create a copy of the options with just the Go disabled.
                    scriptOptionsSchedule = scriptOptions.CloneDeep();
                    scriptOptionsSchedule.BatchSeparatorEnabled = false;
                    sInfo.ScriptOptions = scriptOptionsSchedule;

                    // Use the options without the Go to generate the schedule script.
                    try
                    {
                        sInfo.GenerateScript(true, sbScript);
                    }
                    finally
                    {
                        //Return the full scripting options for the rest of the script.
                        sInfo.ScriptOptions = scriptOptions;
                    }
                }
            }

			foreach(AlertInfo alert in alerts)
			{
				if(alert.Action == Enums.EnumActionType.Create || alert.Action == Enums.EnumActionType.CreateLike)
				{
					sbScript.AppendFormat("EXECUTE msdb.dbo.sp_update_alert @name = N'{0}',{1}   @job_id = {2}", SqlServerDoeUtils.DoeUtils.DuplicateQuotas(alert.Name), Environment.NewLine, this.JobIDVariableNameOverriding);
					sbScript.AppendLine();
				}
			}
            {
                if (sbScript.Length > 0)
                {
                        // The header declares the variable with the binary type string and length
                        // 16. It then sets the variable from the stored JobID cast to
                        // uniqueidentifier. Returning an empty string for an unchanged job lets
                        // GenerateScript add neither a USE statement nor a separator.
                        StringBuilder sbTitleDeclare = new StringBuilder();
                        sbTitleDeclare.Append(Doe.Common.ConstStrings.SqlKeyWord_DECLARE);
                        sbTitleDeclare.Append(" ").Append(this.JobIDVariableNameOverriding).Append(" ");
                        sbTitleDeclare.Append(AttributeUtils.GetScriptString(Enums.EnumDataTypeStandard.binary_));
                        sbTitleDeclare.AppendLine("(16)");

                        sbTitleDeclare.Append(Doe.Common.ConstStrings.SqlKeyWord_SELECT).Append(" ").Append(this.JobIDVariableNameOverriding);
                        sbTitleDeclare.Append(" = CAST(");
                        sbTitleDeclare.Append(SqlServerDoeUtils.DoeUtils.EncloseInScriptStringWithoutN(this.JobID.ToString())).Append(" AS ");
                        sbTitleDeclare.Append(AttributeUtils.GetScriptString(Enums.EnumDataTypeStandard.uniqueidentifier_)).AppendLine(")");

                        sbTitleDeclare.Append(sbScript);

                        return sbTitleDeclare.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

		/// <summary>
		/// Picks the create or alter body from actionType, then wraps it. A USE [msdb] line (plus
		/// an optional separator) goes in front, and an optional sp_start_job line and a final
		/// separator go after. An empty body stays empty, so no wrapper lines are added.
		/// </summary>
		public string GenerateScript()
		{
			string sScript=null;
			if(this.actionType == Enums.EnumActionType.Create || 
				this.actionType == Enums.EnumActionType.CreateLike)
			{
				sScript = GenerateCreateScript();
			}
			else
			{
				sScript = GenerateAlterScript();
			}

			//add USE statement
			if(!string.IsNullOrEmpty(sScript) && ScriptOptions.UseStatementEnabled)
			{
				sScript = "USE [msdb]" + Environment.NewLine + 
					(ScriptOptions.BatchSeparatorEnabled ? SqlServerSettings.Instance.BatchSeparator : string.Empty) +
					Environment.NewLine + 
					Environment.NewLine + sScript;
			}

			// We need to finish the Script before we add the FinalGO.
			if (!String.IsNullOrEmpty(sScript))
			{
				// do we need to run job after creation?
				// it's only valid in case of creation
				if(executeJobImmediatly)
				{
					// Appended only to a non-empty body. The start call reuses the job variable
					// declared at the top of the body.
					sScript += string.Format("EXECUTE msdb.dbo.sp_start_job @job_id = {0};", this.JobIDVariableNameOverriding);
					sScript += Environment.NewLine;
				}
				if (ScriptOptions.BatchSeparatorEnabled)
				{
                    sScript += SqlServerSettings.Instance.BatchSeparator;
					sScript += Environment.NewLine;
				}
			}
			return sScript;
		}

		#endregion

		#region Drop Script
		/// <summary>
		/// Returns an empty string when JobID is null, which is the case for a new job. Otherwise
		/// it deletes the job by GUID and appends a GO according to the options.
		/// </summary>
		public string GenerateDropScript()
		{
			StringBuilder sb = new StringBuilder();

            if (JobID != null)
			{
                // Servers with major version 9 or later also get @delete_unused_schedule=1.
                if (m_con.Version.Major >= 9)
                {
                    sb.AppendFormat("EXEC msdb.dbo.sp_delete_job @job_id={0}, @delete_unused_schedule=1", SqlServerDoeUtils.DoeUtils.EncloseInScriptString(JobID.ToString()));
                }
                else
                {
                    sb.AppendFormat("EXEC  msdb.dbo.sp_delete_job @job_id={0}", SqlServerDoeUtils.DoeUtils.EncloseInScriptString(JobID.ToString()));
                }
				Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, ScriptOptions);
			}
			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// Checks the step flow and returns true only when no warning was found; an empty step list
		/// returns false. It builds an adjacency matrix of success and failure jumps and then
		/// reports three problems: steps not reachable from StartStep, cycles, and a reachable last
		/// step that says go to the next step. StartStep must be set. Matrix columns are step IDs
		/// minus one, so the step at list position k is treated as having ID k + 1.
		/// </summary>
		public bool FindWarnings(out List<ErrorForJob> m_WarCycles, out Hashtable unreachSteps, out bool lastSuccessStepIncorrect, out bool lastFailStepIncorrect)
		{
			try
			{
				bool fResult = true;
				lastFailStepIncorrect = false;
				lastSuccessStepIncorrect = false;
				m_WarCycles = new List<ErrorForJob>();
				unreachSteps = new Hashtable();
				if(Steps.Count==0)
				{
					return false;
				}
				int[,] m_matri = new int[Steps.Count, Steps.Count];

				//own connections only for current step (without histories + with slips)
				for (int i = 0; i < Steps.Count; i++)
				{
					JobStepProperties step = Steps[i];
					if (step.FailAction == EnumFinishJobAction.goToStepID)
					{
                        // A go-to-step target outside 1..Count adds no edge. For example, with 3
                        // steps a failure target of 5 is ignored.
                        int j = step.FailGoToJobStepID - 1;
						if (0 <= j && j < Steps.Count)
						{
							m_matri[i, j] = 1;
						}
					}
					else if (step.FailAction == EnumFinishJobAction.goToNextStep)
					{
						// A goToNextStep edge exists only while the step's ID is below the step
						// count, so the last step never gets one.
						if (step.ID < Steps.Count)
						{
							m_matri[i, i + 1] = 1;
						}
					}
					else
					{
						m_matri[i, 0] = 0;
					}

					if (step.SuccessAction == EnumFinishJobAction.goToStepID)
					{
						m_matri[i, step.SuccessGoToJobStep.ID - 1] = 1;
					}
					else if (step.SuccessAction == EnumFinishJobAction.goToNextStep && step.ID < Steps.Count)
					{
						m_matri[i, i + 1] = 1;
					}
				}

				// double to find a not compete job
				int[,] m_matri2 = SqlServerDoeUtils.MatrixHelper.GetReachabilityMatrix(m_matri);

				// A column that is 0 in the start step's row of the reachability matrix is
				// unreachable. Every such step is recorded by ID and name; the start step itself
				// is excluded.
				for (int i = 0; i < m_matri2.GetLength(0); i++)
				{
					if (m_matri2[StartStep.ID - 1, i] == 0 && StartStep.ID - 1 != i)
					{
						unreachSteps.Add(Steps[i].ID, Steps[i].Name);
                        //  All tested steps should be listed, so don't cancel the test if a single step is unreachable.
						fResult = false;
					}
				}

				//own check for cycles
				for (int i = 1; i <= m_matri.GetLength(0); i++)
				{
					// searching for paths for certain end number
					List<int[]> allPossiblePath = SqlServerDoeUtils.MatrixHelper.SearchForCircles(m_matri, i);

					for (int j = 0; j < allPossiblePath.Count; j++)
					{
						//if exist cycles then they will be presented in all solutions
						int[] check = allPossiblePath[j];

						//cycle with 1 step is self calling
						ErrorForJob error = new ErrorForJob();
						// Path positions are 0-based, so the path {2, 4} is reported as a jump
						// from step 3 to step 5. A one-element path is a step that jumps to
						// itself, and both of its IDs are then the same.
						error.FirstStepId = check[0] + 1;
						error.SecondStepId = (check.Length > 1) ? error.SecondStepId = check[1] + 1 : error.SecondStepId = check[0] + 1;
						error.SecondStepName = Steps[error.SecondStepId - 1].Name;
						error.FistStepName = Steps[error.FirstStepId - 1].Name;
						m_WarCycles.Add(error);
						fResult = false;
					}
				}

				//check for cycles for the last steps
				if (!unreachSteps.Contains(Steps.Count))
				{
					// Applied only when the last step is reachable: that step has no next step, so
					// goToNextStep on either outcome is flagged.
					if (Steps[m_steps.Count - 1].FailAction == EnumFinishJobAction.goToNextStep)
					{
						fResult = false;
						lastFailStepIncorrect = true;
					}
					if (Steps[m_steps.Count - 1].SuccessAction == EnumFinishJobAction.goToNextStep)
					{
						fResult = false;
						lastSuccessStepIncorrect = true;
					}
				}
				return fResult;
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}

		/// <summary>
		/// When true, GenerateScript appends an sp_start_job call for the job variable to any
		/// non-empty script.
		/// </summary>
		public bool ExecuteJobImmediatly
		{
			get { return executeJobImmediatly; }
			set { executeJobImmediatly = value; }
		}
		bool executeJobImmediatly = false;
	}
}
