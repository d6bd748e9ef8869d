/*
 * Edits a SQL Server table (or user-defined table type) through a paged dialog and turns the edits
 * into a CREATE or ALTER script. It also hosts static menu handlers that open the editor, show
 * table data, launch partitioning wizards and set menu-item visibility from the server version.
 * Initialize builds one TableProperties model from the form's Trl, and every page control reads
 * and writes that shared model. GetScript first validates the model, then asks it for a plain
 * script or runs the extended-alter engine against a snapshot of the original table. For alters, a
 * background thread starts building that snapshot as soon as the form opens. Execute calls
 * GetScript before confirming, so the table-recreated flag is current when the user is asked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.DBAdmin.MsSql.TablePartitioning;
using Quest.DBAdmin.MsSql.TablePartitioning.UI;
using Quest.Toad;
using Quest.Toad.ActionManagement;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Doe.Testing;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.ObjectDetails;
using Quest.Toad.Presentation;
using Quest.Toad.Processing.Callbacks;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.SchemaModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Quest.Toad.SqlServer.Doe.Testing;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using QuestToad = Quest.Toad;
using TableProperties = Quest.Toad.SqlServer.Doe.Tables.TableProperties;

namespace Quest.Toad.SqlServer.Doe.Tables {
	/// <summary>
	/// Summary Form with general information and extended properties on Table 
	/// </summary>
	public sealed class TableEditForm : SqlServerDoeForm {
		/// <summary>
		/// Owns the ErrorProvider and any other designer components; it is disposed in Dispose
		/// before the table model.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// First page in Pages, holding the name header and the column grid. Name and column
		/// validation errors point here, and the click-replay tick passes through it.
		/// </summary>
		private DoePageControl doePageColumns;
		private DoePageControl doePageGeneral;
		private DoePageControl doePageConstraints;
		private Constraints.TableConstraintsControl tableConstraintsControl;
		private Columns.ColumnsControl columnsControl;
		private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl objectNameControl;
		private TableGeneralControl tableGeneralControl;
		private ErrorProvider errorProvider;

		private DoePageControl doePageStorage;
		private Storage.ObjectStorageControl objectStorageControl;
		/// <summary>
		/// Time of the last mouse-down on the page list. MinValue means no click yet, so the
		/// one-second window in the timer tick can never match.
		/// </summary>
		private DateTime _timeWhenDoePageClicked = DateTime.MinValue;
		#region Private Members

		/// <summary>
		/// Single table model shared by every page control. It is created in Initialize, released
		/// and set to null in Dispose, and read by the validation, script and test code.
		/// </summary>
		private TableProperties _tableProperties;
		/// <summary>
		/// Built in the constructor rather than in InitializeComponent, so it comes after the four
		/// designer pages in Pages.
		/// </summary>
		private readonly ExtendedPropertiesPage pageExtended;
		/// <summary>
		/// Page under the cursor at the last mouse-down on the page list; the timer tick re-selects
		/// it.
		/// </summary>
		private DoePageControl _doePageClicked = null;
		/// <summary>
		/// Created lazily on the first AwfulMessageAfter event and reused afterwards.
		/// </summary>
		private System.Windows.Forms.Timer _timerForChangePage = null;
		#endregion Private Members

		#region DoE surface
		/// <summary>
		/// Internal script generation passes false, which suppresses the leading USE statement that
		/// the public GetScript adds.
		/// </summary>
		protected override ScriptInfo GenerateScript(ICallBack callback) {
			return GetScript(false);
		}

		/// <summary>
		/// Test steps are a diff between the original and the edited table properties, so testing
		/// is offered only when an existing table is altered.
		/// </summary>
		protected override bool SupportTesting {
			get { return IsAlter; }
		}

		protected override IDoeTestController GetTestController() {
			return new TableDoeTestController();
		}

		/// <summary>
		/// Records edits as property differences and replays them onto a freshly created alter
		/// form.
		/// </summary>
		internal sealed class TableDoeTestController : SqlServerDoeTestController {

			/// <summary>
			/// The steps are the property-by-property comparison of the original snapshot held by
			/// the model with its current state.
			/// </summary>
			protected override void FillStepsInternal(ICallBack callback, IDoeFormTesting form, SqlServerDoeTest test) {
				TableEditForm realForm = (TableEditForm)form;
				test.Steps = PropertyComparer.CompareProperties(realForm._tableProperties.TablePropertiesOriginal, realForm._tableProperties);
			}

			public override DoeTestStepsVisualizer CreateStepsVisualizer() {
				return new ChangesDoeTestStepsVisualizer();
			}

			/// <summary>
			/// Looks up the action named from the connection's provider type plus ".AlterTable",
			/// opens a form through it, and applies the recorded change steps to that form's model.
			/// </summary>
			protected override IDoeFormTesting CreateFormInternal(DoeTest test, ITrl trl) {
				ActionEntry action = ActionManager.GetActionByName(trl.Connection.Provider.Type + ".AlterTable");
				TableEditForm form = (TableEditForm)BaseDoeForm.CreateForm(test, action, trl);
				TestChangesDoeTest changesTest = (TestChangesDoeTest)test;
				PropertyLoader.ApplyChanges(form._tableProperties, changesTest.Steps);
				return form;
			}
		}

		/// <summary>
		/// Releases the designer components and the table model. The model field is nulled so later
		/// handlers can see that it is gone, and the base class is disposed last.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) this.components.Dispose();
				if (this._tableProperties != null) {
					this._tableProperties.Dispose();
					this._tableProperties = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion DoE surface


		/// <summary>
		/// Builds the four designer pages in the order columns, storage, general, constraints,
		/// which matches PageIndexID 0 to 3. Each SetChildIndex call moves a page to the front, so
		/// the columns page, moved last, ends up frontmost. It also wires the Load and
		/// ActivePageChanged handlers.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableEditForm));
			this.doePageColumns = new Quest.Toad.Doe.Base.DoePageControl();
			this.columnsControl = new Quest.Toad.SqlServer.Doe.Tables.Columns.ColumnsControl();
			this.objectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.tableGeneralControl = new TableGeneralControl();
			this.doePageConstraints = new Quest.Toad.Doe.Base.DoePageControl();
			this.tableConstraintsControl = new Quest.Toad.SqlServer.Doe.Tables.Constraints.TableConstraintsControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.doePageStorage = new Quest.Toad.Doe.Base.DoePageControl();
			this.objectStorageControl = new Quest.Toad.SqlServer.Doe.Storage.ObjectStorageControl();
			this.doePageColumns.SuspendLayout();
			this.doePageGeneral.SuspendLayout();
			this.doePageConstraints.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
			this.doePageStorage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			this.SuspendLayout();
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// doePageColumns
			// 
			this.doePageColumns.BackColor = System.Drawing.Color.Transparent;
			this.doePageColumns.Controls.Add(this.columnsControl);
			this.doePageColumns.Controls.Add(this.objectNameControl);
			this.doePageColumns.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageColumns, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageColumns, "Tables\\Define_table_properties.htm");
			this.doePageColumns.ImageIndex = 44;
			resources.ApplyResources(this.doePageColumns, "doePageColumns");
			this.doePageColumns.Name = "doePageColumns";
			this.doePageColumns.ShowLabel = false;
			this.doePageColumns.ShowPage = true;
			// 
			// columnsControl
			// 
			resources.ApplyResources(this.columnsControl, "columnsControl");
			this.helpTopicProvider.SetHelpFile(this.columnsControl, "");
			this.helpTopicProvider.SetHelpTopic(this.columnsControl, "");
			this.columnsControl.Name = "columnsControl";
			this.columnsControl.Dock = DockStyle.Fill;
			this.objectNameControl.Appearance.Options.UseFont = true;
			this.objectNameControl.CanGiveFocus = false;
			resources.ApplyResources(this.objectNameControl, "objectNameControl");
			this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
			this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
			this.objectNameControl.Name = "objectNameControl";
			this.objectNameControl.Height = 52;
			this.objectNameControl.Dock = DockStyle.Top;
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.BackColor = System.Drawing.Color.Transparent;
			this.doePageGeneral.Controls.Add(this.tableGeneralControl);
			this.doePageGeneral.Description = null;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "Tables\\Define_Table_Properties.htm");
			this.doePageGeneral.ImageIndex = 44;
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			// 
			// tableGeneralControl
			// 
			resources.ApplyResources(this.tableGeneralControl, "tableGeneralControl");
			this.helpTopicProvider.SetHelpFile(this.tableGeneralControl, "");
			this.helpTopicProvider.SetHelpTopic(this.tableGeneralControl, "");
			this.tableGeneralControl.Name = "tableGeneralControl";
			this.tableGeneralControl.TabStop = false;
			// 
			// doePageConstraints
			// 
			this.doePageConstraints.BackColor = System.Drawing.Color.Transparent;
			this.doePageConstraints.Controls.Add(this.tableConstraintsControl);
			this.doePageConstraints.Description = null;
			resources.ApplyResources(this.doePageConstraints, "doePageConstraints");
			this.helpTopicProvider.SetHelpFile(this.doePageConstraints, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageConstraints, "Tables\\Define_table_properties.htm");
			this.doePageConstraints.ImageIndex = 44;
			this.doePageConstraints.Name = "doePageConstraints";
			this.doePageConstraints.ShowLabel = false;
			this.doePageConstraints.ShowPage = true;
			// 
			// tableConstraintsControl
			// 
			resources.ApplyResources(this.tableConstraintsControl, "tableConstraintsControl");
			this.helpTopicProvider.SetHelpFile(this.tableConstraintsControl, "");
			this.helpTopicProvider.SetHelpTopic(this.tableConstraintsControl, "");
			this.tableConstraintsControl.Name = "tableConstraintsControl";
			this.tableConstraintsControl.TabStop = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// doePageStorage
			// 
			this.doePageStorage.BackColor = System.Drawing.Color.Transparent;
			this.doePageStorage.Controls.Add(this.objectStorageControl);
			this.doePageStorage.Description = null;
			resources.ApplyResources(this.doePageStorage, "doePageStorage");
			this.helpTopicProvider.SetHelpFile(this.doePageStorage, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageStorage, "Tables\\Define_table_properties.htm");
			this.doePageStorage.ImageIndex = 44;
			this.doePageStorage.Name = "doePageStorage";
			this.doePageStorage.ShowLabel = false;
			this.doePageStorage.ShowPage = true;
			// 
			// objectStorageControl
			// 
			this.objectStorageControl.Appearance.BackColor = Color.Transparent;
			this.objectStorageControl.Appearance.Options.UseBackColor = true;
			resources.ApplyResources(this.objectStorageControl, "objectStorageControl");
			this.helpTopicProvider.SetHelpFile(this.objectStorageControl, "");
			this.helpTopicProvider.SetHelpTopic(this.objectStorageControl, "");
			this.objectStorageControl.Name = "objectStorageControl";
			// 
			// TableEditForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.doePageColumns);
			this.Controls.Add(this.doePageGeneral);
			this.Controls.Add(this.doePageConstraints);
			this.Controls.Add(this.doePageStorage);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Tables\\Define_table_properties.htm");
			this.Name = "TableEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
																																		 this.doePageColumns,
																																		 this.doePageStorage,
																																		 this.doePageGeneral,
																																		 this.doePageConstraints});
			this.Load += new System.EventHandler(this.TableEditForm_Load);
			this.ActivePageChanged += new System.EventHandler(this.TableEditForm_ActivePageChanged);
			this.Controls.SetChildIndex(this.doePageStorage, 0);
			this.Controls.SetChildIndex(this.doePageConstraints, 0);
			this.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.Controls.SetChildIndex(this.doePageColumns, 0);
			this.doePageColumns.ResumeLayout(false);
			this.doePageGeneral.ResumeLayout(false);
			this.doePageConstraints.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
			this.doePageStorage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this).EndInit();
			this.ResumeLayout(false);

		}
		#region Constructor

		/// <summary>
		/// Appending the extended-properties page after InitializeComponent gives it position 4 in
		/// Pages, the value of PageIndexID.ExtendedProperties.
		/// </summary>
		public TableEditForm() {
			InitializeComponent();

			this.pageExtended = new ExtendedPropertiesPage();
			// Set before Initialize runs, so the page already knows to leave that property out
			// when it loads its collection.
			this.pageExtended.DoesExcludeMSDescriptonProperty = true;
			this.Controls.Add(this.pageExtended);
			this.Pages.Add(this.pageExtended);
			this.helpTopicProvider.SetHelpFile(this.pageExtended, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.pageExtended, "Define_Extended_Properties.htm");
			this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
			this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
		}
		#endregion Constructor

		#region Protected Overrides

		/// <summary>
		/// Sets the form up after the base class has resolved its Trl and action. It picks the
		/// model's action, builds the model, binds every page control, adds the table-type selector
		/// where the server supports it, and sets up extended properties. For alters it starts
		/// snapshot preparation. When the Trl is a view, it seeds the columns from that view.
		/// </summary>
		protected override void Initialize() {

			// Checks run in the order Alter, Create, CreateLike, and the last true flag wins. For
			// example, if IsAlter and IsCreateLike are both true, the model is built for
			// CreateLike.
			EnumActionType actionType = EnumActionType.Create;
			if (this.IsAlter) {
				actionType = EnumActionType.Alter;
			}
			if (this.IsCreate) {
				actionType = EnumActionType.Create;
			}
			if (this.IsCreateLike) {
				actionType = EnumActionType.CreateLike;
			}
			ViewTrl viewTrl = null;
			// Altering a view is turned into creating a table: the Trl becomes the table list of
			// the same schema, and both action types become Create. The view Trl is kept to copy
			// its columns at the end. This must happen before base.Initialize so the base class
			// works with the replaced Trl.
			if (this.ActionType == EnumActionType.Alter && this.Trl is ViewTrl) {
				viewTrl = this.Trl as ViewTrl;
				this.Trl = TableListTrl.GetTableListTrl(Connection, this.Trl.Parser.Schema);
				this.ActionType = EnumActionType.Create;
				actionType = EnumActionType.Create;
			}

			// Must run after the possible Trl swap above and before anything below reads Trl or
			// Connection state.
			base.Initialize();

			SetIcon(actionType, 111);
			// One indexer per table location, shared by the model and later by the extended-alter
			// engine.
			_columnsIndexer = new ColumnsIndexer(this.Trl.Location);
			// SaveOriginalData keeps TablePropertiesOriginal, which the test controller, the
			// CreateLike name check and the extended-alter engine all read.
			_tableProperties = new TableProperties(this.Trl.Location, Connection, actionType,
																						 TableProperties.EnumInitialOptions.SaveOriginalData | TableProperties.EnumInitialOptions.ReplaceUniqueNames, _columnsIndexer);
			ScriptOptions options = new ScriptOptions();
			_tableProperties.ScriptOptions = options;
			// Held true while controls bind to the model and handlers are attached, and cleared
			// once setup is done.
			_tableProperties.LoadingIndicator = true;

			tableGeneralControl.ActivateControl(_tableProperties);
			columnsControl.ActivateControl(_tableProperties);
			objectStorageControl.InitControl(Trl, _tableProperties.StorageProperties);
			_tableProperties.TableNameChanged += tableNameChanged;
			this.DatabaseObject = _tableProperties.TableName;

			if (_tableProperties.IsUdt) {
				DatabaseType = Global.GetString(typeof (TableEditForm), "User-Defined Table Type");
			} else {
				DatabaseType = Global.GetString(typeof (TableEditForm), "Table");
			}

			// An existing table whose model loaded no columns is opened read-only instead of being
			// offered for editing.
			if (actionType == EnumActionType.Alter && _tableProperties.ColumnsList.Count < 1) {
				Editable = false;
			}

			// Alter and CreateLike fill the name header from the existing table. A plain create
			// takes location from the Trl and then syncs the owner: an empty model owner takes the
			// header's schema, otherwise the header shows the model's owner.
			if (_tableProperties.ActionType == EnumActionType.Alter || _tableProperties.ActionType == EnumActionType.CreateLike) {
				objectNameControl.ActivateControl(_tableProperties.TableDatabase, _tableProperties.TableOwner, _tableProperties.TableName,
					_tableProperties.Trl, _tableProperties.ActionType, true);
			} else {
				objectNameControl.ActivateControl(_tableProperties.Trl);
				if (string.IsNullOrEmpty(_tableProperties.TableOwner)) {
					_tableProperties.TableOwner = objectNameControl.SchemaName;
				} else {
					objectNameControl.SchemaName = _tableProperties.TableOwner;
				}
			}

			// The table-type selector appears only for ordinary tables on a non-Azure server of
			// major version 11 or higher. It is read-only for alters, and only creates react to
			// changes in it.
			if (!_tableProperties.IsUdt && !Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection) && Connection.Version.Major >= 11) {
				objectNameControl.ActivateAdditionalDropDown(Global.GetString(typeof(TableEditForm), "Table type"));

				objectNameControl.AdditionalDropDown.Trl = new VirtualListTrl(Trl.Connection, typeof (EnumTableType));
				if (_tableProperties.IsFileTable) {
					objectNameControl.AdditionalDropDown.SelectedTrl = new VirtualChildTrl(Connection, EnumTableType.FileTable.GlobalizedName(), EnumTableType.FileTable.IconIndex());
				} else {
					objectNameControl.AdditionalDropDown.SelectedTrl = new VirtualChildTrl(Connection, EnumTableType.Regular.GlobalizedName(), EnumTableType.Regular.IconIndex());
				}

				// A FileTable has no editable storage page, so the page is hidden whenever the
				// model says FileTable.
				doePageStorage.ShowPage = !_tableProperties.IsFileTable;

				if (this.ActionType == EnumActionType.Alter) {
					objectNameControl.AdditionalDropDown.Properties.ReadOnly = true;
				} else {
					objectNameControl.AdditionalDropDown.EditValueChanged += AdditionalDropDown_EditValueChanged;
				}
			}


			objectNameControl.TextAnyDataChanged += objectNameControl_TextAnyDataChanged;

			// The collation comparison style is resolved once per form and cached in the field;
			// None marks it as not yet resolved.
			if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None) {
				_enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, Connection);
			}

			tableConstraintsControl.ActivateControl(Trl, _tableProperties);

			// Extended properties are not offered on Azure, where the storage page is hidden as
			// well. Elsewhere the page gets the table's identity and a Trl at the table location
			// plus "/EXTENDEDPROPERTIES", and the model receives both the current and the initial
			// collections.
			if (!_tableProperties.IsAzure) {
				pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
				pageExtended.Initialize(
					this.ActionType,
					ExtendedPropsObjectInfo.GetTableInfo(Connection, _tableProperties.TableDatabase,
						_tableProperties.TableOwner, _tableProperties.TableName),
					new TableExtendedPropertiesTrl(this.Trl.Location + "/EXTENDEDPROPERTIES", this.Connection));
				_tableProperties.InitializeExtendedProperties(pageExtended.ExtendedPropertiesCollection, pageExtended.ExtendedPropertiesInitialCollection);
			} else {
				pageExtended.ShowPage = false;
				doePageStorage.ShowPage = false;
			}
			// A change of constraint type can change storage options, so its handler refreshes
			// both storage views.
			_tableProperties.ConstraintTypeChanged += _tableProperties_ConstraintTypeChanged;

			// Raised once after binding so that listeners start with the current sparse state.
			_tableProperties.StorageProperties.RiseEventSparseChanged();

			// Routed through a short timer so the page switch runs after the current event has
			// finished.
			_tableProperties.AwfulMessageAfter += awfulMessageAfter;

			// Records which page the user clicked, so the timer can re-select it if a model
			// message interrupts the switch.
			this.SelectPageList.MouseDown += SelectPageList_MouseDown;
			_tableProperties.LoadingIndicator = false;
			// For alters, the multi-thread access protection is switched off on both the current
			// and the original model. A background thread then builds the original snapshot early,
			// so GenerateEAlterScript can usually start without waiting.
			if (actionType == EnumActionType.Alter) {
				_tableProperties.MultiThreadAccessProtectionIsOn = false;
				if (_tableProperties.TablePropertiesOriginal != null) {
					_tableProperties.TablePropertiesOriginal.MultiThreadAccessProtectionIsOn = false;
				}

				_advanceStartExtendedAlterThread = Plugin.Plugin.CreateThread(AdvanceStartExtendedAlter);
				_advanceStartExtendedAlterThread.Start();
			}
			// Turns on the refresh button and the SQL script page, and turns off auto-commit for
			// this form.
			ShowRefresh = true;
			ShowSqlPage = true;
			this.AutoCommit = false;

			// restore if it is create new table like operation for view
			if (viewTrl != null) {
				// Replaces every column in the model with the view's columns. Collation,
				// description and filestream are copied only when the view column has them. The
				// grid is then redrawn, and the view's name is offered as the new table name.
				ViewColumnTrl viewColumnTrl = ViewColumnTrl.GetTrl(viewTrl.Connection, viewTrl.Parser.Schema, viewTrl.Parser.Extra[1],
				                                                   viewTrl.Parser.DatabaseObject);
				_tableProperties.ColumnsList.Clear();
				foreach (ColumnTrl columnTrl in viewColumnTrl.GetTrls()) {
					var tcp = _tableProperties.GetNewColumn(columnTrl.Parser.DatabaseObject, columnTrl.Datatype, columnTrl.AllowNulls);
					if (!string.IsNullOrEmpty(columnTrl.Collation)) {
						tcp.Collation = columnTrl.Collation;
					}
					if (!string.IsNullOrEmpty(columnTrl.Comment)) {
						tcp.Description = columnTrl.Comment;
					}

					if (columnTrl.IsFilestream) {
						tcp.FileStream = columnTrl.IsFilestream;
					}

					_tableProperties.ColumnsList.Add(tcp);
				}

				columnsControl.RefreshGridControl();
				columnsControl.showCurrentRow();
				objectNameControl.ObjectName = viewTrl.Parser.DatabaseObject;
			}
		}
		#endregion Protected Overrides

		/// <summary>
		/// Starts, creating it the first time, a 10 ms timer whose tick may replay the user's last
		/// page click.
		/// </summary>
		private void awfulMessageAfter(object sender, EventArgs e) {
			if (_timerForChangePage == null) {
				_timerForChangePage = new System.Windows.Forms.Timer();
				_timerForChangePage.Interval = 10;
				_timerForChangePage.Tick += _timerForChangePage_Tick;
			}
			_timerForChangePage.Start();
		}

		/// <summary>
		/// The timer is one-shot because it stops itself first. If a page was clicked within the
		/// last second, the tick switches to the columns page and back so that ActivePageChanged
		/// fires for the clicked page. For example, a click at time t with a tick at t+0.6 s
		/// replays; a tick at t+1.5 s does nothing.
		/// </summary>
		private void _timerForChangePage_Tick(object sender, EventArgs e) {
			_timerForChangePage.Stop();
			if (DateTime.Now <= _timeWhenDoePageClicked.AddSeconds(1) && _doePageClicked != null) {
				this.ActivePage = this.doePageColumns;
				this.ActivePage = _doePageClicked;
			}
		}

		/// <summary>
		/// IndexFromPoint returns -1 when the point is not over an item, so clicks on empty list
		/// space are ignored. Each item's Value is the page it selects.
		/// </summary>
		private void SelectPageList_MouseDown(object sender, MouseEventArgs e) {
			int boundedItemIdx = this.SelectPageList.IndexFromPoint(e.Location);
			if (boundedItemIdx >= 0) {
				_doePageClicked =
					(DoePageControl)
					this.SelectPageList.Items[boundedItemIdx].Value;
				_timeWhenDoePageClicked = DateTime.Now;
			}
		}

		/// <summary>
		/// The selected dropdown Trl's name is parsed as an EnumTableType. Choosing FileTable loads
		/// the FileTable column set and fully redraws the grid. The property grid layout and
		/// storage page visibility follow the chosen type.
		/// </summary>
		private void AdditionalDropDown_EditValueChanged(object sender, EventArgs e) {
			if (_tableProperties != null) {
				_tableProperties.IsFileTable = (EnumTableType)Enum.Parse(typeof(EnumTableType), this.objectNameControl.AdditionalDropDown.SelectedTrl.Name) == EnumTableType.FileTable;
			}
			if (_tableProperties.IsFileTable) {
				_tableProperties.SetFileTableColumns();
				columnsControl.RefreshGridControlFull();
			}
			columnsControl.VisualizeFileTablePropertyGrid(_tableProperties.IsFileTable);
			doePageStorage.ShowPage = !_tableProperties.IsFileTable;
		}

		/// <summary>
		/// Keeps the storage page and the constraint storage view in step when a constraint's type
		/// changes.
		/// </summary>
		private void _tableProperties_ConstraintTypeChanged(object sender, EventArgs e) {
			objectStorageControl.RefreshData();
			tableConstraintsControl.RefreshStorage();
		}

		/// <summary>
		/// Runs on every page switch. The constraints control first pushes its foreign-key grid
		/// into its property editor, then only the newly shown page is refreshed, matched by
		/// control Name. The sparse event is re-raised for non-Azure, non-UDT tables, and the
		/// constraints control is told whether it is the active page.
		/// </summary>
		private void TableEditForm_ActivePageChanged(object sender, EventArgs e) {
			if (tableConstraintsControl != null) {
				tableConstraintsControl.FKGridPassToPL();
			}
			if (this.ActivePage.Name == this.doePageColumns.Name) {
				columnsControl.RefreshGridControl();
			} else if (this.ActivePage.Name == this.doePageConstraints.Name) {
				_tableProperties.RiseEvent_ConstraintTypeChanged();
				tableConstraintsControl.RefreshGridControl();
				tableConstraintsControl.ShowCurrentRow();
			} else if (this.ActivePage.Name == this.doePageGeneral.Name) {
				tableGeneralControl.RefreshLpg();
			} else if (this.ActivePage.Name == this.doePageStorage.Name) {
				objectStorageControl.RefreshData();
			}
			if (_tableProperties != null) {
				if (!_tableProperties.IsAzure && !_tableProperties.IsUdt) {
					if (_tableProperties.StorageProperties != null) {
						_tableProperties.StorageProperties.RiseEventSparseChanged();
					}
				}
			}
			if (tableConstraintsControl != null) {
				tableConstraintsControl.DoePageActive = (this.ActivePage.Name == this.doePageConstraints.Name);
			}
		}


		/// <summary>
		/// Subscribes the extended-properties page to the form's pre-closing event once the form is
		/// loaded.
		/// </summary>
		private void TableEditForm_Load(object sender, EventArgs e) {
			this.FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
		}

		/// <summary>
		/// Keeps the form's DatabaseObject equal to the model's table name whenever the model
		/// renames the table.
		/// </summary>
		private void tableNameChanged(object sender, EventArgs e) {
			this.DatabaseObject = _tableProperties.TableName;
		}

		/// <summary>
		/// Any edit in the name header copies all three parts into the model. Database, schema and
		/// name therefore always change together.
		/// </summary>
		private void objectNameControl_TextAnyDataChanged(object sender, EventArgs e) {
			_tableProperties.TableName = objectNameControl.ObjectName;
			_tableProperties.TableDatabase = objectNameControl.DatabaseName;
			_tableProperties.TableOwner = objectNameControl.SchemaName;
			// The chosen database is also recorded as the Azure context database.
			this.ContextDatabaseForAzure = objectNameControl.DatabaseName;
		}

		/// <summary>
		/// The general, columns, constraints and extended-properties controls are enabled exactly
		/// when the form is editable.
		/// </summary>
		protected override void OnEditableChanged(object oSender, EventArgs eventArgsUnused) {
			base.OnEditableChanged(oSender, eventArgsUnused);
			var flag = this.Editable;
			tableGeneralControl.Enabled = flag;
			columnsControl.Enabled = flag;
			tableConstraintsControl.Enabled = flag;
			pageExtended.Enabled = flag;
		}

		/// <summary>
		/// The form handles only Trls on its own connection that are tables or views; views reach
		/// it through the create-table-from-view path.
		/// </summary>
		protected override bool HandleType(ITrl trl) {
			return trl.Connection == this.Connection &&
					 (trl is TableTrl || trl is ViewTrl);
		}

		/// <summary>
		/// Page positions used as initial-page indexes: 0 to 3 come from the designer's Pages
		/// order, and 4 is the extended page added in the constructor.
		/// </summary>
		public enum PageIndexID {
			None = -1,

			Columns = 0,
			Storage = 1,
			Properties = 2,
			Constraints = 3,
			ExtendedProperties = 4,
			Script = 5
		}

		#region IDoeForm Members
		/// <summary>
		/// Public callers get the script with a leading USE statement for the table's database.
		/// </summary>
		public override ScriptInfo GetScript() {
			return GetScript(true);
		}

		/// <summary>
		/// Collects every validation problem into the result. Each problem marks its control
		/// through the error provider and, where it can, moves the grid's current row to the
		/// offending item. The SQL is built only when there are no errors. Passing false starts
		/// useHeaderAdded as true, so no USE header is added anywhere below.
		/// </summary>
		public ScriptInfo GetScript(bool addUseDatabase) {
			ScriptInfo si = new ScriptInfo();
			bool useHeaderAdded = !addUseDatabase;

			#region CheckGuiErrors

			// Set before any model script is built, so scripts produced by the model itself follow
			// the same USE choice.
			_tableProperties.ScriptOptions.UseStatementEnabled = addUseDatabase;
			try {
				// Reset on every call; Execute reads this flag right after calling GetScript.
				_tableRecreated = false;
				string columnCheckingExpressionTag = "CheckExpression";
				string constrBrowsableDestinationTag = "ColumnListDstBrowsable";
				// Removes error marks left by the previous run before new ones are set.
				errorProvider.Clear();

				NotificationInfo ni;
				// Notifications are tagged Alter only for alter actions and Unknown otherwise.
				ObjectActivity notifyType = ObjectActivity.Unknown;
				if (this.ActionType == EnumActionType.Alter) {
					notifyType = ObjectActivity.Alter;
				}

				// The missing-owner message says "User" on servers below major version 9 and
				// "Schema" from 9 on.
				if (string.IsNullOrEmpty(_tableProperties.TableOwner)) {
					string ownerKind = Global.GetString(typeof(TableEditForm), "User");
					if (Connection.Version.Major >= 9) {
						ownerKind = Global.GetString(typeof(TableEditForm), "Schema");
					}
					ScriptError err = new ScriptError(
						Global.GetString(typeof(TableEditForm), "Missing {0} Name", ownerKind),
						Global.GetString(typeof(TableEditForm), "You must specify {0} name", ownerKind.ToLower()),
						this.doePageColumns, objectNameControl, null);
					errorProvider.SetError(objectNameControl, err.Description);
					si.Errors.Add(err);
				}
				if (string.IsNullOrEmpty(_tableProperties.TableName)) {
					ScriptError err = new ScriptError(
						Global.GetString(typeof(TableEditForm), "Missing Name"),
						Global.GetString(typeof(TableEditForm), "You must specify a table name"),
						this.doePageColumns, objectNameControl.MissingNameExceptionPlace, null);
					errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, err.Description);
					si.Errors.Add(err);
				}
				// A create-like copy must differ from its source in at least one of name, owner or
				// database. An exact match is reported as an existing table.
				if (this.ActionType == EnumActionType.CreateLike &&
				    _tableProperties.TableName == _tableProperties.TableNameOriginal &&
				    _tableProperties.TableOwner == _tableProperties.TablePropertiesOriginal.TableOwner &&
				    _tableProperties.TableDatabase == _tableProperties.TablePropertiesOriginal.TableDatabase) {
					ScriptError err = new ScriptError(
						Global.GetString(typeof(TableEditForm), "Invalid Name"),
						Global.GetString(typeof(TableEditForm), "This table already exists. Please specify a different table name."),
						this.doePageColumns, objectNameControl.MissingNameExceptionPlace, null);
					errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, err.Description);
					si.Errors.Add(err);
				}
				// A partitioned table with filestream data also needs a filestream partition
				// scheme.
				if (_tableProperties.IsPartitioned && _tableProperties.IsFilestreamObject && string.IsNullOrEmpty(_tableProperties.StoragePSFilestream)) {
					ScriptError err = new ScriptError(
						Global.GetString(typeof(TableEditForm), "Invalid Partition Scheme"),
						Global.GetString(typeof(TableEditForm), "You must specify filestream partition scheme"),
						this.doePageStorage, objectStorageControl.LpgStorage, "StoragePSFilestreamBrowsable");
					si.Errors.Add(err);
				}

				#endregion CheckGuiErrors

				#region ColumnList
				// An empty or missing column list is reported, and all other column and constraint
				// checks are skipped.
				if (_tableProperties.ColumnsList == null || _tableProperties.ColumnsList.Count < 1) {
					ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "No Columns Defined"), Global.GetString(typeof(TableEditForm), "You must specify table column list"), this.doePageColumns, columnsControl, columnsControl.GridControlPosition);
					errorProvider.SetError(
						columnsControl.GridControlPosition,
						err.Description);
					si.Errors.Add(err);
				} else {
					// Per-table counters: computed columns, identity columns and xml column sets.
					int nCalculatedColumnCount = 0;
					int nIdentityColumnCount = 0;
					int nTablexmlColumnSetCount = 0;
					foreach (TableColumnProperties tableColPr in _tableProperties.ColumnsList) {
						// The second xml column set is reported, becomes the current grid row, and
						// ends the column loop.
						if (tableColPr.DataType.DataTypeStandardIndicator && tableColPr.DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_) {
							nTablexmlColumnSetCount++;
							if (nTablexmlColumnSetCount > 1) {
								ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "Too many column sets"), Global.GetString(typeof(TableEditForm), "Only one column set is allowed per table"), this.doePageColumns, columnsControl.Lpg, "DataType");
								this.columnsControl.CurrentID = tableColPr.Id;
								si.Errors.Add(err);
								break;
							}
						}
						// Only one identity column is allowed. The second one found is reported,
						// becomes the current row, and ends the loop.
						if (tableColPr.Identity == true) {
							nIdentityColumnCount++;
							if (nIdentityColumnCount > 1) {
								ScriptError se = new ScriptError(Global.GetString(typeof(TableEditForm), "Multiple Identity"), Global.GetString(typeof(TableEditForm), "Multiple identity columns specified, but only one identity column is allowed"), this.doePageColumns, columnsControl.Lpg, "Identity");
								this.columnsControl.CurrentID = tableColPr.Id;
								si.Errors.Add(se);
								break;
							}
						}
						if (!string.IsNullOrEmpty(tableColPr.Formula)) {
							nCalculatedColumnCount++;
						}
						// Decides whether an empty column name is an error. A timestamp column may
						// stay unnamed when it is new, or when its original column was not a
						// timestamp. An existing timestamp column left without a name is still
						// reported.
						bool bColNameIsEmpty = false;
						if (string.IsNullOrEmpty(tableColPr.ColumnName)) {
							bColNameIsEmpty = true;
						}
						if (tableColPr.OrigTableColumnProp == null) {
							if (tableColPr.DataType.DataTypeStandardIndicator && tableColPr.DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_) {
								bColNameIsEmpty = false;
							}
						}
						TableColumnProperties origtcp = tableColPr.OrigTableColumnProp;
						if (origtcp != null) {
							// This condition reads "the original column is not a standard
							// timestamp": it is true for a standard non-timestamp type and for any
							// non-standard type.
							if (origtcp.DataType.DataTypeStandardIndicator &&
							    origtcp.DataType.DataTypeStandard != EnumDataTypeStandard.timestamp_ ||
							    !origtcp.DataType.DataTypeStandardIndicator) {
								if (tableColPr.DataType.DataTypeStandardIndicator &&
								    tableColPr.DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_) {
									bColNameIsEmpty = false;
								}
							}

						}
						// Only the first unnamed column is reported before the loop ends.
						if (bColNameIsEmpty) {
							ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "Empty Column Name"), Global.GetString(typeof(TableEditForm), "You must specify a column name"), this.doePageColumns, columnsControl, columnsControl.GridControlPosition);
							this.columnsControl.CurrentID = tableColPr.Id;
							errorProvider.SetError(
								columnsControl.GridControlPosition,
								err.Description);
							si.Errors.Add(err);
							break;
						}
					}

					// Compares every pair of columns under the database's comparison style, so
					// whether names that differ only in case collide depends on that style. The
					// search stops at the first duplicate and selects the second column of the
					// pair.
					bool goToNextTest = false;
					var style = DoeUtils.GetDatabaseComparisonStyle(Connection, _tableProperties.TableDatabase);
					foreach (TableColumnProperties tColumnPropFirst in _tableProperties.ColumnsList) {
						foreach (TableColumnProperties tableColPr in _tableProperties.ColumnsList) {
							if (tColumnPropFirst.Id != tableColPr.Id && DoeUtils.CompareDBObjectsNames(tColumnPropFirst.ColumnName, tableColPr.ColumnName, style) == 0) {
								ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "Duplicate Column Name"), Global.GetString(typeof(TableEditForm), "You must specify different column name"), this.doePageColumns, columnsControl, columnsControl.GridControlPosition);
								this.columnsControl.CurrentID = tableColPr.Id;
								errorProvider.SetError(
									columnsControl.GridControlPosition,
									err.Description);
								si.Errors.Add(err);
								goToNextTest = true;
								break;
							}
						}
						if (goToNextTest) {
							break;
						}
					}

					// If every column is computed, the table has no stored column. For example, 2
					// columns that both have formulas give 2 == 2 and an error. The list cannot be
					// empty here.
					if (nCalculatedColumnCount == _tableProperties.ColumnsList.Count) {
						ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "Invalid Column List"), Global.GetString(typeof(TableEditForm), "You must specify at least one not calculated column"), this.doePageColumns, columnsControl, columnsControl.GridControlPosition);
						errorProvider.SetError(columnsControl.GridControlPosition, err.Description);
						si.Errors.Add(err);
					}

					#endregion ColumnList

					#region ConstraintList

					// Each constraint check below reports the first failing constraint, makes it
					// current and leaves the loop, so at most one constraint error comes from this
					// loop.
					if (_tableProperties.ConstraintsList != null && _tableProperties.ConstraintsList.Count > 0) {
						foreach (ConstraintProperties cp in _tableProperties.ConstraintsList) {
							if (cp.ConstraintType == EnumConstraintType.Check) {
								// A check constraint needs a non-empty check expression.
								if (string.IsNullOrEmpty(cp.CheckExpression)) {
									ScriptError err =
										new ScriptError(
											Global.GetString(typeof(TableEditForm), "Invalid Constraint"),
											Global.GetString(typeof(TableEditForm), "You must specify check clause for check constraint"),
											this.doePageConstraints,
											this.tableConstraintsControl.Lpg,
											columnCheckingExpressionTag);
									this.tableConstraintsControl.CurrentID = cp.Id;
									si.Errors.Add(err);
									errorProvider.SetError(tableConstraintsControl.MissingCheckClauseExpressionExceptionPlace,
										err.Description);
									break;
								}
							} else if (cp.ConstraintType == EnumConstraintType.PK ||
												 cp.ConstraintType == EnumConstraintType.Uniq ||
												 cp.ConstraintType == EnumConstraintType.FK) {

								// Foreign key column counts must match once referenced columns
								// exist. For example, 2 own and 1 referenced is an error, but 2
								// own and 0 referenced passes this test.
								if (cp.ConstraintType == EnumConstraintType.FK && cp.ConstrColumnsListOwnReal.Count != cp.ForeignColumnsList.Count && cp.ForeignColumnsList.Count > 0) {
									ScriptError err =
											new ScriptError(
												Global.GetString(typeof(TableEditForm), "Invalid Constraint"),
												Global.GetString(typeof(TableEditForm), "Inconsistent foreign key constraint columns list"),
												this.doePageConstraints,
												this.tableConstraintsControl.Lpg,
												constrBrowsableDestinationTag);
									this.tableConstraintsControl.CurrentID = cp.Id;
									si.Errors.Add(err);
									break;
								}

								// A foreign key must name both the referenced table and its owner.
								if (cp.ConstraintType == EnumConstraintType.FK) {
									if (String.IsNullOrEmpty(cp.ForeignTableNameReal) ||
										String.IsNullOrEmpty(cp.ForeignTableOwnerReal)) {
										ScriptError err = new ScriptError(
											Global.GetString(typeof(TableEditForm), "Invalid Constraint"),
											Global.GetString(typeof(TableEditForm), "You must specify constraint referenced table"), this.doePageConstraints,
											this.tableConstraintsControl,
											tableConstraintsControl.ForeignTableLabel);
										this.errorProvider.SetError(
											this.tableConstraintsControl.ForeignTableLabel, err.Description);
										this.tableConstraintsControl.CurrentID = cp.Id;
										si.Errors.Add(err);
										break;
									}
								}

								// Primary key, unique and foreign key constraints each need at
								// least one column of their own.
								if (cp.ConstrColumnsListOwnReal.Count < 1) {
									ScriptError err = new ScriptError(
										Global.GetString(typeof(TableEditForm), "Invalid Constraint"), Global.GetString(typeof(TableEditForm), "You must specify constraint columns"),
										this.doePageConstraints, tableConstraintsControl,
										this.tableConstraintsControl.FKGridLabel);
									this.errorProvider.SetError(this.tableConstraintsControl.FKGridLabel, err.Description);
									this.tableConstraintsControl.CurrentID = cp.Id;
									si.Errors.Add(err);
									break;
								}
								// A clustered primary key or unique constraint on a partitioned
								// table must include the partition column, found by exact string
								// equality of column names.
								if (cp.Clustered == EnumBoolTriplicate.True) {
									if (cp.ConstraintType == EnumConstraintType.PK || cp.ConstraintType == EnumConstraintType.Uniq) {
										if (_tableProperties.IsPartitioned) {
											bool found = false;
											foreach (ConstraintColumnClass item in cp.ConstrColumnsListOwnReal) {
												if (item.ColumnName == _tableProperties.PartitionColumn) {
													found = true;
													break;
												}
											}

											if (!found) {
												var err =
													new ScriptError(Global.GetString(typeof(TableEditForm), "Invalid Constraint"),
													                Global.GetString(typeof(TableEditForm), "The constraint does not contain a partition column. It should be non clustered or contains the column '{0}'.", _tableProperties.PartitionColumn),
													                this.doePageConstraints, tableConstraintsControl,
													                this.tableConstraintsControl.FKGridLabel);
												this.errorProvider.SetError(this.tableConstraintsControl.FKGridLabel, err.Description);
												this.tableConstraintsControl.CurrentID = cp.Id;
												si.Errors.Add(err);
												break;
											}
										}
									}
								}
							}
						}

						// Duplicate names are checked under the same comparison style. The outer
						// constraint must be named, so two unnamed constraints never clash. The
						// first constraint of a clashing pair is selected.
						goToNextTest = false;
						style = DoeUtils.GetDatabaseComparisonStyle(Connection, _tableProperties.TableDatabase);
						foreach (ConstraintProperties cpFirst in _tableProperties.ConstraintsList) {
							foreach (ConstraintProperties cp in _tableProperties.ConstraintsList) {
								if (cpFirst.Id != cp.Id && !string.IsNullOrEmpty(cpFirst.ConstraintName) &&
										DoeUtils.CompareDBObjectsNames(cpFirst.ConstraintName, cp.ConstraintName, style) == 0) {
									ScriptError err = new ScriptError(Global.GetString(typeof(TableEditForm), "Duplicate Constraint Name"),
																						Global.GetString(typeof(TableEditForm), "You must specify different (or blank) constraint name"), this.doePageConstraints,
																						this.tableConstraintsControl,
																						this.tableConstraintsControl.MissingCheckNameExceptionPlace);
									errorProvider.SetError(this.tableConstraintsControl.MissingCheckNameExceptionPlace,
																				 err.Description);
									tableConstraintsControl.CurrentID = cpFirst.Id;
									si.Errors.Add(err);
									goToNextTest = true;
									break;
								}
							}
							if (goToNextTest) {
								break;
							}
						}
					}

					#endregion ConstraintList
				}

				// The extended page is given the table's current name even when errors exist, so
				// its script targets the name the user has typed.
				pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetTableInfo(Connection, _tableProperties.TableDatabase, _tableProperties.TableOwner, _tableProperties.TableName));

				#region Creating SCRIPT CREATE
				// SQL is produced only when validation found no errors; otherwise the result
				// carries only the errors.
				if (si.Errors.Count == 0) {
					string scriptCombined = string.Empty;
					string sBuilderEx = string.Empty;
					// For an alter, nothing is scripted unless the model or the extended
					// properties changed, so an unchanged table yields an empty script.
					if (this.ActionType == EnumActionType.Alter) {
						bool bAddTransForCreate = false;
						// If any constraint with extended properties has no name, the model
						// assigns constraint names once so those properties have a target. The
						// finally block below puts the original names back.
						foreach (ConstraintProperties cp in _tableProperties.ConstraintsList) {
							if (cp.ExtendedProperties != null && cp.ExtendedProperties.Properties != null && cp.ExtendedProperties.Properties.Count > 0) {
								if (string.IsNullOrEmpty(cp.ConstraintName)) {
									bAddTransForCreate = true;
									_tableProperties.SetConstraintNames();
									break;
								}
							}
						}
						// The extended-properties script is built first because its presence alone
						// is enough to trigger the alter.
						sBuilderEx = pageExtended.GenerateScript(false);

						if (!string.IsNullOrEmpty(sBuilderEx) || _tableProperties.IsChanged()) {
							// The model decides whether a plain ALTER suffices or the
							// extended-alter engine is needed.
							bool bExAlter = _tableProperties.TestForExtendedAlter();
							if (bExAlter == false) {
								scriptCombined = _tableProperties.GetScript();
								if (!string.IsNullOrEmpty(sBuilderEx)) {
									scriptCombined = scriptCombined + Environment.NewLine + sBuilderEx;
								}
							} else {
								// The extended-alter path can take long, so the UI is disabled and
								// a progress bar shown; the finally block undoes both on every
								// exit.
								try {
									DisableUI();
									StartProgressBar(Global.GetString(typeof(TableEditForm), "Scripting"));

									StringBuilder scriptBuilder = new StringBuilder();
									// SetOriginalColumnNames and RestoreColumnNames bracket the
									// engine run. An engine exception is rethrown only after the
									// restore.
									_tableProperties.SetOriginalColumnNames();
									// Starts as an empty result, so the code below also works when
									// the re-check finds nothing changed.
									var exAlter = new ExtendedAlterResults();
									if (_tableProperties.IsChanged() || !string.IsNullOrEmpty(sBuilderEx)) {
										exAlter = GenerateEAlterScript();
										// One warning comment is written into the script for each
										// foreign key the engine drops.
										if (exAlter.RemovedKeys.Count > 0) {
											foreach (var item in exAlter.RemovedKeys) {
												scriptBuilder.AppendLine(Global.GetString(typeof(TableEditForm),
												  "-- Attention! Foreign key {1} on {0} will be removed.", item.Table, item.Key));
											}
										}

										// Data-loss warnings are written only when the table has
										// rows, Keep data is off, and the engine script is longer
										// than 2 characters. Losing the whole table gets one
										// message, and losing only some columns gets another.
										if (_tableProperties.TableRowCount > 0 && !_tableProperties.KeepData && exAlter.Script.Length > 2 && exAlter.TotalLosingData) {
											scriptBuilder.AppendLine(
												Global.GetString(typeof(TableEditForm),
												                 "-- Attention! All data ({0} rows) in this table will be lost. To avoid losing data, you should enable the 'Keep data' option on the options page.",
												                 _tableProperties.TableRowCount));
										} else if (_tableProperties.TableRowCount > 0 && !_tableProperties.KeepData && exAlter.Script.Length > 2 &&
											exAlter.LosingColumns.Count > 0) {

											if (exAlter.LosingColumns.Count == 1) {
												scriptBuilder.AppendLine(
													Global.GetString(typeof(TableEditForm),
													                 "-- Attention! All data in the column '{0}' will be lost. To avoid losing data, you should enable the 'Keep data' option on the options page.",
													                 exAlter.LosingColumns[0]));
											} else {
												scriptBuilder.AppendLine(
													Global.GetString(typeof(TableEditForm),
													                 "-- Attention! All data in some columns will be lost. To avoid losing data, you should enable the 'Keep data' option on the options page."));
												// Joins the damaged column names. For example, A, B
												// and C give "-- Damaged columns: A, B, C".
												string tmp = exAlter.LosingColumns[0];
												for (int i = 1; i < exAlter.LosingColumns.Count; i++) {
													tmp = tmp + ", " + exAlter.LosingColumns[i];
												}
												scriptBuilder.AppendLine(
													Global.GetString(typeof(TableEditForm), "-- Damaged columns: {0}", tmp));
											}
										}

										// On non-Azure servers the USE header goes before the
										// engine script when it was requested and the script is
										// non-trivial. useHeaderAdded is then set so the later
										// check does not add it twice.
										if (!_tableProperties.IsAzure) {
											if (!useHeaderAdded) {
												if (_tableProperties.ScriptOptions.UseStatementEnabled) {
													if (exAlter.Script.Length > 2) {
														scriptBuilder.AppendFormat("USE {0};",
														                           DoeUtils.EncloseInSquareBrackets(_tableProperties.TableDatabase));
														ScriptUtils.AppendGo(scriptBuilder, _tableProperties.ScriptOptions);
														scriptBuilder.AppendLine();
														useHeaderAdded = true;
													}
												}
											}
										}

										scriptBuilder.Append(exAlter.Script);
									}
									_tableProperties.RestoreColumnNames();
									// The engine's captured exception surfaces here, after the
									// column names are restored and before any further script is
									// added.
									if (exAlter.Exception != null) {
										throw exAlter.Exception;
									}
									// A recreated table needs its permissions restored, and
									// Execute asks for confirmation when this flag is set.
									if (exAlter.TableRecreated) {
										_tableRecreated = true;
										string restorePermissionScript = _tableProperties.GetRestorePermissionScript();
										if (!string.IsNullOrEmpty(restorePermissionScript)) {
											scriptBuilder.AppendLine();
											scriptBuilder.Append(restorePermissionScript);
											ScriptUtils.AppendGo(scriptBuilder, _tableProperties.ScriptOptions);
											scriptBuilder.AppendLine();
										}
									}

									// Column renames and the FileTable directory change are
									// appended after the main alter script.
									scriptBuilder.Append(_tableProperties.GetRenameColumnsScript());

									string changeHomeDirScript = _tableProperties.GetChangeFileTableDirScript();
									if (string.IsNullOrEmpty(changeHomeDirScript) == false) {
										scriptBuilder.AppendLine();
										scriptBuilder.Append(changeHomeDirScript);
									}
									scriptCombined = scriptBuilder.ToString();
								} finally {
									if (bAddTransForCreate) {
										_tableProperties.RestoreConstraintNames();
									}
									StopProgressBar();
									EnableUI();
								}
							}
						}
					} else {
						// Create and create-like use the model's own script plus extended
						// properties, except on Azure, where extended properties are skipped.
						scriptCombined = _tableProperties.GetScript();
						if (!_tableProperties.IsAzure) {
							sBuilderEx = pageExtended.GenerateScript(false);
							if (!string.IsNullOrEmpty(sBuilderEx)) {
								scriptCombined = scriptCombined + Environment.NewLine + sBuilderEx;
							}
						}
					}
					// The main notification refers to the table by its possibly new name and
					// carries the final script.
					var tableTrl = TableTrl.GetTableTrl(_tableProperties.Connection, _tableProperties.TableDatabase,
						_tableProperties.TableOwner, _tableProperties.TableName);
					ni = new NotificationInfo(notifyType, tableTrl);
					// The combined script is squeezed, and a null result becomes an empty string
					// so the length checks below can run.
					var scriptSqueAll = ScriptUtils.SqueezeScript(scriptCombined);
					if (scriptSqueAll == null)
						scriptSqueAll = string.Empty;
					// проверяем и добавляем заголовок Use ....
					if (!_tableProperties.IsAzure && !useHeaderAdded &&
							_tableProperties.ScriptOptions.UseStatementEnabled && scriptSqueAll.Length > 2 &&
							scriptSqueAll.StartsWith("USE [") == false) {
						// The header is skipped when the squeezed script already starts with "USE
						// [" or is 2 characters or shorter; after prepending, the whole text is
						// squeezed again.
						StringBuilder script = new StringBuilder();
						script.AppendFormat("USE {0};",
																DoeUtils.EncloseInSquareBrackets(_tableProperties.TableDatabase));
						script.AppendLine();
						ScriptUtils.AppendGoCommand(script, _tableProperties.ScriptOptions);
						script.AppendLine(scriptSqueAll);
						scriptCombined = ScriptUtils.SqueezeScript(script.ToString());
					} else {
						scriptCombined = scriptSqueAll;
					}
					ni.Append(scriptCombined);
					si.NotificationInfo.Add(ni);

					// Besides the table itself, previously dependent tables and every user-defined
					// data type in UddtHeap get a notification of the same kind.
					List<TableTrl> oldDependedTableTrlList = _tableProperties.GetOldDependedTables();
					foreach (TableTrl oldDependedTableTrl in oldDependedTableTrlList) {
						si.NotificationInfo.Add(new NotificationInfo(notifyType, oldDependedTableTrl));
					}
					foreach (DBObjectIDStruct obids in _tableProperties.UddtHeap.Values) {
						UddtTrl uddtTrl = UddtTrl.GetUddtTrl(_tableProperties.Connection, _tableProperties.TableDatabase, obids.SchemaName, obids.ObjectName);
						si.NotificationInfo.Add(new NotificationInfo(notifyType, uddtTrl));
					}
				}
				#endregion Creating SCRIPT CREATE

			} catch {
				// A failure after the form was disposed, for example closed during scripting,
				// yields an empty result; any other failure propagates.
				if (IsDisposed) {
					si = new ScriptInfo();
				} else {
					throw;
				}
			}
			return si;
		}

		#region Overriding Refresh button executing
		/// <summary>
		/// After the base refresh, the model's cache is dropped and the grid and name header reload
		/// from it.
		/// </summary>
		protected override void RefreshButtonExecute() {
			base.RefreshButtonExecute();
			_tableProperties.InvalidateCache();
			columnsControl.RefreshGridControl();
			objectNameControl.RefreshData();
		}

		/// <summary>
		/// Generates the script first, which sets _tableRecreated, and warns before a
		/// drop-and-recreate alter. base.Execute runs only for Yes or OK, because the &amp;&amp;
		/// short-circuits on any other answer.
		/// </summary>
		public override bool Execute() {
			DialogResult dr = DialogResult.Yes;
			GetScript();
			if (_tableRecreated) {
				dr = ConfirmationForm.Show(SQLServerConfirmations.ExtendedAlter,
				                           ConfirmationButtons.Yes | ConfirmationButtons.No,
				                           Global.GetString(typeof(TableEditForm), "Confirm"),
				                           Global.GetString(typeof(TableEditForm),
				                                            "Changes of the table lead to an alter operation, which will be executed by dropping the table and re-creating it. If the table contains a lot of data, the operation could take significant amount of time. Do you want to continue?"));
			}

			return (dr == DialogResult.Yes || dr == DialogResult.OK) && base.Execute();
		}
		#endregion Overriding Refresh button executing
		#endregion IDoeForm Members

		#region Static Public Methods

		/// <summary>
		/// Edit table column properties
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		public static void EditTableColumns(object sender, ItemClickEventArgs e) {
			// Opens the alter editor on its default first page, and only when the menu context is
			// a table.
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			if (action != null) {
				ITrl contextTrl = UIActionEntry.GetContextTrl(action);

				if (contextTrl is TableTrl) {
					Alter(sender, action, new ITrl[] { contextTrl }, string.Empty);
				}
			}
		}

		/// <summary>
		/// Edit table constraint properties
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		public static void EditTableConstraints(object sender, ItemClickEventArgs e) {
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			if (action != null) {
				ITrl contextTrl = UIActionEntry.GetContextTrl(action);

				if (contextTrl is TableTrl) {
					DoeCustomTagArgs custTags = new DoeCustomTagArgs();
					// Opens the alter editor directly on the constraints page (index 3).
					custTags.PageIndexInitial = ((int)PageIndexID.Constraints);
					Alter(sender, action, new ITrl[] { contextTrl }, custTags);
				}
			}
		}

		/// <summary>
		/// Create a table with the columns of a view
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		public static void CreateTableWithColumns(object sender, ItemClickEventArgs e) {
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			if (action != null) {
				// The first selected Trl must be a view. Initialize turns that alter into a table
				// create seeded with the view's columns.
				ITrl[] ts = action.UIInvocationPoint.GetDataTrls();
				if (ts.Length > 0) {
					if (ts[0] is ViewTrl) {
						Alter(sender, action, new ITrl[] { ts[0] }, string.Empty);
					}
				}
			}
		}

		///<summary>
		///Shows the table data.
		///</summary>
		///<param name="sender">The sender.</param>
		///<param name="e">The <see cref="DevExpress.XtraBars.ItemClickEventArgs"/> instance containing the event data.</param>
		public static void ViewTableData(object sender, ItemClickEventArgs e) {
			// Opens the data view of a table or view filtered to the selected columns.
			var action = UIActionEntry.GetUIActionEntry(e.Item);
			if (action != null) {
				var trl = UIActionEntry.GetContextTrl(action);
				if (trl is TableTrl || trl is ViewTrl) {
					// The data is addressed through a Trl at the object's location plus "/DATA".
					DataTabShowTrl datatapTrl = new TableDataTrl(trl.Location + "/DATA", trl.Connection);
					ITrlFilter ft = datatapTrl;
					if (ft != null) {
						var ts = action.UIInvocationPoint.GetDataTrls();
						var dataFilter = new DataFilterInfo();
						var ts1 = trl.Connection.Scheme;
						dataFilter.Columns.Clear();
						// Each selected data Trl is read as a column, and its name is quoted only
						// when the connection's scheme says it needs quoting.
						for (int i = 0; i < ts.Length; i++) {
							string columnName = ((ColumnTrl)ts[i]).ColumnName;
							if (ts1.NeedsQuoteInSql(ts[i].Connection, columnName)) {
								dataFilter.Columns.Add(ts1.Quote(ts[i].Connection, columnName, true));
							} else {
								dataFilter.Columns.Add(columnName);
							}
						}
						// The filter is set on a DataFilterForm and read back without showing the
						// form. A non-null result is stored in the global filter context under the
						// data Trl.
						var flt = new DataFilterForm();
						flt.Trl = datatapTrl;
						flt.SetFilterInfo(dataFilter);
						dataFilter = (DataFilterInfo)flt.GetFilterInfo();
						flt.Dispose();
						if (dataFilter != null) {
							Global.Settings.FilterContext[datatapTrl] = dataFilter;
						}

						// The created view is shown, switched to its "data" document, and added to
						// the object details tool window under the object's name.
						QuestToad.Trl.ITrlShow shoTrl = (QuestToad.Trl.ITrlShow)ViewFactory.CreateView(ViewTypes.TrlShow, trl, dataFilter);
						if (shoTrl != null) {
							var objectControl = shoTrl.Show() as ObjectControl;
							objectControl.SetActiveDocument("data");
							ObjectDetailsControl odc = (ObjectDetailsControl)Global.MainForm.GetToolWin(typeof(ObjectDetailsControl), true);
							odc.AddControl(objectControl, trl.Name);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves the table from the selected node's parser parts and opens the alter editor on
		/// page 1, the storage page.
		/// </summary>
		public static void EditTableCompression(object sender, ItemClickEventArgs e) {
			var trl = getDataTrl(e);
			if (trl != null && trl.Parser.Extra != null) {
				var cTrl = TableTrl.GetTableTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1],
				                                trl.Parser.DatabaseObject);
				var ts = new ITrl[] {cTrl};
				var custTags = new DoeCustomTagArgs();
				custTags.PageIndexInitial = 1;
				Alter(sender, e, ts, custTags);
			}
		}

		/// <summary>
		/// Menu state handler: for a missing or non-table Trl the item is visible but disabled. For
		/// a table it is visible from major version 10 and hidden below, and in both table cases it
		/// ends enabled.
		/// </summary>
		public static void IdleOnlySql2008(BarItem item) {
			var trl = getDataTrl(item);
			if (trl == null || trl.Parser.Type != "TABLE") {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = false;
				return;
			}
			if (trl.Connection.Version.Major >= 10) {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = true;
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
			item.Enabled = true;
		}

		/// <summary>
		/// Returns OK for either value of isUdt.
		/// </summary>
		public static DialogResult AwfulConfirm(bool isUdt) {
			return DialogResult.OK;
		}

		/// <summary>
		/// Allows the action for user-defined table types. Otherwise it shows a notice and returns
		/// Cancel.
		/// </summary>
		public static DialogResult AwfulSuperConfirm(bool isUdt) {
			if (isUdt) {
				return DialogResult.OK;
			} else {
				ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(TableEditForm), "Notice"),
															Global.GetString(typeof(TableEditForm), "This action cannot be executed in a system database."));
				return DialogResult.Cancel;
			}
		}

		/// <summary>
		/// User-defined table types skip the question. Otherwise the user's answer to the
		/// dependent-objects warning is returned.
		/// </summary>
		public static DialogResult DropObjectConfirm(bool isUdt) {
			if (isUdt) {
				return DialogResult.OK;
			}
			return ConfirmationForm.Show(SQLServerConfirmations.DropDependentObjects, ConfirmationButtons.Yes | ConfirmationButtons.No,
															Global.GetString(typeof(TableEditForm), "Confirm"),
															Global.GetString(typeof(TableEditForm), "If you remove this object, all objects that depend on it are also removed. Do you want to continue?"));
		}

		/// <summary>
		/// Same pattern as DropObjectConfirm, warning that removing the column leaves the table
		/// unpartitioned.
		/// </summary>
		public static DialogResult RemovePartitionColumnConfirm(bool isUdt) {
			if (isUdt) {
				return DialogResult.OK;
			}
			return ConfirmationForm.Show(SQLServerConfirmations.DropDependentObjects, ConfirmationButtons.Yes | ConfirmationButtons.No,
															Global.GetString(typeof(TableEditForm), "Confirm"),
															Global.GetString(typeof(TableEditForm), "If you remove this column, the table becomes not partitioned. Do you want to continue?"));
		}

		/// <summary>
		/// Partition wizards start from the selected table: object name plus Extra[1] from its
		/// parser, a help topic, and the Trl locations to invalidate afterwards.
		/// </summary>
		public static void NormalTableToPartitioned(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(dataTrl), "TS20.chm", "Partitioning/Partition_Tables.htm");
			partitionHelper.CreatePartitionedTable(dataTrl.Parser.DatabaseObject, dataTrl.Parser.Extra[1], true, false);
		}

		public static void SlidingWindow(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(dataTrl), "TS20.chm", "Partitioning/Create_Sliding_Window_Scenario.htm");
			partitionHelper.SlidingWindowScenario(dataTrl.Parser.DatabaseObject, dataTrl.Parser.Extra[1], true);
		}

		public static void AlterPartitionedTable(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(dataTrl), "TS20.chm", "Partitioning/Partition_Tables.htm");
			partitionHelper.AlterPartitionedTable(dataTrl.Parser.DatabaseObject, dataTrl.Parser.Extra[1], true);
		}

		public static void UnpartitionTable(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(dataTrl), "TS20.chm", "Partitioning/Partition_Tables.htm");
			partitionHelper.UnpartitionTable(dataTrl.Parser.DatabaseObject, dataTrl.Parser.Extra[1], true);
		}
		// Partitions->SwitchPartitions
		public static void SwitchPartitionTable(object sender, ItemClickEventArgs e) {

			// The switch wizard needs storage-aligned indexes, so it refuses a mix of partitioned
			// and unpartitioned indexes, a partitioned table with any unpartitioned index, and an
			// unpartitioned table with any partitioned index. For example, a partitioned table
			// with 2 partitioned indexes and none unpartitioned passes.
			var trl = getDataTrl(e) as TableTrl;
			if (trl == null) {
				return;
			}
			TableIndexesTrl indexesTrl = new TableIndexesTrl(trl.Location + "/INDEXES", trl.Connection);
			int partitionedIndexCount = 0;
			int unPartitionedIndexCount = 0;
			foreach (IndexTrl index in indexesTrl.GetTrls()) {
				if (index.IsPartitioned) {
					partitionedIndexCount++;
				} else {
					unPartitionedIndexCount++;
				}
			}
			if ((partitionedIndexCount > 0 && unPartitionedIndexCount > 0) || (trl.IsPartitioned && unPartitionedIndexCount > 0) || (!trl.IsPartitioned && partitionedIndexCount > 0)) {
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Warning, Global.GetString(typeof(TableEditForm), "Warning"),
				                      Global.GetString(typeof(TableEditForm),
				                                       "You cannot execute switch wizard since the table has non storage aligned indexes on it."));
				return;
			}

			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(trl), "TS20.chm", "Partitioning/Switch_Partitions.htm");
			partitionHelper.SwitchWizard(trl.Parser.DatabaseObject, trl.Parser.Extra[1], true);
		}

		#region CleanUp wizard
		/// <summary>
		/// The cleanup wizard is not tied to one object, so it gets no invalidation list and no
		/// help topic.
		/// </summary>
		public static void CleanupPartitionWizard(object sender, ItemClickEventArgs e) {
			var partitionHelper = getPartitionHelper(e, null, null, null);
			partitionHelper.CleanupWizard(true);
		}
		#endregion CleanUp wizard

		/// <summary>
		/// For index wizards, the context Trl is the owning table or view and the data Trl is the
		/// index. Invalidation follows the owner.
		/// </summary>
		public static void NormalIndexToPartitioned(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			ITrl contextTrl = getContextTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(contextTrl), "TS20.chm", "Partitioning/Partition_Indexes.htm");
			partitionHelper.CreatePartitionedIndex(contextTrl.Parser.DatabaseObject, contextTrl.Parser.Extra[1], dataTrl.Parser.DatabaseObject, true, false);
		}

		public static void AlterPartitionedIndex(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			ITrl contextTrl = getContextTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(contextTrl), "TS20.chm", "Partitioning/Partition_Indexes.htm");
			partitionHelper.AlterPartitionedIndex(contextTrl.Parser.DatabaseObject, contextTrl.Parser.Extra[1], dataTrl.Parser.DatabaseObject, true);
		}

		public static void UnpartitionIndex(object sender, ItemClickEventArgs e) {
			ITrl dataTrl = getDataTrl(e);
			ITrl contextTrl = getContextTrl(e);
			var partitionHelper = getPartitionHelper(e, GetTrlsForInvalidate(contextTrl), "TS20.chm", "Partitioning/Partition_Indexes.htm");
			partitionHelper.UnpartitionIndex(contextTrl.Parser.DatabaseObject, contextTrl.Parser.Extra[1], dataTrl.Parser.DatabaseObject, true);
		}

		/// <summary>
		/// Enabled only for partitioned tables that are not FileTables, hidden below major version
		/// 9, and left unchanged for non-table nodes.
		/// </summary>
		public static void PartitionedTableIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (trl == null || trl.Parser.Type != "TABLE") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = ((TableTrl)trl).IsPartitioned;
				if (((TableTrl)trl).IsFileTable) {
					item.Enabled = false;
				}
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		public static void PartitionedTableIdleRHS(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				if (trl is TablePartitionsTrl) {
					item.Visibility = BarItemVisibility.Always;
					// A partitions node is turned back into its table Trl by keeping only the
					// first two Extra parts of its parser.
					trl = new TableTrl(new TrlParser(trl) { Extra = new string[] { trl.Parser.Extra[0], trl.Parser.Extra[1] } }.Trl, trl.Connection);
					item.Enabled = ((TableTrl)trl).IsPartitioned;
					if (((TableTrl)trl).IsFileTable) {
						item.Enabled = false;
					}
				} else if (trl is TableTrl) {
					item.Visibility = BarItemVisibility.Always;
					item.Enabled = ((TableTrl)trl).IsPartitioned;
					if (((TableTrl)trl).IsFileTable) {
						item.Enabled = false;
					}
				}
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Mirror of PartitionedTableIdle: enabled only for unpartitioned tables that are not
		/// FileTables.
		/// </summary>
		public static void NormalTableIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = !((TableTrl)trl).IsPartitioned;
				if (((TableTrl)trl).IsFileTable) {
					item.Enabled = false;
				}
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Switching partitions is available for any table that is not a FileTable on major version
		/// 9 or later.
		/// </summary>
		public static void SwitchPartitionIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (!(trl is TableTrl)) {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = !((TableTrl)trl).IsFileTable;
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Compression management needs major version 10 or later and is disabled for FileTables.
		/// </summary>
		public static void ManageCompressionIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE") {
				return;
			}
			if (trl.Connection.Version.Major >= 10 /*2008*/) {
				item.Visibility = BarItemVisibility.Always;
				item.Enabled = !((TableTrl)trl).IsFileTable;
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Mirror of PartitionedTableIdleRHS: enabled only for unpartitioned tables, with the same
		/// partitions-node conversion.
		/// </summary>
		public static void NormalTableIdleRHS(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				if (trl is TablePartitionsTrl) {
					item.Visibility = BarItemVisibility.Always;
					trl = new TableTrl(new TrlParser(trl) { Extra = new string[] { trl.Parser.Extra[0], trl.Parser.Extra[1] } }.Trl, trl.Connection);
					item.Enabled = !((TableTrl)trl).IsPartitioned;
					if (((TableTrl)trl).IsFileTable) {
						item.Enabled = false;
					}
				} else if (trl is TableTrl) {
					item.Visibility = BarItemVisibility.Always;
					item.Enabled = !((TableTrl)trl).IsPartitioned;
					if (((TableTrl)trl).IsFileTable) {
						item.Enabled = false;
					}
				}
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		public static void Is2005orHigher(BarItem item) {
			SqlVerionIsOrHigher(item, 9);
		}

		public static void Is2008orHigher(BarItem item) {
			SqlVerionIsOrHigher(item, 10);
		}

		/// <summary>
		/// A null item is ignored. When no connection is found or its major version is too low, the
		/// item is hidden and disabled.
		/// </summary>
		private static void SqlVerionIsOrHigher(BarItem item, int sqlVersionMajor) {
			if (item != null) {
				IConnection conn = getConnection(item);
				if (conn != null && conn.Version.Major >= sqlVersionMajor) {
					item.Visibility = BarItemVisibility.Always;
					item.Enabled = true;
				} else {
					item.Visibility = BarItemVisibility.Never;
					item.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Applies only to index nodes reached from a table, view, index list or index context. The
		/// item is hidden when the parent table, built from Extra[1] and Extra[2], is a FileTable,
		/// and enabled only for partitioned indexes.
		/// </summary>
		public static void PartitionedIndexIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE-INDEX" &&
			    trl.Parser.Type != "VIEW-INDEX" && trl.Parser.Type != "INDEX") {
				return;
			}
			var contextTrl = getContextTrl(item);
			if (contextTrl.Parser.Type != "TABLE" && contextTrl.Parser.Type != "VIEW" &&
					contextTrl.Parser.Type != "INDEXES" && contextTrl.Parser.Type != "INDEX") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				var tableTrl = TableTrl.GetTableTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1],
				                                    trl.Parser.Extra[2]);
				item.Visibility = tableTrl.IsFileTable ? BarItemVisibility.Never : BarItemVisibility.Always;
				item.Enabled = ((IndexTrl)trl).IsPartitioned;
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Mirror of PartitionedIndexIdle: enabled only for indexes that are not partitioned.
		/// </summary>
		public static void NormalIndexIdle(BarItem item) {
			var trl = getDataTrl(item);
			if (trl.Parser.Type != "TABLE-INDEX" &&
			    trl.Parser.Type != "VIEW-INDEX" && trl.Parser.Type != "INDEX") {
				return;
			}
			var contextTrl = getContextTrl(item);
			if (contextTrl.Parser.Type != "TABLE" && contextTrl.Parser.Type != "VIEW" &&
					contextTrl.Parser.Type != "INDEXES" && contextTrl.Parser.Type != "INDEX") {
				return;
			}
			if (trl.Connection.Version.Major >= 9 /*2005*/) {
				var tableTrl = TableTrl.GetTableTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1],
				                                    trl.Parser.Extra[2]);
				item.Visibility = tableTrl.IsFileTable ? BarItemVisibility.Never : BarItemVisibility.Always;

				item.Enabled = !((IndexTrl)trl).IsPartitioned;
			} else {
				item.Visibility = BarItemVisibility.Never;
			}
		}

		/// <summary>
		/// Routes wizard help to the application's help system and resolves the database from the
		/// data Trl's schema or the connection's current database. It then gives PartitionHelper an
		/// open connection and a factory for additional ones, and reports wizard exceptions through
		/// h_PartitioningException.
		/// </summary>
		private static PartitionHelper getPartitionHelper(ItemClickEventArgs e, List<string> trlsList, string helpFile, string helpTopic) {

			Quest.DBAdmin.MsSql.TablePartitioning.UI.Helper.ShowHelpMethod = QuestToad.Help.HelpSystem.ShowTopic;

			var item = getDataTrl(e);
			string dbName = item.Parser.Schema;
			if (string.IsNullOrEmpty(dbName)) {
				dbName = item.Connection.Db().Database;
			}
			var connectionHelper = getConnectionHelper(e);
			var conn = getOpenConnection(e);
			if (conn.Database != dbName) {
				conn.ChangeDatabase(dbName);
			}
			PartitionWizardInteroperate wi = new PartitionWizardInteroperate(item.Connection, dbName, helpFile, helpTopic);

			PartitionHelper ph = new PartitionHelper(Global.MainForm, getOpenConnection(e), wi, trlsList);

			ph.CreateAdditionalConnection = connectionHelper.GetConnection;
			ph.PartitioningException += h_PartitioningException;
			return ph;
		}

		/// <summary>
		/// After a table wizard, the table, its /PROPERTIES and /PARTITIONS children, and the
		/// schema's table list are invalidated.
		/// </summary>
		private static List<string> GetTableTrlsForInvalidate(ITrl tableTrl) {
			List<string> listTrlForInvalidate = new List<string>();
			TableListTrl tableListTrl = TableListTrl.GetTableListTrl(tableTrl.Connection, tableTrl.Parser.Schema);
			TablePartitionsTrl partitionsTrl = new TablePartitionsTrl(tableTrl.Location + "/PARTITIONS", tableTrl.Connection);
			TablePropertiesTrl propertiesTrl = new TablePropertiesTrl(tableTrl.Location + "/PROPERTIES", tableTrl.Connection);

			listTrlForInvalidate.Add(tableTrl.Location);
			listTrlForInvalidate.Add(propertiesTrl.Location);
			listTrlForInvalidate.Add(partitionsTrl.Location);
			listTrlForInvalidate.Add(tableListTrl.Location);
			return listTrlForInvalidate;

		}

		/// <summary>
		/// Non-table Trls, such as index owners that are views, invalidate only their own location.
		/// </summary>
		private static List<string> GetTrlsForInvalidate(ITrl trl) {
			TableTrl tableTrl = trl as TableTrl;
			if (tableTrl != null) {
				return GetTableTrlsForInvalidate(tableTrl);
			}
			return new List<string>() { trl.Location };
		}

		/// <summary>
		/// Wizard errors are shown through the notification manager instead of being thrown out of
		/// the wizard.
		/// </summary>
		private static void h_PartitioningException(object sender, PartitioningExceptionEventArgs args) {
			NotificationManager.Exception(null, args.Exception, true);
		}
		/// <summary>
		/// Builds a connection string for the selected object's database: the first data Trl, or
		/// the context Trl when none is selected, and the schema or else the connection's current
		/// database.
		/// </summary>
		private static ConnectionHelper getConnectionHelper(ItemClickEventArgs e) {
			ITrl trl = null;
			Quest.Toad.ActionManagement.UIActionEntry aEntry = Quest.Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);
			ITrl[] ts1 = aEntry.UIInvocationPoint.GetDataTrls();
			if (ts1 == null || ts1.Length < 1) {
				trl = Quest.Toad.ActionManagement.UIActionEntry.GetContextTrl(aEntry);
			} else {
				trl = ts1[0];
			}
			string schemaName = trl.Parser.Schema;
			if (string.IsNullOrEmpty(schemaName))
				schemaName = trl.Connection.Db().Database;

			// The Trl's connect options are cast to the SQL Server mediator; the database is set
			// on it before the connect string is built.
			SqlServerConnectMediator cm = (SqlServerConnectMediator)trl.Connection.ConnectOptions;
			cm.Database = schemaName;
			var rez = Global.CurrentConnection.Provider.ConnectString(cm);
			var conn = new ConnectionHelper(rez);
			return conn;
		}

		/// <summary>
		/// Opens a new connection on each call; the caller owns it.
		/// </summary>
		private static SqlConnection getOpenConnection(ItemClickEventArgs e) {
			SqlConnection conn = getConnectionHelper(e).GetConnection();
			conn.Open();
			return conn;
		}
		private static ITrl getDataTrl(ItemClickEventArgs e) {
			return getDataTrl(e.Item);
		}

		/// <summary>
		/// Prefers the first selected data Trl and falls back to the context Trl when nothing is
		/// selected.
		/// </summary>
		private static ITrl getDataTrl(BarItem item) {
			UIActionEntry action = UIActionEntry.GetUIActionEntry(item);
			ITrl[] ts = action.UIInvocationPoint.GetDataTrls();
			if (ts == null || ts.Length < 1) {
				return UIActionEntry.GetContextTrl(action);
			}
			return ts[0];
		}

		private static ITrl getContextTrl(BarItem item) {
			UIActionEntry action = UIActionEntry.GetUIActionEntry(item);
			return UIActionEntry.GetContextTrl(action);
		}

		private static IConnection getConnection(BarItem item) {
			UIActionEntry action = UIActionEntry.GetUIActionEntry(item);
			return action.UIInvocationPoint.GetConnection().Connection;
		}

		private static ITrl getContextTrl(ItemClickEventArgs e) {
			return getContextTrl(e.Item);
		}
		#endregion Static Public Methods

		#region Private Methods
		/// <summary>
		/// Interrupts the snapshot and script threads if they are still running. Any error is
		/// reported rather than thrown, so base.OnClosed always runs.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			try {
				if (_advanceStartExtendedAlterThread != null && _advanceStartExtendedAlterThread.ThreadState != ThreadState.Stopped) {
					_advanceStartExtendedAlterThread.Interrupt();
				}
				if (_exAlterThread != null && _exAlterThread.ThreadState != ThreadState.Stopped) {
					_exAlterThread.Interrupt();
				}
			} catch (Exception ex) {
				NotificationManager.Exception(this, ex, true);
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Runs on a background thread for alters only. It records when preparation began and
		/// builds the original snapshot. A failure resets both fields, so GenerateEAlterScript
		/// stops waiting at once and works without a snapshot.
		/// </summary>
		private void AdvanceStartExtendedAlter() {
			if (ActionType != EnumActionType.Alter) {
				return;
			}
			try {
				_originalSnapshotStartPreparation = DateTime.Now;
				_originalSnapshotForExAlter = ExtendedAlterEngine.Instance.CreateBaseSnapshot(_tableProperties
				                                                                              .TablePropertiesOriginal);
			} catch {
				_originalSnapshotForExAlter = null;
				_originalSnapshotStartPreparation = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns the cached engine result when the model's create script has not changed since
		/// the last successful run. Otherwise it runs GenerateEAlterScript on a worker thread and
		/// pumps UI messages until a result arrives or 15 minutes pass.
		/// </summary>
		private ExtendedAlterResults GetExAlterScript() {
			ExtendedAlterResults result = null;
			// The create script serves only as a cache key, so the action type is switched to
			// Create and restored right after.
			EnumActionType tmp = _tableProperties.ActionType;
			_tableProperties.ActionType = EnumActionType.Create;
			string res = _tableProperties.GetScript();
			_tableProperties.ActionType = tmp;
			if (!string.IsNullOrEmpty(res) && res == _lastCreateScript && _lastAlterResult != null) {
				return _lastAlterResult;
			}
			// The worker writes result, and the loop below polls it; a null result means the
			// worker is still running.
			_exAlterThread = Plugin.Plugin.CreateThread(() => {
				result = GenerateEAlterScript();
			});
			_exAlterThread.Start();
			bool needContinue = true;
			DateTime stop = DateTime.Now.AddMinutes(15);
			while (result == null) {
				if (DateTime.Now > stop) {
					needContinue = false;
					result = new ExtendedAlterResults();
					result.Script = Global.GetString(typeof(TableEditForm), "-- The script generation aborted by timeout.");
					break;
				}
				// Sleeping and then calling Application.DoEvents keeps the window responsive while
				// the worker runs.
				Thread.Sleep(Global.ApplicationEventsCycleWaitInterval);
				Application.DoEvents();
			}
			// Model ownership returns to this thread before the worker is interrupted and the
			// cache is updated.
			_tableProperties.BringToCurrentThread();
			if (_exAlterThread != null && _exAlterThread.ThreadState != ThreadState.Stopped) {
				_exAlterThread.Interrupt();
			}
			_exAlterThread = null;
			// Only a finished run without an exception is cached; a timeout or a failure clears
			// the cache.
			if (needContinue && result.Exception == null) {
				_lastAlterResult = result;
				_lastCreateScript = res;
			} else {
				_lastAlterResult = null;
				_lastCreateScript = string.Empty;
			}
			if (result.Exception != null) {
				throw result.Exception;
			}
			return result;
		}

		/// <summary>
		/// Waits in 30 ms steps for the background snapshot, giving up 5 minutes after preparation
		/// started. With a MinValue start time the wait ends at once and the engine runs without a
		/// snapshot. Exceptions are stored in the result, and the method never returns null.
		/// </summary>
		private ExtendedAlterResults GenerateEAlterScript() {
			var exAlter = new ExtendedAlterResults();
			try {
				while (_originalSnapshotForExAlter == null) {
					// Example: preparation began at time t and no snapshot exists at t+5 min 1 s,
					// so the preparation thread is interrupted and the fields are reset.
					if (_originalSnapshotStartPreparation.AddMinutes(5) < DateTime.Now) {
						if (_advanceStartExtendedAlterThread != null && _advanceStartExtendedAlterThread.ThreadState != ThreadState.Stopped) {
							_advanceStartExtendedAlterThread.Interrupt();
						}
						_originalSnapshotForExAlter = null;
						_originalSnapshotStartPreparation = DateTime.MinValue;
						break;
					}
					Thread.Sleep(30);
				}
				// Claims the model for the current thread before the engine reads it.
				_tableProperties.BringToCurrentThread();
				var alter = ExtendedAlterEngine.Instance.CreateExtendedAlter(_tableProperties, _tableProperties.TablePropertiesOriginal, _columnsIndexer);
				exAlter = alter.GetScript(_tableProperties.KeepData, _originalSnapshotForExAlter);
			} catch (Exception ex) {
				if (exAlter == null) {
					exAlter = new ExtendedAlterResults();
					exAlter.Script = string.Empty;
				}
				exAlter.Exception = ex;
			}
			if (exAlter == null) {
				exAlter = new ExtendedAlterResults();
				exAlter.Script = string.Empty;
			}
			return exAlter;
		}

		#region UpdateIndex

		/// <summary>
		/// When snapshot preparation began; MinValue means it never started or has failed.
		/// </summary>
		private System.DateTime _originalSnapshotStartPreparation = System.DateTime.MinValue;
		/// <summary>
		/// Create script of the last cached engine run; GetExAlterScript uses it as the cache key.
		/// </summary>
		private string _lastCreateScript = string.Empty;

		#endregion UpdateIndex

		/// <summary>
		/// Set by GetScript when the engine reports a recreated table; read by Execute.
		/// </summary>
		private bool _tableRecreated;
		private Thread _advanceStartExtendedAlterThread;
		private Thread _exAlterThread;
		/// <summary>
		/// Engine result reused while the create script stays equal to _lastCreateScript.
		/// </summary>
		private ExtendedAlterResults _lastAlterResult;

		/// <summary>
		/// Original-table snapshot from the background thread. It stays null until ready, and also
		/// after failure or timeout.
		/// </summary>
		private object _originalSnapshotForExAlter;
		/// <summary>
		/// None until Initialize first resolves the database's collation comparison style.
		/// </summary>
		private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
		/// <summary>
		/// Created once per form in Initialize and shared by the model and the extended-alter
		/// engine.
		/// </summary>
		private ColumnsIndexer _columnsIndexer;

		#endregion Private Methods

	}
}
