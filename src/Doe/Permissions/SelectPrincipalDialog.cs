/*
 * Modal dialog that lists principals in a grid with a checkbox column, closing with OK, or with
 * Cancel from the Cancel button or Escape. LoadPrincipals binds the list and then calls SetUpGrid.
 * SetUpGrid builds a hidden template GridView with four columns, copies its layout into the grid's
 * main view through SynchronizeData, and hooks a cell-draw handler that shows an icon in place of
 * the PrincipalType text. Each checkbox change closes the editor at once, so the ticked state is
 * posted to the bound row while the dialog is still open.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// Dialog for selecting user and roles.
    /// </summary>
    public sealed class SelectPrincipalDialog : BaseFormModal
    {
        private IContainer components;
        private BaseGridControl PrincipalGrid;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;
        private GridView _origView;

        #region FormDispose and initialization

        /// <summary>
        /// Also disposes the template view from SetUpGrid; _origView is still null if
        /// LoadPrincipals was never called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (_origView != null)
                {
                    _origView.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPrincipalDialog));
            this.PrincipalGrid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.PrincipalGrid)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            this.PrincipalGrid.AllowCardView = false;
            this.PrincipalGrid.AllowCompare = false;
            this.PrincipalGrid.AllowDeleteRow = false;
            this.PrincipalGrid.AllowFilter = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.AllowFooter = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.AllowGridView = true;
            this.PrincipalGrid.AllowGroup = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.AllowInsertRow = false;
            this.PrincipalGrid.AllowOpenAsChart = false;
            this.PrincipalGrid.AllowOpenInPivotGrid = false;
            this.PrincipalGrid.AllowOpenInReportDesigner = false;
            this.PrincipalGrid.AllowOpenInTableBrowser = false;
            this.PrincipalGrid.AllowPreview = false;
            this.PrincipalGrid.AllowSaveToXSD = false;
            this.PrincipalGrid.AllowSort = Quest.Toad.Grid.SettingOverride.@true;
            resources.ApplyResources(this.PrincipalGrid, "PrincipalGrid");
            this.PrincipalGrid.AutoBestFit = Quest.Toad.Grid.SettingOverride.@true;
            this.PrincipalGrid.AutoPopulateColumns = true;
            this.PrincipalGrid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.PrincipalGrid.ColumnAutoWidth = true;
            this.PrincipalGrid.ColumnHints = false;
            this.PrincipalGrid.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.Connection = null;
            this.PrincipalGrid.DataSource = null;
            this.PrincipalGrid.DisposeOldSource = false;
            this.PrincipalGrid.Editable = false;
            this.PrincipalGrid.ForceReadAll = false;
            this.PrincipalGrid.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.PrincipalGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.PrincipalGrid, "");
            this.PrincipalGrid.Name = "PrincipalGrid";
            this.PrincipalGrid.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.ShowContextMenu = false;
            this.PrincipalGrid.ShowLineNumbers = false;
            this.PrincipalGrid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.@false;
            this.PrincipalGrid.ShowNavigatorPanelEditButtons = false;
            this.PrincipalGrid.ShowNotNullIndicator = false;
            this.PrincipalGrid.ShowPreview = false;
            this.PrincipalGrid.ShowRowState = false;
            this.PrincipalGrid.UseEmbeddedNavigator = false;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.globalImageListManager.SetGlobalImages(this.btnOk, null);
            this.helpTopicProvider.SetHelpFile(this.btnOk, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
            this.btnOk.Name = "btnOk";
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.PrincipalGrid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SelectPrincipalDialog";
            this.Opacity = 1;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.PrincipalGrid)).EndInit();
            this.ResumeLayout(false);

        }

        public SelectPrincipalDialog()
        {
            InitializeComponent();
            // Escape gives the same Cancel result as the Cancel button.
            KeyEscapePressed += new Quest.Toad.SqlServer.Doe.Base.KeyPressedEventHandler(SelectPrincipalDialog_KeyEscapePressed);
        }

        void SelectPrincipalDialog_KeyEscapePressed(object source, EventArgs arg)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        /// <summary>
        /// Binds the list first, then builds the columns, so the live view has rows when the
        /// template layout is copied onto it.
        /// </summary>
        public void LoadPrincipals(List<PrincipalProperties> principals)
        {
            PrincipalGrid.DataSource = principals;
            SetUpGrid();
        }

        /// <summary>
        /// Returns null when the grid's main view is not a GridView, because of the "as" cast.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gridView
        {
            get { return this.PrincipalGrid.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView; }
        }

        private void SetUpGrid()
        {
            // This view is never displayed; only its columns and options are copied into the live
            // view by SynchronizeData.
            _origView = new DevExpress.XtraGrid.Views.Grid.GridView();
            _origView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                            new DevExpress.XtraGrid.Columns.GridColumn(),
                            new DevExpress.XtraGrid.Columns.GridColumn(),
                            new DevExpress.XtraGrid.Columns.GridColumn(),
                            new DevExpress.XtraGrid.Columns.GridColumn()});

            GridColumn column = _origView.Columns[0];

            // Field names must match property names on the bound PrincipalProperties rows;
            // gridView_CustomDrawCell also compares against the "PrincipalType" string.
            column.FieldName = "IsSelected";
            column.Caption = " ";
            column.VisibleIndex = 0;

            RepositoryItemCheckEdit selectCheckEdit = new RepositoryItemCheckEdit();

            selectCheckEdit.EditValueChanged += (new EventHandler(SelectedCheckEdit_EditValueChanged));

            column.ColumnEdit = selectCheckEdit;
            column.Width = 10;
            // Passing false makes this the only writable column; the other three are set
            // read-only.
            SetColumnOptions(column, false);

            column = _origView.Columns[1];
            // This column's text is replaced by a 16x16 icon, so its width is pinned at 20 pixels.
            column.FieldName = "PrincipalType";
            column.Caption = " ";
            column.VisibleIndex = 1;

            SetColumnOptions(column, true);
            column.OptionsColumn.FixedWidth = true;
            column.OptionsColumn.AllowSize = false;
            column.Width = 20;
            column.MaxWidth = 20;
            column.MinWidth = 20;

            column = _origView.Columns[2];
            column.FieldName = "PrincipalName";
            column.Caption = Global.GetString(typeof(SelectPrincipalDialog), "Name");
            column.VisibleIndex = 2;

            SetColumnOptions(column, true);

            column = _origView.Columns[3];
            column.FieldName = "PrincipalTypeDesc";
            column.Caption = Global.GetString(typeof(SelectPrincipalDialog), "Type");
            column.VisibleIndex = 3;

            SetColumnOptions(column, true);

            // Copies the template's columns and settings into the live view; the options set below
            // apply to the live view directly.
            this.gridView.SynchronizeData(_origView);

            this.gridView.OptionsSelection.MultiSelect = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = true;

            this.gridView.OptionsBehavior.Editable = true;
            // Both the view and the grid wrapper are made editable here, because the designer set
            // the grid's Editable to false and the checkbox column could not otherwise be toggled.
            this.PrincipalGrid.Editable = true;
            gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(gridView_CustomDrawCell);
        }

        /// <summary>
        /// Chooses an image index from whether the principal is server-level and from its type
        /// code, draws it at the cell's top-left, and blanks the text. Example: a server principal
        /// of type "R" whose Trl is a ServerRoleTrl uses that role's ImageIndex instead of 775,
        /// while a non-server principal of type "A" gets 775 and any other non-server type except
        /// "R" gets 114.
        /// </summary>
        void gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == "PrincipalType")
            {
                // Assumes each row is a PrincipalProperties, as bound by LoadPrincipals.
                PrincipalProperties principal = (PrincipalProperties)this.gridView.GetRow(e.RowHandle);
                int image = 694;

                if (principal.IsServerPrincipal)
                {
                    if (principal.PrincipalType == "E")
                    {
                        image = 715;
                    }
                    else if (principal.PrincipalType == "R")
                    {
                        image = 775;
                        ServerRoleTrl role = principal.Trl as ServerRoleTrl;
                        if (role != null)
                        {
                            image = role.ImageIndex;
                        }

                    }
                    else
                    {
                        image = 428;
                    }
                }
                else
                {
                    if (principal.PrincipalType == "R")
                    {
                        image = 104;
                    }
                    else if (principal.PrincipalType == "A")
                    {
                        image = 775;
                    }
                    else
                    {
                        image = 114;
                    }
                }
                Image im = GlobalImageListManager.ImageList.Images[image];
                e.Graphics.DrawImage(im, new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16));
                // An empty display text leaves only the icon in the cell.
                e.DisplayText = "";
            }
        }

        /// <summary>
        /// Closing the editor on each value change posts the checkbox value right away, rather than
        /// waiting for focus to leave the cell.
        /// </summary>
        private void SelectedCheckEdit_EditValueChanged(object sender, EventArgs e)
        {
            this.PrincipalGrid.GridView.CloseEditor();
        }

        /// <summary>
        /// readOnly sets both ReadOnly and the opposite AllowEdit. Every column loses sorting and
        /// filtering but keeps resizing, grouping and merging.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, Boolean readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.True;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.True;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }

    }
}
