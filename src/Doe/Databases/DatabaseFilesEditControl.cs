/*
 * Edits the list of database files of a DatabaseSqlObject in a DevExpress grid, with Add and
 * Delete buttons below it. The constructor builds the panel layout and then the grid view, its
 * seven columns and their in-cell editors. Init must run next: it binds the grid to
 * SqlObject.PropertiesTarget.Files and hooks the file-type change notification. Each focus change
 * calls UpdateFileRepository, which locks or unlocks columns for the focused file and rebuilds the
 * filegroup list. Editor and button handlers change PropertiesTarget and refresh the grid.
 * CheckForErrors validates the files into a ScriptInfo, and GetScript hands script generation to
 * the same SqlObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	/// <summary>
	/// This class represents a control that updates the database file list.
	/// </summary>
	public class DatabaseFilesEditControl : Quest.Toad.Controls.BaseUserControl
	{
        /// <summary>
        /// Lazily created backing store for SqlObject; null until Init or the getter assigns it.
        /// </summary>
        DevExpress.XtraEditors.PanelControl panelBody;
        DatabaseSqlObject dbSqlObject = null;
        private System.Windows.Forms.Label lblDatabaseFiles;
        private BaseGridControl gridFiles;
        private SimpleButton btnAddFile;
        private SimpleButton btnRemoveFile;
        private GridView gridFilesView;
        private RepositoryItemComboBox repFilegroup;
        private RepositoryItemComboBox repFileTypeEdit;
        private RepositoryItemSpinEdit repInitialSize;
        private RepositoryItemButtonEdit repAutogrouth;
        private RepositoryItemButtonEdit repPath;
        private RepositoryItemTextEdit repLogicNameEditor;
        private GridColumn colFilegroup;
        private GridColumn colPath;
        private GridColumn colFileType;
        private GridColumn colFilename;
        private GridColumn colLogicName;
        private GridColumn colInitialSize;
        private GridColumn colAutogrowth;
        /// <summary>
        /// Supplies the connection for the server version check, the folder browser and new
        /// filegroups, and the location for a lazily built DatabaseSqlObject.
        /// </summary>
        private Quest.Toad.Trl.ITrl iTrl;
        /// <summary>
        /// Chooses which locking rules UpdateFileRepository applies to the file type column and the
        /// Delete button.
        /// </summary>
        private EnumActionType actionType;

        public DatabaseFilesEditControl()
        {
            // The designer layout must exist first, because InitializeComponentOwn attaches its
            // view to gridFiles.GridControl.
            InitializeComponent();
            InitializeComponentOwn();
        }
      
        private void InitializeComponent()
        {
            this.panelBody = new DevExpress.XtraEditors.PanelControl();
            this.lblDatabaseFiles = new System.Windows.Forms.Label();
            this.gridFiles = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnAddFile = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemoveFile = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelBody)).BeginInit();
            this.panelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBody
            // 
            this.panelBody.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBody.Controls.Add(this.lblDatabaseFiles);
            this.panelBody.Controls.Add(this.gridFiles);
            this.panelBody.Controls.Add(this.btnAddFile);
            this.panelBody.Controls.Add(this.btnRemoveFile);
            this.panelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelBody, "");
            this.helpTopicProvider.SetHelpTopic(this.panelBody, "");
            this.panelBody.Location = new System.Drawing.Point(0, 0);
            this.panelBody.Name = "panelBody";
            this.panelBody.Size = new System.Drawing.Size(656, 347);
            this.panelBody.TabIndex = 11;
            // 
            // lblDatabaseFiles
            // 
            this.lblDatabaseFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDatabaseFiles.AutoSize = true;
            this.lblDatabaseFiles.BackColor = System.Drawing.Color.Transparent;
            this.helpTopicProvider.SetHelpFile(this.lblDatabaseFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDatabaseFiles, "");
            this.lblDatabaseFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDatabaseFiles.Location = new System.Drawing.Point(3, 5);
            this.lblDatabaseFiles.Name = "lblDatabaseFiles";
            this.lblDatabaseFiles.Size = new System.Drawing.Size(79, 13);
            this.lblDatabaseFiles.TabIndex = 6;
            this.lblDatabaseFiles.TabStop = true;
            this.lblDatabaseFiles.Text = "Database &files:";
            this.lblDatabaseFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gridFiles
            // 
            this.gridFiles.AllowCardView = false;
            this.gridFiles.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridFiles.AutoPopulateColumns = false;
            this.gridFiles.AllowDeleteRow = false;
            this.gridFiles.AllowFooter = Quest.Toad.Grid.SettingOverride.Always;
            this.gridFiles.AllowGroup = Quest.Toad.Grid.SettingOverride.Always;
            this.gridFiles.AllowInsertRow = false;
            this.gridFiles.AllowSendToLocalStorage = true;
            this.gridFiles.AllowSendToVisualization = true;
            this.gridFiles.AllowSort = Quest.Toad.Grid.SettingOverride.Always;
            this.gridFiles.AllowTransformAndCleanse = true;
            this.gridFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridFiles.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.gridFiles.Appearance.Options.UseBackColor = true;
            this.gridFiles.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridFiles.ConfirmationRowDeletion = false;
            this.gridFiles.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.gridFiles, "");
            this.gridFiles.Location = new System.Drawing.Point(0, 24);
            this.gridFiles.Name = "gridFiles";
            this.gridFiles.ResetPropertyEditableOnThis = null;
            this.gridFiles.ShowContextMenu = false;
            this.gridFiles.ShowNavigatorPanelEditButtons = true;
            this.gridFiles.Size = new System.Drawing.Size(656, 278);
            this.gridFiles.TabIndex = 7;
            this.gridFiles.UseEmbeddedNavigator = false;
            // 
            // btnAddFile
            // 
            this.btnAddFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.btnAddFile, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAddFile, "");
            this.btnAddFile.Location = new System.Drawing.Point(494, 308);
            this.btnAddFile.Name = "btnAddFile";
            this.btnAddFile.Size = new System.Drawing.Size(75, 23);
            this.btnAddFile.TabIndex = 8;
            this.btnAddFile.Text = "&Add";
            this.btnAddFile.Click += new System.EventHandler(this.BtnAddFile_Click);
            // 
            // btnRemoveFile
            // 
            this.btnRemoveFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.btnRemoveFile, "");
            this.helpTopicProvider.SetHelpTopic(this.btnRemoveFile, "");
            this.btnRemoveFile.Location = new System.Drawing.Point(577, 308);
            this.btnRemoveFile.Name = "btnRemoveFile";
            this.btnRemoveFile.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveFile.TabIndex = 9;
            this.btnRemoveFile.Text = "&Delete";
            this.btnRemoveFile.Click += new System.EventHandler(this.BtnRemoveFile_Click);
            // 
            // DatabaseFilesEditControl
            // 
            this.Controls.Add(this.panelBody);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "DatabaseFilesEditControl";
            this.Size = new System.Drawing.Size(656, 347);
            ((System.ComponentModel.ISupportInitialize)(this.panelBody)).EndInit();
            this.panelBody.ResumeLayout(false);
            this.panelBody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFiles)).EndInit();
            this.ResumeLayout(false);

		}

		/// <summary>
        /// Initializes the control.
		/// </summary>
		/// <param name="trl">TRL</param>
		/// <param name="typeAction">A value from the EnumActionType enumeration</param>
		/// <param name="sqlObject">SqlObject</param>
        internal void Init(Quest.Toad.Trl.ITrl trl, EnumActionType typeAction, DatabaseSqlObject sqlObject)
		{
            // Assigned before iTrl and actionType are set. If sqlObject is null, the getter on the
            // next reads builds a new DatabaseSqlObject from the trl and action type set just
            // below.
            SqlObject = sqlObject;
            iTrl = trl;
            actionType = typeAction;

            // Whenever a file's type changes in the data object, column locks and the filegroup
            // list are recomputed for the focused row.
            SqlObject.PropertiesTarget.FileTypeChanged += delegate { UpdateFileRepository(); };

            // The filestream type is offered only when the connected server reports major version
            // 10 or higher. Data and log are always in the list.
            if (iTrl != null && iTrl.Connection.Version.Major >= 10)
            {
                repFileTypeEdit.Items.Add(FileProperties.FileStreamData);
            }

            // Binding happens last, so the file-type option list is complete before any row is
            // shown.
            gridFiles.DataSource = SqlObject.PropertiesTarget.Files;
        }

        private void InitializeComponentOwn()
        {
            // Builds the view by hand and makes it the main view, so the columns below belong to
            // this view only.
            gridFilesView = new GridView(gridFiles.GridControl);
            gridFiles.GridControl.MainView = gridFilesView;

            #region Populate Grid and create columns
            this.colLogicName = new GridColumn();
            this.repLogicNameEditor = new RepositoryItemTextEdit();
            this.colFileType = new GridColumn();
            this.repFileTypeEdit = new RepositoryItemComboBox();
            this.colFilegroup = new GridColumn();
            this.repFilegroup = new RepositoryItemComboBox();
            this.colInitialSize = new GridColumn();
            this.repInitialSize = new RepositoryItemSpinEdit();
            this.colAutogrowth = new GridColumn();
            this.repAutogrouth = new RepositoryItemButtonEdit();
            this.colPath = new GridColumn();
            this.repPath = new RepositoryItemButtonEdit();
            this.colFilename = new GridColumn();
            
            // Master-detail is off, so rows never expand into child views.
            gridFilesView.OptionsDetail.EnableMasterViewMode = false;
            
            gridFilesView.OptionsCustomization.AllowColumnMoving = false;
            gridFilesView.OptionsCustomization.AllowFilter = false;
            gridFilesView.OptionsCustomization.AllowGroup = false;
            gridFilesView.OptionsFilter.AllowFilterEditor = false;

            gridFilesView.OptionsView.ColumnAutoWidth = false;
            gridFilesView.OptionsView.ShowGroupPanel = false;

            this.colLogicName.FieldName = "LogicalName";
            this.colLogicName.Name = "colLogicName";
            this.colLogicName.VisibleIndex = 0;
            this.colLogicName.Width = 100;
            this.colLogicName.Fixed = FixedStyle.Left;
            this.colLogicName.Caption = Global.GetString(typeof(DatabaseEditForm), "Logical Name");
            gridFilesView.Columns.Add(this.colLogicName);
            // All columns start editable. UpdateFileRepository later locks some of them for the
            // focused file.
            SetColumnOptions(colLogicName, false);

            this.repLogicNameEditor.Name = "repLogicNameEditor";
            // Copies typed text into the focused file's LogicalName and pushes the row back to the
            // grid.
            this.repLogicNameEditor.EditValueChanged += new EventHandler(this.repLogicNameEditor_EditValueChanged);

            this.colFileType.ColumnEdit = this.repFileTypeEdit;
            this.colFileType.FieldName = "TypeProperty";
            this.colFileType.Name = "colFileType";
            this.colFileType.VisibleIndex = 1;
            this.colFileType.Width = 100;
            this.colFileType.Caption = Global.GetString(typeof(DatabaseEditForm), "File Type");
            gridFilesView.Columns.Add(this.colFileType);
            SetColumnOptions(colFileType, false);

            this.repFileTypeEdit.Name = "repFileTypeEdit";
            // The user can only pick an entry from the list and cannot type free text. The same
            // holds for the filegroup combo below.
            this.repFileTypeEdit.TextEditStyle = TextEditStyles.DisableTextEditor;

            this.colFilegroup.ColumnEdit = this.repFilegroup;
            this.colFilegroup.FieldName = "Filegroup";
            this.colFilegroup.Name = "colFilegroup";
            this.colFilegroup.VisibleIndex = 2;
            this.colFilegroup.Width = 100;
            this.colFilegroup.Caption = Global.GetString(typeof(DatabaseEditForm), "Filegroup");
            gridFilesView.Columns.Add(this.colFilegroup);
            SetColumnOptions(colFilegroup, false);
            
            this.repFilegroup.Name = "repFilegroup";
            this.repFilegroup.TextEditStyle = TextEditStyles.DisableTextEditor;

            this.colInitialSize.ColumnEdit = this.repInitialSize;
            this.colInitialSize.FieldName = "InitialSize";
            this.colInitialSize.Name = "colInitialSize";
            this.colInitialSize.VisibleIndex = 3;
            this.colInitialSize.Width = 75;
            this.colInitialSize.Caption = Global.GetString(typeof(DatabaseEditForm), "Initial Size");
            gridFilesView.Columns.Add(this.colInitialSize);
            SetColumnOptions(colInitialSize, false);

            // Initial size is a whole number from 1 to Int32.MaxValue.
            this.repInitialSize.MaxValue = Int32.MaxValue;
            this.repInitialSize.MinValue = 1;
            this.repInitialSize.IsFloatValue = false;

            this.repInitialSize.Name = "repInitialSize";

            this.colAutogrowth.ColumnEdit = this.repAutogrouth;
            this.colAutogrowth.FieldName = "Autogrowth";
            this.colAutogrowth.Name = "colAutogrowth";
            this.colAutogrowth.VisibleIndex = 4;
            this.colAutogrowth.Width = 200;
            this.colAutogrowth.Caption = Global.GetString(typeof(DatabaseEditForm), "Autogrowth");
            gridFilesView.Columns.Add(this.colAutogrowth);
            SetColumnOptions(colAutogrowth, false);

            this.repAutogrouth.Name = "repAutogrouth";

            this.colPath.ColumnEdit = repPath;
            // Bound to PathBrowsable, not Path. The browse button in repPath writes Path directly.
            this.colPath.FieldName = "PathBrowsable";
            this.colPath.Name = "colPath";
            this.colPath.VisibleIndex = 5;
            this.colPath.Caption = Global.GetString(typeof(DatabaseEditForm), "Path");
            gridFilesView.Columns.Add(this.colPath);
            SetColumnOptions(colPath, false);
            this.colPath.Width = 200;

            this.repPath.Name = "repPath";

            this.colFilename.FieldName = "Filename";
            this.colFilename.Name = "colFilename";
            this.colFilename.VisibleIndex = 6;
            this.colFilename.Caption = Global.GetString(typeof(DatabaseEditForm), "Filename");
            SetColumnOptions(colFilename, false);
            gridFilesView.Columns.Add(this.colFilename);
            this.colFilename.Width = 150;

            // The editors are registered with the grid control so the columns that use them as
            // ColumnEdit can create cell editors.
            gridFiles.GridControl.RepositoryItems.AddRange(new RepositoryItem[] {
																				this.repFileTypeEdit,
																				this.repFilegroup,
																				this.repInitialSize,
																				this.repAutogrouth,
																				this.repPath,
                                                                                this.repLogicNameEditor});
            this.repFileTypeEdit.Items.Add(FileProperties.FileTypeData);
            this.repFileTypeEdit.Items.Add(FileProperties.FileTypeLog);
            
            #endregion

			this.repFilegroup.SelectedIndexChanged += new EventHandler(this.repFilegroup_SelectedIndexChanged);
			this.repAutogrouth.ButtonClick += new ButtonPressedEventHandler(this.repAutogrouth_ButtonClick);
			this.repPath.ButtonClick += new ButtonPressedEventHandler(this.repPath_ButtonClick);
            // Turns validation back on for an edit whose CausesValidation was off, so the
            // Validating handler below runs for the change.
            this.repPath.Modified += delegate(object sender, EventArgs e)
            {
                BaseEdit edit = (BaseEdit)sender;
                if (edit.CausesValidation == false)
                {
                    edit.CausesValidation = true;
                }
            };
            // When the path text is committed, the focused file is flagged as user-changed only if
            // the new value differs from the one before editing.
            this.repPath.Validating += delegate(object sender, CancelEventArgs e)
            {
                BaseEdit edit = (BaseEdit) sender;
                FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
                if (obj != null)
                {
                    CheckFilePathChangedByUser(obj, (string)edit.EditValue, (string)edit.OldEditValue);
                }
            };
            
            // Focus changes drive all per-row locking through UpdateFileRepository.
            gridFilesView.FocusedRowChanged += new FocusedRowChangedEventHandler(this.gridFilesView_FocusedRowChanged);
            gridFilesView.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridFilesView_CustomDrawCell);
			this.repFileTypeEdit.SelectedIndexChanged += new EventHandler(this.repFileTypeEdit_SelectedIndexChanged);
            
            // Rebinds each column field to the view's Columns collection by position. This depends
            // on the columns having been added in order 0 to 6 above.
            colLogicName =  gridFilesView.Columns[0];
            colFileType = gridFilesView.Columns[1];
            colFilegroup = gridFilesView.Columns[2];
            colInitialSize = gridFilesView.Columns[3];
            colAutogrowth = gridFilesView.Columns[4];
            colPath = gridFilesView.Columns[5];
            colFilename = gridFilesView.Columns[6];
        }

        /// <summary>
        /// Keeps ReadOnly and AllowEdit as opposites and switches off filtering, grouping, moving
        /// and merging. Only resizing stays on.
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
            gc.OptionsColumn.AllowMerge= DefaultBoolean.False;
        }

		private void BtnAddFile_Click(object sender, System.EventArgs e)
		{
            // The data object creates the new file. RefreshDataSource then makes the grid show the
            // new row.
            SqlObject.PropertiesTarget.AddFile();

            this.gridFiles.GridControl.RefreshDataSource();
        }
        
        private void BtnRemoveFile_Click(object sender, System.EventArgs e)
		{
            // Does nothing when no row is focused, because GetRow returns null for an invalid
            // handle.
            FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
            if (obj != null)
            {
                SqlObject.PropertiesTarget.RemoveFile(obj);

                gridFiles.GridControl.RefreshDataSource();

                // If the removed file was the last one in the default filegroup, the primary
                // filegroup becomes the default. For example, deleting the only file of a default
                // filegroup leaves it with zero files, so PRIMARY takes over.
                if ((obj.Filegroup.FilesCount == 0) && obj.Filegroup.Default)
                {
                    SqlObject.PropertiesTarget.PrimaryFilegroup.Default = true;
                }
            }
        }

		private void repPath_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
            FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
            if (obj != null)
            {
                // Opens a folders-only browser on the server connection, starting from the file's
                // current path.
                using (AdvBrowseDialog folder = new AdvBrowseDialog(EnumBrowseType.FoldersOnly, null,
                    iTrl.Connection, true, true, true, false))
                {
                    folder.SelectedPath = obj.Path;
                    if (folder.ShowDialog() == DialogResult.OK)
                    {
                        // The old path is kept before overwriting it, so
                        // CheckFilePathChangedByUser can compare the two and flag only a real
                        // change.
                        string sPath = obj.Path;
                        obj.Path = folder.SelectedPath;
                        CheckFilePathChangedByUser(obj, obj.Path, sPath);
                        gridFilesView.UpdateCurrentRow();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the filegroup dropdown for the focused file's type, then adds a trailing
        /// new-filegroup entry. That entry's index equals the number of filegroups. With two
        /// filegroups, indexes 0 and 1 are filegroups and index 2 is the new entry, which
        /// repFilegroup_SelectedIndexChanged checks for.
        /// </summary>
        private void refreshFilegroupsCombo()
        {
            if (SqlObject.PropertiesTarget != null)
            {
                FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
                if (obj == null)
                {
                    return;
                }
                repFilegroup.Items.Clear();
                repFilegroup.Items.AddRange(SqlObject.PropertiesTarget.GetFileGroups(obj.Type).ToArray());
                repFilegroup.Items.Add(Global.GetString(typeof (DatabaseEditForm), "<New filegroup>"));
                // Redraws the focused row so its filegroup cell shows the rebuilt list.
                gridFilesView.RefreshRow(gridFilesView.FocusedRowHandle);
            }
        }

		private void repLogicNameEditor_EditValueChanged(object sender, EventArgs e)
		{
			FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
			if (obj != null)
			{
				obj.LogicalName = (sender as TextEdit).Text;
				gridFilesView.UpdateCurrentRow();
			}
        }

		private void repAutogrouth_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The dialog receives the focused file's logical name and its AutogrowProperties
			// object. On OK the row is refreshed so the autogrowth cell shows the current values.
			// The dialog is disposed whether or not it was confirmed.
			DatabaseFileAutogrowthForm growthDialog = null;
			try
			{
				FileProperties obj2 = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
				growthDialog = new DatabaseFileAutogrowthForm(obj2.LogicalName, obj2.AutogrowProperties);
				if (growthDialog.ShowDialog() == DialogResult.OK)
				{
					gridFilesView.UpdateCurrentRow();
				}
			}
			finally
			{
				if (growthDialog != null)
				{
					growthDialog.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Runs only while a cell editor is open. The filegroup recount in UpdateFG runs after any
		/// selection, not only after a new filegroup is created.
		/// </summary>
		private void repFilegroup_SelectedIndexChanged(object sender, EventArgs e)
		{
		    DatabaseAddFilegroupForm addFilegroupForm = null;
		    try
		    {
                if (gridFilesView.ActiveEditor != null)
                {
                    FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
                    if (obj != null)
                    {
                        // Choosing the trailing entry, whose index equals the filegroup count for
                        // this file type, starts the creation of a new filegroup instead of
                        // choosing an existing one.
                        if (((ComboBoxEdit)gridFilesView.ActiveEditor).SelectedIndex == SqlObject.PropertiesTarget.GetFileGroups(obj.Type).Count)
                        {
                            // The new filegroup starts unnamed over the current file list. It is
                            // marked filestream when the focused file is a filestream file, so it
                            // matches the type it will hold.
                            FilegroupProperties fg = new FilegroupProperties(iTrl.Connection,
                                                                             string.Empty, SqlObject.PropertiesTarget.Files);
                            fg.SetInitialState();
                            fg.Filestream = obj.Type == EnumDatabaseFileType.Filestream;
                            addFilegroupForm = new DatabaseAddFilegroupForm(fg);
                            if (addFilegroupForm.ShowDialog() == DialogResult.OK)
                            {
                                // The filegroup is registered first and the combo rebuilt, so the
                                // new group is in the list before the focused file is pointed at
                                // it.
                                this.SqlObject.PropertiesTarget.AddFilegroup(fg);
                                refreshFilegroupsCombo();
                                FileProperties fileProperties = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
                                fileProperties.Filegroup = fg;
                            }
                        }
                    }
                    SqlObject.PropertiesTarget.UpdateFG();
                }
		    }
		    finally
		    {
		        if (addFilegroupForm != null)
		        {
		            addFilegroupForm.Dispose();
		        }
		    }
		}
        
		private void gridFilesView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{   
			// Locks, the Delete button and the filegroup list follow the newly focused file.
			UpdateFileRepository();
		}
        					
		private void repFileTypeEdit_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Writes the chosen type into the focused file, refreshes the row, then recounts
            // filegroups through UpdateFG.
            FileProperties fp = (FileProperties)gridFilesView.GetRow(gridFilesView.FocusedRowHandle);
			fp.TypeProperty = (GlobalizedEnumPresentation) ((ComboBoxEdit) sender).SelectedItem;
            gridFilesView.UpdateCurrentRow();
            SqlObject.PropertiesTarget.UpdateFG();
        }

        /// <summary>
        /// Only changes what is shown. For filestream files the size, autogrowth and filename cells
        /// appear blank, while the values stay on the FileProperties object.
        /// </summary>
        private void gridFilesView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            FileProperties obj = gridFilesView.GetRow(e.RowHandle) as FileProperties;
            if (obj != null)
            {
                if (obj.Type == EnumDatabaseFileType.Filestream)
                {
                    if ((e.Column.FieldName.Equals("InitialSize")) ||
                        (e.Column.FieldName.Equals("Autogrowth")) ||
                        (e.Column.FieldName.Equals("Filename")))
                    {
                        e.DisplayText = String.Empty;                        
                    }                    
                }
            }            
        }
  
		/// <summary>
		/// Column options apply to the whole column, but they are recomputed on every focus change,
		/// so in practice they follow the focused file.
		/// </summary>
		private void UpdateFileRepository()
		{
			// Determine if the file group options should be read-only.
			FileProperties obj = gridFilesView.GetRow(gridFilesView.FocusedRowHandle) as FileProperties;
			if (obj != null)
			{
				// The file group is read-only for log files, the default data file and files that already exist.
				colFilegroup.OptionsColumn.ReadOnly = 
					((obj.Type == EnumDatabaseFileType.Log) || (obj.DefaultDataFile) || (obj.ObjectState != EnumObjectState.Added));
				colFilegroup.OptionsColumn.AllowEdit = 
					((obj.Type != EnumDatabaseFileType.Log) && (!obj.DefaultDataFile) && (obj.ObjectState == EnumObjectState.Added));

                // In create modes the type is fixed for the default data file, the default log
                // file and any file not newly added. Those two default files cannot be deleted.
                if (actionType == EnumActionType.CreateNew || actionType == EnumActionType.CreateLike)
				{
					colFileType.OptionsColumn.ReadOnly = 
						((obj.DefaultDataFile)||(obj.DefaultLogFile)||(obj.ObjectState != EnumObjectState.Added));
					colFileType.OptionsColumn.AllowEdit = 
                        ((!obj.DefaultDataFile) && (!obj.DefaultLogFile) && (obj.ObjectState == EnumObjectState.Added));
                    
                    this.btnRemoveFile.Enabled = ((!(obj.DefaultDataFile)) && (!(obj.DefaultLogFile)));
				}
				else
				{
					// In other modes a log file counts as the primary log when it is the only log
					// in the list. With one data file and logs A and B, focusing A counts two
					// logs, so Delete stays on. After B is removed, A counts one, so its type
					// locks and Delete turns off.
					bool isPrimaryLog = false;
					if (obj.Type == EnumDatabaseFileType.Log)
					{
						int countLogs = 0;
						foreach (FileProperties fp in SqlObject.PropertiesTarget.Files)
						{
							if (fp.Type == EnumDatabaseFileType.Log)
							{
								countLogs++;
							}
						}
						if (countLogs == 1)
						{
							isPrimaryLog = true;
						}
					}
					colFileType.OptionsColumn.ReadOnly = 
						((obj.DefaultDataFile) || (isPrimaryLog) || (obj.ObjectState != EnumObjectState.Added));
					colFileType.OptionsColumn.AllowEdit = 
						((!obj.DefaultDataFile)&&(!isPrimaryLog)&&(obj.ObjectState == EnumObjectState.Added));

					this.btnRemoveFile.Enabled = ((!(obj.DefaultDataFile)) && (!isPrimaryLog));
				}

				// The path is read-only for files that already exist.
				colPath.OptionsColumn.ReadOnly = (obj.ObjectState != EnumObjectState.Added);
				// Path and filename can be edited only on files added in this session. Filename is
				// also locked for filestream files.
				colPath.OptionsColumn.AllowEdit = (obj.ObjectState == EnumObjectState.Added);

				// The filename is read-only for filestream files and files that already exist.
				colFilename.OptionsColumn.ReadOnly = ((obj.Type == EnumDatabaseFileType.Filestream) || (obj.ObjectState != EnumObjectState.Added));
                colFilename.OptionsColumn.AllowEdit = ((obj.Type != EnumDatabaseFileType.Filestream) && (obj.ObjectState == EnumObjectState.Added));

                // The autogrowth and initial size are read-only for filestream files.
                colAutogrowth.OptionsColumn.ReadOnly = (obj.Type == EnumDatabaseFileType.Filestream);
                // Matches the blank cells drawn in gridFilesView_CustomDrawCell: filestream files
                // cannot edit autogrowth or initial size.
                colAutogrowth.OptionsColumn.AllowEdit = (!(obj.Type == EnumDatabaseFileType.Filestream));

                colInitialSize.OptionsColumn.ReadOnly = (obj.Type == EnumDatabaseFileType.Filestream);
                colInitialSize.OptionsColumn.AllowEdit = (!(obj.Type == EnumDatabaseFileType.Filestream));


                // Rebuilt last, so the filegroup list matches the focused file's type as it is
                // now.
                refreshFilegroupsCombo();
			}
		}

        /// <summary>
        /// When the DoeUtils comparison finds the paths different, bit mask 1 of the file's
        /// ExternalState is set. BitVector32 is a struct, so the code reads a copy, changes it and
        /// assigns it back; changing only the copy would leave the file's state unchanged.
        /// </summary>
        private void CheckFilePathChangedByUser(FileProperties prop, string sFilePathNew, string sFilePathOld)
        {
            if (DoeUtils.CompareOrdinalStrings(sFilePathNew, sFilePathOld, true) != 0)
            {
                BitVector32 bv32 = prop.ExternalState;
                bv32[1] = true;
                prop.ExternalState = bv32;
            }
        }

		/// <summary>
        /// The option to allow users to toggle editing pages
		/// </summary>
        /// <param name="bEditable">True to set editing</param>
		internal void SetEditableFilesGrid(bool bEditable)
		{
	        // Turns the grid and both buttons on or off together. A later focus change can still
	        // turn Delete off again through UpdateFileRepository.
	        gridFiles.Editable = bEditable;
            btnAddFile.Enabled = btnRemoveFile.Enabled = bEditable;
        }

        /// <summary>
        /// Refreshes the grid
        /// </summary>
        internal void RefreshGrid()
        {
            // Redraws the grid after the file list has been changed outside this control.
            gridFiles.RefreshDataSource();
        }

        #region Properties

        /// <summary>
        /// When no object has been set, the getter creates one on first read from iTrl's location
        /// and connection and the current action type, so iTrl must be assigned before that read.
        /// </summary>
        private DatabaseSqlObject SqlObject
        {
            get
            {
                if (dbSqlObject == null)
                {
                    dbSqlObject = new DatabaseSqlObject(iTrl.Location, actionType, iTrl.Connection, false, false);
        }
                return dbSqlObject;
        }
            set { dbSqlObject = value; }
        }

        #endregion

        #region Database Script

        /// <summary>
        /// Updates the Script Text from the DataBase data
        /// </summary>
        /// <param name="stringBuilder">A reference to a StringBuilder that holds the script</param>
        /// <param name="scriptOptions">ScriptOptions</param>
        internal void GetScript(StringBuilder stringBuilder, ScriptOptions scriptOptions)
        {
            // Script text comes wholly from the bound SqlObject, so edits made in the grid appear
            // only through the FileProperties objects it holds.
            SqlObject.GetScript(stringBuilder, scriptOptions);
        }
        #endregion
        #region CheckForErrors
        /// <summary>
		/// Checks the constraints related to file and filegroup
		/// </summary>
		/// <param name="script">Object implements a common interface for filling a script generation form and a file where to store the script</param>
		/// <param name="errorProvider">Windows error provider</param>
        /// <param name="doePage">The page to validate</param>
		/// <returns></returns>
        internal bool CheckForErrors(ScriptInfo script, ErrorProvider errorProvider, DoePageControl doePage)
        {
            // These flags stop the same kind of error from being added more than once. A missing
            // filegroup is reported for every file without one, and the duplicate-filegroup check
            // is not limited this way either.
            bool isPathEmpty = false;
            bool isLogNameEmpty = false;
            bool isFilenameEmpty = false;
            bool isFilesNameRepeat = false;
            bool isFilestreamPathRepeat = false;
            // An empty list yields one Missing Files error on the label, and the loop below then
            // finds nothing to check.
            if (SqlObject.PropertiesTarget.Files == null || SqlObject.PropertiesTarget.Files.Count == 0)
            {
                ScriptError sError = new ScriptError(Global.GetString(typeof(DatabaseEditForm), "Missing Files"),
                      Global.GetString(typeof(DatabaseEditForm), "You must specify database files"),
                      doePage, lblDatabaseFiles, null);
                if (errorProvider != null)
                {
                    errorProvider.SetError(lblDatabaseFiles, sError.Description);
                }
                script.Errors.Add(sError);
            }

            foreach (FileProperties fp in SqlObject.PropertiesTarget.Files)
            {
                if (fp.Filegroup == null)
                {
                    ScriptError sError = new ScriptError(Global.GetString(typeof(DatabaseEditForm), "Missing Filegroup"),
                        Global.GetString(typeof(DatabaseEditForm), "You must specify a filegroup"),
                        doePage, lblDatabaseFiles, null);
                    if (errorProvider != null)
                    {
                        errorProvider.SetError(lblDatabaseFiles, sError.Description);
                    }
                    script.Errors.Add(sError);
                }

                // Whitespace-only values count as empty, because each value is trimmed before
                // comparing.
                if (isPathEmpty == false && fp.Path.Trim() == string.Empty)
                {
                    isPathEmpty = true;
                    ScriptError sError = new ScriptError(Global.GetString(typeof(DatabaseEditForm), "Missing Path"),
                        Global.GetString(typeof(DatabaseEditForm), "You must specify a path"),
                        doePage, lblDatabaseFiles, null);
                    if (errorProvider != null)
                    {
                        errorProvider.SetError(lblDatabaseFiles, sError.Description);
                    }
                    script.Errors.Add(sError);
                }

                // Filename is not required for filestream files, matching their locked and blanked
                // filename cell.
                if (isFilenameEmpty == false && fp.Type != EnumDatabaseFileType.Filestream && fp.Filename.Trim() == string.Empty)
                {
                    isFilenameEmpty = true;
                    ScriptError sError = new ScriptError(Global.GetString(typeof(DatabaseEditForm), "Missing Filename"),
                        Global.GetString(typeof(DatabaseEditForm), "You must specify a filename"),
                        doePage, lblDatabaseFiles, null);
                    if (errorProvider != null)
                    {
                        errorProvider.SetError(lblDatabaseFiles, sError.Description);
                    }
                    script.Errors.Add(sError);
                }

                if (isLogNameEmpty == false && fp.LogicalName.Trim() == string.Empty)
                {
                    isLogNameEmpty = true;
                    ScriptError sError = new ScriptError(Global.GetString(typeof(DatabaseEditForm), "Missing Logical Name"),
                        Global.GetString(typeof(DatabaseEditForm), "You must specify a logical name"),
                        doePage, lblDatabaseFiles, null);
                    if (errorProvider != null)
                    {
                        errorProvider.SetError(lblDatabaseFiles, sError.Description);
                    }
                    script.Errors.Add(sError);
                }
                else
                {
                    // Logical names are compared after trimming and empty names are skipped, so
                    // "Data1 " and "Data1" clash but two blank names do not. The first clash adds
                    // one error and ends the search.
                    if (isFilesNameRepeat == false)
                    {
                        foreach (FileProperties fp2 in SqlObject.PropertiesTarget.Files)
                        {
                            if (!ReferenceEquals(fp, fp2) && fp.LogicalName.Trim() == fp2.LogicalName.Trim() && fp.LogicalName.Trim() != string.Empty)
                            {
                                ScriptError sError = new ScriptError(
                                    Global.GetString(typeof(DatabaseEditForm), "Duplicate Logical Names"),
                                    Global.GetString(typeof(DatabaseEditForm), "You must specify different logical names"),
                                    doePage, lblDatabaseFiles, null);
                                isFilesNameRepeat = true;
                                if (errorProvider != null)
                                {
                                    errorProvider.SetError(lblDatabaseFiles, sError.Description);
                                }
                                script.Errors.Add(sError);
                                break;
                            }
                        }
                    }
                    // For filestream files only, a matching trimmed path on another filestream
                    // file is reported once.
                    if (isFilestreamPathRepeat == false && fp.Type == EnumDatabaseFileType.Filestream)
                    {
                        foreach (FileProperties fp2 in SqlObject.PropertiesTarget.Files)
                        {
                            if (fp2.Type == EnumDatabaseFileType.Filestream && !ReferenceEquals(fp, fp2) && fp.Path.Trim() == fp2.Path.Trim() && fp.Path.Trim() != string.Empty)
                            {
                                ScriptError sError = new ScriptError(
                                    Global.GetString(typeof(DatabaseEditForm), "Duplicate Paths"),
                                    Global.GetString(typeof(DatabaseEditForm), "You must specify different paths"),
                                    doePage, lblDatabaseFiles, null);
                                isFilestreamPathRepeat = true;
                                if (errorProvider != null)
                                {
                                    errorProvider.SetError(lblDatabaseFiles, sError.Description);
                                }
                                script.Errors.Add(sError);
                                break;
                            }
                        }
                        // Two filestream files in the same filegroup object give an error on the
                        // grid itself, not on the label. It does not set the error provider and
                        // has no once-only flag, so it can be added once per file in the clash.
                        foreach (FileProperties fp2 in SqlObject.PropertiesTarget.Files)
                        {
                            if (fp2.Type == EnumDatabaseFileType.Filestream && !ReferenceEquals(fp, fp2) &&
                                ReferenceEquals(fp.Filegroup, fp2.Filegroup))
                            {
                                ScriptError sError = new ScriptError(
                                    Global.GetString(typeof(DatabaseEditForm), "Duplicate Filegroup"),
                                    Global.GetString(typeof(DatabaseEditForm), "You must specify different filegroup"),
                                    doePage, gridFiles, null);
                                script.Errors.Add(sError);
                                break;
                            }
                           
                        }
                    }
                }
            }

            // Returns true only when script.Errors is empty, which also counts errors that were
            // already in it before this call.
            return (script.Errors.Count == 0);
        }
        #endregion

        #region Events
        /// <summary>
        /// Updates file group list.
        /// </summary>
        internal void RefreshFileGroups()
        {
            // Lets the owning form rebuild the filegroup list for the focused file after
            // filegroups are changed elsewhere.
            refreshFilegroupsCombo();
        }
        #endregion
    }
}
