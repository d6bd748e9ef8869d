/*
 * Edits a SQL Server Agent alert by building AlertProperties from the object handle in Initialize
 * and binding them to two property grids and the jobs-and-operators control. The name box writes
 * back into the properties. GetScript checks the name before turning the properties into a script
 * tagged for a create or modify notification. A job name given through CurrentJob is pushed to the
 * response page once both the properties and that control are ready. While open, the form
 * subscribes to object notifications and forwards job and operator creates and drops to the
 * response page, unsubscribing on dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    /// <summary>
    /// Create or alter editor for a SQL Server Agent alert: its name, type and condition, the job
    /// it runs and the operators it notifies, and its notification options.
    /// </summary>
    public sealed class AlertEditForm : SqlServerDoeForm, IDBObjectEventSink
    {
        #region Designer
        private System.ComponentModel.IContainer components;
        private DoePageControl _doePageControlGeneral;
        private DevExpress.XtraEditors.PanelControl _panelName;
        private DevExpress.XtraEditors.LabelControl _labelName;
        private DevExpress.XtraEditors.TextEdit _textEditName;
        private BasePropertyGrid _basePropertyGridGeneral;
        private DoePageControl _doePageControlResponse;
        private JobsAndOperatorsControl _jobsAndOperatorsControl;
        private DoePageControl _doePageControlOptions;
        private BasePropertyGrid _basePropertyGridOptions;
        private ErrorProvider errorProvider;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Pairs with the AddSubscriber call at the end of Initialize.
                NotificationManager.RemoveSubscriber(this);
                if (components != null)
                    components.Dispose();
            }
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
            this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this._panelName = new DevExpress.XtraEditors.PanelControl();
            this._labelName = new DevExpress.XtraEditors.LabelControl();
            this._textEditName = new DevExpress.XtraEditors.TextEdit();
            this._basePropertyGridGeneral = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._doePageControlResponse = new Quest.Toad.Doe.Base.DoePageControl();
            this._jobsAndOperatorsControl = new Quest.Toad.SqlServer.Doe.Alerts.JobsAndOperatorsControl();
            this._doePageControlOptions = new Quest.Toad.Doe.Base.DoePageControl();
            this._basePropertyGridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            globalImageListManager.SetGlobalImages(this.toolTip, null);
            this._doePageControlGeneral.SuspendLayout();
            this._doePageControlResponse.SuspendLayout();
            this._doePageControlOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // _doePageControlGeneral
            // 
            this._doePageControlGeneral.Controls.Add(this._basePropertyGridGeneral);
            this._doePageControlGeneral.Controls.Add(this._panelName);
            this._doePageControlGeneral.Description = null;
            this._doePageControlGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "1");
            this._doePageControlGeneral.ImageIndex = 44;
            this._doePageControlGeneral.Name = "_doePageControlGeneral";
            this._doePageControlGeneral.ShowLabel = false;
            this._doePageControlGeneral.ShowPage = true;
            this._doePageControlGeneral.Text = Global.GetString(typeof(AlertEditForm), "General");
            // 
            // _panelName
            // 
            this._panelName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelName.Controls.Add(this._textEditName);
            this._panelName.Controls.Add(this._labelName);
            this._panelName.Dock = System.Windows.Forms.DockStyle.Top;
            this._panelName.Name = "_panelName";
            this._panelName.Size = new System.Drawing.Size(500, 30);
            // 
            // _labelName
            // 
            this._labelName.Location = new System.Drawing.Point(4, 8);
            this._labelName.Name = "_labelName";
            this._labelName.Size = new System.Drawing.Size(60, 13);
            this._labelName.Text = Global.GetString(typeof(AlertEditForm), "&Name:");
            // 
            // _textEditName
            // 
            this._textEditName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._textEditName.Location = new System.Drawing.Point(70, 5);
            this._textEditName.Name = "_textEditName";
            this._textEditName.Size = new System.Drawing.Size(426, 20);
            this._textEditName.TabIndex = 0;
            this._textEditName.EditValueChanged += new System.EventHandler(this.OnAlertNameChanged);
            // 
            // _basePropertyGridGeneral
            // 
            this._basePropertyGridGeneral.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGridGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this._basePropertyGridGeneral.HelpVisible = true;
            this._basePropertyGridGeneral.Name = "_basePropertyGridGeneral";
            this._basePropertyGridGeneral.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGridGeneral.TabIndex = 1;
            this._basePropertyGridGeneral.ToolbarVisible = false;
            // 
            // _doePageControlResponse
            // 
            this._doePageControlResponse.Controls.Add(this._jobsAndOperatorsControl);
            this._doePageControlResponse.Description = null;
            this._doePageControlResponse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this._doePageControlResponse, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlResponse, "1");
            this._doePageControlResponse.ImageIndex = 44;
            this._doePageControlResponse.Name = "_doePageControlResponse";
            this._doePageControlResponse.ShowLabel = false;
            this._doePageControlResponse.ShowPage = true;
            this._doePageControlResponse.Text = Global.GetString(typeof(AlertEditForm), "Response");
            // 
            // _jobsAndOperatorsControl
            // 
            this._jobsAndOperatorsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._jobsAndOperatorsControl.Name = "_jobsAndOperatorsControl";
            this._jobsAndOperatorsControl.TabStop = false;
            // 
            // _doePageControlOptions
            // 
            this._doePageControlOptions.Controls.Add(this._basePropertyGridOptions);
            this._doePageControlOptions.Description = null;
            this._doePageControlOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this._doePageControlOptions, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlOptions, "1");
            this._doePageControlOptions.ImageIndex = 44;
            this._doePageControlOptions.Name = "_doePageControlOptions";
            this._doePageControlOptions.ShowLabel = false;
            this._doePageControlOptions.ShowPage = true;
            this._doePageControlOptions.Text = Global.GetString(typeof(AlertEditForm), "Options");
            // 
            // _basePropertyGridOptions
            // 
            this._basePropertyGridOptions.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGridOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this._basePropertyGridOptions.HelpVisible = true;
            this._basePropertyGridOptions.Name = "_basePropertyGridOptions";
            this._basePropertyGridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGridOptions.ToolbarVisible = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // AlertEditForm
            // 
            this.Controls.Add(this._doePageControlOptions);
            this.Controls.Add(this._doePageControlResponse);
            this.Controls.Add(this._doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "1");
            this.Name = "AlertEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
                this._doePageControlGeneral,
                this._doePageControlResponse,
                this._doePageControlOptions});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
            this.Controls.SetChildIndex(this._doePageControlResponse, 0);
            this.Controls.SetChildIndex(this._doePageControlOptions, 0);
            this._doePageControlGeneral.ResumeLayout(false);
            this._doePageControlResponse.ResumeLayout(false);
            this._doePageControlOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Null until Initialize runs with an object handle; until then the members below return
        /// defaults or do nothing.
        /// </summary>
        private AlertProperties _alertProperties;
        /// <summary>
        /// Job the alert is being bound to, when the editor is opened from a job.
        /// </summary>
        private string _currentJob;
        #endregion

        #region Constructors
        public AlertEditForm()
        {
            InitializeComponent();

        }
        #endregion

        #region Public members

        /// <summary>
        /// The alert being edited.
        /// </summary>
        [Browsable(false)]
        public AlertProperties CurrentAlertProperties
        {
            get { return _alertProperties; }
        }

        [Browsable(false)]
        public bool AlertEnabled
        {
            // False before Initialize as well as for a disabled alert.
            get { return _alertProperties != null && _alertProperties.Enabled; }
        }

        [Browsable(false)]
        public EnumAlertType AlertType
        {
            // Before Initialize this reports SqlServerEvent as a default.
            get { return _alertProperties != null ? _alertProperties.AlertType : EnumAlertType.SqlServerEvent; }
        }

        /// <summary>
        /// Name of the job the alert runs, when the editor is opened from that job; the job is
        /// then chosen and fixed on the response page.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CurrentJob
        {
            get { return _currentJob; }
            set
            {
                _currentJob = value;
                // Applied at once if the editor is ready. Otherwise ApplyCurrentJob does nothing
                // now and Initialize applies the stored name later, so the property can be set
                // before or after initialization.
                ApplyCurrentJob();
            }
        }

        #endregion

        #region Initializing

        protected override bool HandleType(ITrl trl)
        {
            // Only alert and alert-list handles on this editor's own connection are accepted.
            return trl.Connection == Connection && (trl is AlertTrl || trl is AlertListTrl);
        }

        protected override Type TrlType
        {
            get { return typeof(AlertTrl); }
        }

        /// <summary>
        /// The alert properties call an alter Edit.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (Trl == null)
                return;

            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Alert);
            // Only the properties instance gets Edit; ActionType itself stays Alter, which
            // GetScript uses to pick the Modify notification.
            EnumActionType actionType = (ActionType == EnumActionType.Alter) ? EnumActionType.Edit : ActionType;
            _alertProperties = AlertProperties.CreateInstance(Trl, actionType);
            // For a new alert the object name is not set here; OnAlertNameChanged sets it as the
            // user types.
            if (ActionType != EnumActionType.Create)
                this.DatabaseObject = _alertProperties.AlertName;

            // Setting the text raises OnAlertNameChanged, which now finds the properties and
            // writes the same name back.
            _textEditName.Text = _alertProperties.AlertName;
            _alertProperties.IsAttachedToPropGrid = true;
            _basePropertyGridGeneral.SelectedObject = _alertProperties;
            // The Options page edits the IncludeOptions object, not the alert properties
            // themselves.
            _basePropertyGridOptions.SelectedObject = _alertProperties.IncludeOptions;
            _alertProperties.ActivatePropertiesEditingChecker();
            _jobsAndOperatorsControl.ActivateControl(_alertProperties);
            // Must follow ActivateControl, because ApplyCurrentJob returns early while the control
            // is not activated.
            ApplyCurrentJob();

            // Subscribing comes after the response page is activated, so forwarded notifications
            // reach an activated control.
            NotificationManager.AddSubscriber(this);
        }

        private void ApplyCurrentJob()
        {
            // Nothing is done until the properties exist, a job name is set and the response
            // control is activated.
            if (_alertProperties == null || string.IsNullOrEmpty(_currentJob) || !_jobsAndOperatorsControl.IsActivated)
                return;
            // The job is selected and the jobs option turned on only when its name is a key of
            // JobsList. The name is handed to the control either way.
            if (_alertProperties.JobsList.ContainsKey(_currentJob))
            {
                _alertProperties.IsJobsChecked = true;
                _alertProperties.CurrentJob = _alertProperties.JobsList[_currentJob];
            }
            _jobsAndOperatorsControl.CurrentJobName = _currentJob;
        }

        private void OnAlertNameChanged(object sender, EventArgs e)
        {
            // Ignored while there are no properties, that is, before Initialize.
            if (_alertProperties == null)
                return;
            _alertProperties.AlertName = _textEditName.Text;
            this.DatabaseObject = _alertProperties.AlertName;
        }

        #endregion

        #region Script

        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();
            // The script is built only when the check passes; otherwise the returned ScriptInfo
            // carries just the errors. The handle is looked up by the name now held in the
            // properties.
            if (CheckForErrors(scriptInfo))
            {
                AlertTrl alertTrl = AlertTrl.GetAlertTrl(Connection, _alertProperties.AlertName);
                NotificationInfo notificationInfo = new NotificationInfo(
                    ActionType == EnumActionType.Alter ? ObjectActivity.Modify : ObjectActivity.Create, alertTrl);
                notificationInfo.Append(_alertProperties.GetScript());
                scriptInfo.NotificationInfo.Add(notificationInfo);
            }
            return scriptInfo;
        }

        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Old error marks are cleared first, so a corrected name loses its mark on the next
            // check.
            errorProvider.Clear();
            // Without properties there is nothing to script: false is returned with no error
            // added, so GetScript yields an empty ScriptInfo.
            if (_alertProperties == null)
                return false;
            if (DoeUtils.IsBlankOrEmptyString(_alertProperties.AlertName))
            {
                // The error points at the General page and the name box, and the same description
                // is shown beside the box.
                ScriptError error = new ScriptError(
                    Global.GetString(typeof(AlertEditForm), "Missing Name"),
                    Global.GetString(typeof(AlertEditForm), "You must specify an alert name"),
                    _doePageControlGeneral, _textEditName);
                scriptInfo.Errors.Add(error);
                errorProvider.SetError(_textEditName, error.Description);
            }
            // Valid only when no error was collected.
            return scriptInfo.Errors.Count <= 0;
        }

        #endregion

        #region IDBObjectEventSink Members

        /// <summary>
        /// Jobs and operators created or dropped from the response page are passed on to it.
        /// </summary>
        private void ForwardNotification(EnumActionType actionType, DBObjectEventArgs args)
        {
            // Events from other connections, or without a handle, are ignored.
            if (args.Connection != Connection || args.Trl == null)
                return;
            string type = args.Trl.Parser.Type;
            // The flag tells the control a job (true) from an operator (false); for an operator
            // only the parser's Schema is passed.
            if (type == "JOB")
                _jobsAndOperatorsControl.HandleNotification(actionType, true, args.Trl.Parser.DatabaseObject, args.Trl.Parser.Schema);
            else if (type == "OPERATOR")
                _jobsAndOperatorsControl.HandleNotification(actionType, false, args.Trl.Parser.Schema, null);
        }

        public void DBObjectDropNotification(object sender, DBObjectEventArgs args)
        {
            // Notifications may arrive off the UI thread; BeginInvoke queues ForwardNotification
            // on the form's thread and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<EnumActionType, DBObjectEventArgs>(ForwardNotification), EnumActionType.Drop, args);
                return;
            }
            ForwardNotification(EnumActionType.Drop, args);
        }

        public void DBObjectCreateNotification(object sender, DBObjectEventArgs args)
        {
            // Same marshalling as for drops, carrying the Create action.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<EnumActionType, DBObjectEventArgs>(ForwardNotification), EnumActionType.Create, args);
                return;
            }
            ForwardNotification(EnumActionType.Create, args);
        }

        /// <summary>
        /// Alter notifications are ignored; only creates and drops are forwarded to the response
        /// page.
        /// </summary>
        public void DBObjectAlterNotification(object sender, DBObjectEventArgs args)
        {
        }

        public object[] GetListenPaths()
        {
            return null;
        }

        #endregion
    }
}
