/*
 * Describes a table, view or index through its action types, connection and sparse flag. Each
 * schema, name, index and database has a current value and an Original value, so the two can be
 * compared. The object type is inherited from IToadObjectTyped.
 */
using Quest.Toad.Db;


using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface ITableOrViewGeneral : IToadObjectTyped
	{
		EnumActionType ActionType { get; }

		EnumActionType ActionTypeObject { get; }

		IConnection Connection { get; }

		string ObjectSchema { get; }

		string ObjectName { get; }

		string IndexName { get; }

		string Database { get; }

		string ObjectSchemaOriginal { get; }

		string ObjectNameOriginal { get; }

		string IndexNameOriginal { get; }

		string DatabaseOriginal { get; }

		bool IsSparseTable { get; }
	}
}
