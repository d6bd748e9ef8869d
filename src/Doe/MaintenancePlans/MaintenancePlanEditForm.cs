/*
 * Hosts the maintenance plan designer for create, alter and create-like actions, loading it in
 * steps driven by a 300 ms timer. Each tick advances two status fields: the editor control is
 * built on the UI thread, while ReadPlan runs on a worker thread and reports back through
 * _loadPLanStatus, _iplanForEdit and _onStartException. When both steps succeed, the splash screen
 * gives way to the editor; on error the tick shows a message and closes the form. Execute saves
 * changes, and OnClosing confirms discards and invalidates cached plan lists. Static helpers
 * connect to the plan server to drop or run plans.
 */
using System;
using DevExpress.XtraBars;
using Quest.MaintenancePlan.UI.PlanControls;
using Quest.MaintenancePlan.Interfaces.Edit;
using Quest.MaintenancePlan.Interfaces;
using Quest.MaintenancePlan;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using System.Windows.Forms;
using System.Threading;
using Quest.Toad.Gui.Confirmations;
using System.ComponentModel;
using Quest.Toad.Util;
using System.IO;
using System.Drawing;
using Quest.Toad.SqlServer.Trl.MaintenancePlans;
using Quest.Toad.Plugin;
using Quest.MaintenancePlan.Interfaces.Delegates;
using Quest.MaintenancePlan.Factory;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.MaintenancePlans
{
    public partial class MaintenancePlanEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// Plan loading goes from ReadyToStart to Processing while ReadPlan runs, to Processed when
        /// the worker has a plan, and to Success once the editor shows it, or to Error on failure.
        /// </summary>
        private EnumProcessStatus _loadPLanStatus;
        /// <summary>
        /// Editor control creation goes from ReadyToStart through Processing to Success within a
        /// single tick.
        /// </summary>
        private EnumProcessStatus _createControlStatus;

        /// <summary>
        /// Set from IsAlter and IsCreateLike in Initialize; Create is kept when neither holds.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType _actionType = Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create;
        private PlanControl _editorControl;
        /// <summary>
        /// Written by the worker thread in ReadPlan and read by ticks, Execute and the closing
        /// checks.
        /// </summary>
        private IPlanEdit _iplanForEdit;
        /// <summary>
        /// Set by ReadPlan on failure; the tick that handles Error clears it before reporting it.
        /// </summary>
        private Exception _onStartException;
        /// <summary>
        /// Set when Execute saved the plan or found nothing to save; it lets the form close without
        /// a prompt and makes OnClosing invalidate the plan caches.
        /// </summary>
        private bool _okPressed = false;
        /// <summary>
        /// True only when ReadPlan failed with FileNotFoundException; such errors get a message box
        /// instead of a full exception report.
        /// </summary>
        private bool _softException = false;
        private System.Windows.Forms.Timer _formTimer;
        /// <summary>
        /// Name of the plan right after loading; Execute compares against it to refuse a
        /// create-like copy that keeps the source plan's name.
        /// </summary>
        private string _originalPlanName = string.Empty;

        private MaintenancePlanSplashScreenControl _splashScreen;

        #region Constructor

        public MaintenancePlanEditForm()
        {
            InitializeComponent();
            this.ShowPageList = false;
        }

        /// <summary>
        /// The action type is resolved here, before the timer starts in OnLoad, because ReadPlan
        /// reads it to choose between creating, copying and loading a plan.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _actionType = EnumActionType.Create;
            if (this.IsAlter)
            {
                _actionType = EnumActionType.Alter;
            }
            else if (this.IsCreateLike)
            {
                _actionType = EnumActionType.CreateLike;
            }

            // For alter and create-like, the caption starts with the existing plan's name until
            // the loaded plan's name replaces it on later ticks.
            if (_actionType != EnumActionType.Create)
            {
                DatabaseObject = Trl.Name;
            }

            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.MaintenancePlan);

            // Both steps start at ReadyToStart so the first tick begins them.
            _loadPLanStatus = EnumProcessStatus.ReadyToStart;
            _createControlStatus = EnumProcessStatus.ReadyToStart;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                // The timer drives all loading; nothing starts until its first tick, about 300 ms
                // after Start.
                _formTimer = new System.Windows.Forms.Timer();
                _formTimer.Interval = 300;
                _formTimer.Start();
                _formTimer.Tick += new EventHandler(_formTimer_Tick);
            }
            catch (Exception)
            {
                // If the timer cannot be set up, the form closes and the exception still
                // propagates to the caller.
                Close();
                throw;
            }
        }

        #endregion Constructor

        #region Idle

        /// <summary>
        /// Enables the create command only when the item's data or context Trl has a SQL Server
        /// connection.
        /// </summary>
        public static void IdleDelegateCreate(BarItem item)
        {
            ITrl trl = DoeUtils.GetDataOrContextTrl(item);

            SqlServerConnection sqlConnection = trl.Connection as SqlServerConnection;

            item.Enabled = (sqlConnection != null);
        }

        /// <summary>
        /// Create-like is enabled only when the selected item's Trl type is MAINTPLAN.
        /// </summary>
        public static void IdleDelegateCreateLike(BarItem item)
        {
            item.Enabled = DoeUtils.IsValidTrlType(item, "MAINTPLAN");
        }

        /// <summary>
        /// Drop is enabled only on a SQL Server connection whose major version is below 9.
        /// </summary>
        public static void IdleDelegateDrop(BarItem item)
        {
            ITrl trl = DoeUtils.GetDataOrContextTrl(item);

            SqlServerConnection sqlConnection = trl.Connection as SqlServerConnection;

            item.Enabled = (sqlConnection != null) && (sqlConnection.Version.Major < 9);
        }

        #endregion Idle

        /// <summary>
        /// Tells the base form which Trl class describes the object it edits.
        /// </summary>
        protected override Type TrlType
        {
            get
            {
                return typeof(MaintPlanTrl);
            }
        }

        #region Private Events

        /// <summary>
        /// An exception thrown by any step marks loading as Error, is reported, and closes the
        /// form.
        /// </summary>
        private void _formTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                tickProc();
            }
            catch (Exception ex)
            {
                _loadPLanStatus = EnumProcessStatus.Error;

                NotificationManager.Exception(this, ex, true);
                Close();
            }
        }

        #endregion Private Events

        #region Private Methods

        /// <summary>
        /// Each call moves loading forward by at most one state, so a full load takes several
        /// ticks. Tick one builds the editor and starts ReadPlan, then returns. Later ticks call
        /// ExecStep on the splash until the worker sets Processed. The next tick opens the plan and
        /// removes the splash, and every tick after that only refreshes the caption.
        /// </summary>
        private void tickProc()
        {
            // This runs before the early return, so the caption follows the plan's name on every
            // tick, even after loading has finished.
            if (_iplanForEdit != null)
            {
                DatabaseObject = _iplanForEdit.Name;
            }

            // the successful state has reached by the all steps
            if (_loadPLanStatus == EnumProcessStatus.Success && _createControlStatus == EnumProcessStatus.Success)
            {
                return;
            }


            // The editor control is built on the UI thread before the plan is read, so it already
            // exists when Processed arrives.
            if (_createControlStatus == EnumProcessStatus.ReadyToStart)
            {
                _createControlStatus = EnumProcessStatus.Processing;

                // creation of the control
                _editorControl = PlanEditor.CreateEditor2005();

                _createControlStatus = EnumProcessStatus.Success;
            }

            // While the worker thread is busy, each tick lets the splash screen run one step.
            if (_loadPLanStatus == EnumProcessStatus.Processing && _splashScreen != null)
            {
                // Continue command execution
                _splashScreen.ExecStep();
            }

            // To start loading, the splash covers the form and ReadPlan runs on a thread from
            // Plugin.CreateThread. The return leaves the remaining checks to later ticks.
            if (_loadPLanStatus == EnumProcessStatus.ReadyToStart)
            {
                _loadPLanStatus = EnumProcessStatus.Processing;

                // Show start splash
                _splashScreen = new MaintenancePlanSplashScreenControl();
                Controls.Add(_splashScreen);
                _splashScreen.Dock = DockStyle.Fill;
                _splashScreen.BringToFront();
                _splashScreen.InitSplashScreen();

                Thread thread = Plugin.Plugin.CreateThread(new ThreadStart(ReadPlan));
                thread.Start();
                return;
            }

            // Once the worker has a plan, the editor opens it inside panel, and the splash is
            // hidden and removed from the form.
            if (_loadPLanStatus == EnumProcessStatus.Processed)
            {
                _loadPLanStatus = EnumProcessStatus.Success;

                // Remove splash screen
                _editorControl.OpenPlan(_iplanForEdit as IPlanEdit2005);
                panel.Controls.Add(_editorControl);
                _editorControl.Dock = DockStyle.Fill;
                panel.BringToFront();
                _splashScreen.Visible = false;
                Controls.Remove(_splashScreen);

                return;
            }

            // error process status
            if (_loadPLanStatus == EnumProcessStatus.Error)
            {
                // The exception chain is walked from outer to inner, looking for a fixed code in
                // each message or stack trace. A match shows the message about SSIS components and
                // closes the form without a further report.
                bool componentsISNotInstalled = false;

                if (_onStartException != null)
                {
                    for (Exception e = _onStartException; e != null; e = e.InnerException)
                    {
                        if ((e.Message.Contains("80040E14"))
                            || ((e.StackTrace != null) && e.StackTrace.Contains("80040E14")))
                        {
                            componentsISNotInstalled = true;
                            break;
                        }
                    }

                    if (componentsISNotInstalled)
                    {
                        _onStartException = null;
                        string message = Global.GetString(typeof(MaintenancePlanEditForm), "Error occured. Could not load the plan. SSIS components are not installed on the client or server, or they have different versions.");
                        ConfirmationForm.Show(SystemIcons.Error, message);
                        Close();
                        return;
                    }
                }

                // The stored exception is cleared before display. With _softException set, a
                // FileNotFoundException shows only the components message; otherwise the exception
                // is wrapped with that message and reported through NotificationManager.
                if (_onStartException != null)
                {
                    Exception ex = _onStartException;
                    _onStartException = null;

                    if (_softException)
                    {
                        if (ex is FileNotFoundException)
                        {
                            ConfirmationForm.Show(SystemIcons.Error, ComponentsMessage);
                        }
                        else
                        {
                            ConfirmationForm.Show(SystemIcons.Error, ComponentsMessage + Environment.NewLine + ex.Message);
                        }
                    }
                    else
                    {
                        var finalEx = new Exception(ComponentsMessage, ex);
                        NotificationManager.Exception(this, finalEx, true);
                    }
                }

                // Error with no stored exception, as when no plan matched in ReadPlan, closes the
                // form with no message.
                Close();
            }
        }

        /// <summary>
        /// Picks the install hint by server major version: 10 or above gets the 2008 text, anything
        /// lower gets the 2005 text.
        /// </summary>
        private string ComponentsMessage
        {
            get
            {
                if (Connection.Version.Major >= 10)
                    return Global.GetString(typeof(MaintenancePlanEditForm), "To use maintenance plans designer on SQL Server 2008, you must install SQL Server 2008 - SSIS (Integration Services) + Management Tools - Basic components.");
                return Global.GetString(typeof(MaintenancePlanEditForm), "To use maintenance plans designer on SQL Server 2005, you must install SQL Server 2005 - SSIS (Integration Services) component.");
            }
        }

        /// <summary>
        /// Runs on a worker thread. On success it sets Processed; on failure it sets Error and
        /// stores the exception. If no plan matches, it sets Error without an exception, so the
        /// form closes.
        /// </summary>
        private void ReadPlan()
        {
            try
            {
                _onStartException = null;
                IMPServer maintenancePlanHandler = GetMPServer(Trl.Connection);

                if (_actionType == EnumActionType.Create)
                {
                    _iplanForEdit = maintenancePlanHandler.CreatePlan();

                    // A new plan starts with an empty name.
                    _iplanForEdit.Name = string.Empty;
                }
                else
                {
                    // The plan is found by ID: the Trl parser's Schema part is compared with each
                    // plan's ID string through DoeUtils.CompareDBObjectsNames, and a result of 0
                    // counts as a match. An empty Schema is used when Trl or its parser is null.
                    string schemaName = string.Empty;

                    if ((Trl != null) && (Trl.Parser != null))
                    {
                        schemaName = Trl.Parser.Schema;
                    }

                    foreach (IPlan mPlan in maintenancePlanHandler.MaintenancePlans)
                    {
                        if (DoeUtils.CompareDBObjectsNames(mPlan.ID.ToString(), schemaName, true) == 0)
                        {
                            if (_actionType == EnumActionType.CreateLike)
                            {
                                // create like
                                _iplanForEdit = maintenancePlanHandler.CreateLike(mPlan);
                            }
                            else if (_actionType == EnumActionType.Alter)
                            {
                                // alter
                                _iplanForEdit = maintenancePlanHandler.LoadPlan(mPlan);
                            }
                            break;
                        }
                    }
                }

                // Processed is set only after _iplanForEdit is assigned, so the tick that sees
                // Processed finds the plan ready to open.
                if (_iplanForEdit != null)
                {
                    _loadPLanStatus = EnumProcessStatus.Processed;
                    _originalPlanName = _iplanForEdit.Name;
                }
                else
                {
                    _loadPLanStatus = EnumProcessStatus.Error;
                }
            }
            catch (FileNotFoundException ex)
            {
                // A FileNotFoundException is marked soft, so the tick shows a components message
                // box instead of a full exception report.
                _onStartException = ex;
                _loadPLanStatus = EnumProcessStatus.Error;
                _softException = true;
            }
            catch (Exception ex)
            {
                _onStartException = ex;
                _loadPLanStatus = EnumProcessStatus.Error;
                _softException = false;
            }
        }

        /// <summary>
        /// Drops the Plans specified by trlList.
        /// </summary>
        public static void DropPlans(List<ITrl> trlList)
        {
            // Connects once, using the first Trl's connection. For each Trl it removes the first
            // plan whose ID matches its parser Schema and skips Trls with no match. A null or
            // empty list does nothing.
            if ((trlList != null) && (trlList.Count > 0))
            {
                IMPServer maintenancePlanHandler = GetMPServer(trlList[0].Connection);

                if (maintenancePlanHandler != null)
                {
                    foreach (ITrl trl in trlList)
                    {

                        foreach (IPlan mPlan in maintenancePlanHandler.MaintenancePlans)
                        {
                            if (DoeUtils.CompareDBObjectsNames(mPlan.ID.ToString(), trl.Parser.Schema, true) == 0)
                            {
                                maintenancePlanHandler.RemovePlan(mPlan);
                                break;
                            }
                        }
                    }
                }
            }
        }

        public static void ExecutePlan(object sender, ITrl[] trlList)
        {
            // Only the first Trl is used: the plan whose ID matches its Schema is passed to
            // ShowMPExecution, and later entries are ignored.
            if ((trlList != null) && (trlList.Length > 0))
            {
                ITrl trl = trlList[0];

                IMPServer handler = GetMPServer(trl.Connection);

                if (handler != null)
                {
                    foreach (var plan in handler.MaintenancePlans)
                    {
                        if (DoeUtils.CompareDBObjectsNames(plan.ID.ToString(), trl.Parser.Schema, true) == 0)
                        {
                            ShowMPExecution(handler, plan, trl);

                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts the plan through the server. With a worker, completion shows the result message
        /// on success or the exception text on failure, then invalidates the history cache. Without
        /// a worker, the history cache is invalidated at once.
        /// </summary>
        public static void ShowMPExecution(IMPServer impServer, IPlan iplan, ITrl mPlanTrl)
        {
            //execute the maintenance plan
            //check for null reference, plans from "MS.SQL/AutoStart"
            INotifyWorker notifyWorker = impServer.ExecutePlan(iplan);
            if (notifyWorker != null)
            {
                notifyWorker.NotifyWorkComplete += ((state) =>
                {
                    NotifyWorkCompleteArgs args = (NotifyWorkCompleteArgs) state;
                    bool plan_succeeded = (args.Result == WorkCompleteResult.Succeeded);

                    string message = Quest.Toad.Util.Global.GetString(typeof(MaintenancePlanEditForm), "The maintenance plan execution complete:");
                    message += Environment.NewLine + Environment.NewLine + (plan_succeeded ? args.ResultMessage : args.Exception.Message);
                    Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(ConfirmationButtons.OK, plan_succeeded ? SystemIcons.Information : SystemIcons.Error,
                        Toad.Util.Global.ApplicationTitle, message, null, null);
                    invalidateCacheHistory(mPlanTrl);
                });
                // The completion handler is attached before Execute is called, so it is in place
                // whenever completion is raised.
                notifyWorker.Execute();
            }
            else
                invalidateCacheHistory(mPlanTrl);

            return;
        }
        
        /// <summary>
        /// Chooses the history Trl to invalidate. Servers with major version 8 or lower, and legacy
        /// plans, use MaintPlanHistTrl under /HISTORY; all others use MaintPlanHistoryTrl under
        /// /HISTORY_MP2005. Above version 8 the Trl is cast to MaintPlanTrl.
        /// </summary>
        private static void invalidateCacheHistory(ITrl MPlanTrl)
        {
            BaseSqlTrl histTrl = null;
            if (MPlanTrl.Connection.Version.Major <= 8)
                histTrl = new MaintPlanHistTrl(MPlanTrl.Location + "/HISTORY", MPlanTrl.Connection);
            else if (((MaintPlanTrl)MPlanTrl).InternalData.Legacy)
                histTrl = new MaintPlanHistTrl(MPlanTrl.Location + "/HISTORY", MPlanTrl.Connection);
            else
                histTrl = new MaintPlanHistoryTrl(MPlanTrl.Location + "/HISTORY_MP2005", MPlanTrl.Connection);

            histTrl.InvalidateCache();
        }

        #endregion Private Methods

        /// <summary>
        /// Builds a plan server handle for the connection's host. With SQL authentication it passes
        /// the user name and decrypted password; with Windows authentication both stay empty.
        /// </summary>
        public static IMPServer GetMPServer(IConnection connection)
        {
            IMPServer maintenancePlanHandler = null;

            //Let's take connection from array
            string userName = string.Empty;
            string password = string.Empty;
            if (!connection.ConnectOptions.WindowsAuthentication)
            {
                userName = connection.ConnectOptions.UserName;
                password = Encryption.Decrypt(connection.ConnectOptions.Password);
            }

            maintenancePlanHandler = CoreFactory.GetMPServer(connection.ConnectOptions.HostName,
                connection.ConnectOptions.WindowsAuthentication,
                userName, password);
            return maintenancePlanHandler;
        }

        /// <summary>
        /// Saves only when loading has succeeded, then calls Close and returns false. Whether the
        /// form actually closes is decided in OnClosing through _okPressed.
        /// </summary>
        public override bool Execute()
        {
            if (_loadPLanStatus == EnumProcessStatus.Success)
            {
                // A create-like copy that still carries the source plan's name is refused, and the
                // method returns before Close, so the form stays open.
                if ((ActionType == EnumActionType.CreateLike)
                    && (_iplanForEdit != null)
                    && (_originalPlanName == _iplanForEdit.Name))
                {
                    ConfirmationForm.Show(SystemIcons.Exclamation, Global.GetString(typeof(MaintenancePlanEditForm), "This maintenance plan already exists. Please specify a different maintenance plan name."));

                    _okPressed = false;

                    return false;
                }

                // An unchanged plan needs no save but still counts as confirmed, so the form
                // closes without a prompt.
                if (_iplanForEdit.IsChanged())
                {
                    try
                    {
                        _iplanForEdit.Save();
                        showSuccessMessage();
                        _okPressed = true;
                    }
                    catch (MaintenancePlanException ex)
                    {
                        // After a failed save _okPressed stays false, so the Close that follows
                        // asks before discarding changes.
                        _okPressed = false;

                        ConfirmationForm.Show(SystemIcons.Error, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        _okPressed = false;

                        NotificationManager.Exception(this, ex, true);
                    }
                }
                else
                {
                    _okPressed = true;
                }
            }

            Close();

            return false;
        }

        private void showSuccessMessage()
        {
            string message = Strings.GetLocalizedName("The maintenance plan {0} was successfully saved.", _iplanForEdit.Name);

            ConfirmationForm.Show(message);
        }

        #region Closing

        /// <summary>
        /// A confirmed save, or a load that did not reach Success, allows closing at once. A
        /// missing plan sets Cancel and closes. Otherwise unsaved changes are confirmed with
        /// OK/Cancel, and OK or Yes allows closing.
        /// </summary>
        private bool possibleToClose()
        {
            if (_okPressed)
            {
                return true;
            }

            if (_loadPLanStatus != EnumProcessStatus.Success)
            {
                return true;
            }

            bool close = false;
            if (_iplanForEdit == null)
            {//PL is corrupted so it's not possible to decide whether plan changed or not
                DialogResult = DialogResult.Cancel;
                return true;
            }

            if (_iplanForEdit.IsChanged())
            {
                string message = Global.GetString(typeof(MaintenancePlanEditForm), "Are you sure you want to exit without saving changes?");
                string caption = Global.GetString(typeof(MaintenancePlanEditForm), "Confirm");

                DialogResult dr = ConfirmationForm.Show(ConfirmationButtons.OKCancel, caption, message);
                if (dr == DialogResult.OK || dr == DialogResult.Yes)
                {
                    close = true;
                }
            }
            else
            {
                close = true;
            }

            return close;
        }

        /// <summary>
        /// When closing is allowed, the timer stops so no further ticks run. After a confirmed
        /// save, the plan list cache is invalidated, and for alter the edited plan's own cache as
        /// well. _okPressed is reset even if invalidation throws.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = (!possibleToClose());

            if (!e.Cancel)
            {
                if ((_formTimer != null) && _formTimer.Enabled)
                {
                    _formTimer.Stop();
                }

                if (_okPressed)
                {
                    try
                    {
                        // A parser typed MAINTPLAN gives the Trl path of the plan list on this
                        // connection.
                        TrlParser parser = new Toad.Trl.TrlParser(Trl.Connection.SchemaTrl);
                        parser.Type = "MAINTPLAN";

                        // Update Trl for this plan
                        Quest.Toad.SqlServer.Trl.MaintenancePlans.MaintPlanListTrl tt = new Quest.Toad.SqlServer.Trl.MaintenancePlans.MaintPlanListTrl(parser.Trl, Trl.Connection);
                        tt.InvalidateCache();

                        if (_actionType == EnumActionType.Alter)
                        {
                            // Update Trl for this plan
                            MaintPlanTrl trl = new MaintPlanTrl(Trl.Location, Trl.Connection);
                            trl.InvalidateCache();
                        }
                    }
                    finally
                    {
                        _okPressed = false;
                    }
                }
            }

            base.OnClosing(e);
        }

        #endregion Closing
    }
}
