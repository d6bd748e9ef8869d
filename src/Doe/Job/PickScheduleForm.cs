/*
 * Shows a modal, multi-select list of the schedules that can be picked for a job, leaving out the
 * ones already in use, with a link on each row to the jobs that use that schedule. The constructor
 * builds the grid columns and loads every schedule over the connection. It drops those whose ID is
 * in the exclude list and swaps in the caller's deleted-schedule objects by ID. It then wraps each
 * schedule in SchedulePropertiesForPick, binds the list, and walks all jobs to fill each wrapper's
 * Jobs. After the dialog closes, SelectedSchedule maps the selected rows back to their
 * ScheduleProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using DevExpress.XtraGrid.Views.Base;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.Grid;

namespace Quest.Toad.SqlServer.Doe.Job
{
    sealed class PickScheduleForm : BaseFormModal
    {
        /// <summary>
        /// Main view of the grid, taken in the constructor; the focus handler, the link handler and
        /// SelectedSchedule all read rows through it.
        /// </summary>
        private GridView gridSchedulesView;
        private IContainer components;
        private Label lblAvail;
        private BaseGridControl grid;
        private SimpleButton btnCancel;
        private SimpleButton btnOK;

        #region Constructor

        public PickScheduleForm(IConnection connection, String jobName, List<ScheduleProperties> schedulesForExclude, List<ScheduleProperties> deletedSchedules)
        {
            InitializeComponent();
            Text = Global.GetString (GetType(), "Pick Schedule for Job '{0}'", jobName);

            SetIcon(460);

            gridSchedulesView = grid.GridControl.MainView as GridView;
            gridSchedulesView.OptionsDetail.EnableMasterViewMode = false;
            gridSchedulesView.OptionsBehavior.ImmediateUpdateRowPosition = true;
            gridSchedulesView.OptionsCustomization.AllowColumnMoving = false;
            gridSchedulesView.OptionsCustomization.AllowFilter = false;
            gridSchedulesView.OptionsCustomization.AllowSort = true;
            gridSchedulesView.OptionsCustomization.AllowGroup = false;
            gridSchedulesView.OptionsNavigation.AutoMoveRowFocus = true;
            
            GridColumn gcName = new GridColumn();
            GridColumn gcEnabled = new GridColumn();
            GridColumn gcDescription = new GridColumn();
            GridColumn gcID = new GridColumn();
            GridColumn gcJobsCount = new GridColumn();

            // The Jobs in Schedule column uses a hyperlink editor, so clicking a count opens the
            // list of jobs behind it.
            RepositoryItemHyperLinkEdit linkItem = new RepositoryItemHyperLinkEdit();
            linkItem.Click += linkEdit_Click;

            gcID.FieldName = "ID";
            gcID.Name = "gridScheduleColID";
            gcID.VisibleIndex = 0;
            gcID.Width = 10;
            gcID.Caption = Global.GetString(GetType(), "ID");
            SetColumnOptions(gcID, false);

            gcName.FieldName = "Name";
            gcName.Name = "gridScheduleColName";
            gcName.VisibleIndex = 1;
            gcName.Width = 80;
            gcName.Caption = Global.GetString(GetType(), "Name");
            SetColumnOptions(gcName, false);

            gcEnabled.FieldName = "Enabled";
            gcEnabled.Name = "gridScheduleColEnabled";
            gcEnabled.VisibleIndex = 2;
            gcEnabled.Width = 30;
            gcEnabled.Caption = Global.GetString(GetType(), "Enabled");
            SetColumnOptions(gcEnabled, false);

            gcDescription.FieldName = "Description";
            gcDescription.Name = "gridScheduleColDes";
            gcDescription.VisibleIndex = 3;
            gcDescription.Width = 160;
            gcDescription.Caption = Global.GetString(GetType(), "Description");
            SetColumnOptions(gcDescription, true);

            gcJobsCount.FieldName = "JobsCount";
            gcJobsCount.Name = "gridScheduleColDes";
            gcJobsCount.ColumnEdit = linkItem;
            gcJobsCount.VisibleIndex = 4;
            gcJobsCount.Width = 80;
            gcJobsCount.Caption = Global.GetString(GetType(), "Jobs in Schedule");
            SetColumnOptions(gcJobsCount, false);

            gridSchedulesView.Columns.AddRange(new[] {gcID, gcName, gcEnabled, gcDescription, gcJobsCount});
            grid.GridControl.RepositoryItems.AddRange(new RepositoryItem[] {linkItem});

            // The OK button follows the focused row; see the handler below.
            gridSchedulesView.FocusedRowChanged += gridSchedulesView_FocusedRowChanged;

            // Row multi-select lets SelectedSchedule return several schedules at once.
            gridSchedulesView.OptionsSelection.MultiSelect = true;
            gridSchedulesView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;

            List<ScheduleProperties> schedulesForPick = Quest.Toad.SqlServer.Trl.Jobs.ScheduleListTrl.GetScheduleListTrl(connection).GetSchedules(EnumActionType.Alter);

            // Each exclude entry removes only the first schedule with the same ID. The break right
            // after Remove also ends the inner foreach before the changed list is enumerated
            // again, which List<T> would reject with an InvalidOperationException.
            foreach(ScheduleProperties pOut in schedulesForExclude)
            {
                foreach(ScheduleProperties pIn in schedulesForPick)
                {
                    if (pOut.ID == pIn.ID)
                    {
                        schedulesForPick.Remove(pIn);
                        break;
                    }
                }
            }

            // A deleted schedule takes the place, at the same index, of the loaded schedule with
            // its ID, so the caller's object is the one shown and returned. One whose ID is no
            // longer in the list, including one already excluded above, is not added.
            foreach(ScheduleProperties pDeleted in deletedSchedules)
            {
                for (Int32 i = 0; i < schedulesForPick.Count; i++)
                {
                    ScheduleProperties pIn = schedulesForPick[i];

                    if (pDeleted.ID == pIn.ID)
                    {
                        schedulesForPick.Remove(pIn);
                        schedulesForPick.Insert(i, pDeleted);
                        break;
                    }
                }
            }

            List<SchedulePropertiesForPick> schedulePropsForPick = new List<SchedulePropertiesForPick>(schedulesForPick.Count);
            foreach (ScheduleProperties sp in schedulesForPick)
            {
                schedulePropsForPick.Add(new SchedulePropertiesForPick(sp));
            }

            // Binding happens before the job links are filled in below. The grid holds these same
            // wrapper objects, so jobs added to their Jobs lists later are the ones the link
            // dialog shows.
            grid.DataSource = schedulePropsForPick;

            // The job list node is cast to SqlTrl to enumerate its child nodes; only the JobTrl
            // children are used.
            TrlCollection ts = ((SqlTrl)JobListTrl.GetJobListTrl(connection)).GetTrls();

            foreach (ITrl trl in ts)
            {
                if (trl is JobTrl)
                {
                    // Each job's schedules and properties are read from child nodes under that
                    // job's location path.
                    List<JobSchedule> jss = new JobSchedulesTrl(trl.Location + "/JOBSCHEDULES", connection).JobSchedules;

                    if (jss.Count > 0)
                    {
                        JobPropertiesTrl jpt = new JobPropertiesTrl(trl.Location + "/PROPERTIES", connection);

                        // One wrapper is made per job and shared by every schedule that job uses.
                        JobPropertiesForPick jp = new JobPropertiesForPick(connection, trl.Parser.Schema, trl.Parser.DatabaseObject, jpt.Enabled, jpt.JobDescription, jpt.Category);

                        foreach (JobSchedule js in jss)
                        {
                            // A job schedule is attached to the first wrapper with the same ID;
                            // IDs not among the shown schedules, such as excluded ones, are
                            // ignored.
                            foreach(SchedulePropertiesForPick sp in schedulePropsForPick)
                            {
                                if (sp.ID == js.ID)
                                {
                                    sp.Jobs.Add(jp);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on the focused row's wrapper and does nothing if that row holds no wrapper. The
        /// dialog is disposed in finally even if ShowDialog throws.
        /// </summary>
        void linkEdit_Click(object sender, EventArgs e)
        {
            JobsInScheduleForm f = null;

            try
            {
                SchedulePropertiesForPick sp = gridSchedulesView.GetRow(gridSchedulesView.FocusedRowHandle) as SchedulePropertiesForPick;

                if (sp != null)
                {
                    f = new JobsInScheduleForm(sp);
                    f.ShowDialog();
                }
            }
            finally
            {
                if (f != null)
                {
                    f.Dispose();
                }
            }
        }

        /// <summary>
        /// A negative handle means no data row has focus, so OK stays disabled until one does.
        /// </summary>
        void gridSchedulesView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            btnOK.Enabled = e.FocusedRowHandle >= 0;
        }

        /// <summary>
        /// Passing true makes a column read-only and also turns off editing in it. Every column
        /// keeps resizing, while filtering, grouping, moving and merging are off.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, Boolean readOnly)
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

        #endregion

        #region Properties

        /// <summary>
        /// Returns the underlying ScheduleProperties of every selected row, in the order
        /// GetSelectedRows gives, or an empty array when nothing is selected. Rows that came from
        /// deletedSchedules return the caller's own objects.
        /// </summary>
        [Browsable(false)]
        public ScheduleProperties[] SelectedSchedule
        {
            get
            {
                int[] ind = gridSchedulesView.GetSelectedRows();
                ScheduleProperties[] items = new ScheduleProperties[ind.Length];

                for (int i = 0; i < ind.Length; i++)
                {
                    items[i] = (gridSchedulesView.GetRow(ind[i]) as SchedulePropertiesForPick).Prop;
                }

                return items;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is non-editable and does not auto-populate columns, so its columns are the five
        /// added in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PickScheduleForm));
            lblAvail = new Label();
            grid = new BaseGridControl();
            btnCancel = new SimpleButton();
            btnOK = new SimpleButton();
            ((ISupportInitialize)grid).BeginInit();
            SuspendLayout();
            // 
            // toolTip
            // 
            globalImageListManager.SetGlobalImages(toolTip, (string[])null);
            // 
            // lblAvail
            // 
            resources.ApplyResources(lblAvail, "lblAvail");
            globalImageListManager.SetGlobalImages(lblAvail, (string[])null);
            helpTopicProvider.SetHelpFile(lblAvail, "");
            helpTopicProvider.SetHelpTopic(lblAvail, "");
            lblAvail.Name = "lblAvail";
            // 
            // grid
            // 
            grid.AllowCardView = false;
            grid.AllowDeleteRow = false;
            grid.AllowFilter = SettingOverride.False;
            grid.AllowFooter = SettingOverride.False;
            grid.AllowGroup = SettingOverride.False;
            grid.AllowInsertRow = false;
            grid.AllowSort = SettingOverride.True;
            resources.ApplyResources(grid, "grid");
            grid.AutoBestFit = SettingOverride.False;
            grid.AutoPopulateColumns = false;
            grid.AutoValidate = AutoValidate.EnableAllowFocusChange;
            grid.ConfirmationRowDeletion = false;
            grid.Connection = null;
            grid.Editable = false;
            helpTopicProvider.SetHelpFile(grid, "");
            helpTopicProvider.SetHelpTopic(grid, "");
            grid.Name = "grid";
            grid.ShowContextMenu = false;
            grid.UseEmbeddedNavigator = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            globalImageListManager.SetGlobalImages(btnCancel, (string[])null);
            helpTopicProvider.SetHelpFile(btnCancel, "");
            helpTopicProvider.SetHelpTopic(btnCancel, "");
            btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.DialogResult = DialogResult.OK;
            globalImageListManager.SetGlobalImages(btnOK, (string[])null);
            helpTopicProvider.SetHelpFile(btnOK, "");
            helpTopicProvider.SetHelpTopic(btnOK, "");
            btnOK.Name = "btnOK";
            // 
            // PickScheduleForm
            // 
            AcceptButton = btnOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(grid);
            Controls.Add(lblAvail);
            FormBorderStyle = FormBorderStyle.Sizable;
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            Name = "PickScheduleForm";
            Opacity = 1d;
            ((ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }
    }
}
