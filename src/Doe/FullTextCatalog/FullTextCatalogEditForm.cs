/*
 * Edits a SQL Server full-text catalog. Initialize picks one of two setup paths from ActionType:
 * Create starts from an empty FullTextCatalogProperties, while Alter and CreateLike load one from
 * the existing FullTextCatalogTrl. That object is the shared state behind the property grid, the
 * two-pane table/view grids and the schedule grid. The schedule buttons change its schedule list
 * through ScheduleEditForm and then refresh the grid. GetScript copies the name control and the
 * selected objects into it, validates, and turns it into notification entries. Execute sets
 * _executeScript for the length of base.Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Grid;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
	public partial class FullTextCatalogEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// Sets the three schedule button captions through Global.GetString, keyed by the form type
		/// and the literal text; the ampersand marks the access key.
		/// </summary>
		public FullTextCatalogEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.btnNew.Text = Global.GetString(typeof(FullTextCatalogEditForm), @"&New");
			this.btnEdit.Text = Global.GetString(typeof(FullTextCatalogEditForm), @"&Edit");
			this.btnDelete.Text = Global.GetString(typeof(FullTextCatalogEditForm), @"&Delete");

			// Turns off the inherited job page; population schedules are handled on
			// pagePopulationSchedule through its New, Edit and Delete buttons.
			ShowJobPage = false; 
		}

		/// <summary>
		/// Both conditions must hold: the TRL must share this form's connection and be a
		/// FullTextCatalogTrl.
		/// </summary>
		protected override bool HandleType(ITrl trl)
		{
			return trl.Connection == this.Connection && trl is FullTextCatalogTrl;
		}

		protected override void  Initialize()
		{
			// Base initialization runs before the code below reads Connection, ActionType and Trl.
			base.Initialize();

            this.DatabaseType = DoeUtils.GetGlobalizedName(Db.ToadObjectType.FullTextCatalog);
			// Script caching is on only when the server's major version is 9 or higher.
			ScriptCashing = (Connection.Version.Major >= 9);

			// Alter and CreateLike share the loading path, and only Create starts empty. The
			// objects page caption reads "Tables/Views" from major version 9 and "Tables" below
			// it.
			if (ActionType != Common.Enums.EnumActionType.Create)
			{
				InitializeAlterAndCreateLikeFullTextCatalogsDialog();
				if (this.Connection.Version.Major >= 9)
				{
					this.pageDatabaseObject.Text = Global.GetString(typeof(FullTextCatalogEditForm), @"Tables/Views");
				}
				else
				{
					this.pageDatabaseObject.Text = Global.GetString(typeof(FullTextCatalogEditForm), @"Tables");
				}
			}
			else
			{
				InitializeNewFullTextCatalogsDialog();
			}

			// Must follow the branch above, because each branch assigns
			// _fullTextCatalogsProperties.
			this.baseGridOptions.SelectedObject = _fullTextCatalogsProperties;
			this.baseGridOptions.ToolbarVisible = false;
		}

		/// <summary>
		/// Create path: the properties object is built from Trl alone, and the objects and schedule
		/// pages stay hidden. ObjectNameChanged is hooked only on this path, so typing a name keeps
		/// DatabaseObject current.
		/// </summary>
		private void InitializeNewFullTextCatalogsDialog()
		{
			_fullTextCatalogsProperties = new FullTextCatalogProperties(Trl);
			this.pageDatabaseObject.ShowPage = false;
			this.pagePopulationSchedule.ShowPage = false;
			this.objectNameFullTextCatalogs.ActivateControl(Trl);
			this.objectNameFullTextCatalogs.ObjectNameChanged += new EventHandler(objectNameFullTextCatalogs_ObjectNameChanged);
		}

		/// <summary>
		/// Copies database, name and schema from the name control and the right-hand grid's Result
		/// into the properties object. GetScript calls it first, so validation and script
		/// generation both see the current UI values.
		/// </summary>
		private void UpdateFullTextCatalogProperties()
		{
			_fullTextCatalogsProperties.Database = objectNameFullTextCatalogs.DatabaseName;
			_fullTextCatalogsProperties.Name = objectNameFullTextCatalogs.ObjectName;
			_fullTextCatalogsProperties.Owner = objectNameFullTextCatalogs.SchemaName;
			_fullTextCatalogsProperties.AssignedObjectProperties = baseDoubleGridObjects.Result;
		}

		/// <summary>
		/// CreateLike hides the objects and schedule pages as Create does, while Alter turns on
		/// AutoCommit. Both then load the properties with the current ActionType, fill the name
		/// control from them, and build the object and schedule grids.
		/// </summary>
		private void InitializeAlterAndCreateLikeFullTextCatalogsDialog()
		{
			if (ActionType == Common.Enums.EnumActionType.CreateLike)
			{
				this.pageDatabaseObject.ShowPage = false;
				this.pagePopulationSchedule.ShowPage = false;
			}
			else
			{
				this.AutoCommit = true;
			}

			_fullTextCatalogsProperties = new FullTextCatalogProperties(this.ActionType, this.Trl as FullTextCatalogTrl);

			this.objectNameFullTextCatalogs.ActivateControl(_fullTextCatalogsProperties.Database, 
															_fullTextCatalogsProperties.Owner, 
															_fullTextCatalogsProperties.Name,
															this.Trl, 
															this.ActionType,
															true);

			this.ActivationGridObjectProperties();
			this.gridSchedule.GridDoubleClick += new ToadGridControl.GridDoubleClickHandler(this.gridSchedule_GridDoubleClick);
			this.LoadSchedulePage();
		}

		/// <summary>
		/// Converts the screen mouse position to grid coordinates and hit-tests it. Only a data row
		/// (handle 0 or more) opens the edit dialog; negative handles, such as no row under the
		/// pointer, are ignored.
		/// </summary>
		private void gridSchedule_GridDoubleClick(object sender, ToadGridControl.GridDoubleClickArgs args)
		{
			Point p = gridSchedule.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));
			GridHitInfo info = _gridVieSchedules.CalcHitInfo(p);
			int selectedItem = info.RowHandle;
			if (selectedItem >= 0)
			{
				btnEditPopulationSchedule_Click(sender, new EventArgs());
			}
		}

		/// <summary>
		/// Clears earlier error icons, then runs three independent checks. Each failed check adds a
		/// ScriptError and sets an icon. Returns true only when no error was added. Example:
		/// CreateLike with an empty name and nothing changed adds both name errors. The second
		/// SetError on the same control replaces the first message.
		/// </summary>
		private bool CheckForErrors(ScriptInfo script)
		{
			errorProvider.Clear();

			if (string.IsNullOrEmpty(_fullTextCatalogsProperties.Name))
			{
				ScriptError error = new ScriptError(Global.GetString(typeof(FullTextCatalogEditForm), @"Missing Name"),
					Global.GetString(typeof(FullTextCatalogEditForm), @"You must specify a full text catalogs name"),
					this.pageGeneral,
					this.objectNameFullTextCatalogs.MissingNameExceptionPlace,
					null);

				errorProvider.SetError(objectNameFullTextCatalogs.MissingNameExceptionPlace, error.Description);
				script.Errors.Add(error);
			}

			// CreateLike needs either the catalog name or the database changed.
			if(ActionType == EnumActionType.CreateLike && !this._fullTextCatalogsProperties.IsFullTextCatalogNameChanged && !_fullTextCatalogsProperties.IsDataBaseNameChanged)
			{
				ScriptError error = new ScriptError(Global.GetString(typeof(FullTextCatalogEditForm), @"Invalid Name"),
					Global.GetString(typeof(FullTextCatalogEditForm), @"This full-text catalog already exists. Please specify a different full-text catalog name."),
					this.pageGeneral,
					this.objectNameFullTextCatalogs.MissingNameExceptionPlace,
					null);

				errorProvider.SetError(objectNameFullTextCatalogs.MissingNameExceptionPlace, error.Description);
				script.Errors.Add(error);
			}

			// Duplicate schedule names are checked only for Alter; a true result from
			// CheckForErrorsForSchedulePage counts as an error.
			if (ActionType == EnumActionType.Alter & this._fullTextCatalogsProperties.CheckForErrorsForSchedulePage())
			{
				ScriptError error = new ScriptError(Global.GetString(typeof(FullTextCatalogEditForm), @"Duplicate Schedule Names"),
					Global.GetString(typeof(FullTextCatalogEditForm), @"You must specify different schedule names."),
					this.pagePopulationSchedule,
					this.gridSchedule,
					"Name");

				errorProvider.SetError(this.gridSchedule, error.Description);
				script.Errors.Add(error);
			}

			return script.Errors.Count <= 0;
		}

		

		/// <summary>
		/// Shows the focused right-grid row in the detail control. Runs on focus change, on data
		/// source change and after refreshes. The direct cast means every row in the right grid
		/// must be a FullTextCatalogObjectProperties.
		/// </summary>
		private void LoadTablesViewsPage()
		{
			FullTextCatalogObjectProperties objecProp = (FullTextCatalogObjectProperties)this.baseDoubleGridObjects.FocusedRowGridRight;
			this.fullTextObjectProperties.LoadObjectProperties(objecProp);
		}

		/// <summary>
		/// Binds the schedule list before building the columns, then sets the button states.
		/// </summary>
		private void LoadSchedulePage()
		{
			this.gridSchedule.DataSource = this._fullTextCatalogsProperties.Schedules;
			this.ActivationGridSchedules();
			this.UpdateScheduleButtons();
		}

		/// <summary>
		/// Edit and Delete are enabled only while at least one schedule exists; when Schedules is
		/// null both keep their current state. New is never disabled here.
		/// </summary>
		private void UpdateScheduleButtons()
		{
			if (_fullTextCatalogsProperties.Schedules != null)
			{
				if (_fullTextCatalogsProperties.Schedules.Count > 0)
				{
					btnEdit.Enabled = true;
					btnDelete.Enabled = true;
				}
				else
				{
					btnEdit.Enabled = false;
					btnDelete.Enabled = false;
				}
			}	
		}

		private void objectNameFullTextCatalogs_ObjectNameChanged(object sender, EventArgs e)
		{
			this.DatabaseObject = objectNameFullTextCatalogs.ObjectName;
		}

		/// <summary>
		/// For the Image column with a non-null value, draws a 16x16 image from the global image
		/// list at the cell's top-left, but only for the two handled values. The display text is
		/// cleared in every case, so the integer itself never shows.
		/// </summary>
		private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			// отрисовка картинок
			if (e.Column.FieldName == "Image" && e.CellValue != null)
			{
				// The unboxing cast requires the cell value to be a boxed int.
				switch ((int)e.CellValue)
				{
					case 111:
					{
						Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);
						e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[111], r);
						break;
					}
					case 115:
					{
						Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);
						e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[115], r); 
						break;
					}
				}
				e.DisplayText = "";
			}
		}

		private void GridObjectProperties_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			this.LoadTablesViewsPage();
		}

		private void GridObjectProperties_DataSourceChanged(object sender, EventArgs e)
		{
			this.LoadTablesViewsPage();
		}

		private void GridRight_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			this.LoadTablesViewsPage();
		}

		/// <summary>
		/// Returns null when there is no focused row or when that row is not a schedule.
		/// </summary>
		private FullTextCatalogScheduleProperties GetFocusedSchedule()
		{
			object dataRow = _gridVieSchedules.GetRow(_gridVieSchedules.FocusedRowHandle);

			if (dataRow != null)
			{
				return dataRow as FullTextCatalogScheduleProperties;
			}
			return null;
		}

		/// <summary>
		/// Opens ScheduleEditForm on the focused schedule's Schedule object; with no focused
		/// schedule it does nothing. On OK the grid and buttons are refreshed.
		/// </summary>
		private void btnEditPopulationSchedule_Click(object sender, EventArgs e)
		{
			FullTextCatalogScheduleProperties sp = this.GetFocusedSchedule();

			if (sp != null)
			{
				Job.ScheduleEditForm dlg = null;
				try
				{
					try
					{
						// The wait cursor covers only dialog construction and is reset before
						// ShowDialog. The catch also resets it, so a failed construction does not
						// leave it showing.
						this.Cursor = Cursors.WaitCursor;
						dlg = new ScheduleEditForm(this.Connection, sp.Schedule);
						this.Cursor = Cursors.Arrow;

						if (dlg.ShowDialog() == DialogResult.OK)
						{
							gridSchedule.GridControl.RefreshDataSource();
							UpdateScheduleButtons();
						}
					}
					catch (Exception exc)
					{
						this.Cursor = Cursors.Arrow;
						NotificationManager.Exception(this, exc);
					}
				}
				finally
				{
					// The dialog is disposed whether it was shown, closed or failed during
					// construction.
					if (dlg != null)
					{
						dlg.Dispose();
					}
				}
			}
		}
	
		/// <summary>
		/// The using block disposes the dialog on every path. On OK the description is built before
		/// the schedule is added, so the Description column has text. The new schedule is always
		/// added with Optimize population, whatever the server version.
		/// </summary>
		private void btnNewPopulationSchedule_Click(object sender, EventArgs e)
		{
			using (Job.ScheduleEditForm dlg = new ScheduleEditForm(this.Connection))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
                    dlg.Properties.UpdateDescription();
					this._fullTextCatalogsProperties.AddSchedule(dlg.Properties, EnumPopulationType.Optimize);
					this.gridSchedule.GridControl.RefreshDataSource();
					this.UpdateScheduleButtons();
				}
			}
		}

		/// <summary>
		/// Removes the focused schedule under Optimize population and refreshes.
		/// UpdateScheduleButtons disables Edit and Delete once the last schedule is gone.
		/// </summary>
		private void btnDeletePopulationSchedule_Click(object sender, EventArgs e)
		{
			FullTextCatalogScheduleProperties selected = this.gridSchedule.GridView.GetRow(this.gridSchedule.GridView.FocusedRowHandle) as FullTextCatalogScheduleProperties;
			this._fullTextCatalogsProperties.RemoveSchedule(selected, EnumPopulationType.Optimize);
			this.gridSchedule.GridControl.RefreshDataSource();
			this.UpdateScheduleButtons();
		}

		/// <summary>
		/// Rebuilds a template GridView with Name, PopulationType, Enabled and Description columns
		/// and synchronizes it into the grid's main view. The previous template is disposed before
		/// it is replaced, and the last one is disposed in Dispose. Name and Description are
		/// read-only; PopulationType and Enabled can be edited.
		/// </summary>
		private void ActivationGridSchedules()
		{
			
			_gridVieSchedules = (DevExpress.XtraGrid.Views.Grid.GridView)gridSchedule.GridControl.MainView;
			_gridVieSchedules.SynchronizeData(_origGridViewSchedules);
			if (_origGridViewSchedules != null)
				_origGridViewSchedules.Dispose();
			_origGridViewSchedules = new GridView();
			_origGridViewSchedules.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(),new GridColumn()});
			GridColumn gc = _origGridViewSchedules.Columns[0];

			gc.Caption = "Name";
			gc.FieldName = "Name";
			gc.VisibleIndex = 0;
			SetColumnOptions(gc, true);

			gc = _origGridViewSchedules.Columns[1];
			gc.VisibleIndex = 1;
			SetColumnOptions(gc, false);
			gc.Caption = "Population Type";
			gc.FieldName = "PopulationType";
			gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
			gc.AppearanceCell.Options.UseTextOptions = true;

			// The combo does not allow free typing. From major version 9 it offers only Optimize
			// and the column is hidden; below that, Full, Incremental and Optimize are offered.
			RepositoryItemComboBox rc = new RepositoryItemComboBox();
			rc.TextEditStyle = TextEditStyles.DisableTextEditor;
			if (Connection.Version.Major >= 9)
			{
				rc.Items.Add(EnumPopulationType.Optimize);
				gc.Visible = false;
			}
			else
			{
				rc.Items.Add(EnumPopulationType.Full);
				rc.Items.Add(EnumPopulationType.Incremental);
				rc.Items.Add(EnumPopulationType.Optimize);
			}
			gc.ColumnEdit = rc;

            gc = _origGridViewSchedules.Columns[2];
			gc.Caption = "Enabled";
			gc.FieldName = "Enabled";
			gc.VisibleIndex = 2;
            SetColumnOptions(gc, false);

			gc = _origGridViewSchedules.Columns[3];
			gc.Caption = "Description";
			gc.FieldName = "Description";
			gc.VisibleIndex = 3;
			SetColumnOptions(gc, true);

			// Copies the finished column set into the live view. The selection and editing options
			// are then set on the live view itself.
			_gridVieSchedules.SynchronizeData(_origGridViewSchedules);
			this._gridVieSchedules.OptionsSelection.MultiSelect = false;
			this._gridVieSchedules.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._gridVieSchedules.OptionsSelection.EnableAppearanceFocusedRow = true;
			this._gridVieSchedules.OptionsBehavior.Editable = true;
		}

        /// <summary>
        /// Shared look for the object grids: one row selected at a time, Tab moves between cells,
        /// no filter, grouping, menus or footer, and column resizing and sorting allowed at view
        /// level.
        /// </summary>
        private static void setGridViewOptions(GridView gridView)
        {
            gridView.FocusRectStyle = DrawFocusRectStyle.None;
            gridView.OptionsNavigation.UseTabKey = true;
            gridView.OptionsBehavior.AutoSelectAllInEditor = true;
            gridView.OptionsBehavior.Editable = true;
            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowColumnResizing = true;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsCustomization.AllowSort = true;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsView.ShowFooter = false;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            gridView.OptionsView.ShowIndicator = true;
            gridView.OptionsView.ShowVerticalLines = DefaultBoolean.True;
            gridView.OptionsSelection.MultiSelect = false;
            gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            gridView.OptionsSelection.UseIndicatorForSelection = true;
            gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsSelection.EnableAppearanceHideSelection = false;
        }

		/// <summary>
		/// Builds one template with a fixed 16-pixel image column and a name column, and passes it
		/// as both the left and right template. The left side gets the eligible objects and the
		/// right side the assigned ones, with captions that depend on the server version.
		/// </summary>
		private void ActivationGridObjectProperties()
		{
			using (GridView gridObjectProperties = new GridView())
			{
				gridObjectProperties.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn() });
				GridColumn col = gridObjectProperties.Columns[0];
				col.OptionsColumn.ShowCaption = false;
				col.FieldName = "Image";
				col.VisibleIndex = 0;
				SetColumnOptions(col, true);
				col.OptionsColumn.AllowSize = false;
				col.OptionsColumn.AllowEdit = false;
				col.OptionsColumn.FixedWidth = true;
				col.Width = 16;

				col = gridObjectProperties.Columns[1];
				col.Caption = Global.GetString(typeof(FullTextCatalogEditForm), @"Object Name");
				col.FieldName = "NameOwnerObject";
				col.VisibleIndex = 1;
				SetColumnOptions(col, true);

				setGridViewOptions(gridObjectProperties);
				gridObjectProperties.FocusedRowChanged += new FocusedRowChangedEventHandler(GridObjectProperties_FocusedRowChanged);
				gridObjectProperties.DataSourceChanged += new EventHandler(GridObjectProperties_DataSourceChanged);

				string all = string.Empty;
				string inc = string.Empty;
				if (Connection.Version.Major >= 9)
				{
					all = Global.GetString(typeof(FullTextCatalogEditForm), @"All eligible table/view objects in this database");
					inc = Global.GetString(typeof(FullTextCatalogEditForm), @"Table/view objects assigned to the catalog ");
				}
				else
				{
					all = Global.GetString(typeof(FullTextCatalogEditForm), @"All eligible table objects in this database");
					inc = Global.GetString(typeof(FullTextCatalogEditForm), @"Table objects assigned to the catalog ");
				}

				baseDoubleGridObjects.ActivateControl(all, inc,
														_fullTextCatalogsProperties.EligibleObjectProperties,
														_fullTextCatalogsProperties.AssignedObjectProperties,
														gridObjectProperties, gridObjectProperties);

				// Handlers go on the views the control exposes after activation, not on the
				// template, which is disposed when the using block ends. Dispose removes these
				// same three handlers.
				GridView gridRight = baseDoubleGridObjects.CurrentGridRightView;
				gridRight.CustomDrawCell += GridView_CustomDrawCell;
				gridRight.FocusedRowChanged += GridRight_FocusedRowChanged;

				GridView gridLeft = baseDoubleGridObjects.CurrentGridLeftView;
				gridLeft.CustomDrawCell += GridView_CustomDrawCell;

				// Loads both panes, then shows the initially focused right-hand object in the
				// detail control.
				baseDoubleGridObjects.RefreshData();

				this.LoadTablesViewsPage();
			}
		}

		/// <summary>
		/// readOnly sets ReadOnly and clears AllowEdit together. Every column may be resized, and
		/// none may be grouped, merged, filtered or sorted.
		/// </summary>
		private static void SetColumnOptions(GridColumn gc, bool readOnly )
		{
			gc.OptionsColumn.ReadOnly = readOnly;
			gc.OptionsColumn.AllowEdit = !readOnly;
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
			gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
			gc.OptionsFilter.AllowAutoFilter= false;
			gc.OptionsFilter.AllowFilter= false;
			gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
		}

		/// <summary>
		/// Refreshes only the current page, after the base refresh. The indexes follow the Pages
		/// order (general, objects, schedules); any other index refreshes nothing more.
		/// </summary>
		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();

			switch (PageIndex)
			{
				case 0: RefreshGeneralPage(); 
					break;
				case 1: RefreshObjectsPage();
					break;
				case 2: RefreshSchedulePage();
					break;
			}
		}

		private void RefreshGeneralPage()
		{
			// Skipped entirely for Alter below major version 9. Otherwise the name control is
			// refreshed, and the property object and grid are reloaded only on version 9 or higher
			// when not altering. Example: Alter on version 9 refreshes only the name control;
			// CreateLike on version 10 refreshes both.
			if ( !(Connection.Version.Major < 9 & ActionType == EnumActionType.Alter))
			{
				objectNameFullTextCatalogs.RefreshData();
				if (Connection.Version.Major >= 9 & ActionType != EnumActionType.Alter)
				{
					_fullTextCatalogsProperties.RefreshGeneralPage();
					baseGridOptions.Refresh();
				}
			}
		}

		private void RefreshObjectsPage()
		{
			ArrayList lGrid = new ArrayList();
			ArrayList rGrid = new ArrayList();
			// Passes the current left and right contents; the properties object fills lGrid and
			// rGrid by ref, and the double grid is reloaded from them.
			this._fullTextCatalogsProperties.RefreshObjectPage((FullTextCatalogTrl)Trl, this.baseDoubleGridObjects.ResultLeft, this.baseDoubleGridObjects.Result, ref lGrid, ref rGrid);
			this.baseDoubleGridObjects.RefreshControl(lGrid, rGrid);
			this.LoadTablesViewsPage();
		}

		private void RefreshSchedulePage()
		{
			List<FullTextCatalogScheduleProperties> currentSchedule = new List<FullTextCatalogScheduleProperties>();
			// Collects the rows currently in the grid, including unsaved edits, by data row
			// handles 0 to DataRowCount minus 1. They go to the properties object before the grid
			// is rebound.
			for (int i = 0; i < _gridVieSchedules.DataRowCount; i++)
			{
				currentSchedule.Add(_gridVieSchedules.GetRow(i) as FullTextCatalogScheduleProperties);
			}
			_fullTextCatalogsProperties.RefreshShedulePage((FullTextCatalogTrl)Trl, currentSchedule);
			this.gridSchedule.RefreshDataSource();
		}

		/// <summary>
		/// The flag is true only while base.Execute runs, so GetScript calls made during execution
		/// pass true to the properties' GetScript. The finally block resets it even when execution
		/// throws.
		/// </summary>
		public override bool Execute()
		{
			_executeScript = true;

			bool rv = false;
			try
			{
				rv = base.Execute();
			}
			finally
			{
				_executeScript = false;
			}

			return rv;
		}

		public override ScriptInfo GetScript()
		{
			ObjectActivity activity;
			FullTextCatalogTrl argTrl;
			ScriptInfo si = new ScriptInfo();
			this.UpdateFullTextCatalogProperties();

			// On validation errors the returned ScriptInfo holds only the errors and no
			// notification entries.
			if (!CheckForErrors(si))
			{
				return si;
			}

			if (IsCreate || IsCreateLike)
			{
				// Create and CreateLike get a new TRL from the current one, with DatabaseObject
				// set to the new name and Extra holding the database and name. Alter reuses the
				// existing TRL.
				argTrl = new FullTextCatalogTrl((new TrlParser(this.Trl){DatabaseObject = _fullTextCatalogsProperties.Name, Extra = new[] {_fullTextCatalogsProperties.Database, _fullTextCatalogsProperties.Name}}).ToString(), Connection);
				activity = ObjectActivity.Create;
			}
			else
			{
				activity = ObjectActivity.Alter;
				argTrl = this.Trl as FullTextCatalogTrl;
			}

			NotificationInfo ni = new NotificationInfo(activity, argTrl);
			ni.Append(_fullTextCatalogsProperties.GetScript(_executeScript));
			si.NotificationInfo.Add(ni);

			// Adds one extra notification per job TRL, with the same activity as the catalog
			// itself.
			foreach (ITrl trl in _fullTextCatalogsProperties.JobTrls)
			{
				si.NotificationInfo.Add(new NotificationInfo(activity, trl));
			}

			return si;
		}

        /// <summary>
        /// Gives the base form a FullTextCatalogPropertiesTrl built from the given location and
        /// connection.
        /// </summary>
        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new FullTextCatalogPropertiesTrl(propertiesTrlLocation, connection);
        }

        /// <summary>
        /// Static handler, so it needs no form instance; it passes the clicked bar item to
        /// UIActionEntry.GetUIActionEntry.
        /// </summary>
        public static void StartStopFullTextIndex(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UIActionEntry.GetUIActionEntry(e.Item);
        }
    }
}
