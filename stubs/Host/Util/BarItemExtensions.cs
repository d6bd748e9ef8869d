// Stand-in for the host's helpers that read the action context of a menu or toolbar item.
using System.Linq;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.Util
{
	/// <summary>The connection and Trl of the view an action item is bound to.</summary>
	public static class BarItemExtensions
	{
		/// <summary>The connection of the item's action context, or null when the item has no action.</summary>
		public static IConnection GetConnection(this BarItem item)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
			return entry == null || entry.UIInvocationPoint == null ? null : entry.UIInvocationPoint.GetConnection().Connection;
		}

		/// <summary>The first Trl the item's action works on, or null.</summary>
		public static ITrl GetDataTrl(this BarItem item)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
			return entry == null || entry.UIInvocationPoint == null ? null : entry.UIInvocationPoint.GetDataTrls().FirstOrDefault();
		}
	}
}
