using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    /// <summary>
    /// A double grid over two lists given with their columns: the objects that can be chosen on
    /// the left, the chosen ones on the right. The columns of each grid are copied from a grid
    /// view the caller builds (the view itself may be disposed afterwards).
    /// </summary>
    public class DoubleGridControl : ListDoubleControl
    {
        private readonly List<GridColumn> _leftColumns = new List<GridColumn>();
        private readonly List<GridColumn> _rightColumns = new List<GridColumn>();

        /// <summary>
        /// Shows the lists under their captions, with the columns of the two template views.
        /// </summary>
        public void ActivateControl(string leftCaption, string rightCaption, ArrayList leftObjects, ArrayList rightObjects,
            GridView leftTemplate, GridView rightTemplate)
        {
            GridLeftCaption = leftCaption;
            GridRightCaption = rightCaption;
            CopyColumns(leftTemplate, _leftColumns);
            CopyColumns(rightTemplate, _rightColumns);
            ActivateControl(leftObjects, rightObjects, false);
        }

        /// <summary>
        /// Shows new lists in the grids.
        /// </summary>
        public void RefreshControl(ArrayList leftObjects, ArrayList rightObjects)
        {
            ActivateControl(leftObjects, rightObjects, false);
        }

        /// <summary>
        /// Redraws the grids from their lists.
        /// </summary>
        public void RefreshData()
        {
            RefreshGrids();
        }

        /// <summary>
        /// The chosen objects.
        /// </summary>
        public ArrayList Result
        {
            get { return new ArrayList(ObjectsSelected); }
        }

        /// <summary>
        /// The objects not chosen.
        /// </summary>
        public ArrayList ResultLeft
        {
            get { return new ArrayList(ObjectsAll); }
        }

        /// <summary>
        /// The focused object of the right grid; null when none is.
        /// </summary>
        public object FocusedRowGridRight
        {
            get
            {
                GridView view = CurrentGridRightView;
                return view == null ? null : view.GetFocusedRow();
            }
        }

        public GridView CurrentGridLeftView
        {
            get { return gridLeft.GridControl.MainView as GridView; }
        }

        public GridView CurrentGridRightView
        {
            get { return gridRight.GridControl.MainView as GridView; }
        }

        protected override GridColumn[] InitializeGridColumns(bool bAllColumnsGridUse)
        {
            return (bAllColumnsGridUse ? _leftColumns : _rightColumns).ToArray();
        }

        private static void CopyColumns(GridView template, List<GridColumn> columns)
        {
            columns.Clear();
            if (template == null)
            {
                return;
            }
            foreach (GridColumn source in template.Columns)
            {
                GridColumn column = new GridColumn();
                column.FieldName = source.FieldName;
                column.Caption = source.Caption;
                column.VisibleIndex = source.VisibleIndex;
                column.Width = source.Width;
                column.ColumnEdit = source.ColumnEdit;
                column.OptionsColumn.ReadOnly = source.OptionsColumn.ReadOnly;
                column.OptionsColumn.AllowEdit = source.OptionsColumn.AllowEdit;
                column.OptionsColumn.AllowSize = source.OptionsColumn.AllowSize;
                column.OptionsColumn.FixedWidth = source.OptionsColumn.FixedWidth;
                column.OptionsColumn.ShowCaption = source.OptionsColumn.ShowCaption;
                columns.Add(column);
            }
        }
    }
}
