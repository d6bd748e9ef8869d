/*
 * Edits where a database restore will put its files. A property grid shows the restore settings
 * object, and a second grid lists each file with its logical name and an editable "restore as"
 * path. Activate binds the settings and the file list, subscribes to settings changes and builds
 * the file columns; Deactivate removes that subscription, so the two calls must be paired. Three
 * buttons rewrite the folder of every file while keeping each file name, and editing or browsing
 * one row can offer to move every other file to that row's folder. Each rewrite also sets
 * RestoreAs_BeforeEdited, which is the baseline that later edits compare against to detect a
 * folder change.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;
using Quest.Compare.General.Sys;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Server;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
	public class RestoreDatabaseDestinationEditControl : BaseControl
	{
		#region Fields (5) 

        private DevExpress.XtraEditors.PanelControl pnlOptions;
        private BaseGridControl gridInfo;
        private BaseSplitterControl baseSplitterOptions;
        private BasePropertyGrid gridOptions;
        private DevExpress.XtraEditors.SimpleButton btnSSDefaults;
        private DevExpress.XtraEditors.PanelControl pnlBottomArea;
        private DevExpress.XtraEditors.SimpleButton btnDatabasePath;
        private DevExpress.XtraEditors.SimpleButton btnBackupPath;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Used to query the target database's files and the server defaults, and passed to the
		/// browse dialog; it is only set in Activate.
		/// </summary>
		private ITrl _trl;
		/// <summary>
		/// The grid's live main view, fetched again on each ActivateGridRestoreFiles call.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _gridInfoFileRestoreColumns;
		/// <summary>
		/// Column template that is built here and copied into the live view; this control owns it
		/// and disposes it in Dispose.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _origGridInfoFileRestoreColumns;
		/// <summary>
		/// Settings bound in Activate and null before that, which is why the button handlers test
		/// it before use.
		/// </summary>
		private RestoreDatabaseSettingsProperties _destinationProperties;

		#endregion Fields 



		#region Constructors (1) 

		public RestoreDatabaseDestinationEditControl()
		{
			// Only the designer layout is built here; the file grid gets its columns later, in
			// Activate.
			InitializeComponent();
		}

		#endregion Constructors 



		#region Properties (1) 

		public BasePropertyGrid GridOptions
		{
			get
			{
				return this.gridOptions;
			}
		}

		#endregion Properties 

		#region Methods (18) 

		// Public Methods (3) 

        public void Activate(ITrl trl, RestoreDatabaseSettingsProperties destinationProperties)
        {
            this._trl = trl;
            // With no target name set and source data loaded, the target defaults to the source
            // database name. For example, a backup of Sales restores to Sales. The target-database
            // path button is then disabled.
            if(string.IsNullOrEmpty(destinationProperties.RestoreToDatabase) && destinationProperties.SourceData != null)
            {
                destinationProperties.RestoreToDatabase = destinationProperties.RestoreSource.DatabaseName;
                this.btnDatabasePath.Enabled = false;
            }
            this.gridOptions.SelectedObject = destinationProperties;
            // The file grid shows the source data's file list, or is empty when no source data is
            // loaded.
            this.gridInfo.DataSource = destinationProperties.SourceData == null ? null : destinationProperties.SourceData.RestoreFilesProperties;
            this._destinationProperties = destinationProperties;
            // Calling Activate twice without Deactivate in between adds this handler twice.
            this._destinationProperties.PropertiesChanged += DestinationPropertiesPropertiesChanged;
            this.ActivateGridRestoreFiles();
        }

		public void Deactivate()
		{
			// Needs a prior Activate, because it dereferences the bound settings.
			this._destinationProperties.PropertiesChanged -= DestinationPropertiesPropertiesChanged;
		}

        public void GenerateNamesButtonClick()
        {
            // Regenerates every file's restore-as name from the source and target database names
            // through the settings class, then refreshes the grid. Does nothing without bound
            // settings or source data.
            if(this._destinationProperties != null && this._destinationProperties.SourceData != null)
            {
                RestoreDatabaseSettingsProperties.UpdateFilesRestoreAs(this._destinationProperties.SourceDatabase, this._destinationProperties.RestoreToDatabase, this._destinationProperties.SourceData.RestoreFilesProperties);
                this.gridInfo.RefreshDataSource();
            }
        }

		// Private Methods (15) 

		private void ActivateGridRestoreFiles()
		{
			_gridInfoFileRestoreColumns = (DevExpress.XtraGrid.Views.Grid.GridView)this.gridInfo.GridControl.MainView;
			// Synchronizes with the template left by the previous call, which is still null on the
			// first call.
			_gridInfoFileRestoreColumns.SynchronizeData(_origGridInfoFileRestoreColumns);
			//init column
			_origGridInfoFileRestoreColumns = new DevExpress.XtraGrid.Views.Grid.GridView();
            // The template has three columns, but only the first and third are configured; the
            // middle one keeps default settings.
            this._origGridInfoFileRestoreColumns.Columns.AddRange(new GridColumn[] {
                new GridColumn(),
                new GridColumn(),
                new GridColumn()});
			GridColumn gc = _origGridInfoFileRestoreColumns.Columns[0];
			gc.FieldName = "LogicalFileName";
            gc.Caption = Global.GetString(typeof(RestoreDatabaseDestinationEditControl), "Logical File Name");
			gc.VisibleIndex = 0;
			// The read-only logical name column is pinned left so it stays visible while scrolling
			// horizontally.
			gc.Fixed = FixedStyle.Left;
			SetColumnOptions(gc, true);

			gc = _origGridInfoFileRestoreColumns.Columns[2];
			gc.FieldName = "RestoreAs";
            gc.Caption = Global.GetString(typeof(RestoreDatabaseDestinationEditControl), "Restore As");
			RepositoryItemButtonEdit restoreAsFileEditor = new RepositoryItemButtonEdit();
			// The button inside each restore-as cell opens the browse dialog for that row.
			restoreAsFileEditor.ButtonClick += this.RestoreAsFileEditor_ButtonClick;
			gc.ColumnEdit = restoreAsFileEditor;
			gc.VisibleIndex = 2;
			SetColumnOptions(gc, false);

			// Copies the template's columns into the live view.
			_gridInfoFileRestoreColumns.SynchronizeData(_origGridInfoFileRestoreColumns);
			_gridInfoFileRestoreColumns.OptionsSelection.MultiSelect = false;
			_gridInfoFileRestoreColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
			_gridInfoFileRestoreColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
			_gridInfoFileRestoreColumns.OptionsBehavior.Editable = true;
			// Removing before adding keeps exactly one handler on the view across repeated
			// Activate calls.
			_gridInfoFileRestoreColumns.CellValueChanged -= RestoreAsFile_CellValueChanged;
			_gridInfoFileRestoreColumns.CellValueChanged += RestoreAsFile_CellValueChanged;
		}

        private void btnBackupPath_Click(object sender, EventArgs e)
        {
            if(this._destinationProperties != null && this._destinationProperties.SourceData != null)
            {
                // Moves each file back to its original folder and keeps the current file name. For
                // example, original D:\Data\Sales.mdf with restore-as E:\New\Sales_2.mdf becomes
                // D:\Data\Sales_2.mdf.
                foreach(RestoreDatabaseFileProperties properties in this._destinationProperties.SourceData.RestoreFilesProperties)
                {
                    properties.RestoreAs = PathHelper.Combine(Path.GetDirectoryName(properties.OriginalFileName), Path.GetFileName(properties.RestoreAs));
                    // RestoreAs already holds the new path, so this gives the same value, and a
                    // later edit compares against the new folder.
                    properties.RestoreAs_BeforeEdited = PathHelper.Combine(Path.GetDirectoryName(properties.OriginalFileName), Path.GetFileName(properties.RestoreAs));
                }
                this.gridInfo.RefreshDataSource();
            }
        }

        private void btnDatabasePath_Click(object sender, EventArgs e)
        {
            if(this._destinationProperties != null && !string.IsNullOrEmpty(this._destinationProperties.RestoreToDatabase))
            {
                // Only runs when a target database name is set.
                UpdatePathesToTargetDatabase(this._destinationProperties.RestoreToDatabase);
            }
        }

        private void btnSSDefaults_Click(object sender, EventArgs e)
        {
            UpdatePathesToServerDefaults();
        }

		private void DestinationPropertiesPropertiesChanged(object sender, EventArgs e)
		{
            // Runs on every settings change. The button is enabled only when the restore does not
            // create a new database.
            this.btnDatabasePath.Enabled = !this._destinationProperties.RestoreToNewDatabase;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				// The template view is not in the components container, so it is disposed
				// separately.
				if (_origGridInfoFileRestoreColumns != null)
				{
					_origGridInfoFileRestoreColumns.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreDatabaseDestinationEditControl));
            this.pnlOptions = new DevExpress.XtraEditors.PanelControl();
            this.pnlBottomArea = new DevExpress.XtraEditors.PanelControl();
            this.btnBackupPath = new DevExpress.XtraEditors.SimpleButton();
            this.btnDatabasePath = new DevExpress.XtraEditors.SimpleButton();
            this.btnSSDefaults = new DevExpress.XtraEditors.SimpleButton();
            this.gridInfo = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.baseSplitterOptions = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.gridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomArea)).BeginInit();
            this.pnlBottomArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlOptions
            // 
            this.pnlOptions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlOptions.Controls.Add(this.pnlBottomArea);
            this.pnlOptions.Controls.Add(this.baseSplitterOptions);
            this.pnlOptions.Controls.Add(this.gridOptions);
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.helpTopicProvider.SetHelpFile(this.pnlOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlOptions, "");
            this.pnlOptions.MinimumSize = new System.Drawing.Size(480, 375);
            this.pnlOptions.Name = "pnlOptions";
            // 
            // pnlBottomArea
            // 
            this.pnlBottomArea.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomArea.Controls.Add(this.btnBackupPath);
            this.pnlBottomArea.Controls.Add(this.btnDatabasePath);
            this.pnlBottomArea.Controls.Add(this.btnSSDefaults);
            this.pnlBottomArea.Controls.Add(this.gridInfo);
            resources.ApplyResources(this.pnlBottomArea, "pnlBottomArea");
            this.helpTopicProvider.SetHelpFile(this.pnlBottomArea, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlBottomArea, "");
            this.pnlBottomArea.MinimumSize = new System.Drawing.Size(480, 166);
            this.pnlBottomArea.Name = "pnlBottomArea";
            // 
            // btnBackupPath
            // 
            this.helpTopicProvider.SetHelpFile(this.btnBackupPath, "");
            this.helpTopicProvider.SetHelpTopic(this.btnBackupPath, "");
            resources.ApplyResources(this.btnBackupPath, "btnBackupPath");
            this.btnBackupPath.Name = "btnBackupPath";
            this.btnBackupPath.Click += new System.EventHandler(this.btnBackupPath_Click);
            // 
            // btnDatabasePath
            // 
            this.helpTopicProvider.SetHelpFile(this.btnDatabasePath, "");
            this.helpTopicProvider.SetHelpTopic(this.btnDatabasePath, "");
            resources.ApplyResources(this.btnDatabasePath, "btnDatabasePath");
            this.btnDatabasePath.Name = "btnDatabasePath";
            this.btnDatabasePath.Click += new System.EventHandler(this.btnDatabasePath_Click);
            // 
            // btnSSDefaults
            // 
            this.helpTopicProvider.SetHelpFile(this.btnSSDefaults, "");
            this.helpTopicProvider.SetHelpTopic(this.btnSSDefaults, "");
            resources.ApplyResources(this.btnSSDefaults, "btnSSDefaults");
            this.btnSSDefaults.Name = "btnSSDefaults";
            this.btnSSDefaults.Click += new System.EventHandler(this.btnSSDefaults_Click);
            // 
            // gridInfo
            // 
            this.gridInfo.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridInfo.AllowGroup = Quest.Toad.Grid.SettingOverride.Unset;
            this.gridInfo.AllowSendToLocalStorage = true;
            this.gridInfo.AllowSendToVisualization = true;
            this.gridInfo.AllowTransformAndCleanse = true;
            resources.ApplyResources(this.gridInfo, "gridInfo");
            this.gridInfo.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridInfo.ConfirmationRowDeletion = false;
            this.gridInfo.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.gridInfo, "");
            this.gridInfo.Name = "gridInfo";
            this.gridInfo.ResetPropertyEditableOnThis = new bool?();
            this.gridInfo.ShowContextMenu = false;
            this.gridInfo.ShowNavigatorPanelEditButtons = true;
            this.gridInfo.UseEmbeddedNavigator = false;
            // 
            // baseSplitterOptions
            // 
            this.baseSplitterOptions.AnimationDelay = 20;
            this.baseSplitterOptions.AnimationStep = 20;
            this.baseSplitterOptions.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterOptions.CollapseEnabled = false;
            this.baseSplitterOptions.Control1 = this.gridOptions;
            this.baseSplitterOptions.Control2 = this.pnlBottomArea;
            this.baseSplitterOptions.ControlHost = this.pnlOptions;
            this.baseSplitterOptions.ControlToHide = null;
            resources.ApplyResources(this.baseSplitterOptions, "baseSplitterOptions");
            this.baseSplitterOptions.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterOptions, "");
            this.baseSplitterOptions.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterOptions.Name = "baseSplitterOptions";
            this.baseSplitterOptions.TabStop = false;
            this.baseSplitterOptions.UseAnimations = false;
            this.baseSplitterOptions.VisualStyle = NJFLib.Controls.VisualStyles.Standard;
            // 
            // gridOptions
            // 
            resources.ApplyResources(this.gridOptions, "gridOptions");
            this.helpTopicProvider.SetHelpFile(this.gridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.gridOptions, "");
            this.gridOptions.MinimumSize = new System.Drawing.Size(480, 200);
            this.gridOptions.Name = "gridOptions";
            this.gridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.gridOptions.ToolbarVisible = false;
            this.gridOptions.ToolbarVisibleWithoutFail = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlOptions);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseDestinationEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomArea)).EndInit();
            this.pnlBottomArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).EndInit();
            this.ResumeLayout(false);

        }

		#endregion

		private void RestoreAsFile_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only a change of folder leads to UpdateAllPaths. For example, D:\A\x.mdf renamed to
            // D:\A\y.mdf stops here, and the baseline is not updated.
            RestoreDatabaseFileProperties p = (RestoreDatabaseFileProperties)this.gridInfo.GridView.GetRow(e.RowHandle);
            string newPath = Path.GetDirectoryName(p.RestoreAs);
            if(!PathHelper.Equals(newPath, Path.GetDirectoryName(p.RestoreAs_BeforeEdited)))
            {
                UpdateAllPaths(e.RowHandle);
            }
		}

		private void RestoreAsFileEditor_ButtonClick(Object sender, ButtonPressedEventArgs e)
		{
            // Opens the browse dialog preset to the focused row's path. On OK it stores the chosen
            // path, redraws the row and offers to move the other files. The dialog is disposed
            // even if showing it throws.
            var focussed = this.gridInfo.GridView.FocusedRowHandle;
            RestoreDatabaseFileProperties p = (RestoreDatabaseFileProperties)this.gridInfo.GridView.GetRow(focussed);
            AdvBrowseDialog dlg = new AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, _trl, null, true, false, false, false){SelectedPath = p.RestoreAs};
            try
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    p.RestoreAs = dlg.SelectedPath;
                    this.gridInfo.GridView.RefreshRow(focussed);
                    UpdateAllPaths(focussed);
                }
            }
            finally
            {
                if(dlg != null)
                {
                    dlg.Dispose();
                }
            }
        }

        private void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            // A read-only column cannot be edited, and an editable column can. Grouping, merging,
            // filtering and sorting are turned off for both kinds.
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
        }

		/// <summary>
		/// Update the folder for all files when confirmed for the changed file
		/// </summary>
		/// <param name="changedRowHandle"></param>
        private void UpdateAllPaths(int changedRowHandle)
        {
            // Does nothing for a single row, a non-file row or a blank path. The folder test is
            // repeated here because the browse-button caller has not made it.
            RestoreDatabaseFileProperties p = this.gridInfo.GridView.GetRow(changedRowHandle) as RestoreDatabaseFileProperties;
            if(p != null && this.gridInfo.GridView.RowCount > 1)
			{
				if (!String.IsNullOrWhiteSpace(p.RestoreAs))
				{
					string newPath = Path.GetDirectoryName(p.RestoreAs);
					// The new folder differs from the baseline folder, so the user is asked
					// whether to move the other files.
					if (!PathHelper.Equals(newPath, Path.GetDirectoryName(p.RestoreAs_BeforeEdited)))
					{
                        DialogResult result = ConfirmationForm.Show(this.gridInfo, ConfirmationButtons.YesNo, Global.GetString(typeof(RestoreDatabaseEditForm), "Restore Database Files"), Global.GetString(typeof(RestoreDatabaseEditForm), "Update restore path for each file?"));
						if (result == DialogResult.Yes)
						{
							// On Yes, every other row gets the new folder with its own file name,
							// and its baseline is reset. For example, rows C:\Old\a.mdf and
							// C:\Old\b.ldf, with a changed to D:\New\a.mdf, give D:\New\b.ldf. On
							// No nothing changes.
							for (int i = 0; i < this.gridInfo.GridView.RowCount; i++)
							{
								if (i != changedRowHandle)
								{
									RestoreDatabaseFileProperties fileProperties = this.gridInfo.GridView.GetRow(i) as RestoreDatabaseFileProperties;
									if(fileProperties != null)
									{
										fileProperties.RestoreAs = PathHelper.Combine(newPath, Path.GetFileName(fileProperties.RestoreAs));
										fileProperties.RestoreAs_BeforeEdited = fileProperties.RestoreAs;
									}
								}
							}
                            this.gridInfo.RefreshDataSource();
						}
					}
					else
					{
						// The folder is unchanged, so the baseline simply catches up with the new
						// file name.
						p.RestoreAs_BeforeEdited = p.RestoreAs;
                        this.gridInfo.GridView.RefreshRow(changedRowHandle);
					}
				}
            }
        }

		/// <summary>
		/// Update the folders for all restore files to the current server default, keep the file names.
		/// </summary>
        private void UpdatePathesToServerDefaults()
        {   
            DevExpress.XtraGrid.Views.Base.ColumnView gv = this.gridInfo.GridView;
            // Only runs when the grid has rows. One query object, named from the connection's type
            // prefix, supplies both server default folders.
            if(gv.RowCount > 0)
            {
                //get SERVER defaults
                DatabaseDefaultParamsTrl databaseDefaultParamsTrl = new DatabaseDefaultParamsTrl(_trl.Connection.TypeTrl + "DATABASEDEFAULTPARAMETERS", _trl.Connection);
                for (int i = 0; i < gv.RowCount; i++)
                {
                    RestoreDatabaseFileProperties rfp = gv.GetRow(i) as RestoreDatabaseFileProperties;
                    if(rfp != null)
                    {
                        // Log files go to the default log folder, and every other file type goes
                        // to the default data folder. File names are kept and baselines reset.
                        if(rfp.FileType == EnumDatabaseFileType.Log)
                        {
                            rfp.RestoreAs = PathHelper.Combine(databaseDefaultParamsTrl.DefaultLogPath, Path.GetFileName(rfp.RestoreAs));
                        }
                        else
                        {
                            rfp.RestoreAs = PathHelper.Combine(databaseDefaultParamsTrl.DefaultDataPath, Path.GetFileName(rfp.RestoreAs));
                        }
                        rfp.RestoreAs_BeforeEdited = rfp.RestoreAs;
                    }
                }
                this.gridInfo.RefreshDataSource();
            }
        }

        /// <summary>
        /// Loop through the files and match up the data path with .mdf/.ndf files in the target
        /// database and use the target log path for .ldf files.
        /// </summary>
        /// <param name="targetDatabase"></param>
        private void UpdatePathesToTargetDatabase(string targetDatabase)
        {
            // An empty name returns early, although the button handler already filters empty
            // names.
            if (string.IsNullOrEmpty(targetDatabase))
            {
                return;
            }

            DevExpress.XtraGrid.Views.Base.ColumnView gv = this.gridInfo.GridView;
            if(gv.RowCount > 0)
            {
            
                string dataPath = string.Empty;
                string logPath = string.Empty;

                // The first pass takes the folder of a default data file and of a default log file
                // among the target database's files, and stops once both are found. Either folder
                // stays empty if the target has no such file.
                DatabaseFilesTrl targetInfo = DatabaseFilesTrl.GetDatabaseFilesTrl(_trl.Connection, DatabaseTrl.GetDatabaseTrlLocation(_trl.Connection, targetDatabase));
                foreach(FileProperties fileProperty in targetInfo.Files)
                {
                    if(fileProperty.DefaultDataFile)
                        dataPath = fileProperty.Path;
                    if(fileProperty.DefaultLogFile)
                        logPath = fileProperty.Path;
                    if(!string.IsNullOrEmpty(dataPath) && !string.IsNullOrEmpty(logPath))
                        break;
                }

                for (int i = 0; i < gv.RowCount; i++)
                {
                    RestoreDatabaseFileProperties fileProperties = gv.GetRow(i) as RestoreDatabaseFileProperties;
                    if(fileProperties != null)
                    {
                        // A file whose original file name exactly equals a target file's name
                        // (case-sensitive string comparison) moves to that target file's folder.
                        // For example, backup file C:\Old\Sales_log.ldf matching target
                        // Sales_log.ldf in L:\Logs becomes L:\Logs\ plus its restore-as name.
                        FileProperties targetFileProperties = targetInfo.Files.Find(fileProp => fileProp.Filename == Path.GetFileName(fileProperties.OriginalFileName));
                        if(targetFileProperties != null)
                        {
                            fileProperties.RestoreAs = PathHelper.Combine(targetFileProperties.Path, Path.GetFileName(fileProperties.RestoreAs));
                        }
                        else
                        {
                            // Without a name match, log files take the default log folder and rows
                            // files take the default data folder, each only if that folder was
                            // found. Other file types keep their path.
                            if(fileProperties.FileType == EnumDatabaseFileType.Log)
                            {
                                if(!string.IsNullOrEmpty(logPath))
                                    fileProperties.RestoreAs = PathHelper.Combine(logPath, Path.GetFileName(fileProperties.RestoreAs));
                            }
                            if(fileProperties.FileType == EnumDatabaseFileType.Rows)
                            {
                                if(!string.IsNullOrEmpty(dataPath))
                                    fileProperties.RestoreAs = PathHelper.Combine(dataPath, Path.GetFileName(fileProperties.RestoreAs));
                            }
                        }
                        // Every file row's baseline is reset, including rows whose path did not
                        // change.
                        fileProperties.RestoreAs_BeforeEdited = fileProperties.RestoreAs;
                    }
                }
                // Refreshes the whole grid once, after every row has been rewritten.
                this.gridInfo.RefreshDataSource();
            }
        }

		#endregion Methods 
    }
}
