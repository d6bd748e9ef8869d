// Stand-in for the host IDE's dialog that picks the SQL editor a script goes to.
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;

namespace Quest.Toad.Editor
{
	/// <summary>Lists the open editors of a connection, plus a new editor, and gives the one the user picks.</summary>
	public class SelectEditorForm : Form
	{
		private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		private readonly List<EditorForm> _editors;

		private SelectEditorForm(List<EditorForm> editors)
		{
			_editors = editors;
			Text = Quest.Toad.Util.Global.GetString(typeof(SelectEditorForm), "Select Editor");
			StartPosition = FormStartPosition.CenterParent;
			Width = 400;
			Height = 300;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			_list.Items.Add(Quest.Toad.Util.Global.GetString(typeof(SelectEditorForm), "<New editor>"));
			foreach (EditorForm editor in editors) _list.Items.Add(editor.Text);
			_list.SelectedIndex = 0;
			_list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button cancel = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(SelectEditorForm), "Cancel"), DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(SelectEditorForm), "OK"), DialogResult = DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(_list);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The editor to use for the connection: with no open editor of it, a new editor; otherwise the one the user picks
		/// (or a new one). Editors holding a database script are offered only with includeDatabaseScripts. Null when cancelled.
		/// </summary>
		public static EditorForm SelectEditor(IConnection connection, bool includeDatabaseScripts)
		{
			List<EditorForm> editors = new List<EditorForm>();
			Form main = Quest.Toad.Util.Global.MainForm;
			if (main != null)
			{
				foreach (Form child in main.MdiChildren)
				{
					EditorForm editor = child as EditorForm;
					if (editor != null && !editor.IsDisposed && editor.Connection == connection && (includeDatabaseScripts || !editor.DatabaseScript)) editors.Add(editor);
				}
			}
			EditorForm chosen = null;
			if (editors.Count > 0)
			{
				using (SelectEditorForm form = new SelectEditorForm(editors))
				{
					if (form.ShowDialog(main) != DialogResult.OK) return null;
					int index = form._list.SelectedIndex;
					if (index > 0) chosen = editors[index - 1];
				}
			}
			if (chosen == null)
			{
				chosen = EditorForm.NewEditorForm();
				chosen.Connection = connection;
			}
			return chosen;
		}
	}
}
