/*
 * Wraps one table column for a constraint's column list. The column's name, id and type text are
 * read straight from the wrapped properties. Its own editable state is kept separately: a foreign
 * column name, a checked flag and a sort order string.
 */
using System.Data;
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Settings;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;


namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    public class ConstrColumnRecord
    {
        TableColumnProperties _tableColumn;
        string _foreignColumn = string.Empty;
        bool _checkedBox = false;
        private string _sortOrder = string.Empty;

        /// <summary>
        /// Localized labels for the two sort directions. SortOrder is a plain string, and this
        /// class does not limit it to these two values.
        /// </summary>
        public static readonly string SortAsc = Global.GetString(typeof(ConstrColumnRecord), "Asc");
        public static readonly string SortDesc = Global.GetString(typeof(ConstrColumnRecord), "Desc");

        /// <summary>
        /// The column properties are not null-checked here. ColumnName, DataTypeStr and Id read
        /// through them on every call, so a null argument fails only later.
        /// </summary>
        public ConstrColumnRecord(TableColumnProperties tableColProp)
        {
            _tableColumn = tableColProp;
        }

        public TableColumnProperties TableColumn
        {
            get
            {
                return _tableColumn;
            }
        }

        public string ColumnName
        {
            get { return _tableColumn.ColumnName; }
        }

        public string DataTypeStr
        {
            get { return _tableColumn.DataTypeWithLength; }
        }

        public string ForeignColumnName
        {
            get { return _foreignColumn; }
            set { _foreignColumn = value; }
        }

        public string Id
        {
            get { return _tableColumn.Id; }
        }

        public bool CheckedBox
        {
            get { return _checkedBox; }
            set { _checkedBox = value; }
        }

        public string SortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
            }
        }
    }
}
