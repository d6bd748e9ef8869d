using System;

namespace Quest.Toad.SqlServer.Doe.FullTextCatalog
{
	/// <summary>
	/// дополнительный класс для построения дерева унаследованных индексов в DOECreateFullTextCatalog
	/// </summary>
	public sealed class FullTextCatalogUniqueIndex
	{
		private string _objectOwner;
		private string _objectName;
		private string _nameIndex;

		/// <summary>
		/// The constructor takes the name first and then the owner, the reverse of the field order.
		/// </summary>
		public FullTextCatalogUniqueIndex(string objectName, string objectOwner, string nameIndex)
		{
			_objectName = objectName;
			_nameIndex = nameIndex;
			_objectOwner = objectOwner;
		}
		/// <summary>
		/// параметр Owner объекта в таблице sys.fulltext_indexes
		/// </summary>
		public string ObjectOwner
		{
			get { return _objectOwner; }
			set { _objectOwner = value; }
		}
		/// <summary>
		/// параметр Name объекта в таблице sys.fulltext_indexes
		/// </summary>
		public string ObjectName
		{
			get { return _objectName; }
			set { _objectName = value; }
		}
		/// <summary>
		/// свойство Index
		/// </summary>
		public string Index
		{
			get { return _nameIndex; }
			set { _nameIndex = value; }
		}
	}
}
