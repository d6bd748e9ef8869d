/*
 * Lets the user see, for one operator, either the alert notifications or the job notifications in
 * a single grid, and switch between them with two check boxes that behave as a radio pair.
 * ActivateControl wraps the incoming struct lists into property objects with SetGridList and
 * builds a column layout for each list. It then calls RefreshControl, which binds the grid to the
 * selected list and copies that list's columns onto the grid. The check box handlers, wired on the
 * first activation, refresh the grid and raise ShowJobsOrAlertsChanged. Alerts and Jobs expose the
 * lists, and _bControlActivated keeps RefreshControl from doing anything before activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	/// <summary>
	/// Shows the alerts or jobs that notify an operator.
	/// </summary>
	public sealed class OperatorNotificationsControl : BaseControl
	{
		/// <summary>
		/// The only grid on the control; RefreshControl swaps its data source and columns between
		/// the jobs list and the alerts list.
		/// </summary>
		private BaseGridControl _baseGridControlList;
        private DevExpress.XtraEditors.GroupControl _groupControlNotifications;
        private DevExpress.XtraEditors.GroupControl _groupControlList;
        /// <summary>
        /// Serves only as a layout source: RefreshControl copies its columns onto the grid's main
        /// view with SynchronizeData, and it is never attached to a grid.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewAlerts;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnAlertName;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnUseEmail;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnUseNetSend;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnUseEmailPager;

        private DevExpress.XtraGrid.Views.Grid.GridView gridViewJobs;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnJobName;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnEmailWhen;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnNetSendWhen;
        private DevExpress.XtraGrid.Columns.GridColumn gcColumnEmailPagerWhen;

        /// <summary>
        /// Both lists stay null until ActivateControl runs; the list that is not selected also
        /// stays null when the caller passes null for it.
        /// </summary>
        private IList<AlertUseOperatorProperties> _ilstalertUseOperatorProperties = null;
        private IList<JobUseOperatorProperties> _ilstjobUseOperatorProperties = null;

        /// <summary>
        /// Set on the first ActivateControl call; it limits handler wiring to that call and lets
        /// RefreshControl run.
        /// </summary>
        private bool _bControlActivated = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Raised only when the user switches between jobs and alerts through the check boxes,
        /// after the grid has been rebound; ActivateControl never raises it.
        /// </summary>
        public event EventHandler ShowJobsOrAlertsChanged;
        
        #region CostructorsDestructors

		public OperatorNotificationsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Additional initialize
			InitializeComponentOwn();
		}


		private void InitializeComponentOwn() 
		{
		}
		#endregion

		#region functions
		/// <summary>
		/// Populates the control with the objects from the metadata and shows the panel of the activities
		/// </summary>
		/// <param name="enumActionType">The <see cref="EnumActionType"/> of the caller</param>
		public void ActivateControl(EnumActionType enumActionType, IList<AlertUseOperatorPropertiesStruct> ilstalertUseOperatorPropertiesStruct, IList<JobUseOperatorPropertiesStruct> ilstjobUseOperatorPropertiesStruct)
        {
            // Handlers are attached only on the first activation, so a later call does not
            // subscribe them a second time.
            if(!_bControlActivated)
            {
                // In Create and CreateLike no handlers are wired, and the boxes are disabled or
                // read-only, so the view keeps its initial check state.
                if (enumActionType == EnumActionType.Create || enumActionType == EnumActionType.CreateLike)
                {
                    _radioJobs.Enabled = false;
                    _radioAlert.Properties.ReadOnly = true;
                }
                else
                {
                    // When one box is checked, the handler unchecks the other box. That fires the
                    // other box's handler, but its own check state is now false, so it does
                    // nothing and the refresh runs once per switch.
                    this._radioJobs.EditValueChanged += delegate(object sender, EventArgs e)
                    {
                        if (this._radioJobs.CheckState == CheckState.Checked)
                        {
                            this._radioAlert.CheckState = CheckState.Unchecked;
                            this.RefreshControlsAndNotifySubscribers(e);
                        }
                    };

                    this._radioAlert.EditValueChanged += delegate(object sender, EventArgs e)
                    {
                        if (this._radioAlert.CheckState == CheckState.Checked)
                        {
                            this._radioJobs.CheckState = CheckState.Unchecked;
                            this.RefreshControlsAndNotifySubscribers(e);
                        }
                    };
                }

                _bControlActivated = true;
            }

            // ShowJobsNotAlerts reads the jobs box. The selected list is always built, with null
            // treated as empty, and the other list is built only when the caller supplies it.
            if (ShowJobsNotAlerts)
            {
                if(ilstjobUseOperatorPropertiesStruct == null)
                {
                    // An empty list gives the grid a non-null data source and an empty view
                    // instead of a failure in SetGridList.
                    ilstjobUseOperatorPropertiesStruct = new List<JobUseOperatorPropertiesStruct>(0);
                }

                _ilstjobUseOperatorProperties = SetGridList<JobUseOperatorProperties, JobUseOperatorPropertiesStruct>(ilstjobUseOperatorPropertiesStruct, enumActionType);

                if (ilstalertUseOperatorPropertiesStruct != null)
                {
                    _ilstalertUseOperatorProperties = SetGridList<AlertUseOperatorProperties, AlertUseOperatorPropertiesStruct>(ilstalertUseOperatorPropertiesStruct, enumActionType);
                    // Alerts are marked as new in every mode but Alter (where the operator's
                    // notifications exist), whichever list is on view. Jobs are never marked.
                    if(enumActionType != EnumActionType.Alter)
                         SetAlertUseOperatorAsNew(_ilstalertUseOperatorProperties);
                }
            }
            {
                // 
                // gcColumnJobName
                // 
                this.gcColumnJobName = new DevExpress.XtraGrid.Columns.GridColumn();
                // The grid binds columns to item properties by FieldName, so these strings must
                // match the property names of the list item type.
                this.gcColumnJobName.FieldName = "JobName";
                this.gcColumnJobName.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Job Name");
                SetColumnOptions(this.gcColumnJobName);
                this.gcColumnJobName.VisibleIndex = 0;
                // Job columns are read-only, while the alert flag columns below are editable.
                this.gcColumnJobName.OptionsColumn.ReadOnly = true;
                // 
                // gcColumnEmailWhen
                // 
                this.gcColumnEmailWhen = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnEmailWhen.FieldName = "EmailWhenString";
                this.gcColumnEmailWhen.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Email");
                SetColumnOptions(gcColumnEmailWhen);
                this.gcColumnEmailWhen.VisibleIndex = 1;
                this.gcColumnEmailWhen.OptionsColumn.ReadOnly = true;
                // 
                // gcColumnNetSendWhen
                // 
                this.gcColumnNetSendWhen = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnNetSendWhen.FieldName = "NetSendWhenString";
                this.gcColumnNetSendWhen.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Net Send");
                SetColumnOptions(this.gcColumnNetSendWhen);
                this.gcColumnNetSendWhen.VisibleIndex = 2;
                this.gcColumnNetSendWhen.OptionsColumn.ReadOnly = true;
                // 
                // gcColumnEmailPagerWhen
                // 
                this.gcColumnEmailPagerWhen = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnEmailPagerWhen.FieldName = "EmailPagerWhenString";
                this.gcColumnEmailPagerWhen.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Pager");
                SetColumnOptions(this.gcColumnEmailPagerWhen);
                this.gcColumnEmailPagerWhen.VisibleIndex = 3;
                this.gcColumnEmailPagerWhen.OptionsColumn.ReadOnly = true;

                // 
                // gridViewJobs
                // 
                this.gridViewJobs = new DevExpress.XtraGrid.Views.Grid.GridView();
                // The columns go onto the template view only; RefreshControl copies them onto the
                // visible grid when jobs are selected.
                this.gridViewJobs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                                                                                                    this.gcColumnJobName,
                                                                                                    this.gcColumnEmailWhen,
                                                                                                    this.gcColumnNetSendWhen,
                                                                                                    this.gcColumnEmailPagerWhen});
            }
            // Mirrors the jobs branch. Here the alert list is the selected one and is always
            // built, and it is marked as new in every mode except Alter.
            if (!ShowJobsNotAlerts)
            {
                if(ilstalertUseOperatorPropertiesStruct == null)
                {
                    ilstalertUseOperatorPropertiesStruct = new List<AlertUseOperatorPropertiesStruct>(0);
                }

                _ilstalertUseOperatorProperties = SetGridList<AlertUseOperatorProperties, AlertUseOperatorPropertiesStruct>(ilstalertUseOperatorPropertiesStruct, enumActionType);
                if(enumActionType != EnumActionType.Alter)
                    SetAlertUseOperatorAsNew(_ilstalertUseOperatorProperties);

                if (ilstjobUseOperatorPropertiesStruct != null)
                {
                    _ilstjobUseOperatorProperties = SetGridList<JobUseOperatorProperties, JobUseOperatorPropertiesStruct>(ilstjobUseOperatorPropertiesStruct, enumActionType);
                }
            }
            {
                // 
                // gcColumnAlertName
                // 
                this.gcColumnAlertName = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnAlertName.FieldName = "AlertName";
                this.gcColumnAlertName.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Alert Name");
                SetColumnOptions(this.gcColumnAlertName);
                this.gcColumnAlertName.VisibleIndex = 0;
                this.gcColumnAlertName.OptionsColumn.ReadOnly = true;
                // 
                // gcColumnUseEmail
                // 
                this.gcColumnUseEmail = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnUseEmail.FieldName = "UseEmail";
                this.gcColumnUseEmail.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Email");
                SetColumnOptions(this.gcColumnUseEmail);
                this.gcColumnUseEmail.VisibleIndex = 1;
                // Email, net send and pager are the only editable columns, so the user can change
                // these flags per alert.
                this.gcColumnUseEmail.OptionsColumn.ReadOnly = false;
                this.gcColumnUseEmail.OptionsColumn.AllowEdit = true;
                // 
                // gcColumnUseNetSend
                // 
                this.gcColumnUseNetSend = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnUseNetSend.FieldName = "UseNetSend";
                this.gcColumnUseNetSend.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Net Send");
                SetColumnOptions(this.gcColumnUseNetSend);
                this.gcColumnUseNetSend.VisibleIndex = 2;
                this.gcColumnUseNetSend.OptionsColumn.ReadOnly = false;
                this.gcColumnUseNetSend.OptionsColumn.AllowEdit = true;
                // 
                // gcColumnUseEmailPager
                // 
                this.gcColumnUseEmailPager = new DevExpress.XtraGrid.Columns.GridColumn();
                this.gcColumnUseEmailPager.FieldName = "UseEmailPager";
                this.gcColumnUseEmailPager.Caption = Global.GetString(typeof(OperatorNotificationsControl), "Pager");
                SetColumnOptions(this.gcColumnUseEmailPager);
                this.gcColumnUseEmailPager.VisibleIndex = 3;
                this.gcColumnUseEmailPager.OptionsColumn.ReadOnly = false;
                this.gcColumnUseEmailPager.OptionsColumn.AllowEdit = true;
                // 
                // gridViewAlerts
                // 
                this.gridViewAlerts = new DevExpress.XtraGrid.Views.Grid.GridView();
                this.gridViewAlerts.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                                                                                                    this.gcColumnAlertName,
                                                                                                    this.gcColumnUseEmail,
                                                                                                    this.gcColumnUseNetSend,
                                                                                                    this.gcColumnUseEmailPager});
            }

            // Binds the grid to whichever list the jobs box now selects.
            RefreshControl();
        }
        
        /// <summary>
        /// True when the jobs box is checked; false means the alerts list is shown.
        /// </summary>
        public bool ShowJobsNotAlerts
		{
            get
            {
                return _radioJobs.Checked;
            }
		}

        /// <summary>
        /// The list of the alerts
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<AlertUseOperatorProperties> Alerts
        {
            get { return _ilstalertUseOperatorProperties; }
        }

        /// <summary>
        /// The list of the jobs
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<JobUseOperatorProperties> Jobs
        {
            get { return _ilstjobUseOperatorProperties; }
        }

        /// <summary>
        /// Called on every refresh, before the layout is copied, to reset menus, filtering,
        /// selection and editing on the grid's current main view.
        /// </summary>
        private static void InitGridView(ToadGridControl toadGridControl)
        {
            DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView)toadGridControl.GridControl.MainView;

            toadGridControl.AllowGroup = SettingOverride.Yes;
            toadGridControl.AllowCardView = false;
            toadGridControl.ShowNavigatorPanel = SettingOverride.Yes;

            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsBehavior.AutoSelectAllInEditor = true;
            gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            gridView.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            gridView.OptionsView.ShowVerticalLines = DefaultBoolean.True;
            gridView.OptionsView.ShowFooter = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsSelection.MultiSelect = false;

            gridView.OptionsNavigation.UseTabKey = true;

            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowColumnResizing = true;
            gridView.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// Per-column settings shared by all eight columns: sizing and sorting allowed, grouping,
        /// merging and filtering off.
        /// </summary>
        private static void SetColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc)
        {
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
        }

        /// <summary>
        /// Wraps each struct in a new TValue whose Target and Original both start from that struct
        /// and whose ActionType is set to the caller's mode. The list is presized from Count, and
        /// an empty input yields an empty list.
        /// </summary>
        public static IList<TValue> SetGridList<TValue, TValueStruct>(IList<TValueStruct> ilsttvalueStruct, EnumActionType enumActionType) where TValue : ObjectUseOperatorProperties<TValueStruct>, new()
        {
            IList<TValue> ilst = new List<TValue>(ilsttvalueStruct.Count);
            foreach (TValueStruct tvalueStruct in ilsttvalueStruct)
            {
                TValue tvalue = new TValue();

                // Set action type
                tvalue.ActionType = enumActionType;

                // set target && original
                tvalue.Target = tvalueStruct;
                tvalue.Original = tvalueStruct;

                ilst.Add(tvalue);
            }
            return ilst;
        }

        /// <summary>
        /// Applies AlertUseOperatorProperties.SetUseAsNew to every item in the list.
        /// </summary>
        private static void SetAlertUseOperatorAsNew(IList<AlertUseOperatorProperties> ilstAlertUseOperatorProperties)
        {
            foreach (AlertUseOperatorProperties alertUseOperatorProperties in ilstAlertUseOperatorProperties)
            {
                AlertUseOperatorProperties.SetUseAsNew(alertUseOperatorProperties);
            }
        }

        private void RefreshControl()
        {
            // Before ActivateControl has run, there is no data to bind, so the call does nothing.
            if (!_bControlActivated)
                return;

            if (ShowJobsNotAlerts)
            {
                _baseGridControlList.DataSource = _ilstjobUseOperatorProperties;
            }
            else
            {
                _baseGridControlList.DataSource = _ilstalertUseOperatorProperties;
            }


            // The data source is set first, then the view options are applied, and then the
            // matching template's columns are copied onto the main view, so the columns bind
            // against the new list.
            InitGridView(_baseGridControlList);
            ((DevExpress.XtraGrid.Views.Grid.GridView)_baseGridControlList.GridControl.MainView).SynchronizeData(ShowJobsNotAlerts ? gridViewJobs : gridViewAlerts);
            RefreshGrid();
        }

        private void RefreshGrid()
        {
            // Makes the grid re-read the bound list so that rows and changed flags are redrawn.
            _baseGridControlList.GridControl.RefreshDataSource();
        }

        private GridView CurrentGridView
        {
            get { return (GridView)_baseGridControlList.GridControl.MainView; }
        }

        private void RefreshControlsAndNotifySubscribers(EventArgs e)
        {
            // The grid is rebound before subscribers are told, so a handler that reads Alerts,
            // Jobs or the grid sees the new view.
            RefreshControl();

            if (ShowJobsOrAlertsChanged != null)
                ShowJobsOrAlertsChanged(this, e);
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // The template views are not added to components, so they are disposed here one by
                // one; either may be null if ActivateControl never ran.
                if (gridViewJobs != null)
                    gridViewJobs.Dispose();

                if (gridViewAlerts != null)
                    gridViewAlerts.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// A pair of check boxes made mutually exclusive by the handlers wired in ActivateControl.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit _radioJobs;
        private DevExpress.XtraEditors.CheckEdit _radioAlert;

        #region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperatorNotificationsControl));
            this._baseGridControlList = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this._groupControlNotifications = new DevExpress.XtraEditors.GroupControl();
            this._groupControlList = new DevExpress.XtraEditors.GroupControl();
            this._radioAlert = new DevExpress.XtraEditors.CheckEdit();
            this._radioJobs = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this._groupControlNotifications)).BeginInit();
            this._groupControlNotifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._groupControlList)).BeginInit();
            this._groupControlList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._radioAlert.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._radioJobs.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _baseGridControlList
            // 
            this._baseGridControlList.AllowCardView = true;
            this._baseGridControlList.AllowDeleteRow = true;
            this._baseGridControlList.AllowFilter = Quest.Toad.Grid.SettingOverride.No;
            this._baseGridControlList.AllowFooter = Quest.Toad.Grid.SettingOverride.No;
            this._baseGridControlList.AllowGridView = true;
            this._baseGridControlList.AllowGroup = Quest.Toad.Grid.SettingOverride.Yes;
            this._baseGridControlList.AllowInsertRow = true;
            this._baseGridControlList.AllowOpenAsChart = false;
            this._baseGridControlList.AllowOpenInPivotGrid = false;
            this._baseGridControlList.AllowOpenInReportDesigner = false;
            this._baseGridControlList.AllowOpenInTableBrowser = false;
            this._baseGridControlList.AllowPreview = false;
            this._baseGridControlList.AllowSaveToXSD = true;
            this._baseGridControlList.AllowSort = Quest.Toad.Grid.SettingOverride.No;
            resources.ApplyResources(this._baseGridControlList, "_baseGridControlList");
            this._baseGridControlList.AutoBestFit = Quest.Toad.Grid.SettingOverride.No;
            this._baseGridControlList.AutoPopulateColumns = true;
            this._baseGridControlList.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this._baseGridControlList.ColumnAutoWidth = true;
            this._baseGridControlList.ColumnHints = false;
            this._baseGridControlList.Connection = null;
            this._baseGridControlList.DataSource = null;
            this._baseGridControlList.DefaultSchema = null;
            this._baseGridControlList.DisposeOldSource = false;
            this._baseGridControlList.Editable = true;
            this._baseGridControlList.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this._baseGridControlList, "");
            this.helpTopicProvider.SetHelpTopic(this._baseGridControlList, "");
            this._baseGridControlList.Name = "_baseGridControlList";
            this._baseGridControlList.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Yes;
            this._baseGridControlList.ShowContextMenu = false;
            this._baseGridControlList.ShowLineNumbers = false;
            this._baseGridControlList.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Yes;
            this._baseGridControlList.ShowNavigatorPanelEditButtons = false;
            this._baseGridControlList.ShowPreview = false;
            this.toolTip.SetSuperTip(this._baseGridControlList, null);
            this._baseGridControlList.UseEmbeddedNavigator = false;
            // 
            // _groupControlNotifications
            // 
            resources.ApplyResources(this._groupControlNotifications, "_groupControlNotifications");
            this._groupControlNotifications.Controls.Add(this._radioJobs);
            this._groupControlNotifications.Controls.Add(this._radioAlert);
            this._groupControlNotifications.Controls.Add(this._groupControlList);
            this.helpTopicProvider.SetHelpFile(this._groupControlNotifications, "");
            this.helpTopicProvider.SetHelpTopic(this._groupControlNotifications, "");
            this._groupControlNotifications.Name = "_groupControlNotifications";
            this.toolTip.SetSuperTip(this._groupControlNotifications, null);
            // 
            // _groupControlList
            // 
            resources.ApplyResources(this._groupControlList, "_groupControlList");
            this._groupControlList.Controls.Add(this._baseGridControlList);
            this.helpTopicProvider.SetHelpFile(this._groupControlList, "");
            this.helpTopicProvider.SetHelpTopic(this._groupControlList, "");
            this._groupControlList.Name = "_groupControlList";
            this.toolTip.SetSuperTip(this._groupControlList, null);
            // 
            // _radioAlert
            // 
            resources.ApplyResources(this._radioAlert, "_radioAlert");
            this.helpTopicProvider.SetHelpFile(this._radioAlert, "");
            this.helpTopicProvider.SetHelpTopic(this._radioAlert, "");
            this._radioAlert.Name = "_radioAlert";
            this._radioAlert.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption1");
            this._radioAlert.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Default;
            this.toolTip.SetSuperTip(this._radioAlert, null);
            // 
            // _radioJobs
            // 
            this.helpTopicProvider.SetHelpFile(this._radioJobs, "");
            this.helpTopicProvider.SetHelpTopic(this._radioJobs, "");
            resources.ApplyResources(this._radioJobs, "_radioJobs");
            this._radioJobs.Name = "_radioJobs";
            this._radioJobs.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption");
            this._radioJobs.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Default;
            this.toolTip.SetSuperTip(this._radioJobs, null);
            // 
            // OperatorNotificationsControl
            // 
            this.Controls.Add(this._groupControlNotifications);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "OperatorNotificationsControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this._groupControlNotifications)).EndInit();
            this._groupControlNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._groupControlList)).EndInit();
            this._groupControlList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._radioAlert.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._radioJobs.Properties)).EndInit();
            this.ResumeLayout(false);

		}
    #endregion

    }
}
