/*
 * Shape of a handler called with the row and column of one changed cell.
 */
using System.Data;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
    public delegate void DataTableCellChangedHandler(DataRow dataRow, DataColumn dataColumn);
}
