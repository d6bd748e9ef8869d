// Stand-in for the host IDE's view extensibility: what a view tells the action system (its selected Trls, its menus) so actions can be offered on it.
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.ActionManagement
{
	/// <summary>A view the host's actions can run on: its selected Trls and where its actions are defined.</summary>
	public interface ISimpleExtensible
	{
		ITrl[] GetDataTrls();
		string ModuleName { get; }
		int GetSelCount();
		Control MainControl { get; }
		string InvocationPoint { get; }
	}

	/// <summary>A view with its own toolbar and context menu the host adds its actions to.</summary>
	public interface IExtendedSimpleExtensible : ISimpleExtensible
	{
		Bar Toolbar { get; }
		PopupMenu PopupMenu { get; }
		BarManager BarManager { get; }
		ShowTrl GetTrl { get; }
	}

	/// <summary>
	/// Attaches the host's actions to an extensible view: its context menu shows the actions defined for its invocation point,
	/// items of its bar manager bound to the view, which run on its selected Trls (the Trl it shows when it selects none);
	/// their idle rules run each time the menu opens.
	/// </summary>
	public class SimpleExtensible
	{
		private readonly ContainerControl _control;
		private readonly IConnection _connection;

		public SimpleExtensible(ContainerControl control, IConnection connection)
		{
			_control = control;
			_connection = connection;
			IExtendedSimpleExtensible extended = control as IExtendedSimpleExtensible;
			ISimpleExtensible extensible = control as ISimpleExtensible;
			Control target = extensible == null ? null : extensible.MainControl;
			if (extended != null && extended.PopupMenu != null && target != null)
			{
				PopupMenu menu = extended.PopupMenu;
				Func<ITrl[]> selected = delegate
				{
					ITrl[] trls = extensible.GetDataTrls();
					return trls != null && trls.Length > 0 ? trls : new ITrl[] { extended.GetTrl };
				};
				foreach (ActionEntry action in ActionManager.Actions)
				{
					if (!string.Equals(action.InvocationPointName, extensible.InvocationPoint, StringComparison.OrdinalIgnoreCase)) continue;
					BarButtonItem item = new BarButtonItem(extended.BarManager, action.Caption, action.ImageIndex);
					new UIActionEntry(action, control, selected, delegate { return _connection; }).Bind(item);
					menu.AddItem(item);
				}
				menu.BeforePopup += delegate
				{
					foreach (BarItemLink link in menu.ItemLinks)
					{
						UIActionEntry entry = UIActionEntry.GetUIActionEntry(link.Item);
						if (entry != null) entry.RunIdle(link.Item);
					}
				};
				target.MouseUp += delegate(object sender, MouseEventArgs e)
				{
					if (e.Button == MouseButtons.Right) menu.ShowPopup(System.Windows.Forms.Control.MousePosition);
				};
			}
		}

		public ContainerControl Control
		{
			get { return _control; }
		}

		public IConnection Connection
		{
			get { return _connection; }
		}
	}
}
