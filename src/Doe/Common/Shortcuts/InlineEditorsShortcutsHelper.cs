namespace Quest.Toad.SqlServer.Doe.Common.Shortcuts
{
	using System.Text;
	using System.Windows.Forms;

	using DevExpress.Utils;
	using DevExpress.XtraBars;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;

	using Quest.Toad.Shortcuts;
	using Quest.Toad.Util;

	/// <summary>
	/// Class provide shortcuts for DoE InlineEditors.
	/// </summary>
	public static class InlineEditorsShortcutsHelper
	{
		/// <summary>
		/// Method create shortcuts for DoE InlineEditors.
		/// </summary>
		public static void Init()
		{
			// Registers InvokeEditor with CustomShortcutProvider.
			CustomShortcutProvider.AddShortcut(InvokeEditor);
		}

		/// <summary>
		/// Method set shortcut to specified repository item button edit.
		/// </summary>
		/// <param name="repositoryItemButtonEdit">Repository item button edit.</param>
		/// <param name="shortcut">Shortcut.</param>
		/// <param name="scope">Shortcut scope.</param>
		public static void SetShortcut(RepositoryItemButtonEdit repositoryItemButtonEdit, Toad.Shortcuts.Shortcut shortcut, Scope scope)
		{
			// Only the first key for the scope is applied, and only to the first button. A null or
			// empty key list, or an editor without buttons, leaves the editor unchanged.
			Keys[] keys = shortcut.GetKey(scope);
			if (keys != null && repositoryItemButtonEdit.Buttons != null && keys.Length > 0 && repositoryItemButtonEdit.Buttons.Count > 0)
			{
				repositoryItemButtonEdit.Buttons[0].Shortcut = new KeyShortcut(keys[0]);
			}
		}

		/// <summary>
		/// Shortcut.
		/// </summary>
		public static Toad.Shortcuts.Shortcut InvokeEditor = new Toad.Shortcuts.Shortcut("CommonControls.InlineEditors.InvokeEditor", Global.GetString(typeof(InlineEditorsShortcutsHelper), "Run linked editor of the current inline editor"), new BarShortcut(Keys.Space | Keys.Alt | Keys.Back));
	}
}
