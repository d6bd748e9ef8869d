/*
 * User control that lists the backup sources for a database restore. The sources are either backup
 * files, shown with Name and Path columns, or backup devices, shown with a Name column only.
 * Activate runs its setup once: it sets the button texts, stores the media type and TRL, and
 * creates the backup properties whose file and device lists feed the grid. ActivateMediaListGrid
 * builds the column layout in a separate GridView and copies it onto the grid's main view. The Add
 * and Remove handlers change the lists, refresh the grid and the Remove/Contents buttons, and
 * raise SourcesChanged; Contents opens a dialog for the focused backup medium.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>Represents control for listing source backup media.</summary>
    public class SourceMediaSelectionControl : BaseControl
    {
        private         SimpleButton                       btnAdd;
        private         SimpleButton                       btnRemove;
        private         SimpleButton                       btnContents;
        /// <summary>
        /// Static key into the control's Events list; one key object serves all instances, while
        /// each instance keeps its own handlers in its own Events.
        /// </summary>
        private         static           readonly          object s_oSourcesChangedKey = new object();
        private         BaseGridControl                    gridSourceList;
        private         GridView                           _gridViewMediasList;
        /// <summary>
        /// Layout template whose columns are copied onto the main view by SynchronizeData; it is
        /// disposed in Dispose.
        /// </summary>
        private         GridView                           _gridViewMediasListOriginal;
        /// <summary>
        /// Decides between file and device handling for the columns, the data source, the Add
        /// dialog and the button state.
        /// </summary>
        private         EnumBackupMedia                    _typeBackupMedia;
        private         RestoreDatabaseSpecifyBackupProperties _specifyBackupProperties;
        private         ITrl _trl;

        #region public
        public SourceMediaSelectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers are stored in the base Events list under the static key rather than in a
        /// delegate field.
        /// </summary>
        public event EventHandler SourcesChanged
        {
            add { Events.AddHandler(s_oSourcesChangedKey, value); }
            remove { Events.RemoveHandler(s_oSourcesChangedKey, value); }
        }

        public RestoreDatabaseSpecifyBackupProperties SpecifyBackupProperties
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _specifyBackupProperties; }
            [System.Diagnostics.DebuggerStepThrough]
            private set { _specifyBackupProperties = value; }
        }

        /// <summary>
        /// The whole setup is guarded by SpecifyBackupProperties being null, so any call after the
        /// first does nothing, whatever arguments it passes.
        /// </summary>
        public void Activate(EnumBackupMedia                    enumBackupMedia,
                             ITrl                                          trl,
                             bool                                          bIsLiteSpeedInstalled,
                             List<RestoreDatabaseBackupMediaSourceProperties> listBackupMediaFiles,
                             List<RestoreDatabaseBackupMediaSourceProperties> listBackupMediaDevices)
        {
            if (SpecifyBackupProperties == null)
            {
                Text                      = Global.GetString(typeof(SourceMediaSelectionControl), "Select Backup");
                btnRemove.Text            = Global.GetString(typeof(SourceMediaSelectionControl), "&Remove");
                btnContents.Text          = Global.GetString(typeof(SourceMediaSelectionControl), "&Contents");
                btnAdd.Text               = Global.GetString(typeof(SourceMediaSelectionControl), "&Add");
                _typeBackupMedia          = enumBackupMedia;
                this.SpecifyBackupProperties              = new RestoreDatabaseSpecifyBackupProperties(trl, bIsLiteSpeedInstalled);
                this.SpecifyBackupProperties.ListBackupMediaDevices = listBackupMediaDevices;
                this.SpecifyBackupProperties.ListBackupMediaFiles   = listBackupMediaFiles;
                this._trl                 = trl;
                // The grid is built before the button state is computed, and both read the
                // properties object created just above.
                ActivateMediaListGrid();
                EnableBtnRemoveContents();
            }
        }


        /// <summary>
        /// Called from Activate, after devices are chosen in the Add dialog, and after a removal,
        /// so the columns and data source are set up again each time.
        /// </summary>
        public void ActivateMediaListGrid()
        {
            _gridViewMediasList = (GridView)gridSourceList.GridControl.MainView;
            // On the first call the template is still null; on later calls the previous template
            // is passed before a new one replaces it.
            _gridViewMediasList.SynchronizeData(_gridViewMediasListOriginal);
            _gridViewMediasListOriginal = new GridView();
            if (_typeBackupMedia == EnumBackupMedia.BackupDevice)
            {
                _gridViewMediasListOriginal.Columns.AddRange(new[] { new GridColumn() });
            }
            else
            {
                _gridViewMediasListOriginal.Columns.AddRange(new[] { new GridColumn(), new GridColumn() });
            }
            // Starting at -1 lets each ++i give the next column index, which also becomes its
            // visible position: Name is 0 and, for files, Path is 1.
            int i = -1;

            // Name
            GridColumn gcName = _gridViewMediasListOriginal.Columns[++i];
            gcName.FieldName = "Name";
            gcName.Caption = Global.GetString(typeof (SourceMediaSelectionControl), "Name");
            gcName.VisibleIndex = i;
            SetColumnOptions(gcName, true);

            // DataSourceChanged on the current view is forwarded as SourcesChanged; the handler is
            // attached before the data source is assigned below.
            this.gridSourceList.CurrentView.DataSourceChanged += OnSourcesChanged;

            if (_typeBackupMedia == EnumBackupMedia.BackupDevice)
            {
                this.gridSourceList.DataSource = this.SpecifyBackupProperties.ListBackupMediaDevices;
            }
            else
            {
                // Path
                GridColumn gcPath = _gridViewMediasListOriginal.Columns[++i];
                gcPath.FieldName = "Path";
                gcPath.Caption = Global.GetString(typeof (SourceMediaSelectionControl), "Path");
                gcPath.VisibleIndex = i;
                SetColumnOptions(gcPath, true);
                this.gridSourceList.DataSource = this.SpecifyBackupProperties.ListBackupMediaFiles;
            }
            // The template layout is copied onto the main view only after the data source and all
            // columns are in place.
            _gridViewMediasList.SynchronizeData(_gridViewMediasListOriginal);
            _gridViewMediasList.OptionsSelection.MultiSelect = false;
            _gridViewMediasList.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridViewMediasList.OptionsSelection.EnableAppearanceFocusedRow = true;
            // The view allows editing, but every column is set read-only through SetColumnOptions.
            _gridViewMediasList.OptionsBehavior.Editable = true;
        }
        #endregion /* public */

        #region private
        protected override void Dispose(bool disposing)
        {
            // Only the template view is disposed here; the grid and buttons sit in Controls and
            // are left to the base Dispose.
            if (disposing && (_gridViewMediasListOriginal != null))
            {
                _gridViewMediasListOriginal.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnAdd               = new SimpleButton();
            this.btnRemove            = new SimpleButton();
            this.btnContents          = new SimpleButton();
            this.gridSourceList       = new BaseGridControl();
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceList)).BeginInit();
            this.SuspendLayout();

            // btnAdd
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceMediaSelectionControl));
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.helpTopicProvider.SetHelpFile(this.btnAdd, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAdd, "");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += OnAddClick;

            // btnRemove
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.helpTopicProvider.SetHelpFile(this.btnRemove, "");
            this.helpTopicProvider.SetHelpTopic(this.btnRemove, "");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += OnRemoveClick;

            // btnContents
            resources.ApplyResources(this.btnContents, "btnContents");
            this.helpTopicProvider.SetHelpFile(this.btnContents, "");
            this.helpTopicProvider.SetHelpTopic(this.btnContents, "");
            this.btnContents.Name = "btnContents";
            this.btnContents.Click += OnContentsClick;

            // gridSourceList
            this.gridSourceList.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            resources.ApplyResources(this.gridSourceList, "gridSourceList");
            this.gridSourceList.AutoValidate = AutoValidate.Disable;
            this.gridSourceList.ConfirmationRowDeletion = false;
            this.gridSourceList.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridSourceList, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSourceList, "");
            this.gridSourceList.Name = "gridSourceList";
            this.gridSourceList.ShowContextMenu = false;
            this.gridSourceList.ShowNavigatorPanelEditButtons = true;
            this.gridSourceList.UseEmbeddedNavigator = false;

            // Controls
            this.Controls.Add(this.gridSourceList);
            this.Controls.Add(this.btnContents);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SourceMediaSelectionControl";

            // parent form
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// With readOnly true the column is read-only and not editable, while false allows editing.
        /// Grouping, merging, filtering and sorting are turned off in both cases, and resizing
        /// stays allowed.
        /// </summary>
        public static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }

        private void OnSourcesChanged(object sender, EventArgs e)
        {
            Raise_SourcesChanged(sender, e);
        }

        private void Raise_SourcesChanged(object sender, EventArgs e)
        {
            // Fetches the combined delegate stored under the key; it is null when nobody has
            // subscribed.
            EventHandler onSourcesChanged = (EventHandler) Events[s_oSourcesChangedKey];
            if (onSourcesChanged != null)
                onSourcesChanged(sender, e);
        }

        private void EnableBtnRemoveContents()
        {
            // Both buttons are enabled only when the list for the current media type has entries;
            // any type other than File is checked against the device list.
            btnRemove.Enabled = btnContents.Enabled = (_typeBackupMedia == EnumBackupMedia.File)
                ? (this.SpecifyBackupProperties.ListBackupMediaFiles.Count != 0)
                : (this.SpecifyBackupProperties.ListBackupMediaDevices.Count != 0);
        }

        private void OnAddClick(object sender, EventArgs e)
        {
            AdvBrowseDialog                 advBrowseDialog                 = null;
            RestoreDatabaseSelectDevicesEditForm restoreDatabaseSelectDevicesEditForm = null;
            try
            {
                if (_typeBackupMedia == EnumBackupMedia.File)
                {
                    // File branch: a browse dialog opens on the path last saved through
                    // DatabaseFilesTrl.
                    advBrowseDialog  = new AdvBrowseDialog(EnumBrowseType.RestoreDatabase, _trl, null, true, false, false, true, false);
                    advBrowseDialog.SelectedPath = DatabaseFilesTrl.GetPath(_trl);
                    if (advBrowseDialog.ShowDialog() == DialogResult.OK)
                    {
                        // SelectedPath can hold several paths separated by ';', and each becomes a
                        // separate candidate.
                        string[] paths        = advBrowseDialog.SelectedPath.Split(new[] { ';' });
                        bool     isAdd        = true;

                        if (paths.Length > 0)
                        {
                            // Saves the folder of the first path, the text before its last
                            // backslash: C:\Backups\a.bak saves C:\Backups.
                            DatabaseFilesTrl.SavePath(_trl, paths[0].Substring(0, paths[0].LastIndexOf('\\')));
                        }


                        // A path is added only if no existing file entry matches it.
                        // string.Compare is case-sensitive, so paths that differ only in case are
                        // both kept.
                        foreach (string item in paths)
                        {
                            isAdd = true;
                            foreach (RestoreDatabaseBackupMediaSourceProperties bmp in SpecifyBackupProperties.ListBackupMediaFiles)
                            {
                                if (string.Compare(bmp.Path, item) == 0)
                                {
                                    isAdd = false;
                                }
                            }
                            if (isAdd)
                            {
                                // New file entries are Disk media with an empty second field and
                                // are marked as used.
                                RestoreDatabaseBackupMediaSourceProperties sourceProperties = new RestoreDatabaseBackupMediaSourceProperties(item, string.Empty, EnumBackupMedia.File, EnumBackupDeviceType.Disk);
                                sourceProperties.Use = true;
                                SpecifyBackupProperties.ListBackupMediaFiles.Add(sourceProperties);
                            }
                        }
                    }

                }
                else
                {
                    // Device branch: the backup properties are prepared and their device list
                    // refreshed before it is handed to the selection dialog.
                    SpecifyBackupProperties.Copy();
                    SpecifyBackupProperties.UpdateListDevices();
                    restoreDatabaseSelectDevicesEditForm = new RestoreDatabaseSelectDevicesEditForm(_trl, SpecifyBackupProperties.ListDevices);
                    restoreDatabaseSelectDevicesEditForm.ListDevices = SpecifyBackupProperties.ListDevices;
                    if (restoreDatabaseSelectDevicesEditForm.ShowDialog() == DialogResult.OK)
                    {
                        // Only an OK result replaces the device list and rebuilds the grid; a
                        // cancel leaves the lists as they were.
                        SpecifyBackupProperties.ListDevices = restoreDatabaseSelectDevicesEditForm.ListSelectDevices;
                        ActivateMediaListGrid();
                    }
                }
            }
            finally
            {
                // Whichever dialog was created is disposed, even when an exception leaves the try
                // block.
                if (advBrowseDialog != null)
                    advBrowseDialog.Dispose();
                if (restoreDatabaseSelectDevicesEditForm != null)
                    restoreDatabaseSelectDevicesEditForm.Dispose();
            }

            // Raised after every Add click, including a cancelled dialog, and followed by
            // refreshing the button state.
            OnSourcesChanged(sender, e);
            EnableBtnRemoveContents();
        }

        private void OnRemoveClick(object sender, EventArgs e)
        {
            GridView gv = gridSourceList.GridControl.MainView as GridView;
            // Removal acts on the focused row; the as-casts give null when no row is focused or
            // the row is another type.
            RestoreDatabaseBackupMediaSourceProperties bms = gv.GetRow(gv.FocusedRowHandle) as RestoreDatabaseBackupMediaSourceProperties;
            if (_typeBackupMedia == EnumBackupMedia.File)
            {
                // List.Remove returns false and changes nothing when the item is null or not in
                // the list.
                SpecifyBackupProperties.ListBackupMediaFiles.Remove(bms);
            }
            else
            {
                SpecifyBackupProperties.ListBackupMediaDevices.Remove(bms);
            }
            // The grid is rebuilt before the buttons and listeners are updated, so they see the
            // shortened list.
            ActivateMediaListGrid();

            EnableBtnRemoveContents();
            OnSourcesChanged(sender, e);
        }

        private void OnContentsClick(object sender, EventArgs e)
        {
            RestoreDatabaseDeviceContentsEditForm restoreSelectDevicesContentEditForm = null;
            try
            {
                GridView gv = gridSourceList.GridControl.MainView as GridView;
                RestoreDatabaseBackupMediaSourceProperties sp = gv.GetRow(gv.FocusedRowHandle) as RestoreDatabaseBackupMediaSourceProperties;
                // Nothing is shown when no backup source row is focused.
                if (sp != null)
                {
                    restoreSelectDevicesContentEditForm = new RestoreDatabaseDeviceContentsEditForm(_trl, sp, this._specifyBackupProperties.IsLiteSpeedInstall);
                    // The contents dialog opens only when FillProperties reports success; the form
                    // is disposed either way.
                    if (restoreSelectDevicesContentEditForm.FillProperties())
                    {
                        restoreSelectDevicesContentEditForm.ShowDialog();
                    }
                }
            }
            finally
            {
                if (restoreSelectDevicesContentEditForm != null)
                    restoreSelectDevicesContentEditForm.Dispose();
            }
        }
        #endregion /* private */
    }
}
