/*
 * Wraps a TRL item as a drop-down entry that carries the item's options for a named action, plus a
 * free-form tag for callers. The entry's value is set to its description once the options are
 * resolved.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Action
{
  /// <summary>
  /// Context dropdown list item class.
  /// </summary>
  public class ActionListItem : Quest.Toad.Doe.DropListItem
  {
    protected object tag;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="trl">ITrl item object.</param>
    /// <param name="actionName">Action internal name (without trl/actions prefix).</param>
    public ActionListItem(Quest.Toad.Trl.ITrl trl, string actionName)
      :
      base(trl)
    {

      // Options stay null when the item does not implement the action-option interface.
      options = null;
      Quest.Toad.Trl.ITrlActionOption actionTrl = trl as Quest.Toad.Trl.ITrlActionOption;
      if (actionTrl != null)
      {
        options = actionTrl.ActionOptions(actionName);
      }
      this.Value = this.Description;
    }

    /// <summary>
    /// Useful for anything.
    /// </summary>
    public object Tag
    {
      get
      {
        return tag;
      }
      set
      {
        tag = value;
      }
    }
  } // end of class ActionListItem
}
