using System;
using System.Collections.Generic;
using System.Text;

using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
	/// <summary>
	/// This is a class wrapper for column property lists.
	/// This is implemented to provide the 2 lists for Indexes Key and Include columns.
	/// </summary>
	public sealed class IndexColumnsList
	{
		#region Fields

		/// <summary>
		/// Ordered key columns; the order is part of the scripted index and of the comparison in
		/// CompareColumnsLists.
		/// </summary>
		private List<IndexColumnProperties> _keyColumnsList;
		/// <summary>
		/// Stays null when the constructor gets a major version below 9, so every use of it has to
		/// allow for null.
		/// </summary>
		private List<IndexColumnProperties> _includeColumnsList;

		#endregion

		#region Constructor

		/// <summary>
		/// This is implemented to create a new instance of the IndexColumnsList class. 
		/// This is a class wrapper for column property lists.
		/// This constructor is implemented to provide the 2 lists for Indexes Key and Include columns.
		/// </summary>
		public IndexColumnsList(int dataBaseVerMajor)
		{
			this._keyColumnsList = new List<IndexColumnProperties>();

			// Included columns are only kept for major version 9 and above; on older servers the
			// include list is never created.
			if (dataBaseVerMajor >= 9)
			{
				this._includeColumnsList = new List<IndexColumnProperties>();
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Implements IndexColumnsList Changed event.
		/// </summary>
		public event EventHandler Changed;

		#region Raising Events

		/// <summary>
		/// Raises IndexColumnsList Changed event.
		/// </summary>
		public void OnChanged(EventArgs e)
		{
			EventHandler handler = this.Changed;
			if (handler != null) handler(this, e);
		}

		#endregion

		#endregion

		#region Public static methods

		/// <summary>
		/// This is implemented to create a new instance of the IndexColumnsList class.
		/// </summary>
		public static IndexColumnsList CreateInstance(int dataBaseVerMajor)
		{
			return new IndexColumnsList(dataBaseVerMajor);
		}

		#endregion

		#region Public instance methods

		/// <summary>
		/// This is implemented to load index existed lists of Key and Include columns.
		/// </summary>
		public void LoadIndexColumnsList(List<IndexColumnProperties> columnsList, EnumIndexType indexType)
		{
			// processing all columns from loading columns list
			foreach (IndexColumnProperties indexCol in columnsList)
			{
				// processing the case of columnstore index type
				if (indexType == EnumIndexType.Columnstore)
					indexCol.ColumnType = EnumIndexColumnType.KeyColumn;

				// A column whose type is neither key nor include is skipped. An include column
				// throws here if the include list is null, because this overload does not check
				// for it.
				if (EnumIndexColumnType.KeyColumn == indexCol.ColumnType)
					this._keyColumnsList.Add(indexCol);
				else if (EnumIndexColumnType.IncludeColumn == indexCol.ColumnType)
					this._includeColumnsList.Add(indexCol);
			}

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This is implemented to load index existed lists of Key and Include columns.
		/// </summary>
		public void LoadIndexColumnsList(IndexColumnsList indexColumns)
		{
			// Copies each column object, so later edits to this instance do not change the source
			// list. A null include list in the source stays null here.
			this._keyColumnsList = CreateNewIndexColumnsList(indexColumns.GetColumnsList(EnumIndexColumnType.KeyColumn));
			this._includeColumnsList = CreateNewIndexColumnsList(indexColumns.GetColumnsList(EnumIndexColumnType.IncludeColumn));

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This is implemented to add a new column to the Key or Include lists.
		/// </summary>
		public void AddColumn(IndexColumnProperties newColumnProp)
		{
			// add a new column to the Key list
			if (newColumnProp.ColumnType == EnumIndexColumnType.KeyColumn)
				this._keyColumnsList.Add(newColumnProp);
			// add a new column to the Include list
			else if (newColumnProp.ColumnType == EnumIndexColumnType.IncludeColumn && this._includeColumnsList != null)
				this._includeColumnsList.Add(newColumnProp);

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This is implemented to find an index column in the Key and Include lists.
		/// </summary>
		public EnumColumnSearchResult FindColumn(string columnName, EnumIndexColumnType columnType)
		{
			// the method result by default
			EnumColumnSearchResult searchResult = EnumColumnSearchResult.ColumnNotExists;

			// find a column in the Key list
			IndexColumnProperties indexCol = FindColumn(_keyColumnsList, columnName);
			// find a column in the Include list
			if (indexCol == null && this._includeColumnsList != null)
				indexCol = FindColumn(_includeColumnsList, columnName);

			// processing a found column
			if (indexCol != null)
			{
				// A name found with the other type counts as a move. For example, a name held in
				// the key list but searched as include gives MovedFromIncludedToKey.
				if (indexCol.ColumnType == columnType)
					searchResult = EnumColumnSearchResult.ColumnExists;
				else
					searchResult = indexCol.ColumnType == EnumIndexColumnType.KeyColumn ?
						EnumColumnSearchResult.MovedFromIncludedToKey :
						EnumColumnSearchResult.MovedFromKeyToIncluded;
			}

			return searchResult;
		}

		/// <summary>
		/// This is implemented to compare origin index columns with a comparing ones.
		/// </summary>
		public bool CompareIndexesColumns(IndexColumnsList indexColumnsToCompare)
		{
			// Despite its name, a true result means the lists are equal, as CompareColumnsLists
			// returns.
			bool _hasIndexColumnsChanged = true;
			List<IndexColumnProperties> originIndexColumnList = this._keyColumnsList;
			List<IndexColumnProperties> currIndexColumnList = indexColumnsToCompare.GetColumnsList(EnumIndexColumnType.KeyColumn);

			// comparing both key index columns
			_hasIndexColumnsChanged = CompareColumnsLists(originIndexColumnList, currIndexColumnList);
			// The include lists are only compared when the key lists already match. If either
			// include list is null, the key result stands.
			if (_hasIndexColumnsChanged)
			{
				originIndexColumnList = this._includeColumnsList;
				currIndexColumnList = indexColumnsToCompare.GetColumnsList(EnumIndexColumnType.IncludeColumn);

				// comparing both include index columns
				if (originIndexColumnList != null && currIndexColumnList != null)
					_hasIndexColumnsChanged = CompareColumnsLists(originIndexColumnList, currIndexColumnList);
			}

			return _hasIndexColumnsChanged;
		}

		/// <summary>
		/// This is implemented to remove a column from the Key or Include lists by its name.
		/// </summary>
		public bool RemoveColumn(IndexColumnProperties indexColumn)
		{
			bool result = false;
			// getting a list by the ColumnType property of an IndexColumn object
			List<IndexColumnProperties> columnList = GetColumnsList(indexColumn.ColumnType);
			// Null when an include column is removed on a server without an include list; the
			// result stays false but Changed is still raised.
			if (columnList != null)
			{
				// finding an index column and removing it from the list
				IndexColumnProperties indexCol = FindColumn(columnList, indexColumn.ColumnName);
				if (indexCol != null)
					result = columnList.Remove(indexCol);
			}

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);

			return result;
		}

		/// <summary>
		/// This is implemented to get the list's item count.
		/// </summary>
		public int Count(EnumIndexColumnType columnType)
		{
			int result = 0;

			List<IndexColumnProperties> columnList = GetColumnsList(columnType);
			if (columnList != null)
				result = columnList.Count;

			return result;
		}

		/// <summary>
		/// This is implemented to clear the list of all columns of the each type.
		/// </summary>
		public void Clear()
		{
			// Each call raises Changed, so Clear() raises it three times in total.
			Clear(EnumIndexColumnType.KeyColumn);
			Clear(EnumIndexColumnType.IncludeColumn);

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);
		}
		/// <summary>
		/// This is implemented to clear the list of columns of a specified type.
		/// </summary>
		public void Clear(EnumIndexColumnType columnType)
		{
			List<IndexColumnProperties> columnList = GetColumnsList(columnType);
			if (columnList != null)
				columnList.Clear();

			// raise the Changed event
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This is implemented to get a list of columns by the EnumIndexColumnType.
		/// </summary>
		public List<IndexColumnProperties> GetColumnsList(EnumIndexColumnType columnType)
		{
			// Any type other than KeyColumn maps to the include list, which may be null.
			return (columnType == EnumIndexColumnType.KeyColumn) ? _keyColumnsList : _includeColumnsList;
		}

		/// <summary>
		/// This is implemented to get an existed index column of the IndexColumnProperties type by
		/// its column type and position in the list.
		/// </summary>
		public IndexColumnProperties GetColumn(int index, EnumIndexColumnType columnType)
		{
			IndexColumnProperties indexCol = null;

			// getting a list by the ColumnType property of an IndexColumn object
			List<IndexColumnProperties> columnList = GetColumnsList(columnType);
			// An index out of range, or a missing list, gives null rather than an exception.
			if (columnList != null && 0 <= index && index < columnList.Count)
				indexCol = columnList[index];

			return indexCol;
		}

		/// <summary>
		/// This is implemented to swap two columns in the specified concrete index list columns
		/// by their positions in the list (in the Include or Key columns only).
		/// </summary>
		public void SwapColumns(int colIndex1, int colIndex2, EnumIndexColumnType columnType)
		{
			// getting a list by the ColumnType property of an IndexColumn object
			List<IndexColumnProperties> columnList = GetColumnsList(columnType);
			if (columnList == null)	return;

			// Indexes out of range leave the list as it is, but Changed is still raised.
			if (colIndex1 >= 0 && colIndex1 < columnList.Count && colIndex2 >= 0 && colIndex2 < columnList.Count)
			{
				IndexColumnProperties tmpProp = columnList[colIndex1];

				columnList[colIndex1] = columnList[colIndex2];
				columnList[colIndex2] = tmpProp;
			}

			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This is implemented to form the index key columns script.
		/// </summary>
		public string GetKeyColumnsScript()
		{
			// An empty key list gives an empty string, not "()".
			if (_keyColumnsList.Count == 0) return string.Empty;

			string keyColumnsList = CreateIndexColumnsListString(_keyColumnsList);

			string keyScript = string.Empty;
			// More than four columns are wrapped onto separate lines; four or fewer stay on one
			// line, for example "([a] ASC, [b] DESC)".
			if (_keyColumnsList.Count > 4)
				keyScript = string.Format("(\n {0} \n)", keyColumnsList);
			else
				keyScript = string.Format("({0})", keyColumnsList);

			return keyScript;
		}

		/// <summary>
		/// This is implemented to form the index include columns script.
		/// </summary>
		public string GetIncludeColumnsScript()
		{
			if (_includeColumnsList == null) return string.Empty;

			if (_includeColumnsList.Count == 0) return string.Empty;

			string incldColumnsList = CreateIndexColumnsListString(_includeColumnsList);

			string incldScript = string.Empty;
			if (_includeColumnsList.Count > 4)
				incldScript = string.Format("INCLUDE (\n {0} \n)", incldColumnsList);
			else
				incldScript = string.Format("INCLUDE ({0})", incldColumnsList);

			return incldScript;
		}
		#endregion

		#region private static methods

		/// <summary>
		/// This is implemented to find an existed index column by its name in the specified list.
		/// </summary>
		public static IndexColumnProperties FindColumn(List<IndexColumnProperties> columnsList, string columnName)
		{
			IndexColumnProperties indexCol = columnsList.Find
				(
				delegate(IndexColumnProperties origColProp)
				{
					// Names are matched with ordinal, case-sensitive string equality.
					return origColProp.ColumnName == columnName;
				}
				);

			return indexCol;
		}

		/// <summary>
		/// This is implemented to create an index columns list string as concatenation of index column scripts.
		/// </summary>
		private static string CreateIndexColumnsListString(List<IndexColumnProperties> columnsList)
		{
			// Every script is followed by ", ", and the trailing separator is trimmed at the end.
			// TrimEnd would also remove spaces or commas that end the last column's own script.
			StringBuilder colList = new StringBuilder(40);

			// looping by all columns
			foreach (IndexColumnProperties indexColumn in columnsList)
				colList.Append(indexColumn.GetScript()).Append(", ");

			// get rid of latest extra symbols
			return colList.ToString().TrimEnd(' ', ',');
		}

		/// <summary>
		/// This the method is implemented to compare index columns lists (which are Keys or Includes columns of
		/// origin and new indexes). If they are the same this returns true, otherwise returns false.
		/// </summary>
		private static bool CompareColumnsLists(List<IndexColumnProperties> origColumnsList,
			List<IndexColumnProperties> currColumnsList)
		{
			bool columnListsAreEqual = true;
			int originColPos = -1;

			// checking the count of each columns list
			if (origColumnsList.Count != currColumnsList.Count)
				columnListsAreEqual = false;
			else
			{
				// looping by all columns
				for (int i = 0; i < currColumnsList.Count; ++i)
				{
					// creating a predicate to find an index column with the name defined by
					// the column name defined by 'this' index column property object.
					FindIndexColumn indexColumn = new FindIndexColumn(currColumnsList[i]);

					// finding an index column frtom the origin index by the set predicate
					originColPos = origColumnsList.FindIndex(indexColumn.IndexColumnPredicate);
					// if the found postion in the lists are different the columns are considered
					// as different
					if (originColPos != i)
					{
						// Equal only when both lists have the same count and each current column
						// is found at the same position in the original list; a reordering counts
						// as a change.
						columnListsAreEqual = false;
						break;// no sense to check others
					}
				}
			}

			return columnListsAreEqual;
		}

		/// <summary>
		/// This is implemented to create a new index columns list containing the new index column property
		/// object copies.
		/// </summary>
		private static List<IndexColumnProperties> CreateNewIndexColumnsList(List<IndexColumnProperties> srcColumnsList)
		{
			// A null source, such as a missing include list, gives back null, so the
			// null-means-unsupported rule carries over.
			if (srcColumnsList == null) return null;

			List<IndexColumnProperties> newIdxColList = new List<IndexColumnProperties>(srcColumnsList.Count);

			foreach (IndexColumnProperties indexColProt in srcColumnsList)
			{
				IndexColumnProperties newProp = new IndexColumnProperties(indexColProt);
				newIdxColList.Add(newProp);
			}

			return newIdxColList;
		}
		#endregion
	}
}
