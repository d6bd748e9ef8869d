// Stand-in for the schema compare module's extended alter (Quest.Schema.MSSQL.ComparePlugin.dll), which the table editor
// loads by file name (Common/SchemaModel/ExtendedAlterEngine) for the changes that need the table rebuilt. The rebuild is
// made from the plug-in's own table properties: the rows kept aside, the other tables' foreign keys to the table dropped,
// the table dropped and created again by its properties' Create script, the rows put back, then the table's plain indexes
// (less those on a column the change drops) and DML triggers created again by their own scripts, as the table's DDL script
// (TableObjectScriptTrl) builds them.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.SchemaModel;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.Trl;

namespace Quest.Schema.MSSQL.ComparePlugin.ExtendedAlter
{
	public class ExtendedAlterEngine
	{
		/// <summary>The table as it stands: the foreign keys of other tables that reference it (its own are in its Create script).</summary>
		public object CreateBaseSnapshot(TableProperties table)
		{
			var keys = new List<ExtendedAlterResults.RemovedKey>();
			foreach (TableColumnProperties column in table.ColumnsList)
			{
				var references = table.FKDependencesForColumn(column.ColumnName);
				if (references == null) continue;
				foreach (FastRow row in references.Rows) // ColumnName, FKName, FKTableSchema, FKTableName, FKTableColumnName
				{
					if ((string)row[2] == table.TableOwner && (string)row[3] == table.TableName) continue;
					string other = DoeUtils.EncloseInSquareBrackets((string)row[2], (string)row[3]);
					if (!keys.Any(k => k.Table == other && k.Key == (string)row[1])) keys.Add(new ExtendedAlterResults.RemovedKey(other, (string)row[1]));
				}
			}
			return keys;
		}

		public IExtendedAlterTable CreateExtendedAlter(TableProperties newTable, TableProperties originalTable, ColumnsIndexer columnsIndexer)
		{
			return new ExtendedAlterTable(this, newTable, originalTable);
		}
	}

	sealed class ExtendedAlterTable : IExtendedAlterTable
	{
		readonly ExtendedAlterEngine engine;
		readonly TableProperties table, original;

		public ExtendedAlterTable(ExtendedAlterEngine engine, TableProperties table, TableProperties original)
		{
			this.engine = engine;
			this.table = table;
			this.original = original;
		}

		public ExtendedAlterResults GetScript(bool keepData, object originalSnapshot)
		{
			var result = new ExtendedAlterResults { TableRecreated = true };
			var options = table.ScriptOptions;
			var columns = table.ColumnsList.Cast<TableColumnProperties>().ToList();
			foreach (TableColumnProperties column in original.ColumnsList)
				if (!columns.Any(c => c.OrigTableColumnProp == column)) result.LosingColumns.Add(column.ColumnName);
			result.TotalLosingData = !keepData && table.TableRowCount > 0;
			// The columns old and new share, by the original each was made from; a computed or timestamp column takes no value.
			var shared = columns.Where(c => c.OrigTableColumnProp != null && string.IsNullOrEmpty(c.Formula)
				&& !(c.DataType.DataTypeStandardIndicator && c.DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_)).ToList();
			keepData = keepData && shared.Count > 0;
			string oldName = DoeUtils.OwnerDotObjectName(original.TableOwner, original.TableName, options);
			string newName = DoeUtils.OwnerDotObjectName(table.TableOwner, table.TableName, options);
			string kept = DoeUtils.EncloseInSquareBrackets("#" + original.TableName);
			string oldColumns = string.Join(", ", shared.Select(c => DoeUtils.EncloseInSquareBrackets(c.OrigTableColumnProp.ColumnName)));
			var sb = new StringBuilder();
			if (keepData)
				ScriptUtils.AppendGo(sb.AppendFormat("SELECT {0} INTO {1} FROM {2};", oldColumns, kept, oldName), options).AppendLine();
			foreach (var key in originalSnapshot as List<ExtendedAlterResults.RemovedKey> ?? (List<ExtendedAlterResults.RemovedKey>)engine.CreateBaseSnapshot(original))
			{
				result.RemovedKeys.Add(key);
				ScriptUtils.AppendGo(sb.AppendFormat("ALTER TABLE {0} DROP CONSTRAINT {1};", key.Table, DoeUtils.EncloseInSquareBrackets(key.Key)), options).AppendLine();
			}
			ScriptUtils.AppendGo(sb.AppendFormat("DROP TABLE {0};", oldName), options).AppendLine();
			// The Create script as the editor builds it, without its USE (the editor puts one before the whole script).
			EnumActionType action = table.ActionType;
			bool use = options.UseStatementEnabled;
			table.ActionType = EnumActionType.Create;
			options.UseStatementEnabled = false;
			try
			{
				sb.Append(table.GetScript());
			}
			finally
			{
				table.ActionType = action;
				options.UseStatementEnabled = use;
			}
			if (keepData)
			{
				bool identity = shared.Any(c => c.Identity);
				if (identity) sb.AppendFormat("SET IDENTITY_INSERT {0} ON;", newName).AppendLine();
				sb.AppendFormat("INSERT INTO {0} ({1})", newName, string.Join(", ", shared.Select(c => DoeUtils.EncloseInSquareBrackets(c.ColumnName))))
					.AppendLine().AppendFormat("SELECT {0} FROM {1};", oldColumns, kept).AppendLine();
				if (identity) sb.AppendFormat("SET IDENTITY_INSERT {0} OFF;", newName).AppendLine();
				ScriptUtils.AppendGo(sb.AppendFormat("DROP TABLE {0};", kept), options).AppendLine();
			}
			// The plain indexes (less one on a column dropped) and DML triggers the table had, each by its own script without a USE.
			var objectOptions = options.CloneDeep();
			objectOptions.UseStatementEnabled = false;
			foreach (string index in original.TrueIndexes)
			{
				IndexTrl indexTrl = IndexTrl.GetTrl(original.Connection, original.TableDatabase, original.TableOwner, original.TableName, index);
				if (indexTrl.GetColumnTrls().Cast<ITrl>().Any(c => result.LosingColumns.Contains(c.Parser.DatabaseObject))) continue;
				sb.Append(IndexObjectScriptTrl.GetTrl(indexTrl.Location, original.Connection).GetScript(objectOptions));
			}
			foreach (ITrl trigger in DMLTriggersTrl.GetTrl(original.Connection, original.TableDatabase, original.TableOwner, original.TableName).GetTrls())
				sb.Append(TableTriggerObjectScriptTrl.GetTableTriggerObjectScriptTrl(trigger.Location, original.Connection).GetScript(objectOptions));
			result.Script = sb.ToString();
			return result;
		}
	}
}
