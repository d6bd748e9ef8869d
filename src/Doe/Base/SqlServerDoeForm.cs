/*
 * Provides the base Windows Forms editor dialog for SQL Server objects. It adds an optional job
 * page so that the generated script can be wrapped into a SQL Server Agent job, either run at once
 * or on a schedule, and it reports the agent's state on that page. Before Alter or CreateLike
 * opens, the form checks that the object still exists, and it marks system objects read-only. On
 * Azure it tracks a context database, which becomes the script engine's default schema. The form
 * starts fully transparent with a wait cursor and becomes visible from a one-shot timer started in
 * OnShown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Doe.Components;
using Quest.Toad.Exceptions;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.UIElements;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Base
{
    public class SqlServerDoeForm : BaseDoeForm, Quest.Toad.Gui.IEditable
    {
        #region Fields

        /// <summary>
        /// Raised from WndProc when the window receives WM_QUERYENDSESSION, before the message
        /// reaches the base handler. Handlers are kept in the component's Events list under the
        /// static key below.
        /// </summary>
        public event EventHandler            FormClosingBefore
        {
            add     { Events.AddHandler(s_formClosingBeforeEvent, value);    }
            remove  { Events.RemoveHandler(s_formClosingBeforeEvent, value); }
        }
        /// <summary>
        /// A single key object shared by every instance, used only to store and look up
        /// FormClosingBefore handlers in Events.
        /// </summary>
        private static    readonly    object              s_formClosingBeforeEvent    = new object();

        /// <summary>
        /// Created by the ShowJobPage setter through ShowOrHidePage; it stays null while the job
        /// page has never been added.
        /// </summary>
        private JobPageControl                              _jobPageControl;
        /// <summary>
        /// The schedule is created lazily from _jobObject, either when the user opens the schedule
        /// editor or when a job script is generated.
        /// </summary>
        private ScheduleProperties                          _jobSchedule;
        /// <summary>
        /// Replaced each time the schedule editor is opened, and created on demand in
        /// ScriptModifier if it is still null.
        /// </summary>
        private JobSqlObject                                _jobObject;
        /// <summary>
        /// Null means the job page visibility has not been set yet; ActivePageChanged treats null
        /// like true, and RefreshButtonExecute skips only an explicit false.
        /// </summary>
        private Nullable<bool>                              _bnShowJobPage              = null;
        /// <summary>
        /// Null until the agent state is first queried; RefreshAgentServiceState uses a null value
        /// here to recognise the first initialisation.
        /// </summary>
        private Nullable<EnumServiceState>                  _enumnAgentServiceState     = null;
        /// <summary>
        /// Guard counter so that a refresh click arriving while a refresh is running is ignored
        /// rather than nested.
        /// </summary>
        private int                                         _nReenterabilityCount       = 0;
        private bool                                        _allowEditSystemObject      = false;
        private SSSqlPlatforms                              _ssSqlPlatforms             = SSSqlPlatforms.Empty;
        private bool                                        _bEditable                  = true;
        private Nullable<bool>                              _autoCommit                 = null;
        /// <summary>
        /// An explicit Azure context database; when it is null or empty, the
        /// ContextDatabaseForAzure getter falls back to the Trl schemas and then to "master".
        /// </summary>
        private String                                      _contextDatabaseForAzure    = null;
        private Timer                                       _timerForSetOpacity         = null;
        /// <summary>
        /// Holds the Busy object from WaitCursorOn until WaitCursorOff disposes it, whether on the
        /// opacity timer tick or in Dispose.
        /// </summary>
        private Busy                                        _busy                       = null;
        /// <summary>
        /// Holds the first ObjectNameControl found on the first page during OnLoad, or null if
        /// there is none.
        /// </summary>
        Control                                             _objectNameControl          = null;

        #endregion

        #region Constructors

        public SqlServerDoeForm()
        {
            // The form stays invisible until _timerForSetOpacity_Tick sets Opacity to 1.0 after
            // the form is shown.
            Opacity = 0;

            InitializeComponent();

            MinimumSize = new Size(420, 320);

            RefreshClicked              += SqlServerDoeForm_RefreshClicked;
            ActivePageChanged           += SqlServerDoeForm_ActivePageChanged;
            // Every connection change recomputes the platform flags from the new connection. The
            // handler casts sender to this form type, and SSPlatforms is assigned nowhere else.
            ConnectionChanged           += delegate(object sender, ConnectionEventArgs connectionEventArgs)
                                               {
                                                   ((SqlServerDoeForm) sender).SSPlatforms = new SSSqlPlatforms(connectionEventArgs.Connection);
                                               };

            // Starts as false rather than null, so CreateScriptEngine sets AutoCommitEnum.None
            // unless a caller changes it.
            AutoCommit = false;
            //// автоматическая привязка размера формы к dpi
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
        }

        #endregion
        
        #region Methods
        #region Protected methods
        /// <summary>
        /// Keeps ContextDatabaseForAzure in step with the database combo box, but only on Azure.
        /// Edit values that are neither a TrlComboBoxRepositoryItem nor a DatabaseTrl leave the
        /// previous value unchanged.
        /// </summary>
        private void SqlServerDoeForm_DataBaseNameChanged(object sender, EventArgs e)
        {
            if (SSPlatforms.IsAzure)
            {
                TrlComboBoxEdit objCombobox = sender as TrlComboBoxEdit;
                if (objCombobox != null)
                {
                    if (objCombobox.EditValue is TrlComboBoxRepositoryItem)
                    {
                        ContextDatabaseForAzure = ((TrlComboBoxRepositoryItem)objCombobox.EditValue).Trl.Name;
                    }
                    if (objCombobox.EditValue is DatabaseTrl)
                    {
                        ContextDatabaseForAzure = ((DatabaseTrl)objCombobox.EditValue).Name;
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether to show the job and group-execution pages before base.OnLoad runs, then
        /// hooks the database-name event and sets focus once the pages exist.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (LoadOrNotJobPage())
            {
                ShowJobPage = true;
            }

            if(LoadOrNotGroupExecutionPage())
            {
                ShowGroupExecutionPage = true;
                // The group-execution page is shown with its popup-menu part hidden.
                ShowOrHidePartOfGroupExecutionPage(GroupExecutionPageControl.Parts.PopupMenu, false);
            }
            
            base.OnLoad(e);

            // The object name control is looked up only on the first page, after base.OnLoad has
            // run.
            if (Pages != null && Pages.Count > 0)
            {
                _objectNameControl = FindObjectNameControl(Pages[0]);
            }

            // FindObjectNameControl returns only ObjectNameControl instances, so this cast cannot
            // fail.
            if (_objectNameControl != null)
            {
                ((ObjectNameControl)_objectNameControl).DataBaseNameChanged += SqlServerDoeForm_DataBaseNameChanged;
            }

            // Done here rather than in OnShown, because for SSMS view behavior OnShown sets focus to the control
            // and the Select() method highlights the corresponding text.

            if (ActionType == EnumActionType.CreateLike ||
                ActionType == EnumActionType.Create)
                SetFocus();
        }
        /// <summary>
        /// Returns false in design mode, on Azure, when the SQL page is hidden or when there is no
        /// Trl. Otherwise the Trl's parser type decides whether the object's script can run as a
        /// job.
        /// </summary>
        protected virtual bool LoadOrNotJobPage()
        {
            if (!Global.InDesignMode)
            {
                if (!SSPlatforms.IsAzure && ShowSqlPage && (Trl != null))
                {
                    return DoeUtils.IsTrlTypeJobExecutable(Trl.Parser.Type); 
                }
            }
            return false;
        }
        
        /// <summary>
        /// Subclasses override this to get a group-execution page; the base form never shows one.
        /// </summary>
        protected virtual bool LoadOrNotGroupExecutionPage()
        {
            return false;
        }

        /// <summary>
        /// The default behaviour selects and focuses the object name; a subclass can override it,
        /// and nothing happens when no name control was found.
        /// </summary>
        protected virtual void SetFocus()
        {
            FindControlAndSetFocus();
        }

        private void FindControlAndSetFocus()
        {
            if (_objectNameControl != null)
            {
                ((ObjectNameControl)_objectNameControl).SelectAndFocusObjectName();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first ObjectNameControl in child order. It searches
        /// each child's whole subtree before moving on to the next sibling, and returns null if
        /// nothing matches.
        /// </summary>
        private Control FindObjectNameControl(Control ctrlContainer)
        {
            foreach (Control ctrlChild in ctrlContainer.Controls)
            {
                if (ctrlChild is ObjectNameControl)
                {
                    return ctrlChild;
                }
                else if (ctrlChild.HasChildren)
                {
                    Control ctrlHighestParent = FindObjectNameControl(ctrlChild);

                    if (ctrlHighestParent != null)
                    {
                        return ctrlHighestParent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Queries the agent state on the first call or whenever forced, then updates the job
        /// page's options, job name and info message. Repeated unforced calls do nothing once a
        /// state is cached.
        /// </summary>
        private void RefreshAgentServiceState(bool bForceRefresh)
        {
            bool bFirstInit = !_enumnAgentServiceState.HasValue;

            if (bForceRefresh || bFirstInit)
            {
                _enumnAgentServiceState = Quest.Toad.SqlServer.Common.Utils.GetAgentStatus(Connection, bForceRefresh, true);

                bool bms_5AgentIsRunning = _enumnAgentServiceState.Value == EnumServiceState.Running;
                // True for any known state, including Running. Trace: Running gives true/true and
                // hides the message; a known non-running state gives false/true and shows
                // "stopped"; Unknown gives false/false and shows "unavailable".
                bool bms_6AgentIsStop    = _enumnAgentServiceState.Value != EnumServiceState.Unknown;

                if (_jobPageControl != null)
                {
                    _jobPageControl.PossibleExecJobImmediately = bms_5AgentIsRunning;

                    if (bFirstInit)
                    {
                        // Scheduling availability is set only on the first query, so a forced
                        // refresh updates immediate execution but never scheduling.
                        _jobPageControl.PossibleExecJobSheduled = bms_6AgentIsStop;
                    }

                    string sJobDescription = Trl != null? Trl.Description: string.Format("{0} {1}", Operation, DatabaseType);

                    // The job name is the description followed by the current time of day, so each
                    // refresh produces a new default name.
                    _jobPageControl.JobName = string.Format("{0} {1}", sJobDescription, DateTime.Now.TimeOfDay);
                }
                
                string sInfoMessageForUser = string.Empty;

                if (!bms_5AgentIsRunning && !bms_6AgentIsStop)
                {
                    sInfoMessageForUser = "Cannot use schedule options. The SQL Server Agent is unavailable.";
                }

                if (!bms_5AgentIsRunning)
                {
                    if (bms_6AgentIsStop)
                    {
                        sInfoMessageForUser = "Cannot execute job immediately. The SQL Server Agent is stopped at the moment.";
                    }
                }

                if (_jobPageControl != null)
                {
                    if (!string.IsNullOrEmpty(sInfoMessageForUser))
                    {
                        _jobPageControl.ShowInfoMessaage(sInfoMessageForUser);
                    }
                    else
                    {
                        _jobPageControl.HideInfoMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Requires _jobObject to be non-null; the only caller assigns it just before.
        /// </summary>
        private void InitDefaultSchedule()
        {
            _jobSchedule = _jobObject.CreateDefaultSchedule(Connection);
        }

        /// <summary>
        /// Opens the modal schedule editor on the current schedule and passes the accepted
        /// properties to the job page. The schedule is created only the first time, and the dialog
        /// is always disposed.
        /// </summary>
        private void jobPageControl_SpecifyScheduleEvent(object sender, EventArgs e)
        {
            ScheduleEditForm schEdit = null;
            // A new job object is created on every open, but an existing _jobSchedule is kept.
            _jobObject = new JobSqlObject(Connection);

            if (_jobSchedule == null)
            {
                // Initialize Schedule options
                InitDefaultSchedule();
            }
            
            try
            {
                schEdit = new ScheduleEditForm(Connection, _jobSchedule);
                schEdit.UpdateTitle();
                // The result is applied only on OK and only while the job page exists; a cancelled
                // dialog changes nothing.
                if (schEdit.ShowDialog() == DialogResult.OK && _jobPageControl != null)
                {
                    _jobPageControl.SetSchedule(schEdit.Properties);
                }
            }
            finally
            {
                if (schEdit != null)
                {
                    schEdit.Dispose();
                }
                schEdit = null;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// When false, Initialize makes the form non-editable for Trls that report SystemObject.
        /// </summary>
        public bool AllowEditSystemObject
        {
            get { return _allowEditSystemObject; }
            set { _allowEditSystemObject = value; }
        }


        [Category("DOE")]
        [Description("Add a page for showing execution method before the sql script page")]
        public Nullable<bool> ShowJobPage
        {
            [DebuggerStepThrough]
            get
            {

                return _bnShowJobPage;
            }
            set
            {
                // Only a true result from ShowOrHidePage, meaning the page was added, sets the
                // default description and subscribes to schedule requests; false or null skips
                // both.
                Nullable<bool> bAdded = ShowOrHidePage<JobPageControl>(value, null, null, ref _bnShowJobPage, ref _jobPageControl);

                if (bAdded.HasValue && bAdded.Value)
                {
                    _jobPageControl.SetScheduleDescription(Global.GetString(typeof(SqlServerDoeForm), "Occurs in 10 minutes."));

                    _jobPageControl.SpecifyScheduleEvent += jobPageControl_SpecifyScheduleEvent;
                }
            }

        }
        #endregion
        #region Public methods
        /// <summary>
        /// Resolves the UIActionEntry of the clicked bar item and forwards it to the Alter overload
        /// that takes an action entry.
        /// </summary>
        public static void Alter(object sender, ItemClickEventArgs e, ITrl[] trls, DoeCustomTagArgs customModeTagArgs)
        {
            UIActionEntry     action  = UIActionEntry.GetUIActionEntry(e.Item);
            Alter(sender, action, trls, customModeTagArgs);
        }
        /// <summary>
        /// Setting this property, even to the same value, always runs OnEditableChanged, which
        /// shows or hides the job and SQL pages.
        /// </summary>
        [DefaultValue(true)]
        [Category("SqlServerDoeForm Options")]
        [Description("Is this an editable object?")]
        public virtual bool Editable
        {
            [DebuggerStepThrough]
            get
            {
                return _bEditable;
            }

            set
            {
                _bEditable = value;

                OnEditableChanged(this, null);
            }
        }

        /// <summary>
        /// Starts as SSSqlPlatforms.Empty and is replaced on each ConnectionChanged; the setter is
        /// private, so outside code cannot override it.
        /// </summary>
        [Browsable(false)]
        public SSSqlPlatforms SSPlatforms
        {
            [DebuggerStepThrough]
            get 
            { 
                return _ssSqlPlatforms; 
            }

            [DebuggerStepThrough]
            private set 
            { 
                _ssSqlPlatforms = value; 
            }
        }
        /// <summary>
        /// Resolution order: an explicit value, then the Trl parser schema, then the first Trls
        /// entry's schema, then "master". For example, with nothing set and a Trl schema of
        /// "sales", the getter returns "sales".
        /// </summary>
        public String ContextDatabaseForAzure
        {
            get
            {
                /* CONVENTION: Azure *.sql file (start of script) must contains:
                 * USE [database_name_where_this_script_has_to_be_executed]
                 * GO
                 * Example:
                 * USE [adventureworks]
                 * GO*/
                if (string.IsNullOrEmpty(_contextDatabaseForAzure))
                {
                    if (Trl != null && !string.IsNullOrEmpty(Trl.Parser.Schema))
                    {
                        return Trl.Parser.Schema;
                    }

                    if (Trls.Count > 0 && Trls[0] != null && !string.IsNullOrEmpty(Trls[0].Parser.Schema))
                    {
                        return Trls[0].Parser.Schema;
                    }

                    return "master";
                }
                return _contextDatabaseForAzure;
            }
            set
            {
                _contextDatabaseForAzure = value;
            }
        }
        /// <summary>
        /// Null leaves the script engine's own auto-commit setting alone; true or false is mapped
        /// in CreateScriptEngine.
        /// </summary>
        public Nullable<bool> AutoCommit
        {
            get
            {
                return _autoCommit;
            }

            set
            {
                _autoCommit = value;
            }
        }

        /// <summary>
        /// The getter checks CreateLike first, then Alter, then Create, and falls back to Create
        /// when no flag is set. The setter changes only IsCreate and IsCreateLike.
        /// </summary>
        public EnumActionType ActionType
        { 
            get
            {
                if (IsCreateLike)
                    return EnumActionType.CreateLike; 
                if (IsAlter)
                    return EnumActionType.Alter;
                if (IsCreate)
                    return EnumActionType.Create;
                return EnumActionType.Create;
            }

            set
            {
                EnumActionType action = value;
                
                switch (action)
                {
                    // Alter clears both create flags; IsAlter is not assigned here.
                    case EnumActionType.Alter:
                        IsCreate        = false;
                        IsCreateLike    = false;
                        break;
                    case EnumActionType.Create:
                        IsCreateLike    = false;
                        IsCreate        = true;
                        break;
                    case EnumActionType.CreateLike:
                        IsCreateLike    = true;
                        IsCreate        = false;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Assigns the Trl property and nothing else.
        /// </summary>
        public void SetTrl(ITrl trl)
        {
            // Only set Trl object property
            Trl = trl;
        }

        /// <summary>
        /// Builds a composite icon from an action overlay and the object icon. An action not listed
        /// keeps -1, which is still passed to CompositeImageIndex. If the image list holds no
        /// image, the current icon stays.
        /// </summary>
        public void SetIcon(EnumActionType action, int iconID)
        {
            int actionIconID = -1;
            switch (action)
            {
                    case EnumActionType.Alter:
                    actionIconID = 60;
                    break;
                    case EnumActionType.Create:
                    actionIconID = 62;
                    break;
                    case EnumActionType.CreateLike:
                    actionIconID = 304;
                    break;
            }
            int imageID = CompositeImageManager.CompositeImageIndex(actionIconID, iconID);
            Image img = Global.ImageList.Images[imageID];
            
			if(img != null)
            {
                Bitmap bitmap = new Bitmap(img);
                Icon = Icon.FromHandle(bitmap.GetHicon());
                base.UseDefaultIcon = false;
            }
           
        }

        /// <summary>
        /// Uses the image-list entry as the form icon directly, with no overlay, and marks the
        /// default icon as unused.
        /// </summary>
        public void SetIcon(int iconID)
        {
        	Image img = Global.ImageList.Images[iconID];
            
			if(img != null) 
			{
                Bitmap bitmap = new Bitmap(img);
                
                Icon = Icon.FromHandle(bitmap.GetHicon());
                UseDefaultIcon = false;
            }
        }

        /// <summary>
        /// True only while base.Execute runs inside Execute; the finally block resets it even when
        /// execution throws.
        /// </summary>
        public bool FlagExecution = false;

        /// <summary>
        /// A non-editable form is closed without executing and returns false.
        /// </summary>
        public override bool Execute()
        {
            bool executed = false;
            if (!Editable)
            {
                Close();
                return executed;
            }
            
            try
            {
                FlagExecution = true;
                executed = base.Execute();
            }
            finally
            {
                FlagExecution = false;
            }

            return executed;
        }

        /// <summary>
        /// Returns the script unchanged when there is no job page or the mode is Script. Otherwise
        /// it wraps the script in a job script that uses the job page's name and delete-on-success
        /// choice and the current schedule, creating the job object and default schedule if needed.
        /// </summary>
        protected override ScriptInfo ScriptModifier(ScriptInfo originalScript)
        {
            if (_jobPageControl == null || _jobPageControl.ScriptExecutionMode == ScriptExecutionMethodControl.ScriptExecutionTypes.Script) 
                return originalScript;

            if (_jobObject == null)
            {
                _jobObject = new JobSqlObject(Connection);
            }
            if (_jobSchedule == null)
            {
                // Initialize Schedule options
                _jobSchedule = _jobObject.CreateDefaultSchedule(Connection);
            }

            string sJobName = _jobPageControl.JobName;
            return _jobObject.GenerateJobScript(
                originalScript, 
                sJobName, 
                string.Format("Created by {0}", Global.ApplicationTitle), 
                _jobPageControl.DeleteJobOnSuccees,
                _jobSchedule, _jobPageControl.ScriptExecutionMode);
        }

        /// <summary>
        /// Disposes any previous Busy first, so at most one is held at a time.
        /// </summary>
        private void WaitCursorOn()
        {
            WaitCursorOff();
            _busy = new Busy();
        }

        private void WaitCursorOff()
        {
            if (_busy != null)
            {
                _busy.Dispose();
                _busy = null;
            }
        }

        /// <summary>
        /// For Alter or CreateLike with a Trl, the object's existence is checked through a
        /// properties Trl before base initialisation, and an InformationException is thrown if it
        /// is missing or the check fails. System objects become read-only afterwards.
        /// </summary>
        protected override void Initialize()
        {
            WaitCursorOn();

            // Inspect object existence in Database
            if(IsAlter || IsCreateLike)
            {
                // If trl is null - don't need to check Object's existence,
                // due its creation (Create or CreateLike)
                if (Trl != null)
                {
                    // Stays false if the check throws, so any exception leads to the
                    // InformationException below.
                    bool bIsCorrectTrl = false;
                    string sErrorMsgToUser = Global.GetString(typeof(SqlServerDoeForm), "Cannot open the dialog window, because the object is unavailable.");
                    
                    try
                    {
                        // Construct adequate Properties trl string
                        string sPropertiesTrlLocation = (this.Trl is ObjectTrl)
                            ? BaseObjPropertiesTrl.GetLocation((ObjectTrl) this.Trl)
                            : this.Trl.Location + @"/PROPERTIES";

                        // obtain PropertiesTrl which can be used to check object existence
                        BaseObjPropertiesTrl propertiesTrl = GetPropertiesTrlToCheckObjectExistence(sPropertiesTrlLocation, Connection);
                        
                        // The base GetPropertiesTrlToCheckObjectExistence returns null, which
                        // counts as the object existing; only overriding subclasses really check.
                        if (propertiesTrl == null)
                        {                            
                            bIsCorrectTrl = true;
                        }
                        else
                        {
                            // Inspect Object's existence
                            propertiesTrl.InvalidateCache();

                            // The cache is invalidated first so that the row count reflects the
                            // database now; zero rows means the object is gone.
                            bIsCorrectTrl = propertiesTrl.FastTable.Rows.Count > 0;
                        }
                    }
                    catch(Exception exc)
                    {                        
                        // The server's message is appended only when it is non-empty, on lines
                        // after the generic text.
                        if (exc.Message != string.Empty)
                        {
                            sErrorMsgToUser += Environment.NewLine;
                            sErrorMsgToUser += Global.GetString(typeof (SqlServerDoeForm), "SQL Server returned following error:");
                            sErrorMsgToUser += Environment.NewLine;
                            sErrorMsgToUser += exc.Message;
                        }
                    }
                    if(!bIsCorrectTrl)
                    {
                        throw new InformationException(sErrorMsgToUser);
                    }
                }
            }

            // Runs only after the existence check passes.
            base.Initialize();

            ITrlObject objTrl = Trl as ITrlObject;
            if (objTrl != null)
            {
                // Setting Editable to false here also hides the job and SQL pages through
                // OnEditableChanged.
                if (objTrl.SystemObject && !AllowEditSystemObject)
                {
                    Editable = false;
                }
            }
        }

        /// <summary>
        /// Runs base.OnShown with page 0 active and then restores an earlier positive page index;
        /// int.MinValue means nothing was saved. Create mode may instead jump to the page index in
        /// DoeCustomTagArgs, and a 50 ms timer is started to make the form visible.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            int nPageIndex = int.MinValue;
            if(PageIndex > 0)   
            {                
                nPageIndex = PageIndex;
                PageIndex  = 0;
            }
            base.OnShown(e);

            if (nPageIndex > 0)
            {
                if (PageIndex != nPageIndex)
                    PageIndex = nPageIndex;
            }
           
            // Every page is given the button panel's background colour.
            foreach (DoePageControl page in this.Pages)
            {
                page.BackColor = this.ButtonPanelBackColor;
            }
        
            if(ActionType == EnumActionType.Create)
            {
                if (CustomModeTag != null)
                {
                    DoeCustomTagArgs customModeTagArgs = CustomModeTag as DoeCustomTagArgs;
                    if (customModeTagArgs != null)
                    {
                        PageIndex = customModeTagArgs.PageIndexInitial;
                    }
                }
            }

            // A one-shot timer: its tick handler stops and detaches itself.
            _timerForSetOpacity = new Timer();
            _timerForSetOpacity.Interval = 50;

            _timerForSetOpacity.Tick += new EventHandler(_timerForSetOpacity_Tick);
            _timerForSetOpacity.Start();
        }

        /// <summary>
        /// Stops and releases the timer, makes the form opaque unless it is being disposed, and
        /// always turns the wait cursor off.
        /// </summary>
        private void _timerForSetOpacity_Tick(object sender, EventArgs e)
        {
            if (_timerForSetOpacity != null)
            {
                _timerForSetOpacity.Stop();
                _timerForSetOpacity.Tick -= _timerForSetOpacity_Tick;
                _timerForSetOpacity = null;
            }

            /*   
              There is no necessity to decrease the contrast/transparency in WinXP because
              there is no such GUI element as a drop down shadow.
              So we have to check the WinVista and up.
             */

            if (!(Disposing || IsDisposed))
            {
                // OS major versions below 6 get an explicit Refresh before the form becomes
                // visible.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    Refresh();
                }

                Opacity = 1.0;
            }

            WaitCursorOff();
        }

        /// <summary>
        /// Handlers of FormClosingBefore get the session-end query first, and the message is then
        /// always passed on to the base WndProc.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            const Int32 WM_QUERYENDSESSION = 0x0011;
            switch (msg.Msg)
            {
                case WM_QUERYENDSESSION:
                {
                    EventHandler formClosingBeforeHandler = Events[s_formClosingBeforeEvent] as EventHandler;

                    if(formClosingBeforeHandler != null)
                    {
                        formClosingBeforeHandler.Invoke(this, new EventArgs());
                    }
                }
                break;
            }

            base.WndProc(ref msg);
        }

        /// <summary>
        /// Forces a fresh agent-state query unless the job page is explicitly turned off; a null
        /// ShowJobPage still refreshes.
        /// </summary>
        protected virtual void RefreshButtonExecute()
        {
            if(ShowJobPage == false)
            {
                return;
            }
            
            RefreshAgentServiceState(true);
        }

        /// <summary>
        /// Inside suspended redraw and layout, resumed in reverse order, this sizes the sub-panel
        /// to 80 when there are items and 0 otherwise. On success it fills the panel with a hosted
        /// WPF SelectPagePanel bound to the items, and returns the sub-panel result.
        /// </summary>
        protected bool SetSelectPagePanelItem(ref Panel panel, ref ImageListBoxControl imageListBoxControl, ImageListBoxItem[] aimageListBoxItems, string sHeader)
        {
            bool bOK = false;
            SuspendRedraw();
            try
            {
                SuspendLayout();
                try
                {
                    int subPanelHeight = aimageListBoxItems.Length > 0 ? 80 : 0;
                    bOK = SetSelectPagePanelSubpanel(ref panel, subPanelHeight);

                    if (bOK)
                    {
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerDoeForm));
                        // build wpf user control (interface of select page view for jobs)
                        SelectPagePanel selectPagePanel = new SelectPagePanel();
                        // ElementHost embeds the WPF panel in the WinForms panel and fills it.
                        System.Windows.Forms.Integration.ElementHost elementHostSelectPage = new System.Windows.Forms.Integration.ElementHost();
                        resources.ApplyResources(elementHostSelectPage, "elementHostSelectPage");
                        elementHostSelectPage.Name = "elementHostSelectPage";
                        elementHostSelectPage.Child = selectPagePanel;
                        elementHostSelectPage.Dock = System.Windows.Forms.DockStyle.Fill;
                        elementHostSelectPage.Parent = panel;
                        
                        selectPagePanel.listBoxItems.ItemsSource = aimageListBoxItems;
                    }
                }
                finally
                {
                    ResumeLayout();
                }
            }
            finally
            {
                ResumeRedraw();
            }
            return bOK;
        }

        /// <summary>
        /// Maps AutoCommit onto the engine: null keeps the base setting, true gives Commit and
        /// false gives None. On Azure the context database becomes the default schema.
        /// </summary>
        protected override ScriptEngine CreateScriptEngine()
        {
            // Create Context for running a some of queries/blocks.
            // Context is necessary for pasre SQL text set on SQL tab.

            ScriptEngine scriptEngine = base.CreateScriptEngine();
            
            if (AutoCommit != null)
                if (AutoCommit == true)
                {
                    scriptEngine.AutoCommit = AutoCommitEnum.Commit;
                }
                else
                {
                    scriptEngine.AutoCommit = AutoCommitEnum.None;
                }

            if (SSPlatforms.IsAzure)
                scriptEngine.DefaultSchema = ContextDatabaseForAzure;
                      
            return scriptEngine;
        }

        /// <summary>
        /// Both pages follow Editable: an editable form shows them and a read-only one hides them.
        /// </summary>
        protected virtual void OnEditableChanged(object oSender, EventArgs eventArgsUnused)
        {
            ShowJobPage   = Editable? true: false;
            ShowSqlPage   = Editable? true: false;

        }

        /// <summary>
        /// The parameterless override passes an empty message, which leads to the base notification
        /// in Script mode.
        /// </summary>
        protected override void NotifySuccess()
        {
            NotifySuccess(string.Empty);
        }

        /// <summary>
        /// The message depends on the job page's execution mode, and with no job page the mode
        /// counts as Script. Job and JobWithSchedule show fixed texts and ignore the argument.
        /// </summary>
        public void NotifySuccess(String message)
        {
            ScriptExecutionMethodControl.ScriptExecutionTypes scriptExecutionMode = _jobPageControl == null
                                                                                        ? ScriptExecutionMethodControl.ScriptExecutionTypes.
                                                                                              Script
                                                                                        : _jobPageControl.
                                                                                              ScriptExecutionMode;

            switch (scriptExecutionMode)
            {
                case ScriptExecutionMethodControl.ScriptExecutionTypes.Job:
                    {
                        ConfirmationForm.Show(Confirmations.ExecTime2HasElapse, ConfirmationButtons.OK,
                                              Global.ApplicationTitle,
                                              Global.GetString(typeof(SqlServerDoeForm), "SQL Server job successfully executed"));
                        break;
                    }
                case ScriptExecutionMethodControl.ScriptExecutionTypes.JobWithSchedule:
                    {
                        ConfirmationForm.Show(Confirmations.ExecTime2HasElapse, ConfirmationButtons.OK,
                                              Global.ApplicationTitle,
                                              Global.GetString(typeof(SqlServerDoeForm), "SQL Server job successfully created"));
                        break;
                    }
                case ScriptExecutionMethodControl.ScriptExecutionTypes.Script:
                    {
                        // An empty message falls back to the base class's notification; otherwise
                        // the given text is shown.
                        if (string.IsNullOrEmpty(message))
                        {
                            base.NotifySuccess();
                        }
                        else
                        {
                            ConfirmationForm.Show(Confirmations.ExecTime2HasElapse, ConfirmationButtons.OK,
                                                  Global.ApplicationTitle,
                                                  message);
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Subclasses return the properties Trl used for the existence check; null, the default,
        /// skips the check.
        /// </summary>
        protected virtual BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, Quest.Toad.Db.IConnection connection)
        {
            return null;
        }
        #endregion
        #endregion

        /// <summary>
        /// Applies resources and the help file and topic to the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerDoeForm));
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, ((string[])(null)));
            // 
            // SqlServerDoeForm
            // 
            resources.ApplyResources(this, "$this");
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "SqlServerDoeForm";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// While connected, every page change sets the script editor to a one-way vertical split.
        /// Entering the job page queries the agent state without forcing, so the first query
        /// happens on the first visit.
        /// </summary>
        private void SqlServerDoeForm_ActivePageChanged(object sender, EventArgs e)
        {
            if (Connection != null)
            {
                ScriptPageControl spc = SqlPageControl as ScriptPageControl;
                if (spc != null)
                {
                    spc.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.OneWayVertical;
                }
                // Null is treated as shown here, matching RefreshButtonExecute.
                if (ShowJobPage == true || ShowJobPage == null)
                {
                    if (object.ReferenceEquals(ActivePage, _jobPageControl))
                    {
                        RefreshAgentServiceState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs RefreshButtonExecute only when no refresh is in progress; the finally block keeps
        /// the counter balanced if it throws.
        /// </summary>
        private void SqlServerDoeForm_RefreshClicked(object sender, EventArgs e)
        {
            if (_nReenterabilityCount == 0)
            {
                _nReenterabilityCount++;
                try
                {
                    RefreshButtonExecute();
                }
                finally
                {
                    _nReenterabilityCount--;
                }
            }
        }

        /// <summary>
        /// Releases any wait cursor still held, for example when the form closes before the opacity
        /// timer has ticked.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            WaitCursorOff();
            base.Dispose(disposing);
        }
    }
}
