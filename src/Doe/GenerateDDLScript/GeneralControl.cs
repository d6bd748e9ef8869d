/*
 * Edits the DDL script selection in a property grid and lists the objects it yields, grouped by
 * type, with a tickable Checked column. ActivateControl binds the property grid to
 * DDLScriptProperties and the object grid to its ObjectsList, and subscribes to two of its events.
 * DataOptionsChanged can arrive off the UI thread; it is marshalled over, and then the list is
 * refreshed with every group expanded. NeedSaveCurrents commits a pending tick into the current
 * row so the tick reaches the list before the list is rebuilt.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
    /// <summary>
    /// General page of the DDL script form: the databases and object types to script, and the
    /// objects they give, grouped by type, each of which can be chosen for scripting.
    /// </summary>
    public sealed class GeneralControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components;
        private BasePropertyGrid _basePropertyGrid;
        private DevExpress.XtraEditors.LabelControl _labelObjects;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colChecked;
        private DevExpress.XtraGrid.Columns.GridColumn _colType;
        private DevExpress.XtraGrid.Columns.GridColumn _colDatabase;
        private DevExpress.XtraGrid.Columns.GridColumn _colOwner;
        private DevExpress.XtraGrid.Columns.GridColumn _colName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit _checkEdit;

        /// <summary>
        /// Set by ActivateControl, which must run before the page is used.
        /// </summary>
        private DDLScriptProperties _properties;

        public GeneralControl()
        {
            InitializeComponent();

            _labelObjects.Text = Global.GetString(typeof(GeneralControl), "Objects:");
            _colChecked.Caption = Global.GetString(typeof(GeneralControl), "Script");
            _colType.Caption = Global.GetString(typeof(GeneralControl), "Type");
            _colDatabase.Caption = Global.GetString(typeof(GeneralControl), "Database");
            _colOwner.Caption = Global.GetString(typeof(GeneralControl), "Owner");
            _colName.Caption = Global.GetString(typeof(GeneralControl), "Name");
        }

        /// <summary>
        /// Binds the page to the script properties: the grid above edits the selection, the list
        /// below shows the objects it gives.
        /// </summary>
        public void ActivateControl(DDLScriptProperties properties)
        {
            _properties = properties;
            _basePropertyGrid.SelectedObject = _properties;
            // Removing the handler before adding it keeps exactly one handler per event when
            // ActivateControl runs again on the same properties. Otherwise every call would add
            // one more refresh.
            _properties.DataOptionsChanged -= OnDataOptionsChanged;
            _properties.DataOptionsChanged += OnDataOptionsChanged;
            _properties.NeedSaveCurrents -= OnNeedSaveCurrents;
            _properties.NeedSaveCurrents += OnNeedSaveCurrents;
            // RefreshDataSource makes the view read the list again even if the DataSource
            // reference is unchanged.
            _grid.DataSource = _properties.ObjectsList;
            _grid.RefreshDataSource();
        }

        /// <summary>
        /// Shows the object list again, for example after returning to the page.
        /// </summary>
        public void SimpleRefreshDataSource()
        {
            _grid.RefreshDataSource();
            // After the refresh, every type group is opened so each object is visible.
            _gridView.ExpandAllGroups();
        }

        /// <summary>
        /// The object list changes as the background loads report back, possibly on another
        /// thread.
        /// </summary>
        private void OnDataOptionsChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the same handler on the UI thread and returns without
                // blocking the caller. On that second call InvokeRequired is false, so the refresh
                // runs there.
                BeginInvoke(new EventHandler(OnDataOptionsChanged), sender, e);
                return;
            }
            SimpleRefreshDataSource();
        }

        /// <summary>
        /// A pending check in the list is taken before the list is rebuilt.
        /// </summary>
        private void OnNeedSaveCurrents(object sender, EventArgs e)
        {
            // CloseEditor first moves the open editor's value into the row; UpdateCurrentRow then
            // posts the row to the list.
            _gridView.CloseEditor();
            _gridView.UpdateCurrentRow();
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
        /// _colType has GroupIndex 0, so the type is shown as group headers, not as a column. The
        /// grid is added first so it fills the space left below the top-docked label and property
        /// grid.
        /// </summary>
        private void InitializeComponent()
        {
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._labelObjects = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colChecked = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colType = new DevExpress.XtraGrid.Columns.GridColumn();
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
            this._basePropertyGrid.Size = new System.Drawing.Size(500, 200);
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
            this._colType,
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
            // _colType
            // 
            this._colType.FieldName = "ObjectTypeBrowsable";
            this._colType.Name = "_colType";
            this._colType.OptionsColumn.AllowEdit = false;
            this._colType.OptionsColumn.ReadOnly = true;
            this._colType.GroupIndex = 0;
            // 
            // _colDatabase
            // 
            this._colDatabase.FieldName = "ObjectDatabase";
            this._colDatabase.Name = "_colDatabase";
            this._colDatabase.OptionsColumn.AllowEdit = false;
            this._colDatabase.OptionsColumn.ReadOnly = true;
            this._colDatabase.VisibleIndex = 2;
            // 
            // _colOwner
            // 
            this._colOwner.FieldName = "ObjectOwner";
            this._colOwner.Name = "_colOwner";
            this._colOwner.OptionsColumn.AllowEdit = false;
            this._colOwner.OptionsColumn.ReadOnly = true;
            this._colOwner.VisibleIndex = 3;
            // 
            // _colName
            // 
            this._colName.FieldName = "ObjectNameBrowsable";
            this._colName.Name = "_colName";
            this._colName.OptionsColumn.AllowEdit = false;
            this._colName.OptionsColumn.ReadOnly = true;
            this._colName.VisibleIndex = 4;
            // 
            // _checkEdit
            // 
            this._checkEdit.Name = "_checkEdit";
            // 
            // GeneralControl
            // 
            this.Controls.Add(this._grid);
            this.Controls.Add(this._labelObjects);
            this.Controls.Add(this._basePropertyGrid);
            this.Name = "GeneralControl";
            this.Size = new System.Drawing.Size(500, 400);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._checkEdit)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
