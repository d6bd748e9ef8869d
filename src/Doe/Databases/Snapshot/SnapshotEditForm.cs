/*
 * Builds the SQL script that creates a snapshot of an existing database, in a DevExpress form with
 * a header and a grid of the database's files. The lazily built DatabaseSqlObject is the shared
 * state: the name box, the database combo and the file grid all write into its PropertiesTarget,
 * CheckForErrors validates it, and GetScript turns it into a statement inside a NotificationInfo.
 * Initialize rejects the Create action and subscribes handlers, and the grid is bound only when
 * the form's Shown event runs LoadData. Editing or browsing one file's path can, after a
 * confirmation, copy that path to every file row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.Databases.Snapshot
{
	public sealed class SnapshotEditForm : SqlServerDoeForm
	{
		/// <summary>
		/// Member names handed to IsEditableMember to ask whether a part of the UI may be edited;
		/// SetDatabase passes SetEditableFilesGrid_MethodName.
		/// </summary>
		public const string SetEditableFilesGrid_MethodName = @"SetEditableFilesGrid";
		public const string SetEditableOwnerName_MethodName = @"SetEditableDatabaseName";
		/// <summary>
		/// Backing field for SqlObject, created on first access.
		/// </summary>
		DatabaseSqlObject _dbSqlObject;
		GridView gridFilesView;
		RepositoryItemButtonEdit repPath;
		GridColumn colPath;
		GridColumn colFilename;
		GridColumn colLogicName;
		/// <summary>
		/// Holds the three column definitions; SetDatabase applies it to the live view with
		/// SynchronizeData, and Dispose releases it.
		/// </summary>
		GridView patternFiles;
		/// <summary>
		/// Header control returned when the name box is added; CheckForErrors anchors the
		/// missing-name error on it.
		/// </summary>
		Control _cntlMissingNameExceptionPlace;
		IContainer components;
		DoePageControl pageGeneral;
		ComboBoxEdit comboOwner;
		BaseGridControl gridFiles;
		TextEdit textName;
		ErrorProvider errorProvider;
		Label lblDatabaseFiles;
		PanelControl panelBody;
		HeaderControl DOEHeaderControl;
		
		public SnapshotEditForm()
		{
			InitializeComponent();
			AllowEditSystemObject = true;
			gridFilesView = gridFiles.GridControl.MainView as GridView;
			colLogicName = new GridColumn();
			colPath = new GridColumn();
			repPath = new RepositoryItemButtonEdit();
			colFilename = new GridColumn();

			// The file list is a flat, fixed-layout list: no detail views, column moving,
			// filtering or grouping.
			gridFilesView.OptionsDetail.EnableMasterViewMode = false;
			gridFilesView.OptionsCustomization.AllowColumnMoving = false;
			gridFilesView.OptionsCustomization.AllowFilter = false;
			gridFilesView.OptionsCustomization.AllowGroup = false;
			gridFilesView.OptionsFilter.AllowFilterEditor = false;
			gridFilesView.OptionsView.ColumnAutoWidth = false;
			gridFilesView.OptionsView.ShowGroupPanel = false;

			colLogicName.FieldName = @"LogicalName";
			colLogicName.Name = @"colLogicName";
			colLogicName.VisibleIndex = 0;
			// Read-only and pinned left, so the logical name stays visible while the other columns
			// scroll.
			colLogicName.Fixed = FixedStyle.Left;
			colLogicName.Caption = Global.GetString(typeof(SnapshotEditForm), "Logical Name");
			SetColumnOptions(colLogicName, true);

			// The button editor opens the folder browser in repPath_ButtonClick, and its
			// Validating handler catches typed paths.
			colPath.ColumnEdit = repPath;
			colPath.FieldName = @"PathBrowsable";
			colPath.Name = @"colPath";
			colPath.VisibleIndex = 5;
			colPath.Caption = Global.GetString(typeof(SnapshotEditForm), "Path");
			SetColumnOptions(colPath, false);

			repPath.Name = @"repPath";

			colFilename.FieldName = @"Filename";
			colFilename.Name = @"colFilename";
			colFilename.VisibleIndex = 6;
			colFilename.Caption = Global.GetString(typeof(SnapshotEditForm), "Filename");
			SetColumnOptions(colFilename, false);

			// The repository item is registered with the grid control so the path column can use
			// it as its editor.
			gridFiles.GridControl.RepositoryItems.AddRange(new RepositoryItem[] {
					repPath
			});
			if (patternFiles != null)
			{
				patternFiles.Dispose();
			}
			patternFiles = new GridView();
			patternFiles.Columns.AddRange(new GridColumn[] {
					colLogicName,
					colPath,
					colFilename
			});
		}
		
		/// <summary>
		/// Sets the flag with mask 1 in ExternalState when the new and old paths differ.
		/// BitVector32 is a struct, so it is copied out, changed and written back; changing the
		/// property's value in place would not persist.
		/// </summary>
		static void CheckFilePathChangedByUser(FileProperties prop, string sFilePathNew, string sFilePathOld)
		{
			if (DoeUtils.CompareOrdinalStrings(sFilePathNew, sFilePathOld, true) != 0)
			{
				BitVector32 bit32 = prop.ExternalState;
				bit32[1] = true;
				prop.ExternalState = bit32;
			}
		}
		
		/// <summary>
		/// ReadOnly and AllowEdit are always set as opposites; resizing stays allowed while
		/// filtering, grouping, moving and merging are turned off.
		/// </summary>
		static void SetColumnOptions(GridColumn gc, bool readOnly)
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

		#region Form Methods
		protected override void Initialize()
		{
			// Only existing databases can be snapshotted, so the Create action throws before any
			// setup.
			if (ActionType == EnumActionType.Create)
			{
				throw new NotImplementedException(string.Format(@"'{0}' does not support the action type: '{1}'", this.GetType().Name, EnumActionType.Create));
			}
			base.Initialize();

			DOEHeaderControl.Add(Global.GetString(typeof(SnapshotEditForm), "&Database:"), comboOwner);
			DOEHeaderControl.Add(Global.GetString(typeof(SnapshotEditForm), "&Name:"), textName, out _cntlMissingNameExceptionPlace);
			this.DatabaseType = Global.GetString(typeof(SnapshotEditForm), "Snapshot");
			this.Operation = Global.GetString(typeof(SnapshotEditForm), "Create");

			if (this.Connection.Version.Major < 9)
			{
				//----- this snipet is required for SQLServer2000 - because it doesn't support N"..." in scripts
				//----(SQL Server 7.0, 2000) - http://msdn.microsoft.com/en-us/library/aa188267.aspx
				AutoCommit = true;
			}
			// The SQL page is optional, so its help topic is set only when it exists.
			if (this.SqlPageControl != null)
			{
				helpTopicProvider.SetHelpFile(this.SqlPageControl, @"Toad.chm");
				helpTopicProvider.SetHelpTopic(this.SqlPageControl, @"Database_Browser/SQL_Script.htm");
			}
			// Handlers are attached only after the header is built; Dispose detaches the named
			// ones.
			SubscribeEventHandlers();
		}
		
		/// <summary>
		/// Runs from the Shown handler. After SetDatabase applies the pattern, the column fields
		/// are reloaded by position 0, 1 and 2, so they refer to the displayed view's columns
		/// rather than the pattern's.
		/// </summary>
		void LoadData()
		{
			SetDatabase((DatabaseTrl)Trl);

			colLogicName = gridFilesView.Columns[0];
			colPath = gridFilesView.Columns[1];
			colFilename = gridFilesView.Columns[2];
		}

		void SetDatabase(DatabaseTrl dbTrl)
		{
			// Example: a source database "Sales" puts "Sales" in the combo and "Sales_snp" in the
			// name box; the null flag leaves the combo's item list untouched.
			RefreshHeaderUI(SqlObject.PropertiesTarget.DatabaseName, null);
			if (ActionType == EnumActionType.Create)
			{
				textName.Enabled = false;
			}

			SetEditableFilesGrid(IsEditableMember(SetEditableFilesGrid_MethodName));

			// The source database combo is always disabled; the snapshot's source is fixed by the
			// object being edited.
			SetEditableDatabaseName(false);

			// The grid is bound to the same Files list that CheckForErrors and GetScript read, so
			// edits in the grid go straight into the script.
			gridFiles.DataSource = SqlObject.PropertiesTarget.Files;
			gridFilesView.SynchronizeData(patternFiles);
			gridFilesView.BestFitColumns();
		}
		
		void SubscribeEventHandlers()
		{
			pageGeneral.PageShown += PageGeneral_PageShown;

			repPath.ButtonClick += repPath_ButtonClick;
			// Turning CausesValidation on after a user change makes sure the Validating handler
			// below runs for that edit.
			repPath.Modified += (sender, e) =>
			{
				BaseEdit edit = (BaseEdit)sender;
				if (!edit.CausesValidation)
				{
					edit.CausesValidation = true;
				}
			};
			repPath.Validating += (sender, e) =>
			{
				BaseEdit edit = (BaseEdit) sender;
				// The focused row is the file being edited; rows that are not FileProperties are
				// ignored.
				FileProperties prop = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
				if (prop != null)
				{
					CheckFilePathChangedByUser(prop, (string)edit.EditValue, (string)edit.OldEditValue);
					UpdateFilePathes(prop, (string)edit.EditValue, (string)edit.OldEditValue);
				}
			};
		}

		void UnsubscribeEventHandlers()
		{
			if (repPath != null)
			{
				repPath.ButtonClick -= repPath_ButtonClick;
			}
			if (pageGeneral != null)
			{
				pageGeneral.PageShown -= PageGeneral_PageShown;
			}
		}

		protected override bool HandleType(ITrl trl)
		{
			// Accepts an object only if it is on this form's connection and is a DatabaseTrl.
			return trl.Connection == Connection &&
			       trl as DatabaseTrl != null;
		}

		/// <summary>
		/// Clears earlier error marks, then adds at most one missing-name, one missing-path and one
		/// missing-filename error, however many files are blank. Filestream files need no filename.
		/// GetScript passes a new ScriptInfo, so true means every check passed.
		/// </summary>
		private bool CheckForErrors(ScriptInfo script)
		{
			errorProvider.Clear();

			if (string.IsNullOrEmpty(SqlObject.PropertiesTarget.DatabaseName))
			{
				ScriptError error = new ScriptError(Global.GetString(typeof(SnapshotEditForm), "Missing Name"), Global.GetString(typeof(SnapshotEditForm), "You must specify a snapshot name"), pageGeneral, _cntlMissingNameExceptionPlace);
				errorProvider.SetError(_cntlMissingNameExceptionPlace, error.Description);
				script.Errors.Add(error);
			}

			bool bFoundPathErr = false;
			bool bFoundFileNameErr = false;
			foreach (FileProperties fileProperties in SqlObject.PropertiesTarget.Files)
			{
				if (!bFoundPathErr)
				{
					if (fileProperties.Path.Trim() == string.Empty)
					{
						bFoundPathErr = true;
						ScriptError error = new ScriptError(Global.GetString(typeof(SnapshotEditForm), "Missing Path"), Global.GetString(typeof(SnapshotEditForm), "You must specify a path"), pageGeneral, lblDatabaseFiles);
						errorProvider.SetError(lblDatabaseFiles, error.Description);
						script.Errors.Add(error);
					}
				}
				if (!bFoundFileNameErr)
				{
					if (fileProperties.Type != EnumDatabaseFileType.Filestream && fileProperties.Filename.Trim() == string.Empty)
					{
						bFoundFileNameErr = true;
						ScriptError error = new ScriptError(Global.GetString(typeof(SnapshotEditForm), "Missing Filename"), Global.GetString(typeof(SnapshotEditForm), "You must specify a filename"), pageGeneral, lblDatabaseFiles);
						errorProvider.SetError(lblDatabaseFiles, error.Description);
						script.Errors.Add(error);
					}
				}
			}

			return script.Errors.Count == 0;
		}

		/// <summary>
		/// The first access builds the object from Trl's location, the action type and connection,
		/// then calls PostInitialize. Later reads return that same instance, which is why header,
		/// grid and script share one state.
		/// </summary>
		DatabaseSqlObject SqlObject
		{
			get
			{
				if (_dbSqlObject == null)
				{
					_dbSqlObject = new DatabaseSqlObject(Trl.Location, ActionType, Trl.Connection, false, true);
					_dbSqlObject.PostInitialize(Trl.Connection, true);
				}

				return _dbSqlObject;
			}
		}

		public override ScriptInfo GetScript()
		{
			// AutoCommit is recomputed on each call from the target properties, replacing the
			// value set in Initialize.
			if (SqlObject.PropertiesTarget.IsMustRunWithoutTransaction())
			{
				this.AutoCommit = true;
			}
			else
			{
				this.AutoCommit = false;
			}

			ScriptInfo script = new ScriptInfo();

			// When validation fails, the script carries only its errors and no statement.
			if (!CheckForErrors(script))
				return script;

			ObjectActivity oa;
			DatabaseTrl databaseTrl;
			// Create paths build a new DatabaseTrl named after the snapshot and report it as
			// Created; otherwise the current Trl is reported as Modified.
			if (IsCreate || IsCreateLike)
			{
				databaseTrl = new DatabaseTrl(new TrlParser(Connection.SchemaTrl)
				{
					Schema = SqlObject.PropertiesTarget.DatabaseName
				}.ToString(), Connection);
				oa = ObjectActivity.Created;
			}
			else
			{
				oa = ObjectActivity.Modified;
				databaseTrl = (DatabaseTrl)Trl;
			}

			var options = ScriptOptions.GetScriptOptionsForDOE(Connection);

			NotificationInfo notif = new NotificationInfo(oa, databaseTrl);
			// SqlObject writes its statement into the notification's Statement, which carries the
			// script out of this method.
			SqlObject.GetScript(notif.Statement, options);
			script.NotificationInfo.Add(notif);

			return script;
		}

		protected override void NotifySuccess()
		{
			base.NotifySuccess();

			// Drops cached data tied to Trl after a successful run, so later reads fetch fresh
			// state.
			SqlObject.PropertiesTarget.InvalidateOwnTrls(Trl);
		}
		
		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			return new DatabasePropertiesTrl(propertiesTrlLocation, connection);
		}
		
		/// <summary>
		/// A null name leaves both texts as they are. With a flag, the combo gets the snapshot
		/// database names appended; true first invalidates the connection's database list cache,
		/// false uses it as cached.
		/// </summary>
		private void RefreshHeaderUI(string sDatabaseName, bool? bnIvalidateCache)
		{
			if (sDatabaseName != null)
			{
				comboOwner.Text = sDatabaseName;
				textName.Text = sDatabaseName + @"_snp";
			}

			if (bnIvalidateCache.HasValue)
			{
				if (bnIvalidateCache.Value)
				{
					DatabaseListTrl.GetDatabaseListTrl(Connection).InvalidateCache();
				}

				comboOwner.Properties.Items.AddRange(SqlObject.PropertiesTarget.SnapshotDatabases.GetTrls().Select(trl => trl.Name).ToArray());
			}
		}
		#endregion

		#region Event handlers
		private void SnapshotEditForm_Shown(object sender, EventArgs e)
		{
			LoadData();
			// For CreateLike the whole default name is selected, so typing replaces it.
			if (ActionType == EnumActionType.CreateLike)
			{
				textName.Focus();
				textName.SelectionStart = 0;
				textName.SelectionLength = textName.Text.Length;
			}
		}

		private void repPath_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			AdvBrowseDialog abdDialog = null;
			try
			{
				FileProperties fileProperty = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
                if (fileProperty != null)
				{
					// Folder-only browser, opened at the file's current path.
					abdDialog = new AdvBrowseDialog(EnumBrowseType.FoldersOnly, null, Connection, true, true, true, false)
					{
						SelectedPath = fileProperty.Path
					};
					if (abdDialog.ShowDialog() == DialogResult.OK)
					{
                        string sOldPath = fileProperty.Path;
						fileProperty.Path = abdDialog.SelectedPath;
						CheckFilePathChangedByUser(fileProperty, fileProperty.Path, sOldPath);
						UpdateFilePathes(fileProperty, fileProperty.Path, sOldPath);
						// Pushes the changed Path back into the displayed row.
						gridFilesView.UpdateCurrentRow();
					}
				}
			}
			finally
			{
				// The dialog is disposed even when an exception is thrown inside the try block.
				if (abdDialog != null)
				{
					abdDialog.Dispose();
				}
			}
		}

		/// <summary>
		/// Each change copies the name into both DatabaseObject and the target properties; setting
		/// the text in RefreshHeaderUI also passes through here, so the default "_snp" name reaches
		/// the script.
		/// </summary>
		private void textName_TextChanged(object sender, EventArgs e)
		{
			DatabaseObject = textName.Text;
			SqlObject.PropertiesTarget.DatabaseName = textName.Text;
		}

		private void OnOwner_EditValueChanged(object sender, EventArgs e)
		{
			SqlObject.PropertiesTarget.Owner = comboOwner.Text;
		}
		
		/// <summary>
		/// Rebinding on page show makes file property changes appear in the grid.
		/// </summary>
		void PageGeneral_PageShown(object sender, EventArgs e)
		{
			//refresh database file properties
			gridFiles.GridControl.RefreshDataSource();
		}
		#endregion

		#region Editable logic
		
		private void SetEditableDatabaseName(bool bEditable)
		{
			comboOwner.Enabled = bEditable;
		}

		private void SetEditableFilesGrid(bool bEditable)
		{
			gridFiles.Editable = bEditable;
			
		}
		#endregion

		/// <summary>
		/// Ordinary databases are always editable; for system databases IsEditableMemberSystemDB
		/// decides.
		/// </summary>
		bool IsEditableMember(string sMemberName)
		{
			bool bIsEditable = true;
			if (SqlObject.PropertiesTarget.SystemObject)
			{
				bIsEditable = IsEditableMemberSystemDB(SqlObject.PropertiesTarget.ObjectId.ObjectName, sMemberName, SqlObject.PropertiesTarget.SSPlatforms);
			}

			return bIsEditable;
		}
		
		/// <summary>
		/// Asks only with more than one row, a non-blank new path, and a new path other than the
		/// old value's directory. Example: old "D:\Data", new "E:\Snap"; GetDirectoryName gives
		/// "D:\", which differs, so the prompt appears. Yes sets every row's Path, the edited row
		/// included, then refreshes the grid.
		/// </summary>
		void UpdateFilePathes(FileProperties file, string sFilePathNew, string sFilePathOld)
		{
			if ((gridFiles.GridView.RowCount > 1) && (!string.IsNullOrWhiteSpace(sFilePathNew)) && (sFilePathNew != Path.GetDirectoryName(sFilePathOld)))
			{
				if (ConfirmationForm.Show(this, ConfirmationButtons.YesNo, Global.GetString(typeof(SnapshotEditForm), @"Snapshot Files"), Global.GetString(typeof(SnapshotEditForm), @"Update path for each file?")) == DialogResult.Yes)
				{
					for (int i = 0; i < gridFiles.GridView.RowCount; i++)
					{
						FileProperties prop = gridFiles.GridView.GetRow(i) as FileProperties;
						if (prop != null)
						{
							prop.Path = sFilePathNew;
						}
					}
					gridFiles.RefreshDataSource();
				}
			}
		}

		static bool IsEditableMemberSystemDB(string sSystemDBName, string sMemberName, SSSqlPlatforms ssSqlPlatforms)
		{
			// Returns false for any input, so no member of a system database is editable.
			bool bIsEditable = false;
			return bIsEditable;
		}

		protected override void Dispose(bool disposing)
		{
			// Detaches handlers and frees the components container and the pattern view before the
			// base form is disposed.
			if (disposing)
			{
				UnsubscribeEventHandlers();
				if (components != null)
				{
					components.Dispose();
				}
				if (patternFiles != null)
				{
					patternFiles.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer
		/// <summary>
		/// Creates the header, name box, database combo and file grid, and wires Shown, TextChanged
		/// and EditValueChanged to this form's handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SnapshotEditForm));
			this.pageGeneral = new DoePageControl();
			this.panelBody = new PanelControl();
			this.lblDatabaseFiles = new Label();
			this.gridFiles = new BaseGridControl();
			this.comboOwner = new ComboBoxEdit();
			this.textName = new TextEdit();
			this.DOEHeaderControl = new HeaderControl();
			this.errorProvider = new ErrorProvider(this.components);
			this.pageGeneral.SuspendLayout();
			((ISupportInitialize)(this.panelBody)).BeginInit();
			this.panelBody.SuspendLayout();
			((ISupportInitialize)(this.gridFiles)).BeginInit();
			((ISupportInitialize)(this.comboOwner.Properties)).BeginInit();
			((ISupportInitialize)(this.textName.Properties)).BeginInit();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// pageGeneral
			// 
			this.pageGeneral.BackColor = Color.FromArgb(235, 236, 239);
			this.pageGeneral.Controls.Add(this.panelBody);
			this.pageGeneral.Controls.Add(this.comboOwner);
			this.pageGeneral.Controls.Add(this.textName);
			this.pageGeneral.Controls.Add(this.DOEHeaderControl);
			resources.ApplyResources(this.pageGeneral, "pageGeneral");
			this.helpTopicProvider.SetHelpFile(this.pageGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "Databases\\Create_Revert_Snapshots.htm");
			this.pageGeneral.ImageIndex = 44;
			this.pageGeneral.Name = "pageGeneral";
			this.pageGeneral.ShowLabel = false;
			this.pageGeneral.ShowPage = true;
			// 
			// panelBody
			// 
			this.panelBody.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelBody.Controls.Add(this.gridFiles);
			this.panelBody.Controls.Add(this.lblDatabaseFiles);
			resources.ApplyResources(this.panelBody, "panelBody");
			this.helpTopicProvider.SetHelpFile(this.panelBody, "");
			this.helpTopicProvider.SetHelpTopic(this.panelBody, "");
			this.panelBody.Name = "panelBody";
			// 
			// lblDatabaseFiles
			// 
			resources.ApplyResources(this.lblDatabaseFiles, "lblDatabaseFiles");
			this.lblDatabaseFiles.BackColor = Color.Transparent;
			this.globalImageListManager.SetGlobalImages(this.lblDatabaseFiles, null);
			this.helpTopicProvider.SetHelpFile(this.lblDatabaseFiles, "");
			this.helpTopicProvider.SetHelpTopic(this.lblDatabaseFiles, "");
			this.lblDatabaseFiles.Name = "lblDatabaseFiles";
			this.lblDatabaseFiles.TabStop = true;
			// 
			// gridFiles
			// 
			this.gridFiles.AllowCardView = false;
			this.gridFiles.AllowDeleteRow = false;
			this.gridFiles.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
			this.gridFiles.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
			this.gridFiles.AllowInsertRow = false;
			this.gridFiles.AllowSort = Quest.Toad.Grid.SettingOverride.False;
			resources.ApplyResources(this.gridFiles, "gridFiles");
			this.gridFiles.Appearance.BackColor = ((Color)(resources.GetObject("gridFiles.Appearance.BackColor")));
			this.gridFiles.Appearance.Options.UseBackColor = true;
			this.gridFiles.AutoValidate = AutoValidate.Disable;
			this.gridFiles.ConfirmationRowDeletion = false;
			this.gridFiles.Connection = null;
			this.helpTopicProvider.SetHelpFile(this.gridFiles, "");
			this.helpTopicProvider.SetHelpTopic(this.gridFiles, "");
			this.gridFiles.Name = "gridFiles";
			this.gridFiles.ResetPropertyEditableOnThis = null;
			this.gridFiles.ShowContextMenu = false;
			this.gridFiles.ShowNavigatorPanelEditButtons = true;
			this.gridFiles.UseEmbeddedNavigator = false;
			// 
			// comboOwner
			// 
			resources.ApplyResources(this.comboOwner, "comboOwner");
			this.helpTopicProvider.SetHelpFile(this.comboOwner, "");
			this.helpTopicProvider.SetHelpTopic(this.comboOwner, "");
			this.comboOwner.Name = "comboOwner";
			this.comboOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
					new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboOwner.Properties.Buttons"))))
			});
			this.comboOwner.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.comboOwner.EditValueChanged += new EventHandler(this.OnOwner_EditValueChanged);
			// 
			// textName
			// 
			resources.ApplyResources(this.textName, "textName");
			this.helpTopicProvider.SetHelpFile(this.textName, "");
			this.helpTopicProvider.SetHelpTopic(this.textName, "");
			this.textName.Name = "textName";
			this.textName.TextChanged += new EventHandler(this.textName_TextChanged);
			// 
			// DOEHeaderControl
			// 
			resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
			this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
			this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
			this.DOEHeaderControl.MinimumSize = new Size(200, 26);
			this.DOEHeaderControl.Name = "DOEHeaderControl";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// SnapshotEditForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.pageGeneral);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Databases\\Define_Database_Properties.htm");
			this.Name = "SnapshotEditForm";
			this.Pages.AddRange(new DoePageControl[] {
					this.pageGeneral
			});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Shown += new EventHandler(this.SnapshotEditForm_Shown);
			this.Controls.SetChildIndex(this.pageGeneral, 0);
			this.pageGeneral.ResumeLayout(false);
			((ISupportInitialize)(this.panelBody)).EndInit();
			this.panelBody.ResumeLayout(false);
			this.panelBody.PerformLayout();
			((ISupportInitialize)(this.gridFiles)).EndInit();
			((ISupportInitialize)(this.comboOwner.Properties)).EndInit();
			((ISupportInitialize)(this.textName.Properties)).EndInit();
			((ISupportInitialize)(this.errorProvider)).EndInit();
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
