/*
 * Shows a partition scheme's properties in a property grid, a FILESTREAM check box, and a grid
 * that pairs each partition range with a filegroup picked from a drop-down. ActivateControl must
 * run before anything else. It binds every control to the properties object and subscribes to that
 * object's FunctionChanged and DatabaseChanged events, which Dispose unsubscribes. Each of those
 * events, and each toggle of the check box, refills the drop-down from the database's filegroups
 * of the matching kind and redraws the grid. A toggle also pushes the new kind to every range
 * record and raises OnPropertiesUpdated.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
    /// <summary>
    /// General page of the partition scheme editor: the partition function in a property grid,
    /// whether the scheme maps FILESTREAM filegroups, and the filegroup of each partition range.
    /// </summary>
    public class PartitionSchemeControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private BasePropertyGrid _basePropertyGrid;
        private DevExpress.XtraEditors.CheckEdit _checkEditIsFilestream;
        private DevExpress.XtraEditors.LabelControl _labelFilegroups;
        private DevExpress.XtraGrid.GridControl _grid;
        private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        private DevExpress.XtraGrid.Columns.GridColumn _colRange;
        private DevExpress.XtraGrid.Columns.GridColumn _colFilegroup;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox _comboFilegroup;

        /// <summary>
        /// Null until ActivateControl runs. LoadFilegroups, the check box handler and Dispose test
        /// it for null; ScrollTo expects it to be set.
        /// </summary>
        private PartitionSchemeProperties _partitionSchemeProperties;

        public PartitionSchemeControl()
        {
            InitializeComponent();

            _checkEditIsFilestream.Text = Global.GetString(typeof(PartitionSchemeControl), "FILESTREAM filegroups");
            _labelFilegroups.Text = Global.GetString(typeof(PartitionSchemeControl), "Filegroups:");
            _colRange.Caption = Global.GetString(typeof(PartitionSchemeControl), "Range");
            _colFilegroup.Caption = Global.GetString(typeof(PartitionSchemeControl), "Filegroup");
        }

        #region Public members

        /// <summary>
        /// Binds the page to the partition scheme properties.
        /// </summary>
        public void ActivateControl(PartitionSchemeProperties partitionSchemeProperties)
        {
            _partitionSchemeProperties = partitionSchemeProperties;
            _basePropertyGrid.SelectedObject = _partitionSchemeProperties;
            // Setting Checked here raises CheckedChanged, but the handler returns at once because
            // the value already equals IsFilestream.
            _checkEditIsFilestream.Checked = _partitionSchemeProperties.IsFilestream;
            _checkEditIsFilestream.Enabled = !_partitionSchemeProperties.IsFilestreamReadonly;
            _partitionSchemeProperties.FunctionChanged += OnFunctionOrDatabaseChanged;
            _partitionSchemeProperties.DatabaseChanged += OnFunctionOrDatabaseChanged;
            _grid.DataSource = _partitionSchemeProperties.FilegroupsList;
            // Runs last, so the drop-down is filled for the database and kind that were just
            // bound.
            LoadFilegroups();
        }

        /// <summary>
        /// Whether the scheme maps FILESTREAM filegroups.
        /// </summary>
        [Browsable(false)]
        public DevExpress.XtraEditors.CheckEdit IsFilestreamCheckEdit
        {
            get { return _checkEditIsFilestream; }
        }

        /// <summary>
        /// The filegroup list title, where a filegroup error is shown.
        /// </summary>
        public Control LabelControl
        {
            get { return _labelFilegroups; }
        }

        /// <summary>
        /// Focuses the range with the given Id.
        /// </summary>
        public void ScrollTo(string id)
        {
            for (int i = 0; i < _partitionSchemeProperties.FilegroupsList.Count; i++)
            {
                if (_partitionSchemeProperties.FilegroupsList[i].Id == id)
                {
                    // Sorting and filtering are turned off on the view, so the i-th record of
                    // FilegroupsList is the i-th row and GetRowHandle(i) finds it. An Id with no
                    // match leaves the focus where it was.
                    _gridView.FocusedRowHandle = _gridView.GetRowHandle(i);
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Offers the filegroups of the scheme's database that match the FILESTREAM choice.
        /// </summary>
        private void LoadFilegroups()
        {
            // Cleared first, so an early return leaves an empty list rather than the filegroups of
            // a previous database.
            _comboFilegroup.Items.Clear();
            if (_partitionSchemeProperties == null || _partitionSchemeProperties.Trl == null || string.IsNullOrEmpty(_partitionSchemeProperties.DatabaseName))
                return;

            // Queries the scheme's database on every call. A filegroup is offered only when its
            // FILESTREAM flag equals the scheme's; with the box unchecked, only non-FILESTREAM
            // filegroups appear.
            DatabaseFilegroupsTrl filegroupsTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(_partitionSchemeProperties.Trl.Connection, _partitionSchemeProperties.DatabaseName);
            foreach (FilegroupProperties filegroup in filegroupsTrl.Filegroups)
            {
                if (filegroup.Filestream == _partitionSchemeProperties.IsFilestream)
                    _comboFilegroup.Items.Add(filegroup.Name);
            }
        }

        private void OnFunctionOrDatabaseChanged(object sender, EventArgs e)
        {
            LoadFilegroups();
            _grid.RefreshDataSource();
        }

        private void _checkEditIsFilestream_CheckedChanged(object sender, EventArgs e)
        {
            if (_partitionSchemeProperties == null || _partitionSchemeProperties.IsFilestream == _checkEditIsFilestream.Checked)
                return;
            // Ends any open cell edit before the records and the drop-down change under it.
            _gridView.CloseEditor();
            _partitionSchemeProperties.IsFilestream = _checkEditIsFilestream.Checked;
            // The ranges keep their filegroup only while it is of the chosen kind.
            foreach (FilegroupRecord record in _partitionSchemeProperties.FilegroupsList)
                record.IsFilestream = _partitionSchemeProperties.IsFilestream;
            LoadFilegroups();
            _grid.RefreshDataSource();
            // Notifies the editor only after the records, the drop-down and the grid are up to
            // date.
            _partitionSchemeProperties.OnPropertiesUpdated();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_partitionSchemeProperties != null)
                {
                    // The handlers are removed so the properties object no longer calls into this
                    // disposed page.
                    _partitionSchemeProperties.FunctionChanged -= OnFunctionOrDatabaseChanged;
                    _partitionSchemeProperties.DatabaseChanged -= OnFunctionOrDatabaseChanged;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Docking follows the add order at the end: top-docked controls added later sit higher.
        /// The property grid is topmost, then the check box and the label, and the grid, added
        /// first, fills the rest. DisableTextEditor lets the filegroup cell take only names from
        /// the drop-down, not typed text.
        /// </summary>
        private void InitializeComponent()
        {
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._checkEditIsFilestream = new DevExpress.XtraEditors.CheckEdit();
            this._labelFilegroups = new DevExpress.XtraEditors.LabelControl();
            this._grid = new DevExpress.XtraGrid.GridControl();
            this._gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._colRange = new DevExpress.XtraGrid.Columns.GridColumn();
            this._colFilegroup = new DevExpress.XtraGrid.Columns.GridColumn();
            this._comboFilegroup = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._comboFilegroup)).BeginInit();
            this.SuspendLayout();
            // 
            // _basePropertyGrid
            // 
            this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
            this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this._basePropertyGrid.Name = "_basePropertyGrid";
            this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGrid.Size = new System.Drawing.Size(450, 120);
            this._basePropertyGrid.ToolbarVisible = false;
            // 
            // _checkEditIsFilestream
            // 
            this._checkEditIsFilestream.Dock = System.Windows.Forms.DockStyle.Top;
            this._checkEditIsFilestream.Name = "_checkEditIsFilestream";
            this._checkEditIsFilestream.Size = new System.Drawing.Size(450, 19);
            this._checkEditIsFilestream.TabIndex = 1;
            this._checkEditIsFilestream.CheckedChanged += new System.EventHandler(this._checkEditIsFilestream_CheckedChanged);
            // 
            // _labelFilegroups
            // 
            this._labelFilegroups.Dock = System.Windows.Forms.DockStyle.Top;
            this._labelFilegroups.Name = "_labelFilegroups";
            this._labelFilegroups.Size = new System.Drawing.Size(450, 18);
            // 
            // _grid
            // 
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.MainView = this._gridView;
            this._grid.Name = "_grid";
            this._grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this._comboFilegroup});
            this._grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
            // 
            // _gridView
            // 
            this._gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this._colRange,
            this._colFilegroup});
            this._gridView.GridControl = this._grid;
            this._gridView.Name = "_gridView";
            this._gridView.OptionsCustomization.AllowFilter = false;
            this._gridView.OptionsCustomization.AllowSort = false;
            this._gridView.OptionsView.ShowGroupPanel = false;
            this._gridView.OptionsView.ShowIndicator = false;
            // 
            // _colRange
            // 
            this._colRange.FieldName = "Range";
            this._colRange.Name = "_colRange";
            this._colRange.OptionsColumn.AllowEdit = false;
            this._colRange.OptionsColumn.ReadOnly = true;
            this._colRange.VisibleIndex = 0;
            // 
            // _colFilegroup
            // 
            this._colFilegroup.ColumnEdit = this._comboFilegroup;
            this._colFilegroup.FieldName = "Filegroup";
            this._colFilegroup.Name = "_colFilegroup";
            this._colFilegroup.VisibleIndex = 1;
            // 
            // _comboFilegroup
            // 
            this._comboFilegroup.Name = "_comboFilegroup";
            this._comboFilegroup.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // PartitionSchemeControl
            // 
            this.Controls.Add(this._grid);
            this.Controls.Add(this._labelFilegroups);
            this.Controls.Add(this._checkEditIsFilestream);
            this.Controls.Add(this._basePropertyGrid);
            this.Name = "PartitionSchemeControl";
            this.Size = new System.Drawing.Size(450, 420);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._comboFilegroup)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
