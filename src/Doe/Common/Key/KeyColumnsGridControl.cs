/*
 * Lets the user pick and order a key's columns in two grids: the left grid lists available table
 * columns and the right grid lists key columns with an editable sort order. Activate fills both
 * lists from a KeyColumnPropertiesCollection. The inherited add, remove, add-all, remove-all and
 * up/down buttons move items between and within the lists. UpdateColletcion writes the right-hand
 * list back into the same collection. The grids are bound directly to the two lists, so every
 * handler refreshes the data sources after changing them, and sort order edits stay on KeyColumn
 * objects created in Activate until UpdateColletcion runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    internal sealed class KeyColumnsGridControl : BaseDoubleGridControl
    {
        #region Private fields
        /// <summary>
        /// Data source of the left grid, holding table columns not in the key; it stays the same
        /// list instance for the control's lifetime, so the binding set in Activate remains valid.
        /// </summary>
        private readonly List<ColumnProperties2> availColumns = new List<ColumnProperties2>();

        private DevExpress.XtraGrid.Views.Grid.GridView viewRight;
        private DevExpress.XtraGrid.Views.Grid.GridView viewLeft;

        //  index keys
        private readonly List<KeyColumn> keyColumns = new List<KeyColumn>();

        private KeyColumnPropertiesCollection col;

        private System.ComponentModel.IContainer components;
        #endregion Private fields

        #region Constructors




        public KeyColumnsGridControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it reads the grids' main views and adds
            // columns to them.
            init();
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Splits the collection's columns between the two lists; available columns keep the order
        /// of AllColumnCollection and key columns keep the collection's key order. Call it once per
        /// instance, because the lists are appended to and never cleared first.
        /// </summary>
        public void Activate(KeyColumnPropertiesCollection collection)
        {
            col = collection;
            foreach (ColumnProperties2 column in collection.AllColumnCollection)
            {
                bool isIncluded = false;
                foreach (KeyColumn oKeyColumn in collection)
                {
                    // Column identity is tested with == against each key entry; a match becomes a
                    // new KeyColumn carrying the entry's sort order, so grid edits do not reach
                    // the collection directly.
                    if (oKeyColumn.Column == column)
                    {
                        keyColumns.Add(new KeyColumn(column, oKeyColumn.SortOrder));
                        isIncluded = true;
                        break;
                    }
                }
                // Only columns with no key entry go to the left list; a key entry whose column is
                // missing from AllColumnCollection appears in neither grid.
                if (isIncluded == false)
                {
                    availColumns.Add(column);
                }
            }
            // The loop adds key columns in table order, so they are re-sorted by their position in
            // the collection. Example: table columns A, B, C with key C, A give keyColumns A, C,
            // which becomes C (index 0), A (index 1).
            keyColumns.Sort((a, b) => KeyIndex(collection, a.Column).CompareTo(KeyIndex(collection, b.Column)));
            gridLeft.DataSource = availColumns;
            gridRight.DataSource = keyColumns;
        }

        /// <summary>
        /// Linear search for the collection position whose entry refers to the given column, or -1
        /// when none does.
        /// </summary>
        private static int KeyIndex(KeyColumnPropertiesCollection collection, ColumnProperties2 column)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Column == column)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes the edited key list back into the collection given to Activate and must not run
        /// before Activate, when col is still null. Sort orders are updated in place, new
        /// columns are appended, and the collection is then put in the edited key order.
        /// </summary>
        public void UpdateColletcion()
        {
            // map collection
            foreach (KeyColumn oKeyColumn in keyColumns)
            {
                bool isIncluded = false;
                foreach (KeyColumn collectionColumn in col)
                {
                    if (collectionColumn.Column == oKeyColumn.Column)
                    {
                        // There is no break here, so every collection entry for the same column
                        // takes the edited sort order.
                        collectionColumn.SortOrder = oKeyColumn.SortOrder;
                        isIncluded = true;
                    }
                }
                if (!isIncluded)
                {
                    // The grid's own KeyColumn object is appended, so from then on the collection
                    // and the right-hand list share it.
                    col.Add(oKeyColumn);
                }
            }

            // remove unneeded columns
            for (int i = col.Count - 1; i >= 0; i--)
            {
                // Walking from the end keeps the indexes of not-yet-visited entries valid when
                // RemoveAt shifts later items.
                bool isIncluded = false;
                KeyColumn collectionColumn = col[i];
                foreach (KeyColumn oKeyColumn in keyColumns)
                {
                    if (collectionColumn.Column == oKeyColumn.Column)
                    {
                        isIncluded = true;
                    }
                }
                if (!isIncluded)
                {
                    col.RemoveAt(i);
                }
            }

            // apply key order
            foreach (KeyColumn oKeyColumn in keyColumns)
            {
                for (int i = 0; i < col.Count; i++)
                {
                    KeyColumn collectionColumn = col[i];
                    if (collectionColumn.Column == oKeyColumn.Column)
                    {
                        // Moving each matched entry to the end, in key order, leaves the
                        // collection in that order once all keys are done. Example: after removal
                        // the collection is A, C and the keys are C, A; moving C gives A, C, then
                        // moving A gives C, A.
                        col.RemoveAt(i);
                        col.Add(collectionColumn);
                        break;
                    }
                }
            }
        }
        #endregion Public methods

        #region Private, protected, internal methods
        private void init()
        {
            // Views are cached for the button handlers, which read the focused row from them.
            viewRight = gridRight.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
            viewLeft = gridLeft.GridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView;

            GridLeftCaption = Global.GetString(typeof(KeyColumnsGridControl), "Available columns:");
            GridRightCaption = Global.GetString(typeof(KeyColumnsGridControl), "Index columns:");

            // Turns on the inherited up/down and add/remove buttons, whose clicks reach the
            // overridden handlers below.
            UpDownButtonsVisible = true;
            AddingButtonsEnabled = true;
            RemovingButtonsEnabled = true;

            DevExpress.XtraGrid.Views.Grid.GridView oView = (DevExpress.XtraGrid.Views.Grid.GridView)(gridLeft.GridControl.MainView);
            // Grid columns bind by field name to properties of the list items: Name and DataType
            // here, and on the right grid SortOrderObject as well.
            oView.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn() });
            GridColumn oColumn = oView.Columns[0];
            oColumn.FieldName = "Name";
            oColumn.Caption = Global.GetString(typeof(KeyColumnsGridControl), "Name");
            oColumn.VisibleIndex = 0;
            SetColumnOptions(oColumn, true);
            oColumn = oView.Columns[1];
            oColumn.FieldName = "DataType";
            oColumn.Caption = Global.GetString(typeof(KeyColumnsGridControl), "Data Type");
            oColumn.VisibleIndex = 1;
            SetColumnOptions(oColumn, true);

            gridLeft.AutoPopulateColumns = false;
            SetGridVisualSettings(ref gridLeft);

            oView = (DevExpress.XtraGrid.Views.Grid.GridView)(gridRight.GridControl.MainView);
            oView.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn() });
            oColumn = oView.Columns[0];
            oColumn.FieldName = "Name";
            oColumn.Caption = Global.GetString(typeof(KeyColumnsGridControl), "Name");
            oColumn.VisibleIndex = 0;
            SetColumnOptions(oColumn, true);
            oColumn = oView.Columns[1];
            oColumn.FieldName = "DataType";
            oColumn.Caption = Global.GetString(typeof(KeyColumnsGridControl), "Data Type");
            oColumn.VisibleIndex = 1;
            SetColumnOptions(oColumn, true);
            oColumn = oView.Columns[2];
            oColumn.FieldName = "SortOrderObject";
            oColumn.Caption = Global.GetString(typeof(KeyColumnsGridControl), "Sort Order");
            oColumn.ColumnEdit = CreateColumnSortOderEditor();
            oColumn.VisibleIndex = 2;
            // Only the sort order column is editable, through the combo box built below; all other
            // columns are read-only.
            SetColumnOptions(oColumn, false);

            SetGridVisualSettings(ref gridRight);
        }

        private RepositoryItemComboBox CreateColumnSortOderEditor()
        {
            // Items are the sort objects for Default, Ascending and Descending; with the text
            // editor disabled, the user can only pick one of them and cannot type a value.
            RepositoryItemComboBox editorSortOrder = new RepositoryItemComboBox
            {
                Items = {
                            KeyColumn.GetSortObject(EnumColumnsSortingDirection.Default),
                            KeyColumn.GetSortObject(EnumColumnsSortingDirection.Ascending),
                            KeyColumn.GetSortObject(EnumColumnsSortingDirection.Descending)
                        },
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor
            };

            return editorSortOrder;
        }

        /// <summary>
        /// Passed by ref, so the argument must be a variable declared exactly as BaseGridControl.
        /// Turns off grouping, card view, footer, navigator, menus, filtering, sorting and column
        /// moving, leaving single-row selection and cell editing, so the user cannot re-sort or
        /// group rows.
        /// </summary>
        private static void SetGridVisualSettings(ref Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridControl)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView)(gridControl.GridControl.MainView);

            gridControl.AllowGroup = SettingOverride.Disable;
            gridControl.AllowCardView = false;
            gridControl.AllowFooter = SettingOverride.Disable;
            gridControl.ShowNavigatorPanel = SettingOverride.Disable;
            gridControl.Editable = true;
            gridControl.AutoPopulateColumns = false;

            view.OptionsMenu.EnableColumnMenu = false;
            view.OptionsMenu.EnableFooterMenu = false;
            view.OptionsMenu.EnableGroupPanelMenu = false;
            view.OptionsBehavior.AutoSelectAllInEditor = true;
            view.FocusRectStyle = DrawFocusRectStyle.CellFocus;

            view.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            view.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            view.OptionsView.ShowIndicator = false;

            view.OptionsCustomization.AllowFilter = false;
            view.OptionsSelection.EnableAppearanceFocusedCell = false;
            view.OptionsSelection.MultiSelect = false; // - Single select
            view.OptionsNavigation.UseTabKey = true;
            view.OptionsCustomization.AllowColumnMoving = false;
            view.OptionsCustomization.AllowColumnResizing = true;
            view.OptionsCustomization.AllowSort = false;
            view.OptionsBehavior.Editable = true;
        }

        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            // ReadOnly and AllowEdit are always set opposite to each other, so one flag controls
            // both.
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing">Flag of disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Private, protected, internal methods

        #region Event handling
        protected override void OnButtonUpClick(object sender, EventArgs e)
        {
            // If the focused row is not a KeyColumn, nothing happens.
            KeyColumn oSelectedKeyColumn = viewRight.GetRow(viewRight.FocusedRowHandle) as KeyColumn;
            if (oSelectedKeyColumn != null)
            {
                // Swaps the column with its upper neighbour in the bound list; at the top,
                // MoveItem does nothing.
                MoveItem(keyColumns, keyColumns.IndexOf(oSelectedKeyColumn), -1);
                gridRight.GridControl.RefreshDataSource();
                // Refocuses the column at its new list index so repeated clicks keep moving the
                // same column.
                viewRight.FocusedRowHandle = keyColumns.IndexOf(oSelectedKeyColumn);

            }
        }



        protected override void OnButtonDownClick(object sender, EventArgs e)
        {
            KeyColumn oSelectedKeyColumn = viewRight.GetRow(viewRight.FocusedRowHandle) as KeyColumn;
            if (oSelectedKeyColumn != null)
            {
                // Swaps the column with its lower neighbour; at the bottom nothing changes.
                MoveItem(keyColumns, keyColumns.IndexOf(oSelectedKeyColumn), 1);
                gridRight.GridControl.RefreshDataSource();
                viewRight.FocusedRowHandle = keyColumns.IndexOf(oSelectedKeyColumn);
            }
        }

        protected override void OnButtonAddIndexColumnClick(object sender, EventArgs e)
        {
            ColumnProperties2 oSelectedColumn = viewLeft.GetRow(viewLeft.FocusedRowHandle) as ColumnProperties2;
            if (oSelectedColumn != null)
            {
                // A newly added key column starts with the Default sort order and goes at the end
                // of the key list.
                KeyColumn oKeyColumn = new KeyColumn(oSelectedColumn, EnumColumnsSortingDirection.Default);
                availColumns.Remove(oSelectedColumn);
                keyColumns.Add(oKeyColumn);

                gridLeft.GridControl.RefreshDataSource();
                gridRight.GridControl.RefreshDataSource();
            }
        }

        protected override void OnButtonRemoveIndexColumnClick(object sender, EventArgs e)
        {
            KeyColumn oKeyColumn = viewRight.GetRow(viewRight.FocusedRowHandle) as KeyColumn;
            if (oKeyColumn != null)
            {
                ColumnProperties2 oSelectedColumn = oKeyColumn.Column;
                // The column goes back to the end of the available list rather than its earlier
                // position, and its chosen sort order is dropped.
                availColumns.Add(oSelectedColumn);
                keyColumns.Remove(oKeyColumn);

                gridLeft.GridControl.RefreshDataSource();
                gridRight.GridControl.RefreshDataSource();
            }
        }
        protected override void OnButtonAddAllColumnsToIndex(object sender, EventArgs e)
        {
            // Moves every available column, in its current order, to the end of the key list with
            // the Default sort order.
            foreach (ColumnProperties2 oSelectedColumn in availColumns)
            {
                KeyColumn oKeyColumn = new KeyColumn(oSelectedColumn, EnumColumnsSortingDirection.Default);
                keyColumns.Add(oKeyColumn);
            }
            // Cleared after the loop because a List cannot be modified while foreach enumerates
            // it.
            availColumns.Clear();

            gridLeft.GridControl.RefreshDataSource();
            gridRight.GridControl.RefreshDataSource();
        }
        protected override void OnButtonRemoveAllColumnsFromIndex(object sender, EventArgs e)
        {
            foreach (KeyColumn oKeyColumn in keyColumns)
            {
                ColumnProperties2 oSelectedColumn = oKeyColumn.Column;
                availColumns.Add(oSelectedColumn);
            }
            keyColumns.Clear();
            gridLeft.GridControl.RefreshDataSource();
            gridRight.GridControl.RefreshDataSource();
        }

        /// <summary>
        /// Swaps list[index] with list[index + step] only when both positions are inside the list.
        /// Example: with 3 items, index 0 and step -1 give target -1, so there is no swap; an index
        /// of -1 from IndexOf gives no swap either.
        /// </summary>
        private void MoveItem(IList list, int index, int step)
        {
            if ((index > -1 && index < list.Count) && ((index + step > -1) && (index + step < list.Count)))
            {
                int exchangeIndex = index + step;
                object temp = list[exchangeIndex];
                list[exchangeIndex] = list[index];
                list[index] = temp;
            }
        }

        #endregion Event handling

        #region Component Designer generated
        /// <summary>
        /// Panels, buttons and grids are inherited; this only clears their help and tooltip
        /// settings and applies this control's resources while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyColumnsGridControl));
            ((System.ComponentModel.ISupportInitialize)(this.pnlLeft)).BeginInit();
            this.pnlLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).BeginInit();
            this.pnlRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlUpDownBtns)).BeginInit();
            this.pnlUpDownBtns.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLeft
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlLeft, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlLeft, "");
            this.toolTip.SetSuperTip(this.pnlLeft, null);
            // 
            // pnlRight
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlRight, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlRight, "");
            this.toolTip.SetSuperTip(this.pnlRight, null);
            // 
            // pnlUpDownBtns
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlUpDownBtns, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlUpDownBtns, "");
            this.toolTip.SetSuperTip(this.pnlUpDownBtns, null);
            // 
            // simpleButtonRemoveAll
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonRemoveAll, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonRemoveAll, "");
            // 
            // simpleButtonAddAll
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonAddAll, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonAddAll, "");
            // 
            // simpleButtonMoveDown
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonMoveDown, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonMoveDown, "");
            // 
            // simpleButtonMoveUp
            // 
            this.helpTopicProvider.SetHelpFile(this.simpleButtonMoveUp, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonMoveUp, "");
            //             
            // gridLeft
            //
            this.helpTopicProvider.SetHelpFile(this.gridLeft, "");
            this.helpTopicProvider.SetHelpTopic(this.gridLeft, "");
            this.toolTip.SetSuperTip(this.gridLeft, null);
            // 
            // gridRight
            // 
            this.helpTopicProvider.SetHelpFile(this.gridRight, "");
            this.helpTopicProvider.SetHelpTopic(this.gridRight, "");
            this.toolTip.SetSuperTip(this.gridRight, null);

            // 
            // KeyColumnsGridControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "KeyColumnsGridControl";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.pnlLeft)).EndInit();
            this.pnlLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlRight)).EndInit();
            this.pnlRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlUpDownBtns)).EndInit();
            this.pnlUpDownBtns.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated
    }
}
