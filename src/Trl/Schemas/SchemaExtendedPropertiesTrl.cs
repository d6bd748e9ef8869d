/*
 * Lists the extended properties of a schema. It uses one query, registered by the static Init for
 * SqlServer version 9.0, and the constructor copies that query from a static field. Init must
 * therefore run before any instance is built.
 */
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Schemas
{
	/// <summary>
	/// Summary description for SchemaExtendedPropertiesTrl.
	/// </summary>
	public sealed class SchemaExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		public SchemaExtendedPropertiesTrl( string trl, Db.IConnection conn ) : base( trl, conn )
		{
			HelpFile	= "TS20.chm";
			HelpTopic	= @"Schemas\Define_Schema_Properties.htm";

			// If Init has not run yet, this assigns null.
			Sql			= extendedPropertiesSql;
		}

		#region STATIC HELPERS

		public static void Init()
		{
			extendedPropertiesSql = new Db.Sql
				(
				typeof( SchemaExtendedPropertiesTrl ),
				"SchemaExtendedProperties",
				"List Schema Extended Properties",
				Query.Schemas.SchemaExtProperties2005,
				"SqlServer", "9.0"
				);
		}

		static Db.Sql extendedPropertiesSql;

		#endregion
	}
}
