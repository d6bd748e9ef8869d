/*
 * Shows the job categories of one connection in a read-only two-column grid of name and job count,
 * and lets the user view a category's jobs, add a category or drop categories. The constructor
 * builds the grid columns and wires events, then Initialize loads every category and its jobs,
 * picks the default category, builds one sorted list of all jobs and binds the grid. View and Add
 * open JobsInCategoryEditForm with the shared job list and default category. Delete hands one drop
 * object per selected category to a drop dialog, and DBObjectDropNotification then moves the
 * dropped category's jobs to the default category and removes its row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Quest.Toad.Util;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Grid;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.ActionHandler;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Jobs;

namespace Quest.Toad.SqlServer.Doe.JobCategories
{
	public class JobCategoriesEditForm : BaseDialogForm, IDBObjectEventSink
	{
        #region Controls
        private ButtonPanelControl btnPanelOkHelp;
        private BaseGridControl grid;
        private SimpleButton btnView;
        private SimpleButton btnAdd;
        private SimpleButton btnDelete;
        #endregion

        #region Private data

        /// <summary>
        /// Main GridView of the grid, taken in the constructor; every handler reads the focused row
        /// through it, so it must be set before any event fires.
        /// </summary>
        private GridView view = null;
        /// <summary>
        /// Serves as the grid's data source. Add and the drop notification change it in place and
        /// then refresh the grid, so what the grid shows is always this list.
        /// </summary>
        private List<CategoryInfo> categoriesInfo = new List<CategoryInfo>();
        /// <summary>
        /// Filled only once, in Initialize, from the jobs of every category. The same list object
        /// is passed to each JobsInCategoryEditForm.
        /// </summary>
        private List<JobCategoryInfo> allJobs = new List<JobCategoryInfo>(); // to simplify searching should be sorted
        /// <summary>
        /// Category whose jobs list receives the jobs of a dropped category. It is also named in
        /// the delete warning and passed to the child forms.
        /// </summary>
        private CategoryInfo defaultCategory;
        private Quest.Toad.Db.IConnection connection = null;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Public methods and Properties

        /// <summary>
        /// Connection of Job
        /// </summary>
        public Quest.Toad.Db.IConnection Connection
        {
            get { return connection; }
            set
            {
                // Only stores the value; nothing is reloaded here, and the caption and categories
                // change only when SetFormCaption or Initialize run again.
                if (connection != value)
                {
                    connection = value;
                }
            }
        }

        /// <summary>
        /// Sets dialog's title with the specific value
        /// </summary>
        /// <param name="text">New text value</param>
        protected virtual void SetFormCaption(string text)
        {
            // With a connection the caption becomes "text - connection name", e.g. "Manage Job
            // Categories - Server1"; without one the text is used alone.
            if (this.Connection != null)
            {
                this.Text = Global.GetString(typeof(JobCategoriesEditForm), "{0} - {1}", text,
                    this.Connection.Name
                    );
            }
            else
            {
                this.Text = text;
            }
        }

		/// <summary>
		/// Steps run in order: InitializeComponent creates the grid before its view is read, and
		/// the connection is stored before Initialize reads it. If any step throws, the form is
		/// closed and the exception is reported.
		/// </summary>
		public JobCategoriesEditForm(Quest.Toad.Db.IConnection con) : base()
		{
			try
			{
				InitializeComponent();
				GridColumn colName = new GridColumn();
                colName.Caption = Global.GetString(typeof(JobCategoriesEditForm), "Name");
				colName.FieldName = "Name";
				colName.Name = "colName";
                colName.OptionsColumn.AllowEdit = false;
                colName.OptionsColumn.AllowFocus = false;
                colName.OptionsColumn.AllowMove = false;
                colName.OptionsColumn.ReadOnly = true;
                colName.OptionsColumn.ShowInCustomizationForm = false;
                colName.OptionsFilter.AllowAutoFilter = false;
                colName.OptionsFilter.AllowFilter = false;
				colName.Visible = true;
				colName.VisibleIndex = 0;

                GridColumn colNumber = new GridColumn();
                colNumber.Caption = Global.GetString(typeof(JobCategoriesEditForm), "Number of Jobs in Category");
                colNumber.FieldName = "Number";
                colNumber.Name = "colNumber";
                colNumber.OptionsColumn.AllowEdit = false;
                colNumber.OptionsColumn.AllowFocus = false;
                colNumber.OptionsColumn.AllowMove = false;
                colNumber.OptionsColumn.ReadOnly = true;
                colNumber.OptionsColumn.ShowInCustomizationForm = false;
                colNumber.OptionsFilter.AllowAutoFilter = false;
                colNumber.OptionsFilter.AllowFilter = false;
                colNumber.Visible = true;
                colNumber.VisibleIndex = 1;

				// Columns are added by hand because the designer turns AutoPopulateColumns off.
				view = grid.GridControl.MainView as GridView;
                view.Columns.Add(colName);
                view.Columns.Add(colNumber);
                view.OptionsDetail.EnableMasterViewMode = false;
                // Multi-select is off, so the selection the Delete handler loops over holds a
                // single row.
                view.OptionsSelection.MultiSelect = false;
                view.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect; ;

				btnPanelOkHelp.OKButtonClick += new System.EventHandler(btnPanelOkHelp_OKButtonClick);
				view.FocusedRowChanged += new FocusedRowChangedEventHandler(view_FocusedRowChanged);

                this.connection = con;

                // The icon comes from a fixed slot of the global image list; if that slot is
                // empty, the default icon stays.
                Image tmp = Global.ImageList.Images[90];
                if (tmp != null)
                {
                    Bitmap bmp = new Bitmap(tmp);
                    this.Icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
                    this.UseDefaultIcon = false;
                }

                // Runs last, after the grid, the view and the connection are ready.
                Initialize();
			} 
			catch (Exception ex)
			{
				this.Close();
                NotificationManager.Exception(this, ex);
			}
		}

        private void btnPanelOkHelp_OKButtonClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

		private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			// Negative row handles mean no data row is focused, so View and Delete are enabled
			// only while a real category row has focus.
			this.btnView.Enabled = view.FocusedRowHandle >= 0;
            this.btnDelete.Enabled = view.FocusedRowHandle >= 0;
		}

        /// <summary>
        /// Initialization
        /// </summary>
        protected void Initialize()
        {
            // The category names and the default category name come from the category list object,
            // and the job-count object fills each CategoryInfo with its jobs.
            CategoryListTrl categoryList = CategoryListTrl.GetCategoryListTrl(Connection);
            List<string> sCategories = categoryList.CategoryList;
            string sDefaultCategory = CategoryListTrl.GetCategoryListTrl(Connection).DefaultCategory;

            JobCategoryInfoTrl jobCategoryInfoTrl = JobCategoryInfoTrl.GetJobCategoryInfoTrl(Connection);
            CategoryInfo catInfo;
            foreach (string s in sCategories)
            {
                catInfo = new CategoryInfo(s);
                jobCategoryInfoTrl.SetJobsInCategory(catInfo);
                // The default is matched by exact, case-sensitive string comparison.
                if (s == sDefaultCategory)
                {
                    defaultCategory = catInfo;
                }
                categoriesInfo.Add(catInfo);
            }
            if (defaultCategory == null)
            {
                // If no name matched, the first category loaded becomes the default. An empty list
                // makes this index throw, and the constructor's catch then closes the form.
                defaultCategory = categoriesInfo[0];
            }

            // Sorting happens after the default is picked; it reorders the list but does not
            // change which object defaultCategory refers to.
            categoriesInfo.Sort();
            foreach (CategoryInfo ci in categoriesInfo)
            {
                allJobs.AddRange(ci.JobsInCategory);
            }
            allJobs.Sort();
            // The list object itself is bound, so later Add and Remove calls on it appear after
            // RefreshDataSource.
            grid.DataSource = categoriesInfo;

            SetFormCaption(Global.GetString(typeof(JobCategoriesEditForm), "Manage Job Categories"));
        }

        private void btnView_Click(object sender, System.EventArgs e)
        {
            if (view.FocusedRowHandle >= 0)
            {
                JobsInCategoryEditForm frm = null;
                try
                {
                    // The focused CategoryInfo is passed to the child form. On OK the grid is only
                    // redrawn from the same objects and nothing is reloaded from the server.
                    CategoryInfo ci = view.GetRow(view.FocusedRowHandle) as CategoryInfo;
                    frm = new JobsInCategoryEditForm(Connection, ci, allJobs, defaultCategory);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        this.grid.GridControl.RefreshDataSource();
                    }
                }
#pragma warning disable 0168
                catch (Exception exp)
                {
                    NotificationManager.Exception(this, exp);
                }
                finally
                {
                    if (frm != null)
                    {
                        frm.Dispose();
                    }
                }
#pragma warning restore 0168
            }
        }

        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            JobsInCategoryEditForm frm = null;
            try
            {
                // This overload opens the child form for a new category, which is then read back
                // from SelectedCategory.
                frm = new JobsInCategoryEditForm(Connection, allJobs, defaultCategory );
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // update information
                    categoriesInfo.Add(frm.SelectedCategory);
                    // After sorting, the new entry is found by name so it can be focused. For
                    // example, adding "B" to [A, C] gives index 1, which GetRowHandle turns into a
                    // row handle.
                    categoriesInfo.Sort();
                    int ind = categoriesInfo.FindIndex(ci => ci.Name == frm.SelectedCategory.Name);
                    // The refresh, focus change and selection are wrapped in BeginUpdate and
                    // EndUpdate so the grid repaints once.
                    this.grid.GridControl.BeginUpdate();
                    this.grid.GridControl.RefreshDataSource();
                    this.grid.GridView.FocusedRowHandle = this.grid.GridView.GetRowHandle(ind);
                    this.grid.GridView.SelectRow(this.grid.GridView.FocusedRowHandle);
                    this.grid.GridControl.EndUpdate();
                }
            }
#pragma warning disable 0168
            catch (Exception exp)
            {
                NotificationManager.Exception(this, exp);
            }
            finally
            {
                if (frm != null)
                {
                    frm.Dispose();
                }
            }
#pragma warning restore 0168
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (view.FocusedRowHandle >= 0)
            {
                SqlServerDropEditForm2 frm = null;
                try
                {
                    // The form subscribes only while the drop dialog is open, so
                    // DBObjectDropNotification gets the drops that dialog performs. The finally
                    // block unsubscribes even after the early return.
                    NotificationManager.AddSubscriber(this);
                    List<Quest.Toad.Trl.ITrl> trls = new List<Quest.Toad.Trl.ITrl>();
                    CategoryInfo ci;
                    foreach (int index in view.GetSelectedRows())
                    {
                        ci = view.GetRow(index) as CategoryInfo;
                        // A category that still holds jobs needs confirmation. Answering No
                        // cancels the whole delete before the drop dialog is shown.
                        if (ci.Number > 0)
                        {
                            if (ConfirmationForm.Show(SQLServerConfirmations.DeleteCategoryWithJobsWarning, ConfirmationButtons.YesNo, this.Text,
                                Global.GetString(typeof(JobCategoriesEditForm), "Job category '{0}' has {1} job(s) in it. They will be recategorized as {2}. Are you sure?"
                                , ci.Name, ci.Number, this.defaultCategory.Name)) == DialogResult.No)
                            {
                                return;
                            }
                        }
                        if (ci != null)
                        {
                            // One drop object is made for each selected category, keyed by its
                            // name.
                            trls.Add(JobCategoryTrl.GetJobCategoryTrl(Connection, ci.Name));
                        }
                    }

                    frm = new SqlServerDropEditForm2();
                    frm.SetIcon(new int[] { 138, 90 });
                    frm.Connection = Connection;
                    frm.FormTrls.AddRange(trls);

                    // The dialog runs the drop itself; this form learns the outcome only through
                    // the drop notification.
                    frm.ShowDialog();
                }
#pragma warning disable 0168
                catch (Exception exp)
                {
                    NotificationManager.Exception(this, exp);
                }
                finally
                {
                    if (frm != null)
                    {
                        frm.Dispose();
                    }
                    NotificationManager.RemoveSubscriber(this);
                }
#pragma warning restore 0168
            }
        }

        #region IDBObjectEventSink methods
        public void DBObjectDropNotification(object sender, DBObjectEventArgs args)
        {
            // Only reacts to drops on this same connection object whose type is "JOBCATEGORY". The
            // parser's Schema value is used as the category name.
            if (args.Connection == Connection && args.Trl.Parser.Type == "JOBCATEGORY")
            {
                CategoryInfo ci = null;
                foreach (CategoryInfo c in categoriesInfo)
                {
                    if (c.Name == args.Trl.Parser.Schema)
                    {
                        ci = c;
                        break;
                    }
                }
                if (ci != null)
                {
                    // The dropped category's jobs are reassigned to the default category and added
                    // to its list, the same move the delete warning describes.
                    foreach (JobCategoryInfo ji in ci.JobsInCategory)
                    {
                        ji.Category = defaultCategory;
                        defaultCategory.JobsInCategory.Add(ji);
                    }
                    categoriesInfo.Remove(ci);
                    this.grid.GridControl.RefreshDataSource();
                }
            }
        }

        public void DBObjectCreateNotification(object sender, DBObjectEventArgs args)
        { }

        public void DBObjectAlterNotification(object sender, DBObjectEventArgs args)
        { }

        /// <summary>
        /// Returns null instead of paths; this form receives drop events through the AddSubscriber
        /// call in btnDelete_Click.
        /// </summary>
        public object[] GetListenPaths()
        {
            return null;
        }
        #endregion
        #region other methods
        /// <summary>
        /// Linear search through every category's jobs that returns the first category containing
        /// an exact name match, or an empty string if none does.
        /// </summary>
        public string GetJobCategory(string jobName)
        {
            foreach (CategoryInfo ci in categoriesInfo)
            {
                foreach (JobCategoryInfo ji in ci.JobsInCategory)
                {
                    if (ji.Name == jobName)
                    {
                        return ci.Name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Names come out in the grid's current order, which is sorted after Initialize and after
        /// each Add.
        /// </summary>
        public List<string> GetCategoriesList()
        {
            List<string> cis = new List<string>(categoriesInfo.Count );
            foreach (CategoryInfo ci in categoriesInfo )
            {
                cis.Add(ci.Name);
            }
            return cis;
        }

        /// <summary>
        /// Name of the focused category, or an empty string when no row is focused or GetRow
        /// throws.
        /// </summary>
        public string CategoryName
        {
            get
            {
                CategoryInfo ci = null;
                if (view.FocusedRowHandle >= 0)
                {
                    try
                    {
                        ci = view.GetRow(view.FocusedRowHandle) as CategoryInfo;
                        
                    }
                    catch
                    {
                        return string.Empty;
                    }
                    return ci.Name;
                }

                return string.Empty;
            }
        }
        #endregion
        #endregion

        #region Dispose Methods
        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed designer components are released, and only when disposing; the base
            // form then cleans up the rest.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Form designer source
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobCategoriesEditForm));
            this.btnPanelOkHelp = new Quest.Toad.Controls.ButtonPanelControl();
            this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnView = new DevExpress.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // btnPanelOkHelp
            // 
            this.btnPanelOkHelp.ButtonDistance = 8;
            this.btnPanelOkHelp.ButtonMargin = 4;
            this.btnPanelOkHelp.ButtonOkExtendedSizeOn = false;
            this.btnPanelOkHelp.ButtonType = Quest.Toad.Controls.ButtonPanelType.OkCancelHelp;
            this.btnPanelOkHelp.DefaultResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnPanelOkHelp, "btnPanelOkHelp");
            this.btnPanelOkHelp.DrawSeparator = true;
            this.btnPanelOkHelp.Expanded = false;
            this.helpTopicProvider.SetHelpFile(this.btnPanelOkHelp, "");
            this.helpTopicProvider.SetHelpTopic(this.btnPanelOkHelp, "");
            this.btnPanelOkHelp.Name = "btnPanelOkHelp";
            // 
            // grid
            // 
            this.grid.AllowCardView = false;
            this.grid.AllowDeleteRow = false;
            this.grid.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
            this.grid.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            this.grid.AllowInsertRow = false;
            resources.ApplyResources(this.grid, "grid");
            this.grid.AutoPopulateColumns = false;
            this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grid.ConfirmationRowDeletion = false;
            this.grid.Connection = null;
            this.grid.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.ShowContextMenu = false;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.UseEmbeddedNavigator = false;
            // 
            // btnView
            // 
            resources.ApplyResources(this.btnView, "btnView");
            this.globalImageListManager.SetGlobalImages(this.btnView, null);
            this.helpTopicProvider.SetHelpFile(this.btnView, "");
            this.helpTopicProvider.SetHelpTopic(this.btnView, "");
            this.btnView.Name = "btnView";
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.globalImageListManager.SetGlobalImages(this.btnAdd, null);
            this.helpTopicProvider.SetHelpFile(this.btnAdd, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAdd, "");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.globalImageListManager.SetGlobalImages(this.btnDelete, null);
            this.helpTopicProvider.SetHelpFile(this.btnDelete, "");
            this.helpTopicProvider.SetHelpTopic(this.btnDelete, "");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // JobCategoriesEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.btnView);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnPanelOkHelp);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "3");
            this.Name = "JobCategoriesEditForm";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


    }
}
