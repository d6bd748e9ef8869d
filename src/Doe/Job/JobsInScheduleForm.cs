/*
 * Lists, in a non-editable grid, the jobs held by a SchedulePropertiesForPick, whose Jobs
 * collection is bound directly as the grid's data source. The designer code turns off automatic
 * columns, so the constructor builds four columns by hand and then binds the data. Focus changes
 * in the grid decide whether the Edit button is enabled. Edit opens the job editor for the focused
 * row, and after a saved change it reloads that job's description and category into the row object
 * and redraws the grid. OK and Cancel only set the dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.Util;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;

namespace Quest.Toad.SqlServer.Doe.Job
{
	/// <summary>
	/// Lists the jobs that reference a schedule.
	/// </summary>
	internal sealed class JobsInScheduleForm : Quest.Toad.SqlServer.Doe.Base.BaseFormModal
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Label lblAvail;
		private BaseGridControl grid;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.SimpleButton btnOK;
		private DevExpress.XtraEditors.SimpleButton m_btnEdit;
		/// <summary>
		/// Assigned in the constructor by casting the grid's main view; if that view were not a
		/// GridView it would be null and the option setters after it would throw.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView gridSchedulesView;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobsInScheduleForm));
			this.lblAvail = new System.Windows.Forms.Label();
			this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_btnEdit = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// lblAvail
			// 
			resources.ApplyResources(this.lblAvail, "lblAvail");
			this.globalImageListManager.SetGlobalImages(this.lblAvail, null);
			this.helpTopicProvider.SetHelpFile(this.lblAvail, "");
			this.helpTopicProvider.SetHelpTopic(this.lblAvail, "");
			this.lblAvail.Name = "lblAvail";
			// 
			// grid
			// 
			this.grid.AllowCardView = false;
			this.grid.AllowDeleteRow = false;
			this.grid.AllowFilter = ((Quest.Toad.Grid.SettingOverride)(((Quest.Toad.Grid.SettingOverride.None 
            | Quest.Toad.Grid.SettingOverride.Disabled) 
            | Quest.Toad.Grid.SettingOverride.Enabled)));
			this.grid.AllowFooter = ((Quest.Toad.Grid.SettingOverride)(((Quest.Toad.Grid.SettingOverride.None 
            | Quest.Toad.Grid.SettingOverride.Disabled) 
            | Quest.Toad.Grid.SettingOverride.Enabled)));
			this.grid.AllowGroup = ((Quest.Toad.Grid.SettingOverride)(((Quest.Toad.Grid.SettingOverride.None 
            | Quest.Toad.Grid.SettingOverride.Disabled) 
            | Quest.Toad.Grid.SettingOverride.Enabled)));
			this.grid.AllowInsertRow = false;
			this.grid.AllowSort = ((Quest.Toad.Grid.SettingOverride)(((Quest.Toad.Grid.SettingOverride.None 
            | Quest.Toad.Grid.SettingOverride.Disabled) 
            | Quest.Toad.Grid.SettingOverride.Enabled)));
			resources.ApplyResources(this.grid, "grid");
			this.grid.AutoBestFit = ((Quest.Toad.Grid.SettingOverride)(((Quest.Toad.Grid.SettingOverride.None 
            | Quest.Toad.Grid.SettingOverride.Disabled) 
            | Quest.Toad.Grid.SettingOverride.Enabled)));
			this.grid.AutoPopulateColumns = false;
			this.grid.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.grid.ConfirmationRowDeletion = false;
			this.grid.Connection = null;
			this.grid.Editable = false;
			this.helpTopicProvider.SetHelpFile(this.grid, "");
			this.helpTopicProvider.SetHelpTopic(this.grid, "");
			this.grid.Name = "grid";
			this.grid.ShowContextMenu = false;
			this.grid.UseEmbeddedNavigator = false;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
			this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
			this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.globalImageListManager.SetGlobalImages(this.btnOK, null);
			this.helpTopicProvider.SetHelpFile(this.btnOK, "");
			this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
			this.btnOK.Name = "btnOK";
			// 
			// m_btnEdit
			// 
			resources.ApplyResources(this.m_btnEdit, "m_btnEdit");
			this.globalImageListManager.SetGlobalImages(this.m_btnEdit, null);
			this.helpTopicProvider.SetHelpFile(this.m_btnEdit, "");
			this.helpTopicProvider.SetHelpTopic(this.m_btnEdit, "");
			this.m_btnEdit.Name = "m_btnEdit";
			this.m_btnEdit.Click += new System.EventHandler(this.m_btnEdit_Click);
			// 
			// JobsInScheduleForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.m_btnEdit);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.lblAvail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "JobsInScheduleForm";
			this.Opacity = 1;
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Constructor
		public JobsInScheduleForm(SchedulePropertiesForPick prop)
		{
			InitializeComponent();
			// A localized format string with the schedule's name filled into {0}.
			Text = Global.GetString(typeof(JobsInScheduleForm), "Jobs Referencing Schedule '{0}'", prop.Name);
			// A one-element array, so the icon goes through the composite-index overload.
			SetIcon(new int[]{460});

			gridSchedulesView = grid.GridControl.MainView as GridView;
			gridSchedulesView.OptionsDetail.EnableMasterViewMode = false;
			gridSchedulesView.OptionsBehavior.ImmediateUpdateRowPosition = true;
			gridSchedulesView.OptionsCustomization.AllowColumnMoving = false;
			gridSchedulesView.OptionsCustomization.AllowFilter = false;
			gridSchedulesView.OptionsCustomization.AllowSort = true;
			gridSchedulesView.OptionsCustomization.AllowGroup = false;
			gridSchedulesView.OptionsNavigation.AutoMoveRowFocus = true;

			GridColumn colName = new GridColumn();
			GridColumn colEnabled = new GridColumn();
			GridColumn colDescrition = new GridColumn();
			GridColumn colCat = new GridColumn();

			// Field names must match property names of the items in prop.Jobs for the cells to be
			// filled.
			colName.FieldName = "Name";
			colName.Name = "gridScheduleColName";
			colName.VisibleIndex = 0;
			colName.Width = 80;
			colName.Caption = Global.GetString(typeof(JobsInScheduleForm), "Name");
			SetColumnOptions(colName, false);

			colEnabled.FieldName = "Enabled";
			colEnabled.Name = "gridScheduleColEnabled";
			colEnabled.VisibleIndex = 1;
			colEnabled.Width = 30;
			colEnabled.Caption = Global.GetString(typeof(JobsInScheduleForm), "Enabled");
			SetColumnOptions(colEnabled, false);
			
			colCat.FieldName = "Category";
			colCat.Name = "gridScheduleColCat";
			colCat.VisibleIndex = 2;
			colCat.Width = 80;
			colCat.Caption = Global.GetString(typeof(JobsInScheduleForm), "Category");
			SetColumnOptions(colCat, false);

			colDescrition.FieldName = "Description";
			colDescrition.Name = "gridScheduleColDes";
			colDescrition.VisibleIndex = 3;
			colDescrition.Width = 160;
			colDescrition.Caption = Global.GetString(typeof(JobsInScheduleForm), "Description");
			// Only Description is passed true; the other three columns keep AllowEdit on at column
			// level.
			SetColumnOptions(colDescrition, true);

			gridSchedulesView.Columns.AddRange(new GridColumn[] { colName, colEnabled, colCat, colDescrition});
			
			// Binding follows column creation; invalidateButtons is called once here because the
			// handler only runs on later focus changes.
			grid.DataSource = prop.Jobs;
			grid.GridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(GridView_FocusedRowChanged);
			invalidateButtons();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// readOnly sets ReadOnly and AllowEdit as opposites; every column can be resized but not
		/// moved or filtered.
		/// </summary>
		private static void SetColumnOptions(GridColumn gc, bool readOnly)
		{
			gc.OptionsColumn.ReadOnly = readOnly;
			gc.OptionsColumn.AllowEdit = !readOnly;
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
			gc.OptionsColumn.AllowMove = false;
			gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
		}
		#endregion

		private void GridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			invalidateButtons();
		}

		private void m_btnEdit_Click(object sender, System.EventArgs e)
		{
			// With no focused data row, or a row of another type, prop is null and the click does
			// nothing.
			JobPropertiesForPick prop  = grid.GridView.GetRow(grid.GridView.FocusedRowHandle) as JobPropertiesForPick;
			if (prop != null)
			{
				JobTrl trl = JobTrl.GetJobTrl(prop.Connection, prop.Name, prop.ID);
				// Only a true result from the editor updates the row; on false the row stays as it
				// was.
				if (JobEditForm.AlterJob(trl))
				{
					//Change value in "Parent"
					JobPropertiesTrl trlProperty = new JobPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection);
					trlProperty.InvalidateCache();
					prop.Description = trlProperty.JobDescription;
					prop.Category = trlProperty.Category;

					// The row object was changed in place, so the grid has to be told to redraw.
					grid.RefreshDataSource();
				}
			}
		}

		private void invalidateButtons()
		{
			// Negative row handles mean no data row is focused, as with an empty list, so Edit is
			// disabled.
			this.m_btnEdit.Enabled = grid.GridView.FocusedRowHandle >= 0;
		}
	}
}
