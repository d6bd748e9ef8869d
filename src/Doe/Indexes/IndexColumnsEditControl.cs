/*
 * Lets the user choose which table columns make up one of an index's column lists (key or
 * included) by moving rows between two grids: the left grid is bound to _objectColumnsList, the
 * table columns not yet in that list, and the right grid to the matching list from
 * _indexProperties.IndexColumns. Add, add-all, remove and remove-all move the column objects
 * themselves between the two lists, and up and down reorder the right grid. Before a column
 * becomes a key column, CheckCanColumnCanBeAdded tests it against the index type, and the left
 * grid shows a warning icon with a tooltip on each row that would fail. ActivateControl must run
 * first, because nearly every member reads the lists and properties it stores.
 */
namespace Quest.Toad.SqlServer.Doe.Indexes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Specialized;

    using DevExpress.Utils;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    using Util;
    using Db;

    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Doe.Common.DataTypes;

    public sealed partial class IndexColumnsEditControl : Base.BaseDoubleGridControl
    {
        /// <summary>
        /// Template view that holds the left grid's column definitions. InitializeGrid(2) builds a
        /// new one on each call, and SynchronizeData copies its columns into the left grid's main
        /// view. The Dispose override in the designer part releases it.
        /// </summary>
        GridView _origViewLeft = null;
        /// <summary>
        /// Template view for the right grid, built by InitializeGrid(1) and used the same way as
        /// _origViewLeft.
        /// </summary>
        GridView _origViewRight = null;
        /// <summary>
        /// Which of the index's column lists this control edits. Every Count, FindColumn,
        /// GetColumnsList and SwapColumns call on IndexColumns passes it, and only KeyColumn turns
        /// on the type rules in CheckCanColumnCanBeAdded.
        /// </summary>
        EnumIndexColumnType _indexColumnType;
        /// <summary>
        /// The index being edited. Its IndexColumns collection feeds the right grid, and its
        /// IndexType decides which rules apply to new key columns and whether the Sort Order column
        /// appears.
        /// </summary>
        IIndexProperties _indexProperties;
        /// <summary>
        /// Table columns that are not in the edited list. This is the left grid's data source, and
        /// every move adds to or removes from this same list instance, so the caller's list changes
        /// with it.
        /// </summary>
        List<IndexColumnProperties> _objectColumnsList;
        bool _isActivated;
        /// <summary>
        /// Hit info of the cell whose tooltip is showing. ToolTipController_GetActiveObjectInfo
        /// sets it, and GridControlOnMouseMove clears it once the pointer leaves that cell; null
        /// means no hint is being tracked.
        /// </summary>
        GridHitInfo currentHitInfo;

        public delegate void ChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised by RefreshAllGrids, so it fires after add, add-all, remove and remove-all.
        /// Reordering, Clear and ModifyIndexColumnsLists refresh the grids without raising it.
        /// </summary>
        public event ChangedEventHandler ColumnListChanged;

        public IndexColumnsEditControl()
        {
        }


        #region Public Methods
        public void ActivateControl(EnumIndexColumnType indexColumnType, List<IndexColumnProperties> objectColumnsList, IIndexProperties indexProperties)
        {
            // The members are stored before the grids are built because InitializeGrid reads
            // _indexColumnType, _indexProperties and _objectColumnsList. Grid 1 is the right
            // (index) grid and grid 2 is the left (table) grid.
            this.InitializeMembers(indexColumnType, objectColumnsList, indexProperties);
            this.InitializeGrid(1);
            this.InitializeGrid(2);
            this._isActivated = true;
        }

        /// <summary>
        /// Rebuilds both template views and rebinds both grids from the stored members, which also
        /// recomputes whether Sort Order is shown from the current IndexType and column type. It
        /// relies on ActivateControl having stored those members.
        /// </summary>
        public void InitalizeGridView()
        {
            this.InitializeGrid(1);
            this.InitializeGrid(2);
        }

        public bool IsActivated
        {
            get
            {
                return this._isActivated;
            }
        }

        public Base.BaseGridControl IndexColumnsControl
        {
            get { return this.gridRight; }
        }

        /// <summary>
        /// Swaps in a new list of table columns. It becomes the list that later moves change, not
        /// just what the grid shows.
        /// </summary>
        public void LoadObjectColumnsList(List<IndexColumnProperties> objectColumnsList)
        {
            this.gridLeft.DataSource = null;
            // Clearing the data source first makes the grid rebind even when the same list
            // instance is passed again.
            this.gridLeft.DataSource = this._objectColumnsList = objectColumnsList;
            // Reapplies the column layout from the left template view, so InitializeGrid(2) must
            // already have created _origViewLeft.
            this.gridLeft.GridControl.MainView.SynchronizeData(this._origViewLeft);
        }

        /// <summary>
        /// Counts the list stored by ActivateControl or LoadObjectColumnsList, so it needs one of
        /// them to have run.
        /// </summary>
        public int ObjectColumnsQuantity
        {
            get
            {
                return this._objectColumnsList.Count;
            }
        }

        /// <summary>
        /// Enables or disables moving and reordering as one group. The early return treats
        /// _leftToRightAddingEnabled as the current state, so calling again with the same value
        /// does nothing. The single Add and Remove buttons are not set here; only the two flags
        /// kept in the base class are.
        /// </summary>
        public void IsEnabled(bool enable)
        {
            if (enable == this._leftToRightAddingEnabled) return;
            this._leftToRightAddingEnabled = this.simpleButtonAddAll.Enabled = enable;
            this._rightToLeftAddingEnabled = this.simpleButtonRemoveAll.Enabled = enable;
            this.simpleButtonMoveUp.Enabled = this.simpleButtonMoveDown.Enabled = enable;
            // Disabling the grid controls also stops row selection, so the selected-row moves have
            // nothing to act on.
            this.gridRight.GridControl.Enabled = this.gridLeft.GridControl.Enabled = enable;
        }

        /// <summary>
        /// Where an error about missing index columns is shown: the index columns grid.
        /// </summary>
        public Control MissingSelectedColumnsPlace
        {
            get { return this.gridRight; }
        }

        /// <summary>
        /// Selects the rows of the table columns grid whose field holds one of the values, so that
        /// AddIndexColumn moves them. The field is a grid column's field name or its caption.
        /// </summary>
        /// <param name="values">Values to look for</param>
        /// <param name="field">Field name or caption of the grid column to look in</param>
        public void SelectRows(List<string> values, string field)
        {
            // The field is first looked up as a column key, and column captions are searched only
            // when that fails.
            GridView view = (GridView)this.gridLeft.GridControl.MainView;
            GridColumn column = view.Columns[field];

            if (column == null)
            {
                foreach (GridColumn gc in view.Columns)
                {
                    if (gc.Caption == field)
                    {
                        column = gc;
                        break;
                    }
                }
            }
            // A field that matches neither a key nor a caption returns before the current
            // selection is cleared, so that selection stays as it was.
            if (column == null) return;

            // The old selection is cleared so that only matching rows remain selected, and
            // AddIndexColumn then takes them through GetFocusedRows.
            view.ClearSelection();
            // Each cell value is compared through ToString with List.Contains, which is an exact,
            // case-sensitive match. For example, values ["Id"] does not select a row whose cell
            // holds "id", and rows with a null cell are skipped.
            for (int rowHandle = 0; rowHandle < view.RowCount; rowHandle++)
            {
                object value = view.GetRowCellValue(rowHandle, column);
                if (value != null && values.Contains(value.ToString()))
                {
                    view.SelectRow(rowHandle);
                }
            }
        }

        public void Clear()
        {
            // Both lists are emptied in place, so the caller's list and the index's column
            // collection become empty too. Only the grids are refreshed and ColumnListChanged is
            // not raised.
            this._objectColumnsList.Clear();
            this._indexProperties.IndexColumns.Clear();
            this.RefreshGrid(this.gridLeft);
            this.RefreshGrid(this.gridRight);
        }

        #endregion

        #region Private Methods
        void InitializeMembers(EnumIndexColumnType indexColumnType, List<IndexColumnProperties> objectColumnsList, IIndexProperties indexProperties)
        {
            this._indexColumnType = indexColumnType;
            this._indexProperties = indexProperties;
            this._objectColumnsList = objectColumnsList;
        }

        /// <summary>
        /// Builds the drop-down for the Sort Order column from the globalized names of Ascending
        /// and Descending, in that order. The bound field ColumnSortDirString holds the chosen
        /// text.
        /// </summary>
        RepositoryItemComboBox CreateColumnSortOderEditor()
        {
            RepositoryItemComboBox comboBox = new RepositoryItemComboBox();

            comboBox.Items.Add(DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Ascending));
            comboBox.Items.Add(DoeUtils.GetGlobalizedName(EnumColumnsSortingDirection.Descending));

            return comboBox;
        }

        /// <summary>
        /// Number 1 builds the right (index columns) grid and any other value builds the left
        /// (table columns) grid. Both get the same five columns in a fixed order: warning marker,
        /// Name, Data Type, Sort Order and Not Null. Only Sort Order is editable.
        /// </summary>
        void InitializeGrid(int number)
        {
            GridView view;
            GridView origView;
            Base.BaseGridControl gridControl;
            GridColumn gc;

            if (number == 1)
            {
                // A new template view is created on each call and replaces the field's previous
                // value.
                origView = this._origViewRight = new GridView();

                gridControl = this.gridRight;
            }
            else
            {
                origView = this._origViewLeft = new GridView();

                gridControl = this.gridLeft;
            }

            view = ((GridView)gridControl.GridControl.MainView);
            // The five columns are created empty here and configured below by their index, 0
            // through 4.
            origView.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });

            gc = origView.Columns[0];
            gc.FieldName = "";
            gc.Caption = "";
            gc.Name = "ColumnTypeValidating";
            gc.Width = 20;
            // The marker column is hidden (-1) on the right grid and is shown first on the left
            // grid. The tooltip and custom-draw handlers find it there by VisibleIndex 0.
            gc.VisibleIndex = number == 1 ? -1 : 0;
            SetColumnOptions(gc, true);

            gc = origView.Columns[1];
            gc.FieldName = "ColumnName";
            gc.Caption = Global.GetString(typeof(IndexColumnsEditControl), "Name");
            gc.ColumnEdit = new RepositoryItemTextEdit();
            gc.VisibleIndex = 1;
            SetColumnOptions(gc, true);
            if (number == 2)
            {
                gc.OptionsColumn.AllowSort = DefaultBoolean.True;
            }

            gc = origView.Columns[2];
            gc.FieldName = "DataType";
            gc.Caption = Global.GetString(typeof(IndexColumnsEditControl), "Data Type");
            gc.ColumnEdit = new RepositoryItemTextEdit();
            gc.VisibleIndex = 2;
            SetColumnOptions(gc, true);
            if (number == 2)
            {
                gc.OptionsColumn.AllowSort = DefaultBoolean.True;
            }

            gc = origView.Columns[3];
            gc.FieldName = "ColumnSortDirString";
            gc.Caption = Global.GetString(typeof(IndexColumnsEditControl), "Sort Order");
            gc.VisibleIndex = 3;
            SetColumnOptions(gc, false);

            // Sort Order is shown only on the right grid while key columns are edited, and never
            // for a Columnstore index. The include-column list and the left grid always hide it.
            bool visible = this._indexColumnType == EnumIndexColumnType.KeyColumn && number == 1;

            if (_indexProperties != null && _indexProperties.IndexType == EnumIndexType.Columnstore)
            {
                visible = false;
            }

            gc.Visible = visible;

            // The combo editor is attached only when the column is visible.
            if (gc.Visible)
            {
                gc.ColumnEdit = this.CreateColumnSortOderEditor();
            }

            gc = origView.Columns[4];
            gc.FieldName = "NotNull";
            gc.Caption = Global.GetString(typeof(IndexColumnsEditControl), "Not Null");
            gc.ColumnEdit = new RepositoryItemCheckEdit();
            gc.VisibleIndex = 4;
            SetColumnOptions(gc, true);

            // The right grid binds to the edited type's list from IndexColumns and the left grid
            // to the table columns. SynchronizeData then copies the template's columns into the
            // main view.
            gridControl.DataSource = (number == 1 ? this._indexProperties.IndexColumns.GetColumnsList(this._indexColumnType) : this._objectColumnsList);
            view.SynchronizeData(origView);

            // The tooltip controller, the mouse tracking and the warning-icon drawing are wired
            // only on the left grid, the one holding columns that may be refused.
            if (number != 1)
            {
                gridControl.GridControl.ToolTipController = new ToolTipController();

                gridControl.GridControl.ToolTipController.GetActiveObjectInfo += this.ToolTipController_GetActiveObjectInfo;
                gridControl.GridControl.MouseMove += this.GridControlOnMouseMove;
                view.CustomDrawCell += this.LeftViewCustomDrawCell;
            }

            // Both grids get the same view settings once their columns are in place.
            SetGridVisualSettings(ref gridControl);
        }

        /// <summary>
        /// Hides the hint as soon as the pointer moves to another column or row than the one whose
        /// hint is showing. It does nothing while no hint is tracked.
        /// </summary>
        private void GridControlOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            if (ReferenceEquals(this.currentHitInfo, null)) return;
            GridHitInfo hitInfo = (GridHitInfo)this.gridLeft.GridView.CalcHitInfo(mouseEventArgs.Location);

            if (!ReferenceEquals(hitInfo.Column, this.currentHitInfo.Column) || hitInfo.RowHandle != this.currentHitInfo.RowHandle)
            {
                this.gridLeft.GridControl.ToolTipController.HideHint();
                this.currentHitInfo = null;
            }
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Hit-testing always uses the left grid's view, the only grid this handler is attached
            // to.
            GridHitInfo hitInfo = (GridHitInfo)this.gridLeft.GridView.CalcHitInfo(e.ControlMousePosition);

            // A hint is shown only over the marker column (VisibleIndex 0) of a real row.
            // RowHandle -1 and invalid hits are ignored.
            if (hitInfo != null && hitInfo.IsValid && hitInfo.Column != null && hitInfo.Column.VisibleIndex == 0 && hitInfo.RowHandle != -1)
            {
                IndexColumnProperties indexColumnProperties = (IndexColumnProperties)this.gridLeft.GridView.GetRow(hitInfo.RowHandle);

                string errorMessages;

                // Runs the same check as an add, with showMessages false so the warning panel is
                // left alone. The refusal text becomes the hint, and the hit is stored so the
                // mouse handler can hide it later.
                if (indexColumnProperties != null && !this.CheckCanColumnCanBeAdded(indexColumnProperties, this._indexColumnType, false, out errorMessages))
                {
                    this.gridLeft.GridControl.ToolTipController.ShowHint(errorMessages);
                    this.currentHitInfo = hitInfo;
                }
            }
        }

        /// <summary>
        /// Draws a warning image in the marker cell of each left-grid row that
        /// CheckCanColumnCanBeAdded would refuse for the current column type. The check runs on
        /// every paint of that cell.
        /// </summary>
        private void LeftViewCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column.VisibleIndex == 0)
            {
                IndexColumnProperties indexColumnProperties = (sender as GridView).GetRow(e.RowHandle) as IndexColumnProperties;

                if (indexColumnProperties != null && !this.CheckCanColumnCanBeAdded(indexColumnProperties, this._indexColumnType, false))
                {
                    Image warningSigh = Global.ImageList.Images[199];
                    // Centres the image in the cell. For example, with Bounds.X 10, Bounds.Width
                    // 20 and an image 16 wide, x = 10 + 10 - 8 = 12.
                    int imageXCoordinate = e.Bounds.X + e.Bounds.Width / 2 - warningSigh.Width / 2;
                    int imageYCoordinate = e.Bounds.Y + e.Bounds.Height / 2 - warningSigh.Height / 2;
                    e.Graphics.DrawImage(warningSigh, imageXCoordinate, imageYCoordinate);
                }
            }
        }

        /// <summary>
        /// A read-only column also gets AllowEdit false and an editable one gets true, so the two
        /// flags never disagree. Filtering, grouping and merging are always off.
        /// </summary>
        static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            // Sorting is off by default, and the number == 2 branches in InitializeGrid turn it
            // on for the left grid only.
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }

        /// <summary>
        /// Applies shared visual settings to one grid: group panel, footer and navigator are on,
        /// the column, footer and group-panel menus are off, the row indicator is hidden, and
        /// columns can be resized but not moved.
        /// </summary>
        static void SetGridVisualSettings(ref Base.BaseGridControl gridControl)
        {
            GridView view = (GridView)gridControl.GridControl.MainView;
            gridControl.AllowGroup = Quest.Toad.Grid.SettingOverride.Enable;
            gridControl.AllowCardView = false;
            gridControl.AllowFooter = Quest.Toad.Grid.SettingOverride.Enable;
            gridControl.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Enable;

            gridControl.Editable = true;

            // Options - related visual settings
            view.OptionsMenu.EnableColumnMenu = false;
            view.OptionsMenu.EnableFooterMenu = false;
            view.OptionsMenu.EnableGroupPanelMenu = false;
            view.OptionsBehavior.AutoSelectAllInEditor = true;

            view.FocusRectStyle = DrawFocusRectStyle.None;
            view.OptionsView.ShowHorizontalLines = DefaultBoolean.True;
            view.OptionsView.ShowVerticalLines = DefaultBoolean.True;

            view.OptionsView.ShowIndicator = false;
            view.OptionsCustomization.AllowFilter = false;
            view.OptionsSelection.EnableAppearanceFocusedCell = false;
            view.OptionsSelection.MultiSelect = false;
            view.OptionsNavigation.UseTabKey = true;
            view.OptionsCustomization.AllowColumnMoving = false;
            view.OptionsCustomization.AllowColumnResizing = true;
            view.OptionsCustomization.AllowSort = false;

            // The view ends up editable and sortable, and it selects whole rows several at a time,
            // which GetFocusedRows reads so that several columns can be moved at once.
            view.OptionsBehavior.Editable = true;
            view.OptionsCustomization.AllowSort = true;
            view.OptionsSelection.MultiSelect = true;
            view.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
        }

        /// <summary>
        /// Set focus row handle to specified source control
        /// </summary>
        /// <param name="rowHandle"></param>
        /// <param name="gridControl">Grid control whose row is focused</param>
        void SetRowFocus(int rowHandle, Base.BaseGridControl gridControl)
        {
            GridView view = (GridView)gridControl.GridControl.MainView;
            // The row count comes from the edited index list for the right grid and from the table
            // columns for the left grid.
            int maxRowHandle = (gridControl != this.gridLeft ? this._indexProperties.IndexColumns.Count(this._indexColumnType) : this._objectColumnsList.Count);

            // The handle is clamped into range before it is focused. With 3 rows, a handle of 5
            // becomes 2 and -1 becomes 0. With 0 rows nothing is focused.
            if (maxRowHandle > 0)
            {
                if (rowHandle > maxRowHandle - 1)
                    rowHandle = maxRowHandle - 1;
                else if (rowHandle < 0)
                    rowHandle = 0;

                view.FocusedRowHandle = rowHandle;
                view.SelectRow(rowHandle);
            }
        }

        /// <summary>
        /// Gets all selected rows in specified grid control
        /// </summary>
        /// <param name="gridControl">Grid control containing already selected rows</param>
        /// <returns>Array containing all selected rows</returns>
        int[] GetFocusedRows(Base.BaseGridControl gridControl)
        {
            // Returns the selected row handles. When none are selected it falls back to the single
            // focused handle, which may be negative when no data row has focus.
            GridView view = gridControl.GridControl.MainView as GridView;
            int[] rows = view.GetSelectedRows();

            if (rows.Length == 0)
            {
                rows = new[] { view.FocusedRowHandle };
            }

            return rows;
        }

        /// <summary>
        /// Add the selected table columns (left grid) to the index columns (right grid)
        /// </summary>
        public void AddIndexColumn()
        {
            GridView view = (GridView)this.gridLeft.GridControl.MainView;
            // Every selected left-grid row is checked first, and only then are the accepted ones
            // moved.
            int[] rows = this.GetFocusedRows(this.gridLeft);

            var hasUnsupportedColumns = false;
            var columnsForAdding = new List<IndexColumnProperties>();

            if (rows.Length < 0) return;

            foreach (int rowHandle in rows)
            {
                IndexColumnProperties editRowAsIndexColumn = (IndexColumnProperties)view.GetRow(rowHandle);
                // A row that resolves to null falls back to the only item of the left data source
                // when that list holds exactly one column.
                if (editRowAsIndexColumn == null)
                {
                    var ls = this.gridLeft.DataSource as IList;

                    if (ls.Count == 1)
                    {
                        editRowAsIndexColumn = ls[0] as IndexColumnProperties;
                    }
                    else
                    {
                        editRowAsIndexColumn = (IndexColumnProperties)view.GetRow(rowHandle);
                    }
                }

                // A row that still cannot be resolved ends the whole add before anything has been
                // moved.
                if (editRowAsIndexColumn == null) return;

                // Passing the number already accepted lets the one-column limit of Spatial and XML
                // indexes count rows earlier in the same selection. With two geometry rows
                // selected, the first is checked with 0 pending and passes, and the second is
                // checked with 1 and is refused.
                if (this.CheckCanColumnCanBeAdded(editRowAsIndexColumn, this._indexColumnType, true, columnsForAdding.Count))
                {
                    editRowAsIndexColumn.ColumnType = this._indexColumnType;    //attribute is important for the correct displaying of data to a user
                    columnsForAdding.Add(editRowAsIndexColumn);
                }
                else
                {
                    hasUnsupportedColumns = true;
                }
            }

            // The lists are changed only after the loop, so removing from the left list cannot
            // shift the row handles that the loop is still reading.
            foreach (IndexColumnProperties indexColumnProperties in columnsForAdding)
            {
                this._indexProperties.IndexColumns.AddColumn(indexColumnProperties);
                this._objectColumnsList.Remove(indexColumnProperties);
            }

            this.RefreshAllGrids();

            // The warning is hidden only when every row passed. Otherwise the message set by the
            // last failed check stays visible.
            if (!hasUnsupportedColumns)
            {
                this.HideWarningMessage();
            }

            // Focus returns to the last selected handle on the left grid, and SetRowFocus clamps
            // it to the now shorter list.
            SetRowFocus((rows[rows.Length - 1] > 0 ? rows[rows.Length - 1] : 0), this.gridLeft);
        }

        /// <summary>
        /// Add all objects columns to index columns. 
        /// </summary>
        private void AddAllIndexColumns()
        {
            // All or nothing: every table column is checked before any is moved, and the first
            // refusal returns with both lists untouched.
            if (this._objectColumnsList.Count == 0) return;
            int pending = 0;
            foreach (IndexColumnProperties cp in this._objectColumnsList)
            {
                // The post-increment checks the first column with 0 pending, the second with 1,
                // and so on. So with a Spatial index and two table columns, the second is refused
                // and nothing moves.
                if (!this.CheckCanColumnCanBeAdded(cp, this._indexColumnType, true, pending++))
                {
                    return;
                }
            }
            // Moves every table column into the edited type's list, then refreshes the grids and
            // raises ColumnListChanged.
            this.MoveColumns(this._objectColumnsList, this._indexProperties.IndexColumns.GetColumnsList(this._indexColumnType), this._indexColumnType);
            this.RefreshAllGrids();
        }

        /// <summary>
        /// Gives each source column the destination type, appends them in source order, empties the
        /// source list and hides the warning. Callers refresh the grids afterwards.
        /// </summary>
        void MoveColumns(List<IndexColumnProperties> src, List<IndexColumnProperties> dest, EnumIndexColumnType dstColType)
        {
            foreach (IndexColumnProperties cp in src)
            {
                cp.ColumnType = dstColType;
                dest.Add(cp);
            }
            src.Clear();
            this.HideWarningMessage();
        }

        /// <summary>
        /// Move the selected rows of the right grid back to the table columns
        /// </summary>
        private void RemoveIndexColumn()
        {
            // Moves the selected right-grid rows back to the table columns. Removal never needs a
            // type check.
            int[] rows;
            GridView view = (GridView)this.gridRight.GridControl.MainView;
            bool refreshGrid = false;
            rows = this.GetFocusedRows(this.gridRight);

            if (rows.Length < 0) return;

            List<IndexColumnProperties> removeColumns = new List<IndexColumnProperties>();
            foreach (int rowHandle in rows)
            {
                // Negative handles are skipped, such as the focused-handle fallback when no data
                // row is focused.
                if (rowHandle > -1)
                {
                    IndexColumnProperties editRowAsIndexColumn = view.GetRow(rowHandle) as IndexColumnProperties;
                    if (editRowAsIndexColumn != null)
                    {
                        removeColumns.Add(editRowAsIndexColumn);
                    }
                    // The warning is hidden for every non-negative handle, even when that row
                    // resolves to null.
                    this.HideWarningMessage();
                }
            }

            // Each removed column is reset to type Original and appended to the end of the table
            // column list, not returned to its former position.
            foreach (IndexColumnProperties indexColumnProperties in removeColumns)
            {
                this._indexProperties.IndexColumns.RemoveColumn(indexColumnProperties);
                indexColumnProperties.ColumnType = EnumIndexColumnType.Original;
                this._objectColumnsList.Add(indexColumnProperties);
                refreshGrid = true;
            }

            // The grids are refreshed, the event raised and the focus set only when at least one
            // column was actually removed.
            if (refreshGrid)
            {
                this.RefreshAllGrids();
                SetRowFocus((rows[rows.Length - 1] > 0 ? rows[rows.Length - 1] : 0), this.gridRight);
            }
        }

        /// <summary>
        /// Move all index columns back to the table columns
        /// </summary>
        public void RemoveAllIndexColumns()
        {
            // An empty list returns at once, so OnChanged is not raised and nothing is refreshed.
            List<IndexColumnProperties> src = this._indexProperties.IndexColumns.GetColumnsList(this._indexColumnType);
            if (src.Count == 0) return;
            this.MoveColumns(src, this._objectColumnsList, this._indexColumnType);
            this.RefreshAllGrids();
            // We have to call OnChanged function (pending the situation when all index columns were removed by clicking
            //   Remove all button). This is to enable "Update" button (job is performed at SQLIndexEditor).
            this._indexProperties.IndexColumns.OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Move selected column in index column grid one row upward. 
        /// </summary>
        void MoveColumnUp()
        {
            const int ZERO_COLUMNS_COUNT = 0;

            // At least two columns are needed for a swap. With fewer, the call returns at once.
            if (this._indexProperties.IndexColumns.Count(this._indexColumnType) < ZERO_COLUMNS_COUNT + 2) return;

            int sourceRowHandle;

            GridView view = (GridView)this.gridRight.GridControl.MainView;
            sourceRowHandle = view.FocusedRowHandle;
            // Row 0 cannot move up. For example, focus 3 swaps rows 3 and 2 in the index list, and
            // focus follows the row to 2.
            if (sourceRowHandle > ZERO_COLUMNS_COUNT)
            {
                this._indexProperties.IndexColumns.SwapColumns(sourceRowHandle, sourceRowHandle - 1, this._indexColumnType);
                this.RefreshGrid(this.gridRight);
                view.FocusedRowHandle = sourceRowHandle - 1;
            }
        }

        /// <summary>
        /// Move selected column in index column grid one row downward.
        /// </summary>
        void MoveColumnDown()
        {
            const int ZERO_COLUMNS_COUNT = 0;

            if (this._indexProperties.IndexColumns.Count(this._indexColumnType) < ZERO_COLUMNS_COUNT + 2) return;

            int sourceRowHandle;

            GridView view = (GridView)this.gridRight.GridControl.MainView;
            sourceRowHandle = view.FocusedRowHandle;
            // Only rows before the last one can move down. With 4 columns, focus 2 swaps rows 2
            // and 3 and focus moves to 3, while focus 3 does nothing.
            if (sourceRowHandle < this._indexProperties.IndexColumns.Count(this._indexColumnType) - ZERO_COLUMNS_COUNT - 1)
            {
                this._indexProperties.IndexColumns.SwapColumns(sourceRowHandle, sourceRowHandle + 1, this._indexColumnType);
                this.RefreshGrid(this.gridRight);
                view.FocusedRowHandle = sourceRowHandle + 1;
            }
        }

        /// <summary>
        /// Look over the list of key  columns to find matching ones in the key/include columns list and
        /// over the list of key/include columns to find matching ones in the key columns list.
        /// </summary>
        /// <param name="conflictColumns">Contains the names of table columns that contradict	
        ///								  the key/include columns and key columns lists.</param>
        /// <returns></returns>
        EnumColumnSearchResult FindIfColumnIsExistedInAnotherList(out StringCollection conflictColumns)
        {
            // Collects the names of table columns marked ToAdd that FindColumn reports as already
            // present as an included or key column. The result names the conflicting list from the
            // point of view of _indexColumnType.
            EnumColumnSearchResult result = EnumColumnSearchResult.ColumnNotExists;
            conflictColumns = new StringCollection();
            foreach (IndexColumnProperties cp in this._objectColumnsList)
            {
                EnumColumnSearchResult searchResult = this._indexProperties.IndexColumns.FindColumn(cp.ColumnName, this._indexColumnType);
                if (searchResult == EnumColumnSearchResult.IncludedColumnExists || searchResult == EnumColumnSearchResult.IndexKeyColumnExists)
                {
                    if (cp.ToAdd)
                    {
                        conflictColumns.Add(cp.ColumnName);
                    }
                }
            }

            // When there are conflicts, editing key columns gives IncludedColumnExists and editing
            // include columns gives IndexKeyColumnExists. Any other column type keeps
            // ColumnNotExists even when conflicts were found.
            if (conflictColumns.Count > 0)
            {
                if (this._indexColumnType == EnumIndexColumnType.KeyColumn)
                {
                    result = EnumColumnSearchResult.IncludedColumnExists;
                }
                else if (this._indexColumnType == EnumIndexColumnType.IncludeColumn)
                {
                    result = EnumColumnSearchResult.IndexKeyColumnExists;
                }
            }
            else
            {
                result = EnumColumnSearchResult.ColumnNotExists;
            }
            return result;
        }

        /// <summary>
        /// Remove all conflict table columns, 
        /// which are already included into the index columns of another type (key or include)
        /// </summary>
        void RemoveConflictTableColumnsToAdd(StringCollection conflictColumns)
        {
            // Clears ToAdd on each conflicting table column so that ModifyIndexColumnsLists will
            // not add it.
            foreach (string s in conflictColumns)
            {
                this.RemoveTableColumnToAdd(s);
            }
        }

        /// <summary>
        /// Remove one table column, 
        /// which is already included into the index columns of another type (key or include)
        /// </summary>
        /// <param name="columnName">Column name</param>
        void RemoveTableColumnToAdd(string columnName)
        {
            // Finds the table column by name, and a name that is not found is ignored.
            IndexColumnProperties cp = IndexColumnsList.FindColumn(this._objectColumnsList, columnName);

            if (cp != null)
            {
                cp.ToAdd = false;
            }
        }

        void RefreshGrid(Base.BaseGridControl gridControl)
        {
            // Re-reads the bound list. This is needed because the moves change the lists in place
            // rather than replacing the data source.
            gridControl.GridControl.RefreshDataSource();
        }

        void RefreshAllGrids()
        {
            this.RefreshGrid(this.gridLeft);
            this.RefreshGrid(this.gridRight);

            // Both grids are refreshed before the event is raised, so handlers see the updated
            // lists.
            if (this.ColumnListChanged != null)
            {
                this.ColumnListChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Brings the edited index list in line with the ToAdd flags of the table columns. Copies
        /// retyped to _indexColumnType are added when missing and ToAdd is set, and removed when
        /// found and ToAdd is cleared. Only the right grid is refreshed.
        /// </summary>
        void ModifyIndexColumnsLists()
        {
            foreach (IndexColumnProperties cp in this._objectColumnsList)
            {
                IndexColumnProperties cpNew = new IndexColumnProperties(cp, this._indexColumnType);
                // The lookup is by the copy's name and the edited column type.
                EnumColumnSearchResult srcListSearchResult = this._indexProperties.IndexColumns.FindColumn(cpNew.ColumnName, cpNew.ColumnType);

                if (srcListSearchResult == EnumColumnSearchResult.ColumnNotExists && cp.ToAdd)
                {
                    this._indexProperties.IndexColumns.AddColumn(cpNew);
                }
                else if (srcListSearchResult == EnumColumnSearchResult.ColumnExists && !cp.ToAdd)
                {
                    this._indexProperties.IndexColumns.RemoveColumn(cpNew);
                }
            }
            this.RefreshGrid(this.gridRight);
        }

        /// <summary>
        /// Decides whether a data type may be used in a columnstore index. A null type passes, for
        /// example when a user-defined type has no parent type.
        /// </summary>
        static private bool AllowColumnStore(DataTypeClass2 dt)
        {
            if (dt == null)
            {
                return true;
            }  
            if (dt.DataTypeStandard == EnumDataTypeStandard.binary_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.varbinary_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.ntext_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.text_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.image_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.varcharMax_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.uniqueidentifier_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.rowversion_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.timestamp_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.sql_variant_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.hierarchyid_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.geography_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.geometry_ ||
                dt.DataTypeStandard == EnumDataTypeStandard.xml_ || 
                dt.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
            {
                return false;
            } 
            // For example, decimal(20,2) is refused because its precision is above 18, while
            // decimal(18,2) passes.
            if (dt.DataTypeStandard == EnumDataTypeStandard.decimal_ || dt.DataTypeStandard == EnumDataTypeStandard.numeric_)
            {
                if (dt.Precision > 18)
                {
                    return false;
                }
            }
            if (dt.DataTypeStandard == EnumDataTypeStandard.datetimeoffset_ && dt.Length > 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the current column can be added to the appropriate index columns list considering the index type
        /// </summary>
        /// <param name="indexColumnProperties">the current column properties</param>
        /// <param name="enumIndexColumnType">a type of the index column, for whose appropriated list the column should be checked</param>
        /// <param name="showMessages">whether the message should be shown (both in-form and in the full window Messages tab)</param>
        /// <param name="pendingKeyColumns">key columns already accepted in the same move but not yet added</param>
        /// <returns>Bool flag indicating if the current column added successfully</returns>
        bool CheckCanColumnCanBeAdded(IndexColumnProperties indexColumnProperties, EnumIndexColumnType enumIndexColumnType, bool showMessages, int pendingKeyColumns = 0)
        {
            // Same check as the overload below, with the refusal text discarded. The warning icon
            // drawing and AddIndexColumn use this form.
            string errorMessage;

            return CheckCanColumnCanBeAdded(indexColumnProperties, enumIndexColumnType, showMessages, out errorMessage, pendingKeyColumns);
        }

        /// <summary>
        /// Checks if the current column can be added to the appropriate index columns list considering the index type
        /// </summary>
        /// <param name="indexColumnProperties">the current column properties</param>
        /// <param name="enumIndexColumnType">a type of the index column, for whose appropriated list the column should be checked</param>
        /// <param name="showMessages">whether the message should be shown (both in-form and in the full window Messages tab)</param>
        /// <param name="errorMessage">Text of error message</param>
        /// <param name="pendingKeyColumns">key columns already accepted in the same move but not yet added</param>
        /// <returns>Bool flag indicating if the current column added successfully</returns>
        bool CheckCanColumnCanBeAdded(IndexColumnProperties indexColumnProperties, EnumIndexColumnType enumIndexColumnType, bool showMessages, out string errorMessage, int pendingKeyColumns = 0)
        {
            // Every refusal branch below returns this false value after setting errorMessage.
            const bool result = false;
            GetDatabaseNameDelegate getDatabaseNameDelegate = null;

            // Only key columns are tested, so included columns always pass with an empty message.
            if (enumIndexColumnType == EnumIndexColumnType.KeyColumn)
            {
                // A column counts as xml when its DataType text matches the globalized xml name
                // under DoeUtils' name comparison.
                bool isCurrentNonKeyPropertyXmlColumn = 0 == DoeUtils.CompareDBObjectsNames(indexColumnProperties.DataType, DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.xml_].GlobalizedName);
                // A column counts as spatial by the globalized geography or geometry names, or by
                // the schema-qualified sys.geometry and sys.geography compared case-insensitively.
                bool isCurrentNonKeyPropertySpatialColumn = 
                       0 == DoeUtils.CompareDBObjectsNames(indexColumnProperties.DataType, DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.geography_].GlobalizedName) 
                    || 0 == DoeUtils.CompareDBObjectsNames(indexColumnProperties.DataType, DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.geometry_].GlobalizedName)
                    || 0 == String.Compare(indexColumnProperties.DataType, "sys.geometry", true)
                    || 0 == String.Compare(indexColumnProperties.DataType, "sys.geography", true);

                // A Spatial index accepts only a spatial column, and only while no key column
                // exists or is pending.
                if (this._indexProperties.IndexType == EnumIndexType.Spatial)
                {
                    if (!isCurrentNonKeyPropertySpatialColumn)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Only column of spatial datatype can be used in a Spatial index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Not a spatial column."), errorMessage);
                        }
                        return result;
                    }

                    // Spatial and XML indexes take exactly one key column, so any existing or
                    // pending key column blocks the add.
                    if (this._indexProperties.IndexColumns.Count(enumIndexColumnType) + pendingKeyColumns > 0)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Only one column can be used in a Spatial index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Cannot add more columns."), errorMessage);
                        }
                        return result;
                    }
                }
                else if (this._indexProperties.IndexType == EnumIndexType.Columnstore)
                {
                    // isOk stays true when the index has no Trl, so the column's type is not
                    // checked in that case.
                    bool isOk = true;
                    if (this._indexProperties != null && this._indexProperties.Trl != null)
                    {
                        IConnection connection = this._indexProperties.Trl.Connection;
                        if (getDatabaseNameDelegate == null)
                        {
                            getDatabaseNameDelegate = delegate() { return this._indexProperties.Trl.Parser.Schema; };

                        }
                        // The type is resolved from its DataType text through the index's
                        // connection, and the delegate supplies the parser's schema as the
                        // database name.
                        DataTypeClass2 dataType = new DataTypeClass2(connection, getDatabaseNameDelegate, null, false, indexColumnProperties.DataType);

                        // Computed columns are refused here with the message set, but no warning
                        // is shown even when showMessages is true.
                        if (indexColumnProperties.Computed == true)
                        {
                            errorMessage = Global.GetString(base.GetType(), "Computed column can't be used for columnstore index.");
                            return false;
                        }
                        // A standard type is checked directly, and any other type is checked
                        // through its parent type.
                        if (dataType.DataTypeStandardIndicator == true)
                        {
                            isOk = AllowColumnStore(dataType);
                        }
                        else
                        {
                            isOk = AllowColumnStore(dataType.ParentUdtType);
                        }
                    }
                    if (!isOk)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Invalid type for columnstore index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Invalid type for columnstore index."), errorMessage);
                        }
                        return result;
                    }
                }
                else if (this._indexProperties.IndexType == EnumIndexType.XML)
                {
                    // An XML index accepts only an xml column, and only one.
                    if (!isCurrentNonKeyPropertyXmlColumn)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Only column of xml datatype can be used in a XML index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Cannot add non-XML column."), errorMessage);
                        }
                        return result;
                    }
                    if (this._indexProperties.IndexColumns.Count(enumIndexColumnType) + pendingKeyColumns > 0)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Only one column can be used in a XML index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Cannot add more columns."), errorMessage);
                        }
                        return result;
                    }
                }
                else
                {
                    // Every other index type refuses xml and spatial columns as key columns.
                    if (isCurrentNonKeyPropertyXmlColumn)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Column of xml datatype cannot be used in a non-XML index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Cannot add XML column."), errorMessage);
                        }
                        return result;
                    }
                    if (isCurrentNonKeyPropertySpatialColumn)
                    {
                        errorMessage = Global.GetString(typeof(IndexColumnsEditControl), "Column of spatial datatype cannot be used in a non-Spatial index.");
                        if (showMessages)
                        {
                            SetWarningMessage(Global.GetString(typeof(IndexColumnsEditControl), "Cannot add spatial column."), errorMessage);
                        }
                        return result;
                    }
                }
            }

            // Reaching this point means no rule refused the column, so the message is empty.
            errorMessage = string.Empty;

            return true;
        }

        #region Event Handlers

        /// <summary>
        /// Each button handler runs the base class handler first and then performs the move on the
        /// lists.
        /// </summary>
        protected override void OnButtonAddIndexColumnClick(object sender, EventArgs e)
        {
            base.OnButtonAddIndexColumnClick(sender, e);
            this.AddIndexColumn();
        }

        protected override void OnButtonRemoveIndexColumnClick(object sender, EventArgs e)
        {
            base.OnButtonRemoveIndexColumnClick(sender, e);
            this.RemoveIndexColumn();
        }

        protected override void OnButtonAddAllColumnsToIndex(object sender, EventArgs e)
        {
            base.OnButtonAddAllColumnsToIndex(sender, e);
            this.AddAllIndexColumns();
        }

        protected override void OnButtonRemoveAllColumnsFromIndex(object sender, EventArgs e)
        {
            base.OnButtonRemoveAllColumnsFromIndex(sender, e);
            this.RemoveAllIndexColumns();
        }

        /// <summary>
        /// The up and down handlers only reorder the list and do not call the base class handler.
        /// </summary>
        protected override void OnButtonUpClick(object sender, EventArgs e)
        {
            this.MoveColumnUp();
        }

        protected override void OnButtonDownClick(object sender, EventArgs e)
        {
            this.MoveColumnDown();
        }

        /// <summary>
        /// Shows the Sort Order column at visible index 2 or hides it with -1. The column is looked
        /// up by the key ColumnSortDirString, and nothing happens when the view or the column is
        /// missing.
        /// </summary>
        internal void ShowSortOrderColumn(bool visibility)
        {
            GridView view = null;
            int columnIndex = visibility ? 2 : -1;
            if (this.gridRight != null)
            {
                view = (this.gridRight.GridControl.MainView as GridView);
            }
            if (view != null)
            {
                GridColumn sortOrderColumn = view.Columns["ColumnSortDirString"];
                if (sortOrderColumn != null)
                {
                    sortOrderColumn.VisibleIndex = columnIndex;
                    sortOrderColumn.Visible = visibility;
                }
            }
        }
        #endregion

        #endregion

    }
}
