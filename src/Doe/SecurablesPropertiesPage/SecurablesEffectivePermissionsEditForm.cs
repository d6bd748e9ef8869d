/*
 * Modal dialog that shows the effective permissions of a securable. A property grid is bound to a
 * SecurablesEffectivePermissionsProperties built from the Trl and the securable, and a grid lists
 * its ListEffectivePermissions. The grid's columns are defined on a separate template view and
 * copied into the grid's main view through SynchronizeData; the form owns that template and
 * disposes it. The Column column is shown only for tables and views.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using System.Drawing;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    public class SecurablesEffectivePermissionsEditForm : BaseModalForm
    {
        private GridView _gridPermissionsColumns;
        /// <summary>
        /// Template view that is never displayed; it only carries column definitions for
        /// SynchronizeData and is disposed with the form.
        /// </summary>
        private GridView _origGridPermissionsColumns;
        private ToadObjectType _objectType;
        
        private SecurablesEffectivePermissionsProperties _securablesEffectivePermissionsProperties;

        private IContainer components;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private BasePropertyGrid prGridInfo;
        private BaseGridControl grListPermissions;
        private DevExpress.XtraEditors.LabelControl lblEffectivePermissions;

        private void SecurablesEffectivePermissionsEditForm_Enter(object sender, EventArgs e)
        {
            // Closes with OK as the result, the same result the OK button gives.
            DialogResult = DialogResult.OK;
            Close();
        }

        public SecurablesEffectivePermissionsEditForm(ITrl trl, SecurableObjectProperties securable)
        {
            InitializeComponent();

            Text = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm), "Effective Permissions");
            lblEffectivePermissions.Text = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm),
                                                            "Effective permissions:");
            btnOK.Text = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm), "&Cancel");

            // Must be set before ActivationPermissionsGrid runs, because that method reads it to
            // decide whether the Column column is visible.
            _objectType = securable.TypeObject;

            _securablesEffectivePermissionsProperties = new SecurablesEffectivePermissionsProperties(trl, securable);

            prGridInfo.SelectedObject = _securablesEffectivePermissionsProperties;
            ActivationPermissionsGrid();
        }

        private void ActivationPermissionsGrid()
        {
            // Assumes the grid's main view is a GridView; the cast throws otherwise.
            _gridPermissionsColumns = (GridView) grListPermissions.GridControl.MainView;

            _origGridPermissionsColumns = new GridView();
            _origGridPermissionsColumns.Columns.AddRange(new[]
                                                             {
                                                                 new GridColumn(),
                                                                 new GridColumn()
                                                             });

            GridColumn gc = _origGridPermissionsColumns.Columns[0];
            gc.FieldName = "Permission";
            gc.Caption = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm), "Permission");
            gc.VisibleIndex = 0;
            SetColumnOptions(gc, true);

            gc = _origGridPermissionsColumns.Columns[1];
            gc.FieldName = "Column";
            gc.Caption = Global.GetString(typeof (SecurablesEffectivePermissionsEditForm), "Column");
            // A VisibleIndex of -1 hides the column for every type other than Table and View.
            gc.VisibleIndex = ((_objectType == ToadObjectType.Table) || (_objectType == ToadObjectType.View))
                                  ? 1
                                  : -1;
            SetColumnOptions(gc, true);

            // The data source is assigned before the template columns are copied onto the main
            // view.
            grListPermissions.DataSource = _securablesEffectivePermissionsProperties.ListEffectivePermissions;

            _gridPermissionsColumns.SynchronizeData(_origGridPermissionsColumns);
            _gridPermissionsColumns.OptionsSelection.MultiSelect = false;
            _gridPermissionsColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridPermissionsColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
            // The view allows editing, but both columns are set read-only with AllowEdit off, so
            // cells stay uneditable.
            _gridPermissionsColumns.OptionsBehavior.Editable = true;
        }

        /// <summary>
        /// readOnly sets ReadOnly and the opposite AllowEdit; grouping, merging and filtering are
        /// turned off and sorting is on. Both callers pass true.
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
            gc.OptionsColumn.AllowSort = DefaultBoolean.True;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Disposed here because it is not in components and no control holds it.
                if (_origGridPermissionsColumns != null)
                {
                    _origGridPermissionsColumns.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry their DialogResults and are also the AcceptButton and CancelButton,
        /// so Enter and Escape close the dialog with those results.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurablesEffectivePermissionsEditForm));
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.prGridInfo = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.grListPermissions = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.lblEffectivePermissions = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grListPermissions)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.globalImageListManager.SetGlobalImages(this.btnOK, null);
            this.helpTopicProvider.SetHelpFile(this.btnOK, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
            this.btnOK.Name = "btnOK";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // prGridInfo
            // 
            resources.ApplyResources(this.prGridInfo, "prGridInfo");
            this.helpTopicProvider.SetHelpFile(this.prGridInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.prGridInfo, "");
            this.prGridInfo.Name = "prGridInfo";
            this.prGridInfo.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            // 
            // grListPermissions
            // 
            this.grListPermissions.AllowGroup = Quest.Toad.Grid.SettingOverride.True;
            resources.ApplyResources(this.grListPermissions, "grListPermissions");
            this.grListPermissions.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grListPermissions.Connection = null;
            this.grListPermissions.Editable = false;
            this.helpTopicProvider.SetHelpFile(this.grListPermissions, "");
            this.helpTopicProvider.SetHelpTopic(this.grListPermissions, "");
            this.grListPermissions.Name = "grListPermissions";
            this.grListPermissions.ShowContextMenu = false;
            this.grListPermissions.ShowNavigatorPanelEditButtons = true;
            this.grListPermissions.UseEmbeddedNavigator = false;
            // 
            // lblEffectivePermissions
            // 
            this.helpTopicProvider.SetHelpFile(this.lblEffectivePermissions, "");
            this.helpTopicProvider.SetHelpTopic(this.lblEffectivePermissions, "");
            resources.ApplyResources(this.lblEffectivePermissions, "lblEffectivePermissions");
            this.lblEffectivePermissions.Name = "lblEffectivePermissions";
            // 
            // SecurablesEffectivePermissionsEditForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblEffectivePermissions);
            this.Controls.Add(this.grListPermissions);
            this.Controls.Add(this.prGridInfo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SecurablesEffectivePermissionsEditForm";
            ((System.ComponentModel.ISupportInitialize)(this.grListPermissions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
