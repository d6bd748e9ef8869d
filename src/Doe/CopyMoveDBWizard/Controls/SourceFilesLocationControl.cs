/*
 * Shows a grid of database files with one row per database name and local file path, where only
 * the shared path column can be edited. Call init before showing the control. It rebuilds
 * m_locations from the database collection, hides the shared path column when source and target
 * servers share a computer name, and binds the grid to the list. The shared path cell's button
 * opens a folder browser that starts at the given computer. The chosen folder is written into the
 * focused cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;

using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.Util;
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    internal sealed class SourceFilesLocationControl : BaseControl
    {
        // Shell folder of the network neighbourhood; Environment.SpecialFolder has no named member for it.
        private const Environment.SpecialFolder NetworkNeighborhoodFolder = (Environment.SpecialFolder)18;

        /// <summary>
        /// Computer name from init; the folder browser starts at the UNC path built from it.
        /// </summary>
        private string computerName;
        private System.ComponentModel.IContainer components;
        private BaseRepositoryItemButtonEdit m_edtSharedPath;
        private DevExpress.XtraGrid.GridControl m_grid;
        private DevExpress.XtraGrid.Columns.GridColumn m_colDatabase;
        private DevExpress.XtraGrid.Columns.GridColumn m_colLocalPath;
        private DevExpress.XtraGrid.Columns.GridColumn m_colSharedPath;
        internal DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        /// <summary>
        /// The grid's data source, rebuilt by each init call.
        /// </summary>
        internal List<FileLocation> m_locations = new List<FileLocation>();

        public SourceFilesLocationControl()
        {
            InitializeComponent();
        }

        public void init(Server sourceServer, Server targetServer, DatabaseCollection databaseFiles, string nameComputer)
        {
            this.m_gridView.BeginInit();
            // An index of -1 hides the shared path column. Otherwise it is shown third, after the
            // database and local path columns.
            m_colSharedPath.VisibleIndex = sourceServer.ComputerName == targetServer.ComputerName ? -1 : 2;
            this.m_gridView.EndInit();
            computerName = nameComputer;

            m_locations.Clear();

            bool bFind;
            foreach (DatabaseWrapper dbWrapper in databaseFiles)
            {                
                foreach (DatabaseFileWrapper dbFileWrapper in dbWrapper.DatabaseFiles)
                {
                    // The scan compares names and paths case-insensitively. For example,
                    // C:\Data\A.mdf and c:\data\a.mdf under the same database give one row, which
                    // keeps the first file's shared path.
                    bFind = false;
                    foreach (FileLocation location in m_locations)
                    {
                        if (location.DatabaseName.ToLower().Equals(dbWrapper.DatabaseName.ToLower())
                            && location.LocalPath.ToLower().Equals(dbFileWrapper.SourceFilePath.ToLower()))
                        {
                            bFind = true;
                            break;
                        }
                    }

                    if (!bFind)
                    {
                        FileLocation location = new FileLocation(dbWrapper.DatabaseName, dbFileWrapper.SourceFilePath);
                        location.SharedPath = dbFileWrapper.SharedFilePath;
                        m_locations.Add(location);
                    }
                }
            }

            // Binding the list itself means edits in the shared path column go to these
            // FileLocation objects.
            m_grid.DataSource = m_locations;
            m_grid.RefreshDataSource();
        }

        private void m_edtSharedPath_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            FolderBrowserDialog dlg = null;
            try
            {
                dlg = new FolderBrowserDialog();
                dlg.Description = Global.GetString(typeof(SourceFilesLocationControl), "Select the shared folder for database files.");
                dlg.ShowNewFolderButton = false;
				Type t = dlg.GetType();
				// Sets the dialog's non-public rootFolder field through reflection, so the browse
				// tree is rooted at the network neighbourhood.
				System.Reflection.FieldInfo fi = t.GetField("rootFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				fi.SetValue(dlg, NetworkNeighborhoodFolder);
                // Preselects \\computerName, so browsing begins at that machine's shares.
                dlg.SelectedPath = "\\\\" + computerName;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Writes into the focused cell, which is the shared path cell whose button
                    // raised this event.
                    m_gridView.SetFocusedValue(dlg.SelectedPath);
                }
            }
            finally
            {
                if (dlg != null)
                {
                    dlg.Dispose();
                }
            }
        }

        public void SetFocusToGrid()
        {
            this.m_grid.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceFilesLocationControl));
            this.m_grid = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_colDatabase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_colLocalPath = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_colSharedPath = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_edtSharedPath = new BaseRepositoryItemButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_edtSharedPath)).BeginInit();
            this.SuspendLayout();
            // 
            // m_grid
            // 
            resources.ApplyResources(this.m_grid, "m_grid");
            this.m_grid.EmbeddedNavigator.Name = "";
            this.helpTopicProvider.SetHelpFile(this.m_grid, "");
            this.helpTopicProvider.SetHelpTopic(this.m_grid, "");
            this.m_grid.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.m_grid.LookAndFeel.UseDefaultLookAndFeel = false;
            this.m_grid.MainView = this.m_gridView;
            this.m_grid.Name = "m_grid";
            this.m_grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_edtSharedPath});
            this.m_grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_colDatabase,
            this.m_colLocalPath,
            this.m_colSharedPath});
            this.m_gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.m_gridView.GridControl = this.m_grid;
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_gridView.OptionsCustomization.AllowFilter = false;
            this.m_gridView.OptionsCustomization.AllowGroup = false;
            this.m_gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.m_gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.m_gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.m_gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.OptionsView.ShowIndicator = false;
            this.m_gridView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            // 
            // m_colDatabase
            // 
            resources.ApplyResources(this.m_colDatabase, "m_colDatabase");
            this.m_colDatabase.FieldName = "DatabaseName";
            this.m_colDatabase.Name = "m_colDatabase";
            this.m_colDatabase.OptionsColumn.AllowEdit = false;
            this.m_colDatabase.OptionsColumn.AllowFocus = false;
            this.m_colDatabase.OptionsColumn.FixedWidth = true;
            this.m_colDatabase.OptionsColumn.ReadOnly = true;
            this.m_colDatabase.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // m_colLocalPath
            // 
            resources.ApplyResources(this.m_colLocalPath, "m_colLocalPath");
            this.m_colLocalPath.FieldName = "LocalPath";
            this.m_colLocalPath.Name = "m_colLocalPath";
            this.m_colLocalPath.OptionsColumn.AllowEdit = false;
            this.m_colLocalPath.OptionsColumn.AllowFocus = false;
            this.m_colLocalPath.OptionsColumn.ReadOnly = true;
            this.m_colLocalPath.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // m_colSharedPath
            // 
            resources.ApplyResources(this.m_colSharedPath, "m_colSharedPath");
            this.m_colSharedPath.ColumnEdit = this.m_edtSharedPath;
            this.m_colSharedPath.FieldName = "SharedPath";
            this.m_colSharedPath.Name = "m_colSharedPath";
            this.m_colSharedPath.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // m_edtSharedPath
            // 
            resources.ApplyResources(this.m_edtSharedPath, "m_edtSharedPath");
            this.m_edtSharedPath.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.m_edtSharedPath.Name = "m_edtSharedPath";
            this.m_edtSharedPath.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.m_edtSharedPath_ButtonClick);
            // 
            // SourceFilesLocationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_grid);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SourceFilesLocationControl";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_edtSharedPath)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
