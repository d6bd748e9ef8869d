using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Defaults {
	/// <summary>
	/// trl for default columns child nodes
	/// </summary>
	public sealed class DefaultColumnChildTrl : BaseTrl {

		//Default properties
		string defaultSchema;
		/// <summary>
		/// The default constraint schema
		/// </summary>
		public string DefaultSchema {
			get { return defaultSchema; }
			set { defaultSchema = value; }
		}

		string defaultName;
		/// <summary>
		/// The default constraint name
		/// </summary>
		public string DefaultName {
			get { return defaultName; }
			set { defaultName = value; }
		}

		//Table properties
		string tableSchema;
		/// <summary>
		/// The default constraint's table's schema.
		/// </summary>
		public string TableSchema {
			get { return tableSchema; }
			set { tableSchema = value; }
		}

		string tableName;
		/// <summary>
		/// The default constraint's table's name.
		/// </summary>
		public string TableName {
			get { return tableName; }
			set { tableName = value; }
		}

		//Column properties
		string columnName;
		/// <summary>
		/// The default constraint's column name.
		/// </summary>
		public string ColumnName {
			get { return columnName; }
			set { columnName = value; }
		}

		string userType;
		/// <summary>
		/// The user defined type of the column.
		/// </summary>
		public string UserType {
			get { return userType; }
			set { userType = value; }
		}

		string genericType;
		/// <summary>
		/// The core generic type of the column.
		/// </summary>
		public string GenericType {
			get { return genericType; }
			set { genericType = value; }
		}

		/// <summary>
		/// Numeric fields start at 0 until they are set, so 0 can't be told apart from unset.
		/// </summary>
		int length;
		/// <summary>
		/// The length of the column.
		/// </summary>
		public int Length {
			get { return length; }
			set { length = value; }
		}

		int numericPrecision;
		/// <summary>
		/// The precision of the column.
		/// </summary>
		public int NumericPrecision {
			get { return numericPrecision; }
			set { numericPrecision = value; }
		}

		int numericScale;
		/// <summary>
		/// The scale of the column.
		/// </summary>
		public int NumericScale {
			get { return numericScale; }
			set { numericScale = value; }
		}

		string extendedType;
		/// <summary>
		/// The decorated column type.
		/// </summary>
		public string ExtendedType {
			get { return extendedType; }
			set { extendedType = value; }
		}


		/// <summary>
		/// Create a new DefaultColumnChildTrl.
		/// </summary>
		/// <param name="trl">Location string of DefaultColumnChildTrl.</param>
		/// <param name="conn">The schema.</param>
		public DefaultColumnChildTrl(string trl, IConnection conn) : base(trl, conn) {
		}
	}
}
