using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers {
	/// <summary>
	/// Extended Properties trl for database trigger metabase object.
	/// </summary>
	public sealed class DatabaseTriggerExtendedPropertiesTrl : BaseExtendedPropertiesTrl {
		private static Sql extendedPropertiesSql;

		/// <summary>
		/// Create a new ExtendedPropertiesTrl using a location
		/// </summary>
		/// <param name="trl">The location string</param>
		/// <param name="conn">The schema</param>
		public DatabaseTriggerExtendedPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn) {
			HelpFile = "TS20.chm";
			HelpTopic = "Tables\\Tables.htm";
			Sql = extendedPropertiesSql;
		}

		/// <summary>
		/// This must run before any instance is made. Only one query is registered, for SqlServer
		/// 9.0.
		/// </summary>
		public static void Init() {
			extendedPropertiesSql = new Sql(typeof(DatabaseTriggerExtendedPropertiesTrl), "DatabaseTriggerExtendedProperties",
				"List Database Trigger Extended Properties", Quest.Toad.SqlServer.Query.DatabaseTriggers.DatabaseTriggers.DatabaseTriggerExtProperties2005, "SqlServer", "9.0");
		}
	}
}
