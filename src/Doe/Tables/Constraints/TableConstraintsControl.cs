/*
 * Provides the Constraints page of the table editor, where a list of the table's constraints sits
 * above a detail pane for the focused one. ActivateControl binds the control to
 * TableProperties.ConstraintsList and builds both grid views from template views. When the focus
 * moves, ShowCurrentRow first calls FKGridPassToPL to write the columns grid back into the
 * constraint that was shown, then fills every detail control from the new one. Edits to the name,
 * type, referenced table or check clause are written straight into _currentConstraint. Edits to
 * the columns grid are written back on each cell change, and again when the focus moves, a
 * constraint is added or the page is left. The _updating flag is held while controls are filled
 * from code, so handlers do not write the data they are being filled from back into the
 * constraint, or run again while it happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Controls;
using Quest.Toad.Grid;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    /// <summary>
    /// The Constraints page of the table (and table type) editor. The upper grid lists the
    /// table's constraints; below it the focused constraint is edited: its name and type, the
    /// referenced table of a foreign key, its columns (with sort order for keys and the
    /// referenced column for foreign keys) or its check clause, and the remaining options in a
    /// property grid.
    /// </summary>
    public sealed class TableConstraintsControl : BaseControl
    {
        #region Private fields

        private ITrl _trl;
        private TableProperties _tableProperties;
        /// <summary>
        /// The same list object as tableProperties.ConstraintsList when that is non-null, so Add
        /// and Remove change the table's list directly; RefreshGridControl re-points it if the
        /// table replaces its list.
        /// </summary>
        private List<ConstraintProperties> _dataSource;
        /// <summary>
        /// The constraint shown in the details, which FKGridPassToPL writes to; after a focus
        /// change it still holds the previous constraint until ShowCurrentRow replaces it.
        /// </summary>
        private ConstraintProperties _currentConstraint;
        /// <summary>
        /// One record per table column for the shown constraint; it is cleared and refilled, never
        /// replaced, so the grid stays bound to this same list object.
        /// </summary>
        private List<ConstrColumnRecord> _columnRecords = new List<ConstrColumnRecord>();
        /// <summary>
        /// Held true while controls are filled from code; every handler checks it and returns
        /// early.
        /// </summary>
        private bool _updating;
        /// <summary>
        /// Tracks whether the Constraints page is shown, so that leaving it can flush the columns
        /// grid.
        /// </summary>
        private bool _doePageActive;

        /// <summary>
        /// Template views whose column settings are copied into each grid's live view by
        /// SynchronizeData; they are created in ActivateControl and disposed in Dispose.
        /// </summary>
        private GridView _constraintsBaseView;
        private GridColumn _gcConstraintName;
        private GridColumn _gcConstraintType;

        private GridView _columnsBaseView;
        private GridColumn _gcChecked;
        private GridColumn _gcColumnName;
        private GridColumn _gcDataType;
        private GridColumn _gcSortOrder;
        private GridColumn _gcForeignColumn;
        private RepositoryItemCheckEdit _repositoryCheckEdit;
        private RepositoryItemComboBox _repositorySortOrder;
        private RepositoryItemComboBox _repositoryForeignColumn;

        #endregion

        #region Designer fields

        private System.ComponentModel.IContainer components;
        private Panel panelList;
        private ToadLabel labelConstraints;
        private BaseGridControl gridConstraints;
        private Panel panelButtons;
        private DevExpress.XtraEditors.SimpleButton buttonAdd;
        private DevExpress.XtraEditors.SimpleButton buttonRemove;
        private BaseSplitterControl splitterList;
        private Panel panelDetails;
        private Panel panelHeader;
        private ToadLabel labelName;
        private DevExpress.XtraEditors.TextEdit textName;
        private ToadLabel labelType;
        private DevExpress.XtraEditors.ComboBoxEdit comboType;
        private ToadLabel labelForeignTable;
        private DevExpress.XtraEditors.ComboBoxEdit comboForeignTable;
        private Panel panelColumns;
        private ToadLabel labelColumns;
        private BaseGridControl gridColumns;
        private Panel panelCheck;
        private ToadLabel labelCheck;
        private DevExpress.XtraEditors.MemoEdit memoCheck;
        private BaseSplitterControl splitterDetails;
        private BasePropertyGrid lpg;

        #endregion

        #region Constructor

        public TableConstraintsControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelList = new Panel();
            this.labelConstraints = new ToadLabel();
            this.gridConstraints = new BaseGridControl();
            this.panelButtons = new Panel();
            this.buttonAdd = new DevExpress.XtraEditors.SimpleButton();
            this.buttonRemove = new DevExpress.XtraEditors.SimpleButton();
            this.splitterList = new BaseSplitterControl();
            this.panelDetails = new Panel();
            this.panelHeader = new Panel();
            this.labelName = new ToadLabel();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.labelType = new ToadLabel();
            this.comboType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelForeignTable = new ToadLabel();
            this.comboForeignTable = new DevExpress.XtraEditors.ComboBoxEdit();
            this.panelColumns = new Panel();
            this.labelColumns = new ToadLabel();
            this.gridColumns = new BaseGridControl();
            this.panelCheck = new Panel();
            this.labelCheck = new ToadLabel();
            this.memoCheck = new DevExpress.XtraEditors.MemoEdit();
            this.splitterDetails = new BaseSplitterControl();
            this.lpg = new BasePropertyGrid();
            this.panelList.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelDetails.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.panelColumns.SuspendLayout();
            this.panelCheck.SuspendLayout();
            this.SuspendLayout();
            //
            // panelList
            //
            this.panelList.Controls.Add(this.gridConstraints);
            this.panelList.Controls.Add(this.panelButtons);
            this.panelList.Controls.Add(this.labelConstraints);
            this.panelList.Dock = DockStyle.Top;
            this.panelList.Height = 140;
            this.panelList.Name = "panelList";
            //
            // labelConstraints
            //
            this.labelConstraints.Dock = DockStyle.Top;
            this.labelConstraints.Height = 18;
            this.labelConstraints.Name = "labelConstraints";
            this.labelConstraints.Text = Global.GetString(typeof(TableConstraintsControl), "C&onstraints list:");
            //
            // gridConstraints
            //
            this.gridConstraints.AllowDeleteRow = false;
            this.gridConstraints.AllowInsertRow = false;
            this.gridConstraints.ShowContextMenu = false;
            this.gridConstraints.UseEmbeddedNavigator = false;
            this.gridConstraints.Dock = DockStyle.Fill;
            this.gridConstraints.Name = "gridConstraints";
            this.gridConstraints.KeyDeletePressed += this.gridConstraints_KeyDeletePressed;
            this.gridConstraints.KeyInsertPressed += this.gridConstraints_KeyInsertPressed;
            //
            // panelButtons
            //
            this.panelButtons.Controls.Add(this.buttonRemove);
            this.panelButtons.Controls.Add(this.buttonAdd);
            this.panelButtons.Dock = DockStyle.Right;
            this.panelButtons.Width = 90;
            this.panelButtons.Name = "panelButtons";
            //
            // buttonAdd
            //
            this.buttonAdd.Location = new Point(6, 0);
            this.buttonAdd.Size = new Size(80, 23);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Text = Global.GetString(typeof(TableConstraintsControl), "&Add");
            this.buttonAdd.Click += this.buttonAdd_Click;
            //
            // buttonRemove
            //
            this.buttonRemove.Location = new Point(6, 29);
            this.buttonRemove.Size = new Size(80, 23);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Text = Global.GetString(typeof(TableConstraintsControl), "&Remove");
            this.buttonRemove.Click += this.buttonRemove_Click;
            //
            // splitterList
            //
            this.splitterList.Dock = DockStyle.Top;
            this.splitterList.Name = "splitterList";
            //
            // panelDetails
            //
            this.panelDetails.Controls.Add(this.panelColumns);
            this.panelDetails.Controls.Add(this.panelCheck);
            this.panelDetails.Controls.Add(this.panelHeader);
            this.panelDetails.Dock = DockStyle.Fill;
            this.panelDetails.Name = "panelDetails";
            //
            // panelHeader
            //
            this.panelHeader.Controls.Add(this.labelName);
            this.panelHeader.Controls.Add(this.textName);
            this.panelHeader.Controls.Add(this.labelType);
            this.panelHeader.Controls.Add(this.comboType);
            this.panelHeader.Controls.Add(this.labelForeignTable);
            this.panelHeader.Controls.Add(this.comboForeignTable);
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Height = 84;
            this.panelHeader.Name = "panelHeader";
            //
            // labelName
            //
            this.labelName.Location = new Point(0, 6);
            this.labelName.Size = new Size(110, 18);
            this.labelName.Name = "labelName";
            this.labelName.Text = Global.GetString(typeof(TableConstraintsControl), "&Name:");
            //
            // textName
            //
            this.textName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textName.Location = new Point(114, 3);
            this.textName.Size = new Size(300, 20);
            this.textName.Name = "textName";
            this.textName.EditValueChanged += this.textName_EditValueChanged;
            //
            // labelType
            //
            this.labelType.Location = new Point(0, 32);
            this.labelType.Size = new Size(110, 18);
            this.labelType.Name = "labelType";
            this.labelType.Text = Global.GetString(typeof(TableConstraintsControl), "&Type:");
            //
            // comboType
            //
            this.comboType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboType.Location = new Point(114, 29);
            this.comboType.Size = new Size(300, 20);
            this.comboType.Name = "comboType";
            this.comboType.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.comboType.SelectedIndexChanged += this.comboType_SelectedIndexChanged;
            //
            // labelForeignTable
            //
            this.labelForeignTable.Location = new Point(0, 58);
            this.labelForeignTable.Size = new Size(110, 18);
            this.labelForeignTable.Name = "labelForeignTable";
            this.labelForeignTable.Text = Global.GetString(typeof(TableConstraintsControl), "R&eferenced table:");
            //
            // comboForeignTable
            //
            this.comboForeignTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboForeignTable.Location = new Point(114, 55);
            this.comboForeignTable.Size = new Size(300, 20);
            this.comboForeignTable.Name = "comboForeignTable";
            this.comboForeignTable.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.comboForeignTable.SelectedIndexChanged += this.comboForeignTable_SelectedIndexChanged;
            //
            // panelColumns
            //
            this.panelColumns.Controls.Add(this.gridColumns);
            this.panelColumns.Controls.Add(this.labelColumns);
            this.panelColumns.Dock = DockStyle.Fill;
            this.panelColumns.Name = "panelColumns";
            //
            // labelColumns
            //
            this.labelColumns.Dock = DockStyle.Top;
            this.labelColumns.Height = 18;
            this.labelColumns.Name = "labelColumns";
            this.labelColumns.Text = Global.GetString(typeof(TableConstraintsControl), "Constraint &columns:");
            //
            // gridColumns
            //
            this.gridColumns.AllowDeleteRow = false;
            this.gridColumns.AllowInsertRow = false;
            this.gridColumns.ShowContextMenu = false;
            this.gridColumns.UseEmbeddedNavigator = false;
            this.gridColumns.Dock = DockStyle.Fill;
            this.gridColumns.Name = "gridColumns";
            //
            // panelCheck
            //
            this.panelCheck.Controls.Add(this.memoCheck);
            this.panelCheck.Controls.Add(this.labelCheck);
            this.panelCheck.Dock = DockStyle.Top;
            this.panelCheck.Height = 90;
            this.panelCheck.Name = "panelCheck";
            //
            // labelCheck
            //
            this.labelCheck.Dock = DockStyle.Top;
            this.labelCheck.Height = 18;
            this.labelCheck.Name = "labelCheck";
            this.labelCheck.Text = Global.GetString(typeof(TableConstraintsControl), "Check c&lause:");
            //
            // memoCheck
            //
            this.memoCheck.Dock = DockStyle.Fill;
            this.memoCheck.Name = "memoCheck";
            this.memoCheck.EditValueChanged += this.memoCheck_EditValueChanged;
            //
            // splitterDetails
            //
            this.splitterDetails.Dock = DockStyle.Bottom;
            this.splitterDetails.Name = "splitterDetails";
            //
            // lpg
            //
            this.lpg.BackColor = Color.Transparent;
            this.lpg.Dock = DockStyle.Bottom;
            this.lpg.Height = 180;
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            this.lpg.ToolbarVisibleWithoutFail = false;
            this.lpg.PropertyValueChanged += this.lpg_PropertyValueChanged;
            //
            // TableConstraintsControl
            //
            this.Controls.Add(this.panelDetails);
            this.Controls.Add(this.splitterDetails);
            this.Controls.Add(this.lpg);
            this.Controls.Add(this.splitterList);
            this.Controls.Add(this.panelList);
            this.Name = "TableConstraintsControl";
            this.Size = new Size(520, 520);
            this.panelList.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelDetails.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.panelColumns.ResumeLayout(false);
            this.panelCheck.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Public members

        /// <summary>
        /// Binds the control to a table. The grid columns are created here; the method attaches
        /// handlers without detaching any, so it is meant to run once per control.
        /// </summary>
        public void ActivateControl(ITrl trl, TableProperties tableProperties)
        {
            _trl = trl;
            _tableProperties = tableProperties;
            // A null list is replaced by a private empty list that is not stored in the table;
            // RefreshGridControl switches to the table's own list once it has one.
            _dataSource = tableProperties.ConstraintsList ?? new List<ConstraintProperties>();
            if (tableProperties.IsUdt)
            {
                labelConstraints.Text = Global.GetString(typeof(TableConstraintsControl), "C&onstraints list of the table type:");
            }

            // constraints list
            _constraintsBaseView = new GridView();
            // Columns are addressed by index after AddRange: 0 is the name and 1 is the type.
            _constraintsBaseView.Columns.AddRange(new[] { new GridColumn(), new GridColumn() });
            _gcConstraintName = _constraintsBaseView.Columns[0];
            _gcConstraintName.FieldName = "ConstraintName";
            _gcConstraintName.Caption = Global.GetString(typeof(TableConstraintsControl), "Constraint Name");
            setColumnOptions(_gcConstraintName, false);
            _gcConstraintName.VisibleIndex = 0;

            _gcConstraintType = _constraintsBaseView.Columns[1];
            _gcConstraintType.FieldName = "ConstraintTypeClass";
            _gcConstraintType.Caption = Global.GetString(typeof(TableConstraintsControl), "Type");
            setColumnOptions(_gcConstraintType, false);
            _gcConstraintType.VisibleIndex = 1;
            _gcConstraintType.Width = 120;

            gridConstraints.DataSource = _dataSource;
            initGridView(gridConstraints, false);
            // Copies the template's columns into the grid's live view, which constraintsGridView
            // reads from the grid.
            constraintsGridView.SynchronizeData(_constraintsBaseView);
            constraintsGridView.FocusedRowChanged += constraintsGridView_FocusedRowChanged;

            // columns of the focused constraint
            _repositoryCheckEdit = new RepositoryItemCheckEdit();
            _repositorySortOrder = new RepositoryItemComboBox();
            _repositorySortOrder.TextEditStyle = TextEditStyles.DisableTextEditor;
            // The empty item stands for no explicit direction; sortOrderToEnum maps it to Default.
            _repositorySortOrder.Items.Add(string.Empty);
            _repositorySortOrder.Items.Add(ConstrColumnRecord.SortAsc);
            _repositorySortOrder.Items.Add(ConstrColumnRecord.SortDesc);
            _repositoryForeignColumn = new RepositoryItemComboBox();
            // Its items are filled for each constraint by fillForeignColumns.
            _repositoryForeignColumn.TextEditStyle = TextEditStyles.DisableTextEditor;

            _columnsBaseView = new GridView();
            // Index 0 is the check box, 1 the name, 2 the type, 3 the sort order and 4 the
            // referenced column; arrangeDetails restores indexes 3 and 4 when it shows those
            // columns.
            _columnsBaseView.Columns.AddRange(new[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });

            _gcChecked = _columnsBaseView.Columns[0];
            _gcChecked.FieldName = "CheckedBox";
            _gcChecked.Caption = string.Empty;
            _gcChecked.ColumnEdit = _repositoryCheckEdit;
            setColumnOptions(_gcChecked, true);
            _gcChecked.OptionsColumn.FixedWidth = true;
            _gcChecked.Width = 28;
            _gcChecked.VisibleIndex = 0;

            _gcColumnName = _columnsBaseView.Columns[1];
            _gcColumnName.FieldName = "ColumnName";
            _gcColumnName.Caption = Global.GetString(typeof(TableConstraintsControl), "Column Name");
            setColumnOptions(_gcColumnName, false);
            _gcColumnName.VisibleIndex = 1;

            _gcDataType = _columnsBaseView.Columns[2];
            _gcDataType.FieldName = "DataTypeStr";
            _gcDataType.Caption = Global.GetString(typeof(TableConstraintsControl), "Type");
            setColumnOptions(_gcDataType, false);
            _gcDataType.VisibleIndex = 2;

            _gcSortOrder = _columnsBaseView.Columns[3];
            _gcSortOrder.FieldName = "SortOrder";
            _gcSortOrder.Caption = Global.GetString(typeof(TableConstraintsControl), "Sort Order");
            _gcSortOrder.ColumnEdit = _repositorySortOrder;
            setColumnOptions(_gcSortOrder, true);
            _gcSortOrder.Width = 80;
            _gcSortOrder.VisibleIndex = 3;

            _gcForeignColumn = _columnsBaseView.Columns[4];
            _gcForeignColumn.FieldName = "ForeignColumnName";
            _gcForeignColumn.Caption = Global.GetString(typeof(TableConstraintsControl), "Referenced Column");
            _gcForeignColumn.ColumnEdit = _repositoryForeignColumn;
            setColumnOptions(_gcForeignColumn, true);
            _gcForeignColumn.VisibleIndex = 4;

            // Bound once to _columnRecords, which fillColumnRecords refills in place, so the
            // binding stays valid for every constraint.
            gridColumns.DataSource = _columnRecords;
            initGridView(gridColumns, true);
            columnsGridView.SynchronizeData(_columnsBaseView);
            columnsGridView.CellValueChanged += columnsGridView_CellValueChanged;

            // A new table gets no constraint by default: unlike a column, a table can do without.
            RefreshGridControl();
            // With nothing focused, ShowCurrentRow shows the first constraint if there is one.
            ShowCurrentRow();
        }

        /// <summary>
        /// Redraws the constraints list (names and types may have changed elsewhere), keeping the
        /// focused row.
        /// </summary>
        public void RefreshGridControl()
        {
            if (_tableProperties == null)
                return;
            // The grid is re-bound only when the table holds a different non-null list; a null
            // list keeps the current binding.
            if (!ReferenceEquals(_dataSource, _tableProperties.ConstraintsList) && _tableProperties.ConstraintsList != null)
            {
                _dataSource = _tableProperties.ConstraintsList;
                gridConstraints.DataSource = _dataSource;
                constraintsGridView.SynchronizeData(_constraintsBaseView);
            }

            // The earlier value is restored rather than set to false, so a caller that already
            // holds the guard keeps it after this returns.
            bool saved = _updating;
            _updating = true;
            try
            {
                // The refresh can move the focus, so the handle is put back when it is still in
                // range. Example: handle 3 with four rows is restored, but with three rows the
                // grid's own choice stays.
                int rowHandle = constraintsGridView.FocusedRowHandle;
                gridConstraints.GridControl.RefreshDataSource();
                if (rowHandle >= 0 && rowHandle < constraintsGridView.DataRowCount)
                    constraintsGridView.FocusedRowHandle = rowHandle;
            }
            finally
            {
                _updating = saved;
            }
            // Enabling follows the shown constraint, which the refresh does not change.
            enableDisableControls();
        }

        /// <summary>
        /// Shows the focused constraint in the detail controls and the property grid. Edits made
        /// in the columns grid for the previously shown constraint are passed to it first.
        /// </summary>
        public void ShowCurrentRow()
        {
            if (_tableProperties == null)
                return;

            ConstraintProperties focused = null;
            // A negative handle means no data row is focused.
            if (constraintsGridView.FocusedRowHandle >= 0)
                focused = constraintsGridView.GetRow(constraintsGridView.FocusedRowHandle) as ConstraintProperties;
            // Example: with an empty list both checks fail, focused stays null and the details are
            // cleared.
            if (focused == null && _dataSource.Count > 0)
                focused = _dataSource[0];

            // Only a change of constraint flushes the grid, and the flush must run before the
            // reassignment because it writes to _currentConstraint.
            if (!ReferenceEquals(focused, _currentConstraint))
                FKGridPassToPL();
            _currentConstraint = focused;

            _updating = true;
            try
            {
                if (_currentConstraint == null)
                {
                    textName.Text = string.Empty;
                    comboType.Properties.Items.Clear();
                    comboForeignTable.Properties.Items.Clear();
                    memoCheck.Text = string.Empty;
                    _columnRecords.Clear();
                    gridColumns.GridControl.RefreshDataSource();
                    lpg.SelectedObject = null;
                }
                else
                {
                    textName.Text = _currentConstraint.ConstraintName;
                    fillTypes();
                    // The referenced tables are loaded only for a foreign key; for other types the
                    // combo keeps its old items but arrangeDetails hides it.
                    if (_currentConstraint.ConstraintType == EnumConstraintType.FK)
                        fillForeignTables();
                    memoCheck.Text = _currentConstraint.CheckExpression;
                    // Also refills the referenced-column choices when the constraint is a foreign
                    // key.
                    fillColumnRecords();
                    lpg.SelectedObject = _currentConstraint;
                }
            }
            finally
            {
                // Reset to false, not to a saved value, so callers cannot hold the guard across
                // this call.
                _updating = false;
            }
            // Layout and enabling run after the guard is released, and they change no data.
            arrangeDetails();
            enableDisableControls();
        }

        /// <summary>
        /// Passes the columns grid to the shown constraint: the checked columns in grid order
        /// with their sort order, and for a foreign key the referenced columns given for them.
        /// Nothing is written when the columns have not changed.
        /// </summary>
        public void FKGridPassToPL()
        {
            if (_currentConstraint == null || _tableProperties == null || columnsGridView == null)
                return;
            // A constraint that has left the list is not written to.
            if (!_dataSource.Contains(_currentConstraint))
                return;
            // A check constraint has no columns; its clause is written by
            // memoCheck_EditValueChanged.
            if (_currentConstraint.ConstraintType == EnumConstraintType.Check)
                return;

            // Commits a cell still being edited into its record before the records are read.
            columnsGridView.PostEditor();
            columnsGridView.UpdateCurrentRow();

            var ownColumns = new ArrayList();
            var foreignColumns = new List<string>();
            // Records are read in grid order, which is the key order. Example: A checked with ASC
            // and referenced column "x", B unchecked, C checked with referenced column "y" give
            // own [A Ascending, C Default] and foreign ["x", "y"].
            foreach (ConstrColumnRecord record in _columnRecords)
            {
                if (!record.CheckedBox)
                    continue;
                // Each entry is built from the table and the column's Id, with the direction taken
                // from the grid text.
                var ccc = new ConstraintColumnClass(_tableProperties, record.Id);
                ccc.SortDirectionEnum = sortOrderToEnum(record.SortOrder);
                ownColumns.Add(ccc);
                if (!string.IsNullOrEmpty(record.ForeignColumnName))
                {
                    // A reference to the table itself is kept by column ID, so renaming a column
                    // keeps the reference.
                    foreignColumns.Add(_currentConstraint.FKToSelf
                                           ? _tableProperties.GetColumnIDByName(record.ForeignColumnName)
                                           : record.ForeignColumnName);
                }
            }

            // Only a difference in column IDs or directions, position by position, assigns the
            // property, so an unchanged grid writes nothing.
            if (!sameOwnColumns(ownColumns))
            {
                var eData = new EditorData();
                eData.ObjectValue = ownColumns;
                _currentConstraint.ColumnListDstBrowsable = eData;
            }

            // Only a foreign key keeps referenced columns; sameStrings treats a null stored list
            // as equal to an empty one.
            if (_currentConstraint.ConstraintType == EnumConstraintType.FK &&
                !sameStrings(foreignColumns, _currentConstraint.ForeignColumnsListAsIs))
            {
                _currentConstraint.ForeignColumnsListAsIs = foreignColumns;
            }
        }

        /// <summary>
        /// The storage of a key constraint follows the table's storage, so the property grid is
        /// redrawn when that changes.
        /// </summary>
        public void RefreshStorage()
        {
            // With no constraint shown there is nothing in the property grid to redraw.
            if (_currentConstraint != null)
                lpg.Refresh();
        }

        #endregion

        #region Public properties

        public BasePropertyGrid Lpg
        {
            get { return lpg; }
        }

        /// <summary>
        /// The Id of the focused constraint; setting an Id that no constraint has leaves the focus
        /// unchanged.
        /// </summary>
        public string CurrentID
        {
            get
            {
                ConstraintProperties cp = null;
                // Returns null when the control is unbound or no data row is focused.
                if (_tableProperties != null && constraintsGridView != null && constraintsGridView.FocusedRowHandle >= 0)
                    cp = constraintsGridView.GetRow(constraintsGridView.FocusedRowHandle) as ConstraintProperties;
                return cp != null ? cp.Id : null;
            }
            set
            {
                if (_tableProperties == null || constraintsGridView == null)
                    return;
                // Searches row handles 0 to DataRowCount - 1 and stops at the first constraint
                // with an equal Id.
                for (int i = 0; i < constraintsGridView.DataRowCount; i++)
                {
                    var cp = constraintsGridView.GetRow(i) as ConstraintProperties;
                    if (cp != null && cp.Id == value)
                    {
                        // The focus handler may already have shown this row; the second call finds
                        // the same constraint, so it does not flush again.
                        constraintsGridView.FocusedRowHandle = i;
                        ShowCurrentRow();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the form when the Constraints page is shown or left; leaving the page passes the
        /// columns grid to the constraint.
        /// </summary>
        public bool DoePageActive
        {
            get { return _doePageActive; }
            set
            {
                // Only the change from shown to left flushes; setting false when already false
                // does nothing.
                if (_doePageActive && !value)
                    FKGridPassToPL();
                _doePageActive = value;
            }
        }

        /// <summary>
        /// Where an error about the referenced table is shown.
        /// </summary>
        public Control ForeignTableLabel
        {
            get { return labelForeignTable; }
        }

        /// <summary>
        /// Where an error about the constraint columns is shown.
        /// </summary>
        public Control FKGridLabel
        {
            get { return labelColumns; }
        }

        /// <summary>
        /// Where an error about the constraint name is shown.
        /// </summary>
        public Control MissingCheckNameExceptionPlace
        {
            get { return textName; }
        }

        /// <summary>
        /// Where an error about a missing check clause is shown.
        /// </summary>
        public Control MissingCheckClauseExpressionExceptionPlace
        {
            get { return memoCheck; }
        }

        #endregion

        #region Private methods

        private GridView constraintsGridView
        {
            // Null if the grid's main view is not a GridView, which the public members check
            // before using it.
            get { return gridConstraints.GridControl.MainView as GridView; }
        }

        private GridView columnsGridView
        {
            get { return gridColumns.GridControl.MainView as GridView; }
        }

        /// <summary>
        /// Grouping, merging, sorting and filtering are turned off on every column, so grid row
        /// order always equals list order; fillColumnRecords, FKGridPassToPL and addConstraint rely
        /// on that.
        /// </summary>
        private static void setColumnOptions(GridColumn gc, bool allowEdit)
        {
            gc.OptionsColumn.AllowEdit = allowEdit;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
        }

        private static void initGridView(ToadGridControl tgc, bool editable)
        {
            tgc.Editable = editable;
            tgc.AllowGroup = SettingOverride.No;
            tgc.AllowCardView = false;
            tgc.ShowNavigatorPanel = SettingOverride.No;
            var gridView = tgc.GridControl.MainView as GridView;
            if (gridView != null)
            {
                gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
                gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                gridView.OptionsCustomization.AllowColumnResizing = true;
            }
        }

        private void fillTypes()
        {
            comboType.Properties.Items.Clear();
            // The allowed types are asked for with a primary-key flag; if the current type is not
            // among them, selected stays -1 and the combo shows nothing.
            bool isPrimaryKey = _currentConstraint.ConstraintType == EnumConstraintType.PK;
            int selected = -1;
            foreach (ConstraintTypeClass ctc in _tableProperties.AllowableConstraintTypesList(isPrimaryKey))
            {
                int index = comboType.Properties.Items.Add(ctc);
                if (ctc.ConstraintType == _currentConstraint.ConstraintType)
                    selected = index;
            }
            // Runs under the guard set in ShowCurrentRow, so comboType_SelectedIndexChanged
            // ignores this selection.
            comboType.SelectedIndex = selected;
        }

        /// <summary>
        /// The tables of the database that a foreign key may reference, as the constraint lists
        /// them (the table itself included).
        /// </summary>
        private void fillForeignTables()
        {
            comboForeignTable.Properties.Items.Clear();
            EditorData tables = _currentConstraint.ForeignTableNameBrowsable;
            int selected = -1;
            // A null browsable, and entries that are not EditorData holding
            // ForeignTableProperties, are skipped.
            if (tables != null && tables.ValuesList != null)
            {
                foreach (object item in tables.ValuesList)
                {
                    var eData = item as EditorData;
                    var ftp = eData != null ? eData.ObjectValue as ForeignTableProperties : null;
                    if (ftp == null)
                        continue;
                    int index = comboForeignTable.Properties.Items.Add(eData);
                    // The owner must match as well as the name, so tables with the same name under
                    // different owners are told apart.
                    if (ftp.ForeignTableName == _currentConstraint.ForeignTableNameReal &&
                        ftp.ForeignTableOwner == _currentConstraint.ForeignTableOwnerReal)
                        selected = index;
                }
            }
            comboForeignTable.SelectedIndex = selected;
        }

        /// <summary>
        /// One record per table column: the constraint's columns first, in their key order, then
        /// the others in table order.
        /// </summary>
        private void fillColumnRecords()
        {
            _columnRecords.Clear();
            if (_currentConstraint.ConstraintType != EnumConstraintType.Check)
            {
                // Referenced names are matched to own columns by position. Example: own [c2, c5]
                // and foreign ["id"] give c2 the name "id" and leave c5 without one.
                List<ConstraintColumnClass> own = _currentConstraint.ConstrColumnsListOwnReal;
                List<string> foreign = _currentConstraint.ForeignColumnsList;
                // Used as a set of the column Ids already added.
                var used = new Dictionary<string, bool>();
                for (int i = 0; i < own.Count; i++)
                {
                    TableColumnProperties tcp = _tableProperties.GetColumnByID(own[i].ColumnID);
                    // A key column whose ID the table no longer has is left out.
                    if (tcp == null)
                        continue;
                    var record = new ConstrColumnRecord(tcp);
                    record.CheckedBox = true;
                    record.SortOrder = sortOrderToString(own[i].SortDirectionEnum);
                    if (i < foreign.Count)
                        record.ForeignColumnName = foreign[i];
                    _columnRecords.Add(record);
                    used[tcp.Id] = true;
                }
                // The remaining table columns follow unchecked, in table order.
                foreach (TableColumnProperties tcp in _tableProperties.ColumnsList)
                {
                    if (!used.ContainsKey(tcp.Id))
                        _columnRecords.Add(new ConstrColumnRecord(tcp));
                }
                fillForeignColumns();
            }
            // Also runs for a check constraint, whose record list stays empty.
            gridColumns.GridControl.RefreshDataSource();
        }

        /// <summary>
        /// The columns of the referenced table, offered in the Referenced Column cells.
        /// </summary>
        private void fillForeignColumns()
        {
            _repositoryForeignColumn.Items.Clear();
            if (_currentConstraint == null || _currentConstraint.ConstraintType != EnumConstraintType.FK)
                return;
            // The empty item lets a referenced-column cell be cleared.
            _repositoryForeignColumn.Items.Add(string.Empty);
            // A reference to the table itself offers the editor's own columns, including ones not
            // yet saved; any other table is asked for its column list through the table's
            // connection and database.
            if (_currentConstraint.FKToSelf)
            {
                foreach (TableColumnProperties tcp in _tableProperties.ColumnsList)
                    _repositoryForeignColumn.Items.Add(tcp.ColumnName);
            }
            else
            {
                foreach (string columnName in TableProperties.GetColumnsList(_tableProperties.Connection, _tableProperties.TableDatabase,
                                                                              _currentConstraint.ForeignTableOwnerReal,
                                                                              _currentConstraint.ForeignTableNameReal))
                    _repositoryForeignColumn.Items.Add(columnName);
            }
        }

        /// <summary>
        /// Shows the parts that fit the constraint type: the referenced table for a foreign key,
        /// the check clause for a check constraint, the columns grid for the others.
        /// </summary>
        private void arrangeDetails()
        {
            // With no constraint the type defaults to Check, but isCheck and isFK both need a
            // constraint, so every part is hidden.
            EnumConstraintType type = _currentConstraint != null ? _currentConstraint.ConstraintType : EnumConstraintType.Check;
            bool isCheck = _currentConstraint != null && type == EnumConstraintType.Check;
            bool isFK = _currentConstraint != null && type == EnumConstraintType.FK;

            labelForeignTable.Visible = isFK;
            comboForeignTable.Visible = isFK;
            // 84 leaves room for the three header rows placed at 3, 29 and 55, and 58 for the
            // first two.
            panelHeader.Height = isFK ? 84 : 58;

            panelCheck.Visible = isCheck;
            // When shown, the check panel fills the details; otherwise it is docked to the top and
            // hidden.
            panelCheck.Dock = isCheck ? DockStyle.Fill : DockStyle.Top;
            panelColumns.Visible = _currentConstraint != null && !isCheck;

            // Sort order and referenced column are never shown together; the visible index is set
            // again because hiding a grid column clears its position.
            _gcSortOrder.Visible = !isFK;
            if (!isFK)
                _gcSortOrder.VisibleIndex = 3;
            _gcForeignColumn.Visible = isFK;
            if (isFK)
                _gcForeignColumn.VisibleIndex = 4;
            // The template was changed, so its settings are copied into the live view again.
            if (columnsGridView != null)
                columnsGridView.SynchronizeData(_columnsBaseView);
        }

        private void enableDisableControls()
        {
            bool hasCurrent = _currentConstraint != null;
            // Constraints the server defines for a FileTable can be neither renamed nor removed.
            bool systemDefined = hasCurrent && _currentConstraint.IsFileTableSystemDefinedConstraint;
            // Remove and rename are both turned off for a FileTable system constraint.
            buttonRemove.Enabled = hasCurrent && !systemDefined;
            textName.Enabled = hasCurrent && !systemDefined;
            // An existing constraint keeps its type; a new one may change it.
            comboType.Enabled = hasCurrent && !_currentConstraint.ItIsOldConstraint;
            comboForeignTable.Enabled = hasCurrent;
            gridColumns.Enabled = hasCurrent;
            memoCheck.Enabled = hasCurrent;
        }

        private static string sortOrderToString(EnumColumnsSortingDirection direction)
        {
            switch (direction)
            {
                case EnumColumnsSortingDirection.Ascending:
                    return ConstrColumnRecord.SortAsc;
                case EnumColumnsSortingDirection.Descending:
                    return ConstrColumnRecord.SortDesc;
                default:
                    return string.Empty;
            }
        }

        private static EnumColumnsSortingDirection sortOrderToEnum(string sortOrder)
        {
            if (sortOrder == ConstrColumnRecord.SortAsc)
                return EnumColumnsSortingDirection.Ascending;
            if (sortOrder == ConstrColumnRecord.SortDesc)
                return EnumColumnsSortingDirection.Descending;
            // An empty or unrecognised string maps to Default.
            return EnumColumnsSortingDirection.Default;
        }

        private bool sameOwnColumns(ArrayList columns)
        {
            List<ConstraintColumnClass> own = _currentConstraint.ConstrColumnsListOwnReal;
            // Compared by position, so the same columns in a different order count as a change.
            if (own.Count != columns.Count)
                return false;
            for (int i = 0; i < own.Count; i++)
            {
                var ccc = (ConstraintColumnClass)columns[i];
                if (own[i].ColumnID != ccc.ColumnID || own[i].SortDirectionEnum != ccc.SortDirectionEnum)
                    return false;
            }
            return true;
        }

        private static bool sameStrings(List<string> a, List<string> b)
        {
            // A null stored list equals only an empty new list.
            if (b == null)
                return a.Count == 0;
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        private void addConstraint()
        {
            if (_tableProperties == null)
                return;
            // The grid is flushed into the current constraint before the new one takes its place.
            FKGridPassToPL();

            ConstraintProperties constraint = _tableProperties.CreateConstraint();
            _dataSource.Add(constraint);
            // Raised after the add so listeners see the new constraint in the list.
            _tableProperties.RiseEvent_ConstraintTypeChanged();

            RefreshGridControl();
            // The new constraint is last in the list, and because sorting is off it is also the
            // last row.
            constraintsGridView.FocusedRowHandle = _dataSource.Count - 1;
            ShowCurrentRow();
            textName.Focus();
        }

        /// <summary>
        /// Removes the focused constraint; one that exists in the database is asked about first
        /// and kept in ConstraintsListDeleted so it can be dropped.
        /// </summary>
        private void removeConstraint()
        {
            if (_currentConstraint == null || _currentConstraint.IsFileTableSystemDefinedConstraint)
                return;
            try
            {
                // A constraint not yet in the database is removed without asking.
                DialogResult dr = DialogResult.Yes;
                if (_currentConstraint.ItIsOldConstraint)
                    dr = TableEditForm.DropObjectConfirm(_tableProperties.IsUdt);
                if (dr != DialogResult.Yes)
                    return;

                int focusedHandle = constraintsGridView.FocusedRowHandle;
                ConstraintProperties removed = _currentConstraint;
                // Cleared first, so ShowCurrentRow finds nothing to flush into the removed
                // constraint.
                _currentConstraint = null;
                _dataSource.Remove(removed);
                _tableProperties.ConstraintsListDeleted.Add(removed);
                _tableProperties.RiseEvent_ConstraintTypeChanged();
                // The PK marks in the columns grid follow the primary key.
                _tableProperties.RiseEvent_NeedRefreshColumnGrid();

                RefreshGridControl();
                if (_dataSource.Count > 0)
                {
                    // The old position is clamped. Example: removing the third of three rows at
                    // handle 2 leaves two rows, and the focus moves to handle 1.
                    if (focusedHandle > _dataSource.Count - 1)
                        focusedHandle = _dataSource.Count - 1;
                    if (focusedHandle < 0)
                        focusedHandle = 0;
                    constraintsGridView.FocusedRowHandle = focusedHandle;
                }
                ShowCurrentRow();
            }
            catch (Exception ex)
            {
                // A failure is reported through the notification manager and is not thrown
                // further.
                NotificationManager.Exception(this, ex, true);
            }
        }

        #endregion

        #region Event handlers

        private void constraintsGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Focus moves made from code are ignored; those callers run ShowCurrentRow themselves.
            if (!_updating)
                ShowCurrentRow();
        }

        private void columnsGridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (_updating)
                return;
            var record = columnsGridView.GetRow(e.RowHandle) as ConstrColumnRecord;
            // Choosing a sort order or a referenced column for a column puts it in the constraint.
            if (record != null && e.Column != _gcChecked && !record.CheckedBox &&
                !string.IsNullOrEmpty(Convert.ToString(e.Value)))
            {
                record.CheckedBox = true;
            }
            // Every cell edit is written at once; the list and the property grid are then redrawn
            // in case the constraint's values changed.
            FKGridPassToPL();
            RefreshGridControl();
            lpg.Refresh();
        }

        private void textName_EditValueChanged(object sender, EventArgs e)
        {
            if (_updating || _currentConstraint == null)
                return;
            _currentConstraint.ConstraintName = textName.Text;
            RefreshGridControl();
        }

        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updating || _currentConstraint == null)
                return;
            var ctc = comboType.SelectedItem as ConstraintTypeClass;
            // Picking the type that is already set does nothing.
            if (ctc == null || ctc.ConstraintType == _currentConstraint.ConstraintType)
                return;
            // The flush must use the old type, since FKGridPassToPL treats a check constraint
            // differently.
            FKGridPassToPL();
            _currentConstraint.ConstraintType = ctc.ConstraintType;
            // The PK marks in the columns grid follow the primary key.
            _tableProperties.RiseEvent_NeedRefreshColumnGrid();
            RefreshGridControl();
            // The constraint is unchanged, so nothing is flushed, but every detail control is
            // refilled for the new type.
            ShowCurrentRow();
        }

        private void comboForeignTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updating || _currentConstraint == null)
                return;
            var eData = comboForeignTable.SelectedItem as EditorData;
            var ftp = eData != null ? eData.ObjectValue as ForeignTableProperties : null;
            if (ftp == null)
                return;
            FKGridPassToPL();
            // A different referenced table clears the referenced columns.
            _currentConstraint.SetForeignTable(ftp.ForeignTableName, ftp.ForeignTableOwner);
            // The refill refreshes the grid, so the guard keeps CellValueChanged from writing it
            // back.
            _updating = true;
            try
            {
                fillColumnRecords();
            }
            finally
            {
                _updating = false;
            }
            lpg.Refresh();
        }

        private void memoCheck_EditValueChanged(object sender, EventArgs e)
        {
            if (_updating || _currentConstraint == null)
                return;
            _currentConstraint.CheckExpression = memoCheck.Text;
        }

        private void lpg_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Options changed in the property grid can change what the list shows, such as a name
            // or type.
            RefreshGridControl();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            addConstraint();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            removeConstraint();
        }

        private void gridConstraints_KeyInsertPressed(object source, EventArgs arg)
        {
            // The Insert key acts like the Add button.
            addConstraint();
        }

        private void gridConstraints_KeyDeletePressed(object source, EventArgs arg)
        {
            // The Delete key acts like the Remove button, with the same confirmation.
            removeConstraint();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The template views are not owned by components, so they are disposed here; they
                // are null if ActivateControl never ran.
                if (_constraintsBaseView != null)
                    _constraintsBaseView.Dispose();
                if (_columnsBaseView != null)
                    _columnsBaseView.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
