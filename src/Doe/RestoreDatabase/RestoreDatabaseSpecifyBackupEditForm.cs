/*
 * Builds a modal dialog where the user assembles backup sources for a database restore, either as
 * backup files or as backup devices, picked through a combo box. The constructor sets captions and
 * creates a RestoreDatabaseSpecifyBackupProperties holding the two lists the caller passes in. It
 * then selects the File entry. Each change of media type, and each add or remove, rebuilds the
 * grid columns, rebinds the grid to the list for the current type, and re-derives whether Remove
 * and Contents are enabled. OK, by button or Enter, validates through CheckAvailableDevices before
 * closing with DialogResult.OK. Escape closes with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    [DoNotUse("Not use actually. Remove together with linked classes.")]
    public class RestoreDatabaseSpecifyBackupEditForm : BaseFormModal
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnRemove;
        private DevExpress.XtraEditors.SimpleButton btnContents;
        private DevExpress.XtraEditors.LabelControl lblBackupLocation;
        private DevExpress.XtraEditors.LabelControl lblBackupMedia;
        private DevExpress.XtraEditors.ComboBoxEdit cmbTypeMedia;
        private BaseGridControl gridSourceList;
        /// <summary>
        /// Panel that hosts the location label, the grid and the Add, Remove and Contents buttons,
        /// so they are laid out as one unit.
        /// </summary>
        private BaseControl _restoreMediaSelectionControl;
        private ITrl _trl;
        /// <summary>
        /// Live main view of gridSourceList; it is re-read from the grid at the start of every
        /// ActivateMediaListGrid call.
        /// </summary>
        private GridView _gridViewMediasList;
        /// <summary>
        /// Besides the designer components, this disposes _gridViewMediasListOriginal, the detached
        /// template view built in ActivateMediaListGrid, because it is not held in components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_gridViewMediasListOriginal != null)
                {
                    _gridViewMediasListOriginal.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The SelectedValueChanged handler is attached to cmbTypeMedia here. Any later change of
        /// its selection, including the one in the constructor, therefore runs the type-switch
        /// logic. The editor's text input is disabled, so only the listed items can be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof (RestoreDatabaseSpecifyBackupEditForm));
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemove = new DevExpress.XtraEditors.SimpleButton();
            this.btnContents = new DevExpress.XtraEditors.SimpleButton();
            this.lblBackupLocation = new DevExpress.XtraEditors.LabelControl();
            this.lblBackupMedia = new DevExpress.XtraEditors.LabelControl();
            this.cmbTypeMedia = new DevExpress.XtraEditors.ComboBoxEdit();
            this.gridSourceList = new BaseGridControl();
            this._restoreMediaSelectionControl = new BaseControl();
            ((System.ComponentModel.ISupportInitialize) (this.cmbTypeMedia.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.gridSourceList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this._restoreMediaSelectionControl)).BeginInit();
            this._restoreMediaSelectionControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, (string[]) null);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.globalImageListManager.SetGlobalImages(this.btnOk, (string[]) null);
            this.helpTopicProvider.SetHelpFile(this.btnOk, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.OnOkClick);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, (string[]) null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // btnAdd
            // 
            this.globalImageListManager.SetGlobalImages(this.btnAdd, (string[]) null);
            this.helpTopicProvider.SetHelpFile(this.btnAdd, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAdd, "");
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new System.EventHandler(this.OnAddClick);
            // 
            // btnRemove
            // 
            this.globalImageListManager.SetGlobalImages(this.btnRemove, (string[]) null);
            this.helpTopicProvider.SetHelpFile(this.btnRemove, "");
            this.helpTopicProvider.SetHelpTopic(this.btnRemove, "");
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.OnRemoveClick);
            // 
            // btnContents
            // 
            this.globalImageListManager.SetGlobalImages(this.btnContents, (string[]) null);
            this.helpTopicProvider.SetHelpFile(this.btnContents, "");
            this.helpTopicProvider.SetHelpTopic(this.btnContents, "");
            resources.ApplyResources(this.btnContents, "btnContents");
            this.btnContents.Name = "btnContents";
            this.btnContents.Click += new System.EventHandler(this.OnContentsClick);
            // 
            // lblBackupLocation
            // 
            this.helpTopicProvider.SetHelpFile(this.lblBackupLocation, "");
            this.helpTopicProvider.SetHelpTopic(this.lblBackupLocation, "");
            resources.ApplyResources(this.lblBackupLocation, "lblBackupLocation");
            this.lblBackupLocation.Name = "lblBackupLocation";
            // 
            // lblBackupMedia
            // 
            this.helpTopicProvider.SetHelpFile(this.lblBackupMedia, "");
            this.helpTopicProvider.SetHelpTopic(this.lblBackupMedia, "");
            resources.ApplyResources(this.lblBackupMedia, "lblBackupMedia");
            this.lblBackupMedia.Name = "lblBackupMedia";
            // 
            // cmbTypeMedia
            // 
            this.helpTopicProvider.SetHelpFile(this.cmbTypeMedia, "");
            this.helpTopicProvider.SetHelpTopic(this.cmbTypeMedia, "");
            resources.ApplyResources(this.cmbTypeMedia, "cmbTypeMedia");
            this.cmbTypeMedia.Name = "cmbTypeMedia";
            this.cmbTypeMedia.Properties.Buttons.AddRange(new[]
                                                          {
                                                              new DevExpress.XtraEditors.Controls.EditorButton(
                                                                  ((DevExpress.XtraEditors.Controls.ButtonPredefines
                                                                    )
                                                                   (resources.GetObject(
                                                                       "cmbTypeMedia.Properties.Buttons"))))
                                                          });
            this.cmbTypeMedia.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbTypeMedia.SelectedValueChanged += new System.EventHandler(this.cmbTypeMedia_SelectedValueChanged);
            // 
            // gridSourceList
            // 
            this.gridSourceList.AllowGroup = Quest.Toad.Grid.SettingOverride.True;
            resources.ApplyResources(this.gridSourceList, "gridSourceList");
            this.gridSourceList.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridSourceList.ConfirmationRowDeletion = false;
            this.gridSourceList.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridSourceList, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSourceList, "");
            this.gridSourceList.Name = "gridSourceList";
            this.gridSourceList.ShowContextMenu = false;
            this.gridSourceList.ShowNavigatorPanelEditButtons = true;
            this.gridSourceList.UseEmbeddedNavigator = false;
            // 
            // _restoreMediaSelectionControl
            // 
            this._restoreMediaSelectionControl.Controls.Add(this.lblBackupLocation);
            this._restoreMediaSelectionControl.Controls.Add(this.gridSourceList);
            this._restoreMediaSelectionControl.Controls.Add(this.btnContents);
            this._restoreMediaSelectionControl.Controls.Add(this.btnRemove);
            this._restoreMediaSelectionControl.Controls.Add(this.btnAdd);
            this.helpTopicProvider.SetHelpFile(this._restoreMediaSelectionControl, "");
            this.helpTopicProvider.SetHelpTopic(this._restoreMediaSelectionControl, "");
            resources.ApplyResources(this._restoreMediaSelectionControl, "_restoreMediaSelectionControl");
            this._restoreMediaSelectionControl.Name = "_restoreMediaSelectionControl";
            // 
            // RestoreDatabaseSpecifyBackupEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this._restoreMediaSelectionControl);
            this.Controls.Add(this.cmbTypeMedia);
            this.Controls.Add(this.lblBackupMedia);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseSpecifyBackupEditForm";
            this.Opacity = 1;
            ((System.ComponentModel.ISupportInitialize) (this.cmbTypeMedia.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.gridSourceList)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this._restoreMediaSelectionControl)).EndInit();
            this._restoreMediaSelectionControl.ResumeLayout(false);
            this._restoreMediaSelectionControl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public RestoreDatabaseSpecifyBackupEditForm(ITrl trl,
                                                    bool bIsLiteSpeedInstalled,
                                                    List<RestoreDatabaseBackupMediaSourceProperties> listBackupMediaFiles,
                                                    List<RestoreDatabaseBackupMediaSourceProperties> listBackupMediaDevices)
        {
            InitializeComponent();
            lblBackupLocation.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                      "Backup Location:");
            Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "Select Backup");
            lblBackupMedia.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                   "Backup Media:");
            btnOk.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "&Cancel");
            btnRemove.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "&Remove");
            btnContents.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "&Contents");
            btnAdd.Text = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm), "&Add");
            // The item index is later cast straight to EnumBackupMedia, so the order of these two
            // Add calls must match the order of those enum values.
            cmbTypeMedia.Properties.Items.Add(DoeUtils.GetGlobalizedName(EnumBackupMedia.File));
            cmbTypeMedia.Properties.Items.Add(DoeUtils.GetGlobalizedName(EnumBackupMedia.BackupDevice));

            // The properties object must exist before the selection below is set, because the
            // change handler reads its lists.
            SpecifyBackupProperties = new RestoreDatabaseSpecifyBackupProperties(trl,
                                                                                 bIsLiteSpeedInstalled);
            SpecifyBackupProperties.ListBackupMediaDevices = listBackupMediaDevices;
            SpecifyBackupProperties.ListBackupMediaFiles = listBackupMediaFiles;

            KeyEscapePressed += new KeyPressedEventHandler(RestoreDatabaseBackupMediaEditForm_KeyEscapePressed);
            KeyPress += new KeyPressEventHandler(RestoreDatabaseBackupMediaEditForm_KeyPress);

            // Choosing File can raise SelectedValueChanged, which rebinds the grid and sets button
            // state from ListBackupMediaFiles.
            cmbTypeMedia.SelectedItem = DoeUtils.GetGlobalizedName(EnumBackupMedia.File);

            _trl = trl;
            _typeBackupMedia = (EnumBackupMedia) cmbTypeMedia.SelectedIndex;

            // Called directly as well, so the grid and buttons reflect the File list whether or
            // not the selection event ran.
            ActivateMediaListGrid();
            EnableBtnRemoveContents();
        }

        /// <summary>
        /// Holds the two media lists that the dialog edits in place. Add, Remove and the OK check
        /// all work through this object.
        /// </summary>
        public RestoreDatabaseSpecifyBackupProperties SpecifyBackupProperties
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _specifyBackupProperties; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _specifyBackupProperties = value; }
        }

        private void RestoreDatabaseBackupMediaEditForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter on the form goes through the same OK path as the OK button,
            // including its check.
            if (e.KeyChar == (char) Keys.Enter)
            {
                PressOk();
            }
        }

        private void RestoreDatabaseBackupMediaEditForm_KeyEscapePressed(object source, EventArgs arg)
        {
            PressCancel();
        }

        /// <summary>
        /// Current media type, taken from the combo index. It decides which list Add, Remove, the
        /// grid binding and the button state use.
        /// </summary>
        private EnumBackupMedia _typeBackupMedia;

        private void cmbTypeMedia_SelectedValueChanged(object sender, EventArgs e)
        {
            // The type is updated first because both helpers below read it.
            _typeBackupMedia = (EnumBackupMedia)cmbTypeMedia.SelectedIndex;
            EnableBtnRemoveContents();
            ActivateMediaListGrid();
        }


        private void OnOkClick(object sender, EventArgs e)
        {
            PressOk();
        }

        /// <summary>
        /// For files, this opens a browse dialog and adds each chosen path not already present. For
        /// devices, it opens a device picker and replaces ListDevices with the picked devices.
        /// </summary>
        private void OnAddClick(object sender, EventArgs e)
        {
            AdvBrowseDialog advBrowseDialog = null;
            RestoreDatabaseSelectDevicesEditForm restoreDatabaseSelectDevicesEditForm = null;
            try
            {
                if (_typeBackupMedia == EnumBackupMedia.File)
                {
                    advBrowseDialog = new AdvBrowseDialog(EnumBrowseType.RestoreDatabase, _trl, null, true, false, false, true, false);
                    if (advBrowseDialog.ShowDialog() == DialogResult.OK)
                    {
                        // SelectedPath may hold several paths joined by ';'. Example: existing
                        // "a.bak" and a selection of "a.bak;b.bak" adds only b.bak.
                        string[] pathBackups = advBrowseDialog.SelectedPath.Split(';');
                        foreach (var pathBackup in pathBackups)
                        {
                            bool added = true;
                            foreach (RestoreDatabaseBackupMediaSourceProperties element in SpecifyBackupProperties.ListBackupMediaFiles)
                            {
                                // string.Compare with no options is case-sensitive, so paths that
                                // differ only in case count as different entries.
                                if (string.Compare(element.Path, pathBackup) == 0)
                                {
                                    added = false;
                                }
                            }
                            if (added)
                            {
                                // New file entries get an empty name and the Disk device type, and
                                // are marked Use so they are included by default.
                                RestoreDatabaseBackupMediaSourceProperties detailedList = new
                                    RestoreDatabaseBackupMediaSourceProperties(pathBackup, string.Empty, EnumBackupMedia.File, EnumBackupDeviceType.Disk);
                                detailedList.Use = true;
                                SpecifyBackupProperties.ListBackupMediaFiles.Add(detailedList);
                                // The grid is rebound after each added path, not once at the end.
                                ActivateMediaListGrid();
                            }
                        }
                    }
                }
                else
                {
                    // Refreshes the property object's device list before the picker is built from
                    // it. If the picker is cancelled, ListDevices keeps this refreshed list.
                    SpecifyBackupProperties.Copy();
                    SpecifyBackupProperties.UpdateListDevices();
                    restoreDatabaseSelectDevicesEditForm = new RestoreDatabaseSelectDevicesEditForm(_trl,
                        SpecifyBackupProperties.ListDevices);
                    restoreDatabaseSelectDevicesEditForm.ListDevices = SpecifyBackupProperties.ListDevices;
                    if (restoreDatabaseSelectDevicesEditForm.ShowDialog() == DialogResult.OK)
                    {
                        SpecifyBackupProperties.ListDevices = restoreDatabaseSelectDevicesEditForm.ListSelectDevices;
                        ActivateMediaListGrid();
                    }
                }
                // Runs whatever the dialogs returned, so the buttons track the list even after a
                // cancel.
                EnableBtnRemoveContents();
            }
            finally
            {
                // Both dialogs are disposed here even if showing them or adding entries throws.
                if (advBrowseDialog != null)
                {
                    advBrowseDialog.Dispose();
                }

                if (restoreDatabaseSelectDevicesEditForm != null)
                {
                    restoreDatabaseSelectDevicesEditForm.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the focused row from the list of the current media type. If the row cast yields
        /// null, List.Remove finds nothing and the list is unchanged.
        /// </summary>
        private void OnRemoveClick(object sender, EventArgs e)
        {
            GridView grid = gridSourceList.GridControl.MainView as GridView;
            RestoreDatabaseBackupMediaSourceProperties current = grid.GetRow(grid.FocusedRowHandle) as RestoreDatabaseBackupMediaSourceProperties;
            if (_typeBackupMedia == EnumBackupMedia.File)
            {
                SpecifyBackupProperties.ListBackupMediaFiles.Remove(current);
            }
            else
            {
                SpecifyBackupProperties.ListBackupMediaDevices.Remove(current);
            }
            ActivateMediaListGrid();
            EnableBtnRemoveContents();
        }

        /// <summary>
        /// Shows the backup contents for the focused row. The contents dialog opens only when
        /// FillProperties returns true; with no focused row nothing happens.
        /// </summary>
        private void OnContentsClick(object sender, EventArgs e)
        {
            RestoreDatabaseDeviceContentsEditForm dialog = null;
            try
            {
                GridView grid = gridSourceList.GridControl.MainView as GridView;
                RestoreDatabaseBackupMediaSourceProperties current =
                    grid.GetRow(grid.FocusedRowHandle) as RestoreDatabaseBackupMediaSourceProperties;

                if (current != null)
                {
                    dialog = new RestoreDatabaseDeviceContentsEditForm(_trl, current, _specifyBackupProperties.IsLiteSpeedInstall);
                    
                    if (dialog.FillProperties())
                    {
                        dialog.ShowDialog();
                    }
                }
            }
            finally
            {
                if (dialog != null)
                {
                    dialog.Dispose();
                }
            }

        }

        /// <summary>
        /// If both lists are empty, the dialog closes with OK and no check. Otherwise
        /// CheckAvailableDevices runs over both lists, whichever media type is shown.
        /// </summary>
        private void PressOk()
        {
            if (_specifyBackupProperties.ListBackupMediaDevices.Count != 0 ||
                _specifyBackupProperties.ListBackupMediaFiles.Count != 0)
            {
                string errMessage = null;
                bool resultCheck = SpecifyBackupProperties.CheckAvailableDevices(out errMessage);
                // The error text is shown whenever it is non-empty, even if the check still
                // passes.
                if (!string.IsNullOrEmpty(errMessage))
                {
                    ConfirmationForm.Show(Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                           "There are some errors while backups processing"),
                                          errMessage);
                }
                if (resultCheck)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // On a failed check the dialog stays open. The grid is rebound so it shows the
                    // lists as they stand after the check.
                    ActivateMediaListGrid();
                    ConfirmationForm.Show(ConfirmationButtons.OK,
                                          Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                           "Database Restore"),
                                          Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                           "The device does not contain any record."));
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void PressCancel()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Detached view that serves as the column template for the live grid view; a new one is
        /// made on each rebuild.
        /// </summary>
        private GridView _gridViewMediasListOriginal;

        /// <summary>
        /// Backing field of SpecifyBackupProperties; PressOk and OnContentsClick read it directly.
        /// </summary>
        private RestoreDatabaseSpecifyBackupProperties _specifyBackupProperties;

        /// <summary>
        /// Rebuilds the grid for the current type. The live view is first synchronized with the
        /// previous template, which is null on the first call. A new template is then built with
        /// Use and Name columns, plus Path for files, the matching list is bound, and the live view
        /// is synchronized with the new template.
        /// </summary>
        private void ActivateMediaListGrid()
        {
            _gridViewMediasList = (GridView) gridSourceList.GridControl.MainView;
            _gridViewMediasList.SynchronizeData(_gridViewMediasListOriginal);
            _gridViewMediasListOriginal = new GridView();

            if (_typeBackupMedia == EnumBackupMedia.BackupDevice)
            {
                // Devices get two columns and files three. The Columns[2] access below is made
                // only on the file branch, which has the third column.
                _gridViewMediasListOriginal.Columns.AddRange(new GridColumn[]
                                                                  {
                                                                      new GridColumn(), new GridColumn()
                                                                  });
            }
            else
            {
                _gridViewMediasListOriginal.Columns.AddRange(new GridColumn[]
                                                                  {
                                                                      new GridColumn(), new GridColumn(), new GridColumn()
                                                                  });
            }
            GridColumn column = _gridViewMediasListOriginal.Columns[0];
            column.FieldName = "Use";
            column.Caption = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                              "Use");
            column.VisibleIndex = 0;
            // The Use column is fixed at 60 pixels and cannot be resized, while Name and Path keep
            // the options set for them.
            SourceMediaSelectionControl.SetColumnOptions(column, false);
            column.OptionsColumn.AllowSize = false;
            column.OptionsColumn.FixedWidth = true;
            column.Width = 60;

            column = _gridViewMediasListOriginal.Columns[1];

            column.FieldName = "Name";
            column.Caption = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                              "Name");
            column.VisibleIndex = 1;
            SourceMediaSelectionControl.SetColumnOptions(column, true);

            // Devices bind ListBackupMediaDevices. Files also fill the Path column and bind
            // ListBackupMediaFiles.
            if (_typeBackupMedia == EnumBackupMedia.BackupDevice)
            {
                gridSourceList.DataSource = SpecifyBackupProperties.ListBackupMediaDevices;
            }
            else
            {
                column = _gridViewMediasListOriginal.Columns[2];

                column.FieldName = "Path";
                column.Caption = Global.GetString(typeof (RestoreDatabaseSpecifyBackupEditForm),
                                                  "Path");
                column.VisibleIndex = 2;
                SourceMediaSelectionControl.SetColumnOptions(column, true);
                gridSourceList.DataSource = SpecifyBackupProperties.ListBackupMediaFiles;
            }

            _gridViewMediasList.SynchronizeData(_gridViewMediasListOriginal);
            // Single selection keeps Remove and Contents acting on one focused row. Editable lets
            // grid cells, such as the Use field, be changed.
            _gridViewMediasList.OptionsSelection.MultiSelect = false;
            _gridViewMediasList.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridViewMediasList.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridViewMediasList.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// Both buttons share one state, enabled only when the list for the current type is
        /// non-empty. Example: with File selected and no files, both are disabled even if devices
        /// exist.
        /// </summary>
        private void EnableBtnRemoveContents()
        {
            btnRemove.Enabled = btnContents.Enabled = (_typeBackupMedia == EnumBackupMedia.File
                                                  ? !(SpecifyBackupProperties.ListBackupMediaFiles.Count == 0)
                                                  : !(SpecifyBackupProperties.ListBackupMediaDevices.Count == 0));
        }
    }
}
