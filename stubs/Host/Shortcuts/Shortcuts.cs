// Stand-in for the host IDE's customizable keyboard shortcuts.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Quest.Toad.Shortcuts
{
	/// <summary>Where a shortcut applies.</summary>
	public enum Scope
	{
		Global,
	}

	/// <summary>A named command's keyboard shortcut: its default keys, which the user may change per scope.</summary>
	public class Shortcut
	{
		private readonly Dictionary<Scope, Keys[]> _keys = new Dictionary<Scope, Keys[]>();

		public Shortcut(string id, string description, BarShortcut defaultShortcut)
		{
			Id = id;
			Description = description;
			DefaultShortcut = defaultShortcut ?? BarShortcut.Empty;
		}

		public string Id { get; private set; }
		public string Description { get; private set; }
		public BarShortcut DefaultShortcut { get; private set; }

		/// <summary>The keys of the shortcut in the scope: the user's, else the default ones (none when there is no default).</summary>
		public Keys[] GetKey(Scope scope)
		{
			Keys[] keys;
			lock (_keys)
			{
				if (_keys.TryGetValue(scope, out keys)) return keys;
			}
			return DefaultShortcut.IsExist ? new[] { DefaultShortcut.Key } : new Keys[0];
		}

		/// <summary>Sets the keys of the shortcut in the scope.</summary>
		public void SetKey(Scope scope, Keys[] keys)
		{
			lock (_keys) _keys[scope] = keys ?? new Keys[0];
		}
	}

	/// <summary>The shortcuts plug-ins add, for the host's shortcut settings.</summary>
	public static class CustomShortcutProvider
	{
		private static readonly List<Shortcut> s_shortcuts = new List<Shortcut>();

		/// <summary>Adds a shortcut (once).</summary>
		public static void AddShortcut(Shortcut shortcut)
		{
			if (shortcut == null) return;
			lock (s_shortcuts)
			{
				if (!s_shortcuts.Contains(shortcut)) s_shortcuts.Add(shortcut);
			}
		}

		public static Shortcut[] Shortcuts
		{
			get { lock (s_shortcuts) return s_shortcuts.ToArray(); }
		}
	}
}
