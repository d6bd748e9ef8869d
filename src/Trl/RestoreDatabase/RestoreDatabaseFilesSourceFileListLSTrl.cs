/*
 * Reads the list of files in a backup for a restore, running a query bound to @PathFile and
 * @Position. The static sqlStatement is created by its field initializer, and Init adds the query
 * text for SqlServer 8.0. The factory builds the location under DATABASE, constructs the Trl and
 * invalidates its cache. FilesSource maps each loaded row to a RestoreDatabaseFileProperties with
 * its file type.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
	public class RestoreDatabaseFilesSourceFileListLSTrl : SqlTrl
	{
		#region ITrl overrides

		public RestoreDatabaseFilesSourceFileListLSTrl(string pathFile, int position, string uri, IConnection conn)
			: base(uri, conn)
		{
			SqlParameter p1 = new SqlParameter("@PathFile", pathFile);
			SqlParameter p2 = new SqlParameter("@Position", position);
			// The shared statement already exists through its field initializer; its query text
			// comes from Init.
			Sql = sqlStatement;

			Parameters = new object[] { p1, p2 };
		}

		public static void Init()
		{
			sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseFilesSourceFileListLS, "SqlServer", "8.0");
		}

		protected override object EncapsulateData(object data)
		{
			// Results are wrapped in a DBObjectLiveCache.
			return new DBObjectLiveCache(this, data);
		}

		#endregion ITrl overrides

		#region public List<RestoreDatabaseFileProperties> FilesSource

		public List<RestoreDatabaseFileProperties> FilesSource
		{
			get
			{
				RestoreDatabaseFileProperties file;
				List<RestoreDatabaseFileProperties> files = new List<RestoreDatabaseFileProperties>();

				// Walks the loaded rows in order; an empty table gives an empty list.
				foreach (FastRow row in FastTable.Rows)
				{
					file = new RestoreDatabaseFileProperties(
						DoeUtils.ReadSqlStringField(row, "LogicalName"),
						DoeUtils.ReadSqlStringField(row, "PhysicalName"),
						DoeUtils.ReadSqlStringField(row, "PhysicalName"));

					// Type codes L, D and F map to Log, Data and File. Any other code leaves
					// FileType as the constructor set it.
					switch (DoeUtils.ReadSqlStringField(row, "Type"))
					{
						case "L":
							file.FileType = Doe.Common.Enums.EnumDatabaseFileType.Log;
							break;
						case "D":
							file.FileType = Doe.Common.Enums.EnumDatabaseFileType.Data;
							break;
						case "F":
							file.FileType = Doe.Common.Enums.EnumDatabaseFileType.File;
							break;
					}

					files.Add(file);
				}
				return files;
			}
		}

		#endregion public List<RestoreDatabaseFileProperties> FilesSource

		#region Inner Trl

		#region private static Sql sqlStatement

		/// <summary>
		/// Created when the type is initialized, before any constructor or Init runs.
		/// </summary>
		private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseFilesSourceFileListLSTrl), "RestoreDatabaseFilesSourceFileListLS", "Load files from source(file) for LiteSpeed");

		#endregion private static Sql sqlStatement

		#region GetRestoreDatabaseFilesSourceFileListLSTrl()

		public static RestoreDatabaseFilesSourceFileListLSTrl GetRestoreDatabaseFilesSourceFileListLSTrl(
			string pathFile, int position, IConnection conn)
		{
			var trl = new RestoreDatabaseFilesSourceFileListLSTrl(pathFile, position, GetRestoreDatabaseFilesSourceFileListLSTrlLocation(conn), conn);
			// The location is the same for every path and position, so the cache is invalidated on
			// each creation.
			trl.InvalidateCache();
			return trl;
		}

		#endregion GetRestoreDatabaseFilesSourceFileListLSTrl()

		#region GetRestoreDatabaseFilesSourceFileListLSTrlLocation()

		public static string GetRestoreDatabaseFilesSourceFileListLSTrlLocation(IConnection conn)
		{
			TrlParser parser = TrlHelper.GetParser(conn);
			parser.Type = "DATABASE";
			// A fixed suffix is appended to the connection's DATABASE location.
			return parser.Trl + "/RESTOREDATABASESOURCEFILELISTLS";
		}

		#endregion GetRestoreDatabaseFilesSourceFileListLSTrlLocation()

		#endregion Inner Trl
	}
}
