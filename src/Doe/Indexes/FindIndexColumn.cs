/*
 * Holds one target index column so that IndexColumnPredicate fits the
 * Predicate<IndexColumnProperties> shape and can test other columns against it.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    /// <summary>
    /// Predicate that finds an index column with the same name, type and sort direction.
    /// </summary>
    internal sealed class FindIndexColumn
    {
        private IndexColumnProperties _columnToFind;

        public FindIndexColumn(IndexColumnProperties columnToFind)
        {
            _columnToFind = columnToFind;
        }

        public bool IndexColumnPredicate(IndexColumnProperties indexColumn)
        {
            // All three properties must match and no others are compared; names use ordinal,
            // case-sensitive comparison, so Id and ID differ. Neither argument nor target may be
            // null.
            return indexColumn.ColumnName == _columnToFind.ColumnName &&
                   indexColumn.ColumnType == _columnToFind.ColumnType &&
                   indexColumn.ColumnSortDirection == _columnToFind.ColumnSortDirection;
        }
    }
}
