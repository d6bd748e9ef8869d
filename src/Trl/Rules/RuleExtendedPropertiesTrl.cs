/*
 * Supplies the query behind a rule's extended-properties view: Init fills one shared Sql with a
 * query tagged SqlServer 9.0 and another tagged 8.0, and every instance then uses that Sql.
 */
using Quest.Toad.Trl;
using Quest.Toad.SqlServer;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Rules
{
	/// <summary>
	/// TRL to retrieve rule's extended properties.
	/// </summary>
	public sealed class RuleExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		private static Sql extendedPropertiesSql;

		public RuleExtendedPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Rules\\Define_Rule_Properties.htm";
			// The static field is read here, so an instance built before Init runs gets a null
			// Sql.
			Sql = extendedPropertiesSql;
		}
		#region -   Payload   -
		
		// initialize TRL
		public static void Init()
		{
			extendedPropertiesSql = new Sql(typeof(RuleExtendedPropertiesTrl), 
				"RuleExtendedProperties", "List Rule Extended Properties",
				Query.Rules.RuleExtProperties2005,
				SupportedDatabaseTypes.SqlServer,
				"9.0");

			extendedPropertiesSql.Add(Query.Rules.RuleExtProperties2K,
				SupportedDatabaseTypes.SqlServer,
				"8.0");
		}
		#endregion -   Payload   -
	}
}
