/*
 * Edits which SQL Server Agent jobs belong to a job category, either creating a new category or
 * altering an existing one. Both constructors run init to build two grid views, set the Selected
 * flag on every shared job row, then bind the grid through checkShowAll_CheckedChanged. GetScript
 * compares each job's current Category with its Selected flag to fill setDefaultCategory and
 * setCurrentCategory and writes msdb procedure calls from them. CheckOnExecute asks for
 * confirmation before jobs are pushed to the default category. NotifySuccess reuses the lists and
 * script that GetScript last produced, sending per-job alerts and moving jobs between the
 * in-memory category objects.
 */
#region

using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.Util;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;

#endregion

namespace Quest.Toad.SqlServer.Doe.JobCategories
{
    internal sealed partial class JobsInCategoryEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// Placeholder handed back by the header control for the name field; GetScript attaches the
        /// missing-name error to it.
        /// </summary>
        private Control _MissingNameExceptionPlace;
        /// <summary>
        /// True only when built by the create constructor; it picks sp_add_category, the empty-name
        /// check and the Create notification.
        /// </summary>
        private bool newCategory;
        /// <summary>
        /// Both views are built in init and disposed by the Dispose override; this one shows only
        /// the category's own jobs, viewAllJobs shows every job with a Selected checkbox.
        /// </summary>
        private GridView viewJobs;
        private GridView viewAllJobs;
        
        /// <summary>
        /// Category being edited; for a new category its Name tracks the text box. Jobs are matched
        /// to it with == against their Category.
        /// </summary>
        private CategoryInfo info;
        public CategoryInfo SelectedCategory { get { return info; } }

        /// <summary>
        /// Caller's list; the form writes Selected on its items and NotifySuccess rewrites their
        /// Category.
        /// </summary>
        private List<JobCategoryInfo> allJobs;

        /// <summary>
        /// Filled by GetScript with jobs now in this category but unchecked, which the script moves
        /// to defaultCategory.
        /// </summary>
        private List<JobCategoryInfo> setDefaultCategory = new List<JobCategoryInfo>();
        /// <summary>
        /// Filled by GetScript with checked jobs that currently belong to another category, which
        /// the script moves into this one.
        /// </summary>
        private List<JobCategoryInfo> setCurrentCategory = new List<JobCategoryInfo>();
        private CategoryInfo defaultCategory;

        /// <summary>
        /// Script from the last GetScript call, reused as the script text of every per-job alert in
        /// NotifySuccess.
        /// </summary>
        private string alterScript = string.Empty;

