/*
 * Binds an alert to an optional SQL Server job and shows an editable grid of operators with their
 * email, pager and net send flags. Nearly every member reads the AlertProperties passed to
 * ActivateControl, so that call must come first; only RefreshGridDataSource and the
 * create-notification path check for its absence. The job checkbox governs the job combo and
 * buttons, and both the checkbox and combo handlers keep AlertProperties.CurrentJob matched to the
 * selection. The New and View buttons open modal edit forms while this control is subscribed to
 * NotificationManager, and HandleNotification applies create and drop events for jobs and
 * operators to the shared lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    /// <summary>
    /// Reads and writes job and operator choices in the shared AlertProperties rather than keeping
    /// its own copy.
    /// </summary>
    public sealed class JobsAndOperatorsControl : BaseControl
    {
        /// <summary>
        /// Stays null until ActivateControl runs.
        /// </summary>
        private AlertProperties _alertProperties;
        /// <summary>
        /// Off-screen view that holds the operator column layout; SynchronizeData copies it onto
        /// the grid's real main view. It is not in components, so it is disposed by hand when
        /// rebuilt and in Dispose.
        /// </summary>
        private GridView _patternView;
        private bool _isActivated;
        /// <summary>
        /// Kept after its dialog is disposed; HandleCreateNotification uses whether it is non-null
        /// to pick how the job controls are refreshed.
        /// </summary>
        private JobEditForm _jobEditForm = null;
        private OperatorEditForm _operatorEditForm = null;

        public JobsAndOperatorsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the properties and then fills the job combo and the operator grid, which both
        /// read them.
        /// </summary>
        public void ActivateControl(AlertProperties alertProperties)
        {
            _isActivated = true;
            _alertProperties = alertProperties;
            InitializeJobsControls();
            InitializeOperatorsControls();
        }

        public bool IsActivated
        {
            get { return _isActivated; }
        }

        /// <summary>
        /// Setting the name also disables the combo and both job buttons, so View stays off even
        /// when the name is not empty.
        /// </summary>
        public string CurrentJobName
        {
            get { return cmbJobsList.Text; }
            set
            {
                cmbJobsList.Text = value;
                SetJobsComboAndButtonsState(false, cmbJobsList.Text.Length > 0);
            }
        }

        #region Private Methods

        #region Initialize Controls

        /// <summary>
        /// Preselects the alert's current job and ticks the checkbox, or else picks the first job.
        /// SelectedItem is set before Checked so that OnJobsChkBoxChanged, wired in
        /// InitializeComponent, sees the chosen job.
        /// </summary>
        private void InitializeJobsControls()
        {
            cmbJobsList.Properties.Items.AddRange(_alertProperties.JobsList.Keys);
            if (_alertProperties.CurrentJob != null)
            {
                cmbJobsList.SelectedItem = _alertProperties.CurrentJob.DatabaseObject;
                chkBoxEnableJob.Checked = true;
            }
            else if (_alertProperties.JobsList.Count > 0)
            {
                cmbJobsList.SelectedIndex = 0;
            }

            // Hooked only after the first selection, so picking item 0 with no current job does
            // not go through OnJobSelectedIndexChanged and CurrentJob stays null.
            cmbJobsList.SelectedIndexChanged += new EventHandler(OnJobSelectedIndexChanged);

            SetJobsComboAndButtonsState(chkBoxEnableJob.Checked, (cmbJobsList.Text.Length > 0));
        }

        /// <summary>
        /// View needs both flags. For example, enable true with empty combo text gives New on and
        /// View off, and enable false turns all three controls off.
        /// </summary>
        private void SetJobsComboAndButtonsState(bool enable, bool isJobNameSet)
        {
            cmbJobsList.Enabled = enable;
            btnNewJob.Enabled = enable;
            btnViewJob.Enabled = (enable) ? isJobNameSet : false;
        }

        /// <summary>
        /// View is on only when enabled and at least one operator is listed.
        /// </summary>
        private void SetOperatorsControlsState(bool enable)
        {
            btnViewOper.Enabled = (enable && _alertProperties.OperatorsList.Count > 0);
        }

        /// <summary>
        /// Rebuilds the layout view each time, disposing the old one first. The name column is
        /// read-only and sorted ascending, while the three flag columns can be edited.
        /// </summary>
        private void InitializeOperatorsControls()
        {
            if (_patternView != null)
            {
                _patternView.Dispose();
            }
            _patternView = new GridView();

            GridView customizeView = this.gridOperators.GridControl.MainView as GridView;

            // Four blank columns are added first and then set up by index 0 to 3, which also gives
            // their visible order.
            _patternView.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });

            GridColumn gc = _patternView.Columns[0];
            gc.FieldName = "OperatorName";
            gc.Caption = Global.GetString(typeof(JobsAndOperatorsControl), "Name");
            gc.VisibleIndex = 0;
            SetColumnOptions(gc, true);
            _patternView.SortInfo.ClearAndAddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(gc, DevExpress.Data.ColumnSortOrder.Ascending) });

            gc = _patternView.Columns[1];
            gc.FieldName = "Email";
            gc.Caption = Global.GetString(typeof(JobsAndOperatorsControl), "Email");
            gc.VisibleIndex = 1;
            SetColumnOptions(gc, false);

            gc = _patternView.Columns[2];
            gc.FieldName = "Pager";
            gc.Caption = Global.GetString(typeof(JobsAndOperatorsControl), "Pager");
            gc.VisibleIndex = 2;
            SetColumnOptions(gc, false);

            gc = _patternView.Columns[3];
            gc.FieldName = "Netsend";
            gc.Caption = Global.GetString(typeof(JobsAndOperatorsControl), "Net Send");
            gc.VisibleIndex = 3;
            SetColumnOptions(gc, false);

            // The data source is bound before the layout is copied, so the synchronized view
            // applies to the operator list.
            this.gridOperators.DataSource = _alertProperties.OperatorsList;
            customizeView.SynchronizeData(_patternView);

            SetOperatorsControlsState(_alertProperties.OperatorsList.Count > 0);
        }

        /// <summary>
        /// ReadOnly and AllowEdit are always set opposite. Filtering, grouping and merging are
        /// turned off and sorting is turned on for every column passed in.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
        }

        /// <summary>
        /// Sets the look and behaviour of the grid's main view: menus off, single selection,
        /// editing on, and column moving and sorting off at view level.
        /// </summary>
        private void SetGridVisualSettings()
        {
            GridView customizeView = this.gridOperators.GridControl.MainView as GridView;

            this.gridOperators.AllowGroup = SettingOverride.True;
            this.gridOperators.AllowCardView = false;
            this.gridOperators.AllowFooter = SettingOverride.True;
            this.gridOperators.ShowNavigatorPanel = SettingOverride.True;

            customizeView.OptionsMenu.EnableColumnMenu = false;
            customizeView.OptionsMenu.EnableFooterMenu = false;
            customizeView.OptionsMenu.EnableGroupPanelMenu = false;
            customizeView.OptionsBehavior.AutoSelectAllInEditor = true;
            customizeView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            customizeView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            customizeView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            customizeView.OptionsView.ShowIndicator = false;
            customizeView.OptionsCustomization.AllowFilter = false;
            customizeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            customizeView.OptionsSelection.MultiSelect = false;
            customizeView.OptionsNavigation.UseTabKey = true;

            customizeView.OptionsCustomization.AllowColumnMoving = false;
            customizeView.OptionsCustomization.AllowColumnResizing = true;
            customizeView.OptionsCustomization.AllowSort = false;
            customizeView.OptionsBehavior.Editable = true;
        }

        #endregion // Initialize Controls
        #region Show DB Object Dialogs

        /// <summary>
        /// Opens in Create mode on the operator list TRL of the current connection. The form is
        /// also stored in the field that HandleOperatorBtnClick disposes.
        /// </summary>
        private OperatorEditForm CreateOperatorEditForm()
        {
            _operatorEditForm = new OperatorEditForm();
            _operatorEditForm.Connection = _alertProperties.CurrentConnection;
            _operatorEditForm.SetIcon(EnumActionType.Create, 125);
            _operatorEditForm.ActionType = EnumActionType.Create;
            _operatorEditForm.SetTrl(OperatorListTrl.GetOperatorListTrl(_alertProperties.CurrentConnection));
            return _operatorEditForm;
        }

        /// <summary>
        /// Opens in Alter mode on the TRL of the named operator.
        /// </summary>
        private OperatorEditForm CreateOperatorEditForm(string operName)
        {
            _operatorEditForm = new OperatorEditForm();
            _operatorEditForm.Connection = _alertProperties.CurrentConnection;
            _operatorEditForm.SetIcon(EnumActionType.Alter, 125);
            _operatorEditForm.ActionType = EnumActionType.Alter;
            _operatorEditForm.SetTrl(OperatorTrl.GetOperatorTrl(_alertProperties.CurrentConnection, operName));
            return _operatorEditForm;
        }

        /// <summary>
        /// Same pattern as the operator forms, using the job list TRL for a new job.
        /// </summary>
        private JobEditForm CreateJobEditForm()
        {
            _jobEditForm = new JobEditForm();
            _jobEditForm.Connection = _alertProperties.CurrentConnection;
            _jobEditForm.SetIcon(EnumActionType.Create, 90);
            _jobEditForm.ActionType = EnumActionType.Create;
            _jobEditForm.SetTrl(JobListTrl.GetJobListTrl(_alertProperties.CurrentConnection));
            return _jobEditForm;
        }

        /// <summary>
        /// Alter mode needs both the job name and its ID to locate the job's TRL.
        /// </summary>
        private JobEditForm CreateJobEditForm(string jobName, string jobID)
        {
            _jobEditForm = new JobEditForm();
            _jobEditForm.Connection = _alertProperties.CurrentConnection;
            _jobEditForm.SetIcon(EnumActionType.Alter, 90);
            _jobEditForm.ActionType = EnumActionType.Alter;
            _jobEditForm.SetTrl(JobTrl.GetJobTrl(_alertProperties.CurrentConnection, jobName, jobID));
            return _jobEditForm;
        }

        #endregion

        /// <summary>
        /// Reloads the job combo while keeping the current job when it still exists. With
        /// chkEnabled false only the list and the selection change, and the checkbox and View
        /// button are left as they were.
        /// </summary>
        private void RefreshJobsControls( bool chkEnabled )
        {
            //Remember selected item and refresh list for job comboBox
            string oldJobName = cmbJobsList.Text;
            // Membership is checked against the list as it was before the refresh.
            bool contains = _alertProperties.JobsList.ContainsKey(oldJobName);

            cmbJobsList.Properties.Items.Clear();
            cmbJobsList.Text = string.Empty;
            _alertProperties.RefreshJobsList();
            cmbJobsList.Properties.Items.AddRange(_alertProperties.JobsList.Keys);

            //If we are alter job
            if (cmbJobsList.Properties.Items.Count > 0)
            {
                // For example, with old text "A" that was listed and a new list [B, A], A is
                // selected again. With empty old text, B is selected.
                if ((oldJobName.Length > 0) && (contains != false))
                {
                    cmbJobsList.SelectedItem = oldJobName;
                }
                else
                {
                    // Falls back to the first job whenever the old selection is empty or was not
                    // in the list.
                    cmbJobsList.SelectedItem = cmbJobsList.Properties.Items[0];
                }
            }

            //Do not change controls state if we are in creating mode
            if (chkEnabled)
            {
                btnViewJob.Enabled = (cmbJobsList.Text.Length > 0);
                // Ticking or clearing the box here fires OnJobsChkBoxChanged, which updates
                // CurrentJob and the button state. An empty list clears it.
                chkBoxEnableJob.Checked = (cmbJobsList.Properties.Items.Count > 0);
            }
        }

        /// <summary>
        /// Reloads operators from the server while keeping the flags the user already set. Flags
        /// are saved by operator name, the TRL cache is invalidated, and the list read back after
        /// nulling it is bound to the grid and given the saved flags.
        /// </summary>
        public void RefreshGridDataSource()
        {
            if (_alertProperties == null)
            {
                return;
            }

            Hashtable emailHT = new Hashtable();
            Hashtable pagerHT = new Hashtable();
            Hashtable netsendHT = new Hashtable();

            //Remember operators properties
            foreach (OperatorInfo info in _alertProperties.OperatorsList)
            {
                // Hashtable.Add throws on a duplicate key, so operator names must be unique within
                // the list.
                emailHT.Add(info.OperatorName, info.Email);
                pagerHT.Add(info.OperatorName, info.Pager);
                netsendHT.Add(info.OperatorName, info.Netsend);
            }

            OperatorListTrl.GetOperatorListTrl(_alertProperties.CurrentConnection).InvalidateCache();
            _alertProperties.OperatorsList = null;

            gridOperators.DataSource = _alertProperties.OperatorsList;

            //Set remembered operators properties
            foreach (OperatorInfo info in _alertProperties.OperatorsList)
            {
                // For example, if "ops" had Email ticked before the reload, the reloaded "ops"
                // gets it back. An operator new to the list keeps the values it was loaded with.
                info.Email = readValueFromHashtable(emailHT, info.OperatorName, info.Email);
                info.Pager = readValueFromHashtable(pagerHT, info.OperatorName, info.Pager);
                info.Netsend = readValueFromHashtable(netsendHT, info.OperatorName, info.Netsend);
            }
            this.gridOperators.GridControl.RefreshDataSource();

            GridView customizeView = gridOperators.GridControl.MainView as GridView;
            // Reapplies the column layout after the data source changed.
            customizeView.SynchronizeData(_patternView);
        }

        /// <summary>
        /// Returns the saved flag for the key, or the given default when the name was not saved.
        /// Stored values must be bools for the cast to succeed.
        /// </summary>
        private static bool readValueFromHashtable(Hashtable hashTable, string key, bool defaultValue)
        {
            if (hashTable.ContainsKey(key))
            {
                return (bool)hashTable[key];
            }
            return defaultValue;
        }

        /// <summary>
        /// Does nothing while jobs are disabled. Otherwise it reloads the list and refreshes the
        /// controls with full state updates.
        /// </summary>
        public void ReloadJobsComboBox()
        {
            if (chkBoxEnableJob.Checked)
            {
                _alertProperties.RefreshJobsList();
                RefreshJobsControls(true);
            }
        }

        #region Handle Controls Events

        /// <summary>
        /// Opens the operator form modally while subscribed to notifications. In finally the form
        /// is always disposed and the subscription removed, even when an error is reported.
        /// </summary>
        private void HandleOperatorBtnClick(EnumActionType actionType, string operName)
        {
            try
            {
                // Cleared first so that finally does not dispose a form left from an earlier click
                // if creating the new one throws.
                _operatorEditForm = null;
                if (actionType == EnumActionType.Create)
                {
                    _operatorEditForm = CreateOperatorEditForm();
                }
                else
                {
                    _operatorEditForm = CreateOperatorEditForm(operName);
                }

                NotificationManager.AddSubscriber(this);
                _operatorEditForm.ShowDialog();
            }
            catch (Exception ex)
            {
                Quest.Toad.Notification.NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (_operatorEditForm != null)
                {
                    _operatorEditForm.Dispose();
                }
                NotificationManager.RemoveSubscriber(this);
            }
        }

        /// <summary>
        /// Opens the job form modally. On OK, the combo is reloaded and the job named by the form
        /// is selected; IndexOf gives -1 when that name is not in the refreshed list.
        /// </summary>
        private void HandleJobBtnClick(EnumActionType actionType, string jobName, string jobID)
        {
            try
            {
                if (actionType == EnumActionType.Create)
                {
                    _jobEditForm = CreateJobEditForm();
                }
                else
                {
                    _jobEditForm = CreateJobEditForm(jobName, jobID);
                }

                NotificationManager.AddSubscriber(this);
                if (_jobEditForm.ShowDialog() == DialogResult.OK)
                {
                    RefreshJobsControls( true );
                    cmbJobsList.SelectedIndex =  cmbJobsList.Properties.Items.IndexOf( _jobEditForm.GetJobName );
                }
            }
            catch (Exception ex)
            {
                Quest.Toad.Notification.NotificationManager.Exception(this, ex);
            }
            finally
            {
                if (_jobEditForm != null)
                {
                    _jobEditForm.Dispose();
                }
                NotificationManager.RemoveSubscriber(this);
            }
        }

        // Operators Events

        private void OnNewOperatorBtnClick(object sender, EventArgs e)
        {
            this.HandleOperatorBtnClick(EnumActionType.Create, string.Empty);
        }

        private void OnBtnViewOperatorBtnClick(object sender, EventArgs e)
        {
            GridView customizeView = this.gridOperators.GridControl.MainView as GridView;
            // GetRow returns no OperatorInfo when no row is focused, and then nothing happens.
            OperatorInfo info = customizeView.GetRow(customizeView.FocusedRowHandle) as OperatorInfo;
            if (info != null)
            {
                this.HandleOperatorBtnClick(EnumActionType.Alter, info.OperatorName);
            }
        }

        // Jobs Events

        private void OnBtnNewJobClick(object sender, EventArgs e)
        {
            this.HandleJobBtnClick(EnumActionType.Create, string.Empty, string.Empty);
        }

        private void OnBtnViewJobClick(object sender, EventArgs e)
        {
            // The job ID passed to the edit form is read from the Schema field of the selected
            // job's entry.
            string jobName = (string)cmbJobsList.SelectedItem;
            if (_alertProperties.JobsList.ContainsKey(jobName) == true)
            {
                string jobUID = (string)(_alertProperties.JobsList[jobName]).Schema;
                this.HandleJobBtnClick(EnumActionType.Alter, cmbJobsList.Text, jobUID);
            }
            else
            {
                // A job missing from the list is reported through NotificationManager instead of
                // opening a form.
                Quest.Toad.Notification.NotificationManager.Exception(this, new Exception(string.Format("Can't find job '{0}'", jobName)), false);
            }
        }

        /// <summary>
        /// Mirrors the checkbox into IsJobsChecked. CurrentJob is set only when jobs are enabled
        /// and a job name is selected; otherwise it is cleared.
        /// </summary>
        private void OnJobsChkBoxChanged(object sender, EventArgs e)
        {
            _alertProperties.IsJobsChecked = chkBoxEnableJob.Checked;
            if (_alertProperties.IsJobsChecked && cmbJobsList.SelectedItem is string)
            {
                _alertProperties.CurrentJob = _alertProperties.JobsList[(string)cmbJobsList.SelectedItem];
            }
            else
            {
                _alertProperties.CurrentJob = null;
            }
            SetJobsComboAndButtonsState(chkBoxEnableJob.Checked, (cmbJobsList.Text.Length > 0));
        }

        /// <summary>
        /// Unlike the checkbox handler, this does not look at the checkbox, so programmatic
        /// selections made by RefreshJobsControls also update CurrentJob.
        /// </summary>
        private void OnJobSelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbJobsList.SelectedItem is string && _alertProperties.JobsList.ContainsKey(cmbJobsList.SelectedItem as string))
            {
                _alertProperties.CurrentJob = _alertProperties.JobsList[(string)cmbJobsList.SelectedItem];
            }
            else
            {
                _alertProperties.CurrentJob = null;
            }
            btnViewJob.Enabled = (cmbJobsList.Text.Length > 0);
        }

        #endregion // Handle Controls Events

        #endregion // Private Methods

        #region Notifications

        /// <summary>
        /// In jobOrOperator, true means a job and false an operator. Every action type other than
        /// Create is handled as a drop.
        /// </summary>
        public void HandleNotification(EnumActionType actionType, bool jobOrOperator, string dbObject, string schema)
        {
            if (actionType == EnumActionType.Create)
            {
                HandleCreateNotification(jobOrOperator, dbObject, schema);
            }
            else
            {
                HandleDropNotification(jobOrOperator, dbObject);
            }
        }

        /// <summary>
        /// A new operator joins the grid with all three flags false. A new job gets a parser for
        /// its TRL location and the combo is reloaded; state updates are applied only once a job
        /// form has been created.
        /// </summary>
        private void HandleCreateNotification(bool jobOrOperator, string dbObject, string schema)
        {
            if (_alertProperties == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(dbObject))
            {
                if (!jobOrOperator)
                {
                    _alertProperties.OperatorsList.Add(new OperatorInfo(dbObject, false, false, false, EnumActionType.Create));
                    this.gridOperators.GridControl.RefreshDataSource();
                }
                else
                {
                    _alertProperties.JobsList.Add(dbObject, new Quest.Toad.Trl.TrlParser(JobTrl.GetJobTrlLocation(_alertProperties.CurrentConnection, dbObject, schema)));
                    if (_jobEditForm != null)
                    {
                        this.RefreshJobsControls(true);
                    }
                    else
                    {
                        this.RefreshJobsControls(false);
                    }
                }
            }
        }

        /// <summary>
        /// A dropped operator is found by exact name, and if it is absent nothing changes.
        /// </summary>
        private void HandleDropNotification(bool jobOrOperator, string dbObject)
        {
            if (!string.IsNullOrEmpty(dbObject))
            {
                if (!jobOrOperator)
                {
                    int operIndex = _alertProperties.OperatorsList.FindIndex(opInfo => opInfo.OperatorName == dbObject);
                    if (operIndex >= 0)
                    {
                        _alertProperties.OperatorsList.RemoveAt(operIndex);
                        this.gridOperators.GridControl.RefreshDataSource();
                    }
                }
                else
                {
                    // If jobs remain, only the combo is reloaded. When none remain, the full
                    // refresh clears the checkbox and disables View.
                    _alertProperties.JobsList.Remove(dbObject);
                    if (_alertProperties.JobsList.Count > 0)
                    {
                        RefreshJobsControls(false);
                    }
                    else
                    {
                        RefreshJobsControls(true);
                    }
                }
            }
        }

        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Disposes the layout view as well, since it is created in code and not held by
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_patternView != null)
                {
                    _patternView.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobsAndOperatorsControl));
            this.chkBoxEnableJob = new DevExpress.XtraEditors.CheckEdit();
            this.cmbJobsList = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnViewJob = new DevExpress.XtraEditors.SimpleButton();
            this.btnNewJob = new DevExpress.XtraEditors.SimpleButton();
            this.gridOperators = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnViewOper = new DevExpress.XtraEditors.SimpleButton();
            this.btnNewOper = new DevExpress.XtraEditors.SimpleButton();
            this.labelOperatorsList = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.chkBoxEnableJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbJobsList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridOperators)).BeginInit();
            this.SuspendLayout();
            // 
            // chkBoxEnableJob
            // 
            this.helpTopicProvider.SetHelpFile(this.chkBoxEnableJob, "");
            this.helpTopicProvider.SetHelpTopic(this.chkBoxEnableJob, "");
            resources.ApplyResources(this.chkBoxEnableJob, "chkBoxEnableJob");
            this.chkBoxEnableJob.Name = "chkBoxEnableJob";
            this.chkBoxEnableJob.Properties.Caption = resources.GetString("chkBoxEnableJob.Properties.Caption");
            this.chkBoxEnableJob.CheckedChanged += new System.EventHandler(this.OnJobsChkBoxChanged);
            // 
            // cmbJobsList
            // 
            resources.ApplyResources(this.cmbJobsList, "cmbJobsList");
            this.helpTopicProvider.SetHelpFile(this.cmbJobsList, "");
            this.helpTopicProvider.SetHelpTopic(this.cmbJobsList, "");
            this.cmbJobsList.Name = "cmbJobsList";
            this.cmbJobsList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cmbJobsList.Properties.Buttons"))))});
            this.cmbJobsList.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // btnViewJob
            // 
            this.helpTopicProvider.SetHelpFile(this.btnViewJob, "");
            this.helpTopicProvider.SetHelpTopic(this.btnViewJob, "");
            resources.ApplyResources(this.btnViewJob, "btnViewJob");
            this.btnViewJob.Name = "btnViewJob";
            this.btnViewJob.Click += new System.EventHandler(this.OnBtnViewJobClick);
            // 
            // btnNewJob
            // 
            this.helpTopicProvider.SetHelpFile(this.btnNewJob, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewJob, "");
            resources.ApplyResources(this.btnNewJob, "btnNewJob");
            this.btnNewJob.Name = "btnNewJob";
            this.btnNewJob.Click += new System.EventHandler(this.OnBtnNewJobClick);
            // 
            // gridOperators
            // 
            this.gridOperators.AllowFooter = Quest.Toad.Grid.SettingOverride.True;
            this.gridOperators.AllowGroup = Quest.Toad.Grid.SettingOverride.True;
            resources.ApplyResources(this.gridOperators, "gridOperators");
            this.gridOperators.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridOperators.ConfirmationRowDeletion = false;
            this.gridOperators.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridOperators, "");
            this.helpTopicProvider.SetHelpTopic(this.gridOperators, "");
            this.gridOperators.Name = "gridOperators";
            this.gridOperators.ShowContextMenu = false;
            this.gridOperators.ShowNavigatorPanelEditButtons = true;
            this.gridOperators.UseEmbeddedNavigator = false;
            // 
            // btnViewOper
            // 
            resources.ApplyResources(this.btnViewOper, "btnViewOper");
            this.helpTopicProvider.SetHelpFile(this.btnViewOper, "");
            this.helpTopicProvider.SetHelpTopic(this.btnViewOper, "");
            this.btnViewOper.Name = "btnViewOper";
            this.btnViewOper.Click += new System.EventHandler(this.OnBtnViewOperatorBtnClick);
            // 
            // btnNewOper
            // 
            resources.ApplyResources(this.btnNewOper, "btnNewOper");
            this.helpTopicProvider.SetHelpFile(this.btnNewOper, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewOper, "");
            this.btnNewOper.Name = "btnNewOper";
            this.btnNewOper.Click += new System.EventHandler(this.OnNewOperatorBtnClick);
            // 
            // labelOperatorsList
            // 
            resources.ApplyResources(this.labelOperatorsList, "labelOperatorsList");
            this.helpTopicProvider.SetHelpFile(this.labelOperatorsList, "");
            this.helpTopicProvider.SetHelpTopic(this.labelOperatorsList, "");
            this.labelOperatorsList.Name = "labelOperatorsList";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnViewOper);
            this.Controls.Add(this.btnNewOper);
            this.Controls.Add(this.labelOperatorsList);
            this.Controls.Add(this.gridOperators);
            this.Controls.Add(this.btnNewJob);
            this.Controls.Add(this.btnViewJob);
            this.Controls.Add(this.cmbJobsList);
            this.Controls.Add(this.chkBoxEnableJob);
            this.DoubleBuffered = true;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "JobsAndOperatorsControl";
            ((System.ComponentModel.ISupportInitialize)(this.chkBoxEnableJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbJobsList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridOperators)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private CheckEdit chkBoxEnableJob;
        private ComboBoxEdit cmbJobsList;
        private SimpleButton btnViewJob;
        private SimpleButton btnNewJob;
        /// <summary>
        /// Its GridControl.MainView is cast to GridView throughout, so the main view must stay a
        /// GridView.
        /// </summary>
        private BaseGridControl gridOperators;
        private SimpleButton btnViewOper;
        private SimpleButton btnNewOper;
        private System.Windows.Forms.Label labelOperatorsList;

        #endregion
    }
}
