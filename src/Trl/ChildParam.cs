/*
 * Describes one parameter: position, name, type details with length, precision and scale,
 * table-type, output, cursor and read-only flags, CLR default, and description. As a struct, its
 * default has null strings, zero numbers and false flags.
 */
using System;

namespace Quest.Toad.SqlServer.Trl
{
	public struct ChildParam
	{
		public int Pos;

		public string Name;

		public string TypeSchema;

		public string GenericType;

		public int Length;

		public int Precision;

		public int Scale;

		public string Type;

		public string BaseType;

		public string DatatypeBrowsable;

		public bool IsTableType;

		public bool IsOutput;

		public bool CLRHasDefaultValue;

		public string CLRDefaultValue;

		public bool IsReadOnly;

		public bool IsCursor;

		public string Description;

		public bool IsCLRType;

		public bool IsUDDT;
	}
}