        /// <summary>
        /// Alter mode: the name box is disabled and the TextChanged handler is called once by hand
        /// but never subscribed, so the category name cannot change. Selected starts true exactly
        /// for jobs already in this category, so an untouched grid yields no update statements.
        /// </summary>
        public JobsInCategoryEditForm(IConnection con, CategoryInfo categoryInfo, List<JobCategoryInfo> allJobs, CategoryInfo defaultCategory)
        {
            InitializeComponent();

            init();

            Connection = con;
            this.defaultCategory = defaultCategory;
            info = categoryInfo;
            textCategoryName.Enabled = false;
            textCategoryName.Text = info.Name;
            DatabaseObject = categoryInfo.Name;
            ActionType = EnumActionType.Alter;
            textCategoryName_TextChanged(this, EventArgs.Empty);

            this.allJobs = allJobs;
            foreach (JobCategoryInfo jc in this.allJobs)
            {
                jc.Selected = jc.Category == info;
            }
            // Binds the label, data source and view to the checkbox's current state before the
            // form is shown.
            checkShowAll_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only matters when editing the default category: the Selected column is locked for jobs
        /// already in it, since unchecking one would reassign it to that same default category.
        /// With no focused row the column is locked too. Column 0 is the Selected column added
        /// first in init.
        /// </summary>
        private void viewAllJobs_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            if (info == defaultCategory)
            {
                JobCategoryInfo jci = viewAllJobs.GetRow(e.FocusedRowHandle) as JobCategoryInfo;
                if (jci != null)
                {
                    viewAllJobs.Columns[0].OptionsColumn.AllowEdit = (jci.Category != defaultCategory);
                    viewAllJobs.Columns[0].OptionsColumn.ReadOnly = (jci.Category == defaultCategory);
                }
                else
                {
                    viewAllJobs.Columns[0].OptionsColumn.AllowEdit = false;
                    viewAllJobs.Columns[0].OptionsColumn.ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Create mode: info starts with an empty name, and the handler is subscribed after the
        /// manual call so later typing keeps info.Name and DatabaseObject in step. Every job starts
        /// unchecked, so only jobs the user checks are moved.
        /// </summary>
        public JobsInCategoryEditForm(IConnection con, List<JobCategoryInfo> allJobs, CategoryInfo defaultCategory)
        {
            InitializeComponent();

            init();

            Connection = con;
            this.defaultCategory = defaultCategory;
            info = new CategoryInfo(string.Empty);
            newCategory = true;
            ActionType = EnumActionType.Create;
            textCategoryName.Text = info.Name;
            textCategoryName_TextChanged(this, EventArgs.Empty);
            textCategoryName.TextChanged += new System.EventHandler(this.textCategoryName_TextChanged);

            this.allJobs = allJobs;
            foreach (JobCategoryInfo jc in this.allJobs)
            {
                jc.Selected = false;
            }
            checkShowAll_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shared by both constructors: registers the name field in the header and builds the two
        /// views, which are added to the grid's view collection and switched by
        /// checkShowAll_CheckedChanged.
        /// </summary>
        private void init()
        {
            doeHeaderControl.Add("&Name:", textCategoryName, out _MissingNameExceptionPlace);

            this.DatabaseType = Global.GetString(typeof(JobsInCategoryEditForm), "Jobs Category");

            this.SetIcon(ActionType, 90);

            viewJobs = new GridView();
            viewJobs.Name = "viewJobs";
            viewJobs.OptionsCustomization.AllowColumnMoving = false;
            viewJobs.OptionsCustomization.AllowFilter = false;
            viewJobs.OptionsCustomization.AllowGroup = false;
            viewJobs.OptionsFilter.AllowColumnMRUFilterList = false;
            viewJobs.OptionsFilter.AllowFilterEditor = false;
            viewJobs.OptionsFilter.AllowMRUFilterList = false;
            viewJobs.OptionsView.ShowGroupPanel = false;

            // viewJobs has a single read-only Name column.
            GridColumn gridColumn = new GridColumn();

            gridColumn.FieldName = "Name";
            gridColumn.Name = "colJob";
            gridColumn.VisibleIndex = 0;
            gridColumn.Caption = Global.GetString(typeof(JobsInCategoryEditForm), "Job");
            SetColumnOptions(gridColumn, true);
            viewJobs.Columns.Add(gridColumn);
            grid.GridControl.ViewCollection.Add(viewJobs);

            viewAllJobs = new GridView();
            viewAllJobs.Name = "viewAllJobs";
            viewAllJobs.OptionsCustomization.AllowColumnMoving = false;
            viewAllJobs.OptionsCustomization.AllowFilter = false;
            viewAllJobs.OptionsCustomization.AllowGroup = false;
            viewAllJobs.OptionsFilter.AllowColumnMRUFilterList = false;
            viewAllJobs.OptionsFilter.AllowFilterEditor = false;
            viewAllJobs.OptionsFilter.AllowMRUFilterList = false;
            viewAllJobs.OptionsView.ShowGroupPanel = false;

            // The only editable column; it must stay first because viewAllJobs_FocusedRowChanged
            // addresses it as Columns[0].
            gridColumn = new GridColumn();
            gridColumn.FieldName = "Selected";
            gridColumn.Name = "colSelected";
            gridColumn.VisibleIndex = 0;
            gridColumn.Caption = Global.GetString(typeof(JobsInCategoryEditForm), "Selected");
            SetColumnOptions(gridColumn, false);
            viewAllJobs.Columns.Add(gridColumn);


            gridColumn = new GridColumn();
            gridColumn.FieldName = "Name";
            gridColumn.Name = "colJob";
            gridColumn.VisibleIndex = 1;
            gridColumn.Caption = Global.GetString(typeof(JobsInCategoryEditForm), "Job");
            SetColumnOptions(gridColumn, true);
            viewAllJobs.Columns.Add(gridColumn);

            gridColumn = new GridColumn();
            gridColumn.FieldName = "Category";
            gridColumn.Name = "colCurrent";
            gridColumn.VisibleIndex = 2;
            gridColumn.Caption = Global.GetString(typeof(JobsInCategoryEditForm), "Current Category");
            SetColumnOptions(gridColumn, true);

            viewAllJobs.Columns.Add(gridColumn);
            grid.GridControl.ViewCollection.Add(viewAllJobs);

            viewAllJobs.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(viewAllJobs_FocusedRowChanged);

            if (SqlPageControl != null)
            {
                this.helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
                this.helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
            }
        }

        /// <summary>
        /// ReadOnly and AllowEdit are always set as opposites; filtering, grouping, moving and
        /// merging are switched off for every column.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMove = false;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
        }

        /// <summary>
        /// The unchecked branch shows info.JobsInCategory, which changes only in NotifySuccess, so
        /// checkbox edits not yet executed do not appear there.
        /// </summary>
        private void checkShowAll_CheckedChanged(object sender, EventArgs e)
        {
            if (checkShowAll.Checked)
            {
                lblSelectJobs.Text = Global.GetString(typeof(JobsInCategoryEditForm), "&Select jobs for this category:");
                grid.DataSource = allJobs;
                grid.GridControl.MainView = viewAllJobs;
            }
            else
            {
                lblSelectJobs.Text = Global.GetString(typeof(JobsInCategoryEditForm), "Jobs in &this category:");
                grid.DataSource = info.JobsInCategory;
                grid.GridControl.MainView = viewJobs;
            }
        }

        /// <summary>
        /// The confirmation prompt appears only after the base check passes; answering No stops
        /// execution.
        /// </summary>
        protected override bool CheckOnExecute(ScriptInfo info)
        {
            bool result = base.CheckOnExecute(info);
            if (result)
            {
                if (!check_Warnings())
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// The form reacts only to job-category notifications on its own connection.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection && trl is JobCategoryTrl;
        }

        /// <summary>
        /// Uses the same test as setDefaultCategory in GetScript. Example: three jobs of this
        /// category unchecked gives "3 jobs will be recategorized as" the default category. Returns
        /// false only when the user answers No.
        /// </summary>
        private bool check_Warnings()
        {
            List<JobCategoryInfo> warnList = new List<JobCategoryInfo>();
            foreach (JobCategoryInfo ji in allJobs)
            {
                if (ji.Category == info && (!ji.Selected))
                {
                    warnList.Add(ji);
                }
            }
            if (warnList.Count > 0)
            {
                if (ConfirmationForm.Show(SQLServerConfirmations.AssignDefaultCategoryToJobWarning, ConfirmationButtons.YesNo, this.Text, Global.GetString(typeof(JobsInCategoryEditForm), "{0} jobs will be recategorized as {1}. Are you sure?", warnList.Count, this.defaultCategory)) == DialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// CloseEditor commits any open cell edit so the last checkbox click reaches Selected
        /// before the jobs are classified.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            viewAllJobs.CloseEditor();
            viewJobs.CloseEditor();

            ScriptInfo scriptInfo = new ScriptInfo();

            // Only a new category needs a name check, since the alter form keeps the existing
            // name; the error is returned without any notification.
            if (newCategory && string.IsNullOrEmpty(this.textCategoryName.Text))
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(JobsInCategoryEditForm), "Missing Category Name"), Global.GetString(typeof(JobsInCategoryEditForm), "You must set a category name"), pageGeneral, _MissingNameExceptionPlace, null);
                errorProvider.SetError(_MissingNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
                return scriptInfo;
            }

            // Cleared on every call so repeated script generation starts from the current checkbox
            // state only.
            setDefaultCategory.Clear();
            setCurrentCategory.Clear();
            // Example: a job in this category left unchecked goes to setDefaultCategory, a job in
            // another category that is checked goes to setCurrentCategory, and all other jobs
            // produce no statement.
            foreach (JobCategoryInfo ji in allJobs)
            {
                if ((ji.Category == info) && (ji.Selected == false))
                {
                    setDefaultCategory.Add(ji);
                }
                else if ((ji.Category != info) && (ji.Selected == true))
                {
                    setCurrentCategory.Add(ji);
                }
            }
            StringBuilder sb = new StringBuilder();
            if (newCategory)
            {
                // The category is created first so the later sp_update_job calls can assign jobs
                // to it.
                sb.AppendFormat("EXEC msdb.dbo.sp_add_category @class = N'JOB', @type = N'LOCAL', @name = N'{0}'", info.Name.DuplicateQuotas());
                sb.AppendLine();
            }

            foreach (JobCategoryInfo ji in setDefaultCategory)
            {
                sb.AppendFormat("EXEC msdb.dbo.sp_update_job @job_name=N'{0}', @category_name=N'{1}'", ji.Name.DuplicateQuotas(), defaultCategory.Name.DuplicateQuotas());
                sb.AppendLine();
            }
            foreach (JobCategoryInfo ji in setCurrentCategory)
            {
                sb.AppendFormat("EXEC msdb.dbo.sp_update_job @job_name=N'{0}', @category_name=N'{1}'", ji.Name.DuplicateQuotas(), info.Name.DuplicateQuotas());
                sb.AppendLine();
            }

            // One notification for the category (Create for a new category, Alter otherwise)
            // carries the whole script, including the per-job statements.
            JobCategoryTrl trl = JobCategoryTrl.GetJobCategoryTrl(Connection, info.Name);
            // Kept so NotifySuccess can attach the same script to each job alert.
            alterScript = sb.ToString();
            NotificationInfo activityInfo = new NotificationInfo(newCategory ? ObjectActivity.Create : ObjectActivity.Alter, trl);
            activityInfo.Append(alterScript);
            scriptInfo.NotificationInfo.Add(activityInfo);
            return scriptInfo;
        }

        private void textCategoryName_TextChanged(object sender, EventArgs e)
        {
            DatabaseObject = textCategoryName.Text;
            info.Name = textCategoryName.Text;
        }

        /// <summary>
        /// Runs after a successful execution: each moved job gets its own Alter alert, then the
        /// in-memory categories are updated to match what the script did.
        /// </summary>
        protected override void NotifySuccess()
        {
            base.NotifySuccess();

            foreach (JobCategoryInfo ji in setDefaultCategory)
            {
                NotificationManager.DBObjectAlert(this, JobTrl.GetJobTrl(Connection, ji.Name, ji.ID), ObjectActivity.Alter, null, alterScript, null); 
            }
            foreach (JobCategoryInfo ji in setCurrentCategory)
            {
                NotificationManager.DBObjectAlert(this, JobTrl.GetJobTrl(Connection, ji.Name, ji.ID), ObjectActivity.Alter, null, alterScript, null); 
            }

            // Jobs dropped from this category move to the default category's list.
            foreach (JobCategoryInfo ji in setDefaultCategory)
            {
                info.JobsInCategory.Remove(ji);
                ji.Category = defaultCategory;
                defaultCategory.JobsInCategory.Add(ji);
            }
            foreach (JobCategoryInfo ji in setCurrentCategory)
            {
                // The old category must be read before Category is overwritten, otherwise the job
                // would be removed from the wrong list.
                ji.Category.JobsInCategory.Remove(ji);
                ji.Category = info;
                info.JobsInCategory.Add(ji);
            }
        }
    }
}
