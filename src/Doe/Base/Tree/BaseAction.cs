using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Quest.Toad.SqlServer.Doe.Base.Tree;

/////////////////////////////////////////////////////////////////////////////////////////////
// Class: BaseAction
//
// Purpose:
//		Provide mechanism to handle actions taken in DOE.
//
/////////////////////////////////////////////////////////////////////////////////////////////
namespace Quest.Toad.SqlServer.Doe.Base.Tree
{ // begin namespace Quest.Toad.SqlServer.Doe.Base.Tree
/// <summary>
/// BaseAction class is used as base class for all actions on diagnostics object explorer tabs
/// </summary>
public class BaseAction : BaseTreeItem<ActionID,object>
{
    [Flags]
    enum ActionStates
    {
        None = 0,
        /// <summary>
        /// The BitVector32 indexer takes the int as a bit mask, so each flag must be a single bit.
        /// </summary>
        Maked = 1,
    }
    public enum PropertyID
    {
        Tag,
    }
    BitVector32 _vb32States = new BitVector32();
    /// <summary>
    /// Create an instance of BaseAction
    /// </summary>
    /// <param name="baseTreeItemParent">parent action</param>
    /// <param name="idicnTPropertyTypeProperties">action properties</param>
    public BaseAction(BaseAction baseTreeItemParent, IDictionary<int, object> idicnTPropertyTypeProperties)
        : base(baseTreeItemParent,idicnTPropertyTypeProperties,ActionID.NewInstance ()) 
    {
    }
    /// <summary>
    /// Perform an action.
    /// </summary>
    /// <param name="iconnectionGetData">database connection</param>
    /// <returns>true if action performed</returns>
    public bool Make(Quest.Toad.Db.IConnection iconnectionGetData)
    {
        bool        bResult = false;
        // An action runs at most once. Any later call returns false without running, even if the
        // first call succeeded.
        if (!_vb32States[(int)ActionStates.Maked])
        {
            bResult = OnMake(iconnectionGetData);
            if (bResult)           
            {
                foreach (BaseAction baseAction in ChildrenItems)
                {
                    // &= does not short-circuit, so every child still runs after one fails.
                    // Children run only when this action's own OnMake succeeded.
                    bResult &= baseAction.Make(iconnectionGetData);
                }
            }
            // Set even on failure, so a failed action is never retried.
            _vb32States[(int)ActionStates.Maked] = true;
        }
        return bResult;
    }
    public void AddChild(BaseAction baseAction)
    {
        // Does not set the child's ParentItem. An action constructed with this parent is already
        // listed, and adding it again makes its second Make return false.
        ChildrenItems.Add(baseAction);
    }
    /// <summary>
    /// Override to perform action internals
    /// </summary>
    /// <param name="iconnectionGetData"></param>
    /// <returns></returns>
    protected virtual bool OnMake(Quest.Toad.Db.IConnection iconnectionGetData)
    {
        return true;
    }
    
} // BaseAction
} // end namespace Quest.Toad.SqlServer.Doe.Base.Tree
