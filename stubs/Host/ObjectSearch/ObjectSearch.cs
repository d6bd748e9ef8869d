// Stand-in for the host's object search: the criteria and the items found.
using System.Collections.Generic;
using Quest.Toad.Trl;

namespace Quest.Toad.ObjectSearch
{
	public enum ComparisonType { Contains, Equals, StartsWith }

	/// <summary>What to look for: a text compared a given way, in some schemas, over some object and column types.</summary>
	public class SearchCriteria
	{
		public string Text { get; set; }
		public bool CaseSensitive { get; set; }
		public ComparisonType SearchType { get; set; }
		/// <summary>The type Trls whose columns are searched.</summary>
		public List<ITrl> SearchColumns { get; } = new List<ITrl>();
		public List<string> SearchSchemas { get; } = new List<string>();
	}

	/// <summary>An object found, and the column that matched when the search was on columns.</summary>
	public class ObjectSearchResultItem
	{
		public ObjectSearchResultItem(ITrl trl) { Trl = trl; }
		public ObjectSearchResultItem(ITrl trl, ITrl column) : this(trl) { Column = column; }
		public ITrl Trl { get; private set; }
		public ITrl Column { get; private set; }
	}
}
