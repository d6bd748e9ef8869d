/*
 * Holds the editable settings of one SQL Server Agent job step for a property grid and turns them
 * into T-SQL that adds, updates or deletes that step through the msdb job step procedures. The
 * constructor picks a default subsystem, loads the database list with "master" selected, builds
 * the run-as user and script language choices, and then builds the success and failure actions.
 * The setters for Database, ScriptLanguage, Servername and SubSystem rebuild dependent lists or
 * raise update notifications, and CalculateVisible shows only the rows that the current subsystem
 * uses. GetJobStepData takes a snapshot in the same shape as InitialStepData, and GenerateScript
 * compares the two field by field so that an altered step scripts only its changed parameters. The
 * step list passed to the constructor is shared with the other steps and supplies the go-to-step
 * targets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// The debugger shows a step as its raw id and name fields, not the properties.
    /// </summary>
    [DebuggerDisplay("{id}, {name}")]
    internal sealed class JobStepProperties : BaseGlobalizedObject, IComparable
    {
        /// <summary>
        /// The list is kept by reference, so steps added to it later become go-to targets the next
        /// time UpdateActions runs. The connection is kept for loading subsystems, databases, users
        /// and proxies, and for checking the server version.
        /// </summary>
        internal JobStepProperties(List<JobStepProperties> jobStepCollection, IConnection connection)
            : base()
        {
            this.jobStepCollection = jobStepCollection;

            // The fallback to index 0 below assumes this list has at least one entry.
            subsystems = SubSystemsListTrl.GetSubSystemsListTrl(connection).SubSystemList;

            // Set SubSystem to default value
            foreach (SubsystemProperties subSystem in subsystems)
            {
                // This is an exact, case-sensitive match on the subsystem name.
                if (subSystem.Name == "TSQL")
                {
                    this.subSystem = subSystem;
                    break;
                }
            }
            // If no subsystem is named exactly "TSQL", the first one loaded becomes the default.
            if (subSystem == null)
            {
                subSystem = subsystems[0];
            }

            // Init has to run before UpdateActions because it stores the connection and builds the
            // database and user lists, which the later steps read.
            Init(connection);

            // With the field defaults, this selects "go to next step" for success and "report
            // failure" for failure.
            UpdateActions();

            // This is set last. A step left as Create is always scripted as a full add; callers
            // that load an existing step set it to Alter.
            actionType = EnumActionType.Create;
        }

        private void Init(IConnection connection)
        {
            // The connection is stored first because reloadDatabasesList, and the Database setter
            // it calls, query through it.
            con = connection;
            DefaultEditable = true;

            reloadDatabasesList();
            scriptLanguageData = new EditorData();
            scriptLanguageData.ValuesList = new System.Collections.ArrayList();
            scriptLanguageData.ValuesList.Add("VBScript");
            scriptLanguageData.ValuesList.Add("JScript");
            // VBScript is the first entry, so it becomes the default language.
            scriptLanguageData.ObjectValue = scriptLanguageData.ValuesList[0];
            // The field scriptLanguage starts as null, so this assignment passes the setter's
            // change check and copies "VBScript" into the field. Later edits take the same path.
            ScriptLanguage = scriptLanguageData;
        }

        #region Properties visible in grid for editing

        [Browsable(false)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [Browsable(false)]
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether ID is changed.
        /// </summary>
        /// <value><c>true</c> if this instance is ID changed; otherwise, <c>false</c>.</value>
        public bool IsIDChanged
        {
            get
            {
                // A new step has no snapshot, so it never reports a changed ID.
                if (InitialStepData == null)
                    return false;
                return InitialStepData.ID != ID;
            }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

        [Browsable(false)]
        public List<JobStepProperties> JobStepCollection
        {
            get { return jobStepCollection; }
        }

        // Database
        [GlobalizedName("Database")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(10)]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [System.ComponentModel.Browsable(true)]
        public EditorData Database
        {
            // The string field is the source of truth; the shared EditorData is re-synced from it
            // on every read.
            get
            {
                databaseData.ToStringValue = database;
                databaseData.ObjectValue = database;
                return databaseData;
            }
            set
            {
                // Only a different database name triggers work. The run-as users belong to a
                // database, so the list is rebuilt first, and then the current user is checked
                // against the new list.
                if (database != (string)value.ObjectValue)
                {
                    database = (string)value.ObjectValue;
                    databaseData.ToStringValue = (string)value.ObjectValue;
                    databaseData.ObjectValue = value.ObjectValue;

                    reload_runAsUserData();
                    testAndSetDefaultRunAsUser();

                    OnPropertiesUpdated(this, null);
                }
            }
        }

        /// <summary>
        /// Rebuilds the run-as choices with ConstStrings.NotSpecified always first, followed by the
        /// users of the current database. Any error while loading users is swallowed, which leaves
        /// only the NotSpecified entry. The user shown before the rebuild is remembered so it can
        /// be kept.
        /// </summary>
        private void reload_runAsUserData()
        {
            string sLastRunAs = string.Empty;
            if (runAsUserData != null)
                sLastRunAs = runAsUserData.ToStringValue;

            runAsUserData = new EditorData();
            runAsUserData.ValuesList = new System.Collections.ArrayList();
            runAsUserData.ValuesList.Clear();
            runAsUserData.ValuesList.Add(ConstStrings.NotSpecified);

            if (!string.IsNullOrEmpty(database))
            {
                try
                {
                    // The query runs only when a database is selected; with no database the list
                    // holds just NotSpecified.
                    runAsUserData.ValuesList.AddRange(
                        UserListTrl.GetUserNameList(con, database).ToArray());
                }
                catch { }
            }
            // If the previous user also exists in the new database (for example "dbo" in both), it
            // stays selected and listeners are notified.
            foreach (string runas in runAsUserData.ValuesList)
            {
                if (sLastRunAs == runas)
                {
                    runAsUserData.ObjectValue = sLastRunAs;
                    runAsUserData.ToStringValue = sLastRunAs;
                    runAsUser = sLastRunAs;
                    OnPropertiesUpdated(this, null);
                    return;
                }
            }
            // On the first build there is no previous choice, so NotSpecified is selected.
            // Otherwise the previous name is kept even though it is missing from the list, and
            // testAndSetDefaultRunAsUser then replaces it.
            if (string.IsNullOrEmpty(sLastRunAs))
            {
                runAsUserData.ObjectValue = ConstStrings.NotSpecified;
                runAsUserData.ToStringValue = ConstStrings.NotSpecified;
                runAsUser = runAsUserData.ObjectValue.ToString();
            }
            else
            {
                runAsUserData.ObjectValue = sLastRunAs;
                runAsUserData.ToStringValue = sLastRunAs;
                runAsUser = sLastRunAs;
            }
        }

        /// <summary>
        /// Makes sure runAsUser is one of the listed values. Reading RunAsUser first copies
        /// runAsUser into the EditorData. If the value is not found, the first entry is used, which
        /// is NotSpecified after reload_runAsUserData. Example: "user1" is absent from the new
        /// database, so runAsUser becomes NotSpecified.
        /// </summary>
        private void testAndSetDefaultRunAsUser()
        {
            if (RunAsUser != null && RunAsUser.ValuesList != null && RunAsUser.ValuesList.Count > 0)
            {
                bool bFoundCurrent = false;
                foreach (object value in RunAsUser.ValuesList)
                {
                    if (value.ToString() == this.runAsUser)
                    {
                        bFoundCurrent = true;
                        break;
                    }
                }
                if (!bFoundCurrent)
                {
                    runAsUser = RunAsUser.ValuesList[0].ToString();
                }
            }
            else
                runAsUser = string.Empty;

        }

        // ExitCode
        [GlobalizedName("Exit code")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(12)]
        [Browsable(true)]
        public int ExitCode
        {
            get
            {
                return exitCode;
            }
            set
            {
                exitCode = value;
            }
        }

        /// <summary>
        /// Handlers are stored in the base Events list under a static key. ScriptLanguage raises
        /// the event only when the language actually changes.
        /// </summary>
        public event EventHandler ScriptLanguageChanged
        {
            add { Events.AddHandler(scriptLanguageChangedEvent, value); }
            remove { Events.RemoveHandler(scriptLanguageChangedEvent, value); }
        }

        // ScriptLanguage
        [GlobalizedName("Script language")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(15)]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [TypeConverter(typeof(EditorDataConverter))]
        [Browsable(true)]
        public EditorData ScriptLanguage
        {
            get
            {
                return scriptLanguageData;
            }
            set
            {
                // The comparison is against the string field, not the EditorData object, which the
                // getter returns as the same instance.
                if (scriptLanguage != (string)value.ObjectValue)
                {
                    scriptLanguageData.ObjectValue = value.ObjectValue;
                    scriptLanguageData.ToStringValue = (string)value.ObjectValue;
                    scriptLanguage = (string)value.ObjectValue;
                    EventHandler handler = (EventHandler)Events[scriptLanguageChangedEvent];
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        // OutputFilename
        [GlobalizedName("Output filename")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(20)]
        [Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Columns.FileSystemBrowseEditor), typeof(UITypeEditor))]
        [Quest.Toad.SqlServer.Doe.Common.Editors.FileSystemBrowseEditor(EnumBrowseType.JobStepOutputFile)]
        [TypeConverter(typeof(EditorDataConverter))]
        [Browsable(true)]
        public EditorData OutputFilename
        {
            get
            {
                // A new EditorData is built on every read and carries the connection along with
                // the filename. Changes made to it are kept only when the object is assigned back
                // through the setter.
                return new EditorData(outputFilename) { Connection = this.con, ObjectValue = outputFilename, ToStringValue = outputFilename };
            }
            set
            {
                outputFilename = (string)value.ObjectValue;
            }
        }

        // Overwrite
        [GlobalizedName("Overwrite mode")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(30)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [Browsable(true)]
        public bool Overwrite
        {
            get
            {
                return overwrite;
            }
            set
            {
                overwrite = value;
            }
        }

        // AppendOutputToStepHistory
        [GlobalizedName("Append output to step history")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(40)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [Browsable(true)]
        public bool AppendOutputToStepHistory
        {
            get
            {
                return appendOutputToStepHistory;
            }
            set
            {
                appendOutputToStepHistory = value;
            }
        }

        // RunAsUser
        [GlobalizedName("Run as user")]
        [GlobalizedCategory("Options")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [PropertyOrder(50)]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        public EditorData RunAsUser
        {
            get
            {
                // Re-syncs the shared EditorData from the string field, as the Database getter
                // does.
                runAsUserData.ToStringValue = runAsUser;
                runAsUserData.ObjectValue = runAsUser;
                return runAsUserData;
            }
            set
            {
                // A null value, a null ObjectValue or an empty string all count as NotSpecified.
                string sNewValue = ConstStrings.NotSpecified;
                string sOldValue = this.runAsUser;

                // An empty old value is treated as NotSpecified, so setting NotSpecified over an
                // empty user does not count as a change.
                if (string.IsNullOrEmpty(sOldValue))
                    sOldValue = ConstStrings.NotSpecified;

                if (value != null && value.ObjectValue != null && !string.IsNullOrEmpty(value.ObjectValue.ToString()))
                    sNewValue = value.ObjectValue.ToString();

                if (sOldValue != sNewValue)
                {
                    if (string.IsNullOrEmpty(((string)value.ObjectValue)))
                        this.runAsUser = ConstStrings.NotSpecified;
                    else
                        this.runAsUser = (string)value.ObjectValue;

                    runAsUserData.ObjectValue = runAsUser;
                    runAsUserData.ToStringValue = runAsUser;
                    // Marks the user as chosen explicitly. GetJobStepData sends the run-as user
                    // only when this flag is set; users restored or defaulted by the reload
                    // methods write runAsUser directly and never set it.
                    runAsUserChanged = true;
                }
            }
        }

        // Servername
        [GlobalizedName("Server name")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(80)]
        [Editor(typeof(ContextDropDownEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Servername
        {
            get
            {
                return _servername;
            }
            set
            {
                // CalculateEditable makes ServerDatabase editable depending on this value, so a
                // real change notifies listeners.
                if (_servername != value)
                {
                    _servername = value;
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Supplies drop-down values only for Servername; any other property gets null. The list
        /// holds the known servers except the one named as the connection's host.
        /// </summary>
        public override EditorData GetEditValuesList(string propertyName)
        {
            EditorData retVal = new EditorData();
            retVal.ValuesList = new System.Collections.ArrayList();
            if (propertyName == "Servername")
            {
                List<DBObjectIDStruct> servers = DatabaseObjectsLoader.GetServers(con);
                // The current name goes at the top unless the loop below will already list it.
                // With host HOST and servers {HOST, S1}: current S1 gives [S1], current HOST gives
                // [HOST], and current S2 gives [S2, S1].
                if (!string.IsNullOrEmpty(_servername))
                {
                    bool bAdd = true;
                    foreach (DBObjectIDStruct item in servers)
                        if (string.Compare(item.ServerName, _servername) == 0 && string.Compare(item.ServerName, con.ConnectOptions.HostName) != 0)
                        {
                            bAdd = false;
                            break;
                        }
                    if (bAdd)
                        retVal.ValuesList.Add(_servername);
                }
                foreach (DBObjectIDStruct item in servers)
                {
                    if (item.ServerName != con.ConnectOptions.HostName)
                        retVal.ValuesList.Add(item.ServerName);
                }
                return retVal;
            }

            return null;
        }

        // ServerDatabase
        [GlobalizedName("Server database")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(90)]
        [Browsable(true)]
        public string ServerDatabase
        {
            get
            {
                return serverDatabase;
            }
            set
            {
                serverDatabase = value;
            }
        }

        // JobIDVariableNameOverriding
        public string JobIDVariableNameOverriding
        {
            get { return sJobIDVariableNameOverriding; }
            set { sJobIDVariableNameOverriding = value; }
        }

        // ProxyAccount
        public string ProxyAccount
        {
            get { return proxyAccount; }
            set { proxyAccount = value; }
        }

        // Proxy
        [GlobalizedName("Proxy account")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(100)]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        public EditorData Proxy
        {
            get
            {
                // The proxy choices are rebuilt on every read. ObjectValue wraps the current
                // account, and the list starts with an empty entry that means no proxy.
                proxyData = new EditorData();
                proxyData.ToStringValue = ProxyAccount;
                proxyData.ValuesList = new System.Collections.ArrayList();
                EditorData eData = new EditorData();
                eData.ToStringValue = ProxyAccount;
                eData.ObjectValue = ProxyAccount;
                proxyData.ObjectValue = eData;
                eData = new EditorData();
                eData.ToStringValue = string.Empty;
                eData.ObjectValue = string.Empty;
                proxyData.ValuesList.Add(eData);
                // Proxy names are loaded only when the server's major version is 9 or higher, and
                // only for the current subsystem's name.
                if (con.Version.Major >= 9)
                {
                    foreach (string proxyName in Quest.Toad.SqlServer.Trl.Jobs.ProxiesListTrl.GetProxiesListTrl(con, subSystem.Name).GetProxies())
                    {
                        eData = new EditorData();
                        eData.ObjectValue = proxyName;
                        eData.ToStringValue = proxyName;
                        proxyData.ValuesList.Add(eData);
                    }
                }

                return proxyData;
            }
            set
            {
                // The account is taken from the text of the chosen entry's ToString().
                ProxyAccount = value.ToString();
            }
        }

        // Subsystems
        [Browsable(false)]
        public List<SubsystemProperties> Subsystems
        {
            get { return subsystems; }
        }

        // SubSystem
        [Browsable(false)]
        public SubsystemProperties SubSystem
        {
            get { return subSystem; }
            set
            {
                // Important to check if subsystem reference has changed instead of comparing content of job properties. 
                // When null is passed to == operator it calls == operator of Properties class and it compares MsJobProperties with null.
                if (!ReferenceEquals(this.subSystem, value))
                {
                    subSystem = value;
                    OnPropertiesUpdated(null, EventArgs.Empty);
                }
            }
        }

        // JobStepCommand
        [Browsable(false)]
        public string JobStepCommand
        {
            get { return jobStepCommand; }
            set
            {
                // Line breaks are normalised in two passes: CRLF becomes LF, and then every LF
                // becomes Environment.NewLine. Mixed input such as "a\r\nb\nc" therefore ends with
                // one style and no doubled CR. A lone "\r" is left as it is.
                jobStepCommand = (value == null) ? null : value.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
        }

        // JobStepCommandDoNotQuote
        [Browsable(false)]
        public bool JobStepCommandDoNotQuote
        {
            // When true, GenerateScript emits the command text as it is instead of enclosing it as
            // a script string.
            get { return jobStepCommandDoNotQuote; }
            set { jobStepCommandDoNotQuote = value; }
        }

        // RetryAttempts
        [Browsable(false)]
        public int RetryAttempts
        {
            get { return retryAttempts; }
            set { retryAttempts = value; }
        }

        // RetryInterval
        [Browsable(false)]
        public int RetryInterval
        {
            get { return retryInterval; }
            set { retryInterval = value; }
        }

        // StartStep
        [Browsable(false)]
        public bool StartStep
        {
            get { return startStep; }
            set { startStep = value; }
        }

        // SuccessAction
        [Browsable(false)]
        internal EnumFinishJobAction SuccessAction
        {
            get { return successAction; }
            set { successAction = value; }
        }
        // SuccessGoToJobStepID
        [Browsable(false)]
        public int SuccessGoToJobStepID
        {
            get { return successGoToJobStepID; }
            set { successGoToJobStepID = value; }
        }

        // SuccessGoToJobStep
        [Browsable(false)]
        public JobStepProperties SuccessGoToJobStep
        {
            // This is read-only here; it changes only through SuccessActionData or when
            // UpdateActions matches an action.
            get { return successGoToJobStep; }
        }

        // FailAction
        [Browsable(false)]
        internal EnumFinishJobAction FailAction
        {
            get { return failAction; }
            set { failAction = value; }
        }

        // FailGoToJobStepID
        [Browsable(false)]
        public int FailGoToJobStepID
        {
            get { return failGoToJobStepID; }
            set { failGoToJobStepID = value; }
        }

        // FailGoToJobStep
        [Browsable(false)]
        public JobStepProperties FailGoToJobStep
        {
            get { return failGoToJobStep; }
        }

        // SuccessActionData
        public StepFinishAction SuccessActionData
        {
            get
            {
                // Null until UpdateActions finds an entry that matches the current success action.
                if (successActionData == null)
                    UpdateActions();
                return successActionData;
            }
            set
            {
                // Only the step reference is stored. GetJobStepData and GenerateScript take the
                // success step ID from successGoToJobStep.
                successAction = value.Action;
                successGoToJobStep = value.JobStep;
                successActionData = value;
            }
        }

        // FailActionData
        public StepFinishAction FailActionData
        {
            get
            {
                if (failActionData == null)
                    UpdateActions();
                return failActionData;
            }
            set
            {
                failAction = value.Action;
                failGoToJobStep = value.JobStep;
                failActionData = value;
                // The fail step ID is kept in step with the target because GetJobStepData and
                // GenerateScript read FailGoToJobStepID. 0 means there is no target step.
                failGoToJobStepID = value != null && value.JobStep != null ? value.JobStep.ID : 0;
            }
        }

        /// <summary>
        /// Rebuilds the finish choices: three fixed actions, then one go-to entry for each other
        /// step in the shared list. It then picks the entries that match the current success and
        /// fail actions. A go-to action matches only the entry with the same target step reference;
        /// other actions match by kind alone. Call it again after steps are added to or removed
        /// from the list.
        /// </summary>
        public void UpdateActions()
        {
            // The entries are new objects on every call, so an earlier selection object is no
            // longer part of the list.
            possibleActions.Clear();
            possibleActions.Add(new StepFinishAction(EnumFinishJobAction.reportSuccess, null));
            possibleActions.Add(new StepFinishAction(EnumFinishJobAction.reportFailure, null));
            possibleActions.Add(new StepFinishAction(EnumFinishJobAction.goToNextStep, null));

            foreach (JobStepProperties jobStep in jobStepCollection)
            {
                // This is a reference check, so a step is never offered as a target of itself.
                if (jobStep != this)
                    possibleActions.Add(new StepFinishAction(EnumFinishJobAction.goToStepID, jobStep));
            }

            foreach (StepFinishAction action in possibleActions)
            {
                if (action.Action == SuccessAction)
                {
                    // If the go-to target is no longer in the list, nothing matches and
                    // successActionData keeps its earlier value.
                    if (action.Action == EnumFinishJobAction.goToStepID && action.JobStep != null && action.JobStep == SuccessGoToJobStep)
                    {
                        successActionData = action;
                    }
                    else if (action.Action != EnumFinishJobAction.goToStepID)
                    {
                        successActionData = action;
                    }
                }

                if (action.Action == FailAction)
                {
                    if (action.Action == EnumFinishJobAction.goToStepID && action.JobStep != null && action.JobStep == FailGoToJobStep)
                    {
                        // Assigning through the property, not the field, also rewrites failAction,
                        // failGoToJobStep and failGoToJobStepID from the matched entry.
                        FailActionData = action;
                    }
                    else if (action.Action != EnumFinishJobAction.goToStepID)
                    {
                        FailActionData = action;
                    }
                }
            }
        }

        public List<StepFinishAction> PossibleActions
        {
            get
            {
                if (possibleActions == null)
                    UpdateActions();
                return possibleActions;
            }
        }

        // InitialStepData
        [Browsable(false)]
        public JobStepData InitialStepData
        {
            // This is the snapshot of the step as loaded. GenerateScript compares the current
            // values against it when altering, and it is null for a new step.
            get { return initialStepData; }
            set { initialStepData = value; }
        }

        #endregion

        #region OpenSQL's code
        /// <summary>
        /// Database names are read from each entry's Parser.Schema. databaseData is replaced, and
        /// then "master" is selected through the setter, which builds the run-as list for it.
        /// </summary>
        private void reloadDatabasesList()
        {
            TrlCollection databasesTrls = ((SqlTrl)DatabaseListTrl.GetDatabaseListTrl(con)).GetTrls();
            databases = new List<string>();
            foreach (ITrl trl in databasesTrls)
                databases.Add(trl.Parser.Schema);

            databaseData = new EditorData();
            databaseData.ValuesList = new System.Collections.ArrayList();
            databaseData.ValuesList.AddRange(databases);

            // Default Database
            Database = new EditorData("master") { ObjectValue = "master" };
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Each grid row follows a flag of the current subsystem. Overwrite shares the output-file
        /// flag because flags are scripted only for output-file subsystems.
        /// </summary>
        protected override void CalculateVisible()
        {
            base.CalculateVisible();

            SetVisible("AppendOutputToStepHistory", subSystem.IsAppendToHistory);
            SetVisible("Database", subSystem.IsDBName);
            SetVisible("ExitCode", subSystem.IsExitCode);
            SetVisible("ScriptLanguage", subSystem.IsLanguage);
            SetVisible("Servername", subSystem.IsLinkedServer);
            SetVisible("ServerDatabase", subSystem.IsLinkedServerDatabase);
            SetVisible("OutputFilename", subSystem.IsOutputFilename);
            SetVisible("Overwrite", subSystem.IsOutputFilename);
            SetVisible("RunAsUser", subSystem.IsRunAsUser);
            // Below version 9 the Proxy row is left as the base class sets it.
            if (con.Version.Major >= 9)
            {
                SetVisible("Proxy", subSystem.IsProxy);
            }
        }

        protected override void CalculateEditable()
        {
            base.CalculateEditable();

            // The Trim check keeps ServerDatabase read-only when the server name is only
            // whitespace, such as "  ".
            SetEditable("ServerDatabase", !string.IsNullOrEmpty(_servername) && _servername.Trim().Length > 0);
        }
        #endregion

        #region Support methods
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Steps are ordered by ID, for example 2 before 5. A null or another type returns -1, so
        /// this step sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return -1;
            if (!(obj is JobStepProperties))
                return -1;
            return ID.CompareTo((obj as JobStepProperties).ID);
        }

        /// <summary>
        /// Takes a snapshot of the current values in the JobStepData shape so GenerateScript can
        /// compare it with InitialStepData field by field.
        /// </summary>
        private JobStepData GetJobStepData()
        {
            JobStepData jobStepData = new JobStepData();

            jobStepData.ID = ID;

            jobStepData.Name = Name;
            jobStepData.Command = JobStepCommand;
            // The DatabaseName slot holds the script language for language subsystems, the
            // database for database subsystems, and is empty otherwise.
            if (SubSystem.IsLanguage)
                jobStepData.DatabaseName = scriptLanguage;
            else if (SubSystem.IsDBName)
                jobStepData.DatabaseName = database;
            else
                jobStepData.DatabaseName = string.Empty;

            if (subSystem.IsProxy)
                jobStepData.Proxy = ProxyAccount;
            else
                jobStepData.Proxy = string.Empty;

            jobStepData.Server = this._servername;

            // For run-as subsystems the user is sent only after an explicit change. For every
            // other subsystem the slot holds ServerDatabase, which GenerateScript sends as
            // @database_user_name.
            if (SubSystem.IsRunAsUser)
            {
                if (runAsUserChanged)
                    jobStepData.DatabaseUser = this.runAsUser;
                else
                    jobStepData.DatabaseUser = string.Empty;
            }
            else
                jobStepData.DatabaseUser = ServerDatabase;

            jobStepData.SubSystem = SubSystem.Name;
            jobStepData.ExitCode = ExitCode;

            // Overwrite off adds 2 and appending to history adds 4. Example: Overwrite false and
            // append true give 2 + 4 = 6; Overwrite true and append false give 0.
            int nFlags = 0;
            nFlags += Overwrite ? 0 : 2;
            nFlags += AppendOutputToStepHistory ? 4 : 0;
            jobStepData.Flags = nFlags;

            jobStepData.RetryAttempts = RetryAttempts;
            jobStepData.RetryInterval = this.retryInterval;
            jobStepData.OutputFilename = outputFilename;

            // The success step ID comes from the step reference, with 0 when there is none.
            jobStepData.SuccessStepID = successGoToJobStep == null ? 0 : successGoToJobStep.ID;
            jobStepData.SuccessAction = (int)SuccessAction;
            jobStepData.FailStepID = FailGoToJobStepID;
            jobStepData.FailAction = (int)failAction;

            return jobStepData;
        }

        /// <summary>
        /// Emits a delete only for Alter steps. It uses initialStepData.ID, the step number as
        /// loaded, because ID may have been edited since. When a builder is passed in, the text is
        /// appended to it and null is returned; otherwise the text is returned, which is empty for
        /// steps that are not Alter.
        /// </summary>
        public string GenerateDeleteScript(StringBuilder sbScript)
        {
            /*
			EXEC msdb.dbo.sp_delete_jobstep 
				@job_id = @_jobIDVariableName,
				@step_id = 2 
            */
            StringBuilder sb = sbScript ?? new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

            if (actionType == EnumActionType.Alter)
            {
                sb.Append("EXEC msdb.dbo.sp_delete_jobstep @job_id = ").Append(JobIDVariableNameOverriding);
                sb.Append(", @step_id = ").Append(initialStepData.ID);
                ScriptUtils.AppendSemicolumn(sb, new ScriptOptions());
                sb.AppendLine();
            }

            return sbScript == null ? sb.ToString() : null;
        }

        public string GenerateScript(bool AddStep)
        {
            // A step that is not Alter cannot be updated, so it is always scripted as a full add.
            if (actionType != EnumActionType.Alter)
                AddStep = true;

            JobStepData jobStepData = GetJobStepData();

            // For an update InitialStepData must already be set. An unchanged snapshot produces no
            // script at all.
            if (!AddStep && InitialStepData.CompareTo(jobStepData) == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            StringBuilder mb = new StringBuilder();
            if (AddStep)
            {
                // With existence checks enabled, the add is guarded so an existing step is not
                // added twice.
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    mb.AppendLine("IF NOT EXISTS " + ScriptUtils.GetIfExistsJobStepClause(JobIDVariableNameOverriding, this.ID.ToString()));
                }
                mb.AppendFormat("EXECUTE msdb.dbo.sp_add_jobstep @job_id = {0}, @step_id = {1}", JobIDVariableNameOverriding, this.ID.ToString());
            }
            else
                mb.AppendFormat("EXECUTE msdb.dbo.sp_update_jobstep @job_id = {0}, @step_id = {1}", JobIDVariableNameOverriding, this.ID.ToString());

            // The header is kept apart so it is returned only when at least one parameter follows.
            string strStartStr = mb.ToString();

            // From here on, each parameter is appended as ", @name = value". An add sends every
            // parameter, and an update sends only those whose snapshot value differs.
            if (AddStep || InitialStepData.Name != jobStepData.Name)
            {
                // Quotes are doubled before the name goes into the N'' literal.
                sb.AppendFormat(", @step_name = N'{0}'", DoeUtils.DuplicateQuotas(Name));
            }

            if (AddStep || InitialStepData.Command != jobStepData.Command)
            {
                sb.AppendLine(",");
                sb.Append("   @command = ");
                sb.Append(JobStepCommandDoNotQuote ? JobStepCommand : DoeUtils.EncloseInScriptString(JobStepCommand));
            }

            string sTemp;
            // For language subsystems @database_name carries the script language, matching what
            // GetJobStepData stores.
            if (subSystem.IsDBName || subSystem.IsLanguage)
            {
                if (AddStep || InitialStepData.DatabaseName != jobStepData.DatabaseName)
                {
                    sTemp = string.Empty;

                    if (SubSystem.IsLanguage)
                        sTemp = scriptLanguage;
                    else if (SubSystem.IsDBName)
                        sTemp = database;

                    sb.AppendFormat(",{0}   @database_name = N'{1}'",
                        Environment.NewLine, DoeUtils.DuplicateQuotas(sTemp));
                }
            }

            if (AddStep || InitialStepData.Server != jobStepData.Server)
            {
                // Even a changed server name is scripted only for linked-server subsystems.
                if (SubSystem.IsLinkedServer)
                {
                    sb.AppendFormat(",{0}   @server = N'{1}'",
                        Environment.NewLine, DoeUtils.DuplicateQuotas(_servername));
                }
            }

            // An empty DatabaseUser means that a run-as user was never chosen explicitly, so
            // nothing is sent.
            if (!string.IsNullOrEmpty(jobStepData.DatabaseUser))
            {
                if (AddStep || (!AddStep && InitialStepData.DatabaseUser != jobStepData.DatabaseUser))
                {
                    if (SubSystem.IsRunAsUser || SubSystem.IsLinkedServerDatabase)
                    {
                        string sRoleSpec = jobStepData.DatabaseUser;
                        // NotSpecified is scripted as an empty name, N''.
                        if (jobStepData.DatabaseUser == ConstStrings.NotSpecified)
                        {
                            sRoleSpec = string.Empty;
                        }
                        sb.AppendFormat(",{0}   @database_user_name = N'{1}'",
                            Environment.NewLine, DoeUtils.DuplicateQuotas(SubSystem.IsRunAsUser ? sRoleSpec : ServerDatabase));
                    }
                }
            }

            // The subsystem is compared without regard to case, so a change of case alone is not
            // scripted.
            if (AddStep || (!(string.Compare(InitialStepData.SubSystem, jobStepData.SubSystem, true) == 0)))
            {
                sb.AppendFormat(",{0}   @subsystem = N'{1}'",
                    Environment.NewLine, DoeUtils.DuplicateQuotas(SubSystem.Name));
            }

            if (AddStep || InitialStepData.ExitCode != jobStepData.ExitCode)
            {
                if (subSystem.IsExitCode)
                {
                    sb.AppendFormat(",{0}   @cmdexec_success_code = {1}",
                        Environment.NewLine, ExitCode.ToString());
                }
            }

            if (AddStep || InitialStepData.Flags != jobStepData.Flags)
            {
                // The value is recomputed the same way as in GetJobStepData and is sent only for
                // output-file subsystems.
                if (SubSystem.IsOutputFilename)
                {
                    int nT = 0;
                    nT = nT + (Overwrite ? 0 : 2);
                    nT = nT + (AppendOutputToStepHistory ? 4 : 0);
                    sb.AppendFormat(",{0}   @flags = {1}",
                        Environment.NewLine, nT.ToString());
                }
            }

            if (AddStep || InitialStepData.RetryAttempts != jobStepData.RetryAttempts)
            {
                sb.AppendFormat(",{0}   @retry_attempts = {1}",
                    Environment.NewLine, DoeUtils.DuplicateQuotas(RetryAttempts.ToString()));
            }

            if (AddStep || InitialStepData.RetryInterval != jobStepData.RetryInterval)
            {
                sb.AppendFormat(",{0}   @retry_interval = {1}",
                    Environment.NewLine, DoeUtils.DuplicateQuotas(retryInterval.ToString()));
            }

            // An add sends the file only when one is set. An update sends any change, including
            // clearing it, which gives N''.
            if ((AddStep && !string.IsNullOrEmpty(outputFilename)) || (!AddStep && InitialStepData.OutputFilename != jobStepData.OutputFilename))
            {
                if (SubSystem.IsOutputFilename)
                {
                    sb.AppendFormat(",{0}   @output_file_name = N'{1}'",
                        Environment.NewLine, DoeUtils.DuplicateQuotas(outputFilename));
                }
            }

            if (AddStep || InitialStepData.SuccessStepID != jobStepData.SuccessStepID)
            {
                // The value is 0 unless the success action is a go-to with a target step.
                sb.AppendFormat(",{0}   @on_success_step_id = {1}",
                Environment.NewLine,
                    SuccessAction == EnumFinishJobAction.goToStepID && successGoToJobStep != null ? successGoToJobStep.ID.ToString() : 0.ToString());
            }

            if (AddStep || InitialStepData.SuccessAction != jobStepData.SuccessAction)
            {
                // The numeric code comes from the script string attached to the enum value.
                sb.AppendFormat(",{0}   @on_success_action = {1}",
                    Environment.NewLine, Torritix.Common.Attributes.AttributeUtils.GetScriptString(SuccessAction));
            }

            if (AddStep || InitialStepData.FailStepID != jobStepData.FailStepID)
            {
                // The value is 0 unless the fail action is a go-to; the ID is the one kept in step
                // by FailActionData.
                sb.AppendFormat(",{0}   @on_fail_step_id = {1}",
                    Environment.NewLine,
                    FailAction == EnumFinishJobAction.goToStepID ? FailGoToJobStepID.ToString() : 0.ToString());
            }

            if (AddStep || InitialStepData.FailAction != jobStepData.FailAction)
            {
                sb.AppendFormat(",{0}   @on_fail_action = {1}",
                    Environment.NewLine, Torritix.Common.Attributes.AttributeUtils.GetScriptString(failAction));
            }

            // Proxies are scripted only for version 9 and later, in three cases: an add with a
            // proxy, a proxy set where the snapshot had none or there is no snapshot, and a change
            // from an existing proxy. Example: initial "P1" and now empty gives @proxy_name = ''.
            bool bProxyUsed = false;
            if (con.Version.Major >= 9)
            {
                if (AddStep && !string.IsNullOrEmpty(ProxyAccount))
                {
                    bProxyUsed = true; // it's the first addition
                }
                if (InitialStepData == null || string.IsNullOrEmpty(InitialStepData.Proxy))
                {
                    if (!string.IsNullOrEmpty(ProxyAccount))
                    {
                        bProxyUsed = true; // if a null (init) value is opened for editing, and the step is not added for a change again, but a change was made, generate this as well
                    }
                }
                if (InitialStepData != null && InitialStepData.Proxy != jobStepData.Proxy && !string.IsNullOrEmpty(InitialStepData.Proxy))
                {
                    bProxyUsed = true; // Nth modification
                }
            }

            if (bProxyUsed)
            {
                // Unlike the other names, the proxy uses a plain '' literal, not N''.
                sb.AppendFormat(",{0}   @proxy_name = '{1}'",
                    Environment.NewLine, DoeUtils.DuplicateQuotas(ProxyAccount));
            }

            // When no parameter was appended the result is empty, so a header is never emitted
            // alone.
            if (sb.Length > 0)
            {
                return strStartStr + sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Reloads databases and users, keeping the selected database when it still exists.
        /// Example: with "Sales" selected, reloadDatabasesList switches to "master" through the
        /// setter. If "Sales" is still listed, it is written straight back to the field, bypassing
        /// the setter, and the user cache is invalidated before the run-as list is rebuilt for
        /// "Sales".
        /// </summary>
        public void RefreshData()
        {
            // Saved before the reload, because the reload selects "master".
            string sLastDatabase = database;
            reloadDatabasesList();
            if (Database != null && Database.ValuesList != null && Database.ValuesList.Count > 0)
            {
                bool bFoundRetained = false;
                foreach (object value in Database.ValuesList)
                {
                    if (value.ToString() == sLastDatabase)
                    {
                        bFoundRetained = true;
                        break;
                    }
                }
                // If the old database is gone, the first listed database is used.
                if (bFoundRetained)
                    database = sLastDatabase;
                else if (Database != null && Database.ValuesList != null && Database.ValuesList.Count > 0)
                    database = Database.ValuesList[0].ToString();
                else
                    database = "master";
            }

            ((CachedTrl)UserListTrl.GetUserListTrl(con, Database.ToString())).InvalidateCache();
            // The rebuild runs after the cache is invalidated so it sees fresh users for the
            // restored database.
            reload_runAsUserData();
            testAndSetDefaultRunAsUser();

            OnPropertiesUpdated(this, null);
        }
        #endregion

        #region Private fields

        /// <summary>
        /// A single static key shared by all instances; each instance still keeps its own handlers
        /// in its Events list.
        /// </summary>
        private static readonly object scriptLanguageChangedEvent = new object();

        private string name;
        private int id;
        private EnumActionType actionType;
        private List<JobStepProperties> jobStepCollection;

        private List<string> databases;

        private IConnection con;
        private string database;
        private EditorData databaseData;

        /// <summary>
        /// Starts as NotSpecified, so a new step has no run-as user.
        /// </summary>
        private string runAsUser = ConstStrings.NotSpecified;
        private int exitCode;
        private string scriptLanguage;
        private EditorData scriptLanguageData;
        private string outputFilename;
        private bool overwrite;
        private bool appendOutputToStepHistory;
        private bool runAsUserChanged;
        private EditorData runAsUserData;
        private string serverDatabase = String.Empty;
        private string _servername;
        private string sJobIDVariableNameOverriding = JobProperties.JobIDVariableName;
        private string proxyAccount = string.Empty;
        private string jobStepCommand = string.Empty;
        private bool jobStepCommandDoNotQuote;
        /// <summary>
        /// A new step starts with one retry attempt.
        /// </summary>
        private int retryAttempts = 1;
        private int retryInterval;
        private bool startStep = false;
        /// <summary>
        /// Only a getter and setter use this; the script takes the success target ID from
        /// successGoToJobStep.
        /// </summary>
        private int successGoToJobStepID;
        private JobStepProperties successGoToJobStep;
        private int failGoToJobStepID;
        private JobStepProperties failGoToJobStep;
        private StepFinishAction successActionData;
        private StepFinishAction failActionData;
        //how to finish the job successfully
        private EnumFinishJobAction successAction = EnumFinishJobAction.goToNextStep;
        // how to finish the job unsuccessfully
        private EnumFinishJobAction failAction = EnumFinishJobAction.reportFailure;
        /// <summary>
        /// Created here so the UpdateActions call in the constructor can clear it.
        /// </summary>
        private List<StepFinishAction> possibleActions = new List<StepFinishAction>();
        private EditorData proxyData;
        private List<SubsystemProperties> subsystems;
        /// <summary>
        /// Set by the constructor to TSQL or to the first loaded subsystem; the visibility, proxy
        /// and script logic read its flags.
        /// </summary>
        private SubsystemProperties subSystem;
        private JobStepData initialStepData;
        #endregion
    }
}
