// Stand-in for the host IDE's lookup of the SQL editor that a browser action sends its script to.
using System.Windows.Forms;
using Quest.Toad.Editor;

namespace Quest.Toad.DatabaseBrowser
{
	/// <summary>A document that holds SQL (an editor window).</summary>
	public interface ISqlDocument
	{
	}

	/// <summary>Finds SQL documents.</summary>
	public static class SqlDocument
	{
		/// <summary>The editor the sender sits in, else the active editor window, else a new one.</summary>
		public static ISqlDocument FindEditor(object sender)
		{
			for (Control c = sender as Control; c != null; c = c.Parent)
			{
				EditorForm editor = c as EditorForm;
				if (editor != null) return editor;
			}
			Form main = Quest.Toad.Util.Global.MainForm;
			return (main == null ? null : main.ActiveMdiChild as EditorForm) ?? EditorForm.NewEditorForm();
		}
	}
}
