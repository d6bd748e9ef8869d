// Stand-in for the host IDE's filter dialog of a filtered list.
using System;
using System.Windows.Forms;
using Quest.Toad.Trl;

namespace Quest.Toad.Filter
{
	/// <summary>Edits the filter of a list Trl in a property grid.</summary>
	public static class FilterEditor
	{
		/// <summary>Shows the Trl's filter, as the filter context holds it (a new one of its filter type when it has none); on OK the edited filter becomes the Trl's there and the Trl is read again.</summary>
		public static DialogResult ShowDialog(ITrl trl)
		{
			ITrlFilter filtered = trl as ITrlFilter;
			if (filtered == null || filtered.FilterInfoType == null) return DialogResult.None;

			FilterInfo current = Quest.Toad.Util.Global.Settings.FilterContext[trl];
			FilterInfo info = current != null && filtered.FilterInfoType.IsInstanceOfType(current)
				? (FilterInfo)current.Clone()
				: (FilterInfo)Activator.CreateInstance(filtered.FilterInfoType);

			using (Form form = new Form())
			{
				form.Text = Quest.Toad.Util.Global.GetString(typeof(FilterEditor), "Filter");
				form.StartPosition = FormStartPosition.CenterParent;
				form.Width = 450;
				form.Height = 500;
				form.MinimizeBox = false;
				form.ShowInTaskbar = false;
				PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = info };
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
				Button cancel = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(FilterEditor), "Cancel"), DialogResult = DialogResult.Cancel };
				Button ok = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(FilterEditor), "OK"), DialogResult = DialogResult.OK };
				buttons.Controls.Add(cancel);
				buttons.Controls.Add(ok);
				form.Controls.Add(grid);
				form.Controls.Add(buttons);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				DialogResult result = form.ShowDialog();
				if (result == DialogResult.OK)
				{
					Quest.Toad.Util.Global.Settings.FilterContext[trl] = info;
					// The list is read again, now with its filter.
					BaseTrl list = trl as BaseTrl;
					if (list != null) list.InvalidateCache();
				}
				return result;
			}
		}
	}
}
