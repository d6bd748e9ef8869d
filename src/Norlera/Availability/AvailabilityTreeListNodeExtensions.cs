/*
 * Extension helpers on DevExpress tree nodes that the availability browser uses. They test whether
 * a node can be seen and expanded, whether it has left its tree, and fetch the data bound to a
 * node.
 */
using DevExpress.XtraTreeList.Nodes;

namespace Quest.Toad.SqlServer.Norlera.Availability
{
	internal static class AvailabilityTreeListNodeExtensions
	{
		/// <summary>
		/// Returns true only when this node and every ancestor up to the root are both visible and
		/// expanded. The recursion stops at the first node that fails.
		/// </summary>
		internal static bool IsVisibleExpanded( this TreeListNode treeListNode )
		{
			bool visibleExpanded = treeListNode.Visible && treeListNode.Expanded;

			if ( visibleExpanded )
			{
				TreeListNode parentNode = treeListNode.ParentNode;

				if ( parentNode != null )
				{
					visibleExpanded &= IsVisibleExpanded( parentNode );
				}
			}

			return ( visibleExpanded );
		}

		internal static bool IsNodeRemoved( this TreeListNode treeListNode )
		{
			// A node that has been removed from its tree no longer has an owning TreeList.
			return ( treeListNode.TreeList == null );
		}

		internal static AvailabilityBrowser.TreeNodeBoundData BoundData( this TreeListNode treeListNode, AvailabilityBrowser availabilityBrowserOwner )
		{
			// A null node stands for the root, so the owner's RootData is returned. Otherwise the
			// bound data object is read from column 0 of the node.
			AvailabilityBrowser.TreeNodeBoundData boundData = treeListNode == null
				? availabilityBrowserOwner.RootData
				: ( AvailabilityBrowser.TreeNodeBoundData )treeListNode[ 0 ];

			return ( boundData );
		}
	}
}
