/*
 * Lists a table's extended properties with help links; the constructor copies the static query, so
 * Init, which registers variants for SqlServer 9.0 and 8.0, must run first.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	public sealed class TableExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		private static Sql extendedPropertiesSql;

		public TableExtendedPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Tables\Tables.htm";
			Sql = extendedPropertiesSql;
		}

		public static void Init()
		{
			extendedPropertiesSql = new Sql(typeof(TableExtendedPropertiesTrl), "TableExtendedProperties", "List Table Extended Properties",  Query.Tables.TableExtProperties2005, "SqlServer", "9.0");
			// Adds the 8.0 variant to the same query object.
			extendedPropertiesSql.Add(Query.Tables.TableExtProperties2K, "SqlServer", "8.0");
		}
	}
}
