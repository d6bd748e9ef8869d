/*
 * Edits the data script selection in a property grid and lists the matching tables with a tickable
 * Checked column. ActivateControl binds the property grid to DataScriptProperties and the table
 * grid to its TablesList, and subscribes to PropertiesUpdated. That event can arrive on another
 * thread; it is marshalled to the UI thread, where any open checkbox edit is ended and the table
 * list is read again. Unlike the DDL page, the list is flat, not grouped.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.GenerateDataScript
{
    /// <summary>
    /// General page of the data script form: the databases to script, and their tables, each of
    /// which can be chosen for scripting.
    /// </summary>
    public sealed class GeneralDataControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components;
        private BasePropertyGrid _basePropertyGrid;
        private DevExpress.XtraEditors.LabelControl _labelObjects;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colChecked;
        private DevExpress.XtraGrid.Columns.GridColumn _colDatabase;
        private DevExpress.XtraGrid.Columns.GridColumn _colOwner;
        private DevExpress.XtraGrid.Columns.GridColumn _colName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;

        /// <summary>
        /// Set by ActivateControl, which must run before the page is used.
        /// </summary>
        private DataScriptProperties _properties;

        public GeneralDataControl()
        {
            InitializeComponent();

            _labelObjects.Text = Global.GetString(typeof(GeneralDataControl), "Tables:");
            _colChecked.Caption = Global.GetString(typeof(GeneralDataControl), "Script");
            _colDatabase.Caption = Global.GetString(typeof(GeneralDataControl), "Database");
            _colOwner.Caption = Global.GetString(typeof(GeneralDataControl), "Owner");
            _colName.Caption = Global.GetString(typeof(GeneralDataControl), "Table");
        }

        /// <summary>
        /// Binds the page to the script properties: the grid above edits the selection, the list
        /// below shows the objects it gives.
        /// </summary>
        public void ActivateControl(DataScriptProperties properties)
        {
            _properties = properties;
            _basePropertyGrid.SelectedObject = _properties;
            // Removing the handler before adding it keeps a single handler when ActivateControl
            // runs again on the same properties.
            _properties.PropertiesUpdated -= OnPropertiesUpdated;
            _properties.PropertiesUpdated += OnPropertiesUpdated;
            _grid.DataSource = _properties.TablesList;
            _grid.RefreshDataSource();
        }

        /// <summary>
        /// The table list is read again when the databases change.
        /// </summary>
        private void OnPropertiesUpdated(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                // The handler is queued on the UI thread without waiting; on that second call
                // InvokeRequired is false.
                BeginInvoke(new EventHandler(OnPropertiesUpdated), sender, e);
                return;
            }
            // Any open checkbox edit is ended before the rows are read again, so the editor is not
            // left open over refreshed rows.
            _gridView.CloseEditor();
            _grid.RefreshDataSource();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The property grid is docked at the top with a height of 60. The grid is added first so
        /// it fills the space below the label.
        /// </summary>
        private void InitializeComponent()
        {
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._labelObjects = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colChecked = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colDatabase = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colOwner = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this._checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // _basePropertyGrid
            // 
            this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this._basePropertyGrid.Name = "_basePropertyGrid";
            this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGrid.Size = new System.Drawing.Size(500, 60);
            this._basePropertyGrid.ToolbarVisible = false;
            // 
            // _labelObjects
            // 
            this._labelObjects.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelObjects.Name = "_labelObjects";
            this._labelObjects.Size = new System.Drawing.Size(500, 18);
            // 
            // _grid
            // 
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.MainView = this._gridView;
            this._grid.Name = "_grid";
            this._grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._checkEdit});
            this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
            // 
            // _gridView
            // 
            this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colChecked,
            this._colDatabase,
            this._colOwner,
            this._colName});
            this._gridView.GridControl = this._grid;
            this._gridView.Name = "_gridView";
            this._gridView.OptionsCustomization.AllowFilter = false;
            this._gridView.OptionsView.ShowGroupPanel = false;
            this._gridView.OptionsView.ShowIndicator = false;
            // 
            // _colChecked
            // 
            this._colChecked.ColumnEdit = this._checkEdit;
            this._colChecked.FieldName = "Checked";
            this._colChecked.Name = "_colChecked";
            this._colChecked.OptionsColumn.FixedWidth = true;
            this._colChecked.VisibleIndex = 0;
            this._colChecked.Width = 50;
            // 
            // _colDatabase
            // 
            this._colDatabase.FieldName = "ObjectDatabase";
            this._colDatabase.Name = "_colDatabase";
            this._colDatabase.OptionsColumn.AllowEdit = false;
            this._colDatabase.OptionsColumn.ReadOnly = true;
            this._colDatabase.VisibleIndex = 1;
            // 
            // _colOwner
            // 
            this._colOwner.FieldName = "ObjectOwner";
            this._colOwner.Name = "_colOwner";
            this._colOwner.OptionsColumn.AllowEdit = false;
            this._colOwner.OptionsColumn.ReadOnly = true;
            this._colOwner.VisibleIndex = 2;
            // 
            // _colName
            // 
            this._colName.FieldName = "ObjectName";
            this._colName.Name = "_colName";
            this._colName.OptionsColumn.AllowEdit = false;
            this._colName.OptionsColumn.ReadOnly = true;
            this._colName.VisibleIndex = 3;
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // GeneralDataControl
            // 
            this.Controls.Add(this._grid);
            this.Controls.Add(this._labelObjects);
            this.Controls.Add(this._basePropertyGrid);
            this.Name = "GeneralDataControl";
            this.Size = new System.Drawing.Size(500, 400);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
