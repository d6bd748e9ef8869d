/*
 * Shows a modal dialog that lists a table's columns in a grid, where the user marks rows through
 * the ToAdd column. The constructor builds the form and then calls SetUpGridColumns. That method
 * creates a separate GridView holding six column definitions, binds the caller's list as the data
 * source, applies the visual settings, and synchronizes the grid's main view with that base view.
 * The Load handler then adjusts the main view. Dispose releases the base view together with the
 * designer components.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using System.Resources;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public sealed class SelectTableColumnsDialog : BaseFormModal
    {
        #region Fields
        /// <summary>
        /// Because the grid binds to this same list, edits to ToAdd are made on the caller's
        /// IndexColumnProperties objects.
        /// </summary>
        private List<IndexColumnProperties> _tableColumns;
        /// <summary>
        /// Off-screen view that only carries column definitions for the main view; Dispose frees it
        /// because it is not part of components.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView _baseView;
        #endregion

        #region Constructors
        /// <param name="tableColumns">The source for the grid</param>
        public SelectTableColumnsDialog(List<IndexColumnProperties> tableColumns)
        {
            InitializeComponent();

            // This must run after InitializeComponent, since it uses gridTableColumns, which is
            // created there.
            this.SetUpGridColumns(tableColumns);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Disables grouping, card view, the navigator panel, menus, filtering and column moving,
        /// and keeps single-row selection, so the grid acts as a plain pick list.
        /// </summary>
        private void SetGridVisualSetting()
        {
            DevExpress.XtraGrid.Views.Grid.GridView mainView = (DevExpress.XtraGrid.Views.Grid.GridView)this.gridTableColumns.GridControl.MainView;

            this.gridTableColumns.AllowGroup = Toad.Grid.SettingOverride.False;
            this.gridTableColumns.AllowCardView = false;
            this.gridTableColumns.ShowNavigatorPanel = Toad.Grid.SettingOverride.False;
                                   
            mainView.OptionsMenu.EnableColumnMenu = false;
            mainView.OptionsMenu.EnableFooterMenu = false;
            mainView.OptionsMenu.EnableGroupPanelMenu = false;

            mainView.OptionsBehavior.AutoSelectAllInEditor = true;

            mainView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            mainView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            mainView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            mainView.OptionsView.ShowGroupPanel = false;
            mainView.OptionsCustomization.AllowFilter = false;

            mainView.OptionsSelection.EnableAppearanceFocusedCell = false;
            mainView.OptionsSelection.MultiSelect = false;
            mainView.OptionsNavigation.UseTabKey = true;

            mainView.OptionsCustomization.AllowColumnMoving = false;
            mainView.OptionsCustomization.AllowColumnResizing = true;
        }
        private void SetUpGridColumns(List<IndexColumnProperties> tableColumns)
        {
            _tableColumns = tableColumns;
            DevExpress.XtraGrid.Views.Grid.GridView mainView = (DevExpress.XtraGrid.Views.Grid.GridView)this.gridTableColumns.GridControl.MainView;

            // From the constructor _baseView is still null, so this is skipped; on a repeat call,
            // the main view is first synchronized with the previous base view before a new one
            // replaces it.
            if (_baseView != null)
                mainView.SynchronizeData(_baseView);

            _baseView = new DevExpress.XtraGrid.Views.Grid.GridView();

            _baseView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            new DevExpress.XtraGrid.Columns.GridColumn(),
            new DevExpress.XtraGrid.Columns.GridColumn(),
            new DevExpress.XtraGrid.Columns.GridColumn(),
            new DevExpress.XtraGrid.Columns.GridColumn(),
            new DevExpress.XtraGrid.Columns.GridColumn(),
            new DevExpress.XtraGrid.Columns.GridColumn()});

            DevExpress.XtraGrid.Columns.GridColumn gc = null;

            // ToAdd
            // 
            gc = _baseView.Columns[0];
            gc.FieldName = "ToAdd";
            gc.Caption = "";
            gc.VisibleIndex = 0;
            // The width is fixed at 5, but SetColumnOptions then sets AllowSize back to true; the
            // Load handler turns resizing off again on the main view's first column.
            gc.Width = 5;
            gc.OptionsColumn.FixedWidth = true;
            gc.OptionsColumn.AllowSize = false;
            // Passing false makes this the only editable column; the other five are read-only.
            SetColumnOptions(gc, false);

            // 
            // ColumnName
            //
            gc = _baseView.Columns[1];
            gc.FieldName = "ColumnName";
            gc.Caption = Global.GetString(typeof(SelectTableColumnsDialog), "Name");
            gc.VisibleIndex = 1;
            SetColumnOptions(gc, true);

            // 
            // DataType
            // 
            gc = _baseView.Columns[2];
            gc.FieldName = "DataType";
            gc.Caption = Global.GetString(typeof(SelectTableColumnsDialog), "Data Type");
            gc.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            gc.VisibleIndex = 2;
            SetColumnOptions(gc, true);

            // 
            // Size
            //
            gc = _baseView.Columns[3];
            gc.FieldName = "Size";
            gc.Caption = Global.GetString(typeof(SelectTableColumnsDialog), "Size");
            gc.VisibleIndex = 3;
            SetColumnOptions(gc, true);

            // 
            // Identity
            // 
            gc = _baseView.Columns[4];
            gc.FieldName = "Identity";
            gc.Caption = Global.GetString(typeof(SelectTableColumnsDialog), "Identity");
            gc.VisibleIndex = 4;
            SetColumnOptions(gc, true);

            // 
            // NotNull
            // 
            gc = _baseView.Columns[5];
            gc.FieldName = "NotNull";
            gc.Caption = Global.GetString(typeof(SelectTableColumnsDialog), "Not Null");
            gc.VisibleIndex = 5;
            SetColumnOptions(gc, true);


            gridTableColumns.DataSource = _tableColumns;

            this.SetGridVisualSetting();
            // Brings the main view in line with the columns defined on _baseView; the Load handler
            // depends on this, because it indexes mainView.Columns[0].
            mainView.SynchronizeData(_baseView);
        }

        /// <summary>
        /// Common defaults for each column: no grouping, merging, filtering or sorting, and
        /// resizing allowed; readOnly decides whether cells can be edited.
        /// </summary>
        private void SetColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_baseView != null)
                    _baseView.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Runs when the form loads, after the constructor has synchronized the columns. It hides
        /// the footer and locks the width of the first column, which is ToAdd in the base view.
        /// </summary>
        private void SelectTableColumnsDialog_Load(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView mainView = (DevExpress.XtraGrid.Views.Grid.GridView)this.gridTableColumns.GridControl.MainView;
            mainView.OptionsView.ShowFooter = false;

            // Selection
            DevExpress.XtraGrid.Columns.GridColumn gc = mainView.Columns[0];
            gc.OptionsColumn.AllowSize = false;


        }
        #endregion

        #region Designer Stuff
        private IContainer components;
        private Toad.Controls.ToadLabel labelInfo;
        private Toad.Grid.ToadGridControl gridTableColumns;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        /// <summary>
        /// The buttons' DialogResult values close the modal form with OK or Cancel, and
        /// AcceptButton and CancelButton map Enter and Escape to them; sizes and texts come from
        /// the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectTableColumnsDialog));
            this.labelInfo = new Quest.Toad.Controls.ToadLabel();
            this.gridTableColumns = new Quest.Toad.Grid.ToadGridControl();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, ((string[])(null)));
            // 
            // labelInfo
            // 
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.globalImageListManager.SetGlobalImages(this.labelInfo, ((string[])(null)));
            this.helpTopicProvider.SetHelpFile(this.labelInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.labelInfo, "");
            this.labelInfo.Name = "labelInfo";
            // 
            // gridTableColumns
            // 
            resources.ApplyResources(this.gridTableColumns, "gridTableColumns");
            this.gridTableColumns.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridTableColumns.ConfirmationRowDeletion = true;
            this.gridTableColumns.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.gridTableColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.gridTableColumns, "");
            this.gridTableColumns.Name = "gridTableColumns";
            this.gridTableColumns.ShowContextMenu = false;
            this.gridTableColumns.ShowNavigatorPanelEditButtons = true;
            this.gridTableColumns.UseEmbeddedNavigator = true;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.globalImageListManager.SetGlobalImages(this.buttonOk, ((string[])(null)));
            this.helpTopicProvider.SetHelpFile(this.buttonOk, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonOk, "");
            this.buttonOk.Name = "buttonOk";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.buttonCancel, ((string[])(null)));
            this.helpTopicProvider.SetHelpFile(this.buttonCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonCancel, "");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // SelectTableColumnsDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.gridTableColumns);
            this.Controls.Add(this.labelInfo);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SelectTableColumnsDialog";
            this.Opacity = 1D;
            this.Load += new EventHandler(SelectTableColumnsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
