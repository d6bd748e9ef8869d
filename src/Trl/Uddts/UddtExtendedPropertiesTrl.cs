/*
 * Shows a UDDT's extended properties through the base extended-properties trail. Init stores the
 * 2005 query and adds the 2K variant to it. Init must run before construction, because the
 * constructor copies the static field.
 */
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
	public sealed class UddtExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		private static Quest.Toad.Db.Sql extendedPropertiesSql;

		public UddtExtendedPropertiesTrl(string trl, IConnection conn): base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = "UDDTs\\UDDTs.htm";
			Sql = extendedPropertiesSql;
		}

		#region LiveSqls
		public static void Init()
		{
			extendedPropertiesSql = new Quest.Toad.Db.Sql(typeof(UddtExtendedPropertiesTrl), "UddtExtendedProperties", "List Uddt Extended Properties", Quest.Toad.SqlServer.Query.Uddts.UddtExtProperties2005, "SqlServer", "9.0");
			extendedPropertiesSql.Add(Quest.Toad.SqlServer.Query.Uddts.UddtExtProperties2K, "SqlServer", "8.0");
		}
		#endregion
	}
}
