/*
 * Lets the user choose SQL Server databases, scans the index fragmentation of each one in turn,
 * shows the results in a grid with status icons, and passes the checked indexes to a rebuild form.
 * Setting Connection loads the saved database list. Search checks the names, gives each database
 * status 0 and starts a 300 ms timer. Each tick starts one waiting database (status 1); its
 * Updated handler adds the records and marks it 2. When every database is at 2, or the user
 * cancels, FinalizeProcessing filters and grades the rows. _data holds every fetched record, and
 * _dataSource holds the filtered subset bound to the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.GenerateDDLScript;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
	/// <summary>
	/// Class of Index Defragmentation right hand side control.
	/// </summary>
	public class FragmentationRhsControl: ActionDocument
	{
		#region Class fields

		/// <summary>
		/// Container owning designer components such as the bar manager and image list manager;
		/// Dispose releases it.
		/// </summary>
		private IContainer components;
		private TextEdit textEditDatabases;
		private SimpleButton simpleButtonDatabasesEnrolment;
		private LabelControl labelControl1;
		private CheckEdit checkEditIncludeHeaps;
		private TextEdit textEditTables;
		private LabelControl labelControl2;
		private BaseGridControl grid;
		/// <summary>
		/// Text last written by the enrolment dialog; while the text box still equals it (and is
		/// not empty), GetDbList reuses _dbList without querying the server.
		/// </summary>
		private string _dbListStr = string.Empty;
		/// <summary>
		/// Databases chosen by Init or the enrolment dialog, in the order they were added.
		/// </summary>
		private List<string> _dbList = new List<string>();
		/// <summary>
		/// Typed names the server does not list; GetDbList refills it on every call and
		/// StartSearchObjects refuses to start while it has entries.
		/// </summary>
		private List<string> _invalidDbs = new List<string>();
		/// <summary>
		/// Scan state per database name: 0 waiting, 1 being scanned, 2 finished or failed.
		/// </summary>
		private Dictionary<string, int> _dbProcessingList = new Dictionary<string, int>();
		/// <summary>
		/// Scan failures and cancellations keyed by database name; when it is not empty after a
		/// scan, the error panel is shown.
		/// </summary>
		private Dictionary<string, Exception> _errorList = new Dictionary<string, Exception>();
		private SimpleButton simpleButtonSearch;
		private Panel panel2;
		private Panel panel1;
		private SimpleButton buttonUnselectAll;
		private SimpleButton simpleButtonCriticalOnly;
		private SimpleButton simpleButtonSelectErrAndWarn;
		private PanelControl panel0;
		private SimpleButton buttonCancelSearch;
		private SimpleButton buttonSelectAll;
		private BarManager barManager;
		private Bar toolbar;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private BarButtonItem barButtonDefragment;
		private BarButtonItem barButtonOptions;
		private Panel panel2_1;
		private SimpleButton buttonShowErrors;
		private LabelControl labelError;
		private PanelControl panelErrors;
		private LabelControl labelControl3;
		private PictureBox pictureBox;
		private LabelControl labelControl4;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxMode;
		#endregion Class fields

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: panel1 holds the search inputs, panel2_1 holds the grid and the
		/// selection buttons, panelErrors holds the error strip, and the toolbar carries the
		/// Options and Defragment items.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FragmentationRhsControl));
			this.globalImageListManager = new Quest.Toad.Controls.GlobalImageListManager(this.components);
			this.simpleButtonDatabasesEnrolment = new SimpleButton();
			this.simpleButtonSearch = new SimpleButton();
			this.buttonUnselectAll = new SimpleButton();
			this.simpleButtonSelectErrAndWarn = new SimpleButton();
			this.simpleButtonCriticalOnly = new SimpleButton();
			this.buttonCancelSearch = new SimpleButton();
			this.buttonSelectAll = new SimpleButton();
			this.barManager = new BarManager(this.components);
			this.toolbar = new Bar();
			this.barButtonOptions = new BarButtonItem();
			this.barButtonDefragment = new BarButtonItem();
			this.barDockControlTop = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.buttonShowErrors = new SimpleButton();
			this.textEditDatabases = new TextEdit();
			this.labelControl1 = new LabelControl();
			this.labelControl2 = new LabelControl();
			this.textEditTables = new TextEdit();
			this.checkEditIncludeHeaps = new CheckEdit();
			this.grid = new BaseGridControl();
			this.panel1 = new Panel();
			this.comboBoxMode = new DevExpress.XtraEditors.ComboBoxEdit();
			this.labelControl4 = new LabelControl();
			this.pictureBox = new PictureBox();
			this.labelControl3 = new LabelControl();
			this.panel2 = new Panel();
			this.panel2_1 = new Panel();
			this.panelErrors = new PanelControl();
			this.labelError = new LabelControl();
			this.panel0 = new PanelControl();
			((ISupportInitialize)(this.barManager)).BeginInit();
			((ISupportInitialize)(this.textEditDatabases.Properties)).BeginInit();
			((ISupportInitialize)(this.textEditTables.Properties)).BeginInit();
			((ISupportInitialize)(this.checkEditIncludeHeaps.Properties)).BeginInit();
			((ISupportInitialize)(this.grid)).BeginInit();
			this.panel1.SuspendLayout();
			((ISupportInitialize)(this.comboBoxMode.Properties)).BeginInit();
			((ISupportInitialize)(this.pictureBox)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel2_1.SuspendLayout();
			((ISupportInitialize)(this.panelErrors)).BeginInit();
			this.panelErrors.SuspendLayout();
			((ISupportInitialize)(this.panel0)).BeginInit();
			this.panel0.SuspendLayout();
			this.SuspendLayout();
			// 
			// simpleButtonDatabasesEnrolment
			// 
			resources.ApplyResources(this.simpleButtonDatabasesEnrolment, "simpleButtonDatabasesEnrolment");
			this.globalImageListManager.SetGlobalImages(this.simpleButtonDatabasesEnrolment, null);
			this.helpTopicProvider.SetHelpFile(this.simpleButtonDatabasesEnrolment, "");
			this.helpTopicProvider.SetHelpTopic(this.simpleButtonDatabasesEnrolment, "");
			this.simpleButtonDatabasesEnrolment.Name = "simpleButtonDatabasesEnrolment";
			this.simpleButtonDatabasesEnrolment.Click += new EventHandler(this.simpleButtonDatabasesEnrolment_Click);
			// 
			// simpleButtonSearch
			// 
			resources.ApplyResources(this.simpleButtonSearch, "simpleButtonSearch");
			this.globalImageListManager.SetGlobalImages(this.simpleButtonSearch, null);
			this.helpTopicProvider.SetHelpFile(this.simpleButtonSearch, "");
			this.helpTopicProvider.SetHelpTopic(this.simpleButtonSearch, "");
			this.simpleButtonSearch.ImageIndex = 0;
			this.simpleButtonSearch.Name = "simpleButtonSearch";
			this.simpleButtonSearch.Click += new EventHandler(this.simpleButtonSearch_Click);
			// 
			// buttonUnselectAll
			// 
			resources.ApplyResources(this.buttonUnselectAll, "buttonUnselectAll");
			this.globalImageListManager.SetGlobalImages(this.buttonUnselectAll, null);
			this.helpTopicProvider.SetHelpFile(this.buttonUnselectAll, "");
			this.helpTopicProvider.SetHelpTopic(this.buttonUnselectAll, "");
			this.buttonUnselectAll.Name = "buttonUnselectAll";
			this.buttonUnselectAll.Click += new EventHandler(this.buttonUncheckAll_Click);
			// 
			// simpleButtonSelectErrAndWarn
			// 
			resources.ApplyResources(this.simpleButtonSelectErrAndWarn, "simpleButtonSelectErrAndWarn");
			this.globalImageListManager.SetGlobalImages(this.simpleButtonSelectErrAndWarn, null);
			this.helpTopicProvider.SetHelpFile(this.simpleButtonSelectErrAndWarn, "");
			this.helpTopicProvider.SetHelpTopic(this.simpleButtonSelectErrAndWarn, "");
			this.simpleButtonSelectErrAndWarn.Name = "simpleButtonSelectErrAndWarn";
			this.simpleButtonSelectErrAndWarn.Click += new EventHandler(this.simpleButtonSelectErrAndWarn_Click);
			// 
			// simpleButtonCriticalOnly
			// 
			resources.ApplyResources(this.simpleButtonCriticalOnly, "simpleButtonCriticalOnly");
			this.globalImageListManager.SetGlobalImages(this.simpleButtonCriticalOnly, null);
			this.helpTopicProvider.SetHelpFile(this.simpleButtonCriticalOnly, "");
			this.helpTopicProvider.SetHelpTopic(this.simpleButtonCriticalOnly, "");
			this.simpleButtonCriticalOnly.Name = "simpleButtonCriticalOnly";
			this.simpleButtonCriticalOnly.Click += new EventHandler(this.simpleButtonCriticalOnly_Click);
			// 
			// buttonCancelSearch
			// 
			resources.ApplyResources(this.buttonCancelSearch, "buttonCancelSearch");
			this.globalImageListManager.SetGlobalImages(this.buttonCancelSearch, null);
			this.helpTopicProvider.SetHelpFile(this.buttonCancelSearch, "");
			this.helpTopicProvider.SetHelpTopic(this.buttonCancelSearch, "");
			this.buttonCancelSearch.ImageIndex = 0;
			this.buttonCancelSearch.Name = "buttonCancelSearch";
			this.buttonCancelSearch.Click += new EventHandler(this.buttonCancelSearch_Click);
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.globalImageListManager.SetGlobalImages(this.buttonSelectAll, null);
			this.helpTopicProvider.SetHelpFile(this.buttonSelectAll, "");
			this.helpTopicProvider.SetHelpTopic(this.buttonSelectAll, "");
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.Click += new EventHandler(this.buttonSelectAll_Click);
			// 
			// barManager
			// 
			this.barManager.Bars.AddRange(new Bar[] { this.toolbar });
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.globalImageListManager.SetGlobalImages(this.barManager, null);
			this.barManager.Items.AddRange(new BarItem[] { this.barButtonOptions, this.barButtonDefragment });
			this.barManager.MaxItemId = 2;
			// 
			// toolbar
			// 
			this.toolbar.BarName = "Tools";
			this.toolbar.DockCol = 0;
			this.toolbar.DockRow = 0;
			this.toolbar.DockStyle = BarDockStyle.Top;
			this.toolbar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
					new LinkPersistInfo(this.barButtonOptions),
					new LinkPersistInfo(this.barButtonDefragment)});
			this.toolbar.OptionsBar.AllowQuickCustomization = false;
			this.toolbar.OptionsBar.DisableCustomization = true;
			this.toolbar.OptionsBar.DrawDragBorder = false;
			this.toolbar.OptionsBar.UseWholeRow = true;
			resources.ApplyResources(this.toolbar, "toolbar");
			// 
			// barButtonOptions
			// 
			resources.ApplyResources(this.barButtonOptions, "barButtonOptions");
			this.barButtonOptions.Id = 0;
			this.barButtonOptions.Name = "barButtonOptions";
			this.barButtonOptions.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.barButtonOptions.ItemClick += new ItemClickEventHandler(this.barButtonOptions_ItemClick);
			// 
			// barButtonDefragment
			// 
			resources.ApplyResources(this.barButtonDefragment, "barButtonDefragment");
			this.barButtonDefragment.Id = 1;
			this.barButtonDefragment.Name = "barButtonDefragment";
			this.barButtonDefragment.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			this.barButtonDefragment.ItemClick += new ItemClickEventHandler(this.barButtonDefragment_ItemClick);
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
			this.helpTopicProvider.SetHelpFile(this.barDockControlTop, "");
			this.helpTopicProvider.SetHelpTopic(this.barDockControlTop, "");
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
			this.helpTopicProvider.SetHelpFile(this.barDockControlBottom, "");
			this.helpTopicProvider.SetHelpTopic(this.barDockControlBottom, "");
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
			this.helpTopicProvider.SetHelpFile(this.barDockControlLeft, "");
			this.helpTopicProvider.SetHelpTopic(this.barDockControlLeft, "");
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
			this.helpTopicProvider.SetHelpFile(this.barDockControlRight, "");
			this.helpTopicProvider.SetHelpTopic(this.barDockControlRight, "");
			// 
			// buttonShowErrors
			// 
			resources.ApplyResources(this.buttonShowErrors, "buttonShowErrors");
			this.globalImageListManager.SetGlobalImages(this.buttonShowErrors, null);
			this.helpTopicProvider.SetHelpFile(this.buttonShowErrors, "");
			this.helpTopicProvider.SetHelpTopic(this.buttonShowErrors, "");
			this.buttonShowErrors.ImageIndex = 0;
			this.buttonShowErrors.Name = "buttonShowErrors";
			this.buttonShowErrors.Click += new EventHandler(this.buttonShowErrors_Click);
			// 
			// textEditDatabases
			// 
			resources.ApplyResources(this.textEditDatabases, "textEditDatabases");
			this.helpTopicProvider.SetHelpFile(this.textEditDatabases, "");
			this.helpTopicProvider.SetHelpTopic(this.textEditDatabases, "");
			this.textEditDatabases.Name = "textEditDatabases";
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.ImageAlign = ContentAlignment.BottomLeft;
			this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Name = "labelControl1";
			// 
			// labelControl2
			// 
			this.helpTopicProvider.SetHelpFile(this.labelControl2, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl2, "");
			resources.ApplyResources(this.labelControl2, "labelControl2");
			this.labelControl2.Name = "labelControl2";
			// 
			// textEditTables
			// 
			resources.ApplyResources(this.textEditTables, "textEditTables");
			this.helpTopicProvider.SetHelpFile(this.textEditTables, "");
			this.helpTopicProvider.SetHelpTopic(this.textEditTables, "");
			this.textEditTables.Name = "textEditTables";
			// 
			// checkEditIncludeHeaps
			// 
			resources.ApplyResources(this.checkEditIncludeHeaps, "checkEditIncludeHeaps");
			this.helpTopicProvider.SetHelpFile(this.checkEditIncludeHeaps, "");
			this.helpTopicProvider.SetHelpTopic(this.checkEditIncludeHeaps, "");
			this.checkEditIncludeHeaps.Name = "checkEditIncludeHeaps";
			this.checkEditIncludeHeaps.Properties.AutoWidth = true;
			this.checkEditIncludeHeaps.Properties.Caption = resources.GetString("checkEditIncludeHeaps.Properties.Caption");
			this.checkEditIncludeHeaps.CheckedChanged += new EventHandler(this.checkEditIncludeHeaps_CheckedChanged);
			// 
			// grid
			// 
			resources.ApplyResources(this.grid, "grid");
			this.grid.AutoValidate = AutoValidate.Disable;
			this.grid.ConfirmationRowDeletion = false;
			this.grid.Connection = null;
			this.helpTopicProvider.SetHelpFile(this.grid, "");
			this.helpTopicProvider.SetHelpTopic(this.grid, "");
			this.grid.Name = "grid";
			this.grid.ResetPropertyEditableOnThis = null;
			this.grid.ShowContextMenu = false;
			this.grid.ShowNavigatorPanelEditButtons = true;
			this.grid.UseEmbeddedNavigator = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.comboBoxMode);
			this.panel1.Controls.Add(this.labelControl4);
			this.panel1.Controls.Add(this.pictureBox);
			this.panel1.Controls.Add(this.labelControl3);
			this.panel1.Controls.Add(this.buttonCancelSearch);
			this.panel1.Controls.Add(this.labelControl1);
			this.panel1.Controls.Add(this.textEditDatabases);
			this.panel1.Controls.Add(this.simpleButtonDatabasesEnrolment);
			this.panel1.Controls.Add(this.simpleButtonSearch);
			this.panel1.Controls.Add(this.labelControl2);
			this.panel1.Controls.Add(this.checkEditIncludeHeaps);
			this.panel1.Controls.Add(this.textEditTables);
			resources.ApplyResources(this.panel1, "panel1");
			this.helpTopicProvider.SetHelpFile(this.panel1, "");
			this.helpTopicProvider.SetHelpTopic(this.panel1, "");
			this.panel1.Name = "panel1";
			// 
			// comboBoxMode
			// 
			this.helpTopicProvider.SetHelpFile(this.comboBoxMode, "");
			this.helpTopicProvider.SetHelpTopic(this.comboBoxMode, "");
			resources.ApplyResources(this.comboBoxMode, "comboBoxMode");
			this.comboBoxMode.MenuManager = this.barManager;
			this.comboBoxMode.Name = "comboBoxMode";
			this.comboBoxMode.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
					new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxMode.Properties.Buttons"))))});
			this.comboBoxMode.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			// 
			// labelControl4
			// 
			this.helpTopicProvider.SetHelpFile(this.labelControl4, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl4, "");
			resources.ApplyResources(this.labelControl4, "labelControl4");
			this.labelControl4.Name = "labelControl4";
			// 
			// pictureBox
			// 
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.helpTopicProvider.SetHelpFile(this.pictureBox, "");
			this.helpTopicProvider.SetHelpTopic(this.pictureBox, "");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// labelControl3
			// 
			resources.ApplyResources(this.labelControl3, "labelControl3");
			this.labelControl3.Appearance.ImageAlign = ContentAlignment.BottomLeft;
			this.helpTopicProvider.SetHelpFile(this.labelControl3, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl3, "");
			this.labelControl3.Name = "labelControl3";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel2_1);
			this.panel2.Controls.Add(this.panelErrors);
			resources.ApplyResources(this.panel2, "panel2");
			this.helpTopicProvider.SetHelpFile(this.panel2, "");
			this.helpTopicProvider.SetHelpTopic(this.panel2, "");
			this.panel2.Name = "panel2";
			// 
			// panel2_1
			// 
			this.panel2_1.BackColor = Color.Transparent;
			this.panel2_1.Controls.Add(this.grid);
			this.panel2_1.Controls.Add(this.buttonSelectAll);
			this.panel2_1.Controls.Add(this.buttonUnselectAll);
			this.panel2_1.Controls.Add(this.simpleButtonCriticalOnly);
			this.panel2_1.Controls.Add(this.simpleButtonSelectErrAndWarn);
			resources.ApplyResources(this.panel2_1, "panel2_1");
			this.helpTopicProvider.SetHelpFile(this.panel2_1, "");
			this.helpTopicProvider.SetHelpTopic(this.panel2_1, "");
			this.panel2_1.Name = "panel2_1";
			// 
			// panelErrors
			// 
			this.panelErrors.Appearance.BackColor = ((Color)(resources.GetObject("panelErrors.Appearance.BackColor")));
			this.panelErrors.Appearance.BorderColor = ((Color)(resources.GetObject("panelErrors.Appearance.BorderColor")));
			this.panelErrors.Appearance.Options.UseBackColor = true;
			this.panelErrors.Appearance.Options.UseBorderColor = true;
			this.panelErrors.Controls.Add(this.buttonShowErrors);
			this.panelErrors.Controls.Add(this.labelError);
			resources.ApplyResources(this.panelErrors, "panelErrors");
			this.helpTopicProvider.SetHelpFile(this.panelErrors, "");
			this.helpTopicProvider.SetHelpTopic(this.panelErrors, "");
			this.panelErrors.Name = "panelErrors";
			// 
			// labelError
			// 
			resources.ApplyResources(this.labelError, "labelError");
			this.labelError.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
			this.labelError.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
			this.labelError.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.helpTopicProvider.SetHelpFile(this.labelError, "");
			this.helpTopicProvider.SetHelpTopic(this.labelError, "");
			this.labelError.Name = "labelError";
			// 
			// panel0
			// 
			this.panel0.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panel0.Controls.Add(this.panel2);
			this.panel0.Controls.Add(this.panel1);
			resources.ApplyResources(this.panel0, "panel0");
			this.helpTopicProvider.SetHelpFile(this.panel0, "");
			this.helpTopicProvider.SetHelpTopic(this.panel0, "");
			this.panel0.Name = "panel0";
			// 
			// FragmentationRhsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.panel0);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.MinimumSize = new Size(400, 220);
			this.Name = "FragmentationRhsControl";
			((ISupportInitialize)(this.barManager)).EndInit();
			((ISupportInitialize)(this.textEditDatabases.Properties)).EndInit();
			((ISupportInitialize)(this.textEditTables.Properties)).EndInit();
			((ISupportInitialize)(this.checkEditIncludeHeaps.Properties)).EndInit();
			((ISupportInitialize)(this.grid)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((ISupportInitialize)(this.comboBoxMode.Properties)).EndInit();
			((ISupportInitialize)(this.pictureBox)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2_1.ResumeLayout(false);
			((ISupportInitialize)(this.panelErrors)).EndInit();
			this.panelErrors.ResumeLayout(false);
			((ISupportInitialize)(this.panel0)).EndInit();
			this.panel0.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the FragmentationRhsControl class.
		/// </summary>
		public FragmentationRhsControl()
		{
			// Every later statement touches controls, so they must exist first.
			InitializeComponent();

			barButtonDefragment.Glyph = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[720];
			barButtonOptions.Glyph = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[13];
			labelError.Appearance.Image = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[199];

			Caption = Global.GetString(typeof(FragmentationRhsControl), @"Index Fragmentation");

			// The mode list is filled and the saved mode restored before TextChanged is hooked up
			// further down, so restoring the mode does not write the setting back.
			comboBoxMode.Properties.Items.Clear();
			comboBoxMode.Properties.Items.Add(IndexesFragmentationTrl.ScanningModeLimited);
			comboBoxMode.Properties.Items.Add(IndexesFragmentationTrl.ScanningModeSampled);
			comboBoxMode.Properties.Items.Add(IndexesFragmentationTrl.ScanningModeDetailed);
			comboBoxMode.Text = SqlServerSettings.Instance.FragmentationSettings.SelectMode;

			// Batch and navigator panels are hidden here and again in InitGrid each time the
			// columns are rebuilt.
			grid.ShowBatchPanel = SettingOverride.Hide;
			grid.ShowNavigatorPanel = SettingOverride.Hide;
			grid.ShowNavigatorPanelEditButtons = false;

			// The error strip stays hidden until a finished or cancelled scan has recorded errors.
			panelErrors.Visible = false;
			helpTopicProvider.SetHelpFile(this, "Ts20.chm");
			helpTopicProvider.SetHelpTopic(this, @"Tables\Indexes\Index_fragmentation.htm");

			pictureBox.Image = Global.ImageList.Images[331];
			pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;

			this.SizeChanged += new EventHandler(FragmentationRhsControl_SizeChanged);
			comboBoxMode.TextChanged += new EventHandler(comboBoxMode_TextChanged);

			// Starts with the inputs enabled and the cancel button disabled.
			EnableAll(true);
		}

		/// <summary>
		/// Saves the scanning mode at once; StartDbProcessing reads comboBoxMode.Text for each
		/// database it starts.
		/// </summary>
		private void comboBoxMode_TextChanged(object sender, EventArgs e)
		{
			SqlServerSettings.Instance.FragmentationSettings.SelectMode = comboBoxMode.Text;
		}

		/// <summary>
		/// Narrow layout below 500 px hides the picture and its label and lets the tables box
		/// stretch to 16 px short of the heaps check box; otherwise it leaves a 200 px gap.
		/// Example: check box at X=600 and box at X=100 gives a width of 484 when narrow and 300
		/// when wide.
		/// </summary>
		private void FragmentationRhsControl_SizeChanged(object sender, EventArgs e)
		{
			if(this.Width < 500)
			{
				pictureBox.Visible = false;
				labelControl3.Visible = false;
				textEditTables.Width = checkEditIncludeHeaps.Location.X - textEditTables.Location.X - 16;
			} 
			else 
			{
				pictureBox.Visible = true;
				labelControl3.Visible = true;
				textEditTables.Width = checkEditIncludeHeaps.Location.X - textEditTables.Location.X - 200;
			}
		}

		/// <summary>
		/// Runs only from the Connection setter for supported servers. It shows the saved list
		/// joined with "; " (["a","b"] becomes "a; b"). Because _dbListStr is not set here,
		/// GetDbList normally parses and checks this text instead of reusing _dbList.
		/// </summary>
		private void Init(IConnection connection)
		{
			_connection = connection;
			_dbList = SqlServerSettings.Instance.IndexDefragmentationDatabases.GetDatabases(_connection);
			textEditDatabases.Text = string.Join("; ", _dbList);
			// Subscribe TextEdit only once - Connection property can be changed several times
			textEditDatabases.TextChanged -= new EventHandler(textEditDatabases_TextChanged);
            textEditDatabases.TextChanged += new EventHandler(textEditDatabases_TextChanged);
			// Search stays disabled while no database text is entered.
			simpleButtonSearch.Enabled = !string.IsNullOrEmpty(textEditDatabases.Text);
		}

		/// <summary>
		/// Each edit re-parses the text through GetDbList, which queries the server's database
		/// list, and saves only the names found there.
		/// </summary>
		private void textEditDatabases_TextChanged(object sender, EventArgs e)
		{
			SqlServerSettings.Instance.IndexDefragmentationDatabases.SetDatabases(_connection, GetDbList());
			simpleButtonSearch.Enabled = !string.IsNullOrEmpty(textEditDatabases.Text);
		}

		#endregion Constructor

		#region Step1 - Initialization

		/// <summary>
		/// Start form method - defragment selected databases or tables.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">ItemClickEventArgs.</param>
		public static void IndexFragmentation(object sender, ItemClickEventArgs e)
		{
			// Resolves the context trl of the clicked item; without one nothing opens.
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			ITrl trl = UIActionEntry.GetContextTrl(entry);
			if (null != trl)
			{
				FragmentationRhsControl.IndexFragmentation(sender, new ITrl[]{ trl });
			}
		}

        /// <summary>
        /// Start form method - defragment selected databases or tables.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="trls">Array of trl - choosen databases or tables.</param>
        public static void IndexFragmentation(object sender, ITrl[] trls)
        {
            // Only the first trl's connection is used; a null or empty array opens nothing.
            if ((trls != null) && (trls.Length > 0))
            {
                DocumentForm.CreateDocument(typeof(FragmentationRhsControl), trls[0].Connection);
            }
        }

		/// <summary>
		/// IdleRequirementType.AllowStartIndexFragmentation type of IdleRequirement.
		/// </summary>
		public static void AllowStartIndexFragmentationIdle(BarItem item)
		{
			// Enables the item only if the version test with 9 passes, the same major-version
			// floor the Connection setter uses. Any exception from the test disables the item.
			try
			{
				item.Enabled = DoeUtils.TestTrlsForVersion(item, 9, false, true);
			}
			catch
			{
				item.Enabled = false;
			}
		}

		/// <summary>
		/// Called when the options editor asks to close. The dialog result is read before the
		/// references are dropped, and the handler is detached so the editor can be released. On OK
		/// or Yes the rows are filtered and graded again so new thresholds show at once.
		/// </summary>
		private void dlg_SettingsNeedClose(object sender, EventArgs e)
		{
			DialogResult result = DialogResult.Cancel;
			if(_dlgOptions != null)
				result = _dlgOptions.DialogResult;
			if(_dlgOptions != null)
                _dlgOptions.SettingsNeedClose -= new EventHandler(dlg_SettingsNeedClose);
			_dlgOptions = null;
			if(_slider != null)
				_slider.Close();
			_slider = null;

			if(result == DialogResult.OK || result == DialogResult.Yes)
			{
				FilterData();
				CountStatus(_dataSource);
				grid.RefreshDataSource();
			}
		}

		/// <summary>
		/// Toggles the inputs together; the cancel button always takes the opposite state, so it is
		/// usable only while a scan runs.
		/// </summary>
		private void EnableAll(bool enable)
		{
			textEditDatabases.Enabled = enable;
			simpleButtonDatabasesEnrolment.Enabled = enable;
			textEditTables.Enabled = enable;
			checkEditIncludeHeaps.Enabled = enable;
			simpleButtonSearch.Enabled = enable;
			buttonCancelSearch.Enabled = !enable;
			barButtonDefragment.Enabled = enable;
			barButtonOptions.Enabled = enable;

            comboBoxMode.Enabled = enable;
		}

		/// <summary>
		/// Start process to get databases waiting indexes for defragmentation.
		/// </summary>
		private void StartSearchObjects()
		{
			// GetDbList fills _invalidDbs, so it has to run before the check below.
			List<string> dbList = GetDbList();
			if(_invalidDbs.Count > 0)
			{
				string msg = string.Empty;
				// One bad name gets its own message; several are joined with ", ", so ["x","y"]
				// becomes "x, y".
				if(_invalidDbs.Count == 1)
				{
					msg = Global.GetString(typeof(FragmentationRhsControl), @"Database {0} does not found.", _invalidDbs[0]);
				}
				else
				{
					string strDbList = string.Empty;
					for(int i = 0; i < _invalidDbs.Count; i++)
					{
						if(i > 0) strDbList += ", ";
						strDbList += _invalidDbs[i];
					}
					msg = Global.GetString(typeof(FragmentationRhsControl), @"Specified databases do not found: {0}.", strDbList);
				}
				ConfirmationForm.Show(ConfirmationButtons.OK, 
					System.Drawing.SystemIcons.Exclamation, 
					Global.GetString(typeof(FragmentationRhsControl), @"Indexes Search"), 
					msg);
				// With any invalid name nothing is saved, cleared or started.
				return;
			}

			// save databases list
			SqlServerSettings.Instance.IndexDefragmentationDatabases.SetDatabases(_connection, dbList);

			// Old results and errors are removed before the new scan, and the grid is refreshed to
			// show it empty.
			_errorList.Clear();
			panelErrors.Visible = false;
			if(_data != null) _data.Clear();
			if(_dataSource != null) _dataSource.Clear();
			grid.RefreshDataSource();
			// An empty list stops here after clearing, and the controls stay enabled.
			if(dbList.Count < 1) return;

			// Every selected database starts as waiting (0).
			_dbProcessingList.Clear();
			foreach(string database in dbList)
			{
				_dbProcessingList.Add(database, 0);
			}
			// Locks the inputs so the list and filters cannot change mid-scan; only cancel stays
			// enabled.
			EnableAll(false);
			// All Ok, we're ready to start
            if (_timer == null)
                _timer = new Timer();
			// The scan is driven by polling every 300 ms rather than by blocking the UI thread.
			_timer.Interval = 300;
			_timer.Tick += new EventHandler(_timer_Tick);
			_timer.Start();
		}

		/// <summary>
		/// Runs the scan one database at a time. When no trl is active, it starts the first
		/// database still at 0 and returns. Otherwise it finalizes once every status is 2. Example:
		/// {a:2, b:0} starts b; {a:2, b:2} finalizes; an empty or null dictionary finalizes at
		/// once.
		/// </summary>
		private void _timer_Tick(object sender, EventArgs e)
		{
			// Start processing a database if there are no current processing one database
			if(_dbProcessingList == null || _dbProcessingList.Count < 1)
			{
				FinalizeProcessing();
				return;
			}

			// start processing
			if(_indexesFragmentationTrl == null)
			{
				foreach (string database in _dbProcessingList.Keys)
				{
					if(_dbProcessingList[database] == 0)
					{
						// start processing this database
						StartDbProcessing(database);
						return;
					}
				}
			}

			// Check for all databases are processed
			bool processingOk = true;
			// Any status other than 2 means a database is still waiting or running, so the tick
			// waits.
			foreach (int status in _dbProcessingList.Values)
			{
				if(status != 2)
				{
					// All databases wasn't processed or database processing is happend
					processingOk = false;
					break;
				}
			}
			if (processingOk)
			{
				FinalizeProcessing();
			}			
		}

		/// <summary>
		/// Marks the database as running (1) and creates its trl with the current scanning mode.
		/// The trl is configured before the Updated handler is attached.
		/// </summary>
		private void StartDbProcessing(string database)
		{
			_dbProcessingList[database] = 1;

			// Create trl
			_indexesFragmentationTrl = IndexesFragmentationTrl.GetTrl(_connection, database, comboBoxMode.Text);
			_indexesFragmentationTrl.InvalidateCache();
			_indexesFragmentationTrl.ConnectionType = ConnectionType.NewPrimary;
			_indexesFragmentationTrl.BackgroundProcessing = true;

			_indexesFragmentationTrl.Updated += new EventHandler(indexesFragmentationTrl_Updated);

			// When FastTable already has columns, the handler is called directly instead of
			// waiting for Updated.
			if (_indexesFragmentationTrl.FastTable.Columns.Count > 0)
			{
				indexesFragmentationTrl_Updated(null, null);
			}
		}

		/// <summary>
		/// Shared end of a normal or cancelled scan. It stops the timer, applies the current
		/// filters to everything fetched, grades the rows, rebuilds the columns, re-enables the
		/// inputs and sorts by fragmentation, highest first.
		/// </summary>
		private void FinalizeProcessing()
		{
			if(_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}
			FilterData();
			CountStatus(_dataSource);
			InitGrid();
			EnableAll(true);

			CurrentGridView.BeginDataUpdate();
			CurrentGridView.ClearSorting();
			CurrentGridView.Columns[_gcAvgFragmentation.FieldName].SortOrder = ColumnSortOrder.Descending;
			CurrentGridView.EndDataUpdate();
			// With more than one row, moving focus to row 1 and back makes row 0 the focused row
			// through a real focus change.
			if(CurrentGridView.DataRowCount > 1)
			{
				CurrentGridView.FocusedRowHandle = 1;
				CurrentGridView.FocusedRowHandle = 0;
			}
			grid.RefreshDataSource();

			// Shows the error strip when any database failed or was cancelled.
			if(_errorList.Count > 0)
			{
				panelErrors.Visible = true;
			}
		}
		#endregion Step1 - Initialization

		#region Step2 - Work with Grid
		
		#region Grid columns fields

		/// <summary>
		/// Column objects are recreated on every InitGrid call; FinalizeProcessing and the Updated
		/// handler use _gcAvgFragmentation.FieldName to find the sort column.
		/// </summary>
		private GridColumn _gcCheck;
		private GridColumn _gcIndexIcon;
		private GridColumn _gcStatusIcon;
		private GridColumn _gcIndexName;
		private GridColumn _gcIndexSchema;
		private GridColumn _gcObjectName;
		private GridColumn _gcDatabaseName;
		private GridColumn _gcAvgFragmentation;
		private GridColumn _gcAvgPageSpaceUsed;
		private GridColumn _gcPageCount;
		
		#endregion Grid columns fields

		/// <summary>
		/// Assumes the grid's main view is a GridView; the cast throws otherwise.
		/// </summary>
		private GridView CurrentGridView
		{
			get
			{
				return (GridView)grid.GridControl.MainView;
			}
		}
		/// <summary>
		/// The single scan in progress; null means idle, which is what lets the tick handler start
		/// the next database.
		/// </summary>
		private IndexesFragmentationTrl _indexesFragmentationTrl;
		/// <summary>
		/// Filtered records bound to the grid; the selection and defragment actions work on this
		/// list.
		/// </summary>
		private List<IndexDefragmentRecord> _dataSource;
		/// <summary>
		/// Every record fetched in the current scan, across databases, before filtering.
		/// </summary>
		private List<IndexDefragmentRecord> _data;
		/// <summary>
		/// Polling timer; non-null only while a scan runs.
		/// </summary>
		private Timer _timer;
		/// <summary>
		/// Rebuilds the columns from scratch. initGridColumn first sets every column to read-only,
		/// fixed-width, sortable and not filterable, and each block then overrides it. FieldName
		/// values bind to record properties by name. Only the Selection column is editable.
		/// </summary>
		private void InitGrid()
		{
			// _gcCheck
			_gcCheck = new GridColumn();
			// gc is a short alias reused for each column in turn.
			GridColumn gc = _gcCheck;
			initGridColumn(gc);
			gc.FieldName = "Selection";
			gc.VisibleIndex = 1;
			gc.Width = 25;
			gc.MaxWidth = 25;
			gc.OptionsColumn.FixedWidth = true;
			gc.OptionsColumn.AllowSize = false;
			gc.OptionsColumn.AllowEdit = true; 
			gc.OptionsColumn.ReadOnly = false;

			// _gcStatusIcon
			_gcStatusIcon = new GridColumn();
			gc = _gcStatusIcon;
			initGridColumn(gc);
			gc.FieldName = "FragmStatusIcon";
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Status");
			gc.VisibleIndex = 2;
			gc.Width = 50;
			gc.MaxWidth = 55;
			gc.OptionsColumn.FixedWidth = true;
			gc.OptionsColumn.AllowSize = false;

			// _gcIndexName
			_gcIndexName = new GridColumn();
			gc = _gcIndexName;
			initGridColumn(gc);
			gc.FieldName = "IndexName"; 
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Index");
			gc.VisibleIndex = 3;
			gc.Width = 200;

			// _gcIndexIcon
			_gcIndexIcon = new GridColumn();
			gc = _gcIndexIcon;
			initGridColumn(gc);
			gc.FieldName = "IndexIcon"; 
			gc.VisibleIndex = 4;
			gc.Width = 25;
			gc.MaxWidth = 25;
			gc.OptionsColumn.FixedWidth = true;
			gc.OptionsColumn.AllowSize = false;
			
			// _gcIndexSchema
			_gcIndexSchema = new GridColumn();
			gc = _gcIndexSchema;
			initGridColumn(gc);
			gc.FieldName = "SchemaName"; 
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Schema");
			gc.VisibleIndex = 5; 

			// _gcObjectName
			_gcObjectName = new GridColumn();
			gc = _gcObjectName;
			initGridColumn(gc);
			gc.FieldName = "ObjectName"; 
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Table (View)");
			gc.VisibleIndex = 6; 

			// _gcDatabaseName
			_gcDatabaseName = new GridColumn();
			gc = _gcDatabaseName;
			initGridColumn(gc);
			gc.FieldName = "DatabaseName";  
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Database");
			gc.VisibleIndex = 7; 

			// _gcAvgFragmentation
			_gcAvgFragmentation = new GridColumn();
			gc = _gcAvgFragmentation;
			initGridColumn(gc);
			// Sorting uses the integer form of the fragmentation percentage; the default sort is
			// descending on this column.
			gc.FieldName = "AvgFragmentationInPercentInt"; 
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Fragmentation,[%]");
			gc.VisibleIndex = 8; 
			gc.SortIndex = 0;
			gc.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;

			// _gcAvgPageSpaceUsed
			_gcAvgPageSpaceUsed = new GridColumn();
			gc = _gcAvgPageSpaceUsed;
			initGridColumn(gc);
			gc.FieldName = "AvgPageSpaceUsedInPercentInt";  
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Page Space Used,[%]");
			gc.VisibleIndex = 9; 

			// _gcPageCount
			_gcPageCount = new GridColumn();
			gc = _gcPageCount;
			initGridColumn(gc);
			gc.FieldName = "PageCount"; 
			gc.Caption = Global.GetString(typeof(FragmentationRhsControl), @"Pages");
			gc.VisibleIndex = 10;

			// View
			CurrentGridView.Columns.Clear();
			CurrentGridView.Columns.AddRange(new GridColumn[] {
					_gcCheck
					,_gcStatusIcon
					,_gcIndexName
					,_gcIndexIcon
					,_gcIndexSchema
					,_gcObjectName
					,_gcDatabaseName
					,_gcAvgFragmentation
					,_gcAvgPageSpaceUsed
					,_gcPageCount
			});
			// The grid must be editable for the check column to accept clicks; the other columns
			// stay read-only per column.
			grid.Editable = true;
			CurrentGridView.OptionsMenu.EnableColumnMenu = false;
			CurrentGridView.OptionsMenu.EnableFooterMenu = false;
			CurrentGridView.OptionsMenu.EnableGroupPanelMenu = false;
			CurrentGridView.OptionsCustomization.AllowGroup = false;
			CurrentGridView.OptionsBehavior.AutoSelectAllInEditor = true;
			CurrentGridView.OptionsView.ColumnAutoWidth = true;
			CurrentGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			CurrentGridView.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
			CurrentGridView.OptionsView.ShowVerticalLines = DefaultBoolean.True;
			CurrentGridView.OptionsView.ShowFooter = false;
			CurrentGridView.OptionsCustomization.AllowFilter = false;
			CurrentGridView.OptionsSelection.EnableAppearanceFocusedCell = false; 
			CurrentGridView.OptionsSelection.MultiSelect = false;
			CurrentGridView.OptionsNavigation.UseTabKey = true;
			CurrentGridView.OptionsCustomization.AllowColumnMoving = false;
			CurrentGridView.OptionsCustomization.AllowColumnResizing = true;
			CurrentGridView.OptionsDetail.EnableMasterViewMode = false;
			CurrentGridView.OptionsDetail.EnableDetailToolTip = false;

			grid.ShowBatchPanel = SettingOverride.Hide;
			grid.ShowNavigatorPanel = SettingOverride.Hide;
			grid.ShowNavigatorPanelEditButtons = false;

		}
		/// <summary>
		/// Placeholder field name and caption " " are overwritten by every caller; the remaining
		/// options are the shared defaults the callers rely on.
		/// </summary>
		private static void initGridColumn(GridColumn gc)
		{
			gc.VisibleIndex = 1; 
			gc.FieldName  = " ";
			gc.Caption  = " ";
			
			// options
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
			gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowSort = DefaultBoolean.True;
			gc.OptionsColumn.AllowEdit = false;
			gc.OptionsColumn.ReadOnly = true;
			gc.OptionsColumn.FixedWidth = true;

		}
		#endregion Step2 - Work with Grid
		
		#region Step3 - Get data

		/// <summary>
		/// Takes in one database's results. It detaches itself first so each trl is handled once,
		/// grades the new batch, and appends it unfiltered to both lists (filtering happens in
		/// FinalizeProcessing). It then marks the database as finished.
		/// </summary>
		private void indexesFragmentationTrl_Updated(object sender, EventArgs e)
		{
			if( _indexesFragmentationTrl == null )
			{
				return;
			}
			_indexesFragmentationTrl.Updated -= new EventHandler(indexesFragmentationTrl_Updated);
			if (CurrentGridView == null)
			{
                _indexesFragmentationTrl = null;
				return;
			}

			// Created here as well as inside the try, so _data exists before the records are
			// added.
			if (_data == null) _data = new List<IndexDefragmentRecord>();
			try
			{
				List<IndexDefragmentRecord> dataSource = this._indexesFragmentationTrl.IndexesList;

				CountStatus(dataSource);
				if(_data == null) _data = new List<IndexDefragmentRecord>();
				if(_dataSource == null) _dataSource = new List<IndexDefragmentRecord>();
				_data.AddRange(dataSource);
				_dataSource.AddRange(dataSource);
				// Rebinds the grid and rebuilds the columns when it is not bound to a list of the
				// same size as _dataSource.
				System.Collections.IList ds = grid.DataSource as System.Collections.IList;
				if (ds == null || ds.Count != _dataSource.Count)
				{
					grid.DataSource = _dataSource;
					InitGrid();
				}
				CurrentGridView.BeginDataUpdate();
				CurrentGridView.ClearSorting();
				CurrentGridView.Columns[_gcAvgFragmentation.FieldName].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
				CurrentGridView.EndDataUpdate();
				grid.RefreshDataSource();
			}
			catch(Exception ex)
			{
				// Parser.Schema is used as the database key here and below, matching the keys in
				// _dbProcessingList.
				_errorList.Add(_indexesFragmentationTrl.Parser.Schema, ex);
			}
			// Marked finished (2) even on failure, and the trl is cleared so the next tick can
			// start the next database.
			_dbProcessingList[_indexesFragmentationTrl.Parser.Schema] = 2;
			_indexesFragmentationTrl = null;
			if(CurrentGridView != null)
			{
				// Removing before adding keeps exactly one draw handler attached across databases.
				CurrentGridView.CustomDrawCell -= new RowCellCustomDrawEventHandler(gridView_CustomDrawCell);
				CurrentGridView.CustomDrawCell += new RowCellCustomDrawEventHandler(gridView_CustomDrawCell);
			}
		}

		/// <summary>
		/// Returns the databases to scan. The reuse path returns _dbList when the text is the
		/// enrolment output. Otherwise it splits on ';', trims, keeps names the server lists, and
		/// removes duplicates. Unknown names go to _invalidDbs once each. Example: "a; x; a" with
		/// only a on the server gives ["a"] and invalid ["x"]. List.Contains compares
		/// case-sensitively, and a trailing ";" yields "" as an invalid name.
		/// </summary>
		private List<string> GetDbList()
		{
			_invalidDbs.Clear();
			List<string> dbList = null;
			if(textEditDatabases.Text == _dbListStr && !string.IsNullOrEmpty(textEditDatabases.Text))
			{
				dbList = _dbList;
			} 
			else
			{
				dbList = new List<string>();
				if(!string.IsNullOrEmpty(textEditDatabases.Text))
				{
					DatabaseListTrl dbListTrl = DatabaseListTrl.GetDatabaseListTrl(_connection);
					List<string> realDbList = dbListTrl.DatabasesList;
					foreach(string db_ in textEditDatabases.Text.Split(';'))
					{
						string d = db_.Trim();
						if(realDbList.Contains(d))
						{
							if(!dbList.Contains(d))
							{
								dbList.Add(d);
							}
						} 
						else if (!_invalidDbs.Contains(d))
						{
							_invalidDbs.Add(d);
						}
					}
				}
			}
			if (_dbList == null) _dbList = new List<string>();
			if (dbList == null) dbList = new List<string>();

			return dbList;
		}
		/// <summary>
		/// Rebuilds _dataSource from _data using the selected databases, the tables box and the
		/// heaps check box. A name in the box matches as a case-insensitive substring. Heaps
		/// (IndexType 0) are kept only when the check box is checked.
		/// </summary>
		private void FilterData()
		{
			if(_dataSource == null) 
				_dataSource = new List<IndexDefragmentRecord>();
			if(_data == null)
				_data = new List<IndexDefragmentRecord>();
			_dataSource.Clear();

			List<string> dbList = GetDbList();
			bool ok = true;
			bool okObjName = true;
			bool okSchemaName = true;
			bool okHeaps = true;

			// get object and schema names from textEditTables text
			string objName = string.Empty;
			string schemaName = string.Empty;
			string strObjName = textEditTables.Text.Trim();
			// The last two dot parts are taken as schema and object: "dbo.Orders" gives schema
			// "dbo" and object "Orders"; "db.dbo.Orders" gives the same. "dbo." leaves the object
			// name empty.
			if(strObjName.Contains("."))
			{
				string[] nameParts = strObjName.Split('.');
				int np = nameParts.Length;
				objName = nameParts[np - 1];
				schemaName = nameParts[np - 2];
			} 
			else
			{
				objName = strObjName;
			}

			// filter
			List<IndexDefragmentRecord> data = new List<IndexDefragmentRecord>();
			foreach(IndexDefragmentRecord r in _data)
			{
				ok = dbList.Contains(r.DatabaseName);
				if(ok)
				{
					// data collects every record of a selected database, whatever the name and
					// heap filters say; it is the fallback below.
					data.Add(r);
				
					okObjName = true;
					okSchemaName = true;

					if(!string.IsNullOrEmpty(objName))
					{
						okObjName = r.ObjectName.IndexOf(objName, StringComparison.OrdinalIgnoreCase) >= 0;
					}
					if(!string.IsNullOrEmpty(schemaName))
					{
						okSchemaName = r.SchemaName.IndexOf(schemaName, StringComparison.OrdinalIgnoreCase) >= 0;
					}
				}
				okHeaps = checkEditIncludeHeaps.Checked || r.IndexType > 0;

				if(ok && okObjName && okHeaps && okSchemaName)
				{
					_dataSource.Add(r);
				}

			}
			// When a name filter matched nothing but the selected databases do have records, all
			// of those records are shown, with a notice.
			if(!string.IsNullOrEmpty(objName) && _dataSource.Count < 1 && data.Count > 0)
			{
				_dataSource.AddRange(data);
				ConfirmationForm.Show(ConfirmationButtons.OK, 
					System.Drawing.SystemIcons.Exclamation, 
					Global.ApplicationName, 
					Global.GetString(typeof(FragmentationRhsControl), @"No indexes matching selected criteria. All indexes existing in the selected database(s) are displayed in the list."));
			}
			grid.RefreshDataSource();
		}

		/// <summary>
		/// Grades each record with the saved thresholds. Records below MinNumberPages stay Normal.
		/// Heaps use the extent thresholds and indexes use the logical ones; page space used at or
		/// below its limits also raises the grade, and Critical beats Warning. Example: with
		/// logical limits of 30 and 10 and page-space limits of 60 and 75, an index at 15%
		/// fragmentation and 90% space is Warning.
		/// </summary>
		private void CountStatus(List<IndexDefragmentRecord> data)
		{
			FragmentationOptions options = SqlServerSettings.Instance.FragmentationSettings;

			bool warning = false;
			bool critical  = false;

			foreach(IndexDefragmentRecord r in data)
			{
				warning = false;
				critical  = false;

				if(r.PageCount >= options.MinNumberPages)
				{
					if(r.IndexType == 0)
					{
						// heap
						if(r.AvgFragmentationInPercent >= options.ExtentFragmCriticalMin) critical  = true;
						else if(r.AvgFragmentationInPercent >= options.ExtentFragmWarningMin) warning = true;
					} 
					else 
					{
						// index
						if(r.AvgFragmentationInPercent >= options.LogicalFragmCriticalMin) critical  = true;
						else if(r.AvgFragmentationInPercent >= options.LogicalFragmWarningMin) warning = true;
					}
					// The page-space check runs independently of fragmentation, so a lightly
					// fragmented but sparse page set can still be Critical.
					if(r.AvgPageSpaceUsedInPercent <= options.AvgPageSpaceUsedCriticalMax) critical  = true;
					else if(r.AvgPageSpaceUsedInPercent <= options.AvgPageSpaceUsedWarningMax) warning = true;
				}
				if(critical ) r.FragmStatus = EnumFragmentationStatus.Critical;
				else if(warning) r.FragmStatus = EnumFragmentationStatus.Warning;
				else r.FragmStatus = EnumFragmentationStatus.Normal;
			}
		}
		/// <summary>
		/// Adds new records to _data and the matching ones to _dataSource. The name check here is a
		/// case-sensitive substring of the whole box text, with no schema split.
		/// </summary>
		private void AppendData(List<IndexDefragmentRecord> newData)
		{
			if(_dataSource == null) 
				_dataSource = new List<IndexDefragmentRecord>();
			if(_data == null)
				_data = new List<IndexDefragmentRecord>();
			
			List<string> dbList = GetDbList();
			bool ok = true;
			bool okObjName = true;
			bool okHeaps = true;
			foreach(IndexDefragmentRecord r in newData)
			{
				_data.Add(r);
				ok = dbList.Contains(r.DatabaseName);
				if(ok)
				{
					string objName = textEditTables.Text.Trim();
					if(string.IsNullOrEmpty(objName))
					{
						okObjName = true;
					} 
					else 
					{
						okObjName = r.ObjectName.Contains(objName);
					}
				}
				okHeaps = checkEditIncludeHeaps.Checked || r.IndexType > 0;

				if(ok && okObjName && okHeaps)
				{
					_dataSource.Add(r);
				}

			}
		}
		#endregion Step3 - Get data

		#region Event handlers
		/// <summary>
		/// Draws a 16x16 icon at the cell's top-left and blanks the text. Index icons come from
		/// IndexTrl by type, spatial type and partitioning, except for heaps; status icons follow
		/// FragmStatus.
		/// </summary>
		private void gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e.Column.FieldName == _gcIndexIcon.FieldName)
			{
				IndexDefragmentRecord selectRow = (IndexDefragmentRecord)CurrentGridView.GetRow(e.RowHandle);
				int imageIndex;
				if (selectRow.IndexType == 0)
				{
					imageIndex = 111; // heap
				}
				else
				{
					imageIndex = IndexTrl.GetImageIndexByIndexType(selectRow.IndexType, selectRow.SpatialType, selectRow.IsPartitioned, true);
				}
				Image img = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[imageIndex];
				Rectangle contentRect = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);
				e.Graphics.DrawImage(img, contentRect);
				e.DisplayText = "";
			}
			else if (e.Column.FieldName == _gcStatusIcon.FieldName)
			{
				IndexDefragmentRecord selectRow = (IndexDefragmentRecord)CurrentGridView.GetRow(e.RowHandle);
				Image img = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[19]; // green sign
				if(selectRow.FragmStatus == EnumFragmentationStatus.Critical) img = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[20];
				else if(selectRow.FragmStatus == EnumFragmentationStatus.Warning) img = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[22];
				Rectangle contentRect = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);
				e.Graphics.DrawImage(img, contentRect);
				// Clear text value
				e.DisplayText = "";
			}
		}

		/// <summary>
		/// Changing the heaps option filters and grades the already fetched rows again without
		/// re-querying.
		/// </summary>
		private void checkEditIncludeHeaps_CheckedChanged(object sender, System.EventArgs e)
		{
			FilterData();
			CountStatus(_dataSource);
			grid.RefreshDataSource();
		}
		/// <summary>
		/// Held only while the options editor is open; dlg_SettingsNeedClose releases it.
		/// </summary>
		private FragmentationSettingsControl _dlgOptions;
		/// <summary>
		/// Opens an editor on the live FragmentationSettings object inside a slider; the outcome is
		/// handled in dlg_SettingsNeedClose.
		/// </summary>
		private void barButtonOptions_ItemClick(object sender, ItemClickEventArgs e)
		{
			_dlgOptions = new FragmentationSettingsControl(SqlServerSettings.Instance.FragmentationSettings);
			_dlgOptions.SettingsNeedClose += new EventHandler(dlg_SettingsNeedClose);
			_slider = new Quest.Toad.Controls.Slider(this, _dlgOptions);
			_slider.Text = Global.GetString(typeof(FragmentationRhsControl), "Options");
			_slider.Open();
		}

		/// <summary>
		/// Shows all server databases with the current ones pre-checked. The raw text is split
		/// without checking names against the server.
		/// </summary>
		private void simpleButtonDatabasesEnrolment_Click(object sender, System.EventArgs e)
        {
            if (_connection == null)
                return;

			List<string> dbList = null;
			if(textEditDatabases.Text == _dbListStr)
			{
				dbList = _dbList;
			}
			else
			{
				dbList = new List<string>();
				if(!string.IsNullOrEmpty(textEditDatabases.Text))
				{
					foreach(string db_ in textEditDatabases.Text.Split(';'))
					{
						dbList.Add(db_.Trim());
					}
				}
			}

			DatabaseListTrl databaseListTrl = DatabaseListTrl.GetDatabaseListTrl(_connection);
			TrlCollection dbTrls = databaseListTrl.GetTrls();
			List<ObjectRecord> dataSource = new List<ObjectRecord>();
			ObjectRecord objectRecord = null;
			foreach (DatabaseTrl dbTrl in dbTrls)
			{
				objectRecord = new ObjectRecord();
				objectRecord.ObjectName = dbTrl.Parser.Schema;
				objectRecord.ObjectOwner = ((DatabaseTrlData)dbTrl.Data).Owner;
				objectRecord.ImageIndex = dbTrl.ImageIndex;
				objectRecord.Checked = dbList.Contains(objectRecord.ObjectName);
				dataSource.Add(objectRecord);
			}

			// On OK, _dbList and _dbListStr are rebuilt in the server's order. _dbListStr is set
			// before Text, so the TextChanged handler takes GetDbList's reuse path.
			DatabasesEnrolmentForm dlg = DatabasesEnrolmentForm.Enrolment(dataSource);
			if (dlg.DialogResult == DialogResult.OK)
			{
				_dbList.Clear();
				int i = 0;
				_dbListStr = string.Empty;
				foreach (ObjectRecord objRecord in dataSource)
				{
					if (objRecord.Checked)
					{
						i++;
						_dbList.Add(objRecord.ObjectName);
						if (i > 1) _dbListStr += "; ";
						_dbListStr += objRecord.ObjectName;
					}
				}
				textEditDatabases.Text = _dbListStr;
				// save databases list
				SqlServerSettings.Instance.IndexDefragmentationDatabases.SetDatabases(_connection, _dbList);
			}
		}

		private void barButtonDefragment_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Commits a pending check-box edit so Selection reflects the last click.
			CurrentGridView.CloseEditor();
			CurrentGridView.UpdateCurrentRow();
			bool someIndSelected = false;
			if(_dataSource != null)
			{
				foreach(IndexDefragmentRecord r in _dataSource)
				{
					if(r.Selection == true)
					{
						someIndSelected = true;
						break;
					}
				}
			}
			// The trl comes from the database of the first checked row; the whole _dataSource list
			// is passed along with it.
			if(someIndSelected)
				RebuildIndexesForm.Defragment(IndexCMTrl.GetTrl(_connection, _dataSource.Find(r => r.Selection).DatabaseName), _dataSource);
			else ConfirmationForm.Show(Global.GetString(typeof(FragmentationRhsControl), "Warning"), 
				Global.GetString(typeof(FragmentationRhsControl), "Please select indexes for defragmentation first."));
		}

		/// <summary>
		/// Each selection helper clears every row first and acts only on the filtered rows in
		/// _dataSource.
		/// </summary>
		private void simpleButtonSelectErrAndWarn_Click(object sender, EventArgs e)
		{
			if(_dataSource == null) return;
			foreach(IndexDefragmentRecord r in _dataSource)
			{
				r.Selection = false;
				if(r.FragmStatus == EnumFragmentationStatus.Critical || 
					r.FragmStatus == EnumFragmentationStatus.Warning)
				{
					r.Selection = true;
				}
			}
			grid.RefreshDataSource();
		}

		private void simpleButtonCriticalOnly_Click(object sender, EventArgs e)
		{
			if(_dataSource == null) return;
			foreach(IndexDefragmentRecord r in _dataSource)
			{
				r.Selection = false;
				if(r.FragmStatus == EnumFragmentationStatus.Critical)
				{
					r.Selection = true;
				}
			}
			grid.RefreshDataSource();
		}

		private void buttonUncheckAll_Click(object sender, EventArgs e)
		{
			if(_dataSource == null) return;
			foreach(IndexDefragmentRecord r in _dataSource)
			{
				r.Selection = false;
			}
			grid.RefreshDataSource();
		}

		private void buttonSelectAll_Click(object sender, EventArgs e)
		{
			if(_dataSource == null) return;
			foreach(IndexDefragmentRecord r in _dataSource)
			{
				r.Selection = true;
			}
			grid.RefreshDataSource();
		}
		#endregion Event handlers

		/// <summary>
		/// Null whenever the server is unsupported (before version 9, or Azure).
		/// </summary>
		IConnection _connection;
		Quest.Toad.Controls.Slider _slider;
		private void simpleButtonSearch_Click(object sender, EventArgs e)
		{
			StartSearchObjects();
		}

		/// <summary>
		/// Stops polling, detaches from and cancels the scan in progress, and records a
		/// cancellation for every database not yet finished (status 2). FinalizeProcessing then
		/// shows whatever was collected. The Connection setter also calls this.
		/// </summary>
		private void buttonCancelSearch_Click(object sender, EventArgs e)
		{
			if(_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}
			if(_indexesFragmentationTrl != null)
			{
				_indexesFragmentationTrl.Updated -= new EventHandler(indexesFragmentationTrl_Updated);
				if(_indexesFragmentationTrl.Adapter != null)
				{
					_indexesFragmentationTrl.Adapter.Cancel();
				}
			}
			_indexesFragmentationTrl = null;
			if(_dbProcessingList != null)
			{
				foreach(string key in _dbProcessingList.Keys)
				{
					if(_dbProcessingList[key] != 2)
					{
						_errorList.Add(key, new Exceptions.InformationException(Global.GetString(typeof(FragmentationRhsControl), "Query canceled by user.")));
					}
				}
			}
			FinalizeProcessing();
		}

		/// <summary>
		/// The error viewer opens only when errors exist.
		/// </summary>
		private void buttonShowErrors_Click(object sender, EventArgs e)
		{
			if(_errorList != null && _errorList.Count > 0)
			{
				ErrorViewerForm.ShowErrors(_connection, _errorList);
			}
		}

        /// <summary>
        /// Test Acceptability of Connection for work with this Rhs.
        /// </summary>
        /// <param name="connection">Tested connection.</param>
        /// <param name="withShowErrorMessage">Display error message.</param>
        /// <returns>Return true if acceptable or false.</returns>
        public bool TestAcceptabilityConnection(IConnection connection, bool withShowErrorMessage)
        {
            // Rejects servers with major version 8 or lower, and Azure; this matches the rule the
            // Connection setter uses before calling Init.
            bool result = true;
            string caption;

            if (connection.Version.Major <= 8)
            {
                result = false;
                if (withShowErrorMessage)
                {
                    IndexCMTrl indexTrl = IndexCMTrl.GetTrl(connection, connection.Db().Database);
                    caption = indexTrl.Name;
                    ConfirmationForm.Show(ConfirmationButtons.OK,
                        System.Drawing.SystemIcons.Exclamation,
                        caption, Global.GetString(typeof(FragmentationRhsControl), @"SQL Server 2000 and earlier are not supported."));
                }
            }
            else if (Common.Utils.IsAzure(connection))
            {
                result = false;
                if (withShowErrorMessage)
                {
                    IndexCMTrl indexTrl = IndexCMTrl.GetTrl(connection, connection.Db().Database);
                    caption = indexTrl.Name;
                    ConfirmationForm.Show(ConfirmationButtons.OK,
                        System.Drawing.SystemIcons.Exclamation,
                        caption, Global.GetString(typeof(FragmentationRhsControl), @"Azure Server is not supported."));
                }
            }
            return result;
        }

        /// <summary>
        /// Connection for rhs control (can actually be fake).
        /// </summary>
        public override IConnection Connection
        {
            get
            {
                return _connection;
            }
            // On a real change, the old scan and results are discarded. TextChanged is detached
            // before the text is cleared so an empty list is not saved for the old connection;
            // Init attaches it again.
            set
            {
                if(_connection != value)
                {
                    if(_dbProcessingList != null) _dbProcessingList.Clear();
                    if(_data != null) _data.Clear();
                    if(_dataSource != null) _dataSource.Clear();
                    this.buttonCancelSearch_Click(null, null);
                    textEditDatabases.TextChanged -= new EventHandler(textEditDatabases_TextChanged);
                    textEditDatabases.Text = string.Empty;
                    _dbListStr = string.Empty;
                    _invalidDbs.Clear();
                    _dbList.Clear();
                    if(_dbProcessingList != null) _dbProcessingList.Clear();
                    if(_data != null) _data.Clear();
                    if(_dataSource != null) _dataSource.Clear();
                    // Errors and the panel are cleared after the cancel, because cancelling
                    // records cancellation errors and FinalizeProcessing shows the panel.
                    _errorList.Clear();
                    panelErrors.Visible = false;
                }
                // Init runs for every supported value, even an unchanged one, reloading the saved
                // list; for unsupported servers _connection stays null while the base class still
                // receives the value.
                if(value != null && value.Version.Major >= 9 && !Common.Utils.IsAzure(value))
                {
                    Init(value);
                }
                else
                {
                    _connection = null;
                }
                base.Connection = value;
            }
        }
	}
}
