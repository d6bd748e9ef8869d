/*
 * Describes one index column: its name and id, type details, position and sort order in the key,
 * and whether it is included.
 */
using System;

namespace Quest.Toad.SqlServer.Trl
{
	public struct IndexColumnDescr
	{
		public string ColumnName;

		public int ColumnID;

		public string TypeSchema;

		public string GenericType;

		public int Length;

		public int Precision;

		public int Scale;

		public string BaseType;

		public string Type;

		public string DatatypeBrowsable;

		public int PosInKey;

		public string OrderInKey;

		public bool Included;
	}
}
