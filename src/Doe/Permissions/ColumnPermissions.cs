/*
 * A modal dialog that lists columns with Grant, With Grant and Deny check boxes for one
 * permission, whose name is shown in a label. LoadColumns binds the caller's ColumnProperties
 * list, and the check boxes edit those bound objects in place. SetUpGrid defines the four columns
 * on a separate template view and copies them into the grid's main view. Each check box commits
 * its change as soon as it is toggled.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraEditors.ViewInfo;
using Quest.Toad.Util;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    public sealed class ColumnPermissions : BaseFormModal
    {
        /// <summary>
        /// Set only through the Columns property; LoadColumns binds its own argument directly.
        /// </summary>
        private List<ColumnProperties> _columns;
        private GridView _gridView;
        /// <summary>
        /// A template view that holds the column layout SetUpGrid copies into _gridView; this form
        /// owns it and disposes it in Dispose.
        /// </summary>
        private GridView _origView;
        private IContainer components;
        private SimpleButton btnCancel;
        private SimpleButton btnOk;
        private BaseGridControl ColumnsGrid;
        private LabelControl labelControl1;
        private LabelControl labelPermissionName;

        public ColumnPermissions()
        {
            InitializeComponent();
            KeyEscapePressed += new KeyPressedEventHandler(ColumnPermissions_KeyEscapePressed);
        }

        /// <summary>
        /// Escape closes the dialog with a Cancel result.
        /// </summary>
        private void ColumnPermissions_KeyEscapePressed(object source, EventArgs arg)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public List<ColumnProperties> Columns
        {
            get{ return _columns; } 
            set{ _columns = value; }
        }

        /// <summary>
        /// Kept in the label's Text rather than in a separate field.
        /// </summary>
        public string PermissionName
        {
            get { return labelPermissionName.Text; }
            set { labelPermissionName.Text = value; }
        }

        /// <summary>
        /// Can be called again with a new list; each call rebinds the grid and rebuilds the column
        /// layout.
        /// </summary>
        public void LoadColumns(List<ColumnProperties> columns)
        {
            ColumnsGrid.DataSource = columns;
            SetUpGrid();
        }

        private void SetUpGrid()
        {
            _gridView = (GridView)ColumnsGrid.GridControl.MainView;
            _gridView.SynchronizeData(_origView);
            // A fresh template is made on each call, so its four columns are defined in full
            // below.
            _origView = new GridView();
            _origView.Columns.AddRange(new GridColumn[]
            {
                new GridColumn(), 
                new GridColumn(), 
                new GridColumn(),
                new GridColumn()
            });

            GridColumn gc1 = _origView.Columns[0];
            gc1.FieldName = "ColumnName";
            gc1.Caption = Global.GetString(GetType(), "Column Name");
            gc1.VisibleIndex = 0;
            // ColumnName is read-only, so only the three permission flags can change.
            SetColumnOptions(gc1, true);

            GridColumn gc2 = _origView.Columns[1];
            gc2.FieldName = "Grant";
            gc2.Caption = Global.GetString(GetType(), "Grant");
            gc2.AppearanceHeader.Options.UseTextOptions = true;
            gc2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc2.VisibleIndex = 1;
            var checkEdit1 = new RepositoryItemCheckEdit();
            // Every check editor commits on each change through editor_EditValueChanged.
            checkEdit1.EditValueChanged += new EventHandler(editor_EditValueChanged);
            gc2.ColumnEdit = checkEdit1;
            SetColumnOptions(gc2, false);

            GridColumn gc3 = _origView.Columns[2];
            gc3.FieldName = "With_Grant";
            gc3.Caption = Global.GetString(GetType(), "With Grant");
            gc3.AppearanceHeader.Options.UseTextOptions = true;
            gc3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc3.VisibleIndex = 2;
            var checkEdit2 = new RepositoryItemCheckEdit();
            checkEdit2.EditValueChanged += new EventHandler(editor_EditValueChanged);
            gc3.ColumnEdit = checkEdit2;
            SetColumnOptions(gc3, false);

            GridColumn gc4 = _origView.Columns[3];
            gc4.FieldName = "Deny";
            gc4.Caption = Global.GetString(GetType(), "Deny");
            gc4.AppearanceHeader.Options.UseTextOptions = true;
            gc4.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gc4.VisibleIndex = 3;
            var checkEdit3 = new RepositoryItemCheckEdit();
            checkEdit3.EditValueChanged += new EventHandler(editor_EditValueChanged);
            gc4.ColumnEdit = checkEdit3;
            SetColumnOptions(gc4, false);

            // Copies the template's columns and options into the visible view; the settings after
            // this line apply to the main view directly.
            _gridView.SynchronizeData(_origView);
            _gridView.OptionsSelection.MultiSelect = false;
            _gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridView.OptionsBehavior.Editable = true;
            ColumnsGrid.Editable = true;
        }

        /// <summary>
        /// Closing the editor posts the toggled value to the bound row at once rather than when the
        /// cell loses focus, so pressing OK right after a click keeps the change.
        /// </summary>
        private void editor_EditValueChanged(Object sender, EventArgs e)
        {
            ColumnsGrid.GridView.CloseEditor();
        }

        /// <summary>
        /// AllowEdit stays true even for read-only columns, so the cell can take focus while
        /// ReadOnly blocks changes. Sorting is allowed, while grouping, merging and filtering are
        /// not.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, Boolean readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = true;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
        }

        /// <summary>
        /// _origView is not in components, so it is disposed here separately.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_origView != null)
                {
                    _origView.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid starts with no data source until LoadColumns binds one.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColumnPermissions));
            btnCancel = new SimpleButton();
            btnOk = new SimpleButton();
            ColumnsGrid = new BaseGridControl();
            labelControl1 = new LabelControl();
            labelPermissionName = new LabelControl();
            ((ISupportInitialize)ColumnsGrid).BeginInit();
            SuspendLayout();
            // 
            // toolTip
            // 
            globalImageListManager.SetGlobalImages(toolTip, (string[])null);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            globalImageListManager.SetGlobalImages(btnCancel, (string[])null);
            helpTopicProvider.SetHelpFile(btnCancel, "");
            helpTopicProvider.SetHelpTopic(btnCancel, "");
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            // 
            // btnOk
            // 
            btnOk.DialogResult = DialogResult.OK;
            globalImageListManager.SetGlobalImages(btnOk, (string[])null);
            helpTopicProvider.SetHelpFile(btnOk, "");
            helpTopicProvider.SetHelpTopic(btnOk, "");
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            // 
            // ColumnsGrid
            // 
            ColumnsGrid.AllowCardView = false;
            ColumnsGrid.AllowCompare = false;
            ColumnsGrid.AllowDeleteRow = false;
            ColumnsGrid.AllowFilter = SettingOverride.Default;
            ColumnsGrid.AllowFooter = SettingOverride.Default;
            ColumnsGrid.AllowGridView = true;
            ColumnsGrid.AllowGroup = SettingOverride.False;
            ColumnsGrid.AllowInsertRow = false;
            ColumnsGrid.AllowOpenAsChart = false;
            ColumnsGrid.AllowOpenInPivotGrid = false;
            ColumnsGrid.AllowOpenInReportDesigner = false;
            ColumnsGrid.AllowOpenInTableBrowser = false;
            ColumnsGrid.AllowPreview = false;
            ColumnsGrid.AllowSaveToXSD = false;
            ColumnsGrid.AllowSort = SettingOverride.Default;
            ColumnsGrid.AutoBestFit = SettingOverride.Default;
            ColumnsGrid.AutoPopulateColumns = true;
            ColumnsGrid.AutoValidate = AutoValidate.Disable;
            ColumnsGrid.ColumnAutoWidth = true;
            ColumnsGrid.ColumnHints = false;
            ColumnsGrid.CommitButtonBatchPanel = SettingOverride.False;
            ColumnsGrid.Connection = null;
            ColumnsGrid.DataSource = null;
            ColumnsGrid.DisposeOldSource = false;
            ColumnsGrid.Editable = true;
            ColumnsGrid.ForceReadAll = false;
            ColumnsGrid.ForceSingleClickEditing = false;
            helpTopicProvider.SetHelpFile(ColumnsGrid, "");
            helpTopicProvider.SetHelpTopic(ColumnsGrid, "");
            resources.ApplyResources(ColumnsGrid, "ColumnsGrid");
            ColumnsGrid.Name = "ColumnsGrid";
            ColumnsGrid.ShowBatchPanel = SettingOverride.False;
            ColumnsGrid.ShowContextMenu = false;
            ColumnsGrid.ShowLineNumbers = false;
            ColumnsGrid.ShowNavigatorPanel = SettingOverride.False;
            ColumnsGrid.ShowNavigatorPanelEditButtons = false;
            ColumnsGrid.ShowNotNullIndicator = false;
            ColumnsGrid.ShowPreview = false;
            ColumnsGrid.ShowRowState = false;
            ColumnsGrid.UseEmbeddedNavigator = false;
            // 
            // labelControl1
            // 
            helpTopicProvider.SetHelpFile(labelControl1, "");
            helpTopicProvider.SetHelpTopic(labelControl1, "");
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // 
            // labelPermissionName
            // 
            helpTopicProvider.SetHelpFile(labelPermissionName, "");
            helpTopicProvider.SetHelpTopic(labelPermissionName, "");
            resources.ApplyResources(labelPermissionName, "labelPermissionName");
            labelPermissionName.Name = "labelPermissionName";
            // 
            // ColumnPermissions
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelPermissionName);
            Controls.Add(labelControl1);
            Controls.Add(ColumnsGrid);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            Name = "ColumnPermissions";
            ((ISupportInitialize)ColumnsGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
