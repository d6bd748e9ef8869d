// Stand-in for DevExpress.XtraEditors.Popup: the drop-down list of a combo box editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Popup
{
	/// <summary>The drop-down list of a combo box editor: a list box in a drop-down.</summary>
	public class PopupListBoxForm
	{
		readonly ToolStripDropDown dropDown;
		readonly ListBox listBox;
		bool accepted;
		public PopupListBoxForm(ComboBoxEdit owner)
		{
			OwnerEdit = owner;
			listBox = new ListBox { IntegralHeight = false, BorderStyle = BorderStyle.None };
			listBox.MouseClick += (s, e) => { if (listBox.IndexFromPoint(e.Location) >= 0) Accept(); };
			listBox.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter) { Accept(); e.Handled = true; }
				else if (e.KeyCode == Keys.Escape) { dropDown.Close(ToolStripDropDownCloseReason.Keyboard); e.Handled = true; }
			};
			listBox.DrawItem += OnDrawItem;
			// The list stands at its host's top: Mono lays the host out taller first and centres the list in it, below the drop-down's edge.
			var host = new ToolStripControlHost(listBox) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, ControlAlign = ContentAlignment.TopLeft };
			dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = false };
			dropDown.Items.Add(host);
			dropDown.Closed += (s, e) => owner.OnPopupClosed(accepted);
		}
		public ComboBoxEdit OwnerEdit { get; }
		public ListBox ListBox { get { return listBox; } }
		/// <summary>The value picked in the list (the item's value).</summary>
		public object ResultValue
		{
			get
			{
				int i = listBox.SelectedIndex;
				if (i < 0 || i >= OwnerEdit.Properties.Items.Count) return OwnerEdit.EditValue;
				return OwnerEdit.Properties.GetValueOfItem(OwnerEdit.Properties.Items[i]);
			}
		}
		public bool Visible { get { return dropDown.Visible; } }
		internal void Show()
		{
			var p = OwnerEdit.Properties;
			accepted = false;
			listBox.BeginUpdate();
			listBox.Items.Clear();
			foreach (object item in p.Items) listBox.Items.Add(new Entry(item, p.GetItemText(item)));
			listBox.EndUpdate();
			listBox.DrawMode = p.HasDrawItem ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
			listBox.SelectedIndex = OwnerEdit.SelectedIndex < listBox.Items.Count ? OwnerEdit.SelectedIndex : -1;
			int rows = Math.Max(1, Math.Min(p.DropDownRows, Math.Max(1, listBox.Items.Count)));
			int h = rows * listBox.ItemHeight + 4;
			listBox.Size = new Size(Math.Max(OwnerEdit.Width, 60), h);
			((ToolStripControlHost)dropDown.Items[0]).Size = listBox.Size;
			dropDown.Size = listBox.Size;
			dropDown.Show(OwnerEdit, new Point(0, OwnerEdit.Height));
			listBox.Focus();
		}
		internal void Close(bool accept) { accepted = accept; if (dropDown.Visible) dropDown.Close(); }
		void Accept() { accepted = true; dropDown.Close(ToolStripDropDownCloseReason.ItemClicked); }
		void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0) return;
			var entry = (Entry)listBox.Items[e.Index];
			using (var cache = new Utils.Drawing.GraphicsCache(e.Graphics))
			{
				var args = new ListBoxDrawItemEventArgs(cache, OwnerEdit.Properties.Appearance, e.Bounds, entry.Item, e.Index, e.State);
				OwnerEdit.Properties.RaiseDrawItem(OwnerEdit, args);
				if (!args.Handled)
				{
					e.DrawBackground();
					TextRenderer.DrawText(e.Graphics, entry.Text, e.Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				}
			}
		}
		sealed class Entry
		{
			public Entry(object item, string text) { Item = item; Text = text; }
			public object Item { get; }
			public string Text { get; }
			public override string ToString() { return Text; }
		}
	}
}
