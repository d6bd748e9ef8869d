/*
 * Lists a database's extended properties with help links; the constructor copies the static query,
 * so Init, which registers variants for SqlServer 9.0 and 8.0, must run first.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DatabaseExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		static Sql extendedPropertiesSql;

		public DatabaseExtendedPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Databases\Databases.htm";
			Sql = extendedPropertiesSql;
		}

		public static void Init()
		{
			extendedPropertiesSql = new Sql(typeof(DatabaseExtendedPropertiesTrl), "DatabaseExtendedProperties", "List Database Extended Properties",  Query.Databases.DatabaseExtProperties2005, "SqlServer", "9.0");
			// Adds the 8.0 variant to the same query object.
			extendedPropertiesSql.Add(Query.Databases.DatabaseExtProperties2K, "SqlServer", "8.0");
		}
	}
}
