/*
 * Edits the general part of a database backup. A property grid shows the
 * BackupDatabaseGeneralProperties handed to Activation, and a grid lists the destinations for the
 * chosen device type. Add opens a media selection dialog and appends a new destination to the tape
 * list or the disk list, depending on BackupTo; Remove drops the focused one. The grid and button
 * states are refreshed after every change, and OnAddNewFileForDestination is raised after each
 * add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
    /// <summary>
    /// General page of the backup dialog: what is backed up and how, in a property grid, and the
    /// destinations (disk files, tapes or backup devices) the backup is written to.
    /// </summary>
    public sealed class BackupDatabaseGeneralEditControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private BasePropertyGrid _basePropertyGrid;
        private DevExpress.XtraEditors.LabelControl _labelDestination;
        private DevExpress.XtraGrid.GridControl _gridDestination;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridViewDestination;
        private DevExpress.XtraGrid.Columns.GridColumn _colName;
        private DevExpress.XtraGrid.Columns.GridColumn _colType;
        private DevExpress.XtraEditors.PanelControl _panelButtons;
        private DevExpress.XtraEditors.SimpleButton _btnAdd;
        private DevExpress.XtraEditors.SimpleButton _btnRemove;

        /// <summary>
        /// Null until Activation; Add stays disabled and DestinationList returns null until then.
        /// </summary>
        private BackupDatabaseGeneralProperties _generalProperties;

        /// <summary>
        /// Raised after a destination is added, so its file name can get the date.
        /// </summary>
        public event EventHandler OnAddNewFileForDestination;

        public BackupDatabaseGeneralEditControl()
        {
            InitializeComponent();

            _labelDestination.Text = Global.GetString(typeof(BackupDatabaseGeneralEditControl), "Destination:");
            _colName.Caption = Global.GetString(typeof(BackupDatabaseGeneralEditControl), "Destination");
            _colType.Caption = Global.GetString(typeof(BackupDatabaseGeneralEditControl), "Type");
            _btnAdd.Text = Global.GetString(typeof(BackupDatabaseGeneralEditControl), "&Add...");
            _btnRemove.Text = Global.GetString(typeof(BackupDatabaseGeneralEditControl), "&Remove");
        }

        #region Public members

        /// <summary>
        /// Binds the page to the general backup properties; called again after a change that
        /// affects other properties, to show them anew.
        /// </summary>
        public void Activation(BackupDatabaseGeneralProperties generalProperties)
        {
            _generalProperties = generalProperties;
            // The grid is emptied and then refilled so it reads every property again.
            _basePropertyGrid.SelectedObject = null;
            _basePropertyGrid.SelectedObject = _generalProperties;
            // The data source follows BackupTo, so a call after the device type changes switches
            // between the tape and disk lists.
            _gridDestination.DataSource = DestinationList;
            _gridDestination.RefreshDataSource();
            UpdateButtons();
        }

        [Browsable(false)]
        public BasePropertyGrid PropertyGridControl
        {
            get { return _basePropertyGrid; }
        }

        /// <summary>
        /// The destination list, where a missing destination is shown.
        /// </summary>
        [Browsable(false)]
        public Control GridDestination
        {
            get { return _gridDestination; }
        }

        #endregion

        /// <summary>
        /// The destinations of the chosen device type.
        /// </summary>
        private List<RestoreDatabaseBackupMediaDeviceProperties> DestinationList
        {
            get
            {
                if (_generalProperties == null)
                    return null;
                // Tape selects the tape list; every other device type uses the disk list.
                return _generalProperties.BackupTo == EnumBackupDeviceType.Tape
                    ? _generalProperties.ListDestinationTape
                    : _generalProperties.ListDestinationDisk;
            }
        }

        private void UpdateButtons()
        {
            // Add needs bound properties. Remove needs a focused row that holds a destination, so
            // it is off for an empty grid.
            _btnAdd.Enabled = _generalProperties != null;
            _btnRemove.Enabled = _gridViewDestination.GetRow(_gridViewDestination.FocusedRowHandle) is RestoreDatabaseBackupMediaDeviceProperties;
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            BackupDatabaseMediaSelectEditForm frm = null;
            try
            {
                // The dialog is given the device type currently chosen.
                frm = new BackupDatabaseMediaSelectEditForm(_generalProperties.Trl, _generalProperties.BackupTo);
                if (frm.ShowDialog() != DialogResult.OK)
                    return;

                BackupDatabaseMediaSelectProperties media = frm.MediaSelectProperties;
                // A cancelled dialog, or one with no media name, adds nothing.
                if (string.IsNullOrEmpty(media.MediaName))
                    return;
                // Names are compared ignoring case, so 'Backup1' and 'BACKUP1' count as the same,
                // and the second is dropped without a message.
                foreach (RestoreDatabaseBackupMediaDeviceProperties existing in DestinationList)
                {
                    // A destination is listed once.
                    if (string.Compare(existing.Name, media.MediaName, StringComparison.OrdinalIgnoreCase) == 0)
                        return;
                }

                RestoreDatabaseBackupMediaDeviceProperties destination = new RestoreDatabaseBackupMediaDeviceProperties(media.MediaName, media.BackupMediaType);
                // Only file media get PathFile, set to the chosen name.
                if (media.BackupMediaType == EnumBackupMedia.File)
                    destination.PathFile = media.MediaName;
                // The destination records the device type it was added under, which matches the
                // list it goes into.
                destination.TypeDevice = _generalProperties.BackupTo;
                DestinationList.Add(destination);

                // Raised after the destination is in the list and before the grid refreshes, so a
                // handler finds the new entry last in DestinationList.
                if (OnAddNewFileForDestination != null)
                    OnAddNewFileForDestination(this, EventArgs.Empty);

                _gridDestination.RefreshDataSource();
                // The new destination is last in the list, so focus moves to it, which also
                // enables Remove.
                _gridViewDestination.FocusedRowHandle = _gridViewDestination.GetRowHandle(DestinationList.Count - 1);
                UpdateButtons();
            }
            finally
            {
                // Runs on every exit, the early returns included, so the selection dialog is
                // always disposed.
                if (frm != null)
                    frm.Dispose();
            }
        }

        private void _btnRemove_Click(object sender, EventArgs e)
        {
            // Nothing is removed when no destination row has focus.
            RestoreDatabaseBackupMediaDeviceProperties destination = _gridViewDestination.GetRow(_gridViewDestination.FocusedRowHandle) as RestoreDatabaseBackupMediaDeviceProperties;
            if (destination == null)
                return;
            // Removed from whichever list is bound now, tape or disk.
            DestinationList.Remove(destination);
            _gridDestination.RefreshDataSource();
            UpdateButtons();
        }

        private void _gridViewDestination_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Keeps Remove enabled only while a destination row has focus.
            UpdateButtons();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The column field names Name and TypeMedia bind to the properties of those names on each
        /// destination object.
        /// </summary>
        private void InitializeComponent()
        {
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._labelDestination = new DevExpress.XtraEditors.LabelControl();
            this._gridDestination = new DevExpress.XtraGrid.GridControl();
            this._gridViewDestination = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this._panelButtons = new DevExpress.XtraEditors.PanelControl();
            this._btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this._btnRemove = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this._gridDestination)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewDestination)).BeginInit();
            this.SuspendLayout();
            // 
            // _basePropertyGrid
            // 
            this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this._basePropertyGrid.HelpVisible = true;
            this._basePropertyGrid.Name = "_basePropertyGrid";
            this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGrid.Size = new System.Drawing.Size(500, 300);
            this._basePropertyGrid.ToolbarVisible = false;
            // 
            // _labelDestination
            // 
            this._labelDestination.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelDestination.Name = "_labelDestination";
            this._labelDestination.Size = new System.Drawing.Size(500, 18);
            // 
            // _gridDestination
            // 
            this._gridDestination.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gridDestination.MainView = this._gridViewDestination;
            this._gridDestination.Name = "_gridDestination";
            this._gridDestination.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridViewDestination});
            // 
            // _gridViewDestination
            // 
            this._gridViewDestination.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colName,
            this._colType});
            this._gridViewDestination.GridControl = this._gridDestination;
            this._gridViewDestination.Name = "_gridViewDestination";
            this._gridViewDestination.OptionsBehavior.Editable = false;
            this._gridViewDestination.OptionsView.ShowGroupPanel = false;
            this._gridViewDestination.OptionsView.ShowIndicator = false;
            this._gridViewDestination.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this._gridViewDestination_FocusedRowChanged);
            // 
            // _colName
            // 
            this._colName.FieldName = "Name";
            this._colName.Name = "_colName";
            this._colName.VisibleIndex = 0;
            // 
            // _colType
            // 
            this._colType.FieldName = "TypeMedia";
            this._colType.Name = "_colType";
            this._colType.VisibleIndex = 1;
            this._colType.Width = 90;
            // 
            // _panelButtons
            // 
            this._panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelButtons.Controls.Add(this._btnRemove);
            this._panelButtons.Controls.Add(this._btnAdd);
            this._panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this._panelButtons.Name = "_panelButtons";
            this._panelButtons.Size = new System.Drawing.Size(90, 120);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(8, 4);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(75, 23);
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnRemove
            // 
            this._btnRemove.Location = new System.Drawing.Point(8, 33);
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.Size = new System.Drawing.Size(75, 23);
            this._btnRemove.Click += new System.EventHandler(this._btnRemove_Click);
            // 
            // BackupDatabaseGeneralEditControl
            // 
            this.Controls.Add(this._gridDestination);
            this.Controls.Add(this._panelButtons);
            this.Controls.Add(this._labelDestination);
            this.Controls.Add(this._basePropertyGrid);
            this.Name = "BackupDatabaseGeneralEditControl";
            this.Size = new System.Drawing.Size(500, 480);
            ((System.ComponentModel.ISupportInitialize)(this._gridDestination)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridViewDestination)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
