/*
 * Lists the extended properties of an extended stored procedure through a single query registered
 * for the SQL Server domain from "9.0". Init must run before any instance is built. The
 * constructor copies the static query, which stays null until then.
 */
using FastData = Quest.FastData;
using Quest.Toad.SqlServer.Query;
using microsoft = System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Collections.Generic;


#pragma warning disable

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
	public sealed class ExtendedStoredProcExtendedPropertiesTrl
		: BaseExtendedPropertiesTrl
	{
		static Sql extendedPropertiesSql;

		public ExtendedStoredProcExtendedPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.HelpFile = @"TS20.chm";
			this.HelpTopic = @"Extended_Stored_Procedures\Extended_Stored_Procs.htm";
			// The shared query is copied at construction, so instances built before Init hold no
			// query.
			Sql = extendedPropertiesSql;
		}

		public static void	Init()
		{
			extendedPropertiesSql = new Sql(typeof(ExtendedStoredProcExtendedPropertiesTrl), "ExtendedStoredProcExtendedProperties",
				"List Extended Stored Procedure Extended Properties",
				Quest.Toad.SqlServer.Query.ExtendedStoredProcs.ExtendedStoredProcExtProperties2005, SqlServerQueryDomains.SqlServer, "9.0");
		}
	}
}

#pragma warning restore
