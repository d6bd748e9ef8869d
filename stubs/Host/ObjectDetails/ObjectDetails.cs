// Stand-in for the host IDE's object details window: a tool window that shows an object's views (data, properties...) as tabs.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Filter;
using Quest.Toad.Trl;

namespace Quest.Toad.ObjectDetails
{
	/// <summary>The views of one object, as named tabs.</summary>
	public class ObjectControl : UserControl
	{
		private readonly TabControl _tabs = new TabControl();

		public ObjectControl()
		{
			_tabs.Dock = DockStyle.Fill;
			Controls.Add(_tabs);
		}

		/// <summary>Adds a view as a tab named name.</summary>
		public void AddDocument(string name, Control view)
		{
			TabPage page = new TabPage(name);
			page.Name = name;
			view.Dock = DockStyle.Fill;
			page.Controls.Add(view);
			_tabs.TabPages.Add(page);
		}

		/// <summary>Brings the tab of that name forward.</summary>
		public void SetActiveDocument(string name)
		{
			foreach (TabPage page in _tabs.TabPages)
			{
				if (string.Equals(page.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					_tabs.SelectedTab = page;
					return;
				}
			}
		}
	}

	/// <summary>The object details tool window: shows the controls added to it, each under an object's name.</summary>
	public class ObjectDetailsControl : UserControl
	{
		private readonly TabControl _tabs = new TabControl();

		public ObjectDetailsControl()
		{
			_tabs.Dock = DockStyle.Fill;
			Controls.Add(_tabs);
		}

		/// <summary>Shows the control in a tab named after the object (replacing that object's previous control).</summary>
		public void AddControl(Control control, string name)
		{
			if (control == null) return;
			TabPage page = null;
			foreach (TabPage existing in _tabs.TabPages)
			{
				if (existing.Text == name) page = existing;
			}
			if (page == null)
			{
				page = new TabPage(name);
				_tabs.TabPages.Add(page);
			}
			page.Controls.Clear();
			control.Dock = DockStyle.Fill;
			page.Controls.Add(control);
			_tabs.SelectedTab = page;
		}
	}

	/// <summary>The dialog that edits the filter of a table's data view.</summary>
	public class DataFilterForm : Form
	{
		private FilterInfo _filter;

		public DataFilterForm()
		{
			Text = "Filter";
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>The data Trl the filter is for.</summary>
		public ITrl Trl { get; set; }

		public void SetFilterInfo(FilterInfo filter)
		{
			_filter = filter;
		}

		public FilterInfo GetFilterInfo()
		{
			return _filter;
		}
	}
}
