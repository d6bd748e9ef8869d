/*
 * Hosts the restore-database options editor, which shows a RestoreDatabaseOptionsProperties object
 * in a property grid beside a files grid whose Restore As column can be browsed. The designer puts
 * both grids under a splitter. The constructor then takes the splitter apart, so only the property
 * grid remains, filling the panel. Activate supplies the TRL that the browse dialog later
 * receives, and each file grid handler passes the row handle concerned to
 * RestoreDatabaseEditForm.ShowDoUpdateAllPathes.
 */
using System;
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
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;



namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public class RestoreDatabaseOptionsEditControl : BaseControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Set by Activate and passed to the browse dialog in restore_ButtonClick; it is null until
        /// Activate runs.
        /// </summary>
        private ITrl _trl = null;

        private GridView _gridInfoFileRestoreColumns;
        /// <summary>
        /// Template view that holds the three file columns; its layout is copied into the main view
        /// with SynchronizeData, and it is disposed and rebuilt on each call.
        /// </summary>
        private GridView _origGridInfoFileRestoreColumns;
        
        #region "DESIGN CODE"
        
        private PanelControl pnlOptions;
        private BaseGridControl gridInfo;
        private BaseSplitterControl baseSplitterOptions;
        private BasePropertyGrid gridOptions;
        #endregion
        
        public RestoreDatabaseOptionsEditControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            // Control1 and the splitter's parent are read first, because removing the splitter
            // from its parent's Controls clears its Parent.
            Control control1 = baseSplitterOptions.Control1;
            Control splitContainer = baseSplitterOptions.Parent;
            // Control2 is gridInfo, so after these steps the files grid is gone from the panel and
            // gridOptions is docked to fill it.
            splitContainer.Controls.Remove(baseSplitterOptions.Control2);
            baseSplitterOptions.Controls.Clear();
            splitContainer.Controls.Remove(baseSplitterOptions);
            control1.Dock = DockStyle.Fill;
        }

        public void Activate(ITrl trl, RestoreDatabaseOptionsProperties optionsProperties)
        {
            _trl = trl;
            gridOptions.SelectedObject = optionsProperties;
        }
        
        /// <summary>
        /// ActivateGridRestoreFiles
        /// </summary>
        private void ActivateGridRestoreFiles()
        {
            // Builds a fresh template with LogicalFileName and OriginalFileName as read-only
            // columns and RestoreAs as an editable column with a browse button, then copies it
            // into the main view; a repeat call replaces the template instead of adding columns.
            _gridInfoFileRestoreColumns = (GridView)gridInfo.GridControl.MainView;
            _gridInfoFileRestoreColumns.SynchronizeData(_origGridInfoFileRestoreColumns);
            if (_origGridInfoFileRestoreColumns != null) _origGridInfoFileRestoreColumns.Dispose();
            _origGridInfoFileRestoreColumns = new GridView();
            
            _origGridInfoFileRestoreColumns.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn() });

            GridColumn gridColumn = _origGridInfoFileRestoreColumns.Columns[0];
            gridColumn.FieldName = "LogicalFileName";  
            gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseOptionsEditControl), "Logical File Name");            
            gridColumn.VisibleIndex = 0;
            SetColumnOptions(gridColumn, true);

            gridColumn = _origGridInfoFileRestoreColumns.Columns[1];
            gridColumn.FieldName = "OriginalFileName";
            gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseOptionsEditControl), "Original File Name");
            gridColumn.VisibleIndex = 1;
            SetColumnOptions(gridColumn, true);

            gridColumn = _origGridInfoFileRestoreColumns.Columns[2];
            gridColumn.FieldName = "RestoreAs";
            gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseOptionsEditControl), "Restore As");

            var riPositionButtonEdit = new RepositoryItemButtonEdit();
            riPositionButtonEdit.ButtonClick += restore_ButtonClick;
            riPositionButtonEdit.Leave += DBFileGrid_Leave;

            gridColumn.ColumnEdit = riPositionButtonEdit;
            gridColumn.VisibleIndex = 2;
            SetColumnOptions(gridColumn, false);

            _gridInfoFileRestoreColumns.SynchronizeData(_origGridInfoFileRestoreColumns);
            _gridInfoFileRestoreColumns.OptionsSelection.MultiSelect = false;
            _gridInfoFileRestoreColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridInfoFileRestoreColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridInfoFileRestoreColumns.OptionsBehavior.Editable = true;

            // Unsubscribing first keeps exactly one handler attached when this method runs more
            // than once.
            _gridInfoFileRestoreColumns.FocusedRowChanged -= DBFileGrid_FocusedRowChanged;
            _gridInfoFileRestoreColumns.FocusedRowChanged += DBFileGrid_FocusedRowChanged;
        }


        /// <summary>
        /// Sets the options of given <paramref name="gc">grid column</paramref>. 
        /// </summary>
        /// <param name="gc">The grid column to be set.</param>
        /// <param name="readOnly">True if the column should be read only.</param>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            // ReadOnly and AllowEdit are always opposites, so only editable columns open an
            // editor; grouping, merging, filtering and sorting are off either way, while resizing
            // stays allowed.
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }


        /// <summary>
        /// BrowseDestPath
        /// </summary>	
        private void restore_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            AdvBrowseDialog frm = null;
            try
            {
                // Expects the focused row to be a RestoreDatabaseFileProperties; its current
                // RestoreAs path is preselected in the dialog.
                var row = gridInfo.GridView.GetRow(gridInfo.GridView.FocusedRowHandle) as RestoreDatabaseFileProperties;
                frm = new AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, _trl, null, true, false, false, false) { SelectedPath = row.RestoreAs };

                // Only an OK result writes the chosen path back and passes the focused row to
                // ShowDoUpdateAllPathes; cancelling leaves the row as it was.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    row.RestoreAs = frm.SelectedPath;
                    RestoreDatabaseEditForm.ShowDoUpdateAllPathes(gridInfo, gridInfo.GridView.FocusedRowHandle);
                }
                gridInfo.RefreshDataSource();
            }
            finally
            {
                // The dialog is disposed even when showing it or updating the row throws.
                if (frm != null) frm.Dispose();
            }
        }


        private void DBFileGrid_Leave(object sender, EventArgs e)
        {
            RestoreDatabaseEditForm.ShowDoUpdateAllPathes(gridInfo, gridInfo.GridView.FocusedRowHandle);
        }

        private void DBFileGrid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Uses the previous row handle, so the row just left is passed on, not the newly
            // focused one.
            RestoreDatabaseEditForm.ShowDoUpdateAllPathes(gridInfo, e.PrevFocusedRowHandle);
        }


        #region Properties

        public BasePropertyGrid PropertyGrid
        {
            get { return gridOptions; }
        }

        #endregion
        #region DISPOSE
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        
        /// <summary>
        /// Designer layout: pnlOptions holds gridInfo, the splitter and gridOptions, with the
        /// splitter joining gridOptions and gridInfo; InitializeComponentOwn later dismantles it.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreDatabaseOptionsEditControl));
            this.pnlOptions = new DevExpress.XtraEditors.PanelControl();
            this.gridInfo = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.baseSplitterOptions = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.gridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlOptions
            // 
            this.pnlOptions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlOptions.Controls.Add(this.gridInfo);
            this.pnlOptions.Controls.Add(this.baseSplitterOptions);
            this.pnlOptions.Controls.Add(this.gridOptions);
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.helpTopicProvider.SetHelpFile(this.pnlOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlOptions, "");
            this.pnlOptions.Name = "pnlOptions";
            // 
            // gridInfo
            // 
            this.gridInfo.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
            this.gridInfo.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridInfo.ConfirmationRowDeletion = false;
            this.gridInfo.Connection = null;
            resources.ApplyResources(this.gridInfo, "gridInfo");
            this.helpTopicProvider.SetHelpFile(this.gridInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.gridInfo, "");
            this.gridInfo.Name = "gridInfo";
            this.gridInfo.ResetPropertyEditableOnThis = null;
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
            this.baseSplitterOptions.Control2 = this.gridInfo;
            this.baseSplitterOptions.ControlHost = this.pnlOptions;
            this.baseSplitterOptions.ControlToHide = this.gridInfo;
            resources.ApplyResources(this.baseSplitterOptions, "baseSplitterOptions");
            this.baseSplitterOptions.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterOptions, "");
            this.baseSplitterOptions.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterOptions.Name = "baseSplitterOptions";
            this.baseSplitterOptions.TabStop = false;
            this.baseSplitterOptions.UseAnimations = false;
            this.baseSplitterOptions.VisualStyle = NJFLib.Controls.VisualStyles.Blue;
            // 
            // gridOptions
            // 
            resources.ApplyResources(this.gridOptions, "gridOptions");
            this.helpTopicProvider.SetHelpFile(this.gridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.gridOptions, "");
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
            this.Name = "RestoreDatabaseOptionsEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion  
    }
}
