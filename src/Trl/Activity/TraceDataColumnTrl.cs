/*
 * Exposes a trace data column as a declaration Trl, passing its data type name and, only when the
 * caption differs from the column name, the caption.
 */
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Trl;

using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Activity
{
    public sealed class TraceDataColumnTrl : DeclarationTrl
    {
        public TraceDataColumnTrl(string sLocation, IConnection iconnection, FastColumn fastColumn)
            : base(sLocation, iconnection, fastColumn.DataType.Name, fastColumn.ColumnName == fastColumn.Caption ? null : fastColumn.Caption)
        {
        }
    }
}
