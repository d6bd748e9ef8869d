/*
 * Builds the general page of a restore-database editor. The user picks where backups come from (a
 * database, backup files or backup devices), and a grid lists the backup sets found there, each
 * with a Restore check box and, when UseLiteSpeed is set, an encryption key column. Activate binds
 * the control to a RestoreDatabaseProperties object, links the source pickers once and fills the
 * grids. After that, source or type changes flow through UpdateSourcesList, which rebuilds the
 * source list in the settings and rebinds both grids. Edits set a shared sourceChanged flag, which
 * Deactivate reads to reload the option properties and then clears. When UseLiteSpeed is on, a
 * second tab lists the attached files of checked backups, each with a restore destination chosen
 * through a browse dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Properties;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// A user control built from the designer layout plus grid columns created in code. Activate
    /// must run before the source-type and grid handlers can do useful work, because nearly all of
    /// them read the settings object it stores.
    /// </summary>
    public class RestoreDatabaseGeneralEditControl : BaseControl
    {
        #region Fields

        /// <summary>
        /// Database picker created by the list object's Show method and kept, so later activations
        /// can pass it back for reuse instead of building a new one.
        /// </summary>
        private ChooseDBControl _chooseDBControlDBs;

        // default sources - lazy created
        private BitVector32 _bv32TabsActivatedSource = new BitVector32(0);

        /// <summary>
        /// Settings of the bound restore properties. It stays null until the first Activate, and
        /// that null is how Activate tells its first call from later ones.
        /// </summary>
        private RestoreDatabaseSettingsProperties _settingsProperties;

        /// <summary>
        /// The live main view of gridInfo, fetched again on each ActivateGridBackups call.
        /// </summary>
        private GridView _gridInfoSourseRestoreColumns;
        /// <summary>
        /// Template view that holds the column definitions. Each ActivateGridBackups call builds a
        /// new one and applies its settings to the live view.
        /// </summary>
        private GridView _origGridInfoSourseRestoreColumns;
        private bool _useLiteSpeed;
        private EnumSourceTypeRestoreDB _enumTypeOfSource;
        /// <summary>
        /// List source for the database picker, obtained from the settings connection on first
        /// activation and disposed with this control.
        /// </summary>
        private DatabaseShowListTrl _databaseShowListTrl;
        private RestoreDatabaseProperties _restoreDatabaseProperties;

        /// <summary>
        /// Set when the user changes the source, a Restore check box or a file's restore flag.
        /// Deactivate reloads the option properties only when it is true.
        /// </summary>
        private bool sourceChanged;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Exposes the backup-set grid so the owner can read or replace it.
        /// </summary>
        public BaseGridControl GridControl
        {
            [DebuggerStepThrough]
            get { return gridInfo; }
            [DebuggerStepThrough]
            set { gridInfo = value; }
        }

        /// <summary>
        /// Copied from the options on every Activate. It decides whether the encryption key column
        /// is shown and whether the attached-files grid is filled.
        /// </summary>
        public bool UseLiteSpeed
        {
            [DebuggerStepThrough]
            get { return _useLiteSpeed; }
            [DebuggerStepThrough]
            set { _useLiteSpeed = value; }
        }

        /// <summary>
        /// Current source kind. The setter is private, so the value changes only through Activate
        /// or the radio group handler.
        /// </summary>
        public EnumSourceTypeRestoreDB TypeOfSource
        {
            [DebuggerStepThrough]
            get { return _enumTypeOfSource; }
            [DebuggerStepThrough]
            private set { _enumTypeOfSource = value; }
        }

        #endregion Properties

        public RestoreDatabaseGeneralEditControl()
        {
            InitializeComponent();
            
            // Runs after InitializeComponent because it fills the radio group that the designer
            // code creates.
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            pnlRestoreSource.SuspendLayout();
            try
            {
                // Adds one radio item for each enum value except None, with the localized name as
                // caption and the enum value itself as the item value, so the handler can cast
                // EditValue straight back to the enum.
                _rgSourceType.Properties.Items.AddRange(
                    (from enumSourceTypeRestoreDB in ((EnumSourceTypeRestoreDB[]) Enum.GetValues(typeof(EnumSourceTypeRestoreDB))).Cast< EnumSourceTypeRestoreDB >()
                     where enumSourceTypeRestoreDB != EnumSourceTypeRestoreDB.None
                     select new RadioGroupItem(enumSourceTypeRestoreDB, enumSourceTypeRestoreDB.GlobalizedName()) {

                                          }
                    ).ToArray());
            }
            finally
            {
                pnlRestoreSource.ResumeLayout();
            }
        }

        /// <summary>
        /// Called when the page is left. Options are reloaded only after a change, and the flag is
        /// cleared either way, so the next visit starts with no pending change.
        /// </summary>
        public void Deactivate()
        {
            if(sourceChanged)
            {
                _restoreDatabaseProperties.LoadOptionsProperties();
            }

            sourceChanged = false;
        }

        /// <summary>
        /// Binds the control to the given properties and refreshes every view. It may be called
        /// repeatedly: one-time linking runs only on the first call, and bForceReloadData drops the
        /// cached database list before the picker is shown again.
        /// </summary>
        public void Activate(RestoreDatabaseProperties restoreDatabaseProperties, EnumSourceTypeRestoreDB enumTypeOfSource, bool bForceReloadData)
        {
            UseLiteSpeed = restoreDatabaseProperties.OptionsProperties.UseLiteSpeed;

            // No stored settings means nothing has been linked yet, so this is the first call.
            bool bNeedLink = _settingsProperties == null;

            if (bNeedLink)
            {
                // The Files tab is removed only here, on the first call, so a later Activate with
                // UseLiteSpeed on does not bring it back.
                if (false == UseLiteSpeed)
                {
                    _xtraTabControl.TabPages.Remove(_xtraTabPageFiles);
                }

                _restoreDatabaseProperties = restoreDatabaseProperties;
                _settingsProperties = restoreDatabaseProperties.SettingsProperties;

                // The list object is obtained for the settings connection once and reused on later
                // calls.
                _databaseShowListTrl = DatabaseShowListTrl.GetTrl(_settingsProperties.Trl.Connection);
            }
            if(bForceReloadData)
            {
                // Drops the cached database names so the picker below shows a fresh list.
                _databaseShowListTrl.InvalidateCache();
            }
             

            // Passes the previous picker back so it can be reused; see DisplaySourcesDatabases.
            _chooseDBControlDBs = (ChooseDBControl) DisplaySourcesDatabases(_pnlSourceDBs, _databaseShowListTrl, _chooseDBControlDBs);

            _chooseDBControlDBs.ChosenDatabaseName = _settingsProperties.SourceDatabase;

            // Both media selectors receive both the file and the device lists; the first argument
            // picks which kind each one shows.
            _sourceMediaSelectionFiles.Activate(EnumBackupMedia.File,
                                             _settingsProperties.Trl,
                                             restoreDatabaseProperties.OptionsProperties.LSInstall,
                                             _settingsProperties.ListBackupMediaFiles,
                                             _settingsProperties.ListBackupMediaDevices);

            _sourceMediaSelectionDevices.Activate(EnumBackupMedia.BackupDevice,
                                             _settingsProperties.Trl,
                                             restoreDatabaseProperties.OptionsProperties.LSInstall,
                                             _settingsProperties.ListBackupMediaFiles,
                                             _settingsProperties.ListBackupMediaDevices);


            // RefreshFilesGrid reads its rows from this grid, so the data source must be set
            // before it runs.
            gridInfo.DataSource = _settingsProperties.SoursesProperties;
            ActivateGridBackups();
            if (UseLiteSpeed)
            {
                RefreshFilesGrid();
            }
            
            if (TypeOfSource != enumTypeOfSource)
            {
                TypeOfSource = enumTypeOfSource;
            }

            // Assigning EditValue raises EditValueChanged, which runs
            // OnSourceTypesEditValueChanged and rebuilds the source list. Comparing first avoids
            // that work when the value already matches, and a null EditValue, as on first use,
            // takes the assignment.
            if (_rgSourceType.EditValue == null || (EnumSourceTypeRestoreDB) _rgSourceType.EditValue != TypeOfSource)
            {
                _rgSourceType.EditValue = TypeOfSource;
            }

            // Handlers are attached only on the first call. Attaching them on every call would
            // make each source change run UpdateSourcesList several times.
            if (bNeedLink)
            {
                _chooseDBControlDBs.SourcesChanged                += OnSourcesMediaChanged;
                _sourceMediaSelectionFiles.SourcesChanged         += OnSourcesMediaChanged;
                _sourceMediaSelectionDevices.SourcesChanged       += OnSourcesMediaChanged;
            }
        }


        /// <summary>
        /// Returns the control that shows trlShow's list, docked to fill and parented to parent. If
        /// trlShow supports ITrlShowExtended and a live old control exists, that control is handed
        /// to Show for reuse; a disposed old control is treated as absent. Returns null when
        /// trlShow is null.
        /// </summary>
        private Control DisplaySourcesDatabases(Control parent, ITrlShow trlShow, Control oldControl)
        {
            Control displayedControl = null;

            if (null != trlShow && null == displayedControl)
            {
                var showExtended = trlShow as ITrlShowExtended;
                
                if (null != oldControl && oldControl.IsDisposed)
                {
                    //if disposed -> update
                    oldControl = null;
                }
                
                if (null != showExtended && null != oldControl)
                {
                    displayedControl = showExtended.Show(oldControl);
                }
                else if(null != trlShow)
                {
                    displayedControl = trlShow.Show();
                }
            }

            if (null != displayedControl)
            {
                displayedControl.Dock = DockStyle.Fill;
            }

            if (null != parent && null != displayedControl)
            {
                displayedControl.Parent = parent;
            }
            
            return displayedControl;
        }

        /// <summary>
        /// Rebuilds the backup-set columns. A new template view gets 19 columns, each with a field
        /// name, a localized caption, a position and edit rules, and its settings are then applied
        /// to the live main view. The method runs on every activation and every source change, so
        /// everything it attaches must tolerate repeats.
        /// </summary>
        private void ActivateGridBackups()
        {
            _gridInfoSourseRestoreColumns = (GridView)gridInfo.GridControl.MainView;
            _gridInfoSourseRestoreColumns.SynchronizeData(_origGridInfoSourseRestoreColumns);
            _origGridInfoSourseRestoreColumns = new GridView();

            // Removing the handler before adding it keeps exactly one CustomDrawCell subscription,
            // however often this method runs.
            _gridInfoSourseRestoreColumns.CustomDrawCell -= _gridInfoSourseRestoreColumns_CustomDrawCell;
            _gridInfoSourseRestoreColumns.CustomDrawCell += _gridInfoSourseRestoreColumns_CustomDrawCell;

            _origGridInfoSourseRestoreColumns.Columns.AddRange(new[] {
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn(),
                                                                             new GridColumn()
                                                                        });
            // Restore is one of the two editable columns. It is pinned to the left with Name, so
            // it stays visible while the grid scrolls sideways.
            var gc = _origGridInfoSourseRestoreColumns.Columns[0];
            gc.FieldName = "Restore";
            gc.Width = 50;
            gc.OptionsColumn.FixedWidth = true;
            gc.OptionsColumn.AllowSize = false;
            var restore = new RepositoryItemCheckEdit();
            // Each check change marks the source as changed for Deactivate.
            restore.CheckedChanged += restore_CheckedChanged;
            gc.ColumnEdit = restore;
            // Captions go through Global.GetString keyed by this type, so they are localized.
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Restore");
            gc.VisibleIndex = 0;
            gc.Fixed = FixedStyle.Left;
            SetColumnOptions(gc, false);

            gc = _origGridInfoSourseRestoreColumns.Columns[1];
            gc.FieldName = "Name";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Name");
            gc.VisibleIndex = 1;
            gc.Fixed = FixedStyle.Left;
            SetColumnOptions(gc, true);


            // Shows the boolean LiteSpeedBackup field as a text label, with true mapped to one
            // caption and false to the other. The drop-down and the text editor are disabled and
            // the column is read-only, so it is display only.
            gc = _origGridInfoSourseRestoreColumns.Columns[2];
            gc.FieldName = "LiteSpeedBackup";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Type");
            gc.VisibleIndex = 2;
            var type = new RepositoryItemImageComboBox();
            type.Items.Add(new ImageComboBoxItem(Global.GetString(typeof(RestoreDatabaseGeneralEditControl), "LiteSpeed Backup"), (object)true));
            type.Items.Add(new ImageComboBoxItem(Global.GetString(typeof(RestoreDatabaseGeneralEditControl), "Native Backup"), (object)false));
            type.ShowDropDown = ShowDropDown.Never;
            type.TextEditStyle = TextEditStyles.DisableTextEditor;
            gc.ColumnEdit = type;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[3];
            // The encryption key column is editable and masks its text with '*'. It is hidden
            // (VisibleIndex -1) unless _useLiteSpeed is set.
            gc.FieldName = "Password";
            var passwordEdit = new RepositoryItemTextEdit();
            passwordEdit.PasswordChar = '*';
            gc.ColumnEdit = passwordEdit;
            
            gc.Caption = Global.GetString
                (typeof (RestoreDatabaseGeneralEditControl), "Encryption Key");
            gc.VisibleIndex = _useLiteSpeed ? 3 : -1;
            // This base color is replaced at draw time by
            // _gridInfoSourseRestoreColumns_CustomDrawCell, which picks a color from the cell
            // value.
            gc.AppearanceCell.BackColor = SystemColors.ActiveBorder;
            gc.AppearanceCell.Options.UseBackColor = true;
            SetColumnOptions(gc, false);

            gc = _origGridInfoSourseRestoreColumns.Columns[4];
            gc.FieldName = "BackupFinishDate";
            var finishDateEdit = new RepositoryItemTextEdit();
            gc.ColumnEdit = finishDateEdit;
            // Date columns use a plain text editor with an unbound DateTime type. The start date
            // column below is set up the same way.
            gc.UnboundType = UnboundColumnType.DateTime;
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl) , "Finish Date");
            gc.VisibleIndex = 4;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[5];
            gc.FieldName = "BackupType";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Backup Type");
            gc.VisibleIndex = 5;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[6];
            gc.FieldName = "Component";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Component");
            gc.VisibleIndex = 6;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[7];
            gc.FieldName = "ServerName";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Server");
            gc.VisibleIndex = 7;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[8];
            gc.FieldName = "DatabaseName";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Database");
            gc.VisibleIndex = 8;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[9];
            gc.FieldName = "BackupSetDescription";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Description");
            gc.VisibleIndex = 9;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[10];
            gc.FieldName = "Position";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Position");
            gc.VisibleIndex = 10;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[11];
            gc.FieldName = "FirstLSN";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "First LSN");
            gc.VisibleIndex = 11;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[12];
            gc.FieldName = "LastLSN";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Last LSN");
            gc.VisibleIndex = 12;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[13];
            gc.FieldName = "ChekPointLSN";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Chekpoint LSN");
            gc.VisibleIndex = 13;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[14];
            gc.FieldName = "FullLSN";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Full LSN");
            gc.VisibleIndex = 14;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[15];
            gc.FieldName = "BackupStartDate";
            var startDateEdit = new RepositoryItemTextEdit();
            gc.ColumnEdit = startDateEdit;
            gc.UnboundType = UnboundColumnType.DateTime;
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Start Date");
            gc.VisibleIndex = 15;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[16];
            gc.FieldName = "BackupSize";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Size");
            gc.VisibleIndex = 16;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[17];
            gc.FieldName = "UserName";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "UserName");
            gc.VisibleIndex = 17;
            SetColumnOptions(gc, true);

            gc = _origGridInfoSourseRestoreColumns.Columns[18];
            gc.FieldName = "DateExpiration";
            gc.Caption = Global.GetString(typeof (RestoreDatabaseGeneralEditControl), "Expiration");
            gc.VisibleIndex = 18;
            SetColumnOptions(gc, true);
            // Applies the finished template to the live view, then sets single-row selection with
            // a highlighted focused row and keeps the view editable so the two writable columns
            // accept input.
            _gridInfoSourseRestoreColumns.SynchronizeData(_origGridInfoSourseRestoreColumns);
            _gridInfoSourseRestoreColumns.OptionsSelection.MultiSelect = false;
            _gridInfoSourseRestoreColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridInfoSourseRestoreColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridInfoSourseRestoreColumns.OptionsBehavior.Editable = true;
            // Records in the bit vector that the backup grid has been built.
            _bv32TabsActivatedSource[1] = true;
        }

        /// <summary>
        /// Colors only the encryption key column. An empty key cell gets SeaShell so missing keys
        /// stand out, and a filled cell copies the grid's own appearance so it matches its
        /// neighbors. For example, a filled cell on the focused row uses FocusedCell, one on
        /// unfocused row handle 4 uses OddRow, and one on row handle 5 uses EvenRow.
        /// </summary>
        private void _gridInfoSourseRestoreColumns_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == "Password")
            {
                // Convert.ToString turns a null or DBNull value into an empty string, so both
                // count as empty.
                if (String.IsNullOrEmpty(Convert.ToString(e.CellValue)))
                {
                    e.Appearance.Options.UseBackColor = true;
                    e.Appearance.BackColor = Color.SeaShell;
                }
                else
                {
                    var gridView = gridInfo.GridView as GridView;
                   
                    if (null != gridView)
                    {
                        AppearanceObject appearanceObject = null;

                        if (e.RowHandle == gridView.FocusedRowHandle)
                            appearanceObject = gridView.Appearance.FocusedCell;
                        else if (e.RowHandle % 2 == 0)
                            appearanceObject = gridView.Appearance.OddRow;
                        else appearanceObject = gridView.Appearance.EvenRow;

                        e.Appearance.Assign(appearanceObject);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the shared column rules. readOnly sets both ReadOnly and AllowEdit, and
        /// grouping, merging, filtering and sorting are switched off. Callers run it last for each
        /// column, so the AllowSize value here wins over one set just before the call.
        /// </summary>
        private void SetColumnOptions(GridColumn gc, bool readOnly)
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

        /// <summary>
        /// Raised by the database picker and both media selectors. It stores the picked database
        /// name and rebuilds the source list.
        /// </summary>
        private void OnSourcesMediaChanged(object sender, EventArgs e)
        {
            _settingsProperties.SourceDatabase = _chooseDBControlDBs.ChosenDatabaseName;
            
            UpdateSourcesList();
        }

        private void restore_CheckedChanged(object sender, EventArgs e)
        {
            sourceChanged = true;
        }

        /// <summary>
        /// Toggles the restore flag on the focused attached-file row's object and redraws that row.
        /// It does nothing when no file row is focused.
        /// </summary>
        private void restoreFile_Click(object sender, EventArgs e)
        {
            var properties = m_gridFiles.GridView.GetRow(m_gridFiles.GridView.FocusedRowHandle) as RestoreDatabaseAttachedFileProperties;
            if (properties != null)
            {
                properties.Restore = !properties.Restore;
                m_gridFiles.GridView.RefreshRow(m_gridFiles.GridView.FocusedRowHandle);
                sourceChanged = true;
            }
        }

        /// <summary>
        /// Opens a browse dialog for the focused file row and, on OK, stores the chosen path as
        /// that row's restore destination. The dialog is disposed in finally even if showing it
        /// throws.
        /// </summary>
        private void buttonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var browseDlg = m_gridFiles.GridView.GetRow(m_gridFiles.GridView.FocusedRowHandle) as RestoreDatabaseAttachedFileProperties;
            
            AdvBrowseDialog dlg = null;
            
            try
            {
                if (browseDlg != null)
                {
                    dlg = new AdvBrowseDialog(EnumBrowseType.RestoreDatabaseFiles, _settingsProperties.Trl, null, false, false, false, false); 
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        browseDlg.RestoreAsLocation = dlg.SelectedPath;
                        m_gridFiles.GridView.RefreshRow(m_gridFiles.GridView.FocusedRowHandle);
                    }
                }
            }
            finally
            {
                if(null != dlg)
                {
                    dlg.Dispose();
                }
            }
        }


        /// <summary>
        /// Handles radio group changes. For None it only redoes the layout. Any other type gets its
        /// one-time activation once _settingsProperties exists; then the source list is rebuilt and
        /// the matching panel is shown.
        /// </summary>
        private void OnSourceTypesEditValueChanged(object sender, EventArgs e)
        {
            pnlRestoreSource.SuspendLayout();

            TypeOfSource = (EnumSourceTypeRestoreDB) _rgSourceType.EditValue;

            if(EnumSourceTypeRestoreDB.None != TypeOfSource)
            {
                // Before the first Activate there are no settings, so activation is skipped and
                // the type is not marked; it is tried again on the next change.
                if (null != _settingsProperties &&
                    !_bv32TabsActivatedSource[(int) TypeOfSource])
                {
                    switch (TypeOfSource)
                    {
                        case EnumSourceTypeRestoreDB.FromFile:
                        case EnumSourceTypeRestoreDB.FromDevice:
                            _sourceMediaSelectionFiles.Activate(EnumSourceTypeRestoreDB.FromDevice == TypeOfSource ? EnumBackupMedia.BackupDevice : EnumBackupMedia.File, 
                                                             _settingsProperties.Trl, 
                                                             _settingsProperties.OptionsProperties.LSInstall, 
                                                             _settingsProperties.ListBackupMediaFiles, 
                                                             _settingsProperties.ListBackupMediaDevices);
                            break;
                        
                        // The database source needs no extra step here; its picker is set up in
                        // Activate.
                        case EnumSourceTypeRestoreDB.FromDatabase:

                            break;
                    }
                    // Marking the type keeps a later switch back to it from repeating the
                    // activation.
                    _bv32TabsActivatedSource[(int)TypeOfSource] = true;
                }


                UpdateSourcesList();

                SetVisibilitySourceControl(TypeOfSource);
            }

            // ResumeLayout followed by PerformLayout makes the panel lay out once with the new
            // visibility.
            pnlRestoreSource.ResumeLayout();
            pnlRestoreSource.PerformLayout();
        }

        /// <summary>
        /// Shows the panel for the given type and hides the other two. Callers pass only the three
        /// real types, because None is filtered out in OnSourceTypesEditValueChanged.
        /// </summary>
        private void SetVisibilitySourceControl(EnumSourceTypeRestoreDB selection)
        {
            Control visibleControl = null;
            switch (selection)
            {
                case EnumSourceTypeRestoreDB.FromDatabase:
                    visibleControl = _pnlSourceDBs;
                    break;
                case EnumSourceTypeRestoreDB.FromFile:
                    visibleControl = _pnlSourceFiles;
                    break;
                case EnumSourceTypeRestoreDB.FromDevice:
                    visibleControl = _pnlSourceDevices;
                    break;
            }

            visibleControl.Visible = true;

            foreach (var control in new[] { _pnlSourceDBs, _pnlSourceFiles, _pnlSourceDevices })
            {
                if (!ReferenceEquals(control, visibleControl))
                {
                    control.Visible = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list of backup sets for the current source and rebinds both grids. The
        /// settings flag set first tells the static UpdateListSourses whether the source is a
        /// database. For any other source the options are reloaded and a selector's media grid is
        /// refreshed: FromFile uses the file selector, and every other type uses the device
        /// selector.
        /// </summary>
        private void UpdateSourcesList()
        {
            _settingsProperties.SourceForRestoreDatabase = TypeOfSource == EnumSourceTypeRestoreDB.FromDatabase;

            RestoreDatabaseSettingsProperties.UpdateListSourses(_settingsProperties, _settingsProperties.OptionsProperties, true);

            if (!_settingsProperties.SourceForRestoreDatabase)
            {
                _restoreDatabaseProperties.LoadOptionsProperties();
                if (TypeOfSource == EnumSourceTypeRestoreDB.FromFile)
                {
                    _sourceMediaSelectionFiles.ActivateMediaListGrid();
                }
                else
                {
                    _sourceMediaSelectionDevices.ActivateMediaListGrid();
                }
            }

            // Rebinds the grid to the settings' source list after the rebuild.
            gridInfo.DataSource = _settingsProperties.SoursesProperties;

            if (UseLiteSpeed)
            {
                RefreshFilesGrid();
            }

            ActivateGridBackups();
            // Marks the change so Deactivate reloads the options.
            sourceChanged = true;
        }

        /// <summary>
        /// Fills the attached-files grid from backup rows that are LiteSpeedBackup, have Restore
        /// checked and carry at least one file, in grid order. For example, two such rows with 2
        /// and 3 files give five file rows. With no match the grid is unbound. The columns are
        /// rebuilt on every call.
        /// </summary>
        private void RefreshFilesGrid()
        {
            var fileProperties = new List<RestoreDatabaseAttachedFileProperties>();

            for (int i = 0; i < gridInfo.GridView.RowCount; i++)
            {
                var properties = gridInfo.GridView.GetRow(i) as RestoreDatabaseSourceProperties;
                // The null check also skips any row object that is not a
                // RestoreDatabaseSourceProperties.
                if (properties != null && properties.LiteSpeedBackup && properties.Restore && properties.AttachedFiles.Count > 0)
                {
                    fileProperties.AddRange(properties.AttachedFiles);
                }
            }

            if(fileProperties.Count > 0)
            {
                m_gridFiles.DataSource = fileProperties;
            }
            else
            {
                m_gridFiles.DataSource = null;
            }

            var gridView = m_gridFiles.GridView as GridView;
            if(gridView != null)
            {
                try
                {
                    gridView.BeginInit();
                    gridView.BeginUpdate();
                    gridView.Columns.Clear();
                    // Column auto-population is turned off, so only the three columns below appear
                    // whatever properties the file objects expose.
                    gridView.OptionsBehavior.AutoPopulateColumns = false;
                    var gc = gridView.Columns.Add();
                    gc.FieldName = "Restore";
                    var restoreFile = new RepositoryItemCheckEdit();
                    restoreFile.Click += restoreFile_Click;
                    gc.ColumnEdit = restoreFile;
                    gc.Caption = Global.GetString(typeof(RestoreDatabaseGeneralEditControl), "Restore");
                    gc.VisibleIndex = 0;
                    gc.Width = 50;
                    gc.OptionsColumn.AllowSize = false;
                    gc.OptionsColumn.FixedWidth = true;
                    SetColumnOptions(gc, false);

                    gc = gridView.Columns.Add();
                    gc.FieldName = "DefaultLocation";
                    gc.Caption = Global.GetString(typeof(RestoreDatabaseGeneralEditControl), "Source");
                    gc.VisibleIndex = 1;
                    SetColumnOptions(gc, true);

                    // The destination cell has a Close-style button and does not accept typing, so
                    // a path can only come from the browse dialog in buttonEdit_ButtonClick.
                    var buttonEdit = new RepositoryItemButtonEdit();
                    buttonEdit.ButtonsStyle = BorderStyles.HotFlat;
                    buttonEdit.Buttons[0].Kind = ButtonPredefines.Close;
                    buttonEdit.ButtonClick += buttonEdit_ButtonClick;
                    buttonEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
                    gc = gridView.Columns.Add();
                    gc.FieldName = "RestoreAsLocation";
                    gc.ColumnEdit = buttonEdit;
                    gc.Caption = Global.GetString(typeof(RestoreDatabaseGeneralEditControl), "Destination");
                    gc.VisibleIndex = 2;
                    SetColumnOptions(gc, false);
                    gridView.OptionsSelection.MultiSelect = false;
                    gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                    gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
                    gridView.OptionsBehavior.Editable = true;
                    // Buttons are always drawn, so the browse button is visible without first
                    // focusing the cell.
                    gridView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
                }
                finally 
                {
                    // EndUpdate and EndInit run in finally, so the view is not left locked if a
                    // column setup throws.
                    gridView.EndUpdate();
                    gridView.EndInit();
                }
            }

        }

        #region Private

        [Flags]
        private enum EnumGrids
        {
            Backups = 1, AttachedFiles = 2
        }

        /// <summary>
        /// Disposes the designer components, the database list object and the template view, and
        /// drops the list's entry from the live cache by its location.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_databaseShowListTrl != null)
                {
                    var databaseShowListTrl = _databaseShowListTrl;
                    // The field is cleared before disposal, so this control holds no reference to
                    // the list once it is disposed.
                    _databaseShowListTrl = null;
                    if (!databaseShowListTrl.Disposed)
                    {
                        databaseShowListTrl.Dispose();
                    }

                    // Runs even when the list was already disposed, so the cache entry is dropped
                    // in both cases.
                    Cache.LiveCache.InvalidateCache(databaseShowListTrl.Location, false);

                    if (_origGridInfoSourseRestoreColumns != null)
                        _origGridInfoSourseRestoreColumns.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Designer generated code

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreDatabaseGeneralEditControl));
            this.pnlGridGeneral = new DevExpress.XtraEditors.PanelControl();
            this.pnlRestoreSource = new DevExpress.XtraEditors.PanelControl();
            this._pnlSources = new DevExpress.XtraEditors.PanelControl();
            this._pnlSourceDBs = new DevExpress.XtraEditors.PanelControl();
            this._pnlSourceDevices = new DevExpress.XtraEditors.PanelControl();
            this._sourceMediaSelectionDevices = new SourceMediaSelectionControl();
            this._pnlSourceFiles = new DevExpress.XtraEditors.PanelControl();
            this._sourceMediaSelectionFiles = new SourceMediaSelectionControl();
            this._rgSourceType = new DevExpress.XtraEditors.RadioGroup();
            this.m_splitterFiles = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this._xtraTabControl = new DevExpress.XtraTab.XtraTabControl();
            this._xtraTabPageSources = new DevExpress.XtraTab.XtraTabPage();
            this.gridInfo = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this._xtraTabPageFiles = new DevExpress.XtraTab.XtraTabPage();
            this.m_gridFiles = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGridGeneral)).BeginInit();
            this.pnlGridGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRestoreSource)).BeginInit();
            this.pnlRestoreSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pnlSources)).BeginInit();
            this._pnlSources.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceDBs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceDevices)).BeginInit();
            this._pnlSourceDevices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceFiles)).BeginInit();
            this._pnlSourceFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rgSourceType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._xtraTabControl)).BeginInit();
            this._xtraTabControl.SuspendLayout();
            this._xtraTabPageSources.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).BeginInit();
            this._xtraTabPageFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlGridGeneral
            // 
            this.pnlGridGeneral.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGridGeneral.Controls.Add(this.pnlRestoreSource);
            this.pnlGridGeneral.Controls.Add(this.m_splitterFiles);
            this.pnlGridGeneral.Controls.Add(this._xtraTabControl);
            resources.ApplyResources(this.pnlGridGeneral, "pnlGridGeneral");
            this.helpTopicProvider.SetHelpFile(this.pnlGridGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlGridGeneral, "");
            this.pnlGridGeneral.Name = "pnlGridGeneral";
            // 
            // pnlRestoreSource
            // 
            this.pnlRestoreSource.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlRestoreSource.Controls.Add(this._pnlSources);
            this.pnlRestoreSource.Controls.Add(this._rgSourceType);
            resources.ApplyResources(this.pnlRestoreSource, "pnlRestoreSource");
            this.helpTopicProvider.SetHelpFile(this.pnlRestoreSource, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlRestoreSource, "");
            this.pnlRestoreSource.Name = "pnlRestoreSource";
            // 
            // _pnlSources
            // 
            this._pnlSources.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._pnlSources.Controls.Add(this._pnlSourceDBs);
            this._pnlSources.Controls.Add(this._pnlSourceDevices);
            this._pnlSources.Controls.Add(this._pnlSourceFiles);
            resources.ApplyResources(this._pnlSources, "_pnlSources");
            this.helpTopicProvider.SetHelpFile(this._pnlSources, "");
            this.helpTopicProvider.SetHelpTopic(this._pnlSources, "");
            this._pnlSources.Name = "_pnlSources";
            // 
            // _pnlSourceDBs
            // 
            this._pnlSourceDBs.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this._pnlSourceDBs, "_pnlSourceDBs");
            this.helpTopicProvider.SetHelpFile(this._pnlSourceDBs, "");
            this.helpTopicProvider.SetHelpTopic(this._pnlSourceDBs, "");
            this._pnlSourceDBs.Name = "_pnlSourceDBs";
            // 
            // _pnlSourceDevices
            // 
            resources.ApplyResources(this._pnlSourceDevices, "_pnlSourceDevices");
            this._pnlSourceDevices.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._pnlSourceDevices.Controls.Add(this._sourceMediaSelectionDevices);
            this.helpTopicProvider.SetHelpFile(this._pnlSourceDevices, "");
            this.helpTopicProvider.SetHelpTopic(this._pnlSourceDevices, "");
            this._pnlSourceDevices.Name = "_pnlSourceDevices";
            // 
            // _sourceMediaSelectionDevices
            // 
            resources.ApplyResources(this._sourceMediaSelectionDevices, "_sourceMediaSelectionDevices");
            this.helpTopicProvider.SetHelpFile(this._sourceMediaSelectionDevices, "");
            this.helpTopicProvider.SetHelpTopic(this._sourceMediaSelectionDevices, "");
            this._sourceMediaSelectionDevices.Name = "_sourceMediaSelectionDevices";
            // 
            // _pnlSourceFiles
            // 
            resources.ApplyResources(this._pnlSourceFiles, "_pnlSourceFiles");
            this._pnlSourceFiles.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._pnlSourceFiles.Controls.Add(this._sourceMediaSelectionFiles);
            this.helpTopicProvider.SetHelpFile(this._pnlSourceFiles, "");
            this.helpTopicProvider.SetHelpTopic(this._pnlSourceFiles, "");
            this._pnlSourceFiles.Name = "_pnlSourceFiles";
            // 
            // _sourceMediaSelectionFiles
            // 
            resources.ApplyResources(this._sourceMediaSelectionFiles, "_sourceMediaSelectionFiles");
            this.helpTopicProvider.SetHelpFile(this._sourceMediaSelectionFiles, "");
            this.helpTopicProvider.SetHelpTopic(this._sourceMediaSelectionFiles, "");
            this._sourceMediaSelectionFiles.Name = "_sourceMediaSelectionFiles";
            // 
            // _rgSourceType
            // 
            resources.ApplyResources(this._rgSourceType, "_rgSourceType");
            this.helpTopicProvider.SetHelpFile(this._rgSourceType, "");
            this.helpTopicProvider.SetHelpTopic(this._rgSourceType, "");
            this._rgSourceType.Name = "_rgSourceType";
            this._rgSourceType.Properties.EditValueChanged += new System.EventHandler(this.OnSourceTypesEditValueChanged);
            // 
            // m_splitterFiles
            // 
            this.m_splitterFiles.AnimationDelay = 20;
            this.m_splitterFiles.AnimationStep = 20;
            this.m_splitterFiles.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.m_splitterFiles.CollapseEnabled = false;
            this.m_splitterFiles.Control1 = this.pnlRestoreSource;
            this.m_splitterFiles.Control2 = this._xtraTabControl;
            this.m_splitterFiles.ControlHost = this.pnlGridGeneral;
            this.m_splitterFiles.ControlToHide = null;
            resources.ApplyResources(this.m_splitterFiles, "m_splitterFiles");
            this.m_splitterFiles.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.m_splitterFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.m_splitterFiles, "");
            this.m_splitterFiles.HotColor = System.Drawing.Color.Lavender;
            this.m_splitterFiles.Name = "m_splitterFiles";
            this.m_splitterFiles.TabStop = false;
            this.m_splitterFiles.UseAnimations = false;
            this.m_splitterFiles.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // _xtraTabControl
            // 
            resources.ApplyResources(this._xtraTabControl, "_xtraTabControl");
            this.helpTopicProvider.SetHelpFile(this._xtraTabControl, "");
            this.helpTopicProvider.SetHelpTopic(this._xtraTabControl, "");
            this._xtraTabControl.Name = "_xtraTabControl";
            this._xtraTabControl.SelectedTabPage = this._xtraTabPageSources;
            this._xtraTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this._xtraTabPageSources,
            this._xtraTabPageFiles});
            // 
            // _xtraTabPageSources
            // 
            this._xtraTabPageSources.Controls.Add(this.gridInfo);
            this.helpTopicProvider.SetHelpFile(this._xtraTabPageSources, "");
            this.helpTopicProvider.SetHelpTopic(this._xtraTabPageSources, "");
            this._xtraTabPageSources.Name = "_xtraTabPageSources";
            resources.ApplyResources(this._xtraTabPageSources, "_xtraTabPageSources");
            // 
            // gridInfo
            // 
            this.gridInfo.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
            resources.ApplyResources(this.gridInfo, "gridInfo");
            this.gridInfo.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridInfo.ColumnAutoWidth = false;
            this.gridInfo.ConfirmationRowDeletion = false;
            this.gridInfo.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.gridInfo, "");
            this.gridInfo.Name = "gridInfo";
            this.gridInfo.ResetPropertyEditableOnThis = null;
            this.gridInfo.ShowContextMenu = false;
            this.gridInfo.ShowNavigatorPanelEditButtons = true;
            this.gridInfo.UseEmbeddedNavigator = false;
            // 
            // _xtraTabPageFiles
            // 
            this._xtraTabPageFiles.Controls.Add(this.m_gridFiles);
            this.helpTopicProvider.SetHelpFile(this._xtraTabPageFiles, "");
            this.helpTopicProvider.SetHelpTopic(this._xtraTabPageFiles, "");
            this._xtraTabPageFiles.Name = "_xtraTabPageFiles";
            resources.ApplyResources(this._xtraTabPageFiles, "_xtraTabPageFiles");
            // 
            // m_gridFiles
            // 
            this.m_gridFiles.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
            this.m_gridFiles.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.m_gridFiles.ConfirmationRowDeletion = false;
            this.m_gridFiles.Connection = null;
            resources.ApplyResources(this.m_gridFiles, "m_gridFiles");
            this.helpTopicProvider.SetHelpFile(this.m_gridFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.m_gridFiles, "");
            this.m_gridFiles.Name = "m_gridFiles";
            this.m_gridFiles.ResetPropertyEditableOnThis = null;
            this.m_gridFiles.ShowContextMenu = false;
            this.m_gridFiles.ShowNavigatorPanelEditButtons = true;
            this.m_gridFiles.UseEmbeddedNavigator = false;
            // 
            // RestoreDatabaseGeneralEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlGridGeneral);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseGeneralEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pnlGridGeneral)).EndInit();
            this.pnlGridGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlRestoreSource)).EndInit();
            this.pnlRestoreSource.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pnlSources)).EndInit();
            this._pnlSources.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceDBs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceDevices)).EndInit();
            this._pnlSourceDevices.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pnlSourceFiles)).EndInit();
            this._pnlSourceFiles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._rgSourceType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._xtraTabControl)).EndInit();
            this._xtraTabControl.ResumeLayout(false);
            this._xtraTabPageSources.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridInfo)).EndInit();
            this._xtraTabPageFiles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_gridFiles)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        #endregion Designer generated code

        #endregion Private

        #region Fields
        private System.ComponentModel.IContainer components;
        private PanelControl pnlGridGeneral;
        private PanelControl pnlRestoreSource;
        /// <summary>
        /// Backup-set grid on the Sources tab; ActivateGridBackups supplies its columns.
        /// </summary>
        private BaseGridControl gridInfo;
        /// <summary>
        /// Attached-files grid on the Files tab, filled by RefreshFilesGrid.
        /// </summary>
        private BaseGridControl m_gridFiles;
        private BaseSplitterControl m_splitterFiles;
        /// <summary>
        /// Source-type radio group; InitializeComponent wires its EditValueChanged to
        /// OnSourceTypesEditValueChanged.
        /// </summary>
        private RadioGroup _rgSourceType;
        private PanelControl _pnlSources;
        private PanelControl _pnlSourceDevices;
        private PanelControl _pnlSourceFiles;
        private PanelControl _pnlSourceDBs;
        /// <summary>
        /// Media selectors inside the device and file panels. Activate sets up both, and both raise
        /// SourcesChanged.
        /// </summary>
        private SourceMediaSelectionControl _sourceMediaSelectionDevices;
        private SourceMediaSelectionControl _sourceMediaSelectionFiles;
        private DevExpress.XtraTab.XtraTabControl _xtraTabControl;
        private DevExpress.XtraTab.XtraTabPage _xtraTabPageSources;
        /// <summary>
        /// Files tab, removed on the first Activate when UseLiteSpeed is off.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage _xtraTabPageFiles;
        #endregion
    }

}
