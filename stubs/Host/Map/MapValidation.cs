// Stand-in for the host IDE's edition checks: which edition of the application is running.
namespace Quest.Toad.Map
{
	/// <summary>The running edition of the application, as the host was set up.</summary>
	public static class MapValidation
	{
		/// <summary>Set by the host at start: the edition flags.</summary>
		public static bool AnalystsApp { get; set; }
		public static bool AppReadOnly { get; set; }
		public static bool AppFreeware { get; set; }

		public static bool IsAnalystsApp()
		{
			return AnalystsApp;
		}

		public static bool IsAppReadOnly()
		{
			return AppReadOnly;
		}

		public static bool IsAppFreeware()
		{
			return AppFreeware;
		}
	}
}

namespace Quest.Toad.Map
{
	/// <summary>The feature entries of the application's edition map.</summary>
	public static class MapResolver
	{
		private static readonly System.Collections.Generic.HashSet<string> s_entries = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
		private static bool s_loaded;

		/// <summary>Loads the edition's entries (replacing any loaded before).</summary>
		public static void Load(System.Collections.Generic.IEnumerable<string> entries)
		{
			lock (s_entries)
			{
				s_entries.Clear();
				foreach (string entry in entries) s_entries.Add(entry);
				s_loaded = true;
			}
		}

		/// <summary>Whether the edition has the entry. Until an edition map is loaded there are no restrictions.</summary>
		public static bool CheckEntry(string entry)
		{
			lock (s_entries)
			{
				return !s_loaded || s_entries.Contains(entry);
			}
		}
	}
}
