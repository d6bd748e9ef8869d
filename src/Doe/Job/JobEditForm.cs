/*
 * Edits a SQL Server Agent job in a multi-page dialog with pages for general properties, ordered
 * steps, schedules, alerts, notifications, run history and target servers. Initialize builds one
 * JobProperties model (pl) from the current TRL and action type, fills each page from it and binds
 * the three grids to its step, schedule and alert lists. The page handlers change pl directly and
 * then refresh the grids. GetScript copies the remaining control values into pl, validates them
 * with CheckForErrors and has pl generate the T-SQL, and CheckOnExecute asks the user to confirm
 * flow warnings before anything runs. The form also subscribes to database object notifications so
 * that operators and alerts created, altered or dropped from child dialogs are merged into pl; it
 * unsubscribes again on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Text;

using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.SqlServer.Doe.Operators;

namespace Quest.Toad.SqlServer.Doe.Job
{

    #region partial class
    /// <summary>
    /// A sealed editor form that is also an IDBObjectEventSink. Create, alter and drop
    /// notifications can arrive on another thread, so each one is marshalled to the UI thread with
    /// Invoke before it reads or changes pl or the grids.
    /// </summary>
    public sealed class JobEditForm : SqlServerDoeForm, IDBObjectEventSink
    {
        #region designer created

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private Quest.Toad.Doe.Base.DoePageControl pageSteps;
        private Quest.Toad.Doe.Base.DoePageControl pageSchedules;
        private Quest.Toad.Doe.Base.DoePageControl pageAlerts;
        private Quest.Toad.Doe.Base.DoePageControl pageNotifications;

        /// <summary>
        /// Name editor limited to 128 characters; its TextChanged handler writes every change
        /// straight into pl.Name and the base form's DatabaseObject.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit textName;

        private System.Windows.Forms.Label lblName;

        private DevExpress.XtraEditors.ComboBoxEdit comboOwner;

        private System.Windows.Forms.Label lblCategory;
        private System.Windows.Forms.Label lblOwner;

        private DevExpress.XtraEditors.MemoEdit memoDescription;

        private System.Windows.Forms.Label lblDescription;
        private DevExpress.XtraEditors.CheckEdit checkEnabled;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridSteps;
        private DevExpress.XtraEditors.SimpleButton btnEdit;
        private DevExpress.XtraEditors.SimpleButton btnInsert;
        private DevExpress.XtraEditors.SimpleButton btnNew;
        private DevExpress.XtraEditors.SimpleButton btnRemove;
        private DevExpress.XtraEditors.SimpleButton btnStepUp;
        private DevExpress.XtraEditors.SimpleButton btnStepDown;

        /// <summary>
        /// Holds one entry per step object; UpdateState rebuilds the list, and a change of
        /// selection sets pl.StartStep and each step's StartStep flag.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit comboStartStep;
        private System.Windows.Forms.Label lblStartStep;
        /// <summary>
        /// Carries the validation icons; CheckForErrors clears it at the start of every run and
        /// then sets an error on each control it flags.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridSchedules;

        private DevExpress.XtraEditors.SimpleButton btnDeleteSchedule;
        private DevExpress.XtraEditors.SimpleButton btnEditSchedule;
        private DevExpress.XtraEditors.SimpleButton btnNewSchedule;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridAlerts;
        private System.Windows.Forms.Label lblActionsToPerform;
        private DevExpress.XtraEditors.SimpleButton btnEMailInfo;
        private DevExpress.XtraEditors.ComboBoxEdit comboEMail;
        private DevExpress.XtraEditors.CheckEdit checkEMail;
        private DevExpress.XtraEditors.ComboBoxEdit comboEMailCondition;
        private DevExpress.XtraEditors.CheckEdit checkNet;
        private DevExpress.XtraEditors.ComboBoxEdit comboNet;
        private DevExpress.XtraEditors.SimpleButton btnNetInfo;
        private DevExpress.XtraEditors.CheckEdit checkPager;
        private DevExpress.XtraEditors.ComboBoxEdit comboPagerCondition;
        private DevExpress.XtraEditors.ComboBoxEdit comboNetCondition;
        private DevExpress.XtraEditors.ComboBoxEdit comboPager;
        private DevExpress.XtraEditors.SimpleButton btnPagerInfo;

        private DevExpress.XtraEditors.CheckEdit checkAutoDeleteJob;
        private DevExpress.XtraEditors.CheckEdit checkWriteToApplicationLog;
        private DevExpress.XtraEditors.ComboBoxEdit comboDeleteCondition;
        private DevExpress.XtraEditors.ComboBoxEdit comboLogCondition;
        private DevExpress.XtraEditors.SimpleButton btnDeleteAlert;
        private DevExpress.XtraEditors.SimpleButton btnEditAlert;
        private DevExpress.XtraEditors.SimpleButton btnNewAlert;
        /// <summary>
        /// Right-click menu of the steps grid, attached through barManager in the constructor; its
        /// only item is barButtonSetStartStep.
        /// </summary>
        private DevExpress.XtraBars.PopupMenu stepsMenu;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarManager barManager;
        /// <summary>
        /// Enabled by stepsMenu_BeforePopup only when the focused step is not already the start
        /// step; clicking it selects that step in comboStartStep.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem barButtonSetStartStep;
        /// <summary>
        /// The designer leaves this page with ShowPage false, but the form makes it the active page
        /// when it is opened with the history mode tag.
        /// </summary>
        private Quest.Toad.Doe.Base.DoePageControl pageHistory;
        private DevExpress.XtraEditors.SimpleButton btnShowHistory;
        private Panel pnlJobHistory;
        private Panel pnlJobHistoryInfo;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl splitterHistory;
        private DevExpress.XtraEditors.TextEdit textHistoryNotified;
        private DevExpress.XtraEditors.MemoEdit memoHistoryText;
        private Label label2;
        private Label label1;

        /// <summary>
        /// Eight images loaded from resources; btnShowHistory_Click indexes it with each history
        /// entry's PictureIndex to fill the Notified column picture.
        /// </summary>
        private ImageList imageList1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repPictureEdit;
        private DevExpress.XtraEditors.SimpleButton btnPick;
        private Quest.Toad.Doe.Base.DoePageControl pageTargets;
        /// <summary>
        /// Lists the target servers bound to pl.TargetServers; only its Checked column can be
        /// edited, and CheckForErrors requires at least one checked entry when the job has targets.
        /// </summary>
        private TreeList.ToadTreeList m_listServers;
        /// <summary>
        /// Shares radio group 10 with m_rbLocalServer; rbServer_CheckedChanged copies this radio's
        /// state into pl.HasTarget.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit m_rbMultipleServers;
        private DevExpress.XtraEditors.CheckEdit m_rbLocalServer;
        /// <summary>
        /// Filled by btnShowHistory_Click with one root node per run and child nodes for that run's
        /// steps; each node's Tag holds the HistoryForJob whose details the lower panel shows.
        /// </summary>
        private TreeList.ToadTreeList treeHistory;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryRun;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryResult;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryNotified;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colHistoryDuration;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_colName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit m_checkEdit;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_colChecked;
        private Common.Controls.HeaderControl doeHeaderControl;
        private DevExpress.XtraEditors.PanelControl pnlGeneral;
        private DevExpress.XtraEditors.PanelControl panelControlContainer;
        private DevExpress.XtraEditors.ComboBoxEdit comboCategory;
        private DevExpress.XtraEditors.SimpleButton btnShowJobsInCategory;
        #endregion

        #region partial class
        /// <summary>
        /// Custom mode tag that opens the form on the History page. ViewJobHistory passes it to
        /// BaseDoeForm.Alter, and both Initialize and OnShown compare CustomModeTag with it.
        /// </summary>
        private static readonly string _viewJobHistoryString = "StartDOEAndOpenJobHistory";
        /// <summary>
        /// Public counterpart that opens the form on the Schedules page; only Initialize compares
        /// the tag with this value.
        /// </summary>
        public static readonly string ViewSchedulesString = "StartDOEAndOpenSchedules";
        #endregion

        /// <summary>
        /// Removes the form from the notification manager before any component is disposed, so no
        /// object notification can reach handlers that use disposed grids or combos. The
        /// subscription is added near the end of Initialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            NotificationManager.RemoveSubscriber(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The job model that every page reads and writes. It is null until Initialize or
        /// SetJobProperties assigns it, so the handlers that use it depend on Initialize having
        /// run; only GetDropScript and RefreshButtonExecute test it for null.
        /// </summary>
        private JobProperties pl;
        /// <summary>
        /// Returned by the header control when the Name row is added; CheckForErrors attaches the
        /// invalid-name error to this control.
        /// </summary>
        private Control _MissingNameExceptionPlace;

        #region partial class

        /// <summary>
        /// Designer layout. It creates the seven pages and their controls, wires the button, check
        /// box, combo and tree events to the handlers below, and hides the History page by default.
        /// Grid columns for steps, schedules and alerts are not defined here; Initialize builds
        /// them at run time with temporary views.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobEditForm));
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.comboOwner = new DevExpress.XtraEditors.ComboBoxEdit();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.panelControlContainer = new DevExpress.XtraEditors.PanelControl();
            this.comboCategory = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblCategory = new System.Windows.Forms.Label();
            this.btnShowJobsInCategory = new DevExpress.XtraEditors.SimpleButton();
            this.pnlGeneral = new DevExpress.XtraEditors.PanelControl();
            this.memoDescription = new DevExpress.XtraEditors.MemoEdit();
            this.lblDescription = new System.Windows.Forms.Label();
            this.checkEnabled = new DevExpress.XtraEditors.CheckEdit();
            this.doeHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.lblOwner = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.pageSteps = new Quest.Toad.Doe.Base.DoePageControl();
            this.comboStartStep = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblStartStep = new System.Windows.Forms.Label();
            this.btnStepDown = new DevExpress.XtraEditors.SimpleButton();
            this.btnStepUp = new DevExpress.XtraEditors.SimpleButton();
            this.btnEdit = new DevExpress.XtraEditors.SimpleButton();
            this.btnInsert = new DevExpress.XtraEditors.SimpleButton();
            this.btnNew = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this.gridSteps = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.pageSchedules = new Quest.Toad.Doe.Base.DoePageControl();
            this.btnPick = new DevExpress.XtraEditors.SimpleButton();
            this.btnDeleteSchedule = new DevExpress.XtraEditors.SimpleButton();
            this.btnEditSchedule = new DevExpress.XtraEditors.SimpleButton();
            this.btnNewSchedule = new DevExpress.XtraEditors.SimpleButton();
            this.gridSchedules = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.pageAlerts = new Quest.Toad.Doe.Base.DoePageControl();
            this.btnDeleteAlert = new DevExpress.XtraEditors.SimpleButton();
            this.btnEditAlert = new DevExpress.XtraEditors.SimpleButton();
            this.btnNewAlert = new DevExpress.XtraEditors.SimpleButton();
            this.gridAlerts = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.pageNotifications = new Quest.Toad.Doe.Base.DoePageControl();
            this.checkAutoDeleteJob = new DevExpress.XtraEditors.CheckEdit();
            this.checkWriteToApplicationLog = new DevExpress.XtraEditors.CheckEdit();
            this.checkPager = new DevExpress.XtraEditors.CheckEdit();
            this.comboDeleteCondition = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboLogCondition = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboPagerCondition = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboNetCondition = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboPager = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboNet = new DevExpress.XtraEditors.ComboBoxEdit();
            this.checkNet = new DevExpress.XtraEditors.CheckEdit();
            this.comboEMailCondition = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnPagerInfo = new DevExpress.XtraEditors.SimpleButton();
            this.btnNetInfo = new DevExpress.XtraEditors.SimpleButton();
            this.btnEMailInfo = new DevExpress.XtraEditors.SimpleButton();
            this.comboEMail = new DevExpress.XtraEditors.ComboBoxEdit();
            this.checkEMail = new DevExpress.XtraEditors.CheckEdit();
            this.lblActionsToPerform = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.stepsMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonSetStartStep = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.pageHistory = new Quest.Toad.Doe.Base.DoePageControl();
            this.btnShowHistory = new DevExpress.XtraEditors.SimpleButton();
            this.pnlJobHistory = new System.Windows.Forms.Panel();
            this.treeHistory = new Quest.Toad.TreeList.ToadTreeList();
            this.colHistoryID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colHistoryName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colHistoryRun = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colHistoryResult = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colHistoryNotified = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.colHistoryDuration = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.splitterHistory = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.pnlJobHistoryInfo = new System.Windows.Forms.Panel();
            this.textHistoryNotified = new DevExpress.XtraEditors.TextEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.memoHistoryText = new DevExpress.XtraEditors.MemoEdit();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pageTargets = new Quest.Toad.Doe.Base.DoePageControl();
            this.m_listServers = new Quest.Toad.TreeList.ToadTreeList();
            this.m_colChecked = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.m_colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_rbMultipleServers = new DevExpress.XtraEditors.CheckEdit();
            this.m_rbLocalServer = new DevExpress.XtraEditors.CheckEdit();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboOwner.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlContainer)).BeginInit();
            this.panelControlContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboCategory.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).BeginInit();
            this.pnlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEnabled.Properties)).BeginInit();
            this.pageSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboStartStep.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSteps)).BeginInit();
            this.pageSchedules.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSchedules)).BeginInit();
            this.pageAlerts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAlerts)).BeginInit();
            this.pageNotifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkAutoDeleteJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkWriteToApplicationLog.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPager.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboDeleteCondition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboLogCondition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPagerCondition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboNetCondition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPager.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboNet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkNet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboEMailCondition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboEMail.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEMail.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepsMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.pageHistory.SuspendLayout();
            this.pnlJobHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repPictureEdit)).BeginInit();
            this.pnlJobHistoryInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textHistoryNotified.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoHistoryText.Properties)).BeginInit();
            this.pageTargets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_listServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbMultipleServers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbLocalServer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.comboOwner);
            this.pageGeneral.Controls.Add(this.textName);
            this.pageGeneral.Controls.Add(this.panelControlContainer);
            this.pageGeneral.Controls.Add(this.pnlGeneral);
            this.pageGeneral.Controls.Add(this.doeHeaderControl);
            this.pageGeneral.Controls.Add(this.lblOwner);
            this.pageGeneral.Controls.Add(this.lblName);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "3");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // comboOwner
            // 
            resources.ApplyResources(this.comboOwner, "comboOwner");
            this.helpTopicProvider.SetHelpFile(this.comboOwner, "");
            this.helpTopicProvider.SetHelpTopic(this.comboOwner, "");
            this.comboOwner.Name = "comboOwner";
            this.comboOwner.Properties.AutoHeight = ((bool)(resources.GetObject("comboOwner.Properties.AutoHeight")));
            this.comboOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboOwner.Properties.Buttons"))))});
            this.comboOwner.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.helpTopicProvider.SetHelpFile(this.textName, "");
            this.helpTopicProvider.SetHelpTopic(this.textName, "");
            this.textName.Name = "textName";
            this.textName.Properties.MaxLength = 128;
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            // 
            // panelControlContainer
            // 
            this.panelControlContainer.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControlContainer.Appearance.Options.UseBackColor = true;
            this.panelControlContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlContainer.Controls.Add(this.comboCategory);
            this.panelControlContainer.Controls.Add(this.lblCategory);
            this.panelControlContainer.Controls.Add(this.btnShowJobsInCategory);
            this.helpTopicProvider.SetHelpFile(this.panelControlContainer, "");
            this.helpTopicProvider.SetHelpTopic(this.panelControlContainer, "");
            resources.ApplyResources(this.panelControlContainer, "panelControlContainer");
            this.panelControlContainer.Name = "panelControlContainer";
            this.panelControlContainer.SizeChanged += new System.EventHandler(this.panelControlContainer_SizeChanged);
            // 
            // comboCategory
            // 
            resources.ApplyResources(this.comboCategory, "comboCategory");
            this.helpTopicProvider.SetHelpFile(this.comboCategory, "");
            this.helpTopicProvider.SetHelpTopic(this.comboCategory, "");
            this.comboCategory.Name = "comboCategory";
            this.comboCategory.Properties.AutoHeight = ((bool)(resources.GetObject("comboCategory.Properties.AutoHeight")));
            this.comboCategory.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboCategory.Properties.Buttons"))))});
            this.comboCategory.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // lblCategory
            // 
            resources.ApplyResources(this.lblCategory, "lblCategory");
            this.globalImageListManager.SetGlobalImages(this.lblCategory, null);
            this.helpTopicProvider.SetHelpFile(this.lblCategory, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCategory, "");
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.TabStop = true;
            // 
            // btnShowJobsInCategory
            // 
            resources.ApplyResources(this.btnShowJobsInCategory, "btnShowJobsInCategory");
            this.globalImageListManager.SetGlobalImages(this.btnShowJobsInCategory, null);
            this.helpTopicProvider.SetHelpFile(this.btnShowJobsInCategory, "");
            this.helpTopicProvider.SetHelpTopic(this.btnShowJobsInCategory, "");
            this.btnShowJobsInCategory.Name = "btnShowJobsInCategory";
            this.btnShowJobsInCategory.Click += new System.EventHandler(this.btnShowJobsInCategory_Click);
            // 
            // pnlGeneral
            // 
            this.pnlGeneral.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGeneral.Controls.Add(this.memoDescription);
            this.pnlGeneral.Controls.Add(this.lblDescription);
            this.pnlGeneral.Controls.Add(this.checkEnabled);
            resources.ApplyResources(this.pnlGeneral, "pnlGeneral");
            this.helpTopicProvider.SetHelpFile(this.pnlGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlGeneral, "");
            this.pnlGeneral.Name = "pnlGeneral";
            // 
            // memoDescription
            // 
            resources.ApplyResources(this.memoDescription, "memoDescription");
            this.helpTopicProvider.SetHelpFile(this.memoDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.memoDescription, "");
            this.memoDescription.Name = "memoDescription";
            // 
            // lblDescription
            // 
            this.globalImageListManager.SetGlobalImages(this.lblDescription, null);
            this.helpTopicProvider.SetHelpFile(this.lblDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDescription, "");
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.TabStop = true;
            // 
            // checkEnabled
            // 
            resources.ApplyResources(this.checkEnabled, "checkEnabled");
            this.helpTopicProvider.SetHelpFile(this.checkEnabled, "");
            this.helpTopicProvider.SetHelpTopic(this.checkEnabled, "");
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.Properties.Caption = resources.GetString("checkEnabled.Properties.Caption");
            // 
            // doeHeaderControl
            // 
            resources.ApplyResources(this.doeHeaderControl, "doeHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.doeHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doeHeaderControl, "");
            this.doeHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.doeHeaderControl.Name = "doeHeaderControl";
            // 
            // lblOwner
            // 
            this.globalImageListManager.SetGlobalImages(this.lblOwner, null);
            this.helpTopicProvider.SetHelpFile(this.lblOwner, "");
            this.helpTopicProvider.SetHelpTopic(this.lblOwner, "");
            resources.ApplyResources(this.lblOwner, "lblOwner");
            this.lblOwner.Name = "lblOwner";
            this.lblOwner.TabStop = true;
            // 
            // lblName
            // 
            this.globalImageListManager.SetGlobalImages(this.lblName, null);
            this.helpTopicProvider.SetHelpFile(this.lblName, "");
            this.helpTopicProvider.SetHelpTopic(this.lblName, "");
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            this.lblName.TabStop = true;
            // 
            // pageSteps
            // 
            this.pageSteps.Controls.Add(this.comboStartStep);
            this.pageSteps.Controls.Add(this.lblStartStep);
            this.pageSteps.Controls.Add(this.btnStepDown);
            this.pageSteps.Controls.Add(this.btnStepUp);
            this.pageSteps.Controls.Add(this.btnEdit);
            this.pageSteps.Controls.Add(this.btnInsert);
            this.pageSteps.Controls.Add(this.btnNew);
            this.pageSteps.Controls.Add(this.btnRemove);
            this.pageSteps.Controls.Add(this.gridSteps);
            this.pageSteps.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageSteps, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageSteps, "5");
            this.pageSteps.ImageIndex = 44;
            resources.ApplyResources(this.pageSteps, "pageSteps");
            this.pageSteps.Name = "pageSteps";
            this.pageSteps.ShowLabel = false;
            this.pageSteps.ShowPage = true;
            // 
            // comboStartStep
            // 
            resources.ApplyResources(this.comboStartStep, "comboStartStep");
            this.helpTopicProvider.SetHelpFile(this.comboStartStep, "");
            this.helpTopicProvider.SetHelpTopic(this.comboStartStep, "");
            this.comboStartStep.Name = "comboStartStep";
            this.comboStartStep.Properties.AutoHeight = ((bool)(resources.GetObject("comboStartStep.Properties.AutoHeight")));
            this.comboStartStep.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboStartStep.Properties.Buttons"))))});
            this.comboStartStep.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboStartStep.SelectedValueChanged += new System.EventHandler(this.comboStartStep_SelectedValueChanged);
            // 
            // lblStartStep
            // 
            this.globalImageListManager.SetGlobalImages(this.lblStartStep, null);
            this.helpTopicProvider.SetHelpFile(this.lblStartStep, "");
            this.helpTopicProvider.SetHelpTopic(this.lblStartStep, "");
            resources.ApplyResources(this.lblStartStep, "lblStartStep");
            this.lblStartStep.Name = "lblStartStep";
            // 
            // btnStepDown
            // 
            resources.ApplyResources(this.btnStepDown, "btnStepDown");
            this.globalImageListManager.SetGlobalImages(this.btnStepDown, new string[] {
            "ImageList"});
            this.helpTopicProvider.SetHelpFile(this.btnStepDown, "");
            this.helpTopicProvider.SetHelpTopic(this.btnStepDown, "");
            this.btnStepDown.ImageIndex = 26;
            this.btnStepDown.Name = "btnStepDown";
            this.btnStepDown.Click += new System.EventHandler(this.btnStepDown_Click);
            // 
            // btnStepUp
            // 
            resources.ApplyResources(this.btnStepUp, "btnStepUp");
            this.globalImageListManager.SetGlobalImages(this.btnStepUp, new string[] {
            "ImageList"});
            this.helpTopicProvider.SetHelpFile(this.btnStepUp, "");
            this.helpTopicProvider.SetHelpTopic(this.btnStepUp, "");
            this.btnStepUp.ImageIndex = 25;
            this.btnStepUp.Name = "btnStepUp";
            this.btnStepUp.Click += new System.EventHandler(this.btnStepUp_Click);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.globalImageListManager.SetGlobalImages(this.btnEdit, null);
            this.helpTopicProvider.SetHelpFile(this.btnEdit, "");
            this.helpTopicProvider.SetHelpTopic(this.btnEdit, "");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnInsert
            // 
            resources.ApplyResources(this.btnInsert, "btnInsert");
            this.globalImageListManager.SetGlobalImages(this.btnInsert, null);
            this.helpTopicProvider.SetHelpFile(this.btnInsert, "");
            this.helpTopicProvider.SetHelpTopic(this.btnInsert, "");
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnNew
            // 
            resources.ApplyResources(this.btnNew, "btnNew");
            this.globalImageListManager.SetGlobalImages(this.btnNew, null);
            this.helpTopicProvider.SetHelpFile(this.btnNew, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNew, "");
            this.btnNew.Name = "btnNew";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.globalImageListManager.SetGlobalImages(this.btnRemove, null);
            this.helpTopicProvider.SetHelpFile(this.btnRemove, "");
            this.helpTopicProvider.SetHelpTopic(this.btnRemove, "");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // gridSteps
            // 
            this.gridSteps.AllowCardView = false;
            this.gridSteps.AllowDeleteRow = false;
            this.gridSteps.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridSteps.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridSteps.AllowInsertRow = false;
            this.gridSteps.AllowSort = Quest.Toad.Grid.SettingOverride.Disable;
            resources.ApplyResources(this.gridSteps, "gridSteps");
            this.gridSteps.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridSteps.ConfirmationRowDeletion = false;
            this.gridSteps.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridSteps, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSteps, "");
            this.gridSteps.Name = "gridSteps";
            this.gridSteps.ShowContextMenu = false;
            this.gridSteps.ShowNavigatorPanelEditButtons = true;
            this.gridSteps.UseEmbeddedNavigator = false;
            // 
            // pageSchedules
            // 
            this.pageSchedules.Controls.Add(this.btnPick);
            this.pageSchedules.Controls.Add(this.btnDeleteSchedule);
            this.pageSchedules.Controls.Add(this.btnEditSchedule);
            this.pageSchedules.Controls.Add(this.btnNewSchedule);
            this.pageSchedules.Controls.Add(this.gridSchedules);
            this.pageSchedules.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageSchedules, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageSchedules, "14");
            this.pageSchedules.ImageIndex = 44;
            resources.ApplyResources(this.pageSchedules, "pageSchedules");
            this.pageSchedules.Name = "pageSchedules";
            this.pageSchedules.ShowLabel = false;
            this.pageSchedules.ShowPage = true;
            // 
            // btnPick
            // 
            resources.ApplyResources(this.btnPick, "btnPick");
            this.globalImageListManager.SetGlobalImages(this.btnPick, null);
            this.helpTopicProvider.SetHelpFile(this.btnPick, "");
            this.helpTopicProvider.SetHelpTopic(this.btnPick, "");
            this.btnPick.Name = "btnPick";
            this.btnPick.Click += new System.EventHandler(this.btnPick_Click);
            // 
            // btnDeleteSchedule
            // 
            resources.ApplyResources(this.btnDeleteSchedule, "btnDeleteSchedule");
            this.globalImageListManager.SetGlobalImages(this.btnDeleteSchedule, null);
            this.helpTopicProvider.SetHelpFile(this.btnDeleteSchedule, "");
            this.helpTopicProvider.SetHelpTopic(this.btnDeleteSchedule, "");
            this.btnDeleteSchedule.Name = "btnDeleteSchedule";
            this.btnDeleteSchedule.Click += new System.EventHandler(this.btnDeleteSchedule_Click);
            // 
            // btnEditSchedule
            // 
            resources.ApplyResources(this.btnEditSchedule, "btnEditSchedule");
            this.globalImageListManager.SetGlobalImages(this.btnEditSchedule, null);
            this.helpTopicProvider.SetHelpFile(this.btnEditSchedule, "");
            this.helpTopicProvider.SetHelpTopic(this.btnEditSchedule, "");
            this.btnEditSchedule.Name = "btnEditSchedule";
            this.btnEditSchedule.Click += new System.EventHandler(this.btnEditSchedule_Click);
            // 
            // btnNewSchedule
            // 
            resources.ApplyResources(this.btnNewSchedule, "btnNewSchedule");
            this.globalImageListManager.SetGlobalImages(this.btnNewSchedule, null);
            this.helpTopicProvider.SetHelpFile(this.btnNewSchedule, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewSchedule, "");
            this.btnNewSchedule.Name = "btnNewSchedule";
            this.btnNewSchedule.Click += new System.EventHandler(this.btnNewSchedule_Click);
            // 
            // gridSchedules
            // 
            this.gridSchedules.AllowCardView = false;
            this.gridSchedules.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridSchedules.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridSchedules.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridSchedules.AllowInsertRow = false;
            this.gridSchedules.AllowSort = Quest.Toad.Grid.SettingOverride.Users;
            resources.ApplyResources(this.gridSchedules, "gridSchedules");
            this.gridSchedules.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridSchedules.ConfirmationRowDeletion = false;
            this.gridSchedules.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridSchedules, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSchedules, "");
            this.gridSchedules.Name = "gridSchedules";
            this.gridSchedules.ShowContextMenu = false;
            this.gridSchedules.ShowNavigatorPanelEditButtons = true;
            this.gridSchedules.UseEmbeddedNavigator = false;
            // 
            // pageAlerts
            // 
            this.pageAlerts.Controls.Add(this.btnDeleteAlert);
            this.pageAlerts.Controls.Add(this.btnEditAlert);
            this.pageAlerts.Controls.Add(this.btnNewAlert);
            this.pageAlerts.Controls.Add(this.gridAlerts);
            this.pageAlerts.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageAlerts, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageAlerts, "2");
            this.pageAlerts.ImageIndex = 44;
            resources.ApplyResources(this.pageAlerts, "pageAlerts");
            this.pageAlerts.Name = "pageAlerts";
            this.pageAlerts.ShowLabel = false;
            this.pageAlerts.ShowPage = true;
            // 
            // btnDeleteAlert
            // 
            resources.ApplyResources(this.btnDeleteAlert, "btnDeleteAlert");
            this.globalImageListManager.SetGlobalImages(this.btnDeleteAlert, null);
            this.helpTopicProvider.SetHelpFile(this.btnDeleteAlert, "");
            this.helpTopicProvider.SetHelpTopic(this.btnDeleteAlert, "");
            this.btnDeleteAlert.Name = "btnDeleteAlert";
            this.btnDeleteAlert.Click += new System.EventHandler(this.btnDeleteAlert_Click);
            // 
            // btnEditAlert
            // 
            resources.ApplyResources(this.btnEditAlert, "btnEditAlert");
            this.globalImageListManager.SetGlobalImages(this.btnEditAlert, null);
            this.helpTopicProvider.SetHelpFile(this.btnEditAlert, "");
            this.helpTopicProvider.SetHelpTopic(this.btnEditAlert, "");
            this.btnEditAlert.Name = "btnEditAlert";
            this.btnEditAlert.Click += new System.EventHandler(this.btnEditAlert_Click);
            // 
            // btnNewAlert
            // 
            resources.ApplyResources(this.btnNewAlert, "btnNewAlert");
            this.globalImageListManager.SetGlobalImages(this.btnNewAlert, null);
            this.helpTopicProvider.SetHelpFile(this.btnNewAlert, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewAlert, "");
            this.btnNewAlert.Name = "btnNewAlert";
            this.btnNewAlert.Click += new System.EventHandler(this.btnNewAlert_Click);
            // 
            // gridAlerts
            // 
            this.gridAlerts.AllowCardView = false;
            this.gridAlerts.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridAlerts.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridAlerts.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.gridAlerts.AllowInsertRow = false;
            this.gridAlerts.AllowSort = Quest.Toad.Grid.SettingOverride.Users;
            resources.ApplyResources(this.gridAlerts, "gridAlerts");
            this.gridAlerts.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridAlerts.ConfirmationRowDeletion = false;
            this.gridAlerts.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridAlerts, "");
            this.helpTopicProvider.SetHelpTopic(this.gridAlerts, "");
            this.gridAlerts.Name = "gridAlerts";
            this.gridAlerts.ShowContextMenu = false;
            this.gridAlerts.ShowNavigatorPanelEditButtons = true;
            this.gridAlerts.UseEmbeddedNavigator = false;
            // 
            // pageNotifications
            // 
            this.pageNotifications.Controls.Add(this.checkAutoDeleteJob);
            this.pageNotifications.Controls.Add(this.checkWriteToApplicationLog);
            this.pageNotifications.Controls.Add(this.checkPager);
            this.pageNotifications.Controls.Add(this.comboDeleteCondition);
            this.pageNotifications.Controls.Add(this.comboLogCondition);
            this.pageNotifications.Controls.Add(this.comboPagerCondition);
            this.pageNotifications.Controls.Add(this.comboNetCondition);
            this.pageNotifications.Controls.Add(this.comboPager);
            this.pageNotifications.Controls.Add(this.comboNet);
            this.pageNotifications.Controls.Add(this.checkNet);
            this.pageNotifications.Controls.Add(this.comboEMailCondition);
            this.pageNotifications.Controls.Add(this.btnPagerInfo);
            this.pageNotifications.Controls.Add(this.btnNetInfo);
            this.pageNotifications.Controls.Add(this.btnEMailInfo);
            this.pageNotifications.Controls.Add(this.comboEMail);
            this.pageNotifications.Controls.Add(this.checkEMail);
            this.pageNotifications.Controls.Add(this.lblActionsToPerform);
            this.pageNotifications.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageNotifications, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageNotifications, "13");
            this.pageNotifications.ImageIndex = 44;
            resources.ApplyResources(this.pageNotifications, "pageNotifications");
            this.pageNotifications.Name = "pageNotifications";
            this.pageNotifications.ShowLabel = false;
            this.pageNotifications.ShowPage = true;
            // 
            // checkAutoDeleteJob
            // 
            resources.ApplyResources(this.checkAutoDeleteJob, "checkAutoDeleteJob");
            this.helpTopicProvider.SetHelpFile(this.checkAutoDeleteJob, "");
            this.helpTopicProvider.SetHelpTopic(this.checkAutoDeleteJob, "");
            this.checkAutoDeleteJob.Name = "checkAutoDeleteJob";
            this.checkAutoDeleteJob.Properties.Caption = resources.GetString("checkAutoDeleteJob.Properties.Caption");
            this.checkAutoDeleteJob.CheckedChanged += new System.EventHandler(this.checkAutoDeleteJob_CheckedChanged);
            // 
            // checkWriteToApplicationLog
            // 
            resources.ApplyResources(this.checkWriteToApplicationLog, "checkWriteToApplicationLog");
            this.helpTopicProvider.SetHelpFile(this.checkWriteToApplicationLog, "");
            this.helpTopicProvider.SetHelpTopic(this.checkWriteToApplicationLog, "");
            this.checkWriteToApplicationLog.Name = "checkWriteToApplicationLog";
            this.checkWriteToApplicationLog.Properties.Caption = resources.GetString("checkWriteToApplicationLog.Properties.Caption");
            this.checkWriteToApplicationLog.CheckedChanged += new System.EventHandler(this.checkWriteToApplicationLog_CheckedChanged);
            // 
            // checkPager
            // 
            this.helpTopicProvider.SetHelpFile(this.checkPager, "");
            this.helpTopicProvider.SetHelpTopic(this.checkPager, "");
            resources.ApplyResources(this.checkPager, "checkPager");
            this.checkPager.Name = "checkPager";
            this.checkPager.Properties.Caption = resources.GetString("checkPager.Properties.Caption");
            this.checkPager.CheckedChanged += new System.EventHandler(this.checkPager_CheckedChanged);
            // 
            // comboDeleteCondition
            // 
            resources.ApplyResources(this.comboDeleteCondition, "comboDeleteCondition");
            this.helpTopicProvider.SetHelpFile(this.comboDeleteCondition, "");
            this.helpTopicProvider.SetHelpTopic(this.comboDeleteCondition, "");
            this.comboDeleteCondition.Name = "comboDeleteCondition";
            this.comboDeleteCondition.Properties.AutoHeight = ((bool)(resources.GetObject("comboDeleteCondition.Properties.AutoHeight")));
            this.comboDeleteCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboDeleteCondition.Properties.Buttons"))))});
            this.comboDeleteCondition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // comboLogCondition
            // 
            resources.ApplyResources(this.comboLogCondition, "comboLogCondition");
            this.helpTopicProvider.SetHelpFile(this.comboLogCondition, "");
            this.helpTopicProvider.SetHelpTopic(this.comboLogCondition, "");
            this.comboLogCondition.Name = "comboLogCondition";
            this.comboLogCondition.Properties.AutoHeight = ((bool)(resources.GetObject("comboLogCondition.Properties.AutoHeight")));
            this.comboLogCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboLogCondition.Properties.Buttons"))))});
            this.comboLogCondition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // comboPagerCondition
            // 
            resources.ApplyResources(this.comboPagerCondition, "comboPagerCondition");
            this.helpTopicProvider.SetHelpFile(this.comboPagerCondition, "");
            this.helpTopicProvider.SetHelpTopic(this.comboPagerCondition, "");
            this.comboPagerCondition.Name = "comboPagerCondition";
            this.comboPagerCondition.Properties.AutoHeight = ((bool)(resources.GetObject("comboPagerCondition.Properties.AutoHeight")));
            this.comboPagerCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboPagerCondition.Properties.Buttons"))))});
            this.comboPagerCondition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // comboNetCondition
            // 
            resources.ApplyResources(this.comboNetCondition, "comboNetCondition");
            this.helpTopicProvider.SetHelpFile(this.comboNetCondition, "");
            this.helpTopicProvider.SetHelpTopic(this.comboNetCondition, "");
            this.comboNetCondition.Name = "comboNetCondition";
            this.comboNetCondition.Properties.AutoHeight = ((bool)(resources.GetObject("comboNetCondition.Properties.AutoHeight")));
            this.comboNetCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboNetCondition.Properties.Buttons"))))});
            this.comboNetCondition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // comboPager
            // 
            resources.ApplyResources(this.comboPager, "comboPager");
            this.helpTopicProvider.SetHelpFile(this.comboPager, "");
            this.helpTopicProvider.SetHelpTopic(this.comboPager, "");
            this.comboPager.Name = "comboPager";
            this.comboPager.Properties.AutoHeight = ((bool)(resources.GetObject("comboPager.Properties.AutoHeight")));
            this.comboPager.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboPager.Properties.Buttons"))))});
            this.comboPager.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboPager.SelectedValueChanged += new System.EventHandler(this.comboPager_SelectedValueChanged);
            // 
            // comboNet
            // 
            resources.ApplyResources(this.comboNet, "comboNet");
            this.helpTopicProvider.SetHelpFile(this.comboNet, "");
            this.helpTopicProvider.SetHelpTopic(this.comboNet, "");
            this.comboNet.Name = "comboNet";
            this.comboNet.Properties.AutoHeight = ((bool)(resources.GetObject("comboNet.Properties.AutoHeight")));
            this.comboNet.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboNet.Properties.Buttons"))))});
            this.comboNet.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboNet.SelectedValueChanged += new System.EventHandler(this.comboNet_SelectedValueChanged);
            // 
            // checkNet
            // 
            this.helpTopicProvider.SetHelpFile(this.checkNet, "");
            this.helpTopicProvider.SetHelpTopic(this.checkNet, "");
            resources.ApplyResources(this.checkNet, "checkNet");
            this.checkNet.Name = "checkNet";
            this.checkNet.Properties.Caption = resources.GetString("checkNet.Properties.Caption");
            this.checkNet.CheckedChanged += new System.EventHandler(this.checkNet_CheckedChanged);
            // 
            // comboEMailCondition
            // 
            resources.ApplyResources(this.comboEMailCondition, "comboEMailCondition");
            this.helpTopicProvider.SetHelpFile(this.comboEMailCondition, "");
            this.helpTopicProvider.SetHelpTopic(this.comboEMailCondition, "");
            this.comboEMailCondition.Name = "comboEMailCondition";
            this.comboEMailCondition.Properties.AutoHeight = ((bool)(resources.GetObject("comboEMailCondition.Properties.AutoHeight")));
            this.comboEMailCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboEMailCondition.Properties.Buttons"))))});
            this.comboEMailCondition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // btnPagerInfo
            // 
            resources.ApplyResources(this.btnPagerInfo, "btnPagerInfo");
            this.globalImageListManager.SetGlobalImages(this.btnPagerInfo, null);
            this.helpTopicProvider.SetHelpFile(this.btnPagerInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.btnPagerInfo, "");
            this.btnPagerInfo.Name = "btnPagerInfo";
            this.btnPagerInfo.Click += new System.EventHandler(this.btnPagerInfo_Click);
            // 
            // btnNetInfo
            // 
            resources.ApplyResources(this.btnNetInfo, "btnNetInfo");
            this.globalImageListManager.SetGlobalImages(this.btnNetInfo, null);
            this.helpTopicProvider.SetHelpFile(this.btnNetInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNetInfo, "");
            this.btnNetInfo.Name = "btnNetInfo";
            this.btnNetInfo.Click += new System.EventHandler(this.btnNetInfo_Click);
            // 
            // btnEMailInfo
            // 
            resources.ApplyResources(this.btnEMailInfo, "btnEMailInfo");
            this.globalImageListManager.SetGlobalImages(this.btnEMailInfo, null);
            this.helpTopicProvider.SetHelpFile(this.btnEMailInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.btnEMailInfo, "");
            this.btnEMailInfo.Name = "btnEMailInfo";
            this.btnEMailInfo.Click += new System.EventHandler(this.btnEMailInfo_Click);
            // 
            // comboEMail
            // 
            resources.ApplyResources(this.comboEMail, "comboEMail");
            this.helpTopicProvider.SetHelpFile(this.comboEMail, "");
            this.helpTopicProvider.SetHelpTopic(this.comboEMail, "");
            this.comboEMail.Name = "comboEMail";
            this.comboEMail.Properties.AutoHeight = ((bool)(resources.GetObject("comboEMail.Properties.AutoHeight")));
            this.comboEMail.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboEMail.Properties.Buttons"))))});
            this.comboEMail.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboEMail.SelectedValueChanged += new System.EventHandler(this.comboEMail_SelectedValueChanged);
            // 
            // checkEMail
            // 
            this.helpTopicProvider.SetHelpFile(this.checkEMail, "");
            this.helpTopicProvider.SetHelpTopic(this.checkEMail, "");
            resources.ApplyResources(this.checkEMail, "checkEMail");
            this.checkEMail.Name = "checkEMail";
            this.checkEMail.Properties.Caption = resources.GetString("checkEMail.Properties.Caption");
            this.checkEMail.CheckedChanged += new System.EventHandler(this.checkEMail_CheckedChanged);
            // 
            // lblActionsToPerform
            // 
            resources.ApplyResources(this.lblActionsToPerform, "lblActionsToPerform");
            this.globalImageListManager.SetGlobalImages(this.lblActionsToPerform, null);
            this.helpTopicProvider.SetHelpFile(this.lblActionsToPerform, "");
            this.helpTopicProvider.SetHelpTopic(this.lblActionsToPerform, "");
            this.lblActionsToPerform.Name = "lblActionsToPerform";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // stepsMenu
            // 
            this.stepsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonSetStartStep)});
            this.stepsMenu.Manager = this.barManager;
            this.stepsMenu.Name = "stepsMenu";
            this.stepsMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.stepsMenu_BeforePopup);
            // 
            // barButtonSetStartStep
            // 
            resources.ApplyResources(this.barButtonSetStartStep, "barButtonSetStartStep");
            this.barButtonSetStartStep.Id = 0;
            this.barButtonSetStartStep.ImageIndex = 476;
            this.barButtonSetStartStep.Name = "barButtonSetStartStep";
            this.barButtonSetStartStep.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem1_ItemClick);
            // 
            // barManager
            // 
            this.barManager.Form = this.gridSteps;
            this.globalImageListManager.SetGlobalImages(this.barManager, new string[] {
            "Images"});
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonSetStartStep});
            this.barManager.MaxItemId = 1;
            this.helpTopicProvider.SetHelpFile(this.barDockControlTop, "");
            this.helpTopicProvider.SetHelpTopic(this.barDockControlTop, "");
            this.helpTopicProvider.SetHelpFile(this.barDockControlBottom, "");
            this.helpTopicProvider.SetHelpTopic(this.barDockControlBottom, "");
            this.helpTopicProvider.SetHelpFile(this.barDockControlLeft, "");
            this.helpTopicProvider.SetHelpTopic(this.barDockControlLeft, "");
            this.helpTopicProvider.SetHelpFile(this.barDockControlRight, "");
            this.helpTopicProvider.SetHelpTopic(this.barDockControlRight, "");
            // 
            // pageHistory
            // 
            this.pageHistory.Controls.Add(this.btnShowHistory);
            this.pageHistory.Controls.Add(this.pnlJobHistory);
            this.pageHistory.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageHistory, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageHistory, "15");
            this.pageHistory.ImageIndex = 44;
            resources.ApplyResources(this.pageHistory, "pageHistory");
            this.pageHistory.Name = "pageHistory";
            this.pageHistory.ShowLabel = false;
            this.pageHistory.ShowPage = false;
            // 
            // btnShowHistory
            // 
            resources.ApplyResources(this.btnShowHistory, "btnShowHistory");
            this.globalImageListManager.SetGlobalImages(this.btnShowHistory, null);
            this.helpTopicProvider.SetHelpFile(this.btnShowHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.btnShowHistory, "");
            this.btnShowHistory.Name = "btnShowHistory";
            this.btnShowHistory.Click += new System.EventHandler(this.btnShowHistory_Click);
            // 
            // pnlJobHistory
            // 
            resources.ApplyResources(this.pnlJobHistory, "pnlJobHistory");
            this.pnlJobHistory.Controls.Add(this.treeHistory);
            this.pnlJobHistory.Controls.Add(this.splitterHistory);
            this.pnlJobHistory.Controls.Add(this.pnlJobHistoryInfo);
            this.helpTopicProvider.SetHelpFile(this.pnlJobHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlJobHistory, "");
            this.pnlJobHistory.Name = "pnlJobHistory";
            // 
            // treeHistory
            // 
            this.treeHistory.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colHistoryID,
            this.colHistoryName,
            this.colHistoryRun,
            this.colHistoryResult,
            this.colHistoryNotified,
            this.colHistoryDuration});
            resources.ApplyResources(this.treeHistory, "treeHistory");
            this.globalImageListManager.SetGlobalImages(this.treeHistory, new string[] {
            "SelectImageList"});
            this.helpTopicProvider.SetHelpFile(this.treeHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.treeHistory, "");
            this.treeHistory.Name = "treeHistory";
            this.treeHistory.OptionsBehavior.AutoNodeHeight = false;
            this.treeHistory.OptionsMenu.EnableColumnMenu = false;
            this.treeHistory.OptionsMenu.EnableFooterMenu = false;
            this.treeHistory.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeHistory.OptionsView.ShowIndicator = false;
            this.treeHistory.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repPictureEdit});
            this.treeHistory.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            this.treeHistory.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeHistory_FocusedNodeChanged);
            // 
            // colHistoryID
            // 
            resources.ApplyResources(this.colHistoryID, "colHistoryID");
            this.colHistoryID.FieldName = "ID";
            this.colHistoryID.Name = "colHistoryID";
            this.colHistoryID.OptionsColumn.AllowEdit = false;
            this.colHistoryID.OptionsColumn.AllowMove = false;
            this.colHistoryID.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryID.OptionsColumn.AllowSort = false;
            this.colHistoryID.OptionsColumn.ReadOnly = true;
            this.colHistoryID.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colHistoryName
            // 
            resources.ApplyResources(this.colHistoryName, "colHistoryName");
            this.colHistoryName.FieldName = "Name";
            this.colHistoryName.Name = "colHistoryName";
            this.colHistoryName.OptionsColumn.AllowEdit = false;
            this.colHistoryName.OptionsColumn.AllowMove = false;
            this.colHistoryName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryName.OptionsColumn.AllowSort = false;
            this.colHistoryName.OptionsColumn.ReadOnly = true;
            this.colHistoryName.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colHistoryRun
            // 
            resources.ApplyResources(this.colHistoryRun, "colHistoryRun");
            this.colHistoryRun.FieldName = "Ran";
            this.colHistoryRun.Name = "colHistoryRun";
            this.colHistoryRun.OptionsColumn.AllowEdit = false;
            this.colHistoryRun.OptionsColumn.AllowMove = false;
            this.colHistoryRun.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryRun.OptionsColumn.AllowSort = false;
            this.colHistoryRun.OptionsColumn.ReadOnly = true;
            this.colHistoryRun.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colHistoryResult
            // 
            resources.ApplyResources(this.colHistoryResult, "colHistoryResult");
            this.colHistoryResult.FieldName = "Result";
            this.colHistoryResult.Name = "colHistoryResult";
            this.colHistoryResult.OptionsColumn.AllowEdit = false;
            this.colHistoryResult.OptionsColumn.AllowMove = false;
            this.colHistoryResult.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryResult.OptionsColumn.AllowSort = false;
            this.colHistoryResult.OptionsColumn.ReadOnly = true;
            this.colHistoryResult.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colHistoryNotified
            // 
            resources.ApplyResources(this.colHistoryNotified, "colHistoryNotified");
            this.colHistoryNotified.ColumnEdit = this.repPictureEdit;
            this.colHistoryNotified.FieldName = "Picture";
            this.colHistoryNotified.Name = "colHistoryNotified";
            this.colHistoryNotified.OptionsColumn.AllowEdit = false;
            this.colHistoryNotified.OptionsColumn.AllowMove = false;
            this.colHistoryNotified.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryNotified.OptionsColumn.AllowSort = false;
            this.colHistoryNotified.OptionsColumn.ReadOnly = true;
            this.colHistoryNotified.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // repPictureEdit
            // 
            this.repPictureEdit.Name = "repPictureEdit";
            this.repPictureEdit.ShowMenu = false;
            // 
            // colHistoryDuration
            // 
            this.colHistoryDuration.FieldName = "Duration";
            this.colHistoryDuration.Name = "colHistoryDuration";
            this.colHistoryDuration.OptionsColumn.AllowEdit = false;
            this.colHistoryDuration.OptionsColumn.AllowMove = false;
            this.colHistoryDuration.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colHistoryDuration.OptionsColumn.AllowSort = false;
            this.colHistoryDuration.OptionsColumn.ReadOnly = true;
            this.colHistoryDuration.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // splitterHistory
            // 
            this.splitterHistory.AnimationDelay = 20;
            this.splitterHistory.AnimationStep = 20;
            this.splitterHistory.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.splitterHistory.CollapseEnabled = true;
            this.splitterHistory.Control1 = this.treeHistory;
            this.splitterHistory.Control2 = this.pnlJobHistoryInfo;
            this.splitterHistory.ControlHost = this.pnlJobHistory;
            this.splitterHistory.ControlToHide = this.pnlJobHistoryInfo;
            resources.ApplyResources(this.splitterHistory, "splitterHistory");
            this.splitterHistory.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitterHistory, "");
            this.helpTopicProvider.SetHelpTopic(this.splitterHistory, "");
            this.splitterHistory.HotColor = System.Drawing.Color.Lavender;
            this.splitterHistory.Name = "baseSplitterControl1";
            this.splitterHistory.TabStop = false;
            this.splitterHistory.UseAnimations = false;
            this.splitterHistory.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // pnlJobHistoryInfo
            // 
            this.pnlJobHistoryInfo.Controls.Add(this.textHistoryNotified);
            this.pnlJobHistoryInfo.Controls.Add(this.label2);
            this.pnlJobHistoryInfo.Controls.Add(this.label1);
            this.pnlJobHistoryInfo.Controls.Add(this.memoHistoryText);
            resources.ApplyResources(this.pnlJobHistoryInfo, "pnlJobHistoryInfo");
            this.helpTopicProvider.SetHelpFile(this.pnlJobHistoryInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlJobHistoryInfo, "");
            this.pnlJobHistoryInfo.MinimumSize = new System.Drawing.Size(0, 140);
            this.pnlJobHistoryInfo.Name = "pnlJobHistoryInfo";
            // 
            // textHistoryNotified
            // 
            resources.ApplyResources(this.textHistoryNotified, "textHistoryNotified");
            this.helpTopicProvider.SetHelpFile(this.textHistoryNotified, "");
            this.helpTopicProvider.SetHelpTopic(this.textHistoryNotified, "");
            this.textHistoryNotified.Name = "textHistoryNotified";
            this.textHistoryNotified.Properties.AutoHeight = ((bool)(resources.GetObject("textHistoryNotified.Properties.AutoHeight")));
            this.textHistoryNotified.Properties.ReadOnly = true;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.globalImageListManager.SetGlobalImages(this.label2, null);
            this.helpTopicProvider.SetHelpFile(this.label2, "");
            this.helpTopicProvider.SetHelpTopic(this.label2, "");
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.globalImageListManager.SetGlobalImages(this.label1, null);
            this.helpTopicProvider.SetHelpFile(this.label1, "");
            this.helpTopicProvider.SetHelpTopic(this.label1, "");
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // memoHistoryText
            // 
            resources.ApplyResources(this.memoHistoryText, "memoHistoryText");
            this.helpTopicProvider.SetHelpFile(this.memoHistoryText, "");
            this.helpTopicProvider.SetHelpTopic(this.memoHistoryText, "");
            this.memoHistoryText.Name = "memoHistoryText";
            this.memoHistoryText.Properties.ReadOnly = true;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "");
            this.imageList1.Images.SetKeyName(7, "");
            // 
            // pageTargets
            // 
            this.pageTargets.Controls.Add(this.m_listServers);
            this.pageTargets.Controls.Add(this.m_rbMultipleServers);
            this.pageTargets.Controls.Add(this.m_rbLocalServer);
            this.pageTargets.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageTargets, "");
            this.helpTopicProvider.SetHelpTopic(this.pageTargets, "");
            this.pageTargets.ImageIndex = 44;
            resources.ApplyResources(this.pageTargets, "pageTargets");
            this.pageTargets.Name = "pageTargets";
            this.pageTargets.ShowLabel = false;
            this.pageTargets.ShowPage = true;
            // 
            // m_listServers
            // 
            resources.ApplyResources(this.m_listServers, "m_listServers");
            this.m_listServers.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_colChecked,
            this.m_colName});
            this.globalImageListManager.SetGlobalImages(this.m_listServers, null);
            this.helpTopicProvider.SetHelpFile(this.m_listServers, "");
            this.helpTopicProvider.SetHelpTopic(this.m_listServers, "");
            this.m_listServers.Name = "m_listServers";
            this.m_listServers.OptionsBehavior.AutoNodeHeight = false;
            this.m_listServers.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_listServers.OptionsView.ShowColumns = false;
            this.m_listServers.OptionsView.ShowHorzLines = false;
            this.m_listServers.OptionsView.ShowIndicator = false;
            this.m_listServers.OptionsView.ShowVertLines = false;
            this.m_listServers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_checkEdit});
            this.m_listServers.TreeLevelWidth = 12;
            this.m_listServers.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            // 
            // m_colChecked
            // 
            resources.ApplyResources(this.m_colChecked, "m_colChecked");
            this.m_colChecked.ColumnEdit = this.m_checkEdit;
            this.m_colChecked.FieldName = "Checked";
            this.m_colChecked.Name = "m_colChecked";
            this.m_colChecked.OptionsColumn.AllowMove = false;
            this.m_colChecked.OptionsColumn.AllowSize = false;
            this.m_colChecked.OptionsColumn.FixedWidth = true;
            // 
            // m_checkEdit
            // 
            this.m_checkEdit.Name = "m_checkEdit";
            // 
            // m_colName
            // 
            resources.ApplyResources(this.m_colName, "m_colName");
            this.m_colName.FieldName = "Name";
            this.m_colName.Name = "m_colName";
            this.m_colName.OptionsColumn.AllowEdit = false;
            this.m_colName.OptionsColumn.AllowFocus = false;
            this.m_colName.OptionsColumn.AllowMove = false;
            this.m_colName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.m_colName.OptionsColumn.ReadOnly = true;
            // 
            // m_rbMultipleServers
            // 
            this.helpTopicProvider.SetHelpFile(this.m_rbMultipleServers, "");
            this.helpTopicProvider.SetHelpTopic(this.m_rbMultipleServers, "");
            resources.ApplyResources(this.m_rbMultipleServers, "m_rbMultipleServers");
            this.m_rbMultipleServers.Name = "m_rbMultipleServers";
            this.m_rbMultipleServers.Properties.Caption = resources.GetString("m_rbMultipleServers.Properties.Caption");
            this.m_rbMultipleServers.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.m_rbMultipleServers.Properties.RadioGroupIndex = 10;
            this.m_rbMultipleServers.TabStop = false;
            this.m_rbMultipleServers.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
            // 
            // m_rbLocalServer
            // 
            resources.ApplyResources(this.m_rbLocalServer, "m_rbLocalServer");
            this.helpTopicProvider.SetHelpFile(this.m_rbLocalServer, "");
            this.helpTopicProvider.SetHelpTopic(this.m_rbLocalServer, "");
            this.m_rbLocalServer.Name = "m_rbLocalServer";
            this.m_rbLocalServer.Properties.Caption = resources.GetString("m_rbLocalServer.Properties.Caption");
            this.m_rbLocalServer.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.m_rbLocalServer.Properties.RadioGroupIndex = 10;
            this.m_rbLocalServer.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageSteps);
            this.Controls.Add(this.pageGeneral);
            this.Controls.Add(this.pageTargets);
            this.Controls.Add(this.pageNotifications);
            this.Controls.Add(this.pageAlerts);
            this.Controls.Add(this.pageSchedules);
            this.Controls.Add(this.pageHistory);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "14");
            this.Name = "JobEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral,
            this.pageSteps,
            this.pageSchedules,
            this.pageAlerts,
            this.pageNotifications,
            this.pageHistory,
            this.pageTargets});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Shown += new System.EventHandler(this.JobEditForm_Shown);
            this.Controls.SetChildIndex(this.pageHistory, 0);
            this.Controls.SetChildIndex(this.pageSchedules, 0);
            this.Controls.SetChildIndex(this.pageAlerts, 0);
            this.Controls.SetChildIndex(this.pageNotifications, 0);
            this.Controls.SetChildIndex(this.pageTargets, 0);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.Controls.SetChildIndex(this.pageSteps, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboOwner.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlContainer)).EndInit();
            this.panelControlContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboCategory.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).EndInit();
            this.pnlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEnabled.Properties)).EndInit();
            this.pageSteps.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboStartStep.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSteps)).EndInit();
            this.pageSchedules.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSchedules)).EndInit();
            this.pageAlerts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAlerts)).EndInit();
            this.pageNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkAutoDeleteJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkWriteToApplicationLog.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPager.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboDeleteCondition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboLogCondition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPagerCondition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboNetCondition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPager.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboNet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkNet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboEMailCondition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboEMail.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEMail.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepsMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.pageHistory.ResumeLayout(false);
            this.pnlJobHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repPictureEdit)).EndInit();
            this.pnlJobHistoryInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textHistoryNotified.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoHistoryText.Properties)).EndInit();
            this.pageTargets.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_listServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbMultipleServers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbLocalServer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Created in Initialize rather than in the designer and registered in the steps grid's
        /// repository. It draws the StartStep column as a read-only check box that shows a custom
        /// picture when checked.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repStartStep;
        /// <summary>
        /// Shared editor for the On Success and On Failure columns. UpdateState refills its items
        /// from the focused step's PossibleActions, so the choices offered follow the focused row.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryFinishAction;
        /// <summary>
        /// Main views of the three grids, cached by Initialize from each grid's MainView and used
        /// by every grid handler below.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gridStepsView;
        private DevExpress.XtraGrid.Views.Grid.GridView gridSchedulesView;
        private DevExpress.XtraGrid.Views.Grid.GridView gridAlertsView;
        /// <summary>
        /// Set when Initialize throws, just before the exception is rethrown; the LoadFailed
        /// property exposes it so a caller can tell a failed load from a normal one.
        /// </summary>
        private bool loadFailed;
        /// <summary>
        /// True while RefreshOperatorComboBoxes sets the operator combos. While it is set, their
        /// SelectedValueChanged handlers return at once, so they neither open the new-operator
        /// dialog nor overwrite the operator names stored in pl.
        /// </summary>
        private bool operatorComboIgnore;
        /// <summary>
        /// Records which notification method opened the new-operator dialog.
        /// HandleCreateNotification uses it to give the new operator to e-mail, pager or net send,
        /// and each combo handler resets it to None in its finally block.
        /// </summary>
        private EnumNotificationMethods currentMethod;
        /// <summary>
        /// Signature used with Invoke to run the create and alter notification handlers on the UI
        /// thread.
        /// </summary>
        private delegate void HandleNotificationDelegate(DBObjectEventArgs args);
        /// <summary>
        /// Set by HandleAlterNotification when an alert is altered while its dialog is open; for a
        /// new job whose generated script is empty, GetScript then emits a comment line instead of
        /// nothing.
        /// </summary>
        private bool someAlertsAltered;
        /// <summary>
        /// The alert dialog currently open from the Alerts page, or null. Alert create and alter
        /// notifications are acted on only while it is set, and both alert handlers dispose it and
        /// reset it to null in finally.
        /// </summary>
        private AlertEditForm alertFrm;
        /// <summary>
        /// Set by SetExecuteJobImmediately; GetScript copies it into pl before the script is
        /// generated.
        /// </summary>
        private bool executeJobImmediately;

        /// <summary>
        /// Adds the header rows in the order Owner, Name, Category, Description, then the Enabled
        /// check box with an empty caption. The Name row also returns the control that
        /// CheckForErrors uses as the invalid-name anchor. The two label tab stops are turned off
        /// after InitializeComponent, which had set them on, so tabbing skips those labels.
        /// </summary>
        public JobEditForm()
        {
            InitializeComponent();

            lblName.TabStop = false;
            lblOwner.TabStop = false;

            doeHeaderControl.Add("&Owner:", this.comboOwner);
            doeHeaderControl.Add("&Name:", this.textName, out _MissingNameExceptionPlace);
            doeHeaderControl.Add("&Category:", this.panelControlContainer);
            doeHeaderControl.Add("&Description:",this.memoDescription);
            doeHeaderControl.Add(string.Empty, this.checkEnabled);
            
            this.DatabaseType = DoeUtils.GetGlobalizedName(Quest.Toad.Db.ToadObjectType.Job);

            // Makes stepsMenu the right-click menu of the steps grid; the grid double-click
            // handlers are attached to the grids' own GridDoubleClick events below.
            this.barManager.SetPopupContextMenu(this.gridSteps, this.stepsMenu);

            gridSteps.GridDoubleClick += gridSteps_DoubleClick;
            gridSchedules.GridDoubleClick += gridSchedules_DoubleClick;
            gridAlerts.GridDoubleClick += gridAlerts_DoubleClick;
        }
        
        /// <summary>
        /// Menu-item handler that opens the job in alter mode with the history tag, so the new form
        /// starts on the History page.
        /// </summary>
        public static void ViewJobHistory(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            BaseDoeForm.Alter(sender, e, _viewJobHistoryString);
        }

        /// <summary>
        /// Applies the settings shared by every grid column. A column can be edited only when
        /// readOnly is false; it can always be resized, and filtering, grouping, moving and merging
        /// are turned off.
        /// </summary>
        private static void SetColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMove = false;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
        }

        /// <summary>
        /// Builds pl and loads every page from it. Each grid gets its columns by filling a
        /// temporary GridView and calling SynchronizeData on the real main view, and the temporary
        /// view is disposed in finally. Any exception sets loadFailed and is rethrown to the
        /// caller.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            try
            {
                // Work with properties
                if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create || 
                    ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
                {
                    // A copy is loaded from the job it copies; a new job starts from the defaults.
                    pl = ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike && Trl is JobTrl
                        ? new JobProperties((JobTrl)Trl, ActionType)
                        : new JobProperties(Trl, ActionType, null);
                    comboOwner.Text = pl.Owner;
                }
                else
                {
                    // Every action type other than Create and CreateLike loads the existing job
                    // through its TRL, cast to JobTrl.
                    pl = new JobProperties(Trl as JobTrl, ActionType);
                    comboOwner.Text = pl.Owner;
                }
                // Only a plain Create greys the history detail fields and disables the history
                // tree; CreateLike does not take this branch.
                if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
                {
                    textHistoryNotified.BackColor = SystemColors.InactiveBorder;
                    memoHistoryText.BackColor = SystemColors.InactiveBorder;
                    
                    DisableHistoryTree();
                }

                // Picking existing schedules needs a server whose major version is 9 or later;
                // refreshTargetServers uses the same test to decide whether the Targets page is
                // shown.
                btnPick.Enabled = Connection.Version.Major >= 9;

                comboOwner.Properties.Items.AddRange(pl.Logins);
                comboOwner.SelectedItem = pl.Owner;

                comboCategory.Properties.Items.AddRange(pl.Categories);
                // A category is selected only when the list has items; GetScript later reads the
                // category back from the combo's Text.
                if (comboCategory.Properties.Items.Count > 0)
                {
                    comboCategory.SelectedItem = pl.Category;
                }
                textName.Text = pl.Name;
                // Setting textName.Text also raises textName_TextChanged when the text differs,
                // which writes the same value to pl.Name and DatabaseObject.
                DatabaseObject = pl.Name;
                memoDescription.Text = pl.Description;
                checkEnabled.Checked = pl.Enabled;

                // Setup columns, create clones to avoid smart tag error is VS
                repStartStep = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                repositoryFinishAction = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                #region Steps
                // The steps view allows no master-detail view and no user moving, filtering,
                // sorting or grouping, so the rows stay in list order. Multi-row selection by
                // whole row lets Remove act on several steps at once.
                gridStepsView = gridSteps.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
                gridStepsView.OptionsDetail.EnableMasterViewMode = false;
                gridStepsView.OptionsBehavior.ImmediateUpdateRowPosition = true;
                gridStepsView.OptionsCustomization.AllowColumnMoving = false;
                gridStepsView.OptionsCustomization.AllowFilter = false;
                gridStepsView.OptionsCustomization.AllowSort = false;
                gridStepsView.OptionsCustomization.AllowGroup = false;
                gridStepsView.OptionsSelection.MultiSelect = true;
                gridStepsView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;

                // ReSharper disable UseObjectOrCollectionInitializer
                DevExpress.XtraGrid.Views.Grid.GridView clone = new DevExpress.XtraGrid.Views.Grid.GridView();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
                // ReSharper restore UseObjectOrCollectionInitializer

                try
                {
                    gridStepsView.FocusedRowChanged += gridStepsView_FocusedRowChanged;
                    
                    // Create columns and assign a row template
                    this.gridSteps.GridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { this.repStartStep, this.repositoryFinishAction });
                    // Six columns are defined: start-step marker, step ID, name, subsystem shown
                    // as Type, and the success and failure actions. Only the name and the two
                    // action columns can be edited.
                    gridColumn1.ColumnEdit = this.repStartStep;
                    gridColumn1.FieldName = "StartStep";
                    gridColumn1.Name = "colStartStep";
                    gridColumn1.VisibleIndex = 0;
                    gridColumn1.Width = 10;
                    gridColumn1.Caption = string.Empty;
                    SetColumnOptions(gridColumn1, true);
                    gridColumn2.FieldName = "ID";
                    gridColumn2.Name = "colStepID";
                    gridColumn2.VisibleIndex = 1;
                    gridColumn2.Width = 20;
                    gridColumn2.Caption = Global.GetString(typeof(JobEditForm), "Step");
                    SetColumnOptions(gridColumn2, true);
                    gridColumn3.FieldName = "Name";
                    gridColumn3.Name = "colStepName";
                    gridColumn3.VisibleIndex = 2;
                    gridColumn3.Width = 40;
                    gridColumn3.Caption = Global.GetString(typeof(JobEditForm), "Name");
                    SetColumnOptions(gridColumn3, false);
                    gridColumn4.FieldName = "SubSystem";
                    gridColumn4.Name = "colStepDescription";
                    gridColumn4.VisibleIndex = 3;
                    gridColumn4.Width = 40;
                    gridColumn4.Caption = Global.GetString(typeof(JobEditForm), "Type");
                    SetColumnOptions(gridColumn4, true);
                    gridColumn5.ColumnEdit = this.repositoryFinishAction;
                    gridColumn5.FieldName = "SuccessActionData";
                    gridColumn5.Name = "colOnSuccess";
                    gridColumn5.VisibleIndex = 4;
                    gridColumn5.Width = 40;
                    gridColumn5.Caption = Global.GetString(typeof(JobEditForm), "On Success");
                    SetColumnOptions(gridColumn5, false);
                    gridColumn6.ColumnEdit = this.repositoryFinishAction;
                    gridColumn6.FieldName = "FailActionData";
                    gridColumn6.Name = "colOnFail";
                    gridColumn6.VisibleIndex = 5;
                    gridColumn6.Width = 40;
                    gridColumn6.Caption = Global.GetString(typeof(JobEditForm), "On Failure");
                    SetColumnOptions(gridColumn6, false);

                    // The user-defined check style lets a checked start-step cell show a picture,
                    // and the editor is read-only; the start step is changed through
                    // comboStartStep or the context menu, not by clicking the cell.
                    this.repStartStep.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.UserDefined;
                    this.repStartStep.Name = "repStartStep";
                    this.repStartStep.ReadOnly = true;
                    this.repStartStep.PictureChecked = Global.ImageList.Images[476];
                    this.repositoryFinishAction.Name = "repositoryFinishAction";
                    this.repositoryFinishAction.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

                    // Populate columns
                    // ReSharper disable CoVariantArrayConversion
                    clone.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6 });
                    // ReSharper restore CoVariantArrayConversion

                    gridStepsView.DataSourceChanged += gridStepsView_DataSourceChanged;
                    
                    // Binds the grid to the live pl.Steps list. Every handler that later changes
                    // that list calls RefreshDataSource so the grid shows the change.
                    gridSteps.DataSource = pl.Steps;
                    // Copies the column set from the temporary view into the real main view; the
                    // temporary view is disposed in finally.
                    gridStepsView.SynchronizeData(clone);
                }
                finally
                {
                    if (clone != null)
                    {
                        clone.Dispose();
                    }
                }

                // Sets the step buttons and the start-step combo for the freshly bound grid. With
                // no focused row, Edit, Remove, Up and Down end disabled, while New and Insert are
                // left as they are.
                UpdateState();
                #endregion
                #region Schedules
                // Unlike the steps view, the schedules view allows sorting and moves row focus
                // automatically. Its three columns are name, enabled and a read-only description.
                gridSchedulesView = gridSchedules.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
                gridSchedulesView.FocusedRowChanged += gridSchedulesView_FocusedRowChanged;

                gridSchedulesView.OptionsDetail.EnableMasterViewMode = false;
                gridSchedulesView.OptionsBehavior.ImmediateUpdateRowPosition = true;
                gridSchedulesView.OptionsCustomization.AllowColumnMoving = false;
                gridSchedulesView.OptionsCustomization.AllowFilter = false;
                gridSchedulesView.OptionsCustomization.AllowSort = true;
                gridSchedulesView.OptionsCustomization.AllowGroup = false;
                gridSchedulesView.OptionsSelection.MultiSelect = true;
                gridSchedulesView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
                gridSchedulesView.OptionsNavigation.AutoMoveRowFocus = true;

                DevExpress.XtraGrid.Columns.GridColumn gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
                gridColumn7.FieldName = "Name";
                gridColumn7.Name = "gridScheduleColName";
                gridColumn7.VisibleIndex = 0;
                gridColumn7.Width = 20;
                gridColumn7.Caption = Global.GetString(typeof(JobEditForm), "Name");
                SetColumnOptions(gridColumn7, false);

                gridColumn8.FieldName = "Enabled";
                gridColumn8.Name = "gridScheduleColEnabled";
                gridColumn8.VisibleIndex = 1;
                gridColumn8.Width = 10;
                gridColumn8.Caption = Global.GetString(typeof(JobEditForm), "Enabled");
                SetColumnOptions(gridColumn8, false);

                gridColumn9.FieldName = "Description";
                gridColumn9.Name = "gridScheduleColDes";
                gridColumn9.VisibleIndex = 2;
                gridColumn9.Width = 40;
                gridColumn9.Caption = Global.GetString(typeof(JobEditForm), "Description");
                SetColumnOptions(gridColumn9, true);

                DevExpress.XtraGrid.Views.Grid.GridView clone2 =
                    new DevExpress.XtraGrid.Views.Grid.GridView();
                try
                {
                    // ReSharper disable CoVariantArrayConversion
                    clone2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { gridColumn7, gridColumn8, gridColumn9 });
                                        // ReSharper restore CoVariantArrayConversion
                    gridSchedulesView.DataSourceChanged += gridSchedulesView_DataSourceChanged;
                    
                    // Binds the grid to the live pl.Schedules list; the schedule handlers refresh
                    // it after each change.
                    gridSchedules.DataSource = pl.Schedules;
                    gridSchedulesView.SynchronizeData(clone2);
                }
                finally
                {
                    if (clone2 != null)
                    {
                        clone2.Dispose();
                    }
                }
                UpdateScheduleButtons();
                #endregion
                #region Alerts
                // Every alert column is read-only; alerts change only through the alert dialogs
                // and the object notifications those dialogs cause.
                gridAlertsView = gridAlerts.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
                gridAlertsView.OptionsDetail.EnableMasterViewMode = false;
                gridAlertsView.OptionsCustomization.AllowColumnMoving = false;
                gridAlertsView.OptionsCustomization.AllowFilter = false;
                gridAlertsView.OptionsCustomization.AllowSort = true;
                gridAlertsView.OptionsCustomization.AllowGroup = false;
                gridAlertsView.OptionsSelection.MultiSelect = true;
                gridAlertsView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
                gridAlertsView.FocusedRowChanged += gridAlertsView_FocusedRowChanged;

                DevExpress.XtraGrid.Columns.GridColumn gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
                DevExpress.XtraGrid.Columns.GridColumn gridColumn12 = new DevExpress.XtraGrid.Columns.GridColumn();

                gridColumn10.FieldName = "Name";
                gridColumn10.Name = "colAlertName";
                gridColumn10.OptionsColumn.AllowEdit = false;
                gridColumn10.OptionsColumn.AllowMove = false;
                gridColumn10.OptionsColumn.ReadOnly = true;
                gridColumn10.Caption = Global.GetString(typeof(JobEditForm), "Name");
                gridColumn10.VisibleIndex = 0;
                gridColumn10.Width = 20;
                SetColumnOptions(gridColumn10, true);
                gridColumn11.FieldName = "EnabledText";
                gridColumn11.Name = "colAlertEnabled";
                gridColumn11.OptionsColumn.AllowEdit = false;
                gridColumn11.OptionsColumn.AllowMove = false;
                gridColumn11.OptionsColumn.ReadOnly = true;
                gridColumn11.Caption = Global.GetString(typeof(JobEditForm), "Enabled");
                gridColumn11.VisibleIndex = 1;
                gridColumn11.Width = 10;
                SetColumnOptions(gridColumn11, true);
                gridColumn12.FieldName = "Type";
                gridColumn12.Name = "colAlertType";
                gridColumn12.OptionsColumn.AllowEdit = false;
                gridColumn12.OptionsColumn.AllowMove = false;
                gridColumn12.OptionsColumn.ReadOnly = true;
                gridColumn12.Caption = Global.GetString(typeof(JobEditForm), "Type");
                gridColumn12.VisibleIndex = 2;
                gridColumn12.Width = 40;
                SetColumnOptions(gridColumn12, true);

                DevExpress.XtraGrid.Views.Grid.GridView clone3 =
                    new DevExpress.XtraGrid.Views.Grid.GridView();
                try
                {
                    // ReSharper disable CoVariantArrayConversion
                    clone3.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { gridColumn10, gridColumn11, gridColumn12 });
                                    // ReSharper restore CoVariantArrayConversion

                    gridAlertsView.DataSourceChanged += gridAlertsView_DataSourceChanged;
                    
                    // Binds the grid to the live pl.Alerts list; the notification handlers refresh
                    // it when alerts are added, altered or dropped.
                    gridAlerts.DataSource = pl.Alerts;
                    gridAlertsView.SynchronizeData(clone3);
                }
                finally
                {
                    if (clone3 != null)
                    {
                        clone3.Dispose();
                    }
                }
                UpdateAlertButtons();
                #endregion

                // Fill notifications-comboboxes, with condition values
                foreach (EnumNotifyWhen en in Enum.GetValues(typeof(EnumNotifyWhen)) )
                {
                    string s;
                    // Only OnComplete, OnSuccess and OnFail get a display text; any other
                    // EnumNotifyWhen value is skipped and is never offered in the condition
                    // combos.
                    switch (en)
                    {
                        case EnumNotifyWhen.OnComplete:
                            s = Global.GetString(typeof(JobEditForm), "When the job completes");
                            break;
                        case EnumNotifyWhen.OnSuccess:
                            s = Global.GetString(typeof(JobEditForm), "When the job succeeds");
                            break;
                        case EnumNotifyWhen.OnFail:
                            s = Global.GetString(typeof(JobEditForm), "When the job fails");
                            break;
                        default:
                            continue;
                    }
                    // The same presentation object is added to all five condition combos, and each
                    // combo selects the object whose value matches the condition stored in pl.
                    // GetScript reads the value back from the selected object, and
                    // SetDropJobOnSuccess finds its item by comparing Value.
                    GlobalizedEnumPresentation gep = new GlobalizedEnumPresentation(en, s);

                    // Add items
                    comboEMailCondition.Properties.Items.Add(gep);
                    comboNetCondition.Properties.Items.Add(gep);
                    comboPagerCondition.Properties.Items.Add(gep);
                    comboDeleteCondition.Properties.Items.Add(gep);
                    comboLogCondition.Properties.Items.Add(gep);

                    // Fill in current notification-condition setting
                    if (pl.EmailCondition == en)
                        comboEMailCondition.SelectedItem = gep;
                    if (pl.NetCondition == en)
                        comboNetCondition.SelectedItem = gep;
                    if (pl.PagerCondition == en)
                        comboPagerCondition.SelectedItem = gep;
                    if (pl.DeleteCondition == en)
                        comboDeleteCondition.SelectedItem = gep;
                    if (pl.LogCondition == en)
                        comboLogCondition.SelectedItem = gep;
                }

                // Refresh operators
                RefreshOperatorComboBoxes();
                
                // Fill notification checkbox values
                checkEMail.Checked = pl.EmailNotify;
                checkNet.Checked = pl.NetNotify;
                checkPager.Checked = pl.PagerNotify;
                checkWriteToApplicationLog.Checked = pl.LogEvent;
                checkAutoDeleteJob.Checked = pl.DeleteJob;

                // Enable/disable manually
                checkEMail_CheckedChanged(null, EventArgs.Empty);
                // The handlers are called directly so that the dependent combos and buttons match
                // the check boxes, even when setting Checked left the value unchanged and raised
                // no event.
                checkNet_CheckedChanged(null, EventArgs.Empty);
                checkPager_CheckedChanged(null, EventArgs.Empty);
                checkWriteToApplicationLog_CheckedChanged(null, EventArgs.Empty);
                checkAutoDeleteJob_CheckedChanged(null, EventArgs.Empty);

                // Target servers
                refreshTargetServers();

                // The operators and alerts created or dropped from this editor's pages come back
                // through the object notifications.
                NotificationManager.AddSubscriber(this);

                // The SQL page gets its own help file and topic, separate from the job pages.
                if (SqlPageControl != null)
                {
                    helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
                    helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
                }

                // A string CustomModeTag picks the first page shown: the history tag opens History
                // and the schedules tag opens Schedules. Any other tag leaves the default page.
                if (CustomModeTag != null && CustomModeTag is string && ((string) CustomModeTag) == _viewJobHistoryString)
                {
                    this.ActivePage = this.pageHistory;
                }
                else if (CustomModeTag != null && CustomModeTag is string && ((string)CustomModeTag) == ViewSchedulesString)
                {
                    this.ActivePage = this.pageSchedules;
                }
            
            }
            catch (Exception)
            {
                // Recorded before rethrowing so that LoadFailed reports the failure even though
                // the exception still reaches the caller.
                loadFailed = true;
                throw;
            }
        }

        /// <summary>
        /// Selects the first alert whenever a new data source is bound and has rows; the schedule
        /// and step handlers below follow the same pattern for their grids.
        /// </summary>
        private void gridAlertsView_DataSourceChanged(object sender, EventArgs e)
        {
            if (gridAlertsView.RowCount > 0)
            {
                gridAlertsView.SelectRow(0);
            }
        }

        private void gridSchedulesView_DataSourceChanged(object sender, EventArgs e)
        {
            if (gridSchedulesView.RowCount > 0)
            {
                gridSchedulesView.SelectRow(0);
            }
        }

        private void gridStepsView_DataSourceChanged(object sender, EventArgs e)
        {
            if (gridStepsView.RowCount > 0)
            {
                gridStepsView.SelectRow(0);
            }
        }

        /// <summary>
        /// Keeps the schedule Edit and Delete buttons in line with the focused row.
        /// </summary>
        private void gridSchedulesView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateScheduleButtons();
        }

        /// <summary>
        /// True only after Initialize has thrown.
        /// </summary>
        [Browsable(false)]
        public bool LoadFailed
        {
            get { return loadFailed; }
        }

        /// <summary>
        /// Keeps the model name and the base form's object name in step with every change to the
        /// name box, including changes made from code such as SetJobName.
        /// </summary>
        private void textName_TextChanged(object sender, EventArgs e)
        {
            pl.Name = textName.Text;
            DatabaseObject = textName.Text;
        }

        /// <summary>
        /// Opens the category editor modally, then reloads pl.Categories from it and chooses the
        /// category to select. A new job takes the category the dialog reports for its name. Any
        /// other action keeps its category, or falls back to the first one if its category is gone:
        /// with categories B and C left, a job in deleted category A moves to B. A non-empty
        /// CategoryName from the dialog overrides both. Errors are reported through
        /// NotificationManager, and the dialog is disposed in finally.
        /// </summary>
        private void btnShowJobsInCategory_Click(object sender, EventArgs e)
        {
            JobCategories.JobCategoriesEditForm frm = null;
            try
            {
                frm = new JobCategories.JobCategoriesEditForm(Connection);
                frm.ShowDialog();
                pl.Categories.Clear();
                pl.Categories.AddRange(frm.GetCategoriesList());
                if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
                {
                    string cat = frm.GetJobCategory(pl.Name);
                    if (!string.IsNullOrEmpty(cat))
                    {
                        pl.Category = cat; //assign it to be selected on combobox
                    }
                }
                else
                {
                    if ( !pl.Categories.Contains ( pl.Category ) &&
                        (pl.Categories.Count > 0) )
                    {
                        pl.Category = pl.Categories[0];
                    }
                }
                if (!string.IsNullOrEmpty(frm.CategoryName))
                {
                    pl.Category = frm.CategoryName;
                }
                comboCategory.Properties.Items.Clear();
                comboCategory.Properties.Items.AddRange(pl.Categories);
                if (comboCategory.Properties.Items.Count > 0)
                {
                    comboCategory.SelectedItem = pl.Category;
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (frm != null)
                {
                    frm.Dispose();
                }
            }
        }

        #region Steps

        /// <summary>
        /// Recomputes the Steps page from pl.Steps and the focused row: the edit buttons, the
        /// finish-action choices and the start-step combo. Step IDs are treated as 1-based
        /// positions. Up is enabled for IDs above 1 and Down for IDs below the step count, so with
        /// three steps and step 3 focused only Up is on. Every handler that changes the step list
        /// calls it.
        /// </summary>
        private void UpdateState()
        {
            if ((gridSteps.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).FocusedRowHandle >= 0)
            {
                JobStepProperties[] js = GetFocusedStep();
                
                // Setup edit step buttons
                btnEdit.Enabled = true;
                btnRemove.Enabled = true;
                if ( js.Length > 0)
                {
                    btnStepDown.Enabled = (js[0].ID < pl.Steps.Count);
                    btnStepUp.Enabled = (js[0].ID > 1);

                    // The finish-action editor is shared by all rows, so it is refilled with the
                    // focused step's possible actions on each focus change.
                    this.repositoryFinishAction.Items.Clear();
                    this.repositoryFinishAction.Items.AddRange(js[0].PossibleActions);

                    
                }
                else
                {
                    btnStepDown.Enabled = false;
                    btnStepUp.Enabled = false;
                }

                
            }
            else
            {
                btnEdit.Enabled = false;
                btnRemove.Enabled = false;
                btnStepDown.Enabled = false;
                btnStepUp.Enabled = false;
            }
            
            // Setup start step list
            comboStartStep.Properties.Items.Clear();
            // The start-step list is rebuilt from scratch each time so it follows additions,
            // removals and reordering.
            foreach (JobStepProperties jsp in pl.Steps)
            {
                comboStartStep.Properties.Items.Add(jsp);
            }

            if (pl.Steps.Count == 0)
            {
                comboStartStep.Enabled = false;
                comboStartStep.SelectedItem = null;
            }
            else
            {
                comboStartStep.Enabled = true;
                // When no start step is set yet, pl.StartStep becomes the step with ID 1, or null
                // if no step has that ID. Otherwise the combo is set to show the existing start
                // step.
                if (pl.StartStep == null)
                {
                    //Select first step
                    pl.StartStep = GetStepByID(1);
                }
                else
                {
                    comboStartStep.SelectedItem = pl.StartStep;
                }
            }
        }

        private void gridStepsView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// Return all focused rows, not just the one focused one!
        /// </summary>
        /// <param name="gridControl"></param>
        /// <returns></returns>
        private int[] GetFocusedRows(Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridControl)
        {
            // The result is never empty. With no selection it holds the focused row handle, which
            // has no row when the grid is empty, so callers check the rows they fetch for null.
            int[] rows;
            DevExpress.XtraGrid.Views.Grid.GridView gridControlMainView = gridControl.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            rows = gridControlMainView.GetSelectedRows();
            if (rows.Length == 0)
            {
                // Selection empty ... add focused row
                rows = new int[] { gridControlMainView.FocusedRowHandle };
            }
            return rows;
        }

        /// <summary>
        /// Ret all focused schedules
        /// </summary>
        /// <returns>list of sched's</returns>
        private ScheduleProperties[] GetFocusedSchedule()
        {
            int[] rows = GetFocusedRows(gridSchedules);
            // One entry per returned handle, in the grid's selection order; an entry is null when
            // its handle has no row.
            ScheduleProperties[] scheds = new ScheduleProperties[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                scheds[i] = gridSchedulesView.GetRow(rows[i]) as ScheduleProperties;
            }
            return scheds;
        }

        /// <summary>
        /// Get all focused steps
        /// </summary>
        /// <returns></returns>
        private JobStepProperties[] GetFocusedStep()
        {
            // Same mapping as GetFocusedSchedule, but for step rows.
            int[] rows = GetFocusedRows(gridSteps);
            JobStepProperties[] steps = new JobStepProperties[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                steps[i] = gridStepsView.GetRow(rows[i]) as JobStepProperties;
            }
            return steps;
        }

        /// <summary>
        /// Linear search by step ID; it returns null when no step has that ID, as for ID 1 on an
        /// empty list.
        /// </summary>
        private JobStepProperties GetStepByID(int ID)
        {
            foreach (JobStepProperties jsp in pl.Steps)
            {
                if (jsp.ID == ID)
                {
                    return jsp;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the step dialog for a new step and, on OK, appends the step and numbers it with
        /// the new count: with three steps the new one gets ID 4. The first row is then selected
        /// and UpdateState recomputes the buttons. Cancel leaves pl unchanged, and the dialog is
        /// disposed in finally.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            JobStepEditForm ejs = null;
            try
            {
                ejs = new JobStepEditForm(Connection, pl.Steps);
                ejs.SetTrl(Connection.SchemaTrl);
                ejs.Operation = Global.GetString(typeof(JobEditForm), "Create");
                ejs.DatabaseType = Global.GetString(typeof(JobEditForm), "Job Step");
                ejs.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create, 631);
                DialogResult rslt = ejs.ShowDialog();
                if (rslt == DialogResult.OK)
                {
                    pl.AddStep(ejs.Properties);
                    ejs.Properties.ID = pl.Steps.Count;
                    this.gridSteps.GridControl.RefreshDataSource();
                    if (gridStepsView.RowCount > 0)
                    {
                        gridStepsView.SelectRow(0);
                    }
                    UpdateState();
                }
            }
            finally
            {
                if (ejs != null)
                {
                    ejs.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts the dialog's step before the first selected step. The new step takes that step's
        /// ID, every existing step with that ID or higher moves up by one, and the list is
        /// re-sorted with the steps' own comparison. With steps 1 to 3 and step 2 focused, the new
        /// step becomes 2, and the old 2 and 3 become 3 and 4. With nothing focused, it is numbered
        /// one past the end.
        /// </summary>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            JobStepEditForm ejs = null;
            try
            {
                // The row handle is remembered so that the same grid position can be selected
                // again after the refresh.
                int oldfocused = gridStepsView.FocusedRowHandle;
                ejs = new JobStepEditForm(Connection, pl.Steps);
                ejs.SetTrl(Connection.SchemaTrl);
                ejs.Operation = Global.GetString(typeof(JobEditForm), "Insert");
                ejs.DatabaseType  = Global.GetString(typeof(JobEditForm), "Job Step");
                DialogResult rslt = ejs.ShowDialog();
                if (rslt == DialogResult.OK)
                {
                    JobStepProperties newStep = ejs.Properties;
                    // Find selected step
                    JobStepProperties inFocus = GetFocusedStep()[0];
                    if ( inFocus != null )
                    {
                        newStep.ID = inFocus.ID;
                    }
                    else
                    {
                        // Nothing selected, append to end
                        newStep.ID = pl.Steps.Count + 1;
                    }

                    // Adjust ID's
                    foreach (JobStepProperties jsp in pl.Steps)
                    {
                        if (jsp.ID >= newStep.ID)
                        {
                            jsp.ID++;
                        }
                    }

                    // Add new statement
                    pl.AddStep(newStep);
                    pl.Steps.Sort();

                    gridSteps.GridControl.RefreshDataSource();
                    if (gridStepsView.RowCount >= oldfocused)
                    {
                        gridStepsView.SelectRow(oldfocused);
                    }
                    else
                    {
                        if (gridStepsView.RowCount > 0)
                        {
                            gridStepsView.SelectRow(0);
                        }
                    }
                    UpdateState();
                }
            }
            finally
            {
                if (ejs != null)
                {
                    ejs.Dispose();
                }
            }
        }

        /// <summary>
        /// Edits only the first selected step. Nothing is copied back on OK, so the grid refresh
        /// shows whatever the dialog changed on the step object it was given. The wait cursor
        /// covers building the dialog and is restored before ShowDialog and again in finally;
        /// exceptions are reported, not rethrown.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            JobStepProperties[] steps = GetFocusedStep();
            Cursor crs = Cursor;
            if( steps[0] != null )
            {
                int oldfocused = gridStepsView.FocusedRowHandle;
                JobStepEditForm ejs = null;
                try
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        ejs = new JobStepEditForm(Connection, steps[0], pl.Steps);
                        ejs.SetTrl(Connection.SchemaTrl);
                        ejs.DatabaseObject = steps[0].Name;
                        ejs.Operation = Global.GetString(typeof(JobEditForm), "Alter");
                        ejs.DatabaseType = Global.GetString(typeof(JobEditForm), "Job Step");
                        ejs.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter, 631);
                        Cursor = crs;
                        DialogResult rslt = ejs.ShowDialog();
                        if (rslt == DialogResult.OK)
                        {
                            gridSteps.GridControl.RefreshDataSource();
                            if (gridStepsView.RowCount >= oldfocused)
                            {
                                gridStepsView.SelectRow(oldfocused);
                            }
                            else
                            {
                                if (gridStepsView.RowCount > 0)
                                {
                                    gridStepsView.SelectRow(0);
                                }
                            }
                            UpdateState();
                        }
                    }
                    catch (Exception ex)
                    {
                        NotificationManager.Exception(this, ex);
                    }
                }
                finally
                {
                    Cursor = crs;
                    if (ejs != null)
                    {
                        ejs.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every selected step and renumbers the rest so the IDs stay contiguous from 1:
        /// each step whose ID is at or above the removed one drops by one. Removing step 2 of steps
        /// 1 to 3 leaves 1 and 2, where the new 2 is the old 3. A removed start step is replaced by
        /// the step now numbered 1, and UpdateState runs once at the end if anything was removed.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            bool change = false;
            JobStepProperties[] steps = GetFocusedStep();
            
            for( int i=0; i < steps.Length; i++)
            {
                if (steps[i] != null)
                {
                    change = true;
                    pl.RemoveStep(steps[i]);
                    JobStepProperties firstStep = null;
                    foreach (JobStepProperties jsp in pl.Steps)
                    {
                        if (jsp.ID >= steps[i].ID)
                        {
                            jsp.ID--;
                        }
                        if (jsp.ID == 1)
                        {
                            firstStep = jsp;
                        }
                        // The test compares references, so only actions that jump to the removed
                        // step object are reset, to report failure or success.
                        if (jsp.FailActionData.JobStep == steps[i])
                        {
                            jsp.FailActionData = new StepFinishAction(EnumFinishJobAction.reportFailure, null);
                        }
                        if (jsp.SuccessActionData.JobStep == steps[i])
                        {
                            jsp.SuccessActionData = new StepFinishAction(EnumFinishJobAction.reportSuccess, null);
                        }
                    }
                    gridSteps.GridControl.RefreshDataSource();
                    if (pl.StartStep == steps[i])
                    {
                        pl.StartStep = firstStep;
                    }
                }
            }
            // Refresh state if at least one step was deleted
            if (change)
            {
                UpdateState();
            }
        }

        /// <summary>
        /// Keeps exactly one step flagged as start. pl.StartStep takes the selection, and each
        /// step's StartStep becomes true only for that object; the start-step column and the
        /// context menu read this flag.
        /// </summary>
        private void comboStartStep_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // Update start step variable
            if (comboStartStep.SelectedItem != null)
            { 
                pl.StartStep = comboStartStep.SelectedItem as JobStepProperties;
                foreach (JobStepProperties jsp in pl.Steps)
                {
                    jsp.StartStep = (pl.StartStep == jsp);
                }
                gridSteps.GridControl.RefreshDataSource();
            }
        }

        /// <summary>
        /// Swaps the focused step's ID with the step directly above it, re-sorts the list and
        /// focuses row handle ID - 1, since the sorted rows start with ID 1 at handle 0. Moving
        /// step 3 up makes it 2, the old 2 becomes 3, and focus goes to handle 1. Step 1 finds no
        /// step above it and nothing changes.
        /// </summary>
        private void btnStepUp_Click(object sender, System.EventArgs e)
        {
            JobStepProperties jsp = GetFocusedStep()[0];

            if (jsp != null)
            {
                foreach (JobStepProperties parentStep in pl.Steps)
                {
                    if (parentStep.ID == jsp.ID - 1)
                    {
                        jsp.ID = parentStep.ID;
                        parentStep.ID++;
                        pl.Steps.Sort();
                        // Refresh grid and focus item
                        gridSteps.GridControl.RefreshDataSource();
                        (gridSteps.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).FocusedRowHandle = (jsp.ID - 1);
                        UpdateState();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of btnStepUp_Click: swaps IDs with the step directly below it. The last step
        /// finds no step below it and nothing changes.
        /// </summary>
        private void btnStepDown_Click(object sender, System.EventArgs e)
        {
            JobStepProperties jsp = GetFocusedStep()[0];

            if (jsp != null)
            {
                foreach( JobStepProperties childStep in pl.Steps )
                {
                    if (childStep.ID == jsp.ID + 1)
                    {
                        jsp.ID = childStep.ID;
                        childStep.ID--;
                        pl.Steps.Sort();
                        // Refresh grid and focus item
                        gridSteps.GridControl.RefreshDataSource();
                        (gridSteps.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).FocusedRowHandle = (jsp.ID - 1);
                        UpdateState();
                        break;
                    }
                }                
            }
        }

        /// <summary>
        /// The start step is changed by selecting it in the combo, so the combo's change handler
        /// updates pl and the step flags.
        /// </summary>
        private void barButtonItem1_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            comboStartStep.SelectedItem = gridStepsView.GetFocusedRow() as JobStepProperties;
        }

        /// <summary>
        /// Greys out the menu item when no step is focused or when the focused step is already the
        /// start step.
        /// </summary>
        private void stepsMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            JobStepProperties jsp = gridStepsView.GetFocusedRow() as JobStepProperties;
            this.barButtonSetStartStep.Enabled = ((jsp != null) && (jsp.StartStep == false));
        }

        /// <summary>
        /// Opens the step editor only when the double-click hit a data row. The hit is found by
        /// converting the mouse position to grid coordinates, and a negative row handle means the
        /// click was elsewhere.
        /// </summary>
        private void gridSteps_DoubleClick(object sender, EventArgs e)
        {
            if (pl.Steps.Count > 0)
            {
                // Get hit point index
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = gridStepsView.CalcHitInfo(gridSteps.PointToClient(new System.Drawing.Point(Control.MousePosition.X, Control.MousePosition.Y)));
                int hp = hitInfo.RowHandle;
                if (hp >= 0)
                {
                    this.btnEdit_Click(sender, e);
                }
            }
        }

        #endregion

        /// <summary>
        /// Enables Edit and Delete whenever GetFocusedSchedule returns at least one entry.
        /// </summary>
        private void UpdateScheduleButtons()
        {
            ScheduleProperties[] s = GetFocusedSchedule();
            if (s.Length > 0)
            {
                btnEditSchedule.Enabled = true;
                btnDeleteSchedule.Enabled = true;
            }
            else
            {
                btnEditSchedule.Enabled = false;
                btnDeleteSchedule.Enabled = false;
            }
        }

        /// <summary>
        /// Creates an empty schedule for this connection and edits it in the dialog. On OK the
        /// dialog's Properties are added to pl.Schedules and the first row is selected; Cancel
        /// leaves pl unchanged.
        /// </summary>
        private void btnNewSchedule_Click(object sender, EventArgs e)
        {
            ScheduleEditForm sef = null;
            try
            {
                ScheduleProperties s = new ScheduleProperties(Connection);
                sef = new ScheduleEditForm(Connection, s);
                sef.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create;
                sef.Operation = Global.GetString(typeof(JobEditForm), "Create");
                
                if (sef.ShowDialog() == DialogResult.OK)
                {
                    pl.Schedules.Add(sef.Properties);
                    this.gridSchedules.GridControl.RefreshDataSource();
                    if (gridSchedulesView.RowCount > 0)
                    {
                        gridSchedulesView.SelectRow(0);
                    }
                    UpdateScheduleButtons();
                }
            }
            finally
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
            }
        }

        /// <summary>
        /// Edits the first selected schedule. On OK, UpdateDescription rebuilds its description
        /// text before the grid refresh, so the Description column shows the new settings.
        /// </summary>
        private void btnEditSchedule_Click(object sender, EventArgs e)
        {
            ScheduleProperties s = GetFocusedSchedule()[0];
            if (s != null)
            {
                ScheduleEditForm sef = null;
                try
                {
                    Cursor = Cursors.WaitCursor;
                    sef = new ScheduleEditForm(Connection, s);
                    sef.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter;
                    Cursor = Cursors.Arrow;
                    if (sef.ShowDialog() == DialogResult.OK)
                    {
                        s.UpdateDescription();
                        this.gridSchedules.GridControl.RefreshDataSource();
                        if (gridSchedulesView.RowCount > 0)
                        {
                            gridSchedulesView.SelectRow(0);
                        }
                        UpdateScheduleButtons();
                    }
                }
                catch (Exception ex)
                {
                    Cursor = Cursors.Arrow;
                    NotificationManager.Exception(this, ex);
                }
                finally
                {
                    if (sef != null)
                    {
                        sef.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Removes each selected schedule through pl.RemoveSchedule, skipping null entries, which
        /// stand for no row. The grid is refreshed once, and only if anything was removed.
        /// </summary>
        private void btnDeleteSchedule_Click(object sender, EventArgs e)
        {
            bool change = false;
            ScheduleProperties[] s = GetFocusedSchedule();
            
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != null)
                {
                    change = true;
                    pl.RemoveSchedule(s[i]);
                }
            }
            if ( change )
            {
                this.gridSchedules.GridControl.RefreshDataSource();
                if (gridSchedulesView.RowCount > 0)
                {
                    gridSchedulesView.SelectRow(0);
                }
                UpdateScheduleButtons();
            }
            
        }

        /// <summary>
        /// Opens the schedule editor only for a double-click on a data row, using the same hit test
        /// as the steps grid.
        /// </summary>
        private void gridSchedules_DoubleClick(object sender, EventArgs e)
        {
            if (pl.Schedules.Count > 0)
            {
                // Get hit point index
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = gridSchedulesView.CalcHitInfo(gridSchedules.PointToClient(new System.Drawing.Point(Control.MousePosition.X, Control.MousePosition.Y)));
                int hp = hitInfo.RowHandle;
                if (hp >= 0)
                {
                    this.btnEditSchedule_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Repeats the History-page choice after the base class has shown the form; only the
        /// history tag is checked here.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (CustomModeTag != null && CustomModeTag is string && (string)CustomModeTag == _viewJobHistoryString)
            {
                this.ActivePage = this.pageHistory;
            }
        }

        /// <summary>
        /// Collects every validation error into script.Errors instead of stopping at the first one.
        /// The checks are: an unchanged name for CreateLike, duplicate step names, no steps,
        /// duplicate schedule names, and a multi-server job with no checked target. Each error
        /// names the page and the control to point at, and also sets an error icon. It returns true
        /// only when script.Errors is empty, and GetScript skips script generation otherwise.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            errorProvider.Clear();

            // Check for change of name
            if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
            {
                if (!pl.IsNameChanged())
                {
                    ScriptError se = new ScriptError(
                        Global.GetString(typeof(JobEditForm), "Invalid Name"),
                        Global.GetString(typeof(JobEditForm), "This job already exists. Please specify a different name."),
                        pageGeneral,
                        _MissingNameExceptionPlace, 
                        null);
                    errorProvider.SetError(_MissingNameExceptionPlace, se.Description);
                    script.Errors.Add(se);
                }
            }

            // Pairwise comparison of Name values that stops at the first duplicate, so two steps
            // both named Backup give a single error.
            bool sameNameFound = false;
            foreach (JobStepProperties step in pl.Steps)
            {
                if (sameNameFound)
                {
                    break;
                }
                foreach (JobStepProperties jsp in pl.Steps)
                {
                    if ((step != jsp) && (step.Name == jsp.Name))
                    {
                        sameNameFound = true;
                        // Break inner foreach
                        break;
                    }
                }
            }

            if (sameNameFound)
            {
                ScriptError s = new ScriptError(
                    Global.GetString(typeof(JobEditForm), "Duplicate Step Names"),
                    Global.GetString(typeof(JobEditForm), "You must specify different step names"),
                    pageSteps,
                    lblStartStep, 
                     null);
                errorProvider.SetError(lblStartStep, s.Description);
                script.Errors.Add(s);
            }

            // No Step is defined
            if (pl.Steps.Count == 0)
            {
                ScriptError s = new ScriptError(
                    Global.GetString(typeof(JobEditForm), "No Steps Defined"),
                    Global.GetString(typeof(JobEditForm), "This job does not have any steps. You must add steps to the job before you can save it."),
                    pageSteps,
                    lblStartStep, 
                    null);
                errorProvider.SetError(lblStartStep, s.Description);
                script.Errors.Add(s);
            }

            // Same pairwise test for schedule names.
            bool sameNameScheduleFound = false;
            foreach (ScheduleProperties sched in pl.Schedules)
            {
                if (sameNameScheduleFound)
                {
                    break;
                }
                foreach (ScheduleProperties sched2 in pl.Schedules)
                {
                    if ((sched != sched2) && (sched.Name == sched2.Name))
                    {
                        sameNameScheduleFound = true;
                        break;
                    }
                }
            }
            if (sameNameScheduleFound)
            {
                ScriptError s = new ScriptError(
                    Global.GetString(typeof(JobEditForm), "Duplicate Schedule Names"),
                    Global.GetString(typeof(JobEditForm), "You must specify different schedule names"),
                    pageSchedules,
                    lblStartStep, 
                    null);
                errorProvider.SetError(lblStartStep, s.Description);
                script.Errors.Add(s);
            }

            // Targets are checked only when the multiple-servers radio has set pl.HasTarget.
            if( pl.HasTarget)
            {
                bool foundCheckedServer = false;
                foreach (JobServerInfo current in pl.TargetServers)
                {
                    if (current.Checked)
                    {
                        foundCheckedServer = true;
                        break;
                    }
                }
                if (!foundCheckedServer)
                {
                    ScriptError s = new ScriptError(
                        Global.GetString(typeof(JobEditForm), "Select Target Servers"),
                        Global.GetString(typeof(JobEditForm), "You must specify the target servers for multiple server job"),
                        pageTargets,
                        m_rbMultipleServers,
                        null);
                    errorProvider.SetError(m_rbMultipleServers, s.Description);
                    script.Errors.Add(s);
                }
            }

            return script.Errors.Count == 0;
        }

        /// <summary>
        /// Returns the drop script from pl, or an empty string when pl was never created.
        /// </summary>
        internal string GetDropScript()
        {
            string script = string.Empty;
            if (pl != null)
            {
                script = pl.GenerateDropScript();
            }
            return script;
        }
        
        /// <summary>
        /// Get the current script required to reconstruct the current database job
        /// </summary>
        /// <returns></returns>
        public override ScriptInfo GetScript()
        {
            // Closing the editors commits any cell still being edited, such as a step name or
            // finish action, before the model is read.
            gridAlertsView.CloseEditor();
            gridSchedulesView.CloseEditor();
            gridStepsView.CloseEditor();

            // Copies the controls that have no handler updating pl into the model. The operator
            // names are read again from the combos, replacing whatever the selection handlers
            // stored.
            pl.Owner = comboOwner.Text;
            pl.Category = comboCategory.Text;
            pl.Enabled = checkEnabled.Checked;
            pl.Description = memoDescription.Text;
            pl.EmailNotify = checkEMail.Checked;
            pl.EmailName = (string)comboEMail.SelectedItem;
            pl.EmailCondition = (EnumNotifyWhen)((comboEMailCondition.SelectedItem as GlobalizedEnumPresentation).Value);
            pl.NetNotify = checkNet.Checked;
            pl.NetName = (string)comboNet.SelectedItem;
            pl.NetCondition = (EnumNotifyWhen)((comboNetCondition.SelectedItem as GlobalizedEnumPresentation).Value);
            pl.PagerNotify = checkPager.Checked;
            pl.PagerName = (string)comboPager.SelectedItem;
            pl.PagerCondition = (EnumNotifyWhen)((comboPagerCondition.SelectedItem as GlobalizedEnumPresentation).Value);
            pl.LogEvent = checkWriteToApplicationLog.Checked;
            pl.LogCondition = (EnumNotifyWhen)((comboLogCondition.SelectedItem as GlobalizedEnumPresentation).Value);
            pl.DeleteJob = checkAutoDeleteJob.Checked;
            pl.DeleteCondition = (EnumNotifyWhen)((comboDeleteCondition.SelectedItem as GlobalizedEnumPresentation).Value);

            ScriptInfo script = new ScriptInfo();

            // When validation fails, the returned script holds only the errors and no SQL.
            if (!CheckForErrors(script))
            {
                return script;
            }

            ObjectActivity objAct;
            JobTrl jobTrl;
            // A new or copied job gets a fresh JobTrl whose parser Schema is the job name, and its
            // notification is marked New. An existing job reuses the form's own TRL and is marked
            // Alter.
            if (IsCreate || IsCreateLike)
            {
                jobTrl = new JobTrl(new Quest.Toad.Trl.TrlParser(Connection.TypeTrl)
                                        {
                                            Type = "JOB",
                                            Schema = pl.Name
                                        }.ToString(), Connection);
                objAct = ObjectActivity.New;
            }
            else
            {
                objAct = ObjectActivity.Alter;
                jobTrl = this.Trl as JobTrl;
            }

            NotificationInfo notifyInfo = new NotificationInfo(objAct, jobTrl);

            string navLockScript = string.Empty;

            pl.ExecuteJobImmediatly = executeJobImmediately; 

            // When drops are enabled, for example by ForceDrop, the script first deletes any job
            // with the same name through msdb, together with schedules no other job uses, and the
            // create statements follow.
            if (pl.ScriptOptions.DropsEnabled)
            {
                navLockScript = navLockScript + string.Format("IF EXISTS(SELECT job_id FROM msdb.dbo.sysjobs_view WHERE name = {0})",
                                  DoeUtils.EncloseInScriptString(textName.Text)) + System.Environment.NewLine;
                navLockScript = navLockScript + string.Format("EXEC msdb.dbo.sp_delete_job @job_name={0}, @delete_unused_schedule=1",
                                  DoeUtils.EncloseInScriptString(textName.Text)) + System.Environment.NewLine;
            }

            string generateScript = navLockScript + pl.GenerateScript();

            // A new job whose generated script is empty but whose alerts were altered gets a
            // single comment line as its script text.
            if (string.IsNullOrEmpty(generateScript) && ActionType == EnumActionType.Create && someAlertsAltered)
            {
                generateScript = Global.GetString(typeof(JobEditForm), "--Alert(s) has been modified");
            }

            notifyInfo.Append(generateScript);

            script.NotificationInfo.Add(notifyInfo);
            return script;
        }

        /// <summary>
        /// Claims a TRL only when it is a JobTrl on this form's own connection.
        /// </summary>
        protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
        {
            return trl.Connection == Connection && trl is JobTrl;
        }

        /// <summary>
        /// Existence checks for this form use a job properties TRL at the given location.
        /// </summary>
        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new JobPropertiesTrl(propertiesTrlLocation, connection);
        }

        /// <summary>
        /// Asks pl.FindWarnings for flow problems and, when it reports any, shows up to three
        /// yes/no confirmations: circular references between pairs of steps, unreachable steps, and
        /// last-step actions that still go to the next step. Any answer other than Yes returns
        /// false and stops execution. For the last case, Yes also rewrites the last step's actions
        /// as the message describes.
        /// </summary>
        private bool check_Warnings()
        {
            // check flow
            List<ErrorForJob> circular;
            Hashtable unreachable;
            bool flowSuccess;
            bool flowFailure;
            if (!pl.FindWarnings(out circular, out unreachable, out flowSuccess, out flowFailure))
            {
                if (circular.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Global.GetString(typeof(JobEditForm), "WARNING: Circular reference detected:"));
                    for (int i = 0; i < circular.Count; i++)
                    {
                        sb.AppendFormat(Global.GetString(typeof(JobEditForm), "Step '[{0}] {1}' flows to step '[{2}] {3}', "),
                                        circular[i].FirstStepId, circular[i].FistStepName,
                                        circular[i].SecondStepId, circular[i].SecondStepName);
                        sb.AppendLine();
                        sb.AppendFormat(Global.GetString(typeof(JobEditForm), "and step '[{0}] {1}' flows back to step '[{2}] {3}'."),
                                        circular[i].SecondStepId, circular[i].SecondStepName,
                                        circular[i].FirstStepId, circular[i].FistStepName);
                        sb.AppendLine();
                    }
                    sb.AppendLine();
                    sb.AppendLine(Global.GetString(typeof(JobEditForm), "Are you sure you want to continue?"));
                    if (ConfirmationForm.Show(SQLServerConfirmations.JobWarningCircularReference,
                                              ConfirmationButtons.YesNo,
                                              Text, sb.ToString()) != DialogResult.Yes)
                    {
                        return false;
                    }
                }
                if (unreachable.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Global.GetString(typeof(JobEditForm), "WARNING: The following job step(s) cannot be reached"));
                    sb.AppendLine(Global.GetString(typeof(JobEditForm), "with the current logic flow:"));
                    foreach (int key in unreachable.Keys)
                    {
                        sb.AppendFormat(Global.GetString(typeof(JobEditForm), "[{0}] {1}"), key.ToString(), unreachable[ key ].ToString());
                        sb.AppendLine();
                    }
                    sb.AppendLine();
                    sb.AppendLine(Global.GetString(typeof(JobEditForm), "Are you sure you want to continue?"));
                    if (ConfirmationForm.Show(SQLServerConfirmations.JobWarningUnreachableStep,
                                              ConfirmationButtons.YesNo,
                                              Text, sb.ToString()) != DialogResult.Yes)
                    {
                        return false;
                    }
                }
                // This check is skipped when the last step is itself unreachable; it is looked up
                // by its ID, which equals the step count because IDs run from 1. With four steps
                // and step 4 unreachable, no last-step note is shown.
                if (!unreachable.Contains(pl.Steps.Count))
                {
                    StringBuilder sb = new StringBuilder();
                    if (flowSuccess && flowFailure)
                    {
                        sb.AppendFormat(Quest.Toad.SqlServer.Common.Strings.GetLocalizedName(
                            "Note: changing the last step's On Success action to 'Quit with success' and On Failure action to 'Quit with failure'{0}from 'Goto next step'."),
                            System.Environment.NewLine);
                        sb.AppendLine();
                    }
                    else if (flowFailure)
                    {
                        sb.AppendFormat(Quest.Toad.SqlServer.Common.Strings.GetLocalizedName(
                            "Note: changing the last step's On Failure action to 'Quit with failure'{0}from 'Goto next step'."),
                            System.Environment.NewLine);
                        sb.AppendLine();
                    }
                    else if (flowSuccess)
                    {
                        sb.AppendFormat(Quest.Toad.SqlServer.Common.Strings.GetLocalizedName(
                            "Note: changing the last step's On Success action to 'Quit with success'{0}from 'Goto next step'."),
                            System.Environment.NewLine);
                        sb.AppendLine();
                    }
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                        sb.AppendLine(Global.GetString(typeof(JobEditForm), "Are you sure you want to continue?"));
                        if (ConfirmationForm.Show(SQLServerConfirmations.JobWarningIncorrectLastStepActions,
                                                  ConfirmationButtons.YesNo,
                                                  Text, sb.ToString()) == DialogResult.Yes)
                        {
                            if (flowFailure)
                            {
                                pl.Steps[pl.Steps.Count - 1].FailAction = EnumFinishJobAction.reportFailure;
                            }
                            if (flowSuccess)
                            {
                                pl.Steps[pl.Steps.Count - 1].SuccessAction = EnumFinishJobAction.reportSuccess;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// After a successful execution, pl invalidates the TRLs it owns on this connection, so
        /// later reads fetch fresh data.
        /// </summary>
        protected override void NotifySuccess()
        {
            base.NotifySuccess();
            pl.InvalidateOwnTrls(Connection);
        }

        /// <summary>
        /// Drops the cached login list, reloads the logins into pl, adds them to the owner combo
        /// and reselects the owner, then reloads the target servers.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            LoginListTrl.GetLoginListTrl(Connection).InvalidateCache();
            if (pl != null)
            {
                pl.LoadLogins();
                comboOwner.Properties.Items.AddRange(pl.Logins);
                comboOwner.SelectedItem = pl.Owner;
                refreshTargetServers();
            }
        }

        /// <summary>
        /// Rebuilds the three operator combos from pl.Operators and puts '&lt;New operator&gt;' as
        /// the last item; the selection handlers recognise that item by its index, not its text.
        /// When a name in pl is empty, the first item is selected and stored only if real operators
        /// exist. With no operators the first item is '&lt;New operator&gt;' and pl keeps its empty
        /// name. Selection events are ignored meanwhile through operatorComboIgnore.
        /// </summary>
        private void RefreshOperatorComboBoxes()
        {
            // First create operators, adding <New operator> to it.
            comboEMail.Properties.Items.Clear();
            comboEMail.Properties.Items.AddRange(pl.Operators);
            comboEMail.Properties.Items.Add(Global.GetString(typeof(JobEditForm), "<New operator>"));

            comboNet.Properties.Items.Clear();
            comboNet.Properties.Items.AddRange(pl.Operators);
            comboNet.Properties.Items.Add(Global.GetString(typeof(JobEditForm), "<New operator>"));

            comboPager.Properties.Items.Clear();
            comboPager.Properties.Items.AddRange(pl.Operators);
            comboPager.Properties.Items.Add(Global.GetString(typeof(JobEditForm), "<New operator>"));

            // Fill in current action in combobox
            operatorComboIgnore = true; 
            if (string.IsNullOrEmpty(pl.EmailName))
            {
                // Select first operator on list
                comboEMail.SelectedItem = comboEMail.Properties.Items[0];
                // Atleast update property,  if there is an accaptable operator
                if (pl.Operators.Count > 0)
                {
                    pl.EmailName = (string)comboEMail.SelectedItem;
                }
            }
            else
            {
                comboEMail.SelectedItem = pl.EmailName;
            }
            
            if (string.IsNullOrEmpty(pl.NetName))
            {
                comboNet.SelectedItem = comboNet.Properties.Items[0];
                if (pl.Operators.Count > 0)
                {
                    pl.NetName = (string)comboNet.SelectedItem;
                }
            }
            else
            {
                comboNet.SelectedItem = pl.NetName;
            }

            if (string.IsNullOrEmpty(pl.PagerName))
            {
                comboPager.SelectedItem = comboPager.Properties.Items[0];
                if (pl.Operators.Count > 0)
                {
                    pl.PagerName = (string)comboPager.SelectedItem;
                }
            }
            else
            {
                comboPager.SelectedItem = pl.PagerName;
            }
            operatorComboIgnore = false;
        }

        /// <summary>
        /// Each of the three notification check boxes enables or disables its operator combo, info
        /// button and condition combo together.
        /// </summary>
        private void checkEMail_CheckedChanged(object sender, EventArgs e)
        {
            comboEMail.Enabled = checkEMail.Checked;
            btnEMailInfo.Enabled = checkEMail.Checked;
            comboEMailCondition.Enabled = checkEMail.Checked;
        }

        private void checkNet_CheckedChanged(object sender, EventArgs e)
        {
            comboNet.Enabled = checkNet.Checked;
            btnNetInfo.Enabled = checkNet.Checked;
            comboNetCondition.Enabled = checkNet.Checked;
        }

        private void checkPager_CheckedChanged(object sender, EventArgs e)
        {
            comboPager.Enabled = checkPager.Checked;
            btnPagerInfo.Enabled = checkPager.Checked;
            comboPagerCondition.Enabled = checkPager.Checked;
        }

        /// <summary>
        /// The log and auto-delete check boxes control only their condition combo.
        /// </summary>
        private void checkWriteToApplicationLog_CheckedChanged(object sender, EventArgs e)
        {
            comboLogCondition.Enabled = checkWriteToApplicationLog.Checked;
        }

        private void checkAutoDeleteJob_CheckedChanged(object sender, EventArgs e)
        {
            comboDeleteCondition.Enabled = checkAutoDeleteJob.Checked;
        }

        /// <summary>
        /// Helper function to create a OperatorEditForm that shows a certain operator's info
        /// </summary>
        /// <param name="name">Name of operator to show info for</param>
        /// <returns>A editform to show info from operator</returns>
        private OperatorEditForm CreateOperatorForm(string name)
        {
            // If any setup step throws, the partly built form is disposed before the exception is
            // rethrown; on success the caller owns the form and disposes it.
            OperatorEditForm sef = null;
            try
            {
                sef = new OperatorEditForm();
                sef.Connection = Connection;
                sef.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter, 125);
                sef.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter;
                sef.SetTrl(OperatorTrl.GetOperatorTrl(Connection, name));
            }
            catch
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
                throw;
            }
            return sef;
        }

        /// <summary>
        /// Helper function to create a OperatorEditForm with no initial settings(create new)
        /// </summary>
        /// <returns></returns>
        private OperatorEditForm CreateOperatorForm()
        {
            // The create variant is bound to the operator list TRL instead of to one named
            // operator; failures are handled the same way.
            OperatorEditForm sef = null;
            try
            {
                sef = new OperatorEditForm();
                sef.Connection = Connection;
                sef.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create, 125);
                sef.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create;
                sef.SetTrl(OperatorListTrl.GetOperatorListTrl(Connection));
            }
            catch
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
                throw;
            }
            return sef;
        }

        /// <summary>
        /// Choosing the last item opens the operator creation dialog with currentMethod set to
        /// Email. A create notification for a new operator arriving while that is set makes
        /// HandleCreateNotification store its name in pl.EmailName and rebuild the combos. Any
        /// other choice is copied into pl.EmailName.
        /// </summary>
        private void comboEMail_SelectedValueChanged(object sender, EventArgs e)
        {
            if (operatorComboIgnore)
            {
                return;
            }
            if (comboEMail.SelectedIndex == comboEMail.Properties.Items.Count - 1)
            {
                // User wants to create another operator, let him.
                currentMethod = EnumNotificationMethods.Email;

                OperatorEditForm sef = null;
                try
                {
                    sef = CreateOperatorForm();

                    sef.ShowDialog();
                    // Handle selction events in NotifyOperatorDrop

                    // We need to check the selected index again, since the user might have selected <New Operator> in the dialog,
                    // if he did, we have to set the selection back to what he had before, we can do it if there was atleast two operators before and he did not cancel.
                    if ((comboEMail.SelectedIndex == comboEMail.Properties.Items.Count - 1) &&
                        !string.IsNullOrEmpty(pl.EmailName))
                    {
                        comboEMail.SelectedItem = pl.EmailName;
                    }
                }
                catch (Exception ex)
                {
                    NotificationManager.Exception(this, ex);
                }
                finally
                {
                    if (sef != null)
                    {
                        sef.Dispose();
                    }
                    currentMethod = EnumNotificationMethods.None;
                }
            }
            else
            {
                // User changed selection we need to copy it into the properties.
                pl.EmailName = comboEMail.Text;
            }
        }

        /// <summary>
        /// With '&lt;New operator&gt;' selected, this runs the selection handler again to offer
        /// creation; otherwise it opens the selected operator in alter mode. Errors are reported,
        /// and the dialog is disposed in finally.
        /// </summary>
        private void btnEMailInfo_Click(object sender, EventArgs e)
        {
            OperatorEditForm sef = null;
            try
            {
                if (comboEMail.SelectedIndex == comboEMail.Properties.Items.Count - 1)
                {
                    // User wants new opertor, just show creation dialog, letting him possible choose not to create.
                    comboEMail_SelectedValueChanged(sender, EventArgs.Empty);
                }
                else
                {
                    // Create dialog but with item selected first.
                    sef = CreateOperatorForm(comboEMail.Text);
                    sef.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
            }
        }

        /// <summary>
        /// Same flow as the e-mail combo, but the new operator is recorded as NetSend and stored in
        /// pl.NetName.
        /// </summary>
        private void comboNet_SelectedValueChanged(object sender, EventArgs e)
        {
            if (operatorComboIgnore)
            {
                return;
            }
            OperatorEditForm sef = null;
            if (comboNet.SelectedIndex == comboNet.Properties.Items.Count - 1)
            {
                currentMethod = EnumNotificationMethods.NetSend;
                try
                {
                    sef = CreateOperatorForm();
                    sef.ShowDialog();
                    // Handle selction events in NotifyOperatorDrop
                    if ((comboNet.SelectedIndex == comboNet.Properties.Items.Count - 1) &&
                        !string.IsNullOrEmpty(pl.NetName))
                    {
                        comboNet.SelectedItem = pl.NetName;
                    }
                }
                catch (Exception ex)
                {
                    NotificationManager.Exception(this, ex);
                }
                finally
                {
                    if (sef != null)
                    {
                        sef.Dispose();
                    }
                    currentMethod = EnumNotificationMethods.None;
                }
            }
            else
            {
                pl.NetName = comboNet.Text;
            }
        }

        /// <summary>
        /// Same as the e-mail info button, for the net send operator.
        /// </summary>
        private void btnNetInfo_Click(object sender, EventArgs e)
        {
            OperatorEditForm sef = null;
            try
            {
                if (comboNet.SelectedIndex == comboNet.Properties.Items.Count - 1)
                {
                    // User wants new opertor, just show creation dialog, letting him possible choose not to create.
                    comboNet_SelectedValueChanged(sender, e);
                }
                else
                {
                    // Create dialog but with item selected first.
                    sef = CreateOperatorForm(comboNet.Text);
                    sef.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
            }
        }

        /// <summary>
        /// Same flow as the e-mail combo, but the new operator is recorded as EmailPager and stored
        /// in pl.PagerName.
        /// </summary>
        private void comboPager_SelectedValueChanged(object sender, EventArgs e)
        {
            if (operatorComboIgnore)
            {
                return;
            }
            if (comboPager.SelectedIndex == comboPager.Properties.Items.Count - 1)
            {
                // User wants to create another operator, let him.
                currentMethod = EnumNotificationMethods.EmailPager;

                OperatorEditForm sef = null;
                try
                {
                    sef = CreateOperatorForm();
                    sef.ShowDialog();
                    // Handle selction events in NotifyOperatorDrop

                    // We need to check the selected index again, since the user might have selected <New Operator> in the dialog,
                    // if he did, we have to set the selection back to what he had before, we can do it if there was atleast two operators before and he did not cancel.
                    if ((comboPager.SelectedIndex == comboPager.Properties.Items.Count - 1) &&
                        !string.IsNullOrEmpty(pl.PagerName))
                    {
                        comboPager.SelectedItem = pl.PagerName;
                    }
                }
                catch (Exception ex)
                {
                    NotificationManager.Exception(this, ex);
                }
                finally
                {
                    if (sef != null)
                    {
                        sef.Dispose();
                    }
                    currentMethod = EnumNotificationMethods.None;
                }
            }
            else
            {
                // User changed selection we need to copy it into the properties.
                pl.PagerName = comboPager.Text;
            }
        }

        /// <summary>
        /// Same as the e-mail info button, for the pager operator.
        /// </summary>
        private void btnPagerInfo_Click(object sender, EventArgs e)
        {
            OperatorEditForm sef = null;
            try
            {
                if (comboPager.SelectedIndex == comboPager.Properties.Items.Count - 1)
                {
                    // User wants new opertor, just show creation dialog, letting him possible choose not to create.
                    comboPager_SelectedValueChanged(sender, e);
                }
                else
                {
                    // Create dialog but with item selected first.
                    sef = CreateOperatorForm(comboPager.Text);
                    sef.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (sef != null)
                {
                    sef.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the base checks first and the flow warnings only when those pass, so the
        /// confirmations appear only for a script that is otherwise ready. A No answer makes the
        /// result false.
        /// </summary>
        protected override bool CheckOnExecute(ScriptInfo info)
        {
            bool result = base.CheckOnExecute(info);
            if (result && !check_Warnings())
            {
                result = false;
            }
            return result;
        }

        #region IDBObjectEventSink Members

        /// <summary>
        /// Handles only ALERT drops on this connection. The first alert in pl.Alerts with the
        /// dropped name is removed and the loop ends at once, so the list is not enumerated after
        /// it changes. btnDeleteAlert_Click does not remove rows itself; the grid loses an alert
        /// only through this notification.
        /// </summary>
        public void DBObjectDropNotification(object sender, DBObjectEventArgs args)
        {
            // From another thread the handler is run on the UI thread by Invoke, and the body is
            // not run again on the calling thread.
            if (InvokeRequired)
            {
                Invoke(new DBObjectDropHandler(DBObjectDropNotification), sender, args);
                return;
            }

            if (args.Connection == Connection && args.Trl.Parser.Type == "ALERT")
            {
                string name = args.Trl.Parser.Schema;
                foreach (AlertInfo ai in pl.Alerts)
                {
                    if (ai.Name == name)
                    {
                        pl.RemoveAlert(ai);
                        gridAlerts.GridControl.RefreshDataSource();
                        UpdateAlertButtons();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs HandleCreateNotification on the UI thread; Invoke waits for it to finish before
        /// returning to the calling thread.
        /// </summary>
        void IDBObjectEventSink.DBObjectCreateNotification(object sender, DBObjectEventArgs args)
        {
            if (InvokeRequired)
            {
                Invoke(new HandleNotificationDelegate(HandleCreateNotification), args);
            }
            else
            {
                HandleCreateNotification(args);
            }
        }

        /// <summary>
        /// Ignores notifications with an empty name. A new OPERATOR is added to pl.Operators, which
        /// is then re-sorted; if a new-operator dialog opened from a combo is active, the operator
        /// is given to that method before the combos are rebuilt. A new ALERT is added to pl.Alerts
        /// only while an alert dialog from this form is open, using that dialog's enabled flag and
        /// type.
        /// </summary>
        private void HandleCreateNotification(DBObjectEventArgs args)
        {
            string name = args.Trl.Parser.Schema;
            if (!string.IsNullOrEmpty(name))
            {
                if (args.Trl.Parser.Type == "OPERATOR")
                {
                    pl.Operators.Add(name);
                    pl.Operators.Sort();
                    switch (currentMethod)
                    {
                        case EnumNotificationMethods.Email:
                            pl.EmailName = name;
                            break;
                        case EnumNotificationMethods.EmailPager:
                            pl.PagerName = name;
                            break;
                        case EnumNotificationMethods.NetSend:
                            pl.NetName = name;
                            break;
                    }
                    this.RefreshOperatorComboBoxes();
                }
                else if (args.Trl.Parser.Type == "ALERT" && alertFrm != null)
                {
                    pl.Alerts.Add(new AlertInfo(
                        EnumActionType.Create,
                        name,
                        alertFrm.AlertEnabled,
                        DoeUtils.GetGlobalizedName(alertFrm.AlertType),
                        alertFrm.CurrentAlertProperties.IsJobChanged ? false : true));
                    gridAlerts.GridControl.RefreshDataSource();
                    UpdateAlertButtons();
                }
            }
        }

        /// <summary>
        /// Runs HandleAlterNotification on the UI thread, in the same way as the create
        /// notification.
        /// </summary>
        void IDBObjectEventSink.DBObjectAlterNotification(object sender, DBObjectEventArgs args)
        {
            if (InvokeRequired)
            {
                Invoke(new HandleNotificationDelegate(HandleAlterNotification), args);
            }
            else
            {
                HandleAlterNotification(args);
            }
        }

        /// <summary>
        /// Reacts only to an altered ALERT with a non-empty name while an alert dialog with loaded
        /// properties is open. It always sets someAlertsAltered, and it reloads the alert list from
        /// the server only when the dialog reports that the alert's job changed.
        /// </summary>
        private void HandleAlterNotification(DBObjectEventArgs args)
        {
            // Notification of Alert altered
            if (args.Trl.Parser.Type == "ALERT"
                && alertFrm != null && alertFrm.CurrentAlertProperties != null
                && !string.IsNullOrEmpty(args.Trl.Parser.Schema))
            {
                someAlertsAltered = true;
                if (alertFrm.CurrentAlertProperties.IsJobChanged)
                {
                    pl.RefreshAlertsList(Connection);
                    gridAlerts.GridControl.RefreshDataSource();
                    UpdateAlertButtons();
                }
            }
        }

        /// <summary>
        /// Returns null as the list of paths to listen on.
        /// </summary>
        object[] IDBObjectEventSink.GetListenPaths()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Edit and Delete need a focused alert row, that is a handle of 0 or above.
        /// </summary>
        private void UpdateAlertButtons()
        {
            btnEditAlert.Enabled = gridAlertsView.FocusedRowHandle >= 0;
            btnDeleteAlert.Enabled = gridAlertsView.FocusedRowHandle >= 0;
        }

        /// <summary>
        /// Opens a create-alert dialog with this job preset as CurrentJob and keeps it in alertFrm
        /// while it is open, so that the resulting create notification can add the new alert to pl.
        /// The dialog result is not read here; the grid changes only through that notification.
        /// </summary>
        private void btnNewAlert_Click(object sender, EventArgs e)
        {
            try
            {
                alertFrm = null;
                alertFrm = new AlertEditForm();
                alertFrm.Connection = Connection;
                alertFrm.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create, 129);
                alertFrm.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create;
                alertFrm.SetTrl(AlertListTrl.GetAlertListTrl(Connection));
                alertFrm.CurrentJob = pl.Name;
                alertFrm.ShowDialog();
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (alertFrm != null)
                {
                    alertFrm.Dispose();
                }
                alertFrm = null;
            }
        }

        /// <summary>
        /// Edits the focused alert and, on OK, copies the enabled flag and the globalized type back
        /// into its grid row. alertFrm is set while the dialog is open, so an alter notification
        /// can reload the list when the alert's job changed.
        /// </summary>
        private void btnEditAlert_Click(object sender, EventArgs e)
        {
            AlertInfo ai = gridAlertsView.GetRow(gridAlertsView.FocusedRowHandle) as AlertInfo;
            if (ai != null)
            {
                alertFrm = null;
                try
                {
                    Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    alertFrm = new AlertEditForm();
                    alertFrm.Connection = Connection;
                    alertFrm.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter, 129);
                    alertFrm.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter;
                    alertFrm.SetTrl(AlertTrl.GetAlertTrl(Connection, ai.Name));
                    alertFrm.CurrentJob = pl.Name;

                    Cursor = System.Windows.Forms.Cursors.Arrow;
                    if (alertFrm.ShowDialog() == DialogResult.OK)
                    {
                        ai.Enabled = alertFrm.AlertEnabled;
                        ai.Type = DoeUtils.GetGlobalizedName(alertFrm.AlertType);
                        gridAlerts.GridControl.RefreshDataSource();
                        UpdateAlertButtons();
                    }
                }
                catch (Exception ex)
                {
                    Cursor = System.Windows.Forms.Cursors.Arrow;
                    NotificationManager.Exception(this, ex);
                }
                finally
                {
                    if (alertFrm != null)
                    {
                        alertFrm.Dispose();
                    }
                    alertFrm = null;
                }
            }
        }

        /// <summary>
        /// Passes every selected alert to the drop dialog as an alert TRL; with no selected rows
        /// the dialog is not shown. The grid is not changed here; rows disappear when
        /// DBObjectDropNotification receives the drop.
        /// </summary>
        private void btnDeleteAlert_Click(object sender, EventArgs e)
        {
            int[] indexes = gridAlertsView.GetSelectedRows();
            AlertInfo[] ais = new AlertInfo[indexes.Length];

            for (int i = 0; i < indexes.Length; i++)
            {
                ais[i] = gridAlertsView.GetRow(indexes[i]) as AlertInfo;
            }
            if (ais.Length > 0)
            {
                Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2 df = null;
                try
                {
                    df = new Quest.Toad.SqlServer.ActionHandler.SqlServerDropEditForm2();
                    df.SetIcon(new int[] { 138, 129 });
                    df.Connection = Connection;
                    for (int i = 0; i < ais.Length; i++)
                    {
                        if (ais[i] != null)
                        {
                            df.FormTrls.Add(AlertTrl.GetAlertTrl(Connection, ais[i].Name));
                        }
                    }
                    df.ShowDialog();
                }
                finally
                {
                    if (df != null)
                    {
                        df.Dispose();
                    }
                }
            }
        }

        private void gridAlertsView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            UpdateAlertButtons();
        }

        /// <summary>
        /// Opens the alert editor only for a double-click on a data row, using the same hit test as
        /// the other grids.
        /// </summary>
        private void gridAlerts_DoubleClick(object sender, EventArgs e)
        {
            if (pl.Alerts.Count > 0)
            {
                // Get hit point index
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = gridAlertsView.CalcHitInfo(gridAlerts.PointToClient(new System.Drawing.Point(Control.MousePosition.X, Control.MousePosition.Y)));
                int hp = hitInfo.RowHandle;
                if (hp >= 0)
                {
                    this.btnEditAlert_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Recolours a tree to look disabled, with an inactive-border background and dark text, or
        /// restores the window colours. When enabling, the hidden-selection row copies the
        /// selected-row colours, so the focused row keeps its highlight after focus leaves the
        /// tree.
        /// </summary>
        private void TreeEnable(DevExpress.XtraTreeList.TreeList currentTree, bool enabled)
        {
            if (!enabled)
            {
                currentTree.Appearance.Empty.BackColor = System.Drawing.SystemColors.InactiveBorder;
                currentTree.Appearance.Row.BackColor = System.Drawing.SystemColors.InactiveBorder;
                currentTree.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.InactiveBorder;
                currentTree.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
                currentTree.Appearance.Row.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
                currentTree.Appearance.HeaderPanel.ForeColor = System.Drawing.SystemColors.ControlDark;
                currentTree.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            }
            else
            {
                currentTree.Appearance.Empty.BackColor = System.Drawing.SystemColors.Window;
                currentTree.Appearance.Row.BackColor = System.Drawing.SystemColors.Window;
                currentTree.Appearance.Row.ForeColor = System.Drawing.SystemColors.WindowText;
                currentTree.Appearance.HideSelectionRow.BackColor = currentTree.Appearance.SelectedRow.BackColor;
                currentTree.Appearance.HideSelectionRow.ForeColor = currentTree.Appearance.SelectedRow.ForeColor;
                currentTree.Appearance.HeaderPanel.ForeColor = System.Drawing.SystemColors.ControlText;
                currentTree.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        private void EnableHistoryTree()
        {
            treeHistory.Enabled = true;
            TreeEnable(treeHistory, true);
        }

        private void DisableHistoryTree()
        {
            treeHistory.Enabled = false;
            TreeEnable(treeHistory, false);
        }

        /// <summary>
        /// Loads the run history from the job's JOBHISTORY TRL and rebuilds the tree. Entries with
        /// Id 0 become root nodes; other entries become children of the most recent root, so the
        /// list order decides the grouping. For example, [outcome A, step 1, step 2, outcome B,
        /// step 1] gives two runs with two steps and one step. An empty history disables the tree
        /// and shows a message, and any exception is reported and also disables the tree.
        /// </summary>
        private void btnShowHistory_Click(object sender, EventArgs e)
        {
            Cursor = System.Windows.Forms.Cursors.WaitCursor;
            DevExpress.XtraTreeList.Nodes.TreeListNode lastNode = null;
            try
            {
                JobHistoryTrl jh = new JobHistoryTrl(Trl.Location + "/JOBHISTORY", Trl.Connection);
                List<HistoryForJob> hfj = jh.History;
                if (hfj.Count > 0)
                {
                    EnableHistoryTree();

                    foreach (HistoryForJob hj in hfj)
                    {
                        hj.Picture = this.imageList1.Images[hj.PictureIndex];
                    }
                    // The detail fields start with the first entry's message and notification.
                    memoHistoryText.Text = hfj[0].Message;
                    textHistoryNotified.Text = hfj[0].Notification;
                    treeHistory.Nodes.Clear();
                    treeHistory.BeginUpdate();
                    foreach (HistoryForJob hj in hfj)
                    {
                        DevExpress.XtraTreeList.Nodes.TreeListNode added;
                        if (hj.Id == 0)
                        {
                            if (hj.Ok)
                            {
                                lastNode = treeHistory.AppendNode(string.Empty, -1, 15, 15, 15);
                            }
                            else
                            {
                                lastNode = treeHistory.AppendNode(string.Empty, -1, 16, 16, 16);
                            }
                            added = lastNode;
                        }
                        else
                        {
                            if (lastNode == null)
                            {
                                // A step entry that comes before any root gets a placeholder root
                                // carrying that entry's ID, start time, picture and duration, with
                                // the result text 'In progress'.
                                lastNode = treeHistory.AppendNode(string.Empty, -1, 487, 487, 487);
                                added = lastNode;
                                added.SetValue(0, hj.Id);
                                added.SetValue(1, string.Empty);
                                added.SetValue(2, hj.RunAt);
                                added.SetValue(3, Global.GetString(typeof(JobEditForm), "In progress"));
                                added.SetValue(4, hj.Picture);
                                added.SetValue(5, hj.DurString);
                            }
                            if (hj.Ok)
                            {
                                added = treeHistory.AppendNode(string.Empty, lastNode.Id, 15, 15, 15);
                            }
                            else
                            {
                                added = treeHistory.AppendNode(string.Empty, lastNode.Id, 16, 16, 16);
                            }
                        }
                        added.SetValue(0, hj.Id);
                        added.SetValue(1, hj.Name);
                        added.SetValue(2, hj.RunAt);
                        added.SetValue(3, hj.Result);
                        added.SetValue(4, hj.Picture);
                        added.SetValue(5, hj.DurString);
                        added.Tag = hj;
                    }
                    treeHistory.EndUpdate();
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    Cursor = System.Windows.Forms.Cursors.Default;
                    DisableHistoryTree();
                    ConfirmationForm.Show(Confirmations.UserDefined0, ConfirmationButtons.OKOnly, this.Text, Global.GetString(typeof(JobEditForm), "There is no history information for this job."));
                }
                // The TRL cache is dropped after each load, so the next click reads fresh history
                // from the server.
                if (jh != null)
                {
                    jh.InvalidateCache();
                }
            }
            catch (Exception ex)
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                DisableHistoryTree();
                NotificationManager.Exception(this, ex);
            }
        }

        /// <summary>
        /// Shows a node's message and notification only when the tree itself has focus, so focus
        /// changes made while the tree is filled from code leave the details alone.
        /// </summary>
        private void treeHistory_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            if (treeHistory.Focused && e.Node != null && e.Node.Tag != null)
            {
                HistoryForJob hj = e.Node.Tag as HistoryForJob;
                memoHistoryText.Text = hj.Message;
                textHistoryNotified.Text = hj.Notification;
            }
        }

        /// <summary>
        /// Lets the user attach existing schedules to the job. Each picked schedule is added to
        /// pl.Schedules; one found in pl.DeletedSchedules is taken out of that list, and any other
        /// is marked IsAttached. The wait cursor covers building the dialog only, and the dialog is
        /// disposed in finally.
        /// </summary>
        private void btnPick_Click(object sender, EventArgs e)
        {
            PickScheduleForm psf = null;
            Cursor crs = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                psf = new PickScheduleForm(Connection, pl.Name, pl.Schedules, pl.DeletedSchedules);
                Cursor = crs;
                if (psf.ShowDialog() == DialogResult.OK)
                {
                    ScheduleProperties[] scheduleProperties = psf.SelectedSchedule;
                    if( scheduleProperties.Length > 0 )
                    {
                        for (int i = 0; i < scheduleProperties.Length; i++)
                        {
                            pl.Schedules.Add(scheduleProperties[i]);
                            if (pl.DeletedSchedules.Contains(scheduleProperties[i]))
                            {
                                pl.DeletedSchedules.Remove(scheduleProperties[i]);
                            }
                            else
                            {
                                scheduleProperties[i].IsAttached = true;
                            }
                        }
                        this.gridSchedules.GridControl.RefreshDataSource();
                        if (gridSchedulesView.RowCount > 0)
                        {
                            gridSchedulesView.SelectRow(0);
                        }
                        UpdateScheduleButtons();
                    }
                }
            }
            finally
            {
                Cursor = crs;
                if (psf != null)
                {
                    psf.Dispose();
                }
            }
        }

        /// <summary>
        /// For Create and CreateLike, the name box gets focus with its whole text selected, so
        /// typing replaces the default or copied name.
        /// </summary>
        private void JobEditForm_Shown(object sender, EventArgs e)
        {
            if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
            {
                textName.Focus();
                textName.SelectionStart = 0;
                textName.SelectionLength = textName.Text.Length;
            }
            else if (ActionType == Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
            {
                textName.Focus();
                textName.SelectionStart = 0;
                textName.SelectionLength = textName.Text.Length;
            }
        }

        /// <summary>
        /// Shows an editform for a job
        /// </summary>
        /// <param name="jobTrl">The job to change properties on</param>
        /// <returns>True if the job was altered, else false</returns>
        public static bool AlterJob(Quest.Toad.Trl.ITrl jobTrl)
        {
            if (jobTrl == null)
            {
                return false;
            }
            // The form is disposed in finally whether ShowDialog returns or throws; only an OK
            // close counts as altered.
            JobEditForm jef = null;
            DialogResult dr = DialogResult.Cancel;
            try
            {
                jef = new JobEditForm();
                jef.Connection = jobTrl.Connection;
                jef.SetIcon(Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter, 90);
                jef.ActionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter;
                jef.SetTrl(jobTrl);
                dr = jef.ShowDialog();
            }
            finally
            {
                if (jef != null)
                {
                    jef.Dispose();
                }
            }
            return dr == DialogResult.OK;
        }

        /// <summary>
        /// Returns at once for a null or empty job array or a null schedule TRL. Otherwise, for
        /// each job TRL it creates a form holding only that TRL and its connection, and closes it
        /// without showing it.
        /// </summary>
        public static void DropSchedule(object sender, Quest.Toad.Trl.ITrl[] jobTrls, Quest.Toad.Trl.ITrl scheduleTrl)
        {
            if (jobTrls == null || jobTrls.Length == 0 || scheduleTrl == null)
            {
                return;
            }
            foreach (Quest.Toad.Trl.ITrl jobTrl in jobTrls)
            {
                new JobEditForm
                    {
                        Trls = new Quest.Toad.Trl.TrlCollection(new[] {jobTrl}),
                        Connection = jobTrl.Connection
                    }.Close();
            }
        }

        /// <summary>
        /// Same steps as DropSchedule, with the same early return.
        /// </summary>
        public static void AlterSchedule(object sender, Quest.Toad.Trl.ITrl[] jobTrls, Quest.Toad.Trl.ITrl scheduleTrl)
        {
            if (jobTrls == null || jobTrls.Length == 0 || scheduleTrl == null)
            {
                return;
            }
            foreach (Quest.Toad.Trl.ITrl jobTrl in jobTrls)
            {
                new JobEditForm
                    {
                        Trls = new Quest.Toad.Trl.TrlCollection(new[] {jobTrl}),
                        Connection = jobTrl.Connection
                    }.Close();
            }
        }

        /// <summary>
        /// Shows the Targets page only when the server's major version is 9 or later. Its controls
        /// start disabled and are enabled only when the SQL Agent service reports Running. In that
        /// case pl reloads and binds its target list, the radios mirror pl.HasTarget, and multiple
        /// servers can be chosen only when targets exist. An exception thrown before the controls
        /// are enabled again leaves them disabled and is not reported.
        /// </summary>
        private void refreshTargetServers()
        {
            if (Connection.Version.Major >= 9)
            {
                SqlAgentPropertiesTrl props = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(Connection);
                pageTargets.ShowPage = true;
                m_listServers.Enabled = false;
                m_rbMultipleServers.Enabled = false;
                m_rbLocalServer.Enabled = false;
                try
                {
                    // only show this on server, with running agents
                    if (props.AgentStatus == EnumServiceState.Running)
                    {
                        pl.RefreshTargetServersList(Connection);
                        m_listServers.Enabled = true;
                        m_rbMultipleServers.Enabled = true;
                        m_rbLocalServer.Enabled = true;
                        // assign data source to tree view
                        m_listServers.DataSource = null;
                        m_listServers.DataSource = pl.TargetServers;

                        // Enable / disable ui
                        m_rbMultipleServers.Checked = pl.HasTarget;
                        m_rbLocalServer.Checked = !pl.HasTarget;
                        // Toggle enabled on radio button
                        m_rbMultipleServers.Enabled = !(pl.TargetServers.Count == 0);

                        // Called directly so that the list's enabled state and pl.HasTarget match
                        // the radios even if setting Checked raised no event.
                        rbServer_CheckedChanged(this, EventArgs.Empty);
                    }
                }
                catch
                {
                }
            }
            else
            {
                pageTargets.ShowPage = false;
            }
            
        }


        /// <summary>
        /// The server list can be edited only in multiple-servers mode. Whichever radio changes,
        /// pl.HasTarget follows the multiple-servers radio.
        /// </summary>
        private void rbServer_CheckedChanged(object sender, EventArgs e)
        {
            // Toggle enabled on
            m_listServers.Enabled = m_rbMultipleServers.Checked;
            pl.HasTarget = m_rbMultipleServers.Checked;
        }

        /// <summary>
        /// Adds a step named 'T-SQL command' that is not the start step.
        /// </summary>
        internal void AddStep(string stepScript)
        {
            AddStep("T-SQL command", stepScript);
        }

        /// <summary>
        /// Adds a named step that is not the start step.
        /// </summary>
        internal void AddStep(string stepName, string stepScript)
        {
            AddStep(stepName, stepScript, false);
        }

        /// <summary>
        /// Appends a T-SQL step that quits with success or failure, and turns the previous last
        /// step's On Success into go to next step so the chain reaches the new step. Adding three
        /// steps gives 1 to 2 to 3 on success, with step 3 ending the job. UpdateState then makes
        /// step 1 the start step if pl had none.
        /// </summary>
        internal void AddStep(string stepName, string stepScript, bool startStep)
        {
            JobStepProperties jsp = new JobStepProperties(pl.Steps, Connection);
            pl.AddStep(jsp);
            jsp.ID = pl.Steps.Count;
            jsp.SuccessAction = EnumFinishJobAction.reportSuccess;
            jsp.FailAction = EnumFinishJobAction.reportFailure;
            if (pl.Steps.Count > 1)
            {
                pl.Steps[pl.Steps.Count - 2].SuccessAction = EnumFinishJobAction.goToNextStep;
            }
            jsp.Name = stepName;
            jsp.StartStep = startStep;
            jsp.SubSystem.Name = "TSQL";
            jsp.JobStepCommand = stepScript;
            
            gridSteps.GridControl.RefreshDataSource();
            UpdateState();
        }

        /// <summary>
        /// Adds an enabled one-time schedule that fires once, ten minutes after this call by the
        /// local clock. ForceEnabled is called before Enabled is set to true. Only pl is changed;
        /// the grid shows the schedule after its next refresh or bind.
        /// </summary>
        internal void AddRunInTenMinutesSchedule()
        {
            ScheduleProperties schedule = new ScheduleProperties(Connection);
            schedule.Type = EnumScheduleType.OneTime;
            schedule.OccursOnce = EnumDailyFrequencyType.Once;
            schedule.OneTimeStartDataTime = DateTime.Now.AddMinutes(10);
            schedule.ForceEnabled();
            schedule.Enabled = true;
            pl.Schedules.Add(schedule);
        }

        /// <summary>
        /// The combo's items are presentation objects, so the one whose value is OnSuccess is
        /// selected; GetScript reads the condition back from it. pl is also set directly.
        /// </summary>
        internal void SetDropJobOnSuccess()
        {
            // Checking the box enables the condition combo through its CheckedChanged handler when
            // the value changes.
            checkAutoDeleteJob.Checked = true;
            foreach (GlobalizedEnumPresentation gep in comboDeleteCondition.Properties.Items)
                if (EnumNotifyWhen.OnSuccess.Equals(gep.Value))
                    comboDeleteCondition.SelectedItem = gep;
            pl.DeleteJob = true;
            pl.DeleteCondition = EnumNotifyWhen.OnSuccess;
         
        }

        /// <summary>
        /// Adds the schedule to pl only; the schedules grid shows it after its next refresh or
        /// bind.
        /// </summary>
        internal void AddSchedule(ScheduleProperties newschedule)
        {
            pl.Schedules.Add(newschedule);
        }

        /// <summary>
        /// Setting the text raises textName_TextChanged, which writes pl.Name, so pl must already
        /// exist when this is called.
        /// </summary>
        internal void SetJobName(string jobName)
        {
            textName.Text = jobName;
        }

        /// <summary>
        /// Reads the name box, or returns an empty string when the control is null.
        /// </summary>
        internal string GetJobName
        {
            get
            {
                if (textName != null)
                {
                    return textName.Text;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets only the memo; GetScript copies its text into pl.Description.
        /// </summary>
        internal void SetJobDescription(string jobDescription)
        {
            memoDescription.Text = jobDescription;
        }

        /// <summary>
        /// Replaces the model without updating any control. Initialize always creates a new pl, so
        /// a model set here before Initialize runs is replaced.
        /// </summary>
        internal void SetJobProperties(JobProperties newproperties)
        {
            pl = newproperties;
        }

        /// <summary>
        /// Any exception from setting the selection is swallowed; GetScript reads the category from
        /// the combo's Text.
        /// </summary>
        internal void SetCategory(string category)
        {
            try
            {
                comboCategory.SelectedItem = category;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes GetScript put the delete-if-exists statements for a job with the same name in
        /// front of the generated script.
        /// </summary>
        internal void ForceDrop()
        {
            pl.ScriptOptions.DropsEnabled = true;
        }

        /// <summary>
        /// Lets code in the same assembly run the protected Initialize, which rebuilds pl and
        /// reloads every page.
        /// </summary>
        internal void ExternalInitialize()
        {
            Initialize();
        }

        /// <summary>
        /// GetScript passes this flag to pl when it generates the script.
        /// </summary>
        internal void SetExecuteJobImmediately()
        {
            executeJobImmediately = true;
        }

        private void panelControlContainer_SizeChanged(object sender, EventArgs e)
        {

        }
    }
    #endregion
}
