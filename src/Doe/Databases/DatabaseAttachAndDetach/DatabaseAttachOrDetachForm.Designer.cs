namespace Quest.Toad.SqlServer.Doe.Databases.DatabaseAttachAndDetach
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using QuestGlobal = Quest.Toad.Util.Global;
    using Quest.Toad.Controls;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Gui.Confirmations;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Attach Databases
    /// </summary>
    public sealed class DatabaseAttachOrDetachForm : SqlServerDoeForm
    {
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseAttachOrDetachForm));
            this.Attach = new Quest.Toad.Doe.Base.DoePageControl();
            this.pnlChildFiles = new DevExpress.XtraEditors.PanelControl();
            this.lblDetails = new System.Windows.Forms.Label();
            this.gridChildFiles = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.baseSplitterControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.pnlPrimFile = new DevExpress.XtraEditors.PanelControl();
            this.lblDatabases = new System.Windows.Forms.Label();
            this.btnRemPrFile = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddPrFile = new DevExpress.XtraEditors.SimpleButton();
            this.gridPrimaryFile = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.Detach = new Quest.Toad.Doe.Base.DoePageControl();
            this.baseGridControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.Attach.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlChildFiles)).BeginInit();
            this.pnlChildFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridChildFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPrimFile)).BeginInit();
            this.pnlPrimFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPrimaryFile)).BeginInit();
            this.Detach.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.baseGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // Attach
            // 
            this.Attach.Controls.Add(this.pnlChildFiles);
            this.Attach.Controls.Add(this.baseSplitterControl1);
            this.Attach.Controls.Add(this.pnlPrimFile);
            this.Attach.Description = null;
            this.helpTopicProvider.SetHelpFile(this.Attach, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.Attach, @"Databases\Attach_Databases.htm");
            this.Attach.ImageIndex = 44;
            resources.ApplyResources(this.Attach, "Attach");
            this.Attach.Name = "Attach";
            this.Attach.ShowLabel = false;
            this.Attach.ShowPage = true;
            // 
            // pnlChildFiles
            // 
            this.pnlChildFiles.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlChildFiles.Controls.Add(this.lblDetails);
            this.pnlChildFiles.Controls.Add(this.gridChildFiles);
            resources.ApplyResources(this.pnlChildFiles, "pnlChildFiles");
            this.helpTopicProvider.SetHelpFile(this.pnlChildFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlChildFiles, "");
            this.pnlChildFiles.MinimumSize = new System.Drawing.Size(266, 99);
            this.pnlChildFiles.Name = "pnlChildFiles";
            // 
            // lblDetails
            // 
            resources.ApplyResources(this.lblDetails, "lblDetails");
            this.globalImageListManager.SetGlobalImages(this.lblDetails, null);
            this.helpTopicProvider.SetHelpFile(this.lblDetails, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDetails, "");
            this.lblDetails.Name = "lblDetails";
            // 
            // gridChildFiles
            // 
            this.gridChildFiles.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
            this.gridChildFiles.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            this.gridChildFiles.AllowSendToVisualization = true;
            this.gridChildFiles.AllowTransformAndCleanse = true;
            resources.ApplyResources(this.gridChildFiles, "gridChildFiles");
            this.gridChildFiles.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridChildFiles.ConfirmationRowDeletion = false;
            this.gridChildFiles.Connection = null;
            this.gridChildFiles.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.gridChildFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.gridChildFiles, "");
            this.gridChildFiles.Name = "gridChildFiles";
            this.gridChildFiles.ResetPropertyEditableOnThis = null;
            this.gridChildFiles.ShowContextMenu = false;
            this.gridChildFiles.ShowNavigatorPanelEditButtons = true;
            this.gridChildFiles.UseEmbeddedNavigator = false;
            // 
            // baseSplitterControl1
            // 
            this.baseSplitterControl1.AnimationDelay = 20;
            this.baseSplitterControl1.AnimationStep = 20;
            this.baseSplitterControl1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterControl1.CollapseEnabled = true;
            this.baseSplitterControl1.Control1 = this.pnlPrimFile;
            this.baseSplitterControl1.Control2 = this.pnlChildFiles;
            this.baseSplitterControl1.ControlHost = this.Attach;
            this.baseSplitterControl1.ControlToHide = null;
            this.baseSplitterControl1.Cursor = System.Windows.Forms.Cursors.HSplit;
            resources.ApplyResources(this.baseSplitterControl1, "baseSplitterControl1");
            this.baseSplitterControl1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterControl1, "");
            this.baseSplitterControl1.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterControl1.Name = "baseSplitterControl1";
            this.baseSplitterControl1.TabStop = false;
            this.baseSplitterControl1.UseAnimations = false;
            this.baseSplitterControl1.VisualStyle = NJFLib.Controls.VisualStyles.VsStyle;
            // 
            // pnlPrimFile
            // 
            this.pnlPrimFile.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlPrimFile.Controls.Add(this.lblDatabases);
            this.pnlPrimFile.Controls.Add(this.btnRemPrFile);
            this.pnlPrimFile.Controls.Add(this.btnAddPrFile);
            this.pnlPrimFile.Controls.Add(this.gridPrimaryFile);
            resources.ApplyResources(this.pnlPrimFile, "pnlPrimFile");
            this.helpTopicProvider.SetHelpFile(this.pnlPrimFile, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlPrimFile, "");
            this.pnlPrimFile.MinimumSize = new System.Drawing.Size(166, 99);
            this.pnlPrimFile.Name = "pnlPrimFile";
            // 
            // lblDatabases
            // 
            resources.ApplyResources(this.lblDatabases, "lblDatabases");
            this.globalImageListManager.SetGlobalImages(this.lblDatabases, null);
            this.helpTopicProvider.SetHelpFile(this.lblDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDatabases, "");
            this.lblDatabases.Name = "lblDatabases";
            // 
            // btnRemPrFile
            // 
            resources.ApplyResources(this.btnRemPrFile, "btnRemPrFile");
            this.globalImageListManager.SetGlobalImages(this.btnRemPrFile, null);
            this.helpTopicProvider.SetHelpFile(this.btnRemPrFile, "");
            this.helpTopicProvider.SetHelpTopic(this.btnRemPrFile, "");
            this.btnRemPrFile.Name = "btnRemPrFile";
            this.btnRemPrFile.TabStop = false;
            this.btnRemPrFile.Click += new System.EventHandler(this.btnRemPrFile_Click);
            // 
            // btnAddPrFile
            // 
            resources.ApplyResources(this.btnAddPrFile, "btnAddPrFile");
            this.globalImageListManager.SetGlobalImages(this.btnAddPrFile, null);
            this.helpTopicProvider.SetHelpFile(this.btnAddPrFile, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAddPrFile, "");
            this.btnAddPrFile.Name = "btnAddPrFile";
            this.btnAddPrFile.TabStop = false;
            this.btnAddPrFile.Click += new System.EventHandler(this.btnAddPrFile_Click);
            // 
            // gridPrimaryFile
            // 
            this.gridPrimaryFile.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
            this.gridPrimaryFile.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            this.gridPrimaryFile.AllowSendToVisualization = true;
            this.gridPrimaryFile.AllowTransformAndCleanse = true;
            resources.ApplyResources(this.gridPrimaryFile, "gridPrimaryFile");
            this.gridPrimaryFile.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridPrimaryFile.ConfirmationRowDeletion = false;
            this.gridPrimaryFile.Connection = null;
            this.gridPrimaryFile.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.gridPrimaryFile, "");
            this.helpTopicProvider.SetHelpTopic(this.gridPrimaryFile, "");
            this.gridPrimaryFile.Name = "gridPrimaryFile";
            this.gridPrimaryFile.ResetPropertyEditableOnThis = null;
            this.gridPrimaryFile.ShowContextMenu = false;
            this.gridPrimaryFile.ShowNavigatorPanelEditButtons = true;
            this.gridPrimaryFile.UseEmbeddedNavigator = false;
            // 
            // Detach
            // 
            this.Detach.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.Detach.Controls.Add(this.baseGridControl1);
            this.Detach.Description = null;
            this.helpTopicProvider.SetHelpFile(this.Detach, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.Detach, @"Databases\Detach_Databases.htm");
            this.Detach.ImageIndex = 44;
            resources.ApplyResources(this.Detach, "Detach");
            this.Detach.Name = "Detach";
            this.Detach.ShowLabel = false;
            this.Detach.ShowPage = true;
            // 
            // baseGridControl1
            // 
            this.baseGridControl1.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
            this.baseGridControl1.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            this.baseGridControl1.AllowSendToVisualization = true;
            this.baseGridControl1.AllowTransformAndCleanse = true;
            this.baseGridControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.baseGridControl1.ConfirmationRowDeletion = false;
            this.baseGridControl1.Connection = null;
            resources.ApplyResources(this.baseGridControl1, "baseGridControl1");
            this.baseGridControl1.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.baseGridControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.baseGridControl1, "");
            this.baseGridControl1.Name = "baseGridControl1";
            this.baseGridControl1.ResetPropertyEditableOnThis = null;
            this.baseGridControl1.ShowContextMenu = false;
            this.baseGridControl1.ShowNavigatorPanelEditButtons = true;
            this.baseGridControl1.UseEmbeddedNavigator = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Detach);
            this.Controls.Add(this.Attach);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "DatabaseAttachOrDetachForm";
            this.Opacity = 1D;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.Attach,
            this.Detach});
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.Attach, 0);
            this.Controls.SetChildIndex(this.Detach, 0);
            this.Attach.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlChildFiles)).EndInit();
            this.pnlChildFiles.ResumeLayout(false);
            this.pnlChildFiles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridChildFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPrimFile)).EndInit();
            this.pnlPrimFile.ResumeLayout(false);
            this.pnlPrimFile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPrimaryFile)).EndInit();
            this.Detach.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.baseGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        private global::Quest.Toad.Doe.Base.DoePageControl Attach;
        private global::Quest.Toad.Doe.Base.DoePageControl Detach;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl baseGridControl1;

        private string _text = string.Empty;
        private string _successText = string.Empty;
        private DevExpress.XtraEditors.PanelControl pnlChildFiles;
        private DevExpress.XtraEditors.PanelControl pnlPrimFile;
        private SqlServer.Doe.Base.BaseGridControl gridChildFiles;
        private SqlServer.Doe.Base.BaseGridControl gridPrimaryFile;
        private DevExpress.XtraEditors.SimpleButton btnRemPrFile;
        private DevExpress.XtraEditors.SimpleButton btnAddPrFile;
        private Label lblDetails;
        private Label lblDatabases;

        private System.Collections.Generic.List<DatabaseToAttachProperties> _databasesPropertiesToAttach;
        private System.Collections.Generic.List<DatabaseToDetachProperties> _databasesListToDetach;
        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl baseSplitterControl1;

        private System.EventHandler _textChangedHadler;
        private DevExpress.XtraGrid.Columns.GridColumn _primaryFileColumn;
        private DevExpress.XtraGrid.Columns.GridColumn _fileExistsColumn;
        private DevExpress.XtraGrid.Columns.GridColumn _selectFileColumn;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DatabaseAttachOrDetachForm()
        {
            // Prepare the dialog to be initialized by hiding it.
            Visible = false;
            Opacity = 0;

            InitializeComponent();

            gridPrimaryFile.ColumnAutoWidth = true;
            gridPrimaryFile.AutoBestFit = Quest.Toad.Grid.SettingOverride.Default;

            gridChildFiles.ColumnAutoWidth = true;
            gridChildFiles.AutoBestFit = Quest.Toad.Grid.SettingOverride.Default;
            gridChildFiles.AutoPopulateColumns = false;
            gridChildFiles.ColumnHints = true;

            DevExpress.XtraGrid.Views.Grid.GridView tmpgrid = this.gridChildFiles
                    .GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            tmpgrid.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.GridView_ShowingEditor);
            tmpgrid.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GridView_CustomDrawCell);
            SetupGridView(tmpgrid);

            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, @"Database_Browser/SQL_Script.htm");




            this.gridChildFiles.GridControl.ToolTipController = this.toolTip;
            this.toolTip.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTip_GetActiveObjectInfo);

        }

        private void toolTip_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.Info == null && e.SelectedControl == this.gridChildFiles.GridControl)
            {
                DevExpress.XtraGrid.Views.Grid.GridView g = this.gridChildFiles.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;

                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = g.CalcHitInfo(e.ControlMousePosition);
                if (hitInfo.InRowCell && hitInfo.Column.Name == _fileExistsColumn.Name)
                {
                    DatabaseChildFilesProperties dp = g.GetRow(hitInfo.RowHandle) as DatabaseChildFilesProperties;
                    if (!dp.FileExists && dp.Selected)
                    {
                        string text = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm)
                                , "SQL Server has not found the file. Correct the path manually.");

                        this.toolTip.ShowHint(text, this.gridChildFiles.GridControl.PointToScreen(e.ControlMousePosition));
                        return;
                    }
                }
            }
            this.toolTip.HideHint();

        }
        private void SetupGridView(DevExpress.XtraGrid.Views.Grid.GridView gview)
        {
            gview.Name = "processedView";
            gview.OptionsSelection.MultiSelect = false;
            gview.OptionsSelection.EnableAppearanceFocusedCell = false;
            gview.OptionsSelection.EnableAppearanceFocusedRow = true;

            gview.OptionsBehavior.Editable = true;

        }

        private void GridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {

            if (e.Column.Name == _primaryFileColumn.Name)
            {
                DevExpress.XtraGrid.Views.Grid.GridView g = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                DatabaseChildFilesProperties pfp = g.GetRow(e.RowHandle) as DatabaseChildFilesProperties;
                Rectangle r = e.Bounds;
                Rectangle iconRec = new Rectangle(r.X + GetAdjustment(this._primaryFileColumn), e.Bounds.Y, 16, 16);
                e.DisplayText = "";
                if (pfp.IsPrimaryFile)
                {
                    e.Handled = true;
                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[476], iconRec);
                }
                else if(pfp.FileType != Quest.Toad.SqlServer.Doe.Common.Enums.EnumDatabaseFileType.Log)
                {
                    e.Handled = true;
                    e.Graphics.DrawImage(new System.Drawing.Bitmap(16, 16), iconRec);
                }

            }
            else if (e.Column.Name == _fileExistsColumn.Name)
            {
                DevExpress.XtraGrid.Views.Grid.GridView g = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                DatabaseChildFilesProperties pfp = g.GetRow(e.RowHandle) as DatabaseChildFilesProperties;
                e.Handled = true;
                Rectangle r = e.Bounds;
                Rectangle iconRec = new Rectangle(r.X + GetAdjustment(this._fileExistsColumn), e.Bounds.Y, 16, 16);

                e.DisplayText = "";
                if (pfp.FileExists)
                {
                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[15], iconRec);
                }
                else if (pfp.Selected)
                {
                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[199], iconRec);
                }
            }
            else if (e.Column.Name == _selectFileColumn.Name)
            {
                DevExpress.XtraGrid.Views.Grid.GridView g = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                DatabaseChildFilesProperties df = g.GetRow(e.RowHandle) as DatabaseChildFilesProperties;
                if (df.FileType != Quest.Toad.SqlServer.Doe.Common.Enums.EnumDatabaseFileType.Log)
                    e.Handled = true;
            }
        }

        private int GetAdjustment(DevExpress.XtraGrid.Columns.GridColumn column)
        {
            int w = column.Width;

            DevExpress.XtraGrid.Views.Grid.GridView g = this.gridChildFiles.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            DevExpress.XtraGrid.Columns.GridColumn tc = g.Columns.ColumnByName(column.Name);
            if (tc != null )
                w = tc.Width;

            if (w % 2 != 0)
                w++;
            w = (w / 2) - 9;
            return w;
        }

        private void GridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView g = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            DatabaseChildFilesProperties dp = g.GetRow(g.FocusedRowHandle) as DatabaseChildFilesProperties;
            bool ro = false;
            if (dp != null )
            {
                if (dp.FileType != Quest.Toad.SqlServer.Doe.Common.Enums.EnumDatabaseFileType.Log
                        && (g.FocusedColumn.Name == _selectFileColumn.Name || g.FocusedColumn.Name == _primaryFileColumn.Name))
                {
                    ro = true;
                }
                else if (dp.IsPrimaryFile)
                {
                    ro = true;
                }
                e.Cancel = ro;

            }
        }

        private void btnAddPrFile_Click(object sender, EventArgs e)
        {
            Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog openDataBaseBrowseQueryDialog = null;
            try
            {
                DatabaseToAttachProperties databaseToAttachProperties = new DatabaseToAttachProperties(Trl);
                openDataBaseBrowseQueryDialog = new Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, Trl, Connection, true, false, true, true, true,false);
                openDataBaseBrowseQueryDialog.SelectedPath = Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl.GetPath(Trl);
                if (openDataBaseBrowseQueryDialog.ShowDialog() == DialogResult.OK
                    && !string.IsNullOrEmpty(openDataBaseBrowseQueryDialog.SelectedPath))
                {

                    string[] paths = openDataBaseBrowseQueryDialog.SelectedPath.Split(';');
                    if(paths.Length  > 0 )
                    {
                        Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl.SavePath(Trl, paths[0].Substring(0, paths[0].LastIndexOf('\\')));
                    }
                    databaseToAttachProperties = FindPrimaryFile(paths);
                    if (databaseToAttachProperties != null)
                    {
                        _databasesPropertiesToAttach.Add(databaseToAttachProperties);
                        SetUpPropertiesPrimaryFile();
                    }
                }
            }               
            finally
            {
                if (openDataBaseBrowseQueryDialog != null)
                {
                    openDataBaseBrowseQueryDialog.Dispose();
                }
            }
        }

        private DatabaseToAttachProperties FindPrimaryFile(string[] mdfCandidates)
        {
            bool foundMdf = false;
            bool inUse = false;


            DatabaseToAttachProperties databaseToAttachProperties = null;
            DatabaseToAttachProperties testPrimDatabaseToAttachProperties = new DatabaseToAttachProperties(Trl);

            foreach (string mdfPath in mdfCandidates)
            {
                try
                {
                    testPrimDatabaseToAttachProperties.FileLocation = mdfPath;
                    testPrimDatabaseToAttachProperties.LoadDataAttathProperties();
                    databaseToAttachProperties = testPrimDatabaseToAttachProperties;
                    foundMdf = true;
                    break;
                }
                catch
                {
                    inUse = true;
                    continue;
                }
            }

            if (!foundMdf)
            {
                if (inUse)
                {
                    ConfirmationForm.Show("Can't recognize MDF file or file in use", string.Format("{0} can't recognize a valid MDF file or file may be in use. Try to select a different files and make sure the files are detached", Quest.Toad.Util.Global.ApplicationTitle));
                }
                else
                {
                    ConfirmationForm.Show("Can't recognize MDF file", string.Format("{0} can't recognize a valid MDF file. Try to select different files", Quest.Toad.Util.Global.ApplicationTitle));
                }
            }
            else
            {
                EnabledRemPrFile();
            }
            return(databaseToAttachProperties);
        }

        private void btnRemPrFile_Click(object sender, EventArgs e)
        {
            DatabaseToAttachProperties databaseToAttachProperties = gridPrimaryFile.GridView.GetRow(gridPrimaryFile.GridView.FocusedRowHandle) as DatabaseToAttachProperties;
            _databasesPropertiesToAttach.Remove(databaseToAttachProperties);
            {
                if (_databasesPropertiesToAttach != null)
                {
                    if (_databasesPropertiesToAttach.Count != 0)
                    {
                        SetUpPropertiesPrimaryFile();
                    }
                    else if (gridPrimaryFile != null)
                    {
                        gridPrimaryFile.DataSource = null;
                        RefreshGridChild();
                    }
                }
            }
            EnabledRemPrFile();
        }

        private void gridPropertiesPrimaryFile_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            RefreshGridChild();
        }


        private void file_path_childFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {

            Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog openDataBaseBrowseQueryDialog = null;
            try
            {
                openDataBaseBrowseQueryDialog = new Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, Trl, Connection, true, false, false, false, false,false);
                DatabaseChildFilesProperties databaseChildFilesProperties = gridChildFiles.GridView.GetRow(gridChildFiles.GridView.FocusedRowHandle) as DatabaseChildFilesProperties;
                openDataBaseBrowseQueryDialog.SelectedPath = databaseChildFilesProperties.FilePath;

                if (openDataBaseBrowseQueryDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(openDataBaseBrowseQueryDialog.SelectedPath))
                {
                    databaseChildFilesProperties.SetPath(openDataBaseBrowseQueryDialog.SelectedPath);
                    GridView gvChildFiles = gridChildFiles.GridControl.MainView as GridView;
                    gvChildFiles.RefreshRow(gridChildFiles.GridView.FocusedRowHandle);
                }

            }
            finally
            {
                if (openDataBaseBrowseQueryDialog != null)
                {
                    openDataBaseBrowseQueryDialog.Dispose();
                } 


            }
        }

        private void file_location_PrimaryFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {

            Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog openDataBaseBrowseQueryDialog = null;
            try
            {
                openDataBaseBrowseQueryDialog = new Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, Trl, Connection, true, false, true, true, true,false);
                DatabaseToAttachProperties d = gridPrimaryFile.GridView.GetRow(gridPrimaryFile.GridView.FocusedRowHandle) as DatabaseToAttachProperties;
                openDataBaseBrowseQueryDialog.SelectedPath = d.FileLocation;

                if (openDataBaseBrowseQueryDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(openDataBaseBrowseQueryDialog.SelectedPath))
                {
                    string[] paths = openDataBaseBrowseQueryDialog.SelectedPath.Split(';');
                    DatabaseToAttachProperties dp = FindPrimaryFile(paths);
                    if (dp != null)
                    {
                        int index = _databasesPropertiesToAttach.IndexOf(d);
                        if (index >= 0)
                        {
                            _databasesPropertiesToAttach[index] = dp;
                        }
                        d = dp;
                        GridView gvPrimaryFile = gridPrimaryFile.GridControl.MainView as GridView;
                        gvPrimaryFile.RefreshRow(gridPrimaryFile.GridView.FocusedRowHandle);
                        RefreshGridChild();
                    }
                }

            }
            finally
            {
                if (openDataBaseBrowseQueryDialog != null)
                {
                    openDataBaseBrowseQueryDialog.Dispose();
                }


            }
        }




        protected override Type TrlType
        {
            get { return typeof(Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl); }
        }




        public override ScriptInfo GetScript()
        {
            ScriptInfo returnScriptInfo = new ScriptInfo();

            if (ActionType == EnumActionType.Create)
            {
                if (!CheckForErrors(returnScriptInfo))
                {
                    return returnScriptInfo;
                }
            }

            ObjectActivity objectActivity = ObjectActivity.Alter;
            if (ActionType == EnumActionType.Create)
            {
                objectActivity = ObjectActivity.Create;
            }
            if (ActionType == EnumActionType.Alter)
            {
                objectActivity = ObjectActivity.Alter;
            }
            NotificationInfo notificationInfo = new NotificationInfo(objectActivity, Trl);
            if (ActionType == EnumActionType.Create)
            {
                notificationInfo.Append(DatabaseToAttachProperties.GetScript(_databasesPropertiesToAttach));
            }
            else
            {
                notificationInfo.Append(DatabaseToDetachProperties.GetScript(_databasesListToDetach));
            }
            returnScriptInfo.NotificationInfo.Add(notificationInfo);

            return returnScriptInfo;
        }

        /// <summary>
        /// Override to provide additional initialization
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Setup 'database' name.
            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Database);


            AutoCommit = true;


            if (ActionType == EnumActionType.Create)
            {
                 _text = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Attach Database - {0}", Connection.Name);
                 _successText = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Database has been successfully attached");
                Attach.ShowPage = true;
                Detach.ShowPage = false;

                _databasesPropertiesToAttach = new System.Collections.Generic.List<DatabaseToAttachProperties>();
 

            }
            else
            {
                 _text = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Detach Database - {0}", Connection.Name);
                 _successText = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Database has been successfully detached");
                Detach.ShowPage = true;
                Attach.ShowPage = false;


                _databasesListToDetach = new System.Collections.Generic.List<DatabaseToDetachProperties>(Trls.Count);
               
                for(int i =0 ; i < Trls.Count; i++)
                {
                    _databasesListToDetach.Add(DatabaseToDetachProperties.CreateDatabaseToDetachProperties
                        ((Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl)Trls[i]));
                }

                SetUpPropertiesDatabaseToDetachGrid();
            }
            

            _textChangedHadler = new EventHandler(DatabaseAttachOrDetachForm_TextChanged);
            this.TextChanged += _textChangedHadler;
            Text = _text;
            this.Visible = true;
            this.Refresh();
            this.Opacity = 100;

        }
        void  DatabaseAttachOrDetachForm_TextChanged(object sender, EventArgs e)
	    {
            this.TextChanged -= _textChangedHadler;
            Text = _text;
            this.TextChanged += _textChangedHadler;
	    }

        protected override void NotifySuccess()
        {
            NotifySuccess(this._successText);
        }


        private void RefreshGridChild()
        {
            if (_databasesPropertiesToAttach != null)
            {
                if (_databasesPropertiesToAttach.Count != 0)
                {
                    SetUpPropertiesChildFilesGrid(gridPrimaryFile.GridView.FocusedRowHandle);
                }
                else if (gridChildFiles != null)
                {
                    gridChildFiles.DataSource = null;
                }
            }

        }
        private void SetUpPropertiesPrimaryFile()
        {
            GridView gvPrimaryFile = gridPrimaryFile.GridControl.MainView as GridView;
            if(gvPrimaryFile != null )
            {
                gvPrimaryFile.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridPropertiesPrimaryFile_FocusedRowChanged);
            }
            gridPrimaryFile.Editable = true;

            using (GridView primaryFGridView = new GridView())
            {

                primaryFGridView.Columns.AddRange(new GridColumn[] {
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn()});

                GridColumn gc = primaryFGridView.Columns[0];
                gc.FieldName = "FileLocation";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "MDF File Location");
                gc.VisibleIndex = 0;
                SetColumnOptions(gc, true);

                gc = primaryFGridView.Columns[1];
                gc.FieldName = "NameDataBase";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Database Name");
                gc.VisibleIndex = 1;
                SetColumnOptions(gc, true);

                gc = primaryFGridView.Columns[2];
                gc.FieldName = "AttachAs";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Attach As");
                gc.VisibleIndex = 2;
                SetColumnOptions(gc, false);


                gc = primaryFGridView.Columns[3];
                gc.FieldName = "OwnerOrSchema";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Owner");

                DevExpress.XtraEditors.Repository.RepositoryItemComboBox ownerEd = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                foreach (string ownerItem in DatabaseToAttachProperties.UsersList(Trl))
                {
                    ownerEd.Items.Add(ownerItem);
                }
                gc.ColumnEdit = ownerEd;
                gc.VisibleIndex = 3;
                SetColumnOptions(gc, false);

                gridPrimaryFile.DataSource = _databasesPropertiesToAttach;
                if (gvPrimaryFile != null)
                {
                    gvPrimaryFile.SynchronizeData(primaryFGridView);
                }
            }

            gvPrimaryFile.OptionsSelection.MultiSelect = false;
            gvPrimaryFile.OptionsSelection.EnableAppearanceFocusedCell = false;
            gvPrimaryFile.OptionsSelection.EnableAppearanceFocusedRow = true;

            gvPrimaryFile.OptionsBehavior.Editable = true;
            RefreshGridChild();
        }

        private void SetUpPropertiesDatabaseToDetachGrid()
        {
            GridView gvDatabasesToDetach = baseGridControl1.GridControl.MainView as GridView;
            baseGridControl1.Editable = true;

            using (GridView databasesToDetachGridView = new GridView())
            {

                databasesToDetachGridView.Columns.AddRange(new GridColumn[] {
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn(),
		            new GridColumn(),
                    new GridColumn()
                    });

                GridColumn gc = databasesToDetachGridView.Columns[0];
                gc.FieldName = "NameDataBase";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Database Name");
                gc.VisibleIndex = 0;
                SetColumnOptions(gc, true);

                gc = databasesToDetachGridView.Columns[1];
                gc.FieldName = "DropConnections";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Drop Connections");
                DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit dropConnectionsEditor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                dropConnectionsEditor.ValueChecked = true;
                dropConnectionsEditor.ValueUnchecked = false;
                gc.ColumnEdit = dropConnectionsEditor;
                gc.VisibleIndex = 1;
                SetColumnOptions(gc, false);

                gc = databasesToDetachGridView.Columns[2];
                gc.FieldName = "UpdateStatistics";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Update Statistics");
                DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit updateStatisticsEditor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                updateStatisticsEditor.ValueChecked = true;
                updateStatisticsEditor.ValueUnchecked = false;
                gc.ColumnEdit = updateStatisticsEditor;
                gc.VisibleIndex = 2;
                SetColumnOptions(gc, false);


                gc = databasesToDetachGridView.Columns[3];
                gc.FieldName = "KeepFullTextCatalogs";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Keep Full Text Catalogs");
                 DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit keepFTCatalogsEditor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                 keepFTCatalogsEditor.ValueChecked = true;
                 keepFTCatalogsEditor.ValueUnchecked = false;
                 gc.ColumnEdit = keepFTCatalogsEditor;

                if (Connection.Version.Major >= 9)
                {
                    gc.VisibleIndex = 3;
                }
                else
                {
                    gc.VisibleIndex = -1;
                }
                
                SetColumnOptions(gc, false);

                gc = databasesToDetachGridView.Columns[4];
                gc.FieldName = "Status";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Status");
                gc.VisibleIndex = 4;
                SetColumnOptions(gc, true);


		        
                gc = databasesToDetachGridView.Columns[5];
                gc.FieldName = "Message";
                gc.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Message");
                gc.VisibleIndex = 5;
                SetColumnOptions(gc, true);

                baseGridControl1.DataSource = _databasesListToDetach;
                gvDatabasesToDetach.SynchronizeData(databasesToDetachGridView);
            }

            gvDatabasesToDetach.OptionsSelection.MultiSelect = false;
            gvDatabasesToDetach.OptionsSelection.EnableAppearanceFocusedCell = false;
            gvDatabasesToDetach.OptionsSelection.EnableAppearanceFocusedRow = true;

            gvDatabasesToDetach.OptionsBehavior.Editable = true;
        }
        private void SetUpPropertiesChildFilesGrid(int countRow)
        {
            if (countRow < 0)
            {
                return;
            }

            GridView gvChildFiles = gridChildFiles.GridControl.MainView as GridView;
            gridChildFiles.Editable = true;


            using (GridView childFilesGridView = new GridView())
            {

                childFilesGridView.Columns.AddRange(new GridColumn[] {
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn(),
                    new GridColumn(),
		            new GridColumn(),
                    new GridColumn()
                    });

                SetupGridView(childFilesGridView);




                _primaryFileColumn = childFilesGridView.Columns[0];
                _primaryFileColumn.Name = "MDF";
                _primaryFileColumn.FieldName = "Selected";
                _primaryFileColumn.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), " ");
                _primaryFileColumn.ToolTip = 
                        QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm),
                                        "Indicates if file is primary filegroup MDF file"
                                    + Environment.NewLine
                                    + "Note: log files are optional, SQL Server will rebuild log files if one or more transaction log files are missing");
                _primaryFileColumn.VisibleIndex = 0;
                SetColumnOptions(_primaryFileColumn, false);
                _primaryFileColumn.OptionsColumn.FixedWidth = true;
                _primaryFileColumn.Width = 30;
               
                GridColumn gc2 = childFilesGridView.Columns[1];
                gc2.Name = "OriginalFileName";
                gc2.FieldName = "OriginalFileName";
                gc2.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Original File Name");
                gc2.VisibleIndex = 1;
                SetColumnOptions(gc2, true);
                gc2.OptionsColumn.FixedWidth = true;
                gc2.Width = 200;

                gc2 = childFilesGridView.Columns[2];
                gc2.Name = "FileType";
                gc2.FieldName = "FileType";
                gc2.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "File Type");
                gc2.VisibleIndex = 2;
                SetColumnOptions(gc2, true);
                gc2.OptionsColumn.FixedWidth = true;
                gc2.Width = 42;

                //Column is created to hold the data but it is turned off its for logs.
                _selectFileColumn = childFilesGridView.Columns[3];
                _selectFileColumn.Name = "Selected";
                _selectFileColumn.FieldName = "Selected";
                _selectFileColumn.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Ready");
                _selectFileColumn.ToolTip = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm)
                                        , "Indicates if SQL Server has found the file. "
                                        + Environment.NewLine
                                        + "Note: log files are optional, SQL Server will rebuild log files if one or more transaction log files are missing");
                _selectFileColumn.VisibleIndex = 3;
                SetColumnOptions(_selectFileColumn, false);
                _selectFileColumn.Visible = false;
                _selectFileColumn.OptionsColumn.FixedWidth = true;
                _selectFileColumn.Width = 42;

                _fileExistsColumn = childFilesGridView.Columns[4];
                _fileExistsColumn.Name = "Exists";
                _fileExistsColumn.FieldName = "FileExists";
                _fileExistsColumn.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Ready");
                _fileExistsColumn.ToolTip = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Indicates if SQL Server has found the file");
                _fileExistsColumn.VisibleIndex = 4;
                SetColumnOptions(_fileExistsColumn, true);
                _fileExistsColumn.OptionsColumn.FixedWidth = true;
                _fileExistsColumn.Width = 42;

                gc2 = childFilesGridView.Columns[5];
                gc2.Name = "FilePath";
                gc2.FieldName = "FilePath";
                gc2.Caption = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "File Path");
                gc2.ToolTip = QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Location of file for the attach");
                DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit buttonEddit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
                buttonEddit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.file_path_childFile_ButtonClick);
                gc2.ColumnEdit = buttonEddit;
                gc2.VisibleIndex = 5;
                SetColumnOptions(gc2, false);
                if (_databasesPropertiesToAttach.Count != 0)
                {
                    gridChildFiles.DataSource = _databasesPropertiesToAttach[countRow].ChildFiles;
                    if (!_databasesPropertiesToAttach[countRow].HasLogs)
                    {
                        _selectFileColumn.Visible = false;
                    }
                }
                else
                {
                    gridChildFiles.DataSource = null;
                }

                if (gvChildFiles != null)
                {
                    gvChildFiles.SynchronizeData(childFilesGridView);
                }


            }

            SetupGridView(gvChildFiles);
        }

        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.FixedWidth = false;

        }
        private void EnabledRemPrFile()
        {
            if (gridPrimaryFile != null 
                    && gridPrimaryFile.GridView.RowCount != 0)
            {
                btnRemPrFile.Enabled = true;
            }
            else
            {
                btnRemPrFile.Enabled = false;
            }
        }


        private bool CheckForErrors(ScriptInfo script)
        {
            if (_databasesPropertiesToAttach.Count == 0)
            {
                ScriptError scriptError = new ScriptError(QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "Database Empty"), QuestGlobal.GetString(typeof(DatabaseAttachOrDetachForm), "There is no database for attach."), Attach, lblDatabases, null);
                script.Errors.Add(scriptError);
            }
            return script.Errors.Count <= 0;
        }
    }
}
