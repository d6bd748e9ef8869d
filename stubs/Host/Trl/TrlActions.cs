// Stand-in for the host IDE's rendering of the actions that apply to Trls into menus.
using System.Collections.Generic;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;

namespace Quest.Toad.Trl
{
	/// <summary>Puts the actions that apply to Trls on a popup menu.</summary>
	public static class TrlActions
	{
		/// <summary>Adds to the menu one item per registered action that applies to every one of the Trls;
		/// clicking an item runs the action on those Trls in the given context. With clear, the menu's items are removed first.</summary>
		public static void RenderTrls(object context, PopupMenu popupMenu, ITrl[] trls, bool clear)
		{
			if (popupMenu == null) return;
			if (clear) popupMenu.ItemLinks.Clear();
			if (trls == null || trls.Length == 0) return;

			List<ActionEntry> actions = new List<ActionEntry>(ActionManager.GetActionsForTrl(trls[0]));
			for (int i = 1; i < trls.Length; i++)
			{
				ActionEntry[] applying = ActionManager.GetActionsForTrl(trls[i]);
				actions.RemoveAll(a => System.Array.IndexOf(applying, a) < 0);
			}

			ITrl[] data = (ITrl[])trls.Clone();
			foreach (ActionEntry action in actions)
			{
				BarButtonItem item = new BarButtonItem(popupMenu.Manager, action.Caption ?? action.Name, action.ImageIndex);
				if (action.Glyph != null) item.Glyph = action.Glyph;
				UIActionEntry entry = new UIActionEntry(action, context, delegate { return data; }, null);
				entry.Bind(item);
				popupMenu.ItemLinks.Add(item);
			}
		}
	}
}
