/*
 * Shows what a backup device holds for a restore: backup media properties in a property grid, and
 * a read-only grid of source backup sets. The constructor only stores its inputs. FillProperties
 * must be called afterwards to build a RestoreDatabaseDeviceContentsProperties object, bind both
 * grids and lay out the grid's columns. If loading fails it shows the message and closes the form.
 * The form also closes from the Close button, from Escape, or from any key press.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Plugin;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Grid;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public class RestoreDatabaseDeviceContentsEditForm : BaseFormModal
    {
        private IContainer components;
        private BaseGridControl gridInfo;
        private PanelControl pnlDeviceContents;
        private SimpleButton btnClose;
        private BaseSplitterControl baseSplitterDeviceContents;
        private BasePropertyGrid gridContents;
        private ITrl _trl;
        private bool _lsInstall;
        /// <summary>
        /// The grid's live main view, fetched again on each column setup.
        /// </summary>
        private GridView _gridInfoSourseRestoreColumns;
        /// <summary>
        /// A separate template view whose columns are copied into the live view; it is not in the
        /// components container, so Dispose frees it by hand.
        /// </summary>
        private GridView _origGridInfoSourseRestoreColumns;
        private RestoreDatabaseBackupMediaSourceProperties _mediaSourceProperties;
        private RestoreDatabaseDeviceContentsProperties _deviceContentsProperties;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Needed because the template view is created in code and is not owned by the
                // designer's components.
                if (_origGridInfoSourseRestoreColumns != null)
                {
                    _origGridInfoSourseRestoreColumns.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreDatabaseDeviceContentsEditForm));
            this.gridInfo = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.pnlDeviceContents = new DevExpress.XtraEditors.PanelControl();
            this.gridContents = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.baseSplitterDeviceContents = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDeviceContents)).BeginInit();
            this.pnlDeviceContents.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridInfo
            // 
            this.gridInfo.AllowCardView = true;
            this.gridInfo.AllowDeleteRow = true;
            this.gridInfo.AllowFilter = SettingOverride.Enable;
            this.gridInfo.AllowFooter = SettingOverride.Enable;
            this.gridInfo.AllowGridView = true;
            this.gridInfo.AllowGroup = SettingOverride.Disable;
            this.gridInfo.AllowInsertRow = true;
            this.gridInfo.AllowOpenAsChart = false;
            this.gridInfo.AllowOpenInPivotGrid = false;
            this.gridInfo.AllowOpenInReportDesigner = false;
            this.gridInfo.AllowOpenInTableBrowser = false;
            this.gridInfo.AllowPreview = false;
            this.gridInfo.AllowSaveToXSD = true;
            this.gridInfo.AllowSort = SettingOverride.Enable;
            this.gridInfo.AutoBestFit = SettingOverride.Enable;
            this.gridInfo.AutoPopulateColumns = true;
            resources.ApplyResources(this.gridInfo, "gridInfo");
            this.gridInfo.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridInfo.ColumnAutoWidth = false;
            this.gridInfo.ColumnHints = false;
            this.gridInfo.CommitButtonBatchPanel = SettingOverride.Disable;
            this.gridInfo.Connection = null;
            this.gridInfo.DataSource = null;
            this.gridInfo.DisposeOldSource = false;
            this.gridInfo.Editable = false;
            this.gridInfo.ForceReadAll = false;
            this.gridInfo.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.gridInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.gridInfo, "");
            this.gridInfo.Name = "gridInfo";
            this.gridInfo.ShowBatchPanel = SettingOverride.Disable;
            this.gridInfo.ShowContextMenu = false;
            this.gridInfo.ShowLineNumbers = false;
            this.gridInfo.ShowNavigatorPanel = SettingOverride.Disable;
            this.gridInfo.ShowNavigatorPanelEditButtons = true;
            this.gridInfo.ShowPreview = false;
            this.toolTip.SetSuperTip(this.gridInfo, null);
            this.gridInfo.UseEmbeddedNavigator = false;
            // 
            // pnlDeviceContents
            // 
            resources.ApplyResources(this.pnlDeviceContents, "pnlDeviceContents");
            this.pnlDeviceContents.Controls.Add(this.gridContents);
            this.pnlDeviceContents.Controls.Add(this.baseSplitterDeviceContents);
            this.pnlDeviceContents.Controls.Add(this.gridInfo);
            this.helpTopicProvider.SetHelpFile(this.pnlDeviceContents, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlDeviceContents, "");
            this.pnlDeviceContents.Name = "pnlDeviceContents";
            this.toolTip.SetSuperTip(this.pnlDeviceContents, null);
            // 
            // gridContents
            // 
            resources.ApplyResources(this.gridContents, "gridContents");
            this.helpTopicProvider.SetHelpFile(this.gridContents, "");
            this.helpTopicProvider.SetHelpTopic(this.gridContents, "");
            this.gridContents.Name = "gridContents";
            this.gridContents.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.gridContents, null);
            this.gridContents.ToolbarVisible = false;
            // 
            // baseSplitterDeviceContents
            // 
            this.baseSplitterDeviceContents.AnimationDelay = 20;
            this.baseSplitterDeviceContents.AnimationStep = 20;
            this.baseSplitterDeviceContents.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.baseSplitterDeviceContents.CollapseEnabled = true;
            this.baseSplitterDeviceContents.Control1 = this.gridContents;
            this.baseSplitterDeviceContents.Control2 = this.gridInfo;
            this.baseSplitterDeviceContents.ControlHost = this.pnlDeviceContents;
            this.baseSplitterDeviceContents.ControlToHide = this.gridInfo;
            resources.ApplyResources(this.baseSplitterDeviceContents, "baseSplitterDeviceContents");
            this.baseSplitterDeviceContents.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.baseSplitterDeviceContents, "");
            this.helpTopicProvider.SetHelpTopic(this.baseSplitterDeviceContents, "");
            this.baseSplitterDeviceContents.HotColor = System.Drawing.Color.Lavender;
            this.baseSplitterDeviceContents.Name = "baseSplitterDeviceContents";
            this.toolTip.SetSuperTip(this.baseSplitterDeviceContents, null);
            this.baseSplitterDeviceContents.TabStop = false;
            this.baseSplitterDeviceContents.UseAnimations = false;
            this.baseSplitterDeviceContents.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnClose, "");
            this.helpTopicProvider.SetHelpTopic(this.btnClose, "");
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // RestoreDatabaseDeviceContentsEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.pnlDeviceContents);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseDeviceContentsEditForm";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.pnlDeviceContents)).EndInit();
            this.pnlDeviceContents.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public RestoreDatabaseDeviceContentsEditForm(ITrl trl, RestoreDatabaseBackupMediaSourceProperties mediaSourceProperties, bool lsInstall)
        {
            // The designer layout has to exist before the button text and key handlers below are
            // set on it.
            InitializeComponent();

            // Nothing is loaded here; these values are used only when FillProperties builds the
            // properties object.
            _lsInstall = lsInstall;
            _trl = trl;
            _mediaSourceProperties = mediaSourceProperties;

            this.Text = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Device Contents");

            btnClose.Text = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Close");

            KeyEscapePressed += RestoreDatabaseDeviceContentsEditForm_KeyEscapePressed;
            KeyPress += RestoreDatabaseDeviceContentsEditForm_KeyPress;
        }

        /// <summary>
        /// Replacing the object here affects only later FillProperties calls, not data already
        /// shown.
        /// </summary>
        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        /// <summary>
        /// Returns true once both grids are bound and the columns are set up, and false after
        /// showing the failure message and closing the form.
        /// </summary>
        public bool FillProperties()
        {
            _deviceContentsProperties = new RestoreDatabaseDeviceContentsProperties(_trl, _mediaSourceProperties, _lsInstall);
            String msg = string.Empty;
            // The properties object does the loading and fills msg with the text shown to the user
            // when it reports failure.
            if (_deviceContentsProperties.FillProperties(out msg))
            {
                // The property grid shows the media properties, and the row grid lists the source
                // files from the same load.
                gridContents.SelectedObject = _deviceContentsProperties.BackupMediaProperties;
                gridInfo.DataSource = _deviceContentsProperties.ListSourceFile;
                ActivationGridRSourses();
            }
            else
            {
                Gui.Confirmations.ConfirmationForm.Show(Gui.Confirmations.ConfirmationButtons.OK, this.Text, msg);
                this.Close();
                // By this point the form has already been closed, so false tells the caller there
                // is nothing to show.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets up the grid's columns from a template view and then limits selection to one focused
        /// row.
        /// </summary>
        private void ActivationGridRSourses()
        {
            // The cast assumes the grid's main view is a GridView.
            _gridInfoSourseRestoreColumns = (GridView)gridInfo.GridControl.MainView;

            _gridInfoSourseRestoreColumns.SynchronizeData(_origGridInfoSourseRestoreColumns);

           
                // A new template is built on each call, with no reuse of an earlier one.
                _origGridInfoSourseRestoreColumns = new GridView();
                // Sixteen blank columns are created up front; the blocks below set each one by
                // index.
                _origGridInfoSourseRestoreColumns.Columns.AddRange(new[] 
                    {
                        new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), 
                        new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), 
                        new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(),
                        new GridColumn()
                    });

                GridColumn gridColumn = _origGridInfoSourseRestoreColumns.Columns[0];
                // FieldName has to match the property name on the items in ListSourceFile for the
                // column to show data.
                gridColumn.FieldName = "Name";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Name");
                gridColumn.VisibleIndex = 0;
                // Every column goes through SetColumnOptions with read-only set, so none of them
                // can be edited.
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[1];
                gridColumn.FieldName = "BackupSetDescription";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Description");
                gridColumn.VisibleIndex = 1;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[2];
                gridColumn.FieldName = "Component";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Component");
                gridColumn.VisibleIndex = 2;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[3];
                gridColumn.FieldName = "ServerName";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Server");
                gridColumn.VisibleIndex = 3;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[4];
                gridColumn.FieldName = "DatabaseName";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Database");
                gridColumn.VisibleIndex = 4;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[5];
                gridColumn.FieldName = "Position";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Position");
                gridColumn.VisibleIndex = 5;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[6];
                gridColumn.FieldName = "FirstLSN";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "First LSN");
                gridColumn.VisibleIndex = 6;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[7];
                gridColumn.FieldName = "LastLSN";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Last LSN");
                gridColumn.VisibleIndex = 7;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[8];
                // The field name is matched exactly as spelled here against the data item's
                // property.
                gridColumn.FieldName = "ChekpointLSN";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Chekpoint LSN");
                gridColumn.VisibleIndex = 8;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[9];
                gridColumn.FieldName = "FullLSN";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Full LSN");
                gridColumn.VisibleIndex = 9;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[10];
                gridColumn.FieldName = "BackupStartDate";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Start Date");
                gridColumn.VisibleIndex = 10;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[11];
                gridColumn.FieldName = "BackupFinishDate";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Finish Date");
                gridColumn.VisibleIndex = 13;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[12];
                gridColumn.FieldName = "BackupSize";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Size");
                gridColumn.VisibleIndex = 12;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[13];
                gridColumn.FieldName = "UserName";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "UserName");
                gridColumn.VisibleIndex = 13;
                SetColumnOptions(gridColumn, true);

                gridColumn = _origGridInfoSourseRestoreColumns.Columns[14];
                gridColumn.FieldName = "DateExpiration";
                gridColumn.Caption = Global.GetString(typeof(RestoreDatabaseDeviceContentsEditForm), "Expiration");
                gridColumn.VisibleIndex = 14;
                SetColumnOptions(gridColumn, true);

                // Copies the finished template's column setup into the live grid view.
                _gridInfoSourseRestoreColumns.SynchronizeData(_origGridInfoSourseRestoreColumns);

            // One row at a time, highlighted as a whole row rather than as a single focused cell.
            _gridInfoSourseRestoreColumns.OptionsSelection.MultiSelect = false;
            _gridInfoSourseRestoreColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridInfoSourseRestoreColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
            // Editing is allowed at the view level, but the read-only columns still block every
            // cell edit.
            _gridInfoSourseRestoreColumns.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// Passing true gives ReadOnly on and AllowEdit off; passing false reverses both. Resizing
        /// stays on, and grouping, merging, filtering and sorting are turned off whatever the flag.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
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

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void RestoreDatabaseDeviceContentsEditForm_KeyEscapePressed(object source, EventArgs arg)
        {
            Close();
        }

        /// <summary>
        /// Any character key closes the form, not only Escape.
        /// </summary>
        private void RestoreDatabaseDeviceContentsEditForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            Close();
        }
    }
}
