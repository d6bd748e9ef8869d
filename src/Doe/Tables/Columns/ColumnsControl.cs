/*
 * Edits a table's column list in a grid, with one property grid showing the focused column and a
 * second property grid for file-table settings. ActivateControl must run first. It binds the grid
 * to the table's column list and builds four grid columns on a template view. It then copies that
 * setup into the grid's main view and subscribes to grid, editor and table events. Buttons, keys
 * and double-clicks lead into addRecord, removeRecord, MoveSelectedColumns and PkToggle, which
 * change the shared _dataSource list and then refresh the grid. Most refreshes clear
 * _needProcessingFocusedRowChanged around themselves, so focus moves caused by the refresh do not
 * reload the property grid or the buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Controls;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Util;

using DevExpress.Utils;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Collections;
using System.Collections.Specialized;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Trl;
using ImageComboBoxItem = DevExpress.XtraEditors.Controls.ImageComboBoxItem;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Tables.Columns
{
    public sealed partial class ColumnsControl : BaseControl
    {
        #region Private fields

        /// <summary>
        /// focusedRowChangedExecute reads this gate. Code that refreshes the data source sets it
        /// false first and true afterwards, so focus moves caused by the refresh skip reloading the
        /// property grid, the Type editability and the buttons. It starts false, so focus changes
        /// are ignored until one of those refreshes has run.
        /// </summary>
        private bool _needProcessingFocusedRowChanged;
        private TableProperties _tableProperties;
        /// <summary>
        /// This is the same list object as the table's ColumnsList when ActivateControl finds one,
        /// otherwise a new list. The grid binds to it, and indexes in the move and remove code are
        /// indexes into it.
        /// </summary>
        private ArrayList _dataSource;

        /// <summary>
        /// Template view that holds the column setup. SynchronizeData copies it into the grid's
        /// main view after each rebinding.
        /// </summary>
        private GridView _baseView;
        private GridColumn _gcPK;
        private GridColumn _gcColumnName;
        private GridColumn _gcColumnType;
        private GridColumn _gcNotNull;
        private BaseRepositoryItemImageComboBox _repositoryComboBoxColumnDataType;
        private RepositoryItemCheckEdit _repositoryItemCheckEdit;
        private RepositoryItemTextEdit _textEditor;

        /// <summary>
        /// One-shot timer, started after Insert, that opens the cell editor shortly after the new
        /// row is in place.
        /// </summary>
        private Timer _formTimerActivateGridEditor;
        /// <summary>
        /// Row handle of the last Down press on the final row. It is reset to -1 whenever focus
        /// processing runs, so only two consecutive presses on the last row add a column.
        /// </summary>
        private int _lastKeyDownRowHandle;
        /// <summary>
        /// Remembered heights, in pixels, of the file-table property grid and the column property
        /// grid. The SizeChanged handlers update them and VisualizeFileTablePropertyGrid restores
        /// them.
        /// </summary>
        int _fileTablePropertyGridHeight = 120;
        int _propertyGridHeight = 272;

        /// <summary>
        /// Until one second after Load, SizeChanged snaps the panels back to their remembered
        /// heights. MaxValue makes that rule hold for every resize that happens before Load.
        /// </summary>
        DateTime _controlLoadedDate = DateTime.MaxValue;

        #endregion

        #region Constructor

        public ColumnsControl()
        {
            InitializeComponent();
            // Outside the designer the control starts in the regular layout with the file-table
            // grid hidden. ActivateControl switches the layout if the table is a file table.
            if (!Global.InDesignMode)
                VisualizeFileTablePropertyGrid(false);
        }

        #endregion

        #region Public members

        /// <summary>
        /// Must be called with the table to edit before the grid or buttons are used, because
        /// nearly every other member reads _tableProperties or the views created here. Calling it
        /// again subscribes every handler a second time.
        /// </summary>
        public void ActivateControl(TableProperties tableProperties)
        {
            if (tableProperties.IsUdt)
            {
                columnLabel.Text = Global.GetString(typeof(ColumnsControl), "&Table type columns list:");
            }
            _tableProperties = tableProperties;
            // Both this handler and databaseChangedEventHandler, added further down, listen to
            // TableDatabaseChanged. One updates case-sensitive search and the other reloads the
            // data type list.
            _tableProperties.TableDatabaseChanged += _tableProperties_DatabaseNameChanged;
            _dataSource = tableProperties.ColumnsList;

            //--------------
            _repositoryComboBoxColumnDataType = new BaseRepositoryItemImageComboBox();

            // Extra glyph button on the data type combo. Clicking it runs
            // OnSetDefaultColumnDataType, which reacts only to button index 1.
            var setDefaultColumnDataTypeButton = new EditorButton(ButtonPredefines.Glyph,
                Global.GetString(typeof(ColumnsControl), "Set current data type as default for new columns"));
            setDefaultColumnDataTypeButton.Width = 10;
            setDefaultColumnDataTypeButton.Image = Global.ImageList.Images[194];

            _repositoryComboBoxColumnDataType.Buttons.Add(setDefaultColumnDataTypeButton);
            _repositoryComboBoxColumnDataType.ButtonClick += OnSetDefaultColumnDataType;

            _repositoryComboBoxColumnDataType.SmallImages = GlobalImageListManager.ImageList;
            _repositoryComboBoxColumnDataType.TextEditStyle = TextEditStyles.Standard;
            _repositoryComboBoxColumnDataType.CaseSensitiveSearch = true;

            // DescriptionsBold gets a single empty string; OnSetDefaultColumnDataType assigns the
            // same value again later.
            string strEmpty = string.Empty;
            StringCollection sc = new StringCollection();
            sc.Add(strEmpty);
            _repositoryComboBoxColumnDataType.DescriptionsBold = sc;

            _repositoryComboBoxColumnDataType.Name = "_repositoryComboBoxColumnDataType";

            _baseView = new GridView();
            // Four columns are created on the template view and then configured through fixed
            // indexes 0 to 3. Their VisibleIndex values give the order PK, name, type, not null.
            _baseView.Columns.AddRange(new[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });

            _gcPK = _baseView.Columns[0];
            _gcPK.FieldName = "IsPK";
            _gcPK.Caption = Global.GetString(typeof(ColumnsControl), "PK");
            // The PK column is read-only and fixed at 28 pixels wide. Its value changes only
            // through PkToggle, reached by double-click or the PK button.
            setColumnOptions(_gcPK);
            _gcPK.VisibleIndex = 0;
            _gcPK.OptionsColumn.AllowSize = false;
            _gcPK.OptionsColumn.AllowEdit = false;
            _gcPK.OptionsColumn.FixedWidth = true;
            _gcPK.Width = 28;

            _gcColumnName = _baseView.Columns[1];
            _gcColumnName.FieldName = "ColumnName";
            _gcColumnName.Caption = Global.GetString(typeof(ColumnsControl), "Column Name");
            setColumnOptions(_gcColumnName);
            _textEditor = new RepositoryItemTextEdit();
            _gcColumnName.ColumnEdit = _textEditor;
            _gcColumnName.VisibleIndex = 1;

            _gcColumnType = _baseView.Columns[2];
            _gcColumnType.FieldName = "DataTypeItem";
            _gcColumnType.Caption = Global.GetString(typeof(ColumnsControl), "Type");
            setColumnOptions(_gcColumnType);
            _gcColumnType.ColumnEdit = _repositoryComboBoxColumnDataType;
            _gcColumnType.VisibleIndex = 2;

            _gcNotNull = _baseView.Columns[3];
            _gcNotNull.FieldName = "NotNullForGrid";
            _gcNotNull.Caption = Global.GetString(typeof(ColumnsControl), "Not Null");
            _repositoryItemCheckEdit = new RepositoryItemCheckEdit();
            _gcNotNull.ColumnEdit = _repositoryItemCheckEdit;
            setColumnOptions(_gcNotNull);
            _gcNotNull.OptionsColumn.FixedWidth = true;
            _gcNotNull.Width = 60;
            _gcNotNull.VisibleIndex = 3;

            if (_dataSource == null)
                _dataSource = new ArrayList();

            // A table that is not being edited (any action other than Edit) with no columns gets
            // one default column, so creation never starts with an empty grid.
            if (_dataSource.Count < 1 && _tableProperties.ActionType != EnumActionType.Edit)
                addRecord();

            // After binding, the template columns are copied into the grid's main view, which
            // currentGridView returns for all later work.
            grid.DataSource = _dataSource;
            initGridView(grid);
            currentGridView.SynchronizeData(_baseView);


            currentGridView.FocusedRowChanged += gridView_FocusedRowChanged;
            currentGridView.SelectionChanged += CurrentGridViewOnSelectionChanged;

            currentGridView.CustomDrawCell += gridView_CustomDrawCell;
            currentGridView.CellValueChanged += currentGridView_CellValueChanged;
            currentGridView.FocusedColumnChanged += currentGridView_FocusedColumnChanged;
            currentGridView.MouseDown += currentGridView_MouseDown;

            // View-level sorting is switched off when altering an existing table and allowed
            // otherwise.
            currentGridView.OptionsCustomization.AllowSort = !(_tableProperties.ActionType == EnumActionType.Alter);

            // scheme for datatype
            reloadDataTypeEditor();

            // RefreshGridControl also calls reloadDataTypeEditor, so the type list is filled twice
            // during activation.
            RefreshGridControl();

            // row cursor
            showCurrentRow();

            // for smart auto-complete
            databaseNameChanged();


            // These editor and table events are wired only after the first refresh and type load,
            // so those initial steps cannot trigger their handlers.
            _repositoryItemCheckEdit.EditValueChanging += _repositoryItemCheckEdit_EditValueChanging;
            _repositoryComboBoxColumnDataType.CloseUp += _repositoryComboBoxColumnDataType_CloseUp;
            _repositoryComboBoxColumnDataType.EditValueChanged += repositoryComboBoxColumnDataType_EditValueChanged;
            _repositoryComboBoxColumnDataType.KeyDown += _repositoryComboBoxColumnDataType_KeyDown;

            _tableProperties.TableDatabaseChanged += databaseChangedEventHandler;
            _tableProperties.NeedRefreshColumnGrid += NeedRefreshColumnGrid_EventHandler;
            _tableProperties.AwfulMessageAfter += awfulMessageAfter;

            currentGridView.KeyDown += currentGridView_KeyDown;

            grid.KeyDownArrowPressed += grid_KeyDownArrowPressed;

            _textEditor.KeyDown += _textEditor_KeyDown;

            _formTimerActivateGridEditor = new Timer();
            _formTimerActivateGridEditor.Enabled = false;
            _formTimerActivateGridEditor.Tick += _formTimerActivateGridEditor_Tick;

            // Picks the layout from the table's file-table flag. For file tables the columns grid
            // becomes read-only and the button panel is hidden.
            VisualizeFileTablePropertyGrid(_tableProperties.IsFileTable);
            panel3.SizeChanged += panel3_SizeChanged;
            panel2.SizeChanged += panel2_SizeChanged;
            // The Load handler starts the one-second window in which panel heights are held at
            // their stored values.
            this.Load += new System.EventHandler(this.ColumnsControl_Load);
            // lpg2 gets an object only when FileTableProps exists; otherwise it keeps whatever it
            // showed before.
            if (_tableProperties != null && _tableProperties.FileTableProps != null)
            {
                lpg2.SelectedObject = _tableProperties.FileTableProps;
            }

        }

        /// <summary>
        /// A selection change can change which move buttons apply, so the buttons are re-evaluated.
        /// </summary>
        private void CurrentGridViewOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            enableDisableButtons();
        }

        /// <summary>
        /// height selects the layout. Above 1, the file-table grid is shown at that height and the
        /// height is stored. Exactly 1 shows it at the stored height. Zero or less shows the
        /// regular column property grid at its stored height. For example, 200 sets panel3 to 200
        /// and panel2 to 0, and a later call with 1 reuses 200.
        /// </summary>
        public void VisualizeFileTablePropertyGrid(int height)
        {
            int file_pg_height = _fileTablePropertyGridHeight;
            int pg_height = _propertyGridHeight;
            bool isFileTable = false;

            if (height > 1)
            {
                _fileTablePropertyGridHeight = height;
                file_pg_height = height;
                pg_height = 0;
                isFileTable = true;

            }
            else if (height == 1)
            {
                file_pg_height = _fileTablePropertyGridHeight;
                pg_height = 0;
                isFileTable = true;

            }
            else
            {
                file_pg_height = 0;
                pg_height = _propertyGridHeight;
                isFileTable = false;
            }

            panel3.Visible = isFileTable;
            panel3.Height = file_pg_height;
            splitter2.Visible = isFileTable;

            panel2.Visible = isFileTable == false;
            panel2.Height = pg_height;
            splitter1.Visible = isFileTable == false;

            // The visible splitter is brought to front and given minimum sizes, while the hidden
            // one gets zero minimums. panel1 is brought to front after either splitter.
            if (isFileTable)
            {
                splitter2.BringToFront();
                splitter1.MinSize = 0;
                splitter1.MinExtra = 0;
                splitter2.MinSize = 60;
                splitter2.MinExtra = 120;
            }
            else
            {
                splitter1.BringToFront();
                splitter2.MinSize = 0;
                splitter2.MinExtra = 0;
                splitter1.MinSize = 70;
                splitter1.MinExtra = 120;
            }

            panel1.BringToFront();

            // For file tables the column grid is read-only and the add, remove, move and PK
            // buttons are hidden.
            grid.Editable = isFileTable == false;
            panel4.Visible = isFileTable == false;
        }

        /// <summary>
        /// true maps to 1, the file-table grid at its stored height, and false maps to 0.
        /// </summary>
        public void VisualizeFileTablePropertyGrid(bool isFileTable)
        {
            VisualizeFileTablePropertyGrid(isFileTable ? 1 : 0);
        }

        /// <summary>
        /// While the Type column is focused on a computed column (non-empty Formula), the whole
        /// view becomes read-only; focusing any other column makes it editable again. It does
        /// nothing unless a data row and a column are focused.
        /// </summary>
        private void toggleDatatypeReadonly()
        {
            if (_tableProperties != null && _gcColumnType != null && currentGridView != null &&
                currentGridView.FocusedColumn != null && currentGridView.FocusedRowHandle >= 0)
            {
                if (currentGridView.FocusedColumn.FieldName == _gcColumnType.FieldName)
                {
                    TableColumnProperties columnProps = currentGridView.GetRow(currentGridView.FocusedRowHandle) as TableColumnProperties;
                    if (columnProps != null)
                    {
                        currentGridView.OptionsBehavior.Editable = string.IsNullOrEmpty(columnProps.Formula);
                    }
                }
                else
                {
                    currentGridView.OptionsBehavior.Editable = true;
                }
            }
        }

        /// <summary>
        /// The refresh depends on the row count. With one row the grid is rebound and the template
        /// columns are applied again. With more rows the data source is refreshed while focus
        /// processing is suppressed, and the focused handle is saved and restored. With no rows it
        /// is only refreshed. reloadDataTypeEditor runs in every case.
        /// </summary>
        public void RefreshGridControl()
        {
            if (_tableProperties != null && _dataSource != null)
            {
                if (_dataSource.Count == 1)
                {
                    //plug to correct "double-redraw"
                    grid.DataSource = null;
                    grid.DataSource = _dataSource;
                    initGridView(grid);
                    currentGridView.SynchronizeData(_baseView);
                }
                else if (_dataSource.Count > 1)
                {
                    // correct view when FocusedRowChanged_2007_06_08
                    _needProcessingFocusedRowChanged = false;
                    int rowHandle = currentGridView.FocusedRowHandle;
                    grid.GridControl.RefreshDataSource();
                    // refresh does not correct set cursor on right position
                    currentGridView.FocusedRowHandle = rowHandle;
                    _needProcessingFocusedRowChanged = true;
                }
                else // _dataSource.Count == 0
                {
                    grid.GridControl.RefreshDataSource();
                }
            }

            reloadDataTypeEditor();
        }

        /// <summary>
        /// Rebinds to the table's current ColumnsList object, which matters when that list was
        /// replaced rather than changed. Unlike RefreshGridControl, it neither reloads data types
        /// nor restores focus.
        /// </summary>
        public void RefreshGridControlFull()
        {
            if (_tableProperties != null)
            {
                _dataSource = _tableProperties.ColumnsList;
                grid.DataSource = null;
                grid.DataSource = _dataSource;
                initGridView(grid);
                currentGridView.SynchronizeData(_baseView);
            }
        }
        #endregion

        /// <summary>
        /// Sets the end of the settling window to one second after Load.
        /// </summary>
        private void ColumnsControl_Load(object sender, System.EventArgs e)
        {
            _controlLoadedDate = DateTime.Now.AddSeconds(1);
        }

        #region Private methods

        /// <summary>
        /// Inside the settling window any resize is undone by restoring the stored height. After
        /// it, only heights above 1 are remembered, so a panel collapsed to 0 or 1 keeps its
        /// earlier height for the next VisualizeFileTablePropertyGrid call.
        /// </summary>
        void panel3_SizeChanged(object sender, EventArgs e)
        {
            if (DateTime.Now < _controlLoadedDate)
            {
                panel3.Height = this._fileTablePropertyGridHeight;
                return;
            }

            if (panel3.Height > 1)
                _fileTablePropertyGridHeight = panel3.Height;
        }

        /// <summary>
        /// Same rule as panel3_SizeChanged, applied to the column property grid height.
        /// </summary>
        void panel2_SizeChanged(object sender, EventArgs e)
        {
            if (DateTime.Now < _controlLoadedDate)
            {
                panel2.Height = this._propertyGridHeight;
                return;
            }

            if (panel2.Height > 1)
                _propertyGridHeight = panel2.Height;
        }

        private void _tableProperties_DatabaseNameChanged(object sender, EventArgs e)
        {
            databaseNameChanged();
        }

        /// <summary>
        /// Redraws the column property grid whenever the table raises AwfulMessageAfter.
        /// </summary>
        private void awfulMessageAfter(object sender, EventArgs e)
        {
            lpg.Refresh();
        }

        private void currentGridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            toggleDatatypeReadonly();
        }

        private void databaseChangedEventHandler(object sender, EventArgs e)
        {
            reloadDataTypeEditor();
        }

        /// <summary>
        /// Refresh requested by the table: Type editability is re-checked, then rows are refreshed
        /// while focus processing is suppressed and the focused row is kept.
        /// </summary>
        private void NeedRefreshColumnGrid_EventHandler(object sender, EventArgs e)
        {
            toggleDatatypeReadonly();
            // correct view when FocusedRowChanged_2007_06_08
            _needProcessingFocusedRowChanged = false;
            int rowHandle = currentGridView.FocusedRowHandle;
            grid.GridControl.RefreshDataSource();
            // refresh does not correct set cursor on right position
            currentGridView.FocusedRowHandle = rowHandle;
            _needProcessingFocusedRowChanged = true;
        }

        /// <summary>
        /// For a column that is not PK and not a non-persisted computed column, the new check value
        /// goes through the NotNullForGrid setter. If the setter keeps a different value, that
        /// value replaces e.NewValue. PK columns and non-persisted computed columns are not
        /// written; the grid is refreshed instead so the cell shows the stored value. When NotNull
        /// ends up unchanged, the editor is closed. For example, clicking the box on a PK row
        /// leaves NotNull as it was, refreshes the grid and closes the editor.
        /// </summary>
        private void _repositoryItemCheckEdit_EditValueChanging(object sender,
            ChangingEventArgs e)
        {
            TableColumnProperties tcp = currentGridView.GetRow(currentGridView.FocusedRowHandle) as TableColumnProperties;
            bool currentNotNull = tcp != null && tcp.NotNull;

            if (tcp != null && tcp.IsPK == 0)
            {
                if (tcp.Formula.Length < 1 || tcp.Persisted)
                {
                    tcp.NotNullForGrid = e.NewValue;
                    if (tcp.NotNullForGrid != e.NewValue)
                        e.NewValue = tcp.NotNullForGrid;
                }
            }
            if (tcp != null && (tcp.IsPK == 1 || (tcp.Formula.Length > 0 && !tcp.Persisted)))
            {
                _needProcessingFocusedRowChanged = false;
                int rowHandle = currentGridView.FocusedRowHandle;
                grid.GridControl.RefreshDataSource();
                // refresh does not correct set cursor on right position
                currentGridView.FocusedRowHandle = rowHandle;
                _needProcessingFocusedRowChanged = true;
            }

            if (tcp != null && tcp.NotNull == currentNotNull)
                currentGridView.CloseEditor();
        }

        /// <summary>
        /// When the drop-down closes with a value, the chosen item is converted and written into
        /// the focused column's DataTypeItem, the same field the Type column is bound to.
        /// </summary>
        private void _repositoryComboBoxColumnDataType_CloseUp(object sender, CloseUpEventArgs e)
        {
            TableColumnProperties tcp = currentGridView.GetRow(currentGridView.FocusedRowHandle) as TableColumnProperties;

            if (tcp != null && e != null && e.Value != null)
            {
                tcp.DataTypeItem = BaseImageComboBoxItem.ConvertFrom<BaseImageComboBoxItem>(e.Value);
            }
        }

        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            focusedRowChangedExecute();
        }

        /// <summary>
        /// After a type edit, rows are refreshed when the column is computed, the column is told
        /// its properties changed, and the property grid is redrawn. Focus processing stays
        /// suppressed until the saved row handle is restored.
        /// </summary>
        private void repositoryComboBoxColumnDataType_EditValueChanged(object sender, EventArgs e)
        {
            // correct view when FocusedRowChanged_2007_06_08
            _needProcessingFocusedRowChanged = false;
            int rowHandle = currentGridView.FocusedRowHandle;
            TableColumnProperties column = currentGridView.GetRow(currentGridView.FocusedRowHandle) as TableColumnProperties;

            if (column != null && column.Formula.Length > 0)
            {
                // refresh does not correct set cursor on right position
                grid.GridControl.RefreshDataSource();
            }
            if (column != null)
                column.OnPropertiesUpdated();
            lpg.Refresh();
            currentGridView.FocusedRowHandle = rowHandle;
            _needProcessingFocusedRowChanged = true;
        }

        /// <summary>
        /// Handles combo button 1. It finds the data type whose browsable text compares equal to
        /// the editor text, taking the last match if there are several, and stores it as DtcDefault
        /// for new columns. Nothing is stored when no type matches or the popup form does not
        /// exist.
        /// </summary>
        private void OnSetDefaultColumnDataType(object oSender, ButtonPressedEventArgs e)
        {
            if (e.Button.Index == 1)// Default Data Type button
            {
                var lookupEdit = oSender as BaseImageComboBoxEdit;
                if (lookupEdit != null && lookupEdit.PopupForm != null)
                {
                    DataTypeClass2 dataTypeClass = null;
                    foreach (DataTypeClass2 item in _tableProperties.DataTypesAll)
                        if (item.DataTypeStrBrowsable.CompareTo(lookupEdit.EditValue.ToString()) == 0)
                            dataTypeClass = item;

                    if (dataTypeClass != null)
                    {
                        string strEmpty = string.Empty;
                        StringCollection sc = new StringCollection();
                        sc.Add(strEmpty);
                        _repositoryComboBoxColumnDataType.DescriptionsBold = sc;
                    }

                    if (dataTypeClass != null && _tableProperties != null)
                        _tableProperties.DtcDefault = dataTypeClass;
                }
            }
        }

        /// <summary>
        /// A left double-click on the PK cell of a data row toggles PK for all selected rows, not
        /// just the clicked one.
        /// </summary>
        private void currentGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Clicks == 2)
            {
                var pt = new Point(e.X, e.Y);
                GridHitInfo info = currentGridView.CalcHitInfo(pt);
                if (info.RowHandle >= 0 && info.Column != null && info.Column.FieldName == _gcPK.FieldName)
                    PkToggle();
            }
        }

        private void currentGridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            lpg.Refresh();
        }

        /// <summary>
        /// Rebuilds the combo items from DataTypesAll between BeginUpdate and EndUpdate. EndUpdate
        /// sits in finally, so an exception while adding items still ends the update.
        /// </summary>
        private void reloadDataTypeEditor()
        {
            if (_repositoryComboBoxColumnDataType != null && _tableProperties != null)
            {
                _repositoryComboBoxColumnDataType.BeginUpdate();
                try
                {
                    _repositoryComboBoxColumnDataType.Items.Clear();
                    string itemStr;
                    
                    // First pass: if the list already holds an xml column set type, no extra entry
                    // is built in the second pass.
                    bool addColumnSetToXml = false;

                    foreach (DataTypeClass2 item in _tableProperties.DataTypesAll)
                    {
                        if (item.DataTypeStandardIndicator && item.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
                        {
                            addColumnSetToXml = true;
                            break;
                        }
                    }
                    
                    foreach (DataTypeClass2 dataTypeClass in _tableProperties.DataTypesAll)
                    {
                        itemStr = dataTypeClass.DataTypeStrBrowsable;
                        _repositoryComboBoxColumnDataType.Items.Add(new BaseImageComboBoxItem(itemStr, itemStr, dataTypeClass.ImageIndex));
                        // Right after the standard xml type, an xml column set entry is added,
                        // built from the same connection, database and type list. This happens
                        // only when no such entry exists, the server's major version is at least
                        // 10 and the connection is not Azure. For example, a version 9 server
                        // shows xml only.
                        if (dataTypeClass != null && dataTypeClass.DataTypeStandardIndicator && addColumnSetToXml == false
                            && dataTypeClass.DataTypeStandard == EnumDataTypeStandard.xml_ && dataTypeClass.Connection.Version.Major >= 10
                            && Quest.Toad.SqlServer.Common.Utils.IsAzure(dataTypeClass.Connection) == false)
                        {
                            DataTypeClass2 dataTypeClass2 =
                                    new DataTypeClass2(dataTypeClass.Connection,
                                                      dataTypeClass.GetDatabaseName,
                                                      dataTypeClass.StandardTypesList, dataTypeClass.AllowTableType);
                            dataTypeClass2.DataTypeStandard = EnumDataTypeStandard.xmlColumnSet_;
                            dataTypeClass2.DataTypeStandardIndicator = true;
                            itemStr = dataTypeClass2.DataTypeStrBrowsable;
                            _repositoryComboBoxColumnDataType.Items.Add(new BaseImageComboBoxItem(itemStr, itemStr, dataTypeClass2.ImageIndex));
                        }
                    }
                }
                finally
                {
                    _repositoryComboBoxColumnDataType.EndUpdate();
                }
            }
        }

        /// <summary>
        /// In the PK column, any value other than "0" draws image 57 as a 16 by 16 icon at the
        /// cell's top-left corner. The display text is blanked on every row, so the number itself
        /// never shows.
        /// </summary>
        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == _gcPK.FieldName)
            {
                if (e.CellValue != null && e.CellValue.ToString() != "0")
                {
                    var r = new Rectangle(e.Bounds.X, e.Bounds.Y, 16, 16);

                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[57], r);
                }
                e.DisplayText = "";
            }
        }

        private void buttonRemoveColumn_Click(object sender, EventArgs e)
        {
            removeRecord();
        }

        private void buttonAddColumn_Click(object sender, EventArgs e)
        {
            addRecord();
        }

        private void simpleButtonDown_Click(object sender, EventArgs e)
        {
            MoveSelectedColumns(false);
        }

        private void simpleButtonUp_Click(object sender, EventArgs e)
        {
            MoveSelectedColumns(true);
        }

        /// <summary>
        /// Swaps each selected row with its neighbour in direction (-1 up, +1 down). The loop runs
        /// from the end of the selection, and for up the array is reversed first. With ascending
        /// selected rows, the row nearest the target edge therefore moves first and no row is
        /// swapped twice. For example, moving rows 2 and 3 up swaps row 2 with 1, then row 3 with
        /// 2, leaving rows 1 and 2 selected.
        /// </summary>
        void MoveSelectedColumns(bool up)
        {
            try
            {
                bool changed = false;
                if (_dataSource != null && _dataSource.Count > 1)
                {
                    int direction = up ? -1 : 1;
                    int[] selection = currentGridView.GetSelectedRows();

                    if (up) //We are moving up and should move top selected row first
                    {
                        var sl = new List<int>(selection);
                        sl.Reverse();
                        selection = sl.ToArray();
                    }

                    for (int i = selection.Length - 1; i >= 0; i--)
                    {
                        int current = selection[i];
                        // Rows already at the edge in the move direction are skipped.
                        if (current < _dataSource.Count - 1 && up == false || current > 0 && up != false)
                        {
                            // The list is rewritten in view order first, so _dataSource indexes
                            // match grid row handles.
                            bringDataSourceIntoAccord();
                            TableColumnProperties current_tcp = (TableColumnProperties)_dataSource[current];
                            TableColumnProperties next_tcp = (TableColumnProperties)_dataSource[current + direction];

                            DialogResult dr = DialogResult.Yes;
                            // Moving a column that already exists in the database, while editing
                            // without the scripter, needs confirmation. Agreeing switches the
                            // table to UseScripter, so later moves skip the dialog. System tables
                            // use AwfulSuperConfirm instead of AwfulConfirm.
                            if ((current_tcp.OrigTableColumnProp != null && !String.IsNullOrEmpty(current_tcp.OrigTableColumnProp.ColumnName)) ||
                                (next_tcp.OrigTableColumnProp != null && !String.IsNullOrEmpty(next_tcp.OrigTableColumnProp.ColumnName)))
                            {
                                if (_tableProperties.UseScripter == false && _tableProperties.ActionType == EnumActionType.Edit)
                                {
                                    if (_tableProperties.IsSystemTable)
                                        dr = TableEditForm.AwfulSuperConfirm(_tableProperties.IsUdt);
                                    else
                                        dr = TableEditForm.AwfulConfirm(_tableProperties.IsUdt);

                                    if (dr == DialogResult.Yes || dr == DialogResult.OK)
                                        _tableProperties.UseScripter = true;
                                }
                            }

                            // Declining leaves this pair in place. The other selected rows are
                            // still processed and can ask again.
                            if (dr == DialogResult.Yes || dr == DialogResult.OK)
                            {
                                _dataSource[current] = next_tcp;
                                _dataSource[current + direction] = current_tcp;
                                changed = true;
                            }
                        }
                    }

                    // After the refresh, each original selection index is selected again shifted
                    // by direction, so the selection follows the moved rows.
                    if (changed)
                    {
                        RefreshGridControl();
                        foreach (int idx in selection)
                            currentGridView.SelectRow(idx + direction);
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }
        }

        /// <summary>
        /// Toggles PK on the selected rows as one group. If any selected row is already PK, every
        /// selected row is cleared; otherwise every one is set. For example, a selection of one PK
        /// row and one non-PK row clears both. The scan stops at the first row of a file table, or
        /// at the first row of xml column set, xml, geography or geometry type, which shows a
        /// warning.
        /// </summary>
        private void PkToggle()
        {
            bool changed = false;
            int[] selection = currentGridView.GetSelectedRows();

            bool allPK = false;
            TableColumnProperties tcpSelection;
            foreach (int idx in selection)
            {
                tcpSelection = currentGridView.GetRow(idx) as TableColumnProperties;
                if (tcpSelection != null && tcpSelection.IsPK == 1)
                {
                    allPK = true;
                }
            }

            TableColumnProperties row;
            foreach (int idx in selection)
            {
                row = currentGridView.GetRow(idx) as TableColumnProperties;
                if (row != null)
                {
                    if (row.ParentTableProperties != null && row.ParentTableProperties.IsFileTable)
                        return;

                    if (row.DataType.DataTypeStandardIndicator == true)
                    {
                        if (row.DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
                        {
                            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.GetString(typeof(ColumnsControl), "Warning"), Global.GetString(typeof(ColumnsControl), "The column with xml column set type cannot be part of any kind of index"));
                            return;
                        }

                        if (row.DataType.DataTypeStandard == EnumDataTypeStandard.xml_)
                        {
                            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.GetString(typeof(ColumnsControl), "Warning"), Global.GetString(typeof(ColumnsControl), "The column with xml type cannot be part of PK constraint"));
                            return;
                        }
                        if (row.DataType.DataTypeStandard == EnumDataTypeStandard.geography_)
                        {
                            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.GetString(typeof(ColumnsControl), "Warning"), Global.GetString(typeof(ColumnsControl), "The column with geography type cannot be part of PK constraint"));
                            return;
                        }
	                    if (row.DataType.DataTypeStandard == EnumDataTypeStandard.geometry_)
	                    {
                            ConfirmationForm.Show(ConfirmationButtons.Ok, Global.GetString(typeof(ColumnsControl), "Warning"), Global.GetString(typeof(ColumnsControl), "The column with geometry type cannot be part of PK constraint"));
                            return;
	                    }

                    }
                    if (row.IsPK == 0 && allPK == false)
                        row.IsPK = 1;
                    else
                        row.IsPK = 0;

                    changed = true;
                }
            }

            // Rows are selected again after the refresh so the selection survives it.
            if (changed)
            {
                RefreshGridControl();
                foreach (int idx in selection)
                    currentGridView.SelectRow(idx);
            }
        }

        /// <summary>
        /// Insert inside the type editor or the name editor adds a column, just as Insert does in
        /// the grid.
        /// </summary>
        private void _repositoryComboBoxColumnDataType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
                addRecord();
        }

        private void _textEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
                addRecord();
        }

        /// <summary>
        /// On the last row, the first Down press only records the row and a second press on the
        /// same row adds a column; an empty grid adds one at once. On any other row the handle is
        /// just recorded, and focusedRowChangedExecute resets it to -1.
        /// </summary>
        private void grid_KeyDownArrowPressed(object source, EventArgs arg)
        {
            if (currentGridView.FocusedRowHandle == currentGridView.DataRowCount - 1 || currentGridView.DataRowCount == 0)
            {
                if (_lastKeyDownRowHandle == currentGridView.FocusedRowHandle || currentGridView.DataRowCount == 0)
                    addRecord();
                else
                    _lastKeyDownRowHandle = currentGridView.FocusedRowHandle;
            }
            else
                _lastKeyDownRowHandle = currentGridView.FocusedRowHandle;
        }

        /// <summary>
        /// A view-level Down on the last data row adds a column. This handler is separate from
        /// grid_KeyDownArrowPressed, which is wired to the grid control.
        /// </summary>
        private void currentGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && currentGridView.FocusedRowHandle == currentGridView.DataRowCount - 1)
                addRecord();
        }

        private void grid_KeyDeletePressed(object source, EventArgs arg)
        {
            removeRecord();
        }

        /// <summary>
        /// The timer opens the editor about 10 ms later instead of right away.
        /// </summary>
        private void grid_KeyInsertPressed(object source, EventArgs arg)
        {
            addRecord();
            _formTimerActivateGridEditor.Interval = 10;
            _formTimerActivateGridEditor.Enabled = true;
            _formTimerActivateGridEditor.Start();
        }

        /// <summary>
        /// Opens the editor once if rows exist, then stops, so each Insert gives a single tick.
        /// </summary>
        void _formTimerActivateGridEditor_Tick(object sender, EventArgs e)
        {
            if (currentGridView.DataRowCount > 0)
                currentGridView.ShowEditor();
               
            _formTimerActivateGridEditor.Stop();
            _formTimerActivateGridEditor.Enabled = false;
        }

        /// <summary>
        /// An edit in the column property grid can change what the grid shows, so the grid is
        /// refreshed.
        /// </summary>
        private void lpg_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            RefreshGridControl();
        }

        private void buttonSetPrKey_Click(object sender, EventArgs e)
        {
            this.PkToggle();
        }

        /// <summary>
        /// Combo search follows the database collation. It is case-insensitive when the comparison
        /// style includes the IgnoreCase flag, and case-sensitive otherwise or when the style is
        /// unknown.
        /// </summary>
        private void databaseNameChanged()
        {
            if (_repositoryComboBoxColumnDataType != null && _tableProperties != null)
            {
                var dbOptions = DatabaseOptionsTrl.GetDatabaseOptionsTrl(_tableProperties.Trl.Connection, _tableProperties.TableDatabase);
                if (dbOptions.ComparisonStyle.HasValue)
                {
                    _repositoryComboBoxColumnDataType.CaseSensitiveSearch = (dbOptions.ComparisonStyle.Value &
                                                                         EnumCollationComparisonStyle.IgnoreCase) !=
                                                                        EnumCollationComparisonStyle.IgnoreCase;
                }
                else
                {
                    _repositoryComboBoxColumnDataType.CaseSensitiveSearch = true;
                }
            }
        }

        /// <summary>
        /// Runs the focused-row updates unless a refresh suppressed them. The Down-arrow record is
        /// cleared in either case.
        /// </summary>
        private void focusedRowChangedExecute()
        {
            if (_needProcessingFocusedRowChanged)
            {
                showCurrentRow();

                toggleDatatypeReadonly();

                enableDisableButtons();
            }

            _lastKeyDownRowHandle = -1;
        }

        /// <summary>
        /// Shows the focused column in the property grid. With no data row focused, the previous
        /// object stays. The cast throws if the row is not a TableColumnProperties.
        /// </summary>
        internal void showCurrentRow()
        {
            TableColumnProperties columnProps = null;
            if (currentGridView.FocusedRowHandle >= 0)
                columnProps = (TableColumnProperties)currentGridView.GetRow(currentGridView.FocusedRowHandle);
            if (columnProps != null)
                lpg.SelectedObject = columnProps;
        }

        /// <summary>
        /// Common column settings: resizable, with grouping, merging, filtering and sorting all
        /// off.
        /// </summary>
        private static void setColumnOptions(GridColumn gc)
        {
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }

        /// <summary>
        /// Only a ToadGridControl is configured; any other object is ignored. The view uses
        /// whole-row focus without a highlighted cell.
        /// </summary>
        private void initGridView(object toadGridControl)
        {
            var tgc = toadGridControl as ToadGridControl;
            if (tgc != null)
            {
                tgc.Editable = true;
                tgc.AllowGroup = SettingOverride.Yes;
                tgc.AllowCardView = false;
                tgc.ShowNavigatorPanel = SettingOverride.Yes;
                var gridView = tgc.GridControl.MainView as GridView;
                if (gridView != null)
                {
                    gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
                    gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                    gridView.OptionsCustomization.AllowColumnResizing = true;
                }
            }
        }

        /// <summary>
        /// Appends a default-named column with the default collation, then focuses it and opens its
        /// name editor for typing.
        /// </summary>
        private void addRecord() // add record from any data source
        {
            if (_dataSource == null)
                _dataSource = new ArrayList();
            if (grid.GridControl.DataSource == null)
                grid.GridControl.DataSource = _dataSource;

            // View order is written back to the list before adding, so any user sort becomes the
            // list order.
            bringDataSourceIntoAccord();

            // Nothing here adds columnProps to _dataSource; the refresh below shows whatever the
            // bound list holds after CreateColumn.
            string columnName = _tableProperties.GetNewColumnName();
            TableColumnProperties columnProps = _tableProperties.CreateColumn();
            columnProps.ColumnName = columnName;
            columnProps.Collation = _tableProperties.GetCollationDefault();

            _needProcessingFocusedRowChanged = false;
            grid.GridControl.RefreshDataSource();
            _needProcessingFocusedRowChanged = true;

            // With more than one row the last row is focused, then the name cell is opened.
            if (_dataSource != null && _dataSource.Count > 1)
                currentGridView.FocusedRowHandle = _dataSource.Count - 1;
            currentGridView.FocusedColumn = _gcColumnName;
            currentGridView.ShowEditor();

            setVisiblePropertiesPanel();
            enableDisableButtons();

            // With exactly one row, the focused-row processing is run directly so the property
            // grid and buttons show that row.
            if (_dataSource != null && _dataSource.Count == 1)
                focusedRowChangedExecute();

            currentGridView.ShowEditor();
        }

        /// <summary>
        /// Removes every selected row after any needed confirmation, then refreshes the grid and
        /// keeps focus inside the remaining rows. Exceptions are reported through
        /// NotificationManager rather than thrown.
        /// </summary>
        private void removeRecord()
        {
            try
            {
                if (_dataSource != null && _dataSource.Count > 0)
                {
                    int focusedHandle = currentGridView.FocusedRowHandle;

                    var sel = new List<int>(currentGridView.GetSelectedRows());
                    // The selection is sorted and walked from the highest index, so removing a row
                    // never shifts a handle still to be processed. For example, removing rows 1
                    // and 3 of five takes row 3 first, then row 1.
                    sel.Sort();

                    for (int i = sel.Count - 1; i >= 0; i--)
                    {
                        int current = sel[i];
                        TableColumnProperties orig_tcp = (TableColumnProperties)currentGridView.GetRow(current);
                        int isPK = orig_tcp.IsPK;
                        bool isPartitionColumn = orig_tcp.Id == _tableProperties.PartitionColumnID;

                        DialogResult dr = DialogResult.Yes;
                        // Only columns that already exist in the database need confirmation while
                        // editing. System databases use AwfulSuperConfirm, the partition column of
                        // a partitioned table uses RemovePartitionColumnConfirm, and any other
                        // column uses DropObjectConfirm. Only Yes removes the row.
                        if (orig_tcp.OrigTableColumnProp != null && !String.IsNullOrEmpty(orig_tcp.OrigTableColumnProp.ColumnName)
                            && _tableProperties.ActionType == EnumActionType.Edit)
                        {
                            bool isSystemDatabase = _tableProperties.IsSystemDatabase();
                            if (isSystemDatabase)
                                dr = TableEditForm.AwfulSuperConfirm(_tableProperties.IsUdt);
                            else if (isPartitionColumn && _tableProperties.IsPartitioned)
                                dr = TableEditForm.RemovePartitionColumnConfirm(_tableProperties.IsUdt);
                            else
                                dr = TableEditForm.DropObjectConfirm(_tableProperties.IsUdt);
                        }

                        if (dr == DialogResult.Yes)
                        {
                            // The removed column is added to ColumnsListDeleted. Removing a PK
                            // column moves the table's PK constraint into ConstraintsListDeleted,
                            // and removing the partition column clears IsPartitioned and sets
                            // NotPartitionedForever.
                            _tableProperties.ColumnsListDeleted.Add(currentGridView.GetRow(current));
                            _dataSource.Remove(currentGridView.GetRow(current));
                            if (isPK == 1)
                            {
                                ConstraintProperties constr = _tableProperties.GetConstraintPK();
                                _tableProperties.ConstraintsList.Remove(constr);
                                _tableProperties.ConstraintsListDeleted.Add(constr);
                            }
                            if (isPartitionColumn)
                            {
                                _tableProperties.IsPartitioned = false;
                                _tableProperties.NotPartitionedForever = true;
                            }
                        }
                    }

                    RefreshGridControl();

                    // Focus is clamped into the remaining rows: with three rows left and focus at
                    // 4, focus moves to 2.
                    if (_dataSource.Count > 1)
                    {
                        if (focusedHandle > _dataSource.Count - 1)
                            focusedHandle = _dataSource.Count - 1;
                        if (focusedHandle < 0)
                            focusedHandle = 0;
                        currentGridView.FocusedRowHandle = focusedHandle;
                    }

                    showCurrentRow();
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }

            // Panel visibility and buttons are updated even when the removal failed.
            setVisiblePropertiesPanel();
            enableDisableButtons();
        }

        /// <summary>
        /// Rebuilds _dataSource in the view's displayed order and clears sorting, so list index i
        /// is grid row i afterwards. It reads exactly as many rows as the list holds.
        /// </summary>
        private void bringDataSourceIntoAccord()
        {
            var dest = new ArrayList();
            for (int i = 0; i < _dataSource.Count; i++)
            {
                TableColumnProperties tcpTemp = (TableColumnProperties)currentGridView.GetRow(i);
                dest.Add(tcpTemp);
            }
            currentGridView.ClearSorting();
            _dataSource.Clear();
            for (int i = 0; i < dest.Count; i++)
                _dataSource.Add(dest[i]);
        }

        /// <summary>
        /// The column property grid and its splitter are shown only while the table has at least
        /// one column.
        /// </summary>
        private void setVisiblePropertiesPanel()
        {
            if (_tableProperties != null && _tableProperties.ColumnsList != null && _tableProperties.ColumnsList.Count > 0)
            {
                if (panel2.Visible == false)
                    panel2.Visible = true;
                if (splitter1.Visible == false)
                    splitter1.Visible = true;
            }
            else
            {
                if (panel2.Visible)
                    panel2.Visible = false;
                if (splitter1.Visible)
                    splitter1.Visible = false;
            }
        }

        /// <summary>
        /// Leaves the buttons untouched for file tables. Otherwise Up is enabled only if some
        /// selected row has an unselected row directly above it, and Down only if one has an
        /// unselected row directly below. For example, selecting rows 0 and 1 disables Up, while
        /// selecting rows 1 and 3 enables it.
        /// </summary>
        private void enableDisableButtons()
        {
            if (_tableProperties!=null && _tableProperties.IsFileTable)
            {
                return;
            }
            if (_tableProperties != null && _tableProperties.ColumnsList != null && _tableProperties.ColumnsList.Count > 0)
            {
                buttonRemoveColumn.Enabled = true;
                buttonSetPrKey.Enabled = true;

                simpleButtonUp.Enabled = false;
                var upList = new List<int>(currentGridView.GetSelectedRows());
                foreach (int row in upList)
                {
                    if (row - 1 >= 0 && !upList.Contains(row - 1))
                    {
                        simpleButtonUp.Enabled = true;
                        break;
                    }
                }

                simpleButtonDown.Enabled = false;
                foreach (int row in upList)
                {
                    if (row + 1 < currentGridView.DataRowCount && !upList.Contains(row + 1))
                    {
                        simpleButtonDown.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                buttonRemoveColumn.Enabled = false;
                buttonSetPrKey.Enabled = false;
                simpleButtonUp.Enabled = false;
                simpleButtonDown.Enabled = false;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the grid's main view is not a GridView.
        /// </summary>
        private GridView currentGridView
        {
            get { return (GridView) grid.GridControl.MainView; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The bound list itself; changes made to it show once the grid is refreshed.
        /// </summary>
        public ArrayList ColumnsList
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Returns the label above the grid as the control's position reference.
        /// </summary>
        public Control GridControlPosition
        {
            get { return columnLabel; }
        }

        /// <summary>
        /// Id of the focused column, or null. Both the getter and the setter act only when the
        /// table has more than one column. The setter focuses the first row whose Id matches and
        /// does nothing when none does.
        /// </summary>
        public string CurrentID
        {
            get
            {
                string columnID = null;
                if (_tableProperties != null && _tableProperties.ColumnsList != null &&
                    _tableProperties.ColumnsList.Count > 1 && currentGridView != null)
                {
                    var tcp = currentGridView.GetRow(currentGridView.FocusedRowHandle) as TableColumnProperties;
                    if (tcp != null)
                        columnID = tcp.Id;
                }
                return columnID;
            }
            set
            {
                if (_tableProperties != null && _tableProperties.ColumnsList != null &&
                    _tableProperties.ColumnsList.Count > 1 && currentGridView != null)
                {
                    for (int i = 0; i < currentGridView.DataRowCount; i++)
                    {
                        var tcp = currentGridView.GetRow(i) as TableColumnProperties;
                        if (tcp != null && tcp.Id == value)
                        {
                            currentGridView.FocusedRowHandle = i;
                            return;
                        }
                    }
                }
            }
        }

        public BasePropertyGrid Lpg
        {
            get { return lpg; }
        }

        #endregion

        /// <summary>
        /// Disposes the objects created in ActivateControl, skipping those still null if it never
        /// ran. It then drops the list reference without clearing the list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                IDisposable[] disposables =
                    new IDisposable[]
                        {
                            _baseView,
                            _gcPK,
                            _gcColumnName,
                            _gcColumnType,
                            _gcNotNull,
                            _repositoryComboBoxColumnDataType,
                            _repositoryItemCheckEdit,
                            _textEditor,
                            _formTimerActivateGridEditor
                        };
                foreach (IDisposable disposable in disposables)
                {
                    if (disposable != null)
                        disposable.Dispose();
                }

                _dataSource = null;
            }
            base.Dispose(disposing);
        }
    }
}
