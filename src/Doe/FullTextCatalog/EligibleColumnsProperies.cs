using System;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
	/// <summary>
	/// One column of a table or view that can take part in a full-text index, as the catalog's
	/// tables/views page shows it: whether it is indexed, its word-breaker language and the type column.
	/// </summary>
	public sealed class EligibleColumnsProperies
	{
		private int _objectId;
		private string _objectName;
		private string _objectOwner;
		private string _systemType;
		private int _length;
		private bool _fullTextIndexed;
		private string _availableColumns;
		private string _language;
		private string _dataType;

		/// <summary>
		/// systemType is the column's own SQL type; dataType is the name of the column that holds the
		/// document type (TYPE COLUMN), empty when there is none.
		/// </summary>
		public EligibleColumnsProperies(int objectId, string objectName, string objectOwner, string systemType, int length,
			bool fullTextIndexed, string availableColumns, string language, string dataType)
		{
			_objectId = objectId;
			_objectName = objectName;
			_objectOwner = objectOwner;
			_systemType = systemType;
			_length = length;
			_fullTextIndexed = fullTextIndexed;
			_availableColumns = availableColumns;
			_language = language;
			_dataType = dataType;
		}
		/// <summary>
		/// Id of the table or view
		/// </summary>
		public int ObjectId
		{
			get { return _objectId; }
			set { _objectId = value; }
		}
		/// <summary>
		/// Name of the table or view
		/// </summary>
		public string ObjectName
		{
			get { return _objectName; }
			set { _objectName = value; }
		}
		/// <summary>
		/// Schema of the table or view
		/// </summary>
		public string ObjectOwner
		{
			get { return _objectOwner; }
			set { _objectOwner = value; }
		}
		/// <summary>
		/// SQL type of the column
		/// </summary>
		public string SystemType
		{
			get { return _systemType; }
			set { _systemType = value; }
		}
		/// <summary>
		/// Length of the column, -1 for MAX
		/// </summary>
		public int Length
		{
			get { return _length; }
			set { _length = value; }
		}
		/// <summary>
		/// The column is in the full-text index
		/// </summary>
		public bool FullTextIndexed
		{
			get { return _fullTextIndexed; }
			set { _fullTextIndexed = value; }
		}
		/// <summary>
		/// Name of the column
		/// </summary>
		public string AvailableColumns
		{
			get { return _availableColumns; }
			set { _availableColumns = value; }
		}
		/// <summary>
		/// Language for the word breaker
		/// </summary>
		public string Language
		{
			get { return _language; }
			set { _language = value; }
		}
		/// <summary>
		/// Type column (for binary documents)
		/// </summary>
		public string DataType
		{
			get { return _dataType; }
			set { _dataType = value; }
		}
	}
}
