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
