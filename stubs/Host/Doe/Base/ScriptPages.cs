// Stand-in for the host IDE's object-editor SQL page and group-execution page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace Quest.Toad.Doe.Base
{
	/// <summary>The editor's SQL page: shows the script the editor would run.</summary>
	public class ScriptPageControl : DoePageControl
	{
		private readonly SyntaxEditor _editor = new SyntaxEditor();

		public ScriptPageControl()
		{
			_editor.Dock = DockStyle.Fill;
			_editor.Document.Language = Quest.Toad.Editor.EditorLanguages.GetDefaultLanguage();
			_editor.Document.ReadOnly = true;
			Controls.Add(_editor);
			_editor.BringToFront();
		}

		/// <summary>The script shown.</summary>
		public string Script
		{
			get { return _editor.Text; }
			set { _editor.Text = value ?? string.Empty; }
		}

		/// <summary>How the script view may be split.</summary>
		public SyntaxEditorSplitType SplitType
		{
			get { return _editor.SplitType; }
			set { _editor.SplitType = value; }
		}

		public SyntaxEditor Editor
		{
			get { return _editor; }
		}
	}

	/// <summary>The page that runs the editor's script on a group of connections.</summary>
	public class GroupExecutionPageControl : DoePageControl
	{
		/// <summary>The parts of the page that can be hidden.</summary>
		public enum Parts
		{
			ConnectionList,
			PopupMenu,
		}

		private readonly CheckedListBox _connections = new CheckedListBox();
		private readonly ContextMenuStrip _menu = new ContextMenuStrip();

		public GroupExecutionPageControl()
		{
			_connections.Dock = DockStyle.Fill;
			_connections.CheckOnClick = true;
			ToolStripMenuItem checkAll = new ToolStripMenuItem("Check All");
			checkAll.Click += delegate { for (int i = 0; i < _connections.Items.Count; i++) _connections.SetItemChecked(i, true); };
			ToolStripMenuItem uncheckAll = new ToolStripMenuItem("Uncheck All");
			uncheckAll.Click += delegate { for (int i = 0; i < _connections.Items.Count; i++) _connections.SetItemChecked(i, false); };
			_menu.Items.Add(checkAll);
			_menu.Items.Add(uncheckAll);
			_connections.ContextMenuStrip = _menu;
			Controls.Add(_connections);
			_connections.BringToFront();
		}

		/// <summary>The connections listed (any objects; shown by their text).</summary>
		public CheckedListBox.ObjectCollection Connections
		{
			get { return _connections.Items; }
		}

		/// <summary>The connections the user checked.</summary>
		public IList<object> CheckedConnections
		{
			get
			{
				List<object> list = new List<object>();
				foreach (object item in _connections.CheckedItems) list.Add(item);
				return list;
			}
		}

		public void ShowPart(Parts part, bool show)
		{
			switch (part)
			{
				case Parts.ConnectionList:
					_connections.Visible = show;
					break;
				case Parts.PopupMenu:
					_connections.ContextMenuStrip = show ? _menu : null;
					break;
			}
		}
	}
}
