/*
 * Shows the extended properties of a synonym through the base extended-properties trail, using one
 * query text stored for SqlServer 9.0. Init must run before any instance is built, because the
 * constructor copies the static query field.
 */
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
	public sealed class SynonymExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		private static Quest.Toad.Db.Sql extendedPropertiesSql;

		public SynonymExtendedPropertiesTrl(string trl, Quest.Toad.Db.IConnection conn): base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "Define_Extended_Properties.htm";
			Sql = SynonymExtendedPropertiesTrl.extendedPropertiesSql;
		}

		#region LiveSqls
		public static void Init()
		{
			SynonymExtendedPropertiesTrl.extendedPropertiesSql = new Quest.Toad.Db.Sql(typeof(SynonymExtendedPropertiesTrl), "SynonymExtendedProperties", "List Synonym Extended Properties", Quest.Toad.SqlServer.Query.Synonyms.SynonymExtProperties2005, "SqlServer", "9.0");
		}
		#endregion
	}
}
