using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/////////////////////////////////////////////////////////////////////////////////////////////
// Class: BaseTreeItem
//
// Purpose:
//		Provide reusable base for tree items.
//
// Notes:
//   Base tree item, usefull to define tree item for any toad fetures, based on lazy
//   evaluation. Also provide common useful enumerator, property finder as whell as
//   property internal and external enumerator.	
/////////////////////////////////////////////////////////////////////////////////////////////
namespace Quest.Toad.SqlServer.Doe.Base.Tree
{
// BaseTreeItem class definition section
//------------------------------------------------------------------------------
public class BaseTreeItem<TItemType, TPopertyType> : IPropertiesEnumerable, IEnumerable<BaseTreeItem<TItemType, TPopertyType>>
//------------------------------------------------------------------------------
{

    // BaseTreeItem class members
	//protected members
    protected BaseTreeItem<TItemType, TPopertyType> _baseTreeItemParentItem = null;
    protected IList<BaseTreeItem<TItemType, TPopertyType>> _ilstBaseTreeItemChildrenItems = null;
    protected IDictionary<int, TPopertyType> _idicnTPropetyTypeItemProperties = null;
    protected TItemType                      _titemTypeItemValue = default(TItemType);
    
	// BaseTreeItem class methods
    protected BaseTreeItem() { }
    //-----------------------------------------------------------------------
    public BaseTreeItem(BaseTreeItem<TItemType, TPopertyType> baseTreeItemParent, 
        IDictionary<int, TPopertyType> idicnTPropertyTypeProperties) 
        : this(baseTreeItemParent,idicnTPropertyTypeProperties,default(TItemType))
    //-----------------------------------------------------------------------
    {
                  
    }
    public BaseTreeItem(BaseTreeItem<TItemType, TPopertyType> baseTreeItemParent, 
                        IDictionary<int, TPopertyType> idicnTPropertyTypeProperties,
                        TItemType titemTypeValue) 
    //-----------------------------------------------------------------------
    {
        Initialize(baseTreeItemParent, idicnTPropertyTypeProperties, titemTypeValue);         
    }
    /// <summary>
    /// Init memebers
    /// </summary>
    /// <param name="baseTreeItemParent">parent item reference</param>
    /// <param name="titemTypeValue">item value</param>
    /// <param name="idicnTPropertyTypeProperties">properties collection for item</param>
    protected void Initialize(BaseTreeItem<TItemType, TPopertyType> baseTreeItemParent,
        IDictionary<int, TPopertyType> idicnTPropertyTypeProperties,TItemType titemTypeValue)
    {
        // Constructing with a parent sets the back link and appends this item to the parent's
        // children. Adding it to ChildrenItems again would make it appear twice in enumeration.
        ParentItem = baseTreeItemParent;
        ItemProperties = idicnTPropertyTypeProperties;
        if (!object.Equals(ParentItem, null))
        {
            ParentItem.ChildrenItems.Add(this);
        }
        _titemTypeItemValue = titemTypeValue;
    }

   
	// BaseTreeItem public members
    /// <summary>
    /// Return parent tree node
    /// </summary>
    public BaseTreeItem<TItemType, TPopertyType> ParentItem
    {
        get { return _baseTreeItemParentItem; }
        protected set { _baseTreeItemParentItem = value; }
    }
    //-----------------------------------------------------------------------
    /// <summary>
    /// Return a list of child tree item
    /// </summary>
    public IList<BaseTreeItem<TItemType, TPopertyType>> ChildrenItems
    {
        get 
        {
            // The list is created on first access with room for four items. Enumeration reads this
            // property, so walking the tree allocates an empty list on every leaf.
            if (_ilstBaseTreeItemChildrenItems == null)
            {
                _ilstBaseTreeItemChildrenItems = new List<BaseTreeItem<TItemType, TPopertyType>>(4);
            }
            return _ilstBaseTreeItemChildrenItems;
        }
        protected set { _ilstBaseTreeItemChildrenItems = value; }
    }
    public BaseTreeItem<TItemType, TPopertyType> RootItem
    {
        get
        {
            BaseTreeItem<TItemType, TPopertyType> baseTreeItem = this;
            // Climbs until an item has no parent; an item that was never linked is its own root.
            while (baseTreeItem.ParentItem != null)
            {
                baseTreeItem = baseTreeItem.ParentItem;
            }
            return baseTreeItem;
        }
    }
    /// <summary>
    /// Provide a list of properties for particular tree item (current (this) tree item)
    /// </summary>
    public IDictionary<int, TPopertyType> ItemProperties
    {
        get { return _idicnTPropetyTypeItemProperties; }
        protected set { _idicnTPropetyTypeItemProperties = value; }
    }
    //-----------------------------------------------------------------------
    /// <summary>
    /// Provide tree item value
    /// </summary>
    public TItemType ItemValue
    {
        get { return _titemTypeItemValue; }
        set { _titemTypeItemValue = value; }
    }
    /// <summary>
    /// Find tree item(s) by tree item value
    /// </summary>
    /// <param name="baseTreeItemBranch">branch to find</param>
    /// <param name="titemTypeValue">value to search</param>
    /// <returns>return sequence of tree item with particular value found in branch</returns>
    public static IEnumerable<BaseTreeItem<TItemType, TPopertyType>> WhereEqual(BaseTreeItem<TItemType, 
        TPopertyType> baseTreeItemBranch, TItemType titemTypeValue)
    {
        // Searches the whole branch in pre-order, including the branch item itself. The query is
        // lazy and only runs when enumerated.
        return 
                from baseTreeItemParam in baseTreeItemBranch
                where object.Equals(baseTreeItemParam.ItemValue, titemTypeValue)
              select baseTreeItemParam;
    }
    /////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Find tree item by property value
    /// </summary>
    /// <param name="baseTreeItemBranch">branch to find</param>
    /// <param name="nPropertyID">property name</param>
    /// <param name="tpropertyTypeValue">property value</param>
    /// <param name="baseTreeItemFound">out - found tree item</param>
    /// <returns>true if item with this property and value is found</returns>
    public static bool TryFirstWPropertyEqual(BaseTreeItem<TItemType, TPopertyType> baseTreeItemBranch,
                                        int nPropertyID, 
                                        TPopertyType tpropertyTypeValue,
                                        out BaseTreeItem<TItemType, TPopertyType> baseTreeItemFound)
    {
        var bFound = TryFirstWProperty(baseTreeItemBranch,
                                        nPropertyID,
                                        tpropertyTypeParam => tpropertyTypeParam.Equals(tpropertyTypeValue),
                                        out baseTreeItemFound);
        return bFound;
    }
    /// <summary>
    /// Try to found first item with property by property name
    /// </summary>
    /// <param name="baseTreeItemBranch">branch to search</param>
    /// <param name="nPropertyID">property name</param>
    /// <param name="baseTreeItemFound">out - found tree item</param>
    /// <returns>return true if found</returns>
    public static bool TryFirstWProperty(BaseTreeItem<TItemType, TPopertyType> baseTreeItemBranch,
                                        int nPropertyID,
                                        out BaseTreeItem<TItemType, TPopertyType> baseTreeItemFound)
    {

        // The predicate accepts any value, so this matches the first item that has the property at
        // all.
        var bFound = TryFirstWProperty(baseTreeItemBranch,
                                        nPropertyID,
                                        tpropertyTypeParam => true,
                                        out baseTreeItemFound);
        return bFound;
    }
    /// <summary>
    /// Try to found first tree item by predicate for property and property name
    /// </summary>
    /// <param name="baseTreeItemBranch">search branch</param>
    /// <param name="nPropertyID">property name to search</param>
    /// <param name="FuncPropertyPredicate">predicate for property</param>
    /// <param name="baseTreeItemFound">out - item found</param>
    /// <returns>return true if found</returns>
    public static bool TryFirstWProperty(BaseTreeItem<TItemType, TPopertyType> baseTreeItemBranch,
                                        int nPropertyID,
                                        Func<TPopertyType, bool> FuncPropertyPredicate,
                                        out BaseTreeItem<TItemType, TPopertyType> baseTreeItemFound)
    {
        bool                                            bFound = false;
        baseTreeItemFound                       = null;
        bFound = false;
        TPopertyType                            tPopertyTypeValue = default(TPopertyType);
        // The query must stay lazy. TryGetValue writes tPopertyTypeValue as each item passes the
        // filter, and the loop below reads it right after that item is yielded. Materializing the
        // query first would leave only the last item's value for every check.
        var filteredRecords = from baseTreeItemParam in baseTreeItemBranch
                              where
                              baseTreeItemParam.ItemProperties != null &&
                              baseTreeItemParam.ItemProperties.TryGetValue(nPropertyID,
                                                                            out tPopertyTypeValue)
                              select baseTreeItemParam;

        foreach (var baseTreeItemChildren in filteredRecords)
        {
            // Returns the first item in pre-order whose property value passes the predicate. Items
            // without a dictionary or without this ID are skipped. If none pass, the result is
            // false and baseTreeItemFound stays null.
            bFound = FuncPropertyPredicate(tPopertyTypeValue);
            if (bFound)
            {
                baseTreeItemFound = baseTreeItemChildren;
                break;
            }
        }
        return bFound;
     }

    /// <summary>
    /// Return item properties iterator
    /// </summary>
    /// <returns>return iterator</returns>
    public IEnumerator GetPropertiesEnumerator()
    {
        // Returns null rather than an empty enumerator when the item has no property dictionary.
        IEnumerator iEnumerator = null;
        if(ItemProperties != null)
        {
            iEnumerator = ItemProperties.Values.GetEnumerator();
        }
        return (iEnumerator);
    }

    #region IEnumerable<BaseTreeItem<TItemType,TPopertyType>> Members
    
    public IEnumerator<BaseTreeItem<TItemType, TPopertyType>> GetEnumerator()
    {
        // Depth-first pre-order: the item itself, then each child's whole subtree in list order.
        // For example, root A with children B (which holds C) and D yields A, B, C, D. The
        // recursion nests one enumerator per tree level.
        yield return this;
        foreach (BaseTreeItem<TItemType, TPopertyType> baseTreeItem in ChildrenItems)
        {
            foreach (BaseTreeItem<TItemType, TPopertyType> baseTreeItemChild in baseTreeItem)
            {
                yield return baseTreeItemChild;
            }
        }
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion IEnumerable Members
} // BaseTreeItem

} // namespace Quest.Toad.SqlServer.Doe.Base.Tree
