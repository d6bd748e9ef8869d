using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    /// <summary>
    /// A double grid over two lists of objects: all the objects on the left (without the chosen
    /// ones), the chosen ones on the right, in order. The buttons move the selected objects
    /// between the lists and reorder the chosen ones. Objects of the two lists are matched by
    /// FindAtAllHandler when it is set, by Equals otherwise. A derived control gives the grids
    /// their columns (InitializeGridColumns).
    /// </summary>
    public class ListDoubleControl : BaseDoubleGridControl
    {
        #region Fields

        private readonly ArrayList _objectsAll = new ArrayList();
        private readonly ArrayList _objectsSelected = new ArrayList();
        private bool _removeSelectedFromAll = true;
        private bool _columnsInitialized;

        /// <summary>
        /// Compares an object of the left list with one of the right list; 0 means they stand for
        /// the same thing.
        /// </summary>
        public event Comparison<object> FindAtAllHandler;

        #endregion

        #region Activation

        /// <summary>
        /// Shows all the objects on the left and the chosen ones on the right; with
        /// bRemoveSelectedFromAll the chosen ones are left out of the left grid.
        /// </summary>
        public void ActivateControl(IList ilstobjectsPropertiesAll, IList ilstobjectsPropertiesSelected, bool bRemoveSelectedFromAll)
        {
            _removeSelectedFromAll = bRemoveSelectedFromAll;
            InitializeColumns();

            _objectsSelected.Clear();
            if (ilstobjectsPropertiesSelected != null)
            {
                _objectsSelected.AddRange(ilstobjectsPropertiesSelected);
            }
            LoadObjectObjectsList(ilstobjectsPropertiesAll, bRemoveSelectedFromAll);
            gridRight.DataSource = _objectsSelected;
            RefreshGrids();
            // The moving buttons, off in a designer until the lists are there, are switched on with them.
            AddingButtonsEnabled = RemovingButtonsEnabled = true;
        }

        /// <summary>
        /// Shows these objects on the left.
        /// </summary>
        public void LoadObjectObjectsList(IList objectObjectsList, bool bRemoveSelectedFromAll)
        {
            _removeSelectedFromAll = bRemoveSelectedFromAll;
            _objectsAll.Clear();
            if (objectObjectsList != null)
            {
                foreach (object item in objectObjectsList)
                {
                    if (!bRemoveSelectedFromAll || IndexOf(_objectsSelected, item) < 0)
                    {
                        _objectsAll.Add(item);
                    }
                }
            }
            gridLeft.DataSource = _objectsAll;
            RefreshGrids();
        }

        /// <summary>
        /// Empties both grids.
        /// </summary>
        public void Clear()
        {
            _objectsAll.Clear();
            _objectsSelected.Clear();
            RefreshGrids();
        }

        /// <summary>
        /// The chosen columns, in order.
        /// </summary>
        public IList<ColumnProperties2> ObjectListSelected
        {
            get
            {
                List<ColumnProperties2> result = new List<ColumnProperties2>(_objectsSelected.Count);
                foreach (object item in _objectsSelected)
                {
                    ColumnProperties2 column = item as ColumnProperties2;
                    if (column != null)
                    {
                        result.Add(column);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The objects left to choose from.
        /// </summary>
        public IList ObjectsAll
        {
            get { return _objectsAll; }
        }

        /// <summary>
        /// The chosen objects, in order.
        /// </summary>
        public IList ObjectsSelected
        {
            get { return _objectsSelected; }
        }

        #endregion

        #region Columns

        /// <summary>
        /// The columns of the left grid (bAllColumnsGridUse) or of the right grid.
        /// </summary>
        protected virtual GridColumn[] InitializeGridColumns(bool bAllColumnsGridUse)
        {
            return new GridColumn[0];
        }

        /// <summary>
        /// Makes a column read-only or editable, with or without sorting, and without filtering,
        /// grouping or merging.
        /// </summary>
        protected static void SetStandardColumnOptions(GridColumn gridColumn, bool readOnly, bool allowSort)
        {
            SetColumnOptions(gridColumn, readOnly);
            gridColumn.OptionsColumn.AllowSort = allowSort ? DefaultBoolean.True : DefaultBoolean.False;
        }

        private void InitializeColumns()
        {
            if (_columnsInitialized)
            {
                return;
            }
            _columnsInitialized = true;
            InitializeGrid(gridLeft, InitializeGridColumns(true));
            InitializeGrid(gridRight, InitializeGridColumns(false));
        }

        private static void InitializeGrid(BaseGridControl grid, GridColumn[] columns)
        {
            GridView view = grid.GridControl.MainView as GridView;
            if (view == null || columns == null || columns.Length == 0)
            {
                return;
            }
            grid.AutoPopulateColumns = false;
            view.Columns.AddRange(columns);
            view.OptionsSelection.MultiSelect = true;
        }

        #endregion

        #region Moving

        private int IndexOf(IList list, object item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                object candidate = list[i];
                Comparison<object> handler = FindAtAllHandler;
                bool same = handler != null && candidate != null && item != null
                    ? handler(candidate, item) == 0
                    : Equals(candidate, item);
                if (same)
                {
                    return i;
                }
            }
            return -1;
        }

        private List<object> GetSelectedObjects(BaseGridControl grid, IList list)
        {
            List<object> result = new List<object>();
            GridView view = grid.GridControl.MainView as GridView;
            if (view == null)
            {
                return result;
            }
            int[] rows = view.GetSelectedRows();
            if (rows == null || rows.Length == 0)
            {
                rows = new int[] { view.FocusedRowHandle };
            }
            foreach (int row in rows)
            {
                object item = view.GetRow(row);
                if (item != null && list.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        private void MoveObjects(IList source, IList target, IEnumerable<object> items, bool toRight)
        {
            foreach (object item in items)
            {
                source.Remove(item);
                if (toRight || !_removeSelectedFromAll || IndexOf(target, item) < 0)
                {
                    target.Add(item);
                }
            }
            HideWarningMessage();
            RefreshGrids();
        }

        protected override void OnButtonAddIndexColumnClick(object sender, EventArgs e)
        {
            base.OnButtonAddIndexColumnClick(sender, e);
            if (_leftToRightAddingEnabled)
            {
                MoveObjects(_objectsAll, _objectsSelected, GetSelectedObjects(gridLeft, _objectsAll), true);
            }
        }

        protected override void OnButtonRemoveIndexColumnClick(object sender, EventArgs e)
        {
            base.OnButtonRemoveIndexColumnClick(sender, e);
            if (_rightToLeftAddingEnabled)
            {
                MoveObjects(_objectsSelected, _objectsAll, GetSelectedObjects(gridRight, _objectsSelected), false);
            }
        }

        protected override void OnButtonAddAllColumnsToIndex(object sender, EventArgs e)
        {
            base.OnButtonAddAllColumnsToIndex(sender, e);
            if (_leftToRightAddingEnabled)
            {
                MoveObjects(_objectsAll, _objectsSelected, new List<object>(_objectsAll.ToArray()), true);
            }
        }

        protected override void OnButtonRemoveAllColumnsFromIndex(object sender, EventArgs e)
        {
            base.OnButtonRemoveAllColumnsFromIndex(sender, e);
            if (_rightToLeftAddingEnabled)
            {
                MoveObjects(_objectsSelected, _objectsAll, new List<object>(_objectsSelected.ToArray()), false);
            }
        }

        protected override void OnButtonUpClick(object sender, EventArgs e)
        {
            base.OnButtonUpClick(sender, e);
            MoveSelected(-1);
        }

        protected override void OnButtonDownClick(object sender, EventArgs e)
        {
            base.OnButtonDownClick(sender, e);
            MoveSelected(1);
        }

        private void MoveSelected(int step)
        {
            GridView view = gridRight.GridControl.MainView as GridView;
            if (view == null)
            {
                return;
            }
            int index = view.FocusedRowHandle;
            int target = index + step;
            if (index < 0 || index >= _objectsSelected.Count || target < 0 || target >= _objectsSelected.Count)
            {
                return;
            }
            object item = _objectsSelected[index];
            _objectsSelected[index] = _objectsSelected[target];
            _objectsSelected[target] = item;
            RefreshGrids();
            view.FocusedRowHandle = target;
        }

        protected void RefreshGrids()
        {
            gridLeft.GridControl.RefreshDataSource();
            gridRight.GridControl.RefreshDataSource();
        }

        #endregion
    }
}
