using System.IO;
using System.Runtime.CompilerServices;
using Quest.Toad.Util;
using Xunit;

// Mono's drawing library is not safe for windows and controls made on several threads at once: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quest.Toad.SqlServer.Tests
{
	// The settings the tests read and write (the plug-in's settings file, the host's layouts) live in a folder of
	// the tests' own, emptied when the tests load, never in the user's application data. Tests that change the
	// plug-in's settings run in one collection, apart from the others, and put the settings back when they end.
	[CollectionDefinition(Collection, DisableParallelization = true)]
	public class TestSettings
	{
		public const string Collection = "Settings";

		[ModuleInitializer]
		internal static void UseOwnFolder()
		{
			string folder = Path.Combine(Global.ApplicationDirectory, "AppData");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Global.ApplicationDataDirectory = folder + Path.DirectorySeparatorChar;
		}
	}
}

namespace System.Runtime.CompilerServices
{
	// The compiler's mark for a module initializer, which .NET Framework doesn't declare.
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
