/*
 * Creates or edits a SQL Server view in a form with a general page (name, query editor, property
 * grid), an alias page and, outside Azure, an extended properties page. Initialize either prepares
 * a new object at once or starts loading view properties and columns, and OnGeneralActivated fills
 * the controls once data is ready. The name control's change events, the property grid and
 * UpdateProperties write user edits into SqlObject.PropertiesTarget. GetScript validates that
 * target through CheckForErrors, then asks the SQL object and the extended page for script text.
 * The verify button runs the query on a separate script engine and rolls it back.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using ActiproSoftware.SyntaxEditor;

namespace Quest.Toad.SqlServer.Doe.Views {
	public sealed class ViewEditForm : SqlServerDoeForm
	{
		#region Designer variables
		private System.ComponentModel.IContainer components;
		private Quest.Toad.Doe.Base.DoePageControl doePageGeneral;
		private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid viewPropertyGrid;
		private Quest.Toad.Editor.EditorControl queryEditor;
		private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl viewNameControl;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private DevExpress.XtraEditors.PanelControl pnlGeneral;
		private DevExpress.XtraEditors.LabelControl lblQuery;
		private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl collapsibleSplitter;
		private Quest.Toad.Doe.Base.DoePageControl doePageAlias;
		private ViewAliasEditControl gridViewAlias;
		#endregion

		#region New Variables
		/// <summary>
		/// Backing field for SqlObject; it is created lazily and holds the edited PropertiesTarget
		/// and the loaded PropertiesOriginal.
		/// </summary>
		private ViewSqlObject _spSqlObject;
		private Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage pageExtended;
		private DevExpress.XtraBars.BarButtonItem validateButton;
		/// <summary>
		/// None means the collation style has not been looked up yet; OnGeneralActivated fetches it
		/// once and reuses it for the extended page and for name comparisons in CheckForErrors.
		/// </summary>
		private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
		#endregion

		public ViewEditForm()
		{
			InitializeComponent();
			// Controls stay disabled until OnGeneralActivated has filled them and calls EnableUI.
			DisableUI();

			helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(this.SqlPageControl, @"Database_Browser/SQL_Script.htm");
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewEditForm));
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.lblQuery = new DevExpress.XtraEditors.LabelControl();
			this.pnlGeneral = new DevExpress.XtraEditors.PanelControl();
			this.queryEditor = new Quest.Toad.Editor.EditorControl();
			this.collapsibleSplitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
			this.viewPropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.viewNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageAlias = new Quest.Toad.Doe.Base.DoePageControl();
			this.gridViewAlias = new ViewAliasEditControl();
			this.doePageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).BeginInit();
			this.pnlGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.doePageAlias.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// globalImageListManager
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, ((string[])(null)));
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.Controls.Add(this.lblQuery);
			this.doePageGeneral.Controls.Add(this.pnlGeneral);
			this.doePageGeneral.Controls.Add(this.viewNameControl);
			this.doePageGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, @"Views\Define_View_Properties.htm");
			this.doePageGeneral.ImageIndex = 44;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			this.toolTip.SetSuperTip(this.doePageGeneral, null);
			// 
			// lblQuery
			// 
			this.helpTopicProvider.SetHelpFile(this.lblQuery, "");
			this.helpTopicProvider.SetHelpTopic(this.lblQuery, "");
			resources.ApplyResources(this.lblQuery, "lblQuery");
			this.lblQuery.Name = "lblQuery";
			// 
			// pnlGeneral
			// 
			resources.ApplyResources(this.pnlGeneral, "pnlGeneral");
			this.pnlGeneral.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlGeneral.Controls.Add(this.queryEditor);
			this.pnlGeneral.Controls.Add(this.collapsibleSplitter);
			this.pnlGeneral.Controls.Add(this.viewPropertyGrid);
			this.helpTopicProvider.SetHelpFile(this.pnlGeneral, "");
			this.helpTopicProvider.SetHelpTopic(this.pnlGeneral, "");
			this.pnlGeneral.Name = "pnlGeneral";
			this.toolTip.SetSuperTip(this.pnlGeneral, null);
			// 
			// queryEditor
			// 
			this.queryEditor.AllowBreakpoints = false;
			this.queryEditor.AllowDrop = true;
			resources.ApplyResources(this.queryEditor, "queryEditor");
			this.queryEditor.EditorForm = null;
			this.queryEditor.Encoding = null;
			this.helpTopicProvider.SetHelpFile(this.queryEditor, "");
			this.helpTopicProvider.SetHelpTopic(this.queryEditor, "");
			this.queryEditor.Name = "queryEditor";
			this.queryEditor.ReadOnly = false;
			this.toolTip.SetSuperTip(this.queryEditor, null);
			// 
			// collapsibleSplitter
			// 
			this.collapsibleSplitter.AnimationDelay = 20;
			this.collapsibleSplitter.AnimationStep = 20;
			this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
			this.collapsibleSplitter.CollapseEnabled = true;
			this.collapsibleSplitter.Control1 = this.queryEditor;
			this.collapsibleSplitter.Control2 = this.viewPropertyGrid;
			this.collapsibleSplitter.ControlHost = this.pnlGeneral;
			this.collapsibleSplitter.ControlToHide = this.viewPropertyGrid;
			resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
			this.collapsibleSplitter.ExpandParentForm = false;
			this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
			this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
			this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
			this.collapsibleSplitter.Name = "baseSplitterControl1";
			this.toolTip.SetSuperTip(this.collapsibleSplitter, null);
			this.collapsibleSplitter.TabStop = false;
			this.collapsibleSplitter.UseAnimations = false;
			this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.XP;
			// 
			// viewPropertyGrid
			// 
			resources.ApplyResources(this.viewPropertyGrid, "viewPropertyGrid");
			this.helpTopicProvider.SetHelpFile(this.viewPropertyGrid, "");
			this.helpTopicProvider.SetHelpTopic(this.viewPropertyGrid, "");
			this.viewPropertyGrid.Name = "viewPropertyGrid";
			this.viewPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.toolTip.SetSuperTip(this.viewPropertyGrid, null);
			this.viewPropertyGrid.ToolbarVisible = false;
			// 
			// viewNameControl
			// 
			this.viewNameControl.Appearance.Options.UseFont = true;
			this.viewNameControl.CanGiveFocus = false;
			this.viewNameControl.DatabaseName = "";
			resources.ApplyResources(this.viewNameControl, "viewNameControl");
			this.helpTopicProvider.SetHelpFile(this.viewNameControl, "");
			this.helpTopicProvider.SetHelpTopic(this.viewNameControl, "");
			this.viewNameControl.Name = "viewNameControl";
			this.viewNameControl.ObjectName = "";
			this.viewNameControl.SchemaName = "";
			this.toolTip.SetSuperTip(this.viewNameControl, null);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// doePageAlias
			// 
			this.doePageAlias.Controls.Add(this.gridViewAlias);
			this.doePageAlias.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageAlias, "");
			this.helpTopicProvider.SetHelpTopic(this.doePageAlias, "");
			this.doePageAlias.ImageIndex = 44;
			resources.ApplyResources(this.doePageAlias, "doePageAlias");
			this.doePageAlias.Name = "doePageAlias";
			this.doePageAlias.ShowLabel = false;
			this.doePageAlias.ShowPage = true;
			this.toolTip.SetSuperTip(this.doePageAlias, null);
			// 
			// gridViewAlias
			// 
			resources.ApplyResources(this.gridViewAlias, "gridViewAlias");
			this.helpTopicProvider.SetHelpFile(this.gridViewAlias, "");
			this.helpTopicProvider.SetHelpTopic(this.gridViewAlias, "");
			this.gridViewAlias.Name = "gridViewAlias";
			this.toolTip.SetSuperTip(this.gridViewAlias, null);
			// 
			// ViewEditForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.doePageGeneral);
			this.Controls.Add(this.doePageAlias);
			this.DoubleBuffered = true;
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, @"Views\Define_View_Properties.htm");
			this.Name = "ViewEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
				this.doePageGeneral,
				this.doePageAlias});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.toolTip.SetSuperTip(this, null);
			this.Controls.SetChildIndex(this.doePageAlias, 0);
			this.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.doePageGeneral.ResumeLayout(false);
			this.doePageGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).EndInit();
			this.pnlGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.doePageAlias.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Indicates whether the page supports a given Target.
		/// </summary>
		/// <param name="trl"> Target to check </param>
		/// <returns> True if form can represent a given target. False - otherwise. </returns>
		protected override bool HandleType(ITrl trl)
		{
			// A target matches only when it uses this form's connection and is a view target; both
			// conditions are required.
			return trl.Connection == Connection && trl is ViewTrl;
		}

		#region in Initialize assign Shared Event Handlers

		/// <summary>
		/// Initialize Form.
		/// </summary>
		protected override void Initialize()
		{
			#region extended tab
			// On Azure, pageExtended stays null, so every later use of it is guarded by a null
			// check.
			if(!SSPlatforms.IsAzure)
			{
				pageExtended = new ExtendedPropertiesPage();
				this.Controls.Add(pageExtended);
				Pages.Add(pageExtended);
				helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
				helpTopicProvider.SetHelpTopic(pageExtended, @"Define_Extended_Properties.htm");
			}
			#endregion	
			// The extended page is added to Pages before base initialization runs.
			base.Initialize();

			//Set Type of Database for Change Owner form
			DatabaseType = DoeUtils.GetGlobalizedName(Quest.Toad.Db.ToadObjectType.View);

			// Switching pages pulls the query text into the properties and refreshes the alias
			// grid.
			this.SelectPageList.SelectedValueChanged += SelectPageList_SelectedValueChanged;

			// A new view has nothing to load, so platform and version come from the connection and
			// the controls are filled immediately.
			if (ActionType == EnumActionType.Create)
			{
				//New Object
				SqlObject.PropertiesTarget.SSPlatforms = new SSSqlPlatforms(this.Trl.Connection);
				SqlObject.PropertiesTarget.DatabaseVersionVal = this.Trl.Connection.Version;
				OnActivePageChanged_NotInherited(this, EventArgs.Empty);
				return;
			}
			//as soon as it's done, call OnActivePageChanged_NotInherited so that when the form is first set up 
			//this will run the rest of the initialization after the data is brought back from the DB 
			SqlObject.LoadDone += OnActivePageChanged_NotInherited;
			// LoadDone is subscribed before loading starts, so completion runs OnGeneralActivated;
			// Dispose removes this handler.
			SqlObject.StartLoadTrls(ViewSqlObject.EnumTrls.ViewProperties | ViewSqlObject.EnumTrls.ViewColumns,
				Connection, true);
		}

		/// <summary>
		/// Adapts both the direct call from Initialize and the LoadDone event to
		/// OnGeneralActivated.
		/// </summary>
		private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
		{
			OnGeneralActivated(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Initialize GeneralPage.
		/// </summary>
		private void OnGeneralActivated(object sender, EventArgs e)
		{
			#region Extended Properties
			if (pageExtended != null)
			{
				// Lets the extended page react when the form is about to close.
				FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
			}
			#endregion

			// collation
			if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
			{
				// The lookup uses the target's location and the connection, and happens at most
				// once per form because the field then holds a value other than None.
				_enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.Trl.Location, Connection);
			}

			if (pageExtended != null)
			{
				pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
			}

			if (ActionType == EnumActionType.Create)
			{
				// A new view starts from the target only; existing views pass their loaded
				// database, schema and name.
				viewNameControl.ActivateControl(Trl);
			}
			else
			{
				//Main Properties
				SqlObject.PropertiesOriginal = (ViewProperties) SqlObject.PropertiesTarget.Clone();
				// PropertiesOriginal was just set to a clone of the loaded target, so the
				// CreateLike check in CheckForErrors compares edited names against the loaded
				// ones.
				DBObjectIDStruct  idObj = SqlObject.PropertiesTarget.ObjectId;
				viewNameControl.ActivateControl(idObj.DatabaseName, idObj.SchemaName, idObj.ObjectName, Trl, ActionType, true);

				//Aliases
				gridViewAlias.LoadAlias(SqlObject.PropertiesTarget.Columns);

				//formula
				queryEditor.Editor.Text = SqlObject.PropertiesTarget.Body;

				//Extended page
				if (pageExtended != null)
				{
					// The extended properties target location is this view's location with
					// "/EXTENDEDPROPERTIES" appended.
					pageExtended.Initialize(ActionType, ExtendedPropsObjectInfo.GetViewInfo(Connection,  idObj.DatabaseName, idObj.SchemaName, idObj.ObjectName), new ViewExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));
				}
			}

			// Adds the verify button; its initial enabled state depends on whether a body is
			// already defined.
			this.CreateButton();

			#region Event Handlers
			// The name change handlers copy the names changed in the control into PropertiesTarget.
			this.viewNameControl.DataBaseNameChanged += delegate(object senderPar, EventArgs ePar){SetDatabaseName(viewNameControl.DatabaseName);};
			// Each handler copies one name part from the control into PropertiesTarget as soon as
			// it changes.
			this.viewNameControl.SchemaNameChanged += delegate(object senderPar, EventArgs ePar){SetSchemaName(viewNameControl.SchemaName);};
			this.viewNameControl.ObjectNameChanged += delegate(object senderPar, EventArgs ePar){SetObjectName(viewNameControl.ObjectName);};

			// System views are shown read-only: name, grid, editor and extended page are disabled
			// and the SQL page is hidden.
			if(ActionType != EnumActionType.Create && SqlObject.PropertiesTarget.SystemObject)
			{
				this.viewNameControl.Enabled = this.viewPropertyGrid.Enabled = this.queryEditor.Enabled = false;			
				this.ShowSqlPage = false;			
				if (pageExtended != null)
				{
					pageExtended.Enabled = false;
				}
			}
			else
			{
				// The text-changed handler is attached only for editable views, so only they
				// toggle the verify button while typing.
				queryEditor.Editor.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(OnEditorTextChanged);
			}			
			#endregion

			// Pushes the initial names into PropertiesTarget; SetDatabaseName also sets the
			// editor's database context.
			SetDatabaseName(this.viewNameControl.DatabaseName);
			SetSchemaName(this.viewNameControl.SchemaName);

			// The grid edits PropertiesTarget directly, so its changes reach GetScript without
			// further copying.
			viewPropertyGrid.SelectedObject = SqlObject.PropertiesTarget;
			EnableUI();
			this.SetFocus();
		}

		/// <summary>
		/// OnSelectedPageChanged
		/// </summary>
		private void SelectPageList_SelectedValueChanged(object sender, EventArgs e)
		{
			// Only page indexes 1 and 3 trigger this. The current query text is stored, columns
			// and aliases are recomputed from it through the connection, and the alias grid is
			// reloaded; other pages do nothing.
			if (this.PageIndex == 1 || this.PageIndex == 3)
			{
				UpdateProperties();
				ViewSqlObject.LoadColumnAndAliasForBodyView(SqlObject, Connection);
				gridViewAlias.LoadAlias(SqlObject.PropertiesTarget.Columns);
			}
		}

		#region validate button

		/// <summary>
		/// Creates the button that verifies the view query.
		/// </summary>
		private void CreateButton()
		{
			// Layout is suspended and ShowRefresh turned off while the button is added, then both
			// are restored.
			this.SuspendLayout();
			this.ShowRefresh = false;
			this.queryEditor.Editor.SplitType = SyntaxEditorSplitType.None;

			validateButton = new BarButtonItem();
			validateButton.ImageIndex = 425;
			validateButton.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			validateButton.Hint = Global.GetString(typeof(ViewEditForm), @"Verify SQL");
			validateButton.ItemShortcut = new BarShortcut(Keys.Alt, Keys.V);
			validateButton.Name = "_validateButton";
			// Starts enabled only when a body is defined; OnEditorTextChanged later switches it by
			// text length.
			validateButton.Enabled = ViewSqlObject.IsBodyDefined(SqlObject);
			// The button is placed on the first page's bar with the Alt+V shortcut.
			Pages[0].AddBarItem(validateButton);

			this.ShowRefresh = true;
			this.ResumeLayout();

			validateButton.ItemClick += new ItemClickEventHandler(validateButtonClickEventHandler);
		}		

		/// <summary>
		/// Check: User entered all necessary information correctly
		/// </summary>
		/// <returns></returns>
		private bool CheckForErrors(ScriptInfo script)
		{
			// Clears earlier error markers so only problems found in this pass are flagged; each
			// error is both added to the script and shown next to its control.
			ScriptError error = null;
			this.errorProvider.Clear();

			#region check view name
			ViewProperties viewPropertiesClone = SqlObject.PropertiesTarget;
			DBObjectIDStruct prObjId = viewPropertiesClone.ObjectId;

			// An empty name is an error only when creating; when modifying, it is not reported.
			if(string.IsNullOrEmpty(prObjId.ObjectName))
			{
				if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
				{
					error = new ScriptError(Global.GetString(typeof(ViewEditForm), @"Missing Name"),
						Global.GetString(typeof(ViewEditForm), @"You must specify a view name"), 
						this.doePageGeneral, viewNameControl.MissingNameExceptionPlace, null);
					this.errorProvider.SetError(viewNameControl.MissingNameExceptionPlace, error.Description);
					script.Errors.Add(error);
				}
			}
			#endregion

			#region check CreateLike
			if (ActionType == EnumActionType.CreateLike)
			{
				DBObjectIDStruct origObjId = SqlObject.PropertiesOriginal.ObjectId;

				// CreateLike is rejected when database, schema and object name all match the
				// original; object and schema names are compared using the stored collation style.
				if (DoeUtils.CompareDBObjectsNames(prObjId.ObjectName, origObjId.ObjectName, _enumCollationComparisonStyle) == 0 && 
					DoeUtils.CompareDBObjectsNames(prObjId.SchemaName, origObjId.SchemaName, _enumCollationComparisonStyle) == 0 &&
					DoeUtils.CompareDatabaseNames(prObjId.DatabaseName, origObjId.DatabaseName) == 0)
				{
					error = new ScriptError(Global.GetString(typeof(ViewEditForm), @"Invalid Name"),
						Global.GetString(typeof(ViewEditForm), @"This view already exists. Please specify a different view name."), 
						this.doePageGeneral, viewNameControl.MissingNameExceptionPlace, null);
					this.errorProvider.SetError(viewNameControl.MissingNameExceptionPlace, error.Description);
					script.Errors.Add(error);
				}
			}
			#endregion

			#region check body
			if (!ViewSqlObject.IsBodyDefined(this.SqlObject))
			{
				error = new ScriptError(Global.GetString(typeof(ViewEditForm), @"Missing Query"),
					Global.GetString(typeof(ViewEditForm), @"You must specify a query for the view"), 
					this.doePageGeneral, this.lblQuery, null);
				this.errorProvider.SetError(this.lblQuery, error.Description);
				script.Errors.Add(error);
			}
			#endregion

			#region check columns
			// The uniqueness check always runs, but a failure is reported only when the server
			// major version is below 9: for example version 8 with duplicates gives an error,
			// version 10 gives none.
			if (!ViewSqlObject.CheckolumnsOrAliasOnUniqueness(SqlObject, Connection) && Connection.Version.Major < 9)
			{
				error = new ScriptError(Global.GetString(typeof(ViewEditForm), @"Invalid Columns"),
					Global.GetString(typeof(ViewEditForm), @"Column names in the view must be unique"), 
					this.doePageGeneral, this.lblQuery, null);
				this.errorProvider.SetError(this.lblQuery, error.Description);
				script.Errors.Add(error);
			}
			#endregion

			// Returns true only when the script holds no errors at all.
			return script.Errors.Count <= 0;
		}

		private void OnEditorTextChanged(object sender, DocumentModificationEventArgs e)
		{
            // Any non-empty text enables the button, including text that is only whitespace.
            validateButton.Enabled = queryEditor.Editor.Text.Length > 0;
		}

		private void validateButtonClickEventHandler(object sender, ItemClickEventArgs e)
		{
			CheckQuery();
		}
		#endregion

		#region private prop SqlObject
		/// <summary>
		/// Work class for view
		/// </summary>
		private ViewSqlObject SqlObject
		{
			get
			{
				// Created on first access from the target's location and ActionType, so ActionType
				// must be set by then.
				if (_spSqlObject == null)
					_spSqlObject = new ViewSqlObject(Trl.Location, ActionType);

				return _spSqlObject;
			}

			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_spSqlObject = value;
			}
		}
		#endregion

		#region GetScript
		/// <summary>
		/// Generate script.
		/// </summary>
		/// <returns></returns>
		public override ScriptInfo GetScript()
		{
			ScriptInfo script = new ScriptInfo();

			// Copies the editor text first so validation and script generation see the current
			// query.
			this.UpdateProperties();

			// When validation fails, the returned script carries the errors and no notification
			// info.
			if (!this.CheckForErrors(script))
				return script;

			#region main script
			ObjectActivity type;
			ViewTrl viewTrlObject = null;

			// Create and CreateLike build a target for the new name; modify reuses the form's own
			// target.
			if (IsCreate || IsCreateLike)
			{
				DBObjectIDStruct idObj = SqlObject.PropertiesTarget.ObjectId;

				viewTrlObject = ViewTrl.GetViewTrl(Connection, idObj.DatabaseName, idObj.SchemaName, idObj.ObjectName);
				type = ObjectActivity.Created;

				if (pageExtended != null)
				{
					// Gives the extended page the new view's identity so its script addresses the
					// created object.
					pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetViewInfo(Connection, idObj.DatabaseName, idObj.SchemaName, idObj.ObjectName));
				}
			}
			else
			{
				type = ObjectActivity.Modified;
				viewTrlObject = (ViewTrl) this.Trl;
			}
			#endregion

			NotificationInfo rez = new NotificationInfo(type, viewTrlObject);
			ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(Connection);

			#region actual script
			// Records the length so a newline separates the view script from what follows only if
			// SqlObject wrote anything; for example 0 before and 120 after adds the newline, 0 and
			// 0 does not.
			int iOriginalStatementLength = rez.Statement.Length;

			SqlObject.GetScript(rez.Statement, options, null);

			if (rez.Statement.Length != iOriginalStatementLength)
			{
				rez.Statement.AppendLine();
			}
			#endregion

			#region Extended Properties
			if (pageExtended != null)
			{
				// Extended property statements are appended after the view statement in the same
				// notification.
				rez.Statement.Append(pageExtended.GenerateScript());
			}
			#endregion

			script.NotificationInfo.Add(rez);
			return script;
		}
		#endregion

		#region set context database, setname, schemaname, and objectname

		/// <summary>
		/// set context database
		/// </summary>
		/// <param name="sDatabaseName">string that holds database name</param>
		private void SetDatabaseName(string sDatabaseName)
		{
			DBObjectIDStruct idObj = SqlObject.PropertiesTarget.ObjectId;

			// The id is read, changed and written back to ObjectId, so the change lands in
			// PropertiesTarget whether or not ObjectId returns a copy.
			idObj.DatabaseName = sDatabaseName;
			SqlObject.PropertiesTarget.ObjectId = idObj;

			// Keeps the editor's database context in step with the chosen database.
			SetEditorOptions();

			ContextDatabaseForAzure = sDatabaseName;
		}
		/// <summary>
		/// set schema name
		/// </summary>
		/// <param name="sSchemaName">string that holds schema name</param>
		private void SetSchemaName(string sSchemaName)
		{
			DBObjectIDStruct idObj = SqlObject.PropertiesTarget.ObjectId;

			idObj.SchemaName = sSchemaName;
			SqlObject.PropertiesTarget.ObjectId = idObj;
		}
		/// <summary>
		/// set object name
		/// </summary>
		/// <param name="sObjectName">string that holds object name</param>
		private void SetObjectName(string sObjectName)
		{
			// The form-level object name is updated along with the target's id.
			DatabaseObject = sObjectName;

			DBObjectIDStruct idObj = SqlObject.PropertiesTarget.ObjectId;

			idObj.ObjectName = sObjectName;
			SqlObject.PropertiesTarget.ObjectId = idObj;
		}
		#endregion

		#region update property object
		/// <summary>
		/// update property object. Called when switiching (on the selected page changed event)
		/// </summary>
		private void UpdateProperties()
		{
			//body
			SqlObject.PropertiesTarget.Body = queryEditor.Editor.Text;
		}
		#endregion

		#region check query
		/// <summary>
		/// check query (execute and roll back)
		/// the error and success corresponding messages will also be defined here. 
		/// </summary>
		private void CheckQuery()
		{
			bool	bSuccess = true;
			// Holds the success text until a failing command replaces it with the error message.
			string	sErrorMessage = Global.GetString(typeof(ViewEditForm), "Query was checked successfully.");

			//We'll use this class to do all the work for us
			ScriptEngine localEngine = new ScriptEngine(Connection, Connection.Db(ConnectionType.Stats));
			// Autocommit is off and no rows are read, so the query runs without committing or
			// fetching data.
			localEngine.AutoCommit = AutoCommitEnum.Disabled;
			localEngine.DefaultSchema = Trl.Parser.Schema;
			localEngine.ReadRows = 0;

			try
			{
				foreach (CommandResult resultSet in localEngine.ExecuteScript(queryEditor.Editor.Text))
				{
					if (resultSet.Exception != null) //something is wrong with our query
					{
						bSuccess		= false;
						// The first failing command stops the loop; its inner exception's message
						// is shown.
						sErrorMessage	= resultSet.Exception.InnerException.Message;
						break;
					}
				}
			}
			finally
			{
				// Runs even when ExecuteScript throws, so the statement is rolled back and the
				// connection released in every case.
				Connection.RollbackConnection(localEngine.DbConnection);
				Connection.Release(localEngine.DbConnection);
			}

			if (bSuccess)
				ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(ViewEditForm), "Information"), sErrorMessage);
			else
				ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(ViewEditForm), "Error"), sErrorMessage);
		}
		#endregion

		#region dispose all objects
		/// <summary>
		/// Releases all unused objects.
		/// </summary>
		/// <param name="disposing"> false - form being closed; true - otherwise. </param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(_spSqlObject != null)
				{
					// Detaches the LoadDone handler added in Initialize.
					_spSqlObject.LoadDone -= OnActivePageChanged_NotInherited;
				}
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region add to refresh button execute

		/// <summary>
		/// refresh button clicked. Last we should refresh the database and object names
		/// when the user is choosing to refresh (otherwise, the selected value won't exist)
		/// </summary>
		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			// Reloads the name control after the base refresh so its selected values match
			// refreshed data.
			viewNameControl.RefreshData();
		}
		#endregion

		/// <summary>
		/// Set the editor database and server context to the correct values
		/// </summary>
		private void SetEditorOptions()
		{
			// Points the editor at this form's connection and the target's database.
			queryEditor.Connection = Connection;
			queryEditor.SelectedDatabase = this.SqlObject.PropertiesTarget.ObjectId.DatabaseName;
		}
	}
}
