using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
	/// <summary>
	/// TRL to retrieve an assembly's extended properties. Assemblies exist from version 9.0 on, so
	/// only the 2005 query is registered.
	/// </summary>
	public sealed class AssemblyExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		private static Sql extendedPropertiesSql;

		public AssemblyExtendedPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Assemblies\\Assemblies.htm";
			Sql = extendedPropertiesSql;
		}
		#region -   Payload   -

		// initialize TRL
		public static void Init()
		{
			extendedPropertiesSql = new Sql(typeof(AssemblyExtendedPropertiesTrl),
				"AssemblyExtendedProperties", "List Assembly Extended Properties",
				Query.Assemblies.AssemblyExtProperties2005,
				SupportedDatabaseTypes.SqlServer,
				"9.0");
		}
		#endregion -   Payload   -
	}
}
