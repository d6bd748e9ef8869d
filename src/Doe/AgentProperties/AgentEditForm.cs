/*
 * Edits the SQL Server Agent settings of one connection. Initialize builds an AgentPropertiesMain,
 * binds each of its property groups to a grid page, and hides four pages while the agent service
 * is not running. GetScript validates the bound objects and attaches a ScriptError for each
 * problem; only when none are found does it add notifications carrying the script. Execute raises
 * _realExecuteIndicator for the length of base.Execute, so GetScript passes true to
 * AgentPropertiesMain.GetScript only during that call. AlterAgentProperties is a static menu entry
 * point that works out the connection and trls before handing off to Alter.
 */
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.AgentProperties;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// This class represents edit form for SQL Server agent properties
    /// </summary>
    public sealed class AgentEditForm : SqlServerDoeForm
    {
        #region Fields

        /// <summary>
        /// True only while Execute is inside base.Execute; GetScript forwards it to
        /// AgentPropertiesMain.GetScript, and every other GetScript call passes false.
        /// </summary>
        private bool _realExecuteIndicator;

        /// <summary>
        /// Agent Properties main class.
        /// </summary>
        private AgentPropertiesMain _agentPropertiesMain;

        /// <summary>
        /// Message after successful change of agent properties.
        /// </summary>
        private string _successText = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AgentEditForm()
        {
            // Stays null until Initialize runs, which is why OnClosing checks it for null before
            // touching InfoFile.
            _agentPropertiesMain = null;

            this.InitializeComponent();

            // The form is kept fully transparent while it is built; Initialize sets opacity to 0
            // again and raises it only after the grids are bound and the page visibility is set.
            this.Opacity = 0;
            this.Refresh();

            this.helpTopicProvider.SetHelpFile((Control)this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic((Control)this.SqlPageControl, "Database_Browser/SQL_Script.htm");

            this.DatabaseType = Global.GetString(typeof (AgentEditForm), "Server Agent Properties");
            this.Operation = string.Empty;
            this.IsDatabaseObjectNameEmpty = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves needed properties
        /// </summary>
        protected override void Initialize()
        {
                this.Opacity = 0;
                
                base.Initialize();

                this.ShowJobPage = false;
                this.ScriptCashing = false;

                // Uses the form's own Connection when it is set and falls back to the Trl's
                // connection when it is null.
                IConnection connection = this.Connection ?? this.Trl.Connection;
                // A single instance is the source for every grid, for the validation in GetScript
                // and for the generated script, so replacing it means rebinding all six grids and
                // moving the event subscription.
                _agentPropertiesMain = new AgentPropertiesMain(connection);

                // Each grid edits its group object directly, so GetScript later reads the values
                // the user typed without any copying step.
                this.lpgGeneral.SelectedObject = _agentPropertiesMain.GeneralProperties;
                this.lpgAdvanced.SelectedObject = _agentPropertiesMain.AdvancedProperties;
                this.lpgAlertSystem.SelectedObject = _agentPropertiesMain.AlertSystemProperties;
                this.lpgJobSystem.SelectedObject = _agentPropertiesMain.JobSystemProperties;
                this.lpgConnection.SelectedObject = _agentPropertiesMain.ConnectionProperties;
                this.lpgHistory.SelectedObject = _agentPropertiesMain.HistoryProperties;

                this._successText = Global.GetString(typeof(AgentEditForm),
                                          "Server Agent Properties have been successfully changed.");


                SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(this.Connection);
                
                // Subscribes first and then calls the handler once with null arguments, so the
                // page visibility matches the service state as soon as the form opens; the handler
                // ignores both arguments.
                _agentPropertiesMain.AgentServiceStatusChanged += AgentPropertiesMain_ServiceStatusChanged;
                AgentPropertiesMain_ServiceStatusChanged(null, null);
                this.Visible = true;
                this.Refresh();
                this.Opacity = 100;
            
        }

        /// <summary>
        /// Shows the Advanced, Alert System, Job System and History pages only when the service
        /// state is Running. General and Connection are never hidden here. For example, a Stopped
        /// service gives a flag of false and hides the four pages.
        /// </summary>
        void AgentPropertiesMain_ServiceStatusChanged(object sender, EventArgs e)
        {
            SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(this.Connection);

            bool flag = _agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running;


            this.dpAdvanced.ShowPage = flag;
            this.dpAlertSystem.ShowPage = flag;
            this.dpJobSystem.ShowPage = flag;
            this.dpHistory.ShowPage = flag;
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Handles form closing event.
        /// </summary>
        /// <param name="e">e which specifies whether form closing process should be
        /// cancelled or not.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Removes the file named by InfoFile once base closing has run; the null check covers
            // a form that closes before Initialize.
            if (_agentPropertiesMain != null && System.IO.File.Exists(_agentPropertiesMain.InfoFile))
                System.IO.File.Delete(_agentPropertiesMain.InfoFile);
        }

        #endregion

        /// <summary>
        /// Indicates wheather given trl may be handled by this doe.
        /// </summary>
        /// <param name="trl">trl to check</param>
        /// <returns>boolean</returns>
        protected override bool HandleType(ITrl trl)
        {
            // Interface operands compare by reference here, so only a trl holding this exact
            // connection object is accepted, not an equal connection.
            return trl.Connection == this.Connection;
        }

        ///<summary>
        /// Notifies about successful change of agent properties.
        ///</summary>
        protected override void NotifySuccess()
        {
            // Uses the text set in Initialize; before Initialize runs it is an empty string.
            this.NotifySuccess(this._successText);
        }
        
        /// <summary>
        /// Execute db object's script directly.
        /// </summary>
        /// <returns>true if all OK.</returns>
        public override bool Execute()
        {
            // The flag is set before base.Execute and cleared in finally, so it is reset even if
            // base.Execute throws; otherwise later GetScript calls would keep passing true.
            _realExecuteIndicator = true;
            bool executed = false;
            try
            {
                executed = base.Execute();
            }
            finally
            {
                _realExecuteIndicator = false;   
            }
            return executed;
        }

        /// <summary>
        /// Gets form specific ddl script for database object.
        /// </summary>
        /// <returns>sql script for object specified by Trl.</returns>
        public override ScriptInfo GetScript()
        {
            // All checks run before anything returns, so every problem is reported at once; each
            // ScriptError carries a caption, a message, the page, the grid and the property name
            // to point at.
            ScriptInfo scriptInfo = new ScriptInfo();
            // Clears error marks from the previous validation before new errors are collected.
            this.errorProvider.Clear();

            // Per the message text, a LogMulti of 0 means none of the error, warning or
            // information levels is chosen, which fails the check.
            if (this._agentPropertiesMain.GeneralProperties.LogMulti < 1)
            {
                ScriptError scriptError = new ScriptError(
                    Global.GetString(typeof(AgentEditForm), "Invalid logging options"),
                    Global.GetString(typeof(AgentEditForm), "Please specify at least one value of logging level (Log Error, Log Warning, Log Information)."),
                    this.dpGeneral,
                    lpgGeneral,
                    "LogError");
                scriptInfo.Errors.Add(scriptError);
            }

            ConnectionProperties connectionProperties = this._agentPropertiesMain.ConnectionProperties;
            // Login and password are required only in SQL Server authentication mode; other modes
            // skip both checks, and an empty login with an empty password produces two separate
            // errors.
            if (connectionProperties.EnumAuthenticationMode == EnumAuthenticationType.SqlServerAuthType)
            {
                if (string.IsNullOrEmpty(connectionProperties.Login))
                {
                    var scriptError = new ScriptError(
                        Global.GetString(typeof(AgentEditForm), "Empty Login"),
                        Global.GetString(typeof(AgentEditForm), "You must specify non-blank login"),
                        this.dpConnection,
                        lpgConnection,
                        "Login");
                    scriptInfo.Errors.Add(scriptError);
                }

                if (string.IsNullOrEmpty(connectionProperties.Password))
                {
                    var scriptError = new ScriptError(
                        Global.GetString(typeof(AgentEditForm), "Empty Password"),
                                  Global.GetString(typeof(AgentEditForm), "You must specify non-blank password"),
                        this.dpConnection,
                        lpgConnection,
                        "Password");
                    scriptInfo.Errors.Add(scriptError);
                }
            }

            // The mail profile is required only while mail profiles are enabled.
            if (this._agentPropertiesMain.AlertSystemProperties.EnableMailProfile 
                && string.IsNullOrEmpty(this._agentPropertiesMain.AlertSystemProperties.MailProfile.ToString()))
            {
                ScriptError scriptError = new ScriptError(
                    Global.GetString(typeof(AgentEditForm), "Mail profiler is not specified"),
                    Global.GetString(typeof(AgentEditForm), "Please specify a mail profiler."),
                    this.dpAlertSystem,
                    this.lpgAlertSystem,
                    "MailProfile");
                scriptInfo.Errors.Add(scriptError);
            }

            // The check reads OperatorName, but the error points the grid at the property named
            // "OperatorBrowsable".
            if (this._agentPropertiesMain.AlertSystemProperties.EnableFailSafeOperator
                && string.IsNullOrEmpty(this._agentPropertiesMain.AlertSystemProperties.OperatorName))
            {
                ScriptError scriptError = new ScriptError(
                    Global.GetString(typeof(AgentEditForm), "Operator name is not specified"),
                    Global.GetString(typeof(AgentEditForm), "Please specify an operator name."),
                    this.dpAlertSystem,
                    this.lpgAlertSystem,
                    "OperatorBrowsable");
                scriptInfo.Errors.Add(scriptError);
            }

            // With even one error, the returned ScriptInfo holds errors and no NotificationInfo,
            // so no agent script is produced.
            if (scriptInfo.Errors.Count < 1)
            {
                NotificationInfo notificationInfo = new NotificationInfo
                    (ObjectActivity.Alter, SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(this.Connection));
                // The script text comes from AgentPropertiesMain and depends on
                // _realExecuteIndicator.
                notificationInfo.Append(this._agentPropertiesMain.GetScript(this._realExecuteIndicator));

                scriptInfo.NotificationInfo.Add(notificationInfo);

                //mail profiles appear changed, because agent changed.
                scriptInfo.NotificationInfo.Add
                    (new NotificationInfo(ObjectActivity.Alter, SqlMailProfilesTrl.GetSqlMailProfilesTrl(this.Connection)));
            }

            return scriptInfo;
        }

        /// <summary>
        /// Refreshes agent properties.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            // Only the alert system, history and connection groups are reloaded here, while the
            // general, advanced and job system groups keep their current values;
            // OnPropertiesUpdatedAll is called after all three reloads.
            base.RefreshButtonExecute();
          
            this._agentPropertiesMain.AlertSystemProperties.Refresh();
            this._agentPropertiesMain.HistoryProperties.Refresh();
            this._agentPropertiesMain.ConnectionProperties.Refresh();

            this._agentPropertiesMain.OnPropertiesUpdatedAll();
        }

        /// <summary>
        /// For altering agent properties.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event arguments which contains clicked item.</param>
        public static void AlterAgentProperties(object sender, ItemClickEventArgs e)
        {
            // A clicked item that maps to no UIActionEntry is ignored.
            UIActionEntry uiAction = UIActionEntry.GetUIActionEntry(e.Item);
            if (uiAction != null)
            {
                ActionEntry action = uiAction.InvocationPoint.Action;

                ITrl[] trls = uiAction.UIInvocationPoint.GetDataTrls();
                IConnection connection;
                // The first selected trl supplies the connection. With no selection, the global
                // current connection and its SchemaTrl are used instead, and with no current
                // connection the array is empty.
                if (trls != null && trls.Length > 0)
                    connection = trls[0].Connection;
                else //get from current connection and then create trl.
                {
                    //get current connection.
                    connection = Global.CurrentConnection;
                    trls = connection != null ? new ITrl[] { connection.SchemaTrl } : new ITrl[0];
                }

                // Returns without opening anything when no connection or no trl could be found.
                if (connection == null || trls.Length < 1)
                    return;

                Alter(action, trls);
            }
        }

        /// <summary>
        /// Purges the job history with msdb.dbo.sp_purge_jobhistory and reports any failure through
        /// NotificationManager instead of throwing.
        /// </summary>
        private void buttonClearLog_Click(object sender, EventArgs e)
        {
            try
            {
                ExecuteSqlDoeForm.ExecuteScript(this.Connection, @"exec msdb.dbo.sp_purge_jobhistory");
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }
            // Runs whether or not the purge succeeded, so the history grid shows the server's
            // current state either way.
            this._agentPropertiesMain.HistoryProperties.Refresh();
        }

        #region form designer generated code

        /// <summary>
        /// Container handed to the ErrorProvider, so disposing it in Dispose also disposes that
        /// provider.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl dpGeneral;
        private Quest.Toad.Doe.Base.DoePageControl dpAdvanced;
        private Quest.Toad.Doe.Base.DoePageControl dpAlertSystem;
        private Quest.Toad.Doe.Base.DoePageControl dpJobSystem;
        private Quest.Toad.Doe.Base.DoePageControl dpConnection;
        private Quest.Toad.Doe.Base.DoePageControl dpHistory;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgGeneral;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgAdvanced;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgAlertSystem;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgJobSystem;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgConnection;
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpgHistory;
        private System.Windows.Forms.Panel panelHistory;
        private DevExpress.XtraEditors.SimpleButton buttonClearLog;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose and not during
            // finalization; base.Dispose runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AgentEditForm));
            this.dpGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpgGeneral = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.dpAdvanced = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpgAdvanced = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.dpAlertSystem = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpgAlertSystem = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.dpJobSystem = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpgJobSystem = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.dpConnection = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpgConnection = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.dpHistory = new Quest.Toad.Doe.Base.DoePageControl();
            this.panelHistory = new System.Windows.Forms.Panel();
            this.buttonClearLog = new DevExpress.XtraEditors.SimpleButton();
            this.lpgHistory = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.dpGeneral.SuspendLayout();
            this.dpAdvanced.SuspendLayout();
            this.dpAlertSystem.SuspendLayout();
            this.dpJobSystem.SuspendLayout();
            this.dpConnection.SuspendLayout();
            this.dpHistory.SuspendLayout();
            this.panelHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // dpGeneral
            // 
            this.dpGeneral.Controls.Add(this.lpgGeneral);
            this.dpGeneral.Description = null;
            resources.ApplyResources(this.dpGeneral, "dpGeneral");
            this.helpTopicProvider.SetHelpFile(this.dpGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpGeneral, "Agent\\Define_Agent_Properties.htm");
            this.dpGeneral.ImageIndex = 44;
            this.dpGeneral.Name = "dpGeneral";
            this.dpGeneral.ShowLabel = false;
            this.dpGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpGeneral, null);
            // 
            // lpgGeneral
            // 
            resources.ApplyResources(this.lpgGeneral, "lpgGeneral");
            this.helpTopicProvider.SetHelpFile(this.lpgGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgGeneral, "");
            this.lpgGeneral.Name = "lpgGeneral";
            this.lpgGeneral.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgGeneral, null);
            this.lpgGeneral.ToolbarVisible = false;
            // 
            // dpAdvanced
            // 
            this.dpAdvanced.Controls.Add(this.lpgAdvanced);
            this.dpAdvanced.Description = null;
            resources.ApplyResources(this.dpAdvanced, "dpAdvanced");
            this.helpTopicProvider.SetHelpFile(this.dpAdvanced, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpAdvanced, "Agent\\Define_Advanced_Agent_Properties.htm");
            this.dpAdvanced.ImageIndex = 44;
            this.dpAdvanced.Name = "dpAdvanced";
            this.dpAdvanced.ShowLabel = false;
            this.dpAdvanced.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpAdvanced, null);
            // 
            // lpgAdvanced
            // 
            resources.ApplyResources(this.lpgAdvanced, "lpgAdvanced");
            this.helpTopicProvider.SetHelpFile(this.lpgAdvanced, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgAdvanced, "");
            this.lpgAdvanced.Name = "lpgAdvanced";
            this.lpgAdvanced.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgAdvanced, null);
            this.lpgAdvanced.ToolbarVisible = false;
            // 
            // dpAlertSystem
            // 
            this.dpAlertSystem.Controls.Add(this.lpgAlertSystem);
            this.dpAlertSystem.Description = null;
            resources.ApplyResources(this.dpAlertSystem, "dpAlertSystem");
            this.helpTopicProvider.SetHelpFile(this.dpAlertSystem, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpAlertSystem, "Agent\\Set_Up_Alert_Systems.htm");
            this.dpAlertSystem.ImageIndex = 44;
            this.dpAlertSystem.Name = "dpAlertSystem";
            this.dpAlertSystem.ShowLabel = false;
            this.dpAlertSystem.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpAlertSystem, null);
            // 
            // lpgAlertSystem
            // 
            resources.ApplyResources(this.lpgAlertSystem, "lpgAlertSystem");
            this.helpTopicProvider.SetHelpFile(this.lpgAlertSystem, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgAlertSystem, "");
            this.lpgAlertSystem.Name = "lpgAlertSystem";
            this.lpgAlertSystem.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgAlertSystem, null);
            this.lpgAlertSystem.ToolbarVisible = false;
            // 
            // dpJobSystem
            // 
            this.dpJobSystem.Controls.Add(this.lpgJobSystem);
            this.dpJobSystem.Description = null;
            resources.ApplyResources(this.dpJobSystem, "dpJobSystem");
            this.helpTopicProvider.SetHelpFile(this.dpJobSystem, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpJobSystem, "Agent\\Set_Up_Job_Systems.htm");
            this.dpJobSystem.ImageIndex = 44;
            this.dpJobSystem.Name = "dpJobSystem";
            this.dpJobSystem.ShowLabel = false;
            this.dpJobSystem.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpJobSystem, null);
            // 
            // lpgJobSystem
            // 
            resources.ApplyResources(this.lpgJobSystem, "lpgJobSystem");
            this.helpTopicProvider.SetHelpFile(this.lpgJobSystem, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgJobSystem, "");
            this.lpgJobSystem.Name = "lpgJobSystem";
            this.lpgJobSystem.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgJobSystem, null);
            this.lpgJobSystem.ToolbarVisible = false;
            // 
            // dpConnection
            // 
            this.dpConnection.Controls.Add(this.lpgConnection);
            this.dpConnection.Description = null;
            resources.ApplyResources(this.dpConnection, "dpConnection");
            this.helpTopicProvider.SetHelpFile(this.dpConnection, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpConnection, "Agent\\Define_Agent_Connections.htm");
            this.dpConnection.ImageIndex = 44;
            this.dpConnection.Name = "dpConnection";
            this.dpConnection.ShowLabel = false;
            this.dpConnection.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpConnection, null);
            // 
            // lpgConnection
            // 
            resources.ApplyResources(this.lpgConnection, "lpgConnection");
            this.helpTopicProvider.SetHelpFile(this.lpgConnection, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgConnection, "");
            this.lpgConnection.Name = "lpgConnection";
            this.lpgConnection.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgConnection, null);
            this.lpgConnection.ToolbarVisible = false;
            // 
            // dpHistory
            // 
            this.dpHistory.Controls.Add(this.panelHistory);
            this.dpHistory.Description = null;
            resources.ApplyResources(this.dpHistory, "dpHistory");
            this.helpTopicProvider.SetHelpFile(this.dpHistory, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpHistory, "Agent\\View_Agent_History.htm");
            this.dpHistory.ImageIndex = 44;
            this.dpHistory.Name = "dpHistory";
            this.dpHistory.ShowLabel = false;
            this.dpHistory.ShowPage = true;
            this.toolTip.SetSuperTip(this.dpHistory, null);
            // 
            // panelHistory
            // 
            this.panelHistory.Controls.Add(this.buttonClearLog);
            this.panelHistory.Controls.Add(this.lpgHistory);
            resources.ApplyResources(this.panelHistory, "panelHistory");
            this.helpTopicProvider.SetHelpFile(this.panelHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.panelHistory, "");
            this.panelHistory.Name = "panelHistory";
            this.toolTip.SetSuperTip(this.panelHistory, null);
            // 
            // buttonClearLog
            // 
            resources.ApplyResources(this.buttonClearLog, "buttonClearLog");
            this.helpTopicProvider.SetHelpFile(this.buttonClearLog, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonClearLog, "");
            this.buttonClearLog.Name = "buttonClearLog";
            this.buttonClearLog.Click += new System.EventHandler(this.buttonClearLog_Click);
            // 
            // lpgHistory
            // 
            resources.ApplyResources(this.lpgHistory, "lpgHistory");
            this.helpTopicProvider.SetHelpFile(this.lpgHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgHistory, "");
            this.lpgHistory.Name = "lpgHistory";
            this.lpgHistory.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.lpgHistory, null);
            this.lpgHistory.ToolbarVisible = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // AgentEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dpHistory);
            this.Controls.Add(this.dpConnection);
            this.Controls.Add(this.dpJobSystem);
            this.Controls.Add(this.dpGeneral);
            this.Controls.Add(this.dpAlertSystem);
            this.Controls.Add(this.dpAdvanced);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "AgentEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.dpGeneral,
            this.dpAdvanced,
            this.dpAlertSystem,
            this.dpJobSystem,
            this.dpConnection,
            this.dpHistory});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Controls.SetChildIndex(this.dpAdvanced, 0);
            this.Controls.SetChildIndex(this.dpAlertSystem, 0);
            this.Controls.SetChildIndex(this.dpGeneral, 0);
            this.Controls.SetChildIndex(this.dpJobSystem, 0);
            this.Controls.SetChildIndex(this.dpConnection, 0);
            this.Controls.SetChildIndex(this.dpHistory, 0);
            this.dpGeneral.ResumeLayout(false);
            this.dpAdvanced.ResumeLayout(false);
            this.dpAlertSystem.ResumeLayout(false);
            this.dpJobSystem.ResumeLayout(false);
            this.dpConnection.ResumeLayout(false);
            this.dpHistory.ResumeLayout(false);
            this.panelHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
