/*
 * Builds three DTS packages that copy or move SQL Server databases, stores them on the destination
 * server, and wraps them in a SQL Agent job that can be scheduled, run at once, or both. Start
 * drives the sequence. init fills the source, target and rollback packages from the wizard
 * options. createJob and createJobStep add agent steps that run the source package, copy each
 * database file with shell commands, run the target package and fall back to the rollback package.
 * createSchedule and execJob then act on that job. The shared m_currentState carries the current
 * stage, which raiseEvents turns into progress and completion events and which Start's catch
 * reports on failure, so listeners must attach to the four public events before calling Start.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Threading;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL
{
    /// <summary>
    /// Transfer engine, create transfer steps for generation DTS packages
    /// </summary>
    internal sealed class DBTransferEngineDTS
    {
        #region Fields

        /// <summary>
        /// Transfer properties
        /// </summary>
        private WizardParams m_options;
        /// <summary>
        /// DTS package
        /// </summary>
        private DTS.Package m_packageSource;
        /// <summary>
        /// DTS package
        /// </summary>
        private DTS.Package m_packageTarget;
        /// <summary>
        /// DTS package for rollback
        /// </summary>
        private DTS.Package m_packageRollback;

        /// <summary>
        /// Current transfer state
        /// </summary>
        private TransferEventArgs m_currentState = new TransferEventArgs();
        /// <summary>
        /// Agent job built by Start; it stays null until createJob returns, which is what lets Stop
        /// do nothing when no job exists yet.
        /// </summary>
        private JobPropertiesCopyMoveDB job = null;
        #endregion Fields

        /// <summary>
        /// Only stores the options; no package or job is built until Start runs.
        /// </summary>
        public DBTransferEngineDTS(WizardParams options)
        {
            m_options = options;
        }

        #region Methods

        #region Public

        /// <summary>
        /// Start Transfer
        /// </summary>
        public void Start()
        {
            // Any exception from building packages, creating the job or scheduling it is reported
            // as TransferFailed with whatever stage m_currentState last held, so an exception
            // while saving packages is reported against SavePackageToServer.
            try
            {
                // init must come first, because createJobStep reads the names of the three
                // packages it creates and saves. createJob reports a failed step creation through
                // TransferFailed without throwing, so scheduling and execution below still run on
                // the returned job.
                init();

                //create job
                job = createJob();

                //is schedule?
                if (m_options.ExecuteSchedule)
                    createSchedule(job);
                //is immediate?
                if (m_options.ExecuteImmediate)
                    execJob(job);
            }
            catch (Exception exc)
            {
                OnTransferFailed(new TransferEventArgs(exc.Message, m_currentState.Step, false));
            }

            // Raised on every path, after success or after the failure above, so listeners can
            // treat it as the end of the run.
            OnTransferFinish();
        }

        /// <summary>
        /// Asks the destination server to stop the agent job; any error from that call is
        /// swallowed, and before Start has created the job the method does nothing.
        /// </summary>
        public void Stop()
        {
            if (job != null)
            {
                try {
                    m_options.TargetServer.StopJob(job);
                }
                catch { }
            }
        }
        /// <summary>
        /// Set properties for source connection
        /// </summary>
        private void SetSourceConnectionProperties(DTS.Connection connection)
        {
            // ID 1 is how every task aimed at the source server selects this connection through
            // its ConnectionID.
            connection.ID = 1;
            connection.Name = "SourceConnection";
            connection.DataSource = m_options.SourceServer.TrueServerName;
            connection.UseTrustedConnection = m_options.SourceServer.NTAuth;
            // User name and password are set only for SQL authentication; with Windows
            // authentication the trusted connection carries the identity.
            if (!connection.UseTrustedConnection)
            {
                connection.UserID = m_options.SourceServer.User;
                connection.Password = m_options.SourceServer.Password;
            }
        }


        /// <summary>
        /// Set properties for target connection
        /// </summary>
        private void SetTargetConnectionProperties(DTS.Connection connection)
        {
            // ID 2 is what tasks on the destination server select with ConnectionID = 2, distinct
            // from the source's ID 1 in packages that hold both connections.
            connection.ID = 2;
            connection.Name = "TargetConnection";
            connection.DataSource = m_options.TargetServer.TrueServerName;
            connection.UseTrustedConnection = m_options.TargetServer.NTAuth;
            if (!connection.UseTrustedConnection)
            {
                connection.Password = m_options.TargetServer.Password;
                connection.UserID = m_options.TargetServer.User;
            }
        }

        /// <summary>
        /// RollBack
        /// </summary>
        private void createRollbackDTS()
        {
            // The rollback package connects only to the source server and, for each database,
            // reattaches the original files at their source paths, so a source database detached
            // by the source package can be brought back when a later job step fails.
            m_packageRollback = new DTS.PackageClass();
            m_packageRollback.AutoCommitTransaction = true;
            m_packageRollback.Name = string.Format("{0}_rollback", m_options.PkgName);
            m_packageRollback.FailOnError = false;

            DTS.Connection sourceConnection = m_packageRollback.Connections.New("SQLOLEDB.1");
            SetSourceConnectionProperties(sourceConnection);
            m_packageRollback.Connections.Add(sourceConnection);

            if (m_options.PkgLogMode == LoggingMode.LogFile) m_packageRollback.LogFileName = m_options.PkgLogFile;

            DTS.Step tempStep;
            DTS.Task tempCopyTask;
            DTS.ExecuteSQLTask tempExecTask;
            // Steps get no precedence constraints, so the attach of each database runs
            // independently of the others.
            foreach (DatabaseWrapper v in m_options.Databases)
            {
                tempCopyTask = m_packageSource.Tasks.New("DTSExecuteSQLTask");
                tempCopyTask.Name = string.Format("rollback_{0}", v.DatabaseName);
                tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                tempExecTask.ConnectionID = 1;
                tempExecTask.Name = tempCopyTask.Name;
                // Passing source = true makes GetAttachScript use SourceFilePath and FileName, the
                // files as they sit on the source server.
                tempExecTask.SQLStatement = GetAttachScript(v.DatabaseName, v.DatabaseFiles, true, v.isFileStream);
                m_packageRollback.Tasks.Add(tempCopyTask);

                tempStep = m_packageRollback.Steps.New();
                tempStep.TaskName = tempCopyTask.Name;
                tempStep.Name = string.Format("StepRollback_{0}", v.DatabaseName);
                m_packageRollback.Steps.Add(tempStep);
            }

            // Sets the stage without raising events; init raises the next stage after the loop
            // that calls this method.
            m_currentState.Step = TransferSteps.AddDatabaseObjectsToPackage;
        }

        /// <summary>
        /// Configuration package for source server
        /// </summary>
        private void init()
        {
            // Each stage is stored in m_currentState before raiseEvents, so a later exception in
            // Start is reported against the stage in progress.
            m_currentState.Step = TransferSteps.AddConnectionParamsToPackage;
            raiseEvents();

            // The source package runs first in the job: per database it ends sessions and detaches
            // the database on the source server, and when OverrideIfExists is set it then drops
            // any database of the mapped name on the target.
            m_packageSource = new DTS.PackageClass();
            m_packageSource.AutoCommitTransaction = true;
            m_packageSource.Name = m_options.PkgName;
            m_packageSource.FailOnError = false;

            DTS.Connection sourceConnection = m_packageSource.Connections.New("SQLOLEDB.1");
            SetSourceConnectionProperties(sourceConnection);
            m_packageSource.Connections.Add(sourceConnection);
            
            // The target connection is only added when drop tasks using ConnectionID 2 will be
            // created in this package.
            if (m_options.OverrideIfExists)
            {
                DTS.Connection targetConnection = m_packageSource.Connections.New("SQLOLEDB.1");
                SetTargetConnectionProperties(targetConnection);
                m_packageSource.Connections.Add(targetConnection);
            }
            
            if (m_options.PkgLogMode == LoggingMode.LogFile) m_packageSource.LogFileName = m_options.PkgLogFile;

            // i numbers the tasks and steps per database (bases_0, dropbase_0, ...), keeping names
            // unique across databases so precedence constraints can find a step by its name.
            int i = 0;
            DTS.Step tempStep,tempStep2;
            DTS.Task tempCopyTask;
            DTS.ExecuteSQLTask tempExecTask;
            DTS.PrecedenceConstraint prec;
            //Add Tasks
            foreach (DatabaseWrapper v in m_options.Databases)
            {
                tempCopyTask = m_packageSource.Tasks.New("DTSExecuteSQLTask");

                tempCopyTask.Name = string.Format("bases_{0}", i);
                tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                tempExecTask.ConnectionID = 1;
                tempExecTask.Name = string.Format("bases_{0}", i);
                // The second argument is true for every source version other than 9, which
                // switches the session query to dbo.sysprocesses.
                tempExecTask.SQLStatement = getSqlForSourceBase(v.DatabaseName, m_options.SourceServer.Version != 9);
                m_packageSource.Tasks.Add(tempCopyTask);
                tempStep = m_packageSource.Steps.New();
                tempStep.TaskName = tempCopyTask.Name;
                tempStep.Name = string.Format("StepBases_{0}", i);
                m_packageSource.Steps.Add(tempStep);

                if (m_options.OverrideIfExists)
                {
                    tempCopyTask = m_packageSource.Tasks.New("DTSExecuteSQLTask");
                    
                    tempCopyTask.Name = string.Format("dropbase_{0}", i);
                    tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                    tempExecTask.ConnectionID = 2;
                    tempExecTask.Name = string.Format("dropbase_{0}", i);
                    tempExecTask.SQLStatement = getDropSql(v.DatabaseMappedName);
                    m_packageSource.Tasks.Add(tempCopyTask);
                    
                    tempStep2 = m_packageSource.Steps.New();
                    tempStep2.TaskName = tempCopyTask.Name;
                    tempStep2.Name = string.Format("StepDropBase_{0}", i);
                    // The drop on the target runs only after this database's detach step
                    // succeeded, so a failed detach leaves an existing target database in place.
                    prec = tempStep2.PrecedenceConstraints.New(string.Format("StepBases_{0}", i));
                    prec.PrecedenceBasis = DTS.DTSStepPrecedenceBasis.DTSStepPrecedenceBasisExecResult;
                    prec.Value = (int)DTS.DTSStepExecResult.DTSStepExecResult_Success;
                    tempStep2.PrecedenceConstraints.Add(prec);

                    m_packageSource.Steps.Add(tempStep2);
                }
                
                i++;
            }

            m_currentState.Step = TransferSteps.AddDatabaseObjectsToPackage;
            raiseEvents();

            // The target package holds both connections: ID 1 for reattaching and dropping on the
            // source, ID 2 for logins and the attach on the target. For each database the
            // constraints below give the order reattach on source, then logins, then
            // drop-and-attach on target, with the source drop also after reattach when the
            // database is moved.
            m_packageTarget = new DTS.PackageClass();
            m_packageTarget.AutoCommitTransaction = true;
            m_packageTarget.Name = string.Format("{0}_target", m_options.PkgName);
            m_packageTarget.FailOnError = false;

            sourceConnection = m_packageTarget.Connections.New("SQLOLEDB.1");
            SetSourceConnectionProperties(sourceConnection);
            m_packageTarget.Connections.Add(sourceConnection);

            DTS.Connection targetConnection1 = m_packageTarget.Connections.New("SQLOLEDB.1");
            SetTargetConnectionProperties(targetConnection1);
            m_packageTarget.Connections.Add(targetConnection1);

            // Reset so step names in this package restart at _0 and match the source package's
            // names index by index.
            i = 0;

            DTS.Step loginsStep;

            foreach (DatabaseWrapper v in m_options.Databases)
            {
                tempCopyTask = m_packageTarget.Tasks.New("DTSExecuteSQLTask");

                tempCopyTask.Name = string.Format("logins_{0}", i);
                tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                tempExecTask.Name = string.Format("logins_{0}", i);
                tempExecTask.ConnectionID = 2;
                // The login script is generated by the source server for the source database name
                // but runs on the target through ConnectionID 2.
                tempExecTask.SQLStatement = m_options.SourceServer.GenerateMoveLoginsScript(v.DatabaseName);
                m_packageTarget.Tasks.Add(tempCopyTask);

                tempStep = m_packageTarget.Steps.New();
                tempStep.Name = string.Format("StepLogins_{0}", i);
                tempStep.TaskName = tempCopyTask.Name;
                m_packageTarget.Steps.Add(tempStep);
                loginsStep = tempStep;

                tempCopyTask = m_packageTarget.Tasks.New("DTSExecuteSQLTask");

                tempCopyTask.Name = string.Format("tables_{0}", i);
                tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                tempExecTask.Name = string.Format("tables_{0}", i);
                tempExecTask.ConnectionID = 2;
                // With source false and OverrideIfExists set, the script drops any existing
                // database of the mapped name before attaching the copied files at TargetFilePath
                // under that name.
                tempExecTask.SQLStatement = getSqlForTargetBase(v.DatabaseMappedName, v.DatabaseFiles, m_options.OverrideIfExists, false, v.isFileStream);

                m_packageTarget.Tasks.Add(tempCopyTask);
                tempStep = m_packageTarget.Steps.New();
                tempStep.Name = string.Format("StepTables_{0}", i);
                tempStep.TaskName = tempCopyTask.Name;
                // The attach on the target waits for this database's logins step to succeed.
                prec = tempStep.PrecedenceConstraints.New(string.Format("StepLogins_{0}", i));
                prec.PrecedenceBasis = DTS.DTSStepPrecedenceBasis.DTSStepPrecedenceBasisExecResult;
                prec.Value = (int)DTS.DTSStepExecResult.DTSStepExecResult_Success;
                tempStep.PrecedenceConstraints.Add(prec);
                m_packageTarget.Steps.Add(tempStep);

                tempCopyTask = m_packageTarget.Tasks.New("DTSExecuteSQLTask");

                tempCopyTask.Name = string.Format("reattach_{0}", i);
                tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                tempExecTask.Name = string.Format("reattach_{0}", i);
                tempExecTask.ConnectionID = 1;
                // source = true skips the drop and attaches the original files under the original
                // name on the source server, bringing it back online after the source package
                // detached it.
                tempExecTask.SQLStatement = getSqlForTargetBase(v.DatabaseName, v.DatabaseFiles, m_options.OverrideIfExists, true, v.isFileStream);

                m_packageTarget.Tasks.Add(tempCopyTask);
                tempStep = m_packageTarget.Steps.New();
                tempStep.Name = string.Format("StepReattach_{0}", i);
                tempStep.TaskName = tempCopyTask.Name;
                m_packageTarget.Steps.Add(tempStep);
                // The constraint goes on the logins step, not on this one: logins waits for the
                // reattach to succeed, which puts reattach first in this database's chain although
                // it is created last.
                prec = loginsStep.PrecedenceConstraints.New(string.Format("StepReattach_{0}", i));
                prec.PrecedenceBasis = DTS.DTSStepPrecedenceBasis.DTSStepPrecedenceBasisExecResult;
                prec.Value = (int)DTS.DTSStepExecResult.DTSStepExecResult_Success;
                loginsStep.PrecedenceConstraints.Add(prec);

                // Only a move drops the source database, and only after the reattach succeeded; a
                // plain copy leaves it attached on the source.
                if (v.Move)
                {
                    tempCopyTask = m_packageTarget.Tasks.New("DTSExecuteSQLTask");

                    tempCopyTask.Name = string.Format("dropsource_{0}", i);
                    tempExecTask = tempCopyTask.CustomTask as DTS.ExecuteSQLTask;
                    tempExecTask.Name = string.Format("dropsource_{0}", i);
                    tempExecTask.ConnectionID = 1;
                    tempExecTask.SQLStatement = getDropSql(v.DatabaseName);

                    m_packageTarget.Tasks.Add(tempCopyTask);
                    tempStep = m_packageTarget.Steps.New();
                    tempStep.Name = string.Format("StepDropSource_{0}", i);
                    tempStep.TaskName = tempCopyTask.Name;
                    prec = tempStep.PrecedenceConstraints.New(string.Format("StepReattach_{0}", i));
                    prec.PrecedenceBasis = DTS.DTSStepPrecedenceBasis.DTSStepPrecedenceBasisExecResult;
                    prec.Value = (int)DTS.DTSStepExecResult.DTSStepExecResult_Success;
                    tempStep.PrecedenceConstraints.Add(prec);
                    m_packageTarget.Steps.Add(tempStep);
                }

                i++;
                // Each call replaces m_packageRollback with a fresh package covering every
                // database, so the package built by the last call is the one saved below.
                createRollbackDTS();
            }

            m_currentState.Step = TransferSteps.SavePackageToServer;
            raiseEvents();

            object packageGuid = new object();

            // All three packages are stored on the destination server with its credentials,
            // because the agent job that runs them is created there and refers to each by package
            // name.
            m_packageSource.SaveToSQLServer(m_options.TargetServer.ServerName, m_options.TargetServer.User, m_options.TargetServer.Password,
                m_options.TargetServer.NTAuth ? DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_UseTrustedConnection
                    : DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_Default, string.Empty, string.Empty, string.Empty, ref packageGuid, true);

            m_packageTarget.SaveToSQLServer(m_options.TargetServer.ServerName, m_options.TargetServer.User, m_options.TargetServer.Password,
                m_options.TargetServer.NTAuth ? DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_UseTrustedConnection
                    : DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_Default, string.Empty, string.Empty, string.Empty, ref packageGuid, true);

            m_packageRollback.SaveToSQLServer(m_options.TargetServer.ServerName, m_options.TargetServer.User, m_options.TargetServer.Password,
                m_options.TargetServer.NTAuth ? DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_UseTrustedConnection
                    : DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_Default, string.Empty, string.Empty, string.Empty, ref packageGuid, true);
        }

        /// <summary>
        /// Turns the stage in m_currentState into events: for every stage but the first it first
        /// reports an earlier stage as completed, found by subtracting from the TransferSteps value
        /// (1, or 2 for ExecuteAgentJob), so the enum's declaration order matters. Progress
        /// handlers receive the same m_currentState instance each time, which is changed again at
        /// the next stage.
        /// </summary>
        private void raiseEvents()
        {
            switch (m_currentState.Step)
            {
                case TransferSteps.AddConnectionParamsToPackage:
                    m_currentState.Message = "Add connection params to package.";
                    OnTransferProgress(m_currentState);
                    break;

                case TransferSteps.AddDatabaseObjectsToPackage:
                    OnTransferCompleted(new TransferEventArgs(null, m_currentState.Step - 1, true));
                    m_currentState.Message = "Add database objects to package.";
                    OnTransferProgress(m_currentState);
                    break;

                case TransferSteps.SavePackageToServer:
                    OnTransferCompleted(new TransferEventArgs(null, m_currentState.Step - 1, true));
                    m_currentState.Message = "Save packages to destination server.";
                    OnTransferProgress(m_currentState);
                    break;

                case TransferSteps.CreateAgentJob:
                    OnTransferCompleted(new TransferEventArgs(null, m_currentState.Step - 1, true));
                    m_currentState.Message = "Create SQL Agent job.";
                    OnTransferProgress(m_currentState);
                    break;

                case TransferSteps.ScheduleAgentJob:
                    OnTransferCompleted(new TransferEventArgs(null, m_currentState.Step - 1, true));
                    m_currentState.Message = "Schedule SQL Agent job.";
                    OnTransferProgress(m_currentState);
                    break;

                case TransferSteps.ExecuteAgentJob:
                    OnTransferCompleted(new TransferEventArgs(null, m_currentState.Step - 2, true));
                    m_currentState.Message = "Execute SQL Agent job.";
                    OnTransferProgress(m_currentState);
                    break;
            }
        }

        /// <summary>
        /// Registers the job on the destination server before adding steps, because createJobStep
        /// addresses it by name; the returned job is used by Start even when step creation failed.
        /// </summary>
        private JobPropertiesCopyMoveDB createJob()
        {
            m_currentState.Step = TransferSteps.CreateAgentJob;
            raiseEvents();

            JobPropertiesCopyMoveDB tempJob = new JobPropertiesCopyMoveDB();
            tempJob.Name = m_options.JobName;
            tempJob.AutoDelete = m_options.AutoDeleteJob;

            m_options.TargetServer.ServerAddJob(tempJob);

            if (!createJobStep(tempJob))
                OnTransferFailed(new TransferEventArgs("Cannot create job on destination server.", TransferSteps.CreateAgentJob, false));
            return tempJob;
        }

        /// <summary>
        /// Adds agent steps in order: the source package, one shell step per database file, the
        /// target package, then the rollback package. count is the position of that last rollback
        /// step: with two databases of two and three files, count = 3 + 5 = 8, giving step 1
        /// source, 2 to 6 file copies, 7 target and 8 rollback, so a failed copy or a failed target
        /// package jumps to 8.
        /// </summary>
        private bool createJobStep(JobPropertiesCopyMoveDB job)
        {
            // Success of the source package goes on to the next step; its failure ends the job as
            // failed before any file is copied, without running the rollback step.
            bool status = m_options.TargetServer.CreateJobStepEx(job.Name, m_packageSource.Name, m_options.JobProxyAccount, Objects.StepFinishAction.GoToNextStep, Objects.StepFinishAction.Failure, -1);

            int count = 3; //Initial 3 jobstep
            foreach (DatabaseWrapper v in m_options.Databases)
                count += v.DatabaseFiles.Count;

            string arg;
            // Once a copy step cannot be created, status stays false and the remaining copy steps
            // are skipped; the target and rollback steps are still added afterwards.
            foreach (DatabaseWrapper v in m_options.Databases)
                foreach (DatabaseFileWrapper vv in v.DatabaseFiles)
                    if (status)
                    {
                        arg = string.Empty;

                        if (vv.FileType != FileType.Filestream)
                        {
                            // /Y lets copy overwrite an existing target file when existing
                            // databases may be replaced; without it copy would stop to ask before
                            // overwriting.
                            if (m_options.OverrideIfExists)
                                arg = string.Format("copy \"{0}\" \"{1}\" /Y ", string.Format("{0}\\{1}", vv.SharedFilePath, vv.FileName),
                                     string.Format("{0}\\{1}", vv.TargetFilePath, vv.TargetFileName));
                            else
                                arg = string.Format("copy \"{0}\" \"{1}\"", string.Format("{0}\\{1}", vv.SharedFilePath, vv.FileName),
                                    string.Format("{0}\\{1}", vv.TargetFilePath, vv.TargetFileName));
                        }
                        else
                        {
                            // FILESTREAM data is a folder, so the target folder is created first
                            // and xcopy /E copies it with all subfolders, empty ones included; &
                            // runs xcopy whatever mkdir's outcome.
                            arg = string.Format("mkdir \"{0}\" & ", string.Format("{0}\\{1}", vv.TargetFilePath, vv.TargetFileName));
                            arg += string.Format("xcopy \"{0}\" \"{1}\" /E ", string.Format("{0}\\{1}", vv.SharedFilePath, vv.FileName),
                                    string.Format("{0}\\{1}", vv.TargetFilePath, vv.TargetFileName));
                        }

                        // Step names get a unique suffix from GenerationNameForStep, so files with
                        // the same target name in different databases give distinct step names.
                        status = m_options.TargetServer.CreateJobStep(job.Name, GenerationNameForStep(vv.TargetFileName), arg,
                            m_options.JobProxyAccount, Objects.StepFinishAction.GoToNextStep, Objects.StepFinishAction.GoToStepID, count);
                    }

            // The target package's success ends the job as successful and skips the rollback step;
            // its failure jumps to step count, the rollback.
            m_options.TargetServer.CreateJobStepEx(job.Name, m_packageTarget.Name, m_options.JobProxyAccount, Objects.StepFinishAction.Success, Objects.StepFinishAction.GoToStepID, count);
            // The rollback step ends the job as failed whether or not it succeeds, and the
            // returned status reflects only whether this last step was created.
            status = m_options.TargetServer.CreateJobStepEx(job.Name, m_packageRollback.Name, m_options.JobProxyAccount, Objects.StepFinishAction.Failure, Objects.StepFinishAction.Failure, -1);
            return status;
        }

        /// <summary>
        /// Attaches one daily schedule whose start date and active start time both come from
        /// StartTime, replacing whatever the job's Schedules list held before it is sent to the
        /// server.
        /// </summary>
        private void createSchedule(JobPropertiesCopyMoveDB job)
        {
            m_currentState.Step = TransferSteps.ScheduleAgentJob;
            raiseEvents();

            SchedulePropertiesCopyMoveDB tempSchedule = new SchedulePropertiesCopyMoveDB();
            tempSchedule.NameSchedule = m_options.JobScheduleName;
            tempSchedule.FrequencyType = EnumScheduleFrequencyType.Daily;
            tempSchedule.StartDate = m_options.StartTime;
            tempSchedule.ActiveStartTime = m_options.StartTime;

            job.Schedules = new List<SchedulePropertiesCopyMoveDB>();
            job.Schedules.Add(tempSchedule);
            m_options.TargetServer.JobAddSchedule(job);
        }

        /// <summary>
        /// Starts the job, waits for it to finish, then reports the job history together with the
        /// outcome. Every error here becomes TransferFailed for ExecuteAgentJob instead of being
        /// thrown, so Start's catch never sees it.
        /// </summary>
        private void execJob(JobPropertiesCopyMoveDB job)
        {
            m_currentState.Step = TransferSteps.ExecuteAgentJob;
            raiseEvents();

            try
            {
                OnTransferProgress(new TransferEventArgs(string.Empty, TransferSteps.ExecuteAgentJob, true));

                object oTarget = new object();                

                m_options.TargetServer.StartJob(job);

                // The pause gives the agent time to start the job before the first status read; an
                // immediate read could still find the job idle and end the wait at once.
                Thread.Sleep(1000);

                bool waitJobEnd = true;

                while (waitJobEnd)
                {
                    // Polls without a timeout until the run status equals 4, so a job that never
                    // reaches it blocks this thread; a status that can't be read fails the step.
                    int runStatus = m_options.TargetServer.GetCurrentRunStatusJob(job);
                    if (runStatus == int.MinValue)
                    {
                        OnTransferFailed(new TransferEventArgs("Job status is not accessible.", TransferSteps.ExecuteAgentJob, false));
                        return;
                    }

                    if (runStatus == (int)EnumJobExecutionStatus.Idle) // end status
                        waitJobEnd = false;
                    else
                        Thread.Sleep(300); // wait and try again
                }

                // History entries are joined with a blank line between them; an empty history or a
                // failure reading it puts a fixed message in the log, and the job's outcome is
                // still checked.
                string log = string.Empty;

                try
                {
                    List<string> results = m_options.TargetServer.GetQueryResults(job);

                    if (results.Count > 0)
                    {
                        foreach (string result in results)
                            log += result + Environment.NewLine + Environment.NewLine;
                    }
                    else
                    {
                        log = "No history for job available.";
                    }
                }
                catch
                {
                    log = "History for job is not accessible.";
                }

                // An outcome of 0 is reported as failure with the history as the message; any
                // other value is reported as completion.
                if (m_options.TargetServer.GetLastRunOutcome(job) == 0)
                    OnTransferFailed(new TransferEventArgs(log, TransferSteps.ExecuteAgentJob, false));
                else
                    OnTransferCompleted(new TransferEventArgs(log, TransferSteps.ExecuteAgentJob, true));
            }
            catch (Exception exc)
            {
                OnTransferFailed(new TransferEventArgs(exc.Message, TransferSteps.ExecuteAgentJob, false));
            }
        }

        #endregion Public

        #region Private

        
        /// <summary>
        /// Add script KILL Connections
        /// </summary>
        private static string getSqlForSourceBase(string dbname, bool is2000)
        {
            // Builds a T-SQL batch that, from master, walks a cursor over every session whose dbid
            // matches the database, KILLs each one, then runs sp_detach_db with skipchecks 'true'
            // so the files are free to be copied. is2000 picks dbo.sysprocesses instead of
            // sys.sysprocesses for the session list; the AppendFormat lines add no line break,
            // which the following statements tolerate because each ends with a semicolon.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("USE master;");
            sb.AppendLine("declare @sess_id nvarchar(10);");
            
            if( !is2000 )
                sb.AppendFormat("declare records cursor LOCAL for select spid from sys.sysprocesses where dbid = db_id({0});",DoeUtils.EncloseInScriptString(dbname));
            else
                sb.AppendFormat("declare records cursor LOCAL for select spid from dbo.sysprocesses where dbid = db_id({0});",DoeUtils.EncloseInScriptString(dbname));

            sb.AppendLine("open records;");
            sb.AppendLine("fetch NEXT from records into @sess_id;");
            sb.AppendLine("while @@FETCH_STATUS = 0");
            sb.AppendLine("begin");
            // Each session id is printed before it is killed, so it appears in the task's output.
            sb.AppendLine("print @sess_id;");
            sb.AppendLine("exec (N'kill ' + @sess_id);");
            sb.AppendLine("fetch NEXT from records into @sess_id;");
            sb.AppendLine("end;");          
            sb.AppendFormat("exec sp_detach_db {0}, 'true';", DoeUtils.EncloseInScriptString(dbname));

            sb.AppendLine();
            // The batch separator from the settings closes the script, as in the other script
            // builders here.
            sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);

            return sb.ToString();
        }

        /// <summary>
        /// Add script for transfer database from source to target server
        /// </summary>
        /// <param name="dbName">Database name for transfer</param>
        /// <param name="files">Database files</param>
        /// <param name="dropIfExists">Drop database if exists?</param>
        /// <returns>SQL script</returns>
        private static string getSqlForTargetBase(string dbName, List<DatabaseFileWrapper> files, bool dropIfExists,bool source, bool isFileStream)
        {
            // source selects between the two uses: true yields only an attach of the original
            // files for the reattach on the source, false may put a drop of an existing database
            // in its own batch before the attach of the target copies.
            StringBuilder sb = new StringBuilder();            

            if (dropIfExists && !source)
            {
                sb.AppendFormat("if db_id ({0}) is not null", DoeUtils.EncloseInScriptString(dbName));
                sb.AppendLine();
                sb.AppendFormat("drop database {0};", DoeUtils.EncloseInSquareBrackets(dbName));
                sb.AppendLine();
                sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            }

            sb.Append(GetAttachScript(dbName, files, source,isFileStream));   

            return sb.ToString();
        }

        /// <summary>
        /// Lists every file in the order given, using SourceFilePath and FileName when source is
        /// true and TargetFilePath and TargetFileName otherwise. Ordinary databases use
        /// sp_attach_db with the quoted paths as arguments; a FILESTREAM database uses CREATE
        /// DATABASE ... FOR ATTACH with one (FILENAME = ...) entry per file, so two files give two
        /// comma-separated entries.
        /// </summary>
        private static string GetAttachScript(string dbName, List<DatabaseFileWrapper> files, bool source, bool isFileStreamDB)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder fileList = new StringBuilder();

            if (!isFileStreamDB)
            {
                foreach (DatabaseFileWrapper file in files)
                {
                    // A comma goes before every file but the first, detected by the list still
                    // being empty.
                    if (!string.IsNullOrEmpty(fileList.ToString())) fileList.Append(", ");

                    if (source) fileList.Append(DoeUtils.EncloseInScriptString(file.SourceFilePath + "\\" + file.FileName));
                    else fileList.Append(DoeUtils.EncloseInScriptString(file.TargetFilePath + "\\" + file.TargetFileName));
                }

                sb.AppendFormat("exec sp_attach_db {0}, {1};", DoeUtils.EncloseInScriptString(dbName), fileList);
                sb.AppendLine();
                sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            }
            else // db has filestreamfile
            {
                foreach (DatabaseFileWrapper file in files)
                {
                    if (!string.IsNullOrEmpty(fileList.ToString())) fileList.Append(", ");

                    if (source) fileList.Append("( FILENAME = " + DoeUtils.EncloseInScriptString(file.SourceFilePath + "\\" + file.FileName) + ")");
                    else fileList.Append("( FILENAME = " + DoeUtils.EncloseInScriptString(file.TargetFilePath + "\\" + file.TargetFileName) + ")");
                }

                sb.AppendFormat("CREATE DATABASE {0} ON {1} FOR ATTACH; ", DoeUtils.EncloseInSquareBrackets(dbName), fileList);
                sb.AppendLine();
                sb.AppendLine(SqlServerSettings.Instance.BatchSeparator); 
            }


            return sb.ToString();
        }

        /// <summary>
        /// Drop database
        /// </summary>
        /// <param name="dbName">Database for drop</param>
        /// <returns>SQL script</returns>
        private static string getDropSql(string dbName)
        {
            // Drops the database only when db_id finds it, so the script also runs cleanly when
            // the name does not exist; the name is quoted as a string for db_id and bracketed for
            // DROP DATABASE.
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("if db_id ({0}) is not null", DoeUtils.EncloseInScriptString(dbName));
            sb.AppendLine();
            sb.AppendFormat("drop database {0};", DoeUtils.EncloseInSquareBrackets(dbName));
            sb.AppendLine();
            sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);

            return sb.ToString();
        }

        /// <summary>
        /// Appends an underscore and a 32-digit hex GUID to "Copy/Move file &lt;name&gt;" and keeps
        /// the result at most 128 characters. When too long, the 33-character suffix is inserted at
        /// 128 - 33 = 95 and everything from 128 on is cut: a 100-character file name gives 15 +
        /// 100 + 33 = 148 characters, and removing the trailing 20 truncates the file name but
        /// keeps the whole suffix.
        /// </summary>
        private string GenerationNameForStep(string fileName)
        {
            StringBuilder name = new StringBuilder();

            name.AppendFormat("Copy/Move file {0}", fileName);
            string tempStr = string.Format("_{0}", Guid.NewGuid().ToString("N"));

            if ((name.Length + tempStr.Length) >= 128)
            {
                name.Insert(128 - tempStr.Length, tempStr);
                name.Remove(128, name.Length - 128);
            }
            else
                name.Append(tempStr);

            return name.ToString();
        }

        #endregion Private

        #endregion Methods

        #region Events
        /// <summary>
        /// The public events wrap private ones; subscribing and unsubscribing go straight to them,
        /// and the On... methods below invoke them only when a handler is attached.
        /// </summary>
        public event TransferEventHandler TransferProgress
        {
            add { em_transferProgress += value; }
            remove { em_transferProgress -= value; }
        }
        public event TransferEventHandler TransferFailed
        {
            add { em_transferFailed += value; }
            remove { em_transferFailed -= value; }
        }
        public event TransferEventHandler TransferCompleted
        {
            add { em_transferCompleted += value; }
            remove { em_transferCompleted -= value; }
        }
        public event EventHandler TransferFinish
        {
            add { em_transferFinish += value; }
            remove { em_transferFinish -= value; }
        }
        private event EventHandler em_transferFinish;
        private event TransferEventHandler em_transferProgress;
        private event TransferEventHandler em_transferFailed;
        private event TransferEventHandler em_transferCompleted;

        private void OnTransferProgress(TransferEventArgs e)
        {
            if (em_transferProgress != null)
                em_transferProgress(this, e);
        }
        private void OnTransferFailed(TransferEventArgs e)
        {
            if (em_transferFailed != null)
                em_transferFailed(this, e);
        }
        private void OnTransferCompleted(TransferEventArgs e)
        {
            if (em_transferCompleted != null)
                em_transferCompleted(this, e);
        }
        private void OnTransferFinish()
        {
            if (em_transferFinish != null)
                em_transferFinish(this, EventArgs.Empty);
        }
        #endregion Events
    }
}
