/*
 * Adapts a BaseTreeItem to the DevExpress virtual tree list. When the tree asks a node for its
 * children, each child item is wrapped in a new adapter of the same type. Cell reads and writes
 * index the item's ItemProperties by the column's AbsoluteIndex. Property enumeration is handed on
 * to the wrapped item.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;

namespace Quest.Toad.SqlServer.Doe.Base.Tree
{
    public class BaseVirtualTreeListData<TItemType, TPropertyType> : IVirtualTreeListData, IPropertiesEnumerable
    {
        protected BaseTreeItem<TItemType, TPropertyType> _tbaseTreeItem = null;

        public BaseVirtualTreeListData(BaseTreeItem<TItemType, TPropertyType> baseTreeItem)
        {
            _tbaseTreeItem = baseTreeItem;
        }

        public BaseTreeItem<TItemType, TPropertyType> TreeItem
        {
            get { return _tbaseTreeItem; }            
        }

        #region IVirtualTreeListData Members

        void IVirtualTreeListData.VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            // The list and its wrappers are built fresh on each request, so nothing is cached
            // between expansions; the capacity is set to the child count because exactly one
            // wrapper is added per child.
            System.Collections.IList childrenItems = new System.Collections.ArrayList(_tbaseTreeItem.ChildrenItems.Count);

            BaseVirtualTreeListData<TItemType, TPropertyType> baseVirtualTreeListData = null;

            foreach (BaseTreeItem<TItemType, TPropertyType> baseTreeItem in _tbaseTreeItem.ChildrenItems)
            {
                baseVirtualTreeListData = new BaseVirtualTreeListData<TItemType, TPropertyType>(baseTreeItem);
                childrenItems.Add(baseVirtualTreeListData);
            }
            info.Children = childrenItems;
        }

        void IVirtualTreeListData.VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // The column's AbsoluteIndex is used directly as the property index, so the column
            // order must match the order of ItemProperties.
            info.CellData = TreeItem.ItemProperties[info.Column.AbsoluteIndex];
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            // The cast throws if the editor supplies a value that is not a TPropertyType, and then
            // nothing is stored.
            TreeItem.ItemProperties[info.Column.AbsoluteIndex] = (TPropertyType) info.NewCellData;
        }

        #endregion

        #region IPropertiesEnumerable Members

        public System.Collections.IEnumerator GetPropertiesEnumerator()
        {
            System.Collections.IEnumerator enumerator = null;
            // Gives null rather than an empty enumerator when no item is wrapped, so callers must
            // check for null before iterating.
            if (TreeItem != null)
            {
                enumerator = TreeItem.GetPropertiesEnumerator();
            }
            return enumerator;
        }

        #endregion
    }
}
