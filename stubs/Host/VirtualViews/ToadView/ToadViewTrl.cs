// Stand-in for the host's user-defined views: a view kept by the IDE and used in queries by its quoted name.
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.VirtualViews.ToadView
{
	public class ToadViewTrl : BaseTrl
	{
		public ToadViewTrl(string location, IConnection connection, string quotedName) : base(location, connection)
		{
			QuotedName = quotedName;
		}

		/// <summary>The view's name as a query refers to it, quoted for the platform.</summary>
		public string QuotedName { get; private set; }
	}
}
