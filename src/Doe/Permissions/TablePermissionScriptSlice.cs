/*
 * Holds a column name paired with a slice of script text. Both are fixed by the constructor and
 * read back through getter-only properties. The fields start as empty strings, but the constructor
 * overwrites them with whatever it is passed, null included.
 */
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Trl.Tables;


namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// Keeps the column name and the script slice from the generated table script
    /// </summary>
    public class TablePermissionScriptSlice
    {
        public TablePermissionScriptSlice(string columnName, string scriptSlice)
        {
            _columnName = columnName;
            _scriptSclice = scriptSlice;
        }

        public string ColumnName
        {
            get { return _columnName; }
        }

        public string ScriptSclice
        {
            get { return _scriptSclice; }
        }

        private string _columnName = string.Empty;
        private string _scriptSclice = string.Empty;

    }
}
