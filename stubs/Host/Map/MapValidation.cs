// Stand-in for the host IDE's edition checks: which edition of the application is running. It answers as an unpaid copy;
// only a test's own call may set the flags or load the edition's map.
namespace Quest.Toad.Map
{
	/// <summary>The running edition of the application.</summary>
	public static class MapValidation
	{
		/// <summary>The edition flags; an unpaid copy unless a test sets them.</summary>
		public static bool AnalystsApp { get; set; }
		public static bool AppReadOnly { get; set; }
		public static bool AppFreeware { get; set; } = true;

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

		/// <summary>Loads the edition's entries (replacing any loaded before).</summary>
		public static void Load(System.Collections.Generic.IEnumerable<string> entries)
		{
			lock (s_entries)
			{
				s_entries.Clear();
				foreach (string entry in entries) s_entries.Add(entry);
			}
		}

		/// <summary>Whether the loaded edition map has the entry; with no map loaded there are no entries.</summary>
		public static bool CheckEntry(string entry)
		{
			lock (s_entries)
			{
				return s_entries.Contains(entry);
			}
		}
	}
}
