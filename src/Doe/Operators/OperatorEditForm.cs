/*
 * Provides the form for creating, viewing or copying a SQL Server Agent operator. It has a General
 * page for the name and pager schedule, a page of bound alert or job notifications, and a SQL
 * script page. Page setup is lazy: the General page is activated once from Initialize, and the
 * notifications page on its first visit or the first script request. Alerts and jobs are each
 * loaded at most once unless the Refresh button reloads them. Edits live in the controls and are
 * copied into the shared OperatorProperties before each script build; GetScript then validates the
 * name and collects the operator script and every alert's script into notification entries.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using DevExpress.XtraEditors;
using System.Linq;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    /// <summary>
    /// Create New Operators
    /// </summary>
    public sealed class OperatorEditForm : SqlServerDoeForm
    {
        #region Constants
        /// <summary>
        /// These values are matched against PageIndex in OnActivePageChanged_NotInherited. Any
        /// index other than General or BoundNotifications is handled as the script page.
        /// </summary>
        private enum PageIndexID
        {
            General = 0,
            BoundNotifications,
            Script,
        }
        #endregion
        #region Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases the designer's component container, which owns errorProvider, before the base
        /// form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperatorEditForm));
            this._doePageControlGeneral = new DoePageControl();
            this._operatorPropertiesEditControl = new OperatorPropertiesEditorControl();
            this._doePageControlNotifications = new DoePageControl();
            this._operatorNotificationsControl = new OperatorNotificationsControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            globalImageListManager.SetGlobalImages(this.toolTip, null);
            this._doePageControlGeneral.SuspendLayout();
            this._doePageControlNotifications.SuspendLayout();
            this.SuspendLayout();
            // 
            // _doePageControlGeneral
            // 
            this._doePageControlGeneral.Controls.Add(this._operatorPropertiesEditControl);
            this._doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "1");
            this._doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources(this._doePageControlGeneral, "_doePageControlGeneral");
            this._doePageControlGeneral.Name = "_doePageControlGeneral";
            this._doePageControlGeneral.ShowLabel = false;
            this._doePageControlGeneral.ShowPage = true;
            // 
            // _operatorPropertiesEditControl
            // 
            this._operatorPropertiesEditControl.ActiveAlways = true;
            this._operatorPropertiesEditControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._operatorPropertiesEditControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this._operatorPropertiesEditControl, "_operatorPropertiesEditControl");
            this.helpTopicProvider.SetHelpFile(this._operatorPropertiesEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this._operatorPropertiesEditControl, "");
            this._operatorPropertiesEditControl.Name = "_operatorPropertiesEditControl";
            this._operatorPropertiesEditControl.OperatorName = "";
            this._operatorPropertiesEditControl.SaturdayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._operatorPropertiesEditControl.SaturdayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._operatorPropertiesEditControl.SelectedObject = null;
            this._operatorPropertiesEditControl.SundayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._operatorPropertiesEditControl.SundayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._operatorPropertiesEditControl.WeekdayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._operatorPropertiesEditControl.WeekdayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            // 
            // _doePageControlNotifications
            // 
            this._doePageControlNotifications.Controls.Add(this._operatorNotificationsControl);
            this._doePageControlNotifications.Description = null;
            resources.ApplyResources(this._doePageControlNotifications, "_doePageControlNotifications");
            this.helpTopicProvider.SetHelpFile(this._doePageControlNotifications, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlNotifications, "1");
            this._doePageControlNotifications.ImageIndex = 44;
            this._doePageControlNotifications.Name = "_doePageControlNotifications";
            this._doePageControlNotifications.ShowLabel = false;
            this._doePageControlNotifications.ShowPage = true;
            // 
            // _operatorNotificationsControl
            // 
            resources.ApplyResources(this._operatorNotificationsControl, "_operatorNotificationsControl");
            this.helpTopicProvider.SetHelpFile(this._operatorNotificationsControl, "");
            this.helpTopicProvider.SetHelpTopic(this._operatorNotificationsControl, "");
            this._operatorNotificationsControl.Name = "_operatorNotificationsControl";
            this._operatorNotificationsControl.TabStop = false;
            //
            // errorProvider
            //
            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._doePageControlNotifications);
            this.Controls.Add(this._doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "1");
            this.Name = "OperatorEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] { this._doePageControlGeneral,
                                                                           this._doePageControlNotifications
                                                                         });
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
            this.Controls.SetChildIndex(this._doePageControlNotifications, 0);
            this._doePageControlGeneral.ResumeLayout(false);
            this._doePageControlNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
        #region Fields
        private DoePageControl _doePageControlGeneral;
        private OperatorPropertiesEditorControl _operatorPropertiesEditControl;
        private DoePageControl _doePageControlNotifications;
        private Quest.Toad.SqlServer.Doe.Operators.OperatorNotificationsControl _operatorNotificationsControl;
        private ErrorProvider errorProvider;

        /// <summary>
        /// Created once per form in ActivatePageGeneral; every later method assumes it is set.
        /// </summary>
        private OperatorProperties _operatorProperties;
        //store original operator name in case of "Create Like"/"View"
        private string _sSourceOperatorName;

        /// <summary>
        /// Guard flags that make each page's setup and each list load run only once per form.
        /// </summary>
        private bool _bPageActivatedGeneral = false;
        private bool _bPageActivatedNotifications = false;

        private bool _bAlertsLoaded = false, _bAJobsLoaded = false;
        #endregion
        #region Initializing Control
        protected override void Initialize()
        {
            base.Initialize();
            // Without a Trl there is nothing to load, so no page is activated.
            if (Trl == null)
                return;
            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.ONLY_SQL_AGENT_OPERATOR);
            ActivatePageGeneral();
        }
        #endregion
        #region Constructors
        public OperatorEditForm()
        {
            InitializeComponent();

            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
        }
        #endregion
        #region Script Operation
        public override ScriptInfo GetScript()
        {
            // Pulls the latest control values into _operatorProperties first, so validation and
            // the script reflect the current edits.
            PrepareScriptData();
            ScriptInfo ret = new ScriptInfo();
            // When validation fails, ret carries only the errors and no notifications.
            if (CheckForErrors(ret))
            {
                //operator insertion script
                string insertScript = _operatorProperties.GetScript(null);
                // The operator script is appended to every notification created for the operator's
                // own changes.
                NotificationInfoCollection ntfCollection = _operatorProperties.CreateNotifications();
                foreach (NotificationInfo notificationInfo in ntfCollection)
                    notificationInfo.Append(insertScript);
                if (_operatorNotificationsControl.Alerts != null)
                {
                    foreach (AlertUseOperatorProperties alert in _operatorNotificationsControl.Alerts)
                    {
                        // Each alert's script is generated for the operator's current name. That
                        // name may differ from _sSourceOperatorName after a rename or in Create
                        // Like.
                        insertScript = alert.GetScript(_operatorProperties.OperatorName, null);
                        NotificationInfoCollection ntfAlerts = alert.CreateNotifications(this.Trl.Connection);
                        foreach (NotificationInfo notificationInfo in ntfAlerts)
                        {
                            notificationInfo.Append(insertScript);
                            ntfCollection.Add(notificationInfo);
                        }
                    }
                }

                //assignment of alerts addded
                ret.NotificationInfo.AddRange(ntfCollection);
            }
            return ret;
        }

        protected override void NotifySuccess()
        {
            // A single alert with pending notifications is enough to invalidate the cached alert
            // data for the connection, so the loop stops at the first one.
            if (_operatorNotificationsControl.Alerts != null)
            {
                NotificationInfoCollection notifications = null;
                foreach (AlertUseOperatorProperties alert in _operatorNotificationsControl.Alerts)
                {
                    notifications = alert.CreateNotifications(this.Trl.Connection);
                    if (notifications.Count > 0)
                    {
                        //just to refresh those changed
                        AlertUseOperatorProperties.InvalidateOwnTrls(this.Trl.Connection);
                        break;
                    }
                }
            }
            base.NotifySuccess();
        }
        #endregion
        #region Page Activating
        private void ActivatePageGeneral()
        {
            if (this._bPageActivatedGeneral)
                return;

            ITrlParser parser = this.Trl.Parser;
            // For an existing operator, the form's DatabaseObject comes from the parser. For
            // Create it stays unset until a name is typed.
            if (this.ActionType != EnumActionType.Create)
                this.DatabaseObject = parser.DatabaseObject;
            _operatorPropertiesEditControl.Activate(this.Trl,this.ActionType);
            _operatorProperties = new OperatorProperties(this.Trl, this.ActionType);
            // Captured before any edits, so alert and job loads keep targeting the operator the
            // form was opened on even after the name field changes.
            _sSourceOperatorName = _operatorProperties.OperatorName;
            //data binding
            _operatorPropertiesEditControl.SelectedObject = _operatorProperties;

            // The flag is set before the page-change handler is wired, so that handler's later
            // calls into this method return at once.
            this._bPageActivatedGeneral = true;
            _operatorPropertiesEditControl.TextAnyDataChanged += OnOperatorNamel_TextAnyDataChanged;
            //This is for tricking the component
            _operatorPropertiesEditControl.LoadPageActivationSchedule(_operatorProperties);
            RefreshUIData();
            // Subscribed only here, so page switching is tracked only after the General page has
            // been activated.
            ActivePageChanged += OnActivePageChanged_NotInherited;
        }

        private void ActivatePageNotifications()
        {
            if (!this._bPageActivatedNotifications)
            {
                _operatorNotificationsControl.ShowJobsOrAlertsChanged += OnShowJobsOrAlertsChanged;
                // Invoked once right away so the list currently selected in the control is loaded
                // on first activation.
                OnShowJobsOrAlertsChanged(null, null);
                this._bPageActivatedNotifications = true;
            }
        }

        private void OnShowJobsOrAlertsChanged(object sender, EventArgs e)
        {
            radioJobAlertChanged();
        }

        private void PrepareScriptData()
        {
            RefreshOperatorProperties();
            ActivatePageNotifications();
            // Create Like carries the source operator's alerts into the script even if the user
            // never opened the alert list.
            if (ActionType == EnumActionType.CreateLike)
            {
                //this loads alerts full base
                LoadAlerts(_sSourceOperatorName);
            }
        }

        private void radioJobAlertChanged()
        {
            // Only the list the control currently displays is loaded. The control is reactivated
            // with both lists only when that load actually ran.
            bool needRefresh = _operatorNotificationsControl.ShowJobsNotAlerts ? LoadJobs(_sSourceOperatorName) : LoadAlerts(_sSourceOperatorName);
            if (needRefresh)
            {
                _operatorNotificationsControl.ActivateControl(ActionType, _operatorProperties.Alerts, _operatorProperties.Jobs);
            }
        }

        /// <summary>
        /// For the first time, to avoid reloading
        /// </summary>
        /// <returns></returns>
        private bool LoadAlerts(string sOperatorName)
        {
            bool needRefresh = false;
            // Second and later calls return false and leave the loaded alerts as they are.
            if (!this._bAlertsLoaded)
            {
                _operatorProperties.LoadAlerts(sOperatorName);
                this._bAlertsLoaded = needRefresh = true;
            }
            return needRefresh;
        }

        /// <summary>
        /// For the first time, to avoid reloading
        /// </summary>
        /// <returns></returns>
        private bool LoadJobs(string sOperatorName)
        {
            bool needRefresh = false;
            if (!this._bAJobsLoaded)
            {
                // Jobs are queried only for an existing operator; for Create the flag is still set so the
                // control is reactivated once without a load.
                if (this.ActionType != EnumActionType.Create)
                {
                    _operatorProperties.LoadJobs(sOperatorName);
                }
                this._bAJobsLoaded = needRefresh = true;
            }
            return needRefresh;
        }

        /// <summary>
        /// Bound for event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            // Only the page being shown keeps its control enabled.
            switch (PageIndex)
            {
                case (int)PageIndexID.General:
                    if (!_doePageControlGeneral.Enabled)
                        _doePageControlGeneral.Enabled = true;
                    ActivatePageGeneral();

                    if (_doePageControlNotifications.Enabled)
                        _doePageControlNotifications.Enabled = false;
                    break;

                case (int)PageIndexID.BoundNotifications:
                    if (!_doePageControlNotifications.Enabled)
                        _doePageControlNotifications.Enabled = true;
                    // Control values are copied into _operatorProperties before the notifications
                    // page uses them.
                    RefreshOperatorProperties();
                    ActivatePageNotifications();

                    if (_doePageControlGeneral.Enabled)
                        _doePageControlGeneral.Enabled = false;
                    break;

                default:
                    if (_doePageControlNotifications.Enabled)
                        _doePageControlNotifications.Enabled = false;
                    if (_doePageControlGeneral.Enabled)
                        _doePageControlGeneral.Enabled = false;

                    // Entering the script page rebuilds the data the script is generated from.
                    PrepareScriptData();
                    break;
            }
        }

        private void RefreshUIData()
        {
            // Copies _operatorProperties into the controls; RefreshOperatorProperties copies in
            // the other direction.
            _operatorPropertiesEditControl.OperatorName = _operatorProperties.OperatorName;

            _operatorPropertiesEditControl.ActiveAlways = _operatorProperties.ActiveAlways;

            _operatorPropertiesEditControl.WeekdayStartTime = _operatorProperties.WeekdayPagerStartTime;
            _operatorPropertiesEditControl.WeekdayEndTime = _operatorProperties.WeekdayPagerEndTime;

            _operatorPropertiesEditControl.SaturdayStartTime = _operatorProperties.SaturdayPagerStartTime;
            _operatorPropertiesEditControl.SaturdayEndTime = _operatorProperties.SaturdayPagerEndTime;

            _operatorPropertiesEditControl.SundayStartTime = _operatorProperties.SundayPagerStartTime;
            _operatorPropertiesEditControl.SundayEndTime = _operatorProperties.SundayPagerEndTime;
        }
        #endregion
        #region Refresh Job Data
        private void RefreshOperatorProperties()
        {
            _operatorProperties.OperatorName = _operatorPropertiesEditControl.OperatorName;
            _operatorProperties.ActiveAlways = _operatorPropertiesEditControl.ActiveAlways;

            _operatorProperties.WeekdayPagerStartTime = _operatorPropertiesEditControl.WeekdayStartTime;
            _operatorProperties.WeekdayPagerEndTime = _operatorPropertiesEditControl.WeekdayEndTime;

            _operatorProperties.SaturdayPagerStartTime = _operatorPropertiesEditControl.SaturdayStartTime;
            _operatorProperties.SaturdayPagerEndTime = _operatorPropertiesEditControl.SaturdayEndTime;

            _operatorProperties.SundayPagerStartTime = _operatorPropertiesEditControl.SundayStartTime;
            _operatorProperties.SundayPagerEndTime = _operatorPropertiesEditControl.SundayEndTime;
            // Pager days are read from the control's GetDay, and RefreshUIData has no matching
            // assignment.
            _operatorProperties.PagerDays = _operatorPropertiesEditControl.GetDay;
        }
        #endregion
        #region Errors
        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Old error marks are cleared so only the problems found in this pass are shown.
            errorProvider.Clear();
            if (DoeUtils.IsBlankOrEmptyString(_operatorProperties.OperatorName))
            {
                string description = Global.GetString(typeof(OperatorEditForm), "Missing Name"),
                        details = Global.GetString(typeof(OperatorEditForm), "You must specify an operator name");
                ScriptError error = new ScriptError(description, details, _doePageControlGeneral, _operatorPropertiesEditControl.MissingNameExceptionPlace);
                scriptInfo.Errors.Add(error);
                errorProvider.SetError(_operatorPropertiesEditControl.MissingNameExceptionPlace, error.Description);
            }
            // Checked independently of the blank-name test, so both errors can be reported. The
            // second SetError replaces the first message on the same control.
            if (!_operatorProperties.IsOperatorNameCorrect)
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(OperatorEditForm), "Invalid Name"), Global.GetString(typeof(OperatorEditForm), "This operator already exists. Please specify a different operator name."), _doePageControlGeneral, _operatorPropertiesEditControl.MissingNameExceptionPlace);
                scriptInfo.Errors.Add(error);
                errorProvider.SetError(_operatorPropertiesEditControl.MissingNameExceptionPlace, error.Description);
            }
            // True means no errors were recorded and the script may be built.
            return scriptInfo.Errors.Count <= 0;
        }
        #endregion
        #region Events Handlers
        private void OnOperatorNamel_TextAnyDataChanged(object sender, EventArgs e)
        {
            // Keeps the form's DatabaseObject and the operator name in _operatorProperties in step
            // with every edit of the name field.
            this.DatabaseObject = _operatorProperties.OperatorName = _operatorPropertiesEditControl.OperatorName;
        }
        #endregion
        protected override void RefreshButtonExecute()
        {            
            base.RefreshButtonExecute();

            //refresh cache data
            OperatorJobsListTrl.GetOperatorJobsListTrl(this.Connection).InvalidateCache();
            OperatorAlertsListTrl.GetOperatorAlertsListTrl(this.Connection).InvalidateCache();

            // Reloads both lists for the original operator regardless of the once-only load flags,
            // then reactivates the notifications control with them.
            _operatorProperties.LoadAlerts(_sSourceOperatorName);
            _operatorProperties.LoadJobs(_sSourceOperatorName);
            _operatorNotificationsControl.ActivateControl(this.ActionType, _operatorProperties.Alerts, _operatorProperties.Jobs);
        }

        protected override Type TrlType
        {
            get { return typeof(OperatorTrl); }
        }

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            // Returns an OperatorPropertiesTrl built for the given location and connection to the
            // base form.
            return new OperatorPropertiesTrl(propertiesTrlLocation, connection);
        }
    }
}
