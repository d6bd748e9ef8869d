// Stand-in for the host's data import helpers: the column list of an INSERT built from a table.
using System;
using System.Collections.Generic;
using System.Text;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.ImportExport
{
	/// <summary>A column taking part in an import: its position in the source table and how its values are written.</summary>
	public class ColumnInfo
	{
		public ColumnInfo(int index, string name, bool isBinary, bool isUnicode)
		{
			Index = index;
			Name = name;
			IsBinary = isBinary;
			IsUnicode = isUnicode;
		}

		public int Index { get; private set; }
		public string Name { get; private set; }
		public bool IsBinary { get; private set; }
		public bool IsUnicode { get; private set; }
	}

	public static class ImportData
	{
		/// <summary>
		/// Appends the table's importable column names (quoted by the scheme, comma separated) to
		/// the statement and gives them in order. Columns the server fills itself (marked "skip")
		/// are left out.
		/// </summary>
		public static ColumnInfo[] BuildColumnList(IConnection connection, FastTable table, StringBuilder sql, TrlScheme scheme)
		{
			List<ColumnInfo> columns = new List<ColumnInfo>();
			for (int i = 0; i < table.Columns.Count; i++)
			{
				FastColumn column = table.Columns[i];
				if (column.ExtendedProperties.ContainsKey("skip")) continue;
				if (columns.Count > 0) sql.Append(", ");
				sql.Append(scheme != null ? scheme.Quote(connection, column.ColumnName, true) : column.ColumnName);
				bool binary = column.DataType == typeof(byte[]) || column.DataType == typeof(System.Data.SqlTypes.SqlBinary) || column.DataType == typeof(System.Data.SqlTypes.SqlBytes);
				columns.Add(new ColumnInfo(i, column.ColumnName, binary, column.ExtendedProperties.ContainsKey("UNICODE")));
			}
			return columns.ToArray();
		}
	}
}
