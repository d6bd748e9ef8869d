/*
 * Runs one query, for SqlServer 9.0, at a fixed SERVER/OBJPERMISSIONS locator, and tests its rows
 * for a single privilege code. The Sql is built inside a Lazy the first time an instance is
 * constructed, so this class has no Init step. GetTrl builds the locator through GetTrlLocation
 * and passes it to the constructor.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
	public sealed class ServerPermissionsTrl : SqlTrl
	{
		#region Class fields

		private static Lazy<Sql> s_lzsqlServerPermissionsSql;

		#endregion

		[Common.Attributes.DoNotUse("TEMPORARY ONLY implementation. Correct it if you need to check server permissions.")]
		public bool IsViewServerState
		{
			get
			{
				var ft = FastTable;
				int nIndexPrivilege = ft.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Privilege);
				// True when any row's Privilege value matches "VWSS" under CompareDBObjectsNames
				// with the false flag; an empty table gives false.
				bool bResult = Array.Exists(
					DoeUtils.CastFastRowsCollectionToFastRowArray(ft.Rows),
					fastRowPar => 0 == DoeUtils.CompareDBObjectsNames((string) fastRowPar[nIndexPrivilege], "VWSS",
					                                                  false));

				return bResult;
			}
		}

		public static ServerPermissionsTrl GetTrl(IConnection iconnection)
		{
			var strTrl = GetTrlLocation(iconnection);

			var result = new ServerPermissionsTrl(strTrl, iconnection);
			return result;
		}

		public static string GetTrlLocation(IConnection iconnection)
		{
			var parser = new TrlParser(iconnection.TypeTrl)
			{
				Type = "SERVER",
				Schema = "OBJPERMISSIONS"
			};
			// The locator comes from ToString rather than the Trl property that the other builders
			// use.
			return parser.ToString();
		}


		public ServerPermissionsTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = s_lzsqlServerPermissionsSql.Value;
		}


		#region Static constructor

		static ServerPermissionsTrl()
		{
			#region sqlServerPermissionsSql definition

			// The true flag makes the Lazy thread-safe, so the factory runs once even when several
			// threads first build an instance at the same time, and all of them share one Sql.
			s_lzsqlServerPermissionsSql = new Lazy<Sql>(() =>
			                                            	{
			                                            		var sql = new Sql(typeof (ServerPermissionsTrl), "ServerPermissions",
			                                            		                  "Get a list of server perimission for the current login",
			                                            		                  Query.ServerProperties.ServerPermissions2005,
			                                            		                  "SqlServer", "9.0");
			                                            		return sql;
			                                            	}, true);

			#endregion
		}

		#endregion
	}
}
